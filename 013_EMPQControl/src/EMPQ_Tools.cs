using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using SWCOM;

namespace EMPQ_Control
{
    public static class EMPQ_Tools
    {
        /// <summary>
        /// Name and unit of a measuring point in this configuration: the catalogue's Text and
        /// Einheit, where {Ux}, {Ix} (names of the extra inputs), {S0_n}, {S0_n_Analog},
        /// {S0_n_Unit_Counter}, {S0_n_Unit_Analog} (S0 input n) and {Temp} (temperature sensor)
        /// stand for the names and units the configuration gives them.
        /// </summary>
        public static void GetNameUndEinheit(MPSOURCE MP, EMPQ_SETTINGS Config, out string Name, out string Einheit)
        {
            Dictionary<string, string> Names = new Dictionary<string, string>
            {
                { "{Ux}", Config.BasicSettings.Ux_Name },
                { "{Ix}", Config.BasicSettings.Ix_Name },
                { "{Temp}", Config.TempSensorSettings.Name },
            };
            foreach (S0_INPUT S0 in Config.S0_Inputs)
            {
                Names["{S0_" + S0.ID + "}"] = S0.Name;
                Names["{S0_" + S0.ID + "_Analog}"] = S0.Name_Analog;
                Names["{S0_" + S0.ID + "_Unit_Counter}"] = S0.Unit_Counter;
                Names["{S0_" + S0.ID + "_Unit_Analog}"] = S0.Unit_Analog;
            }
            Name = MP.Text;
            Einheit = MP.Einheit;
            foreach (KeyValuePair<string, string> N in Names)
            {
                Name = Name.Replace(N.Key, N.Value);
                Einheit = Einheit.Replace(N.Key, N.Value);
            }
        }
    }

    /// <summary>
    /// The jumpers of the device as read from it (EMPQ_ReadWrite.CheckReadJumpers): the RS485
    /// mode and the setting of the TCP address (fixed default address, fixed DHCP, or as the
    /// configuration says). The page shows them only; the Is* setters do nothing.
    /// </summary>
    public class Jumpers
    {
        public byte RS485_Mode { get; set; }
        public bool DefaultIPAddress_active { get; set; }
        public bool DHCP_active { get; set; }
        public bool Invalid { get; set; } = true;

        public bool IsUserDefined { get { return !Invalid && !DefaultIPAddress_active && !DHCP_active; } set { } }
        public bool IsFixDefault { get { return !Invalid && DefaultIPAddress_active; } set { } }
        public bool IsFixDHCP { get { return !Invalid && DHCP_active; } set { } }
    }

    /// <summary>
    /// The controls of a page that hold an error.
    /// </summary>
    public class ErrControl
    {
        public List<Control> ControlsWithErrors { get; } = new List<Control>();

        public void Add(Control C)
        {
            ControlsWithErrors.Add(C);
        }
    }

    /// <summary>
    /// SelectedInputType to the index of its tab (counter, analog, state) and back.
    /// </summary>
    public class SelectedInputTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (int)(SelectedInputType)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (SelectedInputType)(int)value;
        }
    }

    /// <summary>
    /// An entry of a choice list, shown by its Name: the [Description] of an enum value, or else
    /// its text "Type_&lt;value&gt;" in ConfigEreignisse_Res.
    /// </summary>
    public abstract class ComboEntry
    {
        public string Name { get; protected set; }

        public override string ToString()
        {
            return Name;
        }

        public static string GetText(Enum Value)
        {
            DescriptionAttribute[] D = (DescriptionAttribute[])Value.GetType().GetField(Value.ToString())?.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (D != null && D.Length > 0)
                return D[0].Description;
            return ConfigEreignisse_Res.ResourceManager.GetString("Type_" + Value, ConfigEreignisse_Res.Culture) ?? Value.ToString();
        }
    }

    public class EventTypeEntry : ComboEntry
    {
        public EventType Type { get; set; }
        public EventTypeEntry(EventType Type) { this.Type = Type; Name = GetText(Type); }
    }

    public class ActionTypeEntry : ComboEntry
    {
        public ActionType Type { get; set; }
        public ActionTypeEntry(ActionType Type) { this.Type = Type; Name = GetText(Type); }
    }

    public class CounterEntry : ComboEntry
    {
        public Counter Counter { get; set; }
        public CounterEntry(Counter Counter) { this.Counter = Counter; Name = GetText(Counter); }
    }

    public class ChangeSourceEntry : ComboEntry
    {
        public ChangeSource Source { get; set; }
        public ChangeSourceEntry(ChangeSource Source) { this.Source = Source; Name = GetText(Source); }
    }

    public class TriggerWhenEntry : ComboEntry
    {
        public TriggerWhen TriggerWhen { get; set; }
        public TriggerWhenEntry(TriggerWhen TriggerWhen) { this.TriggerWhen = TriggerWhen; Name = GetText(TriggerWhen); }
    }

    public class RaiseEventWhenEntry : ComboEntry
    {
        public RaiseEventWhen RaiseEventWhen { get; set; }
        public RaiseEventWhenEntry(RaiseEventWhen RaiseEventWhen) { this.RaiseEventWhen = RaiseEventWhen; Name = GetText(RaiseEventWhen); }
    }

    public class MaxAttachmentSizeEntry : ComboEntry
    {
        public uint MaxAttachmentSize { get; set; }
        public MaxAttachmentSizeEntry(Max_AttachmentSize MaxAttachmentSize) { this.MaxAttachmentSize = (uint)MaxAttachmentSize; Name = GetText(MaxAttachmentSize); }
    }

    public class MP_RecordTypeEntry : ComboEntry
    {
        public MP_RecordType MP_RecordType { get; set; }
        public MP_RecordTypeEntry(MP_RecordType MP_RecordType) { this.MP_RecordType = MP_RecordType; Name = GetText(MP_RecordType); }
    }

    public class DisplayDurationEntry : ComboEntry
    {
        public DisplayDuration DisplayDuration { get; set; }
        public DisplayDurationEntry(DisplayDuration DisplayDuration) { this.DisplayDuration = DisplayDuration; Name = GetText(DisplayDuration); }
    }

    public class PrinterTypeEntry : ComboEntry
    {
        public PrinterType PrinterType { get; set; }
        public PrinterTypeEntry(PrinterType PrinterType) { this.PrinterType = PrinterType; Name = GetText(PrinterType); }
    }

    public class CurveData_Entry : ComboEntry
    {
        public Curve_Data CurveData { get; set; }
        public CurveData_Entry(Curve_Data CurveData) { this.CurveData = CurveData; Name = GetText(CurveData); }
    }

    public class CurveDuration_Entry : ComboEntry
    {
        public Curve_Duration CurveDuration { get; set; }
        public CurveDuration_Entry(Curve_Duration CurveDuration) { this.CurveDuration = CurveDuration; Name = GetText(CurveDuration); }
    }

    public class AnalogOutputTypeEntry : ComboEntry
    {
        public AnalogOutputType OutputType { get; set; }
        public AnalogOutputTypeEntry(AnalogOutputType OutputType) { this.OutputType = OutputType; Name = GetText(OutputType); }
    }

    /// <summary>
    /// Phase 0 is all phases, 1 to 3 are L1 to L3.
    /// </summary>
    public class PhaseEntry : ComboEntry
    {
        public ushort Phase { get; set; }
        public PhaseEntry(ushort Phase) { this.Phase = Phase; Name = Phase == 0 ? ConfigEreignisse_Res.AllePhasen : "L" + Phase; }
    }

    public class BusAdrEntry : ComboEntry
    {
        public byte BusAdr { get; set; }
        public BusAdrEntry(byte BusAdr) { this.BusAdr = BusAdr; Name = BusAdr.ToString(); }
    }

    /// <summary>
    /// A measuring point that can raise a limit event (AL), with its name and unit in this
    /// configuration.
    /// </summary>
    public class AlarmSourceEntry : ComboEntry
    {
        public MPSOURCE AL { get; set; }
        public string Einheit { get; set; }
        public string GroupName { get; set; }
        public ushort ID { get { return AL.ID; } }

        public AlarmSourceEntry(MPSOURCE MP, EMPQ_SETTINGS Config)
        {
            string N, E;
            EMPQ_Tools.GetNameUndEinheit(MP, Config, out N, out E);
            AL = MP;
            Name = N;
            Einheit = E;
            GroupName = MP.GroupName;
        }
    }

    /// <summary>
    /// A measuring point that can be recorded, with its name in this configuration.
    /// </summary>
    public class MeteringSourceEntry : ComboEntry
    {
        public MPSOURCE MP { get; set; }
        public string GroupName { get; set; }

        public MeteringSourceEntry(MPSOURCE MP, EMPQ_SETTINGS Config)
        {
            string N, E;
            EMPQ_Tools.GetNameUndEinheit(MP, Config, out N, out E);
            this.MP = MP;
            Name = N;
            GroupName = MP.GroupName;
        }
    }
}
