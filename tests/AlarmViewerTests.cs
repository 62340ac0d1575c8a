using System;
using System.Collections.Generic;
using System.IO;
using DataAccess_Base;
using TalriTra;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The AlarmViewer (002) as a process on a SYSTEMDIR of the test's own. Its input is a pipe, so
    /// the start key is taken at once; it is ended through the quit command in DATAPREPARER.INI.
    /// </summary>
    public class AlarmViewerTests
    {
        static readonly string Exe = ConsoleProgram.PartExe("002_AlarmViewerApp", "AlarmViewerApp.exe");

        /// <summary>Waits until the output holds text count times.</summary>
        static void WaitFor(ConsoleProgram viewer, string text, int count = 1)
        {
            viewer.WaitUntil(() => Occurrences(viewer.Output, text) >= count, 30000);
        }

        static int Occurrences(string s, string text)
        {
            int n = 0;
            for (int i = s.IndexOf(text, StringComparison.Ordinal); i >= 0; i = s.IndexOf(text, i + 1, StringComparison.Ordinal)) n++;
            return n;
        }

        /// <summary>An alarm that comes on collector ds, as the AlarmCollector writes it: status row and event, which raises the alarm counter.</summary>
        static void RaiseAlarm(TestDatabases db, ushort ds, uint alarmId, string text)
        {
            DateTime t = DateTime.UtcNow.AddMinutes(-ds).AddSeconds(-(int)(alarmId % 60));
            var st = new PREP_Alarm_Status { Ds_Id = ds, Alarm_Id = alarmId, Sys_Id = FTools.SetSysId((byte)ds, 1, 1), Gr_Id = 1, Dp_Id = 1, Timestamp_Comming = t, Alarm_Text = text, User_Quit = "" };
            var status = new SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status> { { new PrepAlarmStatus_Key(st), st } };
            Assert.Null(db.DA.Write_PrepAlarmStatusList(status, DBImportMode.Insert_or_UpdateWhenExists));
            var ev = new PREP_Alarm { Ds_Id = ds, Alarm_Id = alarmId, Ref_Id = 1, Alarm_Timestamp = t, Gr_Id = 1, Dp_Id = 1, Alarm_Text = text, Alarm_Status = 1, User_Quit = "" };
            Assert.Null(db.DA.Write_PrepAlarms(new List<PREP_Alarm> { ev }, DBImportMode.Insert_or_UpdateWhenExists));
        }

        [Fact]
        public void Viewer_ListsTheAlarmsOfTheFilteredCollectors_RedrawsWhenTheCounterRises_AndEndsOnTheQuitCommand()
        {
            using (var db = new TestDatabases())
            {
                RaiseAlarm(db, 1, 11, "Spannung L1");
                RaiseAlarm(db, 3, 31, "Frequenz");
                using (var viewer = new ConsoleProgram(Exe, "/DS-FILTER=1,2", "/CULTURE:de-DE"))
                {
                    WaitFor(viewer, "berwachung aktiv...");
                    RaiseAlarm(db, 2, 21, "Strom L2");
                    WaitFor(viewer, "berwachung aktiv...", 2);
                    File.WriteAllText(Path.Combine(db.SystemDir, "KONFIGPRGDATA", "DATAPREPARER", "DATAPREPARER.INI"), "[COMMANDS]\r\nALARMCOLLECTOR_QUIT_REQUESTED=TRUE\r\n");
                    Assert.True(viewer.WaitForExit(30000), viewer.Output);

                    string output = viewer.Output;
                    string[] screens = output.Split(new[] { "Aktive Alarme vom " }, StringSplitOptions.None);
                    Assert.Equal(3, screens.Length);
                    // The list before the start key, then each redraw: the status rows and the events of DS 1 and 2 only.
                    Assert.Contains("[DS01, GR01, DP00001] Status:      AKTIV", screens[0]);
                    Assert.Contains("[DS001, GR001, DP00001]  KOMMT \"Spannung L1\"", screens[1]);
                    Assert.DoesNotContain("Strom L2", screens[1]);
                    Assert.Contains("[DS02, GR01, DP00001] Status:      AKTIV", screens[2]);
                    Assert.Contains("[DS002, GR001, DP00001]  KOMMT \"Strom L2\"", screens[2]);
                    Assert.DoesNotContain("DS03", output);
                    Assert.DoesNotContain("DS003", output);
                    // /CULTURE:de-DE took effect.
                    Assert.StartsWith(DateTime.Now.ToString("dd.MM.yyyy"), screens[1]);
                    Assert.Contains("Beenden der Anwendung angefordert!", output);
                }
            }
        }

        [Fact]
        public void UnknownParameter_IsReported_AndEndsTheViewerBeforeTheDatabase_OnAFirstStart()
        {
            string sys = TestSystem.NewSystemDir();
            try
            {
                using (var viewer = new ConsoleProgram(Exe, "/NONSENSE"))
                {
                    Assert.True(viewer.WaitForExit(30000), viewer.Output);
                    Assert.Contains("Unbekannter Parameter 'NONSENSE'", viewer.Output);
                    Assert.DoesNotContain("Verbindung zu den Datenbanken", viewer.Output);
                }
                // The first start stored the default settings, which Connect_All reads.
                Assert.True(File.Exists(Path.Combine(sys, "KONFIGPRGDATA", "DATAPREPARER", "DATAPREPARER.XML")));
            }
            finally
            {
                try { Directory.Delete(sys, true); } catch (Exception) { }
            }
        }
    }
}
