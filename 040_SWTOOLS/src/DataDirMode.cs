namespace SWTOOLS
{
    public enum DataDirMode
    {
        /// <summary>
        /// Common and Private choose where data is stored.
        /// </summary>
        Common = 0,
        Private = 1,
        /// <summary>
        /// The FRAKONET system folder (registry SYSTEMDIR).
        /// </summary>
        USE_FRAKONET_ROOT = 2,
        /// <summary>
        /// The folder of the program (exe).
        /// </summary>
        IsEXE = 3,
    }
}
