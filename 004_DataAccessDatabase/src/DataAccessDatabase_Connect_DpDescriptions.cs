/*
 * Opens the two databases this class holds, PREP and RAW, and creates them on request. It brings
 * their table structure up to date and reads and writes rows of PREP_DP_DESCRIPTION. Both
 * connections come from one factory built on the first connect call, and later calls share that
 * factory, the two connection fields and the aktDbVersion field. Connect_All opens RAW before PREP
 * because the RAW structure check loads aktDbVersion, which the PREP check then tests. Each
 * description method has a private overload that takes an optional transaction and opens, commits
 * or rolls back its own when given null. Failures are mostly returned as Exception values, with
 * null meaning success.
 */
using DataAccess_Base;
using DataPreparerToolsAndDef;
using TalriTra;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Threading;
using DataPreparer_Config;



namespace DataAccess_Database
{
    public partial class DataAccessDatabase : IFRAKONET_DataAccess
    {
        /// <summary>
        /// Upgrades the PREP schema in two stages, each in its own transaction on dbCONPREP. The
        /// version 0 to 1 stage runs only while aktDbVersion is below 1. That field is set
        /// elsewhere, for example by Update_DB_Structure_RAW, so its value here depends on which
        /// connect ran first. A failing stage rolls back and returns its exception. The 1 to 2
        /// stage then runs on every call that reaches it.
        /// </summary>
        private Exception Update_DB_Structure_PREP()
        {
            
            // dbTA is reused for both stages. Each stage assigns a fresh transaction before using
            // it.
            IDbTransaction dbTA = null;
            Exception ex = null;

            #region Update DB Version 0 to 1
            // The whole block is skipped once the version is at least 1, so its column and table
            // steps run only on an older database.
            if (aktDbVersion < 1)
            {
                try
                {
                    // A failure to start the transaction is returned directly, with nothing to
                    // roll back.
                    dbTA = dbCONPREP.BeginTransaction();
                }
                catch (Exception ex2)
                {
                    return ex2;
                }
                // Each step runs only while ex is still null, so the first failing step stops the
                // chain and its exception is the one reported.
                ex = Insert_GR_ACTIVE_COLUMN(dbTA);
                if (ex == null) ex = Insert_HAS_HISTORY_IN_DB_COLUMN(dbTA);
                if (ex == null) ex = CreateTable_PREP_ALARM_HISTORY(dbTA);
                if (ex == null) ex = CreateTable_PREP_ALARM_STATUS(dbTA);
                // The ID column type changes apply only to Firebird (ALTER ... TYPE is its syntax); other types
                // keep the column types created by the two table steps above.
                if (DBF.DB_Type == DB_Type.FIREBIRD)
                {
                    // Both type changes run inside the same transaction as the table creations
                    // above, so a failure here also undoes those creations.
                    if (ex == null) ex = Change_TBL_PREP_ALARM_HISTORY_Type_Of_DPid_To_INT(dbTA);
                    if (ex == null) ex = Change_TBL_PREP_ALARM_STATUS_Type_Of_DPid_To_INT(dbTA);
                }
                // The version stamp of 1 is written only when every step succeeded and the RAW
                // connection is open. If RAW is closed, the structure changes are still committed
                // without this write.
                if ((ex == null) && (aktDbVersion < 1))
                    if ((dbCONRAW.State == ConnectionState.Open))
                        ex = Write_DatabaseVersion(1);

                // Commit only on full success. Otherwise roll back, and swallow any rollback error
                // so the step's original exception is what the caller sees.
                if (ex == null)
                {
                    dbTA.Commit();
                }
                else
                {
                    try
                    {
                        dbTA.Rollback();
                    }
                    catch
                    { }
                }
                // A failed 0 to 1 stage ends the method here, so the 1 to 2 stage never runs on a
                // partly upgraded schema.
                if (ex != null) return ex;
            }
            #endregion
            #region Update DB Version 1 to 2
            // Second stage. It has no version check and runs on every PREP structure update that
            // gets this far.
            try
            {
                dbTA = dbCONPREP.BeginTransaction();
            }
            catch (Exception ex2)
            {
                return ex2;
            }
            // The result of Set_HAS_HISTORY_IN_DB_COLUMN alone decides between commit and rollback
            // for this stage.
            ex = Set_HAS_HISTORY_IN_DB_COLUMN(dbTA);
            if (ex == null) dbTA.Commit();
            else
            {
                try
                {
                    dbTA.Rollback();
                }
                catch
                { }
            }
            return ex;
            #endregion
        }

        /// <summary>
        /// Upgrades the RAW schema from version 0 to 1 in one transaction on dbCONRAW. It also
        /// loads the shared aktDbVersion field, which Update_DB_Structure_PREP tests later.
        /// </summary>
        private Exception Update_DB_Structure_RAW()
        {
            IDbTransaction dbTA = null;
            Exception ex = null;
            // The returned exception of Read_DatabaseVersion is not checked, so the version test
            // below uses whatever value aktDbVersion holds afterwards.
            Read_DatabaseVersion(out aktDbVersion);

            // At version 1 or higher there is nothing to do for RAW, so it returns null without
            // opening a transaction.
            if (aktDbVersion >= 1) return null;

            #region Update DB Version 0 to 1
            try
            {
                dbTA = dbCONRAW.BeginTransaction();
            }
            catch (Exception ex2)
            {
                return ex2;
            }
            // The three steps are chained like the PREP steps: the first failure skips the rest
            // and causes a rollback of all of them.
            ex = CreateTable_RAW_ALARM(dbTA);
            if (ex == null) ex = CreateTable_RAW_CONTROL(dbTA);
            if (ex == null) ex = Insert_SYS_ID_COLUMN_IN_TBL_RAW_ALARM(dbTA);

            if (ex == null)
            {
                dbTA.Commit();
            }
            else
            {
                try
                {
                    dbTA.Rollback();
                }
                catch
                { }
            }
            return ex;
            #endregion
        }



        /// <summary>
        /// Builds the factory and both connection objects only on the first call. Once DBF exists,
        /// a different DB_Type passed later has no effect, and both connections keep the type
        /// chosen first.
        /// </summary>
        private void CreateDBFactory(DB_Type DB_Type)
        {
            if (DBF == null)
            {
                DBF = new DBFactory(DB_Type);
                dbCONPREP = DBF.Create_DbConnection();
                dbCONRAW = DBF.Create_DbConnection();
            }
        }


        /// <summary>
        /// Opens PREP with the given connection string. If it cannot be opened and
        /// CreateNewWhenfailed is set, it creates, reopens and initialises the database and sets
        /// WasCreated. Otherwise it runs the structure update. WasCreated is true only on the
        /// create path.
        /// </summary>
        private Exception Connect_DBPREP(string ConnectionString, out bool WasCreated, bool CreateNewWhenfailed = false)
        {
            WasCreated = false;
            bool successful;
            Exception ex = null;

            // The connection string is set on the shared dbCONPREP object, so a later connect
            // replaces the one in use.
            dbCONPREP.ConnectionString = ConnectionString;
            ex = DBF.Open_DB(dbCONPREP, out successful);
            if (ex != null) return ex;

            // Open_DB separates a thrown error, returned above, from an unsuccessful open reported
            // through successful. Only the second case can lead to creation. When creation is not
            // requested, the structure update in the else branch still runs.
            if (!successful && CreateNewWhenfailed)
            {
                ex = CreateDatabase_PREP();
                if (ex != null) return ex;
                int i = 0;
                // Retries the open while the connection is not open, with i starting at 0 and
                // looping while i is at most 3. That gives up to 4 attempts, each failed one
                // followed by a 2000 ms sleep, so roughly 8 seconds of waiting at most.
                do
                {
                    ex = DBF.Open_DB(dbCONPREP, out successful);
                    if (dbCONPREP.State != ConnectionState.Open)
                        System.Threading.Thread.Sleep(2000);
                    i++;
                } while (dbCONPREP.State != ConnectionState.Open && i <= 3);

                // Only the exception from the last attempt is checked. An earlier failed attempt
                // that was followed by a successful one is not reported.
                if (ex != null) return ex;

                // Init_PREP runs only on a freshly created database, and the structure update does
                // not run on this path.
                ex = Init_PREP();
                if (ex != null) return ex;
                WasCreated = true;
            }
            else
            {
                // Update Database Tabels
                ex = Update_DB_Structure_PREP();
                // A structure update error is returned as the connect result, although the
                // connection itself stays open.
                if (ex != null) return ex;
            }
            return null;
        }

        /// <summary>
        /// The RAW counterpart of Connect_DBPREP with the same flow on dbCONRAW. On the non-create
        /// path it runs Update_DB_Structure_RAW, which also loads aktDbVersion.
        /// </summary>
        private Exception Connect_DBRAW(string ConnectionString, out bool WasCreated, bool CreateNewWhenfailed = false)
        {
            WasCreated = false;
            bool successful;
            Exception ex = null;
            dbCONRAW.ConnectionString = ConnectionString;
            ex = DBF.Open_DB(dbCONRAW, out successful);
            if (ex != null) return ex;

            // The same rule as for PREP: only an unsuccessful open without an exception, combined
            // with CreateNewWhenfailed, leads to CreateDatabase_RAW.
            if (!successful && CreateNewWhenfailed)
            {
                ex = CreateDatabase_RAW();
                if (ex != null) return ex;
                // Up to 4 open attempts with a 2000 ms pause after each one that leaves the
                // connection not open.
                int i = 0;
                do
                {
                    ex = DBF.Open_DB(dbCONRAW, out successful);
                    if (dbCONRAW.State != ConnectionState.Open)
                        System.Threading.Thread.Sleep(2000);
                    i++;
                } while (dbCONRAW.State != ConnectionState.Open && i <= 3);
                
                if (ex != null) return ex;
                // Init_RAW runs only after a creation. On this path Update_DB_Structure_RAW is not
                // called, so aktDbVersion is not read here.
                ex = Init_RAW();
                if (ex != null) return ex;

                WasCreated = true;
            }
            else
            {
                // Update Database Tabels
                ex = Update_DB_Structure_RAW();
                if (ex != null) return ex;
            }
            return null;
        }

        /// <summary>
        /// Connects one of the two databases, creating it when it cannot be opened and
        /// CreateNewWhenfailed is set. Any value outside PREP and RAW returns a
        /// DatabaseNotSupportedException instead of throwing.
        /// </summary>
        public Exception Connect(DB_Type DB_Type, DB_PREPRAW dB_PrepRaw, string ConnectionString, out bool WasCreated, bool CreateNewWhenfailed = false)
        {
            // The factory must exist before either private connect runs, since both use DBF and
            // the connection fields it creates. WasCreated is set first so the out parameter is
            // assigned even on the unsupported path.
            CreateDBFactory(DB_Type);
            WasCreated = false;
            switch (dB_PrepRaw)
            {
                case DB_PREPRAW.PREP:
                    return Connect_DBPREP(ConnectionString, out WasCreated, CreateNewWhenfailed);
                case DB_PREPRAW.RAW:
                    return Connect_DBRAW(ConnectionString, out WasCreated, CreateNewWhenfailed);
            }
            // Reached for any DB_PREPRAW value the switch does not handle. The exception is
            // returned, not thrown.
            return new DatabaseNotSupportedException($"Die Datenbankart {dB_PrepRaw} wird nicht unterstützt!");
        }

        /// <summary>
        /// Same as the overload above, but never creates a missing database. The WasCreated result
        /// is discarded into tmp.
        /// </summary>
        public Exception Connect(DB_Type DB_Type, DB_PREPRAW dB_PrepRaw, string ConnectionString)
        {
            CreateDBFactory(DB_Type);
            bool tmp;
            switch (dB_PrepRaw)
            {
                case DB_PREPRAW.PREP:
                    return Connect_DBPREP(ConnectionString, out tmp, false);
                case DB_PREPRAW.RAW:
                    return Connect_DBRAW(ConnectionString, out tmp, false);
            }
            return new DatabaseNotSupportedException($"Die Datenbankart {dB_PrepRaw} wird nicht unterstützt!");
        }

        /// <summary>
        /// Loads the stored configuration and connects one database with its configured name, host,
        /// user and password, without creating it when missing. A configuration load error is
        /// returned before any factory or connection is built.
        /// </summary>
        public Exception Connect(DB_PREPRAW dB_PrepRaw)
        {
            DatapreparerConfig config;

            Exception ex = DatapreparerConfig.LoadConfig(out config);
            if (ex != null) return ex;
            // The factory is built here from the configured type, so the Connect call below, which
            // calls CreateDBFactory again, finds DBF already set.
            CreateDBFactory(config.DB_Type);

            try
            {

                // The two cases differ only in the database name taken from the configuration for
                // the connection string.
                switch (dB_PrepRaw)
                {
                    case DB_PREPRAW.PREP:
                        {
                            string ConnString = SetConnectionString(config.DB_Hostname, config.DB_DatabaseName_PREP, config.DB_UserName, config.DB_Password);
                            ex = Connect(config.DB_Type, dB_PrepRaw, ConnString);
                            break;
                        }
                    case DB_PREPRAW.RAW:
                        {
                            string ConnString = SetConnectionString(config.DB_Hostname, config.DB_DatabaseName_RAW, config.DB_UserName, config.DB_Password);
                            ex = Connect(config.DB_Type, dB_PrepRaw, ConnString);
                            break;
                        }
                    // This throw is caught by the surrounding try and handed back as the return
                    // value.
                    default: throw new DatabaseNotSupportedException($"Die Datebank {dB_PrepRaw} wird nicht unterstützt!");
                }
                return ex;
            }
            catch (Exception ex2)
            {
                return ex2;
            }
        }

        /// <summary>
        /// Connects RAW, then PREP, from the stored configuration, creating either one that cannot
        /// be opened. It stops at the first error. Whether either database was created is not
        /// reported to the caller.
        /// </summary>
        public Exception Connect_All()
        {
            DatapreparerConfig config;

            Exception ex = DatapreparerConfig.LoadConfig(out config);
            if (ex != null) return ex;
            // When DBF already exists, the configured type is not applied, and the connections
            // keep the type of the first call.
            CreateDBFactory(config.DB_Type);

            try
            {
                bool CreateNewWhenFailed = true;
                bool WasCreatedWhenFailed;
                // RAW goes first. On an existing RAW database its structure update loads
                // aktDbVersion, and the PREP update then tests that value. PREP's version write
                // also requires the RAW connection to be open.
                string ConnString = SetConnectionString(config.DB_Hostname, config.DB_DatabaseName_RAW, config.DB_UserName, config.DB_Password);
                ex = Connect(config.DB_Type, DB_PREPRAW.RAW, ConnString, out WasCreatedWhenFailed, CreateNewWhenFailed);
                if (ex != null) return ex;
                // The same host and credentials are used for both databases. Only the database
                // name differs.
                ConnString = SetConnectionString(config.DB_Hostname, config.DB_DatabaseName_PREP, config.DB_UserName, config.DB_Password);
                ex = Connect(config.DB_Type, DB_PREPRAW.PREP, ConnString, out WasCreatedWhenFailed, CreateNewWhenFailed);
                if (ex != null) return ex;
                
                return null;
            }
            catch (Exception ex2)
            {
                return ex2;
            }
        }

        /// <summary>
        /// Closes the chosen connection. A value other than PREP or RAW closes nothing and returns
        /// null. A Close error is returned.
        /// </summary>
        public Exception Disconnect(DB_PREPRAW dB_PrepRaw)
        {
            try
            {
                // The connection objects are closed, not disposed, so a later Connect can reopen
                // them with a new connection string.
                switch (dB_PrepRaw)
                {
                    case DB_PREPRAW.PREP:
                        {
                            dbCONPREP.Close();
                            break;
                        }
                    case DB_PREPRAW.RAW:
                        {
                            dbCONRAW.Close();
                            break;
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
        /// Both closes are always attempted, even when the first one fails.
        /// </summary>
        public Exception Disconnect_All()
        {
            Exception ex1 = Disconnect(DB_PREPRAW.PREP);
            Exception ex2 = Disconnect(DB_PREPRAW.RAW);
            // When both fail, the PREP error is returned and the RAW error is dropped.
            if (ex1 != null) return ex1;
            else if (ex2 != null) return ex2;
            return null;
        }


        /// <summary>
        /// Public form that runs the read in its own transaction.
        /// </summary>
        public Exception Read_DpDescription(uint SysId, out DP_Description DpDescription)
        {
            return Read_DpDescription(SysId, out DpDescription, null);
        }

        /// <summary>
        /// Reads the PREP_DP_DESCRIPTION row for one SysId into a new DP_Description. On any error,
        /// including a missing row, DpDescription is set to null and the exception is returned. The
        /// transaction is committed or rolled back only when this method opened it.
        /// </summary>
        private Exception Read_DpDescription(uint SysId, out DP_Description DpDescription, IDbTransaction dbTA)
        {
            // startTA records whether this call owns the transaction. A transaction passed in by a
            // caller is never committed or rolled back here.
            bool startTA = (dbTA == null);
            DpDescription = new DP_Description();

            try
            {
                // Open Transaction
                if (dbTA == null) dbTA = dbCONPREP.BeginTransaction();


                // Columns are read by position below (0 to 24), so this SELECT * depends on the
                // table's column order.
                string cmd = "SELECT * FROM PREP_DP_DESCRIPTION WHERE SYS_ID=@SysId";
                IDbCommand dbComm = DBF.Create_DbCommand(cmd, dbCONPREP, dbTA);

                // SysId is passed as a uint value with an Int parameter type. How that value is
                // converted is left to DBF.Create_DbParameter.
                dbComm.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int, SysId));
                DbDataReader reader = (DbDataReader)dbComm.ExecuteReader();

                using (reader)
                {
                    // If several rows matched, each one overwrites the same object, so the last
                    // row read wins.
                    while (reader.Read())
                    {
                        DpDescription.SysId = (uint)reader.GetInt32(0);
                        // Casting the Int16 through ushort maps negative stored values into 0 to
                        // 65535. For example, -1 becomes 65535.
                        DpDescription.DsId = (uint)(ushort)reader.GetInt16(1);
                        DpDescription.GrId = (uint)(ushort)reader.GetInt16(2);
                        // DP_ID is read as Int32 but cast to ushort, which keeps only the low 16
                        // bits. For example, 70000 becomes 4464.
                        DpDescription.DpId = (uint)(ushort)reader.GetInt32(3);
                        DpDescription.DP_Name = reader.GetString(4).Trim();
                        DpDescription.Read_Name = reader.GetString(5).Trim();
                        DpDescription.UserDefined_Name = reader.GetString(6).Trim();
                        DpDescription.Field = reader.GetString(7).Trim();
                        DpDescription.Medium = reader.GetString(8).Trim();
                        DpDescription.Location = reader.GetString(9).Trim();
                        DpDescription.Comment = reader.GetString(MAXUNITLENGTH).Trim();
                        DpDescription.Unit = reader.GetString(11).Trim();
                        DpDescription.Processing = reader.GetInt16(12);
                        DpDescription.Processing_Prep = reader.GetInt16(13);
                        DpDescription.DpType = reader.GetInt16(14);
                        DpDescription.Native_Interval_sec = (uint)reader.GetInt32(15);
                        DpDescription.FirstTimeStamp = reader.GetDateTime(16);
                        DpDescription.LastTimeStamp = reader.GetDateTime(17);
                        DpDescription.LastValue = reader.GetDouble(18);
                        DpDescription.LastValueDiff = reader.GetDouble(19);
                        DpDescription.LastStatus = reader.GetInt16(20);
                        DpDescription.LastValidTimeStamp = reader.GetDateTime(21);
                        DpDescription.ValueOffset = reader.GetDouble(22);
                        // A NULL HAS_HISTORY_IN_DB gives a null HasHistoryInDB instead of an
                        // exception from GetInt16.
                        DpDescription.HasHistoryInDB = reader.IsDBNull(23) ? (Int16?)null : reader.GetInt16(23);
                        DpDescription.Status = reader.GetInt16(24);
                    }
                }

                // A zero SysId after the loop is reported as not found. A stored SYS_ID of 0 also
                // ends up here. The throw goes into the catch below, which rolls back and returns
                // it.
                if (DpDescription.SysId == 0) throw new DatapointNotFoundInDPDescriptionTableException(string.Format(Properties.Resources.ErrDatapointNotFound, TalriTra.FTools.GetSysIdStr(SysId)));

                // The commit comes after the reader's using block, so the reader is closed before
                // the transaction ends.
                if (startTA)
                {
                    // Commit Transaktion
                    dbTA.Commit();
                }
                return null;
            }
            catch (Exception ex)
            {
                // The rollback error is swallowed so the exception that caused the failure is the
                // one returned.
                if (startTA)
                {
                    try
                    {
                        // Rollback Transaktion because is not commited yet
                        dbTA.Rollback();
                    }
                    catch
                    { }
                }

                // On failure the out value is null, not the partly filled object.
                DpDescription = null;
                return ex;
            }
        }

        /// <summary>
        /// Reads description rows into a list keyed and sorted by SysId. When both DsId and GrId
        /// are above 0, it reads the rows of that pair. Otherwise it reads the whole table. On
        /// error the list is null and the exception is returned.
        /// </summary>
        private Exception Read_DpDescriptions(ushort DsId, ushort GrId, out SortedList<uint, DP_Description> DpDescriptions, IDbTransaction dbTA = null)
        {
            DpDescriptions = new SortedList<uint, DP_Description>();
            bool startTA = (dbTA == null);

            try
            {
                // Open Transaction
                if (dbTA == null) dbTA = dbCONPREP.BeginTransaction();
                string cmd;
                IDbCommand dbComm;

                // A single zero ID, for example DsId 3 with GrId 0, is not a partial filter. It
                // falls through to reading every row.
                if ((DsId > 0) && (GrId > 0))
                {
                    cmd = "SELECT * FROM PREP_DP_DESCRIPTION WHERE DS_ID=@DSId AND GR_ID=@GrId";
                    dbComm = DBF.Create_DbCommand(cmd, dbCONPREP, dbTA);

                    dbComm.Parameters.Add(DBF.Create_DbParameter("@DSId", SqlDbType.Int, DsId));
                    dbComm.Parameters.Add(DBF.Create_DbParameter("@GrId", SqlDbType.Int, GrId));
                }
                else
                {
                    // Without a WHERE clause, no parameters are added.
                    cmd = "SELECT * FROM PREP_DP_DESCRIPTION";
                    dbComm = DBF.Create_DbCommand(cmd, dbCONPREP, dbTA);
                }


                DbDataReader reader = (DbDataReader)dbComm.ExecuteReader();
                using (reader)
                {
                    // Each row becomes a new DP_Description, with the same column positions and
                    // casts as the single-row read.
                    while (reader.Read())
                    {
                        DP_Description DpDescription = new DP_Description();
                        DpDescription.SysId = (uint)reader.GetInt32(0);
                        DpDescription.DsId = (uint)(ushort)reader.GetInt16(1);
                        DpDescription.GrId = (uint)(ushort)reader.GetInt16(2);
                        DpDescription.DpId = (uint)(ushort)reader.GetInt32(3);
                        DpDescription.DP_Name = reader.GetString(4).Trim();
                        DpDescription.Read_Name = reader.GetString(5).Trim();
                        DpDescription.UserDefined_Name = reader.GetString(6).Trim();
                        DpDescription.Field = reader.GetString(7).Trim();
                        DpDescription.Medium = reader.GetString(8).Trim();
                        DpDescription.Location = reader.GetString(9).Trim();
                        DpDescription.Comment = reader.GetString(MAXUNITLENGTH).Trim();
                        DpDescription.Unit = reader.GetString(11).Trim();
                        DpDescription.Processing = reader.GetInt16(12);
                        DpDescription.Processing_Prep = reader.GetInt16(13);
                        DpDescription.DpType = reader.GetInt16(14);
                        DpDescription.Native_Interval_sec = (uint)reader.GetInt32(15);
                        DpDescription.FirstTimeStamp = reader.GetDateTime(16);
                        DpDescription.LastTimeStamp = reader.GetDateTime(17);
                        DpDescription.LastValue = reader.GetDouble(18);
                        DpDescription.LastValueDiff = reader.GetDouble(19);
                        DpDescription.LastStatus = reader.GetInt16(20);
                        DpDescription.LastValidTimeStamp = reader.GetDateTime(21);
                        DpDescription.ValueOffset = reader.GetDouble(22);
                        // Any failure reading column 23 here, not only a NULL, sets HasHistoryInDB
                        // to null instead of aborting the read.
                        try
                        {
                            DpDescription.HasHistoryInDB = reader.GetInt16(23);
                        }
                        catch
                        {
                            DpDescription.HasHistoryInDB = null;
                        }
                        DpDescription.Status = reader.GetInt16(24);

                        // SortedList.Add throws on a duplicate SysId. The catch below then returns
                        // the exception and discards the whole list.
                        DpDescriptions.Add(DpDescription.SysId, DpDescription);
                    }
                }

                if (startTA)
                {
                    // Commit Transaktion
                    dbTA.Commit();
                }
                return null;
            }
            catch (Exception ex)
            {
                // The partly filled list is dropped so callers never see an incomplete result.
                DpDescriptions = null;
                if (startTA)
                {
                    try
                    {
                        // Rollback Transaktion because is not commited yet
                        dbTA.Rollback();
                    }
                    catch
                    { }
                }
                return ex;
            }
        }

        public Exception Read_DpDescriptions(ushort DsId, ushort GrId, out SortedList<uint, DP_Description> DpDescriptions)
        {
            return Read_DpDescriptions(DsId, GrId, out DpDescriptions, null);
        }

        /// <summary>
        /// Inserts one row built from every field of DpDescription. It uses the given transaction,
        /// or its own one that it commits or rolls back. A primary key violation comes back as the
        /// DbException, which Write_DpDescription uses to decide whether to update instead.
        /// </summary>
        private Exception Insert_DpDescription(DP_Description DpDescription, IDbTransaction dbTA = null)
        {
            // startTA marks ownership, so inside a batch the caller's transaction is left open for
            // the caller to finish.
            bool startTA = (dbTA == null);

            try
            {
                // Open Transaction
                if (dbTA == null) dbTA = dbCONPREP.BeginTransaction();

                byte tmpByteDsId, tmpByteGrId;
                ushort tmpShortDpId;

                TalriTra.FTools.GetIDsFromSysID(DpDescription.SysId, out tmpByteDsId, out tmpByteGrId, out tmpShortDpId);

                // VALUES without a column list, so the 25 parameters must follow the table's
                // column order exactly, the same order the readers use for positions 0 to 24.
                string cmd = "INSERT INTO PREP_DP_DESCRIPTION VALUES(@SysId, @DsId, @GrId, @DpId, @DP_Name, @Read_Name, @UserDefined_Name ,@Field, " +
                                                                    "@Medium, @Location, @Comment, @Unit, @Processing, @processing_prep, @DpType, @Native_Interval_sec, " +
                                                                    "@FirstTimeStamp, @LastTimeStamp, @LastValue, @LastValueDiff, @LastStatus, @LastValidTimeStamp, " +
                                                                    "@ValueOffset, @HasHistoryInDb, @Status)";

                IDbCommand dbComm = DBF.Create_DbCommand(cmd, dbCONPREP, dbTA);

                dbComm.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int, DpDescription.SysId));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@DsId", SqlDbType.SmallInt, DpDescription.DsId));
				dbComm.Parameters.Add(DBF.Create_DbParameter("@GrId", SqlDbType.SmallInt, DpDescription.GrId));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@DpId", SqlDbType.Int, DpDescription.DpId));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@DP_Name", SqlDbType.Char, DpDescription.DP_Name));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@Read_Name", SqlDbType.Char, DpDescription.Read_Name));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@UserDefined_Name", SqlDbType.Char, DpDescription.UserDefined_Name));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@Field", SqlDbType.Char, DpDescription.Field));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@Medium", SqlDbType.Char, DpDescription.Medium));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@Location", SqlDbType.Char, DpDescription.Location));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@Comment", SqlDbType.Char, DpDescription.Comment));
                // Unit is cut to at most MAXUNITLENGTH characters before it is stored. A shorter
                // Unit is passed unchanged.
                string UnitToSave = DpDescription.Unit.Length > MAXUNITLENGTH ? DpDescription.Unit.Substring(0, MAXUNITLENGTH) : DpDescription.Unit;
                dbComm.Parameters.Add(DBF.Create_DbParameter("@Unit", SqlDbType.Char, UnitToSave));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@Processing", SqlDbType.SmallInt, DpDescription.Processing));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@Processing_prep", SqlDbType.SmallInt, DpDescription.Processing_Prep));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@DpType", SqlDbType.SmallInt, DpDescription.DpType));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@Native_Interval_sec", SqlDbType.Int, DpDescription.Native_Interval_sec));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@FirstTimeStamp", SqlDbType.DateTime, DpDescription.FirstTimeStamp));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@LastTimeStamp", SqlDbType.DateTime, DpDescription.LastTimeStamp));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@LastValue", SqlDbType.Float, DpDescription.LastValue));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@LastValueDiff", SqlDbType.Float, DpDescription.LastValueDiff));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@LastStatus", SqlDbType.SmallInt, DpDescription.LastStatus));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@LastValidTimeStamp", SqlDbType.DateTime, DpDescription.LastValidTimeStamp));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@ValueOffset", SqlDbType.Float, DpDescription.ValueOffset));
                // HasHistoryInDB is nullable. How a null value is written is left to
                // DBF.Create_DbParameter.
                dbComm.Parameters.Add(DBF.Create_DbParameter("@HasHistoryInDb", SqlDbType.SmallInt, DpDescription.HasHistoryInDB));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@Status", SqlDbType.SmallInt, DpDescription.Status));
                dbComm.ExecuteNonQuery();

                if (startTA)
                {
                    // Commit Transaktion
                    dbTA.Commit();
                }
                return null;
            }
            catch (Exception ex)
            {
                if (startTA)
                {
                    try
                    {
                        // Rollback Transaktion because is not commited yet
                        dbTA.Rollback();
                    }
                    catch
                    { }
                }
                return ex;
            }

        }

        /// <summary>
        /// Overwrites every column of the row whose SYS_ID equals DpDescription.SysId. It uses the
        /// given transaction or its own. The affected row count is not checked, so a SysId with no
        /// row updates nothing and still returns null.
        /// </summary>
        private Exception Update_DpDescription(DP_Description DpDescription, IDbTransaction dbTA = null)
        {
            bool startTA = (dbTA == null);

            try
            {
                // Open Transaction
                if (dbTA == null) dbTA = dbCONPREP.BeginTransaction();

                byte tmpByteDsId, tmpByteGrId;
                ushort tmpShortDpId;

                TalriTra.FTools.GetIDsFromSysID(DpDescription.SysId, out tmpByteDsId, out tmpByteGrId, out tmpShortDpId);

                // SYS_ID is set to the same value it is matched on, so the key of the row does not
                // change.
                string cmd = "UPDATE PREP_DP_DESCRIPTION " +
                                "SET " +
                                "SYS_ID=@SysId," +
                                "DS_ID=@DsId," +
                                "GR_ID=@GrId," +
                                "DP_ID=@DpId," +
                                "DP_NAME=@DP_Name," +
                                "Read_Name=@Read_Name," +
                                "USERDEFINED_NAME=@UserDefined_Name," +
                                "FIELD=@Field," +
                                "MEDIUM=@Medium," +
                                "LOCATION=@Location," +
                                "COMMENT=@Comment," +
                                "UNIT=@Unit," +
                                "PROCESSING=@Processing," +
                                "PROCESSING_PREP=@Processing_prep," +
                                "DP_TYPE=@DpType," +
                                "NATIVE_INTERVAL_SEC=@Native_Interval_sec," +
                                "FIRST_TIMESTAMP=@FirstTimeStamp," +
                                "LAST_TIMESTAMP=@LastTimeStamp," +
                                "LAST_VALUE=@LastValue," +
                                "LAST_VALUE_DIFF=@LastValueDiff," +
                                "LAST_STATUS=@LastStatus," +
                                "LAST_VALID_TIMESTAMP=@LastValidTimeStamp," +
                                "VALUE_OFFSET=@ValueOffset," +
                                "HAS_HISTORY_IN_DB=@HasHistoryInDB, " +
                                "STATUS=@Status " +
                                "WHERE SYS_ID=@SysId";

                // Parameters are added in the order they appear in the SET list, with @SysId first
                // because it is also used in WHERE.
                IDbCommand dbComm = DBF.Create_DbCommand(cmd, dbCONPREP, dbTA);

                dbComm.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int, DpDescription.SysId));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@DsId", SqlDbType.SmallInt, DpDescription.DsId));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@GrId", SqlDbType.SmallInt, DpDescription.GrId));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@DpId", SqlDbType.Int, DpDescription.DpId));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@DP_Name", SqlDbType.Char, DpDescription.DP_Name));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@Read_Name", SqlDbType.Char, DpDescription.Read_Name));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@UserDefined_Name", SqlDbType.Char, DpDescription.UserDefined_Name));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@Field", SqlDbType.Char, DpDescription.Field));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@Medium", SqlDbType.Char, DpDescription.Medium));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@Location", SqlDbType.Char, DpDescription.Location));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@Comment", SqlDbType.Char, DpDescription.Comment));
                string UnitToSave = DpDescription.Unit.Length > MAXUNITLENGTH ? DpDescription.Unit.Substring(0, MAXUNITLENGTH) : DpDescription.Unit;
                dbComm.Parameters.Add(DBF.Create_DbParameter("@Unit", SqlDbType.Char, UnitToSave));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@Processing", SqlDbType.SmallInt, DpDescription.Processing));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@Processing_prep", SqlDbType.SmallInt, DpDescription.Processing_Prep));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@DpType", SqlDbType.SmallInt, DpDescription.DpType));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@Native_Interval_sec", SqlDbType.Int, DpDescription.Native_Interval_sec));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@FirstTimeStamp", SqlDbType.DateTime, DpDescription.FirstTimeStamp));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@LastTimeStamp", SqlDbType.DateTime, DpDescription.LastTimeStamp));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@LastValue", SqlDbType.Float, DpDescription.LastValue));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@LastValueDiff", SqlDbType.Float, DpDescription.LastValueDiff));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@LastStatus", SqlDbType.SmallInt, DpDescription.LastStatus));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@LastValidTimeStamp", SqlDbType.DateTime, DpDescription.LastValidTimeStamp));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@ValueOffset", SqlDbType.Float, DpDescription.ValueOffset));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@HasHistoryInDB", SqlDbType.SmallInt, DpDescription.HasHistoryInDB));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@Status", SqlDbType.SmallInt, DpDescription.Status));
                // The row count returned by ExecuteNonQuery is discarded.
                dbComm.ExecuteNonQuery();

                if (startTA)
                {
                    // Commit Transaktion
                    dbTA.Commit();
                }

                return null;
            }
            catch (Exception ex)
            {
                if (startTA)
                {
                    try
                    {
                        // Rollback Transaktion because is not commited yet
                        dbTA.Rollback();
                    }
                    catch
                    { }
                }
                return ex;
            }
        }


        /// <summary>
        /// Changes only NATIVE_INTERVAL_SEC of one row, always in its own transaction. An unmatched
        /// SysId changes nothing and returns null.
        /// </summary>
        public Exception Update_NativeIntervalInDescription(uint SysId,uint Native_Interval_sec)
        {
            IDbTransaction dbTA = null;

            try
            {
                // Open Transaction
                dbTA = dbCONPREP.BeginTransaction();

                string cmd = "UPDATE PREP_DP_DESCRIPTION " +
                                "SET " +
                                "NATIVE_INTERVAL_SEC=@Native_Interval_sec " +
                                "WHERE SYS_ID=@SysId";

                IDbCommand dbComm = DBF.Create_DbCommand(cmd, dbCONPREP, dbTA);

                dbComm.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int, SysId));
                dbComm.Parameters.Add(DBF.Create_DbParameter("@Native_Interval_sec", SqlDbType.Int, Native_Interval_sec));
                dbComm.ExecuteNonQuery();

                // Commit Transaktion
                dbTA.Commit();

                return null;
            }
            catch (Exception ex)
            {
                // If BeginTransaction itself failed, dbTA is still null. The rollback then throws
                // and is swallowed, and the original exception is returned.
                try
                {
                    // Rollback Transaktion because is not commited yet
                    dbTA.Rollback();
                }
                catch
                { }
                return ex;
            }
        }

        /// <summary>
        /// Writes one description as an insert, an update, or an insert that falls back to an
        /// update, all in one transaction. The transaction is either the one passed in or one owned
        /// and finished here.
        /// </summary>
        private Exception Write_DpDescription(DP_Description DpDescription, DBImportMode ImportMode, IDbTransaction dbTA = null)
        {
            bool startTA = (dbTA == null);

            // A failure to start the transaction is returned before any write is attempted.
            try
            {
                // Open Transaction
                if (dbTA == null) dbTA = dbCONPREP.BeginTransaction();
            }
            catch(Exception ex)
            {
                return ex;
            }

            Exception ex2 = null;
            // An ImportMode value not listed here writes nothing. ex2 stays null, and an owned
            // transaction is committed empty.
            switch (ImportMode)
            {
                case DBImportMode.Insert_or_UpdateWhenExists:
                    ex2 = Insert_DpDescription(DpDescription, dbTA);
                    // Only a DbException that DBF classifies as a primary key violation turns the
                    // insert into an update. Any other insert error is returned as it is.
                    if ((ex2 != null) && (ex2 is DbException))
                    {
                        if (DBF.IsPrimaryKeyViolation((DbException)ex2))
                            ex2 = Update_DpDescription(DpDescription, dbTA);
                    }
                    break;

                case DBImportMode.Insert_Only:
                    ex2 = Insert_DpDescription(DpDescription, dbTA);
                    break;

                case DBImportMode.Update_Only:
                    ex2 = Update_DpDescription(DpDescription, dbTA);
                    break;
            }

            // Commit or rollback happens only when this call opened the transaction. Otherwise the
            // result is only passed back to the caller, who owns dbTA.
            if (ex2 == null)
            {
                if (startTA)
                {
                    // Commit Transaktion
                    dbTA.Commit();
                }
            }
            else
            {
                if (startTA)
                {
                    try
                    {
                        // Rollback Transaktion because is not commited yet
                        dbTA.Rollback();
                    }
                    catch
                    { }
                }
            }
            return ex2;
        }

        /// <summary>
        /// Public form that gives the write its own transaction.
        /// </summary>
        public Exception Write_DpDescription(DP_Description DpDescription, DBImportMode ImportMode)
        {
            return Write_DpDescription(DpDescription, ImportMode, null);
        }

        /// <summary>
        /// Writes all descriptions in one transaction, in ascending SysId order from the
        /// SortedList. The first error stops the loop and rolls back every row written so far, so
        /// the batch is stored either in full or not at all.
        /// </summary>
        public Exception Write_DPDescriptions(SortedList<uint, DP_Description> DpDescriptions, DBImportMode ImportMode)
        {
            IDbTransaction dbTA;
            try
            {
                // Open Transaction
                dbTA = dbCONPREP.BeginTransaction();
            }
            catch(Exception ex)
            {
                return ex;
            }

            Exception ex2 = null;
            // Each write gets dbTA, so none of the single writes commits or rolls back on its own.
            foreach (DP_Description DpDescription in DpDescriptions.Values)
            {
                ex2 = Write_DpDescription(DpDescription, ImportMode, dbTA);
                // Remaining descriptions are skipped after the first failure, and the rollback
                // below undoes the earlier ones.
                if (ex2 != null) break;
            }
            // An empty list leaves ex2 null, so an empty transaction is committed and null is
            // returned.
            if (ex2 == null)
            {
                // Commit Transaktion
                dbTA.Commit();
            }
            else
            {
                try
                {
                    // Rollback Transaktion because is not commited yet
                    dbTA.Rollback();
                }
                catch
                { }
            }
            return ex2;
        }
    }
}
