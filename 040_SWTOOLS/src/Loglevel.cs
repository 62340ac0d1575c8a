namespace SWTOOLS
{
    /// <summary>
    /// Liest definierte Ereignisstufen
    /// </summary>
    public enum Loglevel
    {
        /// <summary>
        /// Fehlerauswertung
        /// </summary>
        Errors = 0,
        /// <summary>
        /// Stufe 1, Programminterne Fehler
        /// </summary>
        Level_1 = 1,
        /// <summary>
        /// Stufe 2, Fehler in Datenfiles
        /// </summary>
        Level_2 = 2,
        /// <summary>
        /// Stufe 3, Fehler in Programmroutinen
        /// </summary>
        Level_3 = 4,
        /// <summary>
        /// Stufe 4, reserviert
        /// </summary>
        Level_4 = 8,
        /// <summary>
        /// Stufe 5, Derzeit nicht vorhanden
        /// </summary>
        Level_5 = 16,
        /// <summary>
        /// Stufe 6, Derzeit nicht vorhanden
        /// </summary>
        Level_6 = 32,
        /// <summary>
        /// Stufe 7, Derzeit nicht vorhanden
        /// </summary>
        Level_7 = 64,
        /// <summary>
        /// Nachverfolgung
        /// </summary>
        Debug = 128,
        /// <summary>
        /// Information
        /// </summary>
        Info = 256,
    }
}
