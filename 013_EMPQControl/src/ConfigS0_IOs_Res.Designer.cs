namespace EMPQ_Control {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ConfigS0_IOs_Res {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ConfigS0_IOs_Res() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EMPQ_Control.ConfigS0_IOs_Res", typeof(ConfigS0_IOs_Res).Assembly);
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
        
        internal static string ErrImpulswertigkeit {
            get {
                return ResourceManager.GetString("ErrImpulswertigkeit", resourceCulture);
            }
        }
        
        internal static string ErrKeineQuelle {
            get {
                return ResourceManager.GetString("ErrKeineQuelle", resourceCulture);
            }
        }
        
        internal static string MsgAbbruchConfirmation {
            get {
                return ResourceManager.GetString("MsgAbbruchConfirmation", resourceCulture);
            }
        }
        
        internal static string MsgHeaderERROR {
            get {
                return ResourceManager.GetString("MsgHeaderERROR", resourceCulture);
            }
        }
        
        internal static string MsgHeaderWarning {
            get {
                return ResourceManager.GetString("MsgHeaderWarning", resourceCulture);
            }
        }
    }
}
