namespace Geraete_Manager.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// Datenverzeichnis (SWTOOLS.DataDirMode): 0 Common, 1 Private, 2 USE_FRAKONET_ROOT, 3 IsEXE
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DataDirMode {
            get {
                return ((int)(this["DataDirMode"]));
            }
        }
        
        /// <summary>
        /// Gerätebaum nach IDs sortiert anzeigen
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DeviceTreeSorted {
            get {
                return ((bool)(this["DeviceTreeSorted"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("600")]
        public double GM_Height {
            get {
                return ((double)(this["GM_Height"]));
            }
            set {
                this["GM_Height"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("900")]
        public double GM_Width {
            get {
                return ((double)(this["GM_Width"]));
            }
            set {
                this["GM_Width"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double GM_Left {
            get {
                return ((double)(this["GM_Left"]));
            }
            set {
                this["GM_Left"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double GM_Top {
            get {
                return ((double)(this["GM_Top"]));
            }
            set {
                this["GM_Top"] = value;
            }
        }
    }
}
