/*
 * Reads holding registers over one of three transports chosen at construction: a SerialPort by
 * port name, a SerialPort over TCP, or a TcpClient speaking Modbus TCP. Whether serialport is null
 * decides the path in Connected, Connect, Disconnect and ReadHoldingRegisters.
 * ReadHoldingRegisters builds the request body, RequestRtu or RequestTcp frames, sends and unwraps
 * it, and the static converters combine registers into 32-bit values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

using SerialPort_Emulation;

namespace Modbus_Client
{
    /// <summary>
    /// Modbus-Master: liest Holding-Register (Funktion 3) eines Geräts über Modbus RTU (serielle
    /// Schnittstelle über den Comserver, oder RTU über TCP zu einem Ethernet-zu-RS485-Wandler)
    /// oder über Modbus TCP. Die serielle Schnittstelle ist die Emulation SerialPort_Emulation.SerialPort,
    /// daher steht die Klasse in deren Assembly.
    /// </summary>
    public class ModbusClient
    {
        /// <summary>
        /// Reihenfolge der Register eines 32-Bit-Werts: LowHigh = das erste Register ist das niederwertige Wort.
        /// </summary>
        public enum RegisterOrder { LowHigh }

        /// <summary>
        /// Milliseconds; used as the TCP send and receive timeouts and as the polling deadline in
        /// RequestRtu.
        /// </summary>
        private const int ResponseTimeout = 1000;

        /// <summary>
        /// Null only for Modbus TCP; being readonly, the same object is closed by Disconnect and
        /// used again by Connect.
        /// </summary>
        private readonly SerialPort serialport;
        private readonly string ipAddress;
        private readonly int port;
        private TcpClient tcpClient;
        /// <summary>
        /// Incremented before each TCP request, so the first uses 1; as a ushort it wraps from
        /// 65535 to 0.
        /// </summary>
        private ushort transactionIdentifier;
        /// <summary>
        /// Shared by DataReceivedHandler and RequestRtu; every access locks on the list itself.
        /// </summary>
        private readonly List<byte> receiveBuffer = new List<byte>();

        /// <summary>
        /// Modbus RTU über eine serielle Schnittstelle (der Comserver wird beim Verbinden gestartet).
        /// </summary>
        public ModbusClient(string serialPort, Parity parity, StopBits stopBits, int baudrate)
        {
            serialport = new SerialPort() { PortName = serialPort, Parity = parity, StopBits = stopBits, BaudRate = baudrate };
            serialport.DataReceived += DataReceivedHandler;
        }

        /// <summary>
        /// Verbindung über TCP: rtuOverTcp = true für Modbus RTU zu einem Ethernet-zu-RS485-Wandler
        /// (externer Comserver), false für Modbus TCP.
        /// </summary>
        public ModbusClient(string ipAddress, int port, bool rtuOverTcp)
        {
            this.ipAddress = ipAddress;
            this.port = port;
            if (rtuOverTcp)
            {
                serialport = new SerialPort(ipAddress, port, true);
                serialport.DataReceived += DataReceivedHandler;
            }
        }

        public bool Connected
        {
            get
            {
                if (serialport != null)
                    return serialport.IsOpen;
                return (tcpClient != null) && tcpClient.Connected;
            }
        }

        public bool Connect()
        {
            if (serialport != null)
                return serialport.Open();
            try
            {
                // On SocketException the client is nulled, so Connected reports false and requests
                // throw IOException until a later Connect succeeds.
                tcpClient = new TcpClient();
                tcpClient.Connect(ipAddress, port);
                tcpClient.ReceiveTimeout = ResponseTimeout;
                tcpClient.SendTimeout = ResponseTimeout;
                return true;
            }
            catch (SocketException)
            {
                tcpClient = null;
                return false;
            }
        }

        public void Disconnect()
        {
            if (serialport != null)
            {
                if (serialport.IsOpen)
                    serialport.Close();
            }
            else if (tcpClient != null)
            {
                tcpClient.Close();
                tcpClient = null;
            }
        }

        public bool Reconnect()
        {
            Disconnect();
            return Connect();
        }

        /// <summary>
        /// Liest quantity Holding-Register ab startingAddress vom Gerät unitIdentifier (Funktion 3).
        /// Keine Antwort: TimeoutException; Verbindungsfehler: IOException; Fehlerantwort des Geräts: InvalidOperationException.
        /// </summary>
        public int[] ReadHoldingRegisters(int startingAddress, int quantity, byte unitIdentifier)
        {
            // Address and quantity go big-endian: address 300 and 2 registers give 03 01 2C 00 02.
            byte[] pdu = { 3, (byte)(startingAddress >> 8), (byte)startingAddress, (byte)(quantity >> 8), (byte)quantity };
            byte[] response = (serialport != null) ? RequestRtu(unitIdentifier, pdu) : RequestTcp(unitIdentifier, pdu);
            // response: Funktion, Bytezahl, Daten
            if ((response[0] & 0x80) != 0)
                throw new InvalidOperationException(string.Format("Modbus-Fehlerantwort {0} auf Funktion {1}", response[1], response[0] & 0x7F));
            // The byte count must be two per register, e.g. 4 for 2 registers.
            if (response[1] != 2 * quantity)
                throw new InvalidOperationException("Modbus-Antwort mit falscher Länge");
            int[] registers = new int[quantity];
            for (int i = 0; i < quantity; i++)
                registers[i] = (response[2 + 2 * i] << 8) | response[3 + 2 * i];
            return registers;
        }

        /// <summary>
        /// Registers {0x0001, 0x0002} at offset 0 give 0x00020001 = 131073; a high word of 0x8000
        /// or more makes the result negative.
        /// </summary>
        public static int ConvertRegistersToInt32(int[] registers, RegisterOrder registerOrder, int offset)
        {
            // LowHigh: registers[offset] ist das niederwertige, registers[offset + 1] das höherwertige Wort.
            return (int)(((uint)(registers[offset + 1] & 0xFFFF) << 16) | (uint)(registers[offset] & 0xFFFF));
        }

        public static float ConvertRegistersToFloat(int[] registers, RegisterOrder registerOrder, int offset)
        {
            // Reinterprets the 32 bits as a float instead of converting the number: high word
            // 0x3F80 with low word 0 gives 1.0.
            return BitConverter.ToSingle(BitConverter.GetBytes(ConvertRegistersToInt32(registers, registerOrder, offset)), 0);
        }

        private byte[] RequestTcp(byte unitIdentifier, byte[] pdu)
        {
            if (tcpClient == null)
                throw new IOException("Keine Verbindung");
            transactionIdentifier++;
            // Header: transaction ID in bytes 0-1, protocol ID left 0 in bytes 2-3, length in 4-5
            // counting unit ID plus PDU; a 5-byte PDU gives a 12-byte frame with length 6.
            byte[] frame = new byte[7 + pdu.Length];
            frame[0] = (byte)(transactionIdentifier >> 8);
            frame[1] = (byte)transactionIdentifier;
            frame[4] = (byte)((pdu.Length + 1) >> 8);
            frame[5] = (byte)(pdu.Length + 1);
            frame[6] = unitIdentifier;
            Array.Copy(pdu, 0, frame, 7, pdu.Length);
            try
            {
                NetworkStream stream = tcpClient.GetStream();
                stream.Write(frame, 0, frame.Length);
                while (true)
                {
                    byte[] header = ReadExactly(stream, 7);
                    int length = (header[4] << 8) | header[5];
                    // The length includes the unit ID already read in header[6], so the body
                    // starts with the function byte, as ReadHoldingRegisters expects.
                    byte[] response = ReadExactly(stream, length - 1);
                    // Antworten auf frühere, abgelaufene Anfragen werden übergangen.
                    if (((header[0] << 8) | header[1]) == transactionIdentifier)
                        return response;
                }
            }
            // Mono meldet das Ablaufen des ReceiveTimeout als WouldBlock.
            catch (IOException Ex) when ((Ex.InnerException as SocketException)?.SocketErrorCode is SocketError.TimedOut or SocketError.WouldBlock)
            {
                // Only timeouts are turned into TimeoutException; other IOExceptions, such as a
                // closed connection from ReadExactly, pass through.
                throw new TimeoutException("Keine Antwort vom Gerät", Ex);
            }
        }

        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                // Read may return fewer bytes than asked, hence the loop; 0 means the other side
                // closed the connection.
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    throw new IOException("Verbindung vom Gerät getrennt");
                read += n;
            }
            return buffer;
        }

        private byte[] RequestRtu(byte unitIdentifier, byte[] pdu)
        {
            // Unit ID, PDU, then CRC low byte first; a 5-byte PDU gives 8 bytes, the CRC covering
            // the first 6.
            byte[] frame = new byte[pdu.Length + 3];
            frame[0] = unitIdentifier;
            Array.Copy(pdu, 0, frame, 1, pdu.Length);
            ushort crc = Crc16(frame, frame.Length - 2);
            frame[frame.Length - 2] = (byte)crc;
            frame[frame.Length - 1] = (byte)(crc >> 8);

            // Clearing before sending drops leftover bytes from an earlier reply, which would
            // otherwise be parsed as this answer.
            lock (receiveBuffer)
                receiveBuffer.Clear();
            try
            {
                serialport.Write(frame, 0, frame.Length);
            }
            catch (Exception Ex) when (Ex is SocketException || Ex is ObjectDisposedException)
            {
                throw new IOException("Keine Verbindung", Ex);
            }

            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < ResponseTimeout)
            {
                lock (receiveBuffer)
                {
                    // Antwort: Adresse, Funktion, Bytezahl bzw. Fehlercode, Daten, CRC
                    if (receiveBuffer.Count >= 5)
                    {
                        // Five bytes fix the length: an exception reply is always 5 bytes, a
                        // normal one byte count + 5, e.g. 9 for 2 registers.
                        int length = ((receiveBuffer[1] & 0x80) != 0) ? 5 : receiveBuffer[2] + 5;
                        if (receiveBuffer.Count >= length)
                        {
                            // Bytes beyond length stay buffered until the next request clears
                            // them.
                            byte[] response = receiveBuffer.GetRange(0, length).ToArray();
                            crc = Crc16(response, length - 2);
                            if ((response[0] != unitIdentifier) || (response[length - 2] != (byte)crc) || (response[length - 1] != (byte)(crc >> 8)))
                                throw new InvalidOperationException("Modbus-RTU-Antwort mit falscher Adresse oder CRC");
                            // Strips address and CRC, leaving the same shape RequestTcp returns: 9
                            // bytes give 6.
                            byte[] result = new byte[length - 3];
                            Array.Copy(response, 1, result, 0, result.Length);
                            return result;
                        }
                    }
                }
                // Polls every 2 ms until the deadline; meanwhile only DataReceivedHandler adds
                // bytes.
                Thread.Sleep(2);
            }
            throw new TimeoutException("Keine Antwort vom Gerät");
        }

        private void DataReceivedHandler(object sender, SerialDataReceivedEventArgs e)
        {
            int count = serialport.BytesToRead;
            byte[] data = new byte[count];
            int read = serialport.Read(data, 0, count);
            lock (receiveBuffer)
                for (int i = 0; i < read; i++)
                    receiveBuffer.Add(data[i]);
        }

        private static ushort Crc16(byte[] data, int length)
        {
            // Modbus CRC-16: start at 0xFFFF and, for each of the 8 bits of every byte, shift
            // right and apply 0xA001 when the dropped bit was 1.
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (ushort)(((crc & 1) != 0) ? ((crc >> 1) ^ 0xA001) : (crc >> 1));
            }
            return crc;
        }
    }
}
