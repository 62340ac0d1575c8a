using DataPreparerToolsAndDef;
using HDBreader;
using System;
using System.Collections.Generic;

namespace DataAccess_Base
{
    public enum DBImportMode
    {
        /// <summary>
        /// Existing rows are overwritten with the imported values.
        /// </summary>
        Insert_or_UpdateWhenExists, // Import the data but update data that exists in the database
        Insert_Only,            // Import only data wich not exists in a database
        Update_Only,
    }



    /// <summary>
    /// The numbers give the kind of a control value and may be persisted, so do not renumber them.
    /// </summary>
    public enum ControlValueType
    {
        Undefined = 0,
        Int32 = 1,
        Double = 2,
        String = 3,
        DateTime = 4,
    }


    /// <summary>
    /// Each operation returns its error as an Exception instead of throwing it; callers must check
    /// the returned value, and out parameters cannot be relied on when it is not null.
    /// </summary>
    public interface IFRAKONET_DataAccess
    {
        String SetConnectionString(String HostName, String DatabaseName, String User, String Password);

        /// <summary>
        /// WasCreated reports whether a new database was made, which can only happen when
        /// CreateNewWhenfailed is true.
        /// </summary>
        Exception Connect(DB_Type DB_Type, DB_PREPRAW dB_PrepRaw, String ConnectionString, out bool WasCreated, bool CreateNewWhenfailed = false);

        Exception Connect(DB_Type DB_Type, DB_PREPRAW dB_PrepRaw, String ConnectionString);

        /// <summary>
        /// Uses the connection string kept from an earlier Connect for this database kind.
        /// </summary>
        Exception Connect(DB_PREPRAW dB_PrepRaw);          // Connect to DB but use stored ConnectionString, or take actual ConnectionString

        Exception Connect_All();

        Exception Disconnect(DB_PREPRAW dB_PrepRaw);

        Exception Disconnect_All();


        Exception Read_DpDescription(uint SysId, out DP_Description DpDescription);

        Exception Read_DpDescriptions( UInt16 DsId, UInt16 GrId, out  SortedList<uint, DP_Description> DpDescriptions);

        Exception Write_DPDescriptions(SortedList<uint, DP_Description> DpDescriptions, DBImportMode ImportMode);

        Exception Write_DpDescription(DP_Description DpDescription, DBImportMode ImportMode);

        Exception Delete_DpDescription(uint SysId);


        Exception Read_DpValues(uint SysId, DBInterval dbInterval, DateTime Tmin, DateTime Tmax, out List<DP_Value> DpValues);

        // Store multiple entries
        Exception Write_DpValues(DBInterval dbInterval, List<DP_Value> DpValues, DBImportMode ImportMode);

        /// <summary>
        /// Only the difference and status of the values are written, not the values themselves.
        /// </summary>
        Exception Update_DPValueDiffAndStatus(DBInterval dbInterval, List<DP_Value> DpValues);

        /// <summary>
        /// Removes the values of the data point from Tmin onwards.
        /// </summary>
        Exception Delete_DpValues(uint SysId, DateTime Tmin);

        Exception Recalculate_DpValues(DP_Description DP);

        Exception Get_Last_DPValue(UInt32 SysId, DBInterval Interval, out DP_Value DPV_Last);

        Exception Get_First_DPValue(UInt32 SysId, DBInterval Interval, out DP_Value DPV_First);


        // DS

        Exception Write_DsDescription(DS_Description Dd, DBImportMode ImportMode);

        Exception Update_NativeIntervalInDescription(uint SysId, uint Native_Interval_sec);

        Exception Read_DsDescription(UInt16 DsId, out DS_Description Dd);

        Exception Read_DsDescriptions(UInt16 DsId, out SortedList<UInt32, DS_Description> DsDescriptions);

        Exception Delete_DsDescription(UInt16 DSId);

        // GR
        Exception Write_GrDescription(GR_Description Gd, DBImportMode ImportMode);

        Exception Read_GrDescription(UInt16 DsId, UInt16 GrId, out GR_Description Gd);

        Exception Read_GrDescriptions(UInt16 DsId, UInt16 GrId, out SortedList<UInt32, GR_Description> GrDescriptions);

        Exception Delete_GrDescription(UInt16 DsId, UInt16 GrId);

        /// <summary>
        /// Brings the stored descriptions in line with the device lists passed in; DeleteNothing
        /// keeps entries that are absent from those lists, and DpValueDeleteWhen decides when
        /// measured values get removed.
        /// </summary>
        Exception Match_Tables(SortedList<uint, DP_Description> DPsFromDV, SortedList<uint, DS_Description> DSsFromDV, SortedList<uint, GR_Description> GRsFromDV, 
            DPValues_Delete_Mode DpValueDeleteWhen, bool UpdateNamesAndUnits, bool DeleteNothing);
        

        Boolean IsConnected();


        Exception Delete_DpRawValues(UInt32 SysId, DateTime Tmin);

        /// <summary>
        /// Read the raw values of a data point between Tmin and Tmax
        /// </summary>
        Exception Read_DpRawValues(UInt32 SysId, DateTime Tmin, DateTime Tmax, out List<HDB_Entry> RawValues);

        /// <summary>
        /// Read all data values of a device group or all devices
        /// </summary>
        Exception Read_DpRawValues(UInt32 DsId, UInt32 GrId, UInt32 DpId, DateTime Tmin, DateTime Tmax, out List<HDB_Entry> RawValues);

        // Stores multiple entries
        Exception Write_DpRawValues(List<HDB_Entry> RawValues, DBImportMode ImportMode);

        /// <summary>
        /// Delete all rawvalues of a device group
        /// Replace them with new raw values
        /// and update the last timestamps for the prepvalues
        /// </summary>
        Exception ReplaceAllDpRawValues_And_UpdateLastValidTimeStamp(UInt16 DsId, UInt16 GrId, SortedList<UInt32, DP_Description> DPDs, List<HDB_Entry> RawValues);

        /// <summary>
        /// Writes value and status of raw entries that already exist; no new rows are added.
        /// </summary>
        Exception Update_DPRawValueAndStatus(List<HDB_Entry> RawValues);


        Exception GetOldestRawDataOfDevice(UInt32 DsId, UInt32 GrId, out DateTime OldestTimeStamp);


        Exception Read_RawAlarms(UInt32 DsId, DateTime Tmin, DateTime Tmax, out List<RAW_Alarm> Alarms);

        Exception Read_LastRawAlarm(UInt32 DsId, out RAW_Alarm LastAlarm);

        // Stores multiple entries
        Exception Write_RawAlarms(List<RAW_Alarm> Alarms, DBImportMode ImportMode);

        Exception Read_PrepAlarms(UInt32 DsId, DateTime Tmin, DateTime Tmax, out List<PREP_Alarm> Alarms);

        Exception Read_LastPrepAlarm(UInt32 DsId, out PREP_Alarm LastAlarm);

        /// <summary>
        /// Keyed by device id, holding the latest reset all alarms entry of each device.
        /// </summary>
        Exception ReadLastResetAllAlarmsEntries(out SortedList<UInt16, PREP_Alarm> LastResetAllAlarmsOfDS);

        // Stores multiple entries
        Exception Write_PrepAlarms(List<PREP_Alarm> Alarms, DBImportMode ImportMode);


        /// <summary>
        /// Status entries are keyed by PrepAlarmStatus_Key, so one key stands for one entry.
        /// </summary>
        Exception Write_PrepAlarmStatusList(SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status> PrepAlarmStatusList, DBImportMode ImportMode, 
                                        bool OnlyWriteWhenNotUpToDate = false);



        /// <summary>
        /// Read the alarm status list stored in the database for the given DS
        /// </summary>
        Exception Read_PrepAlarmStatusList(UInt32 DsId, ref SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status> PrepAlarmStatusList);

        Exception Delete_PrepAlarmStatus(UInt32 DsId);


        /// <summary>
        /// The returned object's type follows ControlValueType, so callers must cast it
        /// accordingly.
        /// </summary>
        Exception Read_RawControl_Value(String Name, out Object Value);

        Exception Write_RawControl_Value(String Name, Object Value, DBImportMode ImportMode);

        Exception Delete_RawControl(String Name);



        // Quit the alarm in the table prepalarms.
        Exception Quit_Alarm(UInt16 DsId, UInt32 AlarmId, String UserQuit);


        // Check if there is an entry in the RawAlarms table that indicates that an alarm has been quitted
        // Mark the alarm status with quitted and update the prepalarms table
        Exception CheckForQuittedAlarmsInRawTableAndUpdatePrepTables(ref SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status> AlarmStatusList);

        Exception Read_AlarmCounter(out int AlarmCounter);

    }
}
