using System;
using System.Collections.Generic;
using System.IO;
using DataAccess_Base;
using DataAccess_Database;
using DataPreparer_Config;
using DataPreparerToolsAndDef;
using FirebirdSql.Data.FirebirdClient;
using HDBreader;
using TalriTra;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A SYSTEMDIR of its own with RAW_EMIS and PREP_EMIS on the local Firebird server, set up
    /// as the programs do it: the DATABASE_PREP folder, DATAPREPARER.XML stored, then Connect_All.
    /// </summary>
    public sealed class TestDatabases : IDisposable
    {
        /// <summary>
        /// Dispose deletes this directory recursively; MatchTables writes its exception CSV under
        /// it.
        /// </summary>
        public readonly string SystemDir = TestSystem.NewSystemDir();
        /// <summary>
        /// Reconnect replaces this instance, so a test must read db.DA again after Reconnect rather
        /// than keep an earlier reference.
        /// </summary>
        public DataAccessDatabase DA;

        /// <summary>
        /// The order matters: the folder for the PREP database file and the stored configuration
        /// must both exist before Connect_All runs in Reconnect.
        /// </summary>
        public TestDatabases()
        {
            // Path.GetDirectoryName drops the file name, so only the folder that will hold the
            // PREP database file is created.
            Directory.CreateDirectory(Path.GetDirectoryName(DataPreparerTools.GetDataBasePath(DB_Type.FIREBIRD, DB_PREPRAW.PREP)));
            DatapreparerConfig config;
            DatapreparerConfig.LoadConfig(out config);
            // The test that opens its own connections builds them from this stored configuration,
            // so they reach the same local server.
            config.DB_Hostname = "127.0.0.1";
            Assert.Null(DatapreparerConfig.StoreConfig(config));
            Reconnect();
        }

        /// <summary>
        /// DA is null on the first call from the constructor. Later calls disconnect the old
        /// instance before Connect_All runs on a fresh one, which the upgrade test relies on.
        /// </summary>
        public void Reconnect()
        {
            if (DA != null) DA.Disconnect_All();
            DA = new DataAccessDatabase();
            Assert.Null(DA.Connect_All());
        }

        /// <summary>
        /// ClearAllPools closes pooled connections to the test databases before the directory is
        /// removed; a failed delete is swallowed so that cleanup cannot fail a test.
        /// </summary>
        public void Dispose()
        {
            DA.Disconnect_All();
            FbConnection.ClearAllPools();
            try { Directory.Delete(SystemDir, true); } catch (Exception) { }
        }
    }

    /// <summary>
    /// Each test opens its own TestDatabases, so no test sees another test's rows.
    /// </summary>
    public class DataAccessDatabaseTests
    {
        /// <summary>
        /// T0 anchors every time stamp; values lie in 5-minute steps around it, and read ranges
        /// such as T0 to T0 plus one hour enclose them.
        /// </summary>
        static readonly DateTime T0 = new DateTime(2021, 3, 1, 10, 0, 0);

        /// <summary>
        /// SysId comes from SetSysId(ds, gr, dp), and the names are derived from dp: NewDp(3, 2, 7,
        /// ...) gives DP_Name "P7" and Comment "c7", the comment read back in
        /// Descriptions_WrittenAreReadBack. A null hasHistory leaves HasHistoryInDB unset.
        /// </summary>
        static DP_Description NewDp(byte ds, byte gr, ushort dp, string userName = "", short? hasHistory = 1)
        {
            return new DP_Description
            {
                SysId = FTools.SetSysId(ds, gr, dp), DsId = ds, GrId = gr, DpId = dp,
                DP_Name = "P" + dp, UserDefined_Name = userName, Unit = "kWh", Comment = "c" + dp,
                Processing = 4, Processing_Prep = 4, DpType = 5,
                FirstTimeStamp = T0, LastTimeStamp = T0, LastValidTimeStamp = T0,
                HasHistoryInDB = hasHistory,
            };
        }

        /// <summary>
        /// The i-th value is stamped T0 plus 5·i minutes: Raw(id, 1.5, 2.5, 3.5) gives entries at
        /// T0, T0+5 and T0+10 minutes, all under the one sysId.
        /// </summary>
        static List<HDB_Entry> Raw(uint sysId, params double[] values)
        {
            var l = new List<HDB_Entry>();
            for (int i = 0; i < values.Length; i++)
                l.Add(new HDB_Entry(values[i], sysId, swtools1980(T0.AddMinutes(5 * i)), 1));
            return l;
        }

        /// <summary>
        /// HDB_Entry takes its time as the uint that swtools.TimeToTime1980 returns, not as a
        /// DateTime.
        /// </summary>
        static uint swtools1980(DateTime t) { return SWTOOLS.swtools.TimeToTime1980(t); }

        [Fact]
        public void ConnectAll_OnEmptySystemDir_CreatesBothDatabasesWithTheirTablesAndViews()
        {
            using (var db = new TestDatabases())
            {
                Assert.True(db.DA.IsConnected());
                DatapreparerConfig config;
                Assert.Null(DatapreparerConfig.LoadConfig(out config));
                var dbf = new DBFactory(DB_Type.FIREBIRD);
                // These connections bypass DA, so the checks below look at the database files
                // themselves rather than at DA's view of them.
                using (var raw = new FbConnection(db.DA.SetConnectionString(config.DB_Hostname, config.DB_DatabaseName_RAW, config.DB_UserName, config.DB_Password)))
                using (var prep = new FbConnection(db.DA.SetConnectionString(config.DB_Hostname, config.DB_DatabaseName_PREP, config.DB_UserName, config.DB_Password)))
                {
                    raw.Open();
                    prep.Open();
                    foreach (string t in new[] { "RAW_DATA", "RAW_ALARM", "RAW_CONTROL" })
                        Assert.True(dbf.TableExists(raw, null, t), t);
                    foreach (string t in new[] { "PREP_DP_DESCRIPTION", "PREP_DS_DESCRIPTION", "PREP_GR_DESCRIPTION", "PREP_ALARM_HISTORY", "PREP_ALARM_STATUS" })
                        Assert.True(dbf.TableExists(prep, null, t), t);
                    Assert.True(dbf.ViewExists(prep, null, "V_PREP_DESCRIPTION"));
                    // One data table and one view per interval in seconds: D6 pads the number, so
                    // 300 gives PREP_DATA_000300 and V_PREP_DATA_000300.
                    foreach (int s in new[] { 300, 900, 3600, 86400, 604800 })
                    {
                        Assert.True(dbf.TableExists(prep, null, string.Format("PREP_DATA_{0:D6}", s)), "PREP_DATA " + s);
                        Assert.True(dbf.ViewExists(prep, null, string.Format("V_PREP_DATA_{0:D6}", s)), "V_PREP_DATA " + s);
                    }
                }
            }
        }

        [Fact]
        public void Descriptions_WrittenAreReadBack()
        {
            using (var db = new TestDatabases())
            {
                // The user-defined name holds a non-ASCII letter, so reading it back also checks
                // how characters are stored.
                var dp = NewDp(3, 2, 7, "Zähler Halle");
                Assert.Null(db.DA.Write_DpDescription(dp, DBImportMode.Insert_or_UpdateWhenExists));
                Assert.Null(db.DA.Write_DsDescription(new DS_Description { DsId = 3, Name = "DS3", TypeNo = 21 }, DBImportMode.Insert_or_UpdateWhenExists));
                Assert.Null(db.DA.Write_GrDescription(new GR_Description { DsId = 3, GrId = 2, Name = "GR2", TypeNo = 300, Field = "F" }, DBImportMode.Insert_or_UpdateWhenExists));

                DP_Description dpRead;
                Assert.Null(db.DA.Read_DpDescription(dp.SysId, out dpRead));
                Assert.Equal("Zähler Halle", dpRead.UserDefined_Name);
                Assert.Equal("c7", dpRead.Comment);
                Assert.Equal("kWh", dpRead.Unit);
                Assert.Equal(T0, dpRead.LastTimeStamp);
                Assert.Equal((short)1, dpRead.HasHistoryInDB);
                SortedList<uint, DP_Description> dps;
                Assert.Null(db.DA.Read_DpDescriptions(3, 2, out dps));
                // Only the one point written under DS 3, GR 2 comes back, keyed by its SysId.
                Assert.Equal(new[] { dp.SysId }, dps.Keys);

                DS_Description ds;
                Assert.Null(db.DA.Read_DsDescription(3, out ds));
                Assert.Equal("DS3", ds.Name);
                Assert.Equal((short)21, ds.TypeNo);
                GR_Description gr;
                Assert.Null(db.DA.Read_GrDescription(3, 2, out gr));
                Assert.Equal("GR2", gr.Name);
                // The casts match the field types: TypeNo is a short on the DS description and a
                // ushort on the GR description.
                Assert.Equal((ushort)300, gr.TypeNo);
                Assert.Equal("F", gr.Field);
            }
        }

        [Fact]
        public void DpValues_WrittenAreReadBack_AndTheLastValueGoesToTheDescription()
        {
            using (var db = new TestDatabases())
            {
                var dp = NewDp(1, 1, 1);
                Assert.Null(db.DA.Write_DpDescription(dp, DBImportMode.Insert_or_UpdateWhenExists));
                var values = new List<DP_Value>();
                // Values 101, 102 and 103 at T0+5, T0+10 and T0+15 minutes.
                for (int i = 1; i <= 3; i++)
                    values.Add(new DP_Value { SysId = dp.SysId, TimeStamp = T0.AddMinutes(5 * i), Value = 100 + i, Value_Diff = 1, Status = 1, Value_HDB = 100 + i });
                Assert.Null(db.DA.Write_DpValues(DBInterval.Interv5Minuten, values, DBImportMode.Insert_or_UpdateWhenExists));

                List<DP_Value> read;
                Assert.Null(db.DA.Read_DpValues(dp.SysId, DBInterval.Interv5Minuten, T0, T0.AddHours(1), out read));
                Assert.Equal(new[] { 101.0, 102.0, 103.0 }, read.ConvertAll(v => v.Value));
                // read[2] holds the third value, T0+15, so the rows come back in time order.
                Assert.Equal(T0.AddMinutes(15), read[2].TimeStamp);
                DP_Value last;
                Assert.Null(db.DA.Get_Last_DPValue(dp.SysId, DBInterval.Interv5Minuten, out last));
                Assert.Equal(103.0, last.Value);
                DP_Description dpRead;
                Assert.Null(db.DA.Read_DpDescription(dp.SysId, out dpRead));
                // The last written value, 103 at T0+15, has been carried into the description's
                // LastValue and LastTimeStamp.
                Assert.Equal(103.0, dpRead.LastValue);
                Assert.Equal(T0.AddMinutes(15), dpRead.LastTimeStamp);
            }
        }

        [Fact]
        public void DpValues_OfTwoDataPointsInOneBatch_AreCheckedAndDescribedPerDataPoint()
        {
            using (var db = new TestDatabases())
            {
                var dp1 = NewDp(1, 1, 1);
                var dp2 = NewDp(1, 1, 2);
                Assert.Null(db.DA.Write_DpDescription(dp1, DBImportMode.Insert_or_UpdateWhenExists));
                Assert.Null(db.DA.Write_DpDescription(dp2, DBImportMode.Insert_or_UpdateWhenExists));
                // at builds a value whose amount equals its minute offset, so each value read back
                // shows when it was stamped.
                Func<DP_Description, int, DP_Value> at = (dp, min) => new DP_Value { SysId = dp.SysId, TimeStamp = T0.AddMinutes(min), Value = min, Value_HDB = min, Status = 1 };
                // This sets the last values: dp1 at minute 30, dp2 at minute 5.
                Assert.Null(db.DA.Write_DpValues(DBInterval.Interv5Minuten, new List<DP_Value> { at(dp1, 30), at(dp2, 5) }, DBImportMode.Insert_or_UpdateWhenExists));

                // Insert_Only: each point's value is compared with that point's own last value.
                Assert.Null(db.DA.Write_DpValues(DBInterval.Interv5Minuten, new List<DP_Value> { at(dp1, 10), at(dp2, 10) }, DBImportMode.Insert_Only));
                // dp1's value at minute 10 lies before its last value at minute 30 and is not
                // stored, while dp2's value at minute 10 follows its 5 and is added.
                List<DP_Value> read;
                Assert.Null(db.DA.Read_DpValues(dp1.SysId, DBInterval.Interv5Minuten, T0, T0.AddHours(1), out read));
                Assert.Equal(new[] { 30.0 }, read.ConvertAll(v => v.Value));
                Assert.Null(db.DA.Read_DpValues(dp2.SysId, DBInterval.Interv5Minuten, T0, T0.AddHours(1), out read));
                Assert.Equal(new[] { 5.0, 10.0 }, read.ConvertAll(v => v.Value));

                // Interleaved earlier values move each point's own first time stamp.
                Assert.Null(db.DA.Write_DpValues(DBInterval.Interv5Minuten, new List<DP_Value> { at(dp1, -10), at(dp2, -5), at(dp1, -15) }, DBImportMode.Insert_or_UpdateWhenExists));
                // dp1's values come as -10 and then -15, so its first time stamp must become the
                // earliest of its values (-15), not the last one in the batch; dp2 gets -5.
                DP_Description dpRead;
                Assert.Null(db.DA.Read_DpDescription(dp1.SysId, out dpRead));
                Assert.Equal(T0.AddMinutes(-15), dpRead.FirstTimeStamp);
                Assert.Null(db.DA.Read_DpDescription(dp2.SysId, out dpRead));
                Assert.Equal(T0.AddMinutes(-5), dpRead.FirstTimeStamp);
            }
        }

        [Fact]
        public void RawValues_WrittenAreReadBack_AndUpdatedInPlace()
        {
            using (var db = new TestDatabases())
            {
                uint sysId = FTools.SetSysId(2, 1, 5);
                Assert.Null(db.DA.Write_DpRawValues(Raw(sysId, 1.5, 2.5, 3.5), DBImportMode.Insert_or_UpdateWhenExists));
                List<HDB_Entry> read;
                Assert.Null(db.DA.Read_DpRawValues(sysId, T0, T0.AddHours(1), out read));
                Assert.Equal(new[] { 1.5, 2.5, 3.5 }, read.ConvertAll(e => e.Value));
                Assert.Equal(sysId, read[0].Id);
                DateTime oldest;
                // Raw puts the first value at T0, so the oldest raw value of DS 2, GR 1 is T0.
                Assert.Null(db.DA.GetOldestRawDataOfDevice(2, 1, out oldest));
                Assert.Equal(T0, oldest);

                // UPDATE RAW_DATA named the column VALUE, which does not exist: it is VALUE_ABS.
                var changed = Raw(sysId, 9.0);
                // Raw(sysId, 9.0) is stamped T0 like the first stored entry, so the update changes
                // that row; the range T0 to T0 then reads back just that row.
                changed[0].Status = 70;
                Assert.Null(db.DA.Update_DPRawValueAndStatus(changed));
                Assert.Null(db.DA.Read_DpRawValues(sysId, T0, T0, out read));
                Assert.Equal(9.0, read[0].Value);
                Assert.Equal((byte)70, read[0].Status);
            }
        }

        [Fact]
        public void ALostConnection_IsReturnedAsTheError()
        {
            using (var db = new TestDatabases())
            {
                var values = new List<DP_Value> { new DP_Value { SysId = FTools.SetSysId(1, 1, 1), TimeStamp = T0, Value = 1 } };
                // With the connections closed, each call below must return an error rather than
                // throw, since an exception would fail the test.
                db.DA.Disconnect_All();
                Assert.NotNull(db.DA.Write_DpValues(DBInterval.Interv5Minuten, values, DBImportMode.Insert_or_UpdateWhenExists));
                Assert.NotNull(db.DA.Update_DPValueDiffAndStatus(DBInterval.Interv5Minuten, values));
                Assert.NotNull(db.DA.Delete_DpValues(values[0].SysId, T0));
                Assert.NotNull(db.DA.ReplaceAllDpRawValues_And_UpdateLastValidTimeStamp(1, 1, new SortedList<uint, DP_Description>(), Raw(values[0].SysId, 1)));
            }
        }

        [Fact]
        public void ReplacingTheRawValuesOfOneDevice_KeepsTheOtherDevicesOfTheCollector()
        {
            using (var db = new TestDatabases())
            {
                // Both groups belong to collector 4: group 1 and group 2, data point 1 each.
                uint gr1 = FTools.SetSysId(4, 1, 1), gr2 = FTools.SetSysId(4, 2, 1);
                Assert.Null(db.DA.Write_DpRawValues(Raw(gr1, 1, 2), DBImportMode.Insert_or_UpdateWhenExists));
                Assert.Null(db.DA.Write_DpRawValues(Raw(gr2, 5, 6), DBImportMode.Insert_or_UpdateWhenExists));

                // Replacing the values of DS 4, GR 2 with a single 7 must leave group 1's values 1
                // and 2 in place.
                Assert.Null(db.DA.ReplaceAllDpRawValues_And_UpdateLastValidTimeStamp(4, 2, new SortedList<uint, DP_Description>(), Raw(gr2, 7)));

                List<HDB_Entry> read;
                Assert.Null(db.DA.Read_DpRawValues(gr1, T0, T0.AddHours(1), out read));
                Assert.Equal(new[] { 1.0, 2.0 }, read.ConvertAll(e => e.Value));
                Assert.Null(db.DA.Read_DpRawValues(gr2, T0, T0.AddHours(1), out read));
                Assert.Equal(new[] { 7.0 }, read.ConvertAll(e => e.Value));
            }
        }

        [Fact]
        public void Alarms_WrittenAreReadBack_AndTheAlarmCounterRisesWithThePreparedAlarms()
        {
            using (var db = new TestDatabases())
            {
                uint sysId = FTools.SetSysId(5, 3, 12);
                var raw = new List<RAW_Alarm>
                {
                    new RAW_Alarm { Ds_Id = 5, Alarm_Id = 1, Ref_Id = 10, Alarm_Timestamp = T0, Alarm_Text = "Übertemperatur", Alarm_Status = 1, User_Quit = "", SysId = sysId },
                    new RAW_Alarm { Ds_Id = 5, Alarm_Id = 2, Ref_Id = 11, Alarm_Timestamp = T0.AddMinutes(1), Alarm_Text = "Übertemperatur", Alarm_Status = 0, User_Quit = "", SysId = sysId },
                };
                Assert.Null(db.DA.Write_RawAlarms(raw, DBImportMode.Insert_or_UpdateWhenExists));
                List<RAW_Alarm> rawRead;
                // The range from T0-1 to T0+2 minutes encloses both alarms, at T0 and T0+1.
                Assert.Null(db.DA.Read_RawAlarms(5, T0.AddMinutes(-1), T0.AddMinutes(2), out rawRead));
                Assert.Equal(new uint[] { 1, 2 }, rawRead.ConvertAll(a => a.Alarm_Id));
                Assert.Equal("Übertemperatur", rawRead[0].Alarm_Text);
                Assert.Equal(sysId, rawRead[0].SysId);
                RAW_Alarm lastRaw;
                Assert.Null(db.DA.Read_LastRawAlarm(5, out lastRaw));
                Assert.Equal(2u, lastRaw.Alarm_Id);

                int before;
                db.DA.Read_AlarmCounter(out before);
                // The counter value before this write is read but not asserted; only the
                // difference is checked, two for the two prepared alarms.
                Assert.Null(db.DA.Write_PrepAlarms(raw.ConvertAll(a => new PREP_Alarm(a)), DBImportMode.Insert_or_UpdateWhenExists));
                int after;
                Assert.Null(db.DA.Read_AlarmCounter(out after));
                Assert.Equal(before + 2, after);
                // Writing raw[0] again in update mode still raises the counter by one, to before
                // plus three, so the counter counts writes and not distinct alarms.
                Assert.Null(db.DA.Write_PrepAlarms(new List<PREP_Alarm> { new PREP_Alarm(raw[0]) }, DBImportMode.Insert_or_UpdateWhenExists));
                Assert.Null(db.DA.Read_AlarmCounter(out after));
                Assert.Equal(before + 3, after);

                List<PREP_Alarm> prepRead;
                Assert.Null(db.DA.Read_PrepAlarms(5, T0.AddMinutes(-1), T0.AddMinutes(2), out prepRead));
                Assert.Equal(new uint[] { 1, 2 }, prepRead.ConvertAll(a => a.Alarm_Id));
                // Gr_Id 3 and Dp_Id 12 are taken from the SysId built with SetSysId(5, 3, 12).
                Assert.Equal((ushort)3, prepRead[0].Gr_Id);
                Assert.Equal((ushort)12, prepRead[0].Dp_Id);
            }
        }

        [Fact]
        public void AlarmStatus_KeepsTheWholeSysId_AndIsDeletedPerCollector()
        {
            using (var db = new TestDatabases())
            {
                var list = new SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status>();
                foreach (ushort ds in new ushort[] { 3, 4 })
                {
                    // Both entries share Alarm_Id 42 and differ only in their collector, 3 or 4,
                    // so the key and the delete must tell them apart by Ds_Id.
                    var st = new PREP_Alarm_Status { Ds_Id = ds, Alarm_Id = 42, Sys_Id = FTools.SetSysId((byte)ds, 2, 7), Gr_Id = 2, Dp_Id = 7, Timestamp_Comming = T0, Alarm_Text = "Alarm", User_Quit = "" };
                    list.Add(new PrepAlarmStatus_Key(st), st);
                }
                Assert.Null(db.DA.Write_PrepAlarmStatusList(list, DBImportMode.Insert_or_UpdateWhenExists));

                var read = new SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status>();
                Assert.Null(db.DA.Read_PrepAlarmStatusList(3, ref read));
                Assert.Single(read);
                // SetSysId(3, 2, 7) is 0x03020007: the collector in the top byte, the group in the
                // next and the point in the low 16 bits, all kept in full.
                Assert.Equal(0x03020007u, read.Values[0].Sys_Id);
                // Status is never set on the written entries, yet it reads back as active.
                Assert.Equal(AlarmStatus.active, read.Values[0].Status);

                // The table lies in PREP_EMIS; the delete ran on the RAW connection.
                Assert.Null(db.DA.Delete_PrepAlarmStatus(3));
                // read goes in as null, and read.Keys is used below, so the read method supplies a
                // list of its own. Collector 0 here returns the collector 4 entry that is left.
                read = null;
                Assert.Null(db.DA.Read_PrepAlarmStatusList(0, ref read));
                Assert.Equal(new ushort[] { 4 }, new List<PrepAlarmStatus_Key>(read.Keys).ConvertAll(k => k.Ds_Id));
            }
        }

        [Fact]
        public void Reconnect_RunsTheUpgrade_AndSetsTheHistoryFlagPerDataPoint()
        {
            using (var db = new TestDatabases())
            {
                // Both points start with no history flag; only the first has a user-defined name.
                var named = NewDp(1, 1, 1, "Eingang", null);
                var unnamed = NewDp(1, 1, 2, "", null);
                Assert.Null(db.DA.Write_DpDescription(named, DBImportMode.Insert_or_UpdateWhenExists));
                Assert.Null(db.DA.Write_DpDescription(unnamed, DBImportMode.Insert_or_UpdateWhenExists));

                // Connect_All on a fresh instance finds existing databases here; afterwards the
                // version reads 1.
                db.Reconnect();

                int version;
                Assert.Null(db.DA.Read_DatabaseVersion(out version));
                Assert.Equal(1, version);
                // The flag was set without WHERE, so the last data point set it for all.
                DP_Description dp;
                Assert.Null(db.DA.Read_DpDescription(named.SysId, out dp));
                Assert.Equal((short)1, dp.HasHistoryInDB);
                Assert.Null(db.DA.Read_DpDescription(unnamed.SysId, out dp));
                // The point with a user name ends with flag 1 and the one without ends with 0.
                Assert.Equal((short)0, dp.HasHistoryInDB);
            }
        }

        [Fact]
        public void DataPointWithoutHistoryFlag_CanBeReadAndGetsValues()
        {
            using (var db = new TestDatabases())
            {
                var dp = NewDp(1, 1, 3, "", null);
                Assert.Null(db.DA.Write_DpDescription(dp, DBImportMode.Insert_or_UpdateWhenExists));
                DP_Description read;
                Assert.Null(db.DA.Read_DpDescription(dp.SysId, out read));
                // A point stored without the flag reads back with null, and values can still be
                // written for it.
                Assert.Null(read.HasHistoryInDB);
                var values = new List<DP_Value> { new DP_Value { SysId = dp.SysId, TimeStamp = T0.AddMinutes(5), Value = 1, Status = 1 } };
                Assert.Null(db.DA.Write_DpValues(DBInterval.Interv5Minuten, values, DBImportMode.Insert_or_UpdateWhenExists));
            }
        }

        [Fact]
        public void GroupsReadByStatus_CarryTheirStatus()
        {
            using (var db = new TestDatabases())
            {
                // The group is inactive but has Status 1, so the read by status below must find it
                // and keep that status.
                Assert.Null(db.DA.Write_GrDescription(new GR_Description { DsId = 6, GrId = 1, Name = "alt", Active = false, Status = 1 }, DBImportMode.Insert_or_UpdateWhenExists));
                SortedList<uint, GR_Description> grs;
                Assert.Null(db.DA.Read_GrDescriptions_With_Status_X(1, out grs, null));
                Assert.Single(grs);
                Assert.Equal((short)1, grs.Values[0].Status);
            }
        }

        [Fact]
        public void MatchTables_TakesTheProcessingOfADeviceLineFromDpExceptions()
        {
            using (var db = new TestDatabases())
            {
                // The header comes first. DS3GR7 matches collector 3, group 7, and sets processing
                // 12 for point 5; T300 matches the group's TypeNo 300 and sets 105 for point 6.
                File.WriteAllLines(db.SystemDir + "KONFIGPRGDATA\\DATAPREPARER\\DP_Exceptions.csv",
                    new[] { "Kennung;DP;Verarbeitung", "DS3GR7;5;12", "T300;6;105" });
                var dps = new SortedList<uint, DP_Description>();
                foreach (ushort id in new ushort[] { 5, 6 })
                {
                    var dp = NewDp(3, 7, id);
                    dps.Add(dp.SysId, dp);
                }
                var dss = new SortedList<uint, DS_Description> { { 3, new DS_Description { DsId = 3, Name = "DS3", TypeNo = 21 } } };
                // The group key is GrId + DsId·256, here 7 + 3·256 = 775.
                var grs = new SortedList<uint, GR_Description> { { 7 + 3 * 256, new GR_Description { DsId = 3, GrId = 7, Name = "GR7", TypeNo = 300 } } };

                Assert.Null(db.DA.Match_Tables(dps, dss, grs, DPValues_Delete_Mode.Delete_Never, true, false));

                DP_Description read;
                Assert.Null(db.DA.Read_DpDescription(FTools.SetSysId(3, 7, 5), out read));
                // Point 5 takes its processing of 12 from the DS3GR7 line rather than the 4 NewDp
                // gave it.
                Assert.Equal((short)12, read.Processing_Prep);
                Assert.Null(db.DA.Read_DpDescription(FTools.SetSysId(3, 7, 6), out read));
                // Point 6 takes 105 from the T300 line, which matches its group's type number.
                Assert.Equal((short)105, read.Processing_Prep);
            }
        }
    }
}
