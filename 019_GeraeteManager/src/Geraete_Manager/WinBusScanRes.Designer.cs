namespace Geraete_Manager {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class WinBusScanRes {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal WinBusScanRes() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Geraete_Manager.WinBusScanRes", typeof(WinBusScanRes).Assembly);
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
        internal static string StatusTextAbbruch {
            get {
                return ResourceManager.GetString("StatusTextAbbruch", resourceCulture);
            }
        }
        internal static string StatusTextConnectTimeout {
            get {
                return ResourceManager.GetString("StatusTextConnectTimeout", resourceCulture);
            }
        }
        internal static string StatusTextFehler {
            get {
                return ResourceManager.GetString("StatusTextFehler", resourceCulture);
            }
        }
        internal static string StatusTextFertig {
            get {
                return ResourceManager.GetString("StatusTextFertig", resourceCulture);
            }
        }
        internal static string StatusTextProgress {
            get {
                return ResourceManager.GetString("StatusTextProgress", resourceCulture);
            }
        }
        internal static string StatusTextVerbindungWirdHergestellt {
            get {
                return ResourceManager.GetString("StatusTextVerbindungWirdHergestellt", resourceCulture);
            }
        }
    }
}
