/*
 * Shows a device's event log in a WPF user control: it fetches events from the device through SWC
 * in background read jobs, merges them into an observable list and shows them through a filtered,
 * sorted view. StartGetEreignisse starts a read job and Timer polls it with the stored handle
 * until it ends, then fetches the result, drops entries whose ID is already loaded and adds the
 * rest. AutoUpdateTimer repeats this every ten seconds while the auto-update box is checked, but
 * only when no job is running. Category and time range are applied on the client by the view
 * filter, and Export_Events writes the loaded events to a text file that is then opened in
 * Notepad.
 */
using GARNENO_Interfaces;
using TalriTra;
using MelsaLix;
using SWCOM;
using SWTOOLS;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Xceed.Wpf.Toolkit;

namespace EreignisAnzeige
{
    public partial class EreignisAnzeigeControl : UserControl, IMonitorControl, INotifyPropertyChanged
    {
        public static RoutedCommand OK_Zurück = new RoutedCommand();
        public static RoutedCommand Export = new RoutedCommand();
        public static RoutedCommand Aktualisieren = new RoutedCommand();

        /// <summary>
        /// Holds every loaded event of all categories; the fetch always asks for Kategorie.Alle,
        /// and only FEV narrows what the grid shows.
        /// </summary>
        private ObservableCollection<Garneno_Ereignis> EreignisList;
        private ListCollectionView FEV;

        /// <summary>
        /// Handle returned by FTP_EREIGNISSE_StartGetData; Timer_Tick needs it to poll progress and
        /// fetch the data, so only one read job is tracked at a time.
        /// </summary>
        private int EventReadHandle;

        /// <summary>
        /// Timer polls the running read job. It starts at 2 s, and the auto-update check box
        /// switches it to 3 s when checked and 1 s when unchecked.
        /// </summary>
        private DispatcherTimer Timer;
        private DispatcherTimer StatusTimer;
        private DispatcherTimer AutoUpdateTimer;

        /// <summary>
        /// Status of the last poll; AutoUpdateTimer_Tick reads it to decide whether a job is still
        /// running.
        /// </summary>
        private AuftragsStatus AktFTPAuftragsStatus;

        private DateTime zeitVon;
        /// <summary>
        /// Raises PropertyChanged so the two-way binding to dtZeitVon made in the constructor sees
        /// code-side changes.
        /// </summary>
        public DateTime ZeitVon
        {
            get { return zeitVon; }
            set
            {
                zeitVon = value;
                Changed("ZeitVon");
            }
        }

        private DateTime zeitBis;
        public DateTime ZeitBis
        {
            get { return zeitBis; }
            set
            {
                zeitBis = value;
                Changed("ZeitBis");
            }
        }

        private Kategorie aktKategorie;
        public Kategorie AktKategorie
        {
            get { return aktKategorie; }
            set
            {
                aktKategorie = value;
                Changed("AktKategorie");
            }
        }

        private bool attachmentButtonsEnabled;
        public bool AttachmentButtonsEnabled
        {
            get { return attachmentButtonsEnabled; }
            set
            {
                attachmentButtonsEnabled = value;
                Changed("AttachmentButtonsEnabled");
            }
        }

        /// <summary>
        /// Hiding the box also unchecks it, so the filter stops suppressing system messages while
        /// the user cannot see why.
        /// </summary>
        public bool CheckBoxSystemMeldungenUnterdrückenVisible
        {
            get { return cbSystemMeldungenUnterdrücken.IsVisible; }
            set
            {
                if (value) cbSystemMeldungenUnterdrücken.Visibility = Visibility.Visible;
                else
                {
                    cbSystemMeldungenUnterdrücken.Visibility = Visibility.Hidden;
                    cbSystemMeldungenUnterdrücken.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// These remember the category and start time of the previous fetch; StartGetEreignisse and
        /// Timer_Tick compare against them to choose between a full reload and an incremental
        /// fetch.
        /// </summary>
        private Kategorie LastSelectionKategorie = Kategorie.Alle;
        private bool Abbruch = false;
        /// <summary>
        /// MaxValue makes the first start time count as not moved earlier.
        /// </summary>
        private DateTime LastZeitVon = DateTime.MaxValue;
        private bool NewEventsExists = false;

        public EreignisAnzeigeControl()
        {
            InitializeComponent();
            EreignisList = new ObservableCollection<Garneno_Ereignis>();
        }

        public EreignisAnzeigeControl(SWCOM_Base SWC, Gerät_PNET GR) : this()
        {
            this.SWC = SWC;
            this.GR = GR;
            CheckBoxSystemMeldungenUnterdrückenVisible = true;
            tbHeader.Text = String.Format(Properties.Resources.HeaderText, GR.Name);
            // Runs before FEV exists, which is why cbKategorie_SelectionChanged checks FEV for
            // null.
            FillAndBindcbKategorie();
            FWTools.BindDateTimeUpDown(dtZeitVon, this, "ZeitVon");
            FWTools.BindDateTimeUpDown(dtZeitBis, this, "ZeitBis");
            FEV = new ListCollectionView(EreignisList);
            FEV.Filter = EreignisListenFilter_WithTimerange;
            // Replaces the ItemsSource set inside FillAndBindcbKategorie, so the grid shows the
            // filtered view and not the raw list.
            dgEreignisse.ItemsSource = FEV;
            // Newest first; events with the same timestamp are ordered by descending ID.
            FEV.SortDescriptions.Add(new SortDescription("Zeitstempel", ListSortDirection.Descending));
            FEV.SortDescriptions.Add(new SortDescription("ID", ListSortDirection.Descending));

            Timer = new DispatcherTimer();
            Timer.Interval = new TimeSpan(0, 0, 2); // Periode der Auftragsabfragen
            Timer.Tick += new EventHandler(Timer_Tick);
            //
            StatusTimer = new DispatcherTimer();
            StatusTimer.Tick += new EventHandler(StatusTimer_Tick);
            //
            AutoUpdateTimer = new DispatcherTimer();
            AutoUpdateTimer.Interval = new TimeSpan(0, 0, 10);
            AutoUpdateTimer.Tick += new EventHandler(AutoUpdateTimer_Tick);
            // Runs for the control's lifetime; it only fetches when the auto-update box is
            // checked, and HideControl stops it.
            AutoUpdateTimer.Start();
        }

        /// <summary>
        /// An event passes when its category matches and its timestamp lies in the inclusive range
        /// of the two pickers. Selecting IO_Module also matches any category below 100, and
        /// PCD_Steuergeräte any above 100. Example: IO_Module selected, event category 5: the
        /// second term is false, so the whole test is false and only the time check remains. With
        /// Alle selected, every category passes unless system messages are suppressed.
        /// </summary>
        private bool EreignisListenFilter_WithTimerange(object o)
        {
            Garneno_Ereignis FE = o as Garneno_Ereignis;
            DateTime Von = (DateTime)dtZeitVon.Value;
            DateTime Bis = (DateTime)dtZeitBis.Value;
            if ((FE.Kategorie != AktKategorie) &
                  (((uint)FE.Kategorie >= 100) || (AktKategorie != Kategorie.IO_Module)) &
                  (((uint)FE.Kategorie <= 100) || (AktKategorie != Kategorie.PCD_Steuergeräte)))
            {
                if (AktKategorie != Kategorie.Alle) return false;
                // Systemmeldungen nur ausblenden, wenn die CheckBox markiert ist
                if ((cbSystemMeldungenUnterdrücken.IsChecked != false) &&
                    ((FE.Kategorie == Kategorie.Serversystem) |
                     (FE.Kategorie == Kategorie.Applikation) |
                     (FE.Kategorie == Kategorie.Kundenmeldung)))
                    return false;
            }
            return (FE.Zeitstempel >= Von) && (FE.Zeitstempel <= Bis);
        }
        private void StatusTimer_Tick(object sender, EventArgs e)
        {
            // One-shot: clears the status bar once after the interval set by ShowStatusText.
            StatusTimer.Stop();
            StatusText.Text = String.Empty;
            StatusText.Background = Brushes.Beige;
            Statusbar.Background = StatusText.Background;
        }
        public event UserControlClosedEventHandler UserControlClosed;
        public event AttachmentOpenedEventHandler AttachmentOpened;

        public Panel ParentContainer
        {
            get;
            set;
        }

        public Panel ContainerToGoBack
        {
            get;
            set;
        }

        public Gerät GR
        {
            get;
            set;
        }

        public SWCOM_Base SWC
        {
            get;
            set;
        }

        /// <summary>
        /// Swaps the parent's current first child out for this control and keeps it in
        /// ContainerToGoBack so HideControl can put it back; the parent must hold a Panel at index
        /// 0.
        /// </summary>
        public UserControl ShowControl(Panel ParentContainer)
        {
            this.ParentContainer = ParentContainer;
            ContainerToGoBack = (Panel)ParentContainer.Children[0];
            ParentContainer.Children.Clear();
            ParentContainer.Children.Add(this as UIElement);
            //
            this.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            //
            AktKategorie = Kategorie.Alle;
            // Default range is from yesterday 00:00 to tomorrow 00:00, a 48-hour window around
            // today.
            ZeitVon = DateTime.Today.AddDays(-1);
            ZeitBis = DateTime.Today.AddDays(1);
            AttachmentButtonsEnabled = true;
            return this;
        }

        private void FillAndBindcbKategorie()
        {
            List<KategorieEntry> Kategorien = new List<KategorieEntry>();
            // One entry per enum value, sorted by KategorieEntry's own comparison, then bound
            // two-way to AktKategorie.
            foreach (Kategorie K in Enum.GetValues(typeof(Kategorie)))
            {
                KategorieEntry KE = new KategorieEntry(K);
                Kategorien.Add(KE);
            }
            Kategorien.Sort();
            cbKategorie.ItemsSource = Kategorien;
            FWTools.BindComboBox(cbKategorie, this, "AktKategorie", "Kategorie");
            dgEreignisse.ItemsSource = EreignisList;
        }

        public void HideControl()
        {
            // Unchecking first keeps a pending auto-update from restarting a fetch after the
            // control is gone.
            cbAutoUpdate.IsChecked = false;
            AutoUpdateTimer.Stop();
            if (ParentContainer != null)
            {
                ParentContainer.Children.Clear();
                ParentContainer.Children.Add(ContainerToGoBack as UIElement);
            }
            if (UserControlClosed != null) UserControlClosed(this);
        }

        private void bAnhangÖffnen_Click(object sender, RoutedEventArgs e)
        {
            Garneno_Ereignis FE = (e.Source as Button).DataContext as Garneno_Ereignis;
            // Only Garneno_Ereignis_T01 rows reach AttachmentOpened. Clicks on other rows do
            // nothing.
            if ((FE as Garneno_Ereignis_T01) != null)
            {
                if (AttachmentOpened != null)
                {
                    Garneno_Ereignis_T01 FE2 = FE as Garneno_Ereignis_T01;
                    // The handler's result is not used here.
                    bool r = AttachmentOpened(FE2);
                }
            }
        }

        private void cbOK_Zurück_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Passed to FTP_GetProgress on the next poll, so a running read job is told to stop
            // when the user leaves.
            Abbruch = true;
            HideControl();
        }

        private void cbOK_Zurück_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void cbExport_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Exports the whole EreignisList, not the filtered view; Export_Events applies its own
            // category test.
            Export_Events EE = new Export_Events(EreignisList, GR, ZeitVon, ZeitBis, AktKategorie);
            string baseline = System.Windows.Forms.Application.ProductName;
            string path = swtools.DataDir + @"Event-Viewer\";
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            // The name depends only on the device ID, so each export overwrites the previous file
            // for that device.
            string Filename = swtools.ibksl(path) + String.Format("GR{0} Export_Events.txt", GR.ID);
            Exception Err;
            // WriteTo reports failure by returning the exception rather than throwing; Notepad is
            // only started when the file was written.
            if ((Err = EE.WriteTo(Filename, AktKategorie)) != null)
            {
                System.Windows.MessageBox.Show(String.Format(Properties.Resources.ErrorMsgExport, Filename, swtools.GetCompleteExceptionMessage(Err)), Properties.Resources.ErrorMsgHeader, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                try
                {
                    Process.Start("Notepad.exe", Filename);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(swtools.GetCompleteExceptionMessage(ex), Properties.Resources.ErrorMsgHeader, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void cbExport_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Before initialization CanExecute keeps its default false; afterwards export is only
            // enabled once events are loaded.
            if (this.IsInitialized) e.CanExecute = EreignisList.Count > 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string PropertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }

        private void cbAktualisieren_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void cbAktualisieren_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Normalizes the range before fetching: a reversed range is swapped, e.g. from 10:00
            // to 08:00 becomes 08:00 to 10:00, and an empty range is widened to start one day
            // before its end.
            if (((DateTime)dtZeitVon.Value > (DateTime)dtZeitBis.Value))
            {
                DateTime Zwischenspeicher = (DateTime)dtZeitVon.Value;
                dtZeitVon.Value = (DateTime)dtZeitBis.Value;
                dtZeitBis.Value = Zwischenspeicher;
            }
            else if (((DateTime)dtZeitVon.Value == (DateTime)dtZeitBis.Value))
            {
                dtZeitVon.Value = ((DateTime)dtZeitBis.Value).AddDays(-1);
            }
            FEV.Refresh();
            StartGetEreignisse();
        }

        /// <summary>
        /// Picks the start time of the read job. If the start moved earlier than last time, the
        /// list is cleared and everything is fetched from ZeitVon. If the category is unchanged,
        /// only events after the newest loaded timestamp are requested. Otherwise the full range is
        /// fetched and the new entries are merged.
        /// </summary>
        private void StartGetEreignisse()
        {
            GARNENO_Ereignis_Controller FEC = new GARNENO_Ereignis_Controller(SWC, GR);
            DateTime von = ZeitVon;

            if ((EreignisList.Count > 0) && (LastZeitVon > ZeitVon))
            {
                EreignisList.Clear();
                NewEventsExists = false;
            }
            else if ((EreignisList.Count > 0) && (LastSelectionKategorie == AktKategorie))
            {
                // Only applied when the newest timestamp lies after today's midnight; the start is
                // then moved one second back if the last fetch brought newer IDs, or one second
                // forward if not. Duplicates from the overlap are dropped by AddEreignisse.
                von = GetNewestDateFromEreignisList();
                double tend = NewEventsExists ? -1 : 1;
                if (von > DateTime.Today) von = von.AddSeconds(tend);
            }
            else NewEventsExists = false;

            Abbruch = false;
            // Times go to the device in UTC, and the category is always Alle so one list serves
            // every filter choice.
            AuftragsStatus AStatus = SWC.FTP_EREIGNISSE_StartGetData(GR.BK.ID, GR.ID, (ushort)Kategorie.Alle, von.ToUniversalTime(), ZeitBis.ToUniversalTime(), out EventReadHandle);
            // Busy means the job was accepted; anything else is shown as an error and no polling
            // starts.
            if (AStatus == AuftragsStatus.Busy)
            {
                Timer.Start();
                ShowStatusText(Properties.Resources.StatTxtEreignisseWerdenGelesen_Start, 3000, AnzeigeMode.INFO);
            }
            else
            {
                ShowStatusText(String.Format(Properties.Resources.StatTxtFehlerGetEreignis, AStatus), 3000, AnzeigeMode.ERROR);
            }
            // Updated even when the start failed, so the next call compares against this start
            // time.
            LastZeitVon = ZeitVon;
        }

        /// <summary>
        /// Each tick asks for progress, passing Abbruch so a cancel reaches the job. Busy shows the
        /// percentage, Finished or higher stops polling and loads the data, negative stops with a
        /// message; any other status leaves the timer running without a message.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            float progress;
            AktFTPAuftragsStatus = SWC.FTP_GetProgress(EventReadHandle, out progress, Abbruch);
            if (AktFTPAuftragsStatus == AuftragsStatus.Busy)
            {
                ShowStatusText(String.Format(Properties.Resources.StatTxtEreignisseWerdenGelesen, progress), 3000, AnzeigeMode.INFO);
            }
            else if (AktFTPAuftragsStatus >= AuftragsStatus.Finished)
            {
                Timer.Stop();
                object list;
                AktFTPAuftragsStatus = SWC.FTP_GetData(EventReadHandle, typeof(List<Garneno_Ereignis>), out list);
                if (AktFTPAuftragsStatus >= AuftragsStatus.Finished)
                {
                    List<Garneno_Ereignis> EreignisSubList = (List<Garneno_Ereignis>)list;
                    // A category change since the last fetch discards the old list before the new
                    // events are added.
                    if (!(LastSelectionKategorie == AktKategorie)) EreignisList.Clear();

                    if ((EreignisSubList.Count > 0) && (EreignisList.Count > 0))
                    {
                        // Compares the ID of the last returned event with the ID of the last entry
                        // in the list to tell whether the device sent newer events.
                        Garneno_Ereignis E_new = EreignisSubList.Last();
                        uint ID_old = EreignisList.Last().ID;
                        NewEventsExists = E_new.ID > ID_old;
                    }
                    AddEreignisse(EreignisSubList);

                    // Called after every merge so all entries, including ones added earlier, get
                    // their owner set.
                    GARNENO_Ereignis_Controller.SetOwner(EreignisList);
                }
                // Set whenever the job finished, even if FTP_GetData then failed.
                LastSelectionKategorie = AktKategorie;
            }
            else if (AktFTPAuftragsStatus < 0)
            {
                Timer.Stop();
                // This status code is shown as a short green no-newer-events note instead of an
                // error.
                if (AktFTPAuftragsStatus != (AuftragsStatus)(-10023))   // kein Error, nur wenig Daten zur Übertragung vorhanden?
                    ShowStatusText(String.Format(Properties.Resources.StatTxtFehlerGetEreignis, AktFTPAuftragsStatus), 3000, AnzeigeMode.ERROR);
                else
                    ShowStatusText(Properties.Resources.StatTxtKeineNeuerenEreignisse, 1000, AnzeigeMode.OK);
            }
        }

        /// <summary>
        /// Ignores timestamps in the future; with no entry before now it returns DateTime.MinValue,
        /// which the caller's Today check leaves unchanged.
        /// </summary>
        private DateTime GetNewestDateFromEreignisList()
        {
            DateTime Newestdate = DateTime.MinValue;
            DateTime now = DateTime.Now;
            foreach (Garneno_Ereignis FE in EreignisList)
            {
                if ((FE.Zeitstempel > Newestdate) && (FE.Zeitstempel < now)) Newestdate = FE.Zeitstempel;
            }
            return Newestdate;
        }

        /// <summary>
        /// Linear search by ID, so a merge of n new events into m loaded ones costs about n·m
        /// comparisons.
        /// </summary>
        private bool EreignisExists(Garneno_Ereignis FE)
        {
            foreach (Garneno_Ereignis FE1 in EreignisList)
            {
                if (FE.ID == FE1.ID) return true;
            }
            return false;
        }

        private void AddEreignisse(List<Garneno_Ereignis> FEs)
        {
            foreach (Garneno_Ereignis FE in FEs)
                if (!EreignisExists(FE)) EreignisList.Add(FE);
        }


        /// <summary>
        /// Stops itself and always restarts in finally. When a job is still running it retries
        /// after 1 s instead of starting a second job over the same handle; after a start it waits
        /// 10 s.
        /// </summary>
        private void AutoUpdateTimer_Tick(object sender, EventArgs e)
        {
            AutoUpdateTimer.Stop();
            try
            {
                if (cbAutoUpdate.IsChecked == true)
                {
                    if ((AktFTPAuftragsStatus >= AuftragsStatus.Finished) || (AktFTPAuftragsStatus < 0))
                    {
                        StartGetEreignisse();
                        AutoUpdateTimer.Interval = new TimeSpan(0, 0, 10);
                    }
                    else
                    {
                        AutoUpdateTimer.Interval = new TimeSpan(0, 0, 1);
                    }
                }
            }
            finally
            {
                AutoUpdateTimer.Start();
            }
        }

        public void ShowStatusText(String Text, int Interval, AnzeigeMode Mode)
        {
            StatusText.Text = Text;
            Brush NewBackground = Brushes.Beige;
            // Mode and the cases are shifted by the same one: ERROR red, INFO beige, OK lime.
            switch ((int)Mode + 1)
            {
                case (int)AnzeigeMode.ERROR + 1: NewBackground = Brushes.Red; break;
                case (int)AnzeigeMode.INFO + 1: NewBackground = Brushes.Beige; break;
                case (int)AnzeigeMode.OK + 1: NewBackground = Brushes.Lime; break;
            }
            StatusText.Background = NewBackground;
            Statusbar.Background = NewBackground;
            StatusTimer.Interval = new TimeSpan(0, 0, 0, 0, Interval);
            // Stop then Start restarts the countdown, so the newest message gets its full time
            // before StatusTimer_Tick clears it.
            StatusTimer.Stop();
            StatusTimer.Start();
        }

        private void cbAutoUpdate_Checked(object sender, RoutedEventArgs e)
        {
            Timer.Interval = new TimeSpan(0, 0, 3);
            StartGetEreignisse();
        }

        private void cbAutoUpdate_Unchecked(object sender, RoutedEventArgs e)
        {
            Timer.Interval = new TimeSpan(0, 0, 1);
        }

        private void cbKategorie_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (FEV != null)
            {
                // Without auto-update the view is just refiltered. With auto-update the list is
                // cleared, so the next automatic fetch loads the full range for the new category.
                if (cbAutoUpdate.IsChecked == false) FEV.Refresh();
                else EreignisList.Clear();
            }
        }

        private void cbSystemMeldungenUnterdrücken_Checked(object sender, RoutedEventArgs e)
        {
            if (FEV != null) FEV.Refresh();
        }

    } // public class EreignisAnzeigeControl : UserControl

    /// <summary>
    /// Receives the whole event row: red when Zustand is true, green otherwise.
    /// </summary>
    public class ForegroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Garneno_Ereignis FE = value as Garneno_Ereignis;
            if (FE.Zustand) return new SolidColorBrush(Colors.Red);
            else return new SolidColorBrush(Colors.Green);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Shows the details element only for a non-zero VerweisID; the bound value must be a boxed
    /// uint.
    /// </summary>
    public class VerweisID_DetailsVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            uint VerweisID = (uint)value;
            if (VerweisID != 0) return System.Windows.Visibility.Visible;
            else return System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    class Export_Events
    {
        const int LineLength = 60;

        IEnumerable Ereignisliste;
        Gerät GR;
        DateTime ZeitVon;
        DateTime ZeitBis;
        Kategorie Kategorie;

        /// <summary>
        /// Collects the output text; WriteTo writes it in one call.
        /// </summary>
        List<string> Lines = new List<string>();

        public Export_Events(IEnumerable Ereignisliste, Gerät GR, DateTime ZeitVon, DateTime ZeitBis, Kategorie Kategorie)
        {
            this.Ereignisliste = Ereignisliste; this.GR = GR; this.ZeitVon = ZeitVon; this.ZeitBis = ZeitBis; this.Kategorie = Kategorie;
        }

        private void WriteHeader()
        {
            Lines.Add("".PadRight(LineLength, '-'));
            Lines.Add(String.Format(Properties.Resources.ExpHeader1, GR.Name));
            Lines.Add(String.Format(Properties.Resources.ExpHeader2, ZeitVon, ZeitBis));
            Lines.Add(String.Format(Properties.Resources.ExpHeader3, new KategorieEntry(Kategorie).ToString()));
            Lines.Add("".PadRight(LineLength, '-'));
        }

        /// <summary>
        /// Copies the events into a private list so sorting here does not touch the grid's view,
        /// then keeps those matching the same category rules as the grid filter. Alle keeps every
        /// event, system messages included, and no time filter is applied; the range only appears
        /// in the header.
        /// </summary>
        private void WriteEreignisse(Kategorie Kategorie)
        {
            List<string> EreignisseProKategorie = new List<string>();
            List<Garneno_Ereignis> L = new List<Garneno_Ereignis>();
            foreach (Garneno_Ereignis E in Ereignisliste) L.Add(E);
            ListCollectionView FEV = new ListCollectionView(L);
            FEV.SortDescriptions.Add(new SortDescription("Zeitstempel", ListSortDirection.Descending));
            FEV.SortDescriptions.Add(new SortDescription("ID", ListSortDirection.Descending));
            foreach (Garneno_Ereignis FE in FEV)
            {
                if (!((FE.Kategorie != Kategorie) & ((((uint)FE.Kategorie >= 100) || (Kategorie != Kategorie.IO_Module)) &
                  (((uint)FE.Kategorie <= 100) || (Kategorie != Kategorie.PCD_Steuergeräte))))
                    || (Kategorie == Kategorie.Alle))
                    EreignisseProKategorie.Add(FE.ToString());
            }
            // The header is only written when at least one event matched; otherwise the file is
            // written with no lines.
            if (EreignisseProKategorie.Count > 0)
            {
                WriteHeader();
                Lines.AddRange(EreignisseProKategorie);
                Lines.Add(String.Empty);
            }

        }

        /// <summary>
        /// Building the lines runs outside the try, so only file-writing errors come back as the
        /// returned exception.
        /// </summary>
        public Exception WriteTo(string Filename, Kategorie Kategorie)
        {
            WriteEreignisse(Kategorie);
            try
            {
                File.WriteAllLines(Filename, Lines.ToArray());
            }
            catch (Exception E)
            {
                return E;
            }
            return null;
        }
    }

}
