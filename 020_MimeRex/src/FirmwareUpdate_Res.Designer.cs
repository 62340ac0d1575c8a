namespace MimeRex {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class FirmwareUpdate_Res {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal FirmwareUpdate_Res() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MimeRex.FirmwareUpdate_Res", typeof(FirmwareUpdate_Res).Assembly);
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
        
        internal static string Log_Fehler {
            get {
                return ResourceManager.GetString("Log_Fehler", resourceCulture);
            }
        }
        
        internal static string Log_Neustart {
            get {
                return ResourceManager.GetString("Log_Neustart", resourceCulture);
            }
        }
        
        internal static string Log_NeustartFehlgeschlagen {
            get {
                return ResourceManager.GetString("Log_NeustartFehlgeschlagen", resourceCulture);
            }
        }
        
        internal static string Log_Timeout {
            get {
                return ResourceManager.GetString("Log_Timeout", resourceCulture);
            }
        }
        
        internal static string log_FirmwareupdateErfolgreich {
            get {
                return ResourceManager.GetString("log_FirmwareupdateErfolgreich", resourceCulture);
            }
        }
        
        internal static string log_MitFehlerBeendet {
            get {
                return ResourceManager.GetString("log_MitFehlerBeendet", resourceCulture);
            }
        }
        
        internal static string log_NeustartNachFehlerAbgeschlossen {
            get {
                return ResourceManager.GetString("log_NeustartNachFehlerAbgeschlossen", resourceCulture);
            }
        }
        
        internal static string log_StartFirmwareupdate {
            get {
                return ResourceManager.GetString("log_StartFirmwareupdate", resourceCulture);
            }
        }
        
        internal static string log_UploadErfolgreich {
            get {
                return ResourceManager.GetString("log_UploadErfolgreich", resourceCulture);
            }
        }
    }
}
