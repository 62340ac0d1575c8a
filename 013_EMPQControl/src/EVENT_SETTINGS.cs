/*
 * Defines the XML-serializable configuration objects for events, actions, event-to-action links,
 * data recordings and MWS entries, with their default values and display texts taken from
 * EMPQ_ConfigRes. EVENT_SETTINGS holds the lists of events, actions and event-controlled actions.
 * Its Init fills the first two with a fixed default set, each numbered from 1, and creates the
 * third empty. EVENT and ACTION are base classes whose XmlInclude attributes let XmlSerializer
 * write and read their subclasses inside those lists. Each class's parameterless constructor
 * supplies the values that remain when the XML leaves an attribute out, and the ToString overrides
 * of most ACTION subclasses return a user-set Name before falling back to a formatted resource
 * string.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows;
using System.Resources;

namespace EMPQ_Control
{
    /// <summary>
    /// Time event driven by pulses; its three settings are written as XML attributes, and in this
    /// class only ToString reads them.
    /// </summary>
    [Serializable()]
    public class TIMEEVENT_PULSE : TIMEEVENT
    {
        [XmlAttribute()]
        public ushort S0_Input_ID { get; set; }
        [XmlAttribute()]
        public PulseEdge PulseEdge { get; set; }
        [XmlAttribute()]
        public UInt32 ExpectedInterval { get; set; }

        /// <summary>
        /// XmlSerializer runs this constructor before it applies attributes, so these values stay
        /// in place for any attribute the XML omits.
        /// </summary>
        public TIMEEVENT_PULSE()
        {
            S0_Input_ID = 0;
            PulseEdge = PulseEdge.NegativeEdge;
            ExpectedInterval = 900;
        }

        public override string ToString()
        {
            string str = String.Empty;

            // The interval text has two forms. A positive value is inserted into the n-seconds
            // resource, so 900 yields that string with 900 in it, while 0 uses a fixed resource
            // that has no number.
            string time;
            if (ExpectedInterval > 0)
                time = String.Format(EMPQ_Control.EMPQ_ConfigRes.TIMEEVENT_PULSE_TimeIntervall_n_Sek, ExpectedInterval);
            else
                time = EMPQ_ConfigRes.TIMEEVENT_PULSE_TimeIntervall_0_Sek;

                // Positive and negative edges each have their own resource, and any other
                // PulseEdge value falls through to the both-edges text. All three formats take str
                // (empty here) as {0}, the input ID as {1} and the interval text as {2}.
                switch (PulseEdge)
                {
                    case PulseEdge.PositiveEdge:
                        return String.Format(EMPQ_ConfigRes.TIMEEVENT_PULSE_ToString_posEdge, str, S0_Input_ID, time);
                    case PulseEdge.NegativeEdge:
                        return String.Format(EMPQ_ConfigRes.TIMEEVENT_PULSE_ToString_negEdge, str, S0_Input_ID, time);
                    default:
                        return String.Format(EMPQ_ConfigRes.TIMEEVENT_PULSE_ToString_bothEdge, str, S0_Input_ID, time);
                }
        }
    }

    #region EVENT_SETTINGS, EVENT, ACTION
    /// <summary>
    /// The XML element names given here must stay as written, or previously saved settings will no
    /// longer load into these lists.
    /// </summary>
    [Serializable()]
    public class EVENT_SETTINGS : EMPQSETTINGS_MEMBER
    {
        [XmlArray("EVENTS")]
        [XmlArrayItem("EVENT")]
        public List<EVENT> Events;
        [XmlArray("ACTIONS")]
        [XmlArrayItem("ACTION")]
        public List<ACTION> Actions;
        [XmlArray("EVENTCONTROLLEDTACTIONS")]
        [XmlArrayItem("EVENTCONTROLLEDTACTION")]
        public List<EVENTCONTROLLEDACTION> EventControlledActions;

        /// <summary>
        /// Leaves all three lists null. XmlSerializer fills them when reading, and newly created
        /// settings need Init before any list is touched.
        /// </summary>
        public EVENT_SETTINGS()
        {

        }

        /// <summary>
        /// Replaces all three lists with new instances and discards their earlier contents. Events
        /// get IDs 1 to 12 and actions get IDs 1 to 8; each list counts from 1 on its own, so an ID
        /// is unique only within its own list.
        /// </summary>
        public void Init()
        {
            Events = new List<EVENT>();
            Events.Add(new E_POWERON() { ID = 1 });
            Events.Add(new E_POWEROFF() { ID = 2 });
            // Six counter events share one type and differ only in Counter: INTERN_A, INTERN_B and
            // the A/B counters of S0_1 and S0_2. Init creates no event for the S0_3 counters.
            Events.Add(new E_COUNTERSET() { ID = 3, Counter = Counter.INTERN_A });
            Events.Add(new E_COUNTERSET() { ID = 4, Counter = Counter.INTERN_B });
            Events.Add(new E_COUNTERSET() { ID = 5, Counter = Counter.S0_1_A });
            Events.Add(new E_COUNTERSET() { ID = 6, Counter = Counter.S0_1_B });
            Events.Add(new E_COUNTERSET() { ID = 7, Counter = Counter.S0_2_A });
            Events.Add(new E_COUNTERSET() { ID = 8, Counter = Counter.S0_2_B });
            Events.Add(new E_EXTREMARESET() { ID = 9 });
            Events.Add(new E_LIMITCHANGED() { ID = 10, Source = ChangeSource.All });
            Events.Add(new E_CONFIGCHANGED() { ID = 11, Source = ChangeSource.All });
            Events.Add(new E_TIMECHANGED() { ID = 12 });

            Actions = new List<ACTION>();
            // The two alarm-relay entries differ only in Duration, 0 and 30. The second entry's
            // name is built by formatting its resource with 30.
            Actions.Add(new ACT_ALARMREL() { ID = 1, Duration = 0, Name = EMPQ_ConfigRes.AlarmrelaisAktivierenUnbegrenzt  });
            Actions.Add(new ACT_ALARMREL() { ID = 2, Duration = 30, Name = String.Format(EMPQ_ConfigRes.AlarmrelaisAktivieren30Sek, 30 ) });
            Actions.Add(new ACT_DISPLAY() { ID = 3, DisplayDuration = DisplayDuration.UntilComitted, Name = EMPQ_ConfigRes.InDisplayAnzeigenBisBestätigt });
            Actions.Add(new ACT_DISPLAY() { ID = 4, DisplayDuration = DisplayDuration.WhileAlarmActive, Name = EMPQ_ConfigRes.InDisplayAnzeigenSolangeAlarm });
            // For this entry, Init's Pretrigger of 25 and explicit Name replace the constructor
            // defaults of 50 and DefaultName_ACT_AQUIRECURVE.
            Actions.Add(new ACT_AQUIRECURVE() { ID = 5, Pretrigger = 25, Data = Curve_Data.All, Duration = Curve_Duration.T2sec, Format = Curve_Format.Text, Name = EMPQ_ConfigRes.KurvenformErfassen});
            Actions.Add(new ACT_AQUIREANALYSIS_EN50160() { ID = 6, Name = EMPQ_ConfigRes.AnalyseNachEN50160 });
            Actions.Add(new ACT_AQUIREANALYSIS_IEC61000_2_2() { ID = 7, Name = EMPQ_ConfigRes.AnalyseNachIEC61000_2_2 });
            Actions.Add(new ACT_RESETEXTREMVALUES() { ID = 8, Name = EMPQ_ConfigRes.ExtremwerteZurücksetzen });

            // Starts empty; Init creates no entries in this list.
            EventControlledActions = new List<EVENTCONTROLLEDACTION>();
        }
    }

    /// <summary>
    /// XmlInclude names every EVENT subclass that XmlSerializer may meet in List&lt;EVENT&gt;.
    /// Serializing an instance of a subclass not listed here throws, and each listed subclass is
    /// written with an xsi:type naming it.
    /// </summary>
    [Serializable()]
    [XmlInclude(typeof(E_POWERON))]
    [XmlInclude(typeof(E_POWEROFF))]
    [XmlInclude(typeof(E_COUNTERSET))]
    [XmlInclude(typeof(E_EXTREMARESET))]
    [XmlInclude(typeof(E_LIMITCHANGED))]
    [XmlInclude(typeof(E_CONFIGCHANGED))]
    [XmlInclude(typeof(E_TIMECHANGED))]
    [XmlInclude(typeof(E_MEASURINGFINISHED))]
    [XmlInclude(typeof(E_TIMEEVENT))]
    [XmlInclude(typeof(E_LIMITEXCEEDING))]
    [XmlInclude(typeof(E_ALARMFLAGSET))]
    [XmlInclude(typeof(E_ENVELOPEVIOLATION))]
    public class EVENT : EMPQSETTINGS_LISTMEMBER
    {
        public EVENT()
        {

        }

        /// <summary>
        /// None of the EVENT subclasses here overrides this, so every event is displayed only by
        /// its ID; for example, ID 3 is formatted into StrEVENT.
        /// </summary>
        public override string ToString()
        {
            return String.Format(EMPQ_ConfigRes.StrEVENT, ID);
        }
    }

    [Serializable()]
    public class E_POWERON : EVENT
    {
        public E_POWERON()
        {
        }
    }

    [Serializable()]
    public class E_POWEROFF : EVENT
    {
        public E_POWEROFF()
        {
        }
    }

    [Serializable()]
    public class E_ALARMFLAGSET : EVENT
    {
        [XmlAttribute()]
        public ushort AlarmFlag_Source_ID { get; set; }

        public E_ALARMFLAGSET()
        {
            AlarmFlag_Source_ID = 0;
        }
    }

    [Serializable()]
    public class E_COUNTERSET : EVENT
    {
        [XmlAttribute()]
        public Counter Counter { get; set; }

        public E_COUNTERSET()
        {
        }
    }

    [Serializable()]
    public class E_EXTREMARESET : EVENT
    {
        public E_EXTREMARESET()
        {
        }
    }

    [Serializable()]
    public class E_LIMITCHANGED : EVENT
    {
        [XmlAttribute()]
        public ChangeSource Source { get; set; }

        /// <summary>
        /// Init sets Source to ChangeSource.All; this constructor leaves the enum at its zero
        /// value, as E_CONFIGCHANGED's does too.
        /// </summary>
        public E_LIMITCHANGED()
        {
        }
    }

    [Serializable()]
    public class E_CONFIGCHANGED : EVENT
    {
        [XmlAttribute()]
        public ChangeSource Source { get; set; }

        public E_CONFIGCHANGED()
        {
        }
    }

    [Serializable()]
    public class E_TIMECHANGED : EVENT
    {
        public E_TIMECHANGED()
        {
        }
    }

    [Serializable()]
    public class E_MEASURINGFINISHED : EVENT
    {
        public E_MEASURINGFINISHED()
        {
        }
    }

    [Serializable()]
    public class E_TIMEEVENT : EVENT
    {
        [XmlAttribute()]
        public ushort TimeEvent_ID { get; set; }

        public E_TIMEEVENT()
        {
            TimeEvent_ID = 0;
        }
    }

    /// <summary>
    /// This is the only EVENT subclass with its own Name, but EVENT.ToString ignores it and shows
    /// the ID alone.
    /// </summary>
    [Serializable()]
    public class E_LIMITEXCEEDING : EVENT
    {
        [XmlAttribute()]
        public ushort Source_ID { get; set; }
        [XmlAttribute()]
        public float Limit { get; set; }
        [XmlAttribute()]
        public TriggerWhen TriggerWhen { get; set; }
        [XmlAttribute()]
        public float Delay { get; set; }
        [XmlAttribute()]
        public float Integral { get; set; }
        [XmlAttribute()]
        public float Hysteresis { get; set; }
        [XmlAttribute()]
        public RaiseEventWhen RaiseEventWhen { get; set; }
        [XmlAttribute()]
        public string Name { get; set; }

        public E_LIMITEXCEEDING()
        {
            Source_ID = 0;
            Limit = 0;
            TriggerWhen = TriggerWhen.Greater;
            Delay = 0;
            Integral = 0;
            Hysteresis = 0;
            RaiseEventWhen = RaiseEventWhen.Coming;
            Name = String.Empty;
        }
    }

    /// <summary>
    /// Definiert ein Spannungseinbruch- oder Spannungsüberhöhungsereignis.
    /// </summary>
    [Serializable()]
    public class E_ENVELOPEVIOLATION : EVENT
    {
        [XmlAttribute()]
        public UInt16 Phase { get; set; }
        [XmlAttribute()]
        public float Voltage_eff { get; set; }
        [XmlAttribute()]
        public float Tolerance_abs { get; set; }

        public E_ENVELOPEVIOLATION()
        {
            Phase = 0;
            Voltage_eff = 230;
            Tolerance_abs = 20;
        }
    }
    #endregion

    #region Action
    /// <summary>
    /// As with EVENT, every ACTION subclass stored in List&lt;ACTION&gt; must be named here; there
    /// are 13 such subclasses, each written with its xsi:type.
    /// </summary>
    [Serializable()]
    [XmlInclude(typeof(ACT_EMAIL))]
    [XmlInclude(typeof(ACT_SMS))]
    [XmlInclude(typeof(ACT_FAX))]
    [XmlInclude(typeof(ACT_STARTMETERING))]
    [XmlInclude(typeof(ACT_AQUIRECURVE))]
    [XmlInclude(typeof(ACT_AQUIREANALYSIS_EN50160))]
    [XmlInclude(typeof(ACT_AQUIREANALYSIS_IEC61000_2_2))]
    [XmlInclude(typeof(ACT_RESETCOUNTER))]
    [XmlInclude(typeof(ACT_RESETEXTREMVALUES))]
    [XmlInclude(typeof(ACT_S0OUTPUT))]
    [XmlInclude(typeof(ACT_ALARMREL))]
    [XmlInclude(typeof(ACT_PRINTER))]
    [XmlInclude(typeof(ACT_DISPLAY))]
    public class ACTION : EMPQSETTINGS_LISTMEMBER
    {
        [XmlAttribute()]
        public string Name { get; set; }

        /// <summary>
        /// An empty Name is what every ToString override below treats as having no user-given name,
        /// and those overrides then substitute a default text.
        /// </summary>
        public ACTION()
        {
            Name = String.Empty;
        }
    }

    [Serializable()]
    public class ACT_EMAIL : ACTION
    {
        [XmlAttribute()]
        public string Addr1 { get; set; }
        [XmlAttribute()]
        public string Addr2 { get; set; }
        [XmlAttribute()]
        public UInt32 MaxAttachmentSize { get; set; }


        public ACT_EMAIL()
        {
            Addr1 = String.Empty;
            Addr2 = String.Empty;
            MaxAttachmentSize = 0;
        }

        /// <summary>
        /// The address text is built first: Addr1 alone, or Addr1 followed by " und " and Addr2
        /// when Addr2 is set, so "a" and "b" give "a und b". A non-empty Name still takes
        /// precedence over this formatted default.
        /// </summary>
        public override string ToString()
        {
            string adr = Addr1;
            if (Addr2 != String.Empty)
                adr += " und " + Addr2;
            if (Name != String.Empty)
                return Name;
            return String.Format(EMPQ_ConfigRes.DefaultName_ACT_EMAIL, adr);
        }
    }

    [Serializable()]
    public class ACT_SMS : ACTION
    {
        [XmlAttribute()]
        public string TelNo1 { get; set; }
        [XmlAttribute()]
        public string TelNo2 { get; set; }

        public ACT_SMS()
        {
            TelNo1 = String.Empty;
            TelNo2 = String.Empty;
        }

        /// <summary>
        /// Same pattern as ACT_EMAIL, with TelNo1 and TelNo2 joined by " und " when the second
        /// number is set.
        /// </summary>
        public override string ToString()
        {
            string tlNo = TelNo1;
            if (TelNo2 != String.Empty)
                tlNo += " und " + TelNo2;
            if (Name != String.Empty)
                return Name;
            return String.Format(EMPQ_ConfigRes.DefaultName_ACT_SMS, tlNo);
        }
    }

    [Serializable()]
    public class ACT_FAX : ACTION
    {
        [XmlAttribute()]
        public string FAXNo1 { get; set; }
        [XmlAttribute()]
        public string FAXNo2 { get; set; }

        public ACT_FAX()
        {
            FAXNo1 = String.Empty;
            FAXNo2 = String.Empty;
        }

        /// <summary>
        /// Same pattern as ACT_EMAIL, with FAXNo1 and FAXNo2 joined by " und " when the second
        /// number is set.
        /// </summary>
        public override string ToString()
        {
            string tlNo = FAXNo1;
            if (FAXNo2 != String.Empty)
                tlNo += " und " + FAXNo2;
            if (Name != String.Empty)
                return Name;
            return String.Format(EMPQ_ConfigRes.DefaultName_ACT_FAX, tlNo);
        }
    }

    /// <summary>
    /// Holds its measuring points in MeteringMPs, and Metering_MP draws new IDs from that same
    /// list.
    /// </summary>
    [Serializable()]
    public class ACT_STARTMETERING : ACTION
    {
        [Serializable()]
        public class Metering_MP
        {
            /// <summary>
            /// Back-reference to the owning action; it is set only by the one-argument constructor
            /// and is excluded from the XML.
            /// </summary>
            [XmlIgnore()]
            private ACT_STARTMETERING Action;

            [XmlAttribute()]
            public ushort ID { get; set; }
            [XmlAttribute()]
            public ushort MP_Source_ID { get; set; }
            [XmlAttribute()]
            public MP_RecordType MP_RecordType { get; set; }

            /// <summary>
            /// Used by XmlSerializer; ID stays 0 until the XML supplies a value.
            /// </summary>
            public Metering_MP()
            {
                MP_Source_ID = 0;
                MP_RecordType = MP_RecordType.Average;
            }

            /// <summary>
            /// Requires Action.MeteringMPs to be non-null, which ACT_STARTMETERING's constructor
            /// ensures. The new point is not added to that list here, so each point must be added
            /// before the next is built; otherwise both receive the same ID. MP_Source_ID and
            /// MP_RecordType keep their type defaults, because this constructor does not set them.
            /// </summary>
            public Metering_MP(ACT_STARTMETERING Action)
            {
                this.Action = Action;
                ID = getNextID(Action.MeteringMPs);
            }

            /// <summary>
            /// Returns the smallest ID of 1 or more that no point in MPs uses, and also stores it
            /// in this point's ID. Each pass tries the next candidate and rescans when a match is
            /// found. For IDs {1, 2, 4} it tries 1, then 2, then 3, and returns 3; an empty list
            /// gives 1.
            /// </summary>
            public ushort getNextID(List<Metering_MP> MPs)
            {
                ushort retVal = 0;
                bool done = false;
                do
                {
                    retVal++;
                    done = false;
                    foreach (Metering_MP mp in MPs)
                    {
                        if (mp.ID == retVal)
                        {
                            done = true;
                            break;
                        }
                    }
                } while (done);

                ID = retVal;

                return retVal;
            }
        }

        [XmlAttribute()]
        public byte Pretrigger { get; set; }
        [XmlAttribute()]
        public float MaxDuration { get; set; }
        [XmlAttribute()]
        public float IntegralTimeForExtrema { get; set; }
        [XmlAttribute()]
        public ushort TimeEvent_ID { get; set; }
        [XmlArray("METERING_MPS")]
        [XmlArrayItem("METERING_MP")]
        public List<Metering_MP> MeteringMPs;

        /// <summary>
        /// MeteringMPs is created here so that Metering_MP(ACT_STARTMETERING) can read it
        /// immediately after construction.
        /// </summary>
        public ACT_STARTMETERING()
        {
            Pretrigger = 50;
            MaxDuration = 3600;
            IntegralTimeForExtrema = 0;
            TimeEvent_ID = 1;
            MeteringMPs = new List<Metering_MP>();
        }

        public override string ToString()
        {
            if (Name != String.Empty)
                return Name;
            return EMPQ_ConfigRes.DefaultName_ACT_STARTMETERING;
        }
    }

    [Serializable()]
    public class ACT_AQUIRECURVE : ACTION
    {
        [XmlAttribute()]
        public byte Pretrigger { get; set; }
        [XmlAttribute()]
        public Curve_Data Data { get; set; }
        [XmlAttribute()]
        public Curve_Duration Duration { get; set; }
        [XmlAttribute()]
        public Curve_Format Format { get; set; }

        /// <summary>
        /// Name is preset to a default text here, and this class has no ToString of its own.
        /// </summary>
        public ACT_AQUIRECURVE()
        {
            Name = EMPQ_ConfigRes.DefaultName_ACT_AQUIRECURVE;
            Pretrigger = 50;
            Data = Curve_Data.All;
            Duration = Curve_Duration.T2sec;
            Format = Curve_Format.Text;
        }
    }

    [Serializable()]
    public class ACT_AQUIREANALYSIS_EN50160 : ACTION
    {
        /// <summary>
        /// Because Name is preset, the fallback in ToString below is reached only when Name is
        /// later set to String.Empty.
        /// </summary>
        public ACT_AQUIREANALYSIS_EN50160()
        {
            Name = EMPQ_ConfigRes.DefaultName_ACT_AQUIREANALYSIS_EN50160;
        }

        public override string ToString()
        {
            if (Name != String.Empty)
                return Name;
            return EMPQ_ConfigRes.DefaultName_ACT_AQUIREANALYSIS_EN50160;
        }
    }

    [Serializable()]
    public class ACT_AQUIREANALYSIS_IEC61000_2_2 : ACTION
    {
        /// <summary>
        /// As with the EN50160 action, Name is preset, so the ToString fallback applies only after
        /// Name is cleared.
        /// </summary>
        public ACT_AQUIREANALYSIS_IEC61000_2_2()
        {
            Name = EMPQ_ConfigRes.DefaultName_ACT_AQUIREANALYSIS_IEC61000_2_2;
        }

        public override string ToString()
        {
            if (Name != String.Empty)
                return Name;
            return EMPQ_ConfigRes.DefaultName_ACT_AQUIREANALYSIS_IEC61000_2_2;
        }
    }

    [Serializable()]
    public class ACT_RESETCOUNTER : ACTION
    {
        [XmlAttribute()]
        public Counter Counter { get; set; }

        public ACT_RESETCOUNTER()
        {
            Counter = Counter.INTERN_A;
        }

        /// <summary>
        /// An unnamed action is described by mapping Counter to a resource text. Any value outside
        /// the eight listed cases formats the default name with an empty string.
        /// </summary>
        public override string ToString()
        {
            if (Name != String.Empty)
                return Name;
            string strCounter = "";
            switch (Counter)
            {
                case Counter.INTERN_A: strCounter = EMPQ_ConfigRes.Zähler_A_Messeingang;
                    break;
                case Counter.INTERN_B: strCounter = EMPQ_ConfigRes.Zähler_B_Messeingang;
                    break;
                case Counter.S0_1_A: strCounter = EMPQ_ConfigRes.Zähler_A_S0_Eingang1;
                    break;
                case Counter.S0_1_B: strCounter = EMPQ_ConfigRes.Zähler_B_S0_Eingang1;
                    break;
                case Counter.S0_2_A: strCounter = EMPQ_ConfigRes.Zähler_A_S0_Eingang2;
                    break;
                case Counter.S0_2_B: strCounter = EMPQ_ConfigRes.Zähler_B_S0_Eingang2;
                    break;
                case Counter.S0_3_A: strCounter = EMPQ_ConfigRes.Zähler_A_S0_Eingang3;
                    break;
                case Counter.S0_3_B: strCounter = EMPQ_ConfigRes.Zähler_B_S0_Eingang3;
                    break;
                default: strCounter = String.Empty;
                    break;

            }
            return String.Format(EMPQ_ConfigRes.DefaultName_ACT_RESETCOUNTER, strCounter);
        }
    }

    [Serializable()]
    public class ACT_RESETEXTREMVALUES : ACTION
    {
        public ACT_RESETEXTREMVALUES()
        {
        }

        public override string ToString()
        {
            if (Name != String.Empty)
                return Name;
            return EMPQ_ConfigRes.DefaultName_ACT_RESETEXTREMVALUES;
        }
    }

    [Serializable()]
    public class ACT_S0OUTPUT : ACTION
    {
        [XmlAttribute()]
        public UInt16 Output_ID { get; set; }
        [XmlAttribute()]
        public UInt32 Duration { get; set; }

        public ACT_S0OUTPUT()
        {
            Output_ID = 0;
            Duration = 30;
        }

        public override string ToString()
        {
            if (Name != String.Empty)
                return Name;
            // The fallback text carries the output number; for example, Output_ID 0 is formatted
            // into DefaultName_ACT_S0OUTPUT.
            return String.Format(EMPQ_ConfigRes.DefaultName_ACT_S0OUTPUT, Output_ID);
        }
    }

    [Serializable()]
    public class ACT_ALARMREL : ACTION
    {
        [XmlAttribute()]
        public UInt32 Duration { get; set; }

        /// <summary>
        /// Init overrides Duration for each entry, setting 0 for one alarm-relay action and 30 for
        /// the other.
        /// </summary>
        public ACT_ALARMREL()
        {
            Duration = 30;
        }

        public override string ToString()
        {
            if (Name != String.Empty)
                return Name;
            return EMPQ_ConfigRes.DefaultName_ACT_ALARMREL;
        }
    }

    [Serializable()]
    public class ACT_PRINTER : ACTION
    {
        [XmlAttribute()]
        public string IPAddr { get; set; }
        [XmlAttribute()]
        public PrinterType PrinterType { get; set; }

        public ACT_PRINTER()
        {
            IPAddr = String.Empty;
            PrinterType = EMPQ_Control.PrinterType.PagePrinter;
        }

        public override string ToString()
        {
            if (Name != String.Empty)
                return Name;
            // The fallback text inserts IPAddr, which is empty until it is set.
            return String.Format(EMPQ_ConfigRes.DefaultName_ACT_PRINTER, IPAddr);
        }
    }

    [Serializable()]
    public class ACT_DISPLAY : ACTION
    {
        [XmlAttribute()]
        public DisplayDuration DisplayDuration { get; set; }

        public ACT_DISPLAY()
        {
            DisplayDuration = DisplayDuration.UntilComitted;
        }

        public override string ToString()
        {
            if (Name != String.Empty)
                return Name;
            return EMPQ_ConfigRes.DefaultName_ACT_DISPLAY;
        }
    }

    #endregion

    #region EventControlledAction
    /// <summary>
    /// Stores one event ID and three action IDs as plain ushort values; nothing in this class
    /// checks them against the Events or Actions lists.
    /// </summary>
    [Serializable()]
    public class EVENTCONTROLLEDACTION : EMPQSETTINGS_LISTMEMBER
    {
        [XmlAttribute()]
        public ushort Event_ID { get; set; }
        [XmlAttribute()]
        public ushort Action1_ID { get; set; }
        [XmlAttribute()]
        public ushort Action2_ID { get; set; }
        [XmlAttribute()]
        public ushort Action3_ID { get; set; }

        public EVENTCONTROLLEDACTION()
        {
            Event_ID = 0;
            Action1_ID = 0;
            Action2_ID = 0;
            Action3_ID = 0;
        }
    }

    #endregion

    #region DATARECORDING
    [Serializable()]
    public class DATARECORDING : EMPQSETTINGS_LISTMEMBER
    {
        [XmlAttribute()]
        public ushort Source_ID { get; set; }
        [XmlAttribute()]
        public ushort TimeEvent_ID { get; set; }
        [XmlAttribute()]
        public MP_RecordType RecordType { get; set; }
        [XmlAttribute()]
        public bool IsUserDefined { get; set; }
        /// <summary>
        /// Runtime-only object; it is never written to or read from XML.
        /// </summary>
        [XmlIgnore()]
        public object Tag { get; set; }

        /// <summary>
        /// IsUserDefined defaults to true, so a recording read from XML without that attribute
        /// counts as user-defined.
        /// </summary>
        public DATARECORDING()
        {
            Source_ID = 0;
            TimeEvent_ID = 1;
            RecordType = MP_RecordType.Average;
            IsUserDefined = true;
        }

        /// <summary>
        /// Sets the inherited ID directly; unlike the parameterless constructor, it applies no
        /// defaults, and every value comes from the caller.
        /// </summary>
        public DATARECORDING(ushort ID, ushort Source_ID, ushort TimeEvent_ID, MP_RecordType RecordType, bool IsUserDefined)
        {
            this.ID = ID;
            this.Source_ID = Source_ID;
            this.TimeEvent_ID = TimeEvent_ID;
            this.RecordType = RecordType;
            this.IsUserDefined = IsUserDefined;
        }

        public override string ToString()
        {
            return String.Format(EMPQ_ConfigRes.StrDataRcording, ID);
        }

        /// <summary>
        /// Scans the list in order and returns the first recording whose ID matches, or null when
        /// none does. A null DRs list makes the foreach throw a NullReferenceException.
        /// </summary>
        public static DATARECORDING Find(ushort ID, List<DATARECORDING> DRs)
        {
            foreach (DATARECORDING dr in DRs)
                if (dr.ID == ID)
                    return dr;

            return null;
        }
    }

    #endregion

    #region MWS
    [Serializable()]
    public class MWS : EMPQSETTINGS_LISTMEMBER
    {
        [XmlAttribute()]
        public string Name { get; set; }
        [XmlAttribute()]
        public string Description { get; set; }
        [XmlAttribute()]
        public UInt32 MaxSize { get; set; }
        [XmlAttribute()]
        public UInt32 MaxAge { get; set; }
        /// <summary>
        /// Holds plain ushort numbers, the same type DATARECORDING.Find searches by, serialized as
        /// DATARECORDINGS/DR elements.
        /// </summary>
        [XmlArray("DATARECORDINGS")]
        [XmlArrayItem("DR")]
        public List<ushort> DataRecordings;

        /// <summary>
        /// Leaves DataRecordings null. XmlSerializer supplies the list when reading, while an MWS
        /// built in code gets a list only from the other constructor.
        /// </summary>
        public MWS()
        {
            Name = String.Empty;
            Description = String.Empty;
            MaxSize = 500000;
            MaxAge = 31536000; // 1 Jahr = 365 Tage = 365 *24 *3600 Sekunden = 31536000
        }

        /// <summary>
        /// Keeps the caller's list by reference rather than copying it, so later changes to that
        /// list appear here; a null list is replaced by a new empty one.
        /// </summary>
        public MWS(ushort ID, string Name, string Description, UInt32 MaxSize, UInt32 MaxAge, List<ushort> DataRecordings)
        {
            this.ID = ID;
            this.Name = Name;
            this.Description = Description;
            this.MaxSize = MaxSize;
            this.MaxAge = MaxAge;
            if (DataRecordings != null)
                this.DataRecordings = DataRecordings;
            else
                this.DataRecordings = new List<ushort>();
        }

        /// <summary>
        /// The display text combines ID and Name through the StrMWS format.
        /// </summary>
        public override string ToString()
        {
            return String.Format(EMPQ_ConfigRes.StrMWS, ID, Name);
        }
    }
    #endregion
}
