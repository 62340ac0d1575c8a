namespace EMPQ_Control {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ConfigEreignisse_Res {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ConfigEreignisse_Res() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EMPQ_Control.ConfigEreignisse_Res", typeof(ConfigEreignisse_Res).Assembly);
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
        
        internal static string ActionNameLeer {
            get {
                return ResourceManager.GetString("ActionNameLeer", resourceCulture);
            }
        }
        
        internal static string AktionNameBereitsVerwendet {
            get {
                return ResourceManager.GetString("AktionNameBereitsVerwendet", resourceCulture);
            }
        }
        
        internal static string AktionWurdeSchonAusgewählt {
            get {
                return ResourceManager.GetString("AktionWurdeSchonAusgewählt", resourceCulture);
            }
        }
        
        internal static string AllePhasen {
            get {
                return ResourceManager.GetString("AllePhasen", resourceCulture);
            }
        }
        
        internal static string AnalyseNurMitZeiteriegnissVerknüpfbar {
            get {
                return ResourceManager.GetString("AnalyseNurMitZeiteriegnissVerknüpfbar", resourceCulture);
            }
        }
        
        internal static string AnzahlWerteZuHoch {
            get {
                return ResourceManager.GetString("AnzahlWerteZuHoch", resourceCulture);
            }
        }
        
        internal static string AnzeigedauerAuswählen {
            get {
                return ResourceManager.GetString("AnzeigedauerAuswählen", resourceCulture);
            }
        }
        
        internal static string DruckertypAuswählen {
            get {
                return ResourceManager.GetString("DruckertypAuswählen", resourceCulture);
            }
        }
        
        internal static string EventPowerOffNotAllowed {
            get {
                return ResourceManager.GetString("EventPowerOffNotAllowed", resourceCulture);
            }
        }
        
        internal static string HystereseGrößerLimit {
            get {
                return ResourceManager.GetString("HystereseGrößerLimit", resourceCulture);
            }
        }
        
        internal static string KeinAktionstypAusgewählt {
            get {
                return ResourceManager.GetString("KeinAktionstypAusgewählt", resourceCulture);
            }
        }
        
        internal static string KeineAktionAusgewählt {
            get {
                return ResourceManager.GetString("KeineAktionAusgewählt", resourceCulture);
            }
        }
        
        internal static string KeineIntervalldauerAusgewählt {
            get {
                return ResourceManager.GetString("KeineIntervalldauerAusgewählt", resourceCulture);
            }
        }
        
        internal static string KeineMesspunkteAusgewählt {
            get {
                return ResourceManager.GetString("KeineMesspunkteAusgewählt", resourceCulture);
            }
        }
        
        internal static string KeinEreignisTypAusgewählt {
            get {
                return ResourceManager.GetString("KeinEreignisTypAusgewählt", resourceCulture);
            }
        }
        
        internal static string KeineÄnderungsquelleAusgewählt {
            get {
                return ResourceManager.GetString("KeineÄnderungsquelleAusgewählt", resourceCulture);
            }
        }
        
        internal static string KeinMesswertAusgewählt {
            get {
                return ResourceManager.GetString("KeinMesswertAusgewählt", resourceCulture);
            }
        }
        
        internal static string KeinZeitereignisAusgewählt {
            get {
                return ResourceManager.GetString("KeinZeitereignisAusgewählt", resourceCulture);
            }
        }
        
        internal static string KeinZählerAusgewählt {
            get {
                return ResourceManager.GetString("KeinZählerAusgewählt", resourceCulture);
            }
        }
        
        internal static string LimitGrenzenVerletzt {
            get {
                return ResourceManager.GetString("LimitGrenzenVerletzt", resourceCulture);
            }
        }
        
        internal static string MsgActionExists {
            get {
                return ResourceManager.GetString("MsgActionExists", resourceCulture);
            }
        }
        
        internal static string MsgEreignisFürENAnalyseZuKurz {
            get {
                return ResourceManager.GetString("MsgEreignisFürENAnalyseZuKurz", resourceCulture);
            }
        }
        
        internal static string MsgErrorAddHamonics {
            get {
                return ResourceManager.GetString("MsgErrorAddHamonics", resourceCulture);
            }
        }
        
        internal static string MsgEventControlledActionExists {
            get {
                return ResourceManager.GetString("MsgEventControlledActionExists", resourceCulture);
            }
        }
        
        internal static string MsgEventExists {
            get {
                return ResourceManager.GetString("MsgEventExists", resourceCulture);
            }
        }
        
        internal static string MsgHeaderERROR {
            get {
                return ResourceManager.GetString("MsgHeaderERROR", resourceCulture);
            }
        }
        
        internal static string MsgHeaderWARNUNG {
            get {
                return ResourceManager.GetString("MsgHeaderWARNUNG", resourceCulture);
            }
        }
        
        internal static string MsgMaxActions {
            get {
                return ResourceManager.GetString("MsgMaxActions", resourceCulture);
            }
        }
        
        internal static string MsgMaxEventControlledActions {
            get {
                return ResourceManager.GetString("MsgMaxEventControlledActions", resourceCulture);
            }
        }
        
        internal static string MsgMaxEvents {
            get {
                return ResourceManager.GetString("MsgMaxEvents", resourceCulture);
            }
        }
        
        internal static string MsgMaxMeteringMPs {
            get {
                return ResourceManager.GetString("MsgMaxMeteringMPs", resourceCulture);
            }
        }
        
        internal static string MsgMesspunktExistiertBereits {
            get {
                return ResourceManager.GetString("MsgMesspunktExistiertBereits", resourceCulture);
            }
        }
        
        internal static string NurEineAnalyseZulässig {
            get {
                return ResourceManager.GetString("NurEineAnalyseZulässig", resourceCulture);
            }
        }
        
        internal static string PrinterIPAddrUngültig {
            get {
                return ResourceManager.GetString("PrinterIPAddrUngültig", resourceCulture);
            }
        }
        
        internal static string PrinterKeinDNS {
            get {
                return ResourceManager.GetString("PrinterKeinDNS", resourceCulture);
            }
        }
        
        internal static string PrinterServernameUngültig {
            get {
                return ResourceManager.GetString("PrinterServernameUngültig", resourceCulture);
            }
        }
        
        internal static string S0_AusgangAuswählen {
            get {
                return ResourceManager.GetString("S0_AusgangAuswählen", resourceCulture);
            }
        }
        
        internal static string TooltipLimit_BoolValue {
            get {
                return ResourceManager.GetString("TooltipLimit_BoolValue", resourceCulture);
            }
        }
        
        internal static string TooltipLimit_FloatValue {
            get {
                return ResourceManager.GetString("TooltipLimit_FloatValue", resourceCulture);
            }
        }
        
        internal static string Type_ACT_EMAIL {
            get {
                return ResourceManager.GetString("Type_ACT_EMAIL", resourceCulture);
            }
        }
        
        internal static string Type_ACT_NONE {
            get {
                return ResourceManager.GetString("Type_ACT_NONE", resourceCulture);
            }
        }
        
        internal static string UngültigeEMailAdresse {
            get {
                return ResourceManager.GetString("UngültigeEMailAdresse", resourceCulture);
            }
        }
        
        internal static string UngültigeFAXNr {
            get {
                return ResourceManager.GetString("UngültigeFAXNr", resourceCulture);
            }
        }
        
        internal static string UngültigeSMSNr {
            get {
                return ResourceManager.GetString("UngültigeSMSNr", resourceCulture);
            }
        }
        
        internal static string ZählerAuswählen {
            get {
                return ResourceManager.GetString("ZählerAuswählen", resourceCulture);
            }
        }
    }
}
