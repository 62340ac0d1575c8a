using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Threading;

using SWTOOLS;
using MelsaLix;
using ConfigFile;
using OPC_Server_Browser;
using MireTo;
using TalriTra;

namespace SyneTec
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        #region "RoutedCommands"
        public static RoutedCommand AddServer = new RoutedCommand();
        public static RoutedCommand RemoveServer = new RoutedCommand();
        public static RoutedCommand AddDP = new RoutedCommand();
        public static RoutedCommand RemoveDP = new RoutedCommand();
        public static RoutedCommand ChangeDP = new RoutedCommand();
        public static RoutedCommand Load = new RoutedCommand();
        public static RoutedCommand New = new RoutedCommand();
        public static RoutedCommand Save = new RoutedCommand();
        #endregion

        private DABrowse.OpcClient opcClient;
        private DABrowse.OutProc outProc;
        private DABrowse.OutProc m_outProc;
        private DABrowse.OpcClient m_opcClient;
        private Calrito.OPCToolbox.Client.ExecutionOptions m_executionOptions;
        private DABrowse.MyDaSession m_session;
        private Calrito.OPCToolbox.Client.DaGetPropertiesOptions m_propertyGetOptions = new Calrito.OPCToolbox.Client.DaGetPropertiesOptions();

        private OPCCLIENT_SETTINGS Config;
        private string ConfigFileName;
        /// <summary>
        /// AktDataPoint is a separate editing buffer bound to the unit box and interval combo box.
        /// Points are copied into it, and it is never one of the configured points itself.
        /// </summary>
        private DATAPOINT AktDataPoint;     // für Wertübergabe an ComboBoxen
        private OPCSERVER AktServer;

        private byte cml_GR_Id;
        private byte cml_DS_Id;
        private string cml_Culture;
        private bool ConfigChanged;
        private DispatcherTimer StatusTimer;

        public MainWindow()
        {
            InitializeComponent();

            Config = OPCCLIENT_SETTINGS.Create_OpcClientSettings();
            AktDataPoint = new DATAPOINT();
            StatusTimer = new DispatcherTimer();
            StatusTimer.Tick += new EventHandler(StatusTimer_Tick);
        }

        #region "Statustimer"
        private void StatusTimer_Tick(object sender, EventArgs e)
        {
            // The timer fires once per message: it stops itself and resets the text and colors to
            // neutral.
            StatusTimer.Stop();
            StatusText.Text = string.Empty;
            StatusText.Background = Brushes.Beige;
            Statusbar.Background = StatusText.Background;
        }
        #endregion

        #region "Anzeigemethoden"
        /// <summary>
        /// Initialisiert alle Kommandozeilenparameter
        /// </summary>
        private void InitCommandlineParams()
        {
            cml_DS_Id = 0;
            cml_GR_Id = 0;
            cml_Culture = "";
        }

        /// <summary>
        /// Zeigt einen Statustext für eine bestimmte Zeit in der Statusleiste an
        /// </summary>
        /// <param name="Text">Auszugebender Text</param>
        /// <param name="Interval">Wie lange wird der Text angezeigt (in msek)</param>
        /// <param name="Mode">Farbe des Statustexts</param>
        private void ShowStatusText(string Text, int Interval, AnzeigeMode Mode)
        {
            StatusText.Text = Text;

            Brush aBrush = Brushes.Beige;
            switch (Mode)
            {
                case AnzeigeMode.ERROR:
                    aBrush = Brushes.Red;
                    break;
                case AnzeigeMode.INFO:
                    aBrush = Brushes.Beige;
                    break;
                case AnzeigeMode.OK:
                    aBrush = Brushes.Lime;
                    break;
            }

            StatusText.Background = aBrush;
            Statusbar.Background = aBrush;
            // Interval is in milliseconds. For example, 3000 shows the text for 3 seconds before
            // the tick handler clears it.
            StatusTimer.Interval = new TimeSpan(0, 0, 0, 0, Interval);
            // Restarting the timer makes the new text keep its full display time, even when an
            // earlier message is still showing.
            StatusTimer.Stop();
            StatusTimer.Start();
        }
        #endregion

        #region "Loaded"
        /// <summary>
        /// Handler für Loaded
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string cml;

            if (!CheckCommandLineParams(out cml))
            {
                System.Windows.MessageBox.Show(string.Format(Properties.Resources.MsgCommandlineError, cml),
                    Properties.Resources.TitleTextErrorMsg, MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            System.Reflection.AssemblyName a_Name = swtools.GetMainAssemblyName();
            // The title shows the device and group ids from the command line. When parsing failed,
            // both are 0.
            Title = string.Format(Properties.Resources.TitleText, cml_DS_Id, cml_GR_Id, a_Name.Version.ToString());


            // The directory for the configuration file is created before loading, so a later save
            // can write the file.
            string path = Path.GetDirectoryName(FOpcTools.GetOpcClientConfigFileName());
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            ConfigFileName = FOpcTools.GetOpcClientConfigFileName();
            LoadConfigFile(ConfigFileName, out Config);
        }
        #endregion

        #region "ConfigLoaderSaver"
        /// <summary>
        /// Lädt die Konfigurationsdatei und macht gegebenenfalls die notwendigen Datenbindungen
        /// </summary>
        /// <param name="FileName">Konfigurationsdatein-Name</param>
        /// <param name="OpcConfig">Opc-Konfigurationsdaten</param>
        /// <returns name="System.Exception">Exception, falls der Dateizugriff fehlschlug, sonst null</returns>
        private Exception LoadConfigFile(string FileName, out OPCCLIENT_SETTINGS OpcConfig)
        {
            object aObject = new object();
            // LoadFromFile fills aObject through the out parameter; it is used only when the load succeeds.
            Exception ex = Config_File.LoadFromFile(FileName, typeof(OPCCLIENT_SETTINGS), out aObject);
            if (ex == null)
            {
                OpcConfig = (OPCCLIENT_SETTINGS)aObject;
                // The loaded configuration is also published to OPCCLIENTSETTINGS_MEMBER. The Find
                // helpers on OPCSERVER and DATAPOINT are static, so they probably search through
                // it.
                OPCCLIENTSETTINGS_MEMBER.OpcClientSettings = OpcConfig;
                ShowStatusText(Properties.Resources.StatTxtLoadOK, 3000, AnzeigeMode.OK);
            }
            else
            {
                // On any load error the caller gets a new default configuration instead of null,
                // so the bindings below always have a configuration to work on.
                OpcConfig = OPCCLIENT_SETTINGS.Create_OpcClientSettings();
                if (ex is FileNotFoundException)
                {
                    System.Windows.MessageBox.Show(Properties.Resources.MsgLoadFileNotFound,
                        Properties.Resources.TitleTextInformation, MessageBoxButton.OK);
                }
                else
                {
                    System.Windows.MessageBox.Show(string.Format(Properties.Resources.MsgErrorLoadConfig, swtools.GetCompleteExceptionMessage(ex)),
                        Properties.Resources.TitleTextErrorMsg, MessageBoxButton.OK);
                }
            }

            // Bindings are rebuilt on success and on failure alike. On failure the UI is bound to
            // a fresh, empty configuration and the change flag is cleared.
            SetBinding();
            ConfigChanged = false;
            return ex;
        }

        /// <summary>
        /// Speichert die Konfigurationsdatei 
        /// </summary>
        /// <param name="Filename">Konfigurationsdateiname</param>
        /// <param name="OpcConfig">Opc-Konfigurationsdaten</param>
        /// <returns name="System.Exception">Exception, falls der Dateizugriff fehlschlug, sonst null</returns>
        private Exception SaveConfigFile(String Filename, OPCCLIENT_SETTINGS OpcConfig)
        {
            Exception ex = Config_File.SaveToFile(Filename, OpcConfig);
            if (ex != null)
            {
                System.Windows.MessageBox.Show(string.Format(Properties.Resources.MsgErrorSaveConfig, swtools.GetCompleteExceptionMessage(ex)),
                    Properties.Resources.TitleTextErrorMsg, MessageBoxButton.OK);

            }
            else
            {
                ShowStatusText(Properties.Resources.StatTxtSaveOK, 3000, AnzeigeMode.OK);
            }
            // ConfigChanged is cleared only when the save succeeded, so Save stays enabled and
            // closing still warns about the unsaved changes after a failed save.
            if (ex == null)
                ConfigChanged = false;
            return ex;
        }
        #endregion

        #region "BindComboboxes"
        /// <summary>
        /// Bindet Items des ListControl 
        /// </summary>
        private void Bind_lbOpcServers()
        {
            lbOpcServers.ItemsSource = null;

            // The view sorts by URL without changing the order of the underlying list.
            ListCollectionView lcv = new ListCollectionView(Config.OpcServers);
            lcv.SortDescriptions.Add(new System.ComponentModel.SortDescription("URL", System.ComponentModel.ListSortDirection.Ascending));

            lbOpcServers.ItemsSource = lcv;
        }

        /// <summary>
        /// Binden des ComboControl für Intervalle
        /// </summary>
        private void FillAndBindCbIntervall()
        {
            cbIntervall.ItemsSource = null;
            cbIntervall.ItemsSource = Config.TimeEvents;
            FWTools.Remove_ComboxSelectedValueBinding(cbIntervall);
            // The interval combo box writes the selected ID into AktDataPoint.TimeEvent_Id.
            // ChangeDP later copies that value to the selected points.
            FWTools.BindComboBox(cbIntervall, AktDataPoint, "TimeEvent_Id", "ID", null, null);
        }

        /// <summary>
        /// Bindet Items des ComboControl für Import-Intervall
        /// </summary>
        private void FillAndBindCbImportIntervall()
        {
            cbImportIntervall.ItemsSource = null;
            cbImportIntervall.ItemsSource = Config.TimeEvents;
            FWTools.Remove_ComboxSelectedValueBinding(cbImportIntervall);
            // The import interval is bound directly to the configuration, so changing it edits the
            // configuration at once.
            FWTools.BindComboBox(cbImportIntervall, Config.BasicSettings, "CSV_Import_TimeEvent_ID", "ID", null, null);

        }

        /// <summary>
        /// Bindet Items des ListControl für die ausgewählten Datenpunkte
        /// </summary>
        private void FillAndBindCbSelectedDPs()
        {
            lbSelectedDPs.ItemsSource = null;

            ListCollectionView lcv = new ListCollectionView(Config.DataPoints);
            lcv.SortDescriptions.Add(new System.ComponentModel.SortDescription("OpcItem", System.ComponentModel.ListSortDirection.Ascending));
            // Once the filter is set it refers to AktServer. While no server is selected it shows
            // no points.
            lcv.Filter = new Predicate<object>(DatapointFilter);

            lbSelectedDPs.ItemsSource = lcv;

        }

        /// <summary>
        /// Filter für einen Datenpunkt
        /// </summary>
        /// <param name="oDP">Datenpunkt-Object</param>
        /// <returns>Filterstatus</returns>

        private bool DatapointFilter(object oDP)
        {
            DATAPOINT dp = (DATAPOINT)oDP;
            // A data point is listed only if it belongs to the current server. A GR or DS id of 0
            // from the command line means "no restriction" for that id. For example, GR=2 with
            // DS=0 shows every device of group 2 on this server.
            if (AktServer != null && dp.OpcServer_Id == AktServer.ID)
                if (cml_GR_Id == 0 || dp.GR_Id == cml_GR_Id)
                    if (cml_DS_Id == 0 || dp.DS_Id == cml_DS_Id)
                        return true;

            return false;
        }

        /// <summary>
        /// Setzt Datenbindung nachdem neue Konfiguration geladen wurde
        /// </summary>
        private void SetBinding()
        {
            Bind_lbOpcServers();

            FillAndBindCbIntervall();
            FillAndBindCbImportIntervall();
            FillAndBindCbSelectedDPs();
            FWTools.Remove_TextBoxBinding(tbEinheit);
            FWTools.BindTextBox(tbEinheit, AktDataPoint, "Unit", null, null);
        }
        #endregion

        #region "Commands"
        /// <summary>
        /// Command -> Holt sich vom OPC-Servernamen mit Hilfe des Browser-Programms
        /// Der Name bzw. die URL des OPC-Servers wird der Liste aller OPC-Server hinzugefügt
        /// falls noch nicht vorhanden
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void cbAddServer_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The current OPC connection is closed before the server selection dialog opens.
            // Selecting a server afterwards opens a new connection.
            if (opcClient != null)
                CloseOPC();

            this.Cursor = Cursors.Wait;
            ShowStatusText(Properties.Resources.StatTxtGetOPCServers, 10000, AnzeigeMode.INFO);
            // DoEvents lets the wait cursor and status text render before the call to the server
            // browser blocks.
            WpfApplication.DoEvents();
            string SelectedServer = OpcForm.Select_OPC_Server();
            this.Cursor = Cursors.Arrow;

            if (string.IsNullOrEmpty(SelectedServer))
                return;

            // If the URL is already configured, that server is only selected and the configuration
            // is left unchanged.
            OPCSERVER aServer = OPCSERVER.Find(SelectedServer);
            if (aServer != null)
            {
                lbOpcServers.SelectedItem = aServer;
                return;
            }

            aServer = new OPCSERVER(SelectedServer);
            Config.OpcServers.Add(aServer);
            lbOpcServers.SelectedItem = aServer;
            AktServer = aServer;
            ConfigChanged = true;
        }

        /// <summary>
        /// Command -> Sagt ob das SERVER-Hinzufügen-Command ausgeführt werden kann.
        /// Dies ist jederzeit möglich.
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void cbAddServer_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Löscht alle Datenpunkte von einem Server
        /// </summary>
        /// <param name="OS">Server Objekt</param>

        private void DeleteDPsFromOPCServer(OPCSERVER OS)
        {
            List<DATAPOINT> lDel = new List<DATAPOINT>();

            // Matches are collected before any are removed, because a collection cannot be changed
            // while foreach is iterating over it.
            foreach (DATAPOINT dp in Config.DataPoints)
                if (dp.OpcServer_Id == OS.ID)
                    lDel.Add(dp);

            foreach (DATAPOINT dp in lDel)
                Config.DataPoints.Remove(dp);

            lDel.Clear();
            lDel = null;
        }

        /// <summary>
        /// Command -> Entfernt einen OPC-Server aus der Konfiguration
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void cbRemoveServer_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OPCSERVER aServer = lbOpcServers.SelectedItem as OPCSERVER;
            if (System.Windows.MessageBox.Show(string.Format(Properties.Resources.MsgWarningDeleteOPCServer, aServer.URL),
                Properties.Resources.TitleTextConfirmation,  MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // The server's data points are removed before the server itself, so the
                // configuration keeps no points with an OpcServer_Id that no longer exists.
                DeleteDPsFromOPCServer(aServer);
                Config.OpcServers.Remove(aServer);

                tvAvailableDPs.Items.Clear();

                if (Config.OpcServers.Count > 0)
                {
                    // The first server is selected and the handler is called directly, so the OPC
                    // connection and the filtered list follow the new selection.
                    lbOpcServers.SelectedIndex = 0;
                    lbOpcServers_SelectionChanged(sender, null);
                }
                else
                    AktServer = null;

                ConfigChanged = true;
            }
        }

        /// <summary>
        /// Command -> Sagt ob das SERVER-Löschen-Command ausgeführt werden kann.
        /// Dies ist möglich wenn ein Server ausgewählt wurde.
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void cbRemoveServer_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Until InitializeComponent has run, the list boxes may not exist. CanExecute is then
            // left at its default of false.
            if (!IsInitialized)
                return;

            e.CanExecute = lbOpcServers.SelectedItem != null;
        }

        /// <summary>
        /// Command -> Laden der Konfigurationsdatei
        /// Falls Änderungen bereits bestehen, wird der Operator gefragt ob die Änderungen verworfen werden sollen
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void cbLoad_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!ConfigChanged || System.Windows.MessageBox.Show(Properties.Resources.MsgLoadWithConfigChanged, Properties.Resources.TitleTextConfirmation,
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                LoadConfigFile(ConfigFileName, out Config);
        }

        /// <summary>
        /// Command -> Sagt ob das LADEN-Command ausgeführt werden kann.
        /// Dies ist möglich, wenn bereits ein Konfigurationsdatei vorhanden ist.
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void cbLoad_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Load is offered only while the configuration file exists on disk. New and unsaved
            // configurations therefore cannot be reloaded.
            e.CanExecute = File.Exists(ConfigFileName);
        }

        /// <summary>
        /// Command -> Erzeugen einer neuen Konfiguration
        /// Falls Änderungen bereits bestehen, wird der Operator gefragt ob die Änderungen verworfen werden sollen
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void cbNew_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!ConfigChanged || System.Windows.MessageBox.Show(Properties.Resources.MsgConfirmNew, Properties.Resources.TitleTextConfirmation,
             MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                Config = OPCCLIENT_SETTINGS.Create_OpcClientSettings();
                tvAvailableDPs.Items.Clear();
                SetBinding();
                ConfigChanged = false;
            }
        }

        /// <summary>
        /// Command -> Sagt ob das NEW-Command ausgeführt werden kann.
        /// Dies ist jederzeit möglich.
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void cbNew_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Command -> Speichern der Konfigurationsdatei
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void cbSave_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The version and date are changed in memory before saving, so every press of Save
            // increases the version, even when the write fails.
            Config.Config_Version++;
            Config.Config_Date = swtools.TimeToTime1980(DateTime.UtcNow);
            SaveConfigFile(ConfigFileName, Config);
        }

        /// <summary>
        /// Command -> Sagt ob das SAVE-Command ausgeführt werden kann.
        /// Dies ist möglich, wenn Änderungen zum Speichern vorhanden sind.
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void cbSave_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save is enabled only while there are unsaved changes.
            e.CanExecute = ConfigChanged;
        }

        /// <summary>
        /// Command -> hinzufügen einer oder mehrerer Datenpunkt(e) 
        /// Es wird für durch eine Zeitsteuerung und einer Einheit
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void cbAddDP_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            TreeViewItem tiItem = (TreeViewItem)tvAvailableDPs.SelectedItem;
            TIMEEVENT_INTERVAL teTimeEvent = (TIMEEVENT_INTERVAL)cbIntervall.SelectedItem;

            if (tiItem == null || teTimeEvent == null)
                return;

            string ItemId = string.Empty;
            // Only leaf address-space elements and properties are accepted as items. Branches
            // (devices) return without adding anything.
            if (tiItem.Tag is Calrito.OPCToolbox.Client.DaAddressSpaceElement)
            {
                Calrito.OPCToolbox.Client.DaAddressSpaceElement aElement = (Calrito.OPCToolbox.Client.DaAddressSpaceElement)tiItem.Tag;
                if (aElement == null || !aElement.IsLeaf)
                    return;

                ItemId = aElement.ItemId;
            }
            else if (tiItem.Tag is Calrito.OPCToolbox.Client.DaProperty)
            {
                Calrito.OPCToolbox.Client.DaProperty aProp = (Calrito.OPCToolbox.Client.DaProperty)tiItem.Tag;
                if (aProp == null)
                    return;

                ItemId = aProp.ItemId;
            }
            else
                return;

            // A duplicate is an item with the same id and the same interval, searched across all
            // servers and devices. The error message names the device and group of the first
            // match.
            List<DATAPOINT> alDPs = DATAPOINT.FindAll(ItemId, teTimeEvent.ID);
            DATAPOINT aDataPoint = null;
            if (alDPs.Count == 0)
            {
                aDataPoint = new DATAPOINT()
                {
                    OpcServer_Id = AktServer.ID,
                    OpcItem = ItemId,
                    Unit = tbEinheit.Text.Trim(),
                    TimeEvent_Id = teTimeEvent.ID,
                    DS_Id = (byte)cml_DS_Id,
                    GR_Id = (byte)cml_GR_Id
                };
                Config.DataPoints.Add(aDataPoint);
                // AktDataPoint is the object the unit box and interval combo box are bound to.
                // Copying the new point into it keeps those editors showing its values.
                AktDataPoint.CopyFrom(aDataPoint);
            }
            else
            {
                System.Windows.MessageBox.Show(string.Format(Properties.Resources.MsgDPExists2, alDPs.First().DS_Id, alDPs.First().GR_Id), Properties.Resources.TitleTextErrorMsg, MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            // If the item already existed, aDataPoint is still null here. The selection is then
            // cleared and ConfigChanged is set even though nothing was added.
            lbSelectedDPs.SelectedItem = aDataPoint;
            lbSelectedDPs.ScrollIntoView(aDataPoint);
            ConfigChanged = true;

        }

        /// <summary>
        /// Prüft ob ein Datenpunkt hinzugefügt werden kann
        /// </summary>
        /// <returns>Ergebnis True wenn möglich</returns>

        private bool AddDP_CanExecute()
        {
            TreeViewItem tiItem = (TreeViewItem)tvAvailableDPs.SelectedItem;
            TIMEEVENT_INTERVAL teTimeEvent = (TIMEEVENT_INTERVAL)cbIntervall.SelectedItem;

            if (tiItem == null || teTimeEvent == null)
                return false;

            if (tiItem.Tag is Calrito.OPCToolbox.Client.DaAddressSpaceElement)
            {
                Calrito.OPCToolbox.Client.DaAddressSpaceElement aElement = (Calrito.OPCToolbox.Client.DaAddressSpaceElement)tiItem.Tag;
                if (aElement == null || !aElement.IsLeaf)
                    return false;
            }
            else if (tiItem.Tag is Calrito.OPCToolbox.Client.DaProperty)
            {
                Calrito.OPCToolbox.Client.DaProperty aProp = (Calrito.OPCToolbox.Client.DaProperty)tiItem.Tag;
                if (aProp == null)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Command -> Sagt ob das DP-Hinzufügen-Command ausgeführt werden kann.
        /// Dies ist möglich, wenn ein Datenpunkt und ein Intervall vorhanden sind.
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void cbAddDP_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AddDP_CanExecute();
        }

        /// <summary>
        /// Command -> Entfernen eines oder mehrerer Datenpunkt(e) aus der Konfiguration
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void cbRemoveDP_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            List<DATAPOINT> alDel = new List<DATAPOINT>();
            // The selection is copied first, because removing items changes SelectedItems while it
            // is being iterated.
            foreach (DATAPOINT dataPoint in lbSelectedDPs.SelectedItems)
                alDel.Add(dataPoint);

            foreach (DATAPOINT dataPoint in alDel)
                Config.DataPoints.Remove(dataPoint);

            ConfigChanged = true;
        }

        /// <summary>
        /// Command -> Sagt ob das DP-Entfernen-Command ausgeführt werden kann.
        /// Dies ist möglich, wenn mind. ein Datenpunkt markiert ist
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void cbRemoveDP_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsInitialized)
                return;

            e.CanExecute = lbSelectedDPs.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Command -> Ändern eines oder mehrerer Datenpunkt(e) im Falle geänderter Werte
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void cbChangeDP_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // All selected points get the unit and interval from the editors. The list is then
            // rebuilt so its sort order and filter take the new values, and the earlier selection
            // is restored from alChange.
            List<DATAPOINT> alChange = new List<DATAPOINT>();
            foreach (DATAPOINT dataPoint in lbSelectedDPs.SelectedItems)
            {
                alChange.Add(dataPoint);

                dataPoint.Unit = AktDataPoint.Unit;
                dataPoint.TimeEvent_Id = AktDataPoint.TimeEvent_Id;
            }

            // Rebuilding the view clears the selection, which is why the changed points were
            // collected into alChange first.
            FillAndBindCbSelectedDPs();
            foreach (DATAPOINT dataPoint in alChange)
                lbSelectedDPs.SelectedItems.Add(dataPoint);

            ConfigChanged = true;
        }

        /// <summary>
        /// Command -> Sagt ob das DP-Ändern-Command ausgeführt werden kann.
        /// Dies ist möglich, wenn mind. ein Datenpunkt markiert ist, sowie ein Intervall
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void cbChangeDP_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsInitialized)
                return;

            e.CanExecute = lbSelectedDPs.SelectedItems.Count > 0 && cbIntervall.SelectedItem != null;
        }

        /// <summary>
        /// Command -> Sagt ob das Fenster geschlossen werden kann.
        /// Dies ist jederzeit möglich.
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void bClose_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Command -> Schließen des Fensters ausgelöst
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void bClose_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region "OPCFunctions"
        /// <summary>
        /// Anlegen einets OPC-Clients und Verbindungaufbau mit OPC-Server
        /// </summary>
        /// <param name="url">OPC-Server URL</param>

        private void InitOPC(string url)
        {
            outProc = new DABrowse.OutProc();
            int returnCode = 0;

            // create main control interface
            try
            {
                outProc.CreateOpcClient();
                opcClient = outProc.OpcClient;

                // initialize open category
                if (!Calrito.OPCToolbox.ResultCode.SUCCEEDED(opcClient.Initialize()))
                {
                    opcClient = null;
                    return;
                }
                // create Da objects
                returnCode |= opcClient.InitializeDaObjects(url);

                InitOPCTree();
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.ToString());
            }
        }

        /// <summary>
        /// Schliesst die OPC-Verbindung
        /// </summary>
        private void CloseOPC()
        {
            opcClient.Terminate();
            opcClient = null;
        }

        /// <summary>
        /// Hinzufügen eines Eintrags im TreeView des Devices
        /// </summary>
        /// <param name="ParentItems">Parent-Item</param>
        /// <param name="Header">Anzuzeigender Text</param>
        /// <param name="Device">Tag-Objekt</param>
        /// <param name="sImage">Anzuzeigendes Icon</param>
        /// <returns>Liefert das TreeViewItem</returns>

        private TreeViewItem AddTreeEntry(ItemCollection ParentItems, string Header, object Device, string sImage)
        {
            TreeViewItem aTreeViewItem = new TreeViewItem();
            aTreeViewItem.Tag = Device;
            TextBlock tb = new TextBlock();
            tb.Text = Header;

            // A new item has no parent yet, so this block never expands anything.
            TreeViewItem pp = aTreeViewItem;
            if(pp != null && pp.Parent is TreeViewItem)
            {
                (pp.Parent as TreeViewItem).IsExpanded =true;
            }

            tb.VerticalAlignment = VerticalAlignment.Center;
            

            StackPanel stack = new StackPanel();
            stack.Orientation = Orientation.Horizontal;

            Image image = new Image();
            // The image name is resolved as a pack URI from the Images folder of the application
            // assembly.
            image.Source = new BitmapImage(new Uri("pack://application:,,,/Images/" + sImage));

            stack.Children.Add(image);
            stack.Children.Add(tb);
            
            aTreeViewItem.Header = stack;
            ParentItems.Add(aTreeViewItem);

            return aTreeViewItem;
        }

        /// <summary>
        /// Initialisiert den TreeView-Baum
        /// </summary>
        private void InitOPCTree()
        {
            try
            {
                m_outProc = outProc;
                m_opcClient = m_outProc.OpcClient;
                m_session = m_opcClient.GetSession();
                m_executionOptions = m_opcClient.GetExecutionOptions();

                // browse tree ...
                //      a) root
                Calrito.OPCToolbox.Client.DaAddressSpaceElement aRoot = new Calrito.OPCToolbox.Client.DaAddressSpaceElement(Calrito.OPCToolbox.Client.EnumAddressSpaceElementType.BRANCH, string.Empty, string.Empty, string.Empty, 0, null);
                aRoot.Session = m_session;

                tvAvailableDPs.Items.Clear();
                TreeViewItem treeRoot = AddTreeEntry(tvAvailableDPs.Items, m_session.Url, aRoot, "OPCServer.png");
                treeRoot.Expanded += new RoutedEventHandler(treeRoot_Expanded);

                // browse for all devices (BRANCHs)
                Calrito.OPCToolbox.Client.DaAddressSpaceElement[] aElements = null;
                Calrito.OPCToolbox.Client.DaAddressSpaceElementBrowseOptions aBrowseOptions = new Calrito.OPCToolbox.Client.DaAddressSpaceElementBrowseOptions();
                aBrowseOptions.ElementTypeFilter = Calrito.OPCToolbox.Client.EnumAddressSpaceElementType.BRANCH;

                // The root is browsed twice, first for branches and then for leaves. Branches are
                // added first, so devices are listed before data points.
                if (Calrito.OPCToolbox.ResultCode.SUCCEEDED(m_session.Browse(((Calrito.OPCToolbox.Client.DaAddressSpaceElement)(treeRoot.Tag)).ItemId, ((Calrito.OPCToolbox.Client.DaAddressSpaceElement)(treeRoot.Tag)).ItemPath, aBrowseOptions, out aElements, m_executionOptions)))
                {
                    if (aElements != null)
                    {
                        for (int i = 0; i < aElements.Length; i++)
                        {
                            AddTreeEntry(treeRoot.Items, aElements[i].Name, aElements[i], "OPCDevice.png");
                        }
                    }
                }

                // browse for all datapoints (LEAFs)
                aElements = null;
                aBrowseOptions.ElementTypeFilter = Calrito.OPCToolbox.Client.EnumAddressSpaceElementType.LEAF;
                if (Calrito.OPCToolbox.ResultCode.SUCCEEDED(m_session.Browse(((Calrito.OPCToolbox.Client.DaAddressSpaceElement)(treeRoot.Tag)).ItemId, ((Calrito.OPCToolbox.Client.DaAddressSpaceElement)(treeRoot.Tag)).ItemPath, aBrowseOptions, out aElements, m_executionOptions)))
                {
                    if (aElements != null)
                    {
                        for (int i = 0; i < aElements.Length; i++)
                        {
                            AddTreeEntry(treeRoot.Items, aElements[i].Name, aElements[i], "OPCDatapoint.png");
                        }
                    }
                }

                // browse for all treeRoot-properties
                Calrito.OPCToolbox.Client.DaProperty[] aProps = null;
                m_propertyGetOptions.WhatPropertyData = Calrito.OPCToolbox.Client.EnumPropertyData.ALL;

                if (Calrito.OPCToolbox.ResultCode.SUCCEEDED(aRoot.GetDaProperties(m_propertyGetOptions, out aProps, m_executionOptions)))
                {
                    if (aProps != null)
                    {
                        for (int i = 0; i < aProps.Length; i++)
                        {
                            // Only properties with an id of 100 or more are shown. The lower ids
                            // are skipped.
                            if (aProps[i].Id >= 100)
                                AddTreeEntry(treeRoot.Items, aProps[i].Name, aProps[i], "OPCProperty.png");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.ToString());
            }
        }

        /// <summary>
        /// Handler für Auswahl OPC-Server
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>

        private void lbOpcServers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only one OPC connection is kept open. It is closed on every selection change,
            // including a change to no selection.
            if (opcClient != null)
                CloseOPC();

            AktServer = lbOpcServers.SelectedItem as OPCSERVER;
            if (lbOpcServers.SelectedItem == null)
                return;

            InitOPC(AktServer.URL);

            FillAndBindCbSelectedDPs();
        }

        /// <summary>
        /// Hanlder für die Datenpunkte unterhalb des TreeView
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void treeRoot_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                tvAvailableDPs.Cursor = Cursors.Wait;
                foreach (TreeViewItem childItem in ((TreeViewItem)e.Source).Items)
                {
                    // browse for all child-properties
                    Calrito.OPCToolbox.Client.DaAddressSpaceElement[] aElements = null;
                    Calrito.OPCToolbox.Client.DaProperty[] aProps = null;

                    m_propertyGetOptions.WhatPropertyData = Calrito.OPCToolbox.Client.EnumPropertyData.ALL;
                    // Children are cleared before browsing, so repeated expansions do not add the
                    // same entries twice.
                    childItem.Items.Clear();

                    if (childItem.Tag is Calrito.OPCToolbox.Client.DaAddressSpaceElement)
                    {
                        Calrito.OPCToolbox.Client.DaAddressSpaceElement anElement = childItem.Tag as Calrito.OPCToolbox.Client.DaAddressSpaceElement;
                        Calrito.OPCToolbox.Client.DaAddressSpaceElementBrowseOptions aBrowseOptions = new Calrito.OPCToolbox.Client.DaAddressSpaceElementBrowseOptions();

                        // browse for all childern (BRANCHs)
                        if (m_session.isConnected())
                        {
                            aBrowseOptions.ElementTypeFilter = Calrito.OPCToolbox.Client.EnumAddressSpaceElementType.BRANCH;
                            if (Calrito.OPCToolbox.ResultCode.SUCCEEDED(m_session.Browse(anElement.ItemId, anElement.ItemPath, aBrowseOptions, out aElements, m_executionOptions)))
                            {
                                if (aElements != null)
                                {
                                    for (int i = 0; i < aElements.Length; i++)
                                    {
                                        AddTreeEntry(childItem.Items, aElements[i].Name, aElements[i], "OPCDevice.png");

                                    }
                                }
                            }
                        }

                        // browse for all childern (LEAFs)
                        aElements = null;
                        if (m_session.isConnected())
                        {
                            aBrowseOptions.ElementTypeFilter = Calrito.OPCToolbox.Client.EnumAddressSpaceElementType.LEAF;
                            if (Calrito.OPCToolbox.ResultCode.SUCCEEDED(m_session.Browse(anElement.ItemId, anElement.ItemPath, aBrowseOptions, out aElements, m_executionOptions)))
                            {
                                if (aElements != null)
                                {
                                    for (int i = 0; i < aElements.Length; i++)
                                    {
                                        AddTreeEntry(childItem.Items, aElements[i].Name, aElements[i], "OPCDatapoint.png");

                                    }
                                }
                            }
                        }
                        // OPC-DLL-Bug - properties not supported
                        if (m_session.isConnected())
                            anElement.GetDaProperties(m_propertyGetOptions, out aProps, m_executionOptions);
                    }
                    // Children are browsed when the node above them expands, but they stay
                    // collapsed. Only the root has an Expanded handler, so deeper levels are
                    // filled only once.
                    childItem.IsExpanded = false;
                }
                tvAvailableDPs.Cursor = Cursors.Arrow;
            }
            catch (Exception e1)
            {
                System.Windows.MessageBox.Show(e1.ToString());
            }
        }
        #endregion

        #region "WindowClosed, WindowClosing"
        private void Window_Closed(object sender, EventArgs e)
        {
            if (opcClient != null)
                CloseOPC();
        }

        /// <summary>
        /// Wartet einige Sekunden, bis der Client-Update-Service beendet wurde
        /// Es könnte sein, dass der Update-Service zeitgleich mit diesem Programm
        /// auf die Konfigurationsdatei zugreift
        /// </summary>
        /// <returns name="bool">true = normal beeendet, false == abnormal beendet</returns>
        private bool WaitUntilClientServiceStartComplete()
        {
            this.Cursor = Cursors.Wait;
            ShowStatusText(Properties.Resources.StatTxtWaitUntilServiceStartComplete, 20000, AnzeigeMode.INFO);
            WpfApplication.DoEvents();

            string s;
            Stopwatch sw = Stopwatch.StartNew();
            bool timeout;
            // The loop polls every 2 seconds until ReadInfo returns a non-empty string or 20
            // seconds have passed. Because the timeout is checked before the sleep, the loop can
            // run for up to about 22 seconds, and the UI thread is blocked the whole time.
            do
            {
                FOpcTools.ReadInfo(out s);
                timeout = (sw.ElapsedMilliseconds > 20000);
                Thread.Sleep(2000);
            } while (s == string.Empty && !timeout);
            ShowStatusText(string.Empty, 1000, AnzeigeMode.INFO);
            this.Cursor = Cursors.Arrow;

            return !timeout;
        }

        /// <summary>
        /// Handler für Window-Closing
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">CancelEventArgs wird gesetzt wenn Abbruch gewünscht um Schließen des Fenster abzubrechen</param>
        /// 
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (ConfigChanged)
            {
                // The default button is Cancel. Any result other than Yes or No keeps the window
                // open, so closing the dialog never discards changes silently.
                switch (System.Windows.MessageBox.Show(Properties.Resources.MsgConfigchangedWhenClose, Properties.Resources.TitleTextConfirmation,
                    MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Cancel))
                {
                    case MessageBoxResult.Cancel:
                        e.Cancel = true;
                        break;
                    case MessageBoxResult.No:
                        e.Cancel = false;
                        break;
                    case MessageBoxResult.None:
                    case MessageBoxResult.OK:
                        e.Cancel = true;
                        break;
                    case MessageBoxResult.Yes:
                        // The window still closes when saving fails. SaveConfigFile shows the
                        // error, and its result is not checked here.
                        SaveConfigFile(ConfigFileName, Config);
                        e.Cancel = false;
                        break;
                }
            }

            // Wait until Client_Service_Task is ready
            if (!e.Cancel)
                WaitUntilClientServiceStartComplete();
        }
        #endregion

        /// <summary>
        /// Handler für bei Änderung des ausgewählten Datenpunktes im ListControl
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>

        private void lbSelectedDPs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbSelectedDPs.SelectedItem == null)
                return;

            DATAPOINT aDP = lbSelectedDPs.SelectedItem as DATAPOINT;
            AktDataPoint.CopyFrom(aDP);
        }

        /// <summary>
        /// Mouse-Double-Click-Handler
        /// 
        /// Hinzufügen des ausgewählten Datenpunktes.
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void tvAvailableDPs_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The same check as the Add command is repeated here, because the double-click calls
            // the handler directly instead of going through the command. The handler is given null
            // args, and it does not use them.
            if (AddDP_CanExecute())
                cbAddDP_Executed(sender, null);
        }

        private void cbImportIntervall_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any selection change in the import interval marks the configuration as changed.
            // Rebinding the combo box through SetBinding can also fire this handler.
            ConfigChanged = true;
        }

        /// <summary>
        /// Prüft die Kommandozeilenparameter
        /// </summary>
        /// <param name="CommandLine">Kommandozeile</param>
        /// <returns>Return-Status der Kommandozeilenprüfung</returns>

        private bool CheckCommandLineParams(out string CommandLine)
        {
            InitCommandlineParams();
            bool Ret = true;

            CommandLine = System.Environment.CommandLine;
            swtools.MoveEintrag(ref CommandLine, "/");

            // Arguments are split on '/' and upper-cased, so option names and values are matched
            // case-insensitively. An argument matching neither prefix is ignored without making
            // the result false.
            foreach (String arg in CommandLine.Split('/'))
            {
                String UPcmdl = arg.Trim().ToUpper();

                if (UPcmdl.StartsWith("CULTURE:"))
                    cml_Culture = swtools.GetEintrag(UPcmdl, 0, ":", "/|,| ");

                else if (UPcmdl.StartsWith("SELECTDEVICE:"))
                {
                    // Both DS= and GR= must parse as a byte (0 to 255) for SELECTDEVICE, otherwise
                    // the whole command line counts as invalid. A value such as 300 or an empty
                    // value fails TryParse.
                    if (!byte.TryParse(swtools.GetEintrag(UPcmdl, 0, "DS=","/|,| "), out cml_DS_Id))
                        Ret = false;
                    if (!byte.TryParse(swtools.GetEintrag(UPcmdl, 0, "GR=", "/|,| "), out cml_GR_Id))
                        Ret = false;
                }
            }

            // On any parse failure all parameters fall back to their defaults, so a half-parsed
            // SELECTDEVICE never leaves one id set and the other at zero.
            if (!Ret)
                InitCommandlineParams();

            return Ret;
        }



    }
}
