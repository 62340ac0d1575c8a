namespace DataPrepare.Properties
{
    /// <summary>
    /// Strongly typed resource class for looking up localized strings.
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
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DataPrepare.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string _0_Es_sind_noch_keine_Daten_für_1_in_PREP_DATA_2_vorhanden_Datenpunkt_wird_ignoriert
        {
            get { return ResourceManager.GetString("_0_Es_sind_noch_keine_Daten_für_1_in_PREP_DATA_2_vorhanden_Datenpunkt_wird_ignoriert", resourceCulture); }
        }

        internal static string ErrMsgDataPointNotFound
        {
            get { return ResourceManager.GetString("ErrMsgDataPointNotFound", resourceCulture); }
        }

        internal static string ErroMsgCreateSysDPInfo
        {
            get { return ResourceManager.GetString("ErroMsgCreateSysDPInfo", resourceCulture); }
        }

        internal static string ErrorMsgNoDSFound
        {
            get { return ResourceManager.GetString("ErrorMsgNoDSFound", resourceCulture); }
        }

        internal static string ErrorMsgNoGRFound
        {
            get { return ResourceManager.GetString("ErrorMsgNoGRFound", resourceCulture); }
        }

        internal static string ErrorMsgNoValidHDBDataFound
        {
            get { return ResourceManager.GetString("ErrorMsgNoValidHDBDataFound", resourceCulture); }
        }

        internal static string ErrorMsgNoValidHDBDataFoundAfterTimeStamp
        {
            get { return ResourceManager.GetString("ErrorMsgNoValidHDBDataFoundAfterTimeStamp", resourceCulture); }
        }

        internal static string ErrorMsgPrepareTimeStamps
        {
            get { return ResourceManager.GetString("ErrorMsgPrepareTimeStamps", resourceCulture); }
        }

        internal static string ErrorMsgPrepareTimestamps_LetValueUnchanged
        {
            get { return ResourceManager.GetString("ErrorMsgPrepareTimestamps_LetValueUnchanged", resourceCulture); }
        }

        internal static string ErrorMsgProcessingTypeNotSupported
        {
            get { return ResourceManager.GetString("ErrorMsgProcessingTypeNotSupported", resourceCulture); }
        }

        internal static string ErrorMsgUngültigeIntervalkombination
        {
            get { return ResourceManager.GetString("ErrorMsgUngültigeIntervalkombination", resourceCulture); }
        }

        internal static string Lade_HDBDaten_DS1D2_GR2D2_im_Bereich_3_bis_4
        {
            get { return ResourceManager.GetString("Lade_HDBDaten_DS1D2_GR2D2_im_Bereich_3_bis_4", resourceCulture); }
        }

        internal static string ProgMsgPrepareData
        {
            get { return ResourceManager.GetString("ProgMsgPrepareData", resourceCulture); }
        }

        internal static string ProgMsgÜbertrageTabellen
        {
            get { return ResourceManager.GetString("ProgMsgÜbertrageTabellen", resourceCulture); }
        }

        internal static string SysDP_Info_ProgressMsgReadNames
        {
            get { return ResourceManager.GetString("SysDP_Info_ProgressMsgReadNames", resourceCulture); }
        }
    }
}
