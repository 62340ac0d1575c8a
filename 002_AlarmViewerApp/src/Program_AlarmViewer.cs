/*
 * Runs a console alarm monitor: it loads the shared DataPreparer settings, starts file logging,
 * applies command-line overrides, connects to the databases and then shows alarm status until it
 * is told to stop. Main runs the steps in a fixed order: load the config, call init, read the
 * parameters, set the culture, connect, build the station filter and run the monitor loop in
 * AlarmAnzeige. The monitor polls an alarm counter once a second and redraws the console only when
 * the counter changes. The loop ends on Escape or on a quit command found in the command file. The
 * database connection is then closed in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DataPreparer_Config;
using DataAccess_Base;
using DataAccess_Database;
using DataPreparerToolsAndDef;
using SWTOOLS;
using System.Diagnostics;
using System.IO;
using TalriTra;
using System.Collections;
using System.Threading;

namespace AlarmViewerApp
{
    class Program_AlarmViewer
    {
        private static TraceSwitch DebugSwitch = new TraceSwitch("Debug", "Debug Switch in Config file");

        const string key = "KEY_PLACEHOLDER";

        /// <summary>
        /// Created in Main before the monitor starts; CheckCancel reads it on every loop pass to
        /// see whether a quit command has been written.
        /// </summary>
        static CommandFile FCommand;

        /// <summary>
        /// Only a file name; LogTextWriter and init prefix it with swtools.DataDir, so DataDir must
        /// be set before either uses it.
        /// </summary>
        private static string LogfileName = "TRACE.LOG";
        /// <summary>
        /// Trace sink that appends each line to the log file, rolls the file over when it grows too
        /// large and echoes most lines to the console.
        /// </summary>
        public class LogTextWriter : TextWriter
        {
            /// <summary>
            /// Limit in bytes, checked before each write, so the file can grow past it by the
            /// length of one line before it is rolled over.
            /// </summary>
            const int MaxLength = 20000000; //Max 20 MB
            string FilePath;

            public LogTextWriter()
            {
                // Reads swtools.DataDir once, so init must set DataDir before this constructor
                // runs, or the log goes to the wrong folder.
                FilePath = swtools.DataDir + LogfileName;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            }

            public override void WriteLine(string value)
            {
                try
                {
                    if (File.Exists(FilePath))
                    {
                        FileInfo fi = new FileInfo(FilePath);
                        // Rollover: the current log becomes NAME_OLD.ext, which replaces any
                        // earlier _OLD file, so at most two log files exist; for example,
                        // TRACE.LOG becomes TRACE_OLD.LOG.
                        if (fi.Length > MaxLength)
                        {
                            string ext = Path.GetExtension(FilePath);
                            string filenameOld = Path.GetFileNameWithoutExtension(FilePath);
                            string directory = Path.GetDirectoryName(FilePath);
                            string path = Path.Combine(directory, filenameOld) + "_OLD" + ext;
                            try
                            {
                                // A failed delete is ignored here; if the old file still exists,
                                // the Move below throws and the outer catch drops the line.
                                File.Delete(path);
                            }
                            catch (Exception)
                            {
                            }
                            File.Move(FilePath, path);
                        }
                    }

                    // Also true right after a rollover, so each fresh file starts with a header
                    // line holding the start time.
                    if (!File.Exists(FilePath))
                    {
                        // Create a file and write to it
                        using (StreamWriter sw = File.AppendText(FilePath))
                        {
                            sw.WriteLine(string.Format("*** Logfile gestartet am {0} ***", DateTime.Now));
                            sw.WriteLine(value);
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(FilePath))
                        {
                            sw.WriteLine(value);
                            // Console echo happens only in this append branch, so the line that
                            // starts a new file is written to the file but not shown.
                            Console.WriteLine(value);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any I/O failure drops the current line without a message; the directory is
                    // recreated so a later write can succeed if the folder was removed.
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                }
            }

            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }

        /// <summary>
        /// Each failure is logged through Trace and ends the run, so there is no exit code; the
        /// disconnect runs only if the connection attempt returned no error.
        /// </summary>
        static void Main(string[] args)
        {
            // Registered before anything else, so crashes during startup are still written to the
            // log once init has added the listener.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            string DD = FTools.GetSystempfad();
            string AppDir = DD + "KONFIGPRGDATA\\DATAPREPARER\\";
            if (!Directory.Exists(AppDir)) Directory.CreateDirectory(AppDir);
            // The command file sits in the DATAPREPARER config folder created just above;
            // CheckCancel later polls it for a quit command.
            FCommand = new CommandFile(AppDir + "DATAPREPARER.INI", "DATAPREPARER.INI");

            DatapreparerConfig DC;
            Exception Fehler = DatapreparerConfig.LoadConfig(out DC);
            // First start: the defaults are stored, as the AlarmCollector does, because Connect_All reads the file.
            if (Fehler is FileNotFoundException) Fehler = DatapreparerConfig.StoreConfig(DC);
            // Called after loading the config but before any Trace output, because the file
            // listener only exists once init has run; until then Trace output would not reach the
            // log file.
            init();
            if (Fehler != null)
            {
                Trace.WriteLine("FEHLER! Beim Laden der DataPreparer-Konfigurationsdatei ist folgender Fehler aufgetreten:\n" + Fehler.Message);
            }
            else
            {
                Trace.WriteLine(string.Format("Verwendete Einstellungen:\n{0}", DC));
                Trace.WriteLine(string.Empty);

                bool close;
                // May change DC.Culture and DC.DS_Filter in memory only; the changed config is
                // never stored back, so the overrides last for this run only.
                Fehler = CheckCommandLineParams(DC, args, out close);
                if (Fehler != null)
                {
                    Trace.WriteLine("FEHLER! Beim Verarbeiten der Komandozeilenparameter ist folgender fehlerhaft aufgetreten:\n" + Fehler.Message);
                }
                else
                {
                    DataPreparerTools.SetCulture(DC.Culture);
                    try
                    {
                        //Datenbankzugriffsklasse Instanzieren!
                        IFRAKONET_DataAccess DA = new DataAccessDatabase();

                        //Mit Datenbank verbinden!
                        Fehler = DA.Connect_All();
                        if (Fehler != null)
                        {
                            Trace.WriteLine("FEHLER! Beim Öffnen der Datenbank ist folgender Fehler aufgetreten:\n" + Fehler.Message);
                        }
                        else
                        {
                            Trace.WriteLine(string.Format("{0}: OK! Verbindung zu den Datenbanken erfolgreich hergestellt!", DateTime.Now));

                            try
                            {
                                SortedList<uint, uint> FilteredDsIDs = new SortedList<uint, uint>();
                                // An empty result means no filtering: AlarmAnzeige then accepts
                                // every station.
                                GetFilteredDSIDs(DC, FilteredDsIDs);

                                // Check auf neue Alarme!
                                Fehler = AlarmAnzeige(DA, FilteredDsIDs);
                                Trace.WriteLine(string.Format("{0}: Alarmanzeige wurde beendet!", DateTime.Now));
                                if (Fehler != null)
                                {
                                    Trace.WriteLine("FEHLER! Beim Aktualisieren der Alarme ist folgender Fehler aufgetreten:\n" + Fehler.Message);
                                }

                            }
                            finally
                            {
                                //Alle nötigen Datenbankverbindungen schließen...
                                Trace.WriteLine(string.Format("{0}: Verbindung zu den Datenbanken wird getrennt...", DateTime.Now));
                                DA.Disconnect_All();
                                Trace.WriteLine(string.Format("{0}: Verbindung zu den Datenbanken wurde erfolgreich getrennt!", DateTime.Now));
                            }
                        }

                    }
                    finally
                    {
                        // Unregistered in the finally block, so a crash after this point is no
                        // longer logged by the handler.
                        AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
                        Trace.WriteLine(DateTime.Now.ToString() + string.Format(" *** AlarmViewer V{0} beendet! ***", swtools.GetMainAssemblyName().Version.ToString()));
                    }
                }
            }
        }

        /// <summary>
        /// Takes the DS-FILTER part of the already combined filter text and splits it at commas;
        /// entries that are not unsigned integers are skipped, so for the text "3,7,x" the IDs 3
        /// and 7 are added. A repeated ID would make SortedList.Add throw.
        /// </summary>
        private static void GetFilteredDSIDs(DatapreparerConfig DC, SortedList<uint, uint> FilteredDsIds)
        {
            string filter = swtools.GetEintrag(DC.DS_Filter, 0, "DS-FILTER=", ";", false);
            string[] strIDs = filter.Split(',');
            foreach (string strID in strIDs)
            {
                uint ID;
                if (uint.TryParse(strID, out ID))
                    FilteredDsIds.Add(ID, ID);
            }
        }

        /// <summary>
        /// Returns the first database error it meets, which ends the monitor; it returns null only
        /// when the user cancels. The station filter is applied to the status list and to the alarm
        /// history alike.
        /// </summary>
        private static Exception AlarmAnzeige(IFRAKONET_DataAccess DA, SortedList<uint, uint> FilteredDsIds)
        {
            Exception Fehler = null;

            SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status> rawStatusAlarms = new SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status>();
            SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status> rawStatusAlarmsResult = new SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status>();
            List<PREP_Alarm> rawAlarms;
            List<PREP_Alarm> rawAlarmsResult = new List<PREP_Alarm>();

            SortedList<uint, DS_Description> Infos;
            Fehler = DA.Read_DsDescriptions(0, out Infos);
            if (Fehler != null) return Fehler;

            bool cancel = false;
            int alarmCounter = 0;
            int alarmCounter_old = 0;

            // First snapshot: it shows every filtered status entry, including inactive ones, so
            // the user sees what is being watched.
            Fehler = DA.Read_PrepAlarmStatusList(0, ref rawStatusAlarms);
            if (Fehler != null) return Fehler;

            foreach (KeyValuePair<PrepAlarmStatus_Key, PREP_Alarm_Status> p in rawStatusAlarms)
            {
                if (FilteredDsIds.Count == 0 || FilteredDsIds.ContainsKey((uint)p.Key.Ds_Id))
                    rawStatusAlarmsResult.Add(p.Key, p.Value);
            }

            ShowAlarmsInConsole(rawStatusAlarmsResult, true); // ALL RAW ALARMS....  

            Console.WriteLine("Um Überwachung zu starten beliebige Taste drücken!");
            Console.ReadKey();
            while (Console.KeyAvailable) Console.ReadKey(); // flush stdin
            do
            {
                Thread.Sleep(1000);
                // The counter serves as a change marker; the full lists are reread only when it
                // differs from the previous pass.
                Fehler = DA.Read_AlarmCounter(out alarmCounter);
                if (Fehler != null) return Fehler;

                // alarmCounter_old starts at 0, so a nonzero counter forces a redraw on the first
                // pass, while a counter of 0 waits for the first change.
                if (alarmCounter != alarmCounter_old)
                {
                    Console.Clear();

                    // The list is passed by ref and filled by the read, so it is cleared first to
                    // drop entries from the previous pass.
                    rawStatusAlarms.Clear();
                    Fehler = DA.Read_PrepAlarmStatusList(0, ref rawStatusAlarms);
                    if (Fehler != null) return Fehler;

                    rawStatusAlarmsResult.Clear();
                    foreach (KeyValuePair<PrepAlarmStatus_Key, PREP_Alarm_Status> p in rawStatusAlarms)
                    {
                        if (FilteredDsIds.Count == 0 || FilteredDsIds.ContainsKey((uint)p.Key.Ds_Id))
                            rawStatusAlarmsResult.Add(p.Key, p.Value);
                    }
                    // All RAW ALARMS
                    ShowAlarmsInConsole(rawStatusAlarmsResult, false); // ALL RAW ALARMS....                    

                    // ALARM HISTORY (RAW TO BE FILTERED)
                    DateTime DTmin = DateTime.UtcNow.Subtract(new TimeSpan(7, 0, 0, 0)); // MIN LETZTE WOCHE
                    // The window runs from seven days ago to two hours past now, both in UTC.
                    Fehler = DA.Read_PrepAlarms(0, DTmin, DateTime.UtcNow.AddHours(2), out rawAlarms);
                    if (Fehler != null) return Fehler;

                    rawAlarmsResult.Clear();
                    foreach (PREP_Alarm p in rawAlarms)
                    {
                        if (FilteredDsIds.Count == 0 || FilteredDsIds.ContainsKey((uint)p.Ds_Id))
                            rawAlarmsResult.Add(p);
                    }
                    // MIN LETZTE WOCHE -- MAX 10 ALARME ANZEIGEN
                    ShowLastAlarmsInConsole(DTmin, 10, rawAlarmsResult); // LAST PERIOD OF TIME RAW ALARMS (10)


                    Console.WriteLine("Überwachung aktiv...");
                }
                // Checked on every pass, whether or not anything changed, so Escape takes effect
                // within about one second.
                cancel = CheckCancel(string.Empty); // ESC → to abort while loop
                
                alarmCounter_old = alarmCounter;                
            }
            while (!cancel);
            return null;
        }

        /// <summary>
        /// With ShowAllAlarms false, only entries in the states active and active_acknowledged are
        /// printed; with true, every entry is printed. The "no active alarms" line appears whenever
        /// nothing was printed.
        /// </summary>
        private static void ShowAlarmsInConsole(SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status> AlarmStatusList, bool ShowAllAlarms)
        {
            if (AlarmStatusList == null)
                return;

            Console.WriteLine(string.Empty);
            if (ShowAllAlarms)
                Console.WriteLine("Überwachte Alarme:");
            else
                Console.WriteLine(string.Format("Aktive Alarme vom {0}:", DateTime.Now));
            Console.WriteLine("------------------------------------------------------------------------------------------------------------------------");

            int counter = 0;
            foreach (PREP_Alarm_Status stat in AlarmStatusList.Values)
            {
                if ((stat.Status == AlarmStatus.active || stat.Status == AlarmStatus.active_acknowledged) || // Nur aktive Alarme anzeigen...
                    ShowAllAlarms)                                                               // Oder aber, wenn alle angezeigt werden sollen (beim 1. Start)
                {
                    Console.WriteLine(stat.ToString());
                    counter++;
                }
            }

            if (counter == 0)
                Console.WriteLine("Keine aktiven Alarme vorhanden!");

            Console.WriteLine("------------------------------------------------------------------------------------------------------------------------");
            Console.WriteLine(string.Empty);
        }


        /// <summary>
        /// Compares y against x, so a list sorted with it has the newest timestamp first.
        /// </summary>
        private static int CompareRawAlarmByDateNewestFirst(PREP_Alarm x, PREP_Alarm y)
        {
            return y.Alarm_Timestamp.CompareTo(x.Alarm_Timestamp);
        }

        /// <summary>
        /// Prints at most MaxAnzahl entries, newest first; for example, 25 alarms with MaxAnzahl 10
        /// print the ten latest. The sort reorders the caller's list.
        /// </summary>
        private static void ShowLastAlarmsInConsole(DateTime Tmin, int MaxAnzahl, List<PREP_Alarm> AlarmList)
        {
            if (AlarmList == null)
                return;

            Console.WriteLine(string.Empty);
            Console.WriteLine(string.Format("Letzte (max {0}) Alarmereignisse von {1} bis jetzt:", MaxAnzahl, Tmin));
            Console.WriteLine("------------------------------------------------------------------------------------------------------------------------");

            int counter = 0;
            AlarmList.Sort(CompareRawAlarmByDateNewestFirst);
            foreach (PREP_Alarm alarm in AlarmList)
            {
                Console.WriteLine(alarm.ToString());
                counter++;
                if (counter >= MaxAnzahl)
                {
                    break;
                }
            }
            // Tested on the whole list, so the message appears only when the time window held no
            // alarms at all.
            if (AlarmList.Count == 0)
                Console.WriteLine("Keine Alarmereignisse im angegebenen Zeitraum aufgetreten!");

            Console.WriteLine("------------------------------------------------------------------------------------------------------------------------");
            Console.WriteLine(string.Empty);
        }

        #region DS-Filter

        /// <summary>
        /// Linear search; the lists hold byte IDs, so there are at most 256 entries.
        /// </summary>
        private static bool IDExists(byte ID, List<byte> IDs)
        {
            foreach (byte item in IDs)
            {
                if (item == ID)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Appends the byte IDs found after "FILTER=" to dsIDs, keeping first-seen order and
        /// skipping duplicates. If the extracted text still holds a ";", the list is cleared and no
        /// error is returned. Any part that is not a number from 0 to 255 returns
        /// InvalidDsFilterException, and an empty part counts as such a part.
        /// </summary>
        private static Exception GetDSIdsFromfilter(string Filter, ref List<byte> dsIDs)
        {
            string filter = swtools.GetEintrag(Filter.ToUpper(), 0, "FILTER=", ";|/|", false);
            if (filter.Contains(";"))
            {
                dsIDs.Clear();
                return null;
            }

            string[] strIDs = filter.Split(',');
            foreach (string strID in strIDs)
            {
                byte ID = 0;
                if (!byte.TryParse(strID, out ID))
                    return new InvalidDsFilterException("Ungültiger DS-Filter!");

                if (!IDExists(ID, dsIDs))
                    dsIDs.Add(ID);
            }
            return null;
        }

        /// <summary>
        /// Merges two filter strings: the IDs of the first argument come first, followed by new IDs
        /// from the second. The INCLUDEVIRTUALDS flag is set if either string has it. For example,
        /// 3,7 merged with 7,9 gives "DS-FILTER=3,7,9", with ";INCLUDEVIRTUALDS" appended when the
        /// flag is set.
        /// </summary>
        private static Exception Combine_DSFilters(string DSFilter_Param, string DSFilter_Config, out string DSFilter_Combined)
        {
            DSFilter_Combined = "DS-FILTER=";
            bool includeVirtualDS;

            includeVirtualDS = (DSFilter_Param.Contains("INCLUDEVIRTUALDS") || DSFilter_Config.Contains("INCLUDEVIRTUALDS"));

            List<byte> dsIDs = new List<byte>();
            Exception Fehler = GetDSIdsFromfilter(DSFilter_Param, ref dsIDs);
            if (Fehler != null) return Fehler;

            Fehler = GetDSIdsFromfilter(DSFilter_Config, ref dsIDs);
            if (Fehler != null) return Fehler;
            // Reset after both parses; with no IDs, the result stays "DS-FILTER=" after TrimEnd.
            DSFilter_Combined = "DS-FILTER=";

            foreach (byte id in dsIDs)
            {
                DSFilter_Combined += id.ToString() + ",";
            }
            DSFilter_Combined = DSFilter_Combined.TrimEnd(',', ' ');
            if (includeVirtualDS)
                DSFilter_Combined += ";INCLUDEVIRTUALDS";

            return null;
        }
        #endregion

        /// <summary>
        /// Parameters are split at '/' and compared in upper case, so "/culture:de-DE" also
        /// matches. Each DS-FILTER parameter is merged into Config.DS_Filter, so several of them
        /// add up. Any other non-blank parameter stops parsing with UnknownParameterException. The
        /// close output is always false.
        /// </summary>
        private static Exception CheckCommandLineParams(DatapreparerConfig Config, string[] args, out bool close)
        {
            close = false;
            Exception Fehler = null;
            string cmdLine = string.Join(" ", args);

            swtools.MoveEintrag(ref cmdLine, "/");
            string[] cmdParams = cmdLine.Split('/');
            foreach (string param in cmdParams)
            {
                string cmd = param.Trim().ToUpper();

                if (cmd.StartsWith("CULTURE:"))
                {
                    Config.Culture = swtools.GetEintrag(cmd, 0, ":", "/|,| ", false);
                }
                else if (cmd.StartsWith("DS-FILTER") || cmd.StartsWith("DS_FILTER"))
                {
                    // Both strings are normalised the same way ('_' becomes '-' and spaces are
                    // removed) so that Combine_DSFilters and GetFilteredDSIDs can find
                    // "DS-FILTER=" in text written with either spelling.
                    string DSFilter_Cmd_Config = Config.DS_Filter.ToUpper().Replace("_", "-").Replace(" ", ""); //aus der Config
                    string DSFilter_Cmd_Param = cmd.ToUpper().Replace("_", "-").Replace(" ", ""); //aus dem Parameter
                    string DSFilter_Combined;
                    // The config string is passed first, so configured IDs keep their place ahead
                    // of IDs from the command line.
                    Fehler = Combine_DSFilters(DSFilter_Cmd_Config, DSFilter_Cmd_Param, out DSFilter_Combined);
                    if (Fehler != null) return Fehler;
                    Config.DS_Filter = DSFilter_Combined;
                }
                else if (cmd.Trim() != string.Empty)
                {
                    return new UnknownParameterException(string.Format("Unbekannter Parameter '{0}'", cmd));
                }
            }

            return null;
        }

        private static bool CheckCancel(string Message)
        {
            if (Message != string.Empty)
                Console.WriteLine(Message);
            // Any key other than Escape is read and discarded. Because of the short-circuit ||,
            // the command file is checked only when Escape was not pressed.
            bool cancel = (Console.KeyAvailable && Console.ReadKey().Key == ConsoleKey.Escape) || (FCommand.CheckfileCommand(FileCommand.ALARMCOLLECTOR_QUIT));
            if (cancel)
            {
                Trace.WriteLine(string.Format("{0}: Beenden der Anwendung angefordert!", DateTime.Now));
            }
            return cancel;
        }

        /// <summary>
        /// Logs the full exception between BEGIN and END markers that name its type, so a crash can
        /// be found in the log.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Trace.WriteLine(string.Format("===>BEGIN: {0}<===", e.ExceptionObject.GetType().ToString()));
            Trace.WriteLine(e.ExceptionObject);
            Trace.WriteLine(string.Format("===>END: {0}<===", e.ExceptionObject.GetType().ToString()));
        }

        /// <summary>
        /// Must run before LogTextWriter is created because it sets swtools.DataDir, which the
        /// writer reads in its constructor.
        /// </summary>
        private static void init()
        {
            swtools.DataDirMode = DataDirMode.USE_FRAKONET_ROOT;
            swtools.DataDir = swtools.GetDataDir(DataDirMode.USE_FRAKONET_ROOT);
            string LogfilePath = swtools.DataDir + LogfileName;
            Directory.CreateDirectory(Path.GetDirectoryName(LogfilePath));
            
            LogTextWriter ltw = new LogTextWriter();
            TextWriterTraceListener myTextListener = new TextWriterTraceListener(ltw, "TRACE");
            myTextListener.TraceOutputOptions |= TraceOptions.DateTime;
            Trace.Listeners.Add(myTextListener);
            // Flushes after every write, so log lines are not lost if the process is killed during
            // the endless monitor loop.
            Trace.AutoFlush = true;

            Trace.WriteLine(string.Empty);
            Trace.WriteLine(DateTime.Now.ToString() + string.Format(" *** AlarmViewer V{0} gestartet! ***", swtools.GetMainAssemblyName().Version.ToString()));
            Trace.WriteLine(Environment.CommandLine);
        }
    }
}
