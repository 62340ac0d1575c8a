/*
 * Tests the data preparation in two ways. DataPreparerApp.exe is run as a process against HDB
 * files and RAW_DATA written by the test, with its results read back from the database tables.
 * DataPreparer and DataImport are also called in-process on hand-made raw and 5-minute values. Run
 * and Tail capture only the TRACE.LOG text that a single process run appends, so assertions are
 * not affected by earlier runs. The helpers Describe, Raw and Grid all write to DS 3, GR 1, so the
 * in-process tests share one device. Expected numbers come from linear interpolation, holding,
 * mean, last value and start value per processing type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using DataAccess_Base;
using DataPrepare;
using DataPreparer_Config;
using DataPreparerToolsAndDef;
using SWTOOLS;
using TalriTra;
using Xunit;

namespace Tests
{
    /// <summary>
    /// DataPreparer (007) as a process and DataPrepare (006) in the test: device history from HDB files and RAW_DATA
    /// onto the 300 s grid of PREP_DATA_000300, gaps filled by processing type, rolled up into the larger tables.
    /// </summary>
    public class DataPreparerTests
    {
        /// <summary>
        /// The executable's folder also holds TRACE.LOG, which is why ExeDir is kept.
        /// </summary>
        static readonly string Exe = ConsoleProgram.PartExe("007_DataPreparerApp", "DataPreparerApp.exe");
        static readonly string ExeDir = Path.GetDirectoryName(Exe);
        // A Monday: on the grid of every table.
        static readonly DateTime T0 = new DateTime(2024, 3, 4, 0, 0, 0);

        const string DeviceTree = @"<DEVICETREE><DSList>
  <Datensammler ID=""1"" Name=""PQM"" TypNr=""21"" IPAdr=""127.0.0.1"" Port=""8000""><BKList><Buskoppler ID=""3""><GRList>
    <Gerät ID=""5"" Name=""Trafo"" TypNr=""21""><DP>
      <DP_Base ID=""1"" Name=""U"" Verarbeitung=""LEIST_SUM"" Verarbeitung_Prep=""3"" Einheit=""V"" Aktiv_In_TCF=""1"" />
      <DP_Base ID=""2"" Name=""E"" Verarbeitung=""ENERGIE"" Verarbeitung_Prep=""1"" Einheit=""kWh"" Aktiv_In_TCF=""1"" />
      <DP_Base ID=""3"" Name=""S"" Verarbeitung=""STEUERINFO"" Aktiv_In_TCF=""1"" />
    </DP></Gerät></GRList></Buskoppler></BKList></Datensammler>
  <Datensammler ID=""2"" Name=""Manuell"" TypNr=""10000""><BKList><Buskoppler ID=""1""><GRList>
    <Gerät ID=""1"" Name=""Gas"" TypNr=""10100""><DP>
      <DP_Base ID=""1"" Name=""Gas"" Verarbeitung=""ZAEHLER"" Verarbeitung_Prep=""1"" Einheit=""m3"" Aktiv_In_TCF=""1"" />
    </DP></Gerät></GRList></Buskoppler></BKList></Datensammler>
</DSList></DEVICETREE>";

        /// <summary>
        /// Notes the log length before the start, waits up to 120 s for the process to exit
        /// (showing its console output on timeout), and returns only the log text written in
        /// between.
        /// </summary>
        static string Run(string sys, params string[] args)
        {
            string log = ExeDir + "/TRACE.LOG";
            // A missing log counts as length 0, so the whole file is read afterwards.
            long start = File.Exists(log) ? new FileInfo(log).Length : 0;
            using (ConsoleProgram p = Start(args))
                Assert.True(p.WaitForExit(120000), p.Output);
            return Tail(log, start);
        }

        static ConsoleProgram Start(params string[] args)
        {
            var p = new ConsoleProgram(Exe, args);
            // Closing standard input at once means the program sees end of input if it ever reads
            // the console.
            p.Input.Close();
            return p;
        }

        static string Tail(string file, long start)
        {
            // FileShare.ReadWrite lets the log be read even while another handle still has it open
            // for writing.
            using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fs.Seek(start, SeekOrigin.Begin);
                return new StreamReader(fs, Encoding.UTF8).ReadToEnd();
            }
        }

        /// <summary>
        /// Writes SYSTEM.XML with project P1 listing DS001, so that the HDB tree below it is found.
        /// The records go into a gzip-compressed HDB file under HDB/P1/DS_ID_xx/GR_ID_xx with
        /// two-digit hex IDs. The file name is T, then DS and GR in hex, then the from and to times
        /// as 8-digit hex Time1980 values; for example, DS 1 and GR 5 give a name starting with
        /// "T0105".
        /// </summary>
        static void WriteHdbFile(string sys, byte ds, byte gr, DateTime from, DateTime to, IEnumerable<Tuple<ushort, DateTime, double>> records)
        {
            File.WriteAllText(sys + "SYSTEM.XML", "<SYSTEM><PROJEKTE><P Name=\"P1\"><E_DS Datensammler=\"DS001\"/></P></PROJEKTE></SYSTEM>");
            File.WriteAllText(sys + "SYSTEM.DTD", "");
            string dir = Path.Combine(sys, "HDB", "P1", string.Format("DS_ID_{0:X2}", ds), string.Format("GR_ID_{0:X2}", gr));
            Directory.CreateDirectory(dir);
            string name = string.Format("T{0:X2}{1:X2}{2:X8}{3:X8}.HDB", ds, gr, swtools.TimeToTime1980(from), swtools.TimeToTime1980(to));
            // Each record is written as a double value, the point's SysId, the Time1980 timestamp
            // and a trailing byte 1, in that order.
            using (var bw = new BinaryWriter(new GZipStream(File.Create(Path.Combine(dir, name)), CompressionMode.Compress)))
                foreach (var r in records)
                {
                    bw.Write(r.Item3);
                    bw.Write(FTools.SetSysId(ds, gr, r.Item1));
                    bw.Write(swtools.TimeToTime1980(r.Item2));
                    bw.Write((byte)1);
                }
        }

        /// <summary>Records of device DS1 GR5 from minute m0 to m1: U every 5 min (200 + index), E every 30 min (1000 + minute), S 1 from 01:00 on, logged hourly.</summary>
        static IEnumerable<Tuple<ushort, DateTime, double>> Records(int m0, int m1)
        {
            // For example, Records(0, 115) gives 24 U values (200 to 223), E at minutes 0, 30, 60
            // and 90 (1000, 1030, 1060, 1090), and S at minute 0 (0) and minute 60 (1).
            for (int m = m0; m <= m1; m += 5)
            {
                // The integer division m / 5 makes U rise by exactly 1 per 5-minute slot.
                yield return Tuple.Create((ushort)1, T0.AddMinutes(m), 200.0 + m / 5);
                if (m % 30 == 0) yield return Tuple.Create((ushort)2, T0.AddMinutes(m), 1000.0 + m);
                if (m % 60 == 0) yield return Tuple.Create((ushort)3, T0.AddMinutes(m), m >= 60 ? 1.0 : 0.0);
            }
        }

        static List<DP_Value> Values(TestDatabases db, ushort ds, ushort gr, ushort dp, DBInterval interval)
        {
            List<DP_Value> values;
            // A window of ±7 days around T0 covers every value the tests write.
            Assert.Null(db.DA.Read_DpValues(FTools.SetSysId((byte)ds, (byte)gr, dp), interval, T0.AddDays(-7), T0.AddDays(7), out values));
            return values;
        }

        /// <summary>
        /// Single throws if the minute has no value or more than one, so this also asserts exactly
        /// one value per slot.
        /// </summary>
        static double At(List<DP_Value> values, int minute) { return values.Single(v => v.TimeStamp == T0.AddMinutes(minute)).Value; }

        [Fact]
        public void Run_ImportsHdbFilesAndRawData_FillsThe300And3600Tables_AndASecondRunAddsOnlyWhatIsNew()
        {
            using (var db = new TestDatabases())
            {
                File.WriteAllText(db.SystemDir + "DEVICETREE.XML", DeviceTree);
                WriteHdbFile(db.SystemDir, 1, 5, T0, T0.AddMinutes(115), Records(0, 115));
                // The manual gas meter is DS 2, GR 1, DP 1 in the device tree; it gets no HDB
                // file, only RAW_DATA.
                uint gas = FTools.SetSysId(2, 1, 1);
                // Two readings: 50 at 00:00 and 62 at 02:00.
                Assert.Null(db.DA.Write_DpRawValues(new List<HDBreader.HDB_Entry> { new HDBreader.HDB_Entry(50, gas, swtools.TimeToTime1980(T0), 1),
                    new HDBreader.HDB_Entry(62, gas, swtools.TimeToTime1980(T0.AddHours(2)), 1) }, DBImportMode.Insert_Only));

                string log = Run(db.SystemDir);
                Assert.Contains("Aktualisieren der Daten-Tabellen nach", log);
                Assert.True(File.Exists(Path.Combine(db.SystemDir, "KONFIGPRGDATA", "DATAPREPARER", "DATAPREPARER_LifeCheck.INI")));

                var u = Values(db, 1, 5, 1, DBInterval.Interv5Minuten);
                // 00:00 to 01:55 in 5-minute steps gives 24 slots, the span of the HDB file.
                Assert.Equal(24, u.Count);
                Assert.Equal(new[] { 200.0, 201.0 }, u.Take(2).Select(v => v.Value));
                // The energy between its half-hourly readings: linear; after its last reading (01:30) held up to the device's last value (01:55).
                var e = Values(db, 1, 5, 2, DBInterval.Interv5Minuten);
                // Between 1000 at 00:00 and 1030 at 00:30, the 00:10 value is 1000 + 30 · 10/30 =
                // 1010. Status 1 marks it as filled rather than measured.
                Assert.Equal(1010.0, At(e, 10));
                Assert.Equal(1, e.Single(v => v.TimeStamp == T0.AddMinutes(10)).Status);
                // The last reading, 1090 at 01:30, is held up to 01:55.
                Assert.Equal(1090.0, At(e, 115));
                // The control state (processing 105): held, never interpolated.
                var s = Values(db, 1, 5, 3, DBInterval.Interv5Minuten);
                Assert.Equal(0.0, At(s, 55));
                Assert.Equal(1.0, At(s, 60));
                // RAW_DATA of the manual device: linear between its two readings.
                var g = Values(db, 2, 1, 1, DBInterval.Interv5Minuten);
                // 00:00 to 02:00 inclusive is 120/5 + 1 = 25 slots.
                Assert.Equal(25, g.Count);
                // 50 + (62 − 50) · 55/120 = 55.5.
                Assert.Equal(55.5, At(g, 55));

                // Hours: mean of the magnitude, last energy value with the hour's consumption, state at the hour's start.
                var u1 = Values(db, 1, 5, 1, DBInterval.IntervStunde);
                // Each hour averages its twelve U values: (200 + 211)/2 = 205.5 and (212 + 223)/2
                // = 217.5.
                Assert.Equal(new[] { 205.5, 217.5 }, u1.Select(v => v.Value));
                var e1 = Values(db, 1, 5, 2, DBInterval.IntervStunde);
                // 1055 is the interpolated value at 00:55, and 1090 the held value at 01:55.
                Assert.Equal(new[] { 1055.0, 1090.0 }, e1.Select(v => v.Value));
                // The first hour's consumption is 1055 − 1000 = 55.
                Assert.Equal(55.0, e1[0].Value_Diff, 6);
                Assert.Equal(new[] { 0.0, 1.0 }, Values(db, 1, 5, 3, DBInterval.IntervStunde).Select(v => v.Value));
                // Gas hours end at 00:55 (55.5), at 01:55 (50 + 12 · 115/120 = 61.5) and at 02:00
                // (62), which starts a third hour.
                Assert.Equal(new[] { 55.5, 61.5, 62.0 }, Values(db, 2, 1, 1, DBInterval.IntervStunde).Select(v => v.Value));
                // All the data lie within one week, so the week table gets exactly one row.
                Assert.Single(Values(db, 1, 5, 1, DBInterval.IntervWoche));

                // The next hour's history file: the second run adds it and changes nothing before.
                WriteHdbFile(db.SystemDir, 1, 5, T0.AddMinutes(120), T0.AddMinutes(175), Records(120, 175));
                log = Run(db.SystemDir);
                Assert.Contains("Aktualisieren der Daten-Tabellen nach", log);
                var u2 = Values(db, 1, 5, 1, DBInterval.Interv5Minuten);
                // 00:00 to 02:55 now gives 36 slots.
                Assert.Equal(36, u2.Count);
                // The first 24 values must be unchanged by the second run.
                Assert.Equal(u.Select(v => v.Value), u2.Take(24).Select(v => v.Value));
                Assert.Equal(1090.0, At(Values(db, 1, 5, 2, DBInterval.Interv5Minuten), 115));
                // The gas meter got no new raw data, so its 25 values stay.
                Assert.Equal(25, Values(db, 2, 1, 1, DBInterval.Interv5Minuten).Count);
                // The new hour averages 224 to 235, giving 229.5.
                Assert.Equal(new[] { 205.5, 217.5, 229.5 }, Values(db, 1, 5, 1, DBInterval.IntervStunde).Select(v => v.Value));
            }
        }

        /// <summary>
        /// Writes a description for point dp of DS 3, GR 1 with Processing 3 and the given
        /// Processing_Prep. A given last time marks the point as imported up to then.
        /// </summary>
        static void Describe(TestDatabases db, ushort dp, short processingPrep, DateTime? last = null)
        {
            var d = new DP_Description { SysId = FTools.SetSysId(3, 1, dp), DsId = 3, GrId = 1, DpId = dp, DP_Name = "P" + dp, Processing = 3, Processing_Prep = processingPrep, HasHistoryInDB = 0 };
            if (last != null) d.LastTimeStamp = last.Value;
            Assert.Null(db.DA.Write_DpDescription(d, DBImportMode.Insert_Only));
        }

        /// <summary>
        /// Writes raw values for point dp of DS 3, GR 1 as (minute after T0, value) pairs.
        /// </summary>
        static void Raw(TestDatabases db, ushort dp, params Tuple<int, double>[] minuteValues)
        {
            Assert.Null(db.DA.Write_DpRawValues(minuteValues.Select(mv => new HDBreader.HDB_Entry(mv.Item2, FTools.SetSysId(3, 1, dp), swtools.TimeToTime1980(T0.AddMinutes(mv.Item1)), 1)).ToList(), DBImportMode.Insert_Only));
        }

        /// <summary>
        /// Runs the preparer on the first hour of DS 3, GR 1 and collects each reported point under
        /// its DP ID. As the asserted keys show, sysId &amp; 0xFFFF leaves the DP ID.
        /// SortedList.Add throws if a point were reported twice. The preparer's error is returned
        /// through ex.
        /// </summary>
        static SortedList<uint, List<DP_Value>> Prepare(TestDatabases db, bool interpolate, out Exception ex)
        {
            var result = new SortedList<uint, List<DP_Value>>();
            var preparer = new DataPreparer(db.DA, null);
            preparer.OnDataPrepareForSysDPReady += (da, sysId, interval, values) => { result.Add(sysId & 0xFFFF, values); return true; };
            RawDataSource source;
            Assert.Null(preparer.LoadRawData(3, 1, T0, T0.AddHours(1), out source));
            // No HDB files exist for DS 3, so the raw data must come from the RAW_DATA table.
            Assert.Equal(RawDataSource.RAWDB, source);
            ex = preparer.PrepareAndFillGaps(300, interpolate);
            return result;
        }

        [Fact]
        public void PrepareAndFillGaps_PutsValuesOnTheGrid_AndFillsGapsByProcessingType()
        {
            using (var db = new TestDatabases())
            {
                Describe(db, 1, 3);      // magnitude: mean in a grid slot, held (interpolated with Interpolate)
                Describe(db, 2, 104);    // energy (without time check): linear
                Describe(db, 3, 8);      // state: last value in a slot, held
                Describe(db, 4, 3);      // no value after 00:00: held up to the device's last value
                Describe(db, 5, 0);      // no processing: left out
                Describe(db, 6, 3, T0.AddMinutes(10));   // imported up to 00:10 already
                Raw(db, 1, Tuple.Create(0, 10.0), Tuple.Create(1, 20.0), Tuple.Create(20, 30.0));
                Raw(db, 2, Tuple.Create(0, 100.0), Tuple.Create(20, 140.0));
                Raw(db, 3, Tuple.Create(0, 1.0), Tuple.Create(4, 2.0), Tuple.Create(20, 3.0));
                Raw(db, 4, Tuple.Create(0, 7.0));
                Raw(db, 5, Tuple.Create(0, 1.0), Tuple.Create(20, 2.0));
                Raw(db, 6, Tuple.Create(5, 1.0), Tuple.Create(10, 2.0), Tuple.Create(20, 4.0));

                Exception ex;
                var held = Prepare(db, false, out ex);
                Assert.Null(ex);
                // Point 5 has processing 0 and is never reported.
                Assert.Equal(new uint[] { 1, 2, 3, 4, 6 }, held.Keys);
                // Slot 00:00 averages 10 and 20 to 15, which is held through 00:15. The 30 at
                // 00:20 is measured, hence status 0 there and status 1 on the held slots.
                Assert.Equal(new[] { 15.0, 15.0, 15.0, 15.0, 30.0 }, held[1].Select(v => v.Value));
                Assert.Equal(new short[] { 0, 1, 1, 1, 0 }, held[1].Select(v => v.Status));
                // From 100 to 140 over four steps, 10 is added per slot. The first slot has no
                // predecessor, so its diff is 0.
                Assert.Equal(new[] { 100.0, 110.0, 120.0, 130.0, 140.0 }, held[2].Select(v => v.Value));
                Assert.Equal(new[] { 0.0, 10.0, 10.0, 10.0, 10.0 }, held[2].Select(v => v.Value_Diff));
                Assert.Equal(new[] { 1.0, 2.0, 2.0, 2.0, 3.0 }, held[3].Select(v => v.Value));
                Assert.Equal(new[] { 7.0, 7.0, 7.0, 7.0, 7.0 }, held[4].Select(v => v.Value));
                // Point 4 is held up to 00:20, the latest raw time of the device, and no further.
                Assert.Equal(T0.AddMinutes(20), held[4].Last().TimeStamp);
                // Point 6 goes on after its last imported value (00:10; its value 0 in the description) only.
                Assert.Equal(new[] { 0.0, 4.0 }, held[6].Select(v => v.Value));
                Assert.Equal(T0.AddMinutes(15), held[6][0].TimeStamp);

                var interpolated = Prepare(db, true, out ex);
                // With interpolation, point 1 goes from 15 to 30 in steps of (30 − 15)/4 = 3.75.
                Assert.Equal(new[] { 15.0, 18.75, 22.5, 26.25, 30.0 }, interpolated[1].Select(v => v.Value));
                // The state point stays held even with interpolation on.
                Assert.Equal(new[] { 1.0, 2.0, 2.0, 2.0, 3.0 }, interpolated[3].Select(v => v.Value));

                // Once written, the same block holds nothing new: the import moves on to the next window.
                var preparer = new DataPreparer(db.DA, null);
                // This handler writes each point's values to the 5-minute table and reports
                // success only if the write returned no error.
                preparer.OnDataPrepareForSysDPReady += (da, sysId, interval, values) => da.Write_DpValues(DBInterval.Interv5Minuten, values, DBImportMode.Insert_Only) == null;
                RawDataSource source;
                Assert.Null(preparer.LoadRawData(3, 1, T0, T0.AddHours(1), out source));
                Assert.Null(preparer.PrepareAndFillGaps(300, false));
                Assert.Null(preparer.LoadRawData(3, 1, T0, T0.AddHours(1), out source));
                // The second pass over the same block finds nothing after the values just written
                // and reports that as this exception.
                Assert.IsType<NoValidHDBDataFoundInTimerangeException>(preparer.PrepareAndFillGaps(300, false));
            }
        }

        /// <summary>
        /// Builds 5-minute values for point dp from minute m0 to m1. Value_Diff is the difference
        /// to the value 5 minutes before (0 at minute 0), and only minute 30 has status 1, so
        /// roll-ups can be checked for status.
        /// </summary>
        static List<DP_Value> Grid(ushort dp, int m0, int m1, Func<int, double> value)
        {
            var list = new List<DP_Value>();
            for (int m = m0; m <= m1; m += 5)
                list.Add(new DP_Value { SysId = FTools.SetSysId(3, 1, dp), TimeStamp = T0.AddMinutes(m), Value = value(m), Value_Diff = m == 0 ? 0 : value(m) - value(m - 5), Status = (short)(m == 30 ? 1 : 0) });
            return list;
        }

        [Fact]
        public void FillTable_RollsUpByProcessingType_AndRecomputesTheLastPeriodOnTheNextRun()
        {
            using (var db = new TestDatabases())
            {
                Describe(db, 1, 1);   // energy: last value, consumption summed
                Describe(db, 2, 5);   // state: value at the period's start
                Describe(db, 3, 2);   // magnitude: mean
                // The integer division in m / 30 makes the state 0, 1 and 2 on successive half
                // hours.
                Func<int, double> energy = m => 100 + m, state = m => m / 30, magnitude = m => m;
                foreach (ushort dp in new ushort[] { 1, 2, 3 })
                    Assert.Null(db.DA.Write_DpValues(DBInterval.Interv5Minuten, Grid(dp, 0, 70, dp == 1 ? energy : dp == 2 ? state : magnitude), DBImportMode.Insert_Only));

                Assert.Null(DataImport.FillTable(db.DA, DBInterval.Interv5Minuten, DBInterval.IntervStunde, null));
                var e = Values(db, 3, 1, 1, DBInterval.IntervStunde);
                // The energy hours take their last values: 100 + 55 = 155 at 00:55, and 100 + 70 =
                // 170 at 01:10 for the hour not yet complete.
                Assert.Equal(new[] { 155.0, 170.0 }, e.Select(v => v.Value));
                // Eleven diffs of 5 (00:05 to 00:55) give 55; the three of 01:00 to 01:10 give 15.
                Assert.Equal(new[] { 55.0, 15.0 }, e.Select(v => v.Value_Diff));
                // The 00:30 status 1 carries into its hour.
                Assert.Equal(new short[] { 1, 0 }, e.Select(v => v.Status));
                Assert.Equal(new[] { 0.0, 2.0 }, Values(db, 3, 1, 2, DBInterval.IntervStunde).Select(v => v.Value));
                // Means: 0 to 55 gives 27.5, and 60 to 70 gives 65.
                Assert.Equal(new[] { 27.5, 65.0 }, Values(db, 3, 1, 3, DBInterval.IntervStunde).Select(v => v.Value));

                foreach (ushort dp in new ushort[] { 1, 2, 3 })
                    Assert.Null(db.DA.Write_DpValues(DBInterval.Interv5Minuten, Grid(dp, 75, 125, dp == 1 ? energy : dp == 2 ? state : magnitude), DBImportMode.Insert_Only));
                Assert.Null(DataImport.FillTable(db.DA, DBInterval.Interv5Minuten, DBInterval.IntervStunde, null));
                e = Values(db, 3, 1, 1, DBInterval.IntervStunde);
                // The second hour is recomputed to 215 (at 01:55) with twelve diffs of 5 = 60, and
                // a new hour at 02:05 gives 225.
                Assert.Equal(new[] { 155.0, 215.0, 225.0 }, e.Select(v => v.Value));
                Assert.Equal(60.0, e[1].Value_Diff);
                // The means become 60 to 115 → 87.5 and 120 to 125 → 122.5.
                Assert.Equal(new[] { 27.5, 87.5, 122.5 }, Values(db, 3, 1, 3, DBInterval.IntervStunde).Select(v => v.Value));

                // Rolling the hour table down into the 15-minute table is refused.
                Assert.IsType<NoValidIntervalForSourceAndDestinationTableException>(DataImport.FillTable(db.DA, DBInterval.IntervStunde, DBInterval.Interv15Minuten, null));
            }
        }

        [Fact]
        public void QuitCommand_CancelsTheImport()
        {
            using (var db = new TestDatabases())
            {
                // One day a window: the import of 60 days of hourly values takes a while.
                DatapreparerConfig config;
                Assert.Null(DatapreparerConfig.LoadConfig(out config));
                // With a one-day window, the import goes through the 60 days in many steps, so
                // there is time to cancel it.
                config.DaysToReadFromHDBperDeviceBeforeImport = 1;
                Assert.Null(DatapreparerConfig.StoreConfig(config));
                File.WriteAllText(db.SystemDir + "DEVICETREE.XML", DeviceTree);
                // 60 × 24 hourly U values.
                WriteHdbFile(db.SystemDir, 1, 5, T0, T0.AddDays(60), Enumerable.Range(0, 60 * 24).Select(h => Tuple.Create((ushort)1, T0.AddHours(h), (double)h)));

                string log = ExeDir + "/TRACE.LOG";
                long start = File.Exists(log) ? new FileInfo(log).Length : 0;
                using (ConsoleProgram p = Start())
                {
                    // The quit request is written only once the device import has started, so it
                    // reaches a run in progress.
                    p.WaitUntil(() => p.Output.Contains("Lade HDB-Daten DS01 GR05"), 60000);
                    // WriteAllText replaces the whole INI with just the quit command.
                    File.WriteAllText(Path.Combine(db.SystemDir, "KONFIGPRGDATA", "DATAPREPARER", "DATAPREPARER.INI"), "[COMMANDS]\r\nDATAPREPARER_QUIT_REQUESTED=TRUE\r\n");
                    Assert.True(p.WaitForExit(60000));
                    Assert.Contains("Abbruch angefordert!", p.Output);
                }
                Assert.Contains("Beenden der Anwendung angefordert!", Tail(log, start));
                Assert.DoesNotContain("Daten-Tabellen mit größeren Intervallen werden aktualisiert", Tail(log, start));
                // 60 days hold 60 × 288 = 17280 five-minute slots, so fewer proves the import
                // stopped early.
                Assert.True(Values(db, 1, 5, 1, DBInterval.Interv5Minuten).Count < 60 * 288);
                // The program resets the quit flag, so the next run is not stopped at once.
                Assert.Contains("DATAPREPARER_QUIT_REQUESTED=FALSE", File.ReadAllText(Path.Combine(db.SystemDir, "KONFIGPRGDATA", "DATAPREPARER", "DATAPREPARER.INI")));
            }
        }

        [Fact]
        public void Parameters_ErrorsEndTheRunBeforeTheDatabase_AndDatabaseSettingsReachTheConnection()
        {
            string sys = TestSystem.NewSystemDir();
            try
            {
                // Each error is checked in the log that this run alone appended.
                Assert.Contains("Der Parameter 'NONSENSE' ist ungültig!", Run(sys, "/NONSENSE"));
                Assert.Contains("Der Parameter MIN_IMPORTDATE '2024-13-45' hat ein ungültiges Format", Run(sys, "/MIN_IMPORTDATE=2024-13-45"));
                string log = Run(sys, "/DELETE_MODE=7");
                Assert.Contains("Der Parameter DELETE_MODE '7' ist ungültig", log);
                // A bad DELETE_MODE ends the run before any connection is tried, and no database
                // file is created.
                Assert.DoesNotContain("Verbindung zur Datenbank", log);
                Assert.Empty(Directory.GetFiles(sys, "*.FDB"));

                // Database settings given on the command line are the ones this run connects with.
                log = Run(sys, "/HOSTNAME=127.0.0.1", "/PASSWORD=falsch", "/DELETE_MODE=DeleteWhen_DSisDeleted");
                // The wrong password makes the connection fail, which shows the command-line
                // settings are used.
                Assert.Contains("Beim Versuch eine Verbindung zur Datenbank herzustellen", log);
                Assert.Contains("Verbindung zur Datenbank erfolgreich hergestellt!", Run(sys, "/HOSTNAME=127.0.0.1"));
            }
            finally
            {
                // Closing pooled Firebird connections before the directory is deleted.
                FirebirdSql.Data.FirebirdClient.FbConnection.ClearAllPools();
                try { Directory.Delete(sys, true); } catch (Exception) { }
            }
        }
    }
}
