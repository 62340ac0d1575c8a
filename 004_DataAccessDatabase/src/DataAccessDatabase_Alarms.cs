/*
 * Reads and writes alarm records in two stores: raw alarms through dbCONRAW and prepared alarm
 * history through dbCONPREP. Methods report failure by returning the caught exception, and null
 * means success. Each method that takes an optional dbTA opens, commits and rolls back its own
 * transaction only when none is passed; otherwise the caller owns the transaction.
 * Acknowledgements move in two steps. Quit_Alarm inserts a raw row and moves a control timestamp
 * back in time. CheckForQuittedAlarmsInRawTableAndUpdatePrepTables later copies the rows from that
 * timestamp into PREP_ALARM_HISTORY and the status list, then resets the timestamp to
 * DateTime.MaxValue.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;

using DataAccess_Base;
using DataPreparerToolsAndDef;
using TalriTra;

namespace DataAccess_Database
{
    public partial class DataAccessDatabase : IFRAKONET_DataAccess
    {
        /// <summary>
        /// Runs a prepared raw-alarm update for one record by filling the command's eight
        /// parameters by position and executing it. The result is null on success or the caught
        /// exception, which is never rethrown.
        /// </summary>
        System.Exception Update_RawAlarm_Prepared(RAW_Alarm DpRawAlarm, IDbCommand fCOM_U, IDbTransaction dbTA = null)
        {
            // Records whether this call owns the transaction; it must be taken before dbTA is
            // replaced by a newly opened one.
            bool TRANSAKTIONS_ARE_INTERN = dbTA == null;
            try
            {
                if (dbTA == null)
                    dbTA = this.dbCONRAW.BeginTransaction();
                
                // The command is bound to the transaction in use on every call, because the same
                // command object is reused across records. Slots 0 to 7 are filled by index, so
                // their order must match the order in which the command's parameters were created.
                fCOM_U.Transaction = dbTA;               
                ((IDataParameter)fCOM_U.Parameters[0]).Value = DpRawAlarm.Ds_Id;
                ((IDataParameter)fCOM_U.Parameters[1]).Value = DpRawAlarm.Alarm_Id;
                ((IDataParameter)fCOM_U.Parameters[2]).Value = DpRawAlarm.Ref_Id;
                ((IDataParameter)fCOM_U.Parameters[3]).Value = DpRawAlarm.Alarm_Timestamp;
                ((IDataParameter)fCOM_U.Parameters[4]).Value = DpRawAlarm.Alarm_Text;
                ((IDataParameter)fCOM_U.Parameters[5]).Value = DpRawAlarm.Alarm_Status;
                ((IDataParameter)fCOM_U.Parameters[6]).Value = DpRawAlarm.User_Quit;
                ((IDataParameter)fCOM_U.Parameters[7]).Value = DpRawAlarm.SysId;
                                
                // The affected row count is not checked, so an update that matches no row still
                // counts as success.
                fCOM_U.ExecuteNonQuery();

                if (TRANSAKTIONS_ARE_INTERN)
                    dbTA.Commit();

                return null;
            }
            catch (System.Exception ex)
            {
                if (TRANSAKTIONS_ARE_INTERN)
                {
                    // A failing rollback is swallowed so that the original exception, not the
                    // rollback error, is returned to the caller.
                    try
                    {
                        dbTA.Rollback();
                    }
                    catch { }
                }
                return ex;
            }
        }
        
        /// <summary>
        /// Writes one raw alarm with already prepared insert and update commands. ImportMode
        /// chooses between insert, update, or insert with a fallback to update.
        /// </summary>
        private System.Exception Write_RawAlarm_Prepared(RAW_Alarm DpRawAlarm, IDbCommand fCOM_I, IDbCommand fCOM_U, DBImportMode ImportMode, IDbTransaction dbTA = null)
        {
            bool TRANSAKTIONS_ARE_INTERN = dbTA == null;
            try
            {
                // Opening the transaction has its own try block, so a connection failure is
                // returned before either command is touched.
                if (dbTA == null)
                    dbTA = this.dbCONRAW.BeginTransaction();
            }
            catch(System.Exception ex)
            { 
                return ex;
            }

            System.Exception E = null;
            // An ImportMode outside the three cases below leaves E null, so nothing is written and
            // an internal transaction is committed empty.
            switch (ImportMode)
            {
                case DBImportMode.Insert_or_UpdateWhenExists:
                    {
                        E = this.Insert_RawAlarm_Prepared(DpRawAlarm, fCOM_I, dbTA);
                        // Only a DbException that DBF classifies as a primary key violation
                        // switches to the update. Any other insert error, or an error from the
                        // update itself, is returned unchanged. Example: inserting an alarm whose
                        // key row already exists fails, and then fCOM_U overwrites that row.
                        if (E != null && E is DbException)
                        {
                            if (DBF.IsPrimaryKeyViolation((DbException)E))
                                E = this.Update_RawAlarm_Prepared(DpRawAlarm, fCOM_U, dbTA);
                        }
                        break;
                    }
                case DBImportMode.Insert_Only:
                    {
                        E = this.Insert_RawAlarm_Prepared(DpRawAlarm, fCOM_I, dbTA);
                        break;
                    }
                case DBImportMode.Update_Only:
                    {
                        E = this.Update_RawAlarm_Prepared(DpRawAlarm, fCOM_U, dbTA);
                        break;
                    }
            }
            // Only a transaction opened here is committed; on success a passed-in transaction
            // stays open for the caller.
            if (E == null)
            {
                if (TRANSAKTIONS_ARE_INTERN)
                    dbTA.Commit();
            }
            else
            {
                try
                {
                    dbTA.Rollback();
                }
                catch
                {
                }
            }
            return E;
        }

        /// <summary>
        /// Writes a whole list of raw alarms in one transaction with one pair of prepared commands,
        /// stopping at the first failing record.
        /// </summary>
        private System.Exception Write_RawAlarms(List<RAW_Alarm> RawAlarms, DBImportMode ImportMode, IDbTransaction dbTA = null)
        {
            bool TRANSAKTIONS_ARE_INTERN = dbTA == null;
            try
            {
                if (dbTA == null)
                    dbTA = this.dbCONRAW.BeginTransaction();
            }
            catch (System.Exception ex)
            {
                return ex;
            }

            System.Exception E = null;
            try
            {
                IDbCommand fCOM_I;
                IDbCommand fCOM_U;
                // The insert and update commands are created once per batch on the batch
                // transaction and reused for every alarm. If preparing them fails, nothing is
                // written and the non-null E makes the finally block roll back.
                E = Prepare_InsertUpdateRawAlarm(dbTA, out fCOM_I, out fCOM_U);
                if (E != null)
                    return E;
                foreach (RAW_Alarm D in RawAlarms)
                {
                    // Ref_Id is folded into 0..32767 and written back into the caller's object, so
                    // the stored value fits the non-negative range of a signed 16-bit integer.
                    // Example: 40000 becomes 7232, 32768 becomes 0, and 100 stays 100.
                    D.Ref_Id = (ushort)(D.Ref_Id % 32768);
                    // Passing dbTA means the per-record call neither opens nor commits a
                    // transaction of its own.
                    E = this.Write_RawAlarm_Prepared(D, fCOM_I, fCOM_U, ImportMode, dbTA);
                    if (E != null)
                    {
                        // The first failure ends the loop, and its message and the record's CSV
                        // form are traced. Rows already written in this batch are undone when the
                        // finally block rolls back an internal transaction.
                        System.Diagnostics.Trace.WriteLine(string.Format("Exception {0} in Write_RawAlarms aufgetreten!\n{1} ", E.Message, D.toCSVstring()));
                        return E;
                    }
                }
                // E is null here, including for an empty list, in which case an internal
                // transaction is committed with no rows.
                return E;
            }
            finally
            {
                // The finally block handles every return path above and chooses commit or rollback
                // from E. It never ends a transaction that was passed in.
                if (E == null)
                {
                    if (TRANSAKTIONS_ARE_INTERN)
                        dbTA.Commit();
                }
                else
                {
                    if (TRANSAKTIONS_ARE_INTERN)
                    {
                        try
                        {
                            dbTA.Rollback();
                        }
                        catch
                        {
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Public entry point; passing null makes the private overload open, commit or roll back
        /// its own transaction on dbCONRAW.
        /// </summary>
        public System.Exception Write_RawAlarms(List<RAW_Alarm> RawAlarms, DBImportMode ImportMode)
        {
            return Write_RawAlarms(RawAlarms, ImportMode, null);
        }

        /// <summary>
        /// Der angegebene Alarm wird als quittiert vermerkt.
        /// </summary>
        public System.Exception Quit_Alarm(UInt16 DsId, UInt32 AlarmId, string UserQuit)
        {            
            // Records an acknowledgement by inserting a new raw alarm row rather than changing an
            // existing one. It then keeps the control value for the oldest unimported
            // acknowledgement current, which CheckForQuittedAlarmsInRawTableAndUpdatePrepTables
            // later passes to Read_RawAlarmsQuits.
            System.Exception E = null;

            // Hole die letzten Stati der Alarme. //////////////////////////////////////////
            SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status> AlarmStatusList = null;
            // The current status list supplies the alarm's text and system id. An alarm missing
            // from it is rejected with AlarmNotFoundInDBException before anything is written.
            E = Read_PrepAlarmStatusList(0, ref AlarmStatusList);
            if (E != null)
                return E;

            PrepAlarmStatus_Key K = new PrepAlarmStatus_Key(DsId, AlarmId);
            if (!AlarmStatusList.ContainsKey(K))
                return new AlarmNotFoundInDBException(string.Format("Der Alarm [DS{0:000}, AL{1:0000000}] existiert nicht in der DB!", DsId, AlarmId));
            PREP_Alarm_Status AlS = AlarmStatusList[K];

            List<RAW_Alarm> RawAlarms = new List<RAW_Alarm>();
            // The new row copies Alarm_Text and Sys_Id from the last known status, takes the
            // current UTC time as its timestamp, uses Ref_Id 0 and stores the acknowledging user
            // in User_Quit.
            RAW_Alarm R = new RAW_Alarm()
            {
                Ds_Id = DsId,
                Alarm_Id = AlarmId,
                Alarm_Status = 2,
                Alarm_Text = AlS.Alarm_Text,
                Alarm_Timestamp = DateTime.UtcNow,
                Ref_Id = 0,
                SysId = AlS.Sys_Id,
                User_Quit = UserQuit,
            };
            RawAlarms.Add(R);

            // The insert and the control-value write share one transaction on dbCONRAW, so either
            // both persist or neither does.
            IDbTransaction dbTA = null;
            try
            {
                dbTA = this.dbCONRAW.BeginTransaction();
            }
            catch (System.Exception ex)
            {
                return ex;
            }
            try
            {
                DateTime Oldest_QuitTimeStamp_Which_Is_Not_Imported;
                object Obj;
                E = Read_RawControl_Value(KEY_Oldest_QuitTimeStamp_Which_Is_Not_Imported, out Obj, dbTA);
                // If reading the control value fails or no value exists, the new row's timestamp
                // is used instead. That makes the comparison below true, so the control value gets
                // created.
                if (E == null && Obj != null)
                    Oldest_QuitTimeStamp_Which_Is_Not_Imported = (DateTime)Obj;
                else
                    Oldest_QuitTimeStamp_Which_Is_Not_Imported = R.Alarm_Timestamp;

                // With Insert_Only an insert error is returned directly, with no fallback to
                // update.
                E = Write_RawAlarms(RawAlarms, DBImportMode.Insert_Only, dbTA);
                if (E != null)
                    return E;

                // The control value only ever moves back in time. Example: stored 08:00 and new
                // quit 09:00 keeps 08:00, which still covers the 09:00 row. After the import has
                // reset it to DateTime.MaxValue, any new quit is earlier and replaces it.
                if (R.Alarm_Timestamp <= Oldest_QuitTimeStamp_Which_Is_Not_Imported)
                {
                    E = Write_RawControl_Value(KEY_Oldest_QuitTimeStamp_Which_Is_Not_Imported, R.Alarm_Timestamp, DBImportMode.Insert_or_UpdateWhenExists, dbTA);
                    if (E != null)
                        return E;
                }
            }
            finally
            {
                // Once the transaction is open, every exit ends it: a commit when E is null,
                // otherwise a rollback whose own errors are ignored.
                if (E == null)
                    dbTA.Commit();
                else
                {
                    try
                    {
                        dbTA.Rollback();
                    }
                    catch
                    {
                    }
                }
            }
            return E;
        }

        /// <summary>
        /// Holt Quittierungen aus der RAW-Alarmtabelle und schreibt sie in die Tabelle PREP_ALARM_HISTORY.
        /// Zusätzlich werden in der AlarmStatusList die entsprechenden Einträge als quittiert vermerkt.
        /// </summary>
        public System.Exception CheckForQuittedAlarmsInRawTableAndUpdatePrepTables(ref SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status> AlarmStatusList)
        {
            // Works on two sides. The prepared tables are written in a transaction on dbCONPREP,
            // while the control value is read and reset on the raw side outside that transaction.
            // Besides being persisted, the caller's AlarmStatusList is also changed in memory.
            IDbTransaction dbTA = null;
            try
            {
                dbTA = this.dbCONPREP.BeginTransaction();
            }
            catch (System.Exception ex)
            {
                return ex;
            }
            System.Exception E = null;
            try
            {
                DateTime Oldest_QuitTimeStamp_Which_Is_Not_Imported;
                object Obj;
                // A read error aborts the method before anything is written; the finally block
                // then rolls back the still empty transaction.
                E = Read_RawControl_Value(KEY_Oldest_QuitTimeStamp_Which_Is_Not_Imported, out Obj);
                if (E != null)
                    return E;
                // A missing or non-DateTime value is treated like DateTime.MaxValue, meaning no
                // acknowledgement is pending. The method then returns null and the finally block
                // commits the empty transaction.
                if (Obj is DateTime)
                    Oldest_QuitTimeStamp_Which_Is_Not_Imported = (DateTime)Obj;
                else
                    Oldest_QuitTimeStamp_Which_Is_Not_Imported = DateTime.MaxValue;
                if (DataPreparerTools.DateTimeIsEqual(Oldest_QuitTimeStamp_Which_Is_Not_Imported, DateTime.MaxValue))
                    return null;


                List<RAW_Alarm> RawAlarmsQuit_s;
                List<PREP_Alarm> PrepAlarmsQuit_s = new List<PREP_Alarm>();

                // Alle quittierten Alarme einlesen
                E = Read_RawAlarmsQuits(Oldest_QuitTimeStamp_Which_Is_Not_Imported, out RawAlarmsQuit_s, null);
                if (E != null)
                    return E;
                // Each raw acknowledgement row is turned into a PREP_Alarm through its
                // constructor. The collected list is then written with Insert_or_UpdateWhenExists
                // inside the prepared-side transaction.
                foreach (RAW_Alarm A in RawAlarmsQuit_s)
                {
                    PREP_Alarm BA = new PREP_Alarm(A);
                    PrepAlarmsQuit_s.Add(BA);
                }

                // Die gesammelten Quittungen in die Datenbank schreiben:
                E = Write_PrepAlarms(PrepAlarmsQuit_s, DBImportMode.Insert_or_UpdateWhenExists, dbTA);
                if (E != null)
                    return E;

                foreach (PREP_Alarm BA in PrepAlarmsQuit_s)
                {
                    // Wird ein Alarm quittiert, dann wird der Status in der PREP_ALARM_STATUS - Tabelle geändert. 
                    PrepAlarmStatus_Key K = new PrepAlarmStatus_Key(BA.Ds_Id, BA.Alarm_Id);
                    // A matching entry receives the acknowledgement's timestamp and user, and
                    // StatusIsUpToDate is set to false. The whole list is then persisted with
                    // Update_Only. Acknowledgements for alarms missing from the list are only
                    // traced and do not fail the import.
                    if (AlarmStatusList.ContainsKey(K))
                    {
                        AlarmStatusList[K].Timestamp_Quit = BA.Alarm_Timestamp;
                        AlarmStatusList[K].User_Quit = BA.User_Quit;
                        AlarmStatusList[K].StatusIsUpToDate = false;

                        System.Diagnostics.Trace.WriteLine("Alarm quittiert: " + AlarmStatusList[K].ToString());
                    }
                    else
                    {
                        // KEIN PROBLEM: Es kann nämlich sein, daß auf der Remotestation bereits Alarme liegen, welche hier im live-lauf gar
                        // nie dabei waren. Es ging ja da kein Verbindung. Auf jeden Fall soll es hier dann gehen, daß auch der Quittiervorgang nicht 
                        // Interessiert.

                        System.Diagnostics.Trace.WriteLine(string.Format("Der Alarm {0} ist in der Tabelle PREP_ALARM_STATUS nicht vorhanden!", K));
                    }
                }

                // Geänderte Daten in der PREP_ALARM_STATUS - Tabelle persistent speichern
                E = Write_PrepAlarmStatusList(AlarmStatusList, DBImportMode.Update_Only, true, dbTA);
                if (E != null)
                    return E;

                // Resetting the control value to MaxValue marks every pending acknowledgement as
                // imported. The next call then returns early until Quit_Alarm records a new quit.
                // The control value lives in RAW_EMIS, so it is reset only once the prepared tables
                // are committed: a failed commit leaves the acknowledgements pending.
                dbTA.Commit();
                // Clearing dbTA keeps the finally block from committing or rolling back a
                // transaction that is already committed. If the reset below fails, its exception
                // is returned while the prepared data stays stored.
                dbTA = null;
                E = Write_RawControl_Value(KEY_Oldest_QuitTimeStamp_Which_Is_Not_Imported, DateTime.MaxValue, DBImportMode.Update_Only);
                return E;
            }
            finally
            {
                // The null-conditional calls cover the case where dbTA was cleared after the
                // explicit commit.
                if (E == null)
                    dbTA?.Commit();
                else
                {
                    try
                    {
                        dbTA?.Rollback();
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Liest Prepared Alarms für eine Zeitspanne
        /// </summary>
        /// <param name="Tmin">Start des Zeitraumes</param>
        /// <param name="Tmax">Ende des Zeitraumes</param>
        System.Exception Read_PrepAlarms(UInt32 DSId, DateTime Tmin, DateTime Tmax, out List<PREP_Alarm> PrepAlarms, IDbTransaction dbTA = null)
        {
            // Earlier lower bounds, such as DateTime.MinValue, are raised to this fixed bound,
            // which the SQL DateTime parameter can hold. Tmax is passed through unchanged.
            if (Tmin < new DateTime(1980, 1, 1))
                Tmin = new DateTime(1980, 1, 1);

            // With no dbTA, a transaction on dbCONPREP is opened and ended here. Otherwise the
            // caller's transaction is used and left open.
            bool TRANSAKTIONS_ARE_INTERN = dbTA == null;
            try
            {
                if (dbTA == null)
                    dbTA = this.dbCONPREP.BeginTransaction();
            }
            catch (System.Exception ex)
            {
                PrepAlarms = null;
                return ex;
            }

            PrepAlarms = new List<PREP_Alarm>();

            try
            {
                string sql;
                // DSId 0 drops the data-set filter, so alarms of every data set are returned. Both
                // time bounds are inclusive.
                if(DSId != 0)
                    sql = "SELECT * FROM PREP_ALARM_HISTORY WHERE DS_ID=@dsid AND ALARM_TIMESTAMP>=@tmin AND ALARM_TIMESTAMP<=@tmax";
                else
                    sql = "SELECT * FROM PREP_ALARM_HISTORY WHERE ALARM_TIMESTAMP>=@tmin AND ALARM_TIMESTAMP<=@tmax";
                IDbCommand Com = this.DBF.Create_DbCommand(sql, this.dbCONPREP, dbTA);
                Com.Parameters.Add(this.DBF.Create_DbParameter("@dsid", SqlDbType.Int, DSId));
                Com.Parameters.Add(this.DBF.Create_DbParameter("@tmin", SqlDbType.DateTime, Tmin));
                Com.Parameters.Add(this.DBF.Create_DbParameter("@tmax", SqlDbType.DateTime, Tmax));

                // Columns are read by ordinal from SELECT *. The mapping therefore depends on the
                // table's column order matching the column list of the INSERT in
                // Prepare_InsertUpdatePrepAlarm.
                using (DbDataReader r = (DbDataReader)Com.ExecuteReader())
                {
                    while (r.Read())
                    {
                        PREP_Alarm D = new PREP_Alarm(null);
                        D.Ds_Id = (UInt16)r.GetInt16(0);
                        D.Alarm_Id = (UInt32)r.GetInt32(1);
                        D.Ref_Id = (UInt16)r.GetInt16(2);
                        D.Alarm_Timestamp = r.GetDateTime(3);
                        D.Gr_Id = (UInt16)r.GetInt16(4);
                        D.Dp_Id = (UInt16)r.GetInt32(5);
                        // Text columns are trimmed, which removes the trailing padding of
                        // fixed-width Char values.
                        D.Alarm_Text = r.GetString(6).Trim();
                        // The status passes through byte, which keeps only its low 8 bits: 5 stays
                        // 5, while 258 becomes 2.
                        D.Alarm_Status = (UInt16)(byte)r.GetInt16(7);
                        D.User_Quit = r.GetString(8).Trim();
                        PrepAlarms.Add(D);
                    }
                }

                if (TRANSAKTIONS_ARE_INTERN)
                    dbTA.Commit();

                return null;
            }
            catch (System.Exception ex)
            {
                // On failure the out list is null, never a partly filled list.
                PrepAlarms = null;

                if (TRANSAKTIONS_ARE_INTERN)
                {
                    try
                    {
                        dbTA.Rollback();
                    }
                    catch { }
                }
                return ex;
            }
        }
        /// <summary>
        /// Public overload; passing null makes the private method manage its own transaction.
        /// </summary>
        public System.Exception Read_PrepAlarms(UInt32 DsId, DateTime Tmin, DateTime Tmax, out List<PREP_Alarm> Alarms)
        {
            return Read_PrepAlarms(DsId, Tmin, Tmax, out Alarms, null);
        }

        /// <summary>
        /// Ließt den jüngsten Alarm des angegebenen Datenstandes.
        /// </summary>
        /// <param name="DSId"> Id des abzufragenden Datenstandes</param>
        /// <returns>Null bei Erfolg, sonst die aufgetretene Exception (auch wenn es keinen Alarm des Datenstandes gibt).</returns>
        System.Exception Read_LastPrepAlarm(UInt32 DSId, out PREP_Alarm LastPrepAlarm, IDbTransaction dbTA)
        {
            LastPrepAlarm = null;
            bool TRANSAKTIONS_ARE_INTERN = dbTA == null;
            try
            {
                if(dbTA == null)
                    dbTA = this.dbCONPREP.BeginTransaction();

                // The subquery finds the latest ALARM_TIMESTAMP of the data set. If several rows
                // share that timestamp, the loop keeps the last row the reader returns.
                string sql1 = string.Format("Select * from {0} where DS_ID=@DsId AND ALARM_TIMESTAMP=(select max(ALARM_TIMESTAMP) from {0} where DS_ID=@DsId)", "PREP_ALARM_HISTORY");
                IDbCommand Com = this.DBF.Create_DbCommand(sql1, this.dbCONPREP, dbTA);
                Com.Parameters.Add(this.DBF.Create_DbParameter("@DsId", SqlDbType.Int, DSId));
                using (DbDataReader r = (DbDataReader)Com.ExecuteReader())
                {
                    while (r.Read())
                    {
                        LastPrepAlarm = new PREP_Alarm(null);
                        LastPrepAlarm.Ds_Id = (UInt16)r.GetInt16(0);
                        LastPrepAlarm.Alarm_Id = (UInt32)r.GetInt32(1);
                        LastPrepAlarm.Ref_Id = (UInt16)r.GetInt16(2);
                        LastPrepAlarm.Alarm_Timestamp = r.GetDateTime(3);
                        LastPrepAlarm.Gr_Id = (UInt16)r.GetInt16(4);
                        LastPrepAlarm.Dp_Id = (UInt16)r.GetInt32(5);
                        LastPrepAlarm.Alarm_Text = r.GetString(6).Trim();
                        LastPrepAlarm.Alarm_Status = (UInt16)(byte)r.GetInt16(7);
                        LastPrepAlarm.User_Quit = r.GetString(8).Trim();
                    }
                }

                // The transaction ends before the empty check, so a read that finds nothing still
                // commits cleanly.
                if (TRANSAKTIONS_ARE_INTERN)
                    dbTA.Commit();

                // No row, or a row whose Ds_Id is 0, yields
                // NoDataWithThisDsIdIn_PREP_ALARM_TableFoundException. The caller therefore cannot
                // tell an empty data set from a read error without checking the exception type.
                if (LastPrepAlarm == null || LastPrepAlarm.Ds_Id == 0)
                    return new NoDataWithThisDsIdIn_PREP_ALARM_TableFoundException(string.Format(DataAccess_Database.Properties.Resources.ErrMsgAlarmNotFoundWhenSearchForLastAlarm, DSId));

                return null;
            }
            catch (System.Exception ex)
            {
                LastPrepAlarm = null;

                if (TRANSAKTIONS_ARE_INTERN)
                {
                    try
                    {
                        dbTA.Rollback();
                    }
                    catch { }
                }
                return ex;
            }
        }
        /// <summary>
        /// Public overload without a transaction parameter.
        /// </summary>
        public System.Exception Read_LastPrepAlarm(UInt32 DSId, out PREP_Alarm LastPrepAlarm)
        {
            return Read_LastPrepAlarm(DSId, out LastPrepAlarm, null);
        }

        /// <summary>
        /// Ließt den ersten Alarm des angegebenen Datenstandes.
        /// </summary>
        /// <param name="DSId"> Id des abzufragenden Datenstandes</param>
        /// <returns>Null bei Erfolg, sonst die aufgetretene Exception (auch wenn es keinen Alarm des Datenstandes gibt).</returns>
        System.Exception Read_FirstPrepAlarm(UInt32 DSId, out PREP_Alarm FirstPrepAlarm, IDbTransaction dbTA)
        {
            FirstPrepAlarm = null;
            bool TRANSAKTIONS_ARE_INTERN = dbTA == null;
            try
            {
                if(dbTA == null)
                    dbTA = this.dbCONPREP.BeginTransaction();

                // Same as Read_LastPrepAlarm but with min instead of max, so it returns the
                // earliest alarm of the data set. It reports a missing alarm with the same
                // exception type and the same resource message.
                string sql1 = string.Format("Select * from {0} where DS_ID=@DsId AND ALARM_TIMESTAMP=(select min(ALARM_TIMESTAMP) from {0} where DS_ID=@DsId)", "PREP_ALARM_HISTORY");
                IDbCommand Com = this.DBF.Create_DbCommand(sql1, this.dbCONPREP, dbTA);
                Com.Parameters.Add(this.DBF.Create_DbParameter("@DsId", SqlDbType.Int, DSId));
                using (DbDataReader r = (DbDataReader)Com.ExecuteReader())
                {
                    while (r.Read())
                    {
                        FirstPrepAlarm = new PREP_Alarm(null);
                        FirstPrepAlarm.Ds_Id = (UInt16)r.GetInt16(0);
                        FirstPrepAlarm.Alarm_Id = (UInt32)r.GetInt32(1);
                        FirstPrepAlarm.Ref_Id = (UInt16)r.GetInt16(2);
                        FirstPrepAlarm.Alarm_Timestamp = r.GetDateTime(3);
                        FirstPrepAlarm.Gr_Id = (UInt16)r.GetInt16(4);
                        FirstPrepAlarm.Dp_Id = (UInt16)r.GetInt32(5);
                        FirstPrepAlarm.Alarm_Text = r.GetString(6).Trim();
                        FirstPrepAlarm.Alarm_Status = (UInt16)(byte)r.GetInt16(7);
                        FirstPrepAlarm.User_Quit = r.GetString(8).Trim();
                    }
                }

                if (TRANSAKTIONS_ARE_INTERN)
                    dbTA.Commit();

                if (FirstPrepAlarm == null || FirstPrepAlarm.Ds_Id == 0)
                    return new NoDataWithThisDsIdIn_PREP_ALARM_TableFoundException(string.Format(DataAccess_Database.Properties.Resources.ErrMsgAlarmNotFoundWhenSearchForLastAlarm, DSId));
                return null;
            }
            catch (System.Exception ex)
            {
                FirstPrepAlarm = null;

                if (TRANSAKTIONS_ARE_INTERN)
                {
                    try
                    {
                        dbTA.Rollback();
                    }
                    catch { }

                }
                return ex;
            }

        }
        /// <summary>
        /// Ließt das Datum von der letzten Table Reset All Alarm Message.
        /// </summary>
        /// <param name="DsId"> Id des abzufragenden Datenstandes</param>
        /// <returns>Falls es den letzten Table Reset All Alarm gibt der Zeitpunkt des letzten Reset All Alarm des Datenstandes. Null falls es den Datenstand nicht gibt.</returns>
        System.Exception Read_LastResetAllAlarmsEntry(UInt16 DsId, out PREP_Alarm PrepAlarm, IDbTransaction dbTA)
        {
            PrepAlarm = null;
            bool TRANSAKTIONS_ARE_INTERN = dbTA == null;
            try
            {
                if(dbTA == null)
                    dbTA = this.dbCONPREP.BeginTransaction();

                // Finds the newest row of the data set whose text equals the fixed reset text; the
                // subquery and the outer query apply the same two filters.
                string sql1 = string.Format("Select * from {0} where DS_ID=@DsId AND ALARM_TEXT=@AlarmText AND ALARM_TIMESTAMP=(select max(ALARM_TIMESTAMP) from {0} where DS_ID=@DsId AND ALARM_TEXT=@AlarmText)", "PREP_ALARM_HISTORY");
                IDbCommand Com = this.DBF.Create_DbCommand(sql1, this.dbCONPREP, dbTA);
                Com.Parameters.Add(this.DBF.Create_DbParameter("@DsId", SqlDbType.Int, DsId));
                // The text is passed as a Char parameter and compared with ALARM_TEXT by the
                // database.
                Com.Parameters.Add(this.DBF.Create_DbParameter("@AlarmText", SqlDbType.Char, ("Reset all alarms")));
                using (DbDataReader r = (DbDataReader)Com.ExecuteReader())
                {
                    while (r.Read())
                    {
                        PrepAlarm = new PREP_Alarm(null);
                        PrepAlarm.Ds_Id = (UInt16)r.GetInt16(0);
                        PrepAlarm.Alarm_Id = (UInt32)r.GetInt32(1);
                        PrepAlarm.Ref_Id = (UInt16)r.GetInt16(2);
                        PrepAlarm.Alarm_Timestamp = r.GetDateTime(3);
                        PrepAlarm.Gr_Id = (UInt16)r.GetInt16(4);
                        PrepAlarm.Dp_Id = (UInt16)r.GetInt32(5);
                        PrepAlarm.Alarm_Text = r.GetString(6).Trim();
                        PrepAlarm.Alarm_Status = (UInt16)(byte)r.GetInt16(7);
                        PrepAlarm.User_Quit = r.GetString(8).Trim();
                    }
                }

                if (TRANSAKTIONS_ARE_INTERN)
                    dbTA.Commit();

                // Unlike the first and last readers, finding no row is not an error here:
                // PrepAlarm stays null and null is returned. ReadLastResetAllAlarmsEntries relies
                // on that to fall back.
                return null;
            }
            catch (System.Exception ex)
            {
                PrepAlarm = null;

                if (TRANSAKTIONS_ARE_INTERN)
                {
                    try
                    {
                        dbTA.Rollback();
                    }
                    catch { }
                }
                return ex;
            }
        }

        /// <summary>
        /// Collects, for each data set that passes the FTools compatibility check on its TypeNo,
        /// the most recent reset entry or else the earliest alarm. Results are keyed by DsId
        /// narrowed to UInt16.
        /// </summary>
        public System.Exception ReadLastResetAllAlarmsEntries(out SortedList<UInt16, PREP_Alarm> LastResetAllAlarmsOfDS)
        {
            // The list is created before any read, so the out parameter is non-null on every
            // return, and partly filled if a later read fails.
            LastResetAllAlarmsOfDS = new SortedList<UInt16, PREP_Alarm>();
            SortedList<UInt32, DS_Description> DsDescriptions;

            // Passing 0 reads the data-set descriptions that the loop iterates; a read error ends
            // the method with an empty list.
            System.Exception E = Read_DsDescriptions(0, out DsDescriptions);
            if (E != null)
                return E;

            foreach (DS_Description Des in DsDescriptions.Values)
            {
                if (!FTools.isEMIS1500_Compatible((UInt16)Des.TypeNo))
                    continue;
                PREP_Alarm PrepAlarm;
                // Each lookup runs in its own transaction because null is passed. A read error for
                // one data set stops the loop and returns that error.
                E = Read_LastResetAllAlarmsEntry((UInt16)Des.DsId, out PrepAlarm, null);
                if (E != null)
                    return E;
                if (PrepAlarm == null)  // Falls es gar kein ResetAllAlarm- Eintrag gibt, dann suche den ersten (Inbetriebnahme !)
                {
                    E = Read_FirstPrepAlarm(Des.DsId, out PrepAlarm, null);
                }
                LastResetAllAlarmsOfDS.Add((UInt16)Des.DsId, PrepAlarm);
            }
            return null;
        }

        /// <summary>
        /// Builds the insert and update commands for PREP_ALARM_HISTORY on dbCONPREP within dbTA.
        /// Insert_PrepAlarm_Prepared and Update_PrepAlarm_Prepared fill parameters by index, so the
        /// nine parameters must stay in this order: DsId, AlarmId, RefId, timestamp, GrId, DpId,
        /// AlarmText, AlarmStatus, UserQuit.
        /// </summary>
        System.Exception Prepare_InsertUpdatePrepAlarm(IDbTransaction dbTA, out IDbCommand fCOM_I, out IDbCommand fCOM_U)
        {
            try
            {
                string sql = "INSERT INTO PREP_ALARM_HISTORY (DS_ID, ALARM_ID, REF_ID, ALARM_TIMESTAMP,GR_ID, DP_ID, ALARM_TEXT, ALARM_STATUS, USER_QUIT) VALUES (@DsId, @AlarmId, @RefId, @AlarmTimeStamp, @GrId, @DpId, @AlarmText, @AlarmStatus, @UserQuit)";
                fCOM_I = this.DBF.Create_DbCommand(sql, this.dbCONPREP, dbTA);
                fCOM_I.Prepare();
                fCOM_I.Parameters.Add(this.DBF.Create_DbParameter("@DsId", SqlDbType.SmallInt));
                fCOM_I.Parameters.Add(this.DBF.Create_DbParameter("@AlarmId", SqlDbType.Int));
                fCOM_I.Parameters.Add(this.DBF.Create_DbParameter("@RefId", SqlDbType.SmallInt));
                fCOM_I.Parameters.Add(this.DBF.Create_DbParameter("@AlarmTimeStamp", SqlDbType.DateTime));
                fCOM_I.Parameters.Add(this.DBF.Create_DbParameter("@GrId", SqlDbType.SmallInt));
                fCOM_I.Parameters.Add(this.DBF.Create_DbParameter("@DpId", SqlDbType.Int));
                fCOM_I.Parameters.Add(this.DBF.Create_DbParameter("@AlarmText", SqlDbType.Char));
                fCOM_I.Parameters.Add(this.DBF.Create_DbParameter("@AlarmStatus", SqlDbType.SmallInt));
                fCOM_I.Parameters.Add(this.DBF.Create_DbParameter("@UserQuit", SqlDbType.Char));
                
                // Rewrites all nine columns of the row matched on DS_ID, ALARM_ID, REF_ID and
                // ALARM_TIMESTAMP. The key columns are set from the same parameters they are
                // matched on, so in effect only the other columns change.
                sql = "UPDATE PREP_ALARM_HISTORY SET DS_ID=@dsId, ALARM_ID=@AlarmId, REF_ID=@RefId, ALARM_TIMESTAMP=@AlarmTimestamp, ALARM_TEXT=@AlarmText, GR_ID=@GrId, DP_ID=@DpId, ALARM_STATUS=@AlarmStatus, USER_QUIT=@UserQuit WHERE DS_ID=@DsId AND ALARM_ID=@AlarmId AND REF_ID=@RefId AND ALARM_TIMESTAMP=@AlarmTimestamp";
                fCOM_U = this.DBF.Create_DbCommand(sql, this.dbCONPREP, dbTA);
                fCOM_U.Prepare();
                fCOM_U.Parameters.Add(this.DBF.Create_DbParameter("@DsId", SqlDbType.SmallInt));
                fCOM_U.Parameters.Add(this.DBF.Create_DbParameter("@AlarmId", SqlDbType.Int));
                fCOM_U.Parameters.Add(this.DBF.Create_DbParameter("@RefId", SqlDbType.SmallInt));
                fCOM_U.Parameters.Add(this.DBF.Create_DbParameter("@AlarmTimestamp", SqlDbType.DateTime));
                fCOM_U.Parameters.Add(this.DBF.Create_DbParameter("@GrId", SqlDbType.SmallInt));
                fCOM_U.Parameters.Add(this.DBF.Create_DbParameter("@DpId", SqlDbType.Int));
                fCOM_U.Parameters.Add(this.DBF.Create_DbParameter("@AlarmText", SqlDbType.Char));
                fCOM_U.Parameters.Add(this.DBF.Create_DbParameter("@AlarmStatus", SqlDbType.SmallInt));
                fCOM_U.Parameters.Add(this.DBF.Create_DbParameter("@UserQuit", SqlDbType.Char));
                return null;
            }
            catch (System.Exception ex)
            {
                // On failure both out commands are null, so callers must check the returned
                // exception before using either command.
                fCOM_I = null;
                fCOM_U = null;
                return ex;
            }
        }
        /// <summary>
        /// Prepared-table counterpart of the raw insert: it binds fCOM_I to the transaction in use,
        /// fills the nine slots by position and executes. A transaction opened here on dbCONPREP is
        /// committed or rolled back here; one passed in is left to the caller.
        /// </summary>
        System.Exception Insert_PrepAlarm_Prepared(PREP_Alarm DpPrepAlarm, IDbCommand fCOM_I, IDbTransaction dbTA = null)
        {
            bool TRANSAKTIONS_ARE_INTERN = dbTA == null;
            try
            {
                if (dbTA == null)
                    dbTA = this.dbCONPREP.BeginTransaction();

                fCOM_I.Transaction = dbTA;
                ((IDataParameter)fCOM_I.Parameters[0]).Value = DpPrepAlarm.Ds_Id;
                ((IDataParameter)fCOM_I.Parameters[1]).Value = DpPrepAlarm.Alarm_Id;
                ((IDataParameter)fCOM_I.Parameters[2]).Value = DpPrepAlarm.Ref_Id;
                ((IDataParameter)fCOM_I.Parameters[3]).Value = DpPrepAlarm.Alarm_Timestamp;
                ((IDataParameter)fCOM_I.Parameters[4]).Value = DpPrepAlarm.Gr_Id;
                ((IDataParameter)fCOM_I.Parameters[5]).Value = DpPrepAlarm.Dp_Id;
                ((IDataParameter)fCOM_I.Parameters[6]).Value = DpPrepAlarm.Alarm_Text;
                ((IDataParameter)fCOM_I.Parameters[7]).Value = DpPrepAlarm.Alarm_Status;
                ((IDataParameter)fCOM_I.Parameters[8]).Value = DpPrepAlarm.User_Quit;
                // A failure here, for example a duplicate key, is returned as the exception so
                // that a caller can decide whether to retry with the update command.
                fCOM_I.ExecuteNonQuery();

                if (TRANSAKTIONS_ARE_INTERN)
                    dbTA.Commit();
                return null;
            }
            catch (System.Exception ex)
            {
                if (TRANSAKTIONS_ARE_INTERN)
                {
                    try
                    {
                        dbTA.Rollback();
                    }
                    catch { }
                }
                return ex;
            }
        }
        /// <summary>
        /// Runs the prepared update for one prepared alarm with the same transaction ownership rule
        /// as the insert, filling the parameters by the order set in Prepare_InsertUpdatePrepAlarm.
        /// </summary>
        System.Exception Update_PrepAlarm_Prepared(PREP_Alarm DpPrepAlarm, IDbCommand fCOM_U, IDbTransaction dbTA = null)
        {
            bool TRANSAKTIONS_ARE_INTERN = dbTA == null;
            try
            {
                if (dbTA == null)
                    dbTA = this.dbCONPREP.BeginTransaction();
                
                // The reused command is rebound to the current transaction before its parameters
                // are overwritten for this record.
                fCOM_U.Transaction = dbTA;
                ((IDataParameter)fCOM_U.Parameters[0]).Value = DpPrepAlarm.Ds_Id;
                ((IDataParameter)fCOM_U.Parameters[1]).Value = DpPrepAlarm.Alarm_Id;
                ((IDataParameter)fCOM_U.Parameters[2]).Value = DpPrepAlarm.Ref_Id;
                ((IDataParameter)fCOM_U.Parameters[3]).Value = DpPrepAlarm.Alarm_Timestamp;
                ((IDataParameter)fCOM_U.Parameters[4]).Value = DpPrepAlarm.Gr_Id;
                ((IDataParameter)fCOM_U.Parameters[5]).Value = DpPrepAlarm.Dp_Id;
                ((IDataParameter)fCOM_U.Parameters[6]).Value = DpPrepAlarm.Alarm_Text;
                ((IDataParameter)fCOM_U.Parameters[7]).Value = DpPrepAlarm.Alarm_Status;
                ((IDataParameter)fCOM_U.Parameters[8]).Value = DpPrepAlarm.User_Quit;

                fCOM_U.ExecuteNonQuery();

                if (TRANSAKTIONS_ARE_INTERN)
                    dbTA.Commit();

                return null;
            }
            catch (System.Exception ex)
            {
                // Before the rollback, the exception message and every field of the failing record
                // are written to the trace, so a failed update can be matched to its data.
                System.Diagnostics.Trace.WriteLine(string.Format("Fehler in Update_PrepAlarm_Prepared bei folgendem Datensatz:\n{0}\nAlarm_Id={1}\nAlarm_Status={2}\nAlarm_Text={3}\nAlarm_Timestamp={4}\nDp_Id={5}\nDs_Id={6}\nGr_Id={7}\nRef_Id={8}\nUser_Quit={9}",
                    ex.Message,
                    DpPrepAlarm.Alarm_Id,
                    DpPrepAlarm.Alarm_Status,
                    DpPrepAlarm.Alarm_Text,
                    DpPrepAlarm.Alarm_Timestamp,
                    DpPrepAlarm.Dp_Id,
                    DpPrepAlarm.Ds_Id,
                    DpPrepAlarm.Gr_Id,
                    DpPrepAlarm.Ref_Id,
                    DpPrepAlarm.User_Quit));

                if (TRANSAKTIONS_ARE_INTERN)
                {
                    try
                    {
                        dbTA.Rollback();
                    }
                    catch { }
                }
                return ex;
            }
        }



    }
}
