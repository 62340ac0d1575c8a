/*
 * Defines the serializable configuration tree for an EMPQ device. EMPQ_SETTINGS is the root: its
 * fields become named XML elements and arrays, and the other classes are its sections for bus,
 * network, messaging, I/O and time events. The parameterless constructor leaves every section null
 * for deserialization to fill. Init instead builds a complete default set whose ID cross
 * references line up, such as the basic settings pointing at time events 1 and 2. Both root
 * constructors publish the new instance through the static EMPQSETTINGS_MEMBER.EMPQsettings, which
 * TIMEEVENT.Find reads, while IsUsedBy scans whichever configuration it is handed.
 */
using DrameNo;
using TalriTra;
using SWCOM;
using SWTOOLS;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Serialization;

namespace EMPQ_Control
{
    /// <summary>
    /// Root of the device configuration; XmlSerializer needs the public parameterless constructor
    /// below to create it when reading.
    /// </summary>
    [Serializable]
    public class EMPQ_SETTINGS : DRAMENO_BASE
    {
        /// <summary>
        /// Records whether the two-argument constructor was asked to build defaults; the
        /// parameterless constructor always leaves it false.
        /// </summary>
        private bool init;

        /// <summary>
        /// Limits exposed as public constants for other code to check; the defaults from Init stay
        /// inside them, for example 13 time events against MaxTimeEvents of 20.
        /// </summary>
        public const int MaxTimeEvents = 20;
        public const int MaxEvents = 100;
        public const int MaxActions = 100;
        public const int MaxMeteringMPsPerAction = 30;
        public const int MaxEventControlledActions = 100;
        public const int MaxValuesPerMeteringAction = 100000;
        public const int MaxMeterings = 250;
        public const int MaxDiagramms = 25;

        /// <summary>
        /// Each section field maps to one XML element, and the XmlArray fields further down write a
        /// wrapper element with one child per entry, e.g. S0_INPUT_SETTINGS holding three S0_INPUT
        /// children after Init.
        /// </summary>
        [XmlElement("BASIC_SETTINGS")]
        public BASIC_SETTINGS BasicSettings;
        [XmlElement("TCP_SETTINGS")]
        public TCP_SETTINGS TCP_Settings;
        [XmlElement("RS485_SETTINGS")]
        public RS485_BASE RS485_Settings;
        [XmlElement("RS485_PNET_SETTINGS")]
        public RS485_PNET RS485_Pnet_Settings;
        [XmlElement("RS485_MODBUS_SETTINGS")]
        public RS485_MODBUS RS485_Modbus_Settings;
        [XmlElement("RS485_EM232_SETTINGS")]
        public RS485_EM232 RS485_Em232_Settings;
        [XmlElement("RS485_MODEM_SETTINGS")]
        public RS485_MODEM RS485_Modem_Settings;
        [XmlElement("SMS_SETTINGS")]
        public SMS_SETTINGS SMS_Settings;
        [XmlElement("EMAIL_SETTINGS")]
        public EMAIL_SETTINGS EMAIL_Settings;
        [XmlArray("S0_INPUT_SETTINGS")]
        [XmlArrayItem("S0_INPUT")]
        public S0_INPUT[] S0_Inputs;
        [XmlArray("S0_OUTPUT_SETTINGS")]
        [XmlArrayItem("S0_OUTPUT")]
        public S0_OUTPUT[] S0_Outputs;
        [XmlArray("ANALOGOUTPUT_SETTINGS")]
        [XmlArrayItem("ANALOGOUTPUT")]
        public ANALOGOUTPUT[] AnalogOutputs;
        [XmlElement("TEMPSENSOR_SETTINGS")]
        public TEMPSENSOR_SETTINGS TempSensorSettings;
        [XmlArray("TIMEEVENT_SETTINGS")]
        [XmlArrayItem("TIMEEVENT")]
        public List<TIMEEVENT> TimeEvents;
        [XmlElement("EVENT_SETTINGS")]
        public EVENT_SETTINGS EventSettings;
        [XmlArray("DATARECORDING_SETTINGS")]
        [XmlArrayItem("DR")]
        public List<DATARECORDING> DataRecordingSettings;
        [XmlArray("MWS_SETTINGS")]
        [XmlArrayItem("MWS")]
        public List<MWS> MWSSettings;

        public override void CheckAndCompleteConfig(object MPSOURCEs)
        {
        }

        public EMPQ_SETTINGS()
        {
            base.Config_DeviceClass = Geräteklasse.EPX;
            // TIMEEVENT.Find reads this static reference, so Find searches whichever instance a
            // constructor built last. The two-argument constructor sets it as well.
            EMPQSETTINGS_MEMBER.EMPQsettings = this;
            this.init = false;
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one sets Config_DeviceClass only through
        /// Init, so with InitSettings false the device class is not assigned here and every section
        /// stays null.
        /// </summary>
        public EMPQ_SETTINGS(bool InitSettings, List<SWCOM.MPSOURCE> MPs)
        {
            EMPQSETTINGS_MEMBER.EMPQsettings = this;
            init = InitSettings;
            if (init)
            {
                Init();
            }
        }

        /// <summary>
        /// Replaces every section with defaults, so calling it on a loaded configuration discards
        /// the loaded values.
        /// </summary>
        public void Init()
        {
            base.Config_DeviceClass = Geräteklasse.EPX;
            this.BasicSettings = new BASIC_SETTINGS();
            this.TCP_Settings = new TCP_SETTINGS();
            this.RS485_Pnet_Settings = new RS485_PNET();
            this.RS485_Modbus_Settings = new RS485_MODBUS();
            this.RS485_Em232_Settings = new RS485_EM232();
            this.RS485_Modem_Settings = new RS485_MODEM();
            // RS485_Settings holds the bus variant in use and starts as a RS485_PNET; CopyObject
            // gets it by reference, so the call may fill or replace the instance created on this
            // line.
            this.RS485_Settings = new RS485_PNET();
            CopyableObject.CopyObject<RS485_BASE>(this.RS485_Pnet_Settings, ref this.RS485_Settings);
            this.SMS_Settings = new SMS_SETTINGS();
            this.EMAIL_Settings = new EMAIL_SETTINGS();
            // Three S0 inputs with IDs 1 to 3; each name is the resource pattern filled with its
            // index. The pulse time events 11 to 13 refer to these IDs through S0_Input_ID.
            this.S0_Inputs = new S0_INPUT[3]
            {
                new S0_INPUT
                {
                    ID = (ushort) 1,
                    Name = string.Format(EMPQ_ConfigRes.DefaultName_S0_Input, (object) 1),
                    Inverted = false
                },
                new S0_INPUT
                {
                    ID = (ushort) 2,
                    Name = string.Format(EMPQ_ConfigRes.DefaultName_S0_Input, (object) 2),
                    Inverted = false
                },
                new S0_INPUT
                {
                    ID = (ushort) 3,
                    Name = string.Format(EMPQ_ConfigRes.DefaultName_S0_Input, (object) 3),
                    Inverted = false
                }
            };
            // Two S0 outputs with IDs 1 and 2; Source_ID stays 0 from the S0_OUTPUT constructor.
            this.S0_Outputs = new S0_OUTPUT[2]
            {
                new S0_OUTPUT
                {
                    ID = (ushort) 1,
                    Name = string.Format(EMPQ_ConfigRes.DefaultName_S0_Output, (object) 1),
                    Inverted = false
                },
                new S0_OUTPUT
                {
                    ID = (ushort) 2,
                    Name = string.Format(EMPQ_ConfigRes.DefaultName_S0_Output, (object) 2),
                    Inverted = false
                }
            };
            // Two analog outputs, IDs 1 and 2, left in the Deactivated state their constructor
            // sets.
            this.AnalogOutputs = new ANALOGOUTPUT[2]
            {
                new ANALOGOUTPUT(){ ID = (ushort) 1 },
                new ANALOGOUTPUT(){ ID = (ushort) 2 }
            };
            this.TempSensorSettings = new TEMPSENSOR_SETTINGS();
            
            this.TimeEvents = new List<TIMEEVENT>();
            // DateTime.Today is local midnight, so every interval event built from Time1980 starts
            // at 00:00 of today.
            DateTime now = DateTime.Today;
            uint Time1980 = swtools.TimeToTime1980(now);
            // Intervals are in seconds, as TIMEEVENT_INTERVAL.ToString reads them: 300, 900, 60,
            // 120, 1800, 3600, 86400 and 604800. IDs 1 and 2 are the ones BASIC_SETTINGS uses by
            // default for averaging and trend power.
            this.TimeEvents.Add((TIMEEVENT)new TIMEEVENT_INTERVAL()
            {
                ID = (ushort)1,
                Interval = 300.0d,
                Start = Time1980
            });
            this.TimeEvents.Add((TIMEEVENT)new TIMEEVENT_INTERVAL()
            {
                ID = (ushort)2,
                Interval = 900.0d,
                Start = Time1980
            });
            this.TimeEvents.Add((TIMEEVENT)new TIMEEVENT_INTERVAL()
            {
                ID = (ushort)3,
                Interval = 60.0d,
                Start = Time1980
            });
            this.TimeEvents.Add((TIMEEVENT)new TIMEEVENT_INTERVAL()
            {
                ID = (ushort)4,
                Interval = 120.0d,
                Start = Time1980
            });
            this.TimeEvents.Add((TIMEEVENT)new TIMEEVENT_INTERVAL()
            {
                ID = (ushort)5,
                Interval = 1800.0d,
                Start = Time1980
            });
            this.TimeEvents.Add((TIMEEVENT)new TIMEEVENT_INTERVAL()
            {
                ID = (ushort)6,
                Interval = 3600.0d,
                Start = Time1980
            });
            // Start is today's midnight plus 86400, the same amount as its Interval, so the first
            // start lies one interval later than the other events.
            this.TimeEvents.Add((TIMEEVENT)new TIMEEVENT_INTERVAL()
            {
                ID = (ushort)7,
                Interval = 86400.0d,
                Start = Time1980 + 86400U
            });
            // The weekly event is anchored to the Monday that GetLastWeekDay returns, so ToString
            // shows it with that weekday.
            this.TimeEvents.Add((TIMEEVENT)new TIMEEVENT_INTERVAL()
            {
                ID = (ushort)8,
                Interval = 604800.0d,
                Start = swtools.TimeToTime1980(swtools.GetLastWeekDay(DayOfWeek.Monday))
            });
            // Month 0 with DayOfMonth 1 is the monthly case in TIMEEVENT_YEARMONTH.ToString; ID 10
            // below uses Month 1 and so runs yearly on the first of January.
            this.TimeEvents.Add((TIMEEVENT)new TIMEEVENT_YEARMONTH()
            {
                ID = (ushort)9,
                Month = 0,
                DayOfMonth = 1,
                TimeOfDay = 0U
            });
            this.TimeEvents.Add((TIMEEVENT)new TIMEEVENT_YEARMONTH()
            {
                ID = (ushort)10,
                Month = 1,
                DayOfMonth = 1,
                TimeOfDay = 0U
            });
            // Pulse events 11 to 13 each reference one of the S0 input IDs 1 to 3 created above.
            this.TimeEvents.Add((TIMEEVENT)new TIMEEVENT_PULSE()
            {
                ID = (ushort)11,
                ExpectedInterval = 900U,
                PulseEdge = PulseEdge.NegativeEdge,
                S0_Input_ID = 1
            });
            this.TimeEvents.Add((TIMEEVENT)new TIMEEVENT_PULSE()
            {
                ID = (ushort)12,
                ExpectedInterval = 900U,
                PulseEdge = PulseEdge.NegativeEdge,
                S0_Input_ID = 2
            });
            this.TimeEvents.Add((TIMEEVENT)new TIMEEVENT_PULSE()
            {
                ID = (ushort)13,
                ExpectedInterval = 900U,
                PulseEdge = PulseEdge.NegativeEdge,
                S0_Input_ID = 3
            });
            // EVENT_SETTINGS builds its own default events and actions; TIMEEVENT.IsUsedBy later
            // scans its Events and Actions lists.
            this.EventSettings = new EVENT_SETTINGS();
            this.EventSettings.Init();

            DataRecordingSettings = new List<DATARECORDING>();
            // Nine entries in three groups of Average, Min and Max on 300, 301 and 302; their
            // first arguments run 1 to 9.
            DataRecordingSettings.Add(new DATARECORDING(1, 300, 1, MP_RecordType.Average, true));
            DataRecordingSettings.Add(new DATARECORDING(2, 300, 1, MP_RecordType.Min, true));
            DataRecordingSettings.Add(new DATARECORDING(3, 300, 1, MP_RecordType.Max, true));
            DataRecordingSettings.Add(new DATARECORDING(4, 301, 1, MP_RecordType.Average, true));
            DataRecordingSettings.Add(new DATARECORDING(5, 301, 1, MP_RecordType.Min, true));
            DataRecordingSettings.Add(new DATARECORDING(6, 301, 1, MP_RecordType.Max, true));
            DataRecordingSettings.Add(new DATARECORDING(7, 302, 1, MP_RecordType.Average, true));
            DataRecordingSettings.Add(new DATARECORDING(8, 302, 1, MP_RecordType.Min, true));
            DataRecordingSettings.Add(new DATARECORDING(9, 302, 1, MP_RecordType.Max, true));

            MWSSettings = new List<MWS>();
            // The ID list 1 to 9 holds the same values as the first arguments of the nine
            // DATARECORDING entries above, and 100000 equals MaxValuesPerMeteringAction.
            MWSSettings.Add(new MWS(1, "Spannung PH-N", "", 100000, 31536000, new List<ushort>() { 1, 2, 3, 4, 5, 6, 7, 8, 9 }));
        }
    }

    /// <summary>
    /// General device parameters; all are XML attributes, so a property left null is not written
    /// and reads back as the constructor default.
    /// </summary>
    [Serializable]
    public class BASIC_SETTINGS : EMPQSETTINGS_MEMBER
    {
        [XmlAttribute]
        public string Description { get; set; }
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public String ShortName { get; set; }
        [XmlAttribute]
        public float CT_PH { get; set; }
        [XmlAttribute]
        public float CT_N { get; set; }
        [XmlAttribute]
        public float CT_PE { get; set; }
        [XmlAttribute]
        public float VT_PH { get; set; }
        [XmlAttribute]
        public float VT_NPE { get; set; }
        [XmlAttribute]
        public string Ux_Name { get; set; }
        [XmlAttribute]
        public string Ix_Name { get; set; }
        [XmlAttribute]
        public float NominalVoltage_PhN { get; set; }
        [XmlAttribute]
        public float HourmeterMinVoltage { get; set; }
        [XmlAttribute]
        public PowerMaximumSource PowerMaximumSource { get; set; }
        [XmlAttribute]
        public float IntergralTimeForExtrema { get; set; }
        [XmlAttribute]
        public StorageMode StorageMode { get; set; }
        [XmlAttribute]
        public float TrendPower_TargetDemand { get; set; }
        [XmlAttribute]
        public ushort TrendPower_TimeEvent_ID { get; set; }
        [XmlAttribute]
        public ushort Averaging_TimeEvent_ID { get; set; }
        [XmlAttribute]
        public THD_AquireMode THD_AquireMode { get; set; }
        [XmlAttribute]
        public VoltageHarmonics_Source VoltageHarmonics_Source { get; set; }
        [XmlAttribute]
        public String TimeZone { get; set; }
        [XmlAttribute]
        public String TimeServer { get; set; }
        [XmlAttribute]
        public String Culture { get; set; }

        /// <summary>
        /// Scale factors start at 1 so that raw values pass unchanged; 230 is the nominal
        /// phase-to-neutral voltage.
        /// </summary>
        public BASIC_SETTINGS()
        {
            Description = EMPQ_ConfigRes.EMPQ_Defaultdescription;
            Name = EMPQ_ConfigRes.EMPQ_DefaultName;
            CT_PH = 1f;
            CT_N = 1f;
            CT_PE = 1f;
            VT_PH = 1f;
            VT_NPE = 1f;
            NominalVoltage_PhN = 230f;
            HourmeterMinVoltage = 50f;
            PowerMaximumSource = PowerMaximumSource.FloatingAquiredEnergy;
            IntergralTimeForExtrema = 0f;
            StorageMode = StorageMode.Circular;
            TrendPower_TargetDemand = 10000f;
            // These two IDs point at time events 2 and 1 that EMPQ_SETTINGS.Init creates; IsUsedBy
            // reports this object when either matches.
            TrendPower_TimeEvent_ID = (ushort)2;
            Averaging_TimeEvent_ID = (ushort)1;
            THD_AquireMode = THD_AquireMode.Fundamental;
            VoltageHarmonics_Source = VoltageHarmonics_Source.Ph_N;
            TimeZone = "Europe/Berlin";
            TimeServer = string.Empty;
            ShortName = string.Empty;
            Ux_Name = EMPQ_ConfigRes.DefaultName_Ux;
            Ix_Name = EMPQ_ConfigRes.DefaultName_Ix;
            // The culture name is stored with underscores, e.g. "de-DE" becomes "de_DE".
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            this.Culture = culture.Name.Replace("-", "_");
        }

        public override void Remove()
        {
            return;
        }

        /// <summary>
        /// Returns a fixed resource text, so lists show a label rather than the type name.
        /// </summary>
        public override string ToString()
        {
            return EMPQ_ConfigRes.StrBasicSettings;
        }
    }

    [Serializable]
    public class TCP_SETTINGS : EMPQSETTINGS_MEMBER
    {
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public bool DHCP { get; set; }
        [XmlAttribute]
        public string IPAddr { get; set; }
        [XmlAttribute]
        public string Subnetmask { get; set; }
        [XmlAttribute]
        public string Gateway { get; set; }
        [XmlAttribute]
        public string DNS1 { get; set; }
        [XmlAttribute]
        public string DNS2 { get; set; }

        /// <summary>
        /// Every string starts empty rather than null, so each attribute is written; only the
        /// subnet mask has a value.
        /// </summary>
        public TCP_SETTINGS()
        {
            this.Name = string.Empty;
            this.DHCP = false;
            this.IPAddr = string.Empty;
            this.Subnetmask = "255.255.255.0";
            this.Gateway = string.Empty;
            this.DNS1 = string.Empty;
            this.DNS2 = string.Empty;
        }

        /// <summary>
        /// Name, DNS1 and DNS2 stay null and DHCP false with this constructor.
        /// </summary>
        public TCP_SETTINGS(string IPAddr, string Subnetmask, string Gateway)
        {
            this.IPAddr = IPAddr;
            this.Subnetmask = Subnetmask;
            this.Gateway = Gateway;
        }

        /// <summary>
        /// Copies address, mask, gateway and both DNS entries from TS; Name stays null and DHCP
        /// false, and a null TS throws NullReferenceException.
        /// </summary>
        public TCP_SETTINGS(TCP_SETTINGS TS)
        {
            this.IPAddr = TS.IPAddr;
            this.Subnetmask = TS.Subnetmask;
            this.Gateway = TS.Gateway;
            this.DNS1 = TS.DNS1;
            this.DNS2 = TS.DNS2;
        }

        public override void Remove()
        {
        }
    }

    /// <summary>
    /// XmlInclude lets the serializer write and read the four subclasses wherever a RS485_BASE is
    /// declared, marking the concrete type in the XML.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(RS485_PNET))]
    [XmlInclude(typeof(RS485_MODBUS))]
    [XmlInclude(typeof(RS485_EM232))]
    [XmlInclude(typeof(RS485_MODEM))]
    public abstract class RS485_BASE : EMPQSETTINGS_MEMBER
    {
        /// <summary>
        /// Chosen by exact runtime type and not serialized; a class derived from one of the four
        /// subclasses gets an empty string.
        /// </summary>
        [XmlIgnore]
        public string Name
        {
            get
            {
                if (this.GetType() == typeof(RS485_PNET))
                    return "FRAKOBUS";
                else if (this.GetType() == typeof(RS485_MODBUS))
                    return "MODBUS";
                else if (this.GetType() == typeof(RS485_EM232))
                    return "RS232-";
                else if (this.GetType() == typeof(RS485_MODEM))
                    return "MODEM";
                else
                    return string.Empty;
            }
        }

        public RS485_BASE()
        {

        }

        public override void Remove()
        {
        }
        /// <summary>
        /// Abstract override makes each bus variant provide its own display text.
        /// </summary>
        public abstract override string ToString();
    }

    [Serializable]
    public class RS485_PNET : RS485_BASE
    {
        [XmlAttribute]
        public bool IsPNetGateway { get; set; }
        [XmlAttribute]
        public byte BusAddr { get; set; }
        [XmlAttribute]
        public byte MaxMaster { get; set; }

        /// <summary>
        /// Defaults: bus address 0 and MaxMaster 8.
        /// </summary>
        public RS485_PNET()
        {
            IsPNetGateway = false;
            BusAddr = 0;
            MaxMaster = 8;
        }

        public override string ToString()
        {
            return EMPQ_ConfigRes.StrRS485_PNET;
        }
    }

    [Serializable]
    public class RS485_MODBUS : RS485_BASE
    {
        [XmlAttribute]
        public uint Baudrate { get; set; }
        [XmlAttribute]
        public byte BusAddr { get; set; }

        /// <summary>
        /// Defaults: 19200 baud and bus address 1.
        /// </summary>
        public RS485_MODBUS()
        {
            Baudrate = 19200;
            BusAddr = 1;
        }

        public override string ToString()
        {
            return EMPQ_ConfigRes.StrRS485_MODBUS;
        }
    }

    /// <summary>
    /// Carries no settings of its own; only its type and display text tell it apart.
    /// </summary>
    [Serializable]
    public class RS485_EM232 : RS485_BASE
    {
        public RS485_EM232()
        {
        }

        public override string ToString()
        {
            return EMPQ_ConfigRes.StrRS485_EM232;
        }
    }

    [Serializable]
    public class RS485_MODEM : RS485_BASE
    {
        [XmlAttribute]
        public string InitStr { get; set; }

        /// <summary>
        /// Starts with an empty init string so the attribute is written rather than omitted.
        /// </summary>
        public RS485_MODEM()
        {
            InitStr = string.Empty;
        }

        public override string ToString()
        {
            return EMPQ_ConfigRes.StrRS485_MODEM;
        }
    }

    [Serializable]
    public class SMS_SETTINGS : EMPQSETTINGS_MEMBER
    {
        [XmlAttribute]
        public string ServiceNo { get; set; }
        [XmlAttribute]
        public string OutsideLineNo { get; set; }
        [XmlAttribute]
        public int Retries { get; set; }
        [XmlAttribute]
        public SMSProtocol Protocol { get; set; }

        public SMS_SETTINGS()
        {
            ServiceNo = "01712521002";
            OutsideLineNo = string.Empty;
            Retries = 3;
            Protocol = SMSProtocol.TAP01;
        }

        /// <summary>
        /// Sets all four fields from the arguments with no checks.
        /// </summary>
        public SMS_SETTINGS(string ServiceNo, string OutsideLineNo, int Retries, SMSProtocol Protokoll)
        {
            this.ServiceNo = ServiceNo;
            this.OutsideLineNo = OutsideLineNo;
            this.Retries = Retries;
            this.Protocol = Protokoll;
        }

        public override void Remove()
        {
        }
    }

    [Serializable]
    public class EMAIL_SETTINGS : EMPQSETTINGS_MEMBER
    {
        [XmlAttribute]
        public string Smtp { get; set; }
        [XmlAttribute]
        public string Pop3 { get; set; }
        [XmlAttribute]
        public bool AuthenticationRequired { get; set; }
        [XmlAttribute]
        public String SenderAddress { get; set; }
        [XmlAttribute]
        public string Username { get; set; }
        [XmlAttribute]
        public string Password { get; set; }
        [XmlAttribute]
        public bool UseSTARTTLS { get; set; }

        public EMAIL_SETTINGS()
        {
            Smtp = string.Empty;
            Pop3 = string.Empty;
            SenderAddress = string.Empty;
            Username = string.Empty;
            Password = string.Empty;
            AuthenticationRequired = false;
            UseSTARTTLS = false;
        }

        /// <summary>
        /// AuthenticationRequired and UseSTARTTLS are not parameters and stay false.
        /// </summary>
        public EMAIL_SETTINGS(string Smtp, string Pop3, string SenderAddress, string Username, string Password)
        {
            this.Smtp = Smtp;
            this.Pop3 = Pop3;
            this.SenderAddress = SenderAddress;
            this.Username = Username;
            this.Password = Password;
        }

        public override void Remove()
        {
        }
    }

    /// <summary>
    /// Common part of S0 inputs and outputs; ToString returns Name, so lists show the configured
    /// name.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(S0_INPUT))]
    [XmlInclude(typeof(S0_OUTPUT))]
    public abstract class S0_IO_BASE : EMPQSETTINGS_LISTMEMBER
    {
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public bool Inverted { get; set; }

        public S0_IO_BASE()
        {
            // ID 0 and an empty name are placeholders that Init overwrites with IDs starting at 1.
            ID = 0;
            Name = string.Empty;
        }

        public override void Remove()
        {
        }

        public override string ToString()
        {
            return Name;
        }
    }

    [Serializable]
    public class S0_INPUT : S0_IO_BASE
    {
        [XmlAttribute]
        public bool IsUsedAsPulseInput { get; set; }
        [XmlAttribute]
        public String Name_Analog { get; set; }
        [XmlAttribute]
        public string Unit_Counter { get; set; }
        [XmlAttribute]
        public string Unit_Analog { get; set; }
        [XmlAttribute]
        public double Counter_Mul { get; set; }
        [XmlAttribute]
        public double Analog_FreqMin { get; set; }
        [XmlAttribute]
        public double Analog_FreqMax { get; set; }
        [XmlAttribute]
        public double Analog_ValueMin { get; set; }
        [XmlAttribute]
        public double Analog_ValueMax { get; set; }

        /// <summary>
        /// Counter multiplier 1 and analog ranges 0 to 1 for both frequency and value are the
        /// starting defaults.
        /// </summary>
        public S0_INPUT()
        {
            IsUsedAsPulseInput = false;
            Name_Analog = string.Empty;
            Unit_Counter = string.Empty;
            Unit_Analog = string.Empty;
            Counter_Mul = 1f;
            Analog_FreqMin = 0;
            Analog_FreqMax = 1;
            Analog_ValueMin = 0;
            Analog_ValueMax = 1;
        }
    }

    [Serializable]
    public class S0_OUTPUT : S0_IO_BASE
    {
        [XmlAttribute]
        public ushort Source_ID { get; set; }
        [XmlAttribute]
        public double PulseValencyInKWh { get; set; }

        /// <summary>
        /// Source_ID 0 with a pulse valency of 1 kWh per pulse.
        /// </summary>
        public S0_OUTPUT()
        {
            Source_ID = 0;
            PulseValencyInKWh = 1;
        }
    }

    [Serializable]
    public class ANALOGOUTPUT : EMPQSETTINGS_LISTMEMBER
    {
        [XmlAttribute]
        public ushort Source_ID { get; set; }
        [XmlAttribute]
        public AnalogOutputType OutputType { get; set; }
        [XmlAttribute]
        public float SourceValueForOutputMin { get; set; }
        [XmlAttribute]
        public float SourceValueForOutputMax { get; set; }

        /// <summary>
        /// Deactivated, with source 0 and a zero min/max range.
        /// </summary>
        public ANALOGOUTPUT()
        {
            OutputType = AnalogOutputType.Deactivated;
            Source_ID = 0;
            SourceValueForOutputMin = 0f;
            SourceValueForOutputMax = 0f;
        }

        public override void Remove()
        {
        }
    }

    /// <summary>
    /// Unlike the other sections it does not derive from EMPQSETTINGS_MEMBER and holds only a name.
    /// </summary>
    [Serializable]
    public class TEMPSENSOR_SETTINGS
    {
        [XmlAttribute]
        public string Name { get; set; }

        public TEMPSENSOR_SETTINGS()
        {
            Name = EMPQ_ConfigRes.DefaultName_TempSensor;
        }
    }

    /// <summary>
    /// Base of the three time event kinds; XmlInclude lets them share the TIMEEVENT list in
    /// EMPQ_SETTINGS.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(TIMEEVENT_INTERVAL))]
    [XmlInclude(typeof(TIMEEVENT_YEARMONTH))]
    [XmlInclude(typeof(TIMEEVENT_PULSE))]
    public abstract class TIMEEVENT : EMPQSETTINGS_LISTMEMBER, IComparable
    {
        /// <summary>
        /// Not serialized; it is the subclass's ToString, so display names change with the resource
        /// texts.
        /// </summary>
        [XmlIgnore]
        public string Name
        {
            get
            {
                return ToString();
            }
        }

        public TIMEEVENT()
        {

        }

        public override void Remove()
        {
        }

        /// <summary>
        /// Linear search of the time events in the instance last published by an EMPQ_SETTINGS
        /// constructor; the first matching ID wins and an unknown ID returns null. If no such
        /// instance exists yet, or its list is null, the access throws.
        /// </summary>
        public static TIMEEVENT Find(ushort ID)
        {
            foreach (TIMEEVENT TE in EMPQSETTINGS_MEMBER.EMPQsettings.TimeEvents)
            {
                if (TE.ID == ID) return TE;
            }
            return null;
        }

        /// <summary>
        /// Lists the members of Config that reference TimeEvent_ID, in the order basic settings,
        /// events, actions, data recordings. Example: IsUsedBy(2, config) on fresh defaults
        /// includes BasicSettings through TrendPower_TimeEvent_ID.
        /// </summary>
        public static List<EMPQSETTINGS_MEMBER> IsUsedBy(ushort TimeEvent_ID, EMPQ_SETTINGS Config)
        {
            List<EMPQSETTINGS_MEMBER> RET = new List<EMPQSETTINGS_MEMBER>();
            // The two checks are independent, so BasicSettings appears twice when both of its IDs
            // equal TimeEvent_ID.
            if (Config.BasicSettings.TrendPower_TimeEvent_ID == TimeEvent_ID)
                RET.Add((EMPQSETTINGS_MEMBER)Config.BasicSettings);
            if (Config.BasicSettings.Averaging_TimeEvent_ID == TimeEvent_ID)
                RET.Add((EMPQSETTINGS_MEMBER)Config.BasicSettings);
            // Only events of type E_TIMEEVENT carry a time event reference; other event kinds are
            // skipped.
            foreach (EVENT E in Config.EventSettings.Events)
            {
                if ((E as EVENT) is E_TIMEEVENT && (E as E_TIMEEVENT).TimeEvent_ID == TimeEvent_ID)
                {
                    RET.Add((EMPQSETTINGS_MEMBER)E);
                }
            }
            // Only ACT_STARTMETERING actions carry a time event reference.
            foreach (ACTION A in Config.EventSettings.Actions)
            {
                if ((A as ACTION) is ACT_STARTMETERING && (A as ACT_STARTMETERING).TimeEvent_ID == TimeEvent_ID)
                {
                    RET.Add((EMPQSETTINGS_MEMBER)A);
                }
            }
            foreach (DATARECORDING DR in Config.DataRecordingSettings)
            {
                if (DR.TimeEvent_ID == TimeEvent_ID) RET.Add(DR);
            }

            return RET;
        }

        /// <summary>
        /// Orders by display text using culture-aware string comparison; a non-TIMEEVENT argument
        /// becomes null through 'as' and throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.ToString().CompareTo((obj as TIMEEVENT).ToString());
        }
    }

    [Serializable]
    public class TIMEEVENT_INTERVAL : TIMEEVENT
    {
        [XmlAttribute]
        public uint Start { get; set; }
        [XmlAttribute]
        public double Interval { get; set; }

        public TIMEEVENT_INTERVAL()
        {

        }

        /// <summary>
        /// The local Start shadows the property and holds its converted DateTime.
        /// </summary>
        public override string ToString()
        {
            DateTime Start = swtools.Time1980ToTime(this.Start);
            // The windows of ±0.01 s around 86400 and 604800 choose the daily and weekly texts;
            // any other interval, e.g. 900, prints the number of seconds with the full start.
            if (this.Interval > 86399.99 && this.Interval < 86400.01)
                return string.Format(EMPQ_ConfigRes.TIMEEVENT_INTERVAL_ToString_täglich, Start.TimeOfDay);
            else if (this.Interval > 604799.99 && this.Interval < 604800.01)
                return string.Format(EMPQ_ConfigRes.TIMEEVENT_INTERVAL_ToString_wöchentlich, swtools.GetWeekDayStr(Start.DayOfWeek), Start.TimeOfDay);
            else
                return string.Format(EMPQ_ConfigRes.TIMEEVENT_INTERVAL_ToString, this.Interval, Start);
        }
    }

    [Serializable]
    public class TIMEEVENT_YEARMONTH : TIMEEVENT
    {
        [XmlAttribute]
        public byte Month { get; set; }
        [XmlAttribute]
        public byte DayOfMonth { get; set; }
        [XmlAttribute]
        public uint TimeOfDay { get; set; }

        public TIMEEVENT_YEARMONTH()
        {
            Month = 0;
            DayOfMonth = 1;
            TimeOfDay = 0U;
        }

        public override string ToString()
        {
            // Adds TimeOfDay seconds to today's midnight, e.g. 3600 shows "01:00:00"; 90000 rolls
            // into the next day and also shows "01:00:00".
            DateTime TOD = DateTime.Today.AddSeconds(this.TimeOfDay);
            if (Month == 0)
            {//monatlich
                // With Month 0, DayOfMonth 1 to 30 gives the monthly text, 0 the daily text and 31
                // or more the last-day text.
                if (DayOfMonth > 0 && DayOfMonth < 31)
                {
                    return string.Format(EMPQ_ConfigRes.TIMEEVENT_YEARMONTH_ToString_monatlich, DayOfMonth, TOD.ToString("HH:mm:ss"));
                }
                else if (DayOfMonth == 0)
                    return string.Format(EMPQ_ConfigRes.TIMEEVENT_YEARMONTH_ToString_täglich, TOD.ToString("HH:mm:ss"));
                else//letzter Tag im Monat
                    return string.Format(EMPQ_ConfigRes.TIMEEVENT_YEARMONTH_ToString_LetzterTagImMonat, TOD.ToString("HH:mm:ss"));
            }
            else
            {//jährlich
                // Checked against the current year's month length: in a non-leap year Month 2 with
                // DayOfMonth 28 fails 28 < 28 and shows the last-day text, while a leap year gives
                // the yearly text. A Month above 12 makes DaysInMonth throw
                // ArgumentOutOfRangeException.
                if (DayOfMonth > 0 && (DayOfMonth < DateTime.DaysInMonth(DateTime.Now.Year, Month)))
                    return string.Format(EMPQ_ConfigRes.TIMEEVENT_YEARMONTH_ToString_jährlich, DayOfMonth, swtools.GetMonth(Month), TOD.ToString("HH:mm:ss"));
                else if (DayOfMonth == 0)
                    return string.Format(EMPQ_ConfigRes.TIMEEVENT_YEARMONTH_ToString_täglich, TOD.ToString("HH:mm:ss"));
                else//letzter Tag im Monat
                    return string.Format(EMPQ_ConfigRes.TIMEEVENT_YEARMONTH_ToString_LetzterTagImMonatJährlich, swtools.GetMonth(Month), TOD.ToString("HH:mm:ss"));
            }
        }
    }
}
