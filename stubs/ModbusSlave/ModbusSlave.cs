// Stand-in for a Modbus device (slave), such as the OBRINO device that 005 DataCollector polls.
// Answers Modbus function 3 (read holding registers) for one unit address, on 127.0.0.1 only:
//   --tcp PORT      Modbus TCP
//   --rtu-tcp PORT  Modbus RTU over TCP (as an Ethernet-to-RS485 converter)
//   --pty LINK      Modbus RTU on a serial line: a pseudo-terminal whose device LINK names (Linux)
//   --unit N        unit address (default 1); requests to other units get no answer, as on a bus
// The holding registers come from standard input: lines "ADDRESS VALUE" (decimal, VALUE 0..65535 or
// -32768..-1), read at any time while it runs; registers never set read 0.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace ModbusSlave
{
    public static class Program
    {
        static readonly ushort[] Registers = new ushort[65536];
        static byte Unit = 1;

        public static void Main(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--unit": Unit = byte.Parse(value); break;
                    case "--tcp": Listen(int.Parse(value), ServeTcp); break;
                    case "--rtu-tcp": Listen(int.Parse(value), client => ServeRtu(client.GetStream().Read, client.GetStream().Write)); break;
                    case "--pty": OpenPty(value); break;
                }
            }
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] parts = line.Split(new[] { ' ', '\t', '=' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2 && int.TryParse(parts[0], out int address) && int.TryParse(parts[1], out int value))
                    lock (Registers)
                        Registers[address] = (ushort)value;
            }
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>The answer PDU to a request PDU, null for no answer.</summary>
        static byte[] Answer(byte unit, byte[] pdu)
        {
            // In Modbus RTU, address 0 is a broadcast that every slave carries out without
            // replying. This stub treats 0 like any other address: it ignores it unless --unit 0
            // is given, and then it answers it.
            if (unit != Unit)
                return null;
            if (pdu[0] != 3)
                return new byte[] { (byte)(pdu[0] | 0x80), 1 };
            int start = (pdu[1] << 8) | pdu[2];
            int count = (pdu[3] << 8) | pdu[4];
            if (count < 1 || count > 125)
                return new byte[] { 0x83, 3 };
            if (start + count > Registers.Length)
                return new byte[] { 0x83, 2 };
            byte[] answer = new byte[2 + 2 * count];
            answer[0] = 3;
            answer[1] = (byte)(2 * count);
            lock (Registers)
                for (int i = 0; i < count; i++)
                {
                    answer[2 + 2 * i] = (byte)(Registers[start + i] >> 8);
                    answer[3 + 2 * i] = (byte)Registers[start + i];
                }
            return answer;
        }

        static void Listen(int port, Action<TcpClient> serve)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => { try { using (client) serve(client); } catch (IOException) { } }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        static void ServeTcp(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            byte[] header;
            while ((header = ReadExactly(stream, 7)) != null)
            {
                byte[] pdu = ReadExactly(stream, ((header[4] << 8) | header[5]) - 1);
                if (pdu == null)
                    return;
                byte[] answer = Answer(header[6], pdu);
                if (answer == null)
                    continue;
                byte[] frame = new byte[7 + answer.Length];
                Array.Copy(header, frame, 4);
                frame[4] = (byte)((answer.Length + 1) >> 8);
                frame[5] = (byte)(answer.Length + 1);
                frame[6] = header[6];
                Array.Copy(answer, 0, frame, 7, answer.Length);
                stream.Write(frame, 0, frame.Length);
            }
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                    return null;
            return buffer;
        }

        /// <summary>Modbus RTU on a byte stream: requests are 8-byte frames (address, function, 4 data bytes, CRC).</summary>
        static void ServeRtu(Func<byte[], int, int, int> read, Action<byte[], int, int> write)
        {
            List<byte> received = new List<byte>();
            byte[] buffer = new byte[256];
            int n;
            while ((n = read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < n; i++)
                    received.Add(buffer[i]);
                // Requests are cut out here as fixed 8-byte frames, checked by CRC and shifted one
                // byte forward on a mismatch. A Modbus RTU device on a real line instead ends a
                // frame after a silence of 3.5 character times, so it can take requests of other
                // lengths, while here those never match a frame.
                while (received.Count >= 8)
                {
                    byte[] frame = received.GetRange(0, 8).ToArray();
                    ushort crc = Crc16(frame, 6);
                    if (frame[6] != (byte)crc || frame[7] != (byte)(crc >> 8))
                    {
                        received.RemoveAt(0);
                        continue;
                    }
                    received.RemoveRange(0, 8);
                    byte[] answer = Answer(frame[0], new[] { frame[1], frame[2], frame[3], frame[4], frame[5] });
                    if (answer == null)
                        continue;
                    byte[] reply = new byte[answer.Length + 3];
                    reply[0] = frame[0];
                    Array.Copy(answer, 0, reply, 1, answer.Length);
                    crc = Crc16(reply, reply.Length - 2);
                    reply[reply.Length - 2] = (byte)crc;
                    reply[reply.Length - 1] = (byte)(crc >> 8);
                    write(reply, 0, reply.Length);
                }
            }
        }

        static ushort Crc16(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (ushort)(((crc & 1) != 0) ? ((crc >> 1) ^ 0xA001) : (crc >> 1));
            }
            return crc;
        }

        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc", SetLastError = true)] static extern int tcsetattr(int fd, int actions, byte[] termios);
        [DllImport("libc")] static extern void cfmakeraw(byte[] termios);
        [DllImport("libc", SetLastError = true)] static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern int symlink(string target, string link);

        /// <summary>A pseudo-terminal as the device's serial line; LINK points to the side a serial program opens.</summary>
        static void OpenPty(string link)
        {
            const int O_RDWR = 2, O_NOCTTY = 0x100;
            int master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
                throw new IOException("no pseudo-terminal: errno " + Marshal.GetLastWin32Error());
            string device = Marshal.PtrToStringAnsi(ptsname(master));
            byte[] termios = new byte[64];
            tcgetattr(master, termios);
            cfmakeraw(termios);
            tcsetattr(master, 0, termios);
            // Keeps the line's device open, so reading the master waits for data instead of failing
            // while no serial program has it open.
            open(device, O_RDWR | O_NOCTTY);
            File.Delete(link);
            if (symlink(device, link) != 0)
                throw new IOException("symlink " + link + ": errno " + Marshal.GetLastWin32Error());
            new Thread(() => ServeRtu(
                (b, o, c) => (int)read(master, b, (IntPtr)c),
                (b, o, c) => write(master, b, (IntPtr)c))) { IsBackground = true }.Start();
        }
    }
}
