/*
 * Runs a console batch job that prepares data. It sets up directories and a heartbeat file and
 * loads the saved configuration. Then it overrides that configuration from slash-separated
 * command-line parameters, connects to a raw and a prepared database, and runs description
 * matching, absolute-value recalculation, HDB import and the filling of larger-interval tables, in
 * that order. Trace output goes through a LogTextWriter that appends to a size-limited log file,
 * registered by init when command-line parsing starts. Long import steps call
 * DataImport_OnCheckCancel, which refreshes the heartbeat and checks for a key press or a quit
 * command. Steps return an Exception instead of throwing; a non-null result is logged and usually
 * ends the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;

using DataAccess_Base;
using DataAccess_Database;
using DataPrepare;
using DataPreparer_Config;
using DataPreparerToolsAndDef;
using TalriTra;
using System.Diagnostics;
using DB_Password;
using SWTOOLS;

namespace DataPreparerApp
{
    class Program_DataPreparer
    {
        
        /// <summary>
        /// Handed to DB_password in Main to obtain the Firebird password when the configured
        /// database type is Firebird.
        /// </summary>
        const string key = "<DB_PASSWORD_KEY>";


        /// <summary>
        /// Combined with swtools.DataDir both by init and by LogTextWriter, so both point at the
        /// same file.
        /// </summary>
        const string LogfileName = "TRACE.LOG";


        /// <summary>
        /// Appends every traced line to TRACE.LOG, opening and closing the file for each line. Only
        /// WriteLine(string) is overridden. The base Write(char), which other Write overloads
        /// funnel into, does nothing, so only whole lines reach the file.
        /// </summary>
        public class LogTextWriter : TextWriter
        {
            /// <summary>
            /// Size limit in bytes, checked before each line is written; the file can exceed it by
            /// the length of one line.
            /// </summary>
            const Int32 MaxLength = 20000000;
            String FilePath;


            public LogTextWriter()
            {
                // swtools.DataDir must already be set, which init does before creating this
                // writer.
                FilePath = swtools.DataDir + LogfileName;
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            }

            public override void WriteLine(string value)
            {
                try
                {
                    if (File.Exists(FilePath))
                    {
                        FileInfo FI = new FileInfo(FilePath);
                        // Rollover: with FilePath ending in TRACE.LOG, a file over 20,000,000
                        // bytes is renamed to TRACE_OLD.LOG in the same directory, so at most one
                        // older log is kept.
                        if (FI.Length > MaxLength)
                        {

                            string Extension = Path.GetExtension(FilePath);
                            string Name = Path.GetFileNameWithoutExtension(FilePath);
                            string Directory = Path.GetDirectoryName(FilePath);
                            string NewFilePath = Path.Combine(Directory, Name) + "_OLD" + Extension;
                            // File.Move fails if the target exists, so any previous _OLD file is
                            // removed first; a failed delete is ignored and then surfaces as a
                            // Move failure in the outer catch.
                            try
                            {
                                File.Delete(NewFilePath);
                            }
                            catch (Exception e) { };
                            File.Move(FilePath, NewFilePath);
                        }
                    }
                    // After a rollover, or on the very first write, the file is missing, so a
                    // start banner with the current time precedes the line.
                    if (!File.Exists(FilePath))
                    {
                        using (StreamWriter sw = File.AppendText(FilePath))
                        {
                            sw.WriteLine("*** Logfile gestartet am " + DateTime.Now.ToString() + " ***");
                            sw.WriteLine(value);
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(FilePath))
                        {
                            sw.WriteLine(value);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure drops this line; the directory is recreated so a later call can
                    // succeed if it had been removed.
                    System.IO.Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                }
            }

            /// <summary>
            /// Required by TextWriter; reports UTF-8, the encoding File.AppendText writes.
            /// </summary>
            public override System.Text.Encoding Encoding
            {
                get { return System.Text.Encoding.UTF8; }
            }
        }

        /// <summary>
        /// Created in Main before any import step, polled for the quit command in
        /// DataImport_OnCheckCancel and stopped in Main's inner finally.
        /// </summary>
        static CommandFile FCommand;


        /// <summary>
        /// Applies command-line parameters to Config and returns the first error found, or null.
        /// Parameters already applied before an error stay in Config. close is set to true only
        /// when STORE was given, telling Main to end after saving instead of running the database
        /// steps.
        /// </summary>
        static Exception CheckCommandLineParams(DatapreparerConfig Config, string[] args, out Boolean close)
        {
             close = false;
            // Logging starts here: init registers the trace listener, so the log file receives
            // traces only from this point on.
            init();
            Exception Ex = null;
            Boolean Store = false;
            
            // Arguments are rejoined and split on '/', so each parameter is expected to start with
            // a slash and may itself contain spaces, e.g. /HOSTNAME=srv /STORE.
            String CommandLine = string.Join(" ", args);
            
            swtools.MoveEintrag(ref CommandLine, "/");
            String[] CLParams = CommandLine.Split('/');

            foreach (String CLParam in CLParams)
            {
                // Matching is on the upper-cased text by prefix, so parameter names are
                // case-insensitive. HOSTNAME, DATABASE_NAME, USERNAME, PASSWORD and MIN_IMPORTDATE
                // read their value from the original text, keeping its case.
                String Param = CLParam.Trim().ToUpper();
                if (Param.StartsWith("CULTURE:"))
                    Config.Culture = swtools.GetEintrag(Param, 0, ":", "/|,| ", false);
                else if (Param.StartsWith("HOSTNAME"))
                    Config.DB_Hostname = swtools.GetEintrag(CLParam, 0, "=", String.Empty, true);
                else if (Param.StartsWith("DATABASE_NAME"))
                    Config.DB_DatabaseName_PREP = swtools.GetEintrag(CLParam, 0, "=", String.Empty, true);
                else if (Param.StartsWith("USERNAME"))
                    Config.DB_UserName = swtools.GetEintrag(CLParam, 0, "=", String.Empty, true);
                else if (Param.StartsWith("PASSWORD"))
                    Config.DB_Password = swtools.GetEintrag(CLParam, 0, "=", String.Empty, true);
                else if (Param.StartsWith("DS-FILTER") || Param.StartsWith("DS_FILTER"))
                {
                    // Both filters are normalised to upper case with '_' turned into '-' and
                    // spaces removed before their IDs are merged.
                    String c_DSFilter = Config.DS_Filter.ToUpper().Replace("_", "-").Replace(" ", "");
                    String p_DSFilter = Param.ToUpper().Replace("_", "-").Replace(" ", "");
                    // When UseOnlyDSinFilter is set, a DS filter on the command line is accepted
                    // but has no effect.
                    if (!Config.UseOnlyDSinFilter)
                    {
                        String combinedDSFilter;
                        Ex = Combine_DSFilters(p_DSFilter, c_DSFilter, out combinedDSFilter);
                        if (Ex != null)
                            return Ex;
                        Config.DS_Filter = combinedDSFilter;
                    }
                }
                else if (Param.StartsWith("ONLY_CHANNELS"))
                {
                    var val = swtools.GetEintrag(CLParam, 0, "=", String.Empty, true).ToUpper();
                    Config.OnlyChannels = val == "TRUE";
                }
                else if (Param.StartsWith("READ_NAMES_AND_UNITS"))
                {
                    var val = swtools.GetEintrag(CLParam, 0, "=", String.Empty, true).ToUpper();
                    Config.ReadNamesAndUnits = val == "TRUE";
                }
                else if (Param.StartsWith("MIN_IMPORTDATE"))
                {
                    var val = swtools.GetEintrag(CLParam, 0, "=", String.Empty, true);
                    DateTime DT;
                    // DateTime.TryParse uses the current culture's formats. A date set here is not
                    // clamped to 2000-01-01, since Main clamps before calling this method.
                    if (DateTime.TryParse(val,out DT))
                        Config.MinImportDate = DT;
                    else
                        return new ImportDateFormatException(String.Format(Properties.Resources.ErrParamImportDateHasWrongFormat, val));
                }
                else if (Param.StartsWith("STORE"))
                {
                    Store = true;
                }
                else if (Param.StartsWith("DATABASE_TYPE"))
                {
                    // Param is upper-cased, so the value compares case-insensitively against the
                    // upper-cased enum names.
                    var val = swtools.GetEintrag(Param, 0, "=", String.Empty, true);
                    bool found = false;
                    foreach (DB_Type DBType in Enum.GetValues(typeof(DB_Type)))
                    {
                        if (DBType.ToString().ToUpper() == val)
                        {
                            Config.DB_Type = DBType;
                            found=true;
                            break;
                        }
                    }
                    if (!found)
                        return new DatabaseNotSupportedException(String.Format(Properties.Resources.ErrParamDBNotSuported, val));
                }
                else if (Param.StartsWith("DELETE_MODE"))
                {
                    var val = swtools.GetEintrag(Param, 0, "=", String.Empty, true);
                    bool found = false;
                    // A value of two or more characters is matched by enum name. A single
                    // character must be a digit and is matched against the enum's numeric value,
                    // e.g. DELETE_MODE=2 selects the member whose value is 2.
                    if (val.Length > 1)
                    {
                        foreach (DPValues_Delete_Mode DeletMode in Enum.GetValues(typeof(DPValues_Delete_Mode)))
                        {
                            if (DeletMode.ToString().ToUpper() == val)
                            {
                                Config.Delete_Mode = DeletMode;
                                found = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        byte DN;
                        if (Byte.TryParse(val,out DN))
                            foreach (DPValues_Delete_Mode DeletMode in Enum.GetValues(typeof(DPValues_Delete_Mode)))
                            {
                                if (((byte)DeletMode) == DN)
                                {
                                    Config.Delete_Mode = DeletMode;
                                    found = true;
                                    break;
                                }
                            }

                    }
                    if (!found)
                        return new DeleteModeNotSupportedException(String.Format(Properties.Resources.ErrParamDeleteModeNotsupported, val));
                }  
                else if (Param.Trim()!=String.Empty)
                    return new UnknownParameterException(String.Format(Properties.Resources.ErrParamUnkownParameter,Param));
            }
            // Saving happens only after all parameters were parsed without error, so the stored
            // configuration holds the full command line.
            if (Store)
            {
                Ex = DatapreparerConfig.StoreConfig(Config);
                close = true;
                if (Ex != null)
                {
                    return Ex;
                }
                else
                    Trace.WriteLine("Übergebene Parameter wurden erfolgreich in DATAPREPARER.XML gespeichert!");
            }
            return null;
        }


        /// <summary>
        /// Linear search, used to keep the merged ID list free of duplicates while preserving
        /// first-seen order.
        /// </summary>
        private static bool IDExists(byte ID, List<byte> IDs)
        {
            foreach (byte DS_ID in IDs)
                if (DS_ID == ID)
                    return true;
            return false;
        }

        /// <summary>
        /// Adds the comma-separated numeric IDs after FILTER= to dsIDs, skipping ones already
        /// present. Each ID must parse as a byte (0–255), otherwise InvalidDsFilterException is
        /// returned. Empty extracted text splits into one empty part, which fails to parse and also
        /// gives that error.
        /// </summary>
        private static Exception GetDSIdsFromfilter(String Filter,ref List<byte> dsIDs)
        {

            String FilterNumbers = swtools.GetEintrag(Filter.ToUpper(), 0, "FILTER=", ";|/|", false);

            // If the extracted text contains a semicolon, the list gathered so far is discarded
            // and success is returned.
            if (FilterNumbers.Contains(";"))
            {
                dsIDs.Clear();
                return null;
            }
            else
            {
                String[] IDs = FilterNumbers.Split(','); 
                foreach (String IDstr in IDs)
                {
                    byte ID=0;
                    if (!Byte.TryParse(IDstr, out ID))
                        return new InvalidDsFilterException(Properties.Resources.Ungültiger_DSFilter);
                    else if (!IDExists(ID,dsIDs))
                        dsIDs.Add(ID);
                }
            }
            return null;
        }


        /// <summary>
        /// Merges the IDs of both filters, command line first, into a single DS-FILTER string. If
        /// the filters yield IDs 3,5 and 5,7, the result is DS-FILTER=3,5,7. An INCLUDEVIRTUALDS
        /// flag in either input is kept by appending ;INCLUDEVIRTUALDS.
        /// </summary>
        static Exception Combine_DSFilters(String DSFilter_Param, String DSFilter_Config, out String DSFilter_Combined)
        {
            DSFilter_Combined = "DS-FILTER=";
            bool UseVirtuellDs = DSFilter_Param.Contains("INCLUDEVIRTUALDS") || DSFilter_Config.Contains("INCLUDEVIRTUALDS");
            Exception Ex;
            List<byte> dsIds = new List<byte>();
            Ex = GetDSIdsFromfilter(DSFilter_Param, ref dsIds);
            if (Ex != null)
                return Ex;
            Ex = GetDSIdsFromfilter(DSFilter_Config, ref dsIds);
            if (Ex != null)
                return Ex;

            DSFilter_Combined = "DS-FILTER=";
            foreach (byte DS_Id in dsIds)
            {
                DSFilter_Combined = DSFilter_Combined + DS_Id.ToString() + ",";
            }
            // Removes the comma left after the last ID; with no IDs the result stays DS-FILTER=.
            DSFilter_Combined = DSFilter_Combined.TrimEnd(new char[] { ',', ' ' });
            if (UseVirtuellDs)
                DSFilter_Combined = DSFilter_Combined + ";" + "INCLUDEVIRTUALDS";

            return null;
        }


        /// <summary>
        /// Order matters: directories, heartbeat, config load, Firebird login, store, culture, date
        /// clamp, command line, then the database steps.
        /// </summary>
        static void Main(string[] args)
        {
            // Unhandled exceptions, including the one thrown when storing the configuration fails,
            // are written to the trace with begin and end markers.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            Stopwatch SW_All = Stopwatch.StartNew();
            try
            {

                string CommandfilePath = FTools.GetSystempfad() + "KONFIGPRGDATA\\DATAPREPARER\\";
                if (!Directory.Exists(CommandfilePath))
                    Directory.CreateDirectory(CommandfilePath);
                WriteHeartBeat();
                // The command file is watched for control commands such as DATAPREPARER_QUIT while
                // imports run.
                FCommand = new CommandFile(CommandfilePath + "DATAPREPARER.INI", "DATAPREPARER.INI");

                // The Firebird database directory for the prepared data is created whatever
                // database type is configured.
                String DBPath = Path.GetDirectoryName(DataPreparerTools.GetDataBasePath(DB_Type.FIREBIRD, DB_PREPRAW.PREP));
                if (!Directory.Exists(DBPath))
                    Directory.CreateDirectory(DBPath);

                DatapreparerConfig Config;
                Exception Ex = DatapreparerConfig.LoadConfig(out Config);
                // The run continues with the Config returned by LoadConfig; the logged text states
                // that defaults are used.
                if (Ex != null)
                    Trace.WriteLine("Fehler beim Laden der Konfiguration! Standardkonfiguration wird verwendet!\n" + Ex);


                // Firebird credentials are replaced on every run and then written back with
                // StoreConfig. A failed save is thrown, reaching only the outer finally and the
                // unhandled-exception handler.
                if (Config.DB_Type == DB_Type.FIREBIRD)
                {
                    Config.DB_UserName = "garneno";
                    DB_password Password = new DB_password(key);
                    Config.DB_Password = Password.Get_Firebird_PW_For_User_GARNENO();

                    Trace.WriteLine("Password: ********");
                }
                Ex=DatapreparerConfig.StoreConfig(Config);
                if (Ex != null)
                    throw Ex;

                DataPreparerTools.SetCulture(Config.Culture);

                DateTime MinDate = new DateTime(2000, 1, 1);
                // Clamps only the loaded value; command-line parsing below can still set an
                // earlier date.
                if (Config.MinImportDate < MinDate)
                    Config.MinImportDate = MinDate;


                bool close;
                Ex = CheckCommandLineParams(Config, args, out close);
                // A STORE run ends here after saving, without touching the databases.
                if (close)
                    return;
                if (Ex == null)
                    Trace.WriteLine("Alle Parameter in der Komandozeile wurde erfolgreich interpretiert!");
                else
                {
                    Trace.WriteLine("FEHLER! Die Kommandozeile ist fehlerhaft! \n" + Ex);
                    return;
                }
                Trace.WriteLine(String.Format("Es gelten folgende Parameter:\n{0}", Config));
                // Left null for matching and HDB import; it is filled from the description table
                // only before FillAllTables.
                SortedList<uint, uint> Ident_Filter = null;

                IFRAKONET_DataAccess DA = new DataAccessDatabase();
                try
                {
                    //************** Verbindung zur Datenbank herstellen *************
                    // Connect_All would read DATAPREPARER.XML again; this run's settings (command line included) are used instead.
                    bool Created;
                    // The raw database is connected first; the prepared one is attempted only if
                    // that succeeded. The Created flag is not used.
                    Ex = DA.Connect(Config.DB_Type, DB_PREPRAW.RAW, new DBFactory(Config.DB_Type).SetConnectionString(Config.DB_Hostname, Config.DB_DatabaseName_RAW, Config.DB_UserName, Config.DB_Password), out Created, true);
                    if (Ex == null)
                        Ex = DA.Connect(Config.DB_Type, DB_PREPRAW.PREP, new DBFactory(Config.DB_Type).SetConnectionString(Config.DB_Hostname, Config.DB_DatabaseName_PREP, Config.DB_UserName, Config.DB_Password), out Created, true);
                    if (Ex != null)
                    {
                        Trace.WriteLine("Beim Versuch eine Verbindung zur Datenbank herzustellen bzw. beim Erzeugen der Datenbank ist folgender Fehler aufgetreten:\n" + Ex);
                        return;
                    }
                    Trace.WriteLine("Verbindung zur Datenbank erfolgreich hergestellt!");

                    //************** Abgleichen der Datapoint-Description-Table *************
                    Stopwatch sW = Stopwatch.StartNew();
                    Trace.WriteLine(String.Format("{0}: Abgleich der Datenpunktbeschreibung gestartet...", DateTime.Now));
                    // Registers the callback that long-running DataImport methods use to ask
                    // whether to stop.
                    DataImport.OnCheckCancel += new OnCheckCancelHandler(DataImport_OnCheckCancel);
                    Ex = DataImport.Match_DescriptionTable_With_DeviceTree(DA, Config.DS_Filter, Config.OnlyChannels, Config.ReadNamesAndUnits, Config.Delete_Mode, Ident_Filter);
                    if (Ex != null)
                    {
                        // A user cancel ends the run without an error entry; the finally block
                        // still disconnects.
                        if (Ex is DataPreparerCanceledByUserException)
                            return;
                        Trace.WriteLine(String.Format("{0}: Fehler beim Abgleichen der Datenpunktbeschreibung:\n{1}", DateTime.Now, Ex));
                        return;
                    }
                    Trace.WriteLine(String.Format("{0}: Abgleich der Datenpunktbeschreibung nach {1:f1} Sek. erfolgreich beendet.", DateTime.Now, sW.ElapsedMilliseconds/1000.0));

                    //************** Prüfung ob Berechnung der DP-Absolutwerte für alle Datenpunkte erforderlich ist *************
                    Trace.WriteLine(String.Format("{0}: Prüfung ob Neuberechnung der Absolutwerte erforderlich gestartet...", DateTime.Now));
                    UInt32 recalculation_count;
                    // A failed recalculation is logged, but the run goes on to the HDB import.
                    Ex = DataImport.Check_DPs_And_RecalculateDataRow(DA, out recalculation_count);
                    if (Ex == null)
                    {
                        if (recalculation_count != 0)
                            Trace.WriteLine(String.Format("{0}: OK! Neuberechnung der Absolutwerte erfolgreich abgeschlossen. {1} Datenpunkte wurden neu berechnet", DateTime.Now,recalculation_count));
                        else
                            Trace.WriteLine(String.Format("{0}: OK! Es wurden keine Datenpunkte gefunden wo die Absolutwerte neu berechnet werden mussten.", DateTime.Now));
                    }
                    else
                    {
                        Trace.WriteLine(String.Format("{0}: FEHLER! Bei der Neuberechnung der Absolutwerte ist ein Fehler aufgetreten:\n{1}",DateTime.Now,Ex));
                    }


                    //********************* Import der Daten aus der HDB ********************
                    Trace.WriteLine(String.Format("{0}: Import der HDB-Daten gestartet...",DateTime.Now));
                    // The HDB import always uses the 5-minute interval.
                    DBInterval interval = DBInterval.Interv5Minuten;
                    sW = Stopwatch.StartNew();
                    Ex = DataImport.Import_HDB_Data(interval, DA, HDBLoadMode.CheckOnlyWithLastDateGreater1980, Config.MinImportDate, Config.DaysToReadFromHDBperDeviceBeforeImport, Config.DS_Filter, Ident_Filter, Config.OnlyChannels, Config.InterpolateValuesWhenMovingOnGrid);

                    
                    if (Ex != null)
                    {
                        if (!(Ex is DataPreparerCanceledByUserException))
                            Trace.WriteLine(String.Format("{0}: Fehler beim Import der HDB-Daten:\n{1}", DateTime.Now, Ex));
                        return;
                    }
                    Trace.WriteLine(String.Format("{0}: Import der HDB-Daten nach {1:f1} Sek. erfolgreich beendet.", DateTime.Now, sW.ElapsedMilliseconds / 1000.0));
                   

                    //***************************** Füllen der DAY , MONTH , YEAR Tabellen *************
                    
                    Trace.WriteLine(String.Format("{0}: Daten-Tabellen mit größeren Intervallen werden aktualisiert...",DateTime.Now));


                    // Restricts the larger-interval tables to data points whose description marks
                    // history in the database.
                    if (Ident_Filter == null)
                    {
                        Ident_Filter = new SortedList<uint, uint>();
                        Ex=Fill_SysIdFilter_From_DP_DescriptionTable(DA, Ident_Filter);
                        if (Ex != null)
                        {
                            Trace.WriteLine(String.Format("{0}: Beim Füllen des Sys-ID-Filters ist folgender Fehler aufgetreten:\n{1}",DateTime.Now,Ex.Message));
                            return;
                        }
                    }
                    sW = Stopwatch.StartNew();
                    Ex = DataImport.FillAllTables(DA, Ident_Filter);
                    if (Ex != null)
                    {
                        Trace.WriteLine(String.Format("{0}: Fehler beim Aktualisieren der Daten-Tabellen mit größeren Intervallen:\n{1}",DateTime.Now,Ex));
                        return;
                    }
                    Trace.WriteLine(String.Format("{0}: Aktualisieren der Daten-Tabellen nach {1:f1} Sek. erfolgreich beendet.", DateTime.Now, sW.ElapsedMilliseconds / 1000.0));
                    
                }
                finally
                {
                    // Runs on every return inside the database section, including cancels and
                    // errors, stopping the command file watch before closing both connections.
                    FCommand.Stop();
                    //************** Trennen der Verbindung zur Datenbank *************
                    Ex = DA.Disconnect_All();
                    if (Ex != null)
                    {
                        Trace.WriteLine(String.Format("{0}: Fehler beim Trennen der Datenbank-Verbindung:\n{1}", DateTime.Now, Ex));

                    }
                    else
                    {
                        Trace.WriteLine(String.Format("{0}: Datenbankverbindung wurde getrennt!", DateTime.Now)); 
                    }
                }

            }
            finally
            {
                // Integer division truncates here, e.g. 1999 ms is logged as 1 second, unlike the
                // one-decimal step timings.
                Trace.WriteLine(String.Format("{0}: Datapreparer wurde nach {1} Sek. beendet!",DateTime.Now,SW_All.ElapsedMilliseconds/1000));
            }
        }

    

        /// <summary>
        /// Adds each SysId, as both key and value, whose HasHistoryInDB is set and greater than
        /// zero. SortedList.Add throws ArgumentException if the same SysId occurs twice.
        /// </summary>
        private static Exception Fill_SysIdFilter_From_DP_DescriptionTable(IFRAKONET_DataAccess DA, SortedList<uint, uint> SysIdFilter)
        {
            SortedList<uint, DP_Description> DP_Descriptions;
            Exception Ex = DA.Read_DpDescriptions((ushort)0, (ushort)0, out DP_Descriptions);
            if (Ex != null)
                return Ex;
            foreach (DP_Description Description in DP_Descriptions.Values)
            {
                if (Description.HasHistoryInDB != null && Description.HasHistoryInDB > 0)
                    SysIdFilter.Add(Description.SysId, Description.SysId);
            }
            return null;
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Trace.WriteLine(String.Format("===>BEGIN: {0}<===", e.ExceptionObject.GetType().ToString()));
            // Casting ExceptionObject to Exception assumes the thrown object derives from
            // Exception.
            Trace.WriteLine((Exception)e.ExceptionObject);
            Trace.WriteLine(String.Format("===>END: {0}<===", e.ExceptionObject.GetType().ToString()));
        }

        
  

        /// <summary>
        /// Returning true asks the calling import to stop. The heartbeat is refreshed here, so the
        /// life-check file keeps updating during long imports, subject to WriteHeartBeat's
        /// throttle.
        /// </summary>
        static bool DataImport_OnCheckCancel(string Message)
        {
            WriteHeartBeat();
            Console.WriteLine(Message);
            // KeyAvailable does not consume the key, so once a key is pressed every later check
            // also reports a cancel. With redirected input (e.g. from a scheduler) there are no keys,
            // and KeyAvailable would throw InvalidOperationException.
            bool Abbruch = (!Console.IsInputRedirected && Console.KeyAvailable) || FCommand.CheckfileCommand(FileCommand.DATAPREPARER_QUIT);
            
            if (Abbruch)
            {
                Console.WriteLine(Properties.Resources.MsgAbbruchRequested);
                Trace.WriteLine(String.Format("{0}: Beenden der Anwendung angefordert!", DateTime.Now));
            }
            return Abbruch;
        }

        /// <summary>
        /// Each call adds another trace listener, so it must run only once per process, or every
        /// line would be logged twice.
        /// </summary>
        private static void init()
        {
            // DataDir must be set before the LogTextWriter is built, since the writer reads it in
            // its constructor.
            swtools.DataDirMode = DataDirMode.IsEXE;
            swtools.DataDir = swtools.GetDataDir(DataDirMode.IsEXE);
            string LogPath = swtools.DataDir+LogfileName;
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(LogPath));
            LogTextWriter Writer = new LogTextWriter();
            TextWriterTraceListener SyncListener = new TextWriterTraceListener(Writer, "TRACE");
            SyncListener.TraceOutputOptions |= TraceOptions.DateTime;
            Trace.Listeners.Add(SyncListener);
            // AutoFlush makes each trace line reach the writer at once, so nothing is lost if the
            // process ends abruptly.
            Trace.AutoFlush = true;
            Trace.WriteLine("");
            Trace.WriteLine(DateTime.Now.ToString() + String.Format(" *** DataPreparer V{0} gestartet! ***", swtools.GetMainAssemblyName().Version.ToString()));
            Trace.WriteLine(Environment.CommandLine);
        }

        /// <summary>
        /// Zero at start-up, so the first WriteHeartBeat call always writes the file.
        /// </summary>
        static UInt32 LastHeartBeat = 0;

        /// <summary>
        /// Rewrites the life-check INI with the current TimeToTime1980 value, but returns at once
        /// without writing if fewer than 5 units have passed since the last write. A write is tried
        /// up to 5 times, 200 ms apart; false means all tries failed, and callers ignore it.
        /// </summary>
        static Boolean WriteHeartBeat()
        {
           if (swtools.TimeToTime1980(DateTime.UtcNow) - LastHeartBeat < 5)
               return true;
            else
            {
                List<String> MyINI = new List<string>();
                String FilePath = FTools.GetSystempfad() + "KONFIGPRGDATA\\DATAPREPARER\\DATAPREPARER_LifeCheck.INI";
                // Stored before the write, so a failed write is not retried until the next 5-unit
                // window.
                LastHeartBeat = swtools.TimeToTime1980(DateTime.UtcNow);
                swtools.INI_Write_UInt32(ref MyINI, "LIFECHECK", "LASTHEARTBEAT", LastHeartBeat);

                int Retrys = 5;
                
                for (int i = 0; i < Retrys; i++)
                {
                    try
                    {
                        // The whole file is overwritten each time, so it only ever holds the
                        // latest heartbeat.
                        File.WriteAllLines(FilePath, MyINI);
                        return true;
                    }
                    catch
                    {
                        System.Threading.Thread.Sleep(200);
                        continue;
                    }
                }
                return false;
            }
            
        }
    }
}
