namespace SWTOOLS
{
    public enum DataDirMode
    {
        /// <summary>
        /// Common and Private choose where data is stored.
        /// </summary>
        Common = 0,
        Private = 1,
    }
}
