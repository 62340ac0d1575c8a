/*
 * Creates the two databases and builds their schemas. Init_PREP and Init_RAW each open one
 * transaction on their own connection and run the create steps in a fixed order. They stop at the
 * first returned exception, then commit on success or roll back on failure, and return that
 * exception or null. In Init_PREP the tables are created before the views, because the views
 * select from them.
 */
using System;

using Tools = TalriTra.FTools;

using System.Data;

using DAB = DataAccess_Base;


namespace DataAccess_Database
{
    public partial class DataAccessDatabase
    {
        /// <summary>
        /// Passes the PREP connection's connection string to the factory and returns the factory's
        /// result.
        /// </summary>
        Exception CreateDatabase_PREP()
        {
            return DBF.CreateDatabase(dbCONPREP.ConnectionString);
        }

        Exception CreateDatabase_RAW()
        {
            return DBF.CreateDatabase(dbCONRAW.ConnectionString);
        }

        Exception Init_PREP()
        {
            IDbTransaction myDBTA = null;
            try
            {
                // If no transaction can be started, nothing is created and the error is returned
                // at once.
                myDBTA = dbCONPREP.BeginTransaction();
            }
            catch (Exception exc)
            {
                return exc;
            }

            //now PREP
            Exception exc2 = CreateTable_PREP_DP_DESCRIPTION(myDBTA);
            // Each step runs only while exc2 is null, so the first failure skips every later step.
            if (exc2 == null)
                exc2 = CreateTable_PREP_GR_DESCRIPTION(myDBTA);

            if (exc2 == null)
                exc2 = CreateTable_PREP_DS_DESCRIPTION(myDBTA);

            if (exc2 == null)
            {
                // Creates one PREP data table per DBInterval value. An interval with no name, such
                // as a value above seven days that is neither month nor year, makes the whole
                // initialization fail.
                foreach (DataPreparerToolsAndDef.DBInterval myInterval in Enum.GetValues(typeof(DataPreparerToolsAndDef.DBInterval)))
                {
                    // The IntervUndefined enum value has no interval table or name, so it is skipped.
                    if (myInterval == DataPreparerToolsAndDef.DBInterval.IntervUndefined)
                        continue; //DATA TABLE DOES NOT EXIST

                    exc2 = CreateTable_PREP_DATA(myInterval, myDBTA);
                    if (exc2 != null)
                    {
                        break;
                    }
                }
            }

            if (exc2 == null)
                exc2 = CreateView_V_PREP_DESCRIPTION(myDBTA);

            if (exc2 == null)
            {
                // The data views come after V_PREP_DESCRIPTION and after all data tables, because
                // each V_PREP_DATA view joins its table.
                foreach (DataPreparerToolsAndDef.DBInterval myInterval in Enum.GetValues(typeof(DataPreparerToolsAndDef.DBInterval)))
                {
                    if (myInterval == DataPreparerToolsAndDef.DBInterval.IntervUndefined)
                        continue; //VIEW TABLE DOES NOT EXIST

                    exc2 = CreateView_V_PREP_DATA(myInterval, myDBTA);
                    if (exc2 != null)
                    {
                        break;
                    }
                }
            }


            if (exc2 == null)
                exc2 = CreateTable_PREP_ALARM_HISTORY(myDBTA);

            if (exc2 == null)
                exc2 = CreateTable_PREP_ALARM_STATUS(myDBTA);

            // COMMIT
            if (exc2 == null)
            {
                try
                {
                    // A failed commit is treated like a failed step and leads to the rollback
                    // below.
                    myDBTA.Commit();
                }
                catch (Exception exc)
                {
                    exc2 = exc;
                }
            }
            if (exc2 != null)
            {
                // Rollback errors are swallowed, so the caller gets the first exception rather
                // than the rollback's.
                try { myDBTA.Rollback(); } catch (Exception) { }
            }
            // Runs after the commit or rollback.
            myDBTA.Dispose();


            return exc2;
        }

        Exception Init_RAW()
        {
            //RAW
            IDbTransaction myDBTA = null;
            try
            {
                // Follows the same pattern as Init_PREP on the RAW connection, for RAW_DATA,
                // RAW_ALARM and RAW_CONTROL.
                myDBTA = dbCONRAW.BeginTransaction();
            }
            catch (Exception exc)
            {
                return exc;
            }


            Exception exc2 = CreateTable_RAW_DATA(myDBTA);
            if (exc2 == null)
                exc2 = CreateTable_RAW_ALARM(myDBTA);

            if (exc2 == null)
                exc2 = CreateTable_RAW_CONTROL(myDBTA);


            // COMMIT
            if (exc2 == null)
            {
                try
                {
                    myDBTA.Commit();
                }
                catch (Exception exc)
                {
                    exc2 = exc;
                }
            }
            if (exc2 != null)
            {
                try { myDBTA.Rollback(); } catch (Exception) { }
            }
            myDBTA.Dispose();
            return exc2;
        }

    }
}
