/*
 * Wraps a data point description and its group description into one display entry. Almost every
 * property reads straight through to DP or GR, so both must be set before any getter, ToString or
 * ToolTip is used. ToString builds the list text from the user-defined, plain or read name plus
 * unit and interval. ToolTip builds a longer text that also holds the formatted SysId and the
 * group name. Interval is the only value the entry holds itself.
 */
namespace DataPreparerEdit
{
    using System;
    using DataAccess_Base;
    using TalriTra;

    public class DPDescriptionEntry
    {
        #region properties

        public uint SysId
        {
            get { return DP.SysId; }
        }

        public string Device
        {
            // Appends zero-padded ids to the group name, e.g. name Pump with DsId 3 and GrId 7
            // gives "Pump (DS03/GR07)".
            get { return GR.Name + string.Format(" (DS{0:D2}/GR{1:D2})", GR.DsId, GR.GrId); }
        }

        //// gleich DP.DP_Name
        public string Name
        {
            get { return DP.DP_Name; }
        }

        public string UserDefined_Name
        {
            get { return DP.UserDefined_Name; }
        }

        public string Read_Name
        {
            get { return DP.Read_Name; }
        }

        public string Medium
        {
            get { return DP.Medium; }
        }

        public string Field
        {
            get { return DP.Field; }
        }

        public string Medium_Field
        {
            get { return DP.Medium + " - " + DP.Field; }
        }

        public string Field_Medium
        {
            get { return DP.Field + " - " + DP.Medium; }
        }

        /// <summary>
        /// Zero makes ToString use the formats without a seconds value; any other value is passed
        /// into the format as a number.
        /// </summary>
        public uint Interval { get; set; }

        public DP_Description DP { get; set; }

        public GR_Description GR { get; set; }

        #endregion properties

        public string ToolTip
        {
            get
            {
                // Read_Name is trimmed here; like ToString, a null Read_Name is treated
                // as empty. A blank or whitespace-only read name picks the shorter tooltip
                // format.
                if ((Read_Name == null) || (Read_Name.Trim() == string.Empty))
                    return string.Format(Properties.Resources._0nGR_1nDPName_2, FTools.GetSysIdStr(this.SysId), GR.Name, DP.DP_Name);
                else
                    return string.Format(Properties.Resources._0nGR_1nDPName_2nAusgelesener_Name_3, FTools.GetSysIdStr(this.SysId), GR.Name, DP.DP_Name, Read_Name);
            }
        }

        private string Unit_Diff
        {
            // Unit text followed by a fixed resource suffix; both ToString formats place it after
            // the chosen name.
            get { return DP.Unit + Properties.Resources.Interv; }
        }

        public override string ToString()
        {
            string IntervalText = string.Empty;

            // The name is chosen in this order: a non-empty user-defined name wins; otherwise the
            // plain name is used, followed by ": " and the read name when a read name is present.
            // Unlike ToolTip, a whitespace-only read name counts as present here.
            if ((UserDefined_Name != null) && (UserDefined_Name != string.Empty))
                if (this.Interval != 0)
                    return string.Format(Properties.Resources._0_1_2_Sek3, UserDefined_Name, Unit_Diff, this.Interval, IntervalText);
                else
                    return string.Format(Properties.Resources._0_1_Original2, UserDefined_Name, Unit_Diff, IntervalText);
            else if ((Read_Name == null) || (Read_Name == string.Empty))
            {
                if (this.Interval != 0)
                    return string.Format(Properties.Resources._0_1_2_Sek3, Name, Unit_Diff, this.Interval, IntervalText);
                else
                    return string.Format(Properties.Resources._0_1_Original2, Name, Unit_Diff, IntervalText);
            }
            else
            {
                if (this.Interval != 0)
                    return string.Format(Properties.Resources._0_1_2_Sek3, Name + ": " + DP.Read_Name, Unit_Diff, this.Interval, IntervalText);
                else
                    return string.Format(Properties.Resources._0_1_Original2, Name + ": " + DP.Read_Name, Unit_Diff, IntervalText);
            }
        }
    }
}
