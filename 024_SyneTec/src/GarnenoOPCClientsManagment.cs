/*
 * Runs the OPC client side of the program. The constructor activates the OPC licence and starts a
 * 10-second watchdog. Start loads the settings file, starts one GarnenoOpcClient thread per
 * configured server plus a CsvExport thread, and arms two file watchers. A changed settings file
 * restarts everything through Stop and Start when its Config_Version differs, and a changed ini
 * file is passed to the OpcClientController, which can switch into setup mode. The controller oCC
 * and the settings are shared with every client and the exporter. Errors in the watchdog and
 * watcher paths are logged and turned into CloseRequested instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Calrito.OPCToolbox;
using Calrito.OPCToolbox.Client;
using SWTOOLS;
using MireTo;
using ConfigFile;

namespace SyneTec
{
    public class GarnenoOPCClientsManagment
    {
        /// <summary>
        /// Watchdog period in milliseconds, used as both the first delay and the period, so the
        /// watchdog first fires 10 s after construction.
        /// </summary>
        const int WatchdogIntervall = 10000;

        private string configFileName;
        private string configFilePath;
        private OPCCLIENT_SETTINGS config;
        /// <summary>
        /// Holds only clients whose server thread started. The same list object is handed to
        /// CsvExport, so Start and Stop clear it instead of replacing it.
        /// </summary>
        List<GarnenoOpcClient> GarnenoOpcClients;
        CsvExport csvExport;
        OpcClientController oCC;
        /// <summary>
        /// Recreated by each Start. Its Changed event drives FSW_Changed.
        /// </summary>
        FileSystemWatcher FSW_OPCConfig;
        /// <summary>
        /// Raises Changed and Created for the ini file. Its events are switched off around the oCC
        /// calls in UpdateIni and WriteOldestValueReadTimeStamp, then restored to their prior
        /// state.
        /// </summary>
        FileSystemWatcher FSW_IniFile;
        Timer WatchdogTimer;
        /// <summary>
        /// Serializes the watcher handlers: the events of one write can be raised on several threads
        /// at once (Mono), and two restarts or ini updates must not run side by side.
        /// </summary>
        private readonly object FSW_Sync = new object();

        /// <summary>
        /// Counter used by GetInfoString: how many datapoints refer to one DS_Id.
        /// </summary>
        class DSinfo
        {
            public int ID;
            public int AnzahlDPs;

            public DSinfo(int ID, int AnzahlDPs)
            {
                this.ID = ID;
                this.AnzahlDPs = AnzahlDPs;
            }
        }

        public bool IsRunning
        {
            get;
            set;
        }

        /// <summary>
        /// This class only ever sets it to true. That happens in the watchdog, in either watcher
        /// handler on an exception, or when the controller requests closing.
        /// </summary>
        public bool CloseRequested
        {
            get;
            set;
        }

        /// <summary>
        /// UpdateIni runs before any watcher exists, so its null checks skip the toggling. A
        /// licence activation code other than 0 is only logged and does not stop construction. The
        /// watchdog starts here but does nothing until Start has created csvExport.
        /// </summary>
        public GarnenoOPCClientsManagment()
        {
            GarnenoOpcClients = new List<GarnenoOpcClient>();
            IsRunning = false;
            oCC = new OpcClientController();
            UpdateIni(string.Empty);

            int iret = Calrito_OPC_DaSession.Activate_OPC_Licence();
            if (iret == 0)
                LogText.Write_Line(Loglevel.Info, "OK! OPC-Client-Lizenz erfolgreich aktiviert!", TimeMode.Time_Date_s);
            else
                LogText.Write_Line(Loglevel.Errors, string.Format("FEHLER! OPC-Client-Lizenz konnte nicht aktiviert werden! (Fehlercode {0})", iret), TimeMode.Time_Date_s);

            TimerCallback tcb = Watchdog;
            WatchdogTimer = new Timer(tcb, null, WatchdogIntervall, WatchdogIntervall);
        }

        private int MaxIntervalValueRead_old;
        private int IntervalCsvImport_old;

        /// <summary>
        /// Holds ini-watcher events off while the controller records the timestamps and intervals,
        /// then restores whatever enabled state the watcher had. Requires Start to have created
        /// FSW_IniFile.
        /// </summary>
        public bool WriteOldestValueReadTimeStamp(DateTime TimeStampOldestValueRead, DateTime TimeStampLastCsvExport, 
                                                  int MaxIntervalValueRead, int IntervalCsvImport)
        {
            bool b = FSW_IniFile.EnableRaisingEvents;
            FSW_IniFile.EnableRaisingEvents = false;
            bool ret = oCC.WriteOldestValueReadTimeStamp(TimeStampOldestValueRead, TimeStampLastCsvExport,
                                                         MaxIntervalValueRead, IntervalCsvImport);
            FSW_IniFile.EnableRaisingEvents = b;
            return ret;
        }

        /// <summary>
        /// Disables its timer first so a slow run cannot overlap the next tick, and rearms it at
        /// the end on every path. The oldest read time starts at UtcNow and drops to the earliest
        /// DateOfOldestValue of any running client; for example, clients whose oldest values are 2
        /// and 5 minutes old give the 5-minute-old time.
        /// </summary>
        private void Watchdog(object StateInfo)
        {
            WatchdogTimer.Change(Timeout.Infinite, Timeout.Infinite);
            // csvExport stays null until Start gets past loading the config. Once it is set,
            // FSW_IniFile also exists for the write below.
            if (csvExport == null)
            {
                WatchdogTimer.Change(WatchdogIntervall, WatchdogIntervall);
                return;
            }
            try
            {
                DateTime TimeStampOldestValueRead = DateTime.UtcNow;
                foreach (GarnenoOpcClient opcClient in GarnenoOpcClients)
                {
                    if (opcClient.DateOfOldestValue < TimeStampOldestValueRead)
                        TimeStampOldestValueRead = opcClient.DateOfOldestValue;
                    // In normal mode (BuildCsvFileForSetup 0), a client whose
                    // Count_NoReadEventDetected is 0 requests a close. In any other mode the
                    // counter is reset on each tick and no close is requested.
                    if (oCC.BuildCsvFileForSetup == 0)
                    {
                        if (opcClient.Count_NoReadEventDetected == 0)
                        {
                            CloseRequested = true;
                        }
                    }
                    else
                    {
                        opcClient.Reset_Count_noReadEventDetected();
                    }
                }

                // Both intervals come from the config field. FSW_Changed replaces that field only
                // through a restart via Start.
                int MaxIntervalValueRead = config.GetMaxUsedInterval();
                int IntervalCsvImport = config.GetIntervallCsvImport();

                WriteOldestValueReadTimeStamp(TimeStampOldestValueRead, csvExport.LastDateCsvExport, 
                                              MaxIntervalValueRead, IntervalCsvImport);
            }
            catch (Exception ex) 
            {
                // Any failure here, including one from a client or the controller, is logged and
                // becomes a close request. The timer is still rearmed below.
                LogText.Write_Line(Loglevel.Errors, swtools.GetCompleteExceptionMessage(ex), TimeMode.Time_Date_s);
                CloseRequested = true;
            }
            WatchdogTimer.Change(WatchdogIntervall, WatchdogIntervall);
        }

        /// <summary>
        /// Runs under FSW_Sync because one save can raise several Changed events. The file is
        /// re-read into a separate object, and the running config is only swapped when the version
        /// changed and the client is running: Stop, a 1 s pause, then Start. If Stop does not
        /// return OK, no restart is tried and the client stays stopped, since Stop clears
        /// IsRunning.
        /// </summary>
        private void FSW_Changed(object sender, FileSystemEventArgs e)
        {
            lock (FSW_Sync)
            try
            {
                configFileName = FOpcTools.GetOpcClientConfigFileName();
                OPCCLIENT_SETTINGS newConfig;
                // Either way, the shared OpcClientSettings member is replaced (with defaults on
                // failure, per LoadConfigFile) while the config field keeps its object. A failed
                // load is otherwise ignored here.
                Exception ex = LoadConfigFile(configFileName, out newConfig);
                if (ex == null)
                {
                    // The info string is built from the still-active config field, not from
                    // newConfig.
                    UpdateIni(GetInfoString());
                    if (newConfig.Config_Version != config.Config_Version)
                    {
                        LogText.Write_Line(Loglevel.Info, "Die Konfiguration des OPC-Clients hat sich geändert!", TimeMode.Time_Date_s);
                        if (IsRunning)
                        {
                            if (Stop() == OPCErrors.OK)
                            {
                                System.Threading.Thread.Sleep(1000);
                                // Start reloads the file itself and builds new watchers, clients
                                // and an exporter. Its result is only logged.
                                OPCErrors oPCErrors = Start();
                                if (oPCErrors == OPCErrors.OK)
                                {
                                    LogText.Write_Line(Loglevel.Info, "Der OPC-Client wurde erfolgreich neu gestartet!", TimeMode.Time_Date_s);
                                }
                                else
                                {
                                    LogText.Write_Line(Loglevel.Info, string.Format("Beim Start des OPC-Clients ist der Fehler {0} aufgetreten!", oPCErrors), TimeMode.Time_Date_s);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogText.Write_Line(Loglevel.Errors, swtools.GetCompleteExceptionMessage(ex), TimeMode.Time_Date_s);
                CloseRequested = true;
            }
        }

        /// <summary>
        /// Returns the controller's exception instead of throwing. The watcher's previous enabled
        /// state is restored, so a call made while events are off (as in
        /// FSW_IniFile_ChangedOrCreated) leaves them off.
        /// </summary>
        private Exception UpdateIni(string Info)
        {
            bool b = false;
            if (FSW_IniFile != null)
            {
                b = FSW_IniFile.EnableRaisingEvents;
                FSW_IniFile.EnableRaisingEvents = false;
            }
            Exception ret = oCC.Update(Info);
            if (FSW_IniFile != null)
            {
                FSW_IniFile.EnableRaisingEvents = b;
            }
            return ret;
        }

        /// <summary>
        /// Must run before Stop and before the watchdog does any work. If the config fails to load,
        /// it returns errConfigLoadFailed with no threads started and the ini watcher created but
        /// disabled, and the config field then holds the default settings object.
        /// </summary>
        public OPCErrors Start()
        {
            FOpcTools.Write_Info(string.Empty);
            //der FileSystemWatcher wird benötigt, um den Debug-Mode ggf. zu aktivieren
            string opcClientIniFileName = FOpcTools.GetOpcClientIniFileName();
            // Created with events off and only enabled after the clients, the exporter and the
            // initial controller writes exist, so no ini event is handled before that.
            FSW_IniFile = new FileSystemWatcher(Path.GetDirectoryName(opcClientIniFileName), Path.GetFileName(opcClientIniFileName));
            FSW_IniFile.Changed += new FileSystemEventHandler(FSW_IniFile_ChangedOrCreated);
            FSW_IniFile.Created += new FileSystemEventHandler(FSW_IniFile_ChangedOrCreated);
            FSW_IniFile.EnableRaisingEvents = false;
            configFilePath = Path.GetDirectoryName(FOpcTools.GetOpcClientConfigFileName());
            if (!Directory.Exists(configFilePath))
                Directory.CreateDirectory(configFilePath);
            configFileName = FOpcTools.GetOpcClientConfigFileName();
            Exception exConfigFile = LoadConfigFile(configFileName, out config);
            if (exConfigFile != null)
            {
                LogText.Write_Line(Loglevel.Errors, "Die Konfiguration des OPC-Clients konnte nicht geladen werden!\n" + swtools.GetCompleteExceptionMessage(exConfigFile), TimeMode.Time_Date_s);
                return OPCErrors.errConfigLoadFailed;
            }

            OPCErrors oPCErrors = OPCErrors.OK;

            //Aufruf der Verbindungs-Threads
            string dataDir = Path.Combine(configFilePath, "DATA\\");
            GarnenoOpcClients.Clear();
            foreach (OPCSERVER opcServerSetting in config.OpcServers)
            {
                // Each server gets its own client on the shared config and controller. A client
                // whose thread fails to start is not added, so neither the watchdog nor the CSV
                // export sees it.
                GarnenoOpcClient opcClient = new GarnenoOpcClient(opcServerSetting.ID, config, dataDir, oCC);
                oPCErrors = opcClient.Start_OpcServerThread();
                if (oPCErrors == OPCErrors.OK)
                    GarnenoOpcClients.Add(opcClient);
            }

            //Aufruf des Thread für den bedarfsbasierten CSV-Export
            csvExport = new CsvExport(config, dataDir, GarnenoOpcClients, oCC);
            // The exporter gets the live client list, so it works on exactly the clients started
            // above.
            OPCErrors iret_ced = csvExport.Start_CsvExportThread();

            IsRunning = true;

            FSW_OPCConfig = new FileSystemWatcher(configFilePath, Path.GetFileName(configFileName));
            FSW_OPCConfig.Changed += new FileSystemEventHandler(FSW_Changed);
            FSW_OPCConfig.EnableRaisingEvents = true;

            // This write happens before the ini watcher is enabled, so it raises no ini event.
            WriteOldestValueReadTimeStamp(DateTime.UtcNow, DateTime.UtcNow,
                                          9999, 9999);
            FSW_IniFile.EnableRaisingEvents = true;
            UpdateIni(GetInfoString());
            
            // A non-OK value from the client loop is returned in preference to the exporter's
            // result. Otherwise the exporter's result is returned, whether or not it is OK.
            if (oPCErrors != OPCErrors.OK)
                return oPCErrors;
            else
                return iret_ced;
        }

        /// <summary>
        /// Counts datapoints per DS_Id in first-seen order and joins them as
        /// "DS&lt;id&gt;:&lt;count&gt;DPs;". For example, DS_Ids 1, 1, 2 give "DS1:2DPs;DS2:1DPs;".
        /// With no config or no datapoints the result is an empty string.
        /// </summary>
        private string GetInfoString()
        {
            List<DSinfo> dsInfos = new List<DSinfo>();
            if (config != null)
            {
                foreach (DATAPOINT DP in config.DataPoints)
                {
                    DSinfo dsInfo = dsInfos.Find(x => x.ID == DP.DS_Id);
                    if (dsInfo != null)
                        dsInfo.AnzahlDPs++;
                    else
                    {
                        dsInfo = new DSinfo(DP.DS_Id, 1);
                        dsInfos.Add(dsInfo);
                    }
                }
                string info = string.Empty;
                foreach (DSinfo dsInfo in dsInfos)
                {
                    info += "DS" + dsInfo.ID.ToString() + ":" + dsInfo.AnzahlDPs.ToString() + "DPs;";
                }
                return info;
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// The watcher is disabled before the lock is taken, so events raised while a handler waits
        /// or runs are dropped rather than queued. It is re-enabled at the end, even after an
        /// exception. The mode is read before UpdateIni so the comparison below detects a change
        /// made by that update.
        /// </summary>
        private void FSW_IniFile_ChangedOrCreated(object sender, FileSystemEventArgs e)
        {
            FSW_IniFile.EnableRaisingEvents = false;
            lock (FSW_Sync)
            try
            {
                bool bChangeToNormal = oCC.BuildCsvFileForSetup == 0;
                UpdateIni(GetInfoString());
                //Aktionen, wenn der neue zweite Modus für das Setup gilt
                if (bChangeToNormal && oCC.BuildCsvFileForSetup > 0)
                {
                    LogText.Write_Line(Loglevel.Debug, "OCC-FSW_IniFile_ChangedOrCreated 1:  BuildCsvFileForSetup = " + oCC.BuildCsvFileForSetup.ToString());
                    string dataDir = Path.Combine(configFilePath, "DATA\\");
                    //ggf.alte temporäre Datendateien löschen!
                    try
                    {
                        string[] oldDataFiles = Directory.GetFiles(dataDir, "*" + ServerHistoryData.DataFilenameExtForFastData);
                        foreach (string file in oldDataFiles)
                        {
                            string filename = Path.Combine(dataDir, file);
                            File.Delete(filename);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogText.Write_Line(Loglevel.Errors, string.Format("Alte Datendateien konnten nicht gelöscht werden!\n{0}",
                            swtools.GetCompleteExceptionMessage(ex)), TimeMode.Time_Date_s);
                    }
                }
                LogText.Write_Line(Loglevel.Debug, "OCC-FSW_IniFile_ChangedOrCreated 2:  BuildCsvFileForSetup = " + oCC.BuildCsvFileForSetup.ToString(), TimeMode.Time_Date_s);
                // A close request from the controller is copied to this class and is never cleared
                // here.
                if (oCC.CloseRequested)
                {
                    CloseRequested = true;
                    LogText.Write_Line(Loglevel.Debug, "OCC-FSW_IniFile_ChangedOrCreated 3:  CloseRequested = TRUE", TimeMode.Time_Date_s);
                }
            }
            catch (Exception ex)
            {
                LogText.Write_Line(Loglevel.Errors, swtools.GetCompleteExceptionMessage(ex), TimeMode.Time_Date_s);
                CloseRequested = true;
            }
            FSW_IniFile.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Requires a completed Start, because it uses FSW_OPCConfig and csvExport without null
        /// checks. The handlers are removed through new delegate instances, which works because
        /// delegates with the same target and method compare equal. The config watcher is only
        /// unsubscribed, not disabled, and IsRunning becomes false whatever the exporter returns.
        /// </summary>
        public OPCErrors Stop()
        {
            FSW_IniFile.EnableRaisingEvents = false;
            FSW_OPCConfig.Changed -= new FileSystemEventHandler(FSW_Changed);
            FSW_IniFile.Changed -= new FileSystemEventHandler(FSW_IniFile_ChangedOrCreated);
            FSW_IniFile.Created -= new FileSystemEventHandler(FSW_IniFile_ChangedOrCreated);

            FOpcTools.Write_Info(string.Empty);

            //Nachricht an den/die Thread/s der OPC-Verbindung/en
            foreach (GarnenoOpcClient opcClient in GarnenoOpcClients)
            {
                // Each client thread is stopped before the list is cleared, and the return values
                // are not checked.
                opcClient.Stop_OpcServerThread();
            }
            GarnenoOpcClients.Clear();

            //Nachricht an den Thread für den bedarfsbasierten CSV-Export
            OPCErrors oPCErrors = csvExport.Stop_CsvExportThread();
            IsRunning = false;
            return oPCErrors;
        }

        /// <summary>
        /// On load failure the out value is a freshly created default settings object, which
        /// Create_OpcClientSettings also makes the shared OpcClientSettings member.
        /// </summary>
        private Exception LoadConfigFile(string FileName, out OPCCLIENT_SETTINGS OpcConfig)
        {
            object obj;
            Exception ex = Config_File.LoadFromFile(FileName, typeof(OPCCLIENT_SETTINGS), out obj);
            if (ex == null)
            {
                OpcConfig = (OPCCLIENT_SETTINGS)obj;
                OPCCLIENTSETTINGS_MEMBER.OpcClientSettings = OpcConfig;
            }
            else
            {
                OpcConfig = OPCCLIENT_SETTINGS.Create_OpcClientSettings();
            }
            return ex;
        }
    }



}
