using System;
using Calrito.OPCToolbox;
using Calrito.OPCToolbox.Client;

namespace DABrowse
{
    /// <summary>
    /// The browse client of the configurator: one session with one OPC DA server, connected synchronously,
    /// so that the browse calls return their elements at once.
    /// </summary>
    public class OpcClient
    {
        private MyDaSession m_daSession;
        private ExecutionOptions m_executionOptions;

        public int Initialize()
        {
            return Application.Instance.Initialize();
        }

        /// <summary>
        /// Creates the session with the server url and connects it
        /// </summary>
        public int InitializeDaObjects(string url)
        {
            m_executionOptions = new ExecutionOptions();
            m_executionOptions.ExecutionType = EnumExecutionType.SYNCHRONOUS;
            m_daSession = new MyDaSession(url);
            if (!m_daSession.Valid)
                return ResultCode.E_FAIL;
            return m_daSession.Connect(true, false, m_executionOptions);
        }

        public MyDaSession GetSession()
        {
            return m_daSession;
        }

        public ExecutionOptions GetExecutionOptions()
        {
            return m_executionOptions;
        }

        /// <summary>
        /// Disconnects and removes the session; the client can be initialized again
        /// </summary>
        public void Terminate()
        {
            if (m_daSession != null)
            {
                m_daSession.Disconnect(m_executionOptions);
                Application.Instance.RemoveDaSession(m_daSession);
                m_daSession = null;
            }
            Application.Instance.Terminate();
        }
    }
}
