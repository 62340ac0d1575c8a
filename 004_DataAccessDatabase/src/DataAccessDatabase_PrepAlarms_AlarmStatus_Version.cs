/*
 * Stores prepared alarms and alarm status records through the PREP connection dbCONPREP, reads and
 * deletes status rows per DS_ID, and keeps an alarm counter and a database version as raw control
 * values. The list writers build one parameterised insert command and one update command. They
 * hand each record to a per-record writer that chooses insert, update, or insert-then-update by
 * DBImportMode. The methods that take a transaction share one pattern: with none passed they begin
 * one on dbCONPREP and commit or roll it back themselves, otherwise they work inside the caller's
 * transaction. Failures are reported by returning an Exception, with null meaning success.
 */
using System;
using System.Collections.Generic;
using TalriTra;
using DataPreparerToolsAndDef;
using HDBreader;
using DataAccess_Base;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace DataAccess_Database
{
	public partial class DataAccessDatabase : IFRAKONET_DataAccess
	{
		/// <summary>
		/// Writes one alarm with already prepared commands inside a transaction, begun here on
		/// dbCONPREP when none is passed; the flag records whether this call owns that transaction
		/// and so must commit it.
		/// </summary>
		private Exception Write_PrepAlarm_Prepared(PREP_Alarm DpPrepAlarm, IDbCommand fCOM_I, IDbCommand fCOM_U, DBImportMode ImportMode, IDbTransaction dbTA = null)
		{
			bool transaction_belongsto_calling_function = dbTA == null;
			try {
				// Only beginning the transaction is guarded here; the writes below report their
				// errors as return values instead of throwing.
				if (dbTA == null) dbTA = dbCONPREP.BeginTransaction();
			} catch (Exception e) {
				return e;
			}
			Exception ex = null;

			// Datensatz OHNE Löschsatz für Datenpunkt in DB speichern
			switch (ImportMode) {
				// Tries the insert first; only when it fails with a DbException that
				// DBF.IsPrimaryKeyViolation recognises is the same record written with the update
				// command, so any other insert error is returned unchanged.
				case DBImportMode.Insert_or_UpdateWhenExists:
					ex = Insert_PrepAlarm_Prepared(DpPrepAlarm, fCOM_I, dbTA);
					if (ex != null && ex is DbException) {
						if (DBF.IsPrimaryKeyViolation((DbException)ex))
							ex = Update_PrepAlarm_Prepared(DpPrepAlarm, fCOM_U, dbTA);
					}
					break;
				case DBImportMode.Insert_Only:
					ex = Insert_PrepAlarm_Prepared(DpPrepAlarm, fCOM_I, dbTA);
					break;
				case DBImportMode.Update_Only:
					ex = Update_PrepAlarm_Prepared(DpPrepAlarm, fCOM_U, dbTA);
					break;
				// An unrecognised import mode writes nothing and leaves ex null, so it counts as
				// success.
				default:
					break;
			}

			// Abschluss
			if (ex == null) {
				if (transaction_belongsto_calling_function) dbTA.Commit();
			} else
				try { dbTA.Rollback(); } catch { }

			return ex;
		}
		/// <summary>
		/// Writes all alarms in one transaction, stopping at the first failure, and on success
		/// increments the alarm counter by the number of alarms written.
		/// </summary>
		private Exception Write_PrepAlarms(List<PREP_Alarm> PrepAlarms, DBImportMode ImportMode, IDbTransaction dbTA = null)
		{
			bool transaction_belongsto_calling_function = dbTA == null;
			
			try {
				if (dbTA == null) dbTA = dbCONPREP.BeginTransaction();
			} catch (Exception e) {
				return e;
			}
			
			
			IDbCommand fCOM_I;
			IDbCommand fCOM_U;
			Exception ex = null;
			try {
				// The two commands are built once for this transaction and reused for every alarm;
				// dbTA is passed on so each per-record write runs in the same transaction.
				ex = Prepare_InsertUpdatePrepAlarm(dbTA, out fCOM_I, out fCOM_U);
				if (ex != null) return ex;

				foreach (PREP_Alarm item in PrepAlarms) {
					ex = Write_PrepAlarm_Prepared(item, fCOM_I, fCOM_U, ImportMode, dbTA);
					if (ex != null) return ex;
				}

				// An empty list leaves the counter untouched; for a list of 5 alarms the counter
				// grows by 5.
				if (PrepAlarms.Count > 0)
					ex = IncAlarmCounter(PrepAlarms.Count);
				return ex;
			} finally {
				// The finally block sees ex as set before each return above, so a returned error
				// rolls back and a null result commits, in both cases only when this call began
				// the transaction.
				if (ex == null) {
					if (transaction_belongsto_calling_function) dbTA.Commit();
				} else {
					if (transaction_belongsto_calling_function) {
						try { dbTA.Rollback(); } catch { }
					}
				}
			}
		}
		public Exception Write_PrepAlarms(List<PREP_Alarm> PrepAlarms, DBImportMode ImportMode)
		{
			// Passing null makes the private overload own its transaction.
			return this.Write_PrepAlarms(PrepAlarms, ImportMode, null);
		}
		/// <summary>
		/// Builds the parameterised insert and update commands for PREP_ALARM_STATUS on dbCONPREP
		/// and the given transaction; on failure both out commands are null and the exception is
		/// returned.
		/// </summary>
		private Exception Prepare_InsertUpdatePrepAlarmStatus(IDbTransaction dbTA, out IDbCommand fCOM_I, out IDbCommand fCOM_U)
		{
			try {
				// Insert Command vorbereiten (mit Parametern)
				string sqlCmd = "INSERT INTO " + "PREP_ALARM_STATUS" + " (" +
								"DS_ID" + ", " +
								"ALARM_ID" + ", " +
								"SYS_ID" + ", " +
								"GR_ID" + ", " +
								"DP_ID" + ", " +
								"TIMESTAMP_COMMING" + ", " +
								"TIMESTAMP_GOING" + ", " +
								"TIMESTAMP_QUIT" + ", " +
								"ALARM_TEXT" + ", " +
								"USER_QUIT" + ") " +
								"VALUES (" +
								"@DsId" + ", " +
								"@AlarmId" + ", " +
								"@SysId" + ", " +
								"@GrId" + ", " +
								"@DpId" + ", " +
								"@TimestampComming" + ", " +
								"@TimestampGoing" + ", " +
								"@TimestampQuit" + ", " +
								"@AlarmText" + ", " +
								"@UserQuit" + ")";
				fCOM_I = DBF.Create_DbCommand(sqlCmd, dbCONPREP, dbTA);
				fCOM_I.Prepare();
				// Parameters are added in column order, and the status insert and update writers
				// fill them by index 0 to 9, so this order must stay the same as the value
				// assignments there.
				fCOM_I.Parameters.Add(DBF.Create_DbParameter("@DsId", SqlDbType.SmallInt));
				fCOM_I.Parameters.Add(DBF.Create_DbParameter("@AlarmId", SqlDbType.Int));
				fCOM_I.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int));
				fCOM_I.Parameters.Add(DBF.Create_DbParameter("@GrId", SqlDbType.SmallInt));
				fCOM_I.Parameters.Add(DBF.Create_DbParameter("@DpId", SqlDbType.Int));
				fCOM_I.Parameters.Add(DBF.Create_DbParameter("@TimestampComming", SqlDbType.DateTime));
				fCOM_I.Parameters.Add(DBF.Create_DbParameter("@TimestampGoing", SqlDbType.DateTime));
				fCOM_I.Parameters.Add(DBF.Create_DbParameter("@TimestampQuit", SqlDbType.DateTime));
				fCOM_I.Parameters.Add(DBF.Create_DbParameter("@AlarmText", SqlDbType.Char));
				fCOM_I.Parameters.Add(DBF.Create_DbParameter("@UserQuit", SqlDbType.Char));

				// Update Command vorbereiten (mit Parametern)
				sqlCmd = "UPDATE " + "PREP_ALARM_STATUS" + " SET " +
								"DS_ID=" + "@dsId" + ", " +
								"ALARM_ID=" + "@AlarmId" + ", " +
								"SYS_ID=" + "@SysId" + ", " +
								"GR_ID=" + "@GrId" + ", " +
								"DP_ID=" + "@DpId" + ", " +
								"TIMESTAMP_COMMING=" + "@TimestampComming" + ", " +
								"TIMESTAMP_GOING=" + "@TimestampGoing" + ", " +
								"TIMESTAMP_QUIT=" + "@TimestampQuit" + ", " +
								"ALARM_TEXT=" + "@AlarmText" + ", " +
								"USER_QUIT=" + "@UserQuit" + " " +
								"WHERE " +
								"DS_ID" + "=" + "@DsId" + " AND " +
								"ALARM_ID" + "=" + "@AlarmId";
				// The update finds the row by DS_ID and ALARM_ID and rewrites every column, using
				// the same ten parameters in the same order as the insert.
				fCOM_U = DBF.Create_DbCommand(sqlCmd, dbCONPREP, dbTA);
				fCOM_U.Prepare();
				fCOM_U.Parameters.Add(DBF.Create_DbParameter("@DsId", SqlDbType.SmallInt));
				fCOM_U.Parameters.Add(DBF.Create_DbParameter("@AlarmId", SqlDbType.Int));
				fCOM_U.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int));
				fCOM_U.Parameters.Add(DBF.Create_DbParameter("@GrId", SqlDbType.SmallInt));
				fCOM_U.Parameters.Add(DBF.Create_DbParameter("@DpId", SqlDbType.Int));
				fCOM_U.Parameters.Add(DBF.Create_DbParameter("@TimestampComming", SqlDbType.DateTime));
				fCOM_U.Parameters.Add(DBF.Create_DbParameter("@TimestampGoing", SqlDbType.DateTime));
				fCOM_U.Parameters.Add(DBF.Create_DbParameter("@TimestampQuit", SqlDbType.DateTime));
				fCOM_U.Parameters.Add(DBF.Create_DbParameter("@AlarmText", SqlDbType.Char));
				fCOM_U.Parameters.Add(DBF.Create_DbParameter("@UserQuit", SqlDbType.Char));

			} catch (Exception e) {
				fCOM_I = null;
				fCOM_U = null;
				return e;
			}
			return null;
		}
		/// <summary>
		/// Sets the ten parameters by index from the status record and runs the insert; the command
		/// is attached to the current transaction first so one prepared command can be reused.
		/// </summary>
		private Exception Insert_PrepAlarmStatus_Prepared(PREP_Alarm_Status PrepAlarmStatus, IDbCommand fCOM_I, IDbTransaction dbTA = null)
		{
			bool transaction_belongsto_calling_function = dbTA == null;

			try {
				if (dbTA == null) dbTA = dbCONPREP.BeginTransaction();
				// Providers such as SqlClient refuse to execute a command on a connection with a
				// pending local transaction unless the command carries that transaction.
				fCOM_I.Transaction = dbTA;

				// Werte der Parameter setzen
				((IDataParameter)fCOM_I.Parameters[0]).Value = PrepAlarmStatus.Ds_Id;
				((IDataParameter)fCOM_I.Parameters[1]).Value = PrepAlarmStatus.Alarm_Id;
				((IDataParameter)fCOM_I.Parameters[2]).Value = PrepAlarmStatus.Sys_Id;
				((IDataParameter)fCOM_I.Parameters[3]).Value = PrepAlarmStatus.Gr_Id;
				((IDataParameter)fCOM_I.Parameters[4]).Value = PrepAlarmStatus.Dp_Id;
				((IDataParameter)fCOM_I.Parameters[5]).Value = PrepAlarmStatus.Timestamp_Comming;
				((IDataParameter)fCOM_I.Parameters[6]).Value = PrepAlarmStatus.Timestamp_Going;
				((IDataParameter)fCOM_I.Parameters[7]).Value = PrepAlarmStatus.Timestamp_Quit;
				((IDataParameter)fCOM_I.Parameters[8]).Value = PrepAlarmStatus.Alarm_Text;
				((IDataParameter)fCOM_I.Parameters[9]).Value = PrepAlarmStatus.User_Quit;

				// Datensatz OHNE Löschsatz für Datenpunkt in DB speichern
				fCOM_I.ExecuteNonQuery();

				// Abschluss
				if (transaction_belongsto_calling_function) dbTA.Commit();

			} catch (Exception e) {
				// Only a transaction begun here is rolled back; a caller's transaction is left to
				// the caller, who receives the exception.
				if (transaction_belongsto_calling_function)
					try { dbTA.Rollback(); } catch { }
				return e;
			}
			return null;
		}
		/// <summary>
		/// Same steps as the status insert but with the update command; a record whose keys match
		/// no row updates nothing and still returns null, since the affected row count is not
		/// checked.
		/// </summary>
		private Exception Update_PrepAlarmStatus_Prepared(PREP_Alarm_Status PrepAlarmStatus, IDbCommand fCOM_U, IDbTransaction dbTA = null)
		{
			bool transaction_belongsto_calling_function = dbTA == null;

			try {
				if (dbTA == null) dbTA = dbCONPREP.BeginTransaction();
				fCOM_U.Transaction = dbTA;

				// Werte der Parameter setzen
				((IDataParameter)fCOM_U.Parameters[0]).Value = PrepAlarmStatus.Ds_Id;
				((IDataParameter)fCOM_U.Parameters[1]).Value = PrepAlarmStatus.Alarm_Id;
				((IDataParameter)fCOM_U.Parameters[2]).Value = PrepAlarmStatus.Sys_Id;
				((IDataParameter)fCOM_U.Parameters[3]).Value = PrepAlarmStatus.Gr_Id;
				((IDataParameter)fCOM_U.Parameters[4]).Value = PrepAlarmStatus.Dp_Id;
				((IDataParameter)fCOM_U.Parameters[5]).Value = PrepAlarmStatus.Timestamp_Comming;
				((IDataParameter)fCOM_U.Parameters[6]).Value = PrepAlarmStatus.Timestamp_Going;
				((IDataParameter)fCOM_U.Parameters[7]).Value = PrepAlarmStatus.Timestamp_Quit;
				((IDataParameter)fCOM_U.Parameters[8]).Value = PrepAlarmStatus.Alarm_Text;
				((IDataParameter)fCOM_U.Parameters[9]).Value = PrepAlarmStatus.User_Quit;

				// Datensatz OHNE Löschsatz für Datenpunkt in DB speichern
				fCOM_U.ExecuteNonQuery();

				// Abschluss
				if (transaction_belongsto_calling_function) dbTA.Commit();

			} catch (Exception e) {
				if (transaction_belongsto_calling_function)
					try { dbTA.Rollback(); } catch { }
				return e;
			}
			return null;
		}
		/// <summary>
		/// Per-record dispatcher for alarm status, the counterpart of Write_PrepAlarm_Prepared,
		/// choosing insert, update or insert-then-update by ImportMode inside one transaction.
		/// </summary>
		private Exception Write_PrepAlarmStatus_Prepared(PREP_Alarm_Status PrepAlarmStatus, IDbCommand fCOM_I, IDbCommand fCOM_U, DBImportMode ImportMode, IDbTransaction dbTA = null)
		{
			bool transaction_belongsto_calling_function = dbTA == null;
			try {
				if (dbTA == null) dbTA = dbCONPREP.BeginTransaction();
			} catch (Exception e) {
				return e;
			}
			Exception ex = null;

			// Datensatz OHNE Löschsatz für Datenpunkt in DB speichern
			switch (ImportMode) {
				// A status whose insert is rejected as a primary key violation is written again
				// with the update, which matches the stored row by DS_ID and ALARM_ID and
				// overwrites its other columns.
				case DBImportMode.Insert_or_UpdateWhenExists:
					ex = Insert_PrepAlarmStatus_Prepared(PrepAlarmStatus, fCOM_I, dbTA);
					if (ex != null && ex is DbException) {
						if (DBF.IsPrimaryKeyViolation((DbException)ex))
							ex = Update_PrepAlarmStatus_Prepared(PrepAlarmStatus, fCOM_U, dbTA);
					}
					break;
				case DBImportMode.Insert_Only:
					ex = Insert_PrepAlarmStatus_Prepared(PrepAlarmStatus, fCOM_I, dbTA);
					break;
				case DBImportMode.Update_Only:
					ex = Update_PrepAlarmStatus_Prepared(PrepAlarmStatus, fCOM_U, dbTA);
					break;
				default:
					break;
			}

			// Abschluss
			if (ex == null) {
				if (transaction_belongsto_calling_function) dbTA.Commit();
			} else
				try { dbTA.Rollback(); } catch { }

			return ex;
		}
		/// <summary>
		/// Writes every status in the SortedList's key order in one transaction, stopping at the
		/// first failure; with OnlyWriteWhenNotUpToDate set, entries flagged StatusIsUpToDate are
		/// skipped, and Read_PrepAlarmStatusList sets that flag on every row it loads.
		/// </summary>
		private Exception Write_PrepAlarmStatusList(SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status> PrepAlarmStatusList, DBImportMode ImportMode, bool OnlyWriteWhenNotUpToDate = false, IDbTransaction dbTA = null)
		{
			bool transaction_belongsto_calling_function = dbTA == null;

			try {
				if (dbTA == null) dbTA = dbCONPREP.BeginTransaction();
			} catch (Exception e) {
				return e;
			}

			IDbCommand fCOM_I;
			IDbCommand fCOM_U;
			Exception ex = null;
			try {
				ex = Prepare_InsertUpdatePrepAlarmStatus(dbTA, out fCOM_I, out fCOM_U);
				if (ex != null) return ex;

				foreach (PREP_Alarm_Status item in PrepAlarmStatusList.Values) {
					if (OnlyWriteWhenNotUpToDate && (item.StatusIsUpToDate)) {
						// Datensatz NICHT schreiben, da es sich um den gleichen Eintrag handelt.
						continue;
					}
					ex = Write_PrepAlarmStatus_Prepared(item, fCOM_I, fCOM_U, ImportMode, dbTA);
					if (ex != null) return ex;

				}
				// Reaching here ex is null, because every write succeeded, the list was empty or
				// all entries were skipped; the finally block then commits an owned transaction.
				return ex;
			} finally {
				if (ex == null) {
					if (transaction_belongsto_calling_function) dbTA.Commit();
				} else {
					if (transaction_belongsto_calling_function) {
						try { dbTA.Rollback(); } catch { }
					}
				}
			}
		}
		public Exception Write_PrepAlarmStatusList(SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status> PrepAlarmStatusList, DBImportMode ImportMode, bool OnlyWriteWhenNotUpToDate = false)
		{
			return this.Write_PrepAlarmStatusList(PrepAlarmStatusList, ImportMode, OnlyWriteWhenNotUpToDate, null);
		}
		/// <summary>
		/// Loads alarm status rows into AlarmStatusList, creating the list when it is null and
		/// otherwise adding to what it already holds; a DSId of 0 loads every row, any other value
		/// only the rows with that DS_ID.
		/// </summary>
		private Exception Read_PrepAlarmStatusList(UInt32 DSId, ref SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status> AlarmStatusList, IDbTransaction dbTA = null)
		{
			bool transaction_belongsto_calling_function = dbTA == null;
			try {
				if (dbTA == null) dbTA = dbCONPREP.BeginTransaction();
				if (AlarmStatusList == null)
					AlarmStatusList = new SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status>();

				// Datenpunkte einer Messstelle laden
				string sqlCmd;
				if (DSId != 0)
					sqlCmd = "SELECT * FROM " + "PREP_ALARM_STATUS" + " WHERE DS_ID=" + "@dsid";
				else
					sqlCmd = "SELECT * FROM " + "PREP_ALARM_STATUS";
				IDbCommand fCOM = DBF.Create_DbCommand(sqlCmd, dbCONPREP, dbTA);
				// The parameter is added for both queries, though only the filtered SELECT refers
				// to it.
				fCOM.Parameters.Add(DBF.Create_DbParameter("@dsid", SqlDbType.Int, DSId));
				DbDataReader fRDR = (DbDataReader)fCOM.ExecuteReader();
				using (fRDR) {
					while (fRDR.Read()) {
						// Columns are read by position from SELECT *, so the table's column order
						// must match the insert's column list, from DS_ID first to USER_QUIT
						// tenth.
						PREP_Alarm_Status newAlarmStatus = new PREP_Alarm_Status();
						// PREP_Alarm_Status read
						newAlarmStatus.Ds_Id = (UInt16)fRDR.GetInt16(0);
						newAlarmStatus.Alarm_Id = (UInt32)fRDR.GetInt32(1);
						newAlarmStatus.Sys_Id = (UInt32)fRDR.GetInt32(2);
						newAlarmStatus.Gr_Id = (UInt16)fRDR.GetInt16(3);
						newAlarmStatus.Dp_Id = (UInt16)fRDR.GetInt32(4);
						newAlarmStatus.Timestamp_Comming = fRDR.GetDateTime(5);
						newAlarmStatus.Timestamp_Going = fRDR.GetDateTime(6);
						newAlarmStatus.Timestamp_Quit = fRDR.GetDateTime(7);
						// Trim removes the space padding that fixed-length Char columns give to
						// shorter text.
						newAlarmStatus.Alarm_Text = fRDR.GetString(8).Trim();
						newAlarmStatus.User_Quit = fRDR.GetString(9).Trim();
						// Marks the record as matching the database, so a later
						// Write_PrepAlarmStatusList with OnlyWriteWhenNotUpToDate skips it unless
						// the flag is cleared.
						newAlarmStatus.StatusIsUpToDate = true;

						// PREP_Alarm_Status in Liste vormerken
						AlarmStatusList.Add(new PrepAlarmStatus_Key(newAlarmStatus), newAlarmStatus);
					}
				}
				if (transaction_belongsto_calling_function) dbTA.Commit();

				return null;

			} catch (Exception e) {
				// A duplicate key from SortedList.Add, for example when the list passed in already
				// holds a row being loaded, also ends here; entries added before the failure stay
				// in the list.
				if (transaction_belongsto_calling_function)
					try { dbTA.Rollback(); } catch { }
				return e;
			}
		}
		public Exception Read_PrepAlarmStatusList(UInt32 DsId, ref SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status> AlarmStatusList)
		{
			return this.Read_PrepAlarmStatusList(DsId, ref AlarmStatusList, null);
		}
		/// <summary>
		/// Deletes the status rows of one DS_ID, or every row of PREP_ALARM_STATUS when DsId is 0;
		/// the parameter is only attached for the filtered DELETE.
		/// </summary>
		private Exception Delete_PrepAlarmStatus(UInt32 DsId, IDbTransaction dbTA = null)
		{
			// Mit dbTA == null wird die Transaction lokal gehalten, andernfalls verwendet man eine extern eingerichtete Transaction (üblicherweise wird dann dort erst nach Commit nach Fehlern gesucht)
			bool transaction_belongsto_calling_function = dbTA == null;

			string TableName = "PREP_ALARM_STATUS";

			try {
				// PREP_ALARM_STATUS lives in PREP, so a transaction passed in must belong to
				// dbCONPREP.
				if (dbTA == null) dbTA = dbCONPREP.BeginTransaction();
				string sqlCmd;
				if (DsId != 0) {
					sqlCmd = "DELETE FROM " + TableName + " WHERE DS_ID=@DsId";
				} else {
					sqlCmd = "DELETE FROM " + TableName;
				}
				IDbCommand fCOM = DBF.Create_DbCommand(sqlCmd, dbCONPREP, dbTA);
				if (DsId != 0)
					fCOM.Parameters.Add(DBF.Create_DbParameter("@DsId", SqlDbType.Int, DsId));
				fCOM.ExecuteNonQuery();
				if (transaction_belongsto_calling_function) dbTA.Commit();
				return null;
			} catch (Exception e) {
				if (transaction_belongsto_calling_function)
					try { dbTA.Rollback(); } catch { }
				return e;
			}
		}
		public Exception Delete_PrepAlarmStatus(UInt32 DsId)
		{
			return this.Delete_PrepAlarmStatus(DsId, null);
		}


		/// <summary>
		/// AlarmCounter stays 0 whenever an exception is returned: a failing read passes its
		/// exception through, and a stored value that is not an Int32 yields
		/// AlarmCounterReadException.
		/// </summary>
		public  Exception Read_AlarmCounter (out Int32 AlarmCounter)
		{
			AlarmCounter = 0;

			// Alarmzähler aus der Datenbank laden.
			Object oAlarmCounter;
			Exception ex = this.Read_RawControl_Value(KEY_AlarmCounter, out oAlarmCounter);
			if (ex != null) return ex;

			// Prüfen ob Alarmzähler in die Variable geladen werden konnte.
			if (oAlarmCounter is Int32) {
				AlarmCounter = (Int32)oAlarmCounter;
			} else {
				ex = new AlarmCounterReadException("Der Alarmzähler konnte nicht gelesen werden!");
			}
			return ex;
		}
		/// <summary>
		/// Adds increment to the stored counter; a failed read or a non-Int32 value counts as 0 and
		/// its error is dropped because ex is overwritten by the write result. Example: a stored 41
		/// plus 3 writes 44 with Update_Only, while with no readable value 3 is written with
		/// Insert_or_UpdateWhenExists so a missing entry is created.
		/// </summary>
		private Exception IncAlarmCounter(Int32 increment)
		{
			Object oAlarmCounter;
			Int32 AlarmCounter;
			bool keyexists = false;
			Exception ex = this.Read_RawControl_Value(KEY_AlarmCounter, out oAlarmCounter);
			if (ex == null && oAlarmCounter is Int32) {
				AlarmCounter = (Int32)oAlarmCounter;
				keyexists = true;
			} else
				AlarmCounter = 0;
			try {
				AlarmCounter += increment;
			} catch {
				AlarmCounter = 0;
			}

			// Alarmzähler zusammen mit dem increment speichern.
			DBImportMode ImportMode = keyexists ? DBImportMode.Update_Only : DBImportMode.Insert_or_UpdateWhenExists;
			ex = this.Write_RawControl_Value(KEY_AlarmCounter, AlarmCounter, ImportMode);
			return ex;
		}

		/// <summary>
		/// Same checks as Read_AlarmCounter for the KEY_DbVersion entry, returning
		/// DbVersionReadException when the stored value is not an Int32.
		/// </summary>
		public Exception Read_DatabaseVersion(out int  DatabaseVersion)
		{
			DatabaseVersion = 0;

			Object oDatabaseVersion;
			Exception ex = this.Read_RawControl_Value(KEY_DbVersion, out oDatabaseVersion);
			if (ex != null) return ex;

			// Prüfen ob Datenbankversion in die Variable geladen werden konnte.
			if (oDatabaseVersion is Int32) {
				DatabaseVersion = (Int32)oDatabaseVersion;
			} else {
				ex = new DbVersionReadException("Die Datenbankversion konnte nicht gelesen werden!");
				DatabaseVersion = 0;
			}
			return ex;
		}
		/// <summary>
		/// Insert_or_UpdateWhenExists lets this call create the version entry when it is missing
		/// and overwrite it when it exists.
		/// </summary>
		public Exception Write_DatabaseVersion(int DatabaseVersion)
		{
			return this.Write_RawControl_Value(KEY_DbVersion, DatabaseVersion, DBImportMode.Insert_or_UpdateWhenExists);
		}

	}


}
