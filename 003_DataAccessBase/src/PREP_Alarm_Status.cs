using DataPreparerToolsAndDef;
using System;
using System.Linq;

namespace DataAccess_Base
{
    /// <summary>
    /// The numeric values may be stored or compared as plain integers, so keep them stable.
    /// </summary>
    public enum AlarmStatus : int
    {
        inactive = 0,
        active = 1,
        active_acknowledged = 2,
        inactive_acknowledged = 3
    }


    public class PREP_Alarm_Status
    {
        public UInt16 Ds_Id { get; set; }
        public UInt32 Alarm_Id { get; set; }
        public UInt32 Sys_Id { get; set; }
        public UInt16 Gr_Id { get; set; }
        public UInt16 Dp_Id { get; set; }
        public DateTime Timestamp_Comming { get; set; }    // The timestamp when the alarm came.     
        public DateTime Timestamp_Going { get; set; }      // The timestamp when the alarm went out. If the alarm is still active Timestamp_Going must have the value of DateTime.MaxValue
        public DateTime Timestamp_Quit { get; set; }       // The timestamp when the was quitted (i.e. acknowledged). If the alarm ist still not acknowledged Timestamp_Quit must have the value of DateTime.MaxValue
        public String Alarm_Text { get; set; }
        public String User_Quit { get; set; }

        // The alarm status is a "virtual" non stored value that will be calculated from the timestamps:
        public AlarmStatus Status
        {
            get
            {
                // Active when Going is still the MaxValue sentinel, or when the alarm came again
                // after it last went (Going earlier than a real Comming). A Comming of MaxValue
                // with a set Going counts as inactive.
                if (DataPreparerTools.DateTimeIsEqual( Timestamp_Going , DateTime.MaxValue) || (Timestamp_Going < Timestamp_Comming && !DataPreparerTools.DateTimeIsEqual(Timestamp_Comming, DateTime.MaxValue)))  // Alarm goes still on.
                {
                    // Acknowledgement is judged on its own, so an alarm can be acknowledged while
                    // still active.
                    if (DataPreparerTools.DateTimeIsEqual(Timestamp_Quit, DateTime.MaxValue))
                    {
                        return AlarmStatus.active;
                    }
                    else
                    {
                        return AlarmStatus.active_acknowledged;
                    }
                }
                else
                {
                    if (DataPreparerTools.DateTimeIsEqual(Timestamp_Quit, DateTime.MaxValue))
                    {
                        return AlarmStatus.inactive;
                    }
                    else
                    {
                        return AlarmStatus.inactive_acknowledged;
                    }
                }
            }
        }

        /// <summary>
        /// Set false on construction; Write_PrepAlarmStatusList can skip entries whose flag is true
        /// when OnlyWriteWhenNotUpToDate is set.
        /// </summary>
        public bool StatusIsUpToDate { get;set;}

        public override string ToString()
        {
            string Text = string.Empty;

            switch( Status)
            {
                case AlarmStatus.inactive:
                    {
                        Text = "INAKTIV";
                    }
                    break;
                case AlarmStatus.active:
                    {
                        Text = "AKTIV";
                    }
                    break;
                case AlarmStatus.active_acknowledged:
                    {
                        Text = "AKTIV QUIT";
                    }
                    break;
                case AlarmStatus.inactive_acknowledged:
                    {
                        Text = "INAKTIV QUIT";
                    }
                    break;
            }

            // Ids are zero padded, e.g. Alarm_Id 42 prints as 0000042 and Dp_Id 7 as 00007; the
            // status text is right aligned to 10 characters.
            return string.Format("Alarm {0:0000000} von [DS{1:00}, GR{2:00}, DP{3:00000}] Status: {4,10}, Kommt: {5}, Geht: {6}, Quit.: {7} \"{8}\"",
                Alarm_Id, Ds_Id, Gr_Id, Dp_Id, Text, Timestamp_Comming, Timestamp_Going, Timestamp_Quit, Alarm_Text);
        }

        public PREP_Alarm_Status()
        {
            Ds_Id = 0;
            Alarm_Id = 0;
            Sys_Id = 0;
            Gr_Id = 0;
            Dp_Id = 0;
            // All three timestamps start at MaxValue, which Status reads as active and not
            // acknowledged.
            Timestamp_Comming = DateTime.MaxValue;
            Timestamp_Going = DateTime.MaxValue;
            Timestamp_Quit = DateTime.MaxValue;
            Alarm_Text = string.Empty;
            User_Quit = string.Empty;       // The user who has quitted the alarm
            StatusIsUpToDate = false;
        }
    }
}
