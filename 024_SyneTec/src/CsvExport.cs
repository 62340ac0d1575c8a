/*
 * Runs a background loop that, when a configured time interval has passed or when the controller
 * requests a setup build, writes the OPC clients' collected values into a CSV file and hands that
 * file to the external DatenLoader program, once for each used data collector.
 * Start_CsvExportThread computes the first due time and starts the loop in DoCsvExport.
 * Stop_CsvExportThread and Dispose end the loop through flags that it checks between runs. The
 * result of each run decides whether the CSV file and the clients' data files are deleted or kept
 * for the next interval. LastDateCsvExport is updated after exports that had data and after a
 * loader timeout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Xml.Serialization;
using System.Windows.Forms;

using TalriTra;
using SWTOOLS;
using ConfigFile;
using MireTo;


namespace SyneTec
{
    /// <summary>
    /// Owns at most one worker thread per start. The flags below are written by one thread and read
    /// by the other without a lock; only LastDateCsvExport goes through Sync.
    /// </summary>
    internal class CsvExport : IDisposable
    {
        /// <summary>
        /// File inside dataDir that the regular export writes, hands to the loader and deletes
        /// after a finished run.
        /// </summary>
        public static string CsvFilename = "OPC_Export.csv";
        /// <summary>
        /// Setup builds write this separate file, so they never overwrite a pending regular export
        /// file.
        /// </summary>
        public static string CsvFilenameForSetup = "OPC_Export_Setup.csv";
        private Thread csvExportThread;
        /// <summary>
        /// Static, so each start within the process gets a new number in the thread name:
        /// CsvExportThread_1, then CsvExportThread_2, and so on.
        /// </summary>
        private static int ThreadNr = 0;
        /// <summary>
        /// Due time of the next export, compared against DateTime.UtcNow in IsTimeToExport. It is
        /// set before the thread starts and again at the start of each triggered run.
        /// </summary>
        private DateTime nextTimeStampRead;
        private bool disposed;
        /// <summary>
        /// True while the loop in DoCsvExport runs; Stop_CsvExportThread waits for it to turn
        /// false.
        /// </summary>
        private bool csvExportThreadBereit;
        /// <summary>
        /// Set by Stop_CsvExportThread; the loop reads it only after each 200 ms pause, never in
        /// the middle of a run.
        /// </summary>
        private bool beenden_des_CsvExportThreads_Angefordert;
        private ConfigFile.TIMEEVENT_INTERVAL csvExportIntervall;
        private List<GarnenoOpcClient> garnenoOpcClients;
        private OpcClientController oCC;
        private DateTime lastDateCsvExport;
        private ConfigFile.OPCCLIENT_SETTINGS config;
        private string dataDir;
        public bool CsvExportThreadBereit { get { return csvExportThreadBereit; } }
        /// <summary>
        /// Guarded by Sync because the worker thread writes it while it runs.
        /// </summary>
        public DateTime LastDateCsvExport
        {
            get { lock (Sync) { return lastDateCsvExport; } }
            set { lock (Sync) { lastDateCsvExport = value; } }
        }
        /// <summary>
        /// Lock object shared by LastDateCsvExport and Dispose.
        /// </summary>
        public object Sync = new object();


        //===================================================================
        public CsvExport(ConfigFile.OPCCLIENT_SETTINGS Config, string DataDir, List<GarnenoOpcClient> GarnenoOpcClients, OpcClientController OCC)
        //===================================================================
        {
            config = Config;
            dataDir = DataDir;
            garnenoOpcClients = GarnenoOpcClients;
            oCC = OCC;
            // Starts as the construction time, so the property has a value before the first
            // export.
            LastDateCsvExport = DateTime.UtcNow;
        }

        //===================================================
        public OPCErrors Start_CsvExportThread()
        //===================================================
        {
            try
            {
                ThreadNr++;
                csvExportThread = new Thread(new ThreadStart(DoCsvExport));
                csvExportThread.Name = String.Format("CsvExportThread_{0}", ThreadNr);
                // Single-threaded apartment and background thread, so it does not keep the process
                // alive at exit; it runs at the lowest priority.
                csvExportThread.SetApartmentState(ApartmentState.STA);
                csvExportThread.IsBackground = true;
                csvExportThread.Priority = ThreadPriority.Lowest;
                LogText.Write_Line(Loglevel.Debug, String.Format("{0} wird gestartet!", csvExportThread.Name), TimeMode.Time_Date_ms);
                // The as cast yields null when the event found is not a TIMEEVENT_INTERVAL.
                // Together with a null result from Find, that leads to the default below.
                csvExportIntervall = TIMEEVENT.Find(config.BasicSettings.CSV_Import_TimeEvent_ID) as TIMEEVENT_INTERVAL;
                if (csvExportIntervall == null)
                {
                    LogText.Write_Line(Loglevel.Errors, String.Format("{0}: Es konnte kein CSV-Export-Intervall ermittelt werden!\nEs wird ein Standard-Intervall von 3600Sek. verwendet!", csvExportThread.Name),
                        TimeMode.Time_Date_ms);
                    // Fallback interval of 3600 seconds, matching the log text above.
                    csvExportIntervall = new TIMEEVENT_INTERVAL { ID = 8, Interval = 3600, Start = 1044576000 };
                }
                // Interval seconds times 10,000,000 ticks per second; for example, 3600 s gives
                // 36,000,000,000 ticks, one hour. It is computed before Start so that the loop has
                // a due time on its first pass.
                nextTimeStampRead = FTools.GetTimeStampNextIntervall(swtools.Time1980ToTime(csvExportIntervall.Start), 
                    new TimeSpan((long)csvExportIntervall.Interval * 10000000)); //Interval in Ticks (Ticks = Auflösung von .Net für DateTime = 100 nsec!)
                csvExportThread.Start();
            }
            catch (Exception ex)
            {
                LogText.Write_Line(Loglevel.Errors, string.Format("{0} konnte nicht gestartet werden!\n", csvExportThread.Name) +
                    swtools.GetCompleteExceptionMessage(ex),
                    TimeMode.Time_Date_ms);
                return OPCErrors.errOpcServerThreadStartFailed;
            }
            return OPCErrors.OK;
        }



        //============================================
        public OPCErrors Stop_CsvExportThread()
        //============================================
        {

            // A thread that never started or has already ended counts as stopped, and the method
            // returns OK.
            if (csvExportThread != null && csvExportThread.IsAlive)
            {
                LogText.Write_Line(Loglevel.Debug, String.Format("{0} wird beendet...", csvExportThread.Name), TimeMode.Time_Date_ms);
                beenden_des_CsvExportThreads_Angefordert = true;

                Stopwatch sw = new Stopwatch();
                sw.Start();
                bool timeout = false;
                // Polls every 10 ms for up to 10 s and pumps Windows messages with DoEvents while
                // it waits. The worker sees the stop flag only between runs, and each loader call
                // in a run can take up to 120 s. A stop during an export can therefore reach this
                // timeout.
                while (csvExportThreadBereit && (!timeout))
                {
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(10);
                    timeout = sw.ElapsedMilliseconds > 10000;
                }
                // On timeout the stop flag stays set, so the worker still leaves after its current
                // run.
                if (timeout)
                {
                    LogText.Write_Line(Loglevel.Errors, String.Format("Der CsvExport-Thread konnte nicht beendet werden! ({0})", OPCErrors.errTimeoutWhenStoppingThread),
                        TimeMode.Time_Date_ms);
                    return OPCErrors.errTimeoutWhenStoppingThread;
                }
                else
                {
                    LogText.Write_Line(Loglevel.Info, String.Format("{0} erfolgreich beendet!", csvExportThread.Name), TimeMode.Time_Date_ms);
                }
            }
            return OPCErrors.OK;
        }


        //--------------------------------
        private void SetNextIntervallStart()
        //--------------------------------
        {
            // Recomputes the due time from the same start and interval that were used when the
            // thread started.
            nextTimeStampRead = FTools.GetTimeStampNextIntervall(swtools.Time1980ToTime(csvExportIntervall.Start), 
                new TimeSpan((long)csvExportIntervall.Interval * 10000000)); //Interval in Ticks (Ticks = Auflösung von .Net für DateTime = 100 nsec!)
        }

        //---------------------------------------------
        public bool IsTimeToExport()
        //---------------------------------------------
        {
            // Allows one second past the due time; with a due time of 12:00:00, the export starts
            // on the first check after 12:00:01.
            return DateTime.UtcNow > nextTimeStampRead.AddSeconds(1);
        }

        //========================
        private void DoCsvExport()
        //========================
        {
            // Cleared when the thread starts, so a stop request left from an earlier thread does
            // not end this one at once.
            beenden_des_CsvExportThreads_Angefordert = false;
            try
            {
                csvExportThreadBereit = true;
                LogText.Write_Line(Loglevel.Info, String.Format("CSV-Export-Thread {0} gestartet!", csvExportThread.Name), TimeMode.Time_Date_ms);
                // A pass runs one export when BuildCsvFileForSetup is 1 (a setup build, which
                // ignores the timer) or when it is 0 and the due time has passed; any other value
                // triggers nothing. After that the pass sleeps 200 ms. The loop ends on a stop
                // request, after Dispose, or on an exception.
                do
                {
                    //Sollzeit des nächsten CSV-Exports prüfen und ggf. die vorhandenen Opc-Daten im Thread in die Datei schreiben
                    if ((IsTimeToExport() && (oCC.BuildCsvFileForSetup == 0)) || (oCC.BuildCsvFileForSetup == 1))
                    {
                        uint exportedDataCount;
                        // Done first, before the early continue below, so every triggered run
                        // moves the due time on by one interval.
                        SetNextIntervallStart();
                        LogText.Write_Line(Loglevel.Info, String.Empty);
                        if (oCC.BuildCsvFileForSetup == 1)
                            LogText.Write_Line(Loglevel.Info, "Erstellen der CSV-Datei zur Konfiguration des virtuellen Gerätes gestartet...", TimeMode.Time_Date_ms);
                        else
                            LogText.Write_Line(Loglevel.Info, "Automatischer CSV-Export gestartet...", TimeMode.Time_Date_ms);

                        // Setup builds skip the data-file handling and the loader; they only write
                        // CsvFilenameForSetup.
                        if (oCC.BuildCsvFileForSetup != 1)
                        {
                            // With no in-use file for any server, nothing has been recorded to
                            // export. In a do-while, continue jumps straight to the loop condition
                            // and skips the 200 ms sleep and the stop check. The due time has
                            // already moved on, so the next pass does not export again.
                            if (!MinOneDataFileInUseExists())
                            {
                                LogText.Write_Line(Loglevel.Errors, String.Format("Es sind keine Daten für den CSV-Export vorhanden! Es wird kein Export ausgeführt!"),
                                    TimeMode.Time_Date_ms);
                                continue;//while-Schleife neu starten
                            }

                            // The clients' current data files are renamed for this export only
                            // when no export file is left from an earlier run. If leftover export
                            // files exist, those are exported first and the current data waits for
                            // the next interval.
                            if (!MinOneDataFileForCsvExportExists())
                            {
                                foreach (GarnenoOpcClient garnenoOpcClient in garnenoOpcClients)
                                {
                                    garnenoOpcClient.RenameDataFile();
                                }
                            }
                            else
                            {
                                LogText.Write_Line(Loglevel.Errors, String.Format("Die DAT-Dateien für den letzen CSV-Export existieren immer noch!\nEs wird jetzt versucht diese Dateien zu importieren. Die aktuellen Daten werden erst zum nächsten Intervall exportiert.",
                                        CsvFilename), TimeMode.Time_Date_ms);
                            }
                        }
                        // In normal mode this writes CsvFilename from the export data files.
                        // exportedDataCount counts only good-quality values.
                        OPCErrors exportResult = CreateCSVFile(out exportedDataCount);
                        if (exportResult == OPCErrors.OK)
                        {
                            if (oCC.BuildCsvFileForSetup != 1)
                            {
                                // A file without any good value is not sent to the loader.
                                if (exportedDataCount > 0)
                                {
                                    // Runs the loader once for each used collector, using the file
                                    // just written.
                                    exportResult = ExportCsvFileToTeltatec();
                                }
                                else
                                {
                                    exportResult = OPCErrors.errNoValidDataFound;
                                }

                                //Die Datendateien der OPC-Clients immer löschen, außer bei einem vorhandenem TELTATEC-Fehler
                                if (exportResult == OPCErrors.OK || exportResult == OPCErrors.errNoLicense || exportResult == OPCErrors.errNoValidDataFound
                                    || exportResult == OPCErrors.errNoDataToExportForOneOrMoreDSFound)
                                {
                                    // Reached on success and on the three listed error results.
                                    // Every other result keeps the CSV and data files, so the next
                                    // run finds the export files still present and exports them
                                    // before any new data.
                                    Delete_CSVFile();
                                    foreach (GarnenoOpcClient garnenoOpcClient in garnenoOpcClients)
                                    {
                                        // Each client removes its own data file.
                                        garnenoOpcClient.DeleteDataFile();
                                    }
                                    //Zeit für letzten CSV-Import nur setzen, wenn auch wirklich Daten zum Exportieren vorhanden waren
                                    if (exportedDataCount > 0)
                                    {
                                        LastDateCsvExport = DateTime.UtcNow;
                                    }
                                    else
                                    {
                                        LogText.Write_Line(Loglevel.Errors, "FEHLER! Keine Daten zum Exportieren gefunden!", TimeMode.Time_Date_ms);
                                    }
                                }
                                else if (exportResult == OPCErrors.errDatenloaderTimeout)
                                {
                                    //Es läuft aber immer noch der FDS-Datenloader, daher diese und die OPC-Clients Datendateien nicht löschen.
                                    LastDateCsvExport = DateTime.UtcNow;
                                }
                            }
                            else
                            {
                                // Setup builds only report the count; no files are deleted and
                                // LastDateCsvExport stays unchanged.
                                LogText.Write_Line(Loglevel.Info, String.Format("OK! CSV-Datei mit {0} Datensätzen wurde erfolgreich erstellt!", exportedDataCount), TimeMode.Time_Date_ms);
                            }
                        }
                        else
                        {
                            // Reached when writing the CSV file failed; the data files stay for
                            // the next run.
                            LogText.Write_Line(Loglevel.Errors, String.Format("FEHLER! Der CSV-Export nach TELTATEC ist fehlgeschlagen! ({0})", exportResult), TimeMode.Time_Date_ms);
                        }
                        if (oCC.BuildCsvFileForSetup == 1)
                        {
                            // Resetting the request makes the setup build a single run; the next
                            // pass goes back to the timer.
                            oCC.BuildCsvFileForSetup = 0;
                            LogText.Write_Line(Loglevel.Debug, "DoCsvExport: oCC.BuildCsvFileForSetup auf 0 gesetzt!");
                        }
                    }
                    Thread.Sleep(200);
                    if (beenden_des_CsvExportThreads_Angefordert)
                        break;
                } while (!disposed);
            }
            catch (Exception ex)
            {
                // An exception ends the loop and the thread. The finally clears the ready flag, so
                // Stop_CsvExportThread does not wait for its timeout.
                LogText.Write_Line(Loglevel.Errors, swtools.GetCompleteExceptionMessage(ex), TimeMode.Time_Date_ms);
            }
            finally
            {
                csvExportThreadBereit = false;
            }
        }


        //-------------------------------------------------------------
        private Exception GetUsedProjects(out List<Projekt> Projects)
        //-------------------------------------------------------------
        {
            //In der Konfiguration vorhandenen DatenSammler-ID ermittlen
            SortedList<ushort, ushort> usedDss = GetUsedDSs();
            Projects = new List<Projekt>();
            Exception exception = null;

            // usedDss has each collector ID once, so each project is fetched once per collector;
            // a project is kept once even when several of its collectors are used. Only the last
            // error is returned, but every project found is kept.
            foreach (ushort DS_Id in usedDss.Values)
            {
                Projekt projekt;
                // A project can come back together with an error; the error and the project are
                // handled independently.
                Exception ex = Teltatec.GetProjekt(DS_Id, out projekt);
                if (ex != null)
                {
                    exception = ex;
                }
                if (projekt != null && !Projects.Exists(p => p.ID == projekt.ID))
                {
                    Projects.Add(projekt);
                }
            }
            return exception;
        }

        //---------------------------------------
        private SortedList<ushort, ushort> GetUsedDSs()
        //---------------------------------------
        {
            // Key and value are both the collector ID. The SortedList drops duplicates and sorts
            // in ascending order; for example, DS_Id values 3, 1 and 3 give 1 and 3.
            SortedList<ushort, ushort> usedDss = new SortedList<ushort, ushort>();
            foreach (DATAPOINT datapoint in config.DataPoints)
            {
                if (!usedDss.ContainsKey((ushort)datapoint.DS_Id))
                {
                    usedDss.Add((ushort)datapoint.DS_Id, (ushort)datapoint.DS_Id);
                }
            }
            return usedDss;
        }

        //--------------------------------------------------
        private string GetResultText(List<string> SL)
        //--------------------------------------------------
        {
            // Returns a text for the first line that contains "INFO:" and whose DS_ID text parses
            // as an integer. Returns null when no line matches, and the caller then logs its own
            // success text.
            foreach (string line in SL)
            {
                string dsIdText = swtools.GetEintrag(line, 25, "DS_ID=", ";", false);
                int DS_Id;
                if (line.Contains("INFO:") && Int32.TryParse(dsIdText, out DS_Id))
                {
                    // {0:00} pads to two digits, so DS_ID 5 gives "Export DS05: ", followed by the
                    // text that swtools.GetEintrag takes after "; ".
                    return String.Format("Export DS{0:00}: ", DS_Id) + swtools.GetEintrag(line, 25, "; ", string.Empty, false);
                }
            }
            return null;
        }

        //--------------------------------------------------
        private OPCErrors ExportCsvFileToTeltatec()
        //--------------------------------------------------
        {
            Exception exception;
            OPCErrors opcError = OPCErrors.OK;
            try
            {
                //Datenloader starten
                string datenLoaderFileName = Path.Combine(FTools.GetProgrammpfad(), "DatenLoader\\DatenLoader.exe");
                string csvFileName = Path.Combine(dataDir, CsvFilename);

                List<Projekt> usedProjects;
                // An error here is only logged, and the projects that were found are still
                // exported.
                exception = GetUsedProjects(out usedProjects);
                if (exception != null)
                {
                    LogText.Write_Line(Loglevel.Errors, exception.ToString(), TimeMode.Time_Date_ms);
                }

                //In der Konfiguration vorhandenen DatenSammler-ID ermittlen
                SortedList<ushort, ushort> usedDss = GetUsedDSs();
                // Counts loader launches; zero means that no configured collector belongs to any
                // project found.
                int i = 0;
                foreach (Projekt projekt in usedProjects)
                {
                    // Only collectors that appear in the configuration's datapoints are exported,
                    // with one loader run each, one after another.
                    foreach (Datensammler datensammler in projekt.DSs)
                    {
                        if (usedDss.Values.Contains(datensammler.ID))
                        {
                            i++;
                            // The file name is quoted, so a backslash in it reaches the loader also where arguments are
                            // split like a shell does (Mono).
                            string parameter = String.Format("/PROJEKT: name={0} /CSVIMPORT: dsid={1}, filename=\"{2}\"", projekt.Name, datensammler.ID, csvFileName);
                            // Process.Start returns as soon as the loader is launched; WaitForExit
                            // below blocks this worker thread.
                            Process process = Process.Start(datenLoaderFileName, parameter);
                            LogText.Write_Line(Loglevel.Debug, String.Format("Datenloader gestartet!\n{0} {1}", datenLoaderFileName, parameter), TimeMode.Time_Date_ms);
                            // Waits up to 120,000 ms (2 minutes) per run. On timeout the process
                            // is killed below and the whole export stops with
                            // errDatenloaderTimeout.
                            bool ok = process.WaitForExit(120000);
                            if (ok)
                            {
                                LogText.Write_Line(Loglevel.Debug, "Datenloader hat sich ordnungsgemäß beendet!", TimeMode.Time_Date_ms);
                                Resultfile resultfile = new Resultfile();
                                // The loader's result file is looked up by user name and project,
                                // as DatenLoader_<user>_<project>.ERG in the DatenLoader folder.
                                string datenLoaderResultFileName = Path.Combine(FTools.GetProgrammpfad(), String.Format("DatenLoader\\DatenLoader_{0}_{1}.ERG", Environment.UserName, projekt.Name));
                                exception = resultfile.Load(datenLoaderResultFileName);
                                if (exception == null)
                                {
                                    // A status of zero or more counts as success.
                                    if (resultfile.Status >= 0)
                                    {
                                        string resultText = GetResultText(resultfile.ErrorList);
                                        if (resultText != null)
                                        {
                                            LogText.Write_Line(Loglevel.Info, resultText, TimeMode.Time_Date_ms);
                                        }
                                        else
                                        {
                                            LogText.Write_Line(Loglevel.Info, String.Format("OK! CSV-Export Projekt {0}, DS{1} erfolgreich ausgeführt", projekt.Name, datensammler.ID), TimeMode.Time_Date_ms);
                                        }
                                    }
                                    else
                                    {
                                        LogText.Write_Line(Loglevel.Errors, String.Format("FEHLER! Beim CSV-Export nach TELTATEC (Projekt {0}, DS{1}) ist der Fehler {2} aufgetreten!", projekt.Name, datensammler.ID, resultfile.Status), TimeMode.Time_Date_ms);
                                        if (resultfile.ErrorList != null && resultfile.ErrorList.Count > 0)
                                        {
                                            foreach (string item in resultfile.ErrorList)
                                            {
                                                LogText.Write_Line(Loglevel.Errors, item);
                                            }
                                        }
                                        // Status -1025 maps to errNoLicense and ends the export at
                                        // once; the caller then deletes the files. For other
                                        // failures the first error code is kept and the remaining
                                        // collectors still run: -1030 becomes
                                        // errNoDataToExportForOneOrMoreDSFound, and anything else
                                        // becomes errDatenloaderExportFailed.
                                        if (resultfile.Status == -1025)
                                        {
                                            return OPCErrors.errNoLicense;
                                        }
                                        else if (opcError == OPCErrors.OK)
                                        {
                                            if (resultfile.Status == -1030)
                                            {
                                                opcError = OPCErrors.errNoDataToExportForOneOrMoreDSFound;
                                            }
                                            else
                                            {
                                                opcError = OPCErrors.errDatenloaderExportFailed;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    LogText.Write_Line(Loglevel.Errors, String.Format("FEHLER! Exception beim Lesen der Ergebnisdatei des Datenloaders nach dem CSV-Export {0}, DS{1} nach TELTATEC!\n{2}", projekt.Name, datensammler.ID, swtools.GetCompleteExceptionMessage(exception)), TimeMode.Time_Date_ms);
                                    // A result file that cannot be loaded stops the export. This
                                    // code is not in the caller's delete list, so the files are
                                    // kept.
                                    return OPCErrors.errLoadDatenloaderResultFileFailed;
                                }
                            }
                            else
                            {
                                process.Kill();
                                LogText.Write_Line(Loglevel.Errors, "Timeout beim Warten auf den Datenloader während des CSV-Exports! Der Prozess wurde zwangsbeendet!", TimeMode.Time_Date_ms);
                                return OPCErrors.errDatenloaderTimeout;
                            }
                        }
                    }
                }
                if (i == 0)
                {
                    LogText.Write_Line(Loglevel.Errors, "FEHLER! Es wurden keine Datensammler mit OPC-Kanälen in der TELTATEC-Konfiguration gefunden. Der CSV-Export wurde abgebrochen!", TimeMode.Time_Date_ms);
                    // This code is also absent from the caller's delete list, so the CSV and data
                    // files stay.
                    return OPCErrors.errCsvNoDevicesFound;
                }
            }
            catch (Exception ex)
            {
                // The loader did not run for every collector: an error is returned, so the caller keeps
                // the data for the next try.
                LogText.Write_Line(Loglevel.Errors, String.Format("Fehler beim Start des Datenloaders für den CSV-Export nach TELTATEC!\n{0}", swtools.GetCompleteExceptionMessage(ex)));
                opcError = OPCErrors.errDatenloaderExportFailed;
            }
            // OK only when at least one run happened and every run reported a non-negative status.
            return opcError;
        }

        //--------------------------------------------
        private OPCErrors CreateCSVFile(out uint AnzahlGood)
        //--------------------------------------------
        {
            string csvFileName;
            // Setup mode deletes an older copy of its own file first. Normal mode uses
            // CsvFilename, which the writer opens in overwrite mode.
            if (oCC.BuildCsvFileForSetup == 1)
            {
                csvFileName = Path.Combine(dataDir, CsvFilenameForSetup);
                if (File.Exists(csvFileName))
                {
                    File.Delete(csvFileName);
                }
            }
            else
            {
                csvFileName = Path.Combine(dataDir, CsvFilename);
            }
            CsvFile csvFile = new CsvFile(csvFileName, config, dataDir, oCC);
            // The flag makes CsvFile add one dummy row per datapoint to the setup file.
            return csvFile.Write_CSV(out AnzahlGood, oCC.BuildCsvFileForSetup == 1);
        }


        //----------------------------------
        private bool CSVFileExists()
        //---------------------------------
        {
            return File.Exists(Path.Combine(dataDir, CsvFilename));
        }

        //-------------------------------
        private bool Delete_CSVFile()
        //-------------------------------
        {
            try
            {
                string csvFileName = Path.Combine(dataDir, CsvFilename);

                // A missing file counts as success; only an exception returns false.
                if (File.Exists(csvFileName))
                {
                    File.Delete(csvFileName);
                }
                return true;
            }
            catch (Exception exception)
            {
                LogText.Write_Line(Loglevel.Errors, String.Format("FEHLER! Löschen der CSV-Datei fehlgeschlagen!\n{0}", swtools.GetCompleteExceptionMessage(exception)), TimeMode.Time_Date_ms);
                return false;
            }
        }

        //--------------------------------
        private bool Rename_CSVFile()
        //--------------------------------
        {
            string csvFileName = Path.Combine(dataDir, CsvFilename);
            try
            {
                if (File.Exists(csvFileName))
                {
                    // The UTC creation time goes into the new name, giving OPC_Export_yyyy_MM_dd
                    // HH_mm_ss.csv in the same folder. File.Move throws if that name already
                    // exists; the exception is caught and logged.
                    DateTime creationTime = File.GetCreationTimeUtc(csvFileName);
                    string creationTimeString = creationTime.ToString("yyyy_MM_dd HH_mm_ss");
                    string ext = Path.GetExtension(csvFileName);
                    string newFileName = Path.Combine(Path.GetDirectoryName(csvFileName), Path.GetFileNameWithoutExtension(csvFileName))
                        + "_" + creationTimeString + ext;
                    File.Move(csvFileName, newFileName);
                }
                return true;
            }
            catch (Exception exception)
            {
                LogText.Write_Line(Loglevel.Errors, String.Format("Umbenennen der CSV-Datei fehlgeschlagen!\n{0}", swtools.GetCompleteExceptionMessage(exception)), TimeMode.Time_Date_ms);
                return false;
            }
        }

        //-------------------------------------------------
        private bool MinOneDataFileForCsvExportExists()
        //-------------------------------------------------
        {
            string csvExportFile;
            // Returns true as soon as one server's export file exists. Returns false when there
            // are no servers or no server has a file.
            foreach (OPCSERVER opcServer in config.OpcServers)
            {
                csvExportFile = ServerHistoryData.GetFilename_For_CsvExport(dataDir, opcServer.ID);
                if (File.Exists(csvExportFile))
                {
                    return true;
                }
            }
            return false;
        }
        //--------------------------------------------
        private bool MinOneDataFileInUseExists()
        //--------------------------------------------
        {
            string csvInUseFile;
            foreach (OPCSERVER opcServer in config.OpcServers)
            {
                // Same scan as above, this time over the in-use file names.
                csvInUseFile = ServerHistoryData.GetFilename_inUse(dataDir, opcServer.ID);
                if (File.Exists(csvInUseFile))
                {
                    return true;
                }
            }
            return false;
        }

        //--------------------
        public void Dispose()
        //---------------------
        {
            lock (Sync)
            {
                // Runs only once. The stop is attempted while Sync is held, and disposed is set
                // even when the stop timed out. Setting disposed also ends the loop condition in
                // DoCsvExport.
                if (!disposed)
                {
                    Stop_CsvExportThread();
                    disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }
    }
}
