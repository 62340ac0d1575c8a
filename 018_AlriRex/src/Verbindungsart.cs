using CALSAVO;
using AlriRex.Properties;

namespace AlriRex
{
    /// <summary>
    /// Kind of link to a device; FormKonfigVerbindung shows one tab for each.
    /// </summary>
    internal enum Verbindungsart
    {
        undefined,
        Ethernet,
        RAS,
        TAPI,
        COM,
        Serial
    }

    /// <summary>
    /// A device type as an entry of the device list, shown by its name.
    /// </summary>
    internal class eGerät
    {
        public Gerätetyp Typ { get; private set; }

        public eGerät(Gerätetyp typ)
        {
            Typ = typ;
        }

        public override string ToString()
        {
            switch (Typ)
            {
                case Gerätetyp.EMG: return Resources.GerätetypEMG;
                case Gerätetyp.EMIS: return Resources.GerätetypEMIS;
                case Gerätetyp.EMISBK: return Resources.GerätetypEMISBK;
                case Gerätetyp.EM232: return Resources.GerätetypEM232;
                case Gerätetyp.EMPEMT: return Resources.GerätetypEMPEMT;
                case Gerätetyp.EML: return Resources.GerätetypEML;
                default: return Resources.Undefined;
            }
        }
    }

    /// <summary>
    /// A kind of link as an entry of the connection list, shown by its name.
    /// </summary>
    internal class eVerbindung
    {
        public Verbindungsart Art { get; private set; }

        public eVerbindung(Verbindungsart art)
        {
            Art = art;
        }

        public override string ToString()
        {
            switch (Art)
            {
                case Verbindungsart.Ethernet: return Resources.VerbindungsartETHER;
                case Verbindungsart.RAS: return Resources.VerbindungsartRAS;
                case Verbindungsart.TAPI: return Resources.VerbindungsartTAPI;
                case Verbindungsart.COM: return Resources.VerbindungsartCOMSERVER;
                case Verbindungsart.Serial: return Resources.VerbindungsartRS232;
                default: return Resources.Undefined;
            }
        }
    }
}
