/*
 * Maintains the preparation database's value tables for data points and its description tables for
 * data sources and devices, using ADO.NET commands on dbCONPREP. Most methods return an Exception,
 * null on success, instead of throwing. They share one transaction rule: given a transaction, a
 * method runs inside it and leaves commit and rollback to the caller; given null, it opens,
 * commits or rolls back its own. Recalculate_DpValues and the public Delete_DpValues combine the
 * per-interval helpers in one transaction, so a failure in any interval table undoes the work in
 * all of them. Recalculate_DpValues rebuilds counter values in the 5-minute table from their
 * stored differences, and the public Delete_DpValues deletes rows from a given time onward. The
 * Write_ methods choose between Insert_ and Update_ by import mode, and the public overloads pass
 * null so the private ones own their transaction.
 */
using DataAccess_Base;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data.Common;
using System.Text;

using System.Data;

using TalriTra;
using DataPreparerToolsAndDef;
using DataPreparer_Config;

using HDBreader;

namespace DataAccess_Database
{
    public partial class DataAccessDatabase : IFRAKONET_DataAccess
    {
        /// <summary>
        /// Recalculate and override all values of OS-Database in the intervals of DBInterval
        /// </summary>
        /// <param name="DP">Datapoint which contains the recalculated values in .Values.</param>
        public Exception Recalculate_DpValues(DP_Description DP)
        {
            Exception ExRet = null;
            // dbTA is handed to every helper in the loop below, and none of them commit it, so it
            // is finished only once, after the loop.
            IDbTransaction dbTA = null;

            try
            {
                // One transaction spans every interval table, so the 5-minute recalculation and
                // the deletions in the other tables take effect together or not at all. If it
                // cannot be opened, the exception is returned and no table has been touched.
                dbTA = dbCONPREP.BeginTransaction();
            }
            catch (Exception Ex)
            {
                return Ex;
            }

            // IntervUndefined is skipped because its rows are the source the other intervals are built
            // from; only the derived tables are recalculated or cut back.
            foreach (DBInterval dbInterval in Enum.GetValues(typeof(DBInterval)))
            {
                // skip RAW interval
                if (dbInterval == DBInterval.IntervUndefined)
                    continue;

                // Only the 5-minute table is rewritten in place. Every other interval table has
                // its rows deleted from a DateTime onward. That time comes from
                // GetRastIntervalBefore applied to DP.LastValidTimeStamp_sec and the interval,
                // then converted from Time1980.
                if (dbInterval == DBInterval.Interv5Minuten)
                {
                    // RecalculateAbsolutValues receives dbTA and never commits it, so its updates
                    // stay pending until the commit or rollback after the loop.
                    ExRet = RecalculateAbsolutValues(DP, dbTA);
                }
                else
                {
                    // get the start time of the last rasted interval entry
                    uint SysTime = DataPreparerTools.GetRastIntervalBefore(DP.LastValidTimeStamp_sec, (uint)dbInterval);

                    // convert uin Time1980 into DateTime format
                    DateTime DtTime = SWTOOLS.swtools.Time1980ToTime(SysTime);

                    // Rows at or after DtTime are removed, since the query compares with >=.
                    // Because a transaction is passed, the private overload does not commit per
                    // table.
                    ExRet = Delete_DpValues(DP.SysId, dbInterval, DtTime, dbTA);
                }

                // break on an error
                if (ExRet != null)
                    break;
            }

            // The loop stops at the first error, so a commit is reached only when every interval
            // succeeded. Otherwise the rollback undoes the 5-minute updates as well as any
            // deletions already run. A failing rollback is swallowed so that the original error is
            // the one returned.
            if (ExRet == null)
                dbTA.Commit();
            else
            {
                try { dbTA.Rollback(); }
                catch { }
            }

            return ExRet;
        }        

        /// <summary>
        /// Rebuilds the absolute values of a counter point in the 5-minute table by chaining stored
        /// differences from the last valid value. Each later row gets the previous row's computed
        /// value plus its own Value_Diff. All of the work runs in the caller's transaction and
        /// nothing is committed here.
        /// </summary>
        private Exception RecalculateAbsolutValues(DP_Description DP, IDbTransaction dbTA)
        {
            List<DP_Value> Values;
            Exception ExRet;
            // Reads the rows from DP.LastValidTimeStamp up to the current UTC time. The first row
            // returned is expected to be the one at LastValidTimeStamp and serves as the base of
            // the chain.
            ExRet = Read_DpValues(DP.SysId, DBInterval.Interv5Minuten, DP.LastValidTimeStamp, DateTime.UtcNow, out Values, dbTA);

            // A read error is passed on unchanged. An empty result becomes a
            // DataCorrectionException, because there is no base value to start the chain from.
            if (ExRet != null)
                return ExRet;
            else if (Values.Count == 0)
                return new DataCorrectionException(string.Format("Bei der Korrektur von Datenpunkt {0} wurden im Bereich {1} bis {2} keine Daten gefunden!",
                        FTools.GetSysIdStr(DP.SysId),
                        DP.LastValidTimeStamp,
                        DateTime.Now));

            // Both references start at the same object. dpValue_LastCalculated then moves row by
            // row, so each value builds on the one computed just before it.
            DP_Value dpValue_LastValid = Values[0];
            DP_Value dpValue_LastCalculated = dpValue_LastValid;

            // A mismatch means no row was stored exactly at LastValidTimeStamp. If the found row
            // is not later than DP.FirstTimeStamp, the chain starts from 0.0. For example, a base
            // of 0.0 followed by diffs of 4.0 and 6.0 gives 4.0 and 10.0.
            if (dpValue_LastValid.TimeStamp != DP.LastValidTimeStamp)
            {
                // If the timestamp of the first DB value is newer than the first timestamp of the data point
                //  the correction fails, otherwise the value will be initialized by 0.0
                if (dpValue_LastValid.TimeStamp > DP.FirstTimeStamp)
                {
                    return new DataCorrectionException(string.Format("Der erste gefunden Datensatz von Datenpunkt {0} hat nicht den erwarteten Zeitstempel von {1}!",
                        FTools.GetSysIdStr(DP.SysId),
                        DP.LastValidTimeStamp));
                }
                else
                    dpValue_LastValid.Value = 0.0;
            }

            foreach (DP_Value dpValue in Values)
            {
                // The reference comparison skips only the base row itself, whose value is kept, or
                // zeroed above, rather than recalculated.
                if ((object)dpValue == (object)dpValue_LastValid)
                    continue;

                // Example: base 100.0, followed by rows with Value_Diff 5.0 and 3.0, produces
                // 105.0 and 108.0.
                if (DP.DpType == ePrepDataPointType.dptCounter)
                {
                    dpValue.Value = dpValue_LastCalculated.Value
                        + dpValue.Value_Diff;
                }
                else
                {
                    // A non-counter type returns at the first row after the base, so
                    // Write_DpValues is never reached and nothing is written; the caller then
                    // rolls back. When only the base row exists, the loop body never runs and this
                    // check is not made.
                    return new DataCorrectionException(string.Format("Die Korrektur des Datenpunkt-Typs {0} wird nicht unterstützt!\nDatenpunkt {1} wird nicht korrigiert!", DP.DpType, DP));
                }

                // Advancing after the assignment makes the next row add its difference to this
                // freshly computed value, not to the value it had in the table.
                dpValue_LastCalculated = dpValue;
            }

            // Update_Only replaces the stored rows with the recalculated ones inside the caller's
            // transaction.
            ExRet = Write_DpValues(DBInterval.Interv5Minuten, Values, DBImportMode.Update_Only, dbTA);

            return ExRet;
        }

        /// <summary>
        /// Deletes all values of one data point from Tmin onwards in every interval except IntervUndefined,
        /// then resets the point's description to the newest value left, all in one transaction.
        /// </summary>
        public Exception Delete_DpValues(uint SysId, DateTime Tmin)
        {
            // dbTA stays null until BeginTransaction succeeds, which lets the finally block tell
            // whether there is a transaction to commit or roll back.
            IDbTransaction dbTA = null;
            Exception ExRet = null;

            try
            {
                // All interval deletions, the description read and the description update run in
                // this single transaction.
                dbTA = dbCONPREP.BeginTransaction();

                // Delete all data from the Orginal database
                foreach (DBInterval dbInterval in Enum.GetValues(typeof(DBInterval)))
                {
                    // skip RAW interval
                    if (dbInterval == DBInterval.IntervUndefined)
                        continue;

                    // Passing dbTA keeps the private overload from committing per table. The early
                    // return below still passes through the finally block, which rolls back
                    // because ExRet is set.
                    ExRet = Delete_DpValues(SysId, dbInterval, Tmin, dbTA);

                    if (ExRet != null)
                        return ExRet;
                }

                DP_Description DP;
                DP_Value Value;
                
                // get the dp description
                ExRet = Read_DpDescription(SysId, out DP, dbTA);

                // The description is read inside the same transaction, so it is changed together
                // with the deletions.
                if (ExRet != null)
                    return ExRet;

                Value = null;

                // next get the last remaining data value
                ExRet = Get_Last_DPValue(SysId, DBInterval.Interv5Minuten, out Value, dbTA);
                // NoDataWithThisSysIdIn_PREP_DATA_TableFoundException is accepted as a normal
                // outcome here. ExRet still holds it, but Update_DpDescription overwrites ExRet
                // further down, so that exception alone does not cause a rollback.
                if (ExRet != null && !(ExRet is NoDataWithThisSysIdIn_PREP_DATA_TableFoundException)) 
                    return ExRet;

                // if the last data value exists in the database -> use these data for the description
                if (Value == null)
                {
                    // With no value left, the description goes back to defaults. First and last
                    // valid time become 0 and the last time becomes 86400 seconds (24*60*60). Both
                    // values become 0.0 and the status becomes the default status.
                    DP.FirstTimeStamp_sec = 0;
                    DP.LastTimeStamp_sec = 24 * 60 * 60;
                    DP.LastValue = 0.0;
                    DP.LastValueDiff = 0.0;
                    DP.LastValidTimeStamp_sec = 0;
                    DP.LastStatus = (short)eDBStatusValues.dbStat_Default;
                }
                else
                {
                    // The newest remaining 5-minute row becomes both the last value and the last
                    // valid value of the point.
                    DP.LastTimeStamp = Value.TimeStamp;
                    // LastValidTimeStamp still holds the value read with the description, because
                    // it is only overwritten a few statements later. When the first timestamp lies
                    // after it, the first timestamp is moved to the new last timestamp.
                    if(DP.FirstTimeStamp > DP.LastValidTimeStamp)
                        DP.FirstTimeStamp = DP.LastTimeStamp;
                    DP.LastValue = Value.Value;
                    DP.LastValueDiff = Value.Value_Diff;
                    DP.LastValidTimeStamp = DP.LastTimeStamp;
                    DP.LastStatus = (short)eDBStatusValues.dbStat_Default;
                }

                // now update the dp description
                ExRet = Update_DpDescription(DP, dbTA);
            }
            catch (Exception e)
            {
                // E.g. the transaction could not be opened: the error is returned.
                ExRet = e;
            }
            finally
            {
                // This runs on every exit from the try, including the early returns above, so no
                // transaction is left open.
                if (dbTA != null)
                {
                    // Commit happens only if every deletion and the description update returned
                    // null. Otherwise all deletions are rolled back together.
                    if (ExRet == null)
                        dbTA.Commit();
                    else
                        dbTA.Rollback();
                }
            }

            return ExRet;
        }

        /// <summary>
        /// Deletes one point's rows with VALUE_TIMESTAMP &gt;= Tmin from one interval's table.
        /// TAownly records whether this call opened the transaction itself. Only then does it
        /// commit or roll back; otherwise that duty stays with the caller.
        /// </summary>
        private Exception Delete_DpValues(uint SysId, DBInterval DbInterval, DateTime Tmin, IDbTransaction dbTA = null)
        {
            bool TAownly = (dbTA == null);
            // Each interval has its own table. Its name is concatenated into the SQL, while SysId
            // and Tmin are passed as parameters.
            string TableName = Get_PREPDATA_TableName(DBElement.Table, DbInterval);

            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();

                String strQuery = "DELETE FROM " + TableName + " WHERE SYS_ID=@SysId AND VALUE_TIMESTAMP>=@Tmin";
                IDbCommand dbCmd = DBF.Create_DbCommand(strQuery, dbCONPREP, dbTA);

                dbCmd.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int, SysId));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@Tmin", SqlDbType.DateTime, Tmin));

                // The affected-row count is ignored, so an interval table with no matching rows is
                // not treated as an error.
                dbCmd.ExecuteNonQuery();

                if (TAownly)
                    dbTA.Commit();

                return null;
            }
            catch (Exception Ex)
            {
                // The rollback's own errors are swallowed so the caller sees the exception from
                // the delete.
                if (TAownly)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }

                return Ex;
            }
        }

        /// <summary>
        /// Delete values in PREP-DB
        /// DsId > 0        -> delete only the values of the data source with DsId
        /// GrId > 0        -> delete only the values of one device
        /// DpId > 0        -> delete only the values of one data point
        /// </summary>
        /// <param name="DsId">data source id</param>
        /// <param name="GrId">device id</param>
        /// <param name="DpId">data point id</param>
        /// <param name="DbInterval">interval</param>
        /// <param name="dbTA">transaction handle</param>
        private Exception Delete_DP_Values(uint DsId, uint GrId, uint DpId, DBInterval DbInterval, IDbTransaction dbTA = null)
        {
            // Same ownership rule as the other helpers: commit or rollback happen here only when
            // no transaction was passed in.
            bool TAownly = (dbTA == null);
            string TableName = Get_PREPDATA_TableName(DBElement.Table, DbInterval);

            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();

                string strQuery;
                IDbCommand dbCmd;

                // Only a non-zero DsId looks at GrId, and only a non-zero GrId looks at DpId. DsId
                // 0 empties the whole interval table whatever GrId and DpId are, so for example
                // (0, 3, 7) deletes every row.
                if (DsId != 0)
                {
                    if (GrId != 0)
                    {
                        if (DpId != 0)
                        {
                            // The casts keep only the low 8 bits of DsId and GrId and the low 16
                            // bits of DpId before SetSysId combines them. For example, a DsId of
                            // 257 is handled as 1.
                            uint SysId = FTools.SetSysId((byte)DsId, (byte)GrId, (ushort)DpId);

                            strQuery = "DELETE FROM " + TableName + " WHERE SYS_ID=@SysId";
                            dbCmd = DBF.Create_DbCommand(strQuery, dbCONPREP, dbTA);

                            dbCmd.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int, SysId));
                        }
                        else
                        {
                            // The range covers DpId 0 through 0xffff for the given DsId and GrId,
                            // and BETWEEN includes both ends.
                            uint SysIdMin = FTools.SetSysId((byte)DsId, (byte)GrId, (ushort)0);
                            uint SysIdMax = FTools.SetSysId((byte)DsId, (byte)GrId, (ushort)0xffff);

                            strQuery = "DELETE FROM " + TableName + " WHERE SYS_ID BETWEEN @SysIdMin AND @SysIdMax";
                            dbCmd = DBF.Create_DbCommand(strQuery, dbCONPREP, dbTA);

                            dbCmd.Parameters.Add(DBF.Create_DbParameter("@SysIdMin", SqlDbType.Int, SysIdMin));
                            dbCmd.Parameters.Add(DBF.Create_DbParameter("@SysIdMax", SqlDbType.Int, SysIdMax));
                        }
                    }
                    else
                    {
                        // For a whole data source, the range starts at GrId 1, not 0, and ends at
                        // GrId 0xff with DpId 0xffff.
                        uint SysIdMin = FTools.SetSysId((byte)DsId, 1, (ushort)0);
                        uint SysIdMax = FTools.SetSysId((byte)DsId, 0xff, (ushort)0xffff);

                        strQuery = "DELETE FROM " + TableName + " WHERE SYS_ID BETWEEN @SysIdMin AND @SysIdMax";
                        dbCmd = DBF.Create_DbCommand(strQuery, dbCONPREP, dbTA);

                        dbCmd.Parameters.Add(DBF.Create_DbParameter("@SysIdMin", SqlDbType.Int, SysIdMin));
                        dbCmd.Parameters.Add(DBF.Create_DbParameter("@SysIdMax", SqlDbType.Int, SysIdMax));
                    }
                }
                else
                {
                    // Without a WHERE clause, every row of this interval's table is removed.
                    strQuery = "DELETE FROM " + TableName;
                    dbCmd = DBF.Create_DbCommand(strQuery, dbCONPREP, dbTA);
                }

                dbCmd.ExecuteNonQuery();

                if (TAownly)
                    dbTA.Commit();

                return null;
            }
            catch (Exception e)
            {
                if (TAownly)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }

                return e;
            }
        }

        //--------------------------------------------------------

        private Exception Insert_DsDescription(DS_Description DsDescription, IDbTransaction dbTA = null)
        {
            // Like the other helpers, commits or rolls back only when no transaction was passed
            // in.
            bool TAownly = (dbTA == null);

            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();

                // VALUES names no columns, so the five parameters must follow the table's column
                // order.
                string strQuery = "INSERT INTO " + "PREP_DS_DESCRIPTION" + " VALUES(@DsId, @DsName, @DsTypeNo, @DsDescription, @DsStatus)";
                IDbCommand dbCmd = DBF.Create_DbCommand(strQuery, dbCONPREP, dbTA);

                dbCmd.Parameters.Add(DBF.Create_DbParameter("@DsId", SqlDbType.SmallInt, DsDescription.DsId));
                // Name and Description are written as Char; the readers below call Trim() on them
                // when reading them back.
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@DsName", SqlDbType.Char, DsDescription.Name));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@DsTypeNo", SqlDbType.SmallInt, DsDescription.TypeNo));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@DsDescription", SqlDbType.Char, DsDescription.Description));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@DsStatus", SqlDbType.SmallInt, DsDescription.Status));

                // A duplicate DS_ID surfaces here as a DbException. Write_DsDescription tests it
                // for a primary key violation and then falls back to an update.
                dbCmd.ExecuteNonQuery();

                if (TAownly)
                    dbTA.Commit();

                return null;
            }
            catch (Exception e)
            {
                if (TAownly)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }

                return e;
            }
        }

        private Exception Update_DsDescription(DS_Description DsDescription, IDbTransaction dbTA = null)
        {
            bool TAownly = (dbTA == null);

            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();

                // DS_ID is both matched and set to the same value, so the key never changes. When
                // no row matches, zero rows are updated and no error is raised.
                string strQuery = "UPDATE " + "PREP_DS_DESCRIPTION" + " SET DS_ID=@DsId,DS_NAME=@DsName,DS_TYPE=@DsTypeNo, DS_DESCRIPTION=@DsDescription, DS_STATUS=@DsStatus WHERE DS_ID=@DsId";
                IDbCommand dbCmd = DBF.Create_DbCommand(strQuery, dbCONPREP, dbTA);

                dbCmd.Parameters.Add(DBF.Create_DbParameter("@DsId", SqlDbType.SmallInt, DsDescription.DsId));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@DsName", SqlDbType.Char, DsDescription.Name));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@DsTypeNo", SqlDbType.SmallInt, DsDescription.TypeNo));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@DsDescription", SqlDbType.Char, DsDescription.Description));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@DsStatus", SqlDbType.SmallInt, DsDescription.Status));

                dbCmd.ExecuteNonQuery();

                if (TAownly)
                    dbTA.Commit();

                return null;
            }
            catch (Exception e)
            {
                if (TAownly)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }

                return e;
            }
        }

        /// <summary>
        /// Insert_or_UpdateWhenExists inserts and, only on a primary key violation, updates the existing row
        /// instead. Insert_Only only inserts and fails on duplicates. Update_Only only updates,
        /// which changes nothing when the row does not exist.
        /// </summary>
        private Exception Write_DsDescription(DS_Description DsDescription, DBImportMode ImportMode, IDbTransaction dbTA = null)
        {
            // Insert_ and Update_ both receive this transaction, so neither commits or rolls back
            // itself; the outcome is decided once at the end.
            bool TAownly = (dbTA == null);

            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();
            }
            catch (Exception Ex)
            {
                return Ex;
            }

            Exception e = null;
            switch (ImportMode)
            {
                // The update fallback runs only for a DbException that DBF reports as a primary
                // key violation; any other insert error is returned as it is. Insert_DsDescription
                // does not roll back a transaction it was given, so the update runs in the same
                // one.
                case DBImportMode.Insert_or_UpdateWhenExists: e = Insert_DsDescription(DsDescription, dbTA);
                    if (e != null)
                    {
                        if (e is DbException)
                        {
                            if (DBF.IsPrimaryKeyViolation((DbException)e))
                                e = Update_DsDescription(DsDescription, dbTA);
                        }
                    }
                    break;
                case DBImportMode.Insert_Only: e = Insert_DsDescription(DsDescription, dbTA);
                    break;
                case DBImportMode.Update_Only: e = Update_DsDescription(DsDescription, dbTA);
                    break;
            }

            // An ImportMode that matches no case leaves e null, which commits without anything
            // having been written.
            if (e == null)
            {
                if (TAownly)
                    dbTA.Commit();
            }
            else
            {
                if (TAownly)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }
            }

            return e;
        }

        public Exception Write_DsDescription(DS_Description Dd, DBImportMode ImportMode)
        {
            // Passing null makes the private overload open and finish its own transaction.
            return Write_DsDescription(Dd, ImportMode, null);
        }

        private Exception Read_DsDescription(ushort DsId, out DS_Description DsDescription, IDbTransaction dbTA)
        {
            bool TAownly = (dbTA == null);
            // The out value starts as a fresh object, so DsId stays 0 unless a row is read. On any
            // failure it is replaced by null.
            DsDescription = new DS_Description();

            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();

                string strQuery = "SELECT * FROM " + "PREP_DS_DESCRIPTION" + " WHERE DS_ID=@DsId";
                IDbCommand dbCmd = DBF.Create_DbCommand(strQuery, dbCONPREP, dbTA);

                dbCmd.Parameters.Add(DBF.Create_DbParameter("@DsId", SqlDbType.Int, DsId));

                DbDataReader dbDataReader = (DbDataReader)dbCmd.ExecuteReader();

                using (dbDataReader)
                {
                    // If several rows match, the last row read determines the result.
                    while (dbDataReader.Read())
                    {
                        // Reading by ordinal relies on SELECT * returning the columns in table
                        // order. The short goes through ushort first, so a stored -1 becomes 65535
                        // rather than being sign-extended.
                        DsDescription.DsId = (uint)(ushort)dbDataReader.GetInt16(0);
                        DsDescription.Name = dbDataReader.GetString(1).Trim();
                        DsDescription.TypeNo = dbDataReader.GetInt16(2);
                        DsDescription.Description = dbDataReader.GetString(3).Trim();
                        DsDescription.Status = dbDataReader.GetInt16(4);
                    }
                }

                // A DsId still 0 after the loop means no row matched. The exception thrown here is
                // caught below, rolled back if owned, and returned.
                if (DsDescription.DsId == 0)
                    throw new DataCollectorNotFoundInDataCollectorDescriptionTableException(
                        string.Format(DataAccess_Database.Properties.Resources.ErrDataCollectorNotFound, DsId)
                        );
                    
                if (TAownly)
                    dbTA.Commit();

                return null;
            }
            catch (Exception e)
            {
                if (TAownly)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }

                DsDescription = null;

                return e;
            }
        }

        public Exception Read_DsDescription(ushort DsId, out DS_Description Dd)
        {
            return Read_DsDescription(DsId, out Dd, null);
        }

        public Exception Read_DsDescriptions(ushort DsId, out SortedList<uint, DS_Description> DsDescriptions)
        {
            // DsId 0 reads every data source; any other value reads only that one. The commands
            // are created without a transaction. Each row is keyed by its DsId, and SortedList.Add
            // throws on a duplicate key; the catch returns that exception with DsDescriptions set
            // to null.
            DsDescriptions = new SortedList<uint, DS_Description>();

            try
            {
                string strQuery;
                IDbCommand dbCmd;

                if (DsId > 0)
                {
                    strQuery = "SELECT * FROM " + "PREP_DS_DESCRIPTION" + " WHERE DS_ID=@DSId";
                    dbCmd = DBF.Create_DbCommand(strQuery, dbCONPREP);

                    dbCmd.Parameters.Add(DBF.Create_DbParameter("@DSId", SqlDbType.Int, DsId));
                }
                else
                {
                    strQuery = "SELECT * FROM " + "PREP_DS_DESCRIPTION" + "";
                    dbCmd = DBF.Create_DbCommand(strQuery, dbCONPREP);
                }

                DbDataReader dbDataReader = (DbDataReader)dbCmd.ExecuteReader();

                using (dbDataReader)
                {
                    while (dbDataReader.Read())
                    {
                        DS_Description dd = new DS_Description();

                        dd.DsId = (uint)(ushort)dbDataReader.GetInt16(0);
                        dd.Name = dbDataReader.GetString(1).Trim();
                        dd.TypeNo = dbDataReader.GetInt16(2);
                        dd.Description = dbDataReader.GetString(3).Trim();
                        dd.Status = dbDataReader.GetInt16(4);

                        DsDescriptions.Add(dd.DsId, dd);
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                DsDescriptions = null;

                return e;
            }
        }

        private Exception Delete_DsDescription(ushort DsId, IDbTransaction dbTA)
        {
            // Removes only the description row of the data source; the value tables and device
            // descriptions are not touched here.
            bool TAownly = (dbTA == null);
            string TableName = "PREP_DS_DESCRIPTION";

            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();

                String strQuery = "DELETE FROM " + TableName + " WHERE DS_ID=@DsId";
                IDbCommand dbCmd = DBF.Create_DbCommand(strQuery, dbCONPREP, dbTA);

                dbCmd.Parameters.Add(DBF.Create_DbParameter("@DsId", SqlDbType.SmallInt, DsId));

                dbCmd.ExecuteNonQuery();

                if (TAownly)
                    dbTA.Commit();

                return null;
            }
            catch (Exception e)
            {
                if (TAownly)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }

                return e;
            }
        }

        public Exception Delete_DsDescription(ushort DSId)
        {
            // Passing null lets the private overload own the transaction.
            return Delete_DsDescription(DSId, null);
        }

        //--------------------------------------------------------

        private Exception Insert_GrDescription(GR_Description GrDescription, IDbTransaction dbTA = null)
        {
            bool TAownly = (dbTA == null);

            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();

                // Nine positional parameters must match the table's column order; the Active flag
                // is stored as 1 or 0.
                string strQuery = "INSERT INTO " + "PREP_GR_DESCRIPTION" + " VALUES(@DsId, @GrId, @GrName, @GrTypeNo, @GrField, @GrLocation, @GrDescription,@GrActive, @GrStatus)";
                IDbCommand dbCmd = DBF.Create_DbCommand(strQuery, dbCONPREP, dbTA);

                dbCmd.Parameters.Add(DBF.Create_DbParameter("@DsId", SqlDbType.SmallInt, GrDescription.DsId));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@GrId", SqlDbType.SmallInt, GrDescription.GrId));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@GrName", SqlDbType.Char, GrDescription.Name));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@GrTypeNo", SqlDbType.SmallInt, GrDescription.TypeNo));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@GrField", SqlDbType.Char, GrDescription.Field));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@GrLocation", SqlDbType.Char, GrDescription.Location));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@GrDescription", SqlDbType.Char, GrDescription.Description));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@GrActive", SqlDbType.SmallInt, GrDescription.Active? 1 : 0));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@GrStatus", SqlDbType.SmallInt, GrDescription.Status));

                dbCmd.ExecuteNonQuery();

                if (TAownly)
                    dbTA.Commit();

                return null;
            }
            catch (Exception e)
            {
                if (TAownly)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }

                return e;
            }
        }

        private Exception Update_GrDescription(GR_Description GrDescription, IDbTransaction dbTA = null)
        {
            bool TAownly = (dbTA == null);

            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();

                // DS_ID and GR_ID are set to the values they are matched on, so the key stays the
                // same. A missing row leads to zero updated rows and no error.
                string strQuery = "UPDATE " + "PREP_GR_DESCRIPTION" + " SET DS_ID=@DsId,GR_ID=@GrId,GR_NAME=@GrName,GR_TYPE=@GrTypeNo, GR_FIELD=@GrField, GR_LOCATION=@GrLocation, GR_DESCRIPTION=@GrDescription, GR_ACTIVE=@GrActive, GR_STATUS=@GrStatus WHERE DS_ID=@DsId AND GR_ID=@GrId";
                IDbCommand dbCmd = DBF.Create_DbCommand(strQuery, dbCONPREP, dbTA);

                dbCmd.Parameters.Add(DBF.Create_DbParameter("@DsId", SqlDbType.SmallInt, GrDescription.DsId));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@GrId", SqlDbType.SmallInt, GrDescription.GrId));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@GrName", SqlDbType.Char, GrDescription.Name));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@GrTypeNo", SqlDbType.SmallInt, GrDescription.TypeNo));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@GrField", SqlDbType.Char, GrDescription.Field));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@GrLocation", SqlDbType.Char, GrDescription.Location));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@GrDescription", SqlDbType.Char, GrDescription.Description));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@GrActive", SqlDbType.SmallInt, GrDescription.Active ? 1 : 0));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@GrStatus", SqlDbType.SmallInt, GrDescription.Status));

                dbCmd.ExecuteNonQuery();

                if (TAownly)
                    dbTA.Commit();

                return null;
            }
            catch (Exception e)
            {
                if (TAownly)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }

                return e;
            }
        }

        private Exception Write_GrDescription(GR_Description GrDescription, DBImportMode ImportMode, IDbTransaction dbTA = null)
        {
            // Same dispatch and transaction handling as Write_DsDescription, with
            // Update_GrDescription as the fallback after a primary key violation on insert.
            bool TAownly = (dbTA == null);

            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();
            }
            catch (Exception Ex)
            {
                return Ex;
            }

            Exception e = null;
            switch (ImportMode)
            {
                case DBImportMode.Insert_or_UpdateWhenExists: e = Insert_GrDescription(GrDescription, dbTA);
                    if (e != null)
                    {
                        if (e is DbException)
                        {
                            if (DBF.IsPrimaryKeyViolation((DbException)e))
                                e = Update_GrDescription(GrDescription, dbTA);
                        }
                    }
                    break;
                case DBImportMode.Insert_Only: e = Insert_GrDescription(GrDescription, dbTA);
                    break;
                case DBImportMode.Update_Only: e = Update_GrDescription(GrDescription, dbTA);
                    break;
            }

            if (e == null)
            {
                if (TAownly)
                    dbTA.Commit();
            }
            else
            {
                if (TAownly)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }
            }

            return e;
        }

        public Exception Write_GrDescription(GR_Description Gd, DBImportMode ImportMode)
        {
            return Write_GrDescription(Gd, ImportMode, null);
        }

        private Exception Read_GrDescription(ushort DsId, ushort GrId, out GR_Description GrDescription, IDbTransaction dbTA)
        {
            bool TAownly = (dbTA == null);
            // Starts with DsId 0, so an unchanged DsId after the read shows that no row was found.
            GrDescription = new GR_Description();

            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();

                string strQuery = "SELECT * FROM " + "PREP_GR_DESCRIPTION" + " WHERE DS_ID=@DsId AND GR_ID=@GrId";
                IDbCommand dbCmd = DBF.Create_DbCommand(strQuery, dbCONPREP, dbTA);

                dbCmd.Parameters.Add(DBF.Create_DbParameter("@DsId", SqlDbType.SmallInt, DsId));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@GrId", SqlDbType.SmallInt, GrId));

                DbDataReader dbDataReader = (DbDataReader)dbCmd.ExecuteReader();

                using (dbDataReader)
                {
                    while (dbDataReader.Read())
                    {
                        GrDescription.DsId = (uint)(ushort)dbDataReader.GetInt16(0);
                        GrDescription.GrId = (uint)(ushort)dbDataReader.GetInt16(1);
                        GrDescription.Name = dbDataReader.GetString(2).Trim();
                        GrDescription.TypeNo = (ushort)dbDataReader.GetInt16(3);
                        GrDescription.Field = dbDataReader.GetString(4).Trim();
                        GrDescription.Location = dbDataReader.GetString(5).Trim();
                        GrDescription.Description = dbDataReader.GetString(6).Trim();
                        // If reading the GR_ACTIVE column throws, for instance on a null, the
                        // device is treated as active.
                        try { GrDescription.Active = dbDataReader.GetInt16(7) > 0; }
                        catch { GrDescription.Active = true; }
                        GrDescription.Status = dbDataReader.GetInt16(8);
                    }
                }

                // Only DsId is checked. It is 0 when no row was read, or when the stored row
                // itself has DS_ID 0.
                if (GrDescription.DsId == 0)
                    throw new DeviceNotFoundInDeviceDescriptionTableException(
                        string.Format(DataAccess_Database.Properties.Resources.ErrDeviceNotFound, DsId, GrId));
                   
                if (TAownly)
                    dbTA.Commit();

                return null;
            }
            catch (Exception e)
            {
                if (TAownly)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }

                GrDescription = null;

                return e;
            }
        }

        public Exception Read_GrDescription(ushort DsId, ushort GrId, out GR_Description Gd)
        {
            return Read_GrDescription(DsId, GrId, out Gd, null);
        }

        public Exception Read_GrDescriptions(ushort DsId, ushort GrId, out SortedList<uint, GR_Description> GrDescriptions)
        {
            GrDescriptions = new SortedList<uint, GR_Description>();

            try
            {
                string strQuery;
                IDbCommand dbCmd;

                // DsId 0 returns all devices regardless of GrId; GrId is used only together with a
                // non-zero DsId.
                if (DsId > 0)
                {
                    if (GrId > 0)
                    {
                        strQuery = "SELECT * FROM " + "PREP_GR_DESCRIPTION" + " WHERE DS_ID=@DsId AND GR_ID=@GrId";
                        dbCmd = DBF.Create_DbCommand(strQuery, dbCONPREP);

                        dbCmd.Parameters.Add(DBF.Create_DbParameter("@DsId", SqlDbType.Int, DsId));
                        dbCmd.Parameters.Add(DBF.Create_DbParameter("@GrId", SqlDbType.Int, GrId));
                    }
                    else
                    {
                        strQuery = "SELECT * FROM " + "PREP_GR_DESCRIPTION" + " WHERE DS_ID=@DsId";
                        dbCmd = DBF.Create_DbCommand(strQuery, dbCONPREP);

                        dbCmd.Parameters.Add(DBF.Create_DbParameter("@DsId", SqlDbType.Int, DsId));
                    }
                }
                else
                {
                    strQuery = "SELECT * FROM " + "PREP_GR_DESCRIPTION" + "";
                    dbCmd = DBF.Create_DbCommand(strQuery, dbCONPREP);
                }

                DbDataReader dbDataReader = (DbDataReader)dbCmd.ExecuteReader();

                using (dbDataReader)
                {
                    while (dbDataReader.Read())
                    {
                        GR_Description gd = new GR_Description();

                        gd.DsId = (uint)(ushort)dbDataReader.GetInt16(0);
                        gd.GrId = (uint)(ushort)dbDataReader.GetInt16(1);
                        gd.Name = dbDataReader.GetString(2).Trim();
                        gd.TypeNo = (ushort)dbDataReader.GetInt16(3);
                        gd.Field = dbDataReader.GetString(4).Trim();
                        gd.Location = dbDataReader.GetString(5).Trim();
                        gd.Description = dbDataReader.GetString(6).Trim();
                        try { gd.Active = dbDataReader.GetInt16(7) > 0; }
                        catch { gd.Active = true; }
                        gd.Status = dbDataReader.GetInt16(8);

                        // The key is GrId + DsId * 256; for example, DsId 2 and GrId 5 give 517.
                        // Keys are distinct as long as every GrId is below 256. A duplicate key
                        // makes Add throw, and the catch returns that exception with
                        // GrDescriptions set to null.
                        GrDescriptions.Add(gd.GrId + gd.DsId * 256, gd);
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                GrDescriptions = null;
                return e;
            }
        }

        private Exception Delete_GrDescription(ushort DsId, ushort GrId, IDbTransaction dbTA)
        {
            // Removes only the device's description row, within the given transaction or one
            // opened here.
            bool TAownly = (dbTA == null);
            string TableName = "PREP_GR_DESCRIPTION";

            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();

                String strQuery = "DELETE FROM " + TableName + " WHERE DS_ID=@DsId AND GR_ID=@GrId";
                IDbCommand dbCmd = DBF.Create_DbCommand(strQuery, dbCONPREP, dbTA);

                dbCmd.Parameters.Add(DBF.Create_DbParameter("@DsId", SqlDbType.SmallInt, DsId));
                dbCmd.Parameters.Add(DBF.Create_DbParameter("@GrId", SqlDbType.SmallInt, GrId));

                dbCmd.ExecuteNonQuery();

                if (TAownly)
                    dbTA.Commit();

                return null;
            }
            catch (Exception e)
            {
                if (TAownly)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }

                return e;
            }
        }

        public Exception Delete_GrDescription(ushort DsId, ushort GrId)
        {
            // Passing null lets the private overload own the transaction.
            return Delete_GrDescription(DsId, GrId, null);
        }

        private Exception Update_Status_in_Description(string TableName, short Status, IDbTransaction dbTA = null)
        {
            bool TAownly = (dbTA == null);

            string StatusFieldName = string.Empty;
            // Only the three known description tables are accepted, each mapped to its own status
            // column. Any other name returns TableNotExistsException before a transaction is
            // opened, so only these three literals are ever concatenated into the SQL.
            if (TableName == "PREP_DP_DESCRIPTION")
                StatusFieldName = "STATUS";
            else if (TableName == "PREP_DS_DESCRIPTION")
                StatusFieldName = "DS_STATUS";
            else if (TableName == "PREP_GR_DESCRIPTION")
                StatusFieldName = "GR_STATUS";
            else
                return new TableNotExistsException(
                    string.Format(DataAccess_Database.Properties.Resources.ErrTableNotExists, TableName)
                    );


            try
            {
                if (dbTA == null)
                    dbTA = dbCONPREP.BeginTransaction();

                // There is no WHERE clause, so the status is set on every row of the chosen table.
                string strQuery = "UPDATE " + TableName + " SET " + StatusFieldName + " = @Status;";
                IDbCommand dbCmd = DBF.Create_DbCommand(strQuery, dbCONPREP, dbTA);

                dbCmd.Parameters.Add(DBF.Create_DbParameter("@Status", SqlDbType.SmallInt, Status));

                dbCmd.ExecuteNonQuery();

                if (TAownly)
                    dbTA.Commit();

                return null;
            }
            catch (Exception e)
            {
                if (TAownly)
                {
                    try { dbTA.Rollback(); }
                    catch { }
                }

                return e;
            }
        }
    }
}
