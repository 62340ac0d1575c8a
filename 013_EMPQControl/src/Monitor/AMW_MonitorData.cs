/*
 * Holds the state behind a monitor display of measured electrical values and publishes changes
 * through INotifyPropertyChanged so that bound views refresh. After the empty constructor,
 * Initialize stores the device object GR, the SWC object and the settings. It then builds one
 * SysAuftrag_Data per data job. Each job is addressed by a SysID made of GR.BK.ID, GR.ID and a
 * job-specific number, and all jobs share MODBUS_RTU_30 and a 10-second refresh rate. The private
 * fields are backing stores for voltage, current, THD, power, power factor, cos phi, temperature,
 * frequency, S0, flicker and time values, plus per-job status flags, expander states and display
 * settings. The status properties write their flag and then raise PropertyChanged through Changed.
 */
using SWCOM;
using System;
using System.Windows;
using System.Threading;
using System.ComponentModel;
using System.Xml.Serialization;
using MesswertAnzeige;

namespace EMPQ_Control.Monitor
{
    public partial class AMW_MonitorData: INotifyPropertyChanged
    {

        #region MEMBERS

        /// <summary>
        /// Device object handed in by Initialize. Its ID and its BK.ID form the first two parts of
        /// every SysID built there, so it and its BK must be non-null by the time Initialize
        /// reaches the first job.
        /// </summary>
        private Gerät_PNET GR;
        /// <summary>
        /// Stored by Initialize next to GR and Config. It stays null until then, because the
        /// constructor assigns nothing.
        /// </summary>
        private SWCOM_Base SWC;

        /// <summary>
        /// Settings object handed in by Initialize and kept as the reference given. It is null
        /// until Initialize has run.
        /// </summary>
        private EMPQ_SETTINGS Config;

        // System-Aufträge
        private SysAuftrag_Data SA_Uhrzeit;
        /// <summary>
        /// Like every SysAuftrag_Data field in this block, this is null after construction and is
        /// created only inside Initialize. Any code that touches these jobs has to run after
        /// Initialize.
        /// </summary>
        private SysAuftrag_Data SA_THDAquireMode;

        /// <summary>
        /// The effective-voltage jobs come as a set of four: current values, interval values,
        /// extreme minimum and extreme maximum. Each has a status flag of matching name in the
        /// block further down.
        /// </summary>
        private SysAuftrag_Data SA_Ueff;
        private SysAuftrag_Data SA_Ueff_Interv;
        private SysAuftrag_Data SA_Ueff_ExtremMin;
        private SysAuftrag_Data SA_Ueff_ExtremMax;

        /// <summary>
        /// Single job whose flag status_SA_UI_PEN is exposed with change notification by the
        /// Status_SA_UI_PEN property.
        /// </summary>
        private SysAuftrag_Data SA_UI_PEN;

        private SysAuftrag_Data SA_Asymetrie;

        private SysAuftrag_Data SA_Ieff;
        private SysAuftrag_Data SA_Ieff_Interv;
        private SysAuftrag_Data SA_Ieff_ExtremMin;
        private SysAuftrag_Data SA_Ieff_ExtremMax;

        private SysAuftrag_Data SA_THD_UI;
        private SysAuftrag_Data SA_THD_UI_IntervMittel;
        private SysAuftrag_Data SA_THD_UI_IntervMax;

        private SysAuftrag_Data SA_THD_U_ExtremMin;
        private SysAuftrag_Data SA_THD_U_ExtremMax;

        private SysAuftrag_Data SA_THD_I_ExtremMin;
        private SysAuftrag_Data SA_THD_I_ExtremMax;

        /// <summary>
        /// Power has four jobs: current values plus interval minimum, mean and maximum. Each has a
        /// matching status flag.
        /// </summary>
        private SysAuftrag_Data SA_Leistung;
        private SysAuftrag_Data SA_Leistung_IntervMin;
        private SysAuftrag_Data SA_Leistung_IntervMittel;
        private SysAuftrag_Data SA_Leistung_IntervMax;

        private SysAuftrag_Data SA_Flicker;

        private SysAuftrag_Data SA_Asymtrie_UI_ExtremMin;
        private SysAuftrag_Data SA_Asymtrie_UI_ExtremMax;

        /// <summary>
        /// The status flag for this job, status_SA_Leistung50Hz, is declared further down among the
        /// cos-phi fields, not in the status block.
        /// </summary>
        private SysAuftrag_Data SA_Leistung50Hz;

        private SysAuftrag_Data SA_Temperatur;
        private SysAuftrag_Data SA_Temperatur_ExtremMin;
        private SysAuftrag_Data SA_Temperatur_ExtremMax;

        private SysAuftrag_Data SA_S0_Leistung;
        private SysAuftrag_Data SA_S0_Zustand;

        /// <summary>
        /// Paired with the flag status_SA_Alarmflags declared below.
        /// </summary>
        private SysAuftrag_Data SA_Alarmflags;


        /// <summary>
        /// Names are kept as they stand. This extreme pair matches the last two flags of the status
        /// block.
        /// </summary>
        private SysAuftrag_Data SA_Leistung_Freq_Ableitstrom_ExtremMin;
        private SysAuftrag_Data SA_Leistung_Freq_Ableitstrom_ExtremMax;



        // Systemauftrag-Status: Enthalten TRUE, wenn der Systemauftrag noch aktuelle Daten geliefert hat.
        private bool status_SA_Ueff;
        /// <summary>
        /// Status flags have no initializer, so they start false. A view bound to them shows "no
        /// current data" until something sets them true.
        /// </summary>
        private bool status_SA_Ueff_Interv;
        private bool status_SA_Ueff_ExtremMin;
        private bool status_SA_Ueff_ExtremMax;

        /// <summary>
        /// Backing field of Status_SA_UI_PEN.
        /// </summary>
        private bool status_SA_UI_PEN;

        private bool status_SA_Asymetrie;

        private bool status_SA_Ieff;
        private bool status_SA_Ieff_Interv;
        private bool status_SA_Ieff_ExtremMin;
        private bool status_SA_Ieff_ExtremMax;

        /// <summary>
        /// THD flags mirror the job split above: three for the combined U/I jobs, then min/max
        /// pairs for U and for I.
        /// </summary>
        private bool status_SA_THD_UI;
        private bool status_SA_THD_UI_IntervMittel;
        private bool status_SA_THD_UI_IntervMax;

        private bool status_SA_THD_U_ExtremMin;
        private bool status_SA_THD_U_ExtremMax;

        private bool status_SA_THD_I_ExtremMin;
        private bool status_SA_THD_I_ExtremMax;

        private bool status_SA_Leistung;
        private bool status_SA_Leistung_IntervMin;
        private bool status_SA_Leistung_IntervMittel;
        private bool status_SA_Leistung_IntervMax;

        private bool status_SA_Flicker;

        private bool status_SA_Asymtrie_UI_ExtremMin;
        private bool status_SA_Asymtrie_UI_ExtremMax;

        private bool status_SA_Temperatur;
        private bool status_SA_Temperatur_ExtremMin;
        private bool status_SA_Temperatur_ExtremMax;

        private bool status_SA_Alarmflags;

        private bool status_SA_Leistung_Freq_Ableitstrom_ExtremMin;
        private bool status_SA_Leistung_Freq_Ableitstrom_ExtremMax;

        // auf- und zuklappbare Bereiche
        private bool expSpannungPhN_IsExpanded;
        /// <summary>
        /// Expander flags have no initializer and therefore start false until assigned.
        /// </summary>
        private bool expSpannungPhPh_IsExpanded;
        private bool expStrom_IsExpanded;
        private bool expTHDSpannung_IsExpanded;
        private bool expTHDStrom_IsExpanded;
        private bool expWirkleistung_IsExpanded;
        private bool expBlindleistung_IsExpanded;
        private bool expBlindleistung50Hz_IsExpanded;
        private bool expScheinleistung_IsExpanded;
        private bool expLeistungsfaktor_IsExpanded;
        private bool expFlicker_IsExpanded;
        private bool expCosPhi_IsExpanded;
        private bool expTemperatur_IsExpanded;
        private bool expS0_Leistung_IsExpanded;
        private bool expS0_Zustand_IsExpanded;

        // Einheiten
        private string einheit_THDundHarmU;
        /// <summary>
        /// Unit strings are null until assigned. A WPF text binding to null shows empty text, not
        /// an error.
        /// </summary>
        private string einheit_THDundHarmI;

        /// <summary>
        /// Every measured float starts at 0. Before the first update, a zero reading and a value
        /// not yet received look the same.
        /// </summary>
        private float u_L1_N;
        private float u_L2_N;
        private float u_L3_N;
        private float u_N_PE;

        // Asymmetrie
        private float u_Asym;

        // Min
        private float u_L1_N_Min;
        /// <summary>
        /// The Min, Mittel, Max, ExtMin and ExtMax groups repeat the same four conductors, with
        /// asymmetry added from Mittel on. There is no u_Asym_Min.
        /// </summary>
        private float u_L2_N_Min;
        private float u_L3_N_Min;
        private float u_N_PE_Min;

        // Mittelwert
        private float u_L1_N_Mittel;
        private float u_L2_N_Mittel;
        private float u_L3_N_Mittel;
        private float u_N_PE_Mittel;

        // Asymmetrie
        private float u_Asym_Mittel;

        // Max
        private float u_L1_N_Max;
        private float u_L2_N_Max;
        private float u_L3_N_Max;
        private float u_N_PE_Max;

        // Asymmetrie
        private float u_Asym_Max;

        // Extrem-Min
        private float u_L1_N_ExtMin;
        private float u_L2_N_ExtMin;
        private float u_L3_N_ExtMin;
        private float u_N_PE_ExtMin;

        // Asymmetrie
        private float u_Asym_ExtMin;

        // Extrem-Max
        private float u_L1_N_ExtMax;
        private float u_L2_N_ExtMax;
        private float u_L3_N_ExtMax;
        private float u_N_PE_ExtMax;

        // Asymmetrie
        private float u_Asym_ExtMax;

        // Zeitstempel

        private DateTime tS_U_L1_N_ExtMin;
        /// <summary>
        /// Timestamp fields default to DateTime.MinValue until an extreme value is stored in them.
        /// </summary>
        private DateTime tS_U_L2_N_ExtMin;
        private DateTime tS_U_L3_N_ExtMin;
        private DateTime tS_U_N_PE_ExtMin;

        private DateTime tS_U_Asym_ExtMin;
        /// <summary>
        /// The asymmetry timestamps sit between the ExtMin and ExtMax conductor groups as one
        /// min/max pair.
        /// </summary>
        private DateTime tS_U_Asym_ExtMax;

        private DateTime tS_U_L1_N_ExtMax;
        private DateTime tS_U_L2_N_ExtMax;
        private DateTime tS_U_L3_N_ExtMax;
        private DateTime tS_U_N_PE_ExtMax;


        // Ph-Ph:

        private float u_L1_L2;
        /// <summary>
        /// Phase-to-phase voltages cover the three conductor pairs and have no asymmetry or N-PE
        /// entry.
        /// </summary>
        private float u_L2_L3;
        private float u_L3_L1;

        // Min
        private float u_L1_L2_Min;
        private float u_L2_L3_Min;
        private float u_L3_L1_Min;

        // Mittelwert
        private float u_L1_L2_Mittel;
        private float u_L2_L3_Mittel;
        private float u_L3_L1_Mittel;

        // Max
        private float u_L1_L2_Max;
        private float u_L2_L3_Max;
        private float u_L3_L1_Max;

        // Extrem-Min
        private float u_L1_L2_ExtMin;
        private float u_L2_L3_ExtMin;
        private float u_L3_L1_ExtMin;

        // Extrem-Max
        private float u_L1_L2_ExtMax;
        private float u_L2_L3_ExtMax;
        private float u_L3_L1_ExtMax;

        // Zeitstempel
        private DateTime tS_U_L1_L2_ExtMin;
        private DateTime tS_U_L2_L3_ExtMin;
        private DateTime tS_U_L3_L1_ExtMin;

        private DateTime tS_U_L1_L2_ExtMax;
        private DateTime tS_U_L2_L3_ExtMax;
        private DateTime tS_U_L3_L1_ExtMax;


        // L1/L2/L3/N/PE/DIFF
        private float i_L1;
        /// <summary>
        /// The current block adds N, PE, difference and asymmetry to the three phases. i_Asym has
        /// no Min field, while the Mittel, Max, ExtMin and ExtMax groups include it.
        /// </summary>
        private float i_L2;
        private float i_L3;
        private float i_N;
        private float i_PE;
        private float i_Diff;
        private float i_Asym;

        // Min
        private float i_L1_Min;
        private float i_L2_Min;
        private float i_L3_Min;
        private float i_N_Min;
        private float i_PE_Min;
        private float i_Diff_Min;

        // Mittelwert
        private float i_L1_Mittel;
        private float i_L2_Mittel;
        private float i_L3_Mittel;
        private float i_N_Mittel;
        private float i_PE_Mittel;
        private float i_Diff_Mittel;
        private float i_Asym_Mittel;

        // Max
        private float i_L1_Max;
        private float i_L2_Max;
        private float i_L3_Max;
        private float i_N_Max;
        private float i_PE_Max;
        private float i_Diff_Max;
        private float i_Asym_Max;

        // Extrem-Min
        private float i_L1_ExtMin;
        private float i_L2_ExtMin;
        private float i_L3_ExtMin;
        private float i_N_ExtMin;
        private float i_PE_ExtMin;
        private float i_Diff_ExtMin;
        private float i_Asym_ExtMin;

        // Extrem-Max
        private float i_L1_ExtMax;
        private float i_L2_ExtMax;
        private float i_L3_ExtMax;
        private float i_N_ExtMax;
        private float i_PE_ExtMax;
        private float i_Diff_ExtMax;
        private float i_Asym_ExtMax;

        // Zeitstempel
        private DateTime tS_I_L1_ExtMin;
        private DateTime tS_I_L2_ExtMin;
        private DateTime tS_I_L3_ExtMin;
        private DateTime tS_I_N_ExtMin;
        private DateTime tS_I_PE_ExtMin;

        private DateTime tS_I_L1_ExtMax;
        private DateTime tS_I_L2_ExtMax;
        private DateTime tS_I_L3_ExtMax;
        private DateTime tS_I_N_ExtMax;
        private DateTime tS_I_PE_ExtMax;

        /// <summary>
        /// Asymmetry and difference timestamps follow the per-conductor ones, with one min/max pair
        /// each.
        /// </summary>
        private DateTime tS_I_Asym_ExtMin;
        private DateTime tS_I_Asym_ExtMax;

        private DateTime tS_I_Diff_ExtMin;
        private DateTime tS_I_Diff_ExtMax;


        // Spannungs-THD
        // ==========================================
        // L1/L2/L3
        private float tHD_U_L1_N;
        /// <summary>
        /// Voltage THD keeps two sets, phase-neutral and phase-phase. Every statistic below is
        /// repeated for both sets.
        /// </summary>
        private float tHD_U_L2_N;
        private float tHD_U_L3_N;

        // L1-L2/L2-L3/L3-L1
        private float tHD_U_L1_L2;
        private float tHD_U_L2_L3;
        private float tHD_U_L3_L1;


        // Mittelwert
        // -------------------------------------
        // L1/L2/L3
        private float tHD_U_L1_N_Mittel;
        private float tHD_U_L2_N_Mittel;
        private float tHD_U_L3_N_Mittel;

        // L1-L2/L2-L3/L3-L1
        private float tHD_U_L1_L2_Mittel;
        private float tHD_U_L2_L3_Mittel;
        private float tHD_U_L3_L1_Mittel;


        // Max
        // ---------------------------------------
        // L1/L2/L3
        private float tHD_U_L1_N_Max;
        private float tHD_U_L2_N_Max;
        private float tHD_U_L3_N_Max;

        // L1-L2/L2-L3/L3-L1
        private float tHD_U_L1_L2_Max;
        private float tHD_U_L2_L3_Max;
        private float tHD_U_L3_L1_Max;


        // ExtremMin
        // -----------------------------------
        // L1/L2/L3
        private float tHD_U_L1_N_ExtMin;
        private float tHD_U_L2_N_ExtMin;
        private float tHD_U_L3_N_ExtMin;

        // L1-L2/L2-L3/L3-L1
        private float tHD_U_L1_L2_ExtMin;
        private float tHD_U_L2_L3_ExtMin;
        private float tHD_U_L3_L1_ExtMin;


        // ExtremMax
        // -----------------------------------
        // L1/L2/L3
        private float tHD_U_L1_N_ExtMax;
        private float tHD_U_L2_N_ExtMax;
        private float tHD_U_L3_N_ExtMax;

        // L1-L2/L2-L3/L3-L1
        private float tHD_U_L1_L2_ExtMax;
        private float tHD_U_L2_L3_ExtMax;
        private float tHD_U_L3_L1_ExtMax;

        // Zeitstempel
        private DateTime tS_THD_U_L1_N_ExtMin;
        private DateTime tS_THD_U_L2_N_ExtMin;
        private DateTime tS_THD_U_L3_N_ExtMin;

        private DateTime tS_THD_U_L1_L2_ExtMin;
        private DateTime tS_THD_U_L2_L3_ExtMin;
        private DateTime tS_THD_U_L3_L1_ExtMin;

        private DateTime tS_THD_U_L1_N_ExtMax;
        private DateTime tS_THD_U_L2_N_ExtMax;
        private DateTime tS_THD_U_L3_N_ExtMax;

        private DateTime tS_THD_U_L1_L2_ExtMax;
        private DateTime tS_THD_U_L2_L3_ExtMax;
        private DateTime tS_THD_U_L3_L1_ExtMax;


        // Strom-THD
        // ==========================================
        // L1/L2/L3
        private float tHD_I_L1;
        /// <summary>
        /// Current THD includes N alongside the three phases. Its statistics have no separate
        /// phase-phase set.
        /// </summary>
        private float tHD_I_L2;
        private float tHD_I_L3;
        private float tHD_I_N;


        // Mittelwert
        // -------------------------------------
        // L1/L2/L3

        private float tHD_I_L1_Mittel;
        private float tHD_I_L2_Mittel;
        private float tHD_I_L3_Mittel;
        private float tHD_I_N_Mittel;



        // Max
        // ---------------------------------------
        // L1/L2/L3
        private float tHD_I_L1_Max;
        private float tHD_I_L2_Max;
        private float tHD_I_L3_Max;
        private float tHD_I_N_Max;



        // ExtremMin
        // -----------------------------------
        // L1/L2/L3

        private float tHD_I_L1_ExtMin;
        private float tHD_I_L2_ExtMin;
        private float tHD_I_L3_ExtMin;
        private float tHD_I_N_ExtMin;



        // ExtremMax
        // -----------------------------------
        // L1/L2/L3

        private float tHD_I_L1_ExtMax;
        private float tHD_I_L2_ExtMax;
        private float tHD_I_L3_ExtMax;
        private float tHD_I_N_ExtMax;

        // Zeitstempel
        private DateTime tS_THD_I_L1_ExtMin;
        private DateTime tS_THD_I_L2_ExtMin;
        private DateTime tS_THD_I_L3_ExtMin;
        private DateTime tS_THD_I_N_ExtMin;

        private DateTime tS_THD_I_L1_ExtMax;
        private DateTime tS_THD_I_L2_ExtMax;
        private DateTime tS_THD_I_L3_ExtMax;
        private DateTime tS_THD_I_N_ExtMax;




        // Wirkleistung

        // Momentanwerte L1/L2/L3/gesamt:

        private float p_L1;
        /// <summary>
        /// Active power keeps per-phase and total values for Min, Mittel and Max. Extremes and
        /// their timestamps exist only for the total.
        /// </summary>
        private float p_L2;
        private float p_L3;
        private float p_gesamt;


        // Min
        private float p_L1_Min;
        private float p_L2_Min;
        private float p_L3_Min;
        private float p_gesamt_Min;


        // Mittwelwert
        private float p_L1_Mittel;
        private float p_L2_Mittel;
        private float p_L3_Mittel;
        private float p_gesamt_Mittel;


        // Max
        private float p_L1_Max;
        private float p_L2_Max;
        private float p_L3_Max;
        private float p_gesamt_Max;


        // Extrem-Min
        private float p_gesamt_ExtMin;


        // Extrem-Max
        private float p_gesamt_ExtMax;


        // Zeitstempel
        private DateTime tS_P_gesamt_ExtMin;
        private DateTime tS_P_gesamt_ExtMax;


        // Blindleistung

        // Momentanwerte L1/L2/L3/gesamt:

        private float q_L1;
        /// <summary>
        /// Reactive power follows the same layout as active power: per-phase statistics, with
        /// extremes only for the total.
        /// </summary>
        private float q_L2;
        private float q_L3;
        private float q_gesamt;

        // Min
        private float q_L1_Min;
        private float q_L2_Min;
        private float q_L3_Min;
        private float q_gesamt_Min;


        // Mittwelwert
        private float q_L1_Mittel;
        private float q_L2_Mittel;
        private float q_L3_Mittel;
        private float q_gesamt_Mittel;


        // Max
        private float q_L1_Max;
        private float q_L2_Max;
        private float q_L3_Max;
        private float q_gesamt_Max;


        // Extrem-Min
        private float q_gesamt_ExtMin;


        // Extrem-Max
        private float q_gesamt_ExtMax;


        // Zeitstempel
        private DateTime tS_Q_gesamt_ExtMin;
        private DateTime tS_Q_gesamt_ExtMax;



        // 50Hz-Blindleistung

        // Momentanwerte L1/L2/L3/gesamt:

        private float q50_L1;
        /// <summary>
        /// 50 Hz reactive power keeps only current values, with no Min, Mittel, Max or extreme
        /// fields.
        /// </summary>
        private float q50_L2;
        private float q50_L3;
        private float q50_gesamt;



        // Scheinleistung

        // Momentanwerte L1/L2/L3/gesamt:

        private float s_L1;
        /// <summary>
        /// Apparent power repeats the active-power layout, including total-only extremes and
        /// timestamps.
        /// </summary>
        private float s_L2;
        private float s_L3;
        private float s_gesamt;

        // Min
        private float s_L1_Min;
        private float s_L2_Min;
        private float s_L3_Min;
        private float s_gesamt_Min;


        // Mittwelwert
        private float s_L1_Mittel;
        private float s_L2_Mittel;
        private float s_L3_Mittel;
        private float s_gesamt_Mittel;


        // Max
        private float s_L1_Max;
        private float s_L2_Max;
        private float s_L3_Max;
        private float s_gesamt_Max;


        // Extrem-Min
        private float s_gesamt_ExtMin;


        // Extrem-Max
        private float s_gesamt_ExtMax;


        // Zeitstempel
        private DateTime tS_S_gesamt_ExtMin;
        private DateTime tS_S_gesamt_ExtMax;



        // Leistungsfaktor

        // Momentanwerte L1/L2/L3/gesamt:

        private float lF_L1;
        /// <summary>
        /// Power factor has no extreme-value or timestamp fields. Only cos phi keeps extremes, and
        /// only for its total.
        /// </summary>
        private float lF_L2;
        private float lF_L3;
        private float lF_gesamt;


        // Min
        private float lF_L1_Min;
        private float lF_L2_Min;
        private float lF_L3_Min;
        private float lF_gesamt_Min;


        // Mittwelwert
        private float lF_L1_Mittel;
        private float lF_L2_Mittel;
        private float lF_L3_Mittel;
        private float lF_gesamt_Mittel;


        // Max
        private float lF_L1_Max;
        private float lF_L2_Max;
        private float lF_L3_Max;
        private float lF_gesamt_Max;



        // Cos-Phi

        // Momentanwerte L1/L2/L3/gesamt:

        private float cosPhi_L1;
        /// <summary>
        /// Cos-phi fields mirror power factor: L1, L2, L3 and total for current values, Min, Mittel
        /// and Max.
        /// </summary>
        private float cosPhi_L2;
        private float cosPhi_L3;
        private float cosPhi_gesamt;


        // Min
        private float cosPhi_L1_Min;
        private float cosPhi_L2_Min;
        private float cosPhi_L3_Min;
        private float cosPhi_gesamt_Min;


        // Mittwelwert
        private float cosPhi_L1_Mittel;
        private float cosPhi_L2_Mittel;
        private float cosPhi_L3_Mittel;
        private float cosPhi_gesamt_Mittel;


        // Max
        private float cosPhi_L1_Max;
        private float cosPhi_L2_Max;
        private float cosPhi_L3_Max;
        private float cosPhi_gesamt_Max;




        private bool status_SA_Leistung50Hz;


        // Extrem-Min
        private float cosPhiGes_ExtMin;


        // Extrem-Max
        private float cosPhiGes_ExtMax;


        // Zeitstempel
        private DateTime tS_CosPhiGes_ExtMin;
        /// <summary>
        /// Timestamps for cosPhiGes_ExtMin and cosPhiGes_ExtMax, which are DateTime.MinValue until
        /// set.
        /// </summary>
        private DateTime tS_CosPhiGes_ExtMax;

        // Temperatur
        private byte status_TemperaturEingang;
        /// <summary>
        /// status_TemperaturEingang is a byte, not a bool, so it holds a value from 0 to 255 unlike
        /// the job flags. temperatur_Name starts null.
        /// </summary>
        private string temperatur_Name;

        // Momentanwerte 
        private float temperatur;

        // Min
        private float temperatur_Min;



        // Mittelwert
        private float temperatur_Mittel;

        // Max
        private float temperatur_Max;


        // Extrem-Min
        private float temperatur_ExtMin;


        // Extrem-Max
        private float temperatur_ExtMax;


        // Zeitstempel
        private DateTime tS_Temperatur_ExtMin;
        /// <summary>
        /// Temperature keeps the full set of current, Min, Mittel, Max and extremes with both
        /// timestamps, all for a single value.
        /// </summary>
        private DateTime tS_Temperatur_ExtMax;

        // Frequenz

        // Momentanwert
        private float frequenz;

        // Min
        private float frequenz_Min;


        // Mittelwert
        private float frequenz_Mittel;

        // Max
        private float frequenz_Max;


        // Extrem-Min
        private float frequenz_ExtMin;


        // Extrem-Max
        private float frequenz_ExtMax;


        // Zeitstempel
        private DateTime tS_Frequenz_ExtMin;
        /// <summary>
        /// Frequency has the same single-value layout as temperature, with extremes and two
        /// timestamps.
        /// </summary>
        private DateTime tS_Frequenz_ExtMax;


        // S0-Leistung

        private bool status_SA_S0_Leistung;

        // Momentanwerte E1/E2/E3:

        private float s0_Leistung_E1;
        /// <summary>
        /// S0 power keeps current and mean values for three inputs, E1 to E3, without Min, Max or
        /// extremes.
        /// </summary>
        private float s0_Leistung_E2;
        private float s0_Leistung_E3;

        private float s0_Leistung_E1_Mittel;
        private float s0_Leistung_E2_Mittel;
        private float s0_Leistung_E3_Mittel;

        /// <summary>
        /// Display names and unit strings for the three S0 inputs are null until assigned.
        /// </summary>
        private string s0_Leistung_E1_Name;
        private string s0_Leistung_E2_Name;
        private string s0_Leistung_E3_Name;

        private string s0_Leistung_E1_Einheit;
        private string s0_Leistung_E2_Einheit;
        private string s0_Leistung_E3_Einheit;


        // S0-Zustand

        private bool status_SA_S0_Zustand;

        /// <summary>
        /// System.Windows.Visibility defaults to Visible, its zero value. These counters and
        /// s0_CountersVisible therefore count as visible until Hidden or Collapsed is assigned.
        /// </summary>
        private Visibility s0_E1_CounterVisible;
        private Visibility s0_E2_CounterVisible;
        private Visibility s0_E3_CounterVisible;

        private Visibility s0_CountersVisible;


        /// <summary>
        /// One display-mode field each for inputs E1 to E3, outputs A1 and A2 and the alarm relay.
        /// The str_ fields further down hold matching text.
        /// </summary>
        private ValueDisplayMode s0_Zustand_E1;
        private ValueDisplayMode s0_Zustand_E2;
        private ValueDisplayMode s0_Zustand_E3;
        private ValueDisplayMode s0_Zustand_A1;
        private ValueDisplayMode s0_Zustand_A2;
        private ValueDisplayMode s0_Zustand_AlarmRel;

        /// <summary>
        /// Separate display-mode fields for the time-server and temperature-sensor error
        /// indicators.
        /// </summary>
        private ValueDisplayMode fehler_Zeitserver;

        private ValueDisplayMode fehler_Temperaturfühler;

        /// <summary>
        /// Defaults to Visible like the other Visibility fields.
        /// </summary>
        private Visibility visibility_Temperaturanzeige;

        /// <summary>
        /// Text forms of the six S0 states, null until assigned.
        /// </summary>
        private string str_S0_Zustand_E1;
        private string str_S0_Zustand_E2;
        private string str_S0_Zustand_E3;
        private string str_S0_Zustand_A1;
        private string str_S0_Zustand_A2;
        private string str_S0_Zustand_AlarmRel;

        /// <summary>
        /// Names exist for E1 to E3 and A1 to A2, but there is none for the alarm relay.
        /// </summary>
        private string s0_Zustand_E1_Name;
        private string s0_Zustand_E2_Name;
        private string s0_Zustand_E3_Name;
        private string s0_Zustand_A1_Name;
        private string s0_Zustand_A2_Name;



        // Flicker:
        private float kz_Flicker_L1;
        /// <summary>
        /// Flicker keeps a kz and an lz value for each of the three phases, six floats with no
        /// statistics.
        /// </summary>
        private float kz_Flicker_L2;
        private float kz_Flicker_L3;
        private float lz_Flicker_L1;
        private float lz_Flicker_L2;
        private float lz_Flicker_L3;

        // Zeitstempel für Reset der Extremwerte
        private DateTime tS_ExtremwertReset;

        // Aktuelle Uhrzeit
        private DateTime jetzt;       // Systemzeit

        // EMPQ-Zeit
        private DateTime eMPQ_Zeit;

        /// <summary>
        /// Flag for the device-time value eMPQ_Zeit, kept apart from the job flags above.
        /// </summary>
        private bool status_SA_EMPQ_Zeit;

        /// <summary>
        /// Display mode for the time error. tooltip_TimeError holds its accompanying text and is
        /// null until set.
        /// </summary>
        private ValueDisplayMode st_TimeError;

        private string tooltip_TimeError;



        // Berechnungs-Variablen (Überlösung):
        private string labelTHD_U;
        /// <summary>
        /// Label strings for the THD and U/I display areas, null until assigned.
        /// </summary>
        private string labelTHD_I;
        private string labelUx;
        private string labelIx;

        /// <summary>
        /// Full-scale values are doubles, while the readings are floats. All of them are 0 until
        /// assigned.
        /// </summary>
        private double i_ph_Vollausschlag;
        private double i_n_Vollausschlag;
        private double i_pe_Vollausschlag;

        private double u_ph_Vollausschlag;
        private double u_Lx_Vollausschlag;

        /// <summary>
        /// The digit counts are the only fields here with explicit initializers. Each starts at 4
        /// until changed.
        /// </summary>
        private int digits_Strom_PH = 4;
        private int digits_Strom_N = 4;
        private int digits_Strom_PE = 4;

        private int digits_Spannung_PH = 4;
        private int digits_Spannung_NPE = 4;

        private int digits_Leistung = 4;

        /// <summary>
        /// Interval duration kept as text, null until assigned.
        /// </summary>
        private string intervalldauer;

        #endregion MEMBERS


        #region CONSTRUCTORS

        /// <summary>
        /// Assigns nothing. References stay null, numbers 0, flags false and timestamps
        /// DateTime.MinValue. Initialize has to follow before any job is used.
        /// </summary>
        public AMW_MonitorData()
        {

        }

        /// <summary>
        /// Raised by Changed with the public property name. WPF bindings subscribe to it to refresh
        /// their targets.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each notifying setter passes a literal name here. Renaming a property without changing
        /// its string stops its bindings from updating.
        /// </summary>
        private void Changed(string Name)
        {
            // The null-conditional call does nothing when no handler is attached, so setting
            // properties before any view subscribes does not throw.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Name));
        }

        #endregion CONSTRUCTORS


        #region INITIALIZERS

        /// <summary>
        /// Call once after construction. If GR or GR.BK is null, the first SysID construction
        /// throws after GR, SWC and Config are already assigned. A second call replaces every job
        /// field with a new object.
        /// </summary>
        public void Initialize(Gerät_PNET GR, SWCOM_Base SWC, EMPQ_SETTINGS Config)
        {
            // Zuweisung der zu verwendenden Objekte
            this.GR = GR;
            // Stored as given, with no null check.
            this.SWC = SWC;
            // Stored as given, with no null check.
            this.Config = Config;

            // Aktualisierungsrate für Systemaufträge einstellen

            // Standardwert: alle 10 Sekunden
            TimeSpan refreshRate = new TimeSpan(0, 0, 10);

            // System-Aufträge initialisieren
            SA_Uhrzeit = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 450), AuftragsTyp.MODBUS_RTU_30,
                                             refreshRate);

            // refreshRate is TimeSpan(0, 0, 10), that is 0 h, 0 min and 10 s. Every job receives
            // this same value, so changing it changes the period of all of them.
            SA_THDAquireMode = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 755), AuftragsTyp.MODBUS_RTU_30,
                                                   refreshRate);

            // From here on, each job differs only in the third SysID argument. GR.BK.ID and GR.ID
            // are read again for every call, and all jobs use MODBUS_RTU_30.
            SA_Ueff = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50050), AuftragsTyp.MODBUS_RTU_30,
                                          refreshRate);
            SA_Ueff_Interv = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50051), AuftragsTyp.MODBUS_RTU_30,
                                                 refreshRate);
            SA_Ueff_ExtremMin = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50052), AuftragsTyp.MODBUS_RTU_30,
                                                    refreshRate);
            SA_Ueff_ExtremMax = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50053), AuftragsTyp.MODBUS_RTU_30,
                                                    refreshRate);

            // Single job without interval or extreme variants, unlike the Ueff group above it.
            SA_UI_PEN = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50054), AuftragsTyp.MODBUS_RTU_30,
                                            refreshRate);

            SA_Asymetrie = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50055), AuftragsTyp.MODBUS_RTU_30,
                                               refreshRate);

            // The current jobs repeat the four-job pattern of the voltage jobs in the same order.
            SA_Ieff = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50056), AuftragsTyp.MODBUS_RTU_30,
                                          refreshRate);
            SA_Ieff_Interv = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50057), AuftragsTyp.MODBUS_RTU_30,
                                                 refreshRate);
            SA_Ieff_ExtremMin = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50058), AuftragsTyp.MODBUS_RTU_30,
                                                    refreshRate);
            SA_Ieff_ExtremMax = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50059), AuftragsTyp.MODBUS_RTU_30,
                                                    refreshRate);

            SA_THD_UI = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50060), AuftragsTyp.MODBUS_RTU_30,
                                            refreshRate);
            SA_THD_UI_IntervMittel = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50061), AuftragsTyp.MODBUS_RTU_30,
                                                         refreshRate);
            SA_THD_UI_IntervMax = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50062), AuftragsTyp.MODBUS_RTU_30,
                                                      refreshRate);

            SA_THD_U_ExtremMin = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50063), AuftragsTyp.MODBUS_RTU_30,
                                                     refreshRate);
            SA_THD_U_ExtremMax = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50064), AuftragsTyp.MODBUS_RTU_30,
                                                     refreshRate);

            SA_THD_I_ExtremMin = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50065), AuftragsTyp.MODBUS_RTU_30,
                                                     refreshRate);
            SA_THD_I_ExtremMax = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50066), AuftragsTyp.MODBUS_RTU_30,
                                                     refreshRate);

            // Four power jobs, following the order current values, interval min, interval mean,
            // interval max.
            SA_Leistung = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50067), AuftragsTyp.MODBUS_RTU_30,
                                              refreshRate);
            SA_Leistung_IntervMin = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50068), AuftragsTyp.MODBUS_RTU_30,
                                                        refreshRate);
            SA_Leistung_IntervMittel = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50069), AuftragsTyp.MODBUS_RTU_30,
                                                           refreshRate);
            SA_Leistung_IntervMax = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50070), AuftragsTyp.MODBUS_RTU_30,
                                                        refreshRate);

            SA_Flicker = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50071), AuftragsTyp.MODBUS_RTU_30,
                                             refreshRate);

            SA_Asymtrie_UI_ExtremMin = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50072), AuftragsTyp.MODBUS_RTU_30,
                                                           refreshRate);
            SA_Asymtrie_UI_ExtremMax = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50073), AuftragsTyp.MODBUS_RTU_30,
                                                           refreshRate);

            // Created after the asymmetry extremes. Its flag lives among the cos-phi fields.
            SA_Leistung50Hz = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50079), AuftragsTyp.MODBUS_RTU_30,
                                                  refreshRate);

            SA_Temperatur = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50080), AuftragsTyp.MODBUS_RTU_30,
                                                refreshRate);
            // The temperature extremes wrap their arguments differently but receive the same
            // arguments as the other jobs.
            SA_Temperatur_ExtremMin = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50081),
                                                          AuftragsTyp.MODBUS_RTU_30, refreshRate);
            SA_Temperatur_ExtremMax = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50082),
                                                          AuftragsTyp.MODBUS_RTU_30, refreshRate);

            SA_S0_Leistung = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50083), AuftragsTyp.MODBUS_RTU_30,
                                                 refreshRate);

            // Separate job for S0 states, next to the S0 power job above.
            SA_S0_Zustand = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50084), AuftragsTyp.MODBUS_RTU_30,
                                                refreshRate);


            SA_Alarmflags = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50085), AuftragsTyp.MODBUS_RTU_30,
                                                refreshRate);

            

            // The last two jobs take the same argument set as every other job.
            SA_Leistung_Freq_Ableitstrom_ExtremMin = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50087),
                                                                         AuftragsTyp.MODBUS_RTU_30, refreshRate);
            SA_Leistung_Freq_Ableitstrom_ExtremMax = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50088),
                                                                         AuftragsTyp.MODBUS_RTU_30, refreshRate);

        }

        #endregion INITIALIZERS


        #region PROPERTIES

        /// <summary>
        /// Plain auto-property. Unlike the status properties, its setter does not call Changed, so
        /// bound views are not told of new values.
        /// </summary>
        public bool dum
        {
            get;
            set;
        }
        /// <summary>
        /// Dieser Wert ist TRUE, wenn der Systemauftrag noch aktuelle Daten geliefert hat.
        /// </summary>
        public bool Status_SA_Ueff
        {
            get
            {
                return this.status_SA_Ueff;
            }
            set
            {
                // The setter stores and notifies without comparing, so every assignment, even of
                // an unchanged value, raises one PropertyChanged event.
                this.status_SA_Ueff = value;
                // The string must equal the property name exactly for WPF bindings to match the
                // event.
                this.Changed("Status_SA_Ueff");
            }
        }

        /// <summary>
        /// Same store-then-notify pattern, for the interval-value job flag.
        /// </summary>
        public bool Status_SA_Ueff_Interv
        {
            get
            {
                return this.status_SA_Ueff_Interv;
            }
            set
            {
                this.status_SA_Ueff_Interv = value;
                this.Changed("Status_SA_Ueff_Interv");
            }
        }

        /// <summary>
        /// Same pattern, for the extreme-minimum voltage job flag.
        /// </summary>
        public bool Status_SA_Ueff_ExtremMin
        {
            get
            {
                return this.status_SA_Ueff_ExtremMin;
            }
            set
            {
                this.status_SA_Ueff_ExtremMin = value;
                this.Changed("Status_SA_Ueff_ExtremMin");
            }
        }
        /// <summary>
        /// Same pattern, for the extreme-maximum voltage job flag.
        /// </summary>
        public bool Status_SA_Ueff_ExtremMax
        {
            get
            {
                return this.status_SA_Ueff_ExtremMax;
            }
            set
            {
                this.status_SA_Ueff_ExtremMax = value;
                this.Changed("Status_SA_Ueff_ExtremMax");
            }
        }
        /// <summary>
        /// Exposes status_SA_UI_PEN with the same unconditional notification.
        /// </summary>
        public bool Status_SA_UI_PEN
        {
            get
            {
                return this.status_SA_UI_PEN;
            }
            set
            {
                this.status_SA_UI_PEN = value;
                // The literal must match the property name for bindings to refresh.
                this.Changed("Status_SA_UI_PEN");
            }
        }
        #endregion PROPERTIES

    }
}
