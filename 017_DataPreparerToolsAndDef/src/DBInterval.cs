namespace DataPreparerToolsAndDef
{
    //=============================================================================================
    #region enum DBInterval
    /// <summary>
    /// Einlesen aus Ini Datei im Doc-Ext als int
    /// 0 ist ungültig
    /// </summary>
    public enum DBInterval
    {
        /// <summary>
        /// Every value is the interval length in seconds, and code casts it directly to uint
        /// seconds. 0 is invalid.
        /// </summary>
        IntervUndefined=0,
        Interv5Minuten = 300,
        Interv15Minuten = 900,
        IntervStunde = 3600,
        IntervTag = 24 * 3600,
        IntervWoche = 7 * 24 * 3600,
    }
    #endregion
    //---------------------------------------------------
}
