/*
 * Holds the latest energy counter, per-phase and operating-time readings of one device and
 * publishes every change through INotifyPropertyChanged, so bound views refresh as values arrive.
 * Initialize must run first: it keeps the settings and communication objects and builds seven
 * SysAuftrag_Data requests addressed by GR.BK.ID, GR.ID and a distinct number. Each Update then
 * sends the requests one after another through SWC.DoAuftrag and, for each one that succeeds,
 * decodes fixed byte offsets of its reply into the properties. A failed request only clears its
 * Status_ flag, so that group keeps its last successfully read values.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SWCOM;

namespace EMPQ_Control.Monitor
{
    /// <summary>
    /// Every setter raises PropertyChanged even when the value did not change, so one Update fires
    /// an event for each property of every group that was read successfully, plus the names, units
    /// and Jetzt.
    /// </summary>
    public class AZ_MonitorData : INotifyPropertyChanged
    {
        /// <summary>
        /// Supplies the S0 display names and units and is read on every Update, so it must be set
        /// by Initialize before the first Update.
        /// </summary>
        private EMPQ_SETTINGS Config;
        /// <summary>
        /// GR.BK.ID and GR.ID are read in Initialize to address all seven requests; SWC runs each
        /// request in Update.
        /// </summary>
        private SWCOM.Gerät_PNET GR;
        private SWCOM.SWCOM_Base SWC;

        /// Sysaufträge

        SWCOM.SysAuftrag_Data SA_AZ;
        /// <summary>
        /// Request objects, including SA_AZ above, are built once in Initialize and reused on every
        /// Update; after a successful DoAuftrag their reply is read with rDouble and rUInt32 at
        /// fixed byte offsets.
        /// </summary>
        SWCOM.SysAuftrag_Data SA_AZ_A;
        SWCOM.SysAuftrag_Data SA_AZ_B;
        SWCOM.SysAuftrag_Data SA_Betrieb;
        SWCOM.SysAuftrag_Data SA_AZ_Phase;
        SWCOM.SysAuftrag_Data SA_AZ_A_Phase;
        SWCOM.SysAuftrag_Data SA_AZ_B_Phase;

        /// Status


        private bool status_SA_AZ;
        /// <summary>
        /// One flag per request: true when the latest Update got a ready reply from it, false when
        /// it did not. The matching value fields then still hold the last successful read, or the
        /// defaults 0 and DateTime.MinValue if there never was one.
        /// </summary>
        private bool status_SA_AZ_A;
        private bool status_SA_AZ_B;
        private bool status_SA_Betrieb;
        private bool status_SA_AZ_Phase;
        private bool status_SA_AZ_A_Phase;
        private bool status_SA_AZ_B_Phase;

        /// Werte

        //// Standard

        private double wW_Bezug;
        /// <summary>
        /// Whole-range totals, filled from SA_AZ at offsets 0 to 40 in steps of 8 bytes, one double
        /// each.
        /// </summary>
        private double wW_Rück;
        private double wB_IndGW;
        private double wB_CapGW;
        private double wB_Eff;
        private double wS;

        //// Spezial: S0-Eingänge
        private double wS0_1;
        /// <summary>
        /// Whole-range S0 counters, from SA_AZ offsets 48, 56 and 64.
        /// </summary>
        private double wS0_2;
        private double wS0_3;

        //// Phasen

        private double wW_Bezug_L1;
        /// <summary>
        /// Filled from SA_AZ_Phase; Update explains the 48-byte per-phase layout.
        /// </summary>
        private double wW_Bezug_L2;
        private double wW_Bezug_L3;

        //// Blindenergie
        private double wB_IndGW_L1;
        private double wB_IndGW_L2;
        private double wB_IndGW_L3;


        /// Tempbereich_A ///

        ///// Standard

        private double wW_Bezug_A;
        /// <summary>
        /// Range A totals come from SA_AZ_A with the same offsets as the whole-range totals.
        /// </summary>
        private double wW_Rück_A;
        private double wB_IndGW_A;
        private double wB_CapGW_A;
        private double wB_Eff_A;
        private double wS_A;

        //// Phasen

        private double wW_Bezug_A_L1;
        private double wW_Bezug_A_L2;
        private double wW_Bezug_A_L3;

        //// Blindenergie
        private double wB_IndGW_A_L1;
        private double wB_IndGW_A_L2;
        private double wB_IndGW_A_L3;


        //// Messzeitpunkt

        private DateTime time_Reset_AZ_A; //Rücksetzzeitpunkt
        /// <summary>
        /// Decoded in Update from 32-bit values at SA_AZ_A offsets 72 to 84 and already converted
        /// to local time.
        /// </summary>
        private DateTime time_Reset_AZS0_1_A; //Rücksetzzeitpunkt
        private DateTime time_Reset_AZS0_2_A; //Rücksetzzeitpunkt
        private DateTime time_Reset_AZS0_3_A; //Rücksetzzeitpunkt

        /// Tempbereich_B ///

        ///// Standard

        private double wW_Bezug_B;
        private double wW_Rück_B;
        private double wB_IndGW_B;
        private double wB_CapGW_B;
        private double wB_Eff_B;
        private double wS_B;

        //// Spezial: S0-Eingänge
        private double wS0_1_A;
        private double wS0_2_A;
        private double wS0_3_A;

        /// <summary>
        /// Range B S0 counters, from SA_AZ_B offsets 48, 56 and 64. The _A fields just above are
        /// filled from SA_AZ_A, even though they are declared in this block.
        /// </summary>
        private double wS0_1_B;
        private double wS0_2_B;
        private double wS0_3_B;

        //// Phasen

        private double wW_Bezug_B_L1;
        private double wW_Bezug_B_L2;
        private double wW_Bezug_B_L3;

        //// Blindenergie
        private double wB_IndGW_B_L1;
        private double wB_IndGW_B_L2;
        private double wB_IndGW_B_L3;


        //// Messzeitpunkt

        private DateTime time_Reset_AZ_B; //Rücksetzzeitpunkt
        private DateTime time_Reset_AZS0_1_B; //Rücksetzzeitpunkt
        private DateTime time_Reset_AZS0_2_B; //Rücksetzzeitpunkt
        private DateTime time_Reset_AZS0_3_B; //Rücksetzzeitpunkt


        /// <summary>
        /// Durations decoded from SA_Betrieb as whole seconds; each of the five groups MessSpg,
        /// Versorg, S0_1, S0_2 and S0_3 has a T1 value, a T2 value and a reset time.
        /// </summary>
        private TimeSpan betrieb_MessSpg_T1;
        private TimeSpan betrieb_MessSpg_T2;
        private TimeSpan betrieb_Versorg_T1;
        private TimeSpan betrieb_Versorg_T2;
        private TimeSpan betrieb_S0_1_T1;
        private TimeSpan betrieb_S0_1_T2;
        private TimeSpan betrieb_S0_2_T1;
        private TimeSpan betrieb_S0_2_T2;
        private TimeSpan betrieb_S0_3_T1;
        private TimeSpan betrieb_S0_3_T2;
        /// <summary>
        /// Reset times of the five operating groups, each taken from the first four bytes of its
        /// 16-byte block.
        /// </summary>
        private DateTime time_Reset_Betrieb_MessSpg;
        private DateTime time_Reset_Betrieb_Versorg;
        private DateTime time_Reset_Betrieb_S0_1;
        private DateTime time_Reset_Betrieb_S0_2;
        private DateTime time_Reset_Betrieb_S0_3;

        /// <summary>
        /// Defaults that are shown until the first Update replaces them with the configured names
        /// and units; the name getters fall back to the same texts whenever a stored name is blank.
        /// </summary>
        private string name_S0_1 = "S0-Eingang 1";
        private string name_S0_2 = "S0-Eingang 2";
        private string name_S0_3 = "S0-Eingang 3";
        private string einheit_S0_1 = "kWh";
        private string einheit_S0_2 = "kWh";
        private string einheit_S0_3 = "kWh";
        /// <summary>
        /// Local time of the latest Update call, set before any request is sent.
        /// </summary>
        private DateTime jetzt;

        /// <summary>
        /// Leaves all references null; Initialize must be called before Update, which dereferences
        /// Config, SWC and the request fields.
        /// </summary>
        public AZ_MonitorData()
        {

        }

        /// <summary>
        /// Stores the three references and creates the seven requests. Calling it again replaces
        /// them with new request objects for the given device. Every request uses AuftragsTyp 30
        /// and the same timeout, and they differ only in the number passed to SysID.
        /// </summary>
        public void Initialize(SWCOM.Gerät_PNET GR, SWCOM.SWCOM_Base SWC, EMPQ_SETTINGS Config)
        {
            this.Config = Config;
            this.GR = GR;
            this.SWC = SWC;

            // TimeSpan(days, hours, minutes, seconds): 0 days, 0 h, 0 min and 10 s.
            TimeSpan Timeout = new TimeSpan(0, 0, 0, 10);

            // Whole range, range A, range B and operating counters, in that order of consecutive
            // numbers.
            SA_AZ       = new SWCOM.SysAuftrag_Data(new SWCOM.SysID(GR.BK.ID, GR.ID, (UInt16)50075), (AuftragsTyp)30, Timeout);
            SA_AZ_A     = new SWCOM.SysAuftrag_Data(new SWCOM.SysID(GR.BK.ID, GR.ID, (UInt16)50076), (AuftragsTyp)30, Timeout);
            SA_AZ_B     = new SWCOM.SysAuftrag_Data(new SWCOM.SysID(GR.BK.ID, GR.ID, (UInt16)50077), (AuftragsTyp)30, Timeout);
            SA_Betrieb  = new SWCOM.SysAuftrag_Data(new SWCOM.SysID(GR.BK.ID, GR.ID, (UInt16)50078), (AuftragsTyp)30, Timeout);

            // The three phase requests use their own consecutive numbers, and their replies have a
            // layout different from the totals.
            SA_AZ_Phase   = new SWCOM.SysAuftrag_Data(new SWCOM.SysID(GR.BK.ID, GR.ID, (UInt16)50089), (AuftragsTyp)30, Timeout);
            SA_AZ_A_Phase = new SWCOM.SysAuftrag_Data(new SWCOM.SysID(GR.BK.ID, GR.ID, (UInt16)50090), (AuftragsTyp)30, Timeout);
            SA_AZ_B_Phase = new SWCOM.SysAuftrag_Data(new SWCOM.SysID(GR.BK.ID, GR.ID, (UInt16)50091), (AuftragsTyp)30, Timeout);
        }

        #region Eigenschaften

        /// <summary>
        /// Update sets each status before the values of its group, so a listener sees the flag
        /// change before the value events of that group.
        /// </summary>
        public bool Status_SA_AZ
        {
            get { return status_SA_AZ; }
            set
            {
                status_SA_AZ = value;
                Changed("Status_SA_AZ");
            }
        }

        public bool Status_SA_AZ_A
        {
            get { return status_SA_AZ_A; }
            set
            {
                status_SA_AZ_A = value;
                Changed("Status_SA_AZ_A");
            }
        }

        public bool Status_SA_AZ_B
        {
            get { return status_SA_AZ_B; }
            set
            {
                status_SA_AZ_B = value;
                Changed("Status_SA_AZ_B");
            }
        }

        public bool Status_SA_Betrieb
        {
            get { return status_SA_Betrieb; }
            set
            {
                status_SA_Betrieb = value;
                Changed("Status_SA_Betrieb");
            }
        }

        public bool Status_SA_AZ_Phase
        {
            get { return status_SA_AZ_Phase; }
            set
            {
                status_SA_AZ_Phase = value;
                Changed("Status_SA_AZ_Phase");
            }
        }

        public bool Status_SA_AZ_A_Phase
        {
            get { return status_SA_AZ_A_Phase; }
            set
            {
                status_SA_AZ_A_Phase = value;
                Changed("Status_SA_AZ_A_Phase");
            }
        }

        public bool Status_SA_AZ_B_Phase
        {
            get { return status_SA_AZ_B_Phase; }
            set
            {
                status_SA_AZ_B_Phase = value;
                Changed("Status_SA_AZ_B_Phase");
            }
        }

        /////// Standard

        public double WW_Bezug
        {
            get { return wW_Bezug; }
            set
            {
                wW_Bezug = value;
                Changed("WW_Bezug");
            }
        }

        public double WW_Rück
        {
            get { return wW_Rück; }
            set
            {
                wW_Rück = value;
                Changed("WW_Rück");
            }
        }

        public double WB_IndGW
        {
            get { return wB_IndGW; }
            set
            {
                wB_IndGW = value;
                Changed("WB_IndGW");
            }
        }

        public double WB_CapGW
        {
            get { return wB_CapGW; }
            set
            {
                wB_CapGW = value;
                Changed("WB_CapGW");
            }
        }

        public double WB_Eff
        {
            get { return wB_Eff; }
            set
            {
                wB_Eff = value;
                Changed("WB_Eff");
            }
        }

        public double WS
        {
            get { return wS; }
            set
            {
                wS = value;
                Changed("WS");
            }
        }

        // Spezial: S0-Eingänge
        public double WS0_1
        {
            get { return wS0_1; }
            set
            {
                wS0_1 = value;
                Changed("WS0_1");
            }
        }

        public double WS0_2
        {
            get { return wS0_2; }
            set
            {
                wS0_2 = value;
                Changed("WS0_2");
            }
        }

        public double WS0_3
        {
            get { return wS0_3; }
            set
            {
                wS0_3 = value;
                Changed("WS0_3");
            }
        }

        /////// Phasen

        public double WW_Bezug_L1
        {
            // Written in L1, L2, L3 order from a single SA_AZ_Phase reply, only when that request
            // succeeded.
            get { return wW_Bezug_L1; }
            set
            {
                wW_Bezug_L1 = value;
                Changed("WW_Bezug_L1");
            }
        }

        public double WW_Bezug_L2
        {
            get { return wW_Bezug_L2; }
            set
            {
                wW_Bezug_L2 = value;
                Changed("WW_Bezug_L2");
            }
        }

        public double WW_Bezug_L3
        {
            get { return wW_Bezug_L3; }
            set
            {
                wW_Bezug_L3 = value;
                Changed("WW_Bezug_L3");
            }
        }

        /////// Blindenergie

        public double WB_IndGW_L1
        {
            get { return wB_IndGW_L1; }
            set
            {
                wB_IndGW_L1 = value;
                Changed("WB_IndGW_L1");
            }
        }

        public double WB_IndGW_L2
        {
            get { return wB_IndGW_L2; }
            set
            {
                wB_IndGW_L2 = value;
                Changed("WB_IndGW_L2");
            }
        }

        public double WB_IndGW_L3
        {
            get { return wB_IndGW_L3; }
            set
            {
                wB_IndGW_L3 = value;
                Changed("WB_IndGW_L3");
            }
        }

        /// Tempbereich_A

        /////// Standard

        public double WW_Bezug_A
        {
            get { return wW_Bezug_A; }
            set
            {
                wW_Bezug_A = value;
                Changed("WW_Bezug_A");
            }
        }

        public double WW_Rück_A
        {
            get { return wW_Rück_A; }
            set
            {
                wW_Rück_A = value;
                Changed("WW_Rück_A");
            }
        }

        public double WB_IndGW_A
        {
            get { return wB_IndGW_A; }
            set
            {
                wB_IndGW_A = value;
                Changed("WB_IndGW_A");
            }
        }

        public double WB_CapGW_A
        {
            get { return wB_CapGW_A; }
            set
            {
                wB_CapGW_A = value;
                Changed("WB_CapGW_A");
            }
        }

        public double WB_Eff_A
        {
            get { return wB_Eff_A; }
            set
            {
                wB_Eff_A = value;
                Changed("WB_Eff_A");
            }
        }

        public double WS_A
        {
            get { return wS_A; }
            set
            {
                wS_A = value;
                Changed("WS_A");
            }
        }

        // Spezial: S0-Eingänge
        public double WS0_1_A
        {
            get { return wS0_1_A; }
            set
            {
                wS0_1_A = value;
                Changed("WS0_1_A");
            }
        }

        public double WS0_2_A
        {
            get { return wS0_2_A; }
            set
            {
                wS0_2_A = value;
                Changed("WS0_2_A");
            }
        }

        public double WS0_3_A
        {
            get { return wS0_3_A; }
            set
            {
                wS0_3_A = value;
                Changed("WS0_3_A");
            }
        }

        /////// Phasen

        public double WW_Bezug_A_L1
        {
            get { return wW_Bezug_A_L1; }
            set
            {
                wW_Bezug_A_L1 = value;
                Changed("WW_Bezug_A_L1");
            }
        }

        public double WW_Bezug_A_L2
        {
            get { return wW_Bezug_A_L2; }
            set
            {
                wW_Bezug_A_L2 = value;
                Changed("WW_Bezug_A_L2");
            }
        }

        public double WW_Bezug_A_L3
        {
            get { return wW_Bezug_A_L3; }
            set
            {
                wW_Bezug_A_L3 = value;
                Changed("WW_Bezug_A_L3");
            }
        }

        /////// Blindenergie

        public double WB_IndGW_A_L1
        {
            get { return wB_IndGW_A_L1; }
            set
            {
                wB_IndGW_A_L1 = value;
                Changed("WB_IndGW_A_L1");
            }
        }

        public double WB_IndGW_A_L2
        {
            get { return wB_IndGW_A_L2; }
            set
            {
                wB_IndGW_A_L2 = value;
                Changed("WB_IndGW_A_L2");
            }
        }

        public double WB_IndGW_A_L3
        {
            get { return wB_IndGW_A_L3; }
            set
            {
                wB_IndGW_A_L3 = value;
                Changed("WB_IndGW_A_L3");
            }
        }

        /// Messzeitpunkt

        public DateTime Time_Reset_AZ_A
        {
            // Set only when SA_AZ_A succeeds, and already in local time when assigned.
            get { return time_Reset_AZ_A; }
            set
            {
                time_Reset_AZ_A = value;
                Changed("Time_Reset_AZ_A");
            }
        }

        public DateTime Time_Reset_AZS0_1_A
        {
            get { return time_Reset_AZS0_1_A; }
            set
            {
                time_Reset_AZS0_1_A = value;
                Changed("Time_Reset_AZS0_1_A");
            }
        }

        public DateTime Time_Reset_AZS0_2_A
        {
            get { return time_Reset_AZS0_2_A; }
            set
            {
                time_Reset_AZS0_2_A = value;
                Changed("Time_Reset_AZS0_2_A");
            }
        }

        public DateTime Time_Reset_AZS0_3_A
        {
            get { return time_Reset_AZS0_3_A; }
            set
            {
                time_Reset_AZS0_3_A = value;
                Changed("Time_Reset_AZS0_3_A");
            }
        }

        /// Tempbereich_B

        /////// Standard

        public double WW_Bezug_B
        {
            get { return wW_Bezug_B; }
            set
            {
                wW_Bezug_B = value;
                Changed("WW_Bezug_B");
            }
        }

        public double WW_Rück_B
        {
            get { return wW_Rück_B; }
            set
            {
                wW_Rück_B = value;
                Changed("WW_Rück_B");
            }
        }

        public double WB_IndGW_B
        {
            get { return wB_IndGW_B; }
            set
            {
                wB_IndGW_B = value;
                Changed("WB_IndGW_B");
            }
        }

        public double WB_CapGW_B
        {
            get { return wB_CapGW_B; }
            set
            {
                wB_CapGW_B = value;
                Changed("WB_CapGW_B");
            }
        }

        public double WB_Eff_B
        {
            get { return wB_Eff_B; }
            set
            {
                wB_Eff_B = value;
                Changed("WB_Eff_B");
            }
        }

        public double WS_B
        {
            get { return wS_B; }
            set
            {
                wS_B = value;
                Changed("WS_B");
            }
        }

        // Spezial: S0-Eingänge
        public double WS0_1_B
        {
            get { return wS0_1_B; }
            set
            {
                wS0_1_B = value;
                Changed("WS0_1_B");
            }
        }

        public double WS0_2_B
        {
            get { return wS0_2_B; }
            set
            {
                wS0_2_B = value;
                Changed("WS0_2_B");
            }
        }

        public double WS0_3_B
        {
            get { return wS0_3_B; }
            set
            {
                wS0_3_B = value;
                Changed("WS0_3_B");
            }
        }

        /////// Phasen

        public double WW_Bezug_B_L1
        {
            get { return wW_Bezug_B_L1; }
            set
            {
                wW_Bezug_B_L1 = value;
                Changed("WW_Bezug_B_L1");
            }
        }

        public double WW_Bezug_B_L2
        {
            get { return wW_Bezug_B_L2; }
            set
            {
                wW_Bezug_B_L2 = value;
                Changed("WW_Bezug_B_L2");
            }
        }

        public double WW_Bezug_B_L3
        {
            get { return wW_Bezug_B_L3; }
            set
            {
                wW_Bezug_B_L3 = value;
                Changed("WW_Bezug_B_L3");
            }
        }

        /////// Blindenergie

        public double WB_IndGW_B_L1
        {
            get { return wB_IndGW_B_L1; }
            set
            {
                wB_IndGW_B_L1 = value;
                Changed("WB_IndGW_B_L1");
            }
        }

        public double WB_IndGW_B_L2
        {
            get { return wB_IndGW_B_L2; }
            set
            {
                wB_IndGW_B_L2 = value;
                Changed("WB_IndGW_B_L2");
            }
        }

        public double WB_IndGW_B_L3
        {
            get { return wB_IndGW_B_L3; }
            set
            {
                wB_IndGW_B_L3 = value;
                Changed("WB_IndGW_B_L3");
            }
        }

        /// Messzeitpunkt

        public DateTime Time_Reset_AZ_B
        {
            get { return time_Reset_AZ_B; }
            set
            {
                time_Reset_AZ_B = value;
                Changed("Time_Reset_AZ_B");
            }
        }

        public DateTime Time_Reset_AZS0_1_B
        {
            get { return time_Reset_AZS0_1_B; }
            set
            {
                time_Reset_AZS0_1_B = value;
                Changed("Time_Reset_AZS0_1_B");
            }
        }

        public DateTime Time_Reset_AZS0_2_B
        {
            get { return time_Reset_AZS0_2_B; }
            set
            {
                time_Reset_AZS0_2_B = value;
                Changed("Time_Reset_AZS0_2_B");
            }
        }

        public DateTime Time_Reset_AZS0_3_B
        {
            get { return time_Reset_AZS0_3_B; }
            set
            {
                time_Reset_AZS0_3_B = value;
                Changed("Time_Reset_AZS0_3_B");
            }
        }

        /// Betriebszähler

        public TimeSpan Betrieb_MessSpg_T1
        {
            // TimeSpans built from second counts; the conversion is shown in Update.
            get { return betrieb_MessSpg_T1; }
            set
            {
                betrieb_MessSpg_T1 = value;
                Changed("Betrieb_MessSpg_T1");
            }
        }

        public TimeSpan Betrieb_MessSpg_T2
        {
            get { return betrieb_MessSpg_T2; }
            set
            {
                betrieb_MessSpg_T2 = value;
                Changed("Betrieb_MessSpg_T2");
            }
        }

        public TimeSpan Betrieb_Versorg_T1
        {
            get { return betrieb_Versorg_T1; }
            set
            {
                betrieb_Versorg_T1 = value;
                Changed("Betrieb_Versorg_T1");
            }
        }

        public TimeSpan Betrieb_Versorg_T2
        {
            get { return betrieb_Versorg_T2; }
            set
            {
                betrieb_Versorg_T2 = value;
                Changed("Betrieb_Versorg_T2");
            }
        }

        public TimeSpan Betrieb_S0_1_T1
        {
            get { return betrieb_S0_1_T1; }
            set
            {
                betrieb_S0_1_T1 = value;
                Changed("Betrieb_S0_1_T1");
            }
        }

        public TimeSpan Betrieb_S0_1_T2
        {
            get { return betrieb_S0_1_T2; }
            set
            {
                betrieb_S0_1_T2 = value;
                Changed("Betrieb_S0_1_T2");
            }
        }

        public TimeSpan Betrieb_S0_2_T1
        {
            get { return betrieb_S0_2_T1; }
            set
            {
                betrieb_S0_2_T1 = value;
                Changed("Betrieb_S0_2_T1");
            }
        }

        public TimeSpan Betrieb_S0_2_T2
        {
            get { return betrieb_S0_2_T2; }
            set
            {
                betrieb_S0_2_T2 = value;
                Changed("Betrieb_S0_2_T2");
            }
        }

        public TimeSpan Betrieb_S0_3_T1
        {
            get { return betrieb_S0_3_T1; }
            set
            {
                betrieb_S0_3_T1 = value;
                Changed("Betrieb_S0_3_T1");
            }
        }

        public TimeSpan Betrieb_S0_3_T2
        {
            get { return betrieb_S0_3_T2; }
            set
            {
                betrieb_S0_3_T2 = value;
                Changed("Betrieb_S0_3_T2");
            }
        }

        public DateTime Time_Reset_Betrieb_MessSpg
        {
            get { return time_Reset_Betrieb_MessSpg; }
            set
            {
                time_Reset_Betrieb_MessSpg = value;
                Changed("Time_Reset_Betrieb_MessSpg");
            }
        }

        public DateTime Time_Reset_Betrieb_Versorg
        {
            get { return time_Reset_Betrieb_Versorg; }
            set
            {
                time_Reset_Betrieb_Versorg = value;
                Changed("Time_Reset_Betrieb_Versorg");
            }
        }

        public DateTime Time_Reset_Betrieb_S0_1
        {
            get { return time_Reset_Betrieb_S0_1; }
            set
            {
                time_Reset_Betrieb_S0_1 = value;
                Changed("Time_Reset_Betrieb_S0_1");
            }
        }

        public DateTime Time_Reset_Betrieb_S0_2
        {
            get { return time_Reset_Betrieb_S0_2; }
            set
            {
                time_Reset_Betrieb_S0_2 = value;
                Changed("Time_Reset_Betrieb_S0_2");
            }
        }

        public DateTime Time_Reset_Betrieb_S0_3
        {
            get { return time_Reset_Betrieb_S0_3; }
            set
            {
                time_Reset_Betrieb_S0_3 = value;
                Changed("Time_Reset_Betrieb_S0_3");
            }
        }

        public string Name_S0_1
        {
            // Returns the stored name unless it is empty or whitespace, in which case the default
            // label is returned. The setter stores the raw value, so the field may hold a blank
            // string while the getter shows the default. Example: a configured name of "  " trims
            // to empty and reads back as "S0-Eingang 1".
            get { return (name_S0_1.Trim() != string.Empty ? name_S0_1 : "S0-Eingang 1"); }
            set
            {
                name_S0_1 = value;
                Changed("Name_S0_1");
            }
        }

        public string Name_S0_2
        {
            get { return (name_S0_2.Trim() != string.Empty ? name_S0_2 : "S0-Eingang 2"); }
            set
            {
                name_S0_2 = value;
                Changed("Name_S0_2");
            }
        }

        public string Name_S0_3
        {
            get { return (name_S0_3.Trim() != string.Empty ? name_S0_3 : "S0-Eingang 3"); }
            set
            {
                name_S0_3 = value;
                Changed("Name_S0_3");
            }
        }

        /// <summary>
        /// Unlike the names, units have no fallback: a blank configured unit is passed through
        /// unchanged.
        /// </summary>
        public string Einheit_S0_1
        {
            get { return einheit_S0_1; }
            set
            {
                einheit_S0_1 = value;
                Changed("Einheit_S0_1");
            }
        }

        public string Einheit_S0_2
        {
            get { return einheit_S0_2; }
            set
            {
                einheit_S0_2 = value;
                Changed("Einheit_S0_2");
            }
        }

        public string Einheit_S0_3
        {
            get { return einheit_S0_3; }
            set
            {
                einheit_S0_3 = value;
                Changed("Einheit_S0_3");
            }
        }

        public DateTime Jetzt
        {
            get { return jetzt; }
            set
            {
                jetzt = value;
                Changed("Jetzt");
            }
        }

        /// <summary>
        /// Refreshes all groups in a fixed order: whole-range totals, whole-range phases, range A,
        /// range A phases, range B, range B phases, then the operating counters. Each request is
        /// independent: a failure sets only its own status flag, and the next request still runs.
        /// Each request is sent through DoAuftrag in turn.
        /// </summary>
        public void Update()
        {
            // Beireitstellung von Hilfsgrößen
            Jetzt = DateTime.Now;
            // Indexes 0 to 2 of Config.S0_Inputs are read on every call, so the settings must hold
            // at least three S0 inputs. Going through the properties raises PropertyChanged for
            // every name and unit each time.
            Name_S0_1 = Config.S0_Inputs[0].Name;
            Name_S0_2 = Config.S0_Inputs[1].Name;
            Name_S0_3 = Config.S0_Inputs[2].Name;
            Einheit_S0_1 = Config.S0_Inputs[0].Unit_Counter;
            Einheit_S0_2 = Config.S0_Inputs[1].Unit_Counter;
            Einheit_S0_3 = Config.S0_Inputs[2].Unit_Counter;

            // Out values of DoAuftrag, overwritten by every request; only Bereit takes part in the
            // success test.
            float Dauer;
            bool Bereit;

            // gesamter Messbereich

            if (SWC.DoAuftrag(SA_AZ, out Dauer, out Bereit) == null && Bereit)
            {
                // A request counts as successful only when DoAuftrag returns null and reports
                // Bereit. Any other result leaves every value field of this group untouched.
                Status_SA_AZ = true;

                // The reply holds nine consecutive 8-byte doubles at offsets 0, 8 and so on up to
                // 64. For example, the ninth value, WS0_3, sits at 8 × 8 = 64.
                WW_Bezug    = SA_AZ.rDouble(0);
                WW_Rück     = SA_AZ.rDouble(8);
                WB_IndGW    = SA_AZ.rDouble(16);
                WB_CapGW    = SA_AZ.rDouble(24);
                WB_Eff      = SA_AZ.rDouble(32);
                WS          = SA_AZ.rDouble(40);
                WS0_1       = SA_AZ.rDouble(48);
                WS0_2       = SA_AZ.rDouble(56);
                WS0_3       = SA_AZ.rDouble(64);

            }
            else
            {
                // The previous readings stay in place; only this flag shows that they do not come
                // from the current call.
                Status_SA_AZ = false;
            }

            // gesamter Messbereich: Phasen

            if (SWC.DoAuftrag(SA_AZ_Phase, out Dauer, out Bereit) == null && Bereit)
            {
                Status_SA_AZ_Phase = true;

                // The phase reply is laid out in 48-byte blocks, one per phase, so L1, L2 and L3
                // start at 0, 48 and 96.
                WW_Bezug_L1    = SA_AZ_Phase.rDouble(0);
                WW_Bezug_L2    = SA_AZ_Phase.rDouble(48);
                WW_Bezug_L3    = SA_AZ_Phase.rDouble(96);

                // Within each phase block the IndGW value sits 16 bytes in, giving 16, 64 (48 +
                // 16) and 112 (96 + 16).
                WB_IndGW_L1    = SA_AZ_Phase.rDouble(16);
                WB_IndGW_L2    = SA_AZ_Phase.rDouble(64);
                WB_IndGW_L3    = SA_AZ_Phase.rDouble(112);
            }
            else
            {
                Status_SA_AZ_Phase = false;
            }

            // temporärer Zählerbereich A

            if (SWC.DoAuftrag(SA_AZ_A, out Dauer, out Bereit) == null && Bereit)
            {
                Status_SA_AZ_A = true;

                // Range A uses the same offsets 0 to 64 as the whole-range totals.
                WW_Bezug_A  = SA_AZ_A.rDouble(0);
                WW_Rück_A   = SA_AZ_A.rDouble(8);
                WB_IndGW_A  = SA_AZ_A.rDouble(16);
                WB_CapGW_A  = SA_AZ_A.rDouble(24);
                WB_Eff_A    = SA_AZ_A.rDouble(32);
                WS_A        = SA_AZ_A.rDouble(40);

                WS0_1_A     = SA_AZ_A.rDouble(48);
                WS0_2_A     = SA_AZ_A.rDouble(56);
                WS0_3_A     = SA_AZ_A.rDouble(64);

                // After the nine doubles (72 bytes) come four 32-bit reset times at 72, 76, 80 and
                // 84. Time1980ToTime turns each raw value into a DateTime, and ToLocalTime
                // converts it to local time.
                Time_Reset_AZ_A     = SWTOOLS.swtools.Time1980ToTime(SA_AZ_A.rUInt32(72)).ToLocalTime();
                Time_Reset_AZS0_1_A = SWTOOLS.swtools.Time1980ToTime(SA_AZ_A.rUInt32(76)).ToLocalTime();
                Time_Reset_AZS0_2_A = SWTOOLS.swtools.Time1980ToTime(SA_AZ_A.rUInt32(80)).ToLocalTime();
                Time_Reset_AZS0_3_A = SWTOOLS.swtools.Time1980ToTime(SA_AZ_A.rUInt32(84)).ToLocalTime();
            }
            else
            {
                // The range A values and reset times keep their last successfully read state.
                Status_SA_AZ_A = false;
            }

            // temporärer Zählerbereich A: Phasen

            if (SWC.DoAuftrag(SA_AZ_A_Phase, out Dauer, out Bereit) == null && Bereit)
            {
                Status_SA_AZ_A_Phase = true;

                // Same 48-byte phase layout as the whole-range phase request.
                WW_Bezug_A_L1 = SA_AZ_A_Phase.rDouble(0);
                WW_Bezug_A_L2 = SA_AZ_A_Phase.rDouble(48);
                WW_Bezug_A_L3 = SA_AZ_A_Phase.rDouble(96);

                WB_IndGW_A_L1 = SA_AZ_A_Phase.rDouble(16);
                WB_IndGW_A_L2 = SA_AZ_A_Phase.rDouble(64);
                WB_IndGW_A_L3 = SA_AZ_A_Phase.rDouble(112);
            }
            else
            {
                Status_SA_AZ_A_Phase = false;
            }

            // temporärer Zählerbereich B

            if (SWC.DoAuftrag(SA_AZ_B, out Dauer, out Bereit) == null && Bereit)
            {
                Status_SA_AZ_B = true;

                // Range B mirrors range A offset for offset, including the reset times at 72 to
                // 84.
                WW_Bezug_B = SA_AZ_B.rDouble(0);
                WW_Rück_B = SA_AZ_B.rDouble(8);
                WB_IndGW_B = SA_AZ_B.rDouble(16);
                WB_CapGW_B = SA_AZ_B.rDouble(24);
                WB_Eff_B = SA_AZ_B.rDouble(32);
                WS_B = SA_AZ_B.rDouble(40);

                WS0_1_B = SA_AZ_B.rDouble(48);
                WS0_2_B = SA_AZ_B.rDouble(56);
                WS0_3_B = SA_AZ_B.rDouble(64);

                Time_Reset_AZ_B = SWTOOLS.swtools.Time1980ToTime(SA_AZ_B.rUInt32(72)).ToLocalTime();
                Time_Reset_AZS0_1_B = SWTOOLS.swtools.Time1980ToTime(SA_AZ_B.rUInt32(76)).ToLocalTime();
                Time_Reset_AZS0_2_B = SWTOOLS.swtools.Time1980ToTime(SA_AZ_B.rUInt32(80)).ToLocalTime();
                Time_Reset_AZS0_3_B = SWTOOLS.swtools.Time1980ToTime(SA_AZ_B.rUInt32(84)).ToLocalTime();
            }
            else
            {
                Status_SA_AZ_B = false;
            }

            // Range B phases, with the same layout as the other two phase replies.
            if (SWC.DoAuftrag(SA_AZ_B_Phase, out Dauer, out Bereit) == null && Bereit)
            {
                Status_SA_AZ_B_Phase = true;

                WW_Bezug_B_L1 = SA_AZ_B_Phase.rDouble(0);
                WW_Bezug_B_L2 = SA_AZ_B_Phase.rDouble(48);
                WW_Bezug_B_L3 = SA_AZ_B_Phase.rDouble(96);

                WB_IndGW_B_L1 = SA_AZ_B_Phase.rDouble(16);
                WB_IndGW_B_L2 = SA_AZ_B_Phase.rDouble(64);
                WB_IndGW_B_L3 = SA_AZ_B_Phase.rDouble(112);
            }
            else
            {
                Status_SA_AZ_B_Phase = false;
            }

            // Betriebszähler

            if (SWC.DoAuftrag(SA_Betrieb, out Dauer, out Bereit) == null && Bereit)
            {
                Status_SA_Betrieb = true;

                // The operating reply is read in 16-byte blocks for MessSpg, Versorg, S0_1, S0_2
                // and S0_3, starting at 0, 16, 32, 48 and 64. Each block holds the reset time at
                // +0, T1 at +4 and T2 at +8.
                Time_Reset_Betrieb_MessSpg = SWTOOLS.swtools.Time1980ToTime(SA_Betrieb.rUInt32(0)).ToLocalTime();
                // The raw value is read as seconds because it is multiplied by 10,000,000 ticks
                // per second (one tick is 100 ns). The L suffix widens the product to long, so
                // even 4,294,967,295 s fits. Example: 3,600 gives 36,000,000,000 ticks, which is
                // one hour.
                Betrieb_MessSpg_T1 = new TimeSpan(SA_Betrieb.rUInt32(4) * 10000000L);
                Betrieb_MessSpg_T2 = new TimeSpan(SA_Betrieb.rUInt32(8) * 10000000L);

                Time_Reset_Betrieb_Versorg = SWTOOLS.swtools.Time1980ToTime(SA_Betrieb.rUInt32(16)).ToLocalTime();
                Betrieb_Versorg_T1 = new TimeSpan(SA_Betrieb.rUInt32(20) * 10000000L);
                Betrieb_Versorg_T2 = new TimeSpan(SA_Betrieb.rUInt32(24) * 10000000L);

                Time_Reset_Betrieb_S0_1 = SWTOOLS.swtools.Time1980ToTime(SA_Betrieb.rUInt32(32)).ToLocalTime();
                Betrieb_S0_1_T1 = new TimeSpan(SA_Betrieb.rUInt32(36) * 10000000L);
                Betrieb_S0_1_T2 = new TimeSpan(SA_Betrieb.rUInt32(40) * 10000000L);

                Time_Reset_Betrieb_S0_2 = SWTOOLS.swtools.Time1980ToTime(SA_Betrieb.rUInt32(48)).ToLocalTime();
                Betrieb_S0_2_T1 = new TimeSpan(SA_Betrieb.rUInt32(52) * 10000000L);
                Betrieb_S0_2_T2 = new TimeSpan(SA_Betrieb.rUInt32(56) * 10000000L);

                Time_Reset_Betrieb_S0_3 = SWTOOLS.swtools.Time1980ToTime(SA_Betrieb.rUInt32(64)).ToLocalTime();
                Betrieb_S0_3_T1 = new TimeSpan(SA_Betrieb.rUInt32(68) * 10000000L);
                Betrieb_S0_3_T2 = new TimeSpan(SA_Betrieb.rUInt32(72) * 10000000L);
            }
            else
            {
                // The operating durations and their reset times keep their last successfully read
                // state.
                Status_SA_Betrieb = false;
            }
        }

        #region Automatisch erzeugt...

        /// <summary>
        /// Raised by every property setter through Changed, on the thread that runs Update or calls
        /// the setter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so callers can raise a notification for any name; bindings react only when the
        /// name matches a property name exactly.
        /// </summary>
        public void Changed(String propertyName)
        {
            // Skips raising when there are no subscribers.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #endregion
    }
}
