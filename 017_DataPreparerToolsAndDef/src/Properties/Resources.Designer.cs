namespace DataPreparerToolsAndDef.Properties
{
    /// <summary>
    /// Stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DataPreparerToolsAndDef.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string DP_ProcessingExceptionEntryStringDevice
        {
            get
            {
                return ResourceManager.GetString("DP_ProcessingExceptionEntryStringDevice", resourceCulture);
            }
        }

        internal static string DP_ProcessingExceptionEntryStringTyp
        {
            get
            {
                return ResourceManager.GetString("DP_ProcessingExceptionEntryStringTyp", resourceCulture);
            }
        }

        internal static string ErrDatabaseNotSupported
        {
            get
            {
                return ResourceManager.GetString("ErrDatabaseNotSupported", resourceCulture);
            }
        }
    }
}
