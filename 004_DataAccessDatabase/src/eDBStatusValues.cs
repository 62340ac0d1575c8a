namespace DataAccess_Database
{
    /// <summary>
    /// Status values stored in PREP_DP_DESCRIPTION.LAST_STATUS; a new description starts with
    /// the default.
    /// </summary>
    public enum eDBStatusValues : short
    {
        dbStat_Default = 0,
    }
}
