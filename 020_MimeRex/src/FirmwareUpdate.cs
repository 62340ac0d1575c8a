/*
 * Runs a firmware update for one device as a state machine driven by a one-second DispatcherTimer.
 * The start command begins the file transfer and starts the timer. Each tick then advances
 * UpdateState: it polls transfer progress, triggers a reset, waits for the device to go offline,
 * and waits for it to come back. Finally it compares the device's version with the version taken
 * from the file name. The states share the stopwatch ST, the error flags and the two bus jobs
 * built in the constructor. Both commands, and closing the window, are only allowed when the state
 * is Wartet_Fertig.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using SWCOM;
using System.Diagnostics;

namespace MimeRex
{
    enum UpdateState
    {
        /// <summary>
        /// Idle state; it is also the end state after success, error or timeout, and the only state
        /// in which the window may close.
        /// </summary>
        Wartet_Fertig,
        /// <summary>
        /// The file transfer started via FTP_StartFirmwareUpdate is being polled for progress.
        /// </summary>
        FileTransfer,
        /// <summary>
        /// The reset job is sent on each tick until it finishes or fails.
        /// </summary>
        NeustartAusgelöst,
        /// <summary>
        /// The version is polled until reads fail or report NotOnBus, which marks the device as
        /// gone.
        /// </summary>
        WarteBisGerätNichtMehrErreichbar,
        /// <summary>
        /// The version is polled until a read succeeds again.
        /// </summary>
        WartenNachNeustart
    }

    /// <summary>
    /// Dialog zum Update der Firmware
    /// </summary>
    public partial class WinFirmwareUpdate : Window
    {
        /// <summary>
        /// Command, löst Updatevorgang aus
        /// </summary>
        public static RoutedCommand UpdateStarten = new RoutedCommand();

        /// <summary>
        /// Command, bricht Updatevorgang ab oder schließt das Fenster
        /// </summary>
        public static RoutedCommand Abbruch_Zurück = new RoutedCommand();

        /// <summary>
        /// TraceSwitch für Debug-Ausgaben
        /// </summary>
        protected TraceSwitch TS = new TraceSwitch("DS_FirmwareUpdate", "DS_FirmwareUpdate");
        /// <summary>
        /// Bus access object used for the transfer, for progress polling and for running both jobs.
        /// </summary>
        private SWCOM_Base SWC;
        private Gerät GR;
        private string UpdateFilename;
        private DispatcherTimer FU_Timer;

        /// <summary>
        /// Set only when the transfer reports Finished; it becomes the dialog result when the
        /// window closes.
        /// </summary>
        private bool UploadErfolgreich;
        /// <summary>
        /// Set on a failed transfer or a failed reset; it turns a matching version after restart
        /// into a logged error instead of a success.
        /// </summary>
        private bool UpdateError;
        /// <summary>
        /// Limit for the whole restart phase, measured by ST; 60000 applies only when the
        /// parameterless constructor is used.
        /// </summary>
        private int RestartTimeoutInMs = 60000;
        /// <summary>
        /// Transfer handle returned by FTP_StartFirmwareUpdate and passed to FTP_GetProgress on
        /// each tick.
        /// </summary>
        private int Handle;

        private UpdateState UpdateState;

        /// <summary>
        /// Reset and started when the reset is triggered, so both the progress bar and the timeout
        /// count from that moment.
        /// </summary>
        private Stopwatch ST = new Stopwatch();
        private SysAuftrag_Data SA_Reset;
        private SysAuftrag_Double SA_Version;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public WinFirmwareUpdate()
        {
            InitializeComponent();

            // A DispatcherTimer raises Tick on the UI thread, so the handler can update controls
            // directly.
            FU_Timer = new DispatcherTimer();
            FU_Timer.Interval = new TimeSpan(0, 0, 1);
            FU_Timer.Tick += FU_Timer_Tick;
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="Title">Fenstertitel</param>
        /// <param name="BoldText">Text in fetter Schrift in der Dialogmitte</param>
        /// <param name="FlowText">Text in der Dialogmitte</param>
        /// <param name="UpdateFilename">Dateiname der Firmware</param>
        /// <param name="RestartTimeout">Timeout Neustart</param>
        public WinFirmwareUpdate(SWCOM_Base SWC, Gerät GR, string Title, string BoldText, string FlowText,
                string UpdateFilename, int RestartTimeout)
            : this()
        {
            this.SWC = SWC;
            this.GR = GR;
            this.UpdateFilename = UpdateFilename;
            // The timeout is given in seconds; for example, 90 becomes 90000 ms.
            this.RestartTimeoutInMs = RestartTimeout * 1000;

            // Empty arguments keep the text defined in the markup; only non-empty values replace
            // it.
            if (Title != string.Empty)
            {
                this.Title = Title;
            }

            if (BoldText != string.Empty)
            {
                this.tbBoldText.Text = BoldText;
            }

            if (FlowText != string.Empty)
            {
                this.tbFlowText.Text = FlowText;
            }

            // Closing is hooked so the window cannot be closed while an update is running.
            this.Closing += WinFirmwareUpdate_Closing;

            // Write job with a verified single write and a 3 s timeout, addressed by GR.BK.ID,
            // GR.ID and the given number.
            SA_Reset = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 60010),
                                     AuftragsTyp.WriteVerify_Once,
                                     new TimeSpan(0, 0, 3));

            // Single read job with a 3 s timeout; its Value is later converted to a ushort
            // version.
            SA_Version = new SysAuftrag_Double(new SysID(GR.BK.ID, GR.ID, 60001),
                                     AuftragsTyp.ReadOnce,
                                     new TimeSpan(0, 0, 3));
        }

        void LogAdd(string s)
        {
            // Each entry is followed by a blank line.
            lbLog.Text += s + "\r\n\r\n";
        }

        void LogClear()
        {
            lbLog.Text = string.Empty;
        }

        /// <summary>
        /// Timer zum Anstoßen des Firmwareupdate
        /// </summary>
        /// <param name="sender">Verursacher des Events</param>
        /// <param name="e">EventArgument</param>
        void FU_Timer_Tick(object sender, EventArgs e)
        {
            // Abarbeitung Firmwareupdate nach Dateitransfer
            switch (UpdateState)
            {
                // Reaching idle stops the timer and clears ST and UpdateError, so the next run
                // starts fresh.
                case UpdateState.Wartet_Fertig:
                    UpdateError = false;
                    FU_Timer.Stop();
                    ST.Reset();
                    return;

                case UpdateState.FileTransfer:
                    float fPercent;
                    var AS = SWC.FTP_GetProgress(Handle, out fPercent, false);

                    // Busy only moves the progress bar; any other non-negative status leaves the
                    // state unchanged until the next tick.
                    if (AS == AuftragsStatus.Busy)
                    {
                        pbFortschritt.Value = fPercent;
                    }
                    else if (AS == AuftragsStatus.Finished || AS < 0)
                    {
                        if (AS == AuftragsStatus.Finished)
                        {
                            UploadErfolgreich = true;
                            LogAdd(FirmwareUpdate_Res.log_UploadErfolgreich);
                            LogAdd(FirmwareUpdate_Res.Log_Neustart);
                        }
                        else if (AS < 0)
                        {
                            UploadErfolgreich = false;
                            LogAdd(string.Format(FirmwareUpdate_Res.log_MitFehlerBeendet, AS));
                            UpdateError = true;
                        }

                        // The reset is requested after both a successful and a failed transfer, so
                        // the device is restarted either way.
                        SA_Reset.wUInt16(0x5555, 0);  // reset anstossen

                        UpdateState = UpdateState.NeustartAusgelöst;
                        ST.Reset();
                        ST.Start();
                    }
                    break;

                case UpdateState.NeustartAusgelöst:
                    Exception ex;
                    float iTime;
                    bool bBlockingAccess;

                    Stopwatch sw = Stopwatch.StartNew();

                    // The loop retries the reset job every 5 ms until blocking access is reported
                    // or 2 s pass; because this runs on the UI thread, the window does not respond
                    // meanwhile.
                    do
                    {
                        ex = SWC.DoAuftrag(SA_Reset, out iTime, out bBlockingAccess);
                        System.Threading.Thread.Sleep(5);
                    } while (!bBlockingAccess && sw.ElapsedMilliseconds < 2000);

                    // If the job is neither finished nor failed, the state stays and the job is
                    // retried on the next tick.
                    if ((ex == null) && (SA_Reset.Status >= AuftragsStatus.Finished))
                    {
                        UpdateState = UpdateState.WarteBisGerätNichtMehrErreichbar;
                    }
                    else if ((ex != null) || (SA_Reset.Status < 0))
                    {
                        UpdateError = true;
                        if (ex != null)
                        {
                            LogAdd(ex.Message);
                        }
                        else
                        {
                            LogAdd(string.Format(FirmwareUpdate_Res.Log_NeustartFehlgeschlagen, SA_Reset.Status));
                        }
                        UpdateState = UpdateState.Wartet_Fertig;
                    }

                    break;

                case UpdateState.WarteBisGerätNichtMehrErreichbar:
                    // Progress shows time used against the timeout; for example, 15000 ms of 60000
                    // ms gives 25.
                    pbFortschritt.Value = (double)ST.ElapsedMilliseconds / RestartTimeoutInMs * 100.0;

                    ex = SWC.DoAuftrag(SA_Version, out iTime, out bBlockingAccess);

                    // A failing read is taken as a sign that the device has gone down for its
                    // restart.
                    if (SA_Version.Status < 0 || SA_Version.Status == AuftragsStatus.NotOnBus)
                    {
                        UpdateState = UpdateState.WartenNachNeustart;
                    }

                    break;

                case UpdateState.WartenNachNeustart:
                    pbFortschritt.Value = (double)ST.ElapsedMilliseconds / RestartTimeoutInMs * 100.0;

                    ex = SWC.DoAuftrag(SA_Version, out iTime, out bBlockingAccess);

                    // Only a successful read means the device is back; its version is then checked
                    // against the file.
                    if (SA_Version.Status >= AuftragsStatus.Finished)
                    {
                        //========================
                        // Gerät ist wieder online
                        //========================
                        ushort DeviceVersion = Convert.ToUInt16(SA_Version.Value);
                        ushort FileVersion = GetIntVersionFromUpdateFilename(UpdateFilename);

                        // Success needs both an exact version match and no error flagged earlier
                        // in the run.
                        if (DeviceVersion == FileVersion && !UpdateError)
                        {
                            //========================
                            // Firmware-Update OK
                            //========================
                            LogAdd(string.Format(FirmwareUpdate_Res.log_FirmwareupdateErfolgreich,
                                            SWTOOLS.swtools.GetStrVersion(FileVersion)));
                        }
                        else
                        {
                            //========================
                            // Neustart nach Fehler
                            //========================
                            LogAdd(string.Format(FirmwareUpdate_Res.log_NeustartNachFehlerAbgeschlossen,
                                            SWTOOLS.swtools.GetStrVersion(DeviceVersion)));
                        }

                        pbFortschritt.Value = 0;
                        UpdateState = UpdateState.Wartet_Fertig;
                    }
                    else if (SA_Version.Status < 0 &&
                        SA_Version.Status != AuftragsStatus.NotOnBus &&
                        SA_Version.Status != AuftragsStatus.DeviceComFailed &&
                        SA_Version.Status != AuftragsStatus.CrcError &&
                        SA_Version.Status != AuftragsStatus.VarNotFound &&
                        SA_Version.Status != AuftragsStatus.InvalidLength &&
                        SA_Version.Status != AuftragsStatus.BusLockBlocked
                        )
                    {
                        LogAdd(string.Format(FirmwareUpdate_Res.Log_Fehler, SA_Version.Status));
                    }
                    break;

                default:
                    return;
            }

            // This check runs after every case except idle. For example, with a 60 s timeout, the
            // 61st second after the reset logs a timeout and ends the run.
            if (ST.ElapsedMilliseconds > RestartTimeoutInMs)
            {
                LogAdd(FirmwareUpdate_Res.Log_Timeout);
                UpdateState = UpdateState.Wartet_Fertig;
            }

            // Makes WPF re-query CanExecute so the buttons are re-enabled once the state returns
            // to idle.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Wandelt UpdateFilename in versionsnummer.
        /// </summary>
        /// <param name="Filename">Dateiname der Firmware</param>
        /// <returns>Versionsnummer</returns>
        private ushort GetIntVersionFromUpdateFilename(string Filename)
        {
            // The name is upper-cased so the markers match regardless of case.
            string sVersion = SWTOOLS.swtools.GetEintrag(Filename.ToUpper(), 0, "_FIRMWARE_V", ".ZIP", true);
            // Everything from the last '.' onward is dropped before conversion; for example,
            // "1.2.3" becomes "1.2". A result without '.' makes Substring throw.
            int c = sVersion.LastIndexOf(".");
            return (ushort)SWTOOLS.swtools.GetIntVersion(sVersion.Substring(0, c));
        }

        void WinFirmwareUpdate_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is cancelled in every state except idle.
            if (UpdateState != UpdateState.Wartet_Fertig)
            {
                e.Cancel = true;
            }

            // The caller sees whether the transfer itself finished, not whether the version check
            // passed.
            DialogResult = UploadErfolgreich;
        }

        //==========
        // Commands
        //==========

        // UpdateStarten
        //==============
        private void cbUpdateStarten_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The handle must be obtained here before ticks start polling progress with it.
            this.SWC.FTP_StartFirmwareUpdate(this.GR.BK.ID, this.GR.ID, this.UpdateFilename, out this.Handle);
            FU_Timer.Start();
            UpdateState = UpdateState.FileTransfer;

            LogClear();
            LogAdd(string.Format(FirmwareUpdate_Res.log_StartFirmwareupdate, GR.Name));
        }

        private void cbUpdateStarten_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // A new run is only possible when idle, which also prevents a second transfer from
            // starting while one is in progress.
            e.CanExecute = (UpdateState == UpdateState.Wartet_Fertig);
        }

        // Abbruch_Zurück
        //===============
        private void cbAbbruch_Zurück_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void cbAbbruch_Zurück_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Closing is offered only when idle, matching the check in the Closing handler.
            e.CanExecute = (UpdateState == UpdateState.Wartet_Fertig);
        }
    }
}
