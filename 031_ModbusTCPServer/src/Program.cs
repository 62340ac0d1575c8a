using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TalriTra;
using CalsaVo;
using SWTOOLS;

namespace Modbus_TCP_Server
{
    class Program
    {
        static String IpAddr = "127.0.0.1";
        static UInt16 BasePort = 9000;
        const  Int32  BufferSize = 4 * 1024;

        static bool ServerRunning = true;

        static List<TcpListener> TCPservers = new List<TcpListener>();
        static List<Task> Listeners = new List<Task>();
        static List<BuskopplerInfo> ModbusBKs;
        
        static void Main(string[] args)
        {
            // Registers the code page encodings, which .NET Core does not include by default.
            Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

            // The return value is ignored; an invalid IP or port is only reported and the program
            // continues with what was parsed.
            CheckParams(args);
            Console.WriteLine($"PQM-IP-Adresse für Modbus-TCP-Server: {IpAddr}");
            Console.WriteLine($"PQM-Baseport für Modbus-TCP-Server: {BasePort}");

            // zum abfragen der Buskoppler aus dem PQM mit Modbus (auf Port 8000)
            PQM_Com pqm = new PQM_Com(IpAddr, 8000);

            try
            {
                pqm.Connect();

                // Only a NoError result continues; any other result ends the program before any
                // listener is started.
                if (!(PQM_Commands.GetModbuskopplers(pqm, out ModbusBKs) is NoError))
                    return;
            }
            finally
            {
                // The query connection is closed in every case; each client later opens its own
                // connection.
                pqm.Close();
            }

            try
            {
                foreach (BuskopplerInfo bk in ModbusBKs)
                {
                    // Each coupler listens on BasePort plus its ID. Example: base 9000 and coupler
                    // 3 give port 9003. The sum is an int, so values past 65535 make the
                    // constructor throw. With the PQM on this machine (/IP=127.0.0.1) the servers
                    // listen on the loopback interface only, else on all interfaces.
                    IPAddress pqmAdr;
                    bool pqmLocal = IPAddress.TryParse(IpAddr, out pqmAdr) && IPAddress.IsLoopback(pqmAdr);
                    TcpListener tcpServer = new TcpListener(pqmLocal ? IPAddress.Loopback : IPAddress.Any, BasePort + bk.ID);

                    Console.WriteLine($"Modbus-TCP-Server für Buskoppler {bk.ID}: \"{bk.Name}\" hört an Port {BasePort + bk.ID}...");

                    TCPservers.Add(tcpServer);  // zum beenden in finally

                    tcpServer.Start();

                    Listeners.Add(ListenForClients(tcpServer, bk)); // asynchron beginnt hier auf einen Client zu warten. 
                }

                Console.ReadLine();             // Anwendung läuft solange bis eine Konsoleneingabe erfolgt
            }
            finally
            {
                ServerRunning = false;  // the accept loops end at the stopped listeners
                foreach (TcpListener tcp in TCPservers)
                    tcp.Stop();
                Task.WaitAll(Listeners.ToArray());
            }

            // Mono ends the process only when its idle pool threads wake (5 to 60 s); end it now.
            Environment.Exit(0);
        }

        static bool CheckParams(String[] args)
        {
            bool result = true;

            foreach (String arg in args)
            {
                String tmp = arg.Trim().ToUpper();

                if (tmp.StartsWith("/IP"))
                {
                    // The argument was upper-cased above, so the extracted value is upper case as
                    // well.
                    IpAddr = swtools.GetEintrag(tmp, 0, "=", " |/", false).Trim();

                    if (!swtools.IsValidIPAddr(IpAddr))
                    {
                        result = false;
                        Console.WriteLine($"\"{IpAddr}\" is keine gültige IP-Adresse!");
                    }
                }
                else if (tmp.StartsWith("/BASEPORT"))
                {
                    String sPort = swtools.GetEintrag(tmp, 0, "=", " |/", false).Trim();

                    if (!UInt16.TryParse(sPort, out BasePort))
                    {
                        result = false;
                        Console.WriteLine($"\"{sPort}\" ist keine gültige Basis-Portnummer!");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The first await returns control to Main, so one loop per listener runs alongside the
        /// console wait. Stop at the close of Main ends the waiting accept and so the loop; Main
        /// waits for the loops before it exits.
        /// </summary>
        static async Task ListenForClients(TcpListener tcpServer, BuskopplerInfo bk)
        {
            while (ServerRunning)
            {
                TcpClient tcpClient;
                try { tcpClient = await tcpServer.AcceptTcpClientAsync(); }
                catch (Exception) when (!ServerRunning) { return; }

                Console.WriteLine($"Client {tcpClient.Client.RemoteEndPoint} Connected!");

                // Not awaited, so the next client is accepted while this one is served.
                ProcessClient(tcpClient, bk);
            }
        }

        static async void ProcessClient(TcpClient tcpClient, BuskopplerInfo bk)
        {
            // jeder Client bekommt sein eigenes PQM-Com-Objekt
            PQM_Com pqm = new PQM_Com(IpAddr, 8000);

            // A failed connect only logs; requests are still read and answered, and each one gets
            // an exception response built from the failed call.
            if (!pqm.Connect())
            {
                Console.WriteLine($"Verbindung zu {pqm.IpAddr} konnte nicht hergestellt werden!\n{pqm.LastEx.Message}"); 
            }

            try
            { 
                // One request is answered per pass. The returned Exception is not checked, so a
                // parse or length error only skips the answer and the loop keeps serving the
                // client.
                do
                {
                    await Do_ModbusAuftragAndRespondAsync(tcpClient, pqm, bk);
                }
                while (ServerRunning && IsConnected(tcpClient));
            }
            finally
            {
                pqm.Close();
                Console.WriteLine($"Connection to {tcpClient.Client.RemoteEndPoint} is closed!");
            }
        }

        static async Task<Exception> Do_ModbusAuftragAndRespondAsync(TcpClient tcpClient, PQM_Com pqm, BuskopplerInfo bk)
        {
            Exception result;

            try
            {
                // Exception vom Stream-Setup
                NetworkStream stream = tcpClient.GetStream();

                // able to read from network stream?
                if (stream.CanRead)
                {
                    Byte[] bRequest = new Byte[BufferSize];

                    // Wait for request
                    Int32 requestLength = await stream.ReadAsync(bRequest, 0, BufferSize);

                    // Zero bytes read means the client closed its side; this falls through and
                    // returns NoError, and the loop in ProcessClient then ends when IsConnected
                    // sees the closed socket.
                    if (requestLength != 0)
                    {
                        Console.Write("Request : ");
                        for (int i = 0; i < requestLength; i++)
                        {
                            Console.Write($"{bRequest[i]:X2} ");
                        }
                        Console.WriteLine();

                        ModbusTcpProtokoll mbp;

                        // Exception vom Parsing
                        result = ParseRequest(bRequest, out mbp);
                        
                        if (!(result is NoError))
                            return result;

                        // Längenfeld muss zu den empfangenen Bytes passen (Unit-Ident + FCode + Daten)
                        if ((mbp.DataBytesCount < 2) || (6 + mbp.DataBytesCount > requestLength))
                            return new FormatException($"Ungültige Längenangabe {mbp.DataBytesCount} bei {requestLength} empfangenen Bytes!");

                        // ModbusRequest to PQM

                        Auftrag_Raw a = new Auftrag_Raw(eProtokoll.MODBUS_Anfrage, bk.ID);

                        a.wByte(mbp.UnitIdent, 0);
                        a.wByte(mbp.FCode, 1);

                        Byte[] bTransport = new Byte[mbp.DataBytesCount-2];

                        // The payload after unit id and function code starts at offset 8 and is
                        // DataBytesCount-2 bytes long; the length check above keeps this copy
                        // inside the received bytes. Example: length field 6 gives 4 bytes copied
                        // from offsets 8 to 11.
                        Array.Copy(bRequest, 8, bTransport, 0, bTransport.Length);

                        a.wBytes(bTransport, 2, false);
                        a.Timeout = new TimeSpan(0, 0, 5);

                        // Response vom PQM. Exception vom PQM
                        result = await pqm.Do_Auftrag_Async(a);

                        Byte[] bResponse = new Byte[0];

                        GarnenoData.wUInt16(ref bResponse, mbp.TransactionNo, 0);
                        GarnenoData.wUInt16(ref bResponse, mbp.ProtocolIdent, 2);
                        GarnenoData.wByte(ref bResponse, mbp.UnitIdent, 6);

                        if ((result is NoError) &&
                            (a.Status == eStatus.StatFertig))
                        {
                            // Byte 7: FCode für die Antwort wenn kein Fehler

                            Array.Resize(ref bResponse, 7 + a.ReceiveData.Length);
                            Array.Copy(a.ReceiveData, 0, bResponse, 7, a.ReceiveData.Length);
                        }
                        else
                        {
                            // Byte 7: FCode für die Antwort wenn Fehler (+128)

                            GarnenoData.wByte(ref bResponse, (byte)(mbp.FCode + 128), 7);

                            if (a.Status == eStatus.DevErrAdressFehler)
                            {
                                // Byte 8: ModbusErrorCode 02
                                GarnenoData.wByte(ref bResponse, 02, 8);
                            }
                            else
                            {
                                if (a.Status == eStatus.DevErrDatenlängePasstNichtZumProtokoll)
                                {
                                    // Byte 8: ModbusErrorCode 03
                                    GarnenoData.wByte(ref bResponse, 03, 8);
                                }
                                else
                                {
                                    if (a.Status == eStatus.DevErrGeraetBusy)
                                    {
                                        // Byte 8: ModbusErrorCode 06
                                        GarnenoData.wByte(ref bResponse, 06, 8);
                                    }
                                    else
                                    {
                                        // Byte 8: ModbusErrorCode 11 bei allen übrigen Fehlern
                                        GarnenoData.wByte(ref bResponse, 11, 8);
                                    }
                                }
                            }
                        }

                        // The MBAP length counts the unit id plus the PDU: the meter's answer
                        // length plus one, or 3 for an exception answer (unit, FCode+128, code).
                        GarnenoData.wUInt16(ref bResponse, (UInt16)(bResponse.Length - 6), 4);

                        // Sending Response
                        await stream.WriteAsync(bResponse, 0, bResponse.Length);

                        Console.Write("Response: ");
                        for (int i = 0; i < bResponse.Length; i++)
                        {
                            Console.Write($"{bResponse[i]:X2} ");
                        }
                        Console.WriteLine();
                        Console.WriteLine();

                        // result von pqm.Do_Auftrag
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                return ex;
            }

            result = new NoError();
            return result;
        }

        static bool IsConnected(TcpClient tcp)
        {
            // Poll with timeout 0 does not block. Readable with a peek of 0 bytes means an orderly
            // close by the peer; readable with data means a pending request. Not readable counts
            // as connected.
            if (tcp.Client.Poll(0, SelectMode.SelectRead))
            {
                byte[] buff = new byte[1];

                try
                {
                    // Peek leaves the byte in the socket so the next ReadAsync still sees the
                    // whole request.
                    if (tcp.Client.Receive(buff, SocketFlags.Peek) == 0)
                    {
                        // Client disconnected
                        return false;
                    }
                    else
                        return true;
                }
                catch
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads fixed offsets up to byte 11; a failed read is returned as the exception, and mbp
        /// then holds only the fields set before it.
        /// </summary>
        static Exception ParseRequest(Byte[] bRequest, out ModbusTcpProtokoll mbp)
        {
            mbp = new ModbusTcpProtokoll();

            try
            {
                mbp.TransactionNo = GarnenoData.rUInt16(bRequest, 0);
                mbp.ProtocolIdent = GarnenoData.rUInt16(bRequest, 2);
                mbp.DataBytesCount = GarnenoData.rUInt16(bRequest, 4);
                mbp.UnitIdent = GarnenoData.rByte(bRequest, 6);
                mbp.FCode = GarnenoData.rByte(bRequest, 7);

                // StartAddr and RegisterCount are read but not used when the request is forwarded.
                mbp.StartAddr = GarnenoData.rUInt16(bRequest, 8);
                mbp.RegisterCount = GarnenoData.rUInt16(bRequest, 10);
            }
            catch (Exception ex)
            {
                return ex;
            }

            return new NoError();
        }
    }

    class ModbusTcpProtokoll
    {
        public UInt16 TransactionNo;
        public UInt16 ProtocolIdent;
        public UInt16 DataBytesCount;
        public byte UnitIdent;
        public byte FCode;

        // FCode 1 + 2
        public UInt16 StartAddr;
        public UInt16 RegisterCount;

        // FCode 3 +4
        public byte ModbusUserDataCount;
        public byte[] ModbusUserData;
    }
}
