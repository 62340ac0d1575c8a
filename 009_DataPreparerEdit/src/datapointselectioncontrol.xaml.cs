/*
 * Lets the user choose which data points keep a history in the database. ShowControl reads all
 * data point, group and data source descriptions through DPOs.DA. It wraps each data point in a
 * DP_SelectionEntry bound to dgDpDescriptions and puts this control in place of the parent panel's
 * first child. Each entry holds the same DP_Description object that sits in DpDs, so grid clicks,
 * the bulk buttons and file loads all change the list that the OK command writes back with
 * Write_DPDescriptions. HideControl restores the previous child, and SelectionHasChanged decides
 * whether OK is enabled.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using DataPreparerToolsAndDef;
using System.Windows.Threading;
using System.IO;
using TalriTra;
using MelsaLix;
using DataAccess_Base;
using GARNENO_Interfaces;


namespace DataPreparerEdit
{
    /// <summary>
    /// Interaktionslogik für DatapointSelectionControl.xaml
    /// </summary>
    /// 
    public partial class DatapointSelectionControl : UserControl, IDPEConfigControl
    {
        //----------------------------------------------------------------
        public static RoutedCommand OK_Zurück = new RoutedCommand();
        /// <summary>
        /// Both commands are static, so one command object serves every instance of this control;
        /// the cb_OK_zurück_* and cbCancel_* handlers supply their behaviour.
        /// </summary>
        public static RoutedCommand Abbruch_Zurück = new RoutedCommand();

        //---------------------------------------------------------------
        ObservableCollection<DP_SelectionEntry> DpSEs = new ObservableCollection<DP_SelectionEntry>();

        //---------------------------------------------------------------
        private bool SelectionHasChanged = false;

        /// <summary>
        /// Used as the filter of both file dialogs and as the suffix of the suggested save name, so
        /// saved selections show up again when loading.
        /// </summary>
        private const string DPSelectionExt = ".dpselection";

        /// <summary>
        /// A per-application folder below the program-data config path; the file dialogs create it
        /// when needed.
        /// </summary>
        private string ConfigDataPath;

        //---------------------------------------------------------------
        private DispatcherTimer StatusTimer;

        //---------------------------------------------------------------
        public DatapointSelectionControl()
        {
            InitializeComponent();
            // Default interval is 3 seconds; ShowStatus replaces the interval with its own timeout
            // before each start.
            StatusTimer = new DispatcherTimer();
            StatusTimer.Interval = new TimeSpan(0, 0, 0, 3, 0);    //Timeout Hours, Minuten, Sekunden, Millisekunden
            StatusTimer.Stop();
            StatusTimer.Tick += new EventHandler(StatusTimer_Tick);
            // The assembly name is appended with no separator, so any separator has to come from
            // the returned path.
            ConfigDataPath = FTools.GetConfigProgDataPath() + Assembly.GetExecutingAssembly().GetName().Name;
        }

        //---------------------------------------------------------------
        void StatusTimer_Tick(object sender, EventArgs e)
        {
            // Stopping here makes the timer fire once per ShowStatus call rather than clearing
            // repeatedly.
            StatusTimer.Stop();
            this.ClearStatus();
        }

        //---------------------------------------------------------------
        #region IDPREditControl Member

        private SortedList<uint, DataAccess_Base.DP_Description> DpDs;
        /// <summary>
        /// Keyed by GrId + DsId * 256, as the lookup in ShowControl shows; for example, DsId 2 and
        /// GrId 5 give key 517.
        /// </summary>
        private SortedList<uint, DataAccess_Base.GR_Description> GrDs;
        private SortedList<uint, DataAccess_Base.DS_Description> DsDs;

        private DataPreparerCommonObjects DPOs;
       
        public event UserControlClosedEventHandler UserControlClosed;

        /// <summary>
        /// The parent panel must already hold at least one child. Its first child is remembered so
        /// HideControl can put it back, and the panel is then emptied so this control fills it
        /// alone.
        /// </summary>
        public UserControl ShowControl(Panel ParentContainer, DataPreparerCommonObjects DPObjects)
        {
            DPOs = DPObjects;
            
            this.ParentContainer = ParentContainer;
            ControlToGoBack = (UserControl)ParentContainer.Children[0];
            ParentContainer.Children.Clear();
            ParentContainer.Children.Add(this);

            this.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

            // Each later read runs only if the previous one returned no error, so Err holds the
            // first failure, if any.
            Exception Err = DPOs.DA.Read_DpDescriptions(0, 0, out DpDs); //alle DPs lesen!
            if (Err == null) Err = DPOs.DA.Read_GrDescriptions(0, 0, out GrDs);
            if (Err == null) Err = DPOs.DA.Read_DsDescriptions(0, out DsDs);
            if (Err == null)
            {
                DpSEs.Clear();
                foreach (DP_Description DP_d in DpDs.Values)
                {
                    // Builds the group key from both ids, for example DsId 1 and GrId 3 give 259.
                    // Both indexer lookups need the group and the data source to exist in GrDs and
                    // DsDs.
                    DP_SelectionEntry NewDP_SE = new DP_SelectionEntry(DP_d, GrDs[DP_d.GrId + DP_d.DsId * 256], DsDs[DP_d.DsId]);
                    DpSEs.Add(NewDP_SE);
                }
                // Setting null first makes the grid drop its old binding and rebind to the
                // refilled collection.
                dgDpDescriptions.ItemsSource = null;    //DataGrid löschen
                dgDpDescriptions.ItemsSource = DpSEs;   //DataGrid wieder füllen
            }
            else
                MessageBox.Show(DataPreparerEdit.Properties.Resources.Beim_Einlesen_der_ZählerBeschreibung_ist_folgender_Fehler_aufgetretenn +
                                Err);

            // Reset after loading so OK stays disabled until the user changes something.
            SelectionHasChanged = false;
            return this;
        }

        /// <summary>
        /// Empties the panel and puts back the control saved by ShowControl, then raises
        /// UserControlClosed after the swap is done.
        /// </summary>
        public void HideControl()
        {
            ParentContainer.Children.Clear();
            ParentContainer.Children.Add(ControlToGoBack);
            IsConfigControlActive = false;
            if (UserControlClosed != null) UserControlClosed(this);
        }

        public bool ParameterGeändert { get; set; }

        public bool IsConfigControlActive { get; set; }

        public Panel ParentContainer { get; set; }

        public UserControl ControlToGoBack { get; set; }

        #endregion


        //---------------------------------------------------------------
        private void bNurKanäle_Click(object sender, RoutedEventArgs e)
        {
            foreach (DP_SelectionEntry DP_SE in DpSEs)
            {
                // The "channels only" rule: a point is selected exactly when its user-defined name
                // is not empty.
                DP_SE.HasHistoryInDB = DP_SE.DPD.UserDefined_Name != string.Empty ? (short)1 : (short)0;
            }
            SelectionHasChanged = true;
        }

        //---------------------------------------------------------------
        private void bAllesAuswählen_Click(object sender, RoutedEventArgs e)
        {
            // Each bulk button writes the flag through the entry's setter, so every row's checkbox
            // is told to refresh.
            foreach (DP_SelectionEntry DP_SE in DpSEs)
            {
                DP_SE.HasHistoryInDB = 1;
            }
            SelectionHasChanged = true;
        }

        //---------------------------------------------------------------
        private void bNichtsAuswählen_Click(object sender, RoutedEventArgs e)
        {
            foreach (DP_SelectionEntry DP_SE in DpSEs)
            {
                DP_SE.HasHistoryInDB = 0;
            }
            SelectionHasChanged = true;
        }

        //---------------------------------------------------------------
        private void cb_OK_zurück_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Mouse.SetCursor(Cursors.Wait);
                // Runs before the write so the raised timestamps are stored together with the new
                // flags.
                SetMinValidTimestampIfDPisActivated();
                // Writes the whole DpDs list, whose flags were changed through the grid entries.
                Exception Err = DPOs.DA.Write_DPDescriptions(DpDs, DBImportMode.Update_Only);

                if (Err == null)
                {
                    int ISAnzahl = 0;
                    foreach (DP_Description DPD in DpDs.Values)
                    {
                        // A null flag counts as not selected, the same rule
                        // SetMinValidTimestampIfDPisActivated and the save handler use.
                        if((DPD.HasHistoryInDB ?? 0) > 0)
                            ISAnzahl++;
                    }

                    ShowStatus("Auswahl erfolgreich gespeichert! " + ISAnzahl + " von " + DpDs.Count + " DPs ausgewählt", AnzeigeMode.OK);
                    // Pumps the dispatcher so the green status message is drawn before the 2
                    // second pause, because the finally block hides the control right after.
                    WpfApplication.DoEvents();
                    System.Threading.Thread.Sleep(2000);
                }
                else
                {
                    MessageBox.Show("Beim Schreiben der Auswahl in die Datenbank ist folgender Fehler aufgetreten:\n" + Err.Message, "FEHLER!", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            finally
            {
                Mouse.SetCursor(Cursors.Arrow);
                HideControl();
            }
        }

        ///---------------------------------------------------
        /// <summary>
        /// Diese Funktion ist für die Umstellung von 32-Bit-TimeStamp auf 64-Bit-TimeStamp nötig.
        /// Die Daten werden in einer 64-Bit-DB nur geladen, wenn das Historisiert-Flag gesetzt ist, was die DataPreparer-Spezialanwender
        /// vergessen hatten bei den bestehenden Systemen, die schon im Dauerbetrieb sind.
        /// So ist gewährleistet, das die Daten in die DB bei den Updates nachgeladen werden, wenn der TimeStamp noch nicht 
        /// auf 64-Bit aktualisiert wurde.
        /// </summary>
        private void SetMinValidTimestampIfDPisActivated()
        {
            // For example, a selected point whose LastTimeStamp is older than this minimum is
            // moved up to the minimum. Unselected points, and points with a newer timestamp, keep
            // their value.
            DateTime minValidTS = DataPreparerConsts.GetMinValidTimeStamp();
            foreach (DP_Description DPD in DpDs.Values)
            {
                try
                {
                    if ((DPD.HasHistoryInDB ?? 0) > 0 && DPD.LastTimeStamp < minValidTS)
                    {
                        DPD.LastTimeStamp = minValidTS;
                    }
                }
                catch { }
            }
        }


        //---------------------------------------------------------------
        private void cb_OK_zurück_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // OK is offered only after a bulk button, a cell focus, a file load or a file save has
            // set the flag.
            e.CanExecute = SelectionHasChanged;
        }

        //---------------------------------------------------------------
        private void cbCancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            HideControl();
        }

        //---------------------------------------------------------------
        private void cbCancel_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Cancel is always possible and discards nothing explicitly; flag changes stay in the
            // DP_Description objects in memory.
            e.CanExecute = true;
        }

        //---------------------------------------------------------------
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {


        }//void UserControl_Loaded(object sender, RoutedEventArgs e)

        //---------------------------------------------------------------
        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {

        }



        //---------------------------------------------------------------
        private static T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            // Starts with the element itself, so asking a DataGridCell for a DataGridCell returns
            // the cell unchanged.
            UIElement parent = element;
            while (parent != null)
            {
                T correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }

                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return null;
        }

        //---------------------------------------------------------------
        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Acts only on editable cells that are not already editing. It focuses the cell and
            // then selects it or its row, so the CheckBox handlers find the clicked row in
            // SelectedItem.
            DataGridCell cell = sender as DataGridCell;
            if (cell != null && !cell.IsEditing && !cell.IsReadOnly)
            {
                if (!cell.IsFocused)
                {
                    try
                    {
                        cell.Focus();
                        // SelectionHasChanged is set only when focus actually moves to a new cell.
                        SelectionHasChanged = true;
                    }
                    catch (Exception) { return; }
                }
                DataGrid dataGrid = FindVisualParent<DataGrid>(cell);
                if (dataGrid != null)
                {
                    // In cell selection modes only the cell is selected. In full-row mode the row
                    // around the cell is selected instead.
                    if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
                    {
                        if (!cell.IsSelected)
                            cell.IsSelected = true;
                    }
                    else
                    {
                        DataGridRow row = FindVisualParent<DataGridRow>(cell);
                        if (row != null && !row.IsSelected)
                        {
                            row.IsSelected = true;
                        }
                    }
                }
            }
        }


        //---------------------------------------------------------------
        private void ShowStatus(string Text, AnzeigeMode Mode, int Timeout)
        {
            // Any other mode leaves the current background colours unchanged.
            switch (Mode)
            {
                case AnzeigeMode.ERROR:
                    StatusBar.Background = Brushes.Red;
                    StatusText.Background = Brushes.Red;
                    break;
                case AnzeigeMode.WARNING:
                    StatusBar.Background = Brushes.Beige;
                    StatusText.Background = Brushes.Beige;
                    break;
                case AnzeigeMode.OK:
                    StatusBar.Background = Brushes.Lime;
                    StatusText.Background = Brushes.Lime;
                    break;
            }
            StatusText.Text = Text;
            // A timeout of zero or less keeps the message until another status call or ClearStatus
            // replaces it.
            if (Timeout > 0)
            {
                // Timeout is in milliseconds, so the default 3000 gives a 3 second display.
                StatusTimer.Interval = new TimeSpan(0, 0, 0, 0, Timeout); ;
                StatusTimer.Start();
            }
            // Pumps pending UI work so the text and colour appear even when a long step follows.
            WpfApplication.DoEvents();
        }

        private void ShowStatus(string Text, AnzeigeMode Mode)
        {
            ShowStatus(Text, Mode, 3000);
        }

        //---------------------------------------------------------------
        private void ClearStatus()
        {
            // Goes back to the same beige that is used for warnings, with empty text.
            StatusBar.Background = Brushes.Beige;
            StatusText.Background = Brushes.Beige;
            StatusText.Text = string.Empty;
        }

        //---------------------------------------------------------------
        private void bAuswahlLaden_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog OFD = new Microsoft.Win32.OpenFileDialog();
            OFD.InitialDirectory = ConfigDataPath;
            // Ensures the folder exists so the dialog can open in it.
            Directory.CreateDirectory(OFD.InitialDirectory);
            OFD.Filter = "DP-Auswahl|*" + DPSelectionExt;
            if (OFD.ShowDialog() == true)
            {
                try
                {
                    // The format expected is one numeric SysId per line, as the save handler
                    // writes it; lines that do not parse are skipped.
                    string[] SelectedIds = File.ReadAllLines(OFD.FileName);
                    uint SysId;
                    SortedList<uint, uint> SelectedSysIds = new SortedList<uint, uint>();
                    foreach (string SId in SelectedIds)
                    {
                        // SortedList.Add throws on a repeated key, so a file that lists the same
                        // SysId twice ends in the error message below.
                        if (uint.TryParse(SId, out SysId))
                            SelectedSysIds.Add(SysId, SysId);
                    }
                    foreach (DP_SelectionEntry d in DpSEs)
                    {
                        // Points whose SysId is not in the file are deselected, so the file
                        // replaces the whole selection. For example, a file with only "12" and
                        // "40" leaves just those two points selected.
                        d.HasHistoryInDB = SelectedSysIds.ContainsKey(d.DPD.SysId) ? (short)1 : (short)0;
                    }
                    ShowStatus("Auswahl erfolgreich aus \"" + OFD.FileName + "\" geladen!", AnzeigeMode.OK);
                    // Marks the selection changed so the loaded flags can be written with OK.
                    this.SelectionHasChanged = true;
                }
                catch (Exception Ex)
                {
                    MessageBox.Show("Beim Laden der Auswahl ist folgender Fehler aufgetreten:\n" + Ex.Message, "FEHLER!", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        //---------------------------------------------------------------
        private void bAuswahlSpeichern_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog SFD = new Microsoft.Win32.SaveFileDialog();
            SFD.InitialDirectory = ConfigDataPath;
            Directory.CreateDirectory(SFD.InitialDirectory);
            // The current date and time, with every character not allowed in a file name replaced
            // by '_', becomes part of the suggested name.
            string FileName = SWTOOLS.swtools.MakeValidFilename(DateTime.Now.ToString(), '_');
            SFD.FileName = "DP-Auswahl vom " + FileName + DPSelectionExt;
            SFD.Filter = "DP-Auswahl|*" + DPSelectionExt;
            if (SFD.ShowDialog() == true)
            {
                List<string> SelectedDPs = new List<string>();
                foreach (DP_SelectionEntry d in DpSEs)
                {
                    // Only selected points are written, one SysId per line, which is the format
                    // bAuswahlLaden_Click reads back.
                    if ((d.HasHistoryInDB ?? 0) > 0)
                    {
                        SelectedDPs.Add(d.DPD.SysId.ToString());
                    }
                }
                try
                {
                    File.WriteAllLines(SFD.FileName, SelectedDPs);
                    ShowStatus("Auswahl erfolgreich in \"" + SFD.FileName + "\" gespeichert!", AnzeigeMode.OK);
                    // The flag is set after saving as well, which enables OK.
                    this.SelectionHasChanged = true;
                }
                catch (Exception Ex)
                {
                    MessageBox.Show("Beim Speichern der Auswahl ist folgender Fehler aufgetreten:\n" + Ex.Message, "FEHLER!", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        //---------------------------------------------------------------
        private void CB_HasHistoryInDB_Checked(object sender, RoutedEventArgs e)
        {
            // Works on the grid's SelectedItem rather than on the sender's row;
            // DataGridCell_PreviewMouseLeftButtonDown selects the clicked row first so both match.
            DP_SelectionEntry DP_SE = (DP_SelectionEntry)dgDpDescriptions.SelectedItem;
            if (DP_SE != null) DP_SE.HasHistoryInDB = 1;
        }

        //---------------------------------------------------------------
        private void CB_HasHistoryInDB_Unchecked(object sender, RoutedEventArgs e)
        {
            DP_SelectionEntry DP_SE = (DP_SelectionEntry)dgDpDescriptions.SelectedItem;
            if (DP_SE != null) DP_SE.HasHistoryInDB = 0;
        }

        //---------------------------------------------------------------
        private class DP_SelectionEntry : INotifyPropertyChanged
        {
            /// <summary>
            /// The same DP_Description object that DpDs holds, so setting the flag here changes the
            /// data the OK command writes.
            /// </summary>
            public DP_Description DPD;
            public DataAccess_Base.GR_Description GRD;
            public DataAccess_Base.DS_Description DSD;

            public DP_SelectionEntry(DP_Description DPD, DataAccess_Base.GR_Description GRD, DataAccess_Base.DS_Description DSD)
            {
                this.DPD = DPD;
                this.GRD = GRD;
                this.DSD = DSD;
            }

            public string GR_Name { get { return GRD.Name; } }
            public string DS_Name { get { return DSD.Name; } }
            public string Name { get { return DPD.Name; } }
            public string Unit { get { return DPD.Unit; } }
            public string Processing { get { return FTools.GetProcessingStr(DPD.Processing); } }

            public uint DSId { get { return DPD.DsId; } }
            public uint GRId { get { return DPD.GrId; } }
            public uint DPId { get { return DPD.DpId; } }
            /// <summary>
            /// For example: "DS1: name", "GR3: name" and "DP7: name", one per line, built from the
            /// three descriptions.
            /// </summary>
            public string ToolTip { get { return String.Format("DS{0}: {1}\nGR{2}: {3}\nDP{4}: {5}", DSId, DS_Name, GRId, GR_Name, DPId, Name); } }
            /// <summary>
            /// Reads and writes straight through to the description. The setter raises
            /// PropertyChanged so the bound checkbox follows changes from the bulk buttons and file
            /// loads.
            /// </summary>
            public short? HasHistoryInDB { get { return DPD.HasHistoryInDB; }  set { DPD.HasHistoryInDB = value; Changed("HasHistoryInDB"); } }

            #region INotifyPropertyChanged-Member
            public event PropertyChangedEventHandler PropertyChanged;
            private void Changed(string info)
            {
                // No notification is sent while nothing is subscribed, for example before the grid
                // binds the entry.
                if (this.PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(info));
                }
            }
            #endregion
        }
    }
}
