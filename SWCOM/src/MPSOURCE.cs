using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SWCOM
{
    /// <summary>
    /// Kind of the value of a measuring point.
    /// </summary>
    public enum ValueType { Bool, Float, Enum }

    /// <summary>
    /// A measuring point (source) of a device type (SWCOM_Base.GetMPSources): events, outputs
    /// and recordings of a device configuration name it by ID.
    /// </summary>
    public class MPSOURCE
    {
        [XmlAttribute] public ushort ID { get; set; }
        [XmlAttribute] public string Text { get; set; } = String.Empty;
        [XmlAttribute] public string Einheit { get; set; } = String.Empty;
        /// <summary>
        /// The group's key (e.g. "error flags"); GroupName: its name in the catalogue's language.
        /// </summary>
        [XmlAttribute] public string Group { get; set; } = String.Empty;
        [XmlAttribute] public string GroupName { get; set; } = String.Empty;
        [XmlAttribute] public ValueType Type { get; set; }
        /// <summary>
        /// Can be recorded by a metering.
        /// </summary>
        [XmlAttribute] public bool isMeter { get; set; }
        /// <summary>
        /// Can raise a limit event.
        /// </summary>
        [XmlAttribute] public bool isAlarm { get; set; }
        /// <summary>
        /// Can drive an analog output.
        /// </summary>
        [XmlAttribute] public bool isAnalog { get; set; }
        [XmlAttribute] public double Analog_Min { get; set; }
        [XmlAttribute] public double Analog_Max { get; set; }

        public static MPSOURCE Find(ushort ID, List<MPSOURCE> MPSources)
        {
            return MPSources?.Find(M => M.ID == ID);
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
