namespace EMPQ_Control.Monitor {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messung_Monitor_Res {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messung_Monitor_Res() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EMPQ_Control.Monitor.Messung_Monitor_Res", typeof(Messung_Monitor_Res).Assembly);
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
        
        internal static string DiagHeader {
            get {
                return ResourceManager.GetString("DiagHeader", resourceCulture);
            }
        }
        
        internal static string ErrorMsgExport {
            get {
                return ResourceManager.GetString("ErrorMsgExport", resourceCulture);
            }
        }
        
        internal static string ErrorMsgHeader {
            get {
                return ResourceManager.GetString("ErrorMsgHeader", resourceCulture);
            }
        }
        
        internal static string TriggerLineText {
            get {
                return ResourceManager.GetString("TriggerLineText", resourceCulture);
            }
        }
    }
}
