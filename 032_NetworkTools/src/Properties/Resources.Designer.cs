namespace Network_Tools.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Network_Tools.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static string Adressbereich_für_DeepSearch_zu_groß {
            get {
                return ResourceManager.GetString("Adressbereich_für_DeepSearch_zu_groß", resourceCulture);
            }
        }
        
        internal static string Der_Adressbereich_ist_zu_groß_Bitte_reduzieren_Sie_den_Adressbereich {
            get {
                return ResourceManager.GetString("Der_Adressbereich_ist_zu_groß_Bitte_reduzieren_Sie_den_Adressbereich", resourceCulture);
            }
        }
        
        internal static string Die_Scandauer_wird_voraussichtlich_0_Minuten_betragen {
            get {
                return ResourceManager.GetString("Die_Scandauer_wird_voraussichtlich_0_Minuten_betragen", resourceCulture);
            }
        }
        
        internal static string Ermittle_MACAdresse_von_IPAdresse_0_1_von_2 {
            get {
                return ResourceManager.GetString("Ermittle_MACAdresse_von_IPAdresse_0_1_von_2", resourceCulture);
            }
        }
        
        internal static string FEHLER {
            get {
                return ResourceManager.GetString("FEHLER", resourceCulture);
            }
        }
        
        internal static string Scan_abgeschlossen_0_Geräte_gefunden {
            get {
                return ResourceManager.GetString("Scan_abgeschlossen_0_Geräte_gefunden", resourceCulture);
            }
        }
        
        internal static string Scan_gestartet {
            get {
                return ResourceManager.GetString("Scan_gestartet", resourceCulture);
            }
        }
        
        internal static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        internal static string Ungültige_max_IPAdresse {
            get {
                return ResourceManager.GetString("Ungültige_max_IPAdresse", resourceCulture);
            }
        }
        
        internal static string Ungültige_min_IPAdresse {
            get {
                return ResourceManager.GetString("Ungültige_min_IPAdresse", resourceCulture);
            }
        }
        
        internal static string WARNUNG {
            get {
                return ResourceManager.GetString("WARNUNG", resourceCulture);
            }
        }
    }
}
