/*
 * Provides a WPF page that edits the device's basic settings on a working copy: numeric and text
 * fields, time server, time zone, storage and measurement modes, and culture. ShowControl swaps
 * this control into a parent panel in place of the panel's first child. It then copies
 * Config.BasicSettings into the private BasicSettings, binds the input controls to that copy and
 * clears the change flag. Change handlers set ParameterGeändert, and the OK command is enabled
 * only when that flag is set and FindControlsWithError finds nothing. OK copies the working object
 * back and marks the configuration changed; both OK and cancel end in HideControl, which restores
 * the saved panel and raises UserControlClosed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using MelsaLix;
using TalriTra;
using GARNENO_Interfaces;
using DrameNo;
using SWCOM;
using SWTOOLS;
using System.Windows.Media;

namespace EMPQ_Control
{
    /// <summary>
    /// Interaktionslogik für ConfigAllgemeineEinstellungen.xaml
    /// </summary>
    public partial class ConfigAllgemeineEinstellungen : UserControl, IPartialConfigControl
    {
        /// <summary>
        /// Working copy edited through the bound controls. It is created anew in GetCopiesOfParams
        /// on each ShowControl and written back to Config only on OK, so cancelling discards it.
        /// </summary>
        BASIC_SETTINGS BasicSettings;

        /// <summary>
        /// Only builds the visual tree. GR and TimeZones stay unset, so with this overload the time
        /// zone combo gets a null ItemsSource.
        /// </summary>
        public ConfigAllgemeineEinstellungen()
        {

            //-------------------------------------------
            //InitializeComponent wird von Visual Studio automatisch erzeugt
            //Diese Routine erstellt das Aussehen des Controls und lässt die
            //im XAML erstellten Controls intern im VS mit den lokalen variablennamen arbeiten
            //Mit dem Aufruf dieser Funktion wird das Aussehen des Controls fertiggestellt
            InitializeComponent();


        }
        /// <summary>
        /// Time zone names fetched once at construction from the SWCOM connection and used as the
        /// items of cbTimeZone.
        /// </summary>
        List<string> TimeZones;

        /// <summary>
        /// Chains to the parameterless constructor first, so InitializeComponent has run before the
        /// device and time zones are stored.
        /// </summary>
        public ConfigAllgemeineEinstellungen(Gerät_PNET GR, SWCOM_Base SWC)
            : this()
        {
            this.GR = GR;
            // A non-null returned Exception is treated as failure: a message box is shown and
            // construction still completes with whatever TimeZones holds.
            Exception Ex = SWC.GetTimeZones(out TimeZones);
            if (Ex != null)
            {
                MessageBox.Show(String.Format(ConfigAllgemeineEinstellungenRes.ErrorMsgTimZone, swtools.GetCompleteExceptionMessage(Ex)));
            }
        }

        /// <summary>
        /// Must run after GetCopiesOfParams, because every binding targets the current
        /// BasicSettings object; binding earlier would attach the controls to null or to a previous
        /// session's copy. Property names are passed as strings, so renaming a BASIC_SETTINGS
        /// property is not caught by the compiler.
        /// </summary>
        private void SetBinding()
        {
            FWTools.BindDoubleTextBox(dtbCT_PH, BasicSettings, "CT_PH", null, null);
            FWTools.BindDoubleTextBox(dtbCT_N, BasicSettings, "CT_N");
            FWTools.BindDoubleTextBox(dtbCT_PE, BasicSettings, "CT_PE");
            FWTools.BindDoubleTextBox(dtbVT_PH, BasicSettings, "VT_PH");
            FWTools.BindDoubleTextBox(dtbVT_NPE, BasicSettings, "VT_NPE");
            FWTools.BindDoubleTextBox(dtbNominalVoltage_PhN, BasicSettings, "NominalVoltage_PhN");
            FWTools.BindTextBox(tbUxName, BasicSettings, "Ux_Name");
            FWTools.BindTextBox(tbIxName, BasicSettings, "Ix_Name");
            FWTools.BindTextBox(tbTimeserver, BasicSettings, "TimeServer");
            FWTools.BindTextBox(tbKurzname, BasicSettings, "ShortName");
            FWTools.BindDoubleTextBox(dtbHourmeterMinVoltage, BasicSettings, "HourmeterMinVoltage");

            FWTools.BindDoubleTextBox(dtbIntergralTimeForExtrema, BasicSettings, "IntergralTimeForExtrema");
            FWTools.BindDoubleTextBox(dtbTrendPower_TargetDemand, BasicSettings, "TrendPower_TargetDemand");

            // Each combo helper sets ItemsSource before binding the selection to the settings
            // property.
            FillAndBind_cbStorageMode();
            FillAndBind_cbTHD_AquireMode();
            FillAndBind_cbVoltageHarmonics_Source();
            FillAndBind_cbTimeZone();
            FillAndBind_cbTrendPower_TimeEvent_ID();
            FillAndBind_cbPowerMaximumSource();
            FillAndBind_cbAveraging_TimeEvent_ID();
            FillAndBind_cbEMPQ_Culture();
        }

        /// <summary>
        /// Builds one entry per StorageMode value, in the order Enum.GetValues returns them
        /// (ascending underlying value). The last BindComboBox argument matches the entry's
        /// StorageMode property name; the other enum combos below follow the same pattern.
        /// </summary>
        private void FillAndBind_cbStorageMode()
        {
            List<StorageModeEntry> LStorageModes = new List<StorageModeEntry>();
            foreach (StorageMode StorageMode in Enum.GetValues(typeof(StorageMode)))
            {
                StorageModeEntry SME = new StorageModeEntry(StorageMode);
                LStorageModes.Add(SME);
            }

            cbStorageMode.ItemsSource = LStorageModes;
            FWTools.BindComboBox(cbStorageMode, BasicSettings, "StorageMode", "StorageMode");
        }

        /// <summary>
        /// Same pattern as the storage mode combo, except that the settings property is "Culture"
        /// while the entry property is "EMPQ_Culture".
        /// </summary>
        private void FillAndBind_cbEMPQ_Culture()
        {
            List<EMPQ_CultureEntry> LEMPQ_CultureEntrys = new List<EMPQ_CultureEntry>();
            foreach (EMPQ_Culture EMPQ_Culture in Enum.GetValues(typeof(EMPQ_Culture)))
            {
                EMPQ_CultureEntry SME = new EMPQ_CultureEntry(EMPQ_Culture);
                LEMPQ_CultureEntrys.Add(SME);
            }

            cbCulture.ItemsSource = LEMPQ_CultureEntrys;
            FWTools.BindComboBox(cbCulture, BasicSettings, "Culture", "EMPQ_Culture");
        }

        private void FillAndBind_cbTHD_AquireMode()
        {
            List<THD_AquireModeEntry> LTHD_AquireModes = new List<THD_AquireModeEntry>();
            foreach (THD_AquireMode THD_AquireMode in Enum.GetValues(typeof(THD_AquireMode)))
            {
                THD_AquireModeEntry SME = new THD_AquireModeEntry(THD_AquireMode);
                LTHD_AquireModes.Add(SME);
            }

            cbTHD_AquireMode.ItemsSource = LTHD_AquireModes;
            FWTools.BindComboBox(cbTHD_AquireMode, BasicSettings, "THD_AquireMode", "THD_AquireMode");

        }

        private void FillAndBind_cbVoltageHarmonics_Source()
        {
            List<VoltageHarmonics_SourceEntry> LVoltageHarmonics_Sources = new List<VoltageHarmonics_SourceEntry>();
            foreach (VoltageHarmonics_Source VoltageHarmonics_Source in Enum.GetValues(typeof(VoltageHarmonics_Source)))
            {
                VoltageHarmonics_SourceEntry SME = new VoltageHarmonics_SourceEntry(VoltageHarmonics_Source);
                LVoltageHarmonics_Sources.Add(SME);
            }

            cbVoltageHarmonics_Source.ItemsSource = LVoltageHarmonics_Sources;
            FWTools.BindComboBox(cbVoltageHarmonics_Source, BasicSettings, "VoltageHarmonics_Source", "VoltageHarmonics_Source");
        }

        private void FillAndBind_cbPowerMaximumSource()
        {
            List<PowerMaximumSourceEntry> LPowerMaximumSources = new List<PowerMaximumSourceEntry>();
            foreach (PowerMaximumSource PowerMaximumSource in Enum.GetValues(typeof(PowerMaximumSource)))
            {
                PowerMaximumSourceEntry SME = new PowerMaximumSourceEntry(PowerMaximumSource);
                LPowerMaximumSources.Add(SME);
            }

            cbPowerMaximumSource.ItemsSource = LPowerMaximumSources;
            FWTools.BindComboBox(cbPowerMaximumSource, BasicSettings, "PowerMaximumSource", "PowerMaximumSource");
        }

        /// <summary>
        /// Uses the list loaded by the constructor; if that load failed or the parameterless
        /// constructor was used, the combo shows whatever TimeZones holds, possibly null.
        /// </summary>
        private void FillAndBind_cbTimeZone()
        {
            cbTimeZone.ItemsSource = TimeZones;
            FWTools.BindComboBox(cbTimeZone, BasicSettings, "TimeZone");
        }

        /// <summary>
        /// This combo and cbAveraging_TimeEvent_ID share the same Config.TimeEvents collection and
        /// bind through the items' "ID" property, so both offer identical choices.
        /// </summary>
        private void FillAndBind_cbTrendPower_TimeEvent_ID()
        {
            cbTrendPower_TimeEvent_ID.ItemsSource = Config.TimeEvents;
            FWTools.BindComboBox(cbTrendPower_TimeEvent_ID, BasicSettings, "TrendPower_TimeEvent_ID", "ID");
        }

        private void FillAndBind_cbAveraging_TimeEvent_ID()
        {
            cbAveraging_TimeEvent_ID.ItemsSource = Config.TimeEvents;
            FWTools.BindComboBox(cbAveraging_TimeEvent_ID, BasicSettings, "Averaging_TimeEvent_ID", "ID");
        }

        /// <summary>
        /// Allocates a fresh BASIC_SETTINGS and fills it from Config.BasicSettings, so edits touch
        /// only this copy until AcceptChangedParams.
        /// </summary>
        private void GetCopiesOfParams()
        {
            BasicSettings = new BASIC_SETTINGS();
            CopyableObject.CopyObject(Config.BasicSettings, ref BasicSettings);
        }

        /// <summary>
        /// Writes the working copy into Config.BasicSettings by ref, then calls MarkChanged; only
        /// the OK command reaches this.
        /// </summary>
        private void AcceptChangedParams()
        {
            CopyableObject.CopyObject(BasicSettings, ref Config.BasicSettings);
            Config.MarkChanged();
        }

        #region IPartialConfigControl Interface

        /// <summary>
        /// Raised by HideControl after the saved panel is back in place, whether the page was left
        /// through OK or cancel.
        /// </summary>
        public event UserControlClosedEventHandler UserControlClosed;

        public EMPQ_SETTINGS Config { get; set; }

        /// <summary>
        /// Precondition: ParentContainer must already hold a Panel at index 0, which is saved as
        /// the page to return to; otherwise the index or the cast throws. Config_Base is cast with
        /// as, so passing anything other than EMPQ_SETTINGS leaves Config null and the first access
        /// to Config.BasicSettings throws.
        /// </summary>
        public UserControl ShowControl(Panel ParentContainer, bool IsConfigControl, DRAMENO_BASE Config_Base)
        {
            this.ParentContainer = ParentContainer;
            this.IsConfigControl = true;
            Config = Config_Base as EMPQ_SETTINGS;

            ContainerToGoBack = (Panel)ParentContainer.Children[0];
            if (IsConfigControl)
                IsConfigControlActive = true;
            ParentContainer.Children.Clear();
            ParentContainer.Children.Add(this);
            this.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            // Blank channel names are replaced with default names directly in Config, before the
            // copy is taken, so these defaults stay in Config even if the user cancels.
            if (Config.BasicSettings.Ux_Name.Trim() == string.Empty)
                Config.BasicSettings.Ux_Name = EMPQ_ConfigRes.DefaultName_Ux;
            if (Config.BasicSettings.Ix_Name.Trim() == string.Empty)
                Config.BasicSettings.Ix_Name = EMPQ_ConfigRes.DefaultName_Ix;

            // The order is copy, bind, then clear the flag, so anything the binding step pushes
            // into the controls leaves the page marked unchanged.
            GetCopiesOfParams();
            SetBinding();
            ParameterGeändert = false;
            return this;
        }

        /// <summary>
        /// Reverses ShowControl by putting back the saved first child. It is called from both the
        /// OK and the cancel handlers.
        /// </summary>
        public void HideControl()
        {
            ParentContainer.Children.Clear();
            ParentContainer.Children.Add(ContainerToGoBack);
            IsConfigControlActive = false;
            if (UserControlClosed != null)
                UserControlClosed(this);
        }

        public bool IsConfigControl { get; set; }

        public bool IsConfigControlActive { get; set; }

        #endregion

        public bool ParameterGeändert { get; set; }
        public Panel ParentContainer { get; set; }
        public Panel ContainerToGoBack { get; set; }
        public Gerät GR { get; set; }
        /// <summary>
        /// Static fields hold one command object each, shared by every instance of this control.
        /// </summary>
        public static RoutedCommand OK_Zurück = new RoutedCommand();
        public static RoutedCommand Abbruch_Zurück = new RoutedCommand();

        #region Buttons

        /// <summary>
        /// Copies the working settings back before hiding, so UserControlClosed subscribers already
        /// see the updated Config.
        /// </summary>
        private void cbOK_Zurück_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AcceptChangedParams();
            HideControl();
        }

        private void cbOK_Zurück_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // OK is enabled only when nothing is invalid and at least one change handler has
            // fired; opening the page and editing nothing leaves ParameterGeändert false, so OK
            // stays disabled. WPF re-queries CanExecute repeatedly, so this call also keeps the
            // error styling current.
            e.CanExecute = FindControlsWithError().Count == 0 && ParameterGeändert;
        }
        /// <summary>
        /// Returns the controls that fail validation and, as a side effect, switches each checked
        /// text box into or out of the pink error style with its message. Only the time server and
        /// the two channel names are checked here; numeric fields are not examined.
        /// </summary>
        private List<Control> FindControlsWithError()
        {
            List<Control> L = new List<Control>();
            bool Error = false;

            // A blank time server is accepted. A non-empty one is an error only when both the IP
            // address check and the server name check reject it, so passing either check is
            // enough.
            if (tbTimeserver.Text.Trim() != string.Empty)
            {
                if ((IPAddrValidationRule.Check(tbTimeserver.Text)) != ValidationResult.ValidResult &&
                    ServernameValidationRule.Check(tbTimeserver.Text) != ValidationResult.ValidResult)
                    Error = true;
            }
            else
            {
                Error = false;
            }
            FWTools.ShowControlInErrorStyle(tbTimeserver, Error, Colors.Pink, ConfigAllgemeineEinstellungenRes.ErrTxtUngültigeIPAdresse);
            if (Error)
                L.Add(tbTimeserver);

            // A name counts as missing when it is empty or whitespace only; for example "   " puts
            // tbUxName in the error list.
            Error = tbUxName.Text.Trim() == string.Empty;
            FWTools.ShowControlInErrorStyle(tbUxName, Error, Colors.Pink, ConfigAllgemeineEinstellungenRes.ErrTxtBezUx);
            if (Error)
                L.Add(tbUxName);
            Error = tbIxName.Text.Trim() == string.Empty;
            FWTools.ShowControlInErrorStyle(tbIxName, Error, Colors.Pink, ConfigAllgemeineEinstellungenRes.ErrTxtBezIx);
            if (Error)
                L.Add(tbIxName);

            return L;
        }

        /// <summary>
        /// With unsaved changes the user must confirm. The dialog defaults to Cancel, and choosing
        /// Cancel keeps the page open. Leaving drops BasicSettings without writing anything to
        /// Config.BasicSettings.
        /// </summary>
        private void cbAbbruch_Zurück_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ParameterGeändert)
            {
                if (MessageBox.Show(ConfigAllgemeineEinstellungenRes.MsgAbbruchConfirmation, ConfigAllgemeineEinstellungenRes.MsgHeaderWarning, MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel) == MessageBoxResult.OK)
                    HideControl();
            }
            else
                HideControl();
        }

        private void cbAbbruch_Zurück_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Cancel is always available, even while fields are invalid.
            e.CanExecute = true;
        }

        #endregion

        #region -ValueChanged Eventhandler
        /// <summary>
        /// Each change handler only sets ParameterGeändert, and only ShowControl clears it, so
        /// typing a value back to its original still leaves the page marked as changed.
        /// </summary>
        private void Float_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ParameterGeändert = true;
        }
        #endregion

        #region TextChanged Eventhandler

        private void tbTimeserver_TextChanged(object sender, TextChangedEventArgs e)
        {
            ParameterGeändert = true;
        }
        #endregion

        #region SelectionChanged Eventhandler
        private void cbTrendPower_TimeEvent_ID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ParameterGeändert = true;
        }

        private void tbKurzname_TextChanged(object sender, TextChangedEventArgs e)
        {
            ParameterGeändert = true;
        }

        private void cbAveraging_TimeEvent_ID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ParameterGeändert = true;
        }
        #endregion

        private void tbUxName_TextChanged(object sender, TextChangedEventArgs e)
        {
            ParameterGeändert = true;
        }

        private void tbIxName_TextChanged(object sender, TextChangedEventArgs e)
        {
            ParameterGeändert = true;

        }

        private void cbTimeZone_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ParameterGeändert = true;

        }

        private void cbCulture_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ParameterGeändert = true;
        }
    }

    /// <summary>
    /// Klasse animmt einen Wert des enum StorageMode entgegen
    /// und erstellt einen anzeige-Entry für die
    /// Combobox für die Anzeige einer Liste der möglichen 
    /// StorageModes. Die Werte in einem Combobox-Entry 
    /// muessen so angeordnet werden, dass sie sowohl als
    /// "ItemsSource" und als SelectedItem verwendet werden können
    /// StorageModeEntry ist hier die Definition des ComboBox-
    /// Entry.
    /// </summary>
    class StorageModeEntry
    {
        public StorageMode StorageMode { get; set; }

        public StorageModeEntry(StorageMode StorageMode)
        {
            this.StorageMode = StorageMode;
        }

        /// <summary>
        /// Supplies the text the combo box shows for this entry; a StorageMode value without a case
        /// here shows as an empty string.
        /// </summary>
        public override string ToString()
        {
            switch (StorageMode)
            {
                case StorageMode.Circular:
                    return ConfigAllgemeineEinstellungenRes.StorageModeCircular;
                case StorageMode.Linear:
                    return ConfigAllgemeineEinstellungenRes.StorageModeLinear;
                default:
                    return string.Empty;
            }
        }

    }
    /// <summary>
    /// Klasse animmt einen Wert des enum THD_AquireMode entgegen
    /// und erstellt einen anzeige-Entry für die
    /// Combobox für die Anzeige einer Liste der möglichen 
    /// THD_AquireModes. Die Werte in einem Combobox-Entry 
    /// muessen so angeordnet werden, dass sie sowohl als
    /// "ItemsSource" und als SelectedItem verwendet werden können
    /// THD_AquireModeEntry ist hier die Definition des ComboBox-
    /// Entry.
    /// </summary>
    class THD_AquireModeEntry
    {
        public THD_AquireMode THD_AquireMode { get; set; }

        public THD_AquireModeEntry(THD_AquireMode THD_AquireMode)
        {
            this.THD_AquireMode = THD_AquireMode;
        }

        /// <summary>
        /// Display text for the entry; THD_AquireMode values other than the three listed show as an
        /// empty string.
        /// </summary>
        public override string ToString()
        {
            switch (THD_AquireMode)
            {
                case THD_AquireMode.Fundamental:
                    return ConfigAllgemeineEinstellungenRes.THD_AquireModeFundamental;
                case THD_AquireMode.Effective:
                    return ConfigAllgemeineEinstellungenRes.THD_AquireModeEffective;
                case THD_AquireMode.Absolute:
                    return ConfigAllgemeineEinstellungenRes.THD_AquireModeAbsolute;
                default:
                    return string.Empty;
            }
        }

    }
    /// <summary>
    /// Klasse animmt einen Wert des enum VoltageHarmonics_Source entgegen
    /// und erstellt einen anzeige-Entry für die
    /// Combobox für die Anzeige einer Liste der möglichen 
    /// VoltageHarmonics_Sources. Die Werte in einem Combobox-Entry 
    /// muessen so angeordnet werden, dass sie sowohl als
    /// "ItemsSource" und als SelectedItem verwendet werden können
    /// VoltageHarmonics_SourceEntry ist hier die Definition des ComboBox-
    /// Entry.
    /// </summary>
    class VoltageHarmonics_SourceEntry
    {
        public VoltageHarmonics_Source VoltageHarmonics_Source { get; set; }

        public VoltageHarmonics_SourceEntry(VoltageHarmonics_Source VoltageHarmonics_Source)
        {
            this.VoltageHarmonics_Source = VoltageHarmonics_Source;
        }

        /// <summary>
        /// Display text for the entry; values other than Ph_N and Ph_Ph show as an empty string.
        /// </summary>
        public override string ToString()
        {
            switch (VoltageHarmonics_Source)
            {
                case VoltageHarmonics_Source.Ph_N:
                    return ConfigAllgemeineEinstellungenRes.VoltageHarmonics_Source_Ph_N;
                case VoltageHarmonics_Source.Ph_Ph:
                    return ConfigAllgemeineEinstellungenRes.VoltageHarmonics_Source_Ph_Ph;
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Klasse animmt einen Wert des enum PowerMaximumSource entgegen
    /// und erstellt einen anzeige-Entry für die
    /// Combobox für die Anzeige einer Liste der möglichen 
    /// PowerMaximumSources. Die Werte in einem Combobox-Entry 
    /// muessen so angeordnet werden, dass sie sowohl als
    /// "ItemsSource" und als SelectedItem verwendet werden können
    /// PowerMaximumSourceEntry ist hier die Definition des ComboBox-
    /// Entry.
    /// </summary>
    class PowerMaximumSourceEntry
    {
        public PowerMaximumSource PowerMaximumSource { get; set; }

        public PowerMaximumSourceEntry(PowerMaximumSource PowerMaximumSource)
        {
            this.PowerMaximumSource = PowerMaximumSource;
        }

        /// <summary>
        /// Display text for the entry; values other than the two listed sources show as an empty
        /// string.
        /// </summary>
        public override string ToString()
        {
            switch (PowerMaximumSource)
            {
                case EMPQ_Control.PowerMaximumSource.FloatingAquiredEnergy:
                    return ConfigAllgemeineEinstellungenRes.PowerMaximumSourceFloatingAquiredEnergy;
                case EMPQ_Control.PowerMaximumSource.CyclicAquiredEnergy:
                    return ConfigAllgemeineEinstellungenRes.PowerMaximumSourceCyclicAquiredEnergy;

                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Wraps one EMPQ_Culture value for cbCulture, in the same role as the entry classes above.
    /// </summary>
    class EMPQ_CultureEntry
    {
        public EMPQ_Culture EMPQ_Culture { get; set; }

        public EMPQ_CultureEntry(EMPQ_Culture EMPQ_Culture)
        {
            this.EMPQ_Culture = EMPQ_Culture;
        }

        /// <summary>
        /// Returns the localized text for de_DE or en_US; any other culture value shows as an empty
        /// string.
        /// </summary>
        public override string ToString()
        {
            switch (EMPQ_Culture)
            {
                case EMPQ_Culture.de_DE:
                    return ConfigAllgemeineEinstellungenRes.de_DE;
                case EMPQ_Culture.en_US:
                    return ConfigAllgemeineEinstellungenRes.en_US;

                default:
                    return string.Empty;
            }
        }
    }
}
