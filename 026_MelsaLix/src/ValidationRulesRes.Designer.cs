namespace MelsaLix {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ValidationRulesRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ValidationRulesRes() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MelsaLix.ValidationRulesRes", typeof(ValidationRulesRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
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
        ///   Sucht eine lokalisierte Zeichenfolge, die Keine gültige Busadresse. ähnelt.
        /// </summary>
        internal static string ErrTxtKeineBusAdr {
            get {
                return ResourceManager.GetString("ErrTxtKeineBusAdr", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kein Gerätetyp ausgewählt. ähnelt.
        /// </summary>
        internal static string ErrTxtKeinGeräteTypAusgewählt {
            get {
                return ResourceManager.GetString("ErrTxtKeinGeräteTypAusgewählt", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ungültiger Wert: erlaubt sind Werte von {0} bis {1}. ähnelt.
        /// </summary>
        internal static string ErrTxtUngültigerWert {
            get {
                return ResourceManager.GetString("ErrTxtUngültigerWert", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ungültige Seriennummer: erlaubt sind {0} bis {1}. ähnelt.
        /// </summary>
        internal static string ErrTxtUngültigeSerNr {
            get {
                return ResourceManager.GetString("ErrTxtUngültigeSerNr", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ungültige Version: erlaubt sind {0} bis {1}. ähnelt.
        /// </summary>
        internal static string ErrTxtUngültigesVersion {
            get {
                return ResourceManager.GetString("ErrTxtUngültigesVersion", resourceCulture);
            }
        }
    }
}
