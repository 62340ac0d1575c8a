/*
 * Reports the connection state, and passes connection strings and schema lookups through to the
 * factory.
 */
using Tools = TalriTra.FTools;

using System.Data;

using DAB = DataAccess_Base;


namespace DataAccess_Database
{
    public partial class DataAccessDatabase
    {
        public bool IsConnected()
        {
            // Only the PREP connection is checked. Any state other than Broken or Closed, such as
            // Connecting or Executing, counts as connected.
            return (dbCONPREP.State != ConnectionState.Broken &&
                (ConnectionState.Closed != dbCONPREP.State));
        }

        public string SetConnectionString(
            string HostName,
            string DatabaseName,
            string User,
            string Password)
        {
            return DBF.SetConnectionString(
                HostName,
                DatabaseName,
                User,
                Password);
        }

        #region SCHEMA FUNCTIONS
        /// <summary>
        /// Reorders the arguments for DBF.TableExists, which takes the transaction before the name.
        /// </summary>
        private bool TableExists(IDbConnection dbCON, string TableName, IDbTransaction dbTA)
        {
            return DBF.TableExists(dbCON, dbTA, TableName);
        }

        private bool ViewExists(IDbConnection dbCON, string ViewName, IDbTransaction dbTA)
        {
            return DBF.ViewExists(dbCON, dbTA, ViewName);
        }
        #endregion
    }
}
