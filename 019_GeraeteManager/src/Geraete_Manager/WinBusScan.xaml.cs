/*
 * Runs a device bus scan through an SWCOM_Base object and lets the user pick which found devices
 * to merge into the caller's device list. Window_Loaded starts the scan and a 500 ms timer, and
 * each tick polls progress, appends newly reported GeräteInfo rows to the grid and updates the
 * status text. ShowModal hands in the list before the dialog opens, because preselection and the
 * OK merge both read it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using SWCOM;

namespace Geraete_Manager
{
    /// <summary>
    /// Interaction logic for WinBusScan.xaml
    /// </summary>
    public partial class WinBusScan : Window
    {
        public static RoutedCommand CloseWithOK = new RoutedCommand();

        SWCOM_Base SWC;
        Buskoppler BK;
        List<Gerät> GRList;
        ObservableCollection<GeräteInfo> GIList;
        /// <summary>
        /// Starts as Waiting and is overwritten by every poll, including the one made on cancel.
        /// </summary>
        AuftragsStatus Status = AuftragsStatus.Waiting;
        DispatcherTimer StatusTimer;

        ushort TypNrMin;
        ushort TypNrMax;
        ushort MinVersion;

        /// <summary>
        /// Opaque handle from BusScan_Start that must be passed back to every BusScan_GetProgress
        /// call.
        /// </summary>
        object BSHandle;
        /// <summary>
        /// Once set, this flag is sent with every later poll, not just the one made in the cancel
        /// handler.
        /// </summary>
        bool Abbrechen;
        float Progress;


        public WinBusScan()
        {
            InitializeComponent();

            GIList = new ObservableCollection<GeräteInfo>();
            StatusTimer = new DispatcherTimer();
            StatusTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            StatusTimer.Tick += new EventHandler(StatusTimer_Tick);
            DG.ItemsSource = GIList;
        }

        void StatusTimer_Tick(object sender, EventArgs e)
        {
            List<GeräteInfo> NewGI;
            // Each poll returns the scan status, any devices found since the previous poll, and
            // the progress value.
            Status = SWC.BusScan_GetProgress(BSHandle, out NewGI, Abbrechen, out Progress);
            ProgressBar.Value = Progress;
            if (NewGI != null && NewGI.Count > 0)
            {
                foreach (GeräteInfo GI in NewGI)
                {
                    // A device whose bus address already belongs to a Gerät_PNET in the list
                    // starts out selected, so pressing OK updates it instead of removing it.
                    GI.IsSelected = (FindGerätWithBusAdr(GI.BusAdr) != null);
                    GIList.Add(GI);
                    DG.ScrollIntoView(GI);
                }
            }

            if (Status == AuftragsStatus.Connecting)
                lStatus.Content = String.Format(Geraete_Manager.WinBusScanRes.StatusTextVerbindungWirdHergestellt);
            else if(Status== AuftragsStatus.ConnectTimeout)
                lStatus.Content = String.Format(Geraete_Manager.WinBusScanRes.StatusTextConnectTimeout);
            else if(Status== AuftragsStatus.BusyResp)
                lStatus.Content = String.Format(Geraete_Manager.WinBusScanRes.StatusTextProgress, GIList.Count);
            else if(Status>= AuftragsStatus.Finished)
                lStatus.Content = String.Format(Geraete_Manager.WinBusScanRes.StatusTextFertig, GIList.Count);
            else if (Status == AuftragsStatus.Cancel)
                lStatus.Content = String.Format(Geraete_Manager.WinBusScanRes.StatusTextAbbruch, GIList.Count);
            else if (Status < 0)
                lStatus.Content = String.Format(Geraete_Manager.WinBusScanRes.StatusTextFehler, Status.ToString());

            // Polling stops on any status other than Busy, BusyResp or Connecting, and OK is
            // enabled only for Finished or higher, so a cancelled or failed scan cannot be
            // confirmed.
            if (Status != AuftragsStatus.Busy && Status != AuftragsStatus.BusyResp && Status != AuftragsStatus.Connecting)
            {
                StatusTimer.Stop();
                bOK.IsEnabled = (Status >= AuftragsStatus.Finished);
            }

        }

        public WinBusScan(String Title, SWCOM_Base SWC, Buskoppler BK,
                            ushort TypNrMin, ushort TypNrMax, ushort MinVersion)
            : this()
        {
            this.Title = Title;
            this.SWC = SWC;
            this.BK = BK;
            this.TypNrMin = TypNrMin;
            this.TypNrMax = TypNrMax;
            this.MinVersion = MinVersion;
        }

        public bool ShowModal(ref List<Gerät> GRList)
        {
            this.GRList = GRList;
            // A null DialogResult, such as when the window is closed without OK, counts as false.
            return ShowDialog() ?? false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GIList.Clear();
            BSHandle = SWC.BusScan_Start(BK, (ushort)TypNrMin, (ushort)TypNrMax, (ushort)MinVersion);
            // The timer starts after the scan, so the first tick already has a valid handle.
            StatusTimer.Start();
        }

        /// <summary>
        /// Returns the first Gerät_PNET with this bus address, or null; other device types are
        /// skipped.
        /// </summary>
        Gerät_PNET FindGerätWithBusAdr(byte BusAdr)
        {
            foreach (Gerät GR in GRList)
            {
                if (GR is Gerät_PNET)
                {
                    Gerät_PNET GR_PNET = (Gerät_PNET)GR;
                    if (GR_PNET.BusAdr == BusAdr)
                        return GR_PNET;
                }
            }
            return null;
        }

        bool IDisUsedinGRList(ushort ID)
        {
            foreach (Gerät GR in GRList)
            {
                if (GR.ID == ID)
                    return true;
            }

            return false;
        }

        ushort GetNextGRid(Datensammler DS)
        {
            // Starts at the Datensammler's next free ID and counts upward, skipping IDs already in
            // GRList or in use in DS. For example, if 5 is suggested but GRList already holds ID
            // 5, the loop tries 6. IDs added earlier in the same OK pass are in GRList, so they
            // are skipped too.
            for(ushort GRid=BK.DS.getNextFreeGRid(); GRid<0xFFFF;GRid++)
            {
                if (!IDisUsedinGRList(GRid) && !DS.GRidInUse(GRid))
                    return GRid;
            }
            // Returns 0 when every value below 0xFFFF is taken.
            return 0; //Fehler, kein freie GRid gefunden
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {

            // Selected devices are updated if already listed and added otherwise; listed devices
            // that are deselected are removed. Listed devices that the scan did not report stay
            // unchanged.
            foreach (GeräteInfo GI in GIList)
            {
                if (GI.IsSelected)
                {
                    Gerät_PNET GR = FindGerätWithBusAdr(GI.BusAdr);
                    if (GR != null)
                        Controller_GR.GetGRPNETpropertiesFromGeräteInfo(GI, ref GR);
                    else
                    {
                        GR = new Gerät_PNET(BK, GetNextGRid(BK.DS), GI.Gerätetyp, GI.Version, GI.SerNr, GI.BusAdr, GI.Gerätename, String.Empty);
                        GRList.Add(GR);
                    }
                }
                else
                {
                    Gerät_PNET GR = FindGerätWithBusAdr(GI.BusAdr);
                    if(GR!=null)
                        GRList.Remove(GR);
                }
            }

            DialogResult = true;
        }

        private void bAlleAuswählen_Click(object sender, RoutedEventArgs e)
        {
            foreach (GeräteInfo GI in GIList)
            {
                GI.IsSelected = true;
            }
        }

        private void bAlleAbwählen_Click(object sender, RoutedEventArgs e)
        {
            foreach (GeräteInfo GI in GIList)
            {
                // Resets the selection to its initial state, so devices already in the list stay
                // selected.
                GI.IsSelected = (FindGerätWithBusAdr(GI.BusAdr) != null);
            }
        }

        private void bAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            Abbrechen = true;
            List<GeräteInfo> NewGI;
            // Polls at once so the scan receives the cancel flag; the still-running timer stops on
            // the next tick that sees a non-busy status.
            Status = SWC.BusScan_GetProgress(BSHandle, out NewGI, Abbrechen, out Progress);
        }


    }
}
