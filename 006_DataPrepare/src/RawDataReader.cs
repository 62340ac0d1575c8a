/*
 * Loads raw history entries for one device through the injected IFRAKONET_DataAccess, drops
 * entries whose SysId is outside an optional filter, and groups the rest by SysId in DP_Lists.
 * Read_Entries has to run before DP_Lists or the timestamp properties are read, and each call
 * replaces what the previous call left. While grouping, it tracks the smallest and largest entry
 * timestamp and publishes them as OldestTimeStamp and NewestTimeStamp.
 */
using HDBreader;
using SWTOOLS;
using System;
using System.Collections.Generic;
using DataAccess_Base;

namespace DataPrepare
{
    internal class RawDataReader
    {
        /// <summary>
        /// SortedList of RAW-Entries, SortedList key is SysID
        /// </summary>
        public SortedList<uint, List<HDB_Entry>> DP_Lists;
        private IFRAKONET_DataAccess DA;

        public DateTime OldestTimeStamp {get; set;}
        public DateTime NewestTimeStamp{get; set;}

        public RawDataReader(IFRAKONET_DataAccess DA)
        {
            this.DA = DA;
            DP_Lists = new SortedList<uint, List<HDB_Entry>>();
        }

        /// <summary>
        /// Appends the entry to the list for its Id and creates that list the first time the Id
        /// appears, so each list keeps the order in which the entries arrived.
        /// </summary>
        private void AddToList(HDB_Entry HE)
        {
            List<HDBreader.HDB_Entry> HEin_list = null;
            if (DP_Lists.ContainsKey(HE.Id) == false)
            {
                HEin_list = new List<HDBreader.HDB_Entry>();
                DP_Lists.Add(HE.Id, HEin_list);
            }
            else
            {
                HEin_list = DP_Lists[HE.Id];
            }
           
            HEin_list.Add(HE);

        }


        /// <summary>
        /// Only the filter's keys matter and its values are ignored. A null or empty filter lets
        /// every SysId through.
        /// </summary>
        public static bool SysIdisUsed(uint SYSID, SortedList<uint, uint> SysIdFilter)
        {
            if ((SysIdFilter == null) || (SysIdFilter.Count == 0))
                return true;
            return SysIdFilter.ContainsKey(SYSID);
        }
        /// <summary>
        /// Reads the raw entries of a device and stores them per SysId.
        /// </summary>
        /// <param name="SysIdFilter">When SysIdFilter is NOT NULL, results from SysIds NOT in the filter will be ignored.
        /// If SysIdFilter is NULL or Count = 0, no filtering is done.</param>
        public Exception Read_Entries(byte DSid, byte GRid, DateTime Tmin, DateTime Tmax, SortedList<uint, uint> SysIdFilter = null)
        {
            List<HDB_Entry> HE_list;
            // The bounds start at opposite extremes so that the first kept entry sets both of
            // them. If no entry is kept, they stay at uint.MaxValue and 0.
            uint MinSek1980=uint.MaxValue, MaxSek1980=0;
            try
            {
                // The list is cleared before the read, so a failed read leaves no entries from an
                // earlier call.
                this.DP_Lists.Clear();
                Exception Ex = DA.Read_DpRawValues(DSid, GRid, 0, Tmin, Tmax, out HE_list);
                if (Ex != null)
                    return Ex;
                foreach (HDB_Entry HE in HE_list)
                {
                    if (SysIdisUsed(HE.Id, SysIdFilter) == false)
                        continue;
                    AddToList(HE);
                    if (HE.TimeStamp_sec1980 < MinSek1980)
                        MinSek1980 = HE.TimeStamp_sec1980;
                    if (HE.TimeStamp_sec1980 > MaxSek1980)
                        MaxSek1980 = HE.TimeStamp_sec1980;

                }
                return null;
            }
            finally
            {
                // This runs on success, on a returned error and on a thrown one, so the properties
                // reflect this call. After an error, or when no entry was kept, they hold the
                // conversions of uint.MaxValue and 0.
                this.OldestTimeStamp = swtools.Time1980ToTime(MinSek1980);
                this.NewestTimeStamp = swtools.Time1980ToTime(MaxSek1980);
            }
            
        }

        public Exception Get_Oldest_RAWDATA_TimeStamp(byte DSid, byte GRid, out DateTime FirstTimeStamp)
        {
            return this.DA.GetOldestRawDataOfDevice(DSid, GRid, out FirstTimeStamp);
        }

    }
}
