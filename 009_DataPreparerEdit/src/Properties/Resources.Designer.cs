namespace DataPreparerEdit.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DataPreparerEdit.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static string Alle_Änderungen_wurden_erfolgreich_ausgeführt {
            get {
                return ResourceManager.GetString("Alle_Änderungen_wurden_erfolgreich_ausgeführt", resourceCulture);
            }
        }
        
        internal static string BESTÄTIGEN {
            get {
                return ResourceManager.GetString("BESTÄTIGEN", resourceCulture);
            }
        }
        
        internal static string Beim_Ausführen_des_Änderungsscriptes_ist_ein_Fehler_aufgetreten {
            get {
                return ResourceManager.GetString("Beim_Ausführen_des_Änderungsscriptes_ist_ein_Fehler_aufgetreten", resourceCulture);
            }
        }
        
        internal static string Beim_Ausführen_des_Änderungsscriptes_ist_folgender_Fehler_aufgetretenn0 {
            get {
                return ResourceManager.GetString("Beim_Ausführen_des_Änderungsscriptes_ist_folgender_Fehler_aufgetretenn0", resourceCulture);
            }
        }
        
        internal static string Beim_Einlesen_der_ZählerBeschreibung_ist_folgender_Fehler_aufgetretenn {
            get {
                return ResourceManager.GetString("Beim_Einlesen_der_ZählerBeschreibung_ist_folgender_Fehler_aufgetretenn", resourceCulture);
            }
        }
        
        internal static string Beim_Lesen_der_Zählerwerte_aus_der_Datenbank_ist_folgender_Fehler_aufgetretenn {
            get {
                return ResourceManager.GetString("Beim_Lesen_der_Zählerwerte_aus_der_Datenbank_ist_folgender_Fehler_aufgetretenn", resourceCulture);
            }
        }
        
        internal static string Beim_Lesen_des_Scriptes_von_0_ist_folgender_Fehler_aufgetretenn1 {
            get {
                return ResourceManager.GetString("Beim_Lesen_des_Scriptes_von_0_ist_folgender_Fehler_aufgetretenn1", resourceCulture);
            }
        }
        
        internal static string Beim_Löschen_der_Einträge_des_aktuell_gewählten_Datenpunktes_ist_folgender_Fehler_aufgetretenn0 {
            get {
                return ResourceManager.GetString("Beim_Löschen_der_Einträge_des_aktuell_gewählten_Datenpunktes_ist_folgender_Fehler_aufgetretenn0", resourceCulture);
            }
        }
        
        internal static string Beim_Schreiben_der_Messwerte_in_die_Datenbank_ist_ein_Fehler_aufgetreten {
            get {
                return ResourceManager.GetString("Beim_Schreiben_der_Messwerte_in_die_Datenbank_ist_ein_Fehler_aufgetreten", resourceCulture);
            }
        }
        
        internal static string Beim_Schreiben_der_Messwerte_in_die_Datenbank_ist_folgender_Fehler_aufgetretenn0 {
            get {
                return ResourceManager.GetString("Beim_Schreiben_der_Messwerte_in_die_Datenbank_ist_folgender_Fehler_aufgetretenn0", resourceCulture);
            }
        }
        
        internal static string Beim_Schreiben_des_Scriptes_in_0_ist_folgender_Fehler_aufgetretenn1 {
            get {
                return ResourceManager.GetString("Beim_Schreiben_des_Scriptes_in_0_ist_folgender_Fehler_aufgetretenn1", resourceCulture);
            }
        }
        
        internal static string Beim_Speichern_des_Änderungsscriptes_ist_folgender_Fehler_aufgetreten {
            get {
                return ResourceManager.GetString("Beim_Speichern_des_Änderungsscriptes_ist_folgender_Fehler_aufgetreten", resourceCulture);
            }
        }
        
        internal static string Bisher_wurden_keine_Änderungen_im_Änderungsscript_protokolliert {
            get {
                return ResourceManager.GetString("Bisher_wurden_keine_Änderungen_im_Änderungsscript_protokolliert", resourceCulture);
            }
        }
        
        internal static string Bitte_stellen_Sie_zuerst_den_Zeitbereich_ein {
            get {
                return ResourceManager.GetString("Bitte_stellen_Sie_zuerst_den_Zeitbereich_ein", resourceCulture);
            }
        }
        
        internal static string Bitte_wählen_Sie_zuerst_einen_Datenpunkt_aus {
            get {
                return ResourceManager.GetString("Bitte_wählen_Sie_zuerst_einen_Datenpunkt_aus", resourceCulture);
            }
        }
        
        internal static string Daten_von_DP_0_werden_ab_dem_1_gelöscht {
            get {
                return ResourceManager.GetString("Daten_von_DP_0_werden_ab_dem_1_gelöscht", resourceCulture);
            }
        }
        
        internal static string Daten_von_DP_0_wurden_erfolgreich_gelöscht {
            get {
                return ResourceManager.GetString("Daten_von_DP_0_wurden_erfolgreich_gelöscht", resourceCulture);
            }
        }
        
        internal static string Daten_von_DP_0konnten_nicht_gelöscht_werden {
            get {
                return ResourceManager.GetString("Daten_von_DP_0konnten_nicht_gelöscht_werden", resourceCulture);
            }
        }
        
        internal static string Der_Eintrag_0_ist_kein_gültiger_DataCorrectionEntry {
            get {
                return ResourceManager.GetString("Der_Eintrag_0_ist_kein_gültiger_DataCorrectionEntry", resourceCulture);
            }
        }
        
        internal static string Der_Systempfad_konnte_nicht_ermittelt_werden {
            get {
                return ResourceManager.GetString("Der_Systempfad_konnte_nicht_ermittelt_werden", resourceCulture);
            }
        }
        
        internal static string Der_eingegebene_Korrekturwert_ergibt_keine_Veränderung {
            get {
                return ResourceManager.GetString("Der_eingegebene_Korrekturwert_ergibt_keine_Veränderung", resourceCulture);
            }
        }
        
        internal static string Die_Korrekturwerte_ergeben_keine_Veränderung {
            get {
                return ResourceManager.GetString("Die_Korrekturwerte_ergeben_keine_Veränderung", resourceCulture);
            }
        }
        
        internal static string Es_werden_jetzt_alle_0_im_Änderungsscript_eingetragenen_Änderungen_auf_die_Datenbank_angewendet_Dies_kann_einige_Minuten_dauernnnÄnderungen_jetzt_anwenden {
            get {
                return ResourceManager.GetString("Es_werden_jetzt_alle_0_im_Änderungsscript_eingetragenen_Änderungen_auf_die_Datenbank_angewendet_Dies_kann_einige_Minuten_dauernnnÄnderungen_jetzt_anwenden", resourceCulture);
            }
        }
        
        internal static string Es_werden_nun_die_Einträge_des_aktuell_gewählten_Datenpunktes_ab_dem_0_gelöscht_damit_sie_beim_nächsten_Import_neu_importiert_werden_könnenn_Einträge_jetzt_löschen {
            get {
                return ResourceManager.GetString("Es_werden_nun_die_Einträge_des_aktuell_gewählten_Datenpunktes_ab_dem_0_gelöscht_damit_sie_beim_nächsten_Import_neu_importiert_werden_könnenn_Einträge_jetzt_löschen", resourceCulture);
            }
        }
        
        internal static string Es_wurde_kein_Eintrag_ab_dem_gelöscht_werden_soll_ausgewählt {
            get {
                return ResourceManager.GetString("Es_wurde_kein_Eintrag_ab_dem_gelöscht_werden_soll_ausgewählt", resourceCulture);
            }
        }
        
        internal static string Es_wurde_kein_Wert_zum_Korrigieren_ausgewählt {
            get {
                return ResourceManager.GetString("Es_wurde_kein_Wert_zum_Korrigieren_ausgewählt", resourceCulture);
            }
        }
        
        internal static string FEHLER {
            get {
                return ResourceManager.GetString("FEHLER", resourceCulture);
            }
        }
        
        internal static string Fehler_gefunden {
            get {
                return ResourceManager.GetString("Fehler_gefunden", resourceCulture);
            }
        }
        
        internal static string Geänderte_Messwerte_werden_in_der_Datenbank_korrigiert {
            get {
                return ResourceManager.GetString("Geänderte_Messwerte_werden_in_der_Datenbank_korrigiert", resourceCulture);
            }
        }
        
        internal static string Geänderte_Messwerte_wurden_erfolgreich_übernommen {
            get {
                return ResourceManager.GetString("Geänderte_Messwerte_wurden_erfolgreich_übernommen", resourceCulture);
            }
        }
        
        internal static string Geänderte_Messwerte_wurden_zwar_übernommen_allerdings_trat_ein_Fehler_beim_Speichern_der_Scriptdatei_auf {
            get {
                return ResourceManager.GetString("Geänderte_Messwerte_wurden_zwar_übernommen_allerdings_trat_ein_Fehler_beim_Speichern_der_Scriptdatei_auf", resourceCulture);
            }
        }
        
        internal static string Interv {
            get {
                return ResourceManager.GetString("Interv", resourceCulture);
            }
        }
        
        internal static string Kein_weiterer_Fehler_gefunden {
            get {
                return ResourceManager.GetString("Kein_weiterer_Fehler_gefunden", resourceCulture);
            }
        }
        
        internal static string Keine_weitere_Korrektur_gefunden {
            get {
                return ResourceManager.GetString("Keine_weitere_Korrektur_gefunden", resourceCulture);
            }
        }
        
        internal static string Korrektur_gefunden {
            get {
                return ResourceManager.GetString("Korrektur_gefunden", resourceCulture);
            }
        }
        
        internal static string _0_1_2_Sek3 {
            get {
                return ResourceManager.GetString("_0_1_2_Sek3", resourceCulture);
            }
        }
        
        internal static string _0_1_Original2 {
            get {
                return ResourceManager.GetString("_0_1_Original2", resourceCulture);
            }
        }
        
        internal static string _0_Einträge_im_gewählten_Zeitbereich_gefunden {
            get {
                return ResourceManager.GetString("_0_Einträge_im_gewählten_Zeitbereich_gefunden", resourceCulture);
            }
        }
        
        internal static string _0_Einträge_zur_Korrektur_ausgewählt {
            get {
                return ResourceManager.GetString("_0_Einträge_zur_Korrektur_ausgewählt", resourceCulture);
            }
        }
        
        internal static string _0nGR_1nDPName_2 {
            get {
                return ResourceManager.GetString("_0nGR_1nDPName_2", resourceCulture);
            }
        }
        
        internal static string _0nGR_1nDPName_2nAusgelesener_Name_3 {
            get {
                return ResourceManager.GetString("_0nGR_1nDPName_2nAusgelesener_Name_3", resourceCulture);
            }
        }
        
        internal static string _1_Eintrag_zur_Korrektur_ausgewählt {
            get {
                return ResourceManager.GetString("_1_Eintrag_zur_Korrektur_ausgewählt", resourceCulture);
            }
        }
        
        internal static string ddMMyyyy_HHmmss {
            get {
                return ResourceManager.GetString("ddMMyyyy_HHmmss", resourceCulture);
            }
        }
        
        internal static string Änderungsscript_wird_auf_Datenbank_angewendet {
            get {
                return ResourceManager.GetString("Änderungsscript_wird_auf_Datenbank_angewendet", resourceCulture);
            }
        }
    }
}
