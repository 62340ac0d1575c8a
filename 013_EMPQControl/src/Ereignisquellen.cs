/*
 * Holds editable time-event settings and converts them to and from TIMEEVENT objects of three
 * kinds: interval, pulse and year/month. TimeEvent keeps the fields of all three kinds side by
 * side, and Type decides which group CopyFrom fills and ToTIMEEVENT reads. Each TimeEvent setter
 * raises PropertyChanged so that bound views refresh. GetNextID gives a new event the smallest
 * positive ID that the collection does not use yet. The small entry classes each wrap one enum or
 * number so that a list can show a resource text through ToString.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using GARNENO_Interfaces;
using TalriTra;
using SWTOOLS;

namespace EMPQ_Control
{
    /// <summary>
    /// Only the field group that matches Type has meaning; the other groups keep their defaults or
    /// older values and are ignored when converting.
    /// </summary>
    class TimeEvent : INotifyPropertyChanged
    {
        private ushort iD;
        public ushort ID
        {
            get { return iD; }
            set { iD = value; Changed("ID"); }
        }

        private TimeEventType type;
        public TimeEventType Type
        {
            get { return type; }
            set { type = value; Changed("Type"); }
        }

        private DateTime start;
        public DateTime Start
        {
            get { return start; }
            set { start = value; Changed("Start"); }
        }

        private double interval;
        public double Interval
        {
            get { return interval; }
            set { interval = value; Changed("Interval"); }
        }

        private ushort s0_Input_ID;
        public ushort S0_Input_ID
        {
            get { return s0_Input_ID; }
            set { s0_Input_ID = value; Changed("S0_Input_ID"); }
        }        

        private PulseEdge pulseEdge;
        public PulseEdge PulseEdge
        {
            get { return pulseEdge; }
            set { pulseEdge = value; Changed("PulseEdge"); }
        }

        private uint expectedInterval;
        public uint ExpectedInterval
        {
            get { return expectedInterval; }
            set { expectedInterval = value; Changed("ExpectedInterval"); }
        }

        private byte month;
        public byte Month
        {
            get { return month; }
            set { month = value; Changed("Month"); }
        }

        private byte dayOfMonth;
        public byte DayOfMonth
        {
            get { return dayOfMonth; }
            set { dayOfMonth = value; Changed("DayOfMonth"); }
        }

        private uint timeOfDay;
        public uint TimeOfDay
        {
            get { return timeOfDay; }
            set { timeOfDay = value; Changed("TimeOfDay"); }
        }

        /// <summary>
        /// Name has no setter and raises no change event of its own; it is rebuilt from the current
        /// fields on every read.
        /// </summary>
        public string Name
        {
            get { return this.ToString(); }
        }

        /// <summary>
        /// type and pulseEdge are set through their fields and skip Changed, but no handler can be
        /// attached this early anyway. The defaults are an interval of 300 starting at the first
        /// day of 1980, S0 input 1, negative edge, an expected interval of 900, and 1 January at
        /// time of day 0.
        /// </summary>
        public TimeEvent()
        {
            ID = 0;
            type = TimeEventType.Interval;
            Start = new DateTime(1980, 1, 1, 0, 0, 0);
            Interval = 300;
            S0_Input_ID = 1;
            pulseEdge = PulseEdge.NegativeEdge;
            ExpectedInterval = 900;
            Month = 1;
            DayOfMonth = 1;
            TimeOfDay = 0;
        }

        /// <summary>
        /// this() runs first, so fields that belong to other kinds than the one copied keep the
        /// constructor defaults.
        /// </summary>
        public TimeEvent(TIMEEVENT T) : this ()
        {
            CopyFrom(T);
        }

        /// <summary>
        /// Only the fields of the matching subtype are overwritten, and Type switches to that kind.
        /// A TIMEEVENT of any other subtype leaves the object unchanged.
        /// </summary>
        public void CopyFrom(TIMEEVENT T)
        {
            if (T is TIMEEVENT_INTERVAL)
            {
                TIMEEVENT_INTERVAL t = T as TIMEEVENT_INTERVAL;

                ID = T.ID;
                Type = TimeEventType.Interval;
                // The stored Start uses the 1980-based form that swtools converts; ToTIMEEVENT
                // applies the reverse conversion.
                Start = swtools.Time1980ToTime(t.Start);
                Interval = t.Interval;
            }
            else if (T is TIMEEVENT_PULSE)
            {
                TIMEEVENT_PULSE t = T as TIMEEVENT_PULSE;

                ID = t.ID;
                Type = TimeEventType.Pulse;
                S0_Input_ID = t.S0_Input_ID;
                PulseEdge = t.PulseEdge;
                ExpectedInterval = t.ExpectedInterval;
            }
            else if (T is TIMEEVENT_YEARMONTH)
            {
                TIMEEVENT_YEARMONTH t = T as TIMEEVENT_YEARMONTH;

                ID = t.ID;
                Type = TimeEventType.YearMonth;
                Month = t.Month;
                DayOfMonth = t.DayOfMonth;
                TimeOfDay = t.TimeOfDay;
            }
        }

        /// <summary>
        /// Builds a new object of the kind named by Type from the matching field group only, so the
        /// other groups never leave this class. A Type outside the three cases gives null.
        /// </summary>
        public TIMEEVENT ToTIMEEVENT()
        {
            switch (Type)
            {
                case TimeEventType.Interval:
                    return new TIMEEVENT_INTERVAL()
                    {
                        ID = this.ID,
                        Interval = this.Interval,
                        Start = swtools.TimeToTime1980(this.Start),
                    };
                case TimeEventType.Pulse:
                    return new TIMEEVENT_PULSE()
                    {
                        ID = this.ID,
                        S0_Input_ID = this.S0_Input_ID,
                        PulseEdge = this.PulseEdge,
                        ExpectedInterval = this.ExpectedInterval,
                    };
                case TimeEventType.YearMonth:
                    return new TIMEEVENT_YEARMONTH()
                    {
                        ID = this.ID,
                        Month = this.Month,
                        DayOfMonth = this.DayOfMonth,
                        TimeOfDay = this.TimeOfDay,
                    };
                default:
                    return null;
            }
        }

        /// <summary>
        /// Counts up from 1 and rescans the whole collection for each candidate until no event
        /// carries that ID. For example, IDs {1, 2, 4} reject 1 and 2 and give 3, and an empty
        /// collection gives 1. If this event is already in the collection, its own ID counts as
        /// used.
        /// </summary>
        public void GetNextID(ObservableCollection<TimeEvent> TimeEvents)
        {
            ushort i = 0;
            bool Used = false;

            do
            {
                i++;
                Used = false;
                foreach (TimeEvent T in TimeEvents)
                {
                    if (T.ID == i)
                    {
                        Used = true;
                        break;
                    }
                }
            } while (Used);

            ID = i;
        }

        /// <summary>
        /// The display text comes from the converted TIMEEVENT, so it follows whichever field group
        /// Type selects.
        /// </summary>
        public override string ToString()
        {
            return ToTIMEEVENT().ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a handler is attached.
        /// </summary>
        void Changed(string PropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }
    }

    /// <summary>
    /// Wraps a TimeEventType so that a list shows its resource text; a value outside the three
    /// cases shows an empty string.
    /// </summary>
    class TimeEventTypeEntry
    {
        public TimeEventType TimeEventType { get; set; }

        public TimeEventTypeEntry(TimeEventType TimeEventType)
        {
            this.TimeEventType = TimeEventType;
        }

        public override string ToString()
        {
            switch (TimeEventType)
            {
                case TimeEventType.Interval:
                    return ConfigEreignisquellen_Res.StrTimeEventType_Intervall;
                case TimeEventType.Pulse:
                    return ConfigEreignisquellen_Res.StrTimeEventType_Pulse;
                case TimeEventType.YearMonth:
                    return ConfigEreignisquellen_Res.StrTimeEventType_YearMonth;
                default:
                    return String.Empty;
            }
        }
    }

    /// <summary>
    /// Wraps a month number for display; the number passes through unchanged.
    /// </summary>
    public class MonthEntry
    {
        public Byte Month { get; set; }

        public MonthEntry(Byte Month)
        {
            this.Month = Month;
        }

        public override string ToString()
        {
            // 0 has its own text (JedenMonat), 1 to 12 each pick one month resource, and any other
            // value gives an empty string.
            switch (Month)
            {
                case 0:
                    return ConfigEreignisquellen_Res.JedenMonat;
                case 1:
                    return ConfigEreignisquellen_Res.Januar;
                case 2:
                    return ConfigEreignisquellen_Res.Februar;
                case 3:
                    return ConfigEreignisquellen_Res.März;
                case 4:
                    return ConfigEreignisquellen_Res.April;
                case 5:
                    return ConfigEreignisquellen_Res.Mai;
                case 6:
                    return ConfigEreignisquellen_Res.Juni;
                case 7:
                    return ConfigEreignisquellen_Res.Juli;
                case 8:
                    return ConfigEreignisquellen_Res.August;
                case 9:
                    return ConfigEreignisquellen_Res.September;
                case 10:
                    return ConfigEreignisquellen_Res.Oktober;
                case 11:
                    return ConfigEreignisquellen_Res.November;
                case 12:
                    return ConfigEreignisquellen_Res.Dezember;
                default:
                    return String.Empty;
            }
        }
    }

    /// <summary>
    /// Wraps a day number for display; as with MonthEntry, 0 has a separate meaning.
    /// </summary>
    public class DayOfMonthEntry
    {
        public Byte DayOfMonth { get; set; }

        public DayOfMonthEntry(Byte DayOfMonth)
        {
            this.DayOfMonth = DayOfMonth;
        }

        public override string ToString()
        {
            // 1 to 30 are formatted with the number, so 15 gives StrDayOfMonth with 15. 0 gives
            // JedenTag. Every value from 31 upward gives LetzerTagImMonat, so 31 and 200 read the
            // same.
            if ((DayOfMonth > 0) && (DayOfMonth < 31))
            {
                return String.Format(ConfigEreignisquellen_Res.StrDayOfMonth, DayOfMonth);
            }
            else if (DayOfMonth == 0)
            {
                return ConfigEreignisquellen_Res.JedenTag;
            }
            else
            {
                return ConfigEreignisquellen_Res.LetzerTagImMonat;
            }
        }
    }

    /// <summary>
    /// Wraps a PulseEdge for display.
    /// </summary>
    public class PulsEdgeEntry
    {
        public PulseEdge PulseEdge { get; set; }

        public PulsEdgeEntry(PulseEdge PulseEdge)
        {
            this.PulseEdge = PulseEdge;
        }

        public override string ToString()
        {
            // Each of the three edge values maps to one resource text, and any other value shows
            // an empty string.
            switch (PulseEdge)
            {
                case PulseEdge.PositiveEdge:
                    return ConfigEreignisquellen_Res.PosImpuls;
                case PulseEdge.NegativeEdge:
                    return ConfigEreignisquellen_Res.NegImpus;
                case PulseEdge.BothEdges:
                    return ConfigEreignisquellen_Res.PosOderNegImpus;
                default:
                    return String.Empty;
            }
        }
    }

    /// <summary>
    /// Pairs an S0 input ID with a label for display.
    /// </summary>
    public class S0_InputEntry
    {
        public ushort S0_Input_ID { get; set; }        
        /// <summary>
        /// Used only to build the display text and not exposed otherwise.
        /// </summary>
        string Name;

        public S0_InputEntry(ushort S0_Input_ID, string Name)
        {
            this.S0_Input_ID = S0_Input_ID;
            this.Name = Name;
        }

        public override string ToString()
        {
            // The ID and the label are passed as format arguments 0 and 1 of the S0_Eingang
            // resource string.
            return String.Format(ConfigEreignisquellen_Res.S0_Eingang, S0_Input_ID, Name);
        }
    }



}
