/*
 * A composite key pairing a device type number with a DP id. DP_ProcessingExceptions uses it to
 * store and look up type-based rules in a SortedList, which finds keys through CompareTo alone.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class DP_ProcessingExceptionKeyTypAndDpId:IComparable<DP_ProcessingExceptionKeyTypAndDpId>
    {
        #region Properties =======================================================
        #endregion
        #region public Member ========================================================

        public ushort DevTypeNo
        {
            get;
            set;
        }
        public ushort DpId
        {
            get;
            set;
        }

        #endregion

        #region public Methoden ==================================================================
        public DP_ProcessingExceptionKeyTypAndDpId(ushort DevTypeNo, ushort DpId)
        {
            this.DevTypeNo = DevTypeNo;
            this.DpId = DpId;
        }

        /// <summary>
        /// Orders by DevTypeNo first, then by DpId. For example, (5,9) sorts before (6,1), and
        /// (6,1) before (6,4). It returns 0 only when both values match, which SortedList treats as
        /// the same key.
        /// </summary>
        public int CompareTo(DP_ProcessingExceptionKeyTypAndDpId other)
        {
            if (DevTypeNo > other.DevTypeNo)
                return 1;
            else if (DevTypeNo < other.DevTypeNo)
                return -1;
            else if (DpId > other.DpId)
                return 1;
            else if (DpId < other.DpId)
                return -1;
            else
                return 0;
        }

        #endregion
    }
}
