/*
 * Writes gzip-compressed HDB files into a project's device folder and checks HDB_Reader against
 * them. The reader must find the oldest entry, read only the files of the requested time range,
 * and set each entry's status. The SYSTEM.XML written first links project Werk to DS005, alongside
 * the folder HDB/Werk/DS_ID_05/GR_ID_0A.
 */
using System;
using System.IO;
using System.IO.Compression;
using HDBreader;
using SWTOOLS;
using TalriTra;
using Xunit;

namespace Tests
{
    public class HdbReaderTests
    {
        static void WriteHdbFile(string dir, byte ds, byte gr, DateTime from, DateTime to, params Tuple<double, uint, DateTime, byte>[] records)
        {
            Directory.CreateDirectory(dir);
            // The name is T, the collector and the device as two hex digits each, then start and
            // end as eight hex digits of Time1980 seconds; collector 5 and device 10 give T050A
            // followed by the two times.
            string name = string.Format("T{0:X2}{1:X2}{2:X8}{3:X8}.HDB", ds, gr, swtools.TimeToTime1980(from), swtools.TimeToTime1980(to));
            using (var gz = new GZipStream(File.Create(Path.Combine(dir, name)), CompressionMode.Compress))
            using (var bw = new BinaryWriter(gz))
                foreach (var r in records)
                {
                    // Each record is the value, the data point ID, the Time1980 timestamp and a
                    // status byte, in that order.
                    bw.Write(r.Item1);
                    bw.Write(r.Item2);
                    bw.Write(swtools.TimeToTime1980(r.Item3));
                    bw.Write(r.Item4);
                }
        }

        [Fact]
        public void ReadEntries_UnpacksTheHdbFilesOfTheDevice_InTimeRange()
        {
            string sys = TestSystem.NewSystemDir();
            try
            {
                File.WriteAllText(sys + "SYSTEM.XML", "<SYSTEM><PROJEKTE><P Name=\"Werk\"><E_DS Datensammler=\"DS005\"/></P></PROJEKTE></SYSTEM>");
                File.WriteAllText(sys + "SYSTEM.DTD", "");
                string dir = Path.Combine(sys, "HDB", "Werk", "DS_ID_05", "GR_ID_0A");
                DateTime t0 = new DateTime(2021, 3, 1, 0, 0, 0);
                // SetSysId(5, 10, 3) gives the key under which DP_Lists holds this data point's
                // entries.
                uint id = FTools.SetSysId(5, 10, 3);
                WriteHdbFile(dir, 5, 10, t0, t0.AddHours(1),
                    Tuple.Create(12.5, id, t0.AddMinutes(5), (byte)64),
                    Tuple.Create(13.5, id, t0.AddMinutes(10), (byte)1));
                WriteHdbFile(dir, 5, 10, t0.AddHours(1), t0.AddHours(2),
                    Tuple.Create(14.5, id, t0.AddMinutes(65), (byte)1));
                // The third file lies a day later, outside the three hours read below, so its 99.0
                // must not appear.
                WriteHdbFile(dir, 5, 10, t0.AddDays(1), t0.AddDays(1).AddHours(1),
                    Tuple.Create(99.0, id, t0.AddDays(1).AddMinutes(5), (byte)1));

                var reader = new HDB_Reader();
                DateTime oldest;
                Assert.Null(reader.Get_Oldest_HDB_TimeStamp(5, 10, out oldest));
                Assert.Equal(t0.AddMinutes(5), oldest);
                Assert.Null(reader.Read_Entries(5, 10, t0, t0.AddHours(3)));

                var entries = reader.DP_Lists[id];
                Assert.Equal(new[] { 12.5, 13.5, 14.5 }, entries.ConvertAll(e => e.Value));
                Assert.Equal(t0.AddMinutes(10), entries[1].TimeStamp);
                // The status came from the value (12.5 gave 12), not from the status byte.
                Assert.Equal(HDBEntry_Status.ERR_ERR_Device_not_reachable, entries[0].HDBStatus);
                Assert.False(entries[0].IsValid);
                Assert.Equal(HDBEntry_Status.OK_more_than_1_Entries, entries[1].HDBStatus);
                // NewestTimeStamp is the latest entry read, at 65 minutes, in the second file.
                Assert.Equal(t0.AddMinutes(65), reader.NewestTimeStamp);
            }
            finally
            {
                // The system folder is removed even if an assertion failed; errors while deleting
                // are ignored.
                try { Directory.Delete(sys, true); } catch (Exception) { }
            }
        }
    }
}
