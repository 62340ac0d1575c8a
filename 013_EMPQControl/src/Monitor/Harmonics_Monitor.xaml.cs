/*
 * Shows a device's harmonic spectrum as a live chart, with an average series and, for interval
 * entries, a maximum series. ShowControl puts the control in place of the parent panel's first
 * child, builds the entry list for the configured voltage source and starts a 500 ms read timer.
 * Choosing an entry creates one or two read jobs from its data point IDs. Each tick runs those
 * jobs, converts the raw floats with GetHarmonic into the shared Harms collection and fits the Y
 * axis unless the user has zoomed. If the device reports a different voltage source, the list is
 * rebuilt and that tick ends early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using GARNENO_Interfaces;
using DrameNo;
using MelsaLix;
using FWT = MelsaLix.FWTools;
using SWC = SWCOM;

namespace EMPQ_Control.Monitor
{
    /// <summary>
    /// Interaktionslogik für Harmonics_Monitor.xaml
    /// </summary>
    /// <remarks>
    /// Ansicht der Harmonischen. Es werden die Mittelwerte und Maximalwerte
    /// gemeinsam dargestellt, falls 
    /// ID_Harmonics_Base2 > 0. Andernfalls nur die Mittelwerte.
    /// Umschaltung zwischen Augenblick/Mittelwert.
    /// </remarks>
    public partial class Harmonics_Monitor : UserControl, IMonitorControl_WithConfig
    {
        public event UserControlClosedEventHandler UserControlClosed;

        public static RoutedCommand OK_Zurück = new RoutedCommand();
        public static RoutedCommand Zoom_In = new RoutedCommand();
        public static RoutedCommand Zoom_Out = new RoutedCommand();
        public static RoutedCommand Zoom_Off = new RoutedCommand();

        #region privat
        /// <summary>
        /// Drives the periodic reads. It is stopped while a tick does its work and restarted
        /// afterwards, so ticks never overlap.
        /// </summary>
        private DispatcherTimer ReadTimer;
        /// <summary>
        /// One-shot timer: its tick stops it again, so each Start clears the status bar exactly
        /// once, after one second.
        /// </summary>
        private DispatcherTimer StatusTimer;
        /// <summary>
        /// Read jobs run together on each tick. It holds the first job and, if present, the second,
        /// in that order, and is rebuilt on every entry change.
        /// </summary>
        private List<SWC.SysAuftrag> MAs = new List<SWC.SysAuftrag>();
        private HarmMonitorData MD;
        private Harmonics Harms;

        /// <summary>
        /// Upper end of the Y axis currently shown. The zoom commands scale it, and otherwise it
        /// follows YMax.
        /// </summary>
        private double MaxYValue;
        /// <summary>
        /// Largest average or maximum value found in the latest successful read. It is reset to 0
        /// before each scan.
        /// </summary>
        private double YMax;
        private bool Zoomed;
        /// <summary>
        /// Voltage source that the entry list was last built for. A tick compares it with the
        /// device's reported source to decide whether to rebuild.
        /// </summary>
        private VoltageHarmonics_Source QuelleHarmonische_old;
        private int LastSelectedHarmonicsIndex;

        /// <summary>
        /// Job for the entry's first data point. It supplies the header bytes, the reference values
        /// and the average (or instant) series.
        /// </summary>
        private SWC.SysAuftrag_Data A_Harmonics1;
        /// <summary>
        /// Optional job for the max series of interval entries. It is null when the entry's second
        /// ID is 0.
        /// </summary>
        private SWC.SysAuftrag_Data A_Harmonics2;

        /// <summary>
        /// Harmonic last clicked in the chart. Its values are copied into Wert3 and Wert4 on each
        /// tick.
        /// </summary>
        private Harmonic AktHarm;
        #endregion
        public SWC.Gerät GR { get; set; }
        public SWC.SWCOM_Base SWC { get; set; }
        public EMPQ_SETTINGS Config;

        public Panel ParentContainer { get; set; }
        public Panel ContainerToGoBack { get; set; }

        public Harmonics_Monitor()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Fills the display-mode combo with one entry for each THD_AquireMode value and binds its
        /// selection to MD.AnzeigeArt. MD must already be loaded from the resources.
        /// </summary>
        private void FillAndBind_cbAnzeigeArt()
        {
            List<THD_AquireModeEntry> MyAnzArt = new List<THD_AquireModeEntry>();
            foreach (THD_AquireMode H in Enum.GetValues(typeof(THD_AquireMode)))
            {
                THD_AquireModeEntry E = new THD_AquireModeEntry(H);
                MyAnzArt.Add(E);
            }

            cbAnzeigeArt.ItemsSource = MyAnzArt;
            FWT.BindComboBox(cbAnzeigeArt, MD, "AnzeigeArt", "THD_AquireMode");
        }

        /// <summary>
        /// Liefert die nächste Phase
        /// </summary>
        /// <returns>Nächste Phase</returns>
        private int NextPh(int Ph)
        {
            // Returns the following phase for phase-to-phase labels, wrapping 3 back to 1. For
            // example, i = 3 is formatted together with phase 1. Any value outside 1 to 3 gives 0.
            switch (Ph)
            {
                case 1:
                    return 2;
                case 2:
                    return 3;
                case 3:
                    return 1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Factory Funktion für ComboBoxSettings
        /// </summary>
        private void FillAndBindcbHarmonicsSettings()
        {
            // Builds fifteen entries in five groups of three phases, each with fixed data point
            // IDs. The groups are: voltage instant 50000 to 50002, voltage interval 50003 to 50005
            // with max 50006 to 50008, current instant 50009 to 50011, current interval 50012 to
            // 50014 with max 50015 to 50017, and voltage interharmonics 50018 to 50020.
            List<HarmonicsSettings> p = new List<HarmonicsSettings>();
            for (int i = 1; i <= 3; i++)
            {
                string sNr;
                string Gruppe;
                string Bez;
                string Legend;
                string EinheitAbs;
                ushort Base1;
                ushort Base2;
                string Legend1;
                string Legend2;
                bool AllowChangeAnzeigeArt;

                // Only Ph_N and Ph_Ph produce entries. Any other source leaves the method before
                // ItemsSource is set, so the combo keeps its previous list.
                switch (QuelleHarmonische_old)
                {
                    case VoltageHarmonics_Source.Ph_N:
                        sNr = string.Format(Harmonics_Monitor_Res.HarmonischeSpannungUx_N, i);
                        Gruppe = Harmonics_Monitor_Res.GRP_THD_U;
                        Bez = string.Format(Harmonics_Monitor_Res.SpannungUx_N, i);
                        Legend = string.Format(Harmonics_Monitor_Res.KlirrfaktorSpannungUx_N, i);
                        break;
                    case VoltageHarmonics_Source.Ph_Ph:
                        sNr = string.Format(Harmonics_Monitor_Res.HarmonischeSpannungUx_L, i, NextPh(i));
                        Gruppe = Harmonics_Monitor_Res.GRP_THD_U;
                        Bez = string.Format(Harmonics_Monitor_Res.SpannungUx_L, i, NextPh(i));
                        Legend = string.Format(Harmonics_Monitor_Res.KlirrfaktorSpannungUx_L, i, NextPh(i));
                        break;
                    default:
                        return;
                }

                EinheitAbs = "V";
                // Instant entries have no second ID (Base2 = 0), so only one series is read and
                // the user may switch the display mode. For example, i = 2 gives ID 50001.
                Base1 = (ushort)(50000 + (i - 1));
                Base2 = 0;
                Legend1 = Harmonics_Monitor_Res.Augenblickswert;
                Legend2 = Harmonics_Monitor_Res.Augenblickswert;
                AllowChangeAnzeigeArt = true;
                HarmonicsSettings H = new HarmonicsSettings(sNr, Gruppe, Bez, Legend, EinheitAbs, Base1, Base2, Legend1, Legend2, AllowChangeAnzeigeArt);
                p.Add(H);
            }
            for (int i = 1; i <= 3; i++)
            {
                string sNr;
                string Gruppe;
                string Bez;
                string Legend;
                string EinheitAbs;
                ushort Base1;
                ushort Base2;
                string Legend1;
                string Legend2;
                bool AllowChangeAnzeigeArt;

                switch (QuelleHarmonische_old)
                {
                    case VoltageHarmonics_Source.Ph_N:
                        sNr = string.Format(Harmonics_Monitor_Res.HarmonischeSpannungUx_N_Intervall, i);
                        Gruppe = Harmonics_Monitor_Res.GRP_THD_U;
                        Bez = string.Format(Harmonics_Monitor_Res.SpannungUx_N, i);
                        Legend = string.Format(Harmonics_Monitor_Res.KlirrfaktorSpannungUx_N, i);
                        break;
                    case VoltageHarmonics_Source.Ph_Ph:
                        sNr = string.Format(Harmonics_Monitor_Res.HarmonischeSpannungUx_L_Intervall, i, NextPh(i));
                        Gruppe = Harmonics_Monitor_Res.GRP_THD_U;
                        Bez = string.Format(Harmonics_Monitor_Res.SpannungUx_L, i, NextPh(i));
                        Legend = string.Format(Harmonics_Monitor_Res.KlirrfaktorSpannungUx_L, i, NextPh(i));
                        break;
                    default:
                        return;
                }


                EinheitAbs = "V";
                // Interval entries pair an average ID with a max ID three higher, for example i =
                // 2 gives 50004 and 50007. Their mode is taken from the device, so the user may
                // not change it.
                Base1 = (ushort)(50003 + (i - 1));
                Base2 = (ushort)(50006 + (i - 1));
                Legend1 = Harmonics_Monitor_Res.Intervall_Mittelwert;
                Legend2 = Harmonics_Monitor_Res.Intervall_Maxwert;
                AllowChangeAnzeigeArt = false;
                HarmonicsSettings H = new HarmonicsSettings(sNr, Gruppe, Bez, Legend, EinheitAbs, Base1, Base2, Legend1, Legend2, AllowChangeAnzeigeArt);
                p.Add(H);
            }
            for (int i = 1; i <= 3; i++)
            {
                string sNr;
                string Gruppe;
                string Bez;
                string Legend;
                string EinheitAbs;
                ushort Base1;
                ushort Base2;
                string Legend1;
                string Legend2;
                bool AllowChangeAnzeigeArt;

                switch (QuelleHarmonische_old)
                {
                    case VoltageHarmonics_Source.Ph_N:
                        sNr = string.Format(Harmonics_Monitor_Res.ZwischenharmonischeUx_N, i);
                        Gruppe = Harmonics_Monitor_Res.GRP_Zwischenharmonische;
                        Bez = string.Format(Harmonics_Monitor_Res.SpannungUx_N, i);
                        Legend = string.Format(Harmonics_Monitor_Res.KlirrfaktorSpannungUx_N, i);
                        break;
                    case VoltageHarmonics_Source.Ph_Ph:
                        sNr = string.Format(Harmonics_Monitor_Res.ZwischenharmonischeUx_L, i, NextPh(i));
                        Gruppe = Harmonics_Monitor_Res.GRP_Zwischenharmonische;
                        Bez = string.Format(Harmonics_Monitor_Res.SpannungUx_L, i, NextPh(i));
                        Legend = string.Format(Harmonics_Monitor_Res.KlirrfaktorSpannungUx_L, i, NextPh(i));
                        break;
                    default:
                        return;
                }


                EinheitAbs = "V";
                // Interharmonic entries use the same instant layout as the first group, with IDs
                // 50018 to 50020.
                Base1 = (ushort)(50018 + (i - 1));
                Base2 = 0;

                Legend1 = Harmonics_Monitor_Res.Augenblickswert;
                Legend2 = Harmonics_Monitor_Res.Augenblickswert;
                AllowChangeAnzeigeArt = true;
                HarmonicsSettings H = new HarmonicsSettings(sNr, Gruppe, Bez, Legend, EinheitAbs, Base1, Base2, Legend1, Legend2, AllowChangeAnzeigeArt);
                p.Add(H);
            }            
            for (int i = 1; i <= 3; i++)
            {
                // Current entries do not depend on the voltage source, so they are built without
                // the switch.
                HarmonicsSettings H = new HarmonicsSettings(
                    string.Format(Harmonics_Monitor_Res.HarmonischeStromIx, i),
                    Harmonics_Monitor_Res.GRP_THD_I,
                     string.Format(Harmonics_Monitor_Res.StromIx, i),
                    string.Format(Harmonics_Monitor_Res.KlirrfaktorStromIx, i),
                    "A", (ushort)(50009 + (i - 1)), 0,
                    Harmonics_Monitor_Res.Augenblickswert,
                    Harmonics_Monitor_Res.Augenblickswert, true);
                p.Add(H);
            }
            for (int i = 1; i <= 3; i++)
            {
                HarmonicsSettings H = new HarmonicsSettings(
                    string.Format(Harmonics_Monitor_Res.HarmonischeStromIx_Intervall, i),
                    Harmonics_Monitor_Res.GRP_THD_I,
                    string.Format(Harmonics_Monitor_Res.StromIx, i),
                    string.Format(Harmonics_Monitor_Res.KlirrfaktorStromIx, i),
                    "A", (ushort)(50012 + (i - 1)), (ushort)(50015 + (i - 1)),
                    Harmonics_Monitor_Res.Intervall_Mittelwert,
                    Harmonics_Monitor_Res.Intervall_Maxwert, false);
                p.Add(H);
            }
            // The view sorts by group, then by designation, and groups by group. SelectedIndex
            // therefore refers to positions in this sorted view, not to the order of the list.
            ListCollectionView CV = new ListCollectionView(p);
            CV.SortDescriptions.Add(new System.ComponentModel.SortDescription("Gruppe", System.ComponentModel.ListSortDirection.Ascending));
            CV.SortDescriptions.Add(new System.ComponentModel.SortDescription("Bezeichnung", System.ComponentModel.ListSortDirection.Ascending));
            CV.GroupDescriptions.Add(new PropertyGroupDescription("Gruppe"));
            cbHarmonicsSettings.ItemsSource = CV;
        }

        public Harmonics_Monitor(SWC.Gerät_PNET GR, SWC.SWCOM_Base SWC)
            : this()
        {
            this.GR = GR;
            this.SWC = SWC;

            // MD and Harms are resources declared in the control's XAML and must exist before any
            // handler runs.
            MD = (HarmMonitorData)FindResource("MD");
            Harms = (Harmonics)FindResource("Harms");

            ReadTimer = new DispatcherTimer();
            ReadTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            ReadTimer.Tick += new EventHandler(ReadTimer_Tick);
            // The timer starts right away, but ticks do nothing until the control is visible.
            ReadTimer.Start();

            StatusTimer = new DispatcherTimer();
            StatusTimer.Interval = new TimeSpan(0, 0, 1);
            StatusTimer.Tick += new EventHandler(StatusTimer_Tick);
        }

        void StatusTimer_Tick(object sender, EventArgs e)
        {
            StatusTimer.Stop();
            StatusText.Text = string.Empty;
            StatusText.Background = Brushes.Beige;
            Statusbar.Background = StatusText.Background;
        }

        private void canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Finds the chart segment behind the clicked canvas through its templated parent. A
            // click that hits no segment is ignored.
            Syncfusion.Windows.Chart.ChartSeriesPresenter.ChartSegmentPresenter P =
                (Syncfusion.Windows.Chart.ChartSeriesPresenter.ChartSegmentPresenter)(((Canvas)sender).TemplatedParent);
            Syncfusion.Windows.Chart.ChartSegment Segment = P.Segment;

            if (Segment == null)
            {
                return;
            }
            // Moves the series' current position to the clicked point so the chart's selection
            // follows it.
            AktHarm = Segment.CorrespondingPoints[0].DataPoint.Item as Harmonic;
            (Segment.Series.DataSource as CollectionView).MoveCurrentToPosition(Segment.CorrespondingPoints[0].Index);

            // The average and max labels get a suffix only when a max series is being read.
            // Otherwise both show just the harmonic number.
            if (A_Harmonics2 == null)
            {
                MD.Bez3 = AktHarm.sNr;
                MD.Bez4 = AktHarm.sNr;
            }
            else
            {
                MD.Bez3 = AktHarm.sNr + " " + Harmonics_Monitor_Res.Mittelwert;
                MD.Bez4 = AktHarm.sNr + " " + Harmonics_Monitor_Res.Maxwert;
            }
            // Percent modes use "%". Absolute mode takes the unit of the selected entry, so an
            // entry must be selected at this point.
            switch (MD.AnzeigeArt)
            {
                case THD_AquireMode.Fundamental:
                    MD.Einheit3 = "%";
                    MD.Einheit4 = "%";
                    break;
                case THD_AquireMode.Effective:
                    MD.Einheit3 = "%";
                    MD.Einheit4 = "%";
                    break;
                case THD_AquireMode.Absolute:
                    HarmonicsSettings H = (HarmonicsSettings)cbHarmonicsSettings.SelectedItem;
                    MD.Einheit3 = H.Einheit_Abs;
                    MD.Einheit4 = H.Einheit_Abs;
                    break;
            }
        }

        #region UserControl - IMonitorControl

        public UserControl ShowControl(Panel ParentContainer, DRAMENO_BASE Config_Base)
        {
            this.ParentContainer = ParentContainer;
            // Remembers the panel's first child and replaces all children with this control.
            // HideControl later restores that remembered child.
            ContainerToGoBack = (Panel)ParentContainer.Children[0];

            ParentContainer.Children.Clear();
            ParentContainer.Children.Add(this);
            this.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

            // Config_Base must be an EMPQ_SETTINGS: the source read on the next line comes from it
            // and is needed to build the entry list.
            Config = Config_Base as EMPQ_SETTINGS;
            QuelleHarmonische_old = Config.BasicSettings.VoltageHarmonics_Source;

            FillAndBindcbHarmonicsSettings();
            FillAndBind_cbAnzeigeArt();
            ReadTimer.Start();
            // Starts in Effective mode. Interval entries later overwrite this from the device.
            MD.AnzeigeArt = THD_AquireMode.Effective;
            return this;
        }

        public void HideControl()
        {
            // Stops reading before the control is removed, then puts the remembered child back and
            // raises UserControlClosed.
            ReadTimer.Stop();
            ParentContainer.Children.Clear();
            ParentContainer.Children.Add(ContainerToGoBack);

            if (UserControlClosed != null)
            {
                UserControlClosed(this);
            }
        }

        private void cbOK_Zurück_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            HideControl();
        }

        private void cbOK_Zurück_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        private void cbAnzeigeArt_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Updates the three value units for the new mode. Zoomed is cleared so the next tick
            // fits the axis to the new scale, since percent and absolute values differ widely.
            HarmonicsSettings H = (HarmonicsSettings)cbHarmonicsSettings.SelectedItem;
            if (MD.AnzeigeArt == THD_AquireMode.Absolute)
            {
                MD.Einheit2 = H.Einheit_Abs;
                MD.Einheit3 = H.Einheit_Abs;
                MD.Einheit4 = H.Einheit_Abs;
            }
            else
            {
                MD.Einheit2 = "%";
                MD.Einheit3 = "%";
                MD.Einheit4 = "%";
            }
            Zoomed = false;
        }

        private void cbHarmonicsSettings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            HarmonicsSettings H = (HarmonicsSettings)cbHarmonicsSettings.SelectedItem;
            // Copies the labels, units and legends of the chosen entry into MD, then builds new
            // read jobs.
            MD.Bez1 = H.Label1 + " " + Harmonics_Monitor_Res.Bez1_prefix_Effektiv;
            MD.Bez2 = H.Label2;
            MD.Einheit1 = H.Einheit_Abs;
            if (MD.AnzeigeArt == THD_AquireMode.Absolute)
            {
                MD.Einheit2 = H.Einheit_Abs;
                MD.Einheit3 = H.Einheit_Abs;
                MD.Einheit4 = H.Einheit_Abs;
            }
            else
            {
                MD.Einheit2 = "%";
                MD.Einheit3 = "%";
                MD.Einheit4 = "%";
            }
            Zoomed = false;
            MD.Header = H.Bezeichnung;
            MD.Legend1 = H.Legend1;
            MD.Legend2 = H.Legend2;
            // ClearData must run before the job fields are replaced, because it removes the
            // previous jobs from SWC.
            ClearData();

            if (H.ID_Harmonics_Base1 > 0)
            {
                // Job IDs are composed from the device's BK.ID, the device ID and the entry's data
                // point number.
                A_Harmonics1 = new SWC.SysAuftrag_Data(new SWC.SysID(GR.BK.ID, GR.ID, H.ID_Harmonics_Base1), SWCOM.AuftragsTyp.ReadAlways, new TimeSpan(0, 0, 20));
            }
            else
            {
                A_Harmonics1 = null;
            }
            if (H.ID_Harmonics_Base2 > 0)
            {
                A_Harmonics2 = new SWC.SysAuftrag_Data(new SWC.SysID(GR.BK.ID, GR.ID, H.ID_Harmonics_Base2), SWCOM.AuftragsTyp.ReadAlways, new TimeSpan(0, 0, 20));
            }
            else
            {
                A_Harmonics2 = null;
            }

            // The max series appears in the legend only when a second job exists.
            csMaxDiff.VisibilityOnLegend = (A_Harmonics2 == null) ? Visibility.Collapsed : Visibility.Visible;

            MAs.Clear();
            if (A_Harmonics1 != null)
            {
                MAs.Add(A_Harmonics1);
            }
            if (A_Harmonics2 != null)
            {
                MAs.Add(A_Harmonics2);
            }
        }

        private void ReadTimer_Tick(object sender, EventArgs e)
        {
            // Skips the tick while hidden without stopping the timer, so reading resumes as soon
            // as the control is visible.
            if (!IsVisible) return;
            // Forces re-evaluation of the CanExecute handlers so the zoom buttons reflect the new
            // MaxYValue and YMax.
            CommandManager.InvalidateRequerySuggested();

            ReadTimer.Stop();

            // Batches all point changes into one chart update. The finally block always ends the
            // update and restarts the timer, including after the early return on a source change.
            csAvg.BeginUpdate();
            csMaxDiff.BeginUpdate();

            float R;
            bool b;
            HarmonicsSettings H = (HarmonicsSettings)cbHarmonicsSettings.SelectedItem;

            try
            {
                SWC.DoAufträge(MAs, out R, out b);
                // The first three status flags follow the first job. The fourth follows the second
                // job and is false when there is none.
                MD.Status1 = !A_Harmonics1.HasErrorOrWaitForConnection;
                MD.Status2 = !A_Harmonics1.HasErrorOrWaitForConnection;
                MD.Status3 = !A_Harmonics1.HasErrorOrWaitForConnection;
                MD.Status4 = (A_Harmonics2 == null) ? false : !A_Harmonics2.HasErrorOrWaitForConnection;

                tbAusgewählteHarmonische.Visibility = (AktHarm == null) ? Visibility.Collapsed : Visibility.Visible;
                ma3.Visibility = (AktHarm == null || A_Harmonics1 == null) ? Visibility.Collapsed : Visibility.Visible;
                ma4.Visibility = (AktHarm == null || A_Harmonics2 == null) ? Visibility.Collapsed : Visibility.Visible;

                // Values are used once the decisive job reaches status 5 or higher. With a max
                // job, only its status counts. Without one, the first job's status counts.
                if ((A_Harmonics1 != null && ((int)A_Harmonics1.Status >= 5) && A_Harmonics2 == null) ||
                    (A_Harmonics2 != null && ((int)A_Harmonics2.Status >= 5)))
                {
                    try
                    {
                        MD.AllowChangeAnzeigeArt = H.AllowChangeAnzeigeArt;
                        THD_AquireMode M_AquireMode;
                        if (!H.AllowChangeAnzeigeArt)
                        {
                            // Interval entries carry the display mode in byte 0 of the first job,
                            // and it is written into MD.
                            M_AquireMode = (THD_AquireMode)A_Harmonics1.rByte(0);
                            MD.AnzeigeArt = M_AquireMode;
                        }
                        else
                        {
                            M_AquireMode = MD.AnzeigeArt;
                        }

                        // Only voltage IDs (50000 to 50008, 50018 to 50020) on a device with
                        // Version of at least 158 report the voltage source in byte 1. All other
                        // entries fall back to the configured source.
                        if (GR.Version >= 158 && ((A_Harmonics1.SysId.DP >= 50000 && A_Harmonics1.SysId.DP <= 50008) || (A_Harmonics1.SysId.DP >= 50018 && A_Harmonics1.SysId.DP <= 50020)))
                        {
                            MD.QuelleHarmonische = (VoltageHarmonics_Source)A_Harmonics1.rByte(1);
                        }
                        else
                        {
                            MD.QuelleHarmonische = Config.BasicSettings.VoltageHarmonics_Source;
                        }

                        // A changed source relabels every voltage entry. The list is rebuilt and
                        // the selection is restored by position, and this tick's values are
                        // dropped.
                        if (MD.QuelleHarmonische != QuelleHarmonische_old)
                        {
                            QuelleHarmonische_old = MD.QuelleHarmonische;
                            LastSelectedHarmonicsIndex = cbHarmonicsSettings.SelectedIndex;
                            FillAndBindcbHarmonicsSettings();
                            cbHarmonicsSettings.SelectedIndex = LastSelectedHarmonicsIndex;
                            return;
                        }

                        MD.Bez1 = H.Label1 + " " + Harmonics_Monitor_Res.Bez1_prefix_Effektiv;
                        switch (M_AquireMode)
                        {
                            case THD_AquireMode.Fundamental:
                                MD.Einheit2 = "%";
                                break;
                            case THD_AquireMode.Effective:
                                MD.Einheit2 = "%";
                                break;
                            case THD_AquireMode.Absolute:
                                MD.Einheit2 = H.Einheit_Abs;
                                break;
                        }
                    }
                    catch (Exception) // Bei älterem Monitor 50x geht die letzte Abfrage schief
                    {
                        MD.Einheit2 = "%";
                    }

                    // Wert1 is the raw float at offset 8. Wert2 is the float at offset 4,
                    // converted according to the display mode.
                    MD.Wert1 = A_Harmonics1.rSingle(8);
                    MD.Wert2 = this.GetHarmonic(A_Harmonics1, 4, MD.AnzeigeArt, MD.AllowChangeAnzeigeArt);
                    YMax = 0;
                    // The harmonic series starts at byte 12 with 4 bytes per float. Each Harms
                    // item takes the next slot, for example the third item reads offset 20.
                    ushort P = 12;
                    foreach (Harmonic H2 in Harms)
                    {
                        H2.WertAvg = GetHarmonic(A_Harmonics1, P, MD.AnzeigeArt, MD.AllowChangeAnzeigeArt);
                        if (H2.WertAvg > YMax) YMax = H2.WertAvg;
                        if (AktHarm != null)
                        {
                            if (H2.Nr == AktHarm.Nr) { MD.Wert3 = H2.WertAvg; }
                        }
                        if (A_Harmonics2 != null)
                        {
                            H2.WertMax = GetHarmonic(A_Harmonics2, P, MD.AnzeigeArt, MD.AllowChangeAnzeigeArt);
                            if (H2.WertMax > YMax) YMax = H2.WertMax;
                            if (AktHarm != null)
                            {
                                if (H2.Nr == AktHarm.Nr) { MD.Wert4 = H2.WertMax; }
                            }
                        }
                        else H2.WertMax = H2.WertAvg;
                        P += 4;
                    }
                    // An active zoom keeps the user's range. Otherwise, or when the range has
                    // collapsed to about zero, the axis follows YMax. For example, YMax 8 gives an
                    // axis from 0 to 8.
                    if (!Zoomed || MaxYValue < 0.000001) MaxYValue = YMax;
                    YAxis.Range = new Syncfusion.Windows.Chart.DoubleRange(0, MaxYValue);
                }
                else if (A_Harmonics1.HasErrorOrWaitForConnection || (A_Harmonics2 != null && A_Harmonics2.HasErrorOrWaitForConnection))
                {
                    foreach (Harmonic H2 in Harms)
                    {
                        if (Math.Abs(H2.WertAvg) > 0.000001)
                        {
                            H2.WertAvg = 0;
                        }
                        if (Math.Abs(H2.WertMax) > 0.000001)
                        {
                            H2.WertMax = 0;
                        }
                    }
                }
            }
            finally
            {
                csAvg.EndUpdate();
                csMaxDiff.EndUpdate();
                ReadTimer.Start();
            }
        }

        /// <summary>
        /// When Convert is false, the raw value at Pos is returned. Otherwise it is scaled to
        /// percent of the reference at offset 12 (Fundamental) or at offset 8 (Effective). For
        /// example, 2.3 against 230 gives 1.0. Since the series starts at offset 12, its first item
        /// is 100 in Fundamental mode. A zero reference yields infinity or NaN rather than an
        /// exception.
        /// </summary>
        private float GetHarmonic(SWC.SysAuftrag_Data A, ushort Pos, THD_AquireMode AnzArt, bool Convert)
        {
            if (!Convert)
            {
                return A.rSingle(Pos);
            }
            else
            {
                float F1 = A.rSingle(12);
                float F2 = A.rSingle(8);
                float H = A.rSingle(Pos);
                switch (AnzArt)
                {
                    case THD_AquireMode.Fundamental:
                        return H / F1 * 100.0f;
                    case THD_AquireMode.Effective:
                        return H / F2 * 100.0f;
                    case THD_AquireMode.Absolute:
                        return H;
                    default:
                        return H;
                }
            }
        }

        /// <summary>
        /// Zeroes both series in one chart update, removes the current jobs from SWC and resets
        /// their status, then clears the four readouts.
        /// </summary>
        private void ClearData()
        {
            csAvg.BeginUpdate();
            csMaxDiff.BeginUpdate();
            foreach (Harmonic H in Harms)
            {
                H.WertAvg = 0;
                H.WertMax = 0;
            }
            csAvg.EndUpdate();
            csMaxDiff.EndUpdate();

            if (A_Harmonics1 != null)
            {
                SWC.RemoveAuftrag(A_Harmonics1.SysId, A_Harmonics1.Typ);
                A_Harmonics1.Status = SWCOM.AuftragsStatus.Nichts;
            }
            if (A_Harmonics2 != null)
            {
                SWC.RemoveAuftrag(A_Harmonics2.SysId, A_Harmonics2.Typ);
                A_Harmonics2.Status = SWCOM.AuftragsStatus.Nichts;
            }

            MD.Wert1 = 0;
            MD.Wert2 = 0;
            MD.Wert3 = 0;
            MD.Wert4 = 0;
        }

        #region Zoom
        /// <summary>
        /// Each zoom step divides the axis top by 1.5, for example 8 becomes about 5.33. Setting
        /// Zoomed stops the ticks from refitting the axis.
        /// </summary>
        private void cbZoom_In_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Zoomed = true;
            MaxYValue /= 1.5;
            YAxis.Range = new Syncfusion.Windows.Chart.DoubleRange(0, MaxYValue);
        }

        private void cbZoom_In_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The smallest axis top allowed is 0.1 in absolute units and 1 in percent.
            if (MD != null && MD.AnzeigeArt == THD_AquireMode.Absolute)
            {
                e.CanExecute = MaxYValue > 0.1;
            }
            else
            {
                e.CanExecute = MaxYValue > 1;
            }
        }

        private void cbZoom_Out_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Zoomed = true;
            // Multiplies the axis top by 1.5. The step stays allowed while the top is below YMax +
            // 1: with YMax 4, 4 becomes 6, and after that zooming out is disabled.
            MaxYValue *= 1.5;
            YAxis.Range = new Syncfusion.Windows.Chart.DoubleRange(0, MaxYValue);
        }

        private void cbZoom_Out_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MaxYValue < YMax + 1;
        }

        private void cbZoom_Off_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Returns to automatic fitting, using the largest value from the latest read.
            Zoomed = false;
            MaxYValue = YMax;
            YAxis.Range = new Syncfusion.Windows.Chart.DoubleRange(0, MaxYValue);
        }

        private void cbZoom_Off_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Zoomed;
        }
        #endregion
    }
}
