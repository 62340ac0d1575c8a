namespace SWTOOLS
{
    /// <summary>
    /// Darstellungsarten der Zeit bzw. Datum
    /// </summary>
    public enum TimeMode
    {
        /// <summary>
        /// Each value pairs a time precision with an optional date.
        /// </summary>
        Time_ms = 0,
        Time_s = 1,
        Time_Date_s = 2,
        Time_Date_ms = 3
    }
};
