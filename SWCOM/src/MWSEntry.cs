using System;

namespace SWCOM
{
    /// <summary>
    /// A value of a measurement store: data recording ID and time (UTC).
    /// </summary>
    public class MWSKey : IComparable<MWSKey>
    {
        public ushort ID { get; set; }
        public DateTime TimeStamp { get; set; }

        public int CompareTo(MWSKey Other)
        {
            int R = TimeStamp.CompareTo(Other.TimeStamp);
            return R != 0 ? R : ID.CompareTo(Other.ID);
        }
    }

    /// <summary>
    /// A stored value with its status (GR_MWS.GR_MWS_STATUS, for measured values MPStatus) and
    /// an offset to add to it, if any.
    /// </summary>
    public class MWSEntry
    {
        public MWSKey Key { get; set; }
        public double Value { get; set; }
        public byte Status { get; set; }
        public float? Offset { get; set; }
    }

    /// <summary>
    /// Status of a measured value.
    /// </summary>
    public enum MPStatus : byte
    {
        WertGültig, BeginnNetzausfall, EndeNetzAusfall, Tageswechsel, GerätNichtErreichbar, Adressfehler,
        WertNochnichtVerfügbar, WertNichtBerechenbar, WertUngültig,
    }

    /// <summary>
    /// A configuration kept on the server: its version (0: the one saved last) and when it was kept.
    /// </summary>
    public class ConfigFilesEntry
    {
        public uint Version { get; set; }
        public DateTime Date { get; set; }

        public override string ToString()
        {
            return Version == 0 ? String.Format("{0:dd.MM.yyyy HH:mm:ss}", Date) : String.Format("V{0}  {1:dd.MM.yyyy HH:mm:ss}", Version, Date);
        }
    }
}
