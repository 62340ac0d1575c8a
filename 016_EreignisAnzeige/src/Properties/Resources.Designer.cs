namespace EreignisAnzeige.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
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
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EreignisAnzeige.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static string ErrorMsgExport {
            get {
                return ResourceManager.GetString("ErrorMsgExport", resourceCulture);
            }
        }
        
        internal static string ErrorMsgHeader {
            get {
                return ResourceManager.GetString("ErrorMsgHeader", resourceCulture);
            }
        }
        
        internal static string ExpHeader1 {
            get {
                return ResourceManager.GetString("ExpHeader1", resourceCulture);
            }
        }
        
        internal static string ExpHeader2 {
            get {
                return ResourceManager.GetString("ExpHeader2", resourceCulture);
            }
        }
        
        internal static string ExpHeader3 {
            get {
                return ResourceManager.GetString("ExpHeader3", resourceCulture);
            }
        }
        
        internal static string HeaderText {
            get {
                return ResourceManager.GetString("HeaderText", resourceCulture);
            }
        }
        
        internal static string Kategorie_Alle {
            get {
                return ResourceManager.GetString("Kategorie_Alle", resourceCulture);
            }
        }
        
        internal static string Kategorie_Applikation {
            get {
                return ResourceManager.GetString("Kategorie_Applikation", resourceCulture);
            }
        }
        
        internal static string Kategorie_IO_Module {
            get {
                return ResourceManager.GetString("Kategorie_IO_Module", resourceCulture);
            }
        }
        
        internal static string Kategorie_Kundenmeldung {
            get {
                return ResourceManager.GetString("Kategorie_Kundenmeldung", resourceCulture);
            }
        }
        
        internal static string Kategorie_PCD_Steuergeräte {
            get {
                return ResourceManager.GetString("Kategorie_PCD_Steuergeräte", resourceCulture);
            }
        }
        
        internal static string Kategorie_Serversystem {
            get {
                return ResourceManager.GetString("Kategorie_Serversystem", resourceCulture);
            }
        }
        
        internal static string StatTxtEreignisseWerdenGelesen {
            get {
                return ResourceManager.GetString("StatTxtEreignisseWerdenGelesen", resourceCulture);
            }
        }
        
        internal static string StatTxtEreignisseWerdenGelesen_Start {
            get {
                return ResourceManager.GetString("StatTxtEreignisseWerdenGelesen_Start", resourceCulture);
            }
        }
        
        internal static string StatTxtFehlerGetEreignis {
            get {
                return ResourceManager.GetString("StatTxtFehlerGetEreignis", resourceCulture);
            }
        }
        
        internal static string StatTxtKeineNeuerenEreignisse {
            get {
                return ResourceManager.GetString("StatTxtKeineNeuerenEreignisse", resourceCulture);
            }
        }
    }
}
