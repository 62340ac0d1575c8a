/*
 * Holds one processing rule from the DP exception list. A rule is either a device type plus a DP
 * id, or a DS/GR device plus a DP id, each with a Processing_Prep value. Key fields that do not
 * apply are set to 0, and ToString uses DevTypNo to choose between the two localized formats.
 */
using DataPreparerToolsAndDef.Properties;

namespace DataPreparerToolsAndDef
{
    /// <summary>
    /// Nachverarbeitungsausnahmen
    /// </summary>
    public class DP_ProcessingExceptionEntry
    {
        #region Properties
        public ushort DevTypNo
        {
            get;
            set;
        }
        public ushort DsId
        {
            get;
            set;
        }
        public ushort GrId
        {
            get;
            set;
        }
        public ushort DpId
        {
            get;
            set;
        }
        public ushort Processing_Prep
        {
            get;
            set;
        }
        #endregion

        #region public Methoden ==================================================================

        /// <summary>
        /// A type rule: DsId and GrId are fixed at 0, so only DevTypNo and DpId identify it.
        /// </summary>
        public DP_ProcessingExceptionEntry(ushort DevTypNo, ushort DpId, ushort Processing_Prep)
        {
            this.DevTypNo = DevTypNo;
            this.DsId = 0;
            this.GrId = 0;
            this.DpId = DpId;
            this.Processing_Prep = Processing_Prep;
        }

        /// <summary>
        /// A device rule: DevTypNo is set to 0, which ToString relies on to print the device
        /// format.
        /// </summary>
        public DP_ProcessingExceptionEntry(ushort DsId, ushort GrId, ushort dDpId, ushort Processing_Prep)
        {
            this.DsId = DsId;
            this.GrId = GrId;
            this.DevTypNo = 0;
            this.DpId = dDpId;
            this.Processing_Prep = Processing_Prep;
        }
        public override string ToString()
        {
            // A type rule built with DevTypNo 0 cannot be told apart here. It prints with the
            // device format and shows DS 0 and GR 0.
            if (DevTypNo > 0) // Entweder Typ oder SysId ist angegeben
                return
                string.Format(Resources.DP_ProcessingExceptionEntryStringTyp, DevTypNo, DpId, Processing_Prep);
            else
                return
                string.Format(Resources.DP_ProcessingExceptionEntryStringDevice, DsId, GrId, DpId, Processing_Prep);
        }
        #endregion
    }

}
