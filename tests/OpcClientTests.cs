/*
 * Runs the OPC client against the OPC toolbox simulation in a throwaway system directory and
 * checks its export cycle through the files and INI it shares with the service, setup and
 * DatenLoader. OpcClientSystem builds the config, SIMULATION.INI, SYSTEM.XML and a copied loader,
 * then starts the client as a separate mono process. It stops the client through the INI close
 * request and kills its process tree if that times out. Tests that start the client poll files
 * with Wait or Request, and most close it with RequestClose before checking what it left on disk.
 * StopWhileTheReaderConnects, the SYSTEM.XML test and the history test run the code in-process,
 * without a client process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ConfigFile;
using Microsoft.Win32;
using MireTo;
using SWTOOLS;
using SyneTec;
using Xunit;

namespace Tests
{
    public class OpcClientTests
    {
        /// <summary>
        /// Used both as the configured OPC server and as the section header of SIMULATION.INI.
        /// </summary>
        const string Url = "opcda:///Test.Simulation/";

        /// <summary>
        /// A system for the OPC client: config (read every 1 s, CSV import every 5 s) with items of the
        /// collectors DS5, DS6, DS8 (project A; DS8's only item has UNCERTAIN quality) and DS7 (project B,
        /// whose DS9 has no items), SYSTEM.XML, the DatenLoader stand-in in PROGRAMDIR\DatenLoader and the
        /// simulated server's file. Start runs GarnenoOpcClient.exe as the service does.
        /// </summary>
        class OpcClientSystem : IDisposable
        {
            /// <summary>
            /// A fresh directory per instance. Every other path here is built by appending to it,
            /// so it ends with a separator.
            /// </summary>
            public readonly string SystemDir = TestSystem.NewSystemDir();
            /// <summary>
            /// The tests look here for OPC_Export.csv, the history DATA_SERVER_01.DAT and the setup
            /// CSV.
            /// </summary>
            public string DataDir { get { return SystemDir + "KONFIGPRGDATA/TELTATEC-OPC-CLIENT/DATA/"; } }
            public string LoaderLog { get { return SystemDir + "PROGRAM/DatenLoader/DatenLoader.LOG"; } }
            public readonly OPCCLIENT_SETTINGS Config;
            /// <summary>
            /// Set by Start and null until then, which Dispose checks.
            /// </summary>
            Process host;
            /// <summary>
            /// Collects the client's stdout and stderr lines; it is filled from the process's event
            /// threads, so every access locks it.
            /// </summary>
            readonly StringBuilder output = new StringBuilder();

            public OpcClientSystem()
            {
                // PROGRAMDIR points into the system directory, where the copied DatenLoader.exe is
                // placed; the key lives under LocalMachine, so the tests need write access there.
                using (RegistryKey rk = Registry.LocalMachine.CreateSubKey("SOFTWARE\\GARNENO\\SYSTEM"))
                    rk.SetValue("PROGRAMDIR", SystemDir + "PROGRAM/");
                Directory.CreateDirectory(SystemDir + "PROGRAM/DatenLoader");
                // Copied from the test output directory; LoaderThatCannotStart deletes this copy
                // so that the loader call cannot start.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DatenLoader.exe"), SystemDir + "PROGRAM/DatenLoader/DatenLoader.exe");

                Config = OPCCLIENT_SETTINGS.Create_OpcClientSettings();
                // Data points use time event 1 and the CSV import uses event 2; the watchdog test
                // expects these as intervals of 1 s and 5 s.
                Config.BasicSettings.CSV_Import_TimeEvent_ID = 2;
                Config.OpcServers.Add(new OPCSERVER(Url));
                // DS5, DS6 and DS8 are in group 1 and DS7 in group 2; A.Status has an empty unit,
                // which its setup CSV row must keep as an empty last field.
                AddDataPoint("A.Temp", 5, 1, "°C");
                AddDataPoint("A.Druck", 6, 1, "bar");
                AddDataPoint("B.Strom", 7, 2, "A");
                AddDataPoint("A.Status", 8, 1, "");
                Directory.CreateDirectory(SystemDir + "KONFIGPRGDATA/TELTATEC-OPC-CLIENT");
                // SaveToFile reports failure as a non-null result, so setup stops at any save
                // error.
                Assert.Null(Config_File.SaveToFile(FOpcTools.GetOpcClientConfigFileName(), Config));

                // Each line gives an item's simulated value, some with a second number, and
                // A.Status has UNCERTAIN quality; B.Spannung has no data point until the
                // config-version test adds one.
                File.WriteAllLines(SystemDir + "SIMULATION.INI", new[] {
                    "[" + Url + "]", "A.Temp = 20.5 0.5", "A.Druck = 3", "B.Strom = 7 1", "A.Status = 1 0 UNCERTAIN", "B.Spannung = 230" });
                Directory.CreateDirectory(SystemDir + "KONFIGPRGDATA/DATENLOADER");
                // SYSTEM.XML names SYSTEM.DTD in its DOCTYPE, and this DTD declares just the
                // elements and attributes the XML below uses.
                File.WriteAllText(SystemDir + "KONFIGPRGDATA/DATENLOADER/SYSTEM.DTD",
                    "<!ELEMENT SYSTEM (PROJEKTE)><!ELEMENT PROJEKTE (P*)><!ELEMENT P (E_DATENSAMMLER?)>" +
                    "<!ATTLIST P ID CDATA #REQUIRED Name CDATA #REQUIRED><!ELEMENT E_DATENSAMMLER (E_DS*)>" +
                    "<!ELEMENT E_DS EMPTY><!ATTLIST E_DS Datensammler CDATA #REQUIRED>");
                // Project A holds DS5, DS6 and DS8, and project B holds DS7 and DS9. DS9 has no
                // data point, so the export test expects no loader call for it.
                File.WriteAllText(SystemDir + "SYSTEM.XML",
                    "<?xml version=\"1.0\"?><!DOCTYPE SYSTEM SYSTEM \"SYSTEM.DTD\"><SYSTEM><PROJEKTE>" +
                    "<P ID=\"P1\" Name=\"A\"><E_DATENSAMMLER><E_DS Datensammler=\"DS5\"/><E_DS Datensammler=\"DS6\"/><E_DS Datensammler=\"DS8\"/></E_DATENSAMMLER></P>" +
                    "<P ID=\"P2\" Name=\"B\"><E_DATENSAMMLER><E_DS Datensammler=\"DS7\"/><E_DS Datensammler=\"DS9\"/></E_DATENSAMMLER></P>" +
                    "</PROJEKTE></SYSTEM>");
            }

            /// <summary>
            /// Every point is on OPC server 1 and time event 1; only item, collector, group and
            /// unit vary.
            /// </summary>
            void AddDataPoint(string item, ushort ds, ushort gr, string unit)
            {
                Config.DataPoints.Add(new DATAPOINT { OpcItem = item, TimeEvent_Id = 1, OpcServer_Id = 1, DS_Id = ds, GR_Id = gr, Unit = unit });
            }

            /// <summary>
            /// starts the client and waits until it has started its readers (INFO written)
            /// </summary>
            public void Start()
            {
                // it stops through WinForms, so it needs a display
                string exe = "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarnenoOpcClient.exe") + "\"";
                // Without DISPLAY the client runs under xvfb-run -a, which picks a free display.
                // Then host is xvfb-run rather than mono, and the client is only a descendant of
                // host, which is why Dispose kills the whole tree.
                ProcessStartInfo psi = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"))
                    ? new ProcessStartInfo("xvfb-run", "-a mono " + exe) : new ProcessStartInfo("mono", exe);
                // Redirection needs UseShellExecute false; both streams go into output, so a
                // timeout can show what the client printed.
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                // The simulation file is passed only in the child's environment.
                psi.EnvironmentVariables["OPCTOOLBOX_SIMULATION"] = SystemDir + "SIMULATION.INI";
                host = Process.Start(psi);
                // The handlers run on other threads and get null Data at stream end, which appends
                // just an empty line.
                host.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                host.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                host.BeginOutputReadLine();
                host.BeginErrorReadLine();
                // ReadInfo returns null on success, and a non-empty INFO text means the readers
                // are running.
                Wait(() => { string info; return FOpcTools.ReadInfo(out info) == null && !string.IsNullOrEmpty(info); }, 30, "client start");
            }

            public void Wait(Func<bool> condition, int seconds, string what)
            {
                // The condition is checked before the first sleep, so one that is already true
                // returns at once; otherwise it is polled every 100 ms, and past the limit a
                // TimeoutException carries the client's output.
                Stopwatch sw = Stopwatch.StartNew();
                while (!condition())
                {
                    if (sw.Elapsed.TotalSeconds > seconds)
                        throw new TimeoutException("waiting for " + what + "\n" + Output);
                    Thread.Sleep(100);
                }
            }

            /// <summary>
            /// writes a request into the INI file, as the service or setup does, until it is done; it is
            /// repeated every 5 s, as one written while the client itself rewrites the file can be lost
            /// </summary>
            public void Request(Action write, Func<bool> done, int seconds, string what)
            {
                // With seconds 30, the request is written at waited 0, 5 and so on up to 25, each
                // time followed by a wait of at most 5 s. At 25 the wait is 5 s, and since 25 + 5
                // >= 30 its timeout is rethrown, so the call gives up after about 30 s. A wait
                // that succeeds returns at once.
                for (int waited = 0; ; waited += 5)
                {
                    write();
                    try { Wait(done, Math.Min(5, seconds - waited), what); return; }
                    catch (TimeoutException) { if (waited + 5 >= seconds) throw; }
                }
            }

            public string Output { get { lock (output) return output.ToString(); } }

            /// <summary>
            /// asks the client to close through the INI file, as the service does; returns its exit code
            /// </summary>
            public int RequestClose()
            {
                // The close request is rewritten every 5 s until the process has exited, for up to
                // 30 s.
                Request(() => new OpcClientController().SetRequestClose(true), () => host.HasExited, 30, "the client's end");
                // WaitForExit without a timeout also waits until the redirected output has been
                // read to its end, so Output is complete afterwards.
                host.WaitForExit();
                return host.ExitCode;
            }

            public void Dispose()
            {
                // Only a started, still running client is closed; if RequestClose times out, the
                // process tree is killed instead.
                if (host != null && !host.HasExited)
                {
                    try { RequestClose(); }
                    catch (TimeoutException) { KillTree(host.Id); }
                }
                // An IOException here, such as a file still held open, leaves the directory behind
                // rather than failing the test.
                try { Directory.Delete(SystemDir, true); } catch (IOException) { }
            }

            static void KillTree(int pid)
            {
                // Each numeric directory in /proc is a process, and its stat line reads pid (comm)
                // state ppid and so on. Skipping past the last ')' and the following space leaves
                // the state first, so field 1 is the parent id. For example, "42 (mono) S 17 ..."
                // becomes "S 17 ..." with parent 17, even if comm itself contains ')'.
                foreach (string dir in Directory.GetDirectories("/proc"))
                {
                    int child;
                    if (!int.TryParse(Path.GetFileName(dir), out child))
                        continue;
                    try
                    {
                        // A process that exits during the scan makes this read fail with an
                        // IOException, and it is skipped.
                        string stat = File.ReadAllText(dir + "/stat");
                        // Children are killed recursively, before their parent, while their parent
                        // id still points to it.
                        if (int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]) == pid)
                            KillTree(child);
                    }
                    catch (IOException) { }
                }
                // The process may already be gone (ArgumentException) or have exited
                // (InvalidOperationException); both are ignored.
                try { Process.GetProcessById(pid).Kill(); } catch (ArgumentException) { } catch (InvalidOperationException) { }
            }
        }

        [Fact]
        public void ExportCycle_ImportsTheCsvOncePerProjectAndUsedCollector()
        {
            using (OpcClientSystem sys = new OpcClientSystem())
            {
                sys.Start();
                // Four log lines are at least one call for each of the four collectors with items;
                // the client is closed before the log is read.
                sys.Wait(() => File.Exists(sys.LoaderLog) && File.ReadAllLines(sys.LoaderLog).Length >= 4, 40, "the loader calls");
                sys.RequestClose();

                // one line per loader call: "<time> PROJEKT=A DS_ID=5 Status=0 INFO: DS_ID=5; 3 Werte ..."
                string[] calls = File.ReadAllLines(sys.LoaderLog);
                // Each line is keyed by its text from index 25 up to " Status=", which for the
                // example above is "PROJEKT=A DS_ID=5"; this needs every time prefix to be 25
                // characters long.
                var perCollector = calls.GroupBy(l => l.Substring(25, l.IndexOf(" Status=") - 25)).ToDictionary(g => g.Key, g => g.ToList());
                // Exactly these four keys appear: there is no call for DS9, which has no items.
                Assert.Equal(new[] { "PROJEKT=A DS_ID=5", "PROJEKT=A DS_ID=6", "PROJEKT=A DS_ID=8", "PROJEKT=B DS_ID=7" }, perCollector.Keys.OrderBy(k => k));
                // One call count is shared by all four collectors, so each was called equally
                // often.
                Assert.Single(perCollector.Values.Select(v => v.Count).Distinct());
                Assert.All(perCollector["PROJEKT=A DS_ID=5"], l => Assert.Contains("Status=0 INFO: DS_ID=5;", l));
                Assert.All(perCollector["PROJEKT=B DS_ID=7"], l => Assert.Contains("Status=0 INFO: DS_ID=7;", l));
                // only values of good quality reach the CSV: DS8 has none
                Assert.All(perCollector["PROJEKT=A DS_ID=8"], l => Assert.Contains("Status=-1030", l));
                // after the import the CSV file and the exported history are removed
                Assert.False(File.Exists(sys.DataDir + "OPC_Export.csv"));
                Assert.False(File.Exists(sys.DataDir + "DATA_SERVER_01.DAT"));
            }
        }

        [Fact]
        public void LoaderThatCannotStart_KeepsTheCsvAndTheHistory()
        {
            using (OpcClientSystem sys = new OpcClientSystem())
            {
                // Without the loader the import cannot run, and the test checks that neither file
                // is deleted.
                File.Delete(sys.SystemDir + "PROGRAM/DatenLoader/DatenLoader.exe");
                sys.Start();
                sys.Wait(() => File.Exists(sys.DataDir + "OPC_Export.csv"), 40, "the CSV export");
                sys.RequestClose();
                Assert.True(File.Exists(sys.DataDir + "OPC_Export.csv"));
                Assert.True(File.Exists(sys.DataDir + "DATA_SERVER_01.DAT"));
            }
        }

        [Fact]
        public void StopWhileTheReaderConnects_WaitsUntilItHasEnded()
        {
            using (OpcClientSystem sys = new OpcClientSystem())
            {
                // The client runs in this process, so the simulation variable is set on the test
                // process itself; Stop follows Start at once, while the reader thread is still
                // starting.
                Environment.SetEnvironmentVariable("OPCTOOLBOX_SIMULATION", sys.SystemDir + "SIMULATION.INI");
                var client = new SyneTec.GarnenoOpcClient(1, sys.Config, sys.DataDir, new OpcClientController());
                Assert.Equal(OPCErrors.OK, client.Start_OpcServerThread());
                Assert.Equal(OPCErrors.OK, client.Stop_OpcServerThread());
                // The private thread field is read by reflection: Stop returning OK must mean the
                // thread has already ended.
                var thread = (Thread)typeof(SyneTec.GarnenoOpcClient).GetField("opcServerThread", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(client);
                Assert.False(thread.IsAlive);
            }
        }

        [Fact]
        public void CloseRequestInTheIni_EndsTheClient()
        {
            using (OpcClientSystem sys = new OpcClientSystem())
            {
                sys.Start();
                // RequestClose returns the exit code, and 0 is a normal end.
                Assert.Equal(0, sys.RequestClose());
                // the request is taken once: the client clears it in the INI
                List<string> ini;
                Assert.Null(FOpcTools.ReadIni(FOpcTools.GetOpcClientIniFileName(), out ini));
                int closeRequested;
                // INI_GetInteger returns false for a missing key, so the key must still be
                // present, set back to 0.
                Assert.True(swtools.INI_GetInteger(ini, "CONTROL", "CloseRequested", out closeRequested));
                Assert.Equal(0, closeRequested);
            }
        }

        [Fact]
        public void Watchdog_WritesTheReadAndImportIntervalsForTheService()
        {
            using (OpcClientSystem sys = new OpcClientSystem())
            {
                sys.Start();
                // read as the service (029) does; the first watchdog pass comes 10 s after the start
                DateTime file, oldest = DateTime.MinValue, lastExport;
                int maxInterval = 0, csvInterval = 0;
                // The values are only taken as written once maxInterval is neither 0 nor 9999; 25
                // s leaves room for the first pass at 10 s.
                sys.Wait(() => new OpcClientController().ReadOldestValueReadTimeStamp(out file, out oldest, out lastExport, out maxInterval, out csvInterval)
                    && maxInterval != 0 && maxInterval != 9999, 25, "the watchdog");
                // These are the 1 s read interval of time event 1 and the 5 s import interval, as
                // configured.
                Assert.Equal(1, maxInterval);
                Assert.Equal(5, csvInterval);
                // The oldest read time must be recent: at most 30 s old and no more than 5 s ahead
                // of the test's clock.
                Assert.InRange(oldest, DateTime.UtcNow.AddSeconds(-30), DateTime.UtcNow.AddSeconds(5));
            }
        }

        [Fact]
        public void ChangedConfigVersion_RestartsTheClientWithTheNewConfig()
        {
            using (OpcClientSystem sys = new OpcClientSystem())
            {
                sys.Start();
                // saved as the configurator does: a new version with a data point of DS9 (project B)
                sys.Config.DataPoints.Add(new DATAPOINT { OpcItem = "B.Spannung", TimeEvent_Id = 1, OpcServer_Id = 1, DS_Id = 9, GR_Id = 1, Unit = "V" });
                // The raised Config_Version is what marks the saved file as new; the added point
                // reads B.Spannung, which the simulation serves.
                sys.Config.Config_Version++;
                Assert.Null(Config_File.SaveToFile(FOpcTools.GetOpcClientConfigFileName(), sys.Config));

                // INFO listing DS9 with one data point shows that the client runs with the new
                // config.
                sys.Wait(() => { string info; return FOpcTools.ReadInfo(out info) == null && info != null && info.Contains("DS9:1DPs;"); }, 30, "the restart");
                // The new collector DS9 in project B then gets a loader call with status 0.
                sys.Wait(() => File.Exists(sys.LoaderLog) && File.ReadAllText(sys.LoaderLog).Contains("PROJEKT=B DS_ID=9 Status=0"), 30, "the new point's import");
                Assert.Equal(0, sys.RequestClose());
            }
        }

        [Fact]
        public void SetupRequestInTheIni_WritesTheSetupCsvWithARowPerDataPoint()
        {
            using (OpcClientSystem sys = new OpcClientSystem())
            {
                sys.Start();
                string setupCsv = sys.DataDir + "OPC_Export_Setup.csv";
                // Filled by the done check, so the rows seen at its last success are the ones
                // asserted below.
                string[] dummies = null;
                // Reads the INI, sets BuildCsvFileForSetup and writes the whole INI back; this is
                // redone on each retry.
                sys.Request(() =>
                {
                    List<string> ini;
                    Assert.Null(FOpcTools.ReadIni(FOpcTools.GetOpcClientIniFileName(), out ini));
                    swtools.INI_Write_Integer(ref ini, "CONTROL", "BuildCsvFileForSetup", 1);
                    Assert.Null(FOpcTools.WriteIni(FOpcTools.GetOpcClientIniFileName(), ini));
                }, () =>
                {
                    if (!File.Exists(setupCsv)) return false;
                    try
                    {
                        // Read as code page 1252, the same encoding the asserts below use, so "°C"
                        // and "für" compare as text.
                        string[] lines = File.ReadAllLines(setupCsv, Encoding.GetEncoding(1252));
                        // Takes the rows after the "//Dummy-Value" marker and drops blank ones;
                        // four rows means one per data point, and a read that fails on a file
                        // still being written counts as not done.
                        dummies = lines.SkipWhile(l => !l.StartsWith("//Dummy-Value")).Skip(1).Where(l => l != string.Empty).ToArray();
                        return dummies.Length == 4;
                    }
                    catch (IOException) { return false; }
                }, 30, "the setup CSV");

                string csv = File.ReadAllText(setupCsv, Encoding.GetEncoding(1252)).Replace("\r\n", "\n");
                Assert.Contains("[DEVICE]\n10300; 01281; Import von OPC-Client für GR 1 an DS 5;", csv);
                Assert.Contains("10300; 01794; 003; B.Strom", csv);
                // every data point gets a 0-value row with its unit, also the one without good values
                Assert.Contains(dummies, l => l.StartsWith("10300; 01281; 001; 00;;;; ") && l.EndsWith(" 0; °C"));
                // A.Status, the UNCERTAIN item, still gets its dummy row, ending with an empty
                // unit.
                Assert.Contains(dummies, l => l.StartsWith("10300; 02049; 004; 00;;;; ") && l.EndsWith(" 0; "));
            }
        }

        [Fact]
        public void SystemXml_CollectorsWithClosingTags_AreRead()
        {
            string dir = TestSystem.NewSystemDir();
            try
            {
                File.WriteAllText(dir + "SYSTEM.DTD", "");
                // Parsed without a client: SYSTEM.DTD is empty, and each E_DS has an explicit
                // closing tag instead of the self-closing form used above.
                File.WriteAllText(dir + "SYSTEM.XML", "<SYSTEM><PROJEKTE><P ID=\"P1\" Name=\"A\"><E_DATENSAMMLER>" +
                    "<E_DS Datensammler=\"DS5\"></E_DS><E_DS Datensammler=\"DS6\"></E_DS></E_DATENSAMMLER></P></PROJEKTE></SYSTEM>");
                List<Projekt> projects;
                Assert.Null(Teltatec.ReadProjects(out projects));
                // The IDs come from the numbers in "DS5" and "DS6", in file order.
                Assert.Equal(new ushort[] { 5, 6 }, projects.Single().DSs.Select(d => d.ID));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void HistoryWithFewBadLines_KeepsItsGoodValues_ManyBadLinesNone()
        {
            string dir = TestSystem.NewSystemDir();
            try
            {
                OPCCLIENT_SETTINGS config = OPCCLIENT_SETTINGS.Create_OpcClientSettings();
                config.OpcServers.Add(new OPCSERVER(Url));
                config.DataPoints.Add(new DATAPOINT { OpcItem = "A.Temp", TimeEvent_Id = 1, OpcServer_Id = 1, DS_Id = 5, GR_Id = 1, Unit = "°C" });
                OpcClientController oCC = new OpcClientController();

                // history lines: DP-ID; seconds since 1980; OPC time; value; quality
                List<string> lines = new List<string> { "//OPC-Server 1", "//DP-ID;TimeEvent (Sek. since 1980); Opc-Server-Time; Value; Quality" };
                // Twenty rows, one second apart, with values 20 to 39 and quality 00192; all 20
                // count as good below, and the padded fields check that values are trimmed.
                for (int i = 0; i < 20; i++)
                    lines.Add(string.Format("0001; {0,-10}; 14.12.2026 12:00:{1:00}; {2,-20}; 00192", 1481716800 + i, i, 20 + i));
                lines.Add("0001; 1481716830; 14.12.2026 12:00:30; 99; 00064");   // UNCERTAIN: not exported
                lines.Add("0001; 14817x6831; 14.12.2026 12:00:31; 99; 00192");   // bad time stamp
                File.WriteAllLines(dir + "DATA_SERVER_01.DAT", lines);

                uint good;
                // Write_CSV reports through good how many values it exported; 20 means the
                // UNCERTAIN row and the bad time stamp were left out while the rest of the file
                // was still used.
                new CsvFile(dir + "OPC_Export.csv", config, dir, oCC).Write_CSV(out good, false);
                Assert.Equal(20u, good);
                string[] data = File.ReadAllLines(dir + "OPC_Export.csv", Encoding.GetEncoding(1252)).SkipWhile(l => l != "[DATA]").Skip(1).ToArray();
                Assert.Equal(20, data.Length);
                // The first data row takes its date and time from the OPC time column of the first
                // history row.
                Assert.StartsWith("10300; 01281; 001; 00;;;; 14.12.2026; 12:00:00; ", data[0]);

                // 10 % bad lines and more: the file counts as unreadable
                lines.AddRange(Enumerable.Repeat("0001; bad", 3));
                // With three more unparsable rows there are four or five bad lines among 25 data
                // rows, at or above the 10 % bound; before, one or two among 22 stayed below it,
                // whether or not the UNCERTAIN row counts.
                File.WriteAllLines(dir + "DATA_SERVER_01.DAT", lines);
                new CsvFile(dir + "OPC_Export.csv", config, dir, oCC).Write_CSV(out good, false);
                // Now no value is exported at all.
                Assert.Equal(0u, good);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
