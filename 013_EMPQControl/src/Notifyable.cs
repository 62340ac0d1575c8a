/*
 * Holds editable copies of device settings that the pages bind to, each property raising
 * PropertyChanged, and converts between them and the settings classes. Each class copies in from a
 * settings object (constructor or CopyFrom) and back out (CreateEVENT, CreateACTION,
 * Create_EVENTCONTROLLEDACTION) through CopyableObject.CopyObject. Properties whose names differ
 * between the two sides are mapped by hand. Event and action copies pick the concrete settings
 * class from their Type enum by name through Create, and read their Type back from the class name.
 * The base class also finds free IDs and compares entries as XML, which the
 * Find...WithSameAttributes methods use to spot duplicates in a list. Event, action and metering
 * copies keep the measuring-point list and configuration they were built with only to produce
 * display names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using SWCOM;
using SWTOOLS;

namespace EMPQ_Control
{
    /// <summary>
    /// The working copies that the configuration pages bind to: the properties of the settings
    /// classes under the same names (CopyableObject.CopyObject copies them by name), each
    /// raising PropertyChanged.
    /// </summary>
    public abstract class Notifyable : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores Value and then raises PropertyChanged with the calling property's name, which
        /// CallerMemberName fills in. It raises on every assignment, even when the value is
        /// unchanged, so a bound page also hears of copies that change nothing.
        /// </summary>
        protected void Set<T>(ref T Field, T Value, [CallerMemberName] string PropertyName = null)
        {
            Field = Value;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }

        /// <summary>
        /// The lowest ID from 1 on that none of IDs holds.
        /// </summary>
        protected static ushort NextID(IEnumerable<ushort> IDs)
        {
            // Counting starts at 1, so 0 is never handed out; 0 is the ID that Init gives new
            // entries. Example: IDs 1, 2 and 4 give 3; an empty list gives 1.
            ushort ID = 1;
            // Contains scans IDs again for each candidate, so a lazy Select over a list is
            // enumerated once per tried value.
            while (IDs.Contains(ID))
                ID++;
            return ID;
        }

        /// <summary>
        /// The settings as XML without their ID and name, to find entries with the same
        /// attributes.
        /// </summary>
        protected static string Attributes<T>(T E) where T : EMPQSETTINGS_LISTMEMBER
        {
            // Sets ID on the object passed in, not on a copy, so callers hand over a freshly built
            // settings object. With ID 0, two entries that differ only in ID give the same text.
            E.ID = 0;
            StringWriter W = new StringWriter();
            // Equality of entries is then a plain comparison of these strings, character for
            // character.
            new XmlSerializer(typeof(T)).Serialize(W, E);
            return W.ToString();
        }

        /// <summary>
        /// A new settings object of the class named Type, or a Base when there is none.
        /// </summary>
        protected static T Create<T>(Enum Type) where T : new()
        {
            // Looks in T's own assembly and namespace for a class named exactly as the enum
            // value's text. For example, with T being EVENT and Type a value E_X, it looks for a
            // class E_X beside EVENT. Without such a class a plain T is returned, whose class name
            // is then T's own.
            Type C = typeof(T).Assembly.GetType(typeof(T).Namespace + "." + Type);
            return C == null ? new T() : (T)Activator.CreateInstance(C);
        }
    }

    public class ANALOGOUTPUT_Notifyable : Notifyable
    {
        ushort id; public ushort ID { get { return id; } set { Set(ref id, value); } }
        ushort source_ID; public ushort Source_ID { get { return source_ID; } set { Set(ref source_ID, value); } }
        AnalogOutputType outputType; public AnalogOutputType OutputType { get { return outputType; } set { Set(ref outputType, value); } }
        float min; public float SourceValueForOutputMin { get { return min; } set { Set(ref min, value); } }
        float max; public float SourceValueForOutputMax { get { return max; } set { Set(ref max, value); } }
    }

    public class S0_Input_Settings_Notifyable : Notifyable
    {
        ushort id; public ushort ID { get { return id; } set { Set(ref id, value); } }
        string name; public string Name { get { return name; } set { Set(ref name, value); } }
        bool inverted; public bool Inverted { get { return inverted; } set { Set(ref inverted, value); } }
        bool isUsedAsPulseInput; public bool IsUsedAsPulseInput { get { return isUsedAsPulseInput; } set { Set(ref isUsedAsPulseInput, value); } }
        string name_Analog; public string Name_Analog { get { return name_Analog; } set { Set(ref name_Analog, value); } }
        string unit_Counter; public string Unit_Counter { get { return unit_Counter; } set { Set(ref unit_Counter, value); } }
        string unit_Analog; public string Unit_Analog { get { return unit_Analog; } set { Set(ref unit_Analog, value); } }
        double counter_Mul; public double Counter_Mul { get { return counter_Mul; } set { Set(ref counter_Mul, value); } }
        double freqMin; public double Analog_FreqMin { get { return freqMin; } set { Set(ref freqMin, value); } }
        double freqMax; public double Analog_FreqMax { get { return freqMax; } set { Set(ref freqMax, value); } }
        double valueMin; public double Analog_ValueMin { get { return valueMin; } set { Set(ref valueMin, value); } }
        double valueMax; public double Analog_ValueMax { get { return valueMax; } set { Set(ref valueMax, value); } }
    }

    public class S0_Output_Settings_Notifyable : Notifyable
    {
        ushort id; public ushort ID { get { return id; } set { Set(ref id, value); } }
        string name; public string Name { get { return name; } set { Set(ref name, value); } }
        bool inverted; public bool Inverted { get { return inverted; } set { Set(ref inverted, value); } }
        ushort source_ID; public ushort Source_ID { get { return source_ID; } set { Set(ref source_ID, value); } }
        double pulseValency; public double PulseValencyInKWh { get { return pulseValency; } set { Set(ref pulseValency, value); } }
    }

    public class TempSensor_Settings_Notifyable : Notifyable
    {
        string name; public string Name { get { return name; } set { Set(ref name, value); } }
    }

    /// <summary>
    /// An event (EVENT) being edited: Type names its class (E_ALARMFLAGSET has none, such an
    /// event has no Name); the properties are those of all event classes.
    /// </summary>
    public class Event_Notifyable : Notifyable
    {
        /// <summary>
        /// Kept only to build Name: the measuring points resolve Source_ID, and Config resolves
        /// time events and measuring-point names.
        /// </summary>
        private readonly List<MPSOURCE> MPSources;
        private readonly EMPQ_SETTINGS Config;
        /// <summary>
        /// False when the last EVENT copied in has a class name that is no EventType value, and
        /// Name then returns null. It starts true for an event built from scratch.
        /// </summary>
        private bool HasType = true;

        ushort id; public ushort ID { get { return id; } set { Set(ref id, value); } }
        EventType type; public EventType Type { get { return type; } set { Set(ref type, value); } }
        Counter counter; public Counter Counter { get { return counter; } set { Set(ref counter, value); } }
        ChangeSource source; public ChangeSource Source { get { return source; } set { Set(ref source, value); } }
        ushort timeEvent_ID; public ushort TimeEvent_ID { get { return timeEvent_ID; } set { Set(ref timeEvent_ID, value); } }
        ushort alarmFlag_Source_ID; public ushort AlarmFlag_Source_ID { get { return alarmFlag_Source_ID; } set { Set(ref alarmFlag_Source_ID, value); } }
        ushort source_ID; public ushort Source_ID { get { return source_ID; } set { Set(ref source_ID, value); } }
        float limit; public float Limit { get { return limit; } set { Set(ref limit, value); } }
        TriggerWhen triggerWhen; public TriggerWhen TriggerWhen { get { return triggerWhen; } set { Set(ref triggerWhen, value); } }
        float delay; public float Delay { get { return delay; } set { Set(ref delay, value); } }
        float integral; public float Integral { get { return integral; } set { Set(ref integral, value); } }
        float hysteresis; public float Hysteresis { get { return hysteresis; } set { Set(ref hysteresis, value); } }
        RaiseEventWhen raiseEventWhen; public RaiseEventWhen RaiseEventWhen { get { return raiseEventWhen; } set { Set(ref raiseEventWhen, value); } }
        ushort phase; public ushort Phase { get { return phase; } set { Set(ref phase, value); } }
        float voltage_eff; public float Voltage_eff { get { return voltage_eff; } set { Set(ref voltage_eff, value); } }
        float tolerance_abs; public float Tolerance_abs { get { return tolerance_abs; } set { Set(ref tolerance_abs, value); } }

        /// <summary>
        /// Starts with every property at its default. Init fills in the values of whatever Type is
        /// then chosen.
        /// </summary>
        public Event_Notifyable(List<MPSOURCE> MPSources, EMPQ_SETTINGS Config)
        {
            this.MPSources = MPSources;
            this.Config = Config;
        }

        public Event_Notifyable(List<MPSOURCE> MPSources, EMPQ_SETTINGS Config, EVENT E) : this(MPSources, Config)
        {
            CopyFrom(E);
        }

        /// <summary>
        /// The text of the event: its type and what it watches.
        /// </summary>
        public string Name
        {
            get
            {
                if (!HasType)
                    return null;
                // ComboEntry.GetText supplies the text of the type; each case below adds what the
                // event watches after a colon.
                string T = ComboEntry.GetText(Type);
                switch (Type)
                {
                    case EventType.E_COUNTERSET:
                        return T + ": " + new CounterEntry(Counter).Name;
                    case EventType.E_LIMITCHANGED:
                    case EventType.E_CONFIGCHANGED:
                        return T + ": " + new ChangeSourceEntry(Source).Name;
                    case EventType.E_TIMEEVENT:
                        // Looks up the time event by ID in Config. An unknown ID shows its bare
                        // number, e.g. the type text followed by ": 3".
                        TIMEEVENT TE = Config.TimeEvents.Find(E => E.ID == TimeEvent_ID);
                        return T + ": " + (TE == null ? TimeEvent_ID.ToString() : TE.Name);
                    case EventType.E_ENVELOPEVIOLATION:
                        return T + ": " + new PhaseEntry(Phase).Name;
                    case EventType.E_LIMITEXCEEDING:
                        // N and U start as the bare source number and no unit, so an unknown
                        // measuring point still shows; GetNameUndEinheit replaces both when the
                        // point is found. Example: unknown Source_ID 12, a TriggerWhen other than
                        // Greater and Limit 5 give "12 < 5" once Trim removes the space left by
                        // the empty unit.
                        string N = Source_ID.ToString(), U = String.Empty;
                        MPSOURCE MP = MPSOURCE.Find(Source_ID, MPSources);
                        if (MP != null)
                            EMPQ_Tools.GetNameUndEinheit(MP, Config, out N, out U);
                        return String.Format("{0} {1} {2} {3}", N, TriggerWhen == TriggerWhen.Greater ? ">" : "<", Limit, U).Trim();
                    default:
                        return T;
                }
            }
        }

        public void CopyFrom(EVENT E)
        {
            EventType T;
            // Type is taken from the runtime class name of E, matching how Create picks a class by
            // the Type's name. When that name is no EventType value, Type keeps its previous
            // value.
            HasType = Enum.TryParse(E.GetType().Name, out T);
            if (HasType)
                Type = T;
            // CopyObject takes its target by ref, and this cannot be passed by ref in a class, so
            // the copy goes through a local.
            Event_Notifyable This = this;
            CopyableObject.CopyObject(E, ref This);
        }

        public void CopyFrom(Event_Notifyable E)
        {
            Event_Notifyable This = this;
            CopyableObject.CopyObject(E, ref This);
            // HasType is a private field, so it is carried over by hand after the property copy.
            HasType = E.HasType;
        }

        /// <summary>
        /// The values of a new event of this type; NewEvent also takes its ID back to 0.
        /// </summary>
        public void Init(bool NewEvent)
        {
            // CopyFrom overwrites ID with the fresh object's ID, so the current ID is kept aside
            // and put back unless this is a new event.
            ushort OldID = ID;
            // Resets every property to the defaults of the class for the current Type, so an event
            // whose type was switched starts from that type's values.
            CopyFrom(Create<EVENT>(Type));
            ID = NewEvent ? (ushort)0 : OldID;
        }

        public EVENT CreateEVENT(EMPQ_SETTINGS Config)
        {
            // Builds the class for Type and copies the same-named properties of this working copy
            // into it.
            EVENT E = Create<EVENT>(Type);
            CopyableObject.CopyObject(this, ref E);
            return E;
        }

        public ushort getNextID(IEnumerable<Event_Notifyable> Events)
        {
            // Stores the lowest free ID in this event as well as returning it. If this event is
            // itself in Events, its current ID counts as taken.
            return ID = NextID(Events.Select(E => E.ID));
        }

        public static Event_Notifyable Find(ushort ID, IEnumerable<Event_Notifyable> Events)
        {
            // Returns null when no event has the ID; with duplicate IDs the first in order wins.
            return Events.FirstOrDefault(E => E.ID == ID);
        }

        public Event_Notifyable FindEventWithSameAttributes(IEnumerable<Event_Notifyable> Events)
        {
            // Compares fresh EVENT objects, since Attributes sets their ID to 0. This event is
            // skipped by reference, so an equal copy elsewhere in the list is still found. Each
            // call serializes every event in the list.
            string A = Attributes(CreateEVENT(Config));
            return Events.FirstOrDefault(E => E != this && Attributes(E.CreateEVENT(Config)) == A);
        }

        public static Event_Notifyable FindEventLimitExceedingWithSameSourceID(IEnumerable<Event_Notifyable> Events, ushort Source_ID)
        {
            // Checks only type and source, not limit or direction. It skips no event, so an event
            // that is in Events finds itself.
            return Events.FirstOrDefault(E => E.Type == EventType.E_LIMITEXCEEDING && E.Source_ID == Source_ID);
        }
    }

    /// <summary>
    /// An action (ACTION) being edited: Type names its class; the properties are those of all
    /// action classes. Addr1/Addr2 hold the e-mail addresses, SMS and fax numbers; CurveData and
    /// CurveDuration the Data and Duration of a curve.
    /// </summary>
    public class Action_Notifyable : Notifyable
    {
        /// <summary>
        /// Passed on to each MeteringMP_Notifyable built by CopyFrom, which needs them for its
        /// Name.
        /// </summary>
        private readonly List<MPSOURCE> MPSources;
        private readonly EMPQ_SETTINGS Config;

        ushort id; public ushort ID { get { return id; } set { Set(ref id, value); } }
        ActionType type; public ActionType Type { get { return type; } set { Set(ref type, value); } }
        string name = String.Empty; public string Name { get { return name; } set { Set(ref name, value); } }
        string addr1 = String.Empty; public string Addr1 { get { return addr1; } set { Set(ref addr1, value); } }
        string addr2 = String.Empty; public string Addr2 { get { return addr2; } set { Set(ref addr2, value); } }
        uint maxAttachmentSize; public uint MaxAttachmentSize { get { return maxAttachmentSize; } set { Set(ref maxAttachmentSize, value); } }
        byte pretrigger; public byte Pretrigger { get { return pretrigger; } set { Set(ref pretrigger, value); } }
        float maxDuration; public float MaxDuration { get { return maxDuration; } set { Set(ref maxDuration, value); } }
        float integralTime; public float IntegralTimeForExtrema { get { return integralTime; } set { Set(ref integralTime, value); } }
        ushort timeEvent_ID; public ushort TimeEvent_ID { get { return timeEvent_ID; } set { Set(ref timeEvent_ID, value); } }
        Curve_Data curveData; public Curve_Data CurveData { get { return curveData; } set { Set(ref curveData, value); } }
        Curve_Duration curveDuration; public Curve_Duration CurveDuration { get { return curveDuration; } set { Set(ref curveDuration, value); } }
        Curve_Format format; public Curve_Format Format { get { return format; } set { Set(ref format, value); } }
        Counter counter; public Counter Counter { get { return counter; } set { Set(ref counter, value); } }
        ushort output_ID; public ushort Output_ID { get { return output_ID; } set { Set(ref output_ID, value); } }
        uint duration; public uint Duration { get { return duration; } set { Set(ref duration, value); } }
        string iPAddr = String.Empty; public string IPAddr { get { return iPAddr; } set { Set(ref iPAddr, value); } }
        PrinterType printerType; public PrinterType PrinterType { get { return printerType; } set { Set(ref printerType, value); } }
        DisplayDuration displayDuration; public DisplayDuration DisplayDuration { get { return displayDuration; } set { Set(ref displayDuration, value); } }
        /// <summary>
        /// Get-only: CopyFrom refills this same collection, so bindings to it stay attached.
        /// </summary>
        public ObservableCollection<MeteringMP_Notifyable> MeteringMPs { get; } = new ObservableCollection<MeteringMP_Notifyable>();

        public Action_Notifyable(List<MPSOURCE> MPSources, EMPQ_SETTINGS Config)
        {
            this.MPSources = MPSources;
            this.Config = Config;
        }

        public Action_Notifyable(List<MPSOURCE> MPSources, EMPQ_SETTINGS Config, ACTION A) : this(MPSources, Config)
        {
            CopyFrom(A);
        }

        /// <summary>
        /// The name the action gets without one of its own.
        /// </summary>
        public string DefaultName
        {
            get
            {
                // Builds the ACTION and clears its name, so that ToString shows what the action
                // does. When ToString gives just the class's full name, as object.ToString does,
                // the text of Type is used instead.
                ACTION A = CreateACTION();
                A.Name = String.Empty;
                string S = A.ToString();
                return S == A.GetType().ToString() ? ComboEntry.GetText(Type) : S;
            }
        }

        public void CopyFrom(ACTION A)
        {
            ActionType T;
            // Type changes only when the class name is an ActionType value.
            if (Enum.TryParse(A.GetType().Name, out T))
                Type = T;
            Action_Notifyable This = this;
            CopyableObject.CopyObject(A, ref This);
            // These classes keep their numbers and curve values under other names than the working
            // copy, so they are mapped by hand after the by-name copy.
            if (A is ACT_SMS)
            {
                Addr1 = (A as ACT_SMS).TelNo1;
                Addr2 = (A as ACT_SMS).TelNo2;
            }
            else if (A is ACT_FAX)
            {
                Addr1 = (A as ACT_FAX).FAXNo1;
                Addr2 = (A as ACT_FAX).FAXNo2;
            }
            else if (A is ACT_AQUIRECURVE)
            {
                CurveData = (A as ACT_AQUIRECURVE).Data;
                CurveDuration = (A as ACT_AQUIRECURVE).Duration;
            }
            // Cleared for every action, so after copying any class other than ACT_STARTMETERING
            // the list is empty.
            MeteringMPs.Clear();
            if (A is ACT_STARTMETERING)
                foreach (ACT_STARTMETERING.Metering_MP M in (A as ACT_STARTMETERING).MeteringMPs)
                    MeteringMPs.Add(new MeteringMP_Notifyable(MPSources, Config, null, M.MP_RecordType) { ID = M.ID, MP_Source_ID = M.MP_Source_ID });
        }

        public void CopyFrom(Action_Notifyable A)
        {
            Action_Notifyable This = this;
            CopyableObject.CopyObject(A, ref This);
            // Entries are rebuilt as new objects, so two working copies never share a metering
            // entry and edits to one leave the other alone.
            MeteringMPs.Clear();
            foreach (MeteringMP_Notifyable M in A.MeteringMPs)
                MeteringMPs.Add(new MeteringMP_Notifyable(MPSources, Config, null, M.MP_RecordType) { ID = M.ID, MP_Source_ID = M.MP_Source_ID });
        }

        /// <summary>
        /// The values of a new action of this type; NewAction also takes its ID back to 0.
        /// </summary>
        public void Init(bool NewAction)
        {
            ushort OldID = ID;
            // As in the event: ID is kept aside because the fresh action overwrites it.
            CopyFrom(Create<ACTION>(Type));
            ID = NewAction ? (ushort)0 : OldID;
        }

        public ACTION CreateACTION()
        {
            ACTION A = Create<ACTION>(Type);
            CopyableObject.CopyObject(this, ref A);
            // Reverses the mapping of CopyFrom(ACTION). The metering list becomes new Metering_MP
            // objects, so later edits to the working copy do not reach the returned ACTION.
            if (A is ACT_SMS)
            {
                (A as ACT_SMS).TelNo1 = Addr1;
                (A as ACT_SMS).TelNo2 = Addr2;
            }
            else if (A is ACT_FAX)
            {
                (A as ACT_FAX).FAXNo1 = Addr1;
                (A as ACT_FAX).FAXNo2 = Addr2;
            }
            else if (A is ACT_AQUIRECURVE)
            {
                (A as ACT_AQUIRECURVE).Data = CurveData;
                (A as ACT_AQUIRECURVE).Duration = CurveDuration;
            }
            else if (A is ACT_STARTMETERING)
                (A as ACT_STARTMETERING).MeteringMPs = MeteringMPs.Select(M => new ACT_STARTMETERING.Metering_MP { ID = M.ID, MP_Source_ID = M.MP_Source_ID, MP_RecordType = M.MP_RecordType }).ToList();
            return A;
        }

        public ushort getNextID(IEnumerable<Action_Notifyable> Actions)
        {
            // Also stores the ID in this action.
            return ID = NextID(Actions.Select(A => A.ID));
        }

        public static Action_Notifyable Find(ushort ID, IEnumerable<Action_Notifyable> Actions)
        {
            return Actions.FirstOrDefault(A => A.ID == ID);
        }

        /// <summary>
        /// Another action that does the same, whatever its name.
        /// </summary>
        public Action_Notifyable FindActionWithSameAttributes(IEnumerable<Action_Notifyable> Actions)
        {
            // Key clears the name of a fresh ACTION before Attributes clears its ID, so two
            // actions match when only their name or ID differ.
            Func<Action_Notifyable, string> Key = A => { ACTION C = A.CreateACTION(); C.Name = String.Empty; return Attributes(C); };
            string K = Key(this);
            // Skips itself by reference and skips every ACT_NONE entry, so unset actions never
            // count as duplicates of each other.
            return Actions.FirstOrDefault(A => A != this && A.Type != ActionType.ACT_NONE && Key(A) == K);
        }

        public static MeteringMP_Notifyable FindMP(MeteringMP_Notifyable MP, IEnumerable<MeteringMP_Notifyable> MPs)
        {
            // Matches by measuring point and record type, ignoring ID. It does not exclude MP
            // itself if MP is in MPs.
            return MPs.FirstOrDefault(M => M.MP_Source_ID == MP.MP_Source_ID && M.MP_RecordType == MP.MP_RecordType);
        }
    }

    /// <summary>
    /// A measuring point of a metering action with the kind of value recorded.
    /// </summary>
    public class MeteringMP_Notifyable : Notifyable
    {
        private readonly List<MPSOURCE> MPSources;
        private readonly EMPQ_SETTINGS Config;

        ushort id; public ushort ID { get { return id; } set { Set(ref id, value); } }
        ushort mP_Source_ID; public ushort MP_Source_ID { get { return mP_Source_ID; } set { Set(ref mP_Source_ID, value); } }
        MP_RecordType mP_RecordType; public MP_RecordType MP_RecordType { get { return mP_RecordType; } set { Set(ref mP_RecordType, value); } }

        public MeteringMP_Notifyable(List<MPSOURCE> MPSources, EMPQ_SETTINGS Config, MPSOURCE MP, MP_RecordType MP_RecordType)
        {
            this.MPSources = MPSources;
            this.Config = Config;
            // With a null MP, MP_Source_ID stays 0 and is set afterwards, as CopyFrom does through
            // an object initializer.
            if (MP != null)
                MP_Source_ID = MP.ID;
            this.MP_RecordType = MP_RecordType;
        }

        public string Name
        {
            get
            {
                // N starts as the bare source number for an unknown measuring point; U is only an
                // out target. Example: unknown source 7 gives "7 (" followed by the record-type
                // text and ")".
                string N = MP_Source_ID.ToString(), U;
                MPSOURCE MP = MPSOURCE.Find(MP_Source_ID, MPSources);
                if (MP != null)
                    EMPQ_Tools.GetNameUndEinheit(MP, Config, out N, out U);
                return N + " (" + ComboEntry.GetText(MP_RecordType) + ")";
            }
        }

        public ushort getNextID(IEnumerable<MeteringMP_Notifyable> MPs)
        {
            // Unlike the other getNextID methods, this one only returns the free ID and leaves ID
            // unchanged.
            return NextID(MPs.Select(M => M.ID));
        }
    }

    /// <summary>
    /// A row of the event-to-action grid.
    /// </summary>
    public class EventControlledAction_Notifyable : Notifyable
    {
        ushort id; public ushort ID { get { return id; } set { Set(ref id, value); } }
        ushort event_ID; public ushort Event_ID { get { return event_ID; } set { Set(ref event_ID, value); } }
        ushort action1_ID; public ushort Action1_ID { get { return action1_ID; } set { Set(ref action1_ID, value); } }
        ushort action2_ID; public ushort Action2_ID { get { return action2_ID; } set { Set(ref action2_ID, value); } }
        ushort action3_ID; public ushort Action3_ID { get { return action3_ID; } set { Set(ref action3_ID, value); } }

        public EventControlledAction_Notifyable()
        {
        }

        /// <summary>
        /// Copies the same-named properties of the settings entry through a local, since this
        /// cannot be passed by ref.
        /// </summary>
        public EventControlledAction_Notifyable(EVENTCONTROLLEDACTION E)
        {
            EventControlledAction_Notifyable This = this;
            CopyableObject.CopyObject(E, ref This);
        }

        public EVENTCONTROLLEDACTION Create_EVENTCONTROLLEDACTION()
        {
            EVENTCONTROLLEDACTION E = new EVENTCONTROLLEDACTION();
            CopyableObject.CopyObject(this, ref E);
            return E;
        }

        public ushort getNextID(IEnumerable<EventControlledAction_Notifyable> ECAs)
        {
            return ID = NextID(ECAs.Select(E => E.ID));
        }

        public EventControlledAction_Notifyable FindEventControlledActionWithSameAttributes(IEnumerable<EventControlledAction_Notifyable> ECAs)
        {
            // An entry matches when its event and all three action slots are equal, each in the
            // same slot. ID is ignored and the entry itself is skipped by reference.
            return ECAs.FirstOrDefault(E => E != this && E.Event_ID == Event_ID && E.Action1_ID == Action1_ID && E.Action2_ID == Action2_ID && E.Action3_ID == Action3_ID);
        }
    }
}
