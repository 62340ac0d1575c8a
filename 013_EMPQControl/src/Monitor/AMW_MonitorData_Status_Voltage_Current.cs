namespace EMPQ_Control.Monitor
{
  using System.ComponentModel;

  /// <summary>
  /// This class provides a list of variables used for the AMW monitor data 
  /// </summary>
  public partial class AMW_MonitorData : INotifyPropertyChanged
  {
    #region SA Status

    //Declaration and set properties of event handler Status_SA_Asymetrie

    /// <summary>
    /// Each setter stores the value and then calls Changed with the property name, even when the
    /// new value equals the old one. Every assignment therefore raises a notification and bound
    /// displays refresh on each write.
    /// </summary>
    public bool Status_SA_Asymetrie
    {
      get { return status_SA_Asymetrie; }
      set
      {
        // The field is written before Changed runs, so a listener that reads the property back
        // during the notification already sees the new value.
        status_SA_Asymetrie = value;
        // The string passed to Changed must match the property name exactly, including case and
        // spelling. A renamed property with a stale string compiles but its bound display stops
        // updating. Keep the two in step when copying this pattern.
        Changed("Status_SA_Asymetrie");
      }
    }

    //Declaration and set properties of event handler Status_SA_Ieff

    public bool Status_SA_Ieff
    {
      get { return status_SA_Ieff; }
      set
      {
        status_SA_Ieff = value;
        Changed("Status_SA_Ieff");
      }
    }

    //Declaration and set properties of event handler Status_SA_Ieff_Interv 

    public bool Status_SA_Ieff_Interv
    {
      get { return status_SA_Ieff_Interv; }
      set
      {
        status_SA_Ieff_Interv = value;
        Changed("Status_SA_Ieff_Interv");
      }
    }

    //Declaration and set properties of event handler Status_SA_Ieff_ExtremMin 

    public bool Status_SA_Ieff_ExtremMin
    {
      get { return status_SA_Ieff_ExtremMin; }
      set
      {
        status_SA_Ieff_ExtremMin = value;
        Changed("Status_SA_Ieff_ExtremMin");
      }
    }

    //Declaration and set properties of event handler Status_SA_Ieff_ExtremMax 

    public bool Status_SA_Ieff_ExtremMax
    {
      get { return status_SA_Ieff_ExtremMax; }
      set
      {
        status_SA_Ieff_ExtremMax = value;
        Changed("Status_SA_Ieff_ExtremMax");
      }
    }

    //Declaration and set properties of event handler Status_SA_THD_UI 

    public bool Status_SA_THD_UI
    {
      get { return status_SA_THD_UI; }
      set
      {
        status_SA_THD_UI = value;
        Changed("Status_SA_THD_UI");
      }
    }

    //Declaration and set properties of event handler "Status_SA_THD_UI_IntervMittel"

    public bool Status_SA_THD_UI_IntervMittel
    {
      get { return status_SA_THD_UI_IntervMittel; }
      set
      {
        status_SA_THD_UI_IntervMittel = value;
        Changed("Status_SA_THD_UI_IntervMittel");
      }
    }

    //Declaration and set properties of event handler Status_SA_THD_UI_IntervMax 

    public bool Status_SA_THD_UI_IntervMax
    {
      get { return status_SA_THD_UI_IntervMax; }
      set
      {
        status_SA_THD_UI_IntervMax = value;
        Changed("Status_SA_THD_UI_IntervMax");
      }
    }

    //Declaration and set properties of event handler Status_SA_THD_U_ExtremMin

    public bool Status_SA_THD_U_ExtremMin
    {
      get { return status_SA_THD_U_ExtremMin; }
      set
      {
        status_SA_THD_U_ExtremMin = value;
        Changed("Status_SA_THD_U_ExtremMin");
      }
    }

    //Declaration and set properties of event handler Status_SA_THD_U_ExtremMax 

    public bool Status_SA_THD_U_ExtremMax
    {
      get { return status_SA_THD_U_ExtremMax; }
      set
      {
        status_SA_THD_U_ExtremMax = value;
        Changed("Status_SA_THD_U_ExtremMax");
      }
    }

    //Declaration and set properties of event handler Status_SA_THD_I_ExtremMin 

    public bool Status_SA_THD_I_ExtremMin
    {
      get { return status_SA_THD_I_ExtremMin; }
      set
      {
        status_SA_THD_I_ExtremMin = value;
        Changed("Status_SA_THD_I_ExtremMin");
      }
    }

    //Declaration and set properties of event handler Status_SA_THD_I_ExtremMax 

    public bool Status_SA_THD_I_ExtremMax
    {
      get { return status_SA_THD_I_ExtremMax; }
      set
      {
        status_SA_THD_I_ExtremMax = value;
        Changed("Status_SA_THD_I_ExtremMax");
      }
    }

    //Declaration and set properties of event handler Status_SA_Leistung

    public bool Status_SA_Leistung
    {
      get { return status_SA_Leistung; }
      set
      {
        status_SA_Leistung = value;
        Changed("Status_SA_Leistung");
      }
    }

    //Declaration and set properties of event handler Status_SA_Leistung_IntervMin 

    public bool Status_SA_Leistung_IntervMin
    {
      get { return status_SA_Leistung_IntervMin; }
      set
      {
        status_SA_Leistung_IntervMin = value;
        Changed("Status_SA_Leistung_IntervMin");
      }
    }

    //Declaration and set properties of event handler Status_SA_Leistung_IntervMittel

    public bool Status_SA_Leistung_IntervMittel
    {
      get { return status_SA_Leistung_IntervMittel; }
      set {
        status_SA_Leistung_IntervMittel = value;
        Changed("Status_SA_Leistung_IntervMittel"); }
    }

    //Declaration and set properties of event handler Status_SA_Leistung_IntervMax 
 
    public bool Status_SA_Leistung_IntervMax {  
      get { return status_SA_Leistung_IntervMax; }
      set
      {
        status_SA_Leistung_IntervMax = value;
        Changed("Status_SA_Leistung_IntervMax");
      }
    }

    //Declaration and set properties of event handler Status_SA_Flicker 

    public bool Status_SA_Flicker
    {
      get { return status_SA_Flicker; }
      set
      {
        status_SA_Flicker = value;
        Changed("Status_SA_Flicker");
      }
    }

    //Declaration and set properties of event handler Status_SA_Asymtrie_UI_ExtremMin 

    /// <summary>
    /// The property name and the string passed to Changed are spelled identically. Bindings that
    /// refer to this property must use the same spelling.
    /// </summary>
    public bool Status_SA_Asymtrie_UI_ExtremMin
    {
      get { return status_SA_Asymtrie_UI_ExtremMin; }
      set
      {
        status_SA_Asymtrie_UI_ExtremMin = value;
        Changed("Status_SA_Asymtrie_UI_ExtremMin");
      }
    }

    //Declaration and set properties of event handler Status_SA_Asymtrie_UI_ExtremMax 

    public bool Status_SA_Asymtrie_UI_ExtremMax
    {
      get { return status_SA_Asymtrie_UI_ExtremMax; }
      set
      {
        status_SA_Asymtrie_UI_ExtremMax = value;
        Changed("Status_SA_Asymtrie_UI_ExtremMax");
      }
    }

    //Declaration and set properties of event handler Status_SA_Temperatur 

    public bool Status_SA_Temperatur
    {
      get { return status_SA_Temperatur; }
      set
      {
        status_SA_Temperatur = value;
        Changed("Status_SA_Temperatur");
      }
    }

    //Declaration and set properties of event handler Status_SA_Temperatur_ExtremMin 

    public bool Status_SA_Temperatur_ExtremMin
    {
      get { return status_SA_Temperatur_ExtremMin; }
      set
      {
        status_SA_Temperatur_ExtremMin = value;
        Changed("Status_SA_Temperatur_ExtremMin");
      }
    }

    //Declaration and set properties of event handler Status_SA_Temperatur_ExtremMax

    public bool Status_SA_Temperatur_ExtremMax
    {
      get { return status_SA_Temperatur_ExtremMax; }
      set
      {
        status_SA_Temperatur_ExtremMax = value;
        Changed("Status_SA_Temperatur_ExtremMax");
      }
    }

    //Declaration and set properties of event handler Status_SA_Alarmflags 

    /// <summary>
    /// Like the other status flags, this starts as false until a caller sets it. The setter does
    /// not tie this flag to any of the individual flags above.
    /// </summary>
    public bool Status_SA_Alarmflags
    {
      get { return status_SA_Alarmflags; }
      set
      {
        status_SA_Alarmflags = value;
        Changed("Status_SA_Alarmflags");
      }
    }

    //Declaration and set properties of event handler Status_SA_Leistung_Freq_Ableitstrom_ExtremMin 

    /// <summary>
    /// This one flag covers several quantities at once. Setting it does not change or read any
    /// other flag.
    /// </summary>
    public bool Status_SA_Leistung_Freq_Ableitstrom_ExtremMin
    {
      get { return status_SA_Leistung_Freq_Ableitstrom_ExtremMin; }
      set
      {
        status_SA_Leistung_Freq_Ableitstrom_ExtremMin = value;
        Changed("Status_SA_Leistung_Freq_Ableitstrom_ExtremMin");
      }
    }

    //Declaration and set properties of event handler Status_SA_Leistung_Freq_Ableitstrom_ExtremMax 

    public bool Status_SA_Leistung_Freq_Ableitstrom_ExtremMax
    {
      get { return status_SA_Leistung_Freq_Ableitstrom_ExtremMax; }
      set
      {
        status_SA_Leistung_Freq_Ableitstrom_ExtremMax = value;
        Changed("Status_SA_Leistung_Freq_Ableitstrom_ExtremMax");
      }
    }
    #endregion SA Status

    #region Umzurnummerieren

    // Expander is Expanded or not 

    /// <summary>
    /// Each expander state starts as false, so every panel begins collapsed until a caller or a
    /// two-way binding sets it.
    /// </summary>
    public bool ExpSpannungPhN_IsExpanded
    {
      get { return expSpannungPhN_IsExpanded; }
      // This is a one-line form of the same store-then-notify pattern. The notification name must
      // still match the property name.
      set { expSpannungPhN_IsExpanded = value; Changed("ExpSpannungPhN_IsExpanded"); }
    }


    public bool ExpSpannungPhPh_IsExpanded
    {
      get { return expSpannungPhPh_IsExpanded; }
      set { expSpannungPhPh_IsExpanded = value; Changed("ExpSpannungPhPh_IsExpanded"); }
    }


    public bool ExpStrom_IsExpanded
    {
      get { return expStrom_IsExpanded; }
      set { expStrom_IsExpanded = value; Changed("ExpStrom_IsExpanded"); }
    }


    public bool ExpTHDSpannung_IsExpanded
    {
      get { return expTHDSpannung_IsExpanded; }
      set { expTHDSpannung_IsExpanded = value; Changed("ExpTHDSpannung_IsExpanded"); }
    }


    public bool ExpTHDStrom_IsExpanded
    {
      get { return expTHDStrom_IsExpanded; }
      set { expTHDStrom_IsExpanded = value; Changed("ExpTHDStrom_IsExpanded"); }
    }


    public bool ExpWirkleistung_IsExpanded
    {
      get { return expWirkleistung_IsExpanded; }
      set { expWirkleistung_IsExpanded = value; Changed("ExpWirkleistung_IsExpanded"); }
    }


    public bool ExpBlindleistung_IsExpanded
    {
      get { return expBlindleistung_IsExpanded; }
      set { expBlindleistung_IsExpanded = value; Changed("ExpBlindleistung_IsExpanded"); }
    }

    /// <summary>
    /// This is separate from ExpBlindleistung_IsExpanded. Each panel keeps its own state, and
    /// changing one does not affect the other.
    /// </summary>

    public bool ExpBlindleistung50Hz_IsExpanded
    {
      get { return expBlindleistung50Hz_IsExpanded; }
      set { expBlindleistung50Hz_IsExpanded = value; Changed("ExpBlindleistung50Hz_IsExpanded"); }
    }



    public bool ExpScheinleistung_IsExpanded
    {
      get { return expScheinleistung_IsExpanded; }
      set { expScheinleistung_IsExpanded = value; Changed("ExpScheinleistung_IsExpanded"); }
    }


    public bool ExpLeistungsfaktor_IsExpanded
    {
      get { return expLeistungsfaktor_IsExpanded; }
      set { expLeistungsfaktor_IsExpanded = value; Changed("ExpLeistungsfaktor_IsExpanded"); }
    }


    public bool ExpFlicker_IsExpanded
    {
      get { return expFlicker_IsExpanded; }
      set { expFlicker_IsExpanded = value; Changed("ExpFlicker_IsExpanded"); }
    }


    public bool ExpCosPhi_IsExpanded
    {
      get { return expCosPhi_IsExpanded; }
      set { expCosPhi_IsExpanded = value; Changed("ExpCosPhi_IsExpanded"); }
    }

    public bool ExpTemperatur_IsExpanded
    {
      get { return expTemperatur_IsExpanded; }
      set { expTemperatur_IsExpanded = value; Changed("ExpTemperatur_IsExpanded"); }
    }


    public bool ExpS0_Leistung_IsExpanded
    {
      get { return expS0_Leistung_IsExpanded; }
      set { expS0_Leistung_IsExpanded = value; Changed("ExpS0_Leistung_IsExpanded"); }
    }


    public bool ExpS0_Zustand_IsExpanded
    {
      get { return expS0_Zustand_IsExpanded; }
      set { expS0_Zustand_IsExpanded = value; Changed("ExpS0_Zustand_IsExpanded"); }
    }

    /// <summary>
    /// Unit for THD and Harm U
    /// </summary>

    /// <summary>
    /// This starts as null until assigned, so a display bound to it shows nothing before the first
    /// set. The setter accepts null and any string without checks.
    /// </summary>
    public string Einheit_THDundHarmU
    {
      get { return einheit_THDundHarmU; }
      set
      {
        einheit_THDundHarmU = value;
        Changed("Einheit_THDundHarmU");
      }
    }

    /// <summary>
    /// Unit for THD and Harm I
    /// </summary>

    /// <summary>
    /// This is set independently of Einheit_THDundHarmU. The voltage and current sides may hold
    /// different units.
    /// </summary>
    public string Einheit_THDundHarmI
    {
      get { return einheit_THDundHarmI; }
      set
      {
        einheit_THDundHarmI = value;
        Changed("Einheit_THDundHarmI");
      }
    }

    #endregion Umzurnummerieren

    #region Spannung
    /// <summary>
    /// Voltage L1 to Neutral
    /// </summary>

    /// <summary>
    /// All float readings start at 0 until the first update. A displayed 0 cannot be told apart
    /// from a real zero reading without other state. No range check is made, so NaN, infinities and
    /// negatives pass through unchanged.
    /// </summary>
    public float U_L1_N
    {
      get { return u_L1_N; }
      set
      {
        u_L1_N = value;
        Changed("U_L1_N");
      }
    }

    /// <summary>
    /// Voltage L2 to Neutral
    /// </summary>

    public float U_L2_N
    {
      get { return u_L2_N; }
      set
      {
        u_L2_N = value;
        Changed("U_L2_N");
      }
    }

    /// <summary>
    /// Voltage L3 to Neutral
    /// </summary>

    public float U_L3_N
    {
      get { return u_L3_N; }
      set
      {
        u_L3_N = value;
        Changed("U_L3_N");
      }
    }
    /// <summary>
    /// Voltage Neutral to Protective ground wire
    /// </summary>

    public float U_N_PE
    {
      get { return u_N_PE; }
      set
      {
        u_N_PE = value;
        Changed("U_N_PE");
      }
    }

    /// <summary>
    /// Asymmetry of the 3 phases
    /// </summary>

    /// <summary>
    /// This is stored as given. The setter does not compute it from the three phase voltages.
    /// </summary>
    public float U_Asym
    {
      get { return u_Asym; }
      set
      {
        u_Asym = value;
        Changed("U_Asym");
      }
    }


    /// <summary>
    /// Minimum Voltage L1 to Neutral
    /// </summary>

    /// <summary>
    /// The setters do not enforce Min &lt;= Mittel &lt;= Max or any order between related values.
    /// Each property is written independently, and the caller keeps them consistent.
    /// </summary>
    public float U_L1_N_Min
    {
      get { return u_L1_N_Min; }
      set
      {
        u_L1_N_Min = value;
        Changed("U_L1_N_Min");
      }
    }

    /// <summary>
    /// Minimum Voltage L2 to Neutral
    /// </summary>

    public float U_L2_N_Min
    {
      get { return u_L2_N_Min; }
      set
      {
        u_L2_N_Min = value;
        Changed("U_L2_N_Min");
      }
    }

    /// <summary>
    /// Minimum Voltage L3 to Neutral
    /// </summary>

    public float U_L3_N_Min
    {
      get { return u_L3_N_Min; }
      set
      {
        u_L3_N_Min = value;
        Changed("U_L3_N_Min");
      }
    }
    /// <summary>
    /// Minimum Voltage Neutral to Protective ground wire
    /// </summary>

    public float U_N_PE_Min
    {
      get { return u_N_PE_Min; }
      set
      {
        u_N_PE_Min = value;
        Changed("U_N_PE_Min");
      }
    }

    /// <summary>
    /// Mean Voltage L1 to Neutral
    /// </summary>

    /// <summary>
    /// This is a plain stored value. The setter does not average anything, and the mean is supplied
    /// by whoever sets it.
    /// </summary>
    public float U_L1_N_Mittel
    {
      get { return u_L1_N_Mittel; }
      set
      {
        u_L1_N_Mittel = value;
        Changed("U_L1_N_Mittel");
      }
    }


    public float U_L2_N_Mittel
    {
      get { return u_L2_N_Mittel; }
      set
      {
        u_L2_N_Mittel = value;
        Changed("U_L2_N_Mittel");
      }
    }


    public float U_L3_N_Mittel
    {
      get { return u_L3_N_Mittel; }
      set
      {
        u_L3_N_Mittel = value;
        Changed("U_L3_N_Mittel");
      }
    }


    public float U_N_PE_Mittel
    {
      get { return u_N_PE_Mittel; }
      set
      {
        u_N_PE_Mittel = value;
        Changed("U_N_PE_Mittel");
      }
    }

    public float U_Asym_Mittel
    {
      get { return u_Asym_Mittel; }
      set
      {
        u_Asym_Mittel = value;
        Changed("U_Asym_Mittel");
      }
    }



    /// <summary>
    /// Maximum Voltage L1 to Neutral
    /// </summary>

    public float U_L1_N_Max
    {
      get { return u_L1_N_Max; }
      set
      {
        u_L1_N_Max = value;
        Changed("U_L1_N_Max");
      }
    }

    /// <summary>
    /// Maximum Voltage L2 to Neutral
    /// </summary>

    public float U_L2_N_Max
    {
      get { return u_L2_N_Max; }
      set
      {
        u_L2_N_Max = value;
        Changed("U_L2_N_Max");
      }
    }

    /// <summary>
    /// Maximum Voltage L3 to Neutral
    /// </summary>

    public float U_L3_N_Max
    {
      get { return u_L3_N_Max; }
      set
      {
        u_L3_N_Max = value;
        Changed("U_L3_N_Max");
      }
    }
    /// <summary>
    /// Maximum Voltage Neutral to Protective ground wire
    /// </summary>

    public float U_N_PE_Max
    {
      get { return u_N_PE_Max; }
      set
      {
        u_N_PE_Max = value;
        Changed("U_N_PE_Max");
      }
    }


    public float U_Asym_Max
    {
      get { return u_Asym_Max; }
      set
      {
        u_Asym_Max = value;
        Changed("U_Asym_Max");
      }
    }


    /// <summary>
    /// Extrem minimal Voltage L1 to Neutral
    /// </summary>

    /// <summary>
    /// This is independent of U_L1_N_Min. The setter neither compares it with nor updates it from
    /// the interval minimum or the live value.
    /// </summary>
    public float U_L1_N_ExtMin
    {
      get { return u_L1_N_ExtMin; }
      set
      {
        u_L1_N_ExtMin = value;
        Changed("U_L1_N_ExtMin");
      }
    }

    /// <summary>
    /// Extrem minimal Voltage L2 to Neutral
    /// </summary>

    public float U_L2_N_ExtMin
    {
      get { return u_L2_N_ExtMin; }
      set
      {
        u_L2_N_ExtMin = value;
        Changed("U_L2_N_ExtMin");
      }
    }

    /// <summary>
    /// Extrem minimal Voltage L3 to Neutral
    /// </summary>

    public float U_L3_N_ExtMin
    {
      get { return u_L3_N_ExtMin; }
      set
      {
        u_L3_N_ExtMin = value;
        Changed("U_L3_N_ExtMin");
      }
    }
    /// <summary>
    /// Extrem minimal Voltage Neutral to Protective ground wire
    /// </summary>

    public float U_N_PE_ExtMin
    {
      get { return u_N_PE_ExtMin; }
      set
      {
        u_N_PE_ExtMin = value;
        Changed("U_N_PE_ExtMin");
      }
    }


    public float U_Asym_ExtMin
    {
      get { return u_Asym_ExtMin; }
      set
      {
        u_Asym_ExtMin = value;
        Changed("U_Asym_ExtMin");
      }
    }


    /// <summary>
    /// Extrem maximum Voltage L1 to Neutral
    /// </summary>

    public float U_L1_N_ExtMax
    {
      get { return u_L1_N_ExtMax; }
      set
      {
        u_L1_N_ExtMax = value;
        Changed("U_L1_N_ExtMax");
      }
    }

    /// <summary>
    /// Extrem maximum Voltage L2 to Neutral
    /// </summary>

    public float U_L2_N_ExtMax
    {
      get { return u_L2_N_ExtMax; }
      set
      {
        u_L2_N_ExtMax = value;
        Changed("U_L2_N_ExtMax");
      }
    }

    /// <summary>
    /// Extrem maximum Voltage L3 to Neutral
    /// </summary>

    public float U_L3_N_ExtMax
    {
      get { return u_L3_N_ExtMax; }
      set
      {
        u_L3_N_ExtMax = value;
        Changed("U_L3_N_ExtMax");
      }
    }
    /// <summary>
    /// Extrem maximum Voltage Neutral to Protective ground wire
    /// </summary>

    public float U_N_PE_ExtMax
    {
      get { return u_N_PE_ExtMax; }
      set
      {
        u_N_PE_ExtMax = value;
        Changed("U_N_PE_ExtMax");
      }
    }


    public float U_Asym_ExtMax
    {
      get { return u_Asym_ExtMax; }
      set
      {
        u_Asym_ExtMax = value;
        Changed("U_Asym_ExtMax");
      }
    }

    /// <summary>
    /// Timestamp Voltage L1 to Neutral (Minimum)
    /// </summary>

    /// <summary>
    /// DateTime fields start at default(DateTime) until set. A bound display shows that default
    /// rather than a blank before the first extreme is recorded.
    /// </summary>
    public System.DateTime TS_U_L1_N_ExtMin
    {
      get { return tS_U_L1_N_ExtMin; }
      set
      {
        // Setting the timestamp does not touch U_L1_N_ExtMin. The value and its time arrive
        // through separate setters, so a listener can briefly see one updated without the other.
        tS_U_L1_N_ExtMin = value;
        Changed("TS_U_L1_N_ExtMin");
      }
    }

    /// <summary>
    /// Timestamp Voltage L2 to Neutral (Minimum)
    /// </summary>

    public System.DateTime TS_U_L2_N_ExtMin
    {
      get { return tS_U_L2_N_ExtMin; }
      set
      {
        tS_U_L2_N_ExtMin = value;
        Changed("TS_U_L2_N_ExtMin");
      }
    }

    /// <summary>
    /// Timestamp Voltage L3 to Neutral (Minimum)
    /// </summary>

    public System.DateTime TS_U_L3_N_ExtMin
    {
      get { return tS_U_L3_N_ExtMin; }
      set
      {
        tS_U_L3_N_ExtMin = value;
        Changed("TS_U_L3_N_ExtMin");
      }
    }

    /// <summary>
    /// Timestamp Voltage Neutral to Protective ground wire (Minimum)
    /// </summary>

    public System.DateTime TS_U_N_PE_ExtMin
    {
      get { return tS_U_N_PE_ExtMin; }
      set
      {
        tS_U_N_PE_ExtMin = value;
        Changed("TS_U_N_PE_ExtMin");
      }
    }

    public System.DateTime TS_U_Asym_ExtMin
    {
      get { return tS_U_Asym_ExtMin; }
      set
      {
        tS_U_Asym_ExtMin = value;
        Changed("TS_U_Asym_ExtMin");
      }
    }


    /// <summary>
    /// Timestamp Voltage L1 toNeutral  (Maximum)
    /// </summary>

    public System.DateTime TS_U_L1_N_ExtMax
    {
      get { return tS_U_L1_N_ExtMax; }
      set
      {
        tS_U_L1_N_ExtMax = value;
        Changed("TS_U_L1_N_ExtMax");
      }
    }

    /// <summary>
    /// Timestamp Voltage L2 to Neutral (Maximum)
    /// </summary>

    public System.DateTime TS_U_L2_N_ExtMax
    {
      get { return tS_U_L2_N_ExtMax; }
      set
      {
        tS_U_L2_N_ExtMax = value;
        Changed("TS_U_L2_N_ExtMax");
      }
    }

    /// <summary>
    /// Timestamp Voltage L3 to Neutral (Maximum)
    /// </summary>

    public System.DateTime TS_U_L3_N_ExtMax
    {
      get { return tS_U_L3_N_ExtMax; }
      set
      {
        tS_U_L3_N_ExtMax = value;
        Changed("TS_U_L3_N_ExtMax");
      }
    }

    /// <summary>
    /// Timestamp Voltage Neutral to Protective ground wire (Maximum)
    /// </summary>

    public System.DateTime TS_U_N_PE_ExtMax
    {
      get { return tS_U_N_PE_ExtMax; }
      set
      {
        tS_U_N_PE_ExtMax = value;
        Changed("TS_U_N_PE_ExtMax");
      }
    }

    public System.DateTime TS_U_Asym_ExtMax
    {
      get { return tS_U_Asym_ExtMax; }
      set
      {
        tS_U_Asym_ExtMax = value;
        Changed("TS_U_Asym_ExtMax");
      }
    }


    /// <summary>
    /// Voltage L1 to L2
    /// </summary>

    /// <summary>
    /// The phase-to-phase values have no N_PE or Asym counterparts in this group, unlike the
    /// phase-to-neutral group above.
    /// </summary>
    public float U_L1_L2
    {
      get { return u_L1_L2; }
      set
      {
        u_L1_L2 = value;
        Changed("U_L1_L2");
      }
    }

    /// <summary>
    /// Voltage L2 to L3
    /// </summary>

    public float U_L2_L3
    {
      get { return u_L2_L3; }
      set
      {
        u_L2_L3 = value;
        Changed("U_L2_L3");
      }
    }

    /// <summary>
    /// Voltage L3 to L1
    /// </summary>

    public float U_L3_L1
    {
      get { return u_L3_L1; }
      set
      {
        u_L3_L1 = value;
        Changed("U_L3_L1");
      }
    }

    /// <summary>
    /// Minimum Voltage L1 to L2
    /// </summary>

    public float U_L1_L2_Min
    {
      get { return u_L1_L2_Min; }
      set
      {
        u_L1_L2_Min = value;
        Changed("U_L1_L2_Min");
      }
    }

    /// <summary>
    /// Minimum Voltage L2 to L3
    /// </summary>

    public float U_L2_L3_Min
    {
      get { return u_L2_L3_Min; }
      set
      {
        u_L2_L3_Min = value;
        Changed("U_L2_L3_Min");
      }
    }

    /// <summary>
    /// Minimum Voltage L3 to L1
    /// </summary>

    public float U_L3_L1_Min
    {
      get { return u_L3_L1_Min; }
      set
      {
        u_L3_L1_Min = value;
        Changed("U_L3_L1_Min");
      }
    }

    /// <summary>
    /// Mean Voltage L1 to L2
    /// </summary>

    public float U_L1_L2_Mittel
    {
      get { return u_L1_L2_Mittel; }
      set
      {
        u_L1_L2_Mittel = value;
        Changed("U_L1_L2_Mittel");
      }
    }

    /// <summary>
    /// Mean Voltage L2 to L3
    /// </summary>

    public float U_L2_L3_Mittel
    {
      get { return u_L2_L3_Mittel; }
      set
      {
        u_L2_L3_Mittel = value;
        Changed("U_L2_L3_Mittel");
      }
    }

    /// <summary>
    /// Mean Voltage L3 to L1
    /// </summary>

    public float U_L3_L1_Mittel
    {
      get { return u_L3_L1_Mittel; }
      set
      {
        u_L3_L1_Mittel = value;
        Changed("U_L3_L1_Mittel");
      }
    }


    /// <summary>
    /// maximum Voltage L1 to L2
    /// </summary>

    public float U_L1_L2_Max
    {
      get { return u_L1_L2_Max; }
      set
      {
        u_L1_L2_Max = value;
        Changed("U_L1_L2_Max");
      }
    }

    /// <summary>
    /// Maximum Voltage L2 to L3
    /// </summary>

    public float U_L2_L3_Max
    {
      get { return u_L2_L3_Max; }
      set
      {
        u_L2_L3_Max = value;
        Changed("U_L2_L3_Max");
      }
    }

    /// <summary>
    /// Maximum Voltage L3 to L1
    /// </summary>

    public float U_L3_L1_Max
    {
      get { return u_L3_L1_Max; }
      set
      {
        u_L3_L1_Max = value;
        Changed("U_L3_L1_Max");
      }
    }


    /// <summary>
    /// Extrem minimal Voltage L1 to L2
    /// </summary>

    /// <summary>
    /// Extreme minima and maxima are kept per conductor pair and are never reset here. Clearing
    /// them means assigning new values from outside.
    /// </summary>
    public float U_L1_L2_ExtMin
    {
      get { return u_L1_L2_ExtMin; }
      set
      {
        u_L1_L2_ExtMin = value;
        Changed("U_L1_L2_ExtMin");
      }
    }

    /// <summary>
    /// Extrem minimal Voltage L2 to L3
    /// </summary>

    public float U_L2_L3_ExtMin
    {
      get { return u_L2_L3_ExtMin; }
      set
      {
        u_L2_L3_ExtMin = value;
        Changed("U_L2_L3_ExtMin");
      }
    }

    /// <summary>
    /// Extrem minimal Voltage L3 to L1
    /// </summary>

    public float U_L3_L1_ExtMin
    {
      get { return u_L3_L1_ExtMin; }
      set
      {
        u_L3_L1_ExtMin = value;
        Changed("U_L3_L1_ExtMin");
      }
    }

    /// <summary>
    /// Extrem maximum Voltage L1 to L2
    /// </summary>

    public float U_L1_L2_ExtMax
    {
      get { return u_L1_L2_ExtMax; }
      set
      {
        u_L1_L2_ExtMax = value;
        Changed("U_L1_L2_ExtMax");
      }
    }

    /// <summary>
    /// Extrem maximum Voltage L2 to L3
    /// </summary>

    public float U_L2_L3_ExtMax
    {
      get { return u_L2_L3_ExtMax; }
      set
      {
        u_L2_L3_ExtMax = value;
        Changed("U_L2_L3_ExtMax");
      }
    }

    /// <summary>
    /// Extrem maximum Voltage L3 to L1
    /// </summary>

    public float U_L3_L1_ExtMax
    {
      get { return u_L3_L1_ExtMax; }
      set
      {
        u_L3_L1_ExtMax = value;
        Changed("U_L3_L1_ExtMax");
      }
    }

    /// <summary>
    ///  Timestamp Voltage L1 to L2 (Minimum)
    /// </summary>

    public System.DateTime TS_U_L1_L2_ExtMin
    {
      get { return tS_U_L1_L2_ExtMin; }
      set
      {
        tS_U_L1_L2_ExtMin = value;
        Changed("TS_U_L1_L2_ExtMin");
      }
    }

    /// <summary>
    /// Timestamp Voltage L2 to L3 (Minimum)
    /// </summary>

    public System.DateTime TS_U_L2_L3_ExtMin
    {
      get { return tS_U_L2_L3_ExtMin; }
      set
      {
        tS_U_L2_L3_ExtMin = value;
        Changed("TS_U_L2_L3_ExtMin");
      }
    }

    /// <summary>
    /// Timestamp Voltage L3 to L1 (Minimum)
    /// </summary>

    public System.DateTime TS_U_L3_L1_ExtMin
    {
      get { return tS_U_L3_L1_ExtMin; }
      set
      {
        tS_U_L3_L1_ExtMin = value;
        Changed("TS_U_L3_L1_ExtMin");
      }
    }

    /// <summary>
    /// Timestamp Voltage L1 to L2 (Maximum)
    /// </summary>

    public System.DateTime TS_U_L1_L2_ExtMax
    {
      get { return tS_U_L1_L2_ExtMax; }
      set
      {
        tS_U_L1_L2_ExtMax = value;
        Changed("TS_U_L1_L2_ExtMax");
      }
    }

    /// <summary>
    /// Timestamp Voltage L2 to L3 (Maximum)
    /// </summary>

    public System.DateTime TS_U_L2_L3_ExtMax
    {
      get { return tS_U_L2_L3_ExtMax; }
      set
      {
        tS_U_L2_L3_ExtMax = value;
        Changed("TS_U_L2_L3_ExtMax");
      }
    }

    /// <summary>
    /// Timestamp Voltage L3 to L1 (Maximum)
    /// </summary>

    public System.DateTime TS_U_L3_L1_ExtMax
    {
      get { return tS_U_L3_L1_ExtMax; }
      set
      {
        tS_U_L3_L1_ExtMax = value;
        Changed("TS_U_L3_L1_ExtMax");
      }
    }
    #endregion Spannung

    #region Strom
    #region [actual Effektivstrom]
    /// <summary>
    /// Current L1
    /// </summary>

    public float I_L1
    {
      get { return i_L1; }
      set
      {
        i_L1 = value;
        Changed("I_L1");
      }
    }

    /// <summary>
    /// Current L2
    /// </summary>

    public float I_L2
    {
      get { return i_L2; }
      set
      {
        i_L2 = value;
        Changed("I_L2");
      }
    }

    /// <summary>
    /// Current L3
    /// </summary>

    public float I_L3
    {
      get { return i_L3; }
      set
      {
        i_L3 = value;
        Changed("I_L3");
      }
    }

    /// <summary>
    /// Current through Neutral wire
    /// </summary>

    public float I_N
    {
      get { return i_N; }
      set
      {
        i_N = value;
        Changed("I_N");
      }
    }

    /// <summary>
    /// Current through protective grounding wire
    /// </summary>

    public float I_PE
    {
      get { return i_PE; }
      set
      {
        i_PE = value;
        Changed("I_PE");
      }
    }

    /// <summary>
    /// Differential current
    /// </summary>

    /// <summary>
    /// This is stored as given. The setter does not derive it from the phase currents, I_N or I_PE.
    /// </summary>
    public float I_Diff
    {
      get { return i_Diff; }
      set
      {
        i_Diff = value;
        Changed("I_Diff");
      }
    }

    /// <summary>
    /// Asymetrical Current
    /// </summary>

    /// <summary>
    /// Unlike the other current groups, the Min group below has no asymmetry entry. Only the live,
    /// mean, max and extreme groups carry one.
    /// </summary>
    public float I_Asym
    {
      get { return i_Asym; }
      set
      {
        i_Asym = value;
        Changed("I_Asym");
      }
    }
    #endregion [actual Effektivstrom]


    #region [Min Effektivstrom]
    /// <summary>
    /// Current L1
    /// </summary>

    /// <summary>
    /// The setter keeps no relation to I_L1. It neither compares the two nor updates one from the
    /// other.
    /// </summary>
    public float I_L1_Min
    {
      get { return i_L1_Min; }
      set
      {
        i_L1_Min = value;
        Changed("I_L1_Min");
      }
    }

    /// <summary>
    /// Current L2
    /// </summary>

    public float I_L2_Min
    {
      get { return i_L2_Min; }
      set
      {
        i_L2_Min = value;
        Changed("I_L2_Min");
      }
    }

    /// <summary>
    /// Current L3
    /// </summary>

    public float I_L3_Min
    {
      get { return i_L3_Min; }
      set
      {
        i_L3_Min = value;
        Changed("I_L3_Min");
      }
    }

    /// <summary>
    /// Current through Neutral wire
    /// </summary>

    public float I_N_Min
    {
      get { return i_N_Min; }
      set
      {
        i_N_Min = value;
        Changed("I_N_Min");
      }
    }

    /// <summary>
    /// Current through protective grounding wire
    /// </summary>

    public float I_PE_Min
    {
      get { return i_PE_Min; }
      set
      {
        i_PE_Min = value;
        Changed("I_PE_Min");
      }
    }

    /// <summary>
    /// Differential current
    /// </summary>

    public float I_Diff_Min
    {
      get { return i_Diff_Min; }
      set
      {
        i_Diff_Min = value;
        Changed("I_Diff_Min");
      }
    }
    #endregion [Min Effektivstrom]

    #region [Mittel Effektivstrom]
    /// <summary>
    /// Current L1
    /// </summary>

    public float I_L1_Mittel
    {
      get { return i_L1_Mittel; }
      set
      {
        i_L1_Mittel = value;
        Changed("I_L1_Mittel");
      }
    }

    /// <summary>
    /// Current L2
    /// </summary>

    public float I_L2_Mittel
    {
      get { return i_L2_Mittel; }
      set
      {
        i_L2_Mittel = value;
        Changed("I_L2_Mittel");
      }
    }

    /// <summary>
    /// Current L3
    /// </summary>

    public float I_L3_Mittel
    {
      get { return i_L3_Mittel; }
      set
      {
        i_L3_Mittel = value;
        Changed("I_L3_Mittel");
      }
    }

    /// <summary>
    /// Current through Neutral wire
    /// </summary>

    public float I_N_Mittel
    {
      get { return i_N_Mittel; }
      set
      {
        i_N_Mittel = value;
        Changed("I_N_Mittel");
      }
    }

    /// <summary>
    /// Current through protective grounding wire
    /// </summary>

    public float I_PE_Mittel
    {
      get { return i_PE_Mittel; }
      set
      {
        i_PE_Mittel = value;
        Changed("I_PE_Mittel");
      }
    }

    /// <summary>
    /// Differential current
    /// </summary>

    public float I_Diff_Mittel
    {
      get { return i_Diff_Mittel; }
      set
      {
        i_Diff_Mittel = value;
        Changed("I_Diff_Mittel");
      }
    }

    /// <summary>
    /// Asymetrical Current
    /// </summary>

    public float I_Asym_Mittel
    {
      get { return i_Asym_Mittel; }
      set
      {
        i_Asym_Mittel = value;
        Changed("I_Asym_Mittel");
      }
    }
    #endregion [Mittel Effektivstrom]

    #region [Max Effektivstrom]
    /// <summary>
    /// Current L1
    /// </summary>

    public float I_L1_Max
    {
      get { return i_L1_Max; }
      // This setter is written in a compact layout but behaves exactly like the others: store,
      // then notify.
      set { i_L1_Max = value;
      Changed("I_L1_Max");
      }
    }

    /// <summary>
    /// Current L2
    /// </summary>

    public float I_L2_Max
    {
      get { return i_L2_Max; }
      set
      {
        i_L2_Max = value;
        Changed("I_L2_Max");
      }
    }

    /// <summary>
    /// Current L3
    /// </summary>

    public float I_L3_Max
    {
      get { return i_L3_Max; }
      set
      {
        i_L3_Max = value;
        Changed("I_L3_Max");
      }
    }

    /// <summary>
    /// Current through Neutral wire
    /// </summary>

    public float I_N_Max
    {
      get { return i_N_Max; }
      set
      {
        i_N_Max = value;
        Changed("I_N_Max");
      }
    }

    /// <summary>
    /// Current through protective grounding wire
    /// </summary>

    public float I_PE_Max
    {
      get { return i_PE_Max; }
      set
      {
        i_PE_Max = value;
        Changed("I_PE_Max");
      }
    }

    /// <summary>
    /// Differential current
    /// </summary>

    public float I_Diff_Max
    {
      get { return i_Diff_Max; }
      set
      {
        i_Diff_Max = value;
        Changed("I_Diff_Max");
      }
    }

    /// <summary>
    /// Asymetrical Current
    /// </summary>

    public float I_Asym_Max
    {
      get { return i_Asym_Max; }
      set
      {
        i_Asym_Max = value;
        Changed("I_Asym_Max");
      }
    }
    #endregion [Max Effektivstrom]

    #region [extrem Min Effektivstrom]
    /// <summary>
    /// Current L1
    /// </summary>

    public float I_L1_ExtMin
    {
      get { return i_L1_ExtMin; }
      set
      {
        i_L1_ExtMin = value;
        Changed("I_L1_ExtMin");
      }
    }

    /// <summary>
    /// Current L2
    /// </summary>

    public float I_L2_ExtMin
    {
      get { return i_L2_ExtMin; }
      set
      {
        i_L2_ExtMin = value;
        Changed("I_L2_ExtMin");
      }
    }

    /// <summary>
    /// Current L3
    /// </summary>

    public float I_L3_ExtMin
    {
      get { return i_L3_ExtMin; }
      set
      {
        i_L3_ExtMin = value;
        Changed("I_L3_ExtMin");
      }
    }

    /// <summary>
    /// Current through Neutral wire
    /// </summary>

    public float I_N_ExtMin
    {
      get { return i_N_ExtMin; }
      set
      {
        i_N_ExtMin = value;
        Changed("I_N_ExtMin");
      }
    }

    /// <summary>
    /// Current through protective grounding wire
    /// </summary>

    public float I_PE_ExtMin
    {
      get { return i_PE_ExtMin; }
      set
      {
        i_PE_ExtMin = value;
        Changed("I_PE_ExtMin");
      }
    }

    /// <summary>
    /// Differential current
    /// </summary>

    public float I_Diff_ExtMin
    {
      get { return i_Diff_ExtMin; }
      set
      {
        i_Diff_ExtMin = value;
        Changed("I_Diff_ExtMin");
      }
    }

    /// <summary>
    /// Asymetrical Current
    /// </summary>

    /// <summary>
    /// This is set independently of I_Asym_Max and I_Asym. No ordering between them is checked.
    /// </summary>
    public float I_Asym_ExtMin
    {
      get { return i_Asym_ExtMin; }
      set
      {
        i_Asym_ExtMin = value;
        Changed("I_Asym_ExtMin");
      }
    }
    #endregion [extrem Min Effektivstrom]

    #region [extrem Max Effektivstrom]
    /// <summary>
    /// Current L1
    /// </summary>

    public float I_L1_ExtMax
    {
      get { return i_L1_ExtMax; }
      set
      {
        i_L1_ExtMax = value;
        Changed("I_L1_ExtMax");
      }
    }

    /// <summary>
    /// Current L2
    /// </summary>

    public float I_L2_ExtMax
    {
      get { return i_L2_ExtMax; }
      set
      {
        i_L2_ExtMax = value;
        Changed("I_L2_ExtMax");
      }
    }

    /// <summary>
    /// Current L3
    /// </summary>

    public float I_L3_ExtMax
    {
      get { return i_L3_ExtMax; }
      set
      {
        i_L3_ExtMax = value;
        Changed("I_L3_ExtMax");
      }
    }

    /// <summary>
    /// Current through Neutral wire
    /// </summary>

    public float I_N_ExtMax
    {
      get { return i_N_ExtMax; }
      set
      {
        i_N_ExtMax = value;
        Changed("I_N_ExtMax");
      }
    }

    /// <summary>
    /// Current through protective grounding wire
    /// </summary>

    public float I_PE_ExtMax
    {
      get { return i_PE_ExtMax; }
      set
      {
        i_PE_ExtMax = value;
        Changed("I_PE_ExtMax");
      }
    }

    /// <summary>
    /// Differential current
    /// </summary>

    public float I_Diff_ExtMax
    {
      get { return i_Diff_ExtMax; }
      set
      {
        i_Diff_ExtMax = value;
        Changed("I_Diff_ExtMax");
      }
    }

    /// <summary>
    /// Asymetrical Current
    /// </summary>

    public float I_Asym_ExtMax
    {
      get { return i_Asym_ExtMax; }
      set
      {
        i_Asym_ExtMax = value;
        Changed("I_Asym_ExtMax");
      }
    }
    #endregion [extrem Max Effektivstrom]

    #region [TS extrem Min/Max Effektivstrom]
    /// <summary>
    /// Timestamp Current L1 (Minimum)
    /// </summary>

    /// <summary>
    /// Timestamps here exist for L1, L2, L3, N and PE minima but only for L1 and L2 maxima. Other
    /// extreme currents have no timestamp property in this class.
    /// </summary>
    public System.DateTime TS_I_L1_ExtMin
    {
      get { return tS_I_L1_ExtMin; }
      set
      {
        // This only records the time given. It is not tied to the moment I_L1_ExtMin was last set.
        tS_I_L1_ExtMin = value;
        Changed("TS_I_L1_ExtMin");
      }
    }

    /// <summary>
    /// Timestamp Current L2 (Minimum)
    /// </summary>

    public System.DateTime TS_I_L2_ExtMin
    {
      get { return tS_I_L2_ExtMin; }
      set
      {
        tS_I_L2_ExtMin = value;
        Changed("TS_I_L2_ExtMin");
      }
    }

    /// <summary>
    /// Timestamp Current L3 (Minimum)
    /// </summary>

    public System.DateTime TS_I_L3_ExtMin
    {
      get { return tS_I_L3_ExtMin; }
      set
      {
        tS_I_L3_ExtMin = value;
        Changed("TS_I_L3_ExtMin");
      }
    }

    /// <summary>
    /// Timestamp Current through Neutral wire (Minimum)
    /// </summary>

    public System.DateTime TS_I_N_ExtMin
    {
      get { return tS_I_N_ExtMin; }
      set
      {
        tS_I_N_ExtMin = value;
        Changed("TS_I_N_ExtMin");
      }
    }

    /// <summary>
    /// Timestamp Current through protective grounding wire (Minimum)
    /// </summary>

    public System.DateTime TS_I_PE_ExtMin
    {
      get { return tS_I_PE_ExtMin; }
      set
      {
        tS_I_PE_ExtMin = value;
        Changed("TS_I_PE_ExtMin");
      }
    }

    /// <summary>
    /// Timestamp Current L1 (Maximum)
    /// </summary>

    public System.DateTime TS_I_L1_ExtMax
    {
      get { return tS_I_L1_ExtMax; }
      set
      {
        tS_I_L1_ExtMax = value;
        Changed("TS_I_L1_ExtMax");
      }
    }

    /// <summary>
    /// Timestamp Current  L2 (Maximum)
    /// </summary>

    public System.DateTime TS_I_L2_ExtMax
    {
      get { return tS_I_L2_ExtMax; }
      set
      {
        tS_I_L2_ExtMax = value;
        Changed("TS_I_L2_ExtMax");
      }
    }
    #endregion [TS extrem Min/Max Effektivstrom]

    #endregion Strom
  }
}
