namespace EMPQ_Control {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ConfigAnalog_Res {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ConfigAnalog_Res() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EMPQ_Control.ConfigAnalog_Res", typeof(ConfigAnalog_Res).Assembly);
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
        
        internal static string ErrMinMaxEqual {
            get {
                return ResourceManager.GetString("ErrMinMaxEqual", resourceCulture);
            }
        }
        
        internal static string ErrNotInRange {
            get {
                return ResourceManager.GetString("ErrNotInRange", resourceCulture);
            }
        }
        
        internal static string Messwert_I0 {
            get {
                return ResourceManager.GetString("Messwert_I0", resourceCulture);
            }
        }
        
        internal static string Messwert_I20 {
            get {
                return ResourceManager.GetString("Messwert_I20", resourceCulture);
            }
        }
        
        internal static string Messwert_I4 {
            get {
                return ResourceManager.GetString("Messwert_I4", resourceCulture);
            }
        }
        
        internal static string Messwert_U0 {
            get {
                return ResourceManager.GetString("Messwert_U0", resourceCulture);
            }
        }
        
        internal static string Messwert_U10 {
            get {
                return ResourceManager.GetString("Messwert_U10", resourceCulture);
            }
        }
        
        internal static string MsgAbbruchConfirmation {
            get {
                return ResourceManager.GetString("MsgAbbruchConfirmation", resourceCulture);
            }
        }
        
        internal static string MsgHeaderWarnung {
            get {
                return ResourceManager.GetString("MsgHeaderWarnung", resourceCulture);
            }
        }
    }
}
