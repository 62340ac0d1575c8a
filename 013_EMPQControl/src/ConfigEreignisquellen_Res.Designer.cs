namespace EMPQ_Control {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ConfigEreignisquellen_Res {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ConfigEreignisquellen_Res() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EMPQ_Control.ConfigEreignisquellen_Res", typeof(ConfigEreignisquellen_Res).Assembly);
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
        
        internal static string April {
            get {
                return ResourceManager.GetString("April", resourceCulture);
            }
        }
        
        internal static string August {
            get {
                return ResourceManager.GetString("August", resourceCulture);
            }
        }
        
        internal static string Dezember {
            get {
                return ResourceManager.GetString("Dezember", resourceCulture);
            }
        }
        
        internal static string ErrMsgZuVieleZeitereignisse {
            get {
                return ResourceManager.GetString("ErrMsgZuVieleZeitereignisse", resourceCulture);
            }
        }
        
        internal static string Februar {
            get {
                return ResourceManager.GetString("Februar", resourceCulture);
            }
        }
        
        internal static string Januar {
            get {
                return ResourceManager.GetString("Januar", resourceCulture);
            }
        }
        
        internal static string JedenMonat {
            get {
                return ResourceManager.GetString("JedenMonat", resourceCulture);
            }
        }
        
        internal static string JedenTag {
            get {
                return ResourceManager.GetString("JedenTag", resourceCulture);
            }
        }
        
        internal static string Juli {
            get {
                return ResourceManager.GetString("Juli", resourceCulture);
            }
        }
        
        internal static string Juni {
            get {
                return ResourceManager.GetString("Juni", resourceCulture);
            }
        }
        
        internal static string LetzerTagImMonat {
            get {
                return ResourceManager.GetString("LetzerTagImMonat", resourceCulture);
            }
        }
        
        internal static string Mai {
            get {
                return ResourceManager.GetString("Mai", resourceCulture);
            }
        }
        
        internal static string MsgDeleteTimeEvent {
            get {
                return ResourceManager.GetString("MsgDeleteTimeEvent", resourceCulture);
            }
        }
        
        internal static string MsgHeaderInfo {
            get {
                return ResourceManager.GetString("MsgHeaderInfo", resourceCulture);
            }
        }
        
        internal static string MsgTimeEventExists {
            get {
                return ResourceManager.GetString("MsgTimeEventExists", resourceCulture);
            }
        }
        
        internal static string März {
            get {
                return ResourceManager.GetString("März", resourceCulture);
            }
        }
        
        internal static string NegImpus {
            get {
                return ResourceManager.GetString("NegImpus", resourceCulture);
            }
        }
        
        internal static string November {
            get {
                return ResourceManager.GetString("November", resourceCulture);
            }
        }
        
        internal static string Oktober {
            get {
                return ResourceManager.GetString("Oktober", resourceCulture);
            }
        }
        
        internal static string PosImpuls {
            get {
                return ResourceManager.GetString("PosImpuls", resourceCulture);
            }
        }
        
        internal static string PosOderNegImpus {
            get {
                return ResourceManager.GetString("PosOderNegImpus", resourceCulture);
            }
        }
        
        internal static string S0_Eingang {
            get {
                return ResourceManager.GetString("S0_Eingang", resourceCulture);
            }
        }
        
        internal static string September {
            get {
                return ResourceManager.GetString("September", resourceCulture);
            }
        }
        
        internal static string StrDayOfMonth {
            get {
                return ResourceManager.GetString("StrDayOfMonth", resourceCulture);
            }
        }
        
        internal static string StrTimeEventType_Intervall {
            get {
                return ResourceManager.GetString("StrTimeEventType_Intervall", resourceCulture);
            }
        }
        
        internal static string StrTimeEventType_Pulse {
            get {
                return ResourceManager.GetString("StrTimeEventType_Pulse", resourceCulture);
            }
        }
        
        internal static string StrTimeEventType_YearMonth {
            get {
                return ResourceManager.GetString("StrTimeEventType_YearMonth", resourceCulture);
            }
        }
    }
}
