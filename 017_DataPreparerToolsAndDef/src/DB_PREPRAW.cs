namespace DataPreparerToolsAndDef
{
    //=============================================================================================
    #region enum DB_PREPRAW
    /// <summary>
    /// DataBaseType für Preparer im PREP und RAW
    /// </summary>
    public enum DB_PREPRAW
    {
        /// <summary>
        /// Selects the PREP_EMIS or RAW_EMIS database name.
        /// </summary>
        PREP,
        RAW,
    }
    #endregion
    //---------------------------------------------------
}
