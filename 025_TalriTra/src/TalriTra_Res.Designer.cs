namespace TalriTra {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class TalriTra_Res {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TalriTra_Res() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TalriTra.TalriTra_Res", typeof(TalriTra_Res).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ABS ähnelt.
        /// </summary>
        internal static string ABS {
            get {
                return ResourceManager.GetString("ABS", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ANZ ähnelt.
        /// </summary>
        internal static string ANZ {
            get {
                return ResourceManager.GetString("ANZ", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ANZÄND ähnelt.
        /// </summary>
        internal static string ANZÄND {
            get {
                return ResourceManager.GetString("ANZÄND", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die CSV-Import ähnelt.
        /// </summary>
        internal static string CSVImport {
            get {
                return ResourceManager.GetString("CSVImport", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die DIFF ähnelt.
        /// </summary>
        internal static string DIFF {
            get {
                return ResourceManager.GetString("DIFF", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die EIB Gerät ähnelt.
        /// </summary>
        internal static string EIB_Gerät {
            get {
                return ResourceManager.GetString("EIB_Gerät", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die EIB Koppler ähnelt.
        /// </summary>
        internal static string EIB_Koppler {
            get {
                return ResourceManager.GetString("EIB_Koppler", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die EMF 1102 MWS ähnelt.
        /// </summary>
        internal static string EMF1102MWS {
            get {
                return ResourceManager.GetString("EMF1102MWS", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die EMIS 1500 interner Koppler ähnelt.
        /// </summary>
        internal static string EMIS1500intererKoppler {
            get {
                return ResourceManager.GetString("EMIS1500intererKoppler", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die EMMC 2200 Koppler ähnelt.
        /// </summary>
        internal static string EMMC2200Koppler {
            get {
                return ResourceManager.GetString("EMMC2200Koppler", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die EMPQ 1500 MWS ähnelt.
        /// </summary>
        internal static string EMPQ1500MWS {
            get {
                return ResourceManager.GetString("EMPQ1500MWS", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die EMPQ 2300 Koppler ähnelt.
        /// </summary>
        internal static string EMPQ2300Koppler {
            get {
                return ResourceManager.GetString("EMPQ2300Koppler", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die EMT 1101 Koppler ähnelt.
        /// </summary>
        internal static string EMT1101Koppler {
            get {
                return ResourceManager.GetString("EMT1101Koppler", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die EREIG ähnelt.
        /// </summary>
        internal static string EREIG {
            get {
                return ResourceManager.GetString("EREIG", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die FEHLER: Adresse existiert nicht im Gerät ähnelt.
        /// </summary>
        internal static string FEHLER_Adresse_existiert_nicht_im_Gerät {
            get {
                return ResourceManager.GetString("FEHLER_Adresse_existiert_nicht_im_Gerät", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die FEHLER: Datenpunkt existiert nicht ähnelt.
        /// </summary>
        internal static string FEHLER_Datenpunkt_existiert_nicht {
            get {
                return ResourceManager.GetString("FEHLER_Datenpunkt_existiert_nicht", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die FEHLER: Gerät nicht erreichbar ähnelt.
        /// </summary>
        internal static string FEHLER_Gerät_nicht_erreichbar {
            get {
                return ResourceManager.GetString("FEHLER_Gerät_nicht_erreichbar", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die FEHLER: MbusCodeF ist ungültig ähnelt.
        /// </summary>
        internal static string FEHLER_MbusCodeF_ist_ungültig {
            get {
                return ResourceManager.GetString("FEHLER_MbusCodeF_ist_ungültig", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die FEHLER: Unbekannter Fehler ähnelt.
        /// </summary>
        internal static string FEHLER_Unbekannter_Fehler {
            get {
                return ResourceManager.GetString("FEHLER_Unbekannter_Fehler", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die FEHLER: Unbekannter Fehler {0} ähnelt.
        /// </summary>
        internal static string FEHLER_Unbekannter_Fehler_0 {
            get {
                return ResourceManager.GetString("FEHLER_Unbekannter_Fehler_0", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die FEHLER: Ungültiger Gleitkommawert ähnelt.
        /// </summary>
        internal static string FEHLER_Ungültiger_Gleitkommawert {
            get {
                return ResourceManager.GetString("FEHLER_Ungültiger_Gleitkommawert", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die FEHLER: Wert ist noch nicht verfügbar ähnelt.
        /// </summary>
        internal static string FEHLER_Wert_ist_noch_nicht_verfügbar {
            get {
                return ResourceManager.GetString("FEHLER_Wert_ist_noch_nicht_verfügbar", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die FEHLER: Wert kann nicht berrechnet werden ähnelt.
        /// </summary>
        internal static string FEHLER_Wert_kann_nicht_berrechnet_werden {
            get {
                return ResourceManager.GetString("FEHLER_Wert_kann_nicht_berrechnet_werden", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die IDLE ähnelt.
        /// </summary>
        internal static string IDLE {
            get {
                return ResourceManager.GetString("IDLE", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die MAX ähnelt.
        /// </summary>
        internal static string MAX {
            get {
                return ResourceManager.GetString("MAX", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die MBUSSPEZ ähnelt.
        /// </summary>
        internal static string MBUSSPEZ {
            get {
                return ResourceManager.GetString("MBUSSPEZ", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die MIN ähnelt.
        /// </summary>
        internal static string MIN {
            get {
                return ResourceManager.GetString("MIN", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die MITTEL ähnelt.
        /// </summary>
        internal static string MITTEL {
            get {
                return ResourceManager.GetString("MITTEL", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Manuelle Eingabe ähnelt.
        /// </summary>
        internal static string Manual_Input {
            get {
                return ResourceManager.GetString("Manual_Input", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mbus Gerät ähnelt.
        /// </summary>
        internal static string Mbus_Gerät {
            get {
                return ResourceManager.GetString("Mbus_Gerät", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mbus Koppler ähnelt.
        /// </summary>
        internal static string Mbus_Koppler {
            get {
                return ResourceManager.GetString("Mbus_Koppler", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ModBus Gerät ähnelt.
        /// </summary>
        internal static string ModBus_Gerät {
            get {
                return ResourceManager.GetString("ModBus_Gerät", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Modbus-IP-Gerät ähnelt.
        /// </summary>
        internal static string ModBus_IP_Gerät {
            get {
                return ResourceManager.GetString("ModBus_IP_Gerät", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Modbus Koppler ähnelt.
        /// </summary>
        internal static string Modbus_Koppler {
            get {
                return ResourceManager.GetString("Modbus_Koppler", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Modbus-TCP-Koppler ähnelt.
        /// </summary>
        internal static string Modbus_TCP_Koppler {
            get {
                return ResourceManager.GetString("Modbus_TCP_Koppler", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK: Interpolierter Wert wurde automatisch eingefügt ähnelt.
        /// </summary>
        internal static string OK_Interpolierter_Wert_wurde_automatisch_eingefügt {
            get {
                return ResourceManager.GetString("OK_Interpolierter_Wert_wurde_automatisch_eingefügt", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK: Mehr als 128 Werte pro Intervall erfasst ähnelt.
        /// </summary>
        internal static string OK_Mehr_als_128_Werte_pro_Intervall_erfasst {
            get {
                return ResourceManager.GetString("OK_Mehr_als_128_Werte_pro_Intervall_erfasst", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK: Mehr als 16 Werte pro Intervall erfasst ähnelt.
        /// </summary>
        internal static string OK_Mehr_als_16_Werte_pro_Intervall_erfasst {
            get {
                return ResourceManager.GetString("OK_Mehr_als_16_Werte_pro_Intervall_erfasst", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK: Mehr als 1 Wert pro Intervall erfasst ähnelt.
        /// </summary>
        internal static string OK_Mehr_als_1_Wert_pro_Intervall_erfasst {
            get {
                return ResourceManager.GetString("OK_Mehr_als_1_Wert_pro_Intervall_erfasst", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK: Mehr als 2 Werte pro Intervall erfasst ähnelt.
        /// </summary>
        internal static string OK_Mehr_als_2_Werte_pro_Intervall_erfasst {
            get {
                return ResourceManager.GetString("OK_Mehr_als_2_Werte_pro_Intervall_erfasst", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK: Mehr als 32 Werte pro Intervall erfasst ähnelt.
        /// </summary>
        internal static string OK_Mehr_als_32_Werte_pro_Intervall_erfasst {
            get {
                return ResourceManager.GetString("OK_Mehr_als_32_Werte_pro_Intervall_erfasst", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK: Mehr als 4 Werte pro Intervall erfasst ähnelt.
        /// </summary>
        internal static string OK_Mehr_als_4_Werte_pro_Intervall_erfasst {
            get {
                return ResourceManager.GetString("OK_Mehr_als_4_Werte_pro_Intervall_erfasst", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK: Mehr als 64 Werte pro Intervall erfasst ähnelt.
        /// </summary>
        internal static string OK_Mehr_als_64_Werte_pro_Intervall_erfasst {
            get {
                return ResourceManager.GetString("OK_Mehr_als_64_Werte_pro_Intervall_erfasst", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK: Mehr als 8 Werte pro Intervall erfasst ähnelt.
        /// </summary>
        internal static string OK_Mehr_als_8_Werte_pro_Intervall_erfasst {
            get {
                return ResourceManager.GetString("OK_Mehr_als_8_Werte_pro_Intervall_erfasst", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK: Negativer Zählersprung Wert wurde ignoriert ähnelt.
        /// </summary>
        internal static string OK_Negativer_Zählersprung_Wert_wurde_ignoriert {
            get {
                return ResourceManager.GetString("OK_Negativer_Zählersprung_Wert_wurde_ignoriert", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK: Positiver Zählersprung Wert wurde ignoriert ähnelt.
        /// </summary>
        internal static string OK_Positiver_Zählersprung_Wert_wurde_ignoriert {
            get {
                return ResourceManager.GetString("OK_Positiver_Zählersprung_Wert_wurde_ignoriert", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK: Wert wurde interpoliert da Adresse im Gerät nicht existiert ähnelt.
        /// </summary>
        internal static string OK_Wert_wurde_interpoliert_da_Adresse_im_Gerät_nicht_existiert {
            get {
                return ResourceManager.GetString("OK_Wert_wurde_interpoliert_da_Adresse_im_Gerät_nicht_existiert", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK: Wert wurde interpoliert da Gerät nicht erreichbar ähnelt.
        /// </summary>
        internal static string OK_Wert_wurde_interpoliert_da_Gerät_nicht_erreichbar {
            get {
                return ResourceManager.GetString("OK_Wert_wurde_interpoliert_da_Gerät_nicht_erreichbar", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK: Wert wurde interpoliert da Wert noch nicht verfügbar ist ähnelt.
        /// </summary>
        internal static string OK_Wert_wurde_interpoliert_da_Wert_noch_nicht_verfügbar_ist {
            get {
                return ResourceManager.GetString("OK_Wert_wurde_interpoliert_da_Wert_noch_nicht_verfügbar_ist", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK: Wert wurde interpoliert da der Datenpunkt nicht existiert ähnelt.
        /// </summary>
        internal static string OK_Wert_wurde_interpoliert_da_der_Datenpunkt_nicht_existiert {
            get {
                return ResourceManager.GetString("OK_Wert_wurde_interpoliert_da_der_Datenpunkt_nicht_existiert", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK: Wert wurde interpoliert da der Gletkommawert ungültig ist ähnelt.
        /// </summary>
        internal static string OK_Wert_wurde_interpoliert_da_der_Gletkommawert_ungültig_ist {
            get {
                return ResourceManager.GetString("OK_Wert_wurde_interpoliert_da_der_Gletkommawert_ungültig_ist", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK: Wert wurde interpoliert da der MbusCodeF ungültig ist ähnelt.
        /// </summary>
        internal static string OK_Wert_wurde_interpoliert_da_der_MbusCodeF_ungültig_ist {
            get {
                return ResourceManager.GetString("OK_Wert_wurde_interpoliert_da_der_MbusCodeF_ungültig_ist", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK: Wert wurde interpoliert da der Wert nicht berechnet werden konnte ähnelt.
        /// </summary>
        internal static string OK_Wert_wurde_interpoliert_da_der_Wert_nicht_berechnet_werden_konnte {
            get {
                return ResourceManager.GetString("OK_Wert_wurde_interpoliert_da_der_Wert_nicht_berechnet_werden_konnte", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK: Wert wurde manuell geändert ähnelt.
        /// </summary>
        internal static string OK_Wert_wurde_manuell_geändert {
            get {
                return ResourceManager.GetString("OK_Wert_wurde_manuell_geändert", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK: Wert wurde nachträglich eingefügt ähnelt.
        /// </summary>
        internal static string OK_Wert_wurde_nachträglich_eingefügt {
            get {
                return ResourceManager.GetString("OK_Wert_wurde_nachträglich_eingefügt", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ONLINE ähnelt.
        /// </summary>
        internal static string ONLINE {
            get {
                return ResourceManager.GetString("ONLINE", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die PLMASTER ähnelt.
        /// </summary>
        internal static string PLMASTER {
            get {
                return ResourceManager.GetString("PLMASTER", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die PROZ ähnelt.
        /// </summary>
        internal static string PROZ {
            get {
                return ResourceManager.GetString("PROZ", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die RS232-Adapter ähnelt.
        /// </summary>
        internal static string RS232_Adapter {
            get {
                return ResourceManager.GetString("RS232_Adapter", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die DS{0} GR{1} DP{2} ähnelt.
        /// </summary>
        internal static string SysIdStr {
            get {
                return ResourceManager.GetString("SysIdStr", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Typisiertes Modbus-Gerät ({0}) ähnelt.
        /// </summary>
        internal static string Typisiertes_Modbus_Gerät {
            get {
                return ResourceManager.GetString("Typisiertes_Modbus_Gerät", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Unbekannt ähnelt.
        /// </summary>
        internal static string Unbekannt {
            get {
                return ResourceManager.GetString("Unbekannt", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Virtueller Buskoppler ähnelt.
        /// </summary>
        internal static string VirtuellerBK {
            get {
                return ResourceManager.GetString("VirtuellerBK", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Virtueller Datensammler ähnelt.
        /// </summary>
        internal static string VirtuellerDS {
            get {
                return ResourceManager.GetString("VirtuellerDS", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ZÄHL ähnelt.
        /// </summary>
        internal static string ZÄHL {
            get {
                return ResourceManager.GetString("ZÄHL", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ÄND ähnelt.
        /// </summary>
        internal static string ÄND {
            get {
                return ResourceManager.GetString("ÄND", resourceCulture);
            }
        }
    }
}
