namespace HDBreader.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("HDBreader.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to Read cnacellled by user!.
        /// </summary>
        internal static string CanceledByUser {
            get {
                return ResourceManager.GetString("CanceledByUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error while read {0}. Message:{1}.
        /// </summary>
        internal static string ErrorMsgReadEntries {
            get {
                return ResourceManager.GetString("ErrorMsgReadEntries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DS (id={0}) not found in SYSTEM.XML. Entries are stored in project &apos;SYSTEM&apos; folder..
        /// </summary>
        internal static string ExMsgDsNotFoundInSystemXml {
            get {
                return ResourceManager.GetString("ExMsgDsNotFoundInSystemXml", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to read DS-id. SYSTEM.XML File:\n{0}.
        /// </summary>
        internal static string ExMsgDSRead {
            get {
                return ResourceManager.GetString("ExMsgDSRead", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No SYSTEM.DTD file found in:\n{0}..
        /// </summary>
        internal static string ExMsgNoDTDFileFound {
            get {
                return ResourceManager.GetString("ExMsgNoDTDFileFound", resourceCulture);
            }
        }
    }
}
