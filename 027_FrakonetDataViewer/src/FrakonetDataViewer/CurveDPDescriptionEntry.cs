using System;
using DataAccess_Base;
using Diagramm;
using TalriTra;

namespace FrakonetDataViewer
{
   /// <summary>
   /// ABS shows the values, DIFF their differences.
   /// </summary>
   public enum DpValueType { ABS, DIFF }

   /// <summary>
   /// A data point with its device.
   /// </summary>
   public class DPDescriptionEntry
   {
      public GR_Description GR { get; set; }
      public DP_Description DP { get; set; }

      public DPDescriptionEntry(GR_Description GR, DP_Description DP)
      {
         this.GR = GR;
         this.DP = DP;
      }
   }

   /// <summary>
   /// One entry of the selection list: a data point in one interval (0 = raw data) as ABS or DIFF,
   /// and the curve it is shown as. The list groups and sorts by the properties named as
   /// DP_Grouping members, Name, Unit and Interval.
   /// </summary>
   public class CurveDPDescriptionEntry
   {
      public DPDescriptionEntry DPE { get; private set; }
      public uint Interval { get; private set; }
      public DpValueType dpValueType { get; private set; }
      public Curve Curve { get; set; }
      DataViewer_ProgSetup ProgSetup;

      public CurveDPDescriptionEntry(DPDescriptionEntry DPE, uint Interval, DpValueType dpValueType, DataViewer_ProgSetup ProgSetup)
      {
         this.DPE = DPE;
         this.Interval = Interval;
         this.dpValueType = dpValueType;
         this.ProgSetup = ProgSetup;
      }

      public uint SysId { get { return DPE.DP.SysId; } }
      public string Name { get { return DPE.DP.Name; } }
      public string Medium { get { return DPE.DP.Medium; } }
      public string Field { get { return DPE.DP.Field; } }
      public string Medium_Field { get { return DPE.DP.Medium + " - " + DPE.DP.Field; } }
      public string Field_Medium { get { return DPE.DP.Field + " - " + DPE.DP.Medium; } }
      public string Device { get { return DPE.GR.Name + string.Format(" (DS{0:D2}/GR{1:D2})", DPE.GR.DsId, DPE.GR.GrId); } }

      /// <summary>
      /// The unit of the point; a difference per hour gets "/h", one per interval "/&lt;interval&gt; s",
      /// so differences and values never share a Y axis.
      /// </summary>
      public string Unit
      {
         get
         {
            string U = DPE.DP.Unit.Trim();
            if (dpValueType == DpValueType.ABS)
               return U;
            return ProgSetup.Diff_Calculation == Diff_Calculation.PerHour ? U + "/h" : string.Format("{0}/{1} s", U, Interval);
         }
      }

      public string ToolTip
      {
         get { return string.Format("{0}\nGR: {1}\nDP: {2}\n{3}", FTools.GetSysIdStr(SysId), DPE.GR.Name, DPE.DP.DP_Name, DPE.DP.Read_Name); }
      }

      /// <summary>
      /// "Name (interval[ DIFF]) [unit]"; the state axis splits curve names at " [".
      /// </summary>
      public override string ToString()
      {
         string I = Interval == 0 ? "RAW" : Interval + " s";
         return string.Format("{0} ({1}{2}) [{3}]", Name, I, dpValueType == DpValueType.DIFF ? " DIFF" : string.Empty, Unit);
      }
   }
}
