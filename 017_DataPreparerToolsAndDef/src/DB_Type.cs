/*
 * Selects the database engine. GetDataBasePath maps FIREBIRD to .FDB, MSSQL to .MDB, and throws
 * for anything else.
 */
namespace DataPreparerToolsAndDef
{
    //=============================================================================================
    #region enum DB_Type
    /// <summary>
    /// DataBaseType bisher 2 Typen 
    /// </summary>
    public enum DB_Type
    {
        FIREBIRD,
        MSSQL,
    }
    #endregion
    //---------------------------------------------------
}
