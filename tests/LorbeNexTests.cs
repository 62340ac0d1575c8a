/*
 * Starts LorbeNex.exe under Mono from a temporary copy of its output folder, with a Modbus slave
 * process beside it. The tests then drive LorbeNex over its HTTP API on port 5000. Slave writes
 * register values to the slave's standard input; LorbeNex writes CONSETUP.XML before starting and
 * waits until Time/GetTime answers. Values polls a data view until every value has the wanted
 * status, so tests wait for the collector instead of sleeping a fixed time. Both helpers kill
 * their process and its direct children on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Web.Script.Serialization;
using Xunit;

namespace Tests
{
    /// <summary>
    /// LorbeNex (037) as a process on 127.0.0.1:5000, with the DataCollector (005) polling the Modbus slave stand-in.
    /// </summary>
    public class LorbeNexTests
    {
        /// <summary>
        /// All tests use this fixed port, so only one LorbeNex can run at a time.
        /// </summary>
        const string Url = "http://127.0.0.1:5000/api/";
        static readonly string TestBin = AppDomain.CurrentDomain.BaseDirectory;

        [Fact]
        public void DataViewOverModbusTcp_ListedAddedAndReadScaled_UnknownIdGivesNoValues()
        {
            // The slave gets a free TCP port and the setup points LorbeNex at it; LorbeNex is
            // disposed before the slave.
            using (var slave = new Slave("--tcp", out int port))
            using (var lx = new LorbeNex(Setup("TCP", "127.0.0.1", port)))
            {
                // U 2305 * 0.1, I 1234 * 0.01, cos phi -950 * 0.001, P (Int32 low word first) 70000, f 5000 * 0.01, T 650 * 0.1 - 40
                slave.Set(0, 2305, 1, 1234, 2, -950, 3, 70000 & 0xFFFF, 4, 70000 >> 16, 5, 5000, 6, 650);

                var list = Maps(Json(lx.Get("DataView/GetDataViewList/0")));
                // Each view is read as its id and name joined by a space.
                Assert.Equal(new[] { "1 Netzmesswerte", "2 Status" }, list.Select(v => v["id"] + " " + v["name"]));

                lx.Post("DataView/PostDataView/1001");
                // 230.5, 12.34, -0.95, 70000, 50 and 25 follow from the scaling above; Near allows
                // 0.001 of rounding.
                Assert.Equal(new[] { 230.5, 12.34, -0.95, 70000, 50, 25 }, lx.ValidValues(1001), new Near());

                lx.Post("DataView/PostDataView/99001");
                // An unknown view returns no values at all, rather than values with an error
                // status.
                Assert.Empty(Json(lx.Get("DataView/GetDataViewValues/99001")));
            }
        }

        [Fact]
        public void DataViewOnAUnitThatDoesNotAnswer_ReportsTimeout()
        {
            using (var slave = new Slave("--tcp", out int port))
            using (var lx = new LorbeNex(Setup("TCP", "127.0.0.1", port)))
            {
                // view 1 on unit 3; the slave answers unit 1 only
                lx.Post("DataView/PostDataView/1003");
                // Status -1 waits until every value of the view reports a timeout; otherwise it
                // throws after 20 s.
                lx.Values(1003, -1);
            }
        }

        [Fact]
        public void DataViewOverRtuThroughSerialEmulation_ReadsScaledValues_AndFollowsAChangedSetup()
        {
            // Two unique paths under the temp folder for the slaves' pseudo-terminal links,
            // removed in finally.
            string linkA = Path.Combine(Path.GetTempPath(), "garneno-ttyA-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            string linkB = linkA.Replace("ttyA", "ttyB");
            try
            {
                using (var deviceA = new Slave("--pty", linkA, "--unit", "3"))
                using (var deviceB = new Slave("--pty", linkB, "--unit", "3"))
                using (var lx = new LorbeNex(Setup("Serial", linkA, 0, "Even")))
                {
                    // bits 0 and 3 of register 100; register 103/102 = 12.5f (0x41480000)
                    deviceA.Set(100, 9, 102, 0, 103, 0x4148);
                    // Device B holds other values at the same registers, so a switch to it shows
                    // in the results.
                    deviceB.Set(100, 2, 102, 0, 103, 0xC120);

                    lx.Post("DataView/PostDataView/2003");
                    // View 2 on unit 3 gives bit 0, bit 3 and the float from registers 102 and
                    // 103.
                    Assert.Equal(new[] { 1, 1, 12.5 }, lx.ValidValues(2003), new Near());

                    // The bridge to device A has to end, else it goes on serving device A on port 7777.
                    lx.Post("ConnectionSetup/PostConnectionSetup", "ModbusConnectionType=Serial&COMPort=" + Uri.EscapeDataString(linkB) + "&Baudrate=9600&Parity=None&StopBits=Two");
                    // The accept test v[2] < 0 keeps polling past values still read from device A
                    // until device B's -10 arrives.
                    Assert.Equal(new[] { 0, 0, -10.0 }, lx.ValidValues(2003, v => v[2] < 0), new Near());
                }
            }
            finally
            {
                // File.Delete does not throw when a link is already gone.
                File.Delete(linkA);
                File.Delete(linkB);
            }
        }

        [Fact]
        public void PostConnectionSetup_OnAFreshSystem_SavesItAndRestartsTheCollector()
        {
            using (var slave = new Slave("--tcp", out int port))
            using (var lx = new LorbeNex(null))
            {
                slave.Set(0, 2200);
                // The form sets TCP to the slave's port and the API answers 204 No Content; the
                // file must then hold the new attributes.
                Assert.Equal(HttpStatusCode.NoContent, lx.Post("ConnectionSetup/PostConnectionSetup", "ModbusConnectionType=TCP&IPAddr=127.0.0.1&Port=" + port));
                Assert.Contains("ModbusConnectionType=\"TCP\"", File.ReadAllText(Path.Combine(lx.Dir, "CONFIG", "CONSETUP.XML")));
                Assert.Contains("Port=\"" + port + "\"", File.ReadAllText(Path.Combine(lx.Dir, "CONFIG", "CONSETUP.XML")));

                lx.Post("DataView/PostDataView/1001");
                // 2200 at register 0 reads as 220.0 once the collector polls the new port.
                Assert.Equal(220.0, lx.ValidValues(1001)[0], 3);
            }
        }

        [Fact]
        public void IdleShutdown_RaisedToTenSeconds_PutOffByGetTime()
        {
            // The setup points at a free port with nothing listening, so no device answers during
            // this test.
            using (var lx = new LorbeNex(Setup("TCP", "127.0.0.1", FreePort()), "/SHUTDOWNTIMEOUT=3"))
            {
                Stopwatch sw = Stopwatch.StartNew();
                // GetTime every second for 12 s keeps the process alive well past a three-second
                // idle time.
                while (sw.ElapsedMilliseconds < 12000)
                {
                    lx.Get("Time/GetTime");
                    Thread.Sleep(1000);
                }
                Assert.False(lx.Process.HasExited);

                sw.Restart();
                // Once the calls stop, the process must end by itself with exit code 0, no sooner
                // than 8 s and within 25 s.
                Assert.True(lx.Process.WaitForExit(25000));
                Assert.InRange(sw.ElapsedMilliseconds, 8000, 25000);
                Assert.Equal(0, lx.Process.ExitCode);
            }
        }

        /// <summary>
        /// addrOrPort is the serial path for Serial and the IP address otherwise; the unused
        /// attribute gets a fixed value.
        /// </summary>
        static string Setup(string type, string addrOrPort, int port, string parity = "None") =>
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
            $"<ConnectionSetup ModbusConnectionType=\"{type}\" COMPort=\"{(type == "Serial" ? addrOrPort : "COM1")}\" Baudrate=\"19200\" " +
            $"Parity=\"{parity}\" StopBits=\"One\" IPAddr=\"{(type == "Serial" ? "127.0.0.1" : addrOrPort)}\" Port=\"{port}\" />\n";

        /// <summary>
        /// A body that deserializes to null becomes an empty array, so callers can count or
        /// enumerate it.
        /// </summary>
        static object[] Json(string s) => (object[])new JavaScriptSerializer().DeserializeObject(s) ?? new object[0];

        static IEnumerable<Dictionary<string, object>> Maps(object[] a) => a.Cast<Dictionary<string, object>>();

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            // Port 0 lets the system pick a free port, which is read back before the listener
            // closes.
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static Process Mono(string workDir, string exe, params string[] args)
        {
            // Every argument is quoted so paths with spaces stay one argument; standard input is
            // redirected for Slave.Set.
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                WorkingDirectory = workDir,
                RedirectStandardInput = true,
            };
            // MONO_IOMAP=all makes Mono match file paths case-insensitively and accept
            // backslashes.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(psi);
        }

        /// <summary>Ends the process and the ones it started (comserver), by their ids.</summary>
        static void KillTree(Process p)
        {
            var children = new List<int>();
            try
            {
                // On Linux each thread lists its child process IDs in
                // /proc/<pid>/task/<tid>/children; an unreadable file leaves the list shorter.
                foreach (string task in Directory.GetDirectories("/proc/" + p.Id + "/task"))
                    children.AddRange(File.ReadAllText(task + "/children").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse));
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            // Children are killed before the parent; a child already gone throws, which is
            // ignored.
            foreach (int c in children)
                try { Process.GetProcessById(c).Kill(); } catch (ArgumentException) { } catch (InvalidOperationException) { }
            try { p.Kill(); } catch (InvalidOperationException) { }
            p.WaitForExit(10000);
        }

        class Near : IEqualityComparer<double>
        {
            public bool Equals(double a, double b) => Math.Abs(a - b) < 1e-3;
            /// <summary>
            /// All doubles hash to 0, so comparisons always fall through to Equals and its 0.001
            /// tolerance, which no hash could follow consistently.
            /// </summary>
            public int GetHashCode(double d) => 0;
        }

        /// <summary>The Modbus slave stand-in; its holding registers are written to its standard input.</summary>
        class Slave : IDisposable
        {
            readonly Process p;

            /// <summary>
            /// Puts a free port into the out parameter and passes it on as the second argument,
            /// after the mode flag.
            /// </summary>
            public Slave(string tcp, out int port) : this(tcp, (port = FreePort()).ToString()) { }

            public Slave(params string[] args)
            {
                p = Mono(TestBin, ConsoleProgram.PartExe("stubs/ModbusSlave", "ModbusSlave.exe"), args);
                // With --pty the second argument is the link path to wait for; otherwise it is the
                // TCP port to connect to.
                string link = args[0] == "--pty" ? args[1] : null;
                // Up to 100 tries 100 ms apart, about 10 s, before giving up.
                for (int i = 0; i < 100; i++)
                {
                    if (link != null ? File.Exists(link) : CanConnect(int.Parse(args[1])))
                        return;
                    Thread.Sleep(100);
                }
                throw new TimeoutException("ModbusSlave does not listen");
            }

            static bool CanConnect(int port)
            {
                try { using (new TcpClient("127.0.0.1", port)) return true; }
                catch (SocketException) { return false; }
            }

            public void Set(params int[] addressValuePairs)
            {
                for (int i = 0; i < addressValuePairs.Length; i += 2)
                    p.StandardInput.WriteLine(addressValuePairs[i] + " " + addressValuePairs[i + 1]);
                p.StandardInput.Flush();
            }

            public void Dispose() => KillTree(p);
        }

        /// <summary>LorbeNex.exe from a copy of its output folder, with the comserver stand-in in TOOLS.</summary>
        class LorbeNex : IDisposable
        {
            public readonly string Dir = Path.Combine(Path.GetTempPath(), "garneno-lorbenex-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            public readonly Process Process;

            public LorbeNex(string conSetup, params string[] args)
            {
                string bin = Path.GetDirectoryName(ConsoleProgram.PartExe("037_LorbeNex", "LorbeNex.exe"));
                foreach (string f in Directory.GetFiles(bin, "*", SearchOption.AllDirectories))
                {
                    // Cutting off bin's length plus the separator gives the path relative to bin,
                    // recreated under Dir.
                    string to = Path.Combine(Dir, f.Substring(bin.Length + 1));
                    Directory.CreateDirectory(Path.GetDirectoryName(to));
                    File.Copy(f, to);
                }
                Directory.CreateDirectory(Path.Combine(Dir, "TOOLS"));
                // The comserver program is copied into TOOLS, replacing any copy from the output
                // folder.
                File.Copy(ConsoleProgram.PartExe("stubs/comserver", "comserver.exe"), Path.Combine(Dir, "TOOLS", "comserver.exe"), true);
                // The copied setup is always removed, so only conSetup decides whether one exists.
                File.Delete(Path.Combine(Dir, "CONFIG", "CONSETUP.XML"));
                if (conSetup != null)
                    File.WriteAllText(Path.Combine(Dir, "CONFIG", "CONSETUP.XML"), conSetup);

                // /LOCAL=TRUE always comes first, then the test's extra arguments.
                Process = Mono(Dir, Path.Combine(Dir, "LorbeNex.exe"), new[] { "/LOCAL=TRUE" }.Concat(args).ToArray());
                Stopwatch sw = Stopwatch.StartNew();
                while (true)
                {
                    // The API is up once GetTime answers; a WebException is retried every 200 ms
                    // for 30 s while the process runs, and after that it propagates.
                    try { Get("Time/GetTime"); return; }
                    catch (WebException) when (sw.ElapsedMilliseconds < 30000 && !Process.HasExited) { Thread.Sleep(200); }
                }
            }

            public string Get(string path)
            {
                using (var wc = new WebClient())
                    return wc.DownloadString(Url + path);
            }

            public HttpStatusCode Post(string path, string form = "")
            {
                var request = (HttpWebRequest)WebRequest.Create(Url + path);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (var w = new StreamWriter(request.GetRequestStream()))
                    w.Write(form);
                // GetResponse throws WebException for error statuses, so only success codes are
                // returned.
                using (var response = (HttpWebResponse)request.GetResponse())
                    return response.StatusCode;
            }

            public double[] ValidValues(int id, Func<double[], bool> accept = null) => Values(id, 1, accept);

            /// <summary>The view's ValueCalc list once every value has the status (1 valid, -1 timeout) and is accepted, within 20 s.</summary>
            public double[] Values(int id, int status, Func<double[], bool> accept = null)
            {
                Stopwatch sw = Stopwatch.StartNew();
                while (true)
                {
                    var values = Maps(Json(Get("DataView/GetDataViewValues/" + id))).ToList();
                    // A list counts only when it is not empty and every status matches; accept can
                    // then ask for more before it is returned.
                    if (values.Count > 0 && values.All(v => Convert.ToInt32(v["status"]) == status))
                    {
                        double[] result = values.Select(v => Convert.ToDouble(v["valueCalc"])).ToArray();
                        if (accept == null || accept(result))
                            return result;
                    }
                    if (sw.ElapsedMilliseconds > 20000)
                        throw new TimeoutException("no values of status " + status + ": " + new JavaScriptSerializer().Serialize(values));
                    Thread.Sleep(300);
                }
            }

            public void Dispose()
            {
                KillTree(Process);
                // Only an IOException is caught while the copy is removed.
                try { Directory.Delete(Dir, true); } catch (IOException) { }
            }
        }
    }
}
