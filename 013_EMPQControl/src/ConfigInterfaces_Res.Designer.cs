namespace EMPQ_Control {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ConfigInterfaces_Res {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ConfigInterfaces_Res() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EMPQ_Control.ConfigInterfaces_Res", typeof(ConfigInterfaces_Res).Assembly);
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
        
        internal static string ErrTxtUngültigeDNSAdresse {
            get {
                return ResourceManager.GetString("ErrTxtUngültigeDNSAdresse", resourceCulture);
            }
        }
        
        internal static string ErrTxtUngültigeGatewayAdresse {
            get {
                return ResourceManager.GetString("ErrTxtUngültigeGatewayAdresse", resourceCulture);
            }
        }
        
        internal static string ErrTxtUngültigeIPAdresse {
            get {
                return ResourceManager.GetString("ErrTxtUngültigeIPAdresse", resourceCulture);
            }
        }
        
        internal static string ErrTxtUngültigeSubnetmaske {
            get {
                return ResourceManager.GetString("ErrTxtUngültigeSubnetmaske", resourceCulture);
            }
        }
        
        internal static string MsgAbbruchConfirmation {
            get {
                return ResourceManager.GetString("MsgAbbruchConfirmation", resourceCulture);
            }
        }
        
        internal static string MsgHeaderWarning {
            get {
                return ResourceManager.GetString("MsgHeaderWarning", resourceCulture);
            }
        }
    }
}
