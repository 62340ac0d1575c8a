namespace Geraete_Manager {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class WinGeraeteInfoEditRes {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal WinGeraeteInfoEditRes() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Geraete_Manager.WinGeraeteInfoEditRes", typeof(WinGeraeteInfoEditRes).Assembly);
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
        internal static string MsgEingabeUngültig {
            get {
                return ResourceManager.GetString("MsgEingabeUngültig", resourceCulture);
            }
        }
        internal static string TitleGerätEigenschaftenÄndern {
            get {
                return ResourceManager.GetString("TitleGerätEigenschaftenÄndern", resourceCulture);
            }
        }
        internal static string TitleGerätHinzufügen {
            get {
                return ResourceManager.GetString("TitleGerätHinzufügen", resourceCulture);
            }
        }
    }
}
