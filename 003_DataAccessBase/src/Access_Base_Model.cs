/*
 * Serializable records for data points, their values, data sources, groups and alarms, plus a sort
 * key for alarm states. Each timestamp is stored as a UInt32 seconds field. A DateTime property
 * converts that field through swtools on every get and set, so both always reflect one stored
 * value. Composite SysId values are split into DsId, GrId and DpId by FTools.GetIDsFromSysID when
 * printing or converting. A raw alarm becomes a prepared alarm by passing the RAW_Alarm to the
 * PREP_Alarm constructor, which copies its fields and replaces SysId by its group and point parts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using TalriTra;
using System.Data.Common;
using SWTOOLS;
using DataPreparerToolsAndDef;



namespace DataAccess_Base
{
  /// <summary>
  /// One data point with its ids, names, processing mode, and latest known value and timestamps.
  /// The constructor sets the string properties to empty strings so Name and ToString can call Trim
  /// without a null check. Assigning null to UserDefined_Name, DP_Name or Unit later makes those
  /// members throw NullReferenceException.
  /// </summary>
  [Serializable]
  public class DP_Description : CopyableObject
  {
    public UInt32 SysId { get; set; }
    public UInt32 DsId { get; set; }
    public UInt32 GrId { get; set; }
    public UInt32 DpId { get; set; }
    public string DP_Name { get; set; }
    public string Read_Name { get; set; }
    public string UserDefined_Name { get; set; }
    public string Field { get; set; }
    public string Medium { get; set; }
    public string Location { get; set; }
    public string Comment { get; set; }
    public string Unit { get; set; }

    public Int16 Processing { get; set; }
    public Int16 Processing_Prep { get; set; }
    public Int16 DpType { get; set; }
    public UInt32 Native_Interval_sec { get; set; }

    public UInt32 FirstTimeStamp_sec { get; set; }
    /// <summary>
    /// Only FirstTimeStamp_sec holds data; this property converts on each access, so setting either
    /// one changes what the other returns.
    /// </summary>
    public DateTime FirstTimeStamp
    {
      get { return swtools.Time1980ToTime(FirstTimeStamp_sec); }
      set { FirstTimeStamp_sec = swtools.TimeToTime1980(value); }
    }

    public UInt32 LastTimeStamp_sec { get; set; }
    public DateTime LastTimeStamp
    {
      get { return swtools.Time1980ToTime(LastTimeStamp_sec); }
      set { LastTimeStamp_sec = swtools.TimeToTime1980(value); }
    }

    public Double LastValue { get; set; }
    public Double LastValueDiff { get; set; }
    public Int16 LastStatus { get; set; }

    public UInt32 LastValidTimeStamp_sec { get; set; }
    public DateTime LastValidTimeStamp
    {
      get { return swtools.Time1980ToTime(LastValidTimeStamp_sec); }
      set { LastValidTimeStamp_sec = swtools.TimeToTime1980(value); }
    }

    public Double ValueOffset { get; set; }
    public Int16? HasHistoryInDB { get; set; }
    public Int16 Status { get; set; }

    /// <summary>
    /// Maps Processing onto the Data_Preparation.Aggregation values. The magnitude modes report
    /// true, while integrals-only, add-on and sun two-value modes report false. Any value not
    /// listed, including an unknown number, also reports false. For example, Processing set to
    /// MAGNITUDES_ONLY returns true and INTEGRALS_ONLY returns false.
    /// </summary>
    public bool ProcessingHasHistory
    {
      get
      {
        switch (this.Processing)
        {
          case (short)Data_Preparation.Aggregation.INTEGRALS_ONLY:             return false;
          case (short)Data_Preparation.Aggregation.MAGNITUDES_STD_DEV:         return true;
          case (short)Data_Preparation.Aggregation.MAGNITUDES_ONLY:            return true;
          case (short)Data_Preparation.Aggregation.MAGNITUDES_ENERGIES:        return true;
          case (short)Data_Preparation.Aggregation.MAGNITUDES_NO_AGGREGATION:  return true;
          case (short)Data_Preparation.Aggregation.MAGNITUDES_NO_AGGREGATION1: return true;
          case (short)Data_Preparation.Aggregation.MAGNITUDES_STD_DEV_NEW:     return true;
          case (short)Data_Preparation.Aggregation.MAGNITUDES_NO_AGGREGATION2: return true;
          case (short)Data_Preparation.Aggregation.MAGNITUDES_ADD_ON:          return false;
          case (short)Data_Preparation.Aggregation.SUN_2_VALUES:               return false;
          case (short)Data_Preparation.Aggregation.MAGNITUDES_STD_DEV_NO_TIMECHECK:     return true;
          case (short)Data_Preparation.Aggregation.MAGNITUDES_STD_DEV_NEW_NO_TIMECHECK: return true;
          case (short)Data_Preparation.Aggregation.MAGNITUDES_ONLY_NO_TIMECHECK:        return true;
          case (short)Data_Preparation.Aggregation.MAGNITUDES_NO_AGGREGATION_NO_TIMECHECK: return true;
          default: return false;
        }
      }
    }

    /// <summary>
    /// A non-blank user-defined name wins over DP_Name, and both are trimmed; with UserDefined_Name
    /// "  " and DP_Name "Pump1 " the result is "Pump1".
    /// </summary>
    public string Name { get { if (UserDefined_Name.Trim() != string.Empty) return UserDefined_Name.Trim(); else return DP_Name.Trim(); } }
    
    /// <summary>
    /// Makes the same name choice as Name and fills the Properties.Resources.DP_Description
    /// template with DsId, GrId, DpId, that name and the trimmed Unit.
    /// </summary>
    public override string ToString()
    {
      if (UserDefined_Name.Trim() != string.Empty)
        return String.Format(Properties.Resources.DP_Description, DsId, GrId, DpId, UserDefined_Name.Trim(), Unit.Trim());
      else
        return String.Format(Properties.Resources.DP_Description, DsId, GrId, DpId, DP_Name.Trim(), Unit.Trim());
    }

    public DP_Description()
    {
      this.DP_Name = string.Empty;
      this.Read_Name = string.Empty;
      this.Unit = string.Empty;
      this.Field = string.Empty;
      this.Medium = string.Empty;
      this.Location = string.Empty;
      this.Comment = string.Empty;
      this.UserDefined_Name = string.Empty;
    }

  }




  /// <summary>
  /// One value of a data point addressed by a combined SysId, with the same seconds-plus-DateTime
  /// pair as DP_Description.
  /// </summary>
  [Serializable]
  public class DP_Value : CopyableObject
  {
    public UInt32 SysId { get; set; }
    public UInt32 TimeStamp_sec { get; set; }
    public DateTime TimeStamp
    {
      get { return swtools.Time1980ToTime(TimeStamp_sec); }
      set { TimeStamp_sec = swtools.TimeToTime1980(value); }
    }
    public Double Value { get; set; }
    public Double Value_Diff { get; set; }
    public Int16 Status { get; set; }
    public Double Value_HDB { get; set; }

    /// <summary>
    /// SysId is not stored split, so the ids are recovered here as byte DsId, byte GrId and ushort
    /// DpId before the DP_Value resource template is filled.
    /// </summary>
    public override string ToString()
    {
      byte DsId;
      byte GrId;
      ushort DpId;
      FTools.GetIDsFromSysID(this.SysId, out DsId, out GrId, out DpId);
      return String.Format(Properties.Resources.DP_Value, DsId, GrId, DpId, this.TimeStamp, this.Value, this.Value_Diff, this.Status);
    }
  }




  /// <summary>
  /// Data source record; Name and Description start as empty strings rather than null.
  /// </summary>
  [Serializable]
  public class DS_Description : CopyableObject
  {
    public UInt32 DsId { get; set; }
    public string Name { get; set; }
    public Int16 TypeNo { get; set; }
    public string Description { get; set; }

    public override string ToString()
    {
      return String.Format(Properties.Resources.DS_Description, DsId, Name, TypeNo);
    }
    
    public Int16 Status { get; set; }

    public DS_Description()
    {
      this.Name=string.Empty;
      this.Description=string.Empty;
    }

  }



  [Serializable]
  public class GR_Description : CopyableObject
  {
    public UInt32 DsId { get; set; }
    public UInt32 GrId { get; set; }
    public string Name { get; set; }
    public UInt16 TypeNo { get; set; }
    public string Field { get; set; }
    public string Location { get; set; }
    public string Description { get; set; }
    public bool   Active { get; set; }

    public override string ToString()
    {
      return String.Format(Properties.Resources.GR_Description, DsId, GrId, Name, TypeNo);
    }
    public Int16 Status { get; set; }

    /// <summary>
    /// A new group starts Active, with every text field empty.
    /// </summary>
    public GR_Description()
    {
      this.Name=string.Empty;
      this.Field=string.Empty;
      this.Location=string.Empty;
      this.Description=string.Empty;
      this.Active=true;
    }

  }


  /// <summary>
  /// Alarm as received, addressed by one combined SysId; Alarm_Status 1 prints as KOMMT and every
  /// other value as GEHT.
  /// </summary>
  [Serializable]
  public class RAW_Alarm
  {
    public UInt16 Ds_Id { get; set; }
    public UInt32 Alarm_Id { get; set; }
    public UInt16 Ref_Id { get; set; }
    public DateTime Alarm_Timestamp { get; set; }
    public string Alarm_Text { get; set; }
    public UInt16 Alarm_Status { get; set; } //1=KOMMT, 0=GEHT
    public string User_Quit { get; set; }
    public UInt32 SysId { get; set; }


    /// <summary>
    /// Writes all fields as key=value pairs separated by semicolons, in a fixed order.
    /// </summary>
    public string toCSVstring()
    {
      return string.Format("Ds_Id={0}; Alarm_Id={1};Red_Id={2};Alarm_Timestamp={3};Alarm_Text={4};AlarmStatus={5};User_Quit={6};SysId={7}", 
          this.Ds_Id, this.Alarm_Id, this.Ref_Id, this.Alarm_Timestamp, this.Alarm_Text, this.Alarm_Status, this.User_Quit, this.SysId);
    }

    /// <summary>
    /// Shows the timestamp in local time and pads Alarm_Id to seven digits, so 42 becomes 0000042.
    /// It renders SysId via FTools.GetSysIdStr and right-aligns the status in six characters, so
    /// GEHT becomes "  GEHT".
    /// </summary>
    public override string ToString()
    {
      string status = this.Alarm_Status == 1 ? "KOMMT" : "GEHT";
      return string.Format("{0}: Alarm {1:0000000} von {2} {3,6} \"{4}\"", this.Alarm_Timestamp.ToLocalTime(), this.Alarm_Id, FTools.GetSysIdStr(SysId), status, this.Alarm_Text);
    }
  }




  /// <summary>
  /// Alarm whose address is held as separate Ds_Id, Gr_Id and Dp_Id instead of one SysId.
  /// </summary>
  [Serializable]
  public class PREP_Alarm 
  {
    public UInt16 Ds_Id { get; set; }
    public UInt32 Alarm_Id { get; set; }
    public UInt16 Ref_Id { get; set; }
    public DateTime Alarm_Timestamp { get; set; }
    public UInt16 Gr_Id { get; set; }
    public UInt16 Dp_Id { get; set; }
    public string Alarm_Text { get; set; }
    public UInt16 Alarm_Status { get; set; } //1=KOMMT, 0=GEHT
    public string User_Quit { get; set; }

    /// <summary>
    /// Exact, case-sensitive comparison; a null Alarm_Text gives false.
    /// </summary>
    public bool IsResetAllAlarms { get { return this.Alarm_Text == "Reset all alarms"; } } //true, wenn "Reset all alarms" geschickt wird

    /// <summary>
    /// Passing null, or nothing, leaves every property at its default, so this also serves as the
    /// parameterless constructor. Ds_Id is copied from RawAlarm.Ds_Id, and the data-source part
    /// split out of SysId is discarded. Only the group and point parts come from SysId.
    /// </summary>
    public PREP_Alarm(RAW_Alarm RawAlarm=null)
    {
      if (RawAlarm == null) return;
      this.Ds_Id = RawAlarm.Ds_Id;
      this.Alarm_Id = RawAlarm.Alarm_Id;
      this.Ref_Id = RawAlarm.Ref_Id;
      this.Alarm_Timestamp = RawAlarm.Alarm_Timestamp;
      byte ds_id;
      byte gr_id;
      ushort dp_id;
      FTools.GetIDsFromSysID(RawAlarm.SysId, out ds_id, out gr_id, out dp_id);
      this.Gr_Id = gr_id;
      this.Dp_Id = dp_id;
      this.Alarm_Text = RawAlarm.Alarm_Text;
      this.Alarm_Status = RawAlarm.Alarm_Status;
      this.User_Quit = RawAlarm.User_Quit;
    }

    /// <summary>
    /// Same layout as RAW_Alarm.ToString, but each address part is padded; Ds_Id 5, Gr_Id 2 and
    /// Dp_Id 17 print as [DS005, GR002, DP00017].
    /// </summary>
    public override string ToString()
    {
      string status = this.Alarm_Status == 1 ? "KOMMT" : "GEHT";
      return string.Format("{0}: Alarm {1:0000000} von [DS{2:000}, GR{3:000}, DP{4:00000}] {5,6} \"{6}\"", this.Alarm_Timestamp.ToLocalTime(), this.Alarm_Id, Ds_Id, Gr_Id, Dp_Id, status, this.Alarm_Text);
    }
  }



  /// <summary>
  /// Sort key for alarm states made of Ds_Id and Alarm_Id; it is both comparer and comparable, and
  /// both paths use the same ordering.
  /// </summary>
  public class PrepAlarmStatus_Key : IComparer<PrepAlarmStatus_Key>, IComparable
  {
    public ushort Ds_Id { get; set; }
    public uint Alarm_Id { get; set; }

    public PrepAlarmStatus_Key(ushort Ds_Id, uint Alarm_Id)
    {
      this.Ds_Id = Ds_Id;
      this.Alarm_Id = Alarm_Id;
    }

    public PrepAlarmStatus_Key(PREP_Alarm_Status AlarmStatus)
    {
      this.Ds_Id = AlarmStatus.Ds_Id;
      this.Alarm_Id = AlarmStatus.Alarm_Id;
    }

    public override string ToString()
    {
      return string.Format("[DS{0:000}, AL{1,00000000}]", this.Ds_Id, this.Alarm_Id);
    }

    #region IComparer<AlarmKey> Members
    /// <summary>
    /// Orders by Ds_Id first and uses Alarm_Id only to break ties, so (1, 900) sorts before (2, 3).
    /// It returns 0 only when both parts match. A null argument throws NullReferenceException.
    /// </summary>
    public int Compare(PrepAlarmStatus_Key x, PrepAlarmStatus_Key y)
    {
      if (x.Ds_Id.CompareTo(y.Ds_Id) != 0)
      { return x.Ds_Id.CompareTo(y.Ds_Id); }
      else if (x.Alarm_Id.CompareTo(y.Alarm_Id) != 0)
      { return x.Alarm_Id.CompareTo(y.Alarm_Id); }
      else
      { return 0; }
    }

    /// <summary>
    /// An object that is not a PrepAlarmStatus_Key throws InvalidCastException at the cast.
    /// </summary>
    public int CompareTo(object obj)
    {
      return Compare(this, (PrepAlarmStatus_Key)obj);
    }
    #endregion
  }


}
