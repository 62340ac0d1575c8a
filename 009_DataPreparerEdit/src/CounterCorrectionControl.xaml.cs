/*
 * Lets the user pick a counter data point, load its stored values for a time range into a grid,
 * and correct one value directly or several selected values by multiplying and then adding.
 * ShowControl must run first: it stores DPObjects and the parent panel, puts this control in place
 * of the panel's first child, fills the counter combo box and creates and loads DCorr, and most
 * handlers below rely on all of these. A correction sets the grid entries to status 12 and splits
 * each value into 5-minute DataCorrectionEntry items, which DCorr.DoScript applies before the
 * script is saved. The shared DPValueEntries collection backs the grid, the error search (status
 * above 15), the correction search (status 12) and the min/max lookup. Other handlers replay every
 * logged change or delete a point's values from a chosen entry onward, and a status bar with a
 * DispatcherTimer shows short-lived messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;


using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using TalriTra;
using MelsaLix;

using DataPreparerToolsAndDef;

using DataAccess_Base;
using System.Data.SqlClient;
using SW_WPF_Controls;
using GARNENO_Interfaces;
using System.Windows.Threading;
using DataPreparerEdit.Properties;
using System.Windows.Media.Animation;



namespace DataPreparerEdit
{
    public partial class CounterCorrectionControl:UserControl, IDPEConfigControl
    {

        #region IDPEConfigControl
        /// <summary>
        /// Raised by HideControl once the previous control is back in ParentContainer; subscribers
        /// get this control as the argument.
        /// </summary>
        public event UserControlClosedEventHandler UserControlClosed;


        /// <summary>
        /// Precondition: ParentContainer must hold at least one child and that child must be a
        /// UserControl, otherwise the index or the cast below throws. DPObjects is assigned before
        /// FillcbZählerAuswahl runs, because that method reads DPObjects.DA.
        /// </summary>
        public UserControl ShowControl(System.Windows.Controls.Panel ParentContainer, DataPreparerCommonObjects DPObjects)
        {
            this.DPObjects = DPObjects;
            this.ParentContainer = ParentContainer;

            // The displaced control is kept so that HideControl can put it back after clearing the
            // panel.
            this.ControlToGoBack = (UserControl)ParentContainer.Children[0];
            ParentContainer.Children.Clear();
            ParentContainer.Children.Add(this);

            this.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

            // Both edit areas start hidden; dgValues_SelectionChanged shows one of them as soon as
            // rows are selected.
            caEditRange.Visibility = Visibility.Hidden;
            caEditValue.Visibility = Visibility.Hidden;

            ///Combobox zur Auswahl der Datenpunkte füllen
            Exception Err = this.FillcbZählerAuswahl();
            // A fill error only shows a message; the control stays open, but the combo box then
            // has no ItemsSource and nothing can be loaded.
            if (Err != null)
            {
                MessageBox.Show(DataPreparerEdit.Properties.Resources.Beim_Einlesen_der_ZählerBeschreibung_ist_folgender_Fehler_aufgetretenn +
                    (Err == null ? null : Err.ToString()));
            }

            // DCorr exists only after this point, so WertÜbernehmen and the script replay button
            // depend on ShowControl having run.
            DCorr = new DataCorrection(DPObjects.DA);
            DCorr.Load();


            // The search and delete buttons stay off until ZeitbereichAnzeigen has bound a
            // non-empty grid.
            SetSearchButtonsEnabled(false);

            return this;
        }
        public bool ParameterGeändert { get; set; }
        public bool IsConfigControlActive { get; set; }
        /// <summary>
        /// Set by ShowControl and used by HideControl to swap the controls back.
        /// </summary>
        public Panel ParentContainer { get; set; }
        public UserControl ControlToGoBack { get; set; }

        #endregion

        /// <summary>Der RoutedCommand zu OK Zurück</summary>
        public static RoutedCommand OK_Zurück = new RoutedCommand();

        /// <summary>Der RoutedCommand zum Abbrechen Zurück</summary>
        public static RoutedCommand Abbruch_Zurück = new RoutedCommand();

        /// <summary>Der RoutedCommand zum Übernehmen eines neuen Wertes</summary>
        public static RoutedCommand NeuenWertÜbernehmen = new RoutedCommand();


        ///DataPrerarer Daten
        DataPreparerCommonObjects DPObjects;

        ///Timer, der die StatusBar automatisch wieder löscht:
        DispatcherTimer StatusTimer;

        /// <summary>
        /// One instance for the control's whole lifetime: ZeitbereichAnzeigen clears and refills it
        /// rather than replacing it, and the search handlers iterate it directly.
        /// </summary>
        ObservableCollection<DPValueEntry> DPValueEntries;
        /// <summary>
        /// Holds the correction script; DCs_All is its list of logged changes, counted by
        /// bÄnderungsscripteAusführen_Click.
        /// </summary>
        DataCorrection DCorr;

        public CounterCorrectionControl()
        {
            InitializeComponent();

            //Timer setup
            StatusTimer = new System.Windows.Threading.DispatcherTimer();
            // Three-second default; ShowStatus sets a new Interval every time it starts the timer.
            StatusTimer.Interval = new TimeSpan(0, 0, 0, 3, 0);
            StatusTimer.Stop();
            StatusTimer.Tick += new EventHandler(StatusTimer_Tick);

            // Default range runs from midnight two days ago to midnight tomorrow, e.g. on the 10th
            // from the 8th 00:00 to the 11th 00:00, three whole days including today.
            dtpVon.Value = DateTime.Today.AddDays(-2);
            dtpBis.Value = DateTime.Today.AddDays(1);

            DPValueEntries = new ObservableCollection<DPValueEntry>();

        }

        /// <summary>
        /// Shows its own error box and returns the error so the caller can pick the matching status
        /// text; WertÜbernehmen calls it only after DoScript succeeded.
        /// </summary>
        private Exception SaveScipt()
        {
            //neues Scipt wird gespeichert:
            Exception err = DCorr.Save();
            if (err != null) MessageBox.Show(string.Format(Properties.Resources.Beim_Speichern_des_Änderungsscriptes_ist_folgender_Fehler_aufgetreten,
                    err), Properties.Resources.FEHLER, MessageBoxButton.OK, MessageBoxImage.Error);

            return err;
        }

        ///Zeit für erfolgsmeldung in der Statusbar ist um
        void StatusTimer_Tick(object sender, EventArgs e)
        {
            // Stopping here makes each Start clear the message once instead of on every interval.
            StatusTimer.Stop();
            ClearStatus();
        }
        /// <summary>
        /// FillcbZählerAuswahl
        /// </summary>
        private Exception FillcbZählerAuswahl()
        {

            ///Enlesen der Datenpunkte:
            
            SortedList<uint, GR_Description> GR_Descriptions;
            // Reads every data point and group description, keeps only usable counters and binds
            // them to the combo box as a grouped, sorted view. A read error is returned at once
            // and the combo box is left untouched.
            SortedList<uint, DP_Description> DP_Descriptions;

            // Grouping is fixed here, so of the switch below only the Device case takes effect.
            DP_Grouping Grouping = DP_Grouping.Device;

            ObservableCollection<DPDescriptionEntry> items = new ObservableCollection<DPDescriptionEntry>();

            ///alle Datenpunkte und deren erläuternden Gruppen ermittlen
            Exception err = DPObjects.DA.Read_DpDescriptions(0, 0, out DP_Descriptions);
            if (err != null) return err;

            err = DPObjects.DA.Read_GrDescriptions(0, 0, out GR_Descriptions);
            if (err != null) return err;

            ///Alle Datenpunkte, die aktiv sind und deren Gruppe bekannt ist und bei denen der Datenpunkt von einem Zähler ist der ein ganzzahliges Intervall hat:
            foreach (DP_Description DP in DP_Descriptions.Values)
            {
                // A point is kept only if it has history in the database, its group exists under
                // the combined key, its DpType is 5, its native interval passes IsValidDBInterval
                // and its group's TypeNo is not the manual device type.
                if (DP.HasHistoryInDB == 0) continue;

                // Group key with DsId in the steps of 256, e.g. GrId 3 and DsId 2 give 3 + 512 =
                // 515.
                uint GrSysId = DP.GrId + DP.DsId * 256;
                if (!GR_Descriptions.ContainsKey(GrSysId)) continue;
                if (DP.DpType != 5) continue;
                
                if (!DataPreparerTools.IsValidDBInterval(DP.Native_Interval_sec)) continue;
                if(GR_Descriptions[GrSysId].TypeNo == FTools.TypNoManualDevice) continue;

                // Interval is taken from the point's native interval, the same value
                // ZeitbereichAnzeigen later reads and corrects in.
                items.Add(new DPDescriptionEntry {
                    DP = DP,
                    GR = GR_Descriptions[GrSysId],
                    Interval = DP.Native_Interval_sec
                });
            }


                ///Mit der ListCollectionView Grupperung,Sortierung,Filter konfigurieren
            ListCollectionView view = new ListCollectionView(items);
            // The group property is the first sort key and Name, added after the switch, is the
            // second, so names are sorted within each group; with None only the Name sort applies.
            switch (Grouping)
            {
                case DP_Grouping.Field_Medium: 
                    view.SortDescriptions.Add(new SortDescription("Field_Medium", ListSortDirection.Ascending));
                    view.GroupDescriptions.Add(new PropertyGroupDescription("Field_Medium"));
                    break;
                case DP_Grouping.Medium_Field:
                    view.SortDescriptions.Add(new SortDescription("Medium_Field", ListSortDirection.Ascending));
                    view.GroupDescriptions.Add(new PropertyGroupDescription("Medium_Field"));
                    break;
                case DP_Grouping.Medium:
                    view.SortDescriptions.Add(new SortDescription("Medium", ListSortDirection.Ascending));
                    view.GroupDescriptions.Add(new PropertyGroupDescription("Medium"));
                    break;
                case DP_Grouping.Field:
                    view.SortDescriptions.Add(new SortDescription("Field", ListSortDirection.Ascending));
                    view.GroupDescriptions.Add(new PropertyGroupDescription("Field"));
                    break;
                case DP_Grouping.Device:
                    view.SortDescriptions.Add(new SortDescription("Device", ListSortDirection.Ascending));
                    view.GroupDescriptions.Add(new PropertyGroupDescription("Device"));
                    break;
                case DP_Grouping.Unit:
                    view.SortDescriptions.Add(new SortDescription("Unit", ListSortDirection.Ascending));
                    view.GroupDescriptions.Add(new PropertyGroupDescription("Unit"));
                    break;
                case DP_Grouping.None:
                    break;
            }
            view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            // SelectedItem is therefore a DPDescriptionEntry, which the handlers below cast to
            // directly.
            cbZählerAuswahl.ItemsSource = view;

            return null;
        }

        #region IDPEControlInterface

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Only switches back to the previous control; corrections are applied by WertÜbernehmen
        /// straight away, so there is nothing left to commit here.
        /// </summary>
        private void cb_OK_zurück_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            HideControl();
        }

        /// <summary>
        /// The OK command can always be executed.
        /// </summary>
        private void cb_OK_zurück_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Needs ParentContainer and ControlToGoBack from ShowControl. Clears the panel, restores
        /// the earlier control, resets IsConfigControlActive and notifies subscribers, in that
        /// order.
        /// </summary>
        public void HideControl()
        {

            ///Das eigene Control schließen und wieder StartpageControl anzeigen
            ParentContainer.Children.Clear();

            ParentContainer.Children.Add(this.ControlToGoBack);
            IsConfigControlActive = false;

            if(UserControlClosed != null) UserControlClosed(this);
            
        }

        #endregion
        /// <summary>
        /// Colours the bar by mode; any other AnzeigeMode value keeps the previous background.
        /// Timeout is in milliseconds, and 0 or less leaves the text until the next call. DoEvents
        /// runs after the text is set, and several callers call this just before database work on
        /// the same thread.
        /// </summary>
        private void ShowStatus(string Text, AnzeigeMode Mode, int Timeout)
        {
            switch (Mode)
            {
                case AnzeigeMode.ERROR: StatusBar.Background = Brushes.Red; StatusText.Background = Brushes.Red; break;
                case AnzeigeMode.WARNING: StatusBar.Background = Brushes.Beige; StatusText.Background = Brushes.Beige; break;
                case AnzeigeMode.OK: StatusBar.Background = Brushes.Lime; StatusText.Background = Brushes.Lime; break;
            }
            StatusText.Text = Text;
            if (Timeout > 0)
            {
                // Every call with a timeout replaces the interval, e.g. 5000 gives 5 s before
                // StatusTimer_Tick clears the bar.
                StatusTimer.Interval = new TimeSpan(0, 0, 0, 0, Timeout);
                StatusTimer.Start();
            }

            WpfApplication.DoEvents();
        }
        /// <summary>
        /// Short form with a 3000 ms timeout.
        /// </summary>
        private void ShowStatus(string Text, AnzeigeMode Mode)
        {
            ShowStatus(Text, Mode, 3000);
        }
        /// <summary>
        /// Beige is the neutral background that the WARNING mode also uses.
        /// </summary>
        private void ClearStatus()
        {
            StatusBar.Background = Brushes.Beige;
            StatusText.Background = Brushes.Beige;
            StatusText.Text = string.Empty;
        }

        /// <summary>
        /// The six search buttons and the delete button are switched together, so all of them are
        /// usable exactly when the grid has rows.
        /// </summary>
        private void SetSearchButtonsEnabled(bool Enabled)
        {
            bLastCorrection.IsEnabled = Enabled;
            bNextCorrection.IsEnabled = Enabled;
            bLastError.IsEnabled = Enabled;
            bNextError.IsEnabled = Enabled;
            bFindMax.IsEnabled = Enabled;
            bFindMin.IsEnabled = Enabled;
            bDatenAbMarkierungLöschen.IsEnabled = Enabled;
        }


        #region Eventhandler
        /// <summary>
        /// Drops the previous point's rows so they can't be corrected under the newly selected
        /// point; with no ItemsSource the grid has 0 items and the buttons turn off.
        /// </summary>
        private void cbZählerAuswahl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            dgValues.ItemsSource = null;
            dgValues.SelectedItem = null;
            SetSearchButtonsEnabled(dgValues.Items.Count > 0);
        }

        private void bZeitbereichAnzeigen_Click(object sender, RoutedEventArgs e)
        {
            ZeitbereichAnzeigen();
        }


        /// <summary>
        /// Checks the range, swaps reversed bounds, reads the selected point's values in its native
        /// interval, rebuilds DPValueEntries and binds the grid. It is also called again after a
        /// deletion.
        /// </summary>
        private void ZeitbereichAnzeigen()
        {
            // A missing bound or equal bounds count as an empty range.
            if (dtpVon.Value == null || dtpBis.Value == null || dtpVon.Value == dtpBis.Value)
            {
                MessageBox.Show(Properties.Resources.Bitte_stellen_Sie_zuerst_den_Zeitbereich_ein, Properties.Resources.FEHLER, MessageBoxButton.OK);
                return;
            }

            // Reversed bounds are swapped rather than rejected, e.g. from the 10th to the 8th
            // becomes the 8th to the 10th.
            if (dtpBis.Value < dtpVon.Value)
            {
                DateTime? tmp = dtpBis.Value;
                dtpBis.Value = dtpVon.Value;
                dtpVon.Value = tmp;
            }

            DPDescriptionEntry TheDPD = (DPDescriptionEntry)cbZählerAuswahl.SelectedItem;
            if (TheDPD == null)
            {
                MessageBox.Show(Properties.Resources.Bitte_wählen_Sie_zuerst_einen_Datenpunkt_aus, Properties.Resources.FEHLER, MessageBoxButton.OK);
                return;
            }

            List<DP_Value> DPVs;
            // The pickers hold local times, which are converted to UTC for the query; the interval
            // is the point's native interval in seconds cast to DBInterval.
            Exception Err = DPObjects.DA.Read_DpValues(TheDPD.DP.SysId, (DBInterval)TheDPD.DP.Native_Interval_sec, 
                dtpVon.Value.Value.ToUniversalTime(), dtpBis.Value.Value.ToUniversalTime(), out DPVs);
            if (Err != null)
                MessageBox.Show(Properties.Resources.Beim_Lesen_der_Zählerwerte_aus_der_Datenbank_ist_folgender_Fehler_aufgetretenn +
                    (Err == null ? null : Err.ToString()));
            else
            {
                //update:
                DPValueEntry.digits = (ushort)udDigits.Value;
                DPValueEntry.dateFormat = Properties.Resources.ddMMyyyy_HHmmss;

                DPValueEntries.Clear();
                foreach (DP_Value DPV in DPVs)
                    DPValueEntries.Add(new DPValueEntry(DPV, TheDPD.DP.DpType, TheDPD.DP));

                // Only when CompareTimeStampsRast on a 5-minute raster returns a negative value
                // for LastValidTimeStamp against LastTimeStamp is the script applied to the newly
                // loaded entries.
                if (DataPreparerTools.CompareTimeStampsRast(TheDPD.DP.LastValidTimeStamp, TheDPD.DP.LastTimeStamp, (DBInterval)(5 * 60)) < 0)
                    DCorr.DoScript_DataGridOnly(DPValueEntries, TheDPD.DP.Native_Interval_sec);

                dgValues.ItemsSource = DPValueEntries;
                dgValues.SelectedItem = null;

                // A found count stays visible for 5 s; an empty result clears the text with the
                // default timeout.
                if (DPValueEntries.Count > 0) ShowStatus(string.Format(Properties.Resources._0_Einträge_im_gewählten_Zeitbereich_gefunden, DPValueEntries.Count), AnzeigeMode.WARNING, 5000);
                else
                {
                    ShowStatus(string.Empty, AnzeigeMode.WARNING);
                }

                SetSearchButtonsEnabled(dgValues.Items.Count > 0);

            }
        }


        /// <summary>
        /// With several rows selected, the range editor is reset to the identity (factor 1, offset
        /// 0), which bÜbernehmen_Click rejects as no change. With one row, the value editor is
        /// filled with that row's Value_Diff, the point's unit and the local time in the full
        /// date/time pattern "F".
        /// </summary>
        private void dgValues_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DPDescriptionEntry TheDPD = (DPDescriptionEntry)cbZählerAuswahl.SelectedItem;
            if (TheDPD == null) return;

            if (dgValues.SelectedItems.Count > 1)
            {
                //mehr, als ein Wert ist ausgewählt, muss der Bereich ausgewählt werden:
                caEditValue.Visibility = Visibility.Hidden;
                caEditRange.Visibility = Visibility.Visible;
                udMul.Value = 1;
                udAdd.Value = 0;
            }
            else
            {
                //sonst: einen Wert zur Eingabe des neuen Wertes zeigen:
                caEditValue.Visibility = Visibility.Visible;
                caEditRange.Visibility = Visibility.Hidden;

                DPValueEntry TheDPVe = (DPValueEntry)dgValues.SelectedItem;
                // With no row selected, the method returns before the focus and status updates, so
                // the previous status text stays.
                if (TheDPVe == null) return;

                udValue.Value = TheDPVe.Value_Diff;
                udValue.UnitText = TheDPD.DP.Unit;
                tbTime.Text = TheDPVe.DPV.TimeStamp.ToLocalTime().ToString("F");
            }


            // Focus in udValue lets the Return key apply the value through udValue_KeyDown.
            this.udValue.Focus();

            if (dgValues.SelectedItems.Count > 1) ShowStatus(string.Format(Properties.Resources._0_Einträge_zur_Korrektur_ausgewählt, dgValues.SelectedItems.Count), AnzeigeMode.WARNING, 5000);
            else if (dgValues.SelectedItems.Count == 1) ShowStatus(Properties.Resources._1_Eintrag_zur_Korrektur_ausgewählt, AnzeigeMode.WARNING);
            else
            {
                ShowStatus(string.Empty, AnzeigeMode.WARNING);
            }
        }
        /// <summary>
        /// Splits one native-interval value into equal 5-minute entries with status 12, ending at
        /// the value's own timestamp. Example: interval 900 s, value 30 at 10:15 gives count 3 and
        /// a start of 10:00, so three entries at 10:05, 10:10 and 10:15, each 10. Integer division
        /// truncates: 450 s gives one entry at start + 300 s carrying the whole value, and
        /// intervals below 300 s give none.
        /// </summary>
        void Get5MinEntries_From_NativeEntry(DBInterval dbInterval, DP_Value dpv, ref List<DataCorrectionEntry> DCEs)
        {

            UInt32 new_interval = (uint)5 * 60U;
            UInt32 old_interval = (uint)dbInterval;

            uint count = old_interval / new_interval;
            // Start of the native interval that the value covers.
            DateTime timeStampStart = dpv.TimeStamp.AddSeconds(-old_interval);

            for (double i = 1; i <= count; i++)
            {
                DataCorrectionEntry DCE = new DataCorrectionEntry(dpv.SysId, timeStampStart.AddSeconds(i * new_interval),
                                    dpv.Value_Diff / count, (short)12);

                DCEs.Add(DCE);
            }
        }

        /// <summary>
        /// Applies the edit to the grid entries, marks them status 12, expands them into 5-minute
        /// entries, moves the point's LastValidTimeStamp back, runs DoScript on those entries and
        /// then saves the script. The cursor is restored in finally, also on the early return.
        /// </summary>
        private void WertÜbernehmen()
        {
            Cursor currentCursor = this.Cursor;
            this.Cursor = Cursors.Wait;

            try
            {
                // Shown before the database work starts.
                ShowStatus(Properties.Resources.Geänderte_Messwerte_werden_in_der_Datenbank_korrigiert, AnzeigeMode.WARNING);

                List<DataCorrectionEntry> DCEs = new List<DataCorrectionEntry>();

                DPDescriptionEntry TheDPD = (DPDescriptionEntry)cbZählerAuswahl.SelectedItem;

                //Ist mehr als ein Wert ausgewählt:
                if (dgValues.SelectedItems.Count > 1)
                {

                    // Range mode: new = old × factor + offset, e.g. 20 with factor 1.5 and offset
                    // 2 gives 32; each changed entry is then split into 5-minute entries.
                    foreach (object o in dgValues.SelectedItems)
                    {
                        DPValueEntry dpe = (DPValueEntry)o;
                        dpe.Value_Diff *= udMul.Value;
                        dpe.Value_Diff += udAdd.Value;

                        // Status 12 marks a corrected entry, the same value that the correction
                        // search buttons look for.
                        dpe.Status = 12;

                        Get5MinEntries_From_NativeEntry((DBInterval)TheDPD.DP.Native_Interval_sec, dpe.DPV, ref DCEs);
                        
                        // LastValidTimeStamp only ever moves back, to the earliest start of any
                        // corrected interval, e.g. 900 s values at 10:15 and 11:00 move 12:00 to
                        // 10:00, while a stored 09:00 stays.
                        if (dpe.DPV.TimeStamp.AddSeconds(-TheDPD.DP.Native_Interval_sec) < TheDPD.DP.LastValidTimeStamp)
                            TheDPD.DP.LastValidTimeStamp = dpe.DPV.TimeStamp.AddSeconds(-TheDPD.DP.Native_Interval_sec);
                    }
                }
                else
                {
                    DPValueEntry TheDPVe = (DPValueEntry)dgValues.SelectedItem;
                    // Without a selected row nothing is changed; finally still restores the
                    // cursor.
                    if (TheDPVe == null) return;

                    TheDPVe.Value_Diff = udValue.Value;

                    TheDPVe.Status = 12;

                    Get5MinEntries_From_NativeEntry((DBInterval)TheDPD.DP.Native_Interval_sec, TheDPVe.DPV, ref DCEs);

                    // As in range mode, LastValidTimeStamp only moves back to this interval's start.
                    if (TheDPVe.DPV.TimeStamp.AddSeconds(-TheDPD.DP.Native_Interval_sec) < TheDPD.DP.LastValidTimeStamp)
                        TheDPD.DP.LastValidTimeStamp = TheDPVe.DPV.TimeStamp.AddSeconds(-TheDPD.DP.Native_Interval_sec);
                }
                
                //neues Scipt wird ausgeführt:
                Exception Err = DCorr.DoScript(DCEs);
                // The script is saved only after DoScript returned no error; if saving then fails,
                // the applied changes stay and only a warning is shown.
                if (Err == null)
                {

                    //neues Scipt wird gespeichert:
                    Err = SaveScipt();
                    if (Err == null)
                    {
                        ShowStatus(Properties.Resources.Geänderte_Messwerte_wurden_erfolgreich_übernommen, AnzeigeMode.OK);
                    }
                    else
                    {
                        ShowStatus(Properties.Resources.Geänderte_Messwerte_wurden_zwar_übernommen_allerdings_trat_ein_Fehler_beim_Speichern_der_Scriptdatei_auf,
                            AnzeigeMode.WARNING);
                    }


                }
                else
                {
                    // The grid entries changed above keep their new values and status 12; the
                    // failure is reported in the status bar and in a message box.
                    ShowStatus(Properties.Resources.Beim_Schreiben_der_Messwerte_in_die_Datenbank_ist_ein_Fehler_aufgetreten, AnzeigeMode.ERROR);

                    MessageBox.Show(string.Format(Properties.Resources.Beim_Schreiben_der_Messwerte_in_die_Datenbank_ist_folgender_Fehler_aufgetretenn0, Err), Properties.Resources.FEHLER,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            finally
            {
                // Restores the cursor saved before the wait cursor was set.
                this.Cursor = currentCursor;
            }

        }



        /// <summary>
        /// Calls WertÜbernehmen directly, so the no-selection and no-change checks of
        /// bÜbernehmen_Click do not apply here; WertÜbernehmen itself returns when no single row is
        /// selected.
        /// </summary>
        private void udValue_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                dgValues.Focus();
                WertÜbernehmen();
            }
        }

        /// <summary>
        /// Refuses to run with nothing selected or with an edit that changes nothing.
        /// </summary>
        private void bÜbernehmen_Click(object sender, RoutedEventArgs e)
        {
            if (dgValues.SelectedItems.Count == 0)
            {
                ShowStatus(Properties.Resources.Es_wurde_kein_Wert_zum_Korrigieren_ausgewählt, AnzeigeMode.ERROR);
                return;
            }

            if (dgValues.SelectedItems.Count == 1)
            {
                // Differences under 1E-6 count as equal, e.g. 12.0000004 against 12 is refused.
                if (Math.Abs(((DPValueEntry)dgValues.SelectedItem).Value_Diff - udValue.Value) < 1E-6)
                {
                    ShowStatus(Properties.Resources.Der_eingegebene_Korrekturwert_ergibt_keine_Veränderung, AnzeigeMode.ERROR);
                    return;
                }
            }
            else
            {
                // Factor 1 and offset 0 are the defaults that dgValues_SelectionChanged sets, so
                // the range has to be edited before it can be applied.
                if (Math.Abs(udMul.Value - 1) < 1E-6 && Math.Abs(udAdd.Value) < 1E-6)
                {
                    ShowStatus(Properties.Resources.Die_Korrekturwerte_ergeben_keine_Veränderung, AnzeigeMode.ERROR);
                    return;
                }
            }

            WertÜbernehmen();
        }

        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Searches forward from the selected row, or from the first row if none is selected, for
        /// the first entry of the next error run.
        /// </summary>
        private void bNextError_Click(object sender, RoutedEventArgs e)
        {
            // Rows at or before the selected timestamp are skipped but still become the
            // predecessor. Example: statuses 0, 20, 20, 0, 20 with nothing selected hit row 1;
            // with row 1 selected, row 2 fails because its predecessor is an error, and row 4 is
            // the hit.
            DPValueEntry StartDPVe = (DPValueEntry)dgValues.SelectedItem;

            bool Found = false;
            DPValueEntry DPVePrev = null;
            foreach (DPValueEntry DPVe in DPValueEntries)
            {
                if (StartDPVe != null)
                    if (DPVe.DPV.TimeStamp <= StartDPVe.DPV.TimeStamp) { DPVePrev = DPVe; continue; }

                // An error is a status above 15. Only the first entry of an error run counts, i.e.
                // one whose predecessor is not an error; the first entry of the list is never
                // a hit because DPVePrev is still null there.
                bool bDPVePrevIsNoneError = (DPVePrev != null) && (DPVePrev.Status <= 15);
                if (DPVe.DPV.Status > 15 && bDPVePrevIsNoneError)
                {
                    StartDPVe = DPVe;
                    Found = true;
                    break;
                }

                DPVePrev = DPVe;
            }

            if (Found)
            {
                if (StartDPVe != null)
                {
                    dgValues.SelectedItem = StartDPVe;
                    dgValues.ScrollIntoView(dgValues.SelectedItem);
                }
                ShowStatus(Properties.Resources.Fehler_gefunden, AnzeigeMode.OK);
            }
            else
            {
                // Nothing found leaves the selection unchanged.
                ShowStatus(Properties.Resources.Kein_weiterer_Fehler_gefunden, AnzeigeMode.ERROR);

            }
        }

        private void bLastError_Click(object sender, RoutedEventArgs e)
        {
            bool Found = false;
            // Example: statuses 0, 20, 20, 0 with nothing selected hit row 2, whose later
            // neighbour is 0; with row 2 selected, row 1 has an erroneous later neighbour and row
            // 0 is no error, so the search reports that no further error was found.
            DPValueEntry StartDPVe = (DPValueEntry)dgValues.SelectedItem;
            DPValueEntry DPVePrev = null;
            // Runs backwards down to index 0. DPVePrev here is the later neighbour, so the hit is the last entry of an error run
            // seen from the front.
            for (int i = DPValueEntries.Count - 1; i >= 0; i--)
            {
                DPValueEntry DPVe = DPValueEntries[i];

                //solange erneut suchen, bis wieder kein Fehler mehr gefunden wird

                if (StartDPVe != null)
                    if (DPVe.DPV.TimeStamp >= StartDPVe.DPV.TimeStamp) { DPVePrev = DPVe; continue; }
            
                bool bDPVePrevIsNoneError = (DPVePrev != null) && (DPVePrev.Status <= 15);

                if (DPVe.DPV.Status > 15 && bDPVePrevIsNoneError)
                {
                    StartDPVe = DPVe;
                    Found = true;
                    break;
                }
                DPVePrev = DPVe;
            }

            if (Found)
            {
                if (StartDPVe != null)
                {
                    dgValues.SelectedItem = StartDPVe;
                    dgValues.ScrollIntoView(dgValues.SelectedItem);
                }
                ShowStatus(Properties.Resources.Fehler_gefunden, AnzeigeMode.OK);
            }
            else
            {
                ShowStatus(Properties.Resources.Kein_weiterer_Fehler_gefunden, AnzeigeMode.ERROR);
            }

        }

        /// <summary>
        /// Selects the smallest Value_Diff among entries with status 15 or below; the strict
        /// comparison keeps the first of equal values. An empty list, or one with errors only,
        /// selects nothing and shows no message.
        /// </summary>
        private void bFindMin_Click(object sender, RoutedEventArgs e)
        {
            DPValueEntry MinDPVe = null;
            double MinVal = Double.MaxValue;
            foreach (DPValueEntry DPVe in DPValueEntries)
            {
                if (DPVe.DPV.Value_Diff < MinVal && DPVe.DPV.Status <= 15)
                {
                    MinDPVe = DPVe;
                    MinVal = DPVe.DPV.Value_Diff;
                }
            }

            if (MinDPVe != null)
            {
                dgValues.SelectedItem = MinDPVe;
                dgValues.ScrollIntoView(dgValues.SelectedItem);
            }
        }

        private void bFindMax_Click(object sender, RoutedEventArgs e)
        {
            DPValueEntry MaxDPVe = null;
            // Double.MinValue is the most negative double, so the first entry with a valid status
            // always replaces it; equal values keep the first one.
            double MaxVal = Double.MinValue;
            foreach (DPValueEntry DPVe in DPValueEntries)
            {
                if (DPVe.DPV.Value_Diff > MaxVal && DPVe.DPV.Status <= 15)
                {
                    MaxDPVe = DPVe;
                    MaxVal = DPVe.DPV.Value_Diff;
                }
            }

            if (MaxDPVe != null)
            {
                dgValues.SelectedItem = MaxDPVe;
                dgValues.ScrollIntoView(dgValues.SelectedItem);
            }

        }

        /// <summary>
        /// Same forward scheme as bNextError_Click, but it looks for the start of a run of status
        /// 12 entries, e.g. statuses 0, 12, 12, 0, 12 with nothing selected hit row 1, and then row
        /// 4.
        /// </summary>
        private void bNextCorrection_Click(object sender, RoutedEventArgs e)
        {
            bool Found = false;

            DPValueEntry StartDPVe = (DPValueEntry)dgValues.SelectedItem;

            DPValueEntry DPVePrev = null;
            foreach (DPValueEntry DPVe in DPValueEntries)
            {
                if (StartDPVe != null)
                    if (DPVe.DPV.TimeStamp <= StartDPVe.DPV.TimeStamp) { DPVePrev = DPVe; continue; }

                bool bDPVePrevIsNotCorrect = (DPVePrev != null) && (DPVePrev.Status != 12);
                if (DPVe.DPV.Status == 12 && bDPVePrevIsNotCorrect)
                {
                    StartDPVe = DPVe;
                    Found = true;
                    break;
                }

                DPVePrev = DPVe;
            }

            if (Found)
            {
                if (StartDPVe != null)
                {
                    dgValues.SelectedItem = StartDPVe;
                    dgValues.ScrollIntoView(dgValues.SelectedItem);
                }
                ShowStatus(Properties.Resources.Korrektur_gefunden, AnzeigeMode.OK);
            }
            else
            {
                ShowStatus(Properties.Resources.Keine_weitere_Korrektur_gefunden, AnzeigeMode.ERROR);
            }
        }

        private void bLastCorrection_Click(object sender, RoutedEventArgs e)
        {
            bool Found = false;
            // Example: statuses 12, 12, 0 with nothing selected: row 1 is followed by 0 and is the
            // hit; selecting it, row 0 is followed by a 12, so no further correction is found.
            DPValueEntry StartDPVe = (DPValueEntry)dgValues.SelectedItem;
            DPValueEntry DPVePrev = null;
            // Backward search down to index 0; DPVePrev is the later neighbour, so
            // the hit is the end of a correction run.
            for (int i = DPValueEntries.Count - 1; i >= 0; i--)
            {
                DPValueEntry DPVe = DPValueEntries[i];
                if (StartDPVe != null)
                    if (DPVe.DPV.TimeStamp >= StartDPVe.DPV.TimeStamp) { DPVePrev = DPVe; continue; }

                bool bDPVePrevIsNotCorrect = (DPVePrev != null) && (DPVePrev.Status != 12);
                if (DPVe.DPV.Status == 12 && bDPVePrevIsNotCorrect)
                {
                    StartDPVe = DPVe;
                    Found = true;
                    break;
                }
                DPVePrev = DPVe;
            }

            if (Found)
            {
                if (StartDPVe != null)
                {
                    dgValues.SelectedItem = StartDPVe;
                    dgValues.ScrollIntoView(dgValues.SelectedItem);
                }
                ShowStatus(Properties.Resources.Korrektur_gefunden, AnzeigeMode.OK);
            }
            else
            {
                ShowStatus(Properties.Resources.Keine_weitere_Korrektur_gefunden, AnzeigeMode.ERROR);
            }
        }

        private void udDigits_ValueChangedEvent(object sender, ValueChangedEventArgs e)
        {
        }

        /// <summary>
        /// Replays every change logged in DCorr after a confirmation that shows their count, using
        /// DoScript without arguments instead of the entry list that WertÜbernehmen passes.
        /// </summary>
        private void bÄnderungsscripteAusführen_Click(object sender, RoutedEventArgs e)
        {
            if (DCorr.DCs_All.Count == 0)
            {
                ShowStatus(Properties.Resources.Bisher_wurden_keine_Änderungen_im_Änderungsscript_protokolliert, AnzeigeMode.ERROR);
                return;
            }

            if (MessageBox.Show(string.Format(Properties.Resources.Es_werden_jetzt_alle_0_im_Änderungsscript_eingetragenen_Änderungen_auf_die_Datenbank_angewendet_Dies_kann_einige_Minuten_dauernnnÄnderungen_jetzt_anwenden, DCorr.DCs_All.Count),
                Properties.Resources.BESTÄTIGEN, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel) return;

            ShowStatus(Properties.Resources.Änderungsscript_wird_auf_Datenbank_angewendet, AnzeigeMode.WARNING);
            // The grid is unbound before the replay, so values are only shown again after the
            // range is reloaded.
            dgValues.ItemsSource = null;

            Exception Err = DCorr.DoScript();
            if (Err == null)
            {
                ShowStatus(Properties.Resources.Alle_Änderungen_wurden_erfolgreich_ausgeführt, AnzeigeMode.OK);
            }
            else
            {
                ShowStatus(Properties.Resources.Beim_Ausführen_des_Änderungsscriptes_ist_ein_Fehler_aufgetreten, AnzeigeMode.ERROR);
                MessageBox.Show(string.Format(Properties.Resources.Beim_Ausführen_des_Änderungsscriptes_ist_folgender_Fehler_aufgetretenn0, Err), Properties.Resources.FEHLER, MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Deletes the selected point's stored values from the first entry in SelectedItems onward,
        /// after a Yes/No confirmation.
        /// </summary>
        private void bDatenAbMarkierungLöschen_Click(object sender, RoutedEventArgs e)
        {
            if (dgValues.SelectedItems.Count == 0)
            {
                MessageBox.Show(Properties.Resources.Es_wurde_kein_Eintrag_ab_dem_gelöscht_werden_soll_ausgewählt, Properties.Resources.FEHLER, MessageBoxButton.OK);
                return;
            }

            DPValueEntry TheDPVe = (DPValueEntry)dgValues.SelectedItems[0];

            if (MessageBox.Show(string.Format(Properties.Resources.Es_werden_nun_die_Einträge_des_aktuell_gewählten_Datenpunktes_ab_dem_0_gelöscht_damit_sie_beim_nächsten_Import_neu_importiert_werden_könnenn_Einträge_jetzt_löschen,
                TheDPVe.TimeStamp), Properties.Resources.BESTÄTIGEN, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;

            DPDescriptionEntry TheDPD = (DPDescriptionEntry)cbZählerAuswahl.SelectedItem;
            ShowStatus(string.Format(Properties.Resources.Daten_von_DP_0_werden_ab_dem_1_gelöscht, TheDPD.ToString(), TheDPVe.TimeStamp), AnzeigeMode.WARNING);

            // The point id is taken from the entry itself, and the timestamp is the entry's UTC
            // database timestamp.
            Exception Err = DPObjects.DA.Delete_DpValues(TheDPVe.DPD.SysId, TheDPVe.DPV.TimeStamp);

            if (Err == null)
            {
                // Reloading first lets the success message below replace the row-count message
                // that ZeitbereichAnzeigen shows.
                ZeitbereichAnzeigen();
                ShowStatus(string.Format(Properties.Resources.Daten_von_DP_0_wurden_erfolgreich_gelöscht, TheDPD.ToString(), TheDPVe.TimeStamp), AnzeigeMode.OK);
            }
            else
            {
                ShowStatus(string.Format(Properties.Resources.Daten_von_DP_0konnten_nicht_gelöscht_werden, TheDPD.ToString(), TheDPVe.TimeStamp), AnzeigeMode.ERROR);
                // Only Err.Message is shown here, not the full exception text.
                MessageBox.Show(string.Format(Properties.Resources.Beim_Löschen_der_Einträge_des_aktuell_gewählten_Datenpunktes_ist_folgender_Fehler_aufgetretenn0, Err.Message), Properties.Resources.FEHLER, MessageBoxButton.YesNo, MessageBoxImage.Question);
            }

        }

        #endregion
    }
}
