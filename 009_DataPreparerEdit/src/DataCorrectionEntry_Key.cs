/*
 * Identifies a correction by SysId and TimeStamp and orders keys by SysId first, then TimeStamp.
 * This is the order used by the sorted correction set and therefore by the script file.
 */
namespace DataPreparerEdit
{
    using SWTOOLS;
    using System;

    public class DataCorrectionEntry_Key : CopyableObject, IComparable
    {
        /// <summary>
        /// the DP
        /// </summary>
        public uint SysId { get; set; }

        /// <summary>
        /// TimeStamp
        /// </summary>
        public DateTime TimeStamp { get; set; }

        public DataCorrectionEntry_Key(uint SysId, DateTime TimeStamp)
        {
            this.SysId = SysId;

            this.TimeStamp = TimeStamp;
        }

        /// <summary>
        /// Method ToString
        /// </summary>
        public override string  ToString()
        {
            // SysId is zero-padded to ten digits, so 42 becomes 0000000042. The trailing "; " lets
            // the entry append its value directly.
            return this.SysId.ToString("D10") + "; " + TimeStamp.ToString("dd.MM.yyyy HH:mm:ss") + "; ";
        }

        // Default comparer compares two objects on the basis ofthe value of the property.
        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;

            // Any object other than a key throws on this cast, while null sorts before every key.
            DataCorrectionEntry_Key o1 = (DataCorrectionEntry_Key)obj;

            if (SysId.CompareTo(o1.SysId) > 0)
                return 1;

            if (SysId.CompareTo(o1.SysId) < 0)
                return -1;

            if (TimeStamp.CompareTo(o1.TimeStamp) > 0)
                return 1;

            if (TimeStamp.CompareTo(o1.TimeStamp) < 0)
                return -1;

            return 0;
        }
    }
}
