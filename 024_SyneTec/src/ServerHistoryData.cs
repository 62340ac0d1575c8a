/*
 * Keeps the history of values read from one OPC server in text files in the data folder, with one
 * instance per server. Write_Entry appends one semicolon-separated line per value to the in-use
 * .DA_ file, or to the .DA~ fast-data file while the controller is in setup mode. RenameDataFile
 * moves the in-use file to the .DAT name, ReadAllEntries parses the .DAT file (or the fast-data
 * file in mode 1) back into ServerHistoryEntry objects, and DeleteDataFile removes the .DAT file.
 * The datapoint lookup and its LastTimeRead come from the shared configuration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Calrito.OPCToolbox;
using SWTOOLS;
using MireTo;

namespace SyneTec
{
    class ServerHistoryData
    {
        /// <summary>
        /// The server id is padded to at least two digits: server 3 gives DATA_SERVER_03 and server
        /// 123 gives DATA_SERVER_123.
        /// </summary>
        public static string DataFilename = "DATA_SERVER_{0:D2}";             //eindeutiger Datadame, wird für jeden OPC-Server gebildet
        public static string DataFilenameExtWhenUsed = ".DA_";
        public static string DataFilenameExtAfterRename = ".DAT";
        /// <summary>
        /// Extension of the files written in setup mode. The management class deletes every file
        /// with it when switching into setup mode.
        /// </summary>
        public static string DataFilenameExtForFastData = ".DA~";

        /// <summary>
        /// For server 3 this yields DATA_SERVER_03.DA_ inside DataDir. The two methods below differ
        /// only in the extension.
        /// </summary>
        public static string GetFilename_inUse(string DataDir, UInt16 OpcServerId)
        {
            return Path.Combine(DataDir, string.Format(DataFilename + DataFilenameExtWhenUsed, OpcServerId));
        }

        public static string GetFilename_For_CsvExport(string DataDir, UInt16 OpcServerId)
        {
            return Path.Combine(DataDir, string.Format(DataFilename + DataFilenameExtAfterRename, OpcServerId));
        }

        public static string GetFilename_For_FastData(string DataDir, UInt16 OpcServerId)
        {
            return Path.Combine(DataDir, string.Format(DataFilename + DataFilenameExtForFastData, OpcServerId));
        }

        private string dataDir;
        ConfigFile.OPCCLIENT_SETTINGS config;
        MireTo.OpcClientController oCC;
        private string filename_inUse;
        private string filename_ForCsvExport;
        private string filename_ForFastData;
        private UInt16 opcServerId;
        /// <summary>
        /// Group id of the last accepted write of this instance. Together with dp.LastTimeRead it
        /// detects a second ReadComplete for the same read.
        /// </summary>
        public UInt32 groupId_Old;

        /// <summary>
        /// All three file names are fixed here from the data folder and the server id.
        /// </summary>
        public ServerHistoryData(UInt16 OpcServerId, ConfigFile.OPCCLIENT_SETTINGS Config, string DataDir,
            MireTo.OpcClientController OCC)
        {
            opcServerId = OpcServerId;
            config = Config;
            dataDir = DataDir;
            oCC = OCC;
            filename_inUse = GetFilename_inUse(dataDir, opcServerId);
            filename_ForCsvExport = GetFilename_For_CsvExport(dataDir, opcServerId);
            filename_ForFastData = GetFilename_For_FastData(dataDir, opcServerId);
        }

        /// <summary>
        /// Returns OK after appending one line. It returns an error code if the datapoint is
        /// unknown or a duplicate is detected, and errWritingDataEntryToFile on any exception
        /// inside the try.
        /// </summary>
        public OPCErrors Write_Entry(uint GroupId, string OpcItem, ValueQT value)
        {
            // The device id is the last two decimal digits of the group id, e.g. group 1205 gives
            // device 5.
            UInt16 deviceID = (UInt16)(GroupId % 100);

            ConfigFile.DATAPOINT dp = ConfigFile.DATAPOINT.Find(OpcItem, deviceID);
            if (dp == null)
            {
                LogText.Write_Line(Loglevel.Errors, String.Format("Fehler beim Schreiben von OpcItem \"{0}\" (GroupId {1}):\nDer zugehörige Datenpunkt wurde in der aktuellen Konfiguration nicht gefunden!", OpcItem, GroupId), TimeMode.Time_Date_s);
                return OPCErrors.errDatapointNotFound;
            }
            try
            {
                //Ggf. wurde das ReadComplete-Ereignis bereits ausgelöst (Zeitstempel liegt weniger als 1000 ms voneinander)
                DateTime UtcTimeNow = DateTime.UtcNow;
                TimeSpan timeSpan = UtcTimeNow.Subtract(dp.LastTimeRead);
                // A write counts as a duplicate when it has the same group as the previous
                // accepted write and comes less than 1000 ms after this datapoint was last read.
                // For example, with two calls for group 7 within 400 ms, the second returns
                // errDatasetWithThisTimeStampExists and writes nothing, while a different group at
                // the same moment is written.
                if (timeSpan.TotalMilliseconds < 1000 && GroupId == groupId_Old)
                {
                    LogText.Write_Line(Loglevel.Debug, string.Format("2. ReadComplete-Ereignis vom selben Aufruf detektiert (Gruppe {0})", GroupId), TimeMode.Time_Date_s);
                    return OPCErrors.errDatasetWithThisTimeStampExists;
                }
                else
                    groupId_Old = GroupId;
                // Stamped only for accepted writes, so rejected duplicates do not extend the 1000
                // ms window.
                dp.LastTimeRead = DateTime.UtcNow;

                string sValue = String.Empty;
                // A null value becomes an empty value field, which ReadAllEntries later skips.
                if (value.Data != null)
                    sValue = value.Data.ToString();

                //Soll eine Datei für den Schnellexport geschrieben werden?
                string filename;
                // Any mode above 0 writes to the .DA~ name, which equals filename_ForFastData.
                if (oCC.BuildCsvFileForSetup > 0)
                {
                    filename = Path.ChangeExtension(filename_inUse, ServerHistoryData.DataFilenameExtForFastData);
                }
                else
                {
                    filename = filename_inUse;
                }

                string serverHistoryEntry_Header = "//OPC-Server " + opcServerId.ToString();
                // Line layout: four-digit DP id; seconds since 1980, left-aligned to 10
                // characters; OPC server time as dd.MM.yyyy HH:mm:ss; value, left-aligned to 20
                // characters; quality as five digits. For example, DP 7 with quality 192 starts
                // "0007; " and ends "; 00192".
                string serverHistoryEntry = string.Format("{0}; {1,-10}; {2}; {3,-20}; {4}", dp.ID.ToString("D4"), swtools.TimeToTime1980(DateTime.UtcNow), value.TimeStamp.ToString("dd.MM.yyyy HH:mm:ss"), sValue, ((int)value.Quality).ToString("D5"));
                // A new file, and its folder if missing, gets the two // header lines before the
                // first entry. Later writes only append.
                if (!File.Exists(filename))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filename));
                    using (StreamWriter sw = File.CreateText(filename))
                    {
                        sw.WriteLine(serverHistoryEntry_Header);
                        sw.WriteLine(string.Format("//DP-ID;TimeEvent (Sek. since 1980); Opc-Server-Time; Value; Quality", opcServerId.ToString() ));
                        sw.WriteLine(serverHistoryEntry);
                    }
                }
                else
                {
                    using (StreamWriter sw = File.AppendText(filename))
                    {
                        sw.WriteLine(serverHistoryEntry);
                    }
                }
                return OPCErrors.OK;
            }
            catch (Exception ex)
            {
                LogText.Write_Line(Loglevel.Errors, String.Format("Fehler beim Schreiben von OpcItem {0}:\n{1}", OpcItem, swtools.GetCompleteExceptionMessage(ex)), TimeMode.Time_Date_s);
                return OPCErrors.errWritingDataEntryToFile;
            }
        }

        /// <summary>
        /// The out list is created first, so callers get an empty or partly filled list on failure.
        /// Returns OK, errReadFromServerHistoryFilePartialyFailed when fewer than 10 % of data
        /// lines fail to parse, and errReadFromServerHistoryFileFailed otherwise or when the file
        /// cannot be opened.
        /// </summary>
        public OPCErrors ReadAllEntries(out List<ServerHistoryEntry> ServerHistoryEntries)
        {
            ServerHistoryEntries = new List<ServerHistoryEntry>();
            UInt16 DP_ID;
            UInt32 timeStamp1980;
            DateTime timeStampOpcTime;
            double value;
            int quality;
            UInt32 lineError = 0;
            UInt32 line_Max = 0;
            try
            {
                string dataFilename;
                // Only mode 1 reads the fast-data file. Mode 0 and any other mode read the .DAT
                // file produced by RenameDataFile.
                if (oCC.BuildCsvFileForSetup == 1)
                {
                    dataFilename = filename_ForFastData;
                }
                else
                {
                    dataFilename = filename_ForCsvExport;
                }

                using (StreamReader sr = File.OpenText(dataFilename))
                {
                    while (sr.EndOfStream == false)
                    {
                        // Lines are trimmed, so indented headers and whitespace-only lines are
                        // skipped too.
                        string entryString = sr.ReadLine().Trim();
                        if (entryString.StartsWith( "//"))
                        {
                            //Kopfzeilen werden übersprungen
                        }
                        else
                            if (entryString == string.Empty)
                        {
                            //Leerzeilen werden übersprungen
                        }
                        else
                        {
                            string sentrystring = entryString;
                            // Every data line is counted here as the base of the error ratio,
                            // including lines later skipped or rejected.
                            line_Max++;

                            string sEintrag = swtools.MoveEintrag(ref sentrystring, ";");
                            // TryParse with default styles accepts the leading and trailing blanks
                            // left by the padded write format.
                            if (!UInt16.TryParse(sEintrag, out DP_ID))
                            {
                                //trotzdem ist er unbrauchbar!
                                LogText.Write_Line(Loglevel.Errors, String.Format("Fehler beim Lesen der DP-ID von {0}!\n===>{1}!", dataFilename, entryString), TimeMode.Time_Date_s);
                                lineError++;
                                continue;
                            }

                            sEintrag = swtools.MoveEintrag(ref sentrystring, ";");
                            if (!UInt32.TryParse(sEintrag, out timeStamp1980))
                            {
                                //trotzdem ist er unbrauchbar!
                                LogText.Write_Line(Loglevel.Errors, String.Format("Fehler beim Lesen des Zeitstempels von {0}!\n===>{1}!", dataFilename, entryString), TimeMode.Time_Date_s);
                                lineError++;
                                continue;
                            }

                            sEintrag = swtools.MoveEintrag(ref sentrystring, ";");
                            // The de-DE culture with the fixed pattern matches the time format
                            // written by Write_Entry, and AllowWhiteSpaces absorbs the blank after
                            // the separator.
                            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("de-DE");
                            if (!DateTime.TryParseExact(sEintrag, "dd.MM.yyyy HH:mm:ss", culture, 
                                System.Globalization.DateTimeStyles.AllowWhiteSpaces, out timeStampOpcTime))
                            {
                                //trotzdem ist er unbrauchbar!
                                LogText.Write_Line(Loglevel.Errors, String.Format("Fehler beim Lesen der OPC-Uhrzeit von {0}!\n===>{1}!", dataFilename, entryString), TimeMode.Time_Date_s);
                                lineError++;
                                continue;
                            }

                            sEintrag = swtools.MoveEintrag(ref sentrystring, ";");
                            // An empty value field, written for a null OPC value, skips the line
                            // without adding an entry or counting an error.
                            if (sEintrag != string.Empty)
                            {
                                if (!swtools.GetDouble(sEintrag, out value))
                                {
                                    //trotzdem ist er unbrauchbar!
                                    LogText.Write_Line(Loglevel.Errors, String.Format("Fehler beim Lesen des Messwertes von {0}!\n===>{1}!", dataFilename, entryString), TimeMode.Time_Date_s);
                                    lineError++;
                                    continue;
                                }

                                sEintrag = swtools.MoveEintrag(ref sentrystring, ";");
                                if (!int.TryParse(sEintrag, out quality))
                                {
                                    //trotzdem ist er unbrauchbar!
                                    LogText.Write_Line(Loglevel.Errors, String.Format("Fehler beim Lesen der Quality von {0}!\n===>{1}!", dataFilename, entryString), TimeMode.Time_Date_s);
                                    lineError++;
                                    continue;
                                }

                                ServerHistoryEntry serverHistoryEntry = 
                                    new ServerHistoryEntry(DP_ID, timeStamp1980, timeStampOpcTime, value, quality);
                                ServerHistoryEntries.Add(serverHistoryEntry);
                            }
                        }
                    }
                }
                if (lineError != 0)
                {
                    // Integer percentage of failed data lines: 3 of 40 gives 7 (partial) and 4 of
                    // 40 gives 10 (failed). line_Max is at least lineError here, so there is no
                    // division by zero.
                    if ((lineError * 100) / line_Max < 10)
                        return OPCErrors.errReadFromServerHistoryFilePartialyFailed;
                    else
                        return OPCErrors.errReadFromServerHistoryFileFailed;
                }
                else
                    return OPCErrors.OK;
            }
            catch (Exception ex)
            {
                LogText.Write_Line(Loglevel.Errors, String.Format("Fehler beim Lesen von {0}!\n{1}!", filename_ForCsvExport, swtools.GetCompleteExceptionMessage(ex)), TimeMode.Time_Date_s);
                return OPCErrors.errReadFromServerHistoryFileFailed;
            }
        }

        /// <summary>
        /// With no in-use file this does nothing and returns null. File.Move throws if the .DAT
        /// file already exists; that exception is logged and returned.
        /// </summary>
        public Exception RenameDataFile()
        {
            try
            {
                if (File.Exists(filename_inUse))
                {
                    File.Move(filename_inUse, filename_ForCsvExport);
                }
                return null;
            }
            catch (Exception ex)
            {
                LogText.Write_Line(Loglevel.Errors, String.Format("Fehler beim Umbennen der Datendatei von OPC-Server {0} vor dem CSV-Import!:\n{1}", opcServerId, swtools.GetCompleteExceptionMessage(ex)), TimeMode.Time_Date_s);
                return ex;
            }
        }

        /// <summary>
        /// Removes the .DAT file if it exists. Errors are logged and returned, not thrown.
        /// </summary>
        public Exception DeleteDataFile()
        {
            try
            {
                if (File.Exists(filename_ForCsvExport))
                {
                    File.Delete(filename_ForCsvExport);
                }
                return null;
            }
            catch (Exception ex)
            {
                LogText.Write_Line(Loglevel.Errors, String.Format("Fehler beim Löschen der Datendatei von OPC-Server {0} vor dem CSV-Import!:\n{1}", opcServerId, swtools.GetCompleteExceptionMessage(ex)), TimeMode.Time_Date_s);
                return ex;
            }
        }
    }
}
