// Stand-in for TOOLS\comserver.exe, the outside COM-to-TCP bridge that 030 SerialPort_Emulation.SerialPort
// starts and talks to on 127.0.0.1:7777.
// Called as: comserver PORT BAUD -n --parity N|O|E|M|S --stopbits 1|2|1.5
// Opens the serial device PORT (a Linux device path such as /dev/ttyUSB0) raw, 8 data bits, with the given
// baud rate, parity and stop bits, listens on 127.0.0.1:7777 and passes bytes both ways between the
// connected TCP client and the device.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace comserver
{
    public static class Program
    {
        const int Port = 7777;
        static volatile Socket Client;

        public static int Main(string[] args)
        {
            string device = args[0];
            int baud = int.Parse(args[1]);
            string parity = "N", stopbits = "1";
            for (int i = 2; i + 1 < args.Length; i++)
            {
                if (args[i] == "--parity") parity = args[i + 1].ToUpperInvariant();
                if (args[i] == "--stopbits") stopbits = args[i + 1];
            }

            int fd = OpenSerial(device, baud, parity, stopbits);
            TcpListener listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Console.Error.WriteLine("comserver: {0} {1} {2} {3} on 127.0.0.1:{4}", device, baud, parity, stopbits, Port);

            new Thread(() =>
            {
                byte[] buffer = new byte[256];
                IntPtr n;
                while ((long)(n = read(fd, buffer, (IntPtr)buffer.Length)) > 0)
                {
                    try { Client?.Send(buffer, (int)n, SocketFlags.None); }
                    catch (SocketException) { }
                    catch (ObjectDisposedException) { }
                }
                Console.Error.WriteLine("comserver: {0} closed", device);
                Environment.Exit(1);
            }) { IsBackground = true }.Start();

            while (true)
            {
                using (Socket client = listener.AcceptSocket())
                {
                    Client = client;
                    byte[] buffer = new byte[256];
                    int n;
                    try
                    {
                        while ((n = client.Receive(buffer)) > 0)
                            write(fd, buffer, (IntPtr)n);
                    }
                    catch (SocketException) { }
                    Client = null;
                }
            }
        }

        [DllImport("libc", SetLastError = true)] static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc", SetLastError = true)] static extern int tcsetattr(int fd, int actions, byte[] termios);
        [DllImport("libc")] static extern void cfmakeraw(byte[] termios);
        [DllImport("libc", SetLastError = true)] static extern int cfsetspeed(byte[] termios, uint speed);
        [DllImport("libc", SetLastError = true)] static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern IntPtr write(int fd, byte[] buffer, IntPtr count);

        static int OpenSerial(string device, int baud, string parity, string stopbits)
        {
            const int O_RDWR = 2, O_NOCTTY = 0x100;
            const uint CSTOPB = 0x40, PARENB = 0x100, PARODD = 0x200, CMSPAR = 0x40000000;
            int fd = open(device, O_RDWR | O_NOCTTY);
            if (fd < 0)
                throw new IOException("cannot open " + device + ": errno " + Marshal.GetLastWin32Error());
            byte[] termios = new byte[64];   // struct termios (Linux): c_iflag, c_oflag, c_cflag, c_lflag, ...
            if (tcgetattr(fd, termios) != 0)
                throw new IOException(device + " is no serial device: errno " + Marshal.GetLastWin32Error());
            cfmakeraw(termios);
            uint cflag = BitConverter.ToUInt32(termios, 8);
            switch (parity)
            {
                case "O": cflag |= PARENB | PARODD; break;
                case "E": cflag |= PARENB; break;
                case "M": cflag |= PARENB | CMSPAR | PARODD; break;
                case "S": cflag |= PARENB | CMSPAR; break;
            }
            if (stopbits != "1")
                cflag |= CSTOPB;
            BitConverter.GetBytes(cflag).CopyTo(termios, 8);
            cfsetspeed(termios, BaudConstant(baud));
            if (tcsetattr(fd, 0, termios) != 0)
                throw new IOException("cannot set " + device + ": errno " + Marshal.GetLastWin32Error());
            return fd;
        }

        static uint BaudConstant(int baud)
        {
            switch (baud)
            {
                case 1200: return 9;
                case 2400: return 11;
                case 4800: return 12;
                case 9600: return 13;
                case 19200: return 14;
                case 38400: return 15;
                case 57600: return 4097;
                case 115200: return 4098;
                default: throw new ArgumentException("baud rate " + baud);
            }
        }
    }
}
