/*
 * A WPF user control that edits the settings object (Config) for one device and moves it between
 * the server, local XML files and the device itself. The parameter constructor fetches the device,
 * adds an info control and creates a read/write helper. Loaded gets the measurement sources, loads
 * or creates Config, then starts the timers. A one-shot StartTimer begins config-version polling,
 * jumper polling and SCP connection checks. Routed-command handlers save, load, restore and
 * transfer Config, and open configuration pages or monitors. Transfer handles are polled by timers
 * that report progress through ShowStatus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using CALSAVO;
using System.Windows.Controls;
using GARNENO_Interfaces;
using TalriTra;
using DrameNo;
using SWCOM;
using SWTOOLS;
using nsGeraeteInfoControl;
using Microsoft.Win32;
using System.Diagnostics;
using MelsaLix;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows.Threading;
using Syncfusion.Windows.Chart;

namespace EMPQ_Control
{
    /// <summary>
    /// Interaction logic for EMPQ_MainControl.xaml
    /// </summary>
    public partial class EMPQ_MainControl : UserControl, IConfigControl
    {
        #region Routed-Commands
        /// <summary>
        /// Static fields, so every instance of this control shares the same command objects. The
        /// handler pairs named cb…_Executed and cb…_CanExecute further down are written for these
        /// commands.
        /// </summary>
        public static RoutedCommand KonfigurationSpeichern = new RoutedCommand();
        public static RoutedCommand KonfigurationSpeichernUnter = new RoutedCommand();
        public static RoutedCommand KonfigurationNeu = new RoutedCommand();
        public static RoutedCommand KonfigurationLadenVon = new RoutedCommand();
        public static RoutedCommand BackupWiederherstellen = new RoutedCommand();
        public static RoutedCommand KonfigurationInGerätSchreiben = new RoutedCommand();
        public static RoutedCommand KonfigurationAusGerätLesen = new RoutedCommand();
        public static RoutedCommand MWSAusGerätLesen = new RoutedCommand();
        public static RoutedCommand KonfigurationInEditorAnzeigen = new RoutedCommand();

        public static RoutedCommand AllgemeineEinstellungenKonfigurieren = new RoutedCommand();
        public static RoutedCommand SchnittstellenEinrichten = new RoutedCommand();
        public static RoutedCommand EmailSMSEinrichten = new RoutedCommand();
        public static RoutedCommand EreignisquellenKonfigurieren = new RoutedCommand();
        public static RoutedCommand EinAusgängeKonfigurieren = new RoutedCommand();
        public static RoutedCommand EreignisManagementKonfigurieren = new RoutedCommand();
        public static RoutedCommand DatenaufzeichnungKonfigurieren = new RoutedCommand();
        public static RoutedCommand AnalogausgängeKonfigurieren = new RoutedCommand();

        public static RoutedCommand AktuelleMesswerteAnzeigen = new RoutedCommand();
        public static RoutedCommand HarmonischeAnzeigen = new RoutedCommand();
        public static RoutedCommand KurvenformAnzeigen = new RoutedCommand();
        public static RoutedCommand AktuelleSchaltzuständeDerAlarmeAnzeigen = new RoutedCommand();
        public static RoutedCommand DiagrammAnzeigen = new RoutedCommand();
        public static RoutedCommand EreignisprotokollAnzeigen = new RoutedCommand();
        public static RoutedCommand AlarmprotokollAnzeigen = new RoutedCommand();

        public static RoutedCommand PasswortÄndern = new RoutedCommand();
        public static RoutedCommand FirmwareUpdaten = new RoutedCommand();
        public static RoutedCommand OptionaleFunktionenFreischalten = new RoutedCommand();

        
        /// <summary>
        /// Executing this command only sets TransferCanceled. The next TransferStatusTimer tick
        /// passes that flag to FTP_GetProgress.
        /// </summary>
        public static RoutedCommand CancelTransfer = new RoutedCommand();


        #endregion

        #region Events
        /// <summary>
        /// StatusMessageRequest passes on messages from the device-info control through
        /// GIC_StatusMessageRequest. StatusMessage2Request is raised by ShowStatus whenever the
        /// parent status bar is chosen.
        /// </summary>
        public event StatusMessageRequestEventHandler StatusMessageRequest;
        public event StatusMessageRequestEventHandler StatusMessage2Request;
        #endregion

        #region Constants
        /// <summary>
        /// {0} takes the two-letter culture code in cbKonfigurationNeu_Executed, so "de" gives
        /// EMPQDefaultConfig_de.xml, looked up in the folder of the executing assembly.
        /// </summary>
        private const string DefaultConfigfile = "EMPQDefaultConfig_{0}.xml";
        #endregion

        #region Maincontrol

        #region Membervariables
        private string header;
        /// <summary>
        /// Passed as the last argument to ShowStatus by the configuration commands. When true, the
        /// text goes to StatusMessage2Request instead of this control's own status row.
        /// </summary>
        private bool ShowStatusInParentStatusbar;
        /// <summary>
        /// True from a successful start of the complete MWS read until MWSReadTimer_Tick sees it
        /// end. cbMWSAusGerätLesen_CanExecute uses it to block a second start.
        /// </summary>
        private bool MWSReadInProgress;
        #endregion

        #region Properties
        public string Header
        {
            get 
            {
                return header;
            }

            set
            {
                header = value;
            }
        }
        #endregion

        /// <summary>
        /// Builds one link per MWS entry with M.Name as its text. The MWS object travels as
        /// CommandParameter and comes back as e.Parameter in cbDiagrammAnzeigen_Executed. A tooltip
        /// is set only when the description is not blank after trimming.
        /// </summary>
        void AddDiagramm(MWS M)
        {
            TextBlock T = new TextBlock();

            T.Style = (Style)FindResource("LinkTextBlockLabelStyle");

            var H = new Hyperlink(new Run(M.Name));
            H.CommandParameter = M;
            if (M.Description.Trim() != String.Empty)
                H.ToolTip = M.Description;
            H.Command = DiagrammAnzeigen;
            T.Inlines.Add(H);

            spDiagramme.Children.Add(T);
        }

        /// <summary>
        /// Clears the panel first, so links from a replaced Config never stay next to the new ones.
        /// The requery afterwards makes WPF re-evaluate CanExecute for the freshly created
        /// hyperlinks.
        /// </summary>
        void Update_DiagrammLinks()
        {
            spDiagramme.Children.Clear();
            foreach (MWS M in Config.MWSSettings)
            {
                AddDiagramm(M);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Publishes this control's Config through the static EMPQSETTINGS_MEMBER.EMPQsettings. It
        /// runs on Loaded and on every GotFocus, so the published object belongs to the instance
        /// that last gained focus. Replacing Config later takes effect there only at the next call.
        /// </summary>
        public void SetActualConfig()
        {
            EMPQSETTINGS_MEMBER.EMPQsettings = Config;
        }

        #region Membervariables
        /// <summary>
        /// Resolved once at construction. cbShowHelp_CanExecute checks on every requery that this
        /// file exists.
        /// </summary>
        private string Helpfile = swtools.GetHelpfileName();
        #endregion


        /// <summary>
        /// Creates all timers without starting them. Loaded, StartTimer_Tick and the commands start
        /// them later. The parameter constructor chains here, so these fields exist before it runs.
        /// </summary>
        public EMPQ_MainControl()
        {
            InitializeComponent();


            // Statustimer
            Timer = new DispatcherTimer();
            // Status-clearing timer with a three-second default. ShowStatus overwrites the
            // interval with each message's timeout.
            Timer.Interval = new TimeSpan(0, 0, 0, 3, 0);
            Timer.Stop();
            Timer.Tick += Tstatus_Tick;

            TransferStatusTimer = new DispatcherTimer();
            TransferStatusTimer.Interval = new TimeSpan(0, 0, 0, 1);
            TransferStatusTimer.Stop();
            TransferStatusTimer.Tick += TransferStatusTimer_Tick;

            // A new DispatcherTimer is disabled until started. Loaded starts this one, and its
            // tick stops it at once, so it fires a single time about one second after Loaded.
            StartTimer = new DispatcherTimer();
            StartTimer.Interval = new TimeSpan(0, 0, 0, 1);
            StartTimer.Tick +=new EventHandler(StartTimer_Tick);

            // Timer zum Lesen der Softwareversionen
            EMPQVersionsReadTimer = new DispatcherTimer();
            // Version polling every five seconds. It is started by Loaded and again after a
            // successful firmware update, and it stops itself once a valid version has been read.
            EMPQVersionsReadTimer.Interval = new TimeSpan(0, 0, 0, 5);
            EMPQVersionsReadTimer.IsEnabled = false;
            EMPQVersionsReadTimer.Tick += new EventHandler(EMPQVersionsReadTimer_Tick);

            // Timer zum zykl. Lesen der Jumper
            JumperReadTimer = new DispatcherTimer();
            // Jumper polling every two seconds, started from StartTimer_Tick. Ticks do nothing
            // while the control is hidden.
            JumperReadTimer.Interval = new TimeSpan(0, 0, 0, 2);
            JumperReadTimer.IsEnabled = false;
            JumperReadTimer.Tick += new EventHandler(JumperReadTimer_Tick);

            // Timer zum zykl. Prüfen des Verbindungsaufbaus mit SCP
            SCP_ConnectTimer = new DispatcherTimer();
            // Connection check every two seconds. Each tick starts a connection when idle and
            // aborts an attempt that has run too long.
            SCP_ConnectTimer.Interval = new TimeSpan(0, 0, 0, 2);
            SCP_ConnectTimer.IsEnabled = false;
            SCP_ConnectTimer.Tick += new EventHandler(SCP_ConnectTimer_Tick);

            // Timer zum Lesen der Config-Version nach SW-Update
            ConfigReadTimer = new DispatcherTimer();
            // Drives the ConfigReadState state machine in ConfigReadTimer_Tick, one step every 200
            // ms.
            ConfigReadTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            ConfigReadTimer.Tick += new EventHandler(ConfigReadTimer_Tick);

            // Timer zum Lesen der gesamten MWS bei einem Gerätetausch
            MWSReadTimer = new DispatcherTimer();
            // Polls the complete MWS read started by cbMWSAusGerätLesen_Executed, every 200 ms.
            MWSReadTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            MWSReadTimer.IsEnabled = false;
            MWSReadTimer.Tick += MWSReadTimer_Tick;

            // Holds the monitor controls that are open in separate WinAnzeige windows.
            // UpdateMonitorControls pushes a new Config only to these controls.
            MCs = new List<UserControl>();

            // One Jumpers instance, updated in place by RW.CheckReadJumpers and handed to the
            // interfaces page, so that page sees the latest polled values.
            Jumpers = new Jumpers();

        }

        /// <summary>
        /// Polls the MWS read job by its handle and passes CancelMWSLoading with every call, so a
        /// cancel set in EMPQ_Main_IsVisibleChanged reaches the job. The branch order relies on the
        /// status ordering: Busy first, then anything at or above Finished, then negative values as
        /// errors. A status that matches none of these leaves the timer running.
        /// </summary>
        void MWSReadTimer_Tick(object sender, EventArgs e)
        {
            float P;
            AuftragsStatus Stat = SWC.FTP_GetProgress(MWSReadHandle, out P, CancelMWSLoading);
            if (Stat == AuftragsStatus.Busy)
            {
                // Progress below 2.0 is reported with the MWS-info message, and from 2.0 on with
                // the files message. The same threshold picks the error message further down.
                if (P < 2.0)
                    ShowStatus(string.Format(EMPQ_MainControlRes.StatReadMWSProgressReadMWSInfo, P), AnzeigeMode.INFO, false);
                else
                    ShowStatus(string.Format(EMPQ_MainControlRes.StatReadMWSFiles, P), AnzeigeMode.INFO, false);
            }
            else if (Stat >= AuftragsStatus.Finished)
            {
                // Stopping the timer and clearing the flag together re-enables MWSAusGerätLesen at
                // the next requery.
                MWSReadTimer.Stop();
                MWSReadInProgress = false;
                ShowStatus(EMPQ_MainControlRes.StatReadMWSFilesReadComplete, AnzeigeMode.OK, false);
            }
            else if ((int)Stat < 0)
            {
                MWSReadTimer.Stop();
                MWSReadInProgress = false;
                if(P < 2.0)
                    ShowStatus(string.Format(EMPQ_MainControlRes.StatReadMWSProgressReadMWSInfoError, Stat), AnzeigeMode.ERROR, false);
                else 
                    ShowStatus(string.Format(EMPQ_MainControlRes.StatReadMWSFilesErrror, Stat), AnzeigeMode.ERROR, false);
            }
        }

        /// <summary>
        /// The host comes from the coupler's connection string for VPN connections, otherwise from
        /// Config. A new connection starts only when none exists or the host differs, for example
        /// after a device read brought in a different IP address. This method is called by the
        /// connect timer, by a matching config version, and after a finished device read.
        /// </summary>
        private void StartSCPConnection()
        {
            string IPAddr;
            if (GR.BK.ConnectedViaVPN)
                IPAddr = GetIPAddrFromConStr();
            else
                IPAddr = Config.TCP_Settings.IPAddr;

            if (!GR.Scp.IsConnected || (IPAddr != GR.Scp.Host))
            {
                GR.Scp.StartConnect(IPAddr, "system", "<scp-password>");
            }
        }


        /// <summary>
        /// Starts a connection whenever none is open or pending, so a dropped or aborted connection
        /// is retried on a later tick. It also shows tbSCP only while connected and requeries
        /// commands, because cbMWSAusGerätLesen_CanExecute depends on Scp.IsConnected.
        /// </summary>
        void SCP_ConnectTimer_Tick(object sender, EventArgs e)
        {
            if (!GR.Scp.IsConnected 
                && !GR.Scp.IsConnecting
                )
            {

                StartSCPConnection();
            }

            if (GR.Scp.IsConnecting)
            {
                // An attempt older than 30 seconds is aborted. Once it is no longer connecting, a
                // later tick starts a fresh attempt through the check above.
                if (DateTime.Now.Subtract(GR.Scp.TimeConnectStarted).TotalSeconds > 30)
                    GR.Scp.AbortConnection();
            }

            tbSCP.Visibility = GR.Scp.IsConnected ? Visibility.Visible : Visibility.Hidden;

            CommandManager.InvalidateRequerySuggested();
        }

        DispatcherTimer SCP_ConnectTimer;

        DispatcherTimer JumperReadTimer;
        void JumperReadTimer_Tick(object sender, EventArgs e)
        {
            // A hidden control does no jumper polling.
            if (!this.IsVisible) return;
            RW.CheckReadJumpers(ref Jumpers);
        }

        DispatcherTimer EMPQVersionsReadTimer;
                
        /// <summary>
        /// The timer stops only when the read finishes and the DSP version's revision is above 0. A
        /// finished read that reports revision 0 keeps polling every five seconds. The
        /// short-circuit means VI is inspected only after a Finished status.
        /// </summary>
        void EMPQVersionsReadTimer_Tick(object sender, EventArgs e)
        {
            if (!this.IsVisible) return;

            EMPQVersionsinfo VI;
            
            var res = GetAndShowEMPQVersion(out VI); 
            
            if ((res == AuftragsStatus.Finished) && (VI.DSP_Version.Revision > 0))
                EMPQVersionsReadTimer.Stop();
        }

        /// <summary>
        /// Reads the entry that follows "IPAdr=" in the coupler's connection string.
        /// StartSCPConnection uses it for VPN connections.
        /// </summary>
        private string GetIPAddrFromConStr()
        {
            return(swtools.GetEintrag(GR.BK.VerbindungsStr,0,"IPAdr=","",false));
        }
        

        // Timer zum zykl. Lesen der Config-Version, bis Geräte-Version <> Software-Version
        DispatcherTimer ConfigReadTimer;

        // Timer zum zykl. Lesen aller MWS
        DispatcherTimer MWSReadTimer;

        /// <summary>
        /// ConfigReadState holds the current step of the timer-driven version check.
        /// ConfigVersion_Gerät keeps the last config version read from the device, and it is also
        /// the base for the version number written by cbKonfigurationInGerätSchreiben_Executed.
        /// </summary>
        ConfigReadState ConfigReadState;
        uint ConfigVersion_Gerät;

        /// <summary>
        /// State machine run by ConfigReadTimer. WaitForConfigVersion polls the device version
        /// every 200 ms until it finishes or fails. If the device version differs from Config's
        /// version, the next tick moves on to reading the whole configuration. For example, device
        /// 12 against Config 11 leads to ReadConfigFromDevice, while two equal versions only start
        /// the SCP connection. Statuses that are neither finished nor negative keep the polling
        /// going.
        /// </summary>
        void ConfigReadTimer_Tick(object sender, EventArgs e)
        {
            switch (ConfigReadState)
            {
                case ConfigReadState.Idle:
                    break;

                case ConfigReadState.WaitForConfigVersion:
                    {
                        uint V;

                        var Stat = RW.CheckReadConfigVersion(out V);
                        if (Stat == SWCOM.AuftragsStatus.Finished)
                        {
                            ConfigVersion_Gerät = V;
                            if (ConfigVersion_Gerät != Config.Config_Version)
                            {
                                ConfigReadState = ConfigReadState.WaitForConfigReading;
                            }
                            else
                            {
                                StartSCPConnection();
                                ConfigReadTimer.Stop();
                            }
                        }
                        else if ((int)Stat < 0)
                        {
                            // After a read error the timer stops and the state is left as is.
                            // Nothing retries until StartTimer_Tick sets the state again.
                            ConfigReadTimer.Stop();

                            MessageBox.Show(string.Format(EMPQ_MainControlRes.MsgBoxKonfigVersionReadError,Stat),
                                            EMPQ_MainControlRes.MsgBoxHeaderFEHLER, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    break;

                case ConfigReadState.WaitForConfigReading:
                    // ReadConfigFromDevice only starts the download, and TransferStatusTimer
                    // completes it. Stopping here keeps a second download from starting on the
                    // next tick.
                    ReadConfigFromDevice();
                    ConfigReadTimer.Stop();
                    break;
            }
        }


        // Timer beim Start
        DispatcherTimer StartTimer;

        /// <summary>
        /// Stopping first makes this a one-shot handler. It begins the config-version check, builds
        /// the diagram links, starts jumper polling and connection checks, and registers the
        /// serial-number check. That check unsubscribes itself after one call.
        /// </summary>
        void StartTimer_Tick(object sender, EventArgs e)
        {
            StartTimer.Stop();

            // zykl. Ablesen der Config-Version starten
            ConfigReadState = ConfigReadState.WaitForConfigVersion;
            ConfigReadTimer.Start();
            
            // Diagramm-Links einblenden
            Update_DiagrammLinks();
            
            JumperReadTimer.Start();
            CommandManager.InvalidateRequerySuggested();

            SCP_ConnectTimer.Start();
            GR.Scp.OnCheckAfterConnection += new Scp_CheckSerNrAfterConnectionEventhandler(Scp_OnCheckAfterConnection);
        }

        /// <summary>
        /// For devices of class EPX only, copies /home/setup/Ident.xml to a temporary file. It
        /// returns true only when the first "&lt;SerNum" line with a Wert attribute that parses as
        /// uint equals the info control's serial number, for example Wert="123456" against SerienNr
        /// 123456. Other device classes, a non-null result from Get, or no matching line all give
        /// false.
        /// </summary>
        bool Scp_OnCheckAfterConnection()
        {
            try
            {
                if (FTools.GetGeräteKlasseFromTypNr(GR.TypNr) == Geräteklasse.EPX)
                {

                    string Ident_Local = Path.GetTempFileName();
                    if (GR.Scp.Get("/home/setup/Ident.xml", Ident_Local) == null)
                    {
                        var lines = File.ReadAllLines(Ident_Local).ToList();
                        File.Delete(Ident_Local);

                        foreach (var L in lines)
                        {
                            uint result;
                            if (L.Trim().StartsWith("<SerNum") &&
                                uint.TryParse(swtools.GetEintrag(L, 0, "Wert=\"", "\"", false), out result))
                            {
                                return GIC.SerienNr == result;
                            }
                        }
                    }
                    return false;
                }
                return false;
            }
            finally
            {
                // The finally block unsubscribes even when reading or parsing throws, so one
                // subscription handles exactly one check.
                GR.Scp.OnCheckAfterConnection -= Scp_OnCheckAfterConnection;
            }

        } 

        /// <summary>
        /// Only controls listed in MCs, meaning those in separate windows, that implement
        /// IUpdateableMonitorControl receive the current Config. It is called after a write to or a
        /// read from the device finishes.
        /// </summary>
        public void UpdateMonitorControls()
        {
            foreach (UserControl UC in MCs)
            {
                if (UC is IUpdateableMonitorControl)
                    (UC as IUpdateableMonitorControl).UpdateMonitorControl(Config);
            }
        }

        /// <summary>
        /// Fills tbVersion with five version parts through the resource format, or clears it when
        /// no version info came back. The status is returned unchanged for the caller to judge.
        /// </summary>
        private AuftragsStatus GetAndShowEMPQVersion(out EMPQVersionsinfo EMPQVersion)
        {
            AuftragsStatus Stat = RW.CheckReadEMPQVersionsInfo(out EMPQVersion);
            if (EMPQVersion != null)
                tbVersion.Text = string.Format(EMPQ_MainControlRes.VersionsInfo,
                                               EMPQVersion.Hauptprozessor_Version,
                                               EMPQVersion.DSP_Version,
                                               EMPQVersion.Linux_Version,
                                               EMPQVersion.Hardwareversion_Prozessorplatte,
                                               EMPQVersion.Hardwareversion_Netzteilplatte);
            else
                tbVersion.Text = string.Empty;

            return Stat;
        }

        #region GetDeviceInfo
        public void UpdateGerätInfo()
        {
            GIC.UpdateGerätInfo();
        }
        #endregion

        #region Membervariables
        private SWCOM.SWCOM_Base SWC;
        private ConfigSource Config_Source;
        private nsGeraeteInfoControl.GeräteInfoControl GIC;
        private List<MPSOURCE> MPSources;
        private EMPQ_SETTINGS Config;
        private EMPQ_ReadWrite RW;
        private Jumpers Jumpers; 
        #endregion

        #region Properties

        #region GR
        public SWCOM.Gerät_PNET GR { get; set; }
        #endregion

        #region ParameterGeändert
        /// <summary>
        /// Save = true, wird null gesetzt 
        /// </summary>
        public bool ParameterGeändert
        {
            get;
            set;
        } 
        #endregion

        #region UpdateIsRunning
        /// <summary>
        /// True while cbFirmwareUpdaten_Executed runs. It disables the FirmwareUpdaten command
        /// through its CanExecute.
        /// </summary>
        private bool UpdateIsRunning { get; set; }

        #endregion

        #region AktiveKonfigurationsSeiteVorhanden
        /// <summary>
        /// Looks only at the first child of GR_Main. The result is true only when that child is a
        /// configuration page that reports itself active. A monitor or any other element gives
        /// false.
        /// </summary>
        public bool ConfigControlActive
        {
            get
            {
                UIElement E;
                E = GR_Main.Children[0];
                return E is IPartialConfigControl ? (E as IPartialConfigControl).IsConfigControlActive : false ; 
            }
        }
        #endregion

        #endregion

        #region Methoden

        List<UserControl> MCs;

        #region ShowMonitorControl
        /// <summary>
        /// With Ctrl held, the monitor opens in its own WinAnzeige window, and the window and
        /// hyperlink point to each other through their Tag values. W_WinClosing uses that link to
        /// undo the pairing, and a repeated Ctrl-click only focuses or restores the existing
        /// window. Without Ctrl, the monitor is shown inside GR_Main unless the link already owns a
        /// window, which is then focused instead. Callers pass a null monitor when the link owns a
        /// window, and both window branches leave the monitor untouched.
        /// </summary>
        private void ShowMonitorControl(IMonitorControl MonitorControl, Hyperlink HL, string Title, double Width, double Height)
        {
            WinAnzeige W = HL.Tag as WinAnzeige;
            if (((Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) > 0) || ((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) > 0))
            {
                if (W == null)
                {
                    W = new WinAnzeige(this, Title, Width, Height);
                    MonitorControl.ShowControl(W.GR_Main);
                    // The window takes the current size of the embedded display area. This is set
                    // after construction.
                    W.Width = GR_Main.ActualWidth;
                    W.Height = GR_Main.ActualHeight;
                    W.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    W.Owner = Application.Current.MainWindow;
                    W.Show();
                    W.Tag = HL;
                    HL.Tag = W;
                    W.WinClosing += W_WinClosing;

                    // The Contains check keeps each monitor in MCs once, so UpdateMonitorControls
                    // updates it a single time.
                    if(!MCs.Contains(MonitorControl as UserControl))
                        MCs.Add(MonitorControl as UserControl);
                }
                else
                {
                    W.Focus();
                    if (W.WindowState == WindowState.Minimized)
                        W.WindowState = WindowState.Normal;
                }
            }
            else
            {
                if (!(HL.Tag is WinAnzeige))
                {
                    MonitorControl.ShowControl(GR_Main);
                    HL.Tag = MonitorControl;
                }
                else if (W != null)
                {
                    W.Focus();
                    if (W.WindowState == WindowState.Minimized)
                        W.WindowState = WindowState.Normal;
                }
            }
        }

        /// <summary>
        /// Same flow as the overload above, except that ShowControl receives Config. In the
        /// embedded case this overload leaves HL.Tag unchanged.
        /// </summary>
        private void ShowMonitorControl(IMonitorControl_WithConfig MonitorControl, Hyperlink HL, string Title, double Width, double Height)
        {
            WinAnzeige W = HL.Tag as WinAnzeige;
            if (((Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) > 0) || ((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) > 0))
            {
                if (W == null)
                {
                    W = new WinAnzeige(this, Title, Width, Height);
                    MonitorControl.ShowControl(W.GR_Main,Config);
                    W.Width = GR_Main.ActualWidth;
                    W.Height = GR_Main.ActualHeight;
                    W.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    W.Owner = Application.Current.MainWindow;
                    W.Show();
                    W.Tag = HL;
                    HL.Tag = W;
                    W.WinClosing += W_WinClosing;


                    if (!MCs.Contains(MonitorControl as UserControl))
                        MCs.Add(MonitorControl as UserControl);
                }
                else
                {
                    W.Focus();
                    if (W.WindowState == WindowState.Minimized)
                        W.WindowState = WindowState.Normal;
                }


            }
            else
            {
                if (!(HL.Tag is WinAnzeige))
                {
                    MonitorControl.ShowControl(GR_Main, Config);
                }
                else if (W != null)
                {
                    W.Focus();
                    if (W.WindowState == WindowState.Minimized)
                        W.WindowState = WindowState.Normal;
                }
            }
        
        
        }
        

        #endregion

        #region PartialConfigControl_Closed
        /// <summary>
        /// Ereignishandler wenn die Seite wieder geschlossen wurde
        /// setzt ggf. auch ParameterGeändert
        /// </summary>
        /// <param name="sender">IPartialConfigControl</param>
        void PartialConfigControl_Closed(object sender)
        {
            if ((sender as IPartialConfigControl).ParameterGeändert)
            {
                ParameterGeändert = true;
                if (sender is ConfigMessung)
                {
                    Update_DiagrammLinks();
                }
            }
            (sender as IPartialConfigControl).UserControlClosed -= PartialConfigControl_Closed;
        } 
        #endregion

        #region RoutedCommand (that do not open a wizard page) - CanExec, Exec

        #region cbHome
        private void cbHome_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            
        }

        private void cbHome_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion

        #region cbKonfigurationSpeichern
        private void cbKonfigurationSpeichern_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AufServerSpeichern();
        }

        /// <summary>
        /// Saves Config to the server under the coupler's data-source ID and the device ID. Success
        /// clears ParameterGeändert and returns true. Failure shows an error status and a message
        /// box and returns false. The load-from-file command relies on this result to decide
        /// whether to go on.
        /// </summary>
        private bool AufServerSpeichern()
        {
            ShowStatus(EMPQ_MainControlRes.StatMsgKonfigurationWirdGespeichert, AnzeigeMode.INFO, ShowStatusInParentStatusbar);
            var ex = SWC.SaveConfig(GR.BK.DS.ID, GR.ID, typeof(EMPQ_SETTINGS), Config);

            if (ex == null)
            {
                ShowStatus(EMPQ_MainControlRes.StatMsgKonfigurationErfolgreichGespeichert, AnzeigeMode.OK, ShowStatusInParentStatusbar);

                ParameterGeändert = false;

                return true;
            }
            else
            {
                ShowStatus(EMPQ_MainControlRes.StatMsgFehlerBeimSpeichernDerKonfiguration, AnzeigeMode.ERROR, ShowStatusInParentStatusbar);
                MessageBox.Show(string.Format(EMPQ_MainControlRes.MsgBoxTxtFehlerBeimSpeichernDerKonfiguration, swtools.GetCompleteExceptionMessage(ex)),
                                EMPQ_MainControlRes.MsgBoxHeaderFEHLER, MessageBoxButton.OK, MessageBoxImage.Error);

                return false;
            }
        }

        private void cbKonfigurationSpeichern_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion

        #region cbKonfigurationSpeichernUnter
        /// <summary>
        /// Builds the proposal for the save dialog from the sanitized device name when one is set,
        /// otherwise from "EM-PQ" and the serial number. The timestamp uses a 24-hour clock with
        /// hyphens in place of colons, which Windows file names cannot contain.
        /// </summary>
        string GetDefaultfilename()
        {
            if (GR.Name != String.Empty)
            {
                return String.Format(EMPQ_MainControlRes.DefaultConfigFilename_OhneSN,
                                        swtools.MakeValidFilename(GR.Name, '_'),
                                        DateTime.Now.ToString("yyyy-MM-dd HH-mm"));
            }
            else
            {
                return String.Format(EMPQ_MainControlRes.DefaultConfigFilename,
                                        "EM-PQ",
                                        GR.SerienNr,
                                        DateTime.Now.ToString("yyyy-MM-dd HH-mm"));
            }
        }

        /// <summary>
        /// Creates the default folder if it is missing, then writes Config to the chosen XML file.
        /// ParameterGeändert is not touched, because it only tracks the server copy.
        /// </summary>
        private void cbKonfigurationSpeichernUnter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SaveFileDialog SFD = new SaveFileDialog();

            string defaultdir = swtools.DataDir + Properties.Settings.Default.SW_Name;
            System.IO.Directory.CreateDirectory(defaultdir);
            SFD.InitialDirectory = defaultdir;

            SFD.DefaultExt = ".XML";

            SFD.FileName = GetDefaultfilename();

            SFD.Filter = EMPQ_MainControlRes.EMPQ_DefaultFilterBez;

            if (SFD.ShowDialog().GetValueOrDefault())
            {
                ShowStatus(EMPQ_MainControlRes.StatMsgKonfigurationWirdGespeichert, AnzeigeMode.INFO, ShowStatusInParentStatusbar);
                var err = GeräteKonfiguration.Konfiguration.SaveToFile(SFD.FileName, Config);

                if (err == null)
                {
                    ShowStatus(EMPQ_MainControlRes.StatMsgKonfigurationErfolgreichGespeichert, AnzeigeMode.OK,ShowStatusInParentStatusbar);
                }
                else
                {
                    ShowStatus(EMPQ_MainControlRes.StatMsgFehlerBeimSpeichernDerKonfiguration, AnzeigeMode.ERROR,ShowStatusInParentStatusbar);
                    MessageBox.Show(string.Format(EMPQ_MainControlRes.MsgBoxTxtFehlerBeimSpeichernDerKonfiguration, err.Message),
                                    EMPQ_MainControlRes.MsgBoxHeaderFEHLER, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void cbKonfigurationSpeichernUnter_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion

        #region cbKonfigurationLadenVon
        /// <summary>
        /// With unsaved changes, Yes saves to the server first and stops if that fails, No goes on
        /// without saving, and Cancel stops. A loaded file with an undefined device class is set to
        /// EPX. It is then completed against measurement sources fetched fresh for this device type
        /// and language.
        /// </summary>
        private void cbKonfigurationLadenVon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ParameterGeändert)
            {
                var result =
                MessageBox.Show(
                        EMPQ_MainControlRes.MsgBoxWarnungGeänderteKonfigurationVorLaden,
                        EMPQ_MainControlRes.MsgBoxHeaderBestätigen,
                        MessageBoxButton.YesNoCancel,
                        MessageBoxImage.Question,
                        MessageBoxResult.Cancel);

                if (result == MessageBoxResult.Cancel)
                    return;
                else if (result == MessageBoxResult.Yes)
                {
                    if (!AufServerSpeichern())
                        return;
                }
            }

            OpenFileDialog OFD = new OpenFileDialog();

            string defaultdir = swtools.DataDir + Properties.Settings.Default.SW_Name;
            System.IO.Directory.CreateDirectory(defaultdir);
            OFD.InitialDirectory = defaultdir;

            OFD.DefaultExt = ".XML";

            OFD.Filter = EMPQ_MainControlRes.EMPQ_DefaultFilterBez;

            if (OFD.ShowDialog().GetValueOrDefault())
            {
                ShowStatus(EMPQ_MainControlRes.StatMsgLetzteKonfigurationwirdGeladen, AnzeigeMode.INFO, ShowStatusInParentStatusbar);
                object O;
                var err = GeräteKonfiguration.Konfiguration.LoadFromFile(OFD.FileName, typeof(EMPQ_SETTINGS), out O);
                if (err == null)
                {
                    Config = O as EMPQ_SETTINGS;
                    if (Config.Config_DeviceClass == Geräteklasse.UNDEFINED)
                        Config.Config_DeviceClass = Geräteklasse.EPX;

                    List<MPSOURCE> ML;
                    SWC.GetMPSources(GR.TypNr, swtools.LangTwoLetter, out ML);
                    Config.CheckAndCompleteConfig(ML);

                    Update_DiagrammLinks();
                    ShowStatus(EMPQ_MainControlRes.StatMsgKonfigurationErfolgreichGeladen,AnzeigeMode.OK, ShowStatusInParentStatusbar);
                }
                else
                {
                    ShowStatus(EMPQ_MainControlRes.StatMsgFehlerBeimLadenDerKonfiguration, AnzeigeMode.ERROR,ShowStatusInParentStatusbar);
                    MessageBox.Show(string.Format(EMPQ_MainControlRes.MsgBoxTxtFehlerBeimLadenDerKonfiguration, err.Message),
                                    EMPQ_MainControlRes.MsgBoxHeaderFEHLER, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void cbKonfigurationLadenVon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion

        #region cbKonfigurationNeu
        /// <summary>
        /// Copies the TCP settings before the prompt, so the network settings of the current Config
        /// outlive the reset. The culture's default file is loaded, with a freshly built
        /// EMPQ_SETTINGS as fallback when the file is missing or fails to load. The addressing is
        /// then patched from the live connection.
        /// </summary>
        private void cbKonfigurationNeu_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var TCPSettings = new TCP_SETTINGS(Config.TCP_Settings);

            var result =
                MessageBox.Show(
                        EMPQ_MainControlRes.MsgBoxKonfigurationNeu,
                        EMPQ_MainControlRes.MsgBoxHeaderBestätigen,
                        MessageBoxButton.OKCancel,
                        MessageBoxImage.Question,
                        MessageBoxResult.Cancel);

            if (result == MessageBoxResult.Cancel)
                return;
     
     
            // The first two letters of the culture name, so "de-DE" gives "de".
            string LangTwoLetter = CultureInfo.CurrentCulture.Name.Substring(0, 2);
            string DefaultConfigFile = System.IO.Path.Combine(swtools.GetExecutingAssemblyPath(),
                                                            String.Format(DefaultConfigfile,LangTwoLetter));
    
            if (File.Exists(DefaultConfigFile))
            {
                object O;
                var err = GeräteKonfiguration.Konfiguration.LoadFromFile(DefaultConfigFile, typeof(EMPQ_SETTINGS), out O);
                if (err == null)
                {
                    Config = O as EMPQ_SETTINGS;
                    List<MPSOURCE> ML;
                    SWC.GetMPSources(GR.TypNr, swtools.LangTwoLetter, out ML);
                    Config.CheckAndCompleteConfig(ML);
                    ShowStatus(EMPQ_MainControlRes.StatMsgDefaultKonfigurationErfolgreichGeladen,AnzeigeMode.OK,ShowStatusInParentStatusbar);
                }
                else
                {
                    ShowStatus(EMPQ_MainControlRes.StatMsgFehlerBeimLadenDerDefaultKonfiguration, AnzeigeMode.ERROR,ShowStatusInParentStatusbar);
                    Config = new EMPQ_SETTINGS(true, MPSources);
                }
            }
            else
            {
                
                ShowStatus(EMPQ_MainControlRes.StatMsgDefaultKonfigurationNichtGefunden, AnzeigeMode.ERROR,ShowStatusInParentStatusbar);
                Config = new EMPQ_SETTINGS(true, MPSources);
                
            }


            GARNENOConnectionType Typ;
            ComParam Params;

            /////// ggf IP-Adressen korrigieren
            
            ConnectionTools.GetConnectionParamsFromOpenParamStr(GR.BK.VerbindungsStr, out Typ, out Params);


                // Puts back the saved TCP settings. For a BK_MOXA coupler, the IP address from the
                // connection string replaces the stored one when they differ.
                Config.TCP_Settings = TCPSettings;
                if ((GR.BK.Typ == BuskopplerTyp.BK_MOXA) && (Params.IPAdr != Config.TCP_Settings.IPAddr))
                {
                    Config.TCP_Settings.IPAddr = Params.IPAdr;
                }
                else if (GR.BK.Typ == BuskopplerTyp.RS485_PNET || GR.BK.Typ == BuskopplerTyp.USB_RS485 ||  GR.BK.Typ == BuskopplerTyp.USB_RS485_Non_Isolated)
                {
                    // For RS485 couplers the device's bus address goes into RS485_Settings when it
                    // is an RS485_PNET, and also into RS485_Pnet_Settings.
                    if (Config.RS485_Settings is RS485_PNET)
                    {
                        (Config.RS485_Settings as RS485_PNET).BusAddr = GR.BusAdr;
                        Config.RS485_Pnet_Settings.BusAddr = GR.BusAdr;
                    }
                }

                

            Update_DiagrammLinks();
            ShowStatus(EMPQ_MainControlRes.StatMsgKonfigurationNeu,AnzeigeMode.OK,ShowStatusInParentStatusbar);
        }

        private void cbKonfigurationNeu_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion

        #region cbBackupWiederherstellen
        /// <summary>
        /// Comparer für die Config-Backups (auf dem Gerät)
        /// </summary>
        /// <param name="C1">Configeintrag 1</param>
        /// <param name="C2">Configeintrag 2</param>
        /// <returns>Der Vergleich von C1.Version mit C2.Version (Absteigend sortiert)</returns>
        static int ConfigVersionComparer(ConfigFilesEntry C1, ConfigFilesEntry C2)
        {
            // A version of 0 counts as 9999, and the difference C2 − C1 sorts in descending order.
            // For versions 3, 0 and 7 the keys are 3, 9999 and 7, so the order becomes 0, 7, 3,
            // and entry 0 ends up first as the preselected choice.
            int Version1, Version2;

            if (C1.Version == 0)
                Version1 = 9999;
            else
                Version1 = (int)C1.Version;
            
            if (C2.Version == 0)
                Version2 = 9999;
            else
                Version2 = (int)C2.Version;

            return Version2 - Version1;
                                   
        }

        /// <summary>
        /// Gets the server's backup list and stops with an info box when the request fails or the
        /// list is empty. The list is sorted with ConfigVersionComparer, and FL[0] is offered as
        /// the default. The chosen entry's version selects which backup LoadConfig returns.
        /// </summary>
        private void cbBackupWiederherstellen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            List<ConfigFilesEntry> FL;
            Exception ex = SWC.GetConfigBackupList(GR.BK.DS.ID, GR.ID, out FL);
            
            if (ex != null)
            {
                MessageBox.Show(String.Format(EMPQ_MainControlRes.MsgBoxTxtKeinBackupVorhanden, ex.Message),
                                EMPQ_MainControlRes.MsgBoxHeaderInfo, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            else if (FL.Count == 0)
            {
                MessageBox.Show(String.Format(EMPQ_MainControlRes.MsgBoxTxtKeinBackupVorhanden, string.Empty),
                                EMPQ_MainControlRes.MsgBoxHeaderInfo, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            if (ex == null)
            {
                ListAuswahl LA = new ListAuswahl(EMPQ_MainControlRes.TxtHeaderBackudateiAuswählen, EMPQ_MainControlRes.TxtLabelBackupdateiAuswählen,String.Empty);

                FL.Sort(ConfigVersionComparer);

                object Selected;
                if (LA.ShowModal(FL, FL[0], out Selected))
                {
                    ConfigFilesEntry CFE = Selected as ConfigFilesEntry;

                    ShowStatus(EMPQ_MainControlRes.StatMsgBackupWirdGeladen,AnzeigeMode.INFO,ShowStatusInParentStatusbar);
                    DRAMENO_BASE S;
                    // A loaded backup replaces Config, is completed against this.MPSources and
                    // refreshes the diagram links.
                    ex = SWC.LoadConfig(GR.BK.DS.ID, GR.ID, CFE.Version, typeof(EMPQ_SETTINGS), out S);
                    if (ex == null)
                    {
                        Config = S as EMPQ_SETTINGS;
                        Config.CheckAndCompleteConfig(this.MPSources);
                        Update_DiagrammLinks();
                        ShowStatus(EMPQ_MainControlRes.StatMsgBackupErfolgreichGeladen, AnzeigeMode.OK, ShowStatusInParentStatusbar);
                    }
                    else
                    {
                        ShowStatus(EMPQ_MainControlRes.StatMsgFehlerBeimLadenDesBackups, AnzeigeMode.ERROR, ShowStatusInParentStatusbar);
                        MessageBox.Show(string.Format(EMPQ_MainControlRes.MsgBoxTxtFehlerBeimLadenDesBackups, ex.Message),
                                        EMPQ_MainControlRes.MsgBoxHeaderFEHLER, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            else
            {
                ShowStatus(EMPQ_MainControlRes.StatMsgFehlerBeimLadenDerKonfiguration, AnzeigeMode.ERROR,ShowStatusInParentStatusbar);
                MessageBox.Show(string.Format(EMPQ_MainControlRes.MsgBoxTxtFehlerBeimLadenDesBackups, ex.Message),
                                EMPQ_MainControlRes.MsgBoxHeaderFEHLER, MessageBoxButton.OK, MessageBoxImage.Error);

            }



        }

        private void cbBackupWiederherstellen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion


        /// <summary>
        /// Reconciles the address in Config with the live connection first. Yes takes the
        /// connection's value, No keeps Config's, and Cancel aborts. It then copies the device
        /// name, checks the password and reads the device's config version synchronously. The
        /// upload is stamped with that version plus one and the current time, and
        /// TransferStatusTimer tracks it.
        /// </summary>
        private void cbKonfigurationInGerätSchreiben_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GARNENOConnectionType Typ;
            ComParam Params;

            ConnectionTools.GetConnectionParamsFromOpenParamStr(GR.BK.VerbindungsStr, out Typ, out Params);

            // Busadresse holen, bevor Prüfung passiert ...
            byte BusAdr = 0;
            if (Config.RS485_Settings is RS485_PNET)
                BusAdr = (Config.RS485_Settings as RS485_PNET).BusAddr;

            uint konf_version;


            if ((GR.BK.DS.TypNr == 20) || (GR.BK.DS.TypNr == 21))         // USB-Nonisoliert, USB-Isoliert
            {
                var IPAdr_BK = ConnectionTools.Get_IPAdr_From_EMIS_BK_ConnectionStr(GR.BK.EMIS_BK_ConnectionStr);
                var BK_Type = ConnectionTools.Get_BKTypNr_From_EMIS_BK_ConnectionStr(GR.BK.EMIS_BK_ConnectionStr);

                // The IP check for these couplers applies only when the device's type number
                // matches the coupler type read from its connection string.
                if ((IPAdr_BK != Config.TCP_Settings.IPAddr) && (GR.TypNr == BK_Type))
                {
                    switch (MessageBox.Show(string.Format(EMPQ_MainControlRes.MsgBoxIPAdrDiff,
                                                          Config.TCP_Settings.IPAddr, 
                                                          IPAdr_BK),
                                            EMPQ_MainControlRes.MsgBoxHeaderWarning, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel))
                    {
                        case MessageBoxResult.Yes:
                            Config.TCP_Settings.IPAddr = IPAdr_BK;
                            break;
                        case MessageBoxResult.No:
                            break;
                        case MessageBoxResult.Cancel:
                            return;
                    }
                }
            }
            else if ((GR.BK.Typ == BuskopplerTyp.BK_EMPQ800) 
                &&(Params.IPAdr != Config.TCP_Settings.IPAddr)
                && (!Config.TCP_Settings.DHCP && !Jumpers.DHCP_active))         

            {
                // For BK_EMPQ800 this prompt appears only when the addresses differ and DHCP is
                // neither set in Config nor reported active by the jumpers.
                switch (MessageBox.Show(string.Format(EMPQ_MainControlRes.MsgBoxIPAdrDiff,
                                                      Config.TCP_Settings.IPAddr, 
                                                      Params.IPAdr),
                                        EMPQ_MainControlRes.MsgBoxHeaderWarning, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel))
                {
                    case MessageBoxResult.Yes:
                        Config.TCP_Settings.IPAddr = Params.IPAdr;
                        break;
                    case MessageBoxResult.No:
                        break;
                    case MessageBoxResult.Cancel:
                        return;
                }
            }
            else if ((GR.BK.Typ == BuskopplerTyp.RS485_PNET) || (GR.BK.Typ == BuskopplerTyp.USB_RS485) || (GR.BK.Typ == BuskopplerTyp.USB_RS485_Non_Isolated))
            {
                if (GR.BusAdr != BusAdr)
                {
                    switch (MessageBox.Show(string.Format(EMPQ_MainControlRes.MsgBoxBusAdrDiff,BusAdr,GR.BusAdr),
                                            EMPQ_MainControlRes.MsgBoxHeaderWarning, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel))
                    {
                        case MessageBoxResult.Yes:
                            if (Config.RS485_Settings is RS485_PNET)
                                (Config.RS485_Settings as RS485_PNET).BusAddr = GR.BusAdr;
                            break;
                        case MessageBoxResult.No:
                            break;
                        case MessageBoxResult.Cancel:
                            return;
                    }
                }
            }


            // The name shown in the device-info control is written into the configuration before
            // transfer.
            Config.BasicSettings.Name = GIC.Gerätename;

            if (!GARNENO_Passwort.PasswordCheck.CheckPasswort(EMPQ_MainControlRes.PasswortBoxTitleWriteInDevice, string.Empty, SWC, GR, false, 370,375))
                return;

            AuftragsStatus Stat;
            // Any status at or above Finished counts as success. Anything else shows the status
            // and aborts before the upload starts.
            if ((Stat = RW.ReadConfigVersion(out konf_version)) >= SWCOM.AuftragsStatus.Finished)
            {
                ConfigVersion_Gerät = konf_version;
            }
            else
            {
                MessageBox.Show(string.Format(EMPQ_MainControlRes.MsgFehlerBeimLesenDerConfigVersion,Stat),
                                    EMPQ_MainControlRes.MsgBoxHeaderFEHLER, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            TransferCanceled = false;

            // If the device reports version 12, the uploaded configuration carries 13. The date is
            // the current UTC time converted by TimeToTime1980.
            Config.Config_Version = ConfigVersion_Gerät+1;
            Config.Config_Date = swtools.TimeToTime1980(DateTime.Now.ToUniversalTime());

            // Only a Busy result counts as a started upload. Every other status, Finished
            // included, shows the write-error box, and TransferStatusTimer is not started.
            if ((Stat = SWC.FTP_StartWriteConfig(GR.BK.ID,GR.ID, Config, out UploadHandle)) == AuftragsStatus.Busy)
            {
                TransferStatusTimer.Start();
            }
            else
            {
                MessageBox.Show(string.Format(EMPQ_MainControlRes.MsgFehlerBeimSchreiben,Stat),
                                    EMPQ_MainControlRes.MsgBoxHeaderFEHLER, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void cbKonfigurationInGerätSchreiben_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #region cbKonfigurationAusGerätLesen
        private void cbKonfigurationAusGerätLesen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ReadConfigFromDevice();
        }

        private void cbKonfigurationAusGerätLesen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion

        #region cbMWSAusdGerätLesen
        /// <summary>
        /// Resets the cancel flag, because EMPQ_Main_IsVisibleChanged may have set it earlier. Busy
        /// shows zero progress and starts MWSReadTimer, a negative status shows an error, and any
        /// other status does nothing.
        /// </summary>
        private void cbMWSAusGerätLesen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CancelMWSLoading = false;
            
            AuftragsStatus Stat = SWC.EMPQ2300_StartRead_CompleteMWS(GR.BK.ID, GR.ID, out MWSReadHandle);
            if (Stat == AuftragsStatus.Busy)
            {
                ShowStatus(String.Format(EMPQ_MainControlRes.StatReadMWSProgressReadMWSInfo, 0), AnzeigeMode.INFO, false);
                MWSReadTimer.Start();
                MWSReadInProgress = true;
            }
            else if (Stat < 0)
            {
                ShowStatus(String.Format(EMPQ_MainControlRes.StatReadMWSProgressReadMWSInfoError, Stat), AnzeigeMode.ERROR, false);
            }
        }

        /// <summary>
        /// Without a device the handler returns early, so CanExecute keeps its default of false.
        /// Otherwise the command needs a live SCP connection and no read already running.
        /// </summary>
        private void cbMWSAusGerätLesen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (GR == null)
                return;

            e.CanExecute = GR.Scp.IsConnected && !MWSReadInProgress;
        }
        #endregion

        private void cbSchnittstellenEinrichten_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The argument array is matched by Activator.CreateInstance against the page
            // constructor, but only the first time. Later clicks on the same link reuse the page
            // cached in its Tag.
            GetPartialConfigControlAndShow(typeof(ConfigInterfaces), e.OriginalSource, new object[] { GR,Jumpers });
        }

        private void cbSchnittstellenEinrichten_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void cbEmailSMSEinrichten_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The info control's version is copied into the device object before the page is
            // created, so the page sees the current version.
            GR.Version = GIC.Version;
            GetPartialConfigControlAndShow(typeof(ConfigEmailSms), e.OriginalSource, new object[] { GR });
        }

        private void cbEmailSMSEinrichten_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }


        private void cbAnalogausgängeKonfigurieren_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GetPartialConfigControlAndShow(typeof(ConfigAnalog), e.OriginalSource, new object[] { GR, SWC, MPSources });
        }

        private void cbAnalogausgängeKonfigurieren_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        
        private void cbEreignisquellenKonfigurieren_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GetPartialConfigControlAndShow(typeof(ConfigEreignisquellen), e.OriginalSource, new object[] { GR });
        }

        private void cbEreignisquellenKonfigurieren_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }


        private void cbTrendberechnungExtremwerterfassungKonfigurieren_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void cbTrendberechnungExtremwerterfassungKonfigurieren_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
        }

        private void cbAllgemeineEinstellungenKonfigurieren_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GetPartialConfigControlAndShow(typeof(ConfigAllgemeineEinstellungen), e.OriginalSource, new object[] { GR,SWC });
        }

        private void cbAllgemeineEinstellungenKonfigurieren_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void cbEinAusgängeKonfigurieren_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // This page is the only one that gets Config through its constructor arguments.
            // ShowControl then passes Config to every page as well.
            GetPartialConfigControlAndShow(typeof(ConfigS0_IOs), e.OriginalSource, new object[] { GR,Config,SWC });
        }

        private void cbEinAusgängeKonfigurieren_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void cbEreignisManagementKonfigurieren_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void cbEreignisManagementKonfigurieren_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GR.Version = GIC.Version;
            GetPartialConfigControlAndShow(typeof(ConfigEreignisse), e.OriginalSource, new object[] { GR,SWC,MPSources });
        }

        private void cbDatenaufzeichnungKonfigurieren_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GR.Version = GIC.Version;
            GetPartialConfigControlAndShow(typeof(ConfigMessung), e.OriginalSource, new object[] { GR, SWC });
        }

        private void cbDatenaufzeichnungKonfigurieren_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }


        private void cbAktuelleMesswerteAnzeigen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A new monitor is built only when the link has no window of its own. Otherwise null
            // is passed on and ShowMonitorControl just focuses that window. Each click shown
            // inline creates a new instance.
            Hyperlink H = e.OriginalSource as Hyperlink;
            Monitor.AktuelleMesswerte_Monitor AM = null ;
            if(!(H.Tag is WinAnzeige))
                AM = new Monitor.AktuelleMesswerte_Monitor(GR, SWC);
            
            ShowMonitorControl(AM, H, string.Format(EMPQ_MainControlRes.TitleAktuelleMesswerte, GR.Name), 800, 600);
        }

        private void cbAktuelleMesswerteAnzeigen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void cbHarmonischeAnzeigen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GR.Version = GIC.Version;
            Hyperlink H = e.OriginalSource as Hyperlink;
            Monitor.Harmonics_Monitor HM = null;
            if (!(H.Tag is WinAnzeige))
                HM = new Monitor.Harmonics_Monitor(GR, SWC);

            ShowMonitorControl(HM, H, string.Format(EMPQ_MainControlRes.TitleHarmonische, GR.Name), 800, 600);
        }

        private void cbHarmonischeAnzeigen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void cbKurvenformAnzeigen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Hyperlink H = e.OriginalSource as Hyperlink;
            Monitor.Kurvenform_Monitor KM = null;
            if (!(H.Tag is WinAnzeige))
                KM = new Monitor.Kurvenform_Monitor(GR, SWC, false);

            ShowMonitorControl(KM, H, string.Format(EMPQ_MainControlRes.TitleKurvenformMonitor, GR.Name), 800, 600);
        }

        private void cbKurvenformAnzeigen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void cbAktuelleSchaltzuständeDerAlarmeAnzeigen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Hyperlink H = e.OriginalSource as Hyperlink;
            Monitor.Alarm_Monitor AM = null ;
            if (!(H.Tag is WinAnzeige))
                AM = new Monitor.Alarm_Monitor(Config, GR, SWC, MPSources);
            ShowMonitorControl(AM, H, string.Format(EMPQ_MainControlRes.TitleAlarme, GR.Name), 800, 600);
        }

        private void cbAktuelleSchaltzuständeDerAlarmeAnzeigen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void cbDiagrammAnzeigen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Hyperlink H = e.OriginalSource as Hyperlink;
            Monitor.Messwert_Historie MH = null;
            // M is the MWS set as CommandParameter in AddDiagramm. Its ID selects the history, and
            // its ToString gives the window title.
            MWS M = e.Parameter as MWS;
            if (!(H.Tag is WinAnzeige))
                MH = new Monitor.Messwert_Historie(GR, SWC, M.ID, MPSources);

            ShowMonitorControl(MH, H, M.ToString(), 800, 600);
        }

        private void cbDiagrammAnzeigen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }


        private void cbEreignisprotokollAnzeigen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Hyperlink H = e.OriginalSource as Hyperlink;

            // The EA field always holds the most recently created event display. Its attachment
            // and close handlers are attached only when it is created.
            if (!(H.Tag is WinAnzeige))
            {   
                EA = new EreignisAnzeige.EreignisAnzeigeControl(SWC, GR);
                EA.AttachmentOpened += EA_AttachmentOpened;
                EA.UserControlClosed += EA_UserControlClosed;
            }
            ShowMonitorControl(EA, H, string.Format(EMPQ_MainControlRes.TitleAnzeigeEreignisse, GR.Name), 800, 600);
        }

        private void cbEreignisprotokollAnzeigen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Detaches both handlers from the closing display. If a loader exists, it unhooks from the
        /// loader and sets LoadAttachmentCanceled, which FEAH_AttachmentLoading returns to the
        /// loader.
        /// </summary>
        void EA_UserControlClosed(object sender)
        {
            (sender as EreignisAnzeige.EreignisAnzeigeControl).AttachmentOpened -= EA_AttachmentOpened;
            (sender as EreignisAnzeige.EreignisAnzeigeControl).UserControlClosed -= EA_UserControlClosed;
            if (FEAH != null)
            {
                FEAH.AttachmentLoaded -= FEAH_AttachmentLoaded;
                FEAH.AttachmentLoading -= FEAH_AttachmentLoading;
                LoadAttachmentCanceled = true;
            }
        }

        bool LoadAttachmentCanceled;
        GarnenoEventAttachmentHandler FEAH;
        EreignisAnzeige.EreignisAnzeigeControl EA;

        
        /// <summary>
        /// A missing connection only shows an error text, and loading starts anyway. Each call
        /// creates a new loader and clears the cancel flag. The attachment buttons stay disabled
        /// until FEAH_AttachmentLoaded re-enables them. The method always returns true.
        /// </summary>
        bool EA_AttachmentOpened(Garneno_Ereignis Event_With_Attachment)
        {
            if(!SWC.IsConnected(GR.BK.ID))
                EA.ShowStatusText(EMPQ_MainControlRes.EreignisStatLadenFehlerNotConnected, 3000, AnzeigeMode.ERROR);

            FEAH = new GarnenoEventAttachmentHandler(this.SWC, this.GR,this.Config);
            FEAH.AttachmentLoaded += FEAH_AttachmentLoaded;
            FEAH.AttachmentLoading += FEAH_AttachmentLoading;
            LoadAttachmentCanceled = false;
            FEAH.StartLoadAttachment(Event_With_Attachment);
            EA.AttachmentButtonsEnabled = false;
            return true;
        }

        /// <summary>
        /// A status at or above Finished counts as done only once progress exceeds 99.9. Otherwise,
        /// unless it is Cancel or negative, the progress line is shown. The return value hands
        /// LoadAttachmentCanceled back to the loader on every progress report.
        /// </summary>
        bool FEAH_AttachmentLoading(AuftragsStatus Status, string Name, float Progress)
        {
            if(Status >= AuftragsStatus.Finished && Progress>99.9)
                EA.ShowStatusText(String.Format(EMPQ_MainControlRes.EreignisStatLadenFertig, Name), 3000, AnzeigeMode.OK);
            else if(Status == AuftragsStatus.Cancel)
                EA.ShowStatusText(EMPQ_MainControlRes.Short, 3000, AnzeigeMode.INFO);
            else if (Status < 0)
            {
                if (Status == AuftragsStatus.EventUploadFailedBadData)  // fehlerhafte Zip-Datei geuploaded
                    EA.ShowStatusText(String.Format(EMPQ_MainControlRes.EreignisStatLadenFehler2, Name), 3000, AnzeigeMode.ERROR);
                else                                                    // einfacher Fehler
                    EA.ShowStatusText(String.Format(EMPQ_MainControlRes.EreignisStatLadenFehler, Name,Status), 3000, AnzeigeMode.ERROR);
            }
            else
                EA.ShowStatusText(String.Format(EMPQ_MainControlRes.EreignisStatLaden, Name,Progress), 3000, AnzeigeMode.INFO);
            
            return LoadAttachmentCanceled;
        }

        /// <summary>
        /// Unhooks from the loader first, so one load produces one result. On Finished the
        /// attachment is shown with the measurement sources, and errors become message boxes. The
        /// buttons are re-enabled whatever the outcome.
        /// </summary>
        void FEAH_AttachmentLoaded(AuftragsStatus Status, string Name, byte[] Data)
        {
            FEAH.AttachmentLoaded -= FEAH_AttachmentLoaded;
            FEAH.AttachmentLoading -= FEAH_AttachmentLoading;
            
            if (Status == AuftragsStatus.Finished)
            {
                Exception ex;
                
                ex = FEAH.ShowData(MPSources);
                if(ex!=null)
                    MessageBox.Show(String.Format(EMPQ_MainControlRes.MsgFehlerBeimLesenDesAnhangs, ex.Message),
                                EMPQ_MainControlRes.MsgBoxHeaderFEHLER, MessageBoxButton.OK);
            }
            else if (Status < 0)
            {
                if (Status == AuftragsStatus.EventUploadFailedBadData)  // fehlerhafte Zip-Datei geuploaded
                    MessageBox.Show(String.Format(EMPQ_MainControlRes.MsgFehlerBeimLesenDesAnhangs2, Name),
                                    EMPQ_MainControlRes.MsgBoxHeaderFEHLER, MessageBoxButton.OK);
                else                                                    // einfacher Fehler
                    MessageBox.Show(String.Format(EMPQ_MainControlRes.MsgFehlerBeimLesenDesAnhangs, Status),
                                    EMPQ_MainControlRes.MsgBoxHeaderFEHLER, MessageBoxButton.OK);
            }

            EA.AttachmentButtonsEnabled = true;
        }

        private void cbAlarmprotokollAnzeigen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void cbAlarmprotokollAnzeigen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
        }


        private void cbPasswortÄndern_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A status message appears only when the dialog reports success. A cancelled or failed
            // change shows nothing here.
            if(GARNENO_Passwort.ChangePassword.PasswordChange(string.Format(EMPQ_MainControlRes.TitlePasswortÄndernDialog,GR.Name), 
                                                            SWC, 
                                                            GR,
                                                            365,370))
                ShowStatus(string.Format(EMPQ_MainControlRes.StatMsgPasswortErfolgreichGeändert,GR.Name), AnzeigeMode.OK, false);
        }

        private void cbPasswortÄndern_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// If the kernel version is at least 0.0.1, the firmware must be 0.85.0 or newer. Otherwise
        /// it must be older than 0.85.0. For example, kernel 0.0.0 with firmware 0.90.0 gives
        /// false, and the update is refused.
        /// </summary>
        private bool CheckObKernelKompatibelZuFirmware(EMPQVersionsinfo VI, string sFirmwareVersion)
        {
            EMPQVersion fw_version = new EMPQVersion(sFirmwareVersion);

            if (VI.Linux_Version.CompareTo(new EMPQVersion(0, 0, 1)) >= 0)
            {
                return (fw_version.CompareTo(new EMPQVersion(0, 85, 0))) >= 0;
            }
            else
            {
                return (fw_version.CompareTo(new EMPQVersion(0, 85, 0))) < 0;

            }
        }

        /// <summary>
        /// Names without "_WWW" always pass. For a name such as …EMPQ2300_FIRMWARE_V1.2.3_WWW.ZIP,
        /// the text between the two keys, here 1.2.3, must equal the current main-processor version
        /// as a string. The caller passes the name upper-cased to match these keys.
        /// </summary>
        private bool WWW_FirmwareUpdate_Possible(string Filename, EMPQVersionsinfo EV)
        {
            if (!Filename.Contains("_WWW"))
                // Ist nicht WWW
                return true;

            // Ist WWW-File ...

            string Filename_Version = swtools.GetEintrag(Filename, 0, "EMPQ2300_FIRMWARE_V", "_WWW", true);

            return Filename_Version == EV.Hauptprozessor_Version.ToString();


        }

        /// <summary>
        /// Checks the password, then sets UpdateIsRunning so the command disables itself. It reads
        /// version info from the device, lets the user choose a ZIP file, and validates the file's
        /// version against the kernel and WWW rules before opening the update dialog. The finally
        /// block re-enables the info control's online updates, clears the flag and requeries,
        /// including on every early return.
        /// </summary>
        private void cbFirmwareUpdaten_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!GARNENO_Passwort.PasswordCheck.CheckPasswort(string.Format(EMPQ_MainControlRes.PasswortBoxTitleFirmwareupdate,this.GR.Name), string.Empty, SWC, GR, false, 370, 375))
                return;

            UpdateIsRunning = true;
            CommandManager.InvalidateRequerySuggested();

            try
            {

                EMPQVersionsinfo VI;
                // This local RW shadows the field and is built with the current Config.
                EMPQ_ReadWrite RW = new EMPQ_ReadWrite(GR,SWC,Config);
                var Stat = RW.CheckReadEMPQVersionsInfo(out VI);


                    Stopwatch S = Stopwatch.StartNew();
                    bool Cancel = false;

                    // The wait cursor is set and DoEvents called before a loop that sleeps in 100
                    // ms steps on this thread. DoEvents is called again after the arrow cursor is
                    // restored.
                    this.Cursor = Cursors.Wait;
                    WpfApplication.DoEvents(); 

                    while (   
                            ((Stat = RW.CheckReadEMPQVersionsInfo(out VI)) != AuftragsStatus.Finished)
                            && !Cancel
                            )
                    {
                        Thread.Sleep(100);
                        // The loop gives up after 10,000 ms, about 100 polls of 100 ms each, and
                        // the timeout is turned into Error below.
                        Cancel = S.ElapsedMilliseconds > 10000;
                    }

                    this.Cursor = Cursors.Arrow;
                    WpfApplication.DoEvents(); 

                    if (Cancel)
                        Stat = AuftragsStatus.Error;

                    if (Stat != SWCOM.AuftragsStatus.Finished)
                    {
                        MessageBox.Show(EMPQ_MainControlRes.FWU_FehlerReadVersion,
                             EMPQ_MainControlRes.MsgBoxHeaderFEHLER, MessageBoxButton.OK,
                             MessageBoxImage.Error);

                        return;
                    }

                OpenFileDialog OFD = new OpenFileDialog();

                OFD.InitialDirectory = swtools.GetExecutingAssemblyPath();


                OFD.DefaultExt = "ZIP";
                OFD.Title = EMPQ_MainControlRes.FWU_Filedialog_Title;
                OFD.Filter = "EM-PQ-Firmwareupdate|EMPQ2300_*.ZIP";

                if(OFD.ShowDialog().GetValueOrDefault())
                {
                    // The version is the text between "EMPQ2300_FIRMWARE_V" and ".ZIP" in the
                    // upper-cased path. The code treats the returned text "KEY NOT FOUND!" as a
                    // name without that pattern.
                    var DateiVersion = swtools.GetEintrag(OFD.FileName.ToUpper(), 0, "EMPQ2300_FIRMWARE_V", ".ZIP", true);
                    if (DateiVersion == "KEY NOT FOUND!")
                    {
                        MessageBox.Show(string.Format(EMPQ_MainControlRes.FWU_InvalidFirmwareFile, OFD.FileName),
                                 EMPQ_MainControlRes.MsgBoxHeaderFEHLER, MessageBoxButton.OK,
                                 MessageBoxImage.Error);
                        return;
                    }

                    if (!CheckObKernelKompatibelZuFirmware(VI, DateiVersion))
                    {
                        MessageBox.Show(string.Format(EMPQ_MainControlRes.FWU_InvalidFirmwareFile2,Path.GetFileName(OFD.FileName),VI.Linux_Version.ToString()),
                             EMPQ_MainControlRes.MsgBoxHeaderFEHLER, MessageBoxButton.OK,
                             MessageBoxImage.Error);
                        return;
                    }
                    else if (!WWW_FirmwareUpdate_Possible(OFD.FileName.ToUpper(), VI))
                    {
                        // The text read from the upper-cased file name with "_WWW" as its end key
                        // fills the error message.
                        string Filename_Version = swtools.GetEintrag(Path.GetFileName(OFD.FileName.ToUpper()), 0, "", "_WWW", false);

                        MessageBox.Show(string.Format(EMPQ_MainControlRes.FWU_InvalidFirmwareFile_WWW, Filename_Version),
                         EMPQ_MainControlRes.MsgBoxHeaderFEHLER, MessageBoxButton.OK,
                         MessageBoxImage.Error);
                        return;
                    }


                    var W = new MimeRex.WinFirmwareUpdate(SWC, GR,
                                                                EMPQ_MainControlRes.FWU_Title,
                                                                string.Format(EMPQ_MainControlRes.FWU_BoldText,GR.Name,VI.Hauptprozessor_Version.ToString(),DateiVersion),
                                                                string.Empty, 
                                                                OFD.FileName,
                                                                70);

                    W.Owner = Application.Current.MainWindow;
                    // The info control's online updates stay off while the update dialog is open.
                    GIC.OnlineUpdateEnabled = false;

                    // Version polling restarts only when the dialog returns true, so the new
                    // versions appear after the update.
                    if (W.ShowDialog().GetValueOrDefault())
                        EMPQVersionsReadTimer.Start();
                }
            }
            finally
            {
                GIC.OnlineUpdateEnabled = true;
                UpdateIsRunning = false;
                CommandManager.InvalidateRequerySuggested();
            }


        }

        private void cbFirmwareUpdaten_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !UpdateIsRunning;
        }

        private void cbOptionaleFunktionenFreischalten_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            
        }

        private void cbOptionaleFunktionenFreischalten_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            
        }


        #endregion

        #region RoutedCommand wich open a wizard page (space for additional code) - CanExec, Exec


        #region cbCancelTransfer
        private void cbCancelTransfer_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only raises the flag. The next TransferStatusTimer tick passes it to
            // FTP_GetProgress.
            TransferCanceled = true;
        }

        private void cbCancelTransfer_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion
        #region MainControl

        private void cbKonfigurationInEditorAnzeigen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
           
        }

        private void cbKonfigurationInEditorAnzeigen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            
        }
        #endregion

        #endregion

        #region EMPQ_MainControl_GotFocus
        private void EMPQ_Main_GotFocus(object sender, RoutedEventArgs e)
        {
            SetActualConfig();
        }
        #endregion

        #region cbHilfeAnzeigen
        private void cbShowHelp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens the help file at topic "2001" with no owner window.
            System.Windows.Forms.Help.ShowHelp(null, Helpfile, System.Windows.Forms.HelpNavigator.TopicId, "2001");
        }

        private void cbShowHelp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = File.Exists(Helpfile);
        }
        #endregion

        #region Methoden
        #region EMPQ_Main_Loaded
        /// <summary>
        /// MPSources is fetched first because every path below completes or creates Config with it.
        /// Config is built only while it is null, so a later Loaded keeps the existing one. A
        /// server config that is missing and one that fails to load both fall back to defaults,
        /// with an info box and an error box respectively. Afterwards Config is published,
        /// ParameterGeändert is cleared, and the status, start and version timers are started.
        /// </summary>
        private void EMPQ_Main_Loaded(object sender, RoutedEventArgs e)
        {
            SWC.GetMPSources(GR.TypNr, swtools.LangTwoLetter, out MPSources);

            if (Config == null)
            {
                if (Config_Source == ConfigSource.Server)
                {
                    ShowStatus(EMPQ_MainControlRes.StatMsgLetzteKonfigurationwirdGeladen, AnzeigeMode.INFO,ShowStatusInParentStatusbar);
                    DRAMENO_BASE S;
                    // Version 0 is passed here, while the backup restore passes the chosen entry's
                    // version.
                    var ex = SWC.LoadConfig(GR.BK.DS.ID, GR.ID, 0, typeof(EMPQ_SETTINGS), out S);
                    if (ex == null)
                    {
                        Config = S as EMPQ_SETTINGS;
                        Config.CheckAndCompleteConfig(this.MPSources);
                        ShowStatus(EMPQ_MainControlRes.StatMsgKonfigurationErfolgreichGeladen, AnzeigeMode.OK,ShowStatusInParentStatusbar);
                    }
                    else
                    {
                        Config = new EMPQ_SETTINGS(true, MPSources);
                        if (ex is FileNotFoundException)
                        {
                            ShowStatus(EMPQ_MainControlRes.MsgBoxTxtInfoFileNotExists, AnzeigeMode.INFO,ShowStatusInParentStatusbar);
                            MessageBox.Show(String.Format(EMPQ_MainControlRes.MsgBoxTxtInfoFileNotExists, swtools.GetCompleteExceptionMessage(ex)),
                                             EMPQ_MainControlRes.MsgBoxHeaderInfo, MessageBoxButton.OK, MessageBoxImage.Information);

                        }
                        else
                        {
                            ShowStatus(EMPQ_MainControlRes.StatMsgFehlerBeimLadenDerKonfiguration, AnzeigeMode.ERROR,ShowStatusInParentStatusbar);
                            MessageBox.Show(String.Format(EMPQ_MainControlRes.MsgBoxTxtFehlerBeimLadenDerKonfiguration, swtools.GetCompleteExceptionMessage(ex)),
                                            EMPQ_MainControlRes.MsgBoxHeaderFEHLER, MessageBoxButton.OK, MessageBoxImage.Error);

                        }
                    }

                }
                else if (Config_Source == ConfigSource.Argument)
                {
                    // wird danach aus dem Arg gelesen
                }
                else
                {
                    Config = new EMPQ_SETTINGS(true, MPSources);
                    ShowStatus(EMPQ_MainControlRes.StatMsgKonfigurationWurdeInitialisiert, AnzeigeMode.INFO,ShowStatusInParentStatusbar);
                }
            }


            SetActualConfig();
            
            Timer.Start();
            ParameterGeändert = false;
            StartTimer.Start();
            EMPQVersionsReadTimer.Start();
        }
        #endregion

        /// <summary>
        /// Clearing the hyperlink's Tag lets the next click on that link show or open the monitor
        /// again. The handler unsubscribes itself, and the monitor leaves MCs so it no longer
        /// receives Config updates.
        /// </summary>
        void W_WinClosing(WinAnzeige WA, UserControl UC)
        {
            (WA.Tag as Hyperlink).Tag = null;
            WA.WinClosing -= W_WinClosing;

            if (MCs.Contains(UC))
                MCs.Remove(UC);

        }


        /// <summary>
        /// Source must be the clicked Hyperlink, whose Tag caches the page between clicks. The
        /// closed handler is attached on every showing, and PartialConfigControl_Closed removes it
        /// again. The page is shown in GR_Main with the current Config.
        /// </summary>
        IPartialConfigControl GetPartialConfigControlAndShow(Type CtrlType, object Source, object[] Args)
        {
            Hyperlink H = Source as Hyperlink;
            IPartialConfigControl ret;

            if (H.Tag == null)
            {
                ret = Activator.CreateInstance(CtrlType, Args) as IPartialConfigControl;
                H.Tag = ret;
            }
            else
            {
                ret = H.Tag as IPartialConfigControl;
            }
            ret.UserControlClosed += new UserControlClosedEventHandler(PartialConfigControl_Closed);
            ret.ShowControl(GR_Main, true, Config);

            return ret;
        }
        #endregion

        #region Error- und Statusmeldungs-Ausgabe

        /// <summary>
        /// Resets the colours, empties the text and collapses row 2 of the status bar's parent grid
        /// to zero height, which hides the bar.
        /// </summary>
        void ClearStatus()
        {
            StatusBar.Background = System.Windows.Media.Brushes.LightGray;
            StatusText.Background = System.Windows.Media.Brushes.LightGray;
            StatusText.Text = string.Empty;

            ((Grid)StatusBar.Parent).RowDefinitions[2].Height = new GridLength(0);
        }

        /// <summary>
        /// With the parent option set, the text goes only to StatusMessage2Request. Otherwise row 2
        /// opens to 25 units, the colour follows the mode (ERROR red, INFO beige, OK lime), and a
        /// positive timeout restarts Timer so Tstatus_Tick clears the bar after that many
        /// milliseconds. DoEvents runs on both paths, so the text can be drawn before the caller
        /// continues.
        /// </summary>
        void ShowStatus(String Text, AnzeigeMode Mode, int Timeout,bool ShowInParentStatusbar)
        {
            if (ShowInParentStatusbar)
            {
                StatusMessage2Request(Text, Mode);
            }
            else
            {
                ((Grid)StatusBar.Parent).RowDefinitions[2].Height = new GridLength(25);

                switch (Mode)
                {
                    case AnzeigeMode.ERROR:
                        StatusBar.Background = System.Windows.Media.Brushes.Red;
                        StatusText.Background = System.Windows.Media.Brushes.Red;
                        break;
                    case AnzeigeMode.INFO:
                        StatusBar.Background = System.Windows.Media.Brushes.Beige;
                        StatusText.Background = System.Windows.Media.Brushes.Beige;
                        break;
                    case AnzeigeMode.OK:
                        StatusBar.Background = System.Windows.Media.Brushes.Lime;
                        StatusText.Background = System.Windows.Media.Brushes.Lime;
                        break;
                }
                StatusText.Text = Text;
                if (Timeout > 0)
                {
                    Timer.Interval = new TimeSpan(0, 0, 0, 0, Timeout);
                    Timer.Start();
                }
            }
            WpfApplication.DoEvents();
        }

        void ShowStatus(String Text, AnzeigeMode Mode,bool ShowInParentStatusbar)
        {
            // Every status message shown through this overload clears itself after 3000 ms.
            ShowStatus(Text, Mode, 3000,ShowInParentStatusbar);
        }


        #endregion

        #endregion

        #region Konstruktor
        /// <summary>
        /// Chains to the parameterless constructor so the components and timers exist first. It
        /// then looks up the device, adds the device-info control to GR_Info and creates the
        /// read/write helper.
        /// </summary>
        public EMPQ_MainControl(string Header,ConfigSource Config_Source,SWCOM.SWCOM_Base SWC, ushort DSid, ushort GRid)
            : this()
        {
            this.Header = Header;
            this.Config_Source = Config_Source;
            this.SWC = SWC;

            GR = SWC.GetGerät(DSid, GRid) as Gerät_PNET;

            GIC = new GeräteInfoControl(GR, SWC);
            GIC.StatusMessageRequest += GIC_StatusMessageRequest;
            GR_Info.Children.Add(GIC);

            RW = new EMPQ_ReadWrite(GR, SWC, Config);

        }

        bool GIC_StatusMessageRequest(string Message, AnzeigeMode Mode)
        {
            // Passes device-info messages up to the host, and returns false when nobody
            // subscribes.
            return StatusMessageRequest != null ? StatusMessageRequest(Message, Mode) : false;
        }
        #endregion

        #region Ereignishandler
        #region EMPQ_Main_IsVisibleChanged
        private void EMPQ_Main_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on every visibility change, showing as well as hiding. It sets the MWS cancel
            // flag, which the next MWSReadTimer tick passes to the job, calls FTP_QUIT for this
            // device, and lets the info control's online updates follow visibility.
            CancelMWSLoading = true;
            SWC.FTP_QUIT(GR.BK.ID, GR.ID);

            GIC.OnlineUpdateEnabled = this.IsVisible;
        }
        #endregion
        #endregion

        #region Timer
        // Timer für die Ausgabe von Statusmeldungen, wird gestartet wenn Meldung gesetzt wird
        private DispatcherTimer Timer;

        void Tstatus_Tick(object sender, EventArgs e)
        {
            // One-shot: stops itself and hides the status bar until the next message.
            Timer.Stop();
            ClearStatus();
        }


        /// <summary>
        /// Timer für Files-Übertragung
        /// </summary>
        DispatcherTimer TransferStatusTimer;

        /// <summary>
        /// A handle of -1 means no job. The transfer timer serves UploadHandle first and looks at
        /// DownloadHandle only while no upload is pending.
        /// </summary>
        int UploadHandle = -1, DownloadHandle = -1, MWSReadHandle = -1;
        bool TransferCanceled;
        bool CancelMWSLoading;
        
        void TransferStatusTimer_Tick(object sender, EventArgs e)
        {
            float P;
            AuftragsStatus Stat;
            if (UploadHandle >= 0)
            {
                Stat = SWC.FTP_GetProgress(UploadHandle,out P, TransferCanceled);
                
                // The cancel button is visible only while the job reports Busy.
                if(Stat == AuftragsStatus.Busy)
                    bTransferCancel.Visibility = System.Windows.Visibility.Visible;
                else
                    bTransferCancel.Visibility = System.Windows.Visibility.Collapsed;      
          
                if (Stat == AuftragsStatus.Busy)
                {
                    ShowStatus(String.Format(EMPQ_MainControlRes.StatProgressUpload, GR.Name, P), AnzeigeMode.INFO, false);
                }
                else if (Stat >= AuftragsStatus.Finished)
                {
                    
                    ShowStatus(String.Format(EMPQ_MainControlRes.StatWriteOK,GR.Name), AnzeigeMode.OK, false);
                    // After a successful upload, the monitors in separate windows receive the
                    // Config that was written.
                    UpdateMonitorControls();
                }
                else if ((int)Stat < 0)
                {
                    
                    ShowStatus(string.Format(EMPQ_MainControlRes.StatWriteFehler, Stat, GR.Name),
                                AnzeigeMode.ERROR, false);
                }

                // A negative status or a numeric status of 5 or more ends the job. The handle is
                // reset and the timer stops. Any other status keeps the polling going.
                if (((int)Stat < 0) || ((int)Stat >= 5))
                {
                    UploadHandle = -1;
                    TransferStatusTimer.Stop();
                }
            }
            else if (DownloadHandle >= 0)
            {
                Stat = SWC.FTP_GetProgress(DownloadHandle, out P, TransferCanceled);
                if (Stat == AuftragsStatus.Busy)
                    bTransferCancel.Visibility = System.Windows.Visibility.Visible;
                else
                    bTransferCancel.Visibility = System.Windows.Visibility.Collapsed;

                if (Stat == AuftragsStatus.Busy)
                {
                    ShowStatus(String.Format(EMPQ_MainControlRes.StatProgressDownload, GR.Name, P), AnzeigeMode.INFO, false);
                }
                else if (Stat >= AuftragsStatus.Finished)
                {
                    object O;
                    // A finished download still needs FTP_GetData. Its status replaces the first
                    // one and also decides the stop check below.
                    Stat = SWC.FTP_GetData(DownloadHandle, typeof(EMPQ_SETTINGS), out O);

                    if (Stat >= AuftragsStatus.Finished)
                    {
                        // The downloaded settings replace Config, and an undefined device class
                        // becomes EPX. The diagram links, commands and monitors are refreshed, and
                        // the SCP connection follows a possibly new IP address. ParameterGeändert
                        // is set, so loading from file afterwards first offers to save this device
                        // copy to the server.
                        Config = O as EMPQ_SETTINGS;
                        if (Config.Config_DeviceClass == Geräteklasse.UNDEFINED)
                            Config.Config_DeviceClass = Geräteklasse.EPX;

                        Update_DiagrammLinks();
                        ShowStatus(String.Format(EMPQ_MainControlRes.StatReadOK,GR.Name), AnzeigeMode.OK, false);
                        CommandManager.InvalidateRequerySuggested();
                        UpdateMonitorControls();
                        StartSCPConnection();
                        ParameterGeändert = true;
                    }
                    else
                    {
                        ShowStatus(String.Format(EMPQ_MainControlRes.StatReadFehler, Stat,GR.Name),
                                    AnzeigeMode.ERROR, false);
                    }
                }
                else if ((int)Stat < 0)
                {
                    ShowStatus(string.Format(EMPQ_MainControlRes.StatReadFehler, Stat, GR.Name),
                                AnzeigeMode.ERROR, false);
                }

                if (((int)Stat < 0) || ((int)Stat >= 5))
                {
                    DownloadHandle = -1;
                    TransferStatusTimer.Stop();
                }
            }
        }


        #endregion

        #region HilfsMethoden
        public void SetFocus()
        {
            bConfigWiederherstellen.Focus();
        }

        public System.Exception SaveConfig()
        {
            // Same server save as AufServerSpeichern but without status or message boxes. It
            // clears ParameterGeändert on success and returns the exception, or null, to the
            // caller.
            var ex = SWC.SaveConfig(GR.BK.DS.ID, GR.ID, typeof(EMPQ_SETTINGS), Config);
            if (ex == null)
                ParameterGeändert = false;

            return ex;
        }

        /// <summary>
        /// Clears the cancel flag and starts the download. Only Busy starts TransferStatusTimer,
        /// which completes the read. Any other status shows an error box. The status is returned to
        /// the caller, and ConfigReadTimer_Tick ignores it.
        /// </summary>
        public AuftragsStatus ReadConfigFromDevice()
        {
            TransferCanceled = false;
            AuftragsStatus Stat = SWC.FTP_StartReadConfig(GR.BK.ID,GR.ID, typeof(EMPQ_SETTINGS), out DownloadHandle);
            if (Stat == AuftragsStatus.Busy)
            {
               TransferStatusTimer.Start();
            }
            else
            {
                MessageBox.Show(String.Format(EMPQ_MainControlRes.MsgFehlerBeimLesen,Stat),
                                    EMPQ_MainControlRes.MsgBoxHeaderFEHLER, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return Stat;
        }
        #endregion
        #endregion

    }
}
