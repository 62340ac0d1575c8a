/*
 * Windows service that starts an external client executable from a subfolder of its program
 * directory and keeps it running. Two timers share the Proc field: the run check restarts the
 * client when its process has exited, and Watchdog reads timestamps through oCC and restarts it
 * when they are stale, cannot be read, or the configured run time has passed. Every restart
 * follows one order: pause the watchdog, StopServiceApplication (a close request, then a kill),
 * StartServiceApplication, then re-arm the watchdog. StopServiceApplication switches the run check
 * off, and only a successful start switches it back on.
 */
using MireTo;
using System;
using System.Diagnostics;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;

namespace CalmeLor
{
    public partial class Service1 : ServiceBase
    {
        const string ServiceApplication_Name = "GarnenoOpcClient.exe";
        /// <summary>
        /// Appended directly to programDir, so programDir must end with a path separator for
        /// programPath to be valid.
        /// </summary>
        const string OpcClientDir = @"FRAKONET-OPC-CLIENT\";
        /// <summary>
        /// The first delay and then the period of the watchdog after any restart; the constructor
        /// uses 30 s for both instead.
        /// </summary>
        const int WDIntervallFirst = 30000;
        const int WDIntervall = 10000;
        /// <summary>
        /// The setting is in seconds and is converted to milliseconds to compare with the run-time
        /// stopwatch; the default 172800 gives 172,800,000 ms, which is 48 hours. Values above
        /// 2,147,483 seconds no longer fit in an int once multiplied.
        /// </summary>
        int RestartIntervall = Properties.Settings.Default.RestartIntervall_Sek * 1000;
        string programDir;
        string programPath;

        Timer WatchdogTimer;
        Timer ApplicationRunCheckTimer;
        string iniFileName;
        /// <summary>
        /// Filled by ReadOldestValueReadTimeStamp and subtracted from DateTime.UtcNow in Watchdog,
        /// so they are used as UTC; ToLocalTime is applied only for log text.
        /// </summary>
        DateTime TimeStampWatchdogFile;
        DateTime TimeStampOldestValueRead;
        DateTime TimeStampLastCsvExport;
        /// <summary>
        /// Read together with the timestamps and compared as seconds; a value of zero or less
        /// switches the matching check in Watchdog off.
        /// </summary>
        int MaxIntervalValueRead;
        int IntervalCsvImport;
        Process Proc; //variable to detect whether the service application process has exited
        OpcClientController oCC;
        /// <summary>
        /// Restarted by every StartServiceApplication call, successful or not, so the restart
        /// interval counts from the last start attempt.
        /// </summary>
        Stopwatch ST_ServiceApplicationRunTime;
        public Service1()
        {
            InitializeComponent();

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            iniFileName = FOpcTools.GetOpcClientIniFileName();

            //Logging konfigurieren
            SWTOOLS.LogText.SetAllLogLevels(Properties.Settings.Default.LogLevel_Errors,
                                            Properties.Settings.Default.LogLevel_1,
                                            Properties.Settings.Default.LogLevel_2,
                                            Properties.Settings.Default.LogLevel_3,
                                            Properties.Settings.Default.LogLevel_4,
                                            Properties.Settings.Default.LogLevel_5,
                                            Properties.Settings.Default.LogLevel_6,
                                            Properties.Settings.Default.LogLevel_7,
                                            Properties.Settings.Default.LogLevel_Debug);

            programDir = TalriTra.FTools.GetProgrammpfad();
            programPath = programDir + OpcClientDir + ServiceApplication_Name;

            oCC = new MireTo.OpcClientController();
            // Called with false before any client is started; StopServiceApplication later calls
            // it with true to ask a running client to close.
            oCC.SetRequestClose(false);

            AssemblyName CurrentAssembly = SWTOOLS.swtools.GetMainAssemblyName();
            SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Level_1, string.Empty);
            SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Level_1, $"*** Service START (V{CurrentAssembly.Version}) *** ", SWTOOLS.TimeMode.Time_Date_ms);

            TimerCallback Watchdogtimercallback = new TimerCallback(Watchdog);
            // Fills the timestamp and interval fields before the first watchdog tick; the result
            // is not checked here, while Watchdog restarts the client when the same read fails.
            oCC.ReadOldestValueReadTimeStamp(out TimeStampWatchdogFile, out TimeStampOldestValueRead, out TimeStampLastCsvExport, out MaxIntervalValueRead, out IntervalCsvImport);
            // The watchdog first fires 30 s after construction and then every 30 s; the run check
            // fires every 5 s but does nothing until a start has set Proc.
            WatchdogTimer = new Timer(Watchdogtimercallback, null, new TimeSpan(0, 0, 30), new TimeSpan(0, 0, 30)); //WDInterval: alle 30 sec
            ApplicationRunCheckTimer = new Timer(ApplicationRunCheck, null, new TimeSpan(0, 0, 5), new TimeSpan(0, 0, 5)); //WDInterval: alle 5 sec
        }

        /// <summary>
        /// Logs the complete text of an exception that no other code caught, at Errors level with
        /// date and time.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exc = (Exception)e.ExceptionObject;
            SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Errors, $"{SWTOOLS.swtools.GetCompleteExceptionMessage(exc)}", SWTOOLS.TimeMode.Time_Date_ms);
            throw (exc);
        }

        /// <summary>
        /// Restarts the client only when a process was started and has exited on its own. The
        /// watchdog is paused around the restart and re-armed with a 30 s first delay and a 5 s
        /// period.
        /// </summary>
        private void ApplicationRunCheck(object StateInfo)
        {
            if (Proc != null && Proc.HasExited == true)
            {
                SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Errors, Properties.Resources.MsgApplicationHasStopped, SWTOOLS.TimeMode.Time_Date_ms);
                WatchdogTimer.Change(Timeout.Infinite, Timeout.Infinite);
                if (StopServiceApplication() == true)
                {
                    StartServiceApplication();
                }
                WatchdogTimer.Change(WDIntervallFirst, 5000);
            }
        }
        /// <summary>
        /// Decides whether the client needs a restart. The checks run in order, and the first that
        /// triggers ends the tick: total run time over RestartIntervall, a failed timestamp read, a
        /// watchdog file older than 15 s, then an overdue CSV export. An overdue value read only
        /// logs an error and returns.
        /// </summary>
        private void Watchdog(object StateInfo)
        {
            double ds1;
            double ds2;
            double ds3;
            double ds, ds4;

            bool fActionNecessary = true;

            // With the default of 48 h, the client is restarted on the first tick after 48 h of
            // run time, however healthy it is.
            if (ST_ServiceApplicationRunTime.ElapsedMilliseconds > RestartIntervall)
            {
                SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Level_1, string.Format(Properties.Resources.MsgRestartAfterRunTimeElapsed, ST_ServiceApplicationRunTime.Elapsed.TotalHours), SWTOOLS.TimeMode.Time_Date_ms);
                // Paused while restarting (a stop can take up to 40 s), then the next check comes
                // 30 s later, giving the new client time to write its watchdog file.
                WatchdogTimer.Change(Timeout.Infinite, Timeout.Infinite);
                if (StopServiceApplication() == true)
                {
                    StartServiceApplication();
                }
                WatchdogTimer.Change(WDIntervallFirst, WDIntervall);
            }
            else
            {
                SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Debug, Properties.Resources.MsgWatchdogCheck, SWTOOLS.TimeMode.Time_Date_ms);

                // False means the timestamps could not be read; the else branch below treats that
                // like a hung client and restarts it.
                if (oCC.ReadOldestValueReadTimeStamp(out TimeStampWatchdogFile, out TimeStampOldestValueRead, out TimeStampLastCsvExport, out MaxIntervalValueRead, out IntervalCsvImport) == true)
                {
                    ds1 = DateTime.UtcNow.Subtract(TimeStampWatchdogFile).TotalSeconds; //wenn Timestamp des Watchdog-Files älter als 15 Sek, 
                    // Example: a file stamped 20 s ago gives ds1 = 20 > 15, so the client is
                    // stopped and started again.
                    if (ds1 > 15)
                    {
                        SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Errors, string.Format(Properties.Resources.MsgWatchdogFileToOld, TimeStampWatchdogFile.ToLocalTime()), SWTOOLS.TimeMode.Time_Date_ms);
                        fActionNecessary = false;
                        WatchdogTimer.Change(Timeout.Infinite, Timeout.Infinite);
                        if (StopServiceApplication() == true)
                        {
                            StartServiceApplication();
                        }
                        WatchdogTimer.Change(WDIntervallFirst, WDIntervall);
                        return;
                    }

                    ds3 = DateTime.UtcNow.Subtract(TimeStampOldestValueRead).TotalSeconds; //wenn Timestamp des Wert der am längsten nicht eingelesen wurde u aktuellen Zeit abzüglich timestamp größer als MaxIntervallTimers * 2 ist --> Meldung
                    ds4 = (MaxIntervalValueRead * 2);
                    // Example: MaxIntervalValueRead = 60 gives ds4 = 120. A value last read 150 s
                    // ago logs an error, and the tick ends here, so the CSV check is skipped for
                    // that tick.
                    if (MaxIntervalValueRead > 0 && ds3 > ds4)
                    {
                        SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Errors, string.Format(Properties.Resources.MsgTimeoutOldestValueRead, TimeStampOldestValueRead.ToLocalTime()), SWTOOLS.TimeMode.Time_Date_ms);
                        return;
                    }

                    ds2 = DateTime.UtcNow.Subtract(TimeStampLastCsvExport).TotalSeconds;  //wenn das Timestamp des letzten CSV Exportes älter ist, als das das max Intervall zum Einlesen von Csv Intervall * 2, --> --> neustart
                    ds = (IntervalCsvImport * 2);
                    // Example: IntervalCsvImport = 300 gives ds = 600, so an export 700 s old
                    // triggers a restart.
                    if (IntervalCsvImport > 0 && ds2 > ds)
                    {
                        SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Errors, string.Format(Properties.Resources.MsgTimeoutCsvImport, TimeStampLastCsvExport.ToLocalTime()), SWTOOLS.TimeMode.Time_Date_ms);
                        fActionNecessary = false;
                        WatchdogTimer.Change(Timeout.Infinite, Timeout.Infinite);
                        if (StopServiceApplication() == true)
                        {
                            StartServiceApplication();
                        }
                        WatchdogTimer.Change(WDIntervallFirst, WDIntervall);
                        return;
                    }

                    // Reached only when no branch above has returned; the line logs every measured
                    // age next to its limit at Debug level.
                    if (fActionNecessary == true)
                    {
                        SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Debug, string.Format(Properties.Resources.MsgWatchdogCheckSuccess, ds1, 15d, ds3, ds4, ds2, ds), SWTOOLS.TimeMode.Time_Date_ms);
                    }
                }
                else
                {
                    SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Errors, Properties.Resources.MsgReadingWatchdogFailed, SWTOOLS.TimeMode.Time_Date_ms);
                    WatchdogTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    if (StopServiceApplication() == true)
                    {
                        StartServiceApplication();
                    }
                    WatchdogTimer.Change(WDIntervallFirst, WDIntervall);
                }
            }
        }

        /// <summary>
        /// Ends the client by force and waits for it to exit, polling every 500 ms for about 20 s.
        /// A failing Kill is only logged and the wait still runs, so the result depends only on
        /// whether the process exited in time.
        /// </summary>
        private bool KillApplication()
        {
            SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Level_1, Properties.Resources.MsgApplicationKill, SWTOOLS.TimeMode.Time_Date_ms);
            try
            {
                Proc.Kill();
            }
            catch (Exception ex)
            {
                SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Errors, string.Format(Properties.Resources.MsgApplicationKillException, ex), SWTOOLS.TimeMode.Time_Date_ms);
            }

            //wait until serviceApplication is closed
            Stopwatch sw = Stopwatch.StartNew();
            bool timeout = false;
            do
            {
                // The timeout is checked before the sleep, so there is at least one 500 ms pause
                // and the wait ends about 20.5 s after it began at worst.
                timeout = sw.ElapsedMilliseconds > 20000;
                Thread.Sleep(500);
            } while (Proc.HasExited == false && timeout == false);

            if (timeout == false)
            {
                SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Level_1, Properties.Resources.MsgApplicationKillSuccess, SWTOOLS.TimeMode.Time_Date_ms);
            }
            else
            {
                SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Errors, Properties.Resources.MsgApplicationKillError, SWTOOLS.TimeMode.Time_Date_ms);
            }
            return (!timeout);
        }


        /// <summary>
        /// Sends a close request through oCC and waits up to 20 s. When the request cannot be set,
        /// or the client does not exit in time, KillApplication gives the result. True means the
        /// process has ended or none was ever started.
        /// </summary>
        private bool StopServiceApplication()
        {
            // Stopped first so the run check does not treat this deliberate exit as a crash;
            // StartServiceApplication switches it on again.
            ApplicationRunCheckTimer.Change(Timeout.Infinite, Timeout.Infinite);
            // Nothing to stop when no start has succeeded yet.
            if (Proc == null) return (true);

            if (oCC.SetRequestClose(true) == true)
            {
                SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Level_1, Properties.Resources.MsgApplicationStop, SWTOOLS.TimeMode.Time_Date_ms);
                //wait until serviceApplication is closed
                Stopwatch sw = Stopwatch.StartNew();
                bool timeout = false;
                do
                {
                    timeout = sw.ElapsedMilliseconds > 20000; //wait 20 sec for closing action of opcClient
                    Thread.Sleep(500);
                } while (Proc.HasExited == false && timeout == false);

                if (timeout == false)
                {
                    SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Level_1, Properties.Resources.MsgApplicationStopSuccess, SWTOOLS.TimeMode.Time_Date_ms);
                }
                else
                {
                    return (KillApplication());
                }

                // Reached only with timeout false, so this returns true.
                return (!timeout);
            }
            else
            {
                return (KillApplication());
            }
        }

        /// <summary>
        /// Starts the client once when the service starts; later restarts come from the timers. A
        /// failed start is only logged, and the service keeps running.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Level_1, string.Format(Properties.Resources.MsgServiceStart, ServiceApplication_Name), SWTOOLS.TimeMode.Time_Date_ms);

            if(StartServiceApplication() == true)
            {
                SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Level_1, string.Format(Properties.Resources.MsgServiceStartSuccess, Proc.ProcessName, Proc.Handle), SWTOOLS.TimeMode.Time_Date_ms);
            }
            else
            {
                SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Errors, string.Format(Properties.Resources.MsgServiceStartError, programPath), SWTOOLS.TimeMode.Time_Date_ms);
            }
        }

        /// <summary>
        /// On success Proc holds the new process and the run check is re-armed at 5 s. On any
        /// exception the path and error are logged, false is returned, and the run check is left as
        /// it was.
        /// </summary>
        private bool StartServiceApplication()
        {
            // Reset before the start attempt, so a failed attempt also restarts the run-time
            // count.
            ST_ServiceApplicationRunTime = Stopwatch.StartNew();
            SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Level_1, string.Format(Properties.Resources.MsgApplicationStart, ServiceApplication_Name), SWTOOLS.TimeMode.Time_Date_ms);
            try
            {
                Proc = Process.Start(programPath);
                ApplicationRunCheckTimer.Change(5000, 5000);
                SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Level_1, string.Format(Properties.Resources.MsgApplicationStartSuccess, Proc.ProcessName, Proc.Handle), SWTOOLS.TimeMode.Time_Date_ms);
                return (true);
            }
            catch (Exception ex)
            {
                SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Errors, string.Format(Properties.Resources.MsgApplicationStartError, programPath, ex), SWTOOLS.TimeMode.Time_Date_ms);
                return (false);
            }


        }

        /// <summary>
        /// Stops the client when the service stops. Any exception in the stop sequence is caught
        /// and logged, so the final stop line is still written.
        /// </summary>
        protected override void OnStop()
        {
            SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Level_1, string.Format(Properties.Resources.MsgServiceStop, ServiceApplication_Name));
            try
            {
                if (StopServiceApplication() == true)
                {
                    SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Level_1, string.Format(Properties.Resources.MsgServiceStopSuccess, Proc.ProcessName), SWTOOLS.TimeMode.Time_Date_ms);
                }
            }
            catch (Exception ex)
            {
                SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Errors, string.Format(Properties.Resources.MsgServiceStopError, programPath, ex));
            }

            SWTOOLS.LogText.Write_Line(SWTOOLS.Loglevel.Level_1, $"*** Service STOPPED! *** ", SWTOOLS.TimeMode.Time_Date_ms);
        }
    }
}
