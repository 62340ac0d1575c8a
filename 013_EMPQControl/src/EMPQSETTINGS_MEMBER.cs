using System;
using System.Xml.Serialization;

namespace EMPQ_Control
{
    /// <summary>
    /// A part of an EMPQ_SETTINGS.
    /// </summary>
    [Serializable]
    public abstract class EMPQSETTINGS_MEMBER
    {
        /// <summary>
        /// The settings that TIMEEVENT.Find searches: the EMPQ_SETTINGS built last.
        /// </summary>
        public static EMPQ_SETTINGS EMPQsettings;

        public virtual void Remove()
        {
        }
    }

    /// <summary>
    /// A part that stands in a list of its kind under its ID.
    /// </summary>
    [Serializable]
    public abstract class EMPQSETTINGS_LISTMEMBER : EMPQSETTINGS_MEMBER
    {
        [XmlAttribute]
        public ushort ID { get; set; }
    }
}
