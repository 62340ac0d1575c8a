/*
 * Holds the display state of a monitor view: measured values, statistics, names, units, status
 * flags, visibilities and number formats, each as a public property whose setter stores the value
 * in its backing field and then calls Changed with the property's own name. Nothing in this part
 * of the class computes a value from another; callers set every property on its own, and any order
 * between related values, such as an extreme value and its timestamp, is up to them. Three private
 * helpers map a double to a negative digit count by fixed thresholds.
 */
using System;
using MesswertAnzeige;
using System.Windows;
using System.ComponentModel;
using DiagrammController;

namespace EMPQ_Control.Monitor
{
    public partial class AMW_MonitorData : INotifyPropertyChanged
    {
        /// <summary>
        /// Per-phase and total values share one pattern: the setter has no equality check and no
        /// range check, so every assignment calls Changed, even with an unchanged value, and any
        /// float, NaN included, is stored as given.
        /// </summary>
        public float CosPhi_L1
        {
            get { return cosPhi_L1; }
            // The string passed to Changed repeats the property name by hand. The compiler does
            // not check it, so keep it identical when renaming a property.
            set { cosPhi_L1 = value; Changed("CosPhi_L1"); }
        }

        public float CosPhi_L2
        {
            get { return cosPhi_L2; }
            set { cosPhi_L2 = value; Changed("CosPhi_L2"); }
        }

        public float CosPhi_L3
        {
            get { return cosPhi_L3; }
            set { cosPhi_L3 = value; Changed("CosPhi_L3"); }
        }

        public float CosPhi_gesamt
        {
            get { return cosPhi_gesamt; }
            set { cosPhi_gesamt = value; Changed("CosPhi_gesamt"); }
        }

        /// <summary>
        /// Min, Mittel and Max are three separate properties, each set on its own. Nothing here
        /// keeps Min &lt;= Mittel &lt;= Max, so a caller that updates them one at a time can
        /// briefly expose an inconsistent set.
        /// </summary>
        public float CosPhi_L1_Min
        {
            get { return cosPhi_L1_Min; }
            set { cosPhi_L1_Min = value; Changed("CosPhi_L1_Min"); }
        }

        public float CosPhi_L2_Min
        {
            get { return cosPhi_L2_Min; }
            set { cosPhi_L2_Min = value; Changed("CosPhi_L2_Min"); }
        }

        public float CosPhi_L3_Min
        {
            get { return cosPhi_L3_Min; }
            set { cosPhi_L3_Min = value; Changed("CosPhi_L3_Min"); }
        }

        public float CosPhi_gesamt_Min
        {
            get { return cosPhi_gesamt_Min; }
            set { cosPhi_gesamt_Min = value; Changed("CosPhi_gesamt_Min"); }
        }

        public float CosPhi_L1_Mittel
        {
            get { return cosPhi_L1_Mittel; }
            set { cosPhi_L1_Mittel = value; Changed("CosPhi_L1_Mittel"); }
        }

        public float CosPhi_L2_Mittel
        {
            get { return cosPhi_L2_Mittel; }
            set { cosPhi_L2_Mittel = value; Changed("CosPhi_L2_Mittel"); }
        }

        public float CosPhi_L3_Mittel
        {
            get { return cosPhi_L3_Mittel; }
            set { cosPhi_L3_Mittel = value; Changed("CosPhi_L3_Mittel"); }
        }

        public float CosPhi_gesamt_Mittel
        {
            get { return cosPhi_gesamt_Mittel; }
            set { cosPhi_gesamt_Mittel = value; Changed("CosPhi_gesamt_Mittel"); }
        }

        public float CosPhi_L1_Max
        {
            get { return cosPhi_L1_Max; }
            set { cosPhi_L1_Max = value; Changed("CosPhi_L1_Max"); }
        }

        public float CosPhi_L2_Max
        {
            get { return cosPhi_L2_Max; }
            set { cosPhi_L2_Max = value; Changed("CosPhi_L2_Max"); }
        }

        public float CosPhi_L3_Max
        {
            get { return cosPhi_L3_Max; }
            set { cosPhi_L3_Max = value; Changed("CosPhi_L3_Max"); }
        }

        public float CosPhi_gesamt_Max
        {
            get { return cosPhi_gesamt_Max; }
            set { cosPhi_gesamt_Max = value; Changed("CosPhi_gesamt_Max"); }
        }

        /// <summary>
        /// Status flag stored as given. Assigning the same bool again still calls Changed.
        /// </summary>
        public bool Status_SA_Leistung50Hz
        {
            get { return status_SA_Leistung50Hz; }
            set { status_SA_Leistung50Hz = value; Changed("Status_SA_Leistung50Hz"); }
        }

        /// <summary>
        /// Each extreme value has a separate DateTime property. Setting the value and its timestamp
        /// takes two calls and raises two Changed calls, so a listener can observe a new value with
        /// the old timestamp until the second setter runs.
        /// </summary>
        public float CosPhiGes_ExtMin
        {
            get { return cosPhiGes_ExtMin; }
            set { cosPhiGes_ExtMin = value; Changed("CosPhiGes_ExtMin"); }
        }

        public float CosPhiGes_ExtMax
        {
            get { return cosPhiGes_ExtMax; }
            set { cosPhiGes_ExtMax = value; Changed("CosPhiGes_ExtMax"); }
        }

        public DateTime TS_CosPhiGes_ExtMin
        {
            get { return tS_CosPhiGes_ExtMin; }
            set { tS_CosPhiGes_ExtMin = value; Changed("TS_CosPhiGes_ExtMin"); }
        }
        
        public DateTime TS_CosPhiGes_ExtMax
        {
            get { return tS_CosPhiGes_ExtMax; }
            set { tS_CosPhiGes_ExtMax = value; Changed("TS_CosPhiGes_ExtMax"); }
        }

        /// <summary>
        /// Status is a plain Byte stored without validation, so any value from 0 to 255 is
        /// accepted.
        /// </summary>
        public Byte Status_TemperaturEingang
        {
            get { return status_TemperaturEingang; }
            set { status_TemperaturEingang = value; Changed("Status_TemperaturEingang"); }
        }

        /// <summary>
        /// The name is stored as given; null and empty strings pass through unchanged to Changed.
        /// </summary>
        public string Temperatur_Name
        {
            get { return temperatur_Name; }
            set { temperatur_Name = value; Changed("Temperatur_Name"); }
        }
        
        /// <summary>
        /// Current temperature plus its statistics follow the same store-then-notify pattern as the
        /// cos phi group, with no ordering enforced between Min, Mittel and Max.
        /// </summary>
        public float Temperatur
        {
            get { return temperatur; }
            set { temperatur = value; Changed("Temperatur"); }
        }

        public float Temperatur_Min
        {
            get { return temperatur_Min; }
            set { temperatur_Min = value; Changed("Temperatur_Min"); }
        }

        public float Temperatur_Mittel
        {
            get { return temperatur_Mittel; }
            set { temperatur_Mittel = value; Changed("Temperatur_Mittel"); }
        }

        public float Temperatur_Max
        {
            get { return temperatur_Max; }
            set { temperatur_Max = value; Changed("Temperatur_Max"); }
        }

        /// <summary>
        /// The temperature extremes pair with TS_Temperatur_ExtMin and TS_Temperatur_ExtMax below,
        /// set by separate calls in the same way as the cos phi extremes.
        /// </summary>
        public float Temperatur_ExtMin
        {
            get { return temperatur_ExtMin; }
            set { temperatur_ExtMin = value; Changed("Temperatur_ExtMin"); }
        }

        public float Temperatur_ExtMax
        {
            get { return temperatur_ExtMax; }
            set { temperatur_ExtMax = value; Changed("Temperatur_ExtMax"); }
        }

        public DateTime TS_Temperatur_ExtMin
        {
            get { return tS_Temperatur_ExtMin; }
            set { tS_Temperatur_ExtMin = value; Changed("TS_Temperatur_ExtMin"); }
        }
      
        public DateTime TS_Temperatur_ExtMax
        {
            get { return tS_Temperatur_ExtMax; }
            set { tS_Temperatur_ExtMax = value; Changed("TS_Temperatur_ExtMax"); }
        }

        /// <summary>
        /// Frequency value and statistics, with the same rules as the other measurement groups:
        /// float, no clamping, Changed on every assignment.
        /// </summary>
        public float Frequenz
        {
            get { return frequenz; }
            set { frequenz = value; Changed("Frequenz"); }
        }

        public float Frequenz_Min
        {
            get { return frequenz_Min; }
            set { frequenz_Min = value; Changed("Frequenz_Min"); }
        }

        public float Frequenz_Mittel
        {
            get { return frequenz_Mittel; }
            set { frequenz_Mittel = value; Changed("Frequenz_Mittel"); }
        }

        public float Frequenz_Max
        {
            get { return frequenz_Max; }
            set { frequenz_Max = value; Changed("Frequenz_Max"); }
        }

        /// <summary>
        /// The frequency extremes have matching timestamp properties. Update each value together
        /// with its timestamp so that a listener does not see them mismatched for long.
        /// </summary>
        public float Frequenz_ExtMin
        {
            get { return frequenz_ExtMin; }
            set { frequenz_ExtMin = value; Changed("Frequenz_ExtMin"); }
        }

        public float Frequenz_ExtMax
        {
            get { return frequenz_ExtMax; }
            set { frequenz_ExtMax = value; Changed("Frequenz_ExtMax"); }
        }

        public DateTime TS_Frequenz_ExtMin
        {
            get { return tS_Frequenz_ExtMin; }
            set { tS_Frequenz_ExtMin = value; Changed("TS_Frequenz_ExtMin"); }
        }

        public DateTime TS_Frequenz_ExtMax
        {
            get { return tS_Frequenz_ExtMax; }
            set { tS_Frequenz_ExtMax = value; Changed("TS_Frequenz_ExtMax"); }
        }

        /// <summary>
        /// These two flags are independent of each other and of the S0 values below; setting one
        /// does not touch the other.
        /// </summary>
        public bool Status_SA_S0_Leistung
        {
            get { return status_SA_S0_Leistung; }
            set { status_SA_S0_Leistung = value; Changed("Status_SA_S0_Leistung"); }
        }

        public bool Status_SA_S0_Zustand
        {
            get { return status_SA_S0_Zustand; }
            set { status_SA_S0_Zustand = value; Changed("Status_SA_S0_Zustand"); }
        }

        /// <summary>
        /// Three S0 values, one each for E1, E2 and E3, each stored as a float without conversion.
        /// Units and names come from the separate Einheit and Name properties.
        /// </summary>
        public float S0_Leistung_E1
        {
            get { return s0_Leistung_E1; }
            set { s0_Leistung_E1 = value; Changed("S0_Leistung_E1"); }
        }

        public float S0_Leistung_E2
        {
            get { return s0_Leistung_E2; }
            set { s0_Leistung_E2 = value; Changed("S0_Leistung_E2"); }
        }

        public float S0_Leistung_E3
        {
            get { return s0_Leistung_E3; }
            set { s0_Leistung_E3 = value; Changed("S0_Leistung_E3"); }
        }

        /// <summary>
        /// Averages for the three S0 inputs are set separately from the current values and are not
        /// recomputed here.
        /// </summary>
        public float S0_Leistung_E1_Mittel
        {
            get { return s0_Leistung_E1_Mittel; }
            set { s0_Leistung_E1_Mittel = value; Changed("S0_Leistung_E1_Mittel"); }
        }

        public float S0_Leistung_E2_Mittel
        {
            get { return s0_Leistung_E2_Mittel; }
            set { s0_Leistung_E2_Mittel = value; Changed("S0_Leistung_E2_Mittel"); }
        }

        public float S0_Leistung_E3_Mittel
        {
            get { return s0_Leistung_E3_Mittel; }
            set { s0_Leistung_E3_Mittel = value; Changed("S0_Leistung_E3_Mittel"); }
        }

        /// <summary>
        /// Name strings for the three S0 inputs. Null is accepted and forwarded like any other
        /// value.
        /// </summary>
        public string S0_Leistung_E1_Name
        {
            get { return s0_Leistung_E1_Name; }
            set { s0_Leistung_E1_Name = value; Changed("S0_Leistung_E1_Name"); }
        }


        public string S0_Leistung_E2_Name
        {
            get { return s0_Leistung_E2_Name; }
            set { s0_Leistung_E2_Name = value; Changed("S0_Leistung_E2_Name"); }
        }
        
        public string S0_Leistung_E3_Name
        {
            get { return s0_Leistung_E3_Name; }
            set { s0_Leistung_E3_Name = value; Changed("S0_Leistung_E3_Name"); }
        }

        /// <summary>
        /// Unit strings for the three S0 inputs, kept apart from the numeric values. Changing a
        /// unit does not rescale the stored value.
        /// </summary>
        public string S0_Leistung_E1_Einheit
        {
            get { return s0_Leistung_E1_Einheit; }
            set { s0_Leistung_E1_Einheit = value; Changed("S0_Leistung_E1_Einheit"); }
        }


        public string S0_Leistung_E2_Einheit
        {
            get { return s0_Leistung_E2_Einheit; }
            set { s0_Leistung_E2_Einheit = value; Changed("S0_Leistung_E2_Einheit"); }
        }

        public string S0_Leistung_E3_Einheit
        {
            get { return s0_Leistung_E3_Einheit; }
            set { s0_Leistung_E3_Einheit = value; Changed("S0_Leistung_E3_Einheit"); }
        }

        /// <summary>
        /// Per-counter WPF Visibility (Visible, Hidden or Collapsed). Hidden keeps layout space and
        /// Collapsed does not, which matters for how the view rearranges.
        /// </summary>
        public Visibility S0_E1_CounterVisible
        {
            get { return s0_E1_CounterVisible; }
            set { s0_E1_CounterVisible = value; Changed("S0_E1_CounterVisible");}
        }

        public Visibility S0_E2_CounterVisible
        {
            get { return s0_E2_CounterVisible; }
            set { s0_E2_CounterVisible = value; Changed("S0_E2_CounterVisible"); }
        }

        public Visibility S0_E3_CounterVisible
        {
            get { return s0_E3_CounterVisible; }
            set { s0_E3_CounterVisible = value; Changed("S0_E3_CounterVisible"); }
        }

        /// <summary>
        /// Overall counter visibility is its own property and is not derived from the three
        /// per-counter visibilities, so callers must keep them consistent themselves.
        /// </summary>
        public Visibility S0_CountersVisible
        {
            get { return s0_CountersVisible; }
            set { s0_CountersVisible = value; Changed("S0_CountersVisible"); }
        }

        /// <summary>
        /// Switching states for the inputs E1 to E3, the outputs A1 and A2 and the alarm relay,
        /// each held as a ValueDisplayMode and set independently.
        /// </summary>
        public ValueDisplayMode S0_Zustand_E1
        {
            get { return s0_Zustand_E1; }
            set { s0_Zustand_E1 = value; Changed("S0_Zustand_E1"); }
        }

        public ValueDisplayMode S0_Zustand_E2
        {
            get { return s0_Zustand_E2; }
            set { s0_Zustand_E2 = value; Changed("S0_Zustand_E2"); }
        }

        public ValueDisplayMode S0_Zustand_E3
        {
            get { return s0_Zustand_E3; }
            set { s0_Zustand_E3 = value; Changed("S0_Zustand_E3"); }
        }

        public ValueDisplayMode S0_Zustand_A1
        {
            get { return s0_Zustand_A1; }
            set { s0_Zustand_A1 = value; Changed("S0_Zustand_A1"); }
        }

        public ValueDisplayMode S0_Zustand_A2
        {
            get { return s0_Zustand_A2; }
            set { s0_Zustand_A2 = value; Changed("S0_Zustand_A2"); }
        }

        public ValueDisplayMode S0_Zustand_AlarmRel
        {
            get { return s0_Zustand_AlarmRel; }
            set { s0_Zustand_AlarmRel = value; Changed("S0_Zustand_AlarmRel"); }
        }

        /// <summary>
        /// Error indications use the same ValueDisplayMode type as the switching states and the
        /// same store-then-notify setter.
        /// </summary>
        public ValueDisplayMode Fehler_Zeitserver
        {
            get { return fehler_Zeitserver; }
            set { fehler_Zeitserver = value; Changed("Fehler_Zeitserver"); }
        }

        /// <summary>
        /// The property name contains an umlaut, and the string passed to Changed must contain the
        /// same character for name-based matching to succeed.
        /// </summary>
        public ValueDisplayMode Fehler_Temperaturfühler
        {
            get { return fehler_Temperaturfühler; }
            set { fehler_Temperaturfühler = value; Changed("Fehler_Temperaturfühler"); }
        }

        /// <summary>
        /// Visibility of the temperature display, independent of Status_TemperaturEingang and
        /// Fehler_Temperaturfühler. Nothing here links them.
        /// </summary>
        public Visibility Visibility_Temperaturanzeige
        {
            get { return visibility_Temperaturanzeige; }
            set { visibility_Temperaturanzeige = value; Changed("Visibility_Temperaturanzeige"); }
        }

        /// <summary>
        /// Text forms of the switching states. They are separate from the ValueDisplayMode
        /// properties above, so both must be set for a state change to show consistently.
        /// </summary>
        public string Str_S0_Zustand_E1
        {
            get { return str_S0_Zustand_E1; }
            set { str_S0_Zustand_E1 = value; Changed("Str_S0_Zustand_E1"); }
        }

        public string Str_S0_Zustand_E2
        {
            get { return str_S0_Zustand_E2; }
            set { str_S0_Zustand_E2 = value; Changed("Str_S0_Zustand_E2"); }
        }

        public string Str_S0_Zustand_E3
        {
            get { return str_S0_Zustand_E3; }
            set { str_S0_Zustand_E3 = value; Changed("Str_S0_Zustand_E3"); }
        }

        public string Str_S0_Zustand_A1
        {
            get { return str_S0_Zustand_A1; }
            set { str_S0_Zustand_A1 = value; Changed("Str_S0_Zustand_A1"); }
        }

        public string Str_S0_Zustand_A2
        {
            get { return str_S0_Zustand_A2; }
            set { str_S0_Zustand_A2 = value; Changed("Str_S0_Zustand_A2"); }
        }

        public string Str_S0_Zustand_AlarmRel
        {
            get { return str_S0_Zustand_AlarmRel; }
            set { str_S0_Zustand_AlarmRel = value; Changed("Str_S0_Zustand_AlarmRel"); }
        }

        /// <summary>
        /// Display names for the switching channels, stored as given.
        /// </summary>
        public string S0_Zustand_E1_Name
        {
            get { return s0_Zustand_E1_Name; }
            set { s0_Zustand_E1_Name = value; Changed("S0_Zustand_E1_Name"); }
        }

        public string S0_Zustand_E2_Name
        {
            get { return s0_Zustand_E2_Name; }
            set { s0_Zustand_E2_Name = value; Changed("S0_Zustand_E2_Name"); }
        }

        public string S0_Zustand_E3_Name
        {
            get { return s0_Zustand_E3_Name; }
            set { s0_Zustand_E3_Name = value; Changed("S0_Zustand_E3_Name"); }
        }

        public string S0_Zustand_A1_Name
        {
            get { return s0_Zustand_A1_Name; }
            set { s0_Zustand_A1_Name = value; Changed("S0_Zustand_A1_Name"); }
        }

        public string S0_Zustand_A2_Name
        {
            get { return s0_Zustand_A2_Name; }
            set { s0_Zustand_A2_Name = value; Changed("S0_Zustand_A2_Name"); }
        }
      
        /// <summary>
        /// Kz and Lz values per phase, six independent floats with the same setter pattern.
        /// </summary>
        public float Kz_Flicker_L1
        {
            get { return kz_Flicker_L1; }
            set { kz_Flicker_L1 = value; Changed("Kz_Flicker_L1"); }
        }

        public float Kz_Flicker_L2
        {
            get { return kz_Flicker_L2; }
            set { kz_Flicker_L2 = value; Changed("Kz_Flicker_L2"); }
        }

        public float Kz_Flicker_L3
        {
            get { return kz_Flicker_L3; }
            set { kz_Flicker_L3 = value; Changed("Kz_Flicker_L3"); }
        }

        public float Lz_Flicker_L1
        {
            get { return lz_Flicker_L1; }
            set { lz_Flicker_L1 = value; Changed("Lz_Flicker_L1"); }
        }

        public float Lz_Flicker_L2
        {
            get { return lz_Flicker_L2; }
            set { lz_Flicker_L2 = value; Changed("Lz_Flicker_L2"); }
        }

        public float Lz_Flicker_L3
        {
            get { return lz_Flicker_L3; }
            set { lz_Flicker_L3 = value; Changed("Lz_Flicker_L3"); }
        }

        /// <summary>
        /// Timestamp stored as given. It is not changed when the extreme values or their timestamps
        /// are set.
        /// </summary>
        public DateTime TS_ExtremwertReset
        {
            get { return tS_ExtremwertReset; }
            set { tS_ExtremwertReset = value; Changed("TS_ExtremwertReset"); }
        }

        /// <summary>
        /// Jetzt and EMPQ_Zeit are separate DateTime properties. A setter stores the DateTime
        /// unchanged, including its Kind, so any comparison between the two depends on what callers
        /// pass.
        /// </summary>
        public DateTime Jetzt
        {
            get { return jetzt; }
            set { jetzt = value; Changed("Jetzt"); }
        }

        public DateTime EMPQ_Zeit
        {
            get { return eMPQ_Zeit; }
            set { eMPQ_Zeit = value; Changed("EMPQ_Zeit"); }
        }
        
        /// <summary>
        /// Flag stored independently of EMPQ_Zeit and St_TimeError.
        /// </summary>
        public bool Status_SA_EMPQ_Zeit
        {
            get { return status_SA_EMPQ_Zeit; }
            set { status_SA_EMPQ_Zeit = value; Changed("Status_SA_EMPQ_Zeit"); }
        }

        /// <summary>
        /// The time error state and its tooltip text are set by separate calls; the tooltip is not
        /// derived from the state.
        /// </summary>
        public ValueDisplayMode St_TimeError
        {
            get { return st_TimeError; }
            set { st_TimeError = value; Changed("St_TimeError"); }
        }
        public string Tooltip_TimeError
        {
            get { return tooltip_TimeError; }
            set { tooltip_TimeError = value; Changed("Tooltip_TimeError"); }
        }

        /// <summary>
        /// Label strings for the view, stored and notified like the other text properties.
        /// </summary>
        public string LabelTHD_U
        {
            get { return labelTHD_U; }
            set { labelTHD_U = value; Changed("LabelTHD_U"); }
        }

        public string LabelTHD_I
        {
            get { return labelTHD_I; }
            set { labelTHD_I = value; Changed("LabelTHD_I"); }
        }

        public string LabelUx
        {
            get { return labelUx; }
            set { labelUx = value; Changed("LabelUx"); }
        }

        public string LabelIx
        {
            get { return labelIx; }
            set { labelIx = value; Changed("LabelIx"); }
        }

        /// <summary>
        /// Full-scale values are doubles, whereas the measured values above are floats. Values are
        /// stored without a positivity or range check.
        /// </summary>
        public double I_ph_Vollausschlag
        {
            get { return i_ph_Vollausschlag; }
            set { i_ph_Vollausschlag = value; Changed("I_ph_Vollausschlag"); }
        }

        public double I_n_Vollausschlag
        {
            get { return i_n_Vollausschlag; }
            set { i_n_Vollausschlag = value; Changed("I_n_Vollausschlag"); }
        }

        public double I_pe_Vollausschlag
        {
            get { return i_pe_Vollausschlag; }
            set { i_pe_Vollausschlag = value; Changed("I_pe_Vollausschlag"); }
        }

        public double U_ph_Vollausschlag
        {
            get { return u_ph_Vollausschlag; }
            set { u_ph_Vollausschlag = value; Changed("U_ph_Vollausschlag"); }
        }

        public double U_Lx_Vollausschlag
        {
            get { return u_Lx_Vollausschlag; }
            set { u_Lx_Vollausschlag = value; Changed("U_Lx_Vollausschlag"); }
        }

        /// <summary>
        /// Interval duration is kept as display text, not as a number or TimeSpan, so nothing here
        /// parses or validates it.
        /// </summary>
        public string Intervalldauer
        {
            get { return intervalldauer; }
            set { intervalldauer = value; Changed("Intervalldauer"); }
        }

        /// <summary>
        /// Maps a double to a digit count by thresholds with inclusive upper bounds: 2 gives -3, 15
        /// gives -2, 200 gives -1 and 200.1 gives 0. Zero and negative inputs land in the first
        /// branch (-3). NaN fails every comparison and returns 0.
        /// </summary>
        private int Get_Digits_Strom(double WV)
        {
            if (WV <= 2)
                return -3;
            else if (WV <= 20)
                return -2;
            else if (WV <= 200)
                return -1;
            else return 0;
        }
        /// <summary>
        /// One threshold only: up to and including 5 gives -1, above it 0. For example, 5 gives -1
        /// and 5.01 gives 0. Negative values give -1 and NaN gives 0.
        /// </summary>
        private int Get_Digits_Spannung(double WV)
        {
            if (WV <= 5)
                return -1;
            else return 0;
        }
        /// <summary>
        /// Uses the same thresholds as Get_Digits_Strom, so 20 gives -2 and 20.5 gives -1. The two
        /// copies are separate, and changing one does not change the other.
        /// </summary>
        private int Get_Digits_Leistung(double WV)
        {
            if (WV <= 2)
                return -3;
            else if (WV <= 20)
                return -2;
            else if (WV <= 200)
                return -1;
            else return 0;
        }
        /// <summary>
        /// Digit settings are plain int properties. Setting them does not call the Get_Digits
        /// helpers, and any int, including a positive one, is stored as given.
        /// </summary>
        public int Digits_Strom_PH
        {
            get { return digits_Strom_PH; }
            set { digits_Strom_PH = value; Changed("Digits_Strom_PH"); }
        }

        public int Digits_Strom_N
        {
            get { return digits_Strom_N; }
            set { digits_Strom_N = value; Changed("Digits_Strom_N"); }
        }

        public int Digits_Strom_PE
        {
            get { return digits_Strom_PE; }
            set { digits_Strom_PE = value; Changed("Digits_Strom_PE"); }
        }

        public int Digits_Spannung_PH
        {
            get { return digits_Spannung_PH; }
            set { digits_Spannung_PH = value; Changed("Digits_Spannung_PH"); }
        }

        public int Digits_Spannung_NPE
        {
            get { return digits_Spannung_NPE; }
            set { digits_Spannung_NPE = value; Changed("Digits_Spannung_NPE"); }
        }

        /// <summary>
        /// Digit setting for power, stored and notified like the others.
        /// </summary>
        public int Digits_Leistung
        {
            get { return digits_Leistung; }
            set { digits_Leistung = value; Changed("Digits_Leistung"); }
        }

    }
}
