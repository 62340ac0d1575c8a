namespace EMPQ_Control.Monitor {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Harmonics_Monitor_Res {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Harmonics_Monitor_Res() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EMPQ_Control.Monitor.Harmonics_Monitor_Res", typeof(Harmonics_Monitor_Res).Assembly);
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
        
        internal static string Augenblickswert {
            get {
                return ResourceManager.GetString("Augenblickswert", resourceCulture);
            }
        }
        
        internal static string Bez1_prefix_Effektiv {
            get {
                return ResourceManager.GetString("Bez1_prefix_Effektiv", resourceCulture);
            }
        }
        
        internal static string GRP_THD_I {
            get {
                return ResourceManager.GetString("GRP_THD_I", resourceCulture);
            }
        }
        
        internal static string GRP_THD_U {
            get {
                return ResourceManager.GetString("GRP_THD_U", resourceCulture);
            }
        }
        
        internal static string GRP_Zwischenharmonische {
            get {
                return ResourceManager.GetString("GRP_Zwischenharmonische", resourceCulture);
            }
        }
        
        internal static string HarmonischeSpannungUx_L {
            get {
                return ResourceManager.GetString("HarmonischeSpannungUx_L", resourceCulture);
            }
        }
        
        internal static string HarmonischeSpannungUx_L_Intervall {
            get {
                return ResourceManager.GetString("HarmonischeSpannungUx_L_Intervall", resourceCulture);
            }
        }
        
        internal static string HarmonischeSpannungUx_N {
            get {
                return ResourceManager.GetString("HarmonischeSpannungUx_N", resourceCulture);
            }
        }
        
        internal static string HarmonischeSpannungUx_N_Intervall {
            get {
                return ResourceManager.GetString("HarmonischeSpannungUx_N_Intervall", resourceCulture);
            }
        }
        
        internal static string HarmonischeStromIx {
            get {
                return ResourceManager.GetString("HarmonischeStromIx", resourceCulture);
            }
        }
        
        internal static string HarmonischeStromIx_Intervall {
            get {
                return ResourceManager.GetString("HarmonischeStromIx_Intervall", resourceCulture);
            }
        }
        
        internal static string Intervall_Maxwert {
            get {
                return ResourceManager.GetString("Intervall_Maxwert", resourceCulture);
            }
        }
        
        internal static string Intervall_Mittelwert {
            get {
                return ResourceManager.GetString("Intervall_Mittelwert", resourceCulture);
            }
        }
        
        internal static string KlirrfaktorSpannungUx_L {
            get {
                return ResourceManager.GetString("KlirrfaktorSpannungUx_L", resourceCulture);
            }
        }
        
        internal static string KlirrfaktorSpannungUx_N {
            get {
                return ResourceManager.GetString("KlirrfaktorSpannungUx_N", resourceCulture);
            }
        }
        
        internal static string KlirrfaktorStromIx {
            get {
                return ResourceManager.GetString("KlirrfaktorStromIx", resourceCulture);
            }
        }
        
        internal static string Maxwert {
            get {
                return ResourceManager.GetString("Maxwert", resourceCulture);
            }
        }
        
        internal static string Mittelwert {
            get {
                return ResourceManager.GetString("Mittelwert", resourceCulture);
            }
        }
        
        internal static string SpannungUx_L {
            get {
                return ResourceManager.GetString("SpannungUx_L", resourceCulture);
            }
        }
        
        internal static string SpannungUx_N {
            get {
                return ResourceManager.GetString("SpannungUx_N", resourceCulture);
            }
        }
        
        internal static string StromIx {
            get {
                return ResourceManager.GetString("StromIx", resourceCulture);
            }
        }
        
        internal static string ZwischenharmonischeUx_L {
            get {
                return ResourceManager.GetString("ZwischenharmonischeUx_L", resourceCulture);
            }
        }
        
        internal static string ZwischenharmonischeUx_N {
            get {
                return ResourceManager.GetString("ZwischenharmonischeUx_N", resourceCulture);
            }
        }
    }
}
