/*
 * Emulates a serial port over TCP: Open can launch a local bridge executable with the port
 * settings as command-line arguments, connects a TcpClient to the configured host and port, and
 * starts a background polling thread. While bytes are pending, that thread raises DataReceived
 * under the Sync lock, and handlers read them through Read and BytesToRead, which go straight to
 * the socket. Close asks the thread to stop, waits for it, disposes the client and kills the
 * bridge process. The caller threads and the polling thread coordinate through the
 * ReadThread_Running and ReadThread_StopRequested flags.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

using SWTOOLS;

namespace SerialPort_Emulation
{
    internal class SerialPort
    {
        public string PortName;
        public int BaudRate = 19200;
        public Parity Parity;
        public StopBits StopBits = StopBits.One;
        public int WriteTimeout = 1000;
        /// <summary>
        /// ReadTimeout is copied to the TcpClient's ReceiveTimeout in Open, so it must be set
        /// before Open to limit how long Read blocks.
        /// </summary>
        public int ReadTimeout = 1000;
        /// <summary>
        /// The defaults target a bridge on the local machine at port 7777 when the parameterless
        /// constructor is used.
        /// </summary>
        public string ComServer_IpAdress = "127.0.0.1";
        public int ComServer_Port = 7777;
        /// <summary>
        /// When true, Open skips launching the bridge and connects to whatever already listens at
        /// the endpoint.
        /// </summary>
        public bool ExternalComserverUsed;
        /// <summary>
        /// DataReceived handlers run while this lock is held, so other code that takes it cannot
        /// overlap with a handler.
        /// </summary>
        public object Sync = new object();
        public event SerialDataReceivedEventHandler DataReceived;
        /// <summary>
        /// Set only by the polling thread; Open and Close spin on it after setting
        /// ReadThread_StopRequested, which the thread polls to leave its loops.
        /// </summary>
        private bool ReadThread_Running = false;
        private bool ReadThread_StopRequested = false;
        public Process Comserver_Process = null;
        private TcpClient tc = null;
        private Thread ReadThread = null;
        
    
        public SerialPort()
        {

        }
        public SerialPort(string ComServer_IpAdress, int ComServer_Port, bool ExternalComserverUsed = false) : this()
        {
            this.ComServer_IpAdress = ComServer_IpAdress;
            this.ComServer_Port = ComServer_Port;
            this.ExternalComserverUsed = ExternalComserverUsed;

            this.Comserver_Process = null;
        }

        public bool Open()
        {
            // Reopening first closes the old connection, which also kills the previously started
            // bridge.
            if (IsOpen) Close();

            LogText.Write_Line(Loglevel.Info, "Verbindung mit Comserver wird hergestellt...");

            if (!ExternalComserverUsed)
            {
                StartComserver();
            }
            tc = new TcpClient();
            tc.ReceiveTimeout = ReadTimeout;
            // The connect is not awaited; WaitUntilConnected detects completion by polling IsOpen
            // for up to 2000 ms.
            tc.ConnectAsync(ComServer_IpAdress, ComServer_Port);
            bool State = WaitUntilConnected(2000);
            if (State)
            {
                LogText.Write_Line(Loglevel.Info, "Verbindung mit Comserver erfolgreich hergestellt!");
                // A leftover polling thread is stopped and awaited first, so two threads never
                // poll the same socket.
                if (ReadThread_Running)
                {
                    ReadThread_StopRequested = true;
                    while (ReadThread_Running) Thread.Sleep(1);
                }
                ReadThread = new Thread(DoReceiveData);
                ReadThread.Start();
            }
            else
            {
                LogText.Write_Line(Loglevel.Errors, "Verbindung mit Comserver konnte nicht hergestellt!");
            }
            return IsOpen;
        }
        public void Close()
        {
            if (ReadThread_Running)
            {
                ReadThread_StopRequested = true;
                while (ReadThread_Running) Thread.Sleep(1);
            }
            tc.Dispose();
            StopComserver();
        }
        public bool IsOpen
        {
            get
            {
                try
                {
                    // Connected reflects the last socket operation, and the catch turns an
                    // exception from a disposed client into false.
                    return (tc == null) ? false : tc.Connected;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Checks IsOpen every 10 ms. With Timeout 2000, the loop ends once more than 2000 ms have
        /// elapsed and returns false, or returns true as soon as the connection is seen.
        /// </summary>
        public bool WaitUntilConnected(int Timeout)
        {
            Stopwatch Sw = Stopwatch.StartNew();
            bool TimeIsOut = false;

            while (!IsOpen && !TimeIsOut)
            {
                Thread.Sleep(10);
                TimeIsOut = (Sw.ElapsedMilliseconds > Timeout);
            }
            return !TimeIsOut;
        }

        /// <summary>
        /// Blocks until data arrives or ReceiveTimeout expires. A return of 0 means the peer closed
        /// the connection.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            byte[] _Buffer = new byte[count];
            // Receive may return fewer bytes than count; only those are copied and counted.
            int _Received = tc.Client.Receive(_Buffer, SocketFlags.None);
            Array.Copy(_Buffer, 0, buffer, offset, _Received);
            return _Received;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            tc.Client.Send(buffer, offset, count, SocketFlags.None);
        }

        public int BytesToRead
        {
            get
            {
                // Returns 0 before the first Open and when the socket throws, so pollers never see
                // an exception here.
                if (tc == null) return 0;
                try
                {
                    return tc.Client.Available;
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Discards only the bytes already buffered when it is called, in a single Receive.
        /// </summary>
        private void ClearInputBuff()
        {
            int _BytesToClear = tc.Client.Available;
            if (_BytesToClear > 0)
            {
                byte[] _Buffer = new byte[_BytesToClear];
                tc.Client.Receive(_Buffer);
            }
        }

        /// <summary>
        /// Waits up to 5000 ms, checking every 100 ms, for the connection, then polls every 5 ms.
        /// If a handler leaves bytes unread, the event fires again on the next pass, and exceptions
        /// are swallowed so polling continues.
        /// </summary>
        private void DoReceiveData()
        {
            ReadThread_Running = true;
            ReadThread_StopRequested = false;

            Stopwatch Wait_For_Connection = Stopwatch.StartNew();
            while (!IsOpen && Wait_For_Connection.ElapsedMilliseconds <= 5000 && !ReadThread_StopRequested)
            {
                Thread.Sleep(100);
            }

            LogText.Write_Line(Loglevel.Info, "Serial-Polling-Thread gestartet!");
            while (IsOpen && !ReadThread_StopRequested)
            {


                try
                {
                    if (BytesToRead > 0)
                    {
                        lock (Sync)
                        {
                            DataReceived?.Invoke(this, new SerialDataReceivedEventArgs());
                        }
                    }
                    else Thread.Sleep(5);
                }
                catch (Exception)
                {
                }
            }

            LogText.Write_Line(Loglevel.Info, "Serial-Polling-Thread beendet!");
            // Clearing Running releases the waiters in Open and Close, and resetting StopRequested
            // lets the next thread start clean.
            ReadThread_Running = false;
            ReadThread_StopRequested = false;
        }

        /// <summary>
        /// Returns the exception instead of throwing. Open ignores it, so a failed launch shows up
        /// only as a connect timeout.
        /// </summary>
        private Exception StartComserver()
        {
            if ((Comserver_Process != null) && (!Comserver_Process.HasExited))
            {
                StopComserver();
            }
            string Parity;
            switch (this.Parity)
            {
                case SerialPort_Emulation.Parity.None:
                    Parity = "N";
                    break;
                case SerialPort_Emulation.Parity.Odd:
                    Parity = "O";
                    break;
                case SerialPort_Emulation.Parity.Even:
                    Parity = "E";
                    break;
                case SerialPort_Emulation.Parity.Mark:
                    Parity = "M";
                    break;
                case SerialPort_Emulation.Parity.Space:
                    Parity = "S";
                    break;
                default:
                    Parity = "N";
                    break;
            }

            string _Stopbits;
            switch (this.StopBits)
            {
                case SerialPort_Emulation.StopBits.One:
                    _Stopbits = "1";
                    break;
                case SerialPort_Emulation.StopBits.Two:
                    _Stopbits = "2";
                    break;
                case SerialPort_Emulation.StopBits.OnePointFive:
                    _Stopbits = "1.5";
                    break;
                default:
                    _Stopbits = "1";
                    break;
            }
            //com5 19200 -n --parity N --stopbits 1
            string ComServerParams = string.Format("{0} {1} -n --parity {2} --stopbits {3}", PortName, BaudRate, Parity, _Stopbits);

            // For PortName "COM3" with the defaults, the arguments are "COM3 19200 -n --parity N
            // --stopbits 1". Values outside the switches fall back to N and 1.
            try
            {
                // The executable is looked up in a TOOLS folder under the entry assembly's
                // directory, and the string from swtools.ibksl is joined directly with that
                // relative path.
                string strExeFilePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                //Process starten
                strExeFilePath = swtools.ibksl(strExeFilePath);
                Comserver_Process = System.Diagnostics.Process.Start(strExeFilePath + "TOOLS\\comserver.exe", ComServerParams);

                LogText.Write_Line(Loglevel.Info, "Comserver gestartet!");
                // This pause gives the bridge time to start listening before Open connects.
                Thread.Sleep(1000);

                return null;
            }
            catch (Exception Ex)
            {
                // Clearing the reference keeps StopComserver from acting on a process that never
                // started.
                Comserver_Process = null;

                LogText.Write_Line(Loglevel.Errors, "Comserver konnte nicht gestartet werden!");
                return Ex;
            }
        }

        /// <summary>
        /// Errors from Kill are returned, not thrown, and Close ignores the return value.
        /// </summary>
        private Exception StopComserver()
        {
            try
            {
                // Ends the started bridge, so a new Open does not start a second one on the same port.
                if ((Comserver_Process != null) && (!Comserver_Process.HasExited))
                    Comserver_Process.Kill();
                Comserver_Process = null;
                return null;
            }
            catch (Exception Ex)
            {
                return Ex;
            }
        }
    }

    /// <summary>
    /// These event args carry no payload, so handlers should query BytesToRead and call Read.
    /// </summary>
    public class SerialDataReceivedEventArgs : EventArgs
    {
        public SerialData EventType { get; }

        public SerialDataReceivedEventArgs()
        {
        } 
    }
}
