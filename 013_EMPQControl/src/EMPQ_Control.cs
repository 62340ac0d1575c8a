/*
 * Declares the enumerations and delegate types shared by the surrounding namespace and holds no
 * executable logic. Many enums carry Description attributes with German texts, which can be read
 * back through reflection without changing member values. Where members have explicit numbers,
 * those numbers fix the underlying int. Elsewhere values count up from zero in declaration order.
 * Two IOState enums exist, one at namespace level and one nested in Monitor, and code inside
 * Monitor resolves the simple name to the nested one.
 */
using System;
using System.Threading;
using System.Xml;
using System.Windows;
using System.Xml.XPath;

using CalsaVo;

using DrameNo;
using System.ComponentModel;

using MelsaLix;

using EreignisAnzeige;

using Diagramm;
using DiagrammController;

namespace EMPQ_Control
{
    /// <summary>
    /// No member has an explicit value, so Never is 0 and also the default, and ComingAndGoing is
    /// 3. Reordering the members would change every stored number.
    /// </summary>
    public enum RaiseEventWhen
    {
        [Description("niemals")]
        Never,
        [Description("kommen")]
        Coming,
        [Description("gehen")]
        Going,
        [Description("kommen und gehen")]
        ComingAndGoing
    }

    public enum AnalogOutputType
    {
        [Description("deaktiviert")]
        Deactivated,
        [Description("0-20 mA")]
        I0_20mA,
        [Description("4-20 mA")]
        I4_20mA,
        [Description("0-10 V")]
        U0_10V
    }

    /// <summary>
    /// Explicit values pin Counter to 0, Analog to 1 and State to 2, so moving the declarations
    /// does not change them. The Description texts differ from the member names, so a displayed
    /// label cannot be mapped back by name.
    /// </summary>
    public enum SelectedInputType
    {
        [Description("aktiv")]
        Counter = 0,
        [Description("analog")]
        Analog = 1,
        [Description("0/1")]
        State = 2,
    }

    public enum SelectedOutputType
    {
        [Description("Impuls")]
        Pulse = 0,
        [Description("0/1")]
        State = 1,
    }

    /// <summary>
    /// Values run from 0 to 13 without gaps. There are no Description attributes, so these members
    /// carry no attribute text to read.
    /// </summary>
    public enum ActionType
    {
        ACT_NONE = 0,
        ACT_EMAIL = 1,
        ACT_SMS = 2,
        ACT_FAX = 3,
        ACT_STARTMETERING = 4,
        ACT_AQUIRECURVE = 5,
        ACT_AQUIREANALYSIS_EN50160 = 6,
        ACT_AQUIREANALYSIS_IEC61000_2_2 = 7,
        ACT_RESETCOUNTER = 8,
        ACT_RESETEXTREMVALUES = 9,
        ACT_S0OUTPUT = 10,
        ACT_ALARMREL = 11,
        ACT_PRINTER = 12,
        ACT_DISPLAY = 13,
    }


    /// <summary>
    /// The numbers run from 0 to 10 without gaps. The summaries describe each event, and E_POWERON
    /// is 0 and therefore the default.
    /// </summary>
    public enum EventType
    {
        ///<summary>
        /// Gerätestart
        ///</summary>
        E_POWERON = 0,

        ///<summary>
        /// Ausfall der Hilfsspannungsversorgung
        ///</summary>
        E_POWEROFF = 1,
 
        ///<summary>
        /// Änderung von Zählerständen
        ///</summary>
        E_COUNTERSET = 2,
 
        ///<summary>
        /// Rücksetzen von Extremalwerten
        ///</summary>
        E_EXTREMARESET = 3,
 
        ///<summary>
        /// Änderung von Grenzwerten
        ///</summary>
        E_LIMITCHANGED = 4,
 
        ///<summary>
        /// Änderung der Konfiguration
        ///</summary>
        E_CONFIGCHANGED = 5,

        ///<summary>
        /// Änderung der Uhrzeit
        ///</summary>
        E_TIMECHANGED = 6,

        ///<summary>
        /// Messung, Kurvenaufzeichnung, EN50160-Analyse und IEC61000-2-2-Analyse Ende
        ///</summary>
        E_MEASURINGFINISHED = 7,

        ///<summary>
        /// Zeitzaktion Ein-/Ausschaltung
        ///</summary>
        E_TIMEEVENT = 8,

        ///<summary>
        /// Grenzwert-Überschreitung
        ///</summary>
        E_LIMITEXCEEDING = 9,

        ///<summary>
        /// Hüllkurvenverletzung
        ///</summary>
        E_ENVELOPEVIOLATION = 10
    };

    public enum TriggerWhen
    {
        [Description("kleiner")]
        Lower,
        [Description("größer")]
        Greater
    }

    public enum DisplayDuration
    {
        [Description("bis quittiert")]
        UntilComitted,
        [Description("während aktiv")]
        WhileAlarmActive
    }

    /// <summary>
    /// Because it is internal, only code in the same assembly can use it.
    /// </summary>
    internal enum TimeEventType
    {
        Interval = 0,   //Intervallschaltung
        YearMonth = 1,  //Jahres/Monatschaltung
        Pulse = 2       //Impulstelegramm
    };

    public enum EMPQ_Culture
    {
        [Description("deutsch")]
        de_DE = 0,
        [Description("englisch")]
        en_US = 1
    }

    public enum Curve_Duration
    {
        [Description("2 sec")]
        T2sec = 0,
        [Description("6 sec")]
        T6sec = 1,
    }

    public enum StorageMode
    {
        [Description("Ringspeicher")]
        Circular,
        [Description("Linearspeicher")]
        Linear,
    }

    public enum MP_RecordType
    {
        [Description("Min-Werte")]
        Min,
        [Description("Mittelwerte")]
        Average,
        [Description("Max-Werte")]
        Max,
    }

    public enum PowerMaximumSource
    {
        [Description("Fenster")]
        FloatingAquiredEnergy = 0,
        [Description("Zyklisch")]
        CyclicAquiredEnergy = 1,
    }

    public enum Curve_Format
    {
        [Description("Text")]
        Text,
        [Description("Binary")]
        Binary,
    }

    public enum Curve_Data
    {
        [Description("alle")]
        All,
        [Description("RMS")]
        RMS,
    }

    public enum PrinterType
    {
        [Description("Seitendrucker")]
        PagePrinter,
        [Description("Protokolldrucker")]
        LinePrinter
    }

    /// <summary>
    /// Each member's number equals its byte limit, so (int)Upto100000Bytes gives 100000 and None
    /// gives 0.
    /// </summary>
    public enum Max_AttachmentSize
    {
        [Description("keine")]
        None = 0,
        [Description("bis 100.000 Bytes")]
        Upto100000Bytes = 100000,
        [Description("bis 1.000.000 Bytes")]
        Upto1000000Bytes = 1000000,
        [Description("bis 10.000.000 Bytes")]
        Upto10000000Bytes = 10000000,
        /// <summary>
        /// Int32.MaxValue (2147483647) is the largest int, so casting this member to int gives a
        /// limit no int-sized attachment length can exceed.
        /// </summary>
        [Description("unbegrenzt")]
        Always = Int32.MaxValue,
    }

    public enum THD_AquireMode
    {
        [Description("auf Grundschwingung bezogen")]
        Fundamental,
        [Description("auf Effektwert bezogen")] 
        Effective,
        [Description("absolut in %")]       
        Absolute
    }

    public enum SMSProtocol
    {
        [Description("undefiniert")]
        UNDEFINED,
        [Description("TAP-01")]
        TAP01,
        [Description("TAP-02")]
        TAP02,
        [Description("UCP-01")]
        UCP01
    }
    public enum VoltageHarmonics_Source
    {
        [Description("Phase-Neutralleiter")]
        Ph_N = 0,
        [Description("Phase-Phase")]
        Ph_Ph = 1,
    }
    /// <summary>
    /// Without explicit values, OK is 0, RW_ERROR is 1 and TIMEDIFF is 2.
    /// </summary>
    public enum ResSyncClock { OK, RW_ERROR, TIMEDIFF };

    public enum Analysis_Type
    {
        EN50160 = 0,
        EN61000 = 1,
        /// <summary>
        /// It follows EN61000 without a value of its own and so gets 2.
        /// </summary>
        undefined
    }

    /// <summary>
    /// These are plain values, not bit flags: BothEdges is 0x02, while PositiveEdge | NegativeEdge
    /// would give 0x01, which is NegativeEdge. Combining members with OR therefore does not express
    /// both edges.
    /// </summary>
    public enum PulseEdge
    {
        [Description("positiv")]
        PositiveEdge = 0x00,
        [Description("negativ")]
        NegativeEdge = 0x01,
        [Description("positiv und negativ")]
        BothEdges = 0x02,
    }

    /// <summary>
    /// The per-phase members are consecutive, so VOLTAGE_DISTRIBUTION_L1 + 2 equals
    /// VOLTAGE_DISTRIBUTION_L3 (1 + 2 = 3), and THD_DISTRIBUTION_L1 + 1 equals THD_DISTRIBUTION_L2
    /// (5 + 1 = 6).
    /// </summary>
    public enum Verteilungskurvenart
    {
        FREQUENCY_DISTRIBUTION = 0,
        VOLTAGE_DISTRIBUTION_L1 = 1,
        VOLTAGE_DISTRIBUTION_L2 = 2,
        VOLTAGE_DISTRIBUTION_L3 = 3,
        ASYMMETRY_DISTRIBUTION = 4,
        THD_DISTRIBUTION_L1 = 5,
        THD_DISTRIBUTION_L2 = 6,
        THD_DISTRIBUTION_L3 = 7
    }

    public enum Counter
    {
        /// <summary>
        /// Numbering starts at 1, so default(Counter) is 0, which matches no named member. Each A/B
        /// pair sits at consecutive values: S0_2_A is 5 and S0_2_B is 6.
        /// </summary>
        INTERN_A = 1,
        INTERN_B = 2,
        S0_1_A = 3,
        S0_1_B = 4,
        S0_2_A = 5,
        S0_2_B = 6,
        S0_3_A = 7,
        S0_3_B = 8
    }

    public enum Abschnitt
    {
        /// <summary>
        /// None is listed first and therefore is 0, the value an uninitialised Abschnitt field
        /// holds.
        /// </summary>
        None,
        HEADER_GENERAL,
        HEADER_ANALYSIS,
        ANALYSIS_LIMITS,					
        ANALYSIS_FREQUENCY,                 
        ANALYSIS_FREQUENCY_DISTRIBUTION,	
        ANALYSIS_SLOW_VOLTAGE_VARIATIONS,   
        ANALYSIS_VOLTAGE_DISTRIBUTION,    
        ANALYSIS_VOLTAGE_ASYMMETRY,       
        ANALYSIS_ASYMMETRY_DISTRIBUTION,   
        ANALYSIS_THD,                      
        ANALYSIS_THD_DISTRIBUTION,        
        ANALYSIS_HARMONICS,                
        ANALYSIS_VOLTAGE_DROPS 
    };
    /// <summary>
    /// This enum has the same simple name as Monitor.IOState but is a separate type, with Open as 0
    /// and Closed as 1.
    /// </summary>
    public enum IOState { Open, Closed }

    /// <summary>
    /// Idle is 0, so a new field of this type starts out as Idle.
    /// </summary>
    public enum ReadState { Idle, WaitForCD, WaitForGET, WasReadFromServer }
    public enum ChangeSource { Remote, Display, All }

    /// <summary>
    /// The handler takes no arguments and returns nothing.
    /// </summary>
    public delegate void WindowClosedHandler();

    // Dokumenten Events und Delegates
    public delegate Boolean AttachmentLoadingHandler(SWCOM.AuftragsStatus Status, String Name, float Progress);
    /// <summary>
    /// Unlike AttachmentLoadingHandler, which returns a Boolean, this handler returns void and
    /// passes the data as a byte array together with the status and name.
    /// </summary>
    public delegate void   AttachmentLoadedHandler(SWCOM.AuftragsStatus Status, String Name, byte[] Data);

    internal enum ResetType
    {
        /// <summary>
        /// The values are explicit and spaced apart, so they cannot be derived from declaration
        /// order.
        /// </summary>
        Extrema = 550,
        Hourmeter = 555,
        Workingcounter = 560,
    }
    /// <summary>
    /// Data points of the device that EMPQ_ReadWrite reads and writes: the configuration's
    /// version and date (4 + 4 bytes, seconds since 1980), the short name, the serial number, the
    /// firmware versions (main processor, DSP, Linux, hardware), the jumpers (RS485 mode, IP
    /// address mode) and the clock (seconds since 1980, UTC).
    /// </summary>
    internal enum Datenpunkte
    {
        /// <summary>
        /// This point stands apart at 450, while the configuration and identity points run from 600
        /// to 604 without gaps.
        /// </summary>
        LokaleZeit_1980_DP = 450,
        ConfigFileVersion_DP = 600,
        WatchdogName_DP = 601,
        SerialNumber_DP = 602,
        UsedFirmwareBundle_DP = 603,
        Jumper_DP = 604,
    }

    internal enum ConfigReadState
    {
        /// <summary>
        /// Idle is 0, so a new field of this type starts in Idle.
        /// </summary>
        Idle,
        WaitForConfigVersion,
        WaitForConfigReading,
    }

    namespace Monitor
    {
        /// <summary>
        /// Inside the Monitor namespace this declaration takes over the simple name IOState, with
        /// AKTIV as 0 and UNKNOWN as 3.
        /// </summary>
        public enum IOState { AKTIV, INAKTIV, ERROR, UNKNOWN }

        //Definition der Messarten
        public enum MeasuringType
        {
            /// <summary>
            /// Explicit values fix CURVE at 0 through ANALYSIS_IEC61000_2_2 at 3, so the order of
            /// the members does not decide their numbers.
            /// </summary>
            CURVE = 0,                  //Kurvenaufzeichnung          
            METERING = 1,               //Messung   
            ANALYSIS_EN50160 = 2,       //EN 50160 Analyse
            ANALYSIS_IEC61000_2_2 = 3,  //IEC 61000-2-2
        };
    } // Namespace Monitor
}
