using System;
using System.IO;
using System.Threading.Tasks;
using Renci.SshNet;

namespace SWCOM
{
    /// <summary>
    /// Asked once a connection stands: true when the peer is the expected device, else the
    /// connection is closed again.
    /// </summary>
    public delegate bool Scp_CheckSerNrAfterConnectionEventhandler();

    /// <summary>
    /// The SCP access (SSH, SSH.NET) to the files of a device. StartConnect connects in the
    /// background; IsConnecting tells while it runs.
    /// </summary>
    public class Scp
    {
        private ScpClient Client;

        public event Scp_CheckSerNrAfterConnectionEventhandler OnCheckAfterConnection;

        public string Host { get; private set; } = String.Empty;
        public bool IsConnecting { get; private set; }
        public DateTime TimeConnectStarted { get; private set; }
        public bool IsConnected { get { ScpClient C = Client; return C != null && C.IsConnected && !IsConnecting; } }

        public void StartConnect(string Host, string User, string Password)
        {
            AbortConnection();
            this.Host = Host;
            TimeConnectStarted = DateTime.Now;
            IsConnecting = true;
            ScpClient C = Client = new ScpClient(Host, User, Password);
            Task.Run(() =>
            {
                try
                {
                    C.Connect();
                    Scp_CheckSerNrAfterConnectionEventhandler Check = OnCheckAfterConnection;
                    IsConnecting = false;
                    if (Check != null && !Check())
                        C.Disconnect();
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (Client == C)
                        IsConnecting = false;
                }
            });
        }

        public void AbortConnection()
        {
            ScpClient C = Client;
            Client = null;
            IsConnecting = false;
            if (C != null)
                Task.Run(() => C.Dispose());
        }

        /// <summary>
        /// Copies the file RemoteFile of the device to LocalFile; null when done.
        /// </summary>
        public Exception Get(string RemoteFile, string LocalFile)
        {
            try
            {
                using (FileStream FS = File.Create(LocalFile))
                    Client.Download(RemoteFile, FS);
                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }
    }
}
