namespace DataAccess_Base.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DataAccess_Base.Properties.Resources", typeof(Resources).Assembly);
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
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Der Datentyp {0} wird von der Datenbank {1} nicht unterstützt. ähnelt.
        /// </summary>
        internal static string DataTypeNotSupported {
            get {
                return ResourceManager.GetString("DataTypeNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die Datenbank {0} wird nicht unterstützt. ähnelt.
        /// </summary>
        internal static string DBnotSupported {
            get {
                return ResourceManager.GetString("DBnotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die [DS{0:000}, GR{1:000}, DP{2:00000}] {3} [{4}] ähnelt.
        /// </summary>
        internal static string DP_Description {
            get {
                return ResourceManager.GetString("DP_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die [DS{0:000}, GR{1:000}, DP{2:00000}] {3}: Wert={4}, Differenz={5}, Status={6} ähnelt.
        /// </summary>
        internal static string DP_Value {
            get {
                return ResourceManager.GetString("DP_Value", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die [DS{0:000}] {1}, Typ {2} ähnelt.
        /// </summary>
        internal static string DS_Description {
            get {
                return ResourceManager.GetString("DS_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die [DS{0:000}, GR{1:000}] {2}, Typ {3} ähnelt.
        /// </summary>
        internal static string GR_Description {
            get {
                return ResourceManager.GetString("GR_Description", resourceCulture);
            }
        }
    }
}
