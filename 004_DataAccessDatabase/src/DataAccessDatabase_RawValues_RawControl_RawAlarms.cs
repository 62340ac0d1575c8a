/*
 * Reads and writes the RAW_DATA, RAW_CONTROL and RAW_ALARM tables over the dbCONRAW connection as
 * part of DataAccessDatabase, and reports failures as a returned Exception instead of throwing
 * (null means success). Most private methods take an optional transaction. When it is null they
 * open their own on dbCONRAW and commit or roll it back themselves. When one is given they leave
 * commit and rollback to the caller, so public entry points can chain several steps into one unit.
 * Batch writes build prepared commands once through DBF and reuse them for every entry, filling
 * parameters by index. In Insert_or_UpdateWhenExists mode they try an insert first and fall back
 * to an update when DBF reports a primary-key violation.
 */
namespace DataAccess_Database
{
    using DataAccess_Base;
    using DataPreparer_Config;
    using DataPreparerToolsAndDef;
    using TalriTra;
    using HDBreader;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;

    public partial class DataAccessDatabase : IFRAKONET_DataAccess
    {
        /// <summary>
        /// Inserts one HDB_Entry with a prepared insert command whose parameter indexes 0 to 3 take
        /// Id, TimeStamp, Value and Status, in that order. The preparing method must have added the
        /// parameters in exactly that order, because they are matched by position and not by name.
        /// </summary>
        private Exception Insert_DpRawValue_Prepared(HDB_Entry DpRawValue, IDbCommand fCOM_I, IDbTransaction dbTA = null)
        {
            // True when the caller supplied no transaction; this method then owns the one it opens
            // and must commit or roll it back itself.
            bool bflg_KeineTransaktion = (dbTA == null) ? true : false;
            try
            {
                if (dbTA == null)
                    dbTA = this.dbCONRAW.BeginTransaction();
                // The prepared command is reused across calls, so it is rebound to the transaction
                // used here; when this method opened its own, the command would otherwise still
                // point at the transaction it was prepared with.
                fCOM_I.Transaction = dbTA;
                // Add Parameterinstanzen zu Insert
                ((DbParameter)fCOM_I.Parameters[0]).Value = DpRawValue.Id;   // DSId
                ((DbParameter)fCOM_I.Parameters[1]).Value = DpRawValue.TimeStamp;
                ((DbParameter)fCOM_I.Parameters[2]).Value = DpRawValue.Value;
                ((DbParameter)fCOM_I.Parameters[3]).Value = DpRawValue.Status;
                // execute sql-command
                fCOM_I.ExecuteNonQuery();
                // commit
                if (bflg_KeineTransaktion)
                    dbTA.Commit();
                return null;
            }
            catch (Exception Err)
            {
                // A caller-supplied transaction is never rolled back here; the caller sees the
                // returned error and decides.
                if (bflg_KeineTransaktion)
                {
                    // Rollback errors are swallowed so the original error is what gets returned.
                    // If BeginTransaction itself threw, dbTA is still null, and the resulting
                    // exception from Rollback is swallowed as well.
                    try { dbTA.Rollback(); }
                    catch { }// try
                }

                // The exception is returned rather than rethrown, so Write_DpRawValue_Prepared can
                // inspect it for a primary-key violation.
                return Err;
            }
        }

        /// <summary>
        /// Update DPRawValue
        /// </summary>
        /// <param name="DpRawValue"></param>
        /// <param name="fCOM_U"></param>
        /// <param name="dbTA"></param>
        /// <returns></returns>
        private Exception Update_DpRawValue_Prepared
            (HDB_Entry DpRawValue, IDbCommand fCOM_U, IDbTransaction dbTA = null)
        {
            // Mirrors Insert_DpRawValue_Prepared with the update command. It fills the same four
            // indexes (Id, TimeStamp, Value, Status), so the update must have its parameters added
            // in that same order. An update that matches no row still returns null, because the
            // affected-row count is not checked.
            bool bflg_KeineTransaktion = (dbTA == null) ? true : false;
            try
            {
                if (dbTA == null)
                    dbTA = this.dbCONRAW.BeginTransaction();
                fCOM_U.Transaction = dbTA;
                // Add parameter instances to update sql
                ((DbParameter)fCOM_U.Parameters[0]).Value = DpRawValue.Id;   // DSId
                ((DbParameter)fCOM_U.Parameters[1]).Value = DpRawValue.TimeStamp; 
                ((DbParameter)fCOM_U.Parameters[2]).Value = DpRawValue.Value;
                ((DbParameter)fCOM_U.Parameters[3]).Value = DpRawValue.Status;
                // execute sql-command
                fCOM_U.ExecuteNonQuery();
                // commit
                if (bflg_KeineTransaktion)
                    dbTA.Commit();

                return null;
            }
            catch (Exception Err)
            {
                if (bflg_KeineTransaktion)
                {
                    try { dbTA.Rollback(); }
                    catch { }// try
                }

                return Err;
            }
        }

        /// <summary>
        /// Insert,Update oder Import DpRawValues
        /// </summary>
        /// <param name="DpRawValue"></param>
        /// <param name="fCOM_U"></param>
        /// <param name="ImportMode"></param>
        /// <param name="dbTA"></param>
        /// <returns></returns>
        private Exception Write_DpRawValue_Prepared
            (HDB_Entry DpRawValue, IDbCommand fCOM_I, IDbCommand fCOM_U, DBImportMode ImportMode, IDbTransaction dbTA = null)
        {
            bool bflg_KeineTransaktion = (dbTA == null) ? true : false;
            Exception Err;

            // The transaction is opened before dispatching, so in Insert_or_UpdateWhenExists mode
            // the failed insert and the retry update run inside the same transaction.
            if (dbTA == null)
            {
                try
                {
                    dbTA = this.dbCONRAW.BeginTransaction();
                }
                catch (Exception Ex)
                {
                    // If no transaction can be opened, nothing is written and the BeginTransaction
                    // error is returned.
                    return Ex;
                }
            }


            Err = null;
            // Any ImportMode value other than the three handled cases leaves Err null, so nothing
            // is written and an own transaction is committed empty.
            switch (ImportMode)
            {
                case DBImportMode.Insert_or_UpdateWhenExists:
                    // dbTA is passed down, so the insert helper neither commits nor rolls back;
                    // that decision stays in this method.
                    Err = Insert_DpRawValue_Prepared(DpRawValue, fCOM_I, dbTA);

                    if (Err != null) //.. beim Schreiben aufgetreten
                    {
                        if (Err is DbException) //.. es liegt eine Datenbankzugriffsausnahme vor
                        {
                            // A primary-key violation means a row with this key already exists, so
                            // Insert_or_UpdateWhenExists retries the same entry as an update inside the same
                            // transaction. Any other failure, database or not, is returned
                            // unchanged.
                            if (this.DBF.IsPrimaryKeyViolation((DbException)Err))
                                //.. die PRIMARY-KEY Einschränkung wurde verletzt
                                Err = Update_DpRawValue_Prepared(DpRawValue, fCOM_U, dbTA);
                        }
                    }
                    break;
                // With Insert_Only an existing row is not updated; the duplicate-key error comes
                // back to the caller unchanged.
                case DBImportMode.Insert_Only:
                    Err = Insert_DpRawValue_Prepared(DpRawValue, fCOM_I, dbTA);
                    break;
                case DBImportMode.Update_Only:
                    Err = Update_DpRawValue_Prepared(DpRawValue, fCOM_U, dbTA);
                    break;
            }

            // Commit happens only for a transaction opened in this method; a caller's transaction
            // stays open for its further steps.
            if (Err == null)
            {
                if(bflg_KeineTransaktion) // commit only if transaction was intern generated
                     dbTA.Commit();
            }
            else
            {
                try { dbTA.Rollback(); }
                catch { }// try
            }
            return Err;

        }

        /// <summary>
        /// Schreibt die übergebene Liste der DownSampleIntervall Rohdaten in die Datenbank.
        /// </summary>
        /// <param name="RawValues"></param>
        /// <param name="ImportMode"></param>
        /// <param name="dbTA">Wenn der Datenbankzugriff als Teiltransaktion aufgerufen wird </param>
        /// <returns></returns>
        private Exception Write_DpRawValues
            (List<HDB_Entry> RawValues, DBImportMode ImportMode,
            IDbTransaction dbTA = null)
        {
            bool bflg_KeineTransaktion = (dbTA == null) ? true : false;
            // One transaction spans all entries of the list, so a batch written with its own
            // transaction is either stored completely or not at all.
            if (dbTA == null)
            {
                try
                {
                    dbTA = this.dbCONRAW.BeginTransaction();
                }
                catch (Exception Ex)
                {
                    return Ex;
                }
            }

            Exception Err = null;
            try
            {
                IDbCommand fCOM_I;
                IDbCommand fCOM_U;

                //.. Erstellt die PRepared Statement für Einfüge und Update Transaktion
                Err = Prepare_InsertUpdateDpRawValue(dbTA, out fCOM_I, out fCOM_U);
                // Err is assigned before returning, so the finally block sees the failure and
                // rolls back an own transaction.
                if (Err != null) //.. ein Fehler ist aufgetreten
                    return Err;

                //.. Schreibe die Rohdaten der Datenbank
                foreach (HDB_Entry RawValue in RawValues)
                {
                    // Each entry reuses the same prepared insert and update commands and dbTA; the
                    // loop stops at the first failing entry and returns its error, and later
                    // entries are not attempted.
                    Err = Write_DpRawValue_Prepared(RawValue, fCOM_I, fCOM_U, ImportMode, dbTA);
                    if (Err != null) //.. aufgetreten
                        return Err;
                }
                // An empty list writes nothing and returns null, which commits an own transaction
                // with no changes.
                return Err;
            }
            finally
            {
                // The finally block runs after every return above and decides commit or rollback
                // only from Err; a caller-supplied transaction is left untouched either way.
                if (Err == null)
                {
                    if(bflg_KeineTransaktion)
                        dbTA.Commit();
                }
                else
                {
                    if(bflg_KeineTransaktion)
                        try { dbTA.Rollback(); }
                        catch { }// try
                }
            }
        }        
        /// <summary>
        /// Schreibt die übergebene Liste der DownSampleIntervall Rohdaten in die Datenbank.
        /// </summary>
        /// <param name="RawValues"></param>
        /// <param name="ImportMode"></param>
        public Exception Write_DpRawValues(List<HDB_Entry> RawValues, DBImportMode ImportMode)
        {
            // Passing null makes the private overload open, commit and roll back its own
            // transaction for the whole list.
            return this.Write_DpRawValues(RawValues, ImportMode, null);
        }


        /// <summary>
        /// Prepares the update that rewrites VALUE_ABS and STATUS of the row keyed by SYS_ID and
        /// VALUE_TIMESTAMP. Parameters are added in the order SysId, TimeStamp, Value, Status, and
        /// callers fill them by that index.
        /// </summary>
        private Exception Prepare_Update_RawValueAndStatus
            (IDbTransaction dbTA, out IDbCommand fCOM_U)
        {
            try
            {
                string SQLString =
                    "UPDATE RAW_DATA SET VALUE_ABS=@Value,STATUS=@Status WHERE SYS_ID=@SysId AND VALUE_TIMESTAMP=@TimeStamp";

                // The command is created on dbCONRAW and bound to dbTA.
                // Update_RawValueAndStatus_Prepared later rebinds it to the transaction used for
                // each call.
                fCOM_U = this.DBF.Create_DbCommand(SQLString, dbCONRAW, dbTA);
                fCOM_U.Prepare();
                // Types per index: 0 SysId Int, 1 TimeStamp DateTime, 2 Value Float, 3 Status
                // SmallInt; Update_RawValueAndStatus_Prepared fills them by these positions.
                fCOM_U.Parameters.Add(this.DBF.Create_DbParameter(("@SysId"), System.Data.SqlDbType.Int));
                fCOM_U.Parameters.Add(this.DBF.Create_DbParameter("@TimeStamp", System.Data.SqlDbType.DateTime));
                fCOM_U.Parameters.Add(this.DBF.Create_DbParameter("@Value", System.Data.SqlDbType.Float));
                fCOM_U.Parameters.Add(this.DBF.Create_DbParameter("@Status", System.Data.SqlDbType.SmallInt));

                return null;

            }
            catch (Exception Err)
            {
                // Out parameters must be assigned on every path; callers check the returned error
                // before using fCOM_U.
                fCOM_U = null;
                return Err;
            }
        }

        private Exception Update_RawValueAndStatus_Prepared(HDB_Entry DpRawValue, IDbCommand fCOM_U, IDbTransaction dbTA = null)
        {
            bool bflg_KeineTransaktion = (dbTA == null) ? true : false;
            try
            {
                if (dbTA == null)
                    dbTA = this.dbCONRAW.BeginTransaction();
                fCOM_U.Transaction = dbTA;
                // Add parameter instances to update sql
                ((DbParameter)fCOM_U.Parameters[0]).Value = DpRawValue.Id;
                ((DbParameter)fCOM_U.Parameters[1]).Value = DpRawValue.TimeStamp;
                ((DbParameter)fCOM_U.Parameters[2]).Value = DpRawValue.Value;
                ((DbParameter)fCOM_U.Parameters[3]).Value = DpRawValue.Status;
                // execute sql-command
                fCOM_U.ExecuteNonQuery();
                // commit
                if (bflg_KeineTransaktion)
                    dbTA.Commit();

                return null;
            }
            catch (Exception Err)
            {
                if (bflg_KeineTransaktion)
                {
                    try { dbTA.Rollback(); }
                    catch { }// try
                }

                return Err;
            }
        }

        /// <summary>
        /// Updates value and status for a list of entries inside one transaction that this method
        /// always opens itself, so either all updates are committed or, after the first error, all
        /// are rolled back.
        /// </summary>
        public Exception Update_DPRawValueAndStatus(List<HDB_Entry> RawValues)
        {
            // An empty list returns at once, so no transaction is opened at all.
            if (RawValues.Count == 0)   // nichts zu tun
                return null;

            Exception Err = null;
            IDbTransaction dbTA = null;
            try
            {
                dbTA = this.dbCONRAW.BeginTransaction();
            }
            catch (Exception Ex)
            {
                return Ex;
            }

            try
            {
                // 3. Erstellt die DpRawValue Update Statement
                IDbCommand fCOM_U;
                // The update command is prepared once, bound to this transaction, and reused for
                // every entry.
                Err = this.Prepare_Update_RawValueAndStatus(dbTA, out fCOM_U);
                if (Err != null) //aufgetreten
                    return Err;
                // 4. Aktualisiere die Liste der Rohdaten in der Tabelle
                foreach (HDB_Entry RawValue in RawValues)
                {
                    // dbTA is passed, so the per-entry helper leaves commit and rollback to the
                    // finally block below.
                    Err = this.Update_RawValueAndStatus_Prepared(RawValue, fCOM_U, dbTA);
                    if (Err != null) //.. aufgetreten
                        return Err;
                }
                return null;
            }
            finally
            {
                // Err is set before each return, so a prepare or update failure reaches the
                // rollback branch and a full run reaches the commit.
                if (Err == null)
                    dbTA.Commit();
                else
                {
                    try { dbTA.Rollback(); }
                    catch { }// try
                }
            }
        }

        /// <summary>
        /// Replaces the stored raw values of one DsId/GrId pair. It deletes them, writes the new
        /// list with Insert_or_UpdateWhenExists, and updates the descriptions. The delete and the new values
        /// share one transaction, so a failure in either step restores the old rows.
        /// </summary>
        public Exception ReplaceAllDpRawValues_And_UpdateLastValidTimeStamp
                (ushort DsId, ushort GrId, SortedList<uint, DP_Description> DPDs, List<HDB_Entry> RawValues)
        {
            // Err stays null unless a step fails, and the finally block uses it to choose commit
            // or rollback of the shared transaction.
            Exception Err = null;
            // 1. Erstelle TransaktionsInstanz und starte eine Transaktion
            IDbTransaction dbTA = null;
            try
            {
                dbTA = this.dbCONRAW.BeginTransaction();

                // 2. Lösche alle Raw Values des HiSondEH DSI Intervalls 0 oder der Prozessgruppe ProNr aus der Datenbank
                Err = Delete_DpRawValues(DsId, GrId, DateTime.MinValue, dbTA);
                // Delete_DpRawValues receives dbTA, so the deleted rows come back if a later step
                // fails and the transaction is rolled back.
                if (Err != null) //.. ein Fehler ist aufgetreten
                    return Err;

                // 3. Write RawValue List als Transaktion in die Database
                Err = this.Write_DpRawValues(RawValues, DBImportMode.Insert_or_UpdateWhenExists, dbTA);
                // Write_DpRawValues receives dbTA and therefore neither commits nor rolls back
                // itself. The Write_DPDescriptions call that follows gets no transaction argument,
                // so dbTA is not handed to it; an error from it still sends the finally block into
                // a rollback of the delete and the new values.
                if (Err != null) //.. ein Fehler ist aufgetreten
                    return Err;

                // 4. Write DPDDescriptions List als Transaktion in die Database
                Err = this.Write_DPDescriptions(DPDs, DBImportMode.Update_Only);
                if (Err != null) //.. ein Fehler ist aufgetreten
                    return Err;

                return Err;
            }
            catch (Exception e)
            {
                // E.g. the transaction could not be opened: the error is returned.
                Err = e;
                return Err;
            }
            finally
            {
                // Commit happens only after all three steps returned null; every early return
                // above carries a non-null Err into the rollback branch.
                if (Err == null)
                {
                    dbTA.Commit();
                }
                else
                {
                    try { dbTA.Rollback(); }
                    catch { }// try
                }
            }
        }


        /// <summary>
        /// Löscht aus der RawControl Tabelle den Eintrag der den übergebenen Namen hat.
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        private Exception Delete_RawControl(string Name, IDbTransaction dbTA)
        {
            // When dbTA is null the method runs as its own transaction and commits or rolls back
            // itself; otherwise it only executes inside the caller's transaction.
            bool bflg_KeineTransaktion = (dbTA == null) ? true : false;
            
            string TableName = "RAW_CONTROL";
            try
            {
                if (dbTA == null) // wenn kein Transaktionsteil liegt eine eigenständige Transaktion vor
                    dbTA = this.dbCONRAW.BeginTransaction();

                string SQLString =
                    "DELETE FROM " + TableName + " WHERE NAME=@Name";
                IDbCommand fCOM = this.DBF.Create_DbCommand(SQLString, dbCONRAW, dbTA);

                // The name is passed as a Char parameter. A name that is not present deletes zero
                // rows and still returns null, because the affected-row count is not checked.
                fCOM.Parameters.Add(this.DBF.Create_DbParameter("@Name", System.Data.SqlDbType.Char, (object)Name));
                fCOM.ExecuteNonQuery();
                // Only an own transaction is committed here; a caller's transaction stays open.
                if (bflg_KeineTransaktion)
                    dbTA.Commit();

                return null;
            }
            catch (Exception Ex)
            {
                if (bflg_KeineTransaktion)
                {
                    try { dbTA.Rollback(); }
                    catch { }// try
                }

                return Ex;
            }
        }

        public Exception Delete_RawControl(string Name)
        {

            return this.Delete_RawControl(Name, null);
        }

        /// <summary>
        /// Liest den Control Wert der den Namen Name besitzt.
        /// </summary>
        /// <param name="Name"></param>
        /// <returns>Wert oder null wenn die Angabe Name nicht in der Tabelle existiert</returns>
        private Exception Read_RawControl_Value(string Name, out object Value, IDbTransaction dbTA = null)
        {
            // Wenn die Transaktion = null wird im DB-Access-Layer automatisch eine
            // Transaktion erstellt und wieder beendet
            bool bflg_KeineTransaktion = (dbTA == null) ? true : false;

            // If no transaction can be opened, Value is set to null to satisfy the out parameter
            // and the error is returned.
            try
            {
                if (dbTA == null)
                    dbTA = this.dbCONRAW.BeginTransaction();
            }
            catch (Exception Ex)
            {
                Value = null;
                return Ex;
            }

            // Value defaults to null, so a name with no row yields a null Value together with a
            // null error.
            Value = null;
            ControlValueType VType = ControlValueType.Undefined;
            try
            {
                // Columns are read by ordinal: 0 NAME, 1 VTYPE, 2 VALUE_INT, 3 VALUE_DOUBLE, 4
                // VALUE_STRING, 5 VALUE_TIMESTAMP, which is the same column order that
                // Insert_RawControl_Value writes.
                string SQLString = "SELECT * FROM RAW_CONTROL WHERE NAME=@name";
                IDbCommand fCom = this.DBF.Create_DbCommand(SQLString, dbCONRAW, dbTA);
                fCom.Parameters.Add(this.DBF.Create_DbParameter("@name",
                                                                System.Data.SqlDbType.Char,
                                                                (object)Name));

                using (DbDataReader dbReader = (DbDataReader)fCom.ExecuteReader())
                {
                    // If several rows carry the same name, each overwrites Value and the last row
                    // read wins.
                    while (dbReader.Read())
                    {
                        // CHAR columns come back padded with trailing spaces, so the strings are
                        // trimmed.
                        string CName = dbReader.GetString(0).Trim();
                        // All six columns are read whatever VType is, so a database NULL in any of
                        // them makes the typed getter throw. The error is then returned with a
                        // null Value. Insert_RawControl_Value keeps every column filled with
                        // placeholders, which avoids this for rows it writes.
                        VType = (ControlValueType)dbReader.GetInt32(1);
                        int vInt = dbReader.GetInt32(2);
                        double vDouble = dbReader.GetDouble(3);
                        string vString = dbReader.GetString(4).Trim();
                        DateTime vDateTime = dbReader.GetDateTime(5);
                        switch (VType)
                        {
                            case ControlValueType.Int32:
                                Value = vInt;
                                break;
                            case ControlValueType.Double:
                                Value = vDouble;
                                break;
                            case ControlValueType.String:
                                Value = vString;
                                break;
                            case ControlValueType.DateTime:
                                Value = vDateTime;
                                break;
                            // An unknown or Undefined type yields a null Value without an error.
                            default:
                                Value = null;
                                break;
                        }
                    }
                }
                // An own transaction is committed even though the query only reads.
                if (bflg_KeineTransaktion)
                    dbTA.Commit();

                return null;
            }
            catch (Exception Ex)
            {
                Value = null;
                if (bflg_KeineTransaktion)
                {
                    try { dbTA.Rollback(); }
                    catch { }// try
                }

                return Ex;
            }
        }

        public Exception Read_RawControl_Value(string Name, out object Value)
        {
            return this.Read_RawControl_Value(Name, out Value, null);
        }


        /// <summary>
        /// Fügt einen Controlwert in die Datenbank ein.
        /// </summary>
        /// <param name="Name">Name des Eintrags</param>
        /// <param name="Value">Wert des Eintrags. Typ sollte int,double,string oder DateTime sein.</param>
        /// <returns></returns>
        private Exception Insert_RawControl_Value(string Name, object Value, IDbTransaction dbTA = null)
        {
            bool bflg_KeineTransaktion = (dbTA == null) ? true : false;

            //.. Bestimme die Datentyp und die TypenNummer
            int vInt = System.Int32.MinValue;
            // Every column except the one matching the value's type keeps one of these
            // placeholders: Int32.MinValue, Double.MinValue, an empty string or DateTime.MaxValue.
            // Read_RawControl_Value uses VType to pick the real column and ignores the rest.
            double vDouble = System.Double.MinValue;
            string vString = string.Empty;
            DateTime vDateTime = DateTime.MaxValue;
            ControlValueType VType = ControlValueType.Undefined;
            // The type is detected from the boxed runtime type. For example, Value = 3.5 sets
            // vDouble to 3.5 and VType to Double, and the other columns keep their placeholders. A
            // long, a float or null matches no branch, so VType stays Undefined, and reading that
            // row back yields a null Value.
            if (Value is int) { vInt = (int)Value; VType = ControlValueType.Int32; }
            else if (Value is double) { vDouble = (double)Value; VType = ControlValueType.Double; }
            else if (Value is string) { vString = (string)Value; VType = ControlValueType.String; }
            else if (Value is DateTime) { vDateTime = (DateTime)Value; VType = ControlValueType.DateTime; }

            try
            {
                if (dbTA == null)
                    dbTA = this.dbCONRAW.BeginTransaction();

                string SQLString =
                    "INSERT INTO RAW_CONTROL (NAME, VTYPE, VALUE_INT, VALUE_DOUBLE, VALUE_STRING, VALUE_TIMESTAMP) VALUES(@Name,@Type, @vInt, @vDouble, @vString, @vDateTime)";
                IDbCommand fCOM = this.DBF.Create_DbCommand(SQLString, dbCONRAW, dbTA);

                fCOM.Parameters.Add(this.DBF.Create_DbParameter("@Name", System.Data.SqlDbType.Char, (object)Name));
                // The ControlValueType enum is passed boxed as an Int parameter, and
                // Read_RawControl_Value casts the stored int back to the enum.
                fCOM.Parameters.Add(this.DBF.Create_DbParameter("@Type", System.Data.SqlDbType.Int, (object)VType));
                fCOM.Parameters.Add(this.DBF.Create_DbParameter("@vInt", System.Data.SqlDbType.Int, (object)vInt));
                fCOM.Parameters.Add(this.DBF.Create_DbParameter("@vDouble", System.Data.SqlDbType.Float, (object)vDouble));
                fCOM.Parameters.Add(this.DBF.Create_DbParameter("@vString", System.Data.SqlDbType.Char, (object)vString));
                fCOM.Parameters.Add(this.DBF.Create_DbParameter("@vDateTime", System.Data.SqlDbType.DateTime, (object)vDateTime));

                // A name that already exists makes this insert fail. Write_RawControl_Value uses
                // such a primary-key violation to switch to Update_RawControl_Value.
                fCOM.ExecuteNonQuery();

                if (bflg_KeineTransaktion)
                    dbTA.Commit();

                return null;
            }
            catch (Exception Ex)
            {
                if (bflg_KeineTransaktion)
                {
                    try { dbTA.Rollback(); }
                    catch { }// try
                }

                return Ex;
            }
        }

        /// <summary>
        /// Mirrors Insert_RawControl_Value but rewrites type and all value columns of the row with
        /// this name, using the same placeholders for unused columns. A missing name updates zero
        /// rows and still returns null.
        /// </summary>
        private Exception Update_RawControl_Value(string Name, object Value, IDbTransaction dbTA = null)
        {
            bool bflg_KeineTransaktion = (dbTA == null) ? true : false;

            //.. Bestimme die Datentyp und die TypenNummer
            int vInt = System.Int32.MinValue;    
            double vDouble = System.Double.MinValue;
            string vString = string.Empty;
            DateTime vDateTime = DateTime.MaxValue;
            ControlValueType VType = ControlValueType.Undefined;
            if (Value is int) { vInt = (int)Value; VType = ControlValueType.Int32; }
            else if (Value is double) { vDouble = (double)Value; VType = ControlValueType.Double; }
            else if (Value is string) { vString = (string)Value; VType = ControlValueType.String; }
            else if (Value is DateTime) { vDateTime = (DateTime)Value; VType = ControlValueType.DateTime; }

            try
            {
                if (dbTA == null)
                    dbTA = this.dbCONRAW.BeginTransaction();

                string SQLString =
                    "UPDATE RAW_CONTROL SET VTYPE=@vType, VALUE_INT=@vInt, VALUE_DOUBLE=@vDouble, VALUE_STRING=@vString, VALUE_TIMESTAMP=@vDateTime WHERE NAME=@Name";
                IDbCommand fCOM = this.DBF.Create_DbCommand(SQLString, dbCONRAW, dbTA);

                fCOM.Parameters.Add(this.DBF.Create_DbParameter("@Name", System.Data.SqlDbType.Char, (object)Name));
                fCOM.Parameters.Add(this.DBF.Create_DbParameter("@vType",System.Data.SqlDbType.Int, (object)VType));
                fCOM.Parameters.Add(this.DBF.Create_DbParameter("@vInt", System.Data.SqlDbType.Int, (object)vInt));
                fCOM.Parameters.Add(this.DBF.Create_DbParameter("@vDouble", System.Data.SqlDbType.Float, (object)vDouble));
                fCOM.Parameters.Add(this.DBF.Create_DbParameter("@vString", System.Data.SqlDbType.Char, (object)vString));
                fCOM.Parameters.Add(this.DBF.Create_DbParameter("@vDateTime", System.Data.SqlDbType.DateTime, (object)vDateTime));

                fCOM.ExecuteNonQuery();
                if (bflg_KeineTransaktion)
                    dbTA.Commit();

                return null;
            }
            catch (Exception Ex)
            {
                if (bflg_KeineTransaktion)
                {
                    try { dbTA.Rollback(); }
                    catch { }// try
                }

                return Ex;
            }
        }

        /// <summary>
        /// Public entry that also accepts a caller transaction. With null it opens, commits and
        /// rolls back its own; with a transaction given it neither commits nor rolls back.
        /// </summary>
        public Exception Write_RawControl_Value(string Name, object Value, DBImportMode ImportMode, IDbTransaction dbTA)
        {
            bool bflg_KeineTransaktion = (dbTA == null) ? true : false;

            if (dbTA == null)
            {
                try
                {
                    dbTA = this.dbCONRAW.BeginTransaction();
                }
                catch (Exception Ex)
                {
                    return Ex;
                }
            }

            Exception Err = null;
            // Any ImportMode outside the three cases writes nothing and returns null.
            switch (ImportMode)
            {
                case DBImportMode.Insert_or_UpdateWhenExists:
                    Err = this.Insert_RawControl_Value(Name, Value, dbTA);

                    if (Err != null) //.. beim Schreiben aufgetreten
                    {
                        if (Err is DbException) //.. es liegt eine Datenbankzugriffsausnahme vor
                        {
                            // Only a primary-key violation, which means the name already exists,
                            // turns into an update within the same transaction; any other error is
                            // returned as it is.
                            if (this.DBF.IsPrimaryKeyViolation((DbException)Err))
                                //.. die PRIMARY-KEY Einschränkung wurde verletzt
                                Err = this.Update_RawControl_Value(Name, Value, dbTA);
                        }
                    }
                    break;
                case DBImportMode.Insert_Only:
                    Err = this.Insert_RawControl_Value(Name, Value, dbTA);
                    break;
                case DBImportMode.Update_Only:
                    Err = this.Update_RawControl_Value(Name, Value, dbTA);
                    break;
            }

            // Commit and rollback here are both limited to a transaction this method opened.
            if (Err == null)
            {
                if (bflg_KeineTransaktion) // commit only if transaction was intern generated
                    dbTA.Commit();
            }
            else
            {
                if (bflg_KeineTransaktion)
                {
                    try { dbTA.Rollback(); }
                    catch { }// try
                }
            }

            return Err;
        }

        /// <summary>
        /// Passing null gives the write its own transaction.
        /// </summary>
        public Exception Write_RawControl_Value(string Name, object Value, DBImportMode ImportMode)
        {
            return Write_RawControl_Value(Name, Value, ImportMode, null);
        }


        /// <summary>
        /// Liest RawAlarmobjekte von Alarming Data Server
        /// </summary>
        /// <param name="DSId"></param>
        /// <param name="Tmin"></param>
        /// <param name="Tmax"></param>
        /// <param name="RawAlarms"></param>
        /// <returns></returns>
        private Exception Read_RawAlarms(uint DSId, DateTime Tmin, DateTime Tmax, out List<RAW_Alarm> RawAlarms, IDbTransaction dbTA = null)
        {
            // Start times before 1 January 1980 are raised to that date; for example, Tmin =
            // DateTime.MinValue is queried as 1980-01-01 00:00.
            if (Tmin < new DateTime(1980, 1, 1))
                Tmin = new DateTime(1980, 1, 1);

            // Wenn die Transaktion = null wird im DB-Access-Layer automatisch eine
            // Transaktion erstellt und wieder beendet
            bool bflg_KeineTransaktion = (dbTA == null) ? true : false;

            try
            {
                if (dbTA == null)
                    dbTA = this.dbCONRAW.BeginTransaction();
            }
            catch (Exception Ex)
            {
                RawAlarms = null;
                return Ex;

            }

            // On success RawAlarms is a list, possibly empty; on a query or read error it is set
            // back to null.
            RawAlarms = new List<RAW_Alarm>();
            try
            {
                string SQLString = "";
                // A DSId of 0 selects alarms of every DS_ID in the time range. Both bounds are
                // inclusive.
                if (DSId != 0)
                    SQLString = "SELECT * FROM RAW_ALARM WHERE DS_ID=@dsid AND ALARM_TIMESTAMP>=@tmin AND ALARM_TIMESTAMP<=@tmax";
                else
                    SQLString = "SELECT * FROM RAW_ALARM WHERE ALARM_TIMESTAMP>=@tmin AND ALARM_TIMESTAMP<=@tmax";

                IDbCommand fCom = this.DBF.Create_DbCommand(SQLString, dbCONRAW, dbTA);
                // @dsid is added even when the query text has no @dsid placeholder, that is for
                // DSId 0.
                fCom.Parameters.Add(this.DBF.Create_DbParameter("@dsid", System.Data.SqlDbType.Int, (object)DSId));
                fCom.Parameters.Add(this.DBF.Create_DbParameter("@tmin", System.Data.SqlDbType.DateTime, (object)Tmin));
                fCom.Parameters.Add(this.DBF.Create_DbParameter("@tmax", System.Data.SqlDbType.DateTime, (object)Tmax));

                using (DbDataReader dbReader = (DbDataReader)fCom.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        RAW_Alarm Alarm =
                            new RAW_Alarm();

                        // Columns are read by ordinal in the RAW_ALARM order DS_ID, ALARM_ID,
                        // REF_ID, ALARM_TIMESTAMP, ALARM_TEXT, ALARM_STATUS, USER_QUIT, SYS_ID. In
                        // C#'s default unchecked context a negative stored short becomes a large
                        // ushort, for example -1 becomes 65535.
                        Alarm.Ds_Id = (ushort)dbReader.GetInt16(0);
                        Alarm.Alarm_Id = (uint)dbReader.GetInt32(1);
                        Alarm.Ref_Id = (ushort)dbReader.GetInt16(2);
                        Alarm.Alarm_Timestamp = dbReader.GetDateTime(3);
                        Alarm.Alarm_Text = dbReader.GetString(4).Trim();
                        // The status goes through byte, so only its low 8 bits survive; a stored
                        // 300 is read as 44 (300 - 256).
                        Alarm.Alarm_Status = (ushort)(byte)dbReader.GetInt16(5);
                        Alarm.User_Quit = dbReader.GetString(6).Trim();
                        Alarm.SysId = (uint)dbReader.GetInt32(7);

                        RawAlarms.Add(Alarm);
                    }
                }
                // An own transaction is committed after the reader is closed by the using block.
                if (bflg_KeineTransaktion)
                    dbTA.Commit();

                return null;
            }
            catch (Exception Ex)
            {
                RawAlarms = null;
                if (bflg_KeineTransaktion)
                {
                    try { dbTA.Rollback(); }
                    catch { }// try
                }

                return Ex;
            }
        }


        /// <summary>
        /// Liest RawAlarmobjekte von Alarming Data Server
        /// </summary>
        /// <param name="Tmin"></param>
        /// <param name="RawAlarms"></param>
        /// <returns></returns>
        private Exception Read_RawAlarmsQuits(DateTime Tmin,
                                             out List<RAW_Alarm> RawAlarms,
                                             IDbTransaction dbTA = null)
        {
            // As in Read_RawAlarms, start times before 1 January 1980 are raised to that date.
            if (Tmin < new System.DateTime(1980, 1, 1))
                Tmin = new System.DateTime(1980, 1, 1);

            // RawAlarms is null if no transaction can be opened, and it is null again after any
            // query error.
            RawAlarms = null;

            // Wenn die Transaktion = null wird im DB-Access-Layer automatisch eine
            // Transaktion erstellt und wieder beendet
            bool bflg_KeineTransaktion = (dbTA == null) ? true : false;

            // Erstelle eine Transaktion wenn notwendig
            if (dbTA == null)
            {
                try
                {
                    dbTA = this.dbCONRAW.BeginTransaction();
                }
                catch (Exception Ex)
                {
                    return Ex;
                }
            }

            RawAlarms = new List<RAW_Alarm>();
            try
            {
                // Selects every alarm from Tmin onward, with no upper time bound and no DS_ID
                // filter, whose ALARM_STATUS equals 2.
                string SQLString = "SELECT * FROM RAW_ALARM WHERE ALARM_TIMESTAMP>=@tmin AND ALARM_STATUS=@AlarmStatus";

                IDbCommand fCom = this.DBF.Create_DbCommand(SQLString, dbCONRAW, dbTA);
                fCom.Parameters.Add(this.DBF.Create_DbParameter("@tmin", System.Data.SqlDbType.DateTime, (object)Tmin));
                // The status value 2 is passed as a SmallInt parameter to match the ALARM_STATUS
                // column.
                fCom.Parameters.Add(this.DBF.Create_DbParameter("@AlarmStatus", System.Data.SqlDbType.SmallInt, (object)2));

                using (DbDataReader dbReader = (DbDataReader)fCom.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        RAW_Alarm Alarm =
                            new RAW_Alarm();

                        Alarm.Ds_Id = (ushort)dbReader.GetInt16(0);
                        Alarm.Alarm_Id = (uint)dbReader.GetInt32(1);
                        Alarm.Ref_Id = (ushort)dbReader.GetInt16(2);
                        Alarm.Alarm_Timestamp = dbReader.GetDateTime(3);
                        Alarm.Alarm_Text = dbReader.GetString(4).Trim();
                        Alarm.Alarm_Status = (ushort)(byte)dbReader.GetInt16(5);
                        Alarm.User_Quit = dbReader.GetString(6).Trim();
                        Alarm.SysId = (uint)dbReader.GetInt32(7);

                        RawAlarms.Add(Alarm);
                    }
                }
                if (bflg_KeineTransaktion)
                    dbTA.Commit();
                return null;
            }
            catch (Exception Ex)
            {
                RawAlarms = null;
                if (bflg_KeineTransaktion)
                {
                    try { dbTA.Rollback(); }
                    catch { }// try
                }

                return Ex;
            }
        }

        /// <summary>
        /// Passing null gives the read its own transaction.
        /// </summary>
        public Exception Read_RawAlarms(uint DsId, DateTime Tmin, DateTime Tmax, out List<RAW_Alarm> Alarms)
        {

            return this.Read_RawAlarms(DsId, Tmin, Tmax, out Alarms, null);
        }

        /// <summary>
        /// Returns the RAW_ALARM row of DSId with the latest ALARM_TIMESTAMP. When no such row
        /// exists, the method returns a NoDataWithThisDsIdIn_RAW_ALARM_TableFoundException as the
        /// error and leaves LastRawAlarm null.
        /// </summary>
        private Exception Read_LastRawAlarm
            (uint DSId, out RAW_Alarm LastRawAlarm, IDbTransaction dbTA)
        {
            // The out value starts as null, so an early return on a transaction error also leaves
            // it null.
            LastRawAlarm = null;

            // Erstelle eine Transaktion wenn notwendig
            bool bflg_KeineTransaktion = (dbTA == null) ? true : false;
            if (dbTA == null)
            {
                try
                {
                    dbTA = this.dbCONRAW.BeginTransaction();
                }
                catch (Exception Ex)
                {
                    return Ex;
                }
            }

            try
            {
                // The subquery finds the largest timestamp for this DS_ID, and the outer query
                // returns every row of that DS_ID with exactly that timestamp.
                string SQLString =
                    String.Format
                    ("Select * from {0} where DS_ID=@DsId AND ALARM_TIMESTAMP=(select max(ALARM_TIMESTAMP) from {0} where DS_ID=@DsId)",
                    "RAW_ALARM"//.. {0}
                    );

                IDbCommand fCom = this.DBF.Create_DbCommand(SQLString, dbCONRAW, dbTA);

                fCom.Parameters.Add(this.DBF.Create_DbParameter("@DsId", System.Data.SqlDbType.Int, (object)DSId));

                using (DbDataReader dbReader = (DbDataReader)fCom.ExecuteReader())
                {
                    // When several alarms share the latest timestamp, each replaces the previous
                    // one and the last row read is returned.
                    while (dbReader.Read())
                    {
                        LastRawAlarm = new RAW_Alarm();

                        LastRawAlarm.Ds_Id = (ushort)dbReader.GetInt16(0);
                        LastRawAlarm.Alarm_Id = (uint)dbReader.GetInt32(1);
                        LastRawAlarm.Ref_Id = (ushort)dbReader.GetInt16(2);
                        LastRawAlarm.Alarm_Timestamp = dbReader.GetDateTime(3);
                        LastRawAlarm.Alarm_Text = dbReader.GetString(4).Trim();
                        LastRawAlarm.Alarm_Status = (ushort)(byte)dbReader.GetInt16(5);
                        LastRawAlarm.User_Quit = dbReader.GetString(6).Trim();
                        LastRawAlarm.SysId = (uint)dbReader.GetInt32(7);
                    }
                }

                // The commit comes before the not-found check, so a missing alarm is reported
                // through the returned exception, built from the resource message with DSId,
                // without a rollback. A row whose Ds_Id reads as 0 is treated as not found as
                // well.
                if (bflg_KeineTransaktion)
                    dbTA.Commit();

                // wenn kein Alarm gefunden wurde
                if (LastRawAlarm == null || LastRawAlarm.Ds_Id == 0)
                    return new NoDataWithThisDsIdIn_RAW_ALARM_TableFoundException
                        (String.Format(Properties.Resources.ErrMsgAlarmNotFoundWhenSearchForLastAlarm, DSId));

                // Null means LastRawAlarm holds a found alarm.
                return null;
            }
            catch (Exception Ex)
            {
                LastRawAlarm = null;
                if (bflg_KeineTransaktion)
                {
                    try { dbTA.Rollback(); }
                    catch { }// try
                }

                return Ex;
            }
        }

        /// <summary>
        /// Passing null gives the read its own transaction.
        /// </summary>
        public Exception Read_LastRawAlarm(uint DSId, out RAW_Alarm LastRawAlarm)
        {
            return this.Read_LastRawAlarm(DSId, out LastRawAlarm, null);
        }

        /// <summary>
        /// Builds the insert and update commands for RAW_ALARM once, bound to dbTA, with eight
        /// parameters each in the order DsId, AlarmId, RefId, timestamp, AlarmText, AlarmStatus,
        /// UserQuit, SysId. Insert_RawAlarm_Prepared fills them by those indexes 0 to 7.
        /// </summary>
        private Exception Prepare_InsertUpdateRawAlarm
            (IDbTransaction dbTA, out IDbCommand fCOM_I, out IDbCommand fCOM_U)
        {
            try
            {
                string SQLString =
                    "INSERT INTO RAW_ALARM (DS_ID, ALARM_ID, REF_ID, ALARM_TIMESTAMP, ALARM_TEXT, ALARM_STATUS, USER_QUIT, SYS_ID) VALUES (@DsId, @AlarmId, @RefId, @AlarmTimeStamp, @AlarmText, @AlarmStatus, @UserQuit, @SysId)";

                fCOM_I = this.DBF.Create_DbCommand(SQLString, dbCONRAW, dbTA);
                fCOM_I.Prepare();
                // Parameter types: DsId and RefId SmallInt, AlarmId and SysId Int, timestamp
                // DateTime, both texts Char, AlarmStatus SmallInt.
                fCOM_I.Parameters.Add(this.DBF.Create_DbParameter(("@DsId"), System.Data.SqlDbType.SmallInt));
                fCOM_I.Parameters.Add(this.DBF.Create_DbParameter("@AlarmId", System.Data.SqlDbType.Int));
                fCOM_I.Parameters.Add(this.DBF.Create_DbParameter("@RefId", System.Data.SqlDbType.SmallInt));
                fCOM_I.Parameters.Add(this.DBF.Create_DbParameter("@AlarmTimeStamp", System.Data.SqlDbType.DateTime));
                fCOM_I.Parameters.Add(this.DBF.Create_DbParameter("@AlarmText", System.Data.SqlDbType.Char));
                fCOM_I.Parameters.Add(this.DBF.Create_DbParameter("@AlarmStatus", System.Data.SqlDbType.SmallInt));
                fCOM_I.Parameters.Add(this.DBF.Create_DbParameter("@UserQuit", System.Data.SqlDbType.Char));
                fCOM_I.Parameters.Add(this.DBF.Create_DbParameter("@SysId", System.Data.SqlDbType.Int));


                // The row is matched on DS_ID, ALARM_ID, REF_ID and ALARM_TIMESTAMP. SET writes
                // those same parameters back, so only ALARM_TEXT, ALARM_STATUS, USER_QUIT and
                // SYS_ID can actually change.
                SQLString =
                    "UPDATE RAW_ALARM SET DS_ID=@dsId, ALARM_ID=@AlarmId, REF_ID=@RefId, ALARM_TIMESTAMP=@AlarmTimestamp, ALARM_TEXT=@AlarmText, ALARM_STATUS=@AlarmStatus, USER_QUIT=@UserQuit, SYS_ID=@SysId WHERE DS_ID=@DsId AND ALARM_ID=@AlarmId AND REF_ID=@RefId AND ALARM_TIMESTAMP=@AlarmTimestamp";

                fCOM_U = this.DBF.Create_DbCommand(SQLString, dbCONRAW, dbTA);
                fCOM_U.Prepare();
                fCOM_U.Parameters.Add(this.DBF.Create_DbParameter(("@DsId"), System.Data.SqlDbType.SmallInt));
                fCOM_U.Parameters.Add(this.DBF.Create_DbParameter("@AlarmId", System.Data.SqlDbType.Int));
                fCOM_U.Parameters.Add(this.DBF.Create_DbParameter("@RefId", System.Data.SqlDbType.SmallInt));
                fCOM_U.Parameters.Add(this.DBF.Create_DbParameter("@AlarmTimestamp", System.Data.SqlDbType.DateTime));
                fCOM_U.Parameters.Add(this.DBF.Create_DbParameter("@AlarmText", System.Data.SqlDbType.Char));
                fCOM_U.Parameters.Add(this.DBF.Create_DbParameter("@AlarmStatus", System.Data.SqlDbType.SmallInt));
                fCOM_U.Parameters.Add(this.DBF.Create_DbParameter("@UserQuit", System.Data.SqlDbType.Char));
                fCOM_U.Parameters.Add(this.DBF.Create_DbParameter("@SysId", System.Data.SqlDbType.Int));

                return null;
            }
            catch (Exception Err)
            {
                // Both out commands are nulled on failure so that every path assigns them; callers
                // must check the returned error first.
                fCOM_I = null;
                fCOM_U = null;
                return Err;
            }
        }

        /// <summary>
        /// Inserts one RAW_Alarm with the prepared insert command, filling indexes 0 to 7 in the
        /// order Prepare_InsertUpdateRawAlarm added them. A transaction is opened and finished here
        /// only when the caller passes none.
        /// </summary>
        private Exception Insert_RawAlarm_Prepared
            (RAW_Alarm DpRawAlarm, IDbCommand fCOM_I, IDbTransaction dbTA = null)
        {
            bool bflg_KeineTransaktion = (dbTA == null) ? true : false;
            try
            {
                if (dbTA == null)
                    dbTA = this.dbCONRAW.BeginTransaction();
                // The reused command is rebound to the transaction actually in use for this call.
                fCOM_I.Transaction = dbTA;
                // Add Parameterinstanzen zu Insert
                ((DbParameter)fCOM_I.Parameters[0]).Value = DpRawAlarm.Ds_Id;   // DSId
                ((DbParameter)fCOM_I.Parameters[1]).Value = DpRawAlarm.Alarm_Id;
                ((DbParameter)fCOM_I.Parameters[2]).Value = DpRawAlarm.Ref_Id;
                ((DbParameter)fCOM_I.Parameters[3]).Value = DpRawAlarm.Alarm_Timestamp;
                ((DbParameter)fCOM_I.Parameters[4]).Value = DpRawAlarm.Alarm_Text;
                ((DbParameter)fCOM_I.Parameters[5]).Value = DpRawAlarm.Alarm_Status;
                ((DbParameter)fCOM_I.Parameters[6]).Value = DpRawAlarm.User_Quit;
                ((DbParameter)fCOM_I.Parameters[7]).Value = DpRawAlarm.SysId;

                // execute sql-command
                fCOM_I.ExecuteNonQuery();
                // commit
                if (bflg_KeineTransaktion)
                    dbTA.Commit();
                // Null reports a successful insert; an own transaction has already been committed
                // at this point.
                return null;
            }
            catch (Exception Err)
            {

                // Only a transaction opened here is rolled back, and Rollback errors are swallowed
                // so the insert error is what the caller receives.
                if (bflg_KeineTransaktion)
                {
                    try { dbTA.Rollback(); }
                    catch { }// try
                }

                return Err;
            }
        }
    }

}
