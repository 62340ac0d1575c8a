namespace TalriTra
{
    /// <summary>
    /// Art einer Statusmeldung (Farbe der Statuszeile).
    /// </summary>
    public enum AnzeigeMode { ERROR, INFO, OK, WARNING }
}
