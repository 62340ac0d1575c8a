namespace EMPQ_Control {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Analysis_50160_61000_Res {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Analysis_50160_61000_Res() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EMPQ_Control.Analysis_50160_61000_Res", typeof(Analysis_50160_61000_Res).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AnalysedateiPfad {
            get {
                return ResourceManager.GetString("AnalysedateiPfad", resourceCulture);
            }
        }
        
        internal static string AnzahlGrenzwertverletzungen {
            get {
                return ResourceManager.GetString("AnzahlGrenzwertverletzungen", resourceCulture);
            }
        }
        
        internal static string Details {
            get {
                return ResourceManager.GetString("Details", resourceCulture);
            }
        }
        
        internal static string Entry_VoltageDrop {
            get {
                return ResourceManager.GetString("Entry_VoltageDrop", resourceCulture);
            }
        }
        
        internal static string EntsprichtNichtDerNorm {
            get {
                return ResourceManager.GetString("EntsprichtNichtDerNorm", resourceCulture);
            }
        }
        
        internal static string FEHLER {
            get {
                return ResourceManager.GetString("FEHLER", resourceCulture);
            }
        }
        
        internal static string Header {
            get {
                return ResourceManager.GetString("Header", resourceCulture);
            }
        }
        
        internal static string Header_Ergebnis {
            get {
                return ResourceManager.GetString("Header_Ergebnis", resourceCulture);
            }
        }
        
        internal static string KeineSpannungseinbrüche {
            get {
                return ResourceManager.GetString("KeineSpannungseinbrüche", resourceCulture);
            }
        }
        
        internal static string Label_AnalyseHarmonische {
            get {
                return ResourceManager.GetString("Label_AnalyseHarmonische", resourceCulture);
            }
        }
        
        internal static string Label_Analyse_Freq {
            get {
                return ResourceManager.GetString("Label_Analyse_Freq", resourceCulture);
            }
        }
        
        internal static string Label_Analyse_Harmonische_Einzeln {
            get {
                return ResourceManager.GetString("Label_Analyse_Harmonische_Einzeln", resourceCulture);
            }
        }
        
        internal static string Label_Analyse_Spannung_Ln {
            get {
                return ResourceManager.GetString("Label_Analyse_Spannung_Ln", resourceCulture);
            }
        }
        
        internal static string Label_Analyse_THD_Ln {
            get {
                return ResourceManager.GetString("Label_Analyse_THD_Ln", resourceCulture);
            }
        }
        
        internal static string Label_Analyse_VoltageDrops_Ln {
            get {
                return ResourceManager.GetString("Label_Analyse_VoltageDrops_Ln", resourceCulture);
            }
        }
        
        internal static string Label_AnalysedateiPfad {
            get {
                return ResourceManager.GetString("Label_AnalysedateiPfad", resourceCulture);
            }
        }
        
        internal static string Label_Anayse_Asymmetrie {
            get {
                return ResourceManager.GetString("Label_Anayse_Asymmetrie", resourceCulture);
            }
        }
        
        internal static string Label_Dauer {
            get {
                return ResourceManager.GetString("Label_Dauer", resourceCulture);
            }
        }
        
        internal static string Label_Dauer_Gesamt {
            get {
                return ResourceManager.GetString("Label_Dauer_Gesamt", resourceCulture);
            }
        }
        
        internal static string Label_Endedatum {
            get {
                return ResourceManager.GetString("Label_Endedatum", resourceCulture);
            }
        }
        
        internal static string Label_Filename {
            get {
                return ResourceManager.GetString("Label_Filename", resourceCulture);
            }
        }
        
        internal static string Label_Gerät_SerNr {
            get {
                return ResourceManager.GetString("Label_Gerät_SerNr", resourceCulture);
            }
        }
        
        internal static string Label_Gerätename {
            get {
                return ResourceManager.GetString("Label_Gerätename", resourceCulture);
            }
        }
        
        internal static string Label_Gerätetyp {
            get {
                return ResourceManager.GetString("Label_Gerätetyp", resourceCulture);
            }
        }
        
        internal static string Label_Nennfrequenz {
            get {
                return ResourceManager.GetString("Label_Nennfrequenz", resourceCulture);
            }
        }
        
        internal static string Label_Nennspannung {
            get {
                return ResourceManager.GetString("Label_Nennspannung", resourceCulture);
            }
        }
        
        internal static string Label_Startdatum {
            get {
                return ResourceManager.GetString("Label_Startdatum", resourceCulture);
            }
        }
        
        internal static string Maximum {
            get {
                return ResourceManager.GetString("Maximum", resourceCulture);
            }
        }
        
        internal static string MinZeitOK {
            get {
                return ResourceManager.GetString("MinZeitOK", resourceCulture);
            }
        }
        
        internal static string Minimum {
            get {
                return ResourceManager.GetString("Minimum", resourceCulture);
            }
        }
        
        internal static string Mittelwert {
            get {
                return ResourceManager.GetString("Mittelwert", resourceCulture);
            }
        }
        
        internal static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        internal static string ObereGrenze {
            get {
                return ResourceManager.GetString("ObereGrenze", resourceCulture);
            }
        }
        
        internal static string Spannungseinbrüche_Ln {
            get {
                return ResourceManager.GetString("Spannungseinbrüche_Ln", resourceCulture);
            }
        }
        
        internal static string UntereGrenze {
            get {
                return ResourceManager.GetString("UntereGrenze", resourceCulture);
            }
        }
        
        internal static string Verteilungskurve_Asymmetrie {
            get {
                return ResourceManager.GetString("Verteilungskurve_Asymmetrie", resourceCulture);
            }
        }
        
        internal static string Verteilungskurve_Frequenz {
            get {
                return ResourceManager.GetString("Verteilungskurve_Frequenz", resourceCulture);
            }
        }
        
        internal static string Verteilungskurve_Spannung {
            get {
                return ResourceManager.GetString("Verteilungskurve_Spannung", resourceCulture);
            }
        }
        
        internal static string Verteilungskurve_THD {
            get {
                return ResourceManager.GetString("Verteilungskurve_THD", resourceCulture);
            }
        }
        
        internal static string ZeitGrenzwertverletzungen {
            get {
                return ResourceManager.GetString("ZeitGrenzwertverletzungen", resourceCulture);
            }
        }
    }
}
