namespace EMPQ_Control {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class EMPQ_MainControlRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal EMPQ_MainControlRes() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EMPQ_Control.EMPQ_MainControlRes", typeof(EMPQ_MainControlRes).Assembly);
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
        
        internal static string DefaultConfigFilename {
            get {
                return ResourceManager.GetString("DefaultConfigFilename", resourceCulture);
            }
        }
        
        internal static string DefaultConfigFilename_OhneSN {
            get {
                return ResourceManager.GetString("DefaultConfigFilename_OhneSN", resourceCulture);
            }
        }
        
        internal static string EMPQ_DefaultFilterBez {
            get {
                return ResourceManager.GetString("EMPQ_DefaultFilterBez", resourceCulture);
            }
        }
        
        internal static string EreignisStatLaden {
            get {
                return ResourceManager.GetString("EreignisStatLaden", resourceCulture);
            }
        }
        
        internal static string EreignisStatLadenFehler {
            get {
                return ResourceManager.GetString("EreignisStatLadenFehler", resourceCulture);
            }
        }
        
        internal static string EreignisStatLadenFehler2 {
            get {
                return ResourceManager.GetString("EreignisStatLadenFehler2", resourceCulture);
            }
        }
        
        internal static string EreignisStatLadenFehlerNotConnected {
            get {
                return ResourceManager.GetString("EreignisStatLadenFehlerNotConnected", resourceCulture);
            }
        }
        
        internal static string EreignisStatLadenFertig {
            get {
                return ResourceManager.GetString("EreignisStatLadenFertig", resourceCulture);
            }
        }
        
        internal static string FWU_BoldText {
            get {
                return ResourceManager.GetString("FWU_BoldText", resourceCulture);
            }
        }
        
        internal static string FWU_FehlerReadVersion {
            get {
                return ResourceManager.GetString("FWU_FehlerReadVersion", resourceCulture);
            }
        }
        
        internal static string FWU_Filedialog_Title {
            get {
                return ResourceManager.GetString("FWU_Filedialog_Title", resourceCulture);
            }
        }
        
        internal static string FWU_InvalidFirmwareFile {
            get {
                return ResourceManager.GetString("FWU_InvalidFirmwareFile", resourceCulture);
            }
        }
        
        internal static string FWU_InvalidFirmwareFile_WWW {
            get {
                return ResourceManager.GetString("FWU_InvalidFirmwareFile_WWW", resourceCulture);
            }
        }
        
        internal static string FWU_InvalidFirmwareFile2 {
            get {
                return ResourceManager.GetString("FWU_InvalidFirmwareFile2", resourceCulture);
            }
        }
        
        internal static string FWU_Title {
            get {
                return ResourceManager.GetString("FWU_Title", resourceCulture);
            }
        }
        
        internal static string MsgBoxBusAdrDiff {
            get {
                return ResourceManager.GetString("MsgBoxBusAdrDiff", resourceCulture);
            }
        }
        
        internal static string MsgBoxHeaderBestätigen {
            get {
                return ResourceManager.GetString("MsgBoxHeaderBestätigen", resourceCulture);
            }
        }
        
        internal static string MsgBoxHeaderFEHLER {
            get {
                return ResourceManager.GetString("MsgBoxHeaderFEHLER", resourceCulture);
            }
        }
        
        internal static string MsgBoxHeaderInfo {
            get {
                return ResourceManager.GetString("MsgBoxHeaderInfo", resourceCulture);
            }
        }
        
        internal static string MsgBoxHeaderWarning {
            get {
                return ResourceManager.GetString("MsgBoxHeaderWarning", resourceCulture);
            }
        }
        
        internal static string MsgBoxIPAdrDiff {
            get {
                return ResourceManager.GetString("MsgBoxIPAdrDiff", resourceCulture);
            }
        }
        
        internal static string MsgBoxKonfigurationNeu {
            get {
                return ResourceManager.GetString("MsgBoxKonfigurationNeu", resourceCulture);
            }
        }
        
        internal static string MsgBoxKonfigVersionReadError {
            get {
                return ResourceManager.GetString("MsgBoxKonfigVersionReadError", resourceCulture);
            }
        }
        
        internal static string MsgBoxTxtFehlerBeimLadenDerKonfiguration {
            get {
                return ResourceManager.GetString("MsgBoxTxtFehlerBeimLadenDerKonfiguration", resourceCulture);
            }
        }
        
        internal static string MsgBoxTxtFehlerBeimLadenDesBackups {
            get {
                return ResourceManager.GetString("MsgBoxTxtFehlerBeimLadenDesBackups", resourceCulture);
            }
        }
        
        internal static string MsgBoxTxtFehlerBeimSpeichernDerKonfiguration {
            get {
                return ResourceManager.GetString("MsgBoxTxtFehlerBeimSpeichernDerKonfiguration", resourceCulture);
            }
        }
        
        internal static string MsgBoxTxtInfoFileNotExists {
            get {
                return ResourceManager.GetString("MsgBoxTxtInfoFileNotExists", resourceCulture);
            }
        }
        
        internal static string MsgBoxTxtKeinBackupVorhanden {
            get {
                return ResourceManager.GetString("MsgBoxTxtKeinBackupVorhanden", resourceCulture);
            }
        }
        
        internal static string MsgBoxWarnungGeänderteKonfigurationVorLaden {
            get {
                return ResourceManager.GetString("MsgBoxWarnungGeänderteKonfigurationVorLaden", resourceCulture);
            }
        }
        
        internal static string MsgFehlerBeimLesen {
            get {
                return ResourceManager.GetString("MsgFehlerBeimLesen", resourceCulture);
            }
        }
        
        internal static string MsgFehlerBeimLesenDerConfigVersion {
            get {
                return ResourceManager.GetString("MsgFehlerBeimLesenDerConfigVersion", resourceCulture);
            }
        }
        
        internal static string MsgFehlerBeimLesenDesAnhangs {
            get {
                return ResourceManager.GetString("MsgFehlerBeimLesenDesAnhangs", resourceCulture);
            }
        }
        
        internal static string MsgFehlerBeimLesenDesAnhangs2 {
            get {
                return ResourceManager.GetString("MsgFehlerBeimLesenDesAnhangs2", resourceCulture);
            }
        }
        
        internal static string MsgFehlerBeimSchreiben {
            get {
                return ResourceManager.GetString("MsgFehlerBeimSchreiben", resourceCulture);
            }
        }
        
        internal static string PasswortBoxTitleFirmwareupdate {
            get {
                return ResourceManager.GetString("PasswortBoxTitleFirmwareupdate", resourceCulture);
            }
        }
        
        internal static string PasswortBoxTitleWriteInDevice {
            get {
                return ResourceManager.GetString("PasswortBoxTitleWriteInDevice", resourceCulture);
            }
        }
        
        internal static string Short {
            get {
                return ResourceManager.GetString("Short", resourceCulture);
            }
        }
        
        internal static string StatMsgBackupErfolgreichGeladen {
            get {
                return ResourceManager.GetString("StatMsgBackupErfolgreichGeladen", resourceCulture);
            }
        }
        
        internal static string StatMsgBackupWirdGeladen {
            get {
                return ResourceManager.GetString("StatMsgBackupWirdGeladen", resourceCulture);
            }
        }
        
        internal static string StatMsgDefaultKonfigurationErfolgreichGeladen {
            get {
                return ResourceManager.GetString("StatMsgDefaultKonfigurationErfolgreichGeladen", resourceCulture);
            }
        }
        
        internal static string StatMsgDefaultKonfigurationNichtGefunden {
            get {
                return ResourceManager.GetString("StatMsgDefaultKonfigurationNichtGefunden", resourceCulture);
            }
        }
        
        internal static string StatMsgFehlerBeimLadenDerDefaultKonfiguration {
            get {
                return ResourceManager.GetString("StatMsgFehlerBeimLadenDerDefaultKonfiguration", resourceCulture);
            }
        }
        
        internal static string StatMsgFehlerBeimLadenDerKonfiguration {
            get {
                return ResourceManager.GetString("StatMsgFehlerBeimLadenDerKonfiguration", resourceCulture);
            }
        }
        
        internal static string StatMsgFehlerBeimLadenDesBackups {
            get {
                return ResourceManager.GetString("StatMsgFehlerBeimLadenDesBackups", resourceCulture);
            }
        }
        
        internal static string StatMsgFehlerBeimSpeichernDerKonfiguration {
            get {
                return ResourceManager.GetString("StatMsgFehlerBeimSpeichernDerKonfiguration", resourceCulture);
            }
        }
        
        internal static string StatMsgKonfigurationErfolgreichGeladen {
            get {
                return ResourceManager.GetString("StatMsgKonfigurationErfolgreichGeladen", resourceCulture);
            }
        }
        
        internal static string StatMsgKonfigurationErfolgreichGespeichert {
            get {
                return ResourceManager.GetString("StatMsgKonfigurationErfolgreichGespeichert", resourceCulture);
            }
        }
        
        internal static string StatMsgKonfigurationNeu {
            get {
                return ResourceManager.GetString("StatMsgKonfigurationNeu", resourceCulture);
            }
        }
        
        internal static string StatMsgKonfigurationWirdGespeichert {
            get {
                return ResourceManager.GetString("StatMsgKonfigurationWirdGespeichert", resourceCulture);
            }
        }
        
        internal static string StatMsgKonfigurationWurdeInitialisiert {
            get {
                return ResourceManager.GetString("StatMsgKonfigurationWurdeInitialisiert", resourceCulture);
            }
        }
        
        internal static string StatMsgLetzteKonfigurationwirdGeladen {
            get {
                return ResourceManager.GetString("StatMsgLetzteKonfigurationwirdGeladen", resourceCulture);
            }
        }
        
        internal static string StatMsgPasswortErfolgreichGeändert {
            get {
                return ResourceManager.GetString("StatMsgPasswortErfolgreichGeändert", resourceCulture);
            }
        }
        
        internal static string StatProgressDownload {
            get {
                return ResourceManager.GetString("StatProgressDownload", resourceCulture);
            }
        }
        
        internal static string StatProgressUpload {
            get {
                return ResourceManager.GetString("StatProgressUpload", resourceCulture);
            }
        }
        
        internal static string StatReadFehler {
            get {
                return ResourceManager.GetString("StatReadFehler", resourceCulture);
            }
        }
        
        internal static string StatReadMWSFiles {
            get {
                return ResourceManager.GetString("StatReadMWSFiles", resourceCulture);
            }
        }
        
        internal static string StatReadMWSFilesErrror {
            get {
                return ResourceManager.GetString("StatReadMWSFilesErrror", resourceCulture);
            }
        }
        
        internal static string StatReadMWSFilesReadComplete {
            get {
                return ResourceManager.GetString("StatReadMWSFilesReadComplete", resourceCulture);
            }
        }
        
        internal static string StatReadMWSProgressReadMWSInfo {
            get {
                return ResourceManager.GetString("StatReadMWSProgressReadMWSInfo", resourceCulture);
            }
        }
        
        internal static string StatReadMWSProgressReadMWSInfoError {
            get {
                return ResourceManager.GetString("StatReadMWSProgressReadMWSInfoError", resourceCulture);
            }
        }
        
        internal static string StatReadOK {
            get {
                return ResourceManager.GetString("StatReadOK", resourceCulture);
            }
        }
        
        internal static string StatWriteFehler {
            get {
                return ResourceManager.GetString("StatWriteFehler", resourceCulture);
            }
        }
        
        internal static string StatWriteOK {
            get {
                return ResourceManager.GetString("StatWriteOK", resourceCulture);
            }
        }
        
        internal static string TitleAktuelleMesswerte {
            get {
                return ResourceManager.GetString("TitleAktuelleMesswerte", resourceCulture);
            }
        }
        
        internal static string TitleAlarme {
            get {
                return ResourceManager.GetString("TitleAlarme", resourceCulture);
            }
        }
        
        internal static string TitleAnzeigeEreignisse {
            get {
                return ResourceManager.GetString("TitleAnzeigeEreignisse", resourceCulture);
            }
        }
        
        internal static string TitleHarmonische {
            get {
                return ResourceManager.GetString("TitleHarmonische", resourceCulture);
            }
        }
        
        internal static string TitleKurvenformMonitor {
            get {
                return ResourceManager.GetString("TitleKurvenformMonitor", resourceCulture);
            }
        }
        
        internal static string TitlePasswortÄndernDialog {
            get {
                return ResourceManager.GetString("TitlePasswortÄndernDialog", resourceCulture);
            }
        }
        
        internal static string TitlePasswortÄndernDialog1 {
            get {
                return ResourceManager.GetString("TitlePasswortÄndernDialog1", resourceCulture);
            }
        }
        
        internal static string TxtHeaderBackudateiAuswählen {
            get {
                return ResourceManager.GetString("TxtHeaderBackudateiAuswählen", resourceCulture);
            }
        }
        
        internal static string TxtLabelBackupdateiAuswählen {
            get {
                return ResourceManager.GetString("TxtLabelBackupdateiAuswählen", resourceCulture);
            }
        }
        
        internal static string VersionsInfo {
            get {
                return ResourceManager.GetString("VersionsInfo", resourceCulture);
            }
        }
    }
}
