/*
 * Tracks whether an OPC DA session is connected and keeps one shared OPC client. MyDaSession
 * updates a connection flag from its StateChangeCompleted events. OutProc creates that client
 * lazily in a static field.
 */
using System;
using Calrito.OPCToolbox;
using Calrito.OPCToolbox.Client;

namespace DABrowse
{
    public class MyDaSession : DaSession
    {
        private bool m_connected;

        public MyDaSession(String url)
            : base(url)
        {
            // Subscribing here means every state change after construction updates m_connected,
            // which starts false.
            StateChangeCompleted += new StateChangeEventHandler(HandleStateChanged);
        }

        public bool isConnected() { return m_connected; }

        public void HandleStateChanged(
            ObjectSpaceElement sender,
            EnumObjectState state)
        {
            // Any state other than CONNECTED clears the flag.
            if (state == EnumObjectState.CONNECTED)
            {
                m_connected = true;
            }
            else
            {
                m_connected = false;
            }
        }
    }
    public class OutProc
    {
        public OpcClient OpcClient
        {
            get
            {
                return m_opcClient;
            }
        }

        /// <summary>
        /// Static, so all OutProc instances share one client; the property returns null until
        /// CreateOpcClient runs.
        /// </summary>
        static OpcClient m_opcClient;
        public void CreateOpcClient()
        {
            // Later calls keep the first client instead of replacing it.
            if (m_opcClient == null)
            {
                m_opcClient = new OpcClient();
            }
        }
    }
}
