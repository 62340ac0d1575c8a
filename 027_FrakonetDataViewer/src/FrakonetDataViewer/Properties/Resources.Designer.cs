namespace FrakonetDataViewer.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FrakonetDataViewer.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static string Aktuelle_Konfiguration_unter_0_speichern {
            get {
                return ResourceManager.GetString("Aktuelle_Konfiguration_unter_0_speichern", resourceCulture);
            }
        }
        
        internal static string Beim_Laden_der_Konfiguration_0_ist_folgender_Fehler_aufgetretenn {
            get {
                return ResourceManager.GetString("Beim_Laden_der_Konfiguration_0_ist_folgender_Fehler_aufgetretenn", resourceCulture);
            }
        }
        
        internal static string DataviewerKonfigurationsdateixml_xml {
            get {
                return ResourceManager.GetString("DataviewerKonfigurationsdateixml_xml", resourceCulture);
            }
        }
        
        internal static string Der_Parameter_0_ist_unbekannt {
            get {
                return ResourceManager.GetString("Der_Parameter_0_ist_unbekannt", resourceCulture);
            }
        }
        
        internal static string Der_Parameter_0_ist_ungültig {
            get {
                return ResourceManager.GetString("Der_Parameter_0_ist_ungültig", resourceCulture);
            }
        }
        
        internal static string Die_SetupDatei_0_wurde_nicht_gefunden {
            get {
                return ResourceManager.GetString("Die_SetupDatei_0_wurde_nicht_gefunden", resourceCulture);
            }
        }
        
        internal static string Export_fehlgeschlagen {
            get {
                return ResourceManager.GetString("Export_fehlgeschlagen", resourceCulture);
            }
        }
        
        internal static string FEHLER {
            get {
                return ResourceManager.GetString("FEHLER", resourceCulture);
            }
        }
        
        internal static string FRAKONETDataviewer_0_1 {
            get {
                return ResourceManager.GetString("FRAKONETDataviewer_0_1", resourceCulture);
            }
        }
        
        internal static string Für_den_Datenpunkt_0_mit_Einheit_1_wurde_keine_YAchse_gefunden_Der_DP_wird_ignoriert {
            get {
                return ResourceManager.GetString("Für_den_Datenpunkt_0_mit_Einheit_1_wurde_keine_YAchse_gefunden_Der_DP_wird_ignoriert", resourceCulture);
            }
        }
        
        internal static string Konfiguration_speichern {
            get {
                return ResourceManager.GetString("Konfiguration_speichern", resourceCulture);
            }
        }
        
        internal static string Neue_Konfiguration_erstellen {
            get {
                return ResourceManager.GetString("Neue_Konfiguration_erstellen", resourceCulture);
            }
        }
        
        internal static string Wollen_Sie_die_aktuelle_Konfiguration_vorher_speichern {
            get {
                return ResourceManager.GetString("Wollen_Sie_die_aktuelle_Konfiguration_vorher_speichern", resourceCulture);
            }
        }
    }
}
