namespace TalriTra
{
    /// <summary>
    /// Processing types of a history data point (FTools.GetProcessingStr).
    /// </summary>
    public enum HDB_ProcessingTypes : short
    {
        ONLINE = 0,
        MITTEL = 1,
        MAX = 2,
        MIN = 3,
        ABS = 4,
        DIFF = 5,
        ANZ = 6,
        PROZ = 7,
        EREIG = 8,
        IDLE = 9,
        ÄND = 10,
        ZÄHL = 11,
        ANZÄND = 12,
        MBUSSPEZ = 13,
    }
}
