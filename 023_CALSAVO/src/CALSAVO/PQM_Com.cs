using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace CalsaVo
{
    /// <summary>
    /// TCP connection to the meter gateway (PQM, port 8000) that carries the jobs (Aufträge).
    /// Frame in both directions, numbers high byte first:
    ///   0-1 Handle of the job, 2-3 protocol code (eProtokoll), 4-5 length of the rest,
    ///   6.. the job's data (CreateSendData; in a reply the bus coupler or bus address, then the
    ///   payload that GetReceivedData reads from offset 7).
    /// The reply carries the Handle of its job. A reply with the protocol code AllgemeineAntwort
    /// reports a device error: the number n at 7-8 makes the job's status -1000-n (eStatus.DevErr...).
    /// Jobs may be given from several threads; each waits for its reply until its Timeout.
    /// </summary>
    public class PQM_Com
    {
        public string IpAddr { get; private set; }
        public int Port { get; private set; }
        /// <summary>
        /// Result of the last Connect or job (list): NoError on success.
        /// </summary>
        public Exception LastEx { get; private set; } = new NoError();
        /// <summary>
        /// Longest wait for the connection in Connect, in ms; Timeout.Infinite (the default) waits as
        /// long as the system does.
        /// </summary>
        public int ConnectTimeout { get; set; } = Timeout.Infinite;

        /// <summary>
        /// Raised by Do_Aufträge_Async after each job of the list, finished or failed; setting
        /// Abbruch stops the remaining jobs.
        /// </summary>
        public event AuftragReadyEventHandler OnAuftragReady;

        private TcpClient tcp;
        private NetworkStream stream;
        private readonly object sendLock = new object();
        /// <summary>
        /// Jobs of the current connection waiting for their reply, by Handle.
        /// </summary>
        private ConcurrentDictionary<ushort, TaskCompletionSource<Byte[]>> waiting = new ConcurrentDictionary<ushort, TaskCompletionSource<Byte[]>>();
        private int lastHandle = 0;

        public PQM_Com(string IpAddr, int Port)
        {
            this.IpAddr = IpAddr;
            this.Port = Port;
        }

        public bool Connect()
        {
            Close();
            try
            {
                tcp = new TcpClient();
                IAsyncResult ar = tcp.BeginConnect(IpAddr, Port, null, null);
                if (!ar.AsyncWaitHandle.WaitOne(ConnectTimeout))
                    throw new TimeoutException(String.Format("Keine Verbindung zu {0}:{1} nach {2} ms.", IpAddr, Port, ConnectTimeout));
                tcp.EndConnect(ar);
                waiting = new ConcurrentDictionary<ushort, TaskCompletionSource<Byte[]>>();
                stream = tcp.GetStream();
                NetworkStream s = stream;
                ConcurrentDictionary<ushort, TaskCompletionSource<Byte[]>> w = waiting;
                Task.Run(() => ReceiveLoop(s, w));
                LastEx = new NoError();
                return true;
            }
            catch (Exception ex)
            {
                Close();
                LastEx = ex;
                return false;
            }
        }

        public void Close()
        {
            NetworkStream s = stream;
            stream = null;
            s?.Close();
            tcp?.Close();
            tcp = null;
        }

        public async Task<Exception> Do_Auftrag_Async(Auftrag A)
        {
            Exception ex = await DoAuftrag(A).ConfigureAwait(false);
            LastEx = ex;
            return ex;
        }

        /// <summary>
        /// Does the jobs one after the other, each with a timeout of ms milliseconds. A failed job
        /// does not stop the list; its Status tells. Returns NoError, the error of a lost
        /// connection, or an AbortException when a handler of OnAuftragReady set Abbruch.
        /// </summary>
        public async Task<Exception> Do_Aufträge_Async(List<Auftrag> As, int ms)
        {
            Exception result = new NoError();
            for (int i = 0; i < As.Count; i++)
            {
                As[i].Timeout = TimeSpan.FromMilliseconds(ms);
                Exception ex = await DoAuftrag(As[i]).ConfigureAwait(false);
                if ((ex is NotConnectedException) && (result is NoError))
                    result = ex;

                bool Abbruch = false;
                OnAuftragReady?.Invoke(As[i], out Abbruch);
                if (Abbruch)
                {
                    for (int j = i + 1; j < As.Count; j++)
                        As[j].Status = eStatus.ErrAuftragAbgebrochen;
                    result = new AbortException(String.Format("Aufträge nach {0} abgebrochen.", As[i]));
                    break;
                }
            }
            LastEx = result;
            return result;
        }

        private async Task<Exception> DoAuftrag(Auftrag A)
        {
            ushort handle = 0;
            ConcurrentDictionary<ushort, TaskCompletionSource<Byte[]>> w = waiting;
            try
            {
                NetworkStream s = stream;
                if (s == null)
                {
                    A.Status = eStatus.ErrNotConnected;
                    return new NotConnectedException(String.Format("Keine Verbindung zu {0}:{1}.", IpAddr, Port));
                }

                Exception ex = A.CreateSendData();
                if (!(ex is NoError))
                {
                    A.Status = eStatus.ErrAuftragPasstNichtZumProtokoll;
                    return ex;
                }

                do { handle = (ushort)Interlocked.Increment(ref lastHandle); } while (handle == 0);
                A.Handle = handle;

                Byte[] frame = new Byte[0];
                GarnenoData.wUInt16(ref frame, A.Handle, 0);
                GarnenoData.wUInt16(ref frame, (ushort)A.Protokoll, 2);
                GarnenoData.wUInt16(ref frame, (ushort)A.data.Length, 4);
                GarnenoData.wBytes(ref frame, A.data, 6, false);

                var reply = new TaskCompletionSource<Byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);
                w[handle] = reply;

                A.Timestamp_send = DateTime.Now;
                A.Status = eStatus.StatInArbeit;
                lock (sendLock)
                {
                    s.Write(frame, 0, frame.Length);
                }

                if (await Task.WhenAny(reply.Task, Task.Delay(A.Timeout)).ConfigureAwait(false) != reply.Task)
                {
                    A.Status = eStatus.ErrReadWriteTimeout;
                    return new TimeoutException(String.Format("{0}: keine Antwort nach {1}.", A, A.Timeout));
                }

                Byte[] data = await reply.Task.ConfigureAwait(false);
                if ((eProtokoll)GarnenoData.rUInt16(data, 2) == eProtokoll.AllgemeineAntwort)
                {
                    A.Status = (eStatus)(-1000 - GarnenoData.rUInt16(data, 7));
                    return new DevErrorException(A.Status);
                }

                lock (A.Sync)
                {
                    A.data = data;
                    A.GetReceivedData();
                }
                return new NoError();
            }
            catch (NotConnectedException ex)
            {
                A.Status = eStatus.ErrNotConnected;
                return ex;
            }
            catch (NotEnoughDataException ex)
            {
                A.Status = eStatus.ErrFalscheDatenlaenge;
                return ex;
            }
            catch (NotImplementedException ex)
            {
                A.Status = eStatus.ErrAuftragNotSupported;
                return ex;
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
                A.Status = eStatus.ErrNotConnected;
                return ex;
            }
            catch (Exception ex)
            {
                A.Status = eStatus.ErrProtokollfehler;
                return ex;
            }
            finally
            {
                TaskCompletionSource<Byte[]> r;
                w.TryRemove(handle, out r);
            }
        }

        /// <summary>
        /// Reads the replies of one connection and hands each to the job waiting for its Handle;
        /// replies nobody waits for (any more) are dropped. When the connection ends, every
        /// waiting job fails.
        /// </summary>
        private async Task ReceiveLoop(NetworkStream s, ConcurrentDictionary<ushort, TaskCompletionSource<Byte[]>> w)
        {
            try
            {
                while (true)
                {
                    Byte[] frame = new Byte[6];
                    await ReadAll(s, frame, 0, 6).ConfigureAwait(false);
                    Array.Resize(ref frame, 6 + GarnenoData.rUInt16(frame, 4));
                    await ReadAll(s, frame, 6, frame.Length - 6).ConfigureAwait(false);

                    TaskCompletionSource<Byte[]> reply;
                    if (w.TryRemove(GarnenoData.rUInt16(frame, 0), out reply))
                        reply.TrySetResult(frame);
                }
            }
            catch (Exception)
            {
                if (stream == s)
                    Close();
                foreach (ushort h in w.Keys)
                {
                    TaskCompletionSource<Byte[]> reply;
                    if (w.TryRemove(h, out reply))
                        reply.TrySetException(new NotConnectedException(String.Format("Verbindung zu {0}:{1} beendet.", IpAddr, Port)));
                }
            }
        }

        private static async Task ReadAll(NetworkStream s, Byte[] buf, int offset, int count)
        {
            while (count > 0)
            {
                int n = await s.ReadAsync(buf, offset, count).ConfigureAwait(false);
                if (n == 0)
                    throw new EndOfStreamException();
                offset += n;
                count -= n;
            }
        }
    }
}
