using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DataAccess_Base;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The AlarmCollector (001) as a process on a SYSTEMDIR of the test's own: its device tree names the
    /// data-collector stand-in (stubs/PqmGateway, in the test) on a free port of 127.0.0.1; it is ended through
    /// the quit command in DATAPREPARER.INI.
    /// </summary>
    public class AlarmCollectorTests
    {
        static readonly string Exe = ConsoleProgram.PartExe("001_AlarmCollectorApp", "AlarmCollectorApp.exe");

        /// <summary>Asks the collector to end through the quit command in DATAPREPARER.INI and waits for its end.</summary>
        static void Quit(ConsoleProgram collector, string sys)
        {
            // The collector must notice this flag and exit within 30 seconds, and its console
            // output is passed as the assertion message, so a hang shows what it printed.
            File.WriteAllText(Path.Combine(sys, "KONFIGPRGDATA", "DATAPREPARER", "DATAPREPARER.INI"), "[COMMANDS]\r\nALARMCOLLECTOR_QUIT_REQUESTED=TRUE\r\n");
            Assert.True(collector.WaitForExit(30000), collector.Output);
        }

        static PqmGateway.Gateway StandIn(string sys, params string[] alarms)
        {
            // Binding port 0 lets the system pick a free port, and the listener is started only to
            // learn that number, which goes both into the tree and to gateway.Start.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            // The path is built by plain concatenation, so SystemDir is expected to end in a
            // directory separator. The tree holds collector 1 with device 5 and data points 1 and
            // 2, and the address field of the alarm lines points at these: in the first test,
            // 01050002 yields Gr_Id 5, Dp_Id 2 and the output "[DS01, GR05, DP00002]".
            File.WriteAllText(sys + "DEVICETREE.XML", $@"<DEVICETREE><DSList>
  <Datensammler ID=""1"" Name=""PQM"" TypNr=""21"" IPAdr=""127.0.0.1"" Port=""{port}""><BKList><Buskoppler ID=""3""><GRList>
    <Gerät ID=""5"" Name=""Trafo"" TypNr=""21""><DP>
      <DP_Base ID=""1"" Name=""U"" Verarbeitung=""LEIST_SUM"" Verarbeitung_Prep=""3"" Einheit=""V"" Aktiv_In_TCF=""1"" />
      <DP_Base ID=""2"" Name=""I"" Verarbeitung=""LEIST_SUM"" Verarbeitung_Prep=""3"" Einheit=""A"" Aktiv_In_TCF=""1"" />
    </DP></Gerät></GRList></Buskoppler></BKList></Datensammler>
</DSList></DEVICETREE>");
            var cfg = new PqmGateway.Config();
            // Each alarm line is given in semicolon fields: time, reference number, alarm ID,
            // address, 1 for coming or 0 for going, a field that must not be empty (see the second
            // test), and the text.
            foreach (string a in alarms)
                cfg.Add("alarm " + a);
            var gateway = new PqmGateway.Gateway(cfg);
            gateway.Start(port);
            return gateway;
        }

        static List<RAW_Alarm> Raw(TestDatabases db)
        {
            List<RAW_Alarm> alarms;
            // The range from 2000 to DateTime.MaxValue takes in every stored row, and a null
            // return means success, so any error text fails the test.
            Assert.Null(db.DA.Read_RawAlarms(1, new DateTime(2000, 1, 1), DateTime.MaxValue, out alarms));
            return alarms;
        }

        static List<PREP_Alarm> History(TestDatabases db)
        {
            List<PREP_Alarm> alarms;
            Assert.Null(db.DA.Read_PrepAlarms(1, new DateTime(2000, 1, 1), DateTime.MaxValue, out alarms));
            return alarms;
        }

        static SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status> Status(TestDatabases db)
        {
            SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status> status = null;
            // The list comes back through the ref argument and is then searched by collector and
            // alarm ID.
            Assert.Null(db.DA.Read_PrepAlarmStatusList(1, ref status));
            return status;
        }

        static AlarmStatus StatusOf(TestDatabases db, uint alarmId)
        {
            PREP_Alarm_Status s;
            // An alarm with no status row gives (AlarmStatus)(-1), so a missing row fails the
            // Equal assertion instead of throwing KeyNotFoundException.
            return Status(db).TryGetValue(new PrepAlarmStatus_Key(1, alarmId), out s) ? s.Status : (AlarmStatus)(-1);
        }

        static int Counter(TestDatabases db)
        {
            int counter;
            // A failed read counts as 0, so the later "counter > 0" check fails rather than
            // throws.
            return db.DA.Read_AlarmCounter(out counter) == null ? counter : 0;
        }

        [Fact]
        public void Pass_WritesTheStandInsAlarmsToRawHistoryAndStatus_RaisesTheCounter_AndTheNextPassAddsOnlyNewAlarms()
        {
            using (var db = new TestDatabases())
            {
                // The three lines cover two alarm IDs: 1001 comes at 08:00 and goes at 08:05, and
                // 1002 comes at 09:00. The status table therefore ends with two rows, while the
                // raw and history tables get three.
                var gateway = StandIn(db.SystemDir,
                    "2024-03-01 08:00:00;1;1001;01050001;1;0;Überspannung L1",
                    "2024-03-01 08:05:00;2;1001;01050001;0;0;Überspannung L1",
                    "2024-03-01 09:00:00;3;1002;01050002;1;1;Überstrom L1");
                try
                {
                    using (var collector = new ConsoleProgram(Exe, "/DS-FILTER=1", "/CULTURE:de-DE"))
                    {
                        // Two status rows mean both alarm IDs have been processed, and the
                        // 60-second limit covers the start of the collector and its first pass.
                        collector.WaitUntil(() => Status(db).Count == 2, 60000);
                        Assert.Equal(new ushort[] { 1, 2, 3 }, Raw(db).Select(a => a.Ref_Id).OrderBy(r => r));
                        List<PREP_Alarm> history = History(db);
                        Assert.Equal(3, history.Count);
                        Assert.Contains(history, a => a.Alarm_Id == 1002 && a.Gr_Id == 5 && a.Dp_Id == 2 && a.Alarm_Status == 1 && a.Alarm_Text == "Überstrom L1");
                        Assert.Equal(AlarmStatus.inactive, StatusOf(db, 1001));
                        Assert.Equal(AlarmStatus.active, StatusOf(db, 1002));
                        // The going time of 1001 is taken from its second line, the one with 0 in
                        // the coming field.
                        Assert.Equal(new DateTime(2024, 3, 1, 8, 5, 0), Status(db)[new PrepAlarmStatus_Key(1, 1001)].Timestamp_Going);
                        int counter = Counter(db);
                        Assert.True(counter > 0);
                        collector.WaitUntil(() => collector.Output.Contains("Status:      AKTIV"), 60000);
                        // /CULTURE:de-DE took effect: the active alarms are listed with German dates.
                        Assert.Contains("[DS01, GR05, DP00002] Status:      AKTIV, Kommt: 01.03.2024 09:00:00", collector.Output);
                        Assert.DoesNotContain("Alarm 0001001 von [DS01,", collector.Output);

                        // The next pass: only the alarm logged since the last RAW_ALARM entry is added.
                        gateway.Add("alarm 2024-03-01 09:30:00;4;1003;01050001;1;0;Unterspannung L1");
                        // Because 1003 is a new alarm ID, a third status row marks the end of the
                        // next pass. Ref_Id 4 is the only raw row added, so references 1 to 3 are
                        // not written twice.
                        collector.WaitUntil(() => Status(db).Count == 3, 60000);
                        Assert.Equal(new ushort[] { 1, 2, 3, 4 }, Raw(db).Select(a => a.Ref_Id).OrderBy(r => r));
                        Assert.Equal(4, History(db).Count);
                        Assert.Equal(AlarmStatus.active, StatusOf(db, 1003));
                        // The alarm counter must grow past the value read after the first pass.
                        Assert.True(Counter(db) > counter);

                        Quit(collector, db.SystemDir);
                        Assert.Contains("Beenden der Anwendung angefordert!", collector.Output);
                        // The counts stay at 4 after the quit, so ending the program writes no
                        // further rows.
                        Assert.Equal(4, Raw(db).Count);
                        Assert.Equal(4, History(db).Count);
                    }
                }
                finally { gateway.Stop(); }
            }
        }

        [Fact]
        public void LineThatFailsParsing_IsSkipped_AndTheOtherAlarmsOfTheBatchAreWritten()
        {
            using (var db = new TestDatabases())
            {
                // The middle line has an empty sixth field and fails parsing, while the lines
                // around it are still written.
                var gateway = StandIn(db.SystemDir,
                    "2024-03-01 08:00:00;1;1001;01050001;1;0;Überspannung L1",
                    "2024-03-01 08:05:00;2;1002;01050002;1;;Überstrom L1",
                    "2024-03-01 09:00:00;3;1003;01050001;1;0;Unterspannung L1");
                try
                {
                    using (var collector = new ConsoleProgram(Exe, "/DS-FILTER=1"))
                    {
                        collector.WaitUntil(() => History(db).Count == 2, 60000);
                        // Reference 2 is missing from the raw table too, so the skipped line
                        // leaves no row anywhere.
                        Assert.Equal(new ushort[] { 1, 3 }, Raw(db).Select(a => a.Ref_Id).OrderBy(r => r));
                        Assert.Contains("ungültiger Eintrag im Alarmprotokoll", collector.Output);
                        Quit(collector, db.SystemDir);
                    }
                }
                finally { gateway.Stop(); }
            }
        }

        [Fact]
        public void Acknowledgement_MovesTheStatusToAcknowledged_AndResetAllAlarms_ClearsTheActiveOnesOfTheLastRun()
        {
            using (var db = new TestDatabases())
            {
                var gateway = StandIn(db.SystemDir,
                    "2024-03-01 08:00:00;1;1001;01050001;1;0;Überspannung L1",
                    "2024-03-01 09:00:00;2;1002;01050002;1;1;Überstrom L1");
                try
                {
                    using (var collector = new ConsoleProgram(Exe))
                    {
                        collector.WaitUntil(() => Status(db).Count == 2, 60000);
                        // An operator acknowledges the alarm (as a viewer would): the collector imports it.
                        Assert.Null(db.DA.Quit_Alarm(1, 1002, "Meier"));
                        // The collector moves 1002 from active to active_acknowledged and keeps
                        // the user name in User_Quit, while 1001, which nobody acknowledged, must
                        // stay active.
                        collector.WaitUntil(() => StatusOf(db, 1002) == AlarmStatus.active_acknowledged, 60000);
                        Assert.Equal("Meier", Status(db)[new PrepAlarmStatus_Key(1, 1002)].User_Quit);
                        Assert.Equal(AlarmStatus.active, StatusOf(db, 1001));
                        Quit(collector, db.SystemDir);
                    }
                    // The next run reads the status rows from the database; the collector logs "Reset all alarms".
                    DateTime reset = DateTime.UtcNow.AddSeconds(5);
                    // The reset line has alarm ID 0, the address 01000000, and a timestamp a few
                    // seconds after the current UTC time, which is later than both 2024 alarms.
                    gateway.Add(string.Format("alarm {0:yyyy-MM-dd HH:mm:ss};3;0;01000000;1;0;Reset all alarms", reset));
                    using (var collector = new ConsoleProgram(Exe))
                    {
                        // The reset makes alarms that are still active inactive but keeps the
                        // acknowledgement: 1001 goes from active to inactive, and 1002 from
                        // active_acknowledged to inactive_acknowledged. No status row is added for
                        // ID 0, so the count stays at 2.
                        collector.WaitUntil(() => StatusOf(db, 1001) == AlarmStatus.inactive, 60000);
                        Assert.Equal(AlarmStatus.inactive_acknowledged, StatusOf(db, 1002));
                        Assert.Equal(2, Status(db).Count);
                        Quit(collector, db.SystemDir);
                    }
                }
                finally { gateway.Stop(); }
            }
        }

        [Fact]
        public void UnknownParameter_IsNamed_AndEndsTheCollectorBeforeTheDeviceTree()
        {
            // This test needs no TestDatabases, and the directory it makes is removed in finally,
            // where a failed delete is ignored.
            string sys = TestSystem.NewSystemDir();
            try
            {
                using (var collector = new ConsoleProgram(Exe, "/DS-FILTER=1", "/NONSENSE"))
                {
                    // The unknown parameter alone ends the process. The message names the
                    // parameter without its slash, and the device-tree message must not appear.
                    Assert.True(collector.WaitForExit(30000), collector.Output);
                    Assert.Contains("Unbekannter Parameter 'NONSENSE'", collector.Output);
                    Assert.DoesNotContain("Gerätebaum wird gelesen", collector.Output);
                }
            }
            finally
            {
                try { Directory.Delete(sys, true); } catch (Exception) { }
            }
        }
    }
}
