/*
 * Reads and writes time-stamped data-point values in per-interval PREP_DATA tables and keeps the
 * matching PREP_DP_DESCRIPTION rows (first, last and last-valid timestamps, last value and status)
 * in step with them. Every method reports errors as a returned Exception, with null meaning
 * success. Most take an optional transaction: when none is passed they open one on dbCONPREP and
 * commit or roll it back themselves, and otherwise they leave that to the caller. Batch writing
 * goes through Write_DpValues, which caches INSERT and UPDATE commands per interval in
 * comInsertDpValues and comUpdateDpValues and writes each value through Write_DpValue_Prepared
 * according to the import mode. It also tracks the newest value per SysId so the description rows
 * can be updated afterwards. Single-value and read methods build fresh commands on every call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using DataPreparerToolsAndDef;
using DataAccess_Base;
using TalriTra;
using DataPreparer_Config;
using HDBreader;

namespace DataAccess_Database
{
    public partial class DataAccessDatabase : IFRAKONET_DataAccess
    {
        /// <summary>
        /// Builds the INSERT and UPDATE commands for one interval's PREP_DATA table, bound to dbTA,
        /// with typed but unset parameters. The *_Prepared methods fill parameters by position, so
        /// the order added here (SysId, TimeStamp, Value, Value_Diff, Status) must stay in step
        /// with theirs.
        /// </summary>
        private Exception  Prepare_InsertUpdateDpValue(DBInterval dbInterval, IDbTransaction dbTA, out IDbCommand fCOM_I, out IDbCommand fCOM_U)
        {
            try
            {
                string cmdText = "INSERT INTO " + Get_PREPDATA_TableName(DBElement.Table, dbInterval) 
                    + " (SYS_ID, VALUE_TIMESTAMP, VALUE_ABS, VALUE_DIFF, STATUS) VALUES (@SysId, @TimeStamp, @Value, @Value_Diff, @Status)";
                fCOM_I = DBF.Create_DbCommand(cmdText, dbCONPREP, dbTA);
                fCOM_I.Prepare();
                fCOM_I.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int));
                fCOM_I.Parameters.Add(DBF.Create_DbParameter("@TimeStamp",SqlDbType.DateTime));
                fCOM_I.Parameters.Add(DBF.Create_DbParameter("@Value",SqlDbType.Float));
                fCOM_I.Parameters.Add(DBF.Create_DbParameter("@Value_Diff",SqlDbType.Float));
                fCOM_I.Parameters.Add(DBF.Create_DbParameter("@Status", SqlDbType.SmallInt));

                // The UPDATE matches on SYS_ID and VALUE_TIMESTAMP; setting those two columns
                // again writes back the same values they were matched on, so only value, diff and
                // status actually change.
                cmdText = "UPDATE " + Get_PREPDATA_TableName(DBElement.Table, dbInterval)
                    + " SET SYS_ID=@SysId, VALUE_TIMESTAMP=@TimeStamp, VALUE_ABS=@Value, VALUE_DIFF=@Value_Diff, STATUS=@Status WHERE SYS_ID=@SysId AND VALUE_TIMESTAMP=@TimeStamp";
                fCOM_U = DBF.Create_DbCommand(cmdText, dbCONPREP, dbTA);
                fCOM_U.Prepare();
                fCOM_U.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int));
                fCOM_U.Parameters.Add(DBF.Create_DbParameter("@TimeStamp", SqlDbType.DateTime));
                fCOM_U.Parameters.Add(DBF.Create_DbParameter("@Value", SqlDbType.Float));
                fCOM_U.Parameters.Add(DBF.Create_DbParameter("@Value_Diff", SqlDbType.Float));
                fCOM_U.Parameters.Add(DBF.Create_DbParameter("@Status", SqlDbType.SmallInt));

                return null;
            }
            catch (Exception ex)
            {
                // Both outs are nulled together; Write_DpValues returns on this error before
                // storing anything in its command caches.
                fCOM_I = null;
                fCOM_U = null;
                return ex;
            }
        }

        /// <summary>
        /// Runs the cached insert command for one value. Reassigning Transaction on each call lets
        /// a command created under an earlier transaction run under the current one. A transaction
        /// opened here is committed on success and rolled back on error; a caller-supplied one is
        /// left untouched.
        /// </summary>
        private Exception Insert_DpValue_Prepared(DP_Value DpValue, IDbCommand fCOM_I, IDbTransaction dbTA = null)
        {
            bool create_TA = dbTA == null;
            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();

                // Parameters are addressed by index 0 to 4, matching the order in which
                // Prepare_InsertUpdateDpValue added them.
                fCOM_I.Transaction = dbTA;
                ((DbParameter)fCOM_I.Parameters[0]).Value = DpValue.SysId;
                ((DbParameter)fCOM_I.Parameters[1]).Value = DpValue.TimeStamp;
                ((DbParameter)fCOM_I.Parameters[2]).Value = DpValue.Value;
                ((DbParameter)fCOM_I.Parameters[3]).Value = DpValue.Value_Diff;
                ((DbParameter)fCOM_I.Parameters[4]).Value = DpValue.Status;

                fCOM_I.ExecuteNonQuery();

                if (create_TA)
                    dbTA.Commit();
                return null;
            }
            catch (Exception ex)
            {
                // Only a transaction opened here is rolled back; rollback errors are swallowed so
                // the caller sees the original exception.
                if (create_TA)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }
                return ex;
            }
        }

        /// <summary>
        /// Same pattern as the insert, for the cached UPDATE command. An update that matches no row
        /// still returns null, since the affected-row count from ExecuteNonQuery is not checked.
        /// </summary>
        private Exception Update_DpValue_Prepared(DP_Value DpValue, IDbCommand fCOM_U, IDbTransaction dbTA = null)
        {
            bool create_TA = dbTA == null;
            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();

                fCOM_U.Transaction = dbTA;
                ((DbParameter)fCOM_U.Parameters[0]).Value = DpValue.SysId;
                ((DbParameter)fCOM_U.Parameters[1]).Value = DpValue.TimeStamp;
                ((DbParameter)fCOM_U.Parameters[2]).Value = DpValue.Value;
                ((DbParameter)fCOM_U.Parameters[3]).Value = DpValue.Value_Diff;
                ((DbParameter)fCOM_U.Parameters[4]).Value = DpValue.Status;

                fCOM_U.ExecuteNonQuery();

                if (create_TA)
                    dbTA.Commit();
                return null;
            }
            catch (Exception ex)
            {
                if (create_TA)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }
                return ex;
            }
        }

        /// <summary>
        /// Writes one value according to the import mode. Insert_or_UpdateWhenExists first inserts
        /// and retries as an update in the same transaction only if the insert failed with a
        /// primary-key violation as judged by DBF.IsPrimaryKeyViolation; any other failure is
        /// returned as is. Example: a value whose SysId and timestamp already exist hits the key,
        /// so the update path overwrites its value, diff and status.
        /// </summary>
        private Exception Write_DpValue_Prepared(DP_Value DpValue, IDbCommand fCOM_I, IDbCommand fCOM_U, DBImportMode ImportMode, IDbTransaction dbTA = null)
        {
            bool create_TA = dbTA == null;
            Exception ex2;
            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();
            }
            catch (Exception ex)
            {
                return ex;
            }

            ex2 = null;

            // An ImportMode outside these three cases writes nothing and leaves ex2 null, which
            // then counts as success.
            switch (ImportMode)
            {
                case DBImportMode.Insert_or_UpdateWhenExists:
                    ex2 = Insert_DpValue_Prepared(DpValue, fCOM_I, dbTA);
                    if (ex2 != null && ex2 is DbException && DBF.IsPrimaryKeyViolation((DbException)ex2))
                        ex2 = Update_DpValue_Prepared(DpValue, fCOM_U, dbTA);
                    break;

                case DBImportMode.Insert_Only:
                    ex2 = Insert_DpValue_Prepared(DpValue, fCOM_I, dbTA);
                    break;

                case DBImportMode.Update_Only:
                    ex2 = Update_DpValue_Prepared(DpValue, fCOM_U, dbTA);
                    break;
            }

            // On success, only a transaction opened here is committed.
            if (ex2 == null)
            {
                if (create_TA)
                    dbTA.Commit();
            }
            else
            {
                try { dbTA.Rollback(); }
                catch { }
            }
            return ex2;
        }

        /// <summary>
        /// Looks up the earliest VALUE_TIMESTAMP for a SysId in the interval's table. MIN over no
        /// matching rows yields one row holding NULL, so the IsDBNull check leaves the out value at
        /// its 1 January 1980 default. Callers also get that default when an exception is returned.
        /// </summary>
        private Exception GetFirstDPValue(IDbTransaction dbTA, DBInterval dbInterval, uint SysId, out DateTime FirstTimeStamp)
        {
            FirstTimeStamp = new DateTime(1980, 1, 1);
            try
            {
                string cmdText = "SELECT MIN(VALUE_TIMESTAMP) FROM " + Get_PREPDATA_TableName(DBElement.Table, dbInterval) 
                               + " WHERE SYS_ID=@SysId";
                IDbCommand com = DBF.Create_DbCommand(cmdText, dbCONPREP, dbTA);
                com.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int, SysId));

                using (DbDataReader reader = (DbDataReader)com.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                            FirstTimeStamp = reader.GetDateTime(0);
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        /// <summary>
        /// Reads the complete row at the greatest timestamp for the SysId within the caller's
        /// transaction. SELECT * is read by column position, so the table's columns must come in
        /// the order SYS_ID, VALUE_TIMESTAMP, VALUE_ABS, VALUE_DIFF, STATUS. If several rows share
        /// the maximum, the last one read wins. No row, or a row with SysId 0, yields a
        /// NoDataWithThisSysIdIn_PREP_DATA_TableFoundException as the return value.
        /// </summary>
        private Exception Get_Last_DPValue(uint SysId, DBInterval dbInterval, out DP_Value DPV_Last, IDbTransaction dbTA)
        {
            DPV_Last = null;
            try
            {
                string cmdText = string.Format("Select * from {0} where SYS_ID=@SysId AND VALUE_TIMESTAMP=(select max(VALUE_TIMESTAMP) from {0} where sys_id=@SysId)",
                    Get_PREPDATA_TableName(DBElement.Table, dbInterval));
                IDbCommand com = DBF.Create_DbCommand(cmdText, dbCONPREP, dbTA);
                com.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int, SysId));

                using (DbDataReader reader = (DbDataReader)com.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        DPV_Last = new DP_Value();
                        DPV_Last.SysId = (uint)reader.GetInt32(0);
                        DPV_Last.TimeStamp = reader.GetDateTime(1);
                        DPV_Last.Value = reader.GetDouble(2);
                        DPV_Last.Value_Diff = reader.GetDouble(3);
                        DPV_Last.Status = reader.GetInt16(4);
                    }
                }
                if (DPV_Last == null || DPV_Last.SysId == 0)
                    return new NoDataWithThisSysIdIn_PREP_DATA_TableFoundException(
                        string.Format(Properties.Resources.ErrMsgDataPointNotFoundWhenSearchforLastDP, FTools.GetSysIdStr(SysId), (uint)dbInterval));
                return null;
            }
            catch (Exception ex)
            {
                DPV_Last = null;
                return ex;
            }
        }

        /// <summary>
        /// Gets the last DataPoint for a certain SysID and interval 
        /// </summary>
        /// <param name="SysId">SysID of the DataPoint</param>
        /// <param name="dbInterval">Interval of the DataPoint</param>
        /// <param name="DPV_Last">Reference of the Datapoint</param>
        /// <returns>NULL wenn no Exception has occured, otherwise an Exception</returns>
        public Exception Get_Last_DPValue(uint SysId, DBInterval dbInterval, out DP_Value DPV_Last)
        {
            // Wraps the private overload in a transaction of its own. On any error the out value
            // is reset to null, so no partial result comes back alongside an exception. Commit
            // errors after a successful read are swallowed.
            IDbTransaction dbTA = null;
            DPV_Last = null;

            try { dbTA = dbCONPREP.BeginTransaction(); }
            catch (Exception ex) { return ex; }

            Exception ex2 = Get_Last_DPValue(SysId, dbInterval, out DPV_Last, dbTA);

            if (ex2 == null)
            {
                try { dbTA.Commit(); }
                catch { }
            }
            else
            {
                DPV_Last = null;
                try { dbTA.Rollback(); }
                catch { }
            }
            return ex2;
        }

        /// <summary>
        /// Gets the first DataPoint for a certain SysID and interval 
        /// </summary>
        /// <param name="SysId">SysID of the DataPoint</param>
        /// <param name="dbInterval">Interval of the DataPoint</param>
        /// <param name="DPV_First">Reference of the Datapoint</param>
        /// <returns>NULL if no Exception has occured, otherwise an Exception</returns>
        public Exception Get_First_DPValue(uint SysId, DBInterval dbInterval, out DP_Value DPV_First)
        {
            // Runs the same kind of query as the last-value lookup but with MIN, in a transaction
            // opened here. The commit happens before the not-found check, so a missing SysId still
            // ends with a committed transaction and a returned
            // NoDataWithThisSysIdIn_PREP_DATA_TableFoundException.
            DPV_First = null;
            IDbTransaction dbTA = null;

            try
            {
                dbTA = dbCONPREP.BeginTransaction();
                string cmdText = string.Format("Select * from {0} where SYS_ID=@SysId  AND VALUE_TIMESTAMP=(select min(VALUE_TIMESTAMP) from {0} where sys_id=@SysId)",
                    Get_PREPDATA_TableName(DBElement.Table, dbInterval));
                IDbCommand com = DBF.Create_DbCommand(cmdText, dbCONPREP, dbTA);
                com.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int, SysId));


                using (DbDataReader reader = (DbDataReader)com.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        DPV_First = new DP_Value();
                        DPV_First.SysId = (uint)reader.GetInt32(0);
                        DPV_First.TimeStamp = reader.GetDateTime(1);
                        DPV_First.Value = reader.GetDouble(2);
                        DPV_First.Value_Diff = reader.GetDouble(3);
                        DPV_First.Status = reader.GetInt16(4);
                    }
                }
                dbTA.Commit();
                if (DPV_First == null || DPV_First.SysId == 0)
                    return new NoDataWithThisSysIdIn_PREP_DATA_TableFoundException(
                        string.Format(Properties.Resources.ErrMsgDataPointNotFoundWhenSearchforLastDP, FTools.GetSysIdStr(SysId), (int)dbInterval));       
                return null;
            }
            catch (Exception ex)
            {
                DPV_First = null;
                // If BeginTransaction itself failed, dbTA is null here and the exception from the
                // Rollback call is absorbed by the empty catch.
                try { dbTA.Rollback(); }
                catch { }
                return ex;
            }
            
        }

        /// <summary>
        /// Writes a list of DataPoints into the database
        /// </summary>
        /// <param name="Interval">Interval of the DataPoints</param>
        /// <param name="DpValues">List of DataPoints</param>
        /// <param name="ImportMode">Determines if INSERT, UPDATE or INSERT OR UPDATE shoul be used.</param>
        /// <returns></returns>
        public Exception Write_DpValues(DBInterval Interval, List<DP_Value> DpValues, DBImportMode ImportMode)
        {
            // Public entry point; passing null makes the overload open, commit and roll back its
            // own transaction.
            return Write_DpValues(Interval, DpValues, ImportMode, null);
        } // Write_DpValues

        /// <summary>
        /// Writes a batch of values for one interval. The first time a SysId is seen, its
        /// PREP_DP_DESCRIPTION row is read once, and both that description and a tracker value
        /// seeded from its LAST_* fields are stored in sorted lists keyed by SysId. Each value is
        /// then written according to the import mode, the tracker follows the newest timestamp, and
        /// the description's first timestamp is lowered when an earlier value arrives. Any error
        /// stops the loop.
        /// </summary>
        private Exception Write_DpValues(DBInterval Interval, List<DP_Value> DpValues, DBImportMode ImportMode, IDbTransaction dbTA = null)
        {
            // An empty list returns before any transaction is opened.
            if (DpValues.Count == 0)
                return null;

            bool create_TA = dbTA == null;
            SortedList<uint, DP_Value> lastDpValue = new SortedList<uint, DP_Value>();
            DP_Description dpDescr = null;
            SortedList<uint, DP_Description> dpDescrs = new SortedList<uint, DP_Description>();
            Exception ex = null;
            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();

                // A null cache entry for this interval triggers preparation below; the new
                // commands are stored back so later batches reuse them.
                IDbCommand fCOM_I = comInsertDpValues[Interval];
                IDbCommand fCOM_U = comUpdateDpValues[Interval];

                // Kommandos müssen (neu) erstellt werden
                if (comInsertDpValues[Interval] == null || comUpdateDpValues[Interval] == null)
                {
                    ex = Prepare_InsertUpdateDpValue(Interval, dbTA, out fCOM_I, out fCOM_U);
                    if (ex != null)
                        return ex;

                    comInsertDpValues[Interval] = fCOM_I;
                    comUpdateDpValues[Interval] = fCOM_U;
                }

                if (ex != null)
                    return ex;

                // DPV_Last is read only while it is null or belongs to another SysId, so later
                // values of the same SysId reuse it.
                DP_Value DPV_Last = null;
                // Values are processed in list order without sorting, so the skip test, the
                // tracker and the first-timestamp update all depend on that order.
                foreach (DP_Value DpValue in DpValues)
                {
                    if (!lastDpValue.ContainsKey(DpValue.SysId))
                    {
                        // If the lookup of the stored last value fails, for example because the
                        // SysId has no rows yet, ex is set, the skip test is bypassed and the
                        // value goes on; ex is then overwritten by the description read. Example:
                        // with the stored last value at 10:00, incoming values at 09:55 and 10:00
                        // are skipped and 10:05 seeds the tracker and is inserted. After that the
                        // SysId is tracked, so its later values are no longer compared with the
                        // stored timestamp.
                        if (ImportMode == DBImportMode.Insert_Only)
                        {
                            if (DPV_Last == null || DPV_Last.SysId != DpValue.SysId)
                                ex = Get_Last_DPValue(DpValue.SysId, Interval, out DPV_Last, dbTA);
                            if (ex == null)
                            {
                                // In Insert_Only mode, values at or before the last stored
                                // timestamp are skipped. Skipped values neither seed the tracker
                                // nor get written.
                                if (DpValue.TimeStamp <= DPV_Last.TimeStamp)
                                {// Wert soll nur angefügt werden, wenn Zeitstempel größer als letzter Zeitstempel
                                    continue;
                                }
                            }
                        }

                        // A failed description read stops the loop; ex stays set, so the finally
                        // block rolls back a transaction opened here.
                        ex = Read_DpDescription(DpValue.SysId, out dpDescr, dbTA);
                        if (ex != null)
                        {
                            break;
                        }

                        // The tracker starts from the description's last values, not from the
                        // incoming value, so it only moves if the incoming timestamp compares at
                        // or after the stored last timestamp below. Value_HDB is seeded with
                        // LastValue, which Update_DpDescription later writes as LAST_VALUE.
                        DP_Value newdpv = new DP_Value()
                        {
                            SysId = dpDescr.SysId,
                            TimeStamp = dpDescr.LastTimeStamp,
                            Value = dpDescr.LastValue,
                            Value_Diff = dpDescr.LastValueDiff,
                            Value_HDB = dpDescr.LastValue,
                            Status = dpDescr.LastStatus
                        };
                        lastDpValue.Add(DpValue.SysId, newdpv);
                        dpDescrs.Add(DpValue.SysId, dpDescr);
                    }
                    // For an already tracked SysId this fetches the cached description; for a new
                    // one it is the entry just added. The tracker is then updated only when
                    // CompareTimeStampsRast, given the interval, returns 0 or more.
                    dpDescr = dpDescrs[DpValue.SysId];
                    // Letzten DpValue bzw. letzten Status aktualisieren
                    if (DataPreparerTools.CompareTimeStampsRast(DpValue.TimeStamp_sec, lastDpValue[DpValue.SysId].TimeStamp_sec, (uint)Interval) >= 0)
                    {// DpValue aktualisieren nur, wenn Zeitstempel gleich oder größer
                        // HDB-Wert holen, falls existierende Daten überschrieben werden sollen
                        if (dpDescr != null && ImportMode == DBImportMode.Update_Only && DpValue.Value_HDB == 0)
                            DpValue.Value_HDB = dpDescr.LastValue; // HDB-Wert muß gelesen worden sein

                        // In Update_Only mode a Value_HDB of 0 has just been replaced by the
                        // description's LastValue before the copy. After the loop, each tracker
                        // reflects the last value for which the comparison returned 0 or more.
                        lastDpValue[DpValue.SysId].CopyFrom(DpValue);
                    }


                    // The value is written through the cached commands inside the batch
                    // transaction; a failure breaks out of the loop and leaves ex set for the
                    // finally block.
                    ex = Write_DpValue_Prepared(DpValue, fCOM_I, fCOM_U, ImportMode, dbTA);
                    if (ex != null)
                    {
                        break;
                    }

                    // Lowering FirstTimeStamp also changes the cached description object, so later
                    // values of the same SysId are compared against the new minimum. Example: with
                    // a stored first timestamp of 08:00, values at 07:30 and then 07:45 cause a
                    // single description write, for 07:30.
                    if (DpValue.TimeStamp < dpDescr.FirstTimeStamp)
                    {
                        dpDescr.FirstTimeStamp = DpValue.TimeStamp;
                        ex = Write_DpDescription(dpDescr, DBImportMode.Update_Only, dbTA);
                        if (ex != null)
                        {
                            break;
                        }
                    }

                } // foreach DpValue

                // Letzten Wert in PREP_DP_DESCRIPTION aktualisieren - nur für das 5min-Intervall
                if (ex == null && Interval == DBInterval.Interv5Minuten)
                {
                    // The description write-back runs only for this one interval and only when
                    // every value succeeded. Trackers are visited in ascending SysId order because
                    // they are held in a SortedList. A tracker that never advanced is still
                    // written, which sets LAST_VALID_TIMESTAMP to its stored last timestamp.
                    foreach (DP_Value lastDpVal in lastDpValue.Values)
                    {
                        ex = Update_DpDescription(lastDpVal, dbTA);
                        if (ex != null)
                            return ex;
                    }
                }

                return ex;
            }
            catch (Exception e)
            {
                // E.g. the transaction could not be opened: the error is returned.
                ex = e;
                return ex;
            }
            finally
            {
                // Every return path above, including the early returns and loop breaks, ends a
                // transaction opened here in this block. A caller-supplied transaction is left
                // open in both branches.
                if (ex == null)
                {
                    if (create_TA)
                    {   // Sonst ERROR: "This SqliteTransaction has completed; it is no longer usable."
                        try { dbTA.Commit(); }
                        catch (Exception exc)
                        {
                            try { ex = exc; dbTA.Rollback(); }
                            catch { }
                        }
                    }
                }
                else
                {
                    if (create_TA)
                    {
                        try { dbTA.Rollback(); }
                        catch { }
                    }
                }
            }
        } // Write_DpValues

        /// <summary>
        /// Non-cached single insert: builds and executes a fresh command with the values bound
        /// directly, using the same column list as the prepared insert.
        /// </summary>
        private Exception Insert_DpValue(DP_Value DpValue, DBInterval dbInterval, IDbTransaction dbTA = null)
        {
            bool create_TA = dbTA == null;
            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();

                string cmdText = "INSERT INTO " + Get_PREPDATA_TableName(DBElement.Table, dbInterval)
                    + " (SYS_ID, VALUE_TIMESTAMP, VALUE_ABS, VALUE_DIFF, STATUS) VALUES" +
                    "(@SysId, @TimeStamp, @Value, @Value_Diff, @Status)";
                IDbCommand com = DBF.Create_DbCommand(cmdText, dbCONPREP, dbTA);
                com.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int, DpValue.SysId));
                com.Parameters.Add(DBF.Create_DbParameter("@TimeStamp", SqlDbType.DateTime, DpValue.TimeStamp));
                com.Parameters.Add(DBF.Create_DbParameter("@Value", SqlDbType.Float, DpValue.Value));
                com.Parameters.Add(DBF.Create_DbParameter("@Value_Diff", SqlDbType.Float, DpValue.Value_Diff));
                com.Parameters.Add(DBF.Create_DbParameter("@Status", SqlDbType.SmallInt, DpValue.Status));

                com.ExecuteNonQuery();

                if (create_TA)
                    dbTA.Commit();
                return null;
            }
            catch (Exception ex)
            {
                if (create_TA)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }
                return ex;
            }
        }

        /// <summary>
        /// Fresh UPDATE matching on SYS_ID and VALUE_TIMESTAMP; zero matched rows is not reported
        /// as an error.
        /// </summary>
        private Exception Update_DpValue(DP_Value DpValue, DBInterval dbInterval, IDbTransaction dbTA = null)
        {
            bool create_TA = dbTA == null;
            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();

                // Vorhandenen Wert aktualisieren
                string cmdText = "UPDATE " + Get_PREPDATA_TableName(DBElement.Table, dbInterval) 
                    + " SET SYS_ID=@SysId,VALUE_TIMESTAMP=@TimeStamp,VALUE_ABS=@Value,VALUE_DIFF=@Value_Diff,STATUS=@Status WHERE SYS_ID=@SysId AND VALUE_TIMESTAMP=@TimeStamp";

                IDbCommand com = DBF.Create_DbCommand(cmdText, dbCONPREP, dbTA);

                com.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int, DpValue.SysId));
                com.Parameters.Add(DBF.Create_DbParameter("@TimeStamp", SqlDbType.DateTime, DpValue.TimeStamp));
                com.Parameters.Add(DBF.Create_DbParameter("@Value", SqlDbType.Float, DpValue.Value));
                com.Parameters.Add(DBF.Create_DbParameter("@Value_Diff", SqlDbType.Float, DpValue.Value_Diff));
                com.Parameters.Add(DBF.Create_DbParameter("@Status", SqlDbType.SmallInt, DpValue.Status));

                com.ExecuteNonQuery();

                if (create_TA)
                    dbTA.Commit();
                return null;
            }
            catch (Exception ex)
            {
                if (create_TA)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }
                return ex;
            }
        }

        /// <summary>
        /// Public single-value write: it inserts, and only when the insert failed with a
        /// primary-key violation and Overwrite is true does it update the existing row. With
        /// Overwrite false, a duplicate returns the key-violation exception unchanged. Example:
        /// writing a value whose SysId and timestamp already exist, with Overwrite true, ends with
        /// one updated row and a null return.
        /// </summary>
        public Exception Write_DpValue(DP_Value DpValue, DBInterval dbInterval, bool Overwrite, IDbTransaction dbTA = null)
        {
            bool create_TA = dbTA == null;
            Exception ex;
            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();
            }
            catch (Exception exc)
            {
                return exc;
            }

            ex = Insert_DpValue(DpValue, dbInterval, dbTA);
            if (ex != null && ex is DbException && DBF.IsPrimaryKeyViolation((DbException)ex) && Overwrite)
                ex = Update_DpValue(DpValue, dbInterval, dbTA);

            if (ex == null)
            {
                if (create_TA)
                    dbTA.Commit();
            }
            else
            {
                try { dbTA.Rollback(); }
                catch { }
            }
            return ex;
        }

        /// <summary>
        /// Builds a reusable UPDATE that changes only VALUE_DIFF and STATUS and keeps the stored
        /// absolute value. Parameters are added in the order SysId, TimeStamp, Value_Diff, Status,
        /// and Update_ValueDiffAndStatus_Prepared relies on that order by index.
        /// </summary>
        private Exception Prepare_Update_DPValueDiffAndStatus(DBInterval dbInterval, IDbTransaction dbTA, out IDbCommand fCOM_U)
        {
            try
            {
                string cmdText = "UPDATE " + Get_PREPDATA_TableName(DBElement.Table, dbInterval) 
                               + " SET VALUE_DIFF=@Value_Diff,STATUS=@Status WHERE SYS_ID=@SysId AND VALUE_TIMESTAMP=@TimeStamp";
                fCOM_U = DBF.Create_DbCommand(cmdText, dbCONPREP, dbTA);
                fCOM_U.Prepare();
                fCOM_U.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int));
                fCOM_U.Parameters.Add(DBF.Create_DbParameter("@TimeStamp", SqlDbType.DateTime));
                fCOM_U.Parameters.Add(DBF.Create_DbParameter("@Value_Diff", SqlDbType.Float));
                fCOM_U.Parameters.Add(DBF.Create_DbParameter("@Status", SqlDbType.SmallInt));
                return null;
            }
            catch (Exception ex)
            {
                fCOM_U = null;
                return ex;
            }
        }

        /// <summary>
        /// Binds one value into that command by index 0 to 3 and runs it under the given
        /// transaction or under one opened here.
        /// </summary>
        private Exception Update_ValueDiffAndStatus_Prepared(DP_Value DpValue, IDbCommand fCOM_U, IDbTransaction dbTA = null)
        {
            bool create_TA = dbTA == null;
            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();

                fCOM_U.Transaction = dbTA;
                ((DbParameter)fCOM_U.Parameters[0]).Value = DpValue.SysId;
                ((DbParameter)fCOM_U.Parameters[1]).Value = DpValue.TimeStamp;
                ((DbParameter)fCOM_U.Parameters[2]).Value = DpValue.Value_Diff;
                ((DbParameter)fCOM_U.Parameters[3]).Value = DpValue.Status;

                fCOM_U.ExecuteNonQuery();

                if (create_TA)
                    dbTA.Commit();
                return null;
            }
            catch (Exception ex)
            {
                if (create_TA)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }
                return ex;
            }
        }

        /// <summary>
        /// Rewrites diff and status for a batch in a transaction of its own. All values are treated
        /// as belonging to the SysId of the first element, whose description supplies the starting
        /// LastValidTimeStamp. Each value earlier than the lowest timestamp seen so far lowers that
        /// mark and writes LAST_VALID_TIMESTAMP as one interval before it, using the interval's
        /// numeric value as seconds. Example: with a stored mark of 12:00 and an interval value of
        /// 300, values at 11:00, 10:30 and 11:30 write 10:55, then 10:25, and the third writes
        /// nothing.
        /// </summary>
        public Exception Update_DPValueDiffAndStatus(DBInterval dbInterval, List<DP_Value> DpValues)
        {
            if (DpValues.Count == 0)
                return null;

            Exception ex = null;
            IDbTransaction dbTA=null;
            try
            {
                dbTA = dbCONPREP.BeginTransaction();
                IDbCommand fCOM_U;
                ex = Prepare_Update_DPValueDiffAndStatus(dbInterval, dbTA, out fCOM_U);
                if (ex != null)
                    return ex;

                // Letzten gültigen Zeitpunkt bestimmen (SYS_ID eines DpValues aus vorangegangener Funktion
                uint SysId = DpValues[0].SysId;
                DP_Description dpd;
                ex = Read_DpDescription(SysId, out dpd, dbTA);
                if (ex != null)
                    return ex;

                DateTime LastValidTimeStamp = dpd.LastValidTimeStamp;
                DateTime newLastValidTimeStamp;
                uint index = 0;
                foreach (DP_Value DpValue in DpValues)
                {
                    index++;
                    if (DpValue.TimeStamp < LastValidTimeStamp)
                    {
                        LastValidTimeStamp = DpValue.TimeStamp;
                        newLastValidTimeStamp = LastValidTimeStamp.AddSeconds(-(int)dbInterval);
                        ex = Update_LAST_VALID_TIMESTAMP(SysId, newLastValidTimeStamp, dbTA);
                        if (ex != null)
                            return ex;
                    }
                    ex = Update_ValueDiffAndStatus_Prepared(DpValue, fCOM_U, dbTA);
                    if (ex != null)
                        return ex;
                } // foreach DpValue

                return null;
            }
            catch (Exception e)
            {
                // E.g. the transaction could not be opened: the error is returned.
                ex = e;
                return ex;
            }
            finally
            {
                // Commit runs only when nothing failed. If BeginTransaction itself threw, dbTA is
                // null and the exception from the Rollback call is swallowed.
                if (ex == null)
                    dbTA.Commit();
                else
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Writes a tracker back into PREP_DP_DESCRIPTION for its SysId. The timestamp goes to both
        /// LAST_TIMESTAMP and LAST_VALID_TIMESTAMP, and LAST_VALUE takes Value_HDB rather than
        /// Value. A SysId with no description row matches nothing and is not reported.
        /// </summary>
        private Exception Update_DpDescription(DP_Value DpValue, IDbTransaction dbTA = null)
        {
            bool create_TA = dbTA == null;
            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();

                byte Database_ID;
                byte Module_ID;
                UInt16 DataPoint_Address;
                FTools.GetIDsFromSysID(DpValue.SysId, out Database_ID, out Module_ID, out DataPoint_Address);

                string cmdText = "UPDATE PREP_DP_DESCRIPTION SET LAST_TIMESTAMP=@LastTimeStamp, LAST_VALUE=@LastValue,"
                               + " LAST_VALUE_DIFF=@LastValueDiff, LAST_STATUS=@LastStatus, LAST_VALID_TIMESTAMP=@LastTimeStamp WHERE SYS_ID=@SysId";
                IDbCommand com = DBF.Create_DbCommand(cmdText, dbCONPREP, dbTA);
                com.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int, DpValue.SysId));
                com.Parameters.Add(DBF.Create_DbParameter("@LastTimeStamp", SqlDbType.DateTime, DpValue.TimeStamp));
                com.Parameters.Add(DBF.Create_DbParameter("@LastValue", SqlDbType.Float, DpValue.Value_HDB));
                com.Parameters.Add(DBF.Create_DbParameter("@LastValueDiff", SqlDbType.Float, DpValue.Value_Diff));
                com.Parameters.Add(DBF.Create_DbParameter("@LastStatus", SqlDbType.SmallInt, DpValue.Status));

                com.ExecuteNonQuery();

                if (create_TA)
                    dbTA.Commit();
                return null;
            }
            catch (Exception ex)
            {
                if (create_TA)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }
                return ex;
            }
        }

        /// <summary>
        /// Sets only LAST_VALID_TIMESTAMP for the SysId; Update_DPValueDiffAndStatus uses it to
        /// move that mark back.
        /// </summary>
        private Exception Update_LAST_VALID_TIMESTAMP(uint SysId, DateTime LastValidTimeStamp, IDbTransaction dbTA = null)
        {
            bool create_TA = dbTA == null;
            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();

                byte Database_ID;
                byte Module_ID;
                UInt16 DataPoint_Address;
                FTools.GetIDsFromSysID(SysId, out Database_ID, out Module_ID, out DataPoint_Address);

                string cmdText = "UPDATE PREP_DP_DESCRIPTION SET LAST_VALID_TIMESTAMP=@LastValidTimeStamp WHERE SYS_ID=@SysId";
                IDbCommand com = DBF.Create_DbCommand(cmdText, dbCONPREP, dbTA);

                com.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int, SysId));
                com.Parameters.Add(DBF.Create_DbParameter("@LastValidTimeStamp", SqlDbType.DateTime, LastValidTimeStamp));

                com.ExecuteNonQuery();

                if (create_TA)
                    dbTA.Commit();
                return null;
            }
            catch (Exception ex)
            {
                if (create_TA)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }
                return ex;
            }
        }

        /// <summary>
        /// Deletes the description row for the SysId; this method does not touch PREP_DATA rows of
        /// that SysId. A null dbTA makes it open and finish its own transaction.
        /// </summary>
        private Exception Delete_DpDescription(uint SysId, IDbTransaction dbTA)
        {
            bool create_TA = dbTA == null;
            string tableName = "PREP_DP_DESCRIPTION";
            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();

                string cmdText = "DELETE FROM " + tableName + " WHERE SYS_ID=@SysId";
                IDbCommand com = DBF.Create_DbCommand(cmdText, dbCONPREP, dbTA);
                com.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int, SysId));

                com.ExecuteNonQuery();

                if (create_TA)
                    dbTA.Commit();
                return null;
            }
            catch (Exception ex)
            {
                if (create_TA)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }
                return ex;
            }
        }

        /// <summary>
        /// The public overload passes null, so the delete always runs in a transaction of its own.
        /// </summary>
        public Exception Delete_DpDescription(uint SysId)
        {
            return Delete_DpDescription(SysId, null);
        }

        /// <summary>
        /// Public wrapper that reads within a transaction opened by the overload.
        /// </summary>
        public Exception Read_DpValues(uint SysId, DBInterval dbInterval, DateTime Tmin, DateTime Tmax, out List<DP_Value> DpValues)
        {
            return Read_DpValues(SysId, dbInterval, Tmin, Tmax, out DpValues, null);
        }

        /// <summary>
        /// Returns the rows with Tmin &lt;= VALUE_TIMESTAMP &lt;= Tmax, oldest first, mapped by
        /// column position like the first and last lookups. No match gives an empty list and a null
        /// return, and an error gives a null list. Example: Tmin equal to Tmax returns only a row
        /// at exactly that timestamp, if one exists.
        /// </summary>
        private Exception Read_DpValues(uint SysId, DBInterval dbInterval, DateTime Tmin, DateTime Tmax, out List<DP_Value> DpValues, IDbTransaction dbTA = null)
        {
            bool create_TA = dbTA == null;
            DpValues = new List<DP_Value>();
            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();

                string cmdText = "SELECT * FROM " + Get_PREPDATA_TableName(DBElement.Table, dbInterval)
                               + " WHERE SYS_ID=@sysid AND VALUE_TIMESTAMP>=@tmin AND VALUE_TIMESTAMP<=@tmax ORDER BY VALUE_TIMESTAMP ASCENDING";
                IDbCommand com = DBF.Create_DbCommand(cmdText, dbCONPREP, dbTA);
                com.Parameters.Add(DBF.Create_DbParameter("@sysid", SqlDbType.Int, SysId));
                com.Parameters.Add(DBF.Create_DbParameter("@tmin", SqlDbType.DateTime, Tmin));
                com.Parameters.Add(DBF.Create_DbParameter("@tmax", SqlDbType.DateTime, Tmax));

                using (DbDataReader reader = (DbDataReader)com.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        DP_Value dpv = new DP_Value();
                        dpv.SysId = (uint)reader.GetInt32(0);
                        dpv.TimeStamp = reader.GetDateTime(1);
                        dpv.Value = reader.GetDouble(2);
                        dpv.Value_Diff = reader.GetDouble(3);
                        dpv.Status = reader.GetInt16(4);
                        DpValues.Add(dpv);
                    }
                }

                if (create_TA)
                    dbTA.Commit();
                return null;
            }
            catch (Exception ex)
            {
                DpValues = null;
                if (create_TA)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }
                return ex;
            }
        }
    } // class DataAccessDatabase
} // namespace DataAccess_Database
