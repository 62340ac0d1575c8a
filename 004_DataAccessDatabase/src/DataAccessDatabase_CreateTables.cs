/*
 * Builds the schema of both stores and updates older layouts. Each create method first checks
 * whether its table or view exists and returns null if it does. Otherwise it sends CREATE through
 * the factory on the PREP or RAW connection inside the caller's transaction, then adds the primary
 * key with a separate ALTER TABLE. The update methods add or retype columns on existing tables and
 * move each added column to the position a fresh CREATE TABLE would give it. Errors raised inside
 * the try blocks are returned as an Exception, so a caller can stop at the first failure and roll
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Tools = TalriTra.FTools;

using System.Data;

using DAB = DataAccess_Base;


namespace DataAccess_Database
{
    public partial class DataAccessDatabase
    {
        #region CREATE TABLE FUCTIONS

        /// <summary>
        /// Creates the data point description table, with one row per SYS_ID. Its column list is
        /// the layout that Insert_HAS_HISTORY_IN_DB_COLUMN reproduces by placing HAS_HISTORY_IN_DB
        /// at position 24.
        /// </summary>
        Exception CreateTable_PREP_DP_DESCRIPTION(IDbTransaction dbTA)
        {
            // The existence check runs before the try, so an exception it throws reaches the
            // caller instead of being returned. An existing table is left as it is even if it
            // lacks columns; the update methods below add them.
            if (TableExists(dbCONPREP, "PREP_DP_DESCRIPTION", dbTA))
                return null;

            try
            {
                IDbCommand c;
                string myTable;

                // Column types come from DBF.Get_DBTypeName, so the same SqlDbType list yields the
                // type names the factory supplies. Counting SYS_ID as column 1, HAS_HISTORY_IN_DB
                // is column 24 and STATUS is column 25.
                myTable = "CREATE TABLE PREP_DP_DESCRIPTION ( " +
                            "SYS_ID " + DBF.Get_DBTypeName(SqlDbType.Int) + " NOT NULL," +
                            "DS_ID " + DBF.Get_DBTypeName(SqlDbType.SmallInt) + "," +
                            "GR_ID " + DBF.Get_DBTypeName(SqlDbType.SmallInt) + "," +
                            "DP_ID " + DBF.Get_DBTypeName(SqlDbType.Int) + "," +
                            "DP_NAME " + DBF.Get_DBTypeName(SqlDbType.Char) + "(200)," +
                            "READ_NAME " + DBF.Get_DBTypeName(SqlDbType.Char) + "(200)," +
                            "USERDEFINED_NAME " + DBF.Get_DBTypeName(SqlDbType.Char) + "(200)," +
                            "FIELD " + DBF.Get_DBTypeName(SqlDbType.Char) + "(200)," +
                            "MEDIUM " + DBF.Get_DBTypeName(SqlDbType.Char) + "(200)," +
                            "LOCATION " + DBF.Get_DBTypeName(SqlDbType.Char) + "(200)," +
                            "COMMENT " + DBF.Get_DBTypeName(SqlDbType.Char) + "(200)," +
                            "UNIT " + DBF.Get_DBTypeName(SqlDbType.Char) + "(" + MAXUNITLENGTH.ToString() + ")," +
                            "PROCESSING " + DBF.Get_DBTypeName(SqlDbType.SmallInt) + "," +
                            "PROCESSING_PREP " + DBF.Get_DBTypeName(SqlDbType.SmallInt) + "," +
                            "DP_TYPE " + DBF.Get_DBTypeName(SqlDbType.SmallInt) + "," +
                            "NATIVE_INTERVAL_SEC " + DBF.Get_DBTypeName(SqlDbType.Int) + "," +
                            "FIRST_TIMESTAMP " + DBF.Get_DBTypeName(SqlDbType.DateTime) + "," +
                            "LAST_TIMESTAMP " + DBF.Get_DBTypeName(SqlDbType.DateTime) + "," +
                            "LAST_VALUE " + DBF.Get_DBTypeName(SqlDbType.Float) + "," +
                            "LAST_VALUE_DIFF " + DBF.Get_DBTypeName(SqlDbType.Float) + "," +
                            "LAST_STATUS " + DBF.Get_DBTypeName(SqlDbType.SmallInt) + "," +
                            "LAST_VALID_TIMESTAMP " + DBF.Get_DBTypeName(SqlDbType.DateTime) + "," +
                            "VALUE_OFFSET " + DBF.Get_DBTypeName(SqlDbType.Float) + "," +
                            "HAS_HISTORY_IN_DB " + DBF.Get_DBTypeName(SqlDbType.SmallInt) + "," +
                            "STATUS " + DBF.Get_DBTypeName(SqlDbType.SmallInt) +
                            " ) ";
                // The command is bound to the PREP connection and the caller's transaction, so a
                // rollback in the caller undoes it along with the other steps.
                c = DBF.Create_DbCommand(myTable, dbCONPREP, dbTA);
                c.ExecuteNonQuery();

                //now primary key
                myTable = "ALTER TABLE " + "PREP_DP_DESCRIPTION" + " ADD CONSTRAINT " +
                                    "PK_PREP_DP_DESCRIPTION" + " PRIMARY KEY (SYS_ID)";
                // The primary key is added by a second statement once the table exists. If that
                // statement fails, the exception is returned, and the table created just before
                // stays in the open transaction.
                c = DBF.Create_DbCommand(myTable, dbCONPREP, dbTA);
                c.ExecuteNonQuery();

                return null;
            }
            catch (Exception exc)
            {
                // The error is handed back as a value. Init_PREP checks it, stops at the first
                // non-null result and rolls back.
                return exc;
            }
        }

        /// <summary>
        /// Creates the value table for one interval, keyed by data point and timestamp.
        /// </summary>
        Exception CreateTable_PREP_DATA(DataPreparerToolsAndDef.DBInterval dbInterval, IDbTransaction dbTA)
        {
            int myIntervalSec = (int)dbInterval;
            // For example, an interval of 3600 gives PREP_DATA_003600. A value above 604800 that
            // is neither 2592000 nor 31536000 gives null.
            string myTableName = Get_PREPDATA_TableName(DBElement.Table, dbInterval);

            // An unsupported interval is reported, not thrown, as an exception built from the
            // resource message and the interval.
            if (myTableName == null)
                return new DataPreparerToolsAndDef.IntervalNotSupportedException(
                    string.Format(Properties.Resources.ErrIntervalNotSupported, dbInterval));

            if (TableExists(dbCONPREP, myTableName, dbTA))
                return null;

            try
            {
                string myTable;
                IDbCommand c;

                // {0} is the table name from above. The column text is the same for every
                // interval, so all PREP data tables share one layout.
                myTable = string.Format(
                    "CREATE TABLE {0} ( " +
                            "SYS_ID " + DBF.Get_DBTypeName(SqlDbType.Int) + " NOT NULL," +
                            "VALUE_TIMESTAMP " + DBF.Get_DBTypeName(SqlDbType.DateTime) + " NOT NULL," +
                            "VALUE_ABS " + DBF.Get_DBTypeName(SqlDbType.Float) + "," +
                            "VALUE_DIFF " + DBF.Get_DBTypeName(SqlDbType.Float) + "," +
                            "STATUS " + DBF.Get_DBTypeName(SqlDbType.SmallInt) +
                            " ) ",
                    myTableName);
                c = DBF.Create_DbCommand(myTable, dbCONPREP, dbTA);
                c.ExecuteNonQuery();

                //now primary key
                myTable = string.Format(
                    "ALTER TABLE {0} ADD CONSTRAINT {1} PRIMARY KEY (SYS_ID, VALUE_TIMESTAMP)",
                    myTableName, ("PK_" + myTableName));
                // The key (SYS_ID, VALUE_TIMESTAMP) allows one row per data point per timestamp,
                // and the database rejects a second row with the same pair. The constraint is
                // named PK_ plus the table name, for example PK_PREP_DATA_003600.
                c = DBF.Create_DbCommand(myTable, dbCONPREP, dbTA);
                c.ExecuteNonQuery();

                return null;
            }
            catch (Exception exc)
            {
                return exc;
            }
        }

        /// <summary>
        /// Creates the data source table, with one row per DS_ID.
        /// </summary>
        Exception CreateTable_PREP_DS_DESCRIPTION(IDbTransaction dbTA)
        {
            if (TableExists(dbCONPREP, "PREP_DS_DESCRIPTION", dbTA))
                return null;

            try
            {
                string myTable;

                // DS_ID is the value that the group table, the data point table and both views
                // join on.
                myTable = "CREATE TABLE PREP_DS_DESCRIPTION ( " +

                            "DS_ID SMALLINT NOT NULL," +
                            "DS_NAME " + DBF.Get_DBTypeName(SqlDbType.Char) + "(200)," +
                            "DS_TYPE " + DBF.Get_DBTypeName(SqlDbType.SmallInt) + "," +
                            "DS_DESCRIPTION " + DBF.Get_DBTypeName(SqlDbType.Char) + "(200)," +
                            "DS_STATUS " + DBF.Get_DBTypeName(SqlDbType.SmallInt) +
                        " ) ";
                IDbCommand c;
                c = DBF.Create_DbCommand(myTable, dbCONPREP, dbTA);
                c.ExecuteNonQuery();

                //now primary key
                myTable = "ALTER TABLE " + "PREP_DS_DESCRIPTION" + " ADD CONSTRAINT " +
                                    "PK_PREP_DS_DESCRIPTION" + " PRIMARY KEY (DS_ID)";
                c = DBF.Create_DbCommand(myTable, dbCONPREP, dbTA);
                c.ExecuteNonQuery();

                return null;
            }
            catch (Exception exc)
            {
                return exc;
            }
        }

        /// <summary>
        /// Creates the group table. A group is identified by the pair (DS_ID, GR_ID), so the same
        /// GR_ID can occur under different data sources.
        /// </summary>
        Exception CreateTable_PREP_GR_DESCRIPTION(IDbTransaction dbTA)
        {
            if (TableExists(dbCONPREP, "PREP_GR_DESCRIPTION", dbTA))
                return null;

            try
            {
                string myTable;

                // GR_ACTIVE is the eighth column here. Insert_GR_ACTIVE_COLUMN moves it to the
                // same position on a table that lacks it.
                myTable = "CREATE TABLE PREP_GR_DESCRIPTION ( " +
                            "DS_ID " + DBF.Get_DBTypeName(SqlDbType.SmallInt) + " NOT NULL," +
                            "GR_ID " + DBF.Get_DBTypeName(SqlDbType.SmallInt) + " NOT NULL," +
                            "GR_NAME " + DBF.Get_DBTypeName(SqlDbType.Char) + "(200)," +
                            "GR_TYPE " + DBF.Get_DBTypeName(SqlDbType.SmallInt) + "," +
                            "GR_FIELD " + DBF.Get_DBTypeName(SqlDbType.Char) + "(200)," +
                            "GR_LOCATION " + DBF.Get_DBTypeName(SqlDbType.Char) + "(200)," +
                            "GR_DESCRIPTION " + DBF.Get_DBTypeName(SqlDbType.Char) + "(200)," +
                            "GR_ACTIVE " + DBF.Get_DBTypeName(SqlDbType.SmallInt) + "," +
                            "GR_STATUS " + DBF.Get_DBTypeName(SqlDbType.SmallInt) +
                            " ) ";
                IDbCommand c;
                c = DBF.Create_DbCommand(myTable, dbCONPREP, dbTA);
                c.ExecuteNonQuery();

                //now primary key
                myTable = string.Format("ALTER TABLE {0} ADD CONSTRAINT {1} PRIMARY KEY (DS_ID, GR_ID)",
                    "PREP_GR_DESCRIPTION", "PK_PREP_GR_DESCRIPTION");
                // This composite key matches the two-column join used in V_PREP_DESCRIPTION and
                // V_PREP_DATA.
                c = DBF.Create_DbCommand(myTable, dbCONPREP, dbTA);
                c.ExecuteNonQuery();

                return null;
            }
            catch (Exception exc)
            {
                return exc;
            }
        }

        /// <summary>
        /// Creates the alarm history table on the PREP connection, with the same key layout as
        /// RAW_ALARM on the RAW connection.
        /// </summary>
        Exception CreateTable_PREP_ALARM_HISTORY(IDbTransaction dbTA)
        {
            string myTablename = "PREP_ALARM_HISTORY";
            
            if (TableExists(dbCONPREP, myTablename, dbTA))
                return null;

            try
            {
                string myTable;
                IDbCommand c;

                // DP_ID is created as Int here, and
                // Change_TBL_PREP_ALARM_HISTORY_Type_Of_DPid_To_INT sets an existing table's DP_ID
                // to Int as well. USER_QUIT holds up to 200 characters, while RAW_ALARM allows 40.
                myTable = string.Format(
                    "CREATE TABLE {0} ( " +
                            "DS_ID " + DBF.Get_DBTypeName(SqlDbType.SmallInt) + " NOT NULL," +
                            "ALARM_ID " + DBF.Get_DBTypeName(SqlDbType.Int) + " NOT NULL," +
                            "REF_ID " + DBF.Get_DBTypeName(SqlDbType.SmallInt) + " NOT NULL," +
                            "ALARM_TIMESTAMP " + DBF.Get_DBTypeName(SqlDbType.DateTime) + " NOT NULL," +
                            "GR_ID " + DBF.Get_DBTypeName(SqlDbType.SmallInt) + "," +
                            "DP_ID " + DBF.Get_DBTypeName(SqlDbType.Int) + "," +
                            "ALARM_TEXT " + DBF.Get_DBTypeName(SqlDbType.Char) + "(200)," +
                            "ALARM_STATUS " + DBF.Get_DBTypeName(SqlDbType.SmallInt) + "," +
                            "USER_QUIT " + DBF.Get_DBTypeName(SqlDbType.Char) + "(200)) ", myTablename);
                c = DBF.Create_DbCommand(myTable, dbCONPREP, dbTA);
                c.ExecuteNonQuery();

                //now primary key
                myTable = string.Format("ALTER TABLE {0} ADD CONSTRAINT {1} PRIMARY KEY (DS_ID, ALARM_ID, REF_ID, ALARM_TIMESTAMP)",
                    myTablename, ("PK_" + myTablename));
                // The four-column key lets the same alarm of one source be stored many times, once
                // per REF_ID and ALARM_TIMESTAMP pair.
                c = DBF.Create_DbCommand(myTable, dbCONPREP, dbTA);
                c.ExecuteNonQuery();

                return null;
            }
            catch (Exception exc)
            {
                return exc;
            }
        }

        /// <summary>
        /// Creates the alarm status table, which holds one row per alarm with separate coming,
        /// going and quit timestamps.
        /// </summary>
        Exception CreateTable_PREP_ALARM_STATUS(IDbTransaction dbTA)
        {
            string myTablename = "PREP_ALARM_STATUS";

            if (TableExists(dbCONPREP, myTablename, dbTA))
                return null;

            try
            {
                string myTable;
                IDbCommand c;

                // SYS_ID, GR_ID and DP_ID are nullable here, so a status row can exist without a
                // linked data point.
                myTable = string.Format(
                    "CREATE TABLE {0} ( " +
                            "DS_ID " + DBF.Get_DBTypeName(SqlDbType.SmallInt) + " NOT NULL," +
                            "ALARM_ID " + DBF.Get_DBTypeName(SqlDbType.Int) + " NOT NULL," +
                            "SYS_ID " + DBF.Get_DBTypeName(SqlDbType.Int) + "," +
                            "GR_ID " + DBF.Get_DBTypeName(SqlDbType.SmallInt) + "," +
                            "DP_ID " + DBF.Get_DBTypeName(SqlDbType.Int) + "," +
                            "TIMESTAMP_COMMING " + DBF.Get_DBTypeName(SqlDbType.DateTime) + "," +
                            "TIMESTAMP_GOING " + DBF.Get_DBTypeName(SqlDbType.DateTime) + "," +
                            "TIMESTAMP_QUIT " + DBF.Get_DBTypeName(SqlDbType.DateTime) + "," +
                            "ALARM_TEXT " + DBF.Get_DBTypeName(SqlDbType.Char) + "(200), " +
                            "USER_QUIT " + DBF.Get_DBTypeName(SqlDbType.Char) + "(200)) ", myTablename);
                c = DBF.Create_DbCommand(myTable, dbCONPREP, dbTA);
                c.ExecuteNonQuery();

                //now primary key
                myTable = string.Format("ALTER TABLE {0} ADD CONSTRAINT {1} PRIMARY KEY (DS_ID, ALARM_ID)",
                    myTablename, ("PK_" + myTablename));
                // With the key (DS_ID, ALARM_ID), the database rejects a second row for the same
                // alarm of the same source.
                c = DBF.Create_DbCommand(myTable, dbCONPREP, dbTA);
                c.ExecuteNonQuery();

                return null;
            }
            catch (Exception exc)
            {
                return exc;
            }
        }

        #endregion
        
        #region CREATE TABLE FUNCTIONS - UPDATE

        /// <summary>
        /// should run max. once
        /// </summary>
        /// <param name="dbTA"></param>
        /// <returns></returns>
        Exception Insert_GR_ACTIVE_COLUMN(IDbTransaction dbTA)
        {
            // Adds GR_ACTIVE to a PREP_GR_DESCRIPTION table that lacks it. The ColumnExists guard
            // makes a repeated call return null without changing anything.
            const string TABLE_NAME = "PREP_GR_DESCRIPTION";
            const string GR_ACTIVE_COLUMN_NAME = "GR_ACTIVE";

            try
            {
                // The probe has its own try, so a failed lookup is returned before any ALTER is
                // sent.
                if (DBF.ColumnExists(dbCONPREP, dbTA, TABLE_NAME, GR_ACTIVE_COLUMN_NAME))
                    return null; //already done
            }
            catch (Exception exc)
            {
                return exc;
            }


            try
            {
                IDbCommand c;

                // New rows that omit GR_ACTIVE get 1.
                string myInsert =
                    string.Format(
                        "ALTER TABLE {0} ADD {1} SMALLINT DEFAULT 1", 
                        TABLE_NAME, GR_ACTIVE_COLUMN_NAME);
                c = DBF.Create_DbCommand(myInsert, dbCONPREP, dbTA);
                c.ExecuteNonQuery();

                // ADD appends the column last, so this moves it to position 8 to match the layout
                // of CreateTable_PREP_GR_DESCRIPTION. If this step fails, the column added above
                // stays in the caller's transaction until it commits or rolls back.
                myInsert = string.Format("ALTER TABLE {0} ALTER {1} POSITION 8",
                    TABLE_NAME, GR_ACTIVE_COLUMN_NAME);
                c = DBF.Create_DbCommand(myInsert, dbCONPREP, dbTA);
                c.ExecuteNonQuery();

                return null;
            }
            catch (Exception exc)
            {
                return exc;
            }
        }

        /// <summary>
        /// should run max. once
        /// </summary>
        /// <param name="dbTA"></param>
        /// <returns></returns>
        Exception Insert_HAS_HISTORY_IN_DB_COLUMN(IDbTransaction dbTA)
        {
            // Follows the same guarded pattern as the GR_ACTIVE insert, here for HAS_HISTORY_IN_DB
            // in PREP_DP_DESCRIPTION.
            const string TABLE_NAME = "PREP_DP_DESCRIPTION";
            const string ColumnName = "HAS_HISTORY_IN_DB";
            
            try
            {
                if (DBF.ColumnExists(dbCONPREP, dbTA, TABLE_NAME, ColumnName))
                    return null; //already done
            }
            catch (Exception exc)
            {
                return exc;
            }


            try
            {
                IDbCommand c;

                // New rows that omit HAS_HISTORY_IN_DB get 1.
                string myInsert =
                    string.Format(
                        "ALTER TABLE {0} ADD {1} SMALLINT DEFAULT 1",
                        TABLE_NAME, ColumnName);
                c = DBF.Create_DbCommand(myInsert, dbCONPREP, dbTA);
                c.ExecuteNonQuery();

                // Position 24 puts the column between VALUE_OFFSET and STATUS, as in
                // CreateTable_PREP_DP_DESCRIPTION.
                myInsert = string.Format("ALTER TABLE {0} ALTER {1} POSITION 24",
                    TABLE_NAME, ColumnName);
                c = DBF.Create_DbCommand(myInsert, dbCONPREP, dbTA);
                c.ExecuteNonQuery();

                return null;
            }
            catch (Exception exc)
            {
                return exc;
            }
        }

        /// <summary>
        /// should run max. once
        /// </summary>
        /// <param name="dbTA"></param>
        /// <returns></returns>
        Exception Change_TBL_PREP_ALARM_HISTORY_Type_Of_DPid_To_INT(IDbTransaction dbTA)
        {
            // Retypes DP_ID of PREP_ALARM_HISTORY to the factory's Int type. Unlike the column
            // inserts, there is no existence or type check, so every call sends the ALTER.
            const string TABLE_NAME = "PREP_ALARM_HISTORY";
            
            try
            {
                IDbCommand c;

                // {0} takes the table name, and the target type comes from DBF.Get_DBTypeName.
                string myInsert =
                    string.Format(
                       "ALTER TABLE {0} ALTER COLUMN DP_ID TYPE " + DBF.Get_DBTypeName(SqlDbType.Int),
                        TABLE_NAME);
                c = DBF.Create_DbCommand(myInsert, dbCONPREP, dbTA);
                c.ExecuteNonQuery();

                return null;
            }
            catch (Exception exc)
            {
                return exc;
            }
        }

        /// <summary>
        /// should run max. once
        /// </summary>
        /// <param name="dbTA"></param>
        /// <returns></returns>
        Exception Change_TBL_PREP_ALARM_STATUS_Type_Of_DPid_To_INT(IDbTransaction dbTA)
        {
            // Applies the same DP_ID retype to PREP_ALARM_STATUS, again without a guard.
            const string TABLE_NAME = "PREP_ALARM_STATUS";

            try
            {
                IDbCommand c;

                string myInsert =
                    string.Format(
                       "ALTER TABLE {0} ALTER COLUMN DP_ID TYPE " + DBF.Get_DBTypeName(SqlDbType.Int),
                        TABLE_NAME);
                c = DBF.Create_DbCommand(myInsert, dbCONPREP, dbTA);
                c.ExecuteNonQuery();

                return null;
            }
            catch (Exception exc)
            {
                return exc;
            }
        }

        /// <summary>
        /// should run max. once
        /// </summary>
        /// <param name="dbTA"></param>
        /// <returns></returns>
        Exception Set_HAS_HISTORY_IN_DB_COLUMN(IDbTransaction dbTA)
        {
            // Fills HAS_HISTORY_IN_DB for data points whose value is still null, deriving it from
            // the user-defined name. The UPDATE names the column, so it must run after
            // Insert_HAS_HISTORY_IN_DB_COLUMN has added it.
            try
            {
                SortedList<uint, DAB.DP_Description> myDPs;
                IDbCommand c;
                // Reads the descriptions with arguments 0, 0 inside the same transaction, so
                // changes made earlier in that transaction are visible. A returned error ends the
                // method.
                Exception exc = Read_DpDescriptions(0, 0, out myDPs, dbTA);
                if (exc != null) 
                    return exc;

                foreach (DAB.DP_Description myDP in myDPs.Values)
                {
                    // A row that already has a value keeps it; only null entries are written.
                    if (myDP.HasHistoryInDB.HasValue)
                    {
                        continue; // is set already
                    }
                    else
                    {
                        string myUpdate;
                        // For example, a name of "   " trims to empty and gives 0, while "Pump 1"
                        // gives 1. A null name would make Trim throw; the catch returns that
                        // exception, and updates already sent stay in the caller's transaction.
                        if (myDP.UserDefined_Name.Trim() == string.Empty)
                            myUpdate = "UPDATE PREP_DP_DESCRIPTION SET HAS_HISTORY_IN_DB=0 WHERE SYS_ID=@SysId";
                        else myUpdate = "UPDATE PREP_DP_DESCRIPTION SET HAS_HISTORY_IN_DB=1 WHERE SYS_ID=@SysId";

                        // A new command is built for each row. SYS_ID goes in through the @SysId
                        // parameter, not into the SQL text.
                        c = DBF.Create_DbCommand(myUpdate, dbCONPREP, dbTA);
                        c.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int, myDP.SysId));
                        c.ExecuteNonQuery();
                    }
                }
                return null;
            }
            catch (Exception exc)
            {
                return exc;
            }
        }

        /// <summary>
        /// should run max. once
        /// </summary>
        /// <param name="dbTA"></param>
        /// <returns></returns>
        Exception Insert_SYS_ID_COLUMN_IN_TBL_RAW_ALARM(IDbTransaction dbTA)
        {
            // Adds SYS_ID to RAW_ALARM. It runs against dbCONRAW, so dbTA must be a transaction of
            // the RAW connection, not of PREP.
            const string TABLE_NAME = "RAW_ALARM";
            const string ColumnName = "SYS_ID";

            try
            {
                if (DBF.ColumnExists(dbCONRAW, dbTA, TABLE_NAME, ColumnName))
                    return null; //already done
            }
            catch (Exception exc)
            {
                return exc;
            }


            try
            {
                IDbCommand c;

                // Rows that omit SYS_ID get 1. The column added here is nullable, while a freshly
                // created RAW_ALARM declares SYS_ID NOT NULL.
                string myInsert =
                    string.Format(
                        "ALTER TABLE {0} ADD {1} INT DEFAULT 1",
                        TABLE_NAME, ColumnName);
                c = DBF.Create_DbCommand(myInsert, dbCONRAW, dbTA);
                c.ExecuteNonQuery();

                // Position 8 is the last slot, where CreateTable_RAW_ALARM places SYS_ID.
                myInsert = string.Format("ALTER TABLE {0} ALTER {1} POSITION 8",
                    TABLE_NAME, ColumnName);
                c = DBF.Create_DbCommand(myInsert, dbCONRAW, dbTA);
                c.ExecuteNonQuery();

                return null;
            }
            catch (Exception exc)
            {
                return exc;
            }
        }

        #endregion

        #region CREATE VIEWS
        /// <summary>
        /// Creates the view that joins each data point description with the names of its group and
        /// data source.
        /// </summary>
        Exception CreateView_V_PREP_DESCRIPTION(IDbTransaction dbTA)
        {
            // Only existence is checked, so an existing view keeps its column list even after the
            // underlying tables gain columns.
            if (ViewExists(dbCONPREP, "V_PREP_DESCRIPTION", dbTA))
                return null;

            try
            {
                IDbCommand c;
                string myTable;

                // The select names has_history_in_db, so this statement fails on a
                // PREP_DP_DESCRIPTION that lacks that column. The view exposes value_offset under
                // the name VALUEOFFSET. The inner joins drop a data point whose group (matched on
                // both ds_id and gr_id) or whose data source has no row.
                myTable = string.Format(
                                        "CREATE VIEW {0} ( " +
                                                            "SYS_ID," +
                                                            "DS_ID," +
                                                            "GR_ID," +
                                                            "DP_ID," +
                                                            "DS_NAME," +
                                                            "GR_NAME," +
                                                            "DP_NAME," +
                                                            "READ_NAME," +
                                                            "USERDEFINED_NAME," +
                                                            "FIELD," +
                                                            "MEDIUM," +
                                                            "UNIT," +
                                                            "PROCESSING," +
                                                            "PROCESSING_PREP," +
                                                            "DP_TYPE," +
                                                            "NATIVE_INTERVAL_SEC," +
                                                            "FIRST_TIMESTAMP," +
                                                            "LAST_TIMESTAMP," +
                                                            "LAST_VALUE," +
                                                            "LAST_VALUE_DIFF," +
                                                            "LAST_STATUS," +
                                                            "LAST_VALID_TIMESTAMP," +
                                                            "VALUEOFFSET," +
                                                            "HAS_HISTORY_IN_DB) " +
                        "AS " +
                        "select " +
                            "prep_dp_description.sys_id," +
                            "prep_dp_description.ds_id," +
                            "prep_dp_description.gr_id," +
                            "prep_dp_description.dp_id," +
                            "prep_ds_description.ds_name," +
                            "prep_gr_description.gr_name," +
                            "prep_dp_description.dp_name," +
                            "prep_dp_description.read_name," +
                            "prep_dp_description.userdefined_name," +
                            "prep_dp_description.field," +
                            "prep_dp_description.medium," +
                            "prep_dp_description.unit," +
                            "prep_dp_description.processing," +
                            "prep_dp_description.processing_prep," +
                            "prep_dp_description.dp_type," +
                            "prep_dp_description.native_interval_sec," +
                            "prep_dp_description.first_timestamp," +
                            "prep_dp_description.last_timestamp," +
                            "prep_dp_description.last_value," +
                            "prep_dp_description.last_value_diff," +
                            "prep_dp_description.last_status," +
                            "prep_dp_description.last_valid_timestamp," +
                            "prep_dp_description.value_offset," +
                            "prep_dp_description.has_history_in_db " +
                        "from prep_gr_description " +
                          "inner join prep_dp_description " +
                            "on (prep_gr_description.gr_id = prep_dp_description.gr_id) and (prep_gr_description.ds_id = prep_dp_description.ds_id) " +
                          "inner join prep_ds_description " +
                            "on (prep_dp_description.ds_id = prep_ds_description.ds_id)", "V_PREP_DESCRIPTION");

                // The view is created by this single statement and gets no key constraint.
                c = DBF.Create_DbCommand(myTable, dbCONPREP, dbTA);
                c.ExecuteNonQuery();

                return null;
            }
            catch (Exception exc)
            {
                return exc;
            }
        }

        /// <summary>
        /// Creates the view for one interval, which adds source, group, name, unit and processing
        /// details to each value row of the matching PREP data table.
        /// </summary>
        Exception CreateView_V_PREP_DATA(DataPreparerToolsAndDef.DBInterval dbInterval, IDbTransaction dbTA)
        {
            // Both names come from the same interval, so they are null together, and checking the
            // view name covers both.
            string myViewName = Get_PREPDATA_TableName(DBElement.View, dbInterval);
            string myTableName = Get_PREPDATA_TableName(DBElement.Table, dbInterval);

            if (myViewName == null)
                return new DataPreparerToolsAndDef.IntervalNotSupportedException(
                    string.Format(Properties.Resources.ErrIntervalNotSupported, dbInterval));

            if (ViewExists(dbCONPREP, myViewName, dbTA))
                return null;

            try
            {
                string myTable;
                IDbCommand c;

                // For example, interval 3600 builds V_PREP_DATA_003600 over PREP_DATA_003600,
                // which fills {1}. The inner joins leave out a value row whose sys_id has no
                // description, or whose description lacks its group or source.
                myTable = string.Format("CREATE VIEW {0} ( " +
                                                          "SYS_ID," +
                                                          "DS_ID," +
                                                          "GR_ID," +
                                                          "DP_ID," +
                                                          "DS_NAME," +
                                                          "GR_NAME," +
                                                          "USERDEFINED_NAME," +
                                                          "VALUE_TIMESTAMP," +
                                                          "VALUE_ABS," +
                                                          "VALUE_DIFF," +
                                                          "UNIT," +
                                                          "STATUS," +
                                                          "PROCESSING, " +
                                                          "PROCESSING_PREP) " +
                        "AS " +
                        "select " +
                          "{1}.sys_id," +
                          "prep_dp_description.ds_id," +
                          "prep_dp_description.gr_id," +
                          "prep_dp_description.dp_id," +
                          "prep_ds_description.ds_name," +
                          "prep_gr_description.gr_name," +
                          "prep_dp_description.userdefined_name," +
                          "{1}.value_timestamp," +
                          "{1}.value_abs," +
                          "{1}.value_diff," +
                          "prep_dp_description.unit," +
                          "{1}.status," +
                          "prep_dp_description.processing," +
                          "prep_dp_description.processing_prep " +
                        "from prep_ds_description " +
                          "inner join prep_dp_description on (prep_ds_description.ds_id = prep_dp_description.ds_id) " +
                          "inner join prep_gr_description on (prep_dp_description.gr_id = prep_gr_description.gr_id) and (prep_dp_description.ds_id = prep_gr_description.ds_id) " +
                          "inner join {1} on (prep_dp_description.sys_id = {1}.sys_id)",
                        myViewName, myTableName);

                c = DBF.Create_DbCommand(myTable, dbCONPREP, dbTA);
                c.ExecuteNonQuery();

                return null;
            }
            catch (Exception exc)
            {
                return exc;
            }
        }
        #endregion

        #region CREATE TABLE RAW FUNCTIONS

        /// <summary>
        /// Creates the raw value table on the RAW connection. Unlike the PREP data tables, it has
        /// no VALUE_DIFF column, and there is one table instead of one per interval.
        /// </summary>
        Exception CreateTable_RAW_DATA(IDbTransaction dbTA)
        {
            string myTablename = "RAW_DATA";
            if (TableExists(dbCONRAW, myTablename, dbTA))
                return null;

            try
            {
                string myTable;
                IDbCommand c;

                myTable = string.Format(
                    "CREATE TABLE {0} ( " +
                            "SYS_ID " + DBF.Get_DBTypeName(SqlDbType.Int) + " NOT NULL," +
                            "VALUE_TIMESTAMP " + DBF.Get_DBTypeName(SqlDbType.DateTime) + " NOT NULL," +
                            "VALUE_ABS " + DBF.Get_DBTypeName(SqlDbType.Float) + "," +
                            "STATUS " + DBF.Get_DBTypeName(SqlDbType.SmallInt) +
                            " ) ", myTablename);
                c = DBF.Create_DbCommand(myTable, dbCONRAW, dbTA);
                c.ExecuteNonQuery();

                //now primary key
                myTable = string.Format("ALTER TABLE {0} ADD CONSTRAINT {1} PRIMARY KEY (SYS_ID, VALUE_TIMESTAMP)",
                    myTablename, ("PK_" + myTablename));
                // Uses the same (SYS_ID, VALUE_TIMESTAMP) key as the PREP data tables, so there is
                // one raw value per data point and timestamp.
                c = DBF.Create_DbCommand(myTable, dbCONRAW, dbTA);
                c.ExecuteNonQuery();

                return null;
            }
            catch (Exception exc)
            {
                return exc;
            }
        }

        /// <summary>
        /// Creates the raw alarm table, where SYS_ID is the eighth and last column and is NOT NULL.
        /// </summary>
        Exception CreateTable_RAW_ALARM(IDbTransaction dbTA)
        {
            string myTablename = "RAW_ALARM";
            if (TableExists(dbCONRAW, myTablename, dbTA))
                return null;

            try
            {
                string myTable;
                IDbCommand c;

                myTable = string.Format(
                    "CREATE TABLE {0} ( " +
                            "DS_ID " + DBF.Get_DBTypeName(SqlDbType.SmallInt) + " NOT NULL," +
                            "ALARM_ID " + DBF.Get_DBTypeName(SqlDbType.Int) + " NOT NULL," +
                            "REF_ID " + DBF.Get_DBTypeName(SqlDbType.SmallInt) + " NOT NULL," +
                            "ALARM_TIMESTAMP " + DBF.Get_DBTypeName(SqlDbType.DateTime) + " NOT NULL," +
                            "ALARM_TEXT " + DBF.Get_DBTypeName(SqlDbType.Char) + "(200)," +
                            "ALARM_STATUS " + DBF.Get_DBTypeName(SqlDbType.SmallInt) + "," +
                            "USER_QUIT " + DBF.Get_DBTypeName(SqlDbType.Char) + "(40), " +
                            "SYS_ID " + DBF.Get_DBTypeName(SqlDbType.Int) + " NOT NULL" +
                            " ) ", myTablename);
                c = DBF.Create_DbCommand(myTable, dbCONRAW, dbTA);
                c.ExecuteNonQuery();

                //now primary key
                myTable = string.Format("ALTER TABLE {0} ADD CONSTRAINT {1} " +
                            "PRIMARY KEY (DS_ID, ALARM_ID, REF_ID, ALARM_TIMESTAMP)",
                            myTablename, ("PK_" + myTablename));
                // Uses the same four-column key as PREP_ALARM_HISTORY.
                c = DBF.Create_DbCommand(myTable, dbCONRAW, dbTA);
                c.ExecuteNonQuery();

                return null;
            }
            catch (Exception exc)
            {
                return exc;
            }
        }

        /// <summary>
        /// Creates a name/value table: each NAME row has an integer VTYPE plus one value column
        /// each for int, double, string and timestamp.
        /// </summary>
        Exception CreateTable_RAW_CONTROL(IDbTransaction dbTA)
        {
            string myTablename = "RAW_CONTROL";
            if (TableExists(dbCONRAW, myTablename, dbTA))
                return null;

            try
            {
                string myTable;
                IDbCommand c;

                myTable = string.Format(
                    "CREATE TABLE {0} ( " +
                            "NAME " + DBF.Get_DBTypeName(SqlDbType.Char) + "(200) NOT NULL," +
                            "VTYPE " + DBF.Get_DBTypeName(SqlDbType.Int) + " ," +
                            "VALUE_INT " + DBF.Get_DBTypeName(SqlDbType.Int) + " ," +
                            "VALUE_DOUBLE " + DBF.Get_DBTypeName(SqlDbType.Float) + " ," +
                            "VALUE_STRING " + DBF.Get_DBTypeName(SqlDbType.Char) + "(200) ," +
                            "VALUE_TIMESTAMP " + DBF.Get_DBTypeName(SqlDbType.DateTime) +
                            " ) ", myTablename);
                c = DBF.Create_DbCommand(myTable, dbCONRAW, dbTA);
                c.ExecuteNonQuery();

                //now primary key
                myTable = string.Format("ALTER TABLE {0} ADD CONSTRAINT {1} " +
                            "PRIMARY KEY (NAME)",
                            myTablename, ("PK_" + myTablename));
                // The key on NAME allows only one row per name.
                c = DBF.Create_DbCommand(myTable, dbCONRAW, dbTA);
                c.ExecuteNonQuery();

                return null;
            }
            catch (Exception exc)
            {
                return exc;
            }
        }

        #endregion
    }
}
