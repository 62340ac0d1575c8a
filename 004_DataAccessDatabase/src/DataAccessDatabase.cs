/*
 * Holds the state shared by the database access class. This is two connections, one to the
 * prepared-data store and one to the raw-data store, a factory that produces all SQL type names
 * and commands, and two lists of command slots keyed by interval. Get_PREPDATA_TableName turns an
 * interval into the name of its PREP data table or view, and the table builders, the view builders
 * and Init_PREP all rely on that name.
 */
using System;
using System.Collections.Generic;

using Tools = TalriTra.FTools;

using System.Data;

using DAB = DataAccess_Base;

namespace DataAccess_Database
{
    public partial class DataAccessDatabase : DAB.IFRAKONET_DataAccess
    {
        /// <summary>
        /// run forward migration of database schema till this version
        /// </summary>
        private const int MinDbVersion = 1;

        private const string KEY_Oldest_QuitTimeStamp_Which_Is_Not_Imported = "Oldest_QuitTimeStamp_Which_Is_Not_Imported";
        private const string KEY_AlarmCounter = "AlarmCounter";
        private const string KEY_DbVersion = "DatabaseVersion";

       
        #region DATABASE GENERIC
        int aktDbVersion = 0; 
        #endregion

        /// <summary>
        /// Sets the width of the UNIT character column in PREP_DP_DESCRIPTION.
        /// </summary>
        private const int MAXUNITLENGTH = 10;

        private IDbConnection dbCONPREP;
        private IDbConnection dbCONRAW;

        /// <summary>
        /// Holds one slot per DBInterval value, and the constructor fills each slot with null.
        /// </summary>
        private SortedList<DataPreparerToolsAndDef.DBInterval, IDbCommand> comInsertDpValues;
        private SortedList<DataPreparerToolsAndDef.DBInterval, IDbCommand> comUpdateDpValues;

        DAB.DBFactory DBF = null;

        public DataAccessDatabase()
        {
            comInsertDpValues = new SortedList<DataPreparerToolsAndDef.DBInterval, IDbCommand>();
            comUpdateDpValues = new SortedList<DataPreparerToolsAndDef.DBInterval, IDbCommand>();
            // Every enum value gets a key, so a lookup by interval never misses. If two enum names
            // shared a value, GetValues would return it twice and Add would throw.
            foreach (DataPreparerToolsAndDef.DBInterval myDBInterval in Enum.GetValues(typeof(DataPreparerToolsAndDef.DBInterval)))
            {
                comInsertDpValues.Add(myDBInterval, null);
                comUpdateDpValues.Add(myDBInterval, null);
            }
        }

        private string Get_PREPDATA_TableName(DBElement TE, DataPreparerToolsAndDef.DBInterval dbInterval)
        {
            string myTableName;
            if (TE == DBElement.Table) myTableName = "PREP_DATA_";
            else myTableName = "V_PREP_DATA_";


            // The enum value is read as a length in seconds.
            int myIntervalSec = (int)dbInterval;

            // For example, 3600 gives "PREP_DATA_003600" for a table or "V_PREP_DATA_003600" for a
            // view. Six-digit padding fits every value up to 604800.
            if (myIntervalSec <= 604800) // 7 days
            {
                return myTableName + myIntervalSec.ToString("000000");
            }
            else if (myIntervalSec == 2592000) // 30 days
            {
                return myTableName + "MONTH";
            }
            else if (myIntervalSec == 31536000) // 365 days
            {
                return myTableName + "YEAR";
            }

            // Any other value above 604800 has no name. Callers turn this null into an
            // IntervalNotSupportedException.
            return null;
        }

    }
}
