/*
 * Runs one background thread per OPC server that connects a DA session, starts group reads when
 * each group is due, and stores the returned values in the server history file. The session's
 * ReadCompleted callback writes each value and tracks the oldest timestamp; each group's
 * Read_Timeout callback counts down a counter of missed reads. A 10-second watchdog timer restarts
 * the thread when it has ended after a lost connection, or once that counter has reached zero. The
 * static SyncStatic lock spans all instances and serializes read starts, result processing and
 * data-file renames. Start_OpcServerThread arms the thread and watchdog; Stop_OpcServerThread or
 * Dispose ends them.
 */
using ConfigFile;
using MireTo;
using SWTOOLS;

using System;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Diagnostics;

namespace SyneTec
{
    /// <summary>
    /// Aufgaben:
    /// 1. Öffnen der Verbindung zum OPC-Server mit den in der Konfigurationsdatei festgelegten Parametern.
    /// 2. Einrichten der Gruppen
    /// 3. Diese Klasse stellt für jede zyklische Anfrage an den OPC-Server die logischen Datenpunkte und die Zykluszeit zur Verfügung.
    /// 4. Empfangen der Daten vom OPC-Server, auslesen und Zwischenspeicherung in der ServerHistory-Datei.
    /// </summary>
    public class GarnenoOpcClient : IDisposable
    {
        /// <summary>
        /// Static, so the counter is shared by all client instances; it goes into thread names and
        /// log lines and grows with every start, restarts included.
        /// </summary>
        private static int ThreadNr = 0;
        /// <summary>
        /// Shared by every instance: group read starts, ReadCompleted processing, RenameDataFile
        /// and the disposed flag in Dispose all take this lock, so no two of them overlap across
        /// servers.
        /// </summary>
        public static object SyncStatic = new object();
        /// <summary>
        /// ID des Servers in der Konfigurationsdatei
        /// </summary>
        public ushort OpcServerId;

        private OPCCLIENT_SETTINGS config;
        private OpcClientController oCC;
        private string dataDir;
        ServerHistoryData SHD;
        private Thread opcServerThread;

        /// <summary>
        /// Set true by the reading thread once connecting has been attempted, even if it failed,
        /// and false again when the thread ends.
        /// </summary>
        public bool OPCClientBereit
        {
            get { return oPCClientBereit; }
        }
        /// <summary>
        /// Set true when a group read cannot be started or the thread throws, and false only after
        /// a successful connect.
        /// </summary>
        public bool ServerConnectionLost
        {
            get { return serverConnectionLost; }
        }

        private bool disposed;
        private bool beenden_des_OpcServerThreads_Angefordert;
        private bool oPCClientBereit;
        private bool serverConnectionLost;

        /// <summary>
        /// Number of consecutive read timeouts before the watchdog may restart the thread.
        /// </summary>
        const int MaxReadTimeoutErrors = 3;
        /// <summary>
        /// Counts down from MaxReadTimeoutErrors on each group read timeout and is reset to that
        /// value at thread start and on every completed read; zero means three timeouts in a row
        /// with no read result in between.
        /// </summary>
        public int Count_NoReadEventDetected { get; set; }


        /// <summary>
        /// Per-instance lock used only for DateOfOldestValue, which the callback thread writes and
        /// other threads read.
        /// </summary>
        private object Sync = new object();
        private DateTime dateOfOldestValue;
        public DateTime DateOfOldestValue
        {
            get
            {
                lock (Sync)
                {
                    return dateOfOldestValue;
                }
            }
            set
            {
                lock (Sync)
                {
                    dateOfOldestValue = value;
                }
            }
        }

        /// <summary>
        /// Only stores settings and creates the history store and watchdog timer; no thread runs
        /// until Start_OpcServerThread is called.
        /// </summary>
        public GarnenoOpcClient(ushort OpcServerId, OPCCLIENT_SETTINGS Config, string DataDir, OpcClientController OCC)
        {
            this.OpcServerId = OpcServerId;
            this.config = Config;
            dataDir = DataDir;
            oCC = OCC;
            // The history store gets the same server ID, settings and data directory, so each
            // server writes its own history file.
            SHD = new ServerHistoryData(OpcServerId, Config, DataDir, oCC);

            // Interval of 10 s: how often the watchdog checks whether the reading thread must be
            // restarted.
            ThreadControlTimer = new System.Timers.Timer(10 * 1000.0);
            DateOfOldestValue = DateTime.UtcNow;
        }

        private System.Timers.Timer ThreadControlTimer;

        /// <summary>
        /// Start des OpcServer-Threads
        /// </summary>
        /// <returns>o.k.= 0; im Fehlerfall Fehlercode</returns>
        public OPCErrors Start_OpcServerThread()
        {
            // Creates a fresh thread each call, because a thread object cannot be started twice;
            // also used by the watchdog to restart a thread that has ended.
            try
            {
                ThreadNr++;
                // Cleared before the thread runs, so a stop requested while it starts is kept.
                beenden_des_OpcServerThreads_Angefordert = false;
                opcServerThread = new Thread(DoOpcServerReading);
                opcServerThread.Name = string.Format("OpcServerReadingThread_Server_{0}_{1}", OpcServerId,ThreadNr);
                // STA apartment state is set before Start, the only time it can be set.
                opcServerThread.SetApartmentState(ApartmentState.STA);

                // A background thread does not keep the process alive at exit.
                opcServerThread.IsBackground = true;

                //Thread Priority auf niedrig setzen
                opcServerThread.Priority = ThreadPriority.Lowest; 
                opcServerThread.Start();

                // The watchdog handler is attached only after the thread has started.
                ThreadControlTimer.Elapsed += new ElapsedEventHandler(ThreadControlTimer_Elapsed);

                LogText.Write_Line(Loglevel.Debug, string.Format("{0} wird gestartet!", opcServerThread.Name), TimeMode.Time_ms);
                ThreadControlTimer.Start();
            }
            catch (Exception e)
            {
                LogText.Write_Line(Loglevel.Errors, string.Format("{0} konnte nicht gestartet werden!\n", opcServerThread.Name) + swtools.GetCompleteExceptionMessage(e), TimeMode.Time_ms);
                return OPCErrors.errOpcServerThreadStartFailed;
            }
            return OPCErrors.OK;
        }

        /// <summary>
        /// Runs on a timer pool thread every 10 s while the watchdog is running.
        /// </summary>
        void ThreadControlTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Restart case 1: connection lost and the thread has already cleared its ready flag on
            // exit; case 2: three read timeouts with no completed read in between. In both cases
            // the thread is restarted only if it is no longer alive.
            if ((serverConnectionLost && !oPCClientBereit) || (Count_NoReadEventDetected == 0))
            {
                if (!opcServerThread.IsAlive)
                {
                    Start_OpcServerThread();
                }
            }
        }

        /// <summary>
        /// Stoppt den OpcServer-Thread (egal ob der noch läuft oder nicht)
        /// </summary>
        /// <returns>o.k.= 0; im Fehlerfall Fehlercode</returns>
        public OPCErrors Stop_OpcServerThread()
        {
            // The flag is set and the watchdog stopped first, so the timer cannot start a new
            // thread while the old one is winding down.
            beenden_des_OpcServerThreads_Angefordert = true;
            ThreadControlTimer.Stop();
            ThreadControlTimer.Elapsed -= new ElapsedEventHandler(ThreadControlTimer_Elapsed);
            // A null thread (never started) or one already ended counts as stopped and returns OK.
            if ((opcServerThread != null) && (opcServerThread.IsAlive))
            {
                //Thread ist aktiv => beenden anfordern und warten bis er sich beendet hat
                beenden_des_OpcServerThreads_Angefordert = true;

                Stopwatch TO = new Stopwatch();
                TO.Start();
                bool Timeout = false;
                // Waits until the thread has ended, also one still connecting (oPCClientBereit not
                // yet set), rather than joining; DoEvents keeps a UI caller responsive meanwhile.
                while (opcServerThread.IsAlive && !Timeout)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                    // Polls every 10 ms. The thread's exit path alone sleeps 1 s in its finally
                    // block, so stopping always takes at least that long while the thread is
                    // alive.
                    Timeout = (TO.ElapsedMilliseconds > 10 * 1000); //10s max. Wartezeit, bis der Thread sich beendet hat
                }

                if (Timeout)
                {
                    LogText.Write_Line(Loglevel.Errors, string.Format("OPC-Server {0}: Der OpcServer-Thread konnte nicht beendet werden! ({1})", OpcServerId, OPCErrors.errTimeoutWhenStoppingThread), TimeMode.Time_ms);
                    return OPCErrors.errTimeoutWhenStoppingThread;
                }
            }
            return OPCErrors.OK;
        }

        /// <summary>
        /// Thread body: connect, then poll the groups every 200 ms (1 s in setup mode) until a stop
        /// is requested, the object is disposed, or a read start fails.
        /// </summary>
        private void DoOpcServerReading()
        {
            Calrito_OPC_DaSession Opc = null;
            // The counter starts full, so a new thread is not counted as having timed out.
            Reset_Count_noReadEventDetected();

            //Jeder OpcServer braucht seine Einstellungen
            try
            {
                OPCErrors errorCode = OPCErrors.OK;

                //Neue OPC-DA-Session anlegen
                Opc = new Calrito_OPC_DaSession(OpcServerId, config);

                //Delegate Methode zuweisen, falls es Daten gibt
                Opc.ReadCompleted += new Calrito.OPCToolbox.Client.SessionReadEventHandler(OPC_ReadCompleted);
                
                //OPC initialisieren und verbinden
                errorCode = Opc.Init_and_Connect();

                // Timeout handlers are attached to each group only after connecting, and are
                // removed again in finally after DeInit.
                foreach (Group group in Opc.Groups)
                {
                    group.Read_Timeout += new ReadTimeoutHandler(G_Read_Timeout);//Error-Event-Behandlung
                }

                LogText.Write_Line(Loglevel.Info, string.Format("OPC-Server {0}, Thread {1} gestartet: OPC-Connect, Ergebnis: {2}", OpcServerId, ThreadNr,errorCode), TimeMode.Time_ms);

                // A failed connect leaves serverConnectionLost as it was but still runs the loop;
                // the group read starts then decide whether the connection is treated as lost.
                if (errorCode == OPCErrors.OK)
                {
                    //Connect war erfolgreich
                    serverConnectionLost = false;
                }

                // Ready is set whatever the connect result was, so a thread that is still running
                // never matches the watchdog's lost-and-not-ready case.
                oPCClientBereit = true;

                Thread.Sleep(1000);//1 sek warten bis zum ersten Start des Lesezyklus

                do
                {
                    //Hinweis zu ErrorCodes in Group.Start_Read(): ErrorCodes bereits in Group geprüft, evtl. Aktion durchgeführt.
                    foreach (Group group in Opc.Groups)
                    {
                        if (oCC.BuildCsvFileForSetup > 0) LogText.Write_Line(Loglevel.Debug, "DoOpcServerReading: BuildCsvFileForSetup = " + oCC.BuildCsvFileForSetup.ToString() );

                        // Setup mode forces a read of every group on each pass while
                        // BuildCsvFileForSetup is above 1, ignoring the groups' own cycle times.
                        if (group.IsTimeToStartRead() || (oCC.BuildCsvFileForSetup > 1))
                        {
                            // Held only while the read is started; the results arrive later
                            // through OPC_ReadCompleted, which takes the same lock.
                            lock (SyncStatic)
                            {
                                errorCode = group.Start_Read();
                                LogText.Write_Line(Loglevel.Debug, string.Format("OPC-Server {0}, Thread {1}: Start Read Group {2}: {3}", OpcServerId, ThreadNr, group.ID, errorCode), TimeMode.Time_ms);
                                if (errorCode != OPCErrors.OK)
                                {
                                    serverConnectionLost = true;
                                    beenden_des_OpcServerThreads_Angefordert = true;
                                    LogText.Write_Line(Loglevel.Errors, string.Format("OPC-Server {0}, Thread {1}: Verbindung fehlgeschlagen bzw. verloren  Group {2}: {3}", OpcServerId, ThreadNr, group.ID, errorCode), TimeMode.Time_ms);
                                    // Leaves the foreach, so the remaining groups are skipped; the
                                    // loop condition then ends the thread because the stop flag
                                    // was set.
                                    break;
                                }
                            }
                        }
                    }

                    // Example: a value of 3 gives forced passes at 3 and 2, each followed by a 1 s
                    // pause. At 1 only due groups are read, with 200 ms pauses, and the debug line
                    // at the top of the group loop keeps logging while the value is above 0.
                    if (oCC.BuildCsvFileForSetup > 1)
                    {
                        oCC.BuildCsvFileForSetup--;
                        Thread.Sleep(1000);
                    }
                    else
                    {
                        Thread.Sleep(200);
                    }
                } while (!beenden_des_OpcServerThreads_Angefordert && !disposed);
            }
            catch (Exception e)
            {
                LogText.Write_Line(Loglevel.Errors, string.Format("OPC-Server {0}, Thread {1}: Exception aufgetreten!: {2}", OpcServerId, ThreadNr, e), TimeMode.Time_ms);
                // Like a failed read start: the watchdog starts a new thread.
                serverConnectionLost = true;
            }
            finally
            {
                //Ausgabe zur Kontrolle
                Thread.Sleep(1000);
                // The finally block also runs after an exception, so the ready flag and event
                // handlers are always reset on exit.
                LogText.Write_Line(Loglevel.Info, string.Format("OPC-Server {0}, Thread {1} beendet!",OpcServerId,ThreadNr), TimeMode.Time_ms);

                // Cleared before DeInit so the watchdog sees the thread as no longer ready while
                // it winds down.
                oPCClientBereit = false;

                // Opc is null if the session constructor threw, in which case nothing was
                // subscribed.
                if (Opc != null)
                {
                    // delegate Methode löschen
                    Opc.ReadCompleted -= new Calrito.OPCToolbox.Client.SessionReadEventHandler(OPC_ReadCompleted);
                    Opc.DeInit();
                    foreach (Group group in Opc.Groups)
                    {
                        group.Read_Timeout -= new ReadTimeoutHandler(G_Read_Timeout);//Error-Behandlung-Event löschen
                    }
                }
            }
        }

        
        //-------------------------------------------
        public void Reset_Count_noReadEventDetected()
        {
            // Refills the counter to 3; called at thread start and on each read result.
            Count_NoReadEventDetected = MaxReadTimeoutErrors;
        }

        //-------------------------------------------
        #region OPC-Server read_timeout
        /// <summary>
        /// Behandlung der Fehler, wenn der Read-Cycle nicht gestartet hat (timeout)
        /// </summary>
        /// <param name="G">auslösende Gruppe</param>
        private void G_Read_Timeout(Group G)
        {
            // Stops at 0 rather than going negative, so the watchdog's test for zero stays valid.
            if (Count_NoReadEventDetected > 0) Count_NoReadEventDetected--;
            // Example: the first timeout leaves 2 and logs attempt 1/3; the third reaches 0, adds
            // the error line below and makes the watchdog eligible to restart the thread.
            LogText.Write_Line(Loglevel.Debug, string.Format("FEHLER! Der Leseaufruf für die Datenpunkte der Gruppe {0} ist fehlgeschlagen! ({1}/{2} Versuchen bis Anwendung beendet wird!", G.ID, MaxReadTimeoutErrors - Count_NoReadEventDetected, MaxReadTimeoutErrors), TimeMode.Time_ms);

            if (Count_NoReadEventDetected == 0)
            {
                LogText.Write_Line(Loglevel.Errors, string.Format("FEHLER! Der Leseaufruf für die Datenpunkte der Gruppe {0} ist {1} mal fehlgeschlagen!", G.ID, MaxReadTimeoutErrors), TimeMode.Time_ms);
            }
        }
        #endregion OPC-Server read_timeout

        //-------------------------------------------
        public OPCErrors RenameDataFile()
        {
            // Runs under SyncStatic so the file is not renamed while ReadCompleted is writing
            // entries to it.
            lock (SyncStatic)
            {
                // The history store returns null on success and an exception otherwise; this maps
                // that to an error code.
                if (SHD.RenameDataFile() == null)
                {
                    return OPCErrors.OK;
                }
                return OPCErrors.errRenameDataFileFailed;
            }
        }

        //-------------------------------------------
        public OPCErrors DeleteDataFile()
        {
            // Same null-means-success mapping as RenameDataFile, but done without taking
            // SyncStatic.
            if (SHD.DeleteDataFile() == null)
            {
                return OPCErrors.OK;
            }
            return OPCErrors.errDeleteDataFileFailed;
        }

        //-------------------------------------------
        /// <summary>
        /// Dies ist der Delegate für die zyklischen Anfragen
        /// </summary>
        private void OPC_ReadCompleted(Calrito.OPCToolbox.Client.DaSession aDaSession, UInt32 executionContext, string[] itemIDs, string[] itemPaths, Calrito.OPCToolbox.ValueQT[] values, int[] results, int result)
        {
            LogText.Write_Line(Loglevel.Debug, string.Format("OPC-Server {0}, Thread {1}: Read Complete Group {2}", OpcServerId, ThreadNr, executionContext), TimeMode.Time_ms);
            
            // Serialized with read starts and renames of all servers; the OPC library calls this
            // on its own thread.
            lock (SyncStatic)
            {
                try
                {
                    int i = 0;
                    int LogWrites = 0;
                    // Reset to MaxValue so that the minimum qualifying timestamp of this batch
                    // wins; if no value qualifies, MaxValue remains.
                    DateOfOldestValue = DateTime.MaxValue;

                    // Any completed read proves the connection works, so the timeout counter is
                    // refilled.
                    Reset_Count_noReadEventDetected();

                    foreach (Calrito.OPCToolbox.ValueQT valueQT in values)
                    {
                        // Timestamps on or before 2 Jan 1980 are left out of the oldest-value
                        // search.
                        if (valueQT.TimeStamp > new DateTime(1980,1,2) && valueQT.TimeStamp < DateOfOldestValue)
                        {
                            DateOfOldestValue = valueQT.TimeStamp;
                        }
                        // itemIDs and values are read in step, using the running index i.
                        string ItemId = itemIDs[i];
                        //1.Schreiben in die temporäre Serverpuffer-Datei
                        if (SHD.Write_Entry(executionContext, ItemId, valueQT) == OPCErrors.errDatasetWithThisTimeStampExists)
                        {
                            // A duplicate timestamp ends the batch: the later items are neither
                            // written nor logged, although this value's timestamp was already
                            // counted above.
                            break;
                        }

                        Loglevel logLevel;
                        // Values of any quality other than GOOD are logged at error level; good
                        // ones only at debug level.
                        if (valueQT.Quality != Calrito.OPCToolbox.EnumQuality.GOOD)
                        {
                            logLevel = Loglevel.Errors;
                        }
                        else
                        {
                            logLevel = Loglevel.Debug;
                        }
                        if (valueQT.Data != null)
                        {
                            // Doubles and floats are printed with three decimals; any other type
                            // uses its own ToString.
                            if (valueQT.Data.GetType() == typeof(double))
                            {
                                if (LogText.Write_Line(logLevel,
                                    string.Format("    {0,-70}, {1}: {2,15} {3}"
                                        , ItemId, valueQT.TimeStamp.ToLocalTime().ToString("HH:mm:ss.fff")
                                        , ((double)valueQT.Data).ToString("F3"), valueQT.Quality.ToString()), TimeMode.Time_ms)) LogWrites++;
                            }
                            else if (valueQT.Data.GetType() == typeof(float))
                            {
                                if (LogText.Write_Line(logLevel,
                                    string.Format("    {0,-70}, {1}: {2,15} {3}",
                                      ItemId, valueQT.TimeStamp.ToLocalTime().ToString("HH:mm:ss.fff")
                                    , ((float)valueQT.Data).ToString("F3"), valueQT.Quality.ToString()), TimeMode.Time_ms)) LogWrites++;
                            }
                            else
                            {
                                if (LogText.Write_Line(logLevel,
                                    string.Format("    {0,-70}, {1}: {2,15} {3}", 
                                        ItemId, valueQT.TimeStamp.ToLocalTime().ToString("HH:mm:ss.fff")
                                        , valueQT.Data.ToString(), valueQT.Quality.ToString()), TimeMode.Time_ms)) LogWrites++;
                            }
                        }
                        else
                        {
                            // A value with no data is always logged as an error, showing ??? in
                            // place of the value.
                            if (LogText.Write_Line(Loglevel.Errors,
                                      string.Format("    {0,-70}, {1}: {2,15} {3}"
                                        , ItemId,
                                          valueQT.TimeStamp.ToLocalTime().ToString("HH:mm:ss.fff"),
                                          "???", valueQT.Quality.ToString()), TimeMode.Time_ms)) LogWrites++;
                        }
                        i++;
                    }

                    // Adds one blank info line after a batch that produced at least one log line.
                    if (LogWrites++ > 0) LogText.Write_Line(Loglevel.Info, String.Empty);
                }
                catch (Exception e)
                {
                    LogText.Write_Line(Loglevel.Errors, swtools.GetCompleteExceptionMessage(e), TimeMode.Time_ms);
                }
            }
        }

        #region IDispose

        /// <summary>
        /// Repeated calls are harmless: after the first, disposed is true and both steps are
        /// skipped.
        /// </summary>
        public void Dispose()
        {
            // Stopped outside SyncStatic: the reading thread takes that lock to start a group read.
            if (!disposed) Stop_OpcServerThread();
            // Setting disposed also ends the reading loop if a thread is still running after the
            // stop timed out.
            lock (SyncStatic)
            {
                if (!disposed)
                {
                    disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }
        #endregion
    }
}
