/*
 * Watches an INI-style command file for quit requests and acknowledges each one by writing FALSE
 * back to its key. The constructor starts a FileSystemWatcher whose Changed handler only sets a
 * flag. Nothing is read until CheckCommands or CheckfileCommand runs. CheckCommands reads the
 * COMMANDS section, builds a File_Command for each of the two known keys, resets those keys in
 * memory and rewrites the file while watcher events are paused. CheckfileCommand calls
 * CheckCommands and reports whether the asked-for command came back as TRUE. Stop pauses and
 * detaches the watcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using SWTOOLS;
using System.Diagnostics;

namespace DataPreparerToolsAndDef
{
    //=============================================================================================
    /// <summary>
    /// class CommandFile
    /// Dateinamenskonvention:
    /// <computername>.prepare.ini 
    /// wichtige Dateiparameter:
    /// [COMMANDS]
    /// DATAPREPARER_QUIT_REQUESTED   = FALSE 
    /// Im COMMAND Abschnitt wird ein Kommando geladen. In diesem Beispiel ist der Text von Kommando nach =. 
    /// </summary>
    public class CommandFile
    {
        #region Properties =========================================================================

        /// <summary>
        /// Full path of the command file. CheckCommands reads it, WriteIni overwrites it, and the
        /// constructor watches its directory.
        /// </summary>
        private string FilePath;
        private FileSystemWatcher FS;
        #endregion
        #region public Methoden ===================================================================
        /// <summary>
        /// Each call runs a full CheckCommands pass, which resets every recognized key to FALSE. So
        /// a pending ALARMCOLLECTOR_QUIT found while asking for DATAPREPARER_QUIT is written back
        /// as FALSE and is not reported by a later call. The match is case-insensitive on the
        /// value, so "true" and "True" count. A null result from failed reads gives false.
        /// </summary>
        public bool CheckfileCommand(FileCommand FC)
        {
            List<File_Command> FCL = CheckCommands();
            if (FCL != null)
            {
                foreach (File_Command FComm in FCL)
                {
                    if (FComm.Command == FC)
                    {
                        if (FComm.Value.ToUpper() == "TRUE")
                        {
                            Trace.WriteLine(string.Format("Befehl {0} empfangen!", FC));
                            return true;
                        }
                    }
                }
                return false;
            }
            else
                return false;
        }

        #endregion
        #region Eigene Variablen ==================================================================

        /// <summary>
        /// Set by the watcher's Changed event. CheckCommands does not open the file while this is
        /// false.
        /// </summary>
        private bool Changed = false;

        #endregion
        #region Konstruktor/ Init ================================================================

        /// <summary>
        /// The watcher covers every file in the directory of FilePath that matches Filter. A change
        /// to any matching file, not only FilePath, sets Changed.
        /// </summary>
        public CommandFile(string FilePath, string Filter)
        {
            this.FilePath = FilePath;
             FS = new FileSystemWatcher(Path.GetDirectoryName(FilePath), Filter);
            FS.Changed += FS_Changed;
            FS.EnableRaisingEvents = true;
        }

        /// <summary>
        /// After this call, later edits no longer set Changed.
        /// </summary>
        public void Stop()
        {
            FS.EnableRaisingEvents = false;
            FS.Changed -= FS_Changed;
        }

        private void FS_Changed(object sender, FileSystemEventArgs e)
        {
            Changed = true;
        }

        #endregion
        #region	private Methoden ==================================================================

        public List<File_Command> CheckCommands()
        {
            int nRetries;
            bool FileHasToBeChanged;
            List<File_Command> Commands = new List<File_Command>();
            // With no change event since construction, the file is not opened. An empty list comes
            // back, which CheckfileCommand treats as false.
            if(!Changed)
                return Commands;
            nRetries = 5;
            FileHasToBeChanged = false;
            //Mehrfaches Lesen nötig, da Datei im Bearbeitung vom prepare-Interface Programm sein kann
            for (int i = 0; i < nRetries; i++)
            {
                try
                {
                    List<string> IniLines = File.ReadAllLines(FilePath).ToList();
                    //prüfen, welche Kommandos in der .ini Datei angegeben worden
                    string sec = "COMMANDS";
                    List<string> SecCommands = swtools.INI_GetSectionContent(IniLines, sec);
                    foreach (string cmd in SecCommands)
                    {
                        string iniCommand = swtools.GetEintrag(cmd, 0, string.Empty, "=", false).ToUpper();
                        string command = "DATAPREPARER_QUIT_REQUESTED";
                        if (iniCommand == command)
                        {
                            string val = swtools.INI_GetString(IniLines, sec, command);
                            File_Command cfc = new File_Command(FileCommand.DATAPREPARER_QUIT, val);
                            Commands.Add(cfc);
                            // The acknowledgement is only staged in IniLines here. The file is
                            // rewritten once, after all keys are scanned, if any write reported a
                            // change.
                            if (swtools.INI_Write_String(ref IniLines, sec, command, "FALSE"))
                                FileHasToBeChanged = true;
                        }

                        command = "ALARMCOLLECTOR_QUIT_REQUESTED";
                        if (iniCommand == command)
                        {
                            string val = swtools.INI_GetString(IniLines, sec, command);
                            File_Command cfc = new File_Command(FileCommand.ALARMCOLLECTOR_QUIT, val);
                            Commands.Add(cfc);
                            if (swtools.INI_Write_String(ref IniLines, sec, command, "FALSE"))
                                FileHasToBeChanged = true;
                        }
                    }
                    // Jetzt sind die Commands bearbeitet
                    if (FileHasToBeChanged)
                    {
                        // Pausing events keeps the watcher from reporting this rewrite as a new
                        // change.
                        FS.EnableRaisingEvents = false;//Für die gültige Lese- und Schreiboperationen

                        WriteIni(IniLines);
                        FS.EnableRaisingEvents = true;

                    }
                    return Commands;

                }
                catch
                {
                    // Any failure while reading, parsing or rewriting, such as another program
                    // holding the file, waits 200 ms and starts the whole pass again. Five
                    // attempts give about one second of waiting in total.
                    Thread.Sleep(200);
                    continue;
                }
            }
            // All five attempts failed. Null lets callers tell this case apart from the empty list
            // that means no change.
            return null;
        }

        /// <summary>
        /// Writes the given lines over FilePath. It returns true on the first successful attempt
        /// and false after five failures spaced 200 ms apart.
        /// </summary>
        private bool WriteIni(List<string> sl)
        {
            int nRetries;
            nRetries = 5;
            for (int i = 0; i < nRetries; i++)
            {
                try
                {
                    File.WriteAllLines(FilePath, sl);
                    return true;
                }
                catch
                {
                    Thread.Sleep(200);
                    continue;
                }
            }
            return false;
        }
        #endregion        
    }

    #region External Declarations
    //=============================================================================================
    #endregion
}
