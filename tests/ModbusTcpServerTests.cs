using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Modbus TCP gateway (031) as a process, on the meter-gateway stand-in (127.0.0.1:8000)
    /// with Modbus coupler 2 and an RTU slave at unit 1; a Modbus TCP client on 127.0.0.1.
    /// </summary>
    public class ModbusTcpServerTests : IClassFixture<ModbusTcpServerTests.Gateway>
    {
        public sealed class Gateway : IDisposable
        {
            readonly CalsaVoTests.Pqm pqm;
            readonly ConsoleProgram server;
            public readonly int Port;

            public Gateway()
            {
                pqm = new CalsaVoTests.Pqm("coupler 2 2500 100 000102 MODBUS Modbus-Koppler", "modbus 2 1");
                try { server = Start(out Port); }
                catch
                {
                    pqm.Dispose();
                    throw;
                }
            }

            /// <summary>A gateway process whose coupler 2 listens on a free port.</summary>
            public static ConsoleProgram Start(out int port)
            {
                int p = port = SwcomTests.FreePort();

                var server = new ConsoleProgram(ConsoleProgram.PartExe("031_ModbusTCPServer", "ModbusTCPServer.exe"), "/IP=127.0.0.1", "/BASEPORT=" + (port - 2));
                try { server.WaitUntil(() => server.Output.Contains("an Port " + p), 30000); }
                catch
                {
                    server.Dispose();
                    throw;
                }
                return server;
            }

            public void Dispose()
            {
                // A line on its input ends the server; one that does not end within 10 s is killed.
                try { server.Input.WriteLine(); } catch (IOException) { }
                server.WaitForExit(10000);
                server.Dispose();
                pqm.Dispose();
            }
        }

        readonly Gateway gw;
        public ModbusTcpServerTests(Gateway gw) { this.gw = gw; }

        static byte[] Request(TcpClient c, ushort tid, byte unit, params byte[] pdu)
        {
            byte[] req = Frame(tid, unit, pdu);
            NetworkStream s = c.GetStream();
            s.Write(req, 0, req.Length);
            byte[] buf = new byte[260];
            int n = s.Read(buf, 0, buf.Length);
            return buf.Take(n).ToArray();
        }

        static byte[] Frame(ushort tid, byte unit, params byte[] pdu) =>
            new byte[] { (byte)(tid >> 8), (byte)tid, 0, 0, 0, (byte)(pdu.Length + 1), unit }.Concat(pdu).ToArray();

        [Fact]
        public void InputLine_EndsTheGatewayWithExitCodeZero()
        {
            // Its accept loops raced the stopped listeners and failed about one end in four: ten ends.
            for (int i = 0; i < 10; i++)
                using (var server = Gateway.Start(out _))
                {
                    server.Input.WriteLine();
                    Assert.True(server.WaitForExit(10000), server.Output);
                    Assert.True(server.ExitCode == 0, "exit code " + server.ExitCode + "\n" + server.Output);
                }
        }

        [Fact]
        public void WritesRegisters_ReadsThemBack()
        {
            using (var c = new TcpClient())
            {
                c.ReceiveTimeout = 10000;
                c.Connect(IPAddress.Loopback, gw.Port);
                // 16: write 2 registers at 100; 6: write one at 102; 3: read 3 from 100
                Assert.Equal(Frame(1, 1, 16, 0, 100, 0, 2), Request(c, 1, 1, 16, 0, 100, 0, 2, 4, 0x12, 0x34, 0xAB, 0xCD));
                Assert.Equal(Frame(2, 1, 6, 0, 102, 0, 42), Request(c, 2, 1, 6, 0, 102, 0, 42));
                Assert.Equal(Frame(3, 1, 3, 6, 0x12, 0x34, 0xAB, 0xCD, 0, 42), Request(c, 3, 1, 3, 0, 100, 0, 3));
            }
        }

        [Fact]
        public void ExceptionReplies_HaveLengthThree()
        {
            using (var c = new TcpClient())
            {
                c.ReceiveTimeout = 10000;
                c.Connect(IPAddress.Loopback, gw.Port);
                // illegal function, answered by the slave
                Assert.Equal(Frame(7, 1, 0x2B | 0x80, 1), Request(c, 7, 1, 0x2B, 0x0E, 1, 0));
                // a unit no slave answers: the gateway's own exception, "target device failed to respond"
                Assert.Equal(Frame(8, 9, 3 | 0x80, 0x0B), Request(c, 8, 9, 3, 0, 100, 0, 3));
            }
        }
    }
}
