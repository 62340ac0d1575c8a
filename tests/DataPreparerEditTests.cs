/*
 * Drives the counter correction script without its screens. A correction is written into
 * PREP_EMIS, saved to the script file, and replayed by a fresh DataCorrection onto values imported
 * again. The script is also applied to grid entries of a coarser interval, and bad script input is
 * refused. The first test needs a database; the second needs only the system directory and its
 * registry entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DataAccess_Base;
using DataPreparerEdit;
using DataPreparerToolsAndDef;
using Microsoft.Win32;
using TalriTra;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The counter correction of 009 (DataCorrection: the script DATABASE_PREP\ManualChangeScript.DAT
    /// and its values in PREP_EMIS); its screens are WPF, so the script class is driven directly.
    /// </summary>
    public class DataPreparerEditTests
    {
        /// <summary>
        /// A fixed start on the 5-minute grid, so that T0 plus 5·i lands exactly on the stored
        /// slots.
        /// </summary>
        static readonly DateTime T0 = new DateTime(2021, 3, 1, 10, 0, 0);

        [Fact]
        public void Correction_WritesStatus12_IsSavedToTheScript_AndReplayedOntoReimportedValues()
        {
            using (var db = new TestDatabases())
            {
                // The point lives in DS 1, GR 5, DP 2.
                uint sysId = FTools.SetSysId(1, 5, 2);
                var dp = new DP_Description
                {
                    SysId = sysId, DsId = 1, GrId = 5, DpId = 2, DP_Name = "E", Unit = "kWh", Processing = 4, Processing_Prep = 4,
                    DpType = 5, Native_Interval_sec = 300, FirstTimeStamp = T0, LastTimeStamp = T0.AddMinutes(15),
                    LastValidTimeStamp = T0.AddMinutes(15), HasHistoryInDB = 1,
                };
                Assert.Null(db.DA.Write_DpDescription(dp, DBImportMode.Insert_or_UpdateWhenExists));
                // A factory rather than a list, so each import gets new objects: four values at
                // 00:00, 00:05, 00:10 and 00:15, with Value 100 to 103 and Value_Diff 1 each.
                Func<List<DP_Value>> imported = () => Enumerable.Range(0, 4).Select(i =>
                    new DP_Value { SysId = sysId, TimeStamp = T0.AddMinutes(5 * i), Value = 100 + i, Value_Diff = 1 }).ToList();
                Assert.Null(db.DA.Write_DpValues(DBInterval.Interv5Minuten, imported(), DBImportMode.Insert_or_UpdateWhenExists));
                // Reads the hour around T0 and expects only the third value (00:10) to carry the
                // given diff and status, while the others keep diff 1 and status 0.
                Action<double, short> assertThird = (diff, status) =>
                {
                    List<DP_Value> read;
                    Assert.Null(db.DA.Read_DpValues(sysId, DBInterval.Interv5Minuten, T0.AddMinutes(-1), T0.AddHours(1), out read));
                    Assert.Equal(new[] { 1, 1, diff, 1 }, read.Select(v => v.Value_Diff));
                    Assert.Equal(new short[] { 0, 0, status, 0 }, read.Select(v => v.Status));
                };

                var DC = new DataCorrection(db.DA);
                // With no script file yet, Load succeeds and DCs_All stays empty.
                Assert.Null(DC.Load());
                Assert.Empty(DC.DCs_All);
                // DoScript with an entry list applies the correction to the database at once:
                // 00:10 gets diff 2.5 and status 12.
                Assert.Null(DC.DoScript(new List<DataCorrectionEntry> { new DataCorrectionEntry(sysId, T0.AddMinutes(10), 2.5, 12) }));
                Assert.Null(DC.Save());
                assertThird(2.5, 12);
                DP_Description dpRead;
                Assert.Null(db.DA.Read_DpDescription(sysId, out dpRead));
                // After the correction, the description's LastValidTimeStamp is expected at 00:05,
                // the slot just before the corrected 00:10 value.
                Assert.Equal(T0.AddMinutes(5), dpRead.LastValidTimeStamp);

                // Another session loads the saved script and replays it onto the values imported again.
                Assert.Null(db.DA.Write_DpValues(DBInterval.Interv5Minuten, imported(), DBImportMode.Insert_or_UpdateWhenExists));
                // Reimporting overwrites the correction, so the third value is back at diff 1 and
                // status 0.
                assertThird(1, 0);
                var DC2 = new DataCorrection(db.DA);
                Assert.Null(DC2.Load());
                // The keys are compared through ToString, so the saved script must round-trip the
                // point and timestamp exactly.
                Assert.Equal(new DataCorrectionEntry_Key(sysId, T0.AddMinutes(10)).ToString(), DC2.DCs_All.Keys.Single().ToString());
                // DoScript with no argument replays every entry that Load read from the script.
                Assert.Null(DC2.DoScript());
                assertThird(2.5, 12);

                // On the grid, a value of a 900 s point shows its 5-minute correction three times.
                var grid = new ObservableCollection<DPValueEntry>
                {
                    new DPValueEntry(new DP_Value { SysId = sysId, TimeStamp = T0.AddMinutes(10), Value_Diff = 9 }, 5, dp),
                    new DPValueEntry(new DP_Value { SysId = sysId, TimeStamp = T0.AddMinutes(25), Value_Diff = 9 }, 5, dp),
                };
                // For an interval of 900 s, 900 / 300 gives 3, so the 00:10 entry shows 2.5 × 3 =
                // 7.5 with status 12. The 00:25 entry has no correction and keeps 9 and status 0.
                DC2.DoScript_DataGridOnly(grid, 900);
                Assert.Equal(new[] { 7.5, 9 }, grid.Select(e => e.Value_Diff));
                Assert.Equal(new short[] { 12, 0 }, grid.Select(e => e.Status));
            }
        }

        [Fact]
        public void Script_RefusesABadLine_AndASystemWithoutItsPath()
        {
            string dir = TestSystem.NewSystemDir();
            // Without a data access object, only the script file is used; Load still succeeds on
            // the empty script.
            var DC = new DataCorrection(null);
            Assert.Null(DC.Load());
            // 31 February is not a date, so the next Load must fail on this line. The path is
            // built by concatenation, so NewSystemDir's result ends with a separator.
            File.AppendAllText(dir + "DATABASE_PREP/ManualChangeScript.DAT", "0000000042; 31.02.2021 10:00:00; 1.0; 12;\n");
            Assert.IsType<DataCorrectionException>(DC.Load());

            // Removing SYSTEMDIR from the system registry key leaves DataCorrection no way to find
            // the script path.
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\GARNENO\\SYSTEM", true))
                rk.DeleteValue("SYSTEMDIR");
            // Without that path the constructor throws instead of returning an error object.
            Assert.Throws<DataCorrectionEntryException>(() => new DataCorrection(null));
            Directory.Delete(dir, true);
        }
    }
}
