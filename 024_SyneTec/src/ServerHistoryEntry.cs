/*
 * Holds one parsed history line: datapoint id, the 1980-based write time converted to a DateTime,
 * the OPC server time, value and quality.
 */
using System;
using Calrito.OPCToolbox;
using SWTOOLS;

namespace SyneTec
{
    public class ServerHistoryEntry
    {
        public UInt16 DP_Id { get; set; }
        public DateTime UtcTime { get; set; }
        public DateTime UtcTimeValueRead { get; set; }
        public double Value { get; set; }
        public EnumQuality Quality { get; set; }

        public ServerHistoryEntry(UInt16 DP_Id, UInt32 UtcTime1980, DateTime UtcTimeValueRead, double Value, int iQuality)
        {
            this.DP_Id = DP_Id;
            this.UtcTime =  swtools.Time1980ToTime(UtcTime1980);
            this.UtcTimeValueRead = UtcTimeValueRead;
            this.Value = Value;
            // The quality read from the five-digit field is narrowed to UInt16 before the enum
            // cast.
            this.Quality = (EnumQuality)(UInt16)iQuality;
        }
    }
}
