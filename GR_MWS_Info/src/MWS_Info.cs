using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GR_MWS_Info
{
    /// <summary>
    /// What a data recording keeps of its measuring point in each interval (XML: the names the
    /// device configuration gives them).
    /// </summary>
    public enum RecordType
    {
        [XmlEnum("Min")] RECORDTYPE_MIN,
        [XmlEnum("Average")] RECORDTYPE_AVERAGE,
        [XmlEnum("Max")] RECORDTYPE_MAX,
    }

    /// <summary>
    /// The meta info of a device's measurement stores (MWS): the stores and the data recordings
    /// they hold, as the device's configuration sets them (the same XML elements).
    /// </summary>
    [XmlRoot("MWS_Info")]
    public class MWS_Info
    {
        [XmlArray("DATARECORDING_SETTINGS"), XmlArrayItem("DR")]
        public List<GR_DATARECORDING> GR_DataRecordingSettings = new List<GR_DATARECORDING>();
        [XmlArray("MWS_SETTINGS"), XmlArrayItem("MWS")]
        public List<GR_MWS> GR_MWSSettings = new List<GR_MWS>();
    }

    /// <summary>
    /// A measurement store: the data recordings it keeps, by ID.
    /// </summary>
    public class GR_MWS
    {
        /// <summary>
        /// Status of a stored value.
        /// </summary>
        public enum GR_MWS_STATUS : byte { WERT_OK, NO_DATA_YET, NO_DATA, DELETED }

        [XmlAttribute] public ushort ID { get; set; }
        [XmlAttribute] public string Name { get; set; } = String.Empty;
        [XmlAttribute] public string Description { get; set; } = String.Empty;
        [XmlArray("DATARECORDINGS"), XmlArrayItem("DR")]
        public List<ushort> DataRecordings = new List<ushort>();

        public static GR_MWS Find(ushort ID, List<GR_MWS> L)
        {
            return L.Find(M => M.ID == ID);
        }
    }

    /// <summary>
    /// A data recording: measuring point Source_ID, kept as RecordType.
    /// </summary>
    public class GR_DATARECORDING
    {
        [XmlAttribute] public ushort ID { get; set; }
        [XmlAttribute] public ushort Source_ID { get; set; }
        [XmlAttribute] public RecordType RecordType { get; set; }
        [XmlIgnore] public object Tag { get; set; }

        /// <summary>
        /// The record type after the measuring point's name, e.g. " (MAX)".
        /// </summary>
        public string sRecordType { get { return " (" + RecordType.ToString().Substring("RECORDTYPE_".Length) + ")"; } }

        public static GR_DATARECORDING Find(ushort ID, List<GR_DATARECORDING> L)
        {
            return L.Find(D => D.ID == ID);
        }
    }
}
