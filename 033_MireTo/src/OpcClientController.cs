/*
 * Exchanges control flags, an info string and watchdog data with an OPC client through one shared
 * INI file, whose path comes from FOpcTools.GetOpcClientIniFileName. Every exchange is a
 * read-modify-write built on FOpcTools.ReadIni and WriteIni, which try up to five times with 200
 * ms pauses. Update consumes the CONTROL flags into the two properties, clears them in the file
 * and stores the INFO string. SetRequestClose writes the close flag that the next Update picks up
 * and clears. The two watchdog methods store and read timestamps in a WATCHDOG section, converted
 * by swtools to and from integers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SWTOOLS;

namespace MireTo {
    public class OpcClientController {

        #region Variables

        /// <summary>
        /// The lock is static, so property access on every controller instance serializes on this
        /// one object; it guards only the two fields below, not the INI file.
        /// </summary>
        public static object sync = new object();

        /// <summary>
        /// Zero means no request; once Update takes a nonzero value from the file, it stays until
        /// the property is set back to zero or the key goes missing.
        /// </summary>
        private int buildCsvFileForSetup;
        private bool closeRequested;

        #endregion

        #region Properties

        public int BuildCsvFileForSetup {
            get { lock (sync) { return this.buildCsvFileForSetup; } }
            set { lock (sync) { this.buildCsvFileForSetup = value; } }
        }

        public bool CloseRequested {
            get { lock (sync) { return this.closeRequested; } }
            set { lock (sync) { this.closeRequested = value; } }
        }

        #endregion

        #region Construction

        public OpcClientController() {
            // Default values
            BuildCsvFileForSetup = 0;
            CloseRequested = false;
        }

        #endregion

        #region Exchange file utilitys

        /// <summary>
        /// Returns null on success, otherwise the last exception, which is also logged. Example:
        /// the file holds BuildCsvFileForSetup=2 while the property is 0, so the property becomes 2
        /// and the file is rewritten with 0. If the property was already 1, it stays 1 and the
        /// file's 2 is discarded.
        /// </summary>
        public Exception Update(string Info) {
            // Update file from OPC client
            // --> read if missing: init
            // read OPC client controll Flags
            // Write INFO with current datapointe collection

            Exception ex = null;
            LogText.Write_Line(Loglevel.Info, "Update Start: BuildCsvFileForSetup = " + BuildCsvFileForSetup, TimeMode.Time_Date_s);

            // Get file name
            var fullName = FOpcTools.GetOpcClientIniFileName();

            // Create file if missing
            if (!File.Exists(fullName)) {
                // File.WriteAllLines fails if the folder does not exist, so it is created first;
                // the result of this WriteIni is ignored because the ReadIni below reports any
                // failure.
                Directory.CreateDirectory(Path.GetDirectoryName(fullName));
                var data = new List<string>();
                swtools.INI_Write_Integer(ref data, "CONTROL", "BuildCsvFileForSetup", 0);
                swtools.INI_Write_Integer(ref data, "CONTROL", "CloseRequested", 0);
                FOpcTools.WriteIni(fullName, data);
            }

            // Read File
            List<string> inidata;
            ex = FOpcTools.ReadIni(fullName, out inidata);
            // On FileNotFoundException ReadIni returns at once with an empty list, so both flags
            // read as missing and WriteIni recreates the file with just the keys written below.
            if (ex == null || ex is FileNotFoundException) {

                // Check if flag was set by user and set in data 
                var iVal = 0;
                if (swtools.INI_GetInteger(inidata, "CONTROL", "BuildCsvFileForSetup", out iVal)) {
                    // Only an idle property takes the file's value, so a pending request is not
                    // overwritten by a later one.
                    if (BuildCsvFileForSetup == 0) BuildCsvFileForSetup = iVal;
                } else
                    BuildCsvFileForSetup = 0;
                LogText.Write_Line(Loglevel.Info, "Update: BuildCsvFileForSetup = " + BuildCsvFileForSetup, TimeMode.Time_Date_s);

                // Check close request 
                if (swtools.INI_GetInteger(inidata, "CONTROL", "CloseRequested", out iVal))
                    CloseRequested = iVal > 0;
                else
                    CloseRequested = false;

                // Clear flags in
                swtools.INI_Write_Integer(ref inidata, "CONTROL", "BuildCsvFileForSetup", 0);
                // Resetting both flags in the file makes each request be consumed by one Update
                // only.
                swtools.INI_Write_Integer(ref inidata, "CONTROL", "CloseRequested", 0);

                // Write current datapoint coll
                swtools.INI_Write_String(ref inidata, "INFO", "DPsFromDS", Info);

                // Write iniFile back to OPC client
                ex = FOpcTools.WriteIni(fullName, inidata);
            }
            if (ex != null) {
                LogText.Write_Line(Loglevel.Errors, string.Format("Update {0} failed! ({1})", fullName, ex.Message), TimeMode.Time_Date_s);
            }

            return ex;
        }

        /// <summary>
        /// Writes CloseRequested as 1 or 0 and returns true only when the file was written. A
        /// missing file is tolerated and then rewritten with only this key.
        /// </summary>
        public bool SetRequestClose(bool CloseRequest) {

            // Set flag that OPC client should close
            Exception ex = null;

            // Conver to int value for ini-file
            int v = 0;
            if (CloseRequest) v = 1;

            LogText.Write_Line(Loglevel.Info, string.Format("Set CloseRequestFlag to {0}...", v), TimeMode.Time_Date_s);

            // Get file name
            var fullName = FOpcTools.GetOpcClientIniFileName();

            // Read File
            List<string> inidata;
            ex = FOpcTools.ReadIni(fullName, out inidata);
            if (ex == null || ex is FileNotFoundException) {
                // Set flag
                swtools.INI_Write_Integer(ref inidata, "CONTROL", "CloseRequested", v);

                // Write iniFile back to OPC client
                ex = FOpcTools.WriteIni(fullName, inidata);
            }

            if (ex == null) {
                LogText.Write_Line(Loglevel.Info, "CloseRequestFlag successfully set!", TimeMode.Time_Date_s);
            } else {
                LogText.Write_Line(Loglevel.Errors, string.Format("Setting CloseRequestFlag failed! ({0})", ex.Message), TimeMode.Time_Date_s);
            }
            return ex == null;
        }

        #endregion

        #region Watchdog

        public bool WriteOldestValueReadTimeStamp(DateTime TimeStampOldestValueRead, DateTime TimeStampLastCsvExport, int MaxIntervalValueRead, int IntervalCsvImport) {

            // Infrom Watchdog that OPC client is running (returns true if successful)
            List<string> inidata;

            // get file name
            var fullName = FOpcTools.GetOpcClientIniFileName();

            // Read File
            Exception ex = null;
            // Checking existence first avoids the FileNotFoundException from ReadIni, which would
            // skip the write; a missing file starts from an empty list instead.
            if (File.Exists(fullName)) {
                ex = FOpcTools.ReadIni(fullName, out inidata);
            } else {
                inidata = new List<string>();
            }

            if (ex == null) {

                // Write time stamp of oldest value read
                swtools.INI_Write_Integer(ref inidata, "WATCHDOG", "TimeStampOldestValue", (int)swtools.TimeToTime1980(TimeStampOldestValueRead));
                // Both DateTime values pass through swtools.TimeToTime1980 and are stored as int;
                // the two interval arguments are stored unchanged.
                swtools.INI_Write_Integer(ref inidata, "WATCHDOG", "TimeStampLastCsvExport", (int)swtools.TimeToTime1980(TimeStampLastCsvExport));
                swtools.INI_Write_Integer(ref inidata, "WATCHDOG", "MaxIntervalValueRead", MaxIntervalValueRead);
                swtools.INI_Write_Integer(ref inidata, "WATCHDOG", "IntervalCsvImport", IntervalCsvImport);

                // Write back to inifile
                ex = FOpcTools.WriteIni(fullName, inidata);
            }
            if (ex == null) {
                LogText.Write_Line(Loglevel.Info, string.Format("Watchdog written: TimeStampOldestValue = {0}  TimeStampLastCsvExport = {1} ", TimeStampOldestValueRead.ToLocalTime(), TimeStampLastCsvExport.ToLocalTime()), TimeMode.Time_Date_s);
            } else {
                LogText.Write_Line(Loglevel.Errors, string.Format("Writting  TimeStampOldestValue failed! ({0})", ex.Message), TimeMode.Time_Date_s);
            }
            // True only if the file was read (or was missing) and written back.
            return ex == null;
        }

        /// <summary>
        /// The file's last write time, taken as UTC, tells when any writer last touched it; the
        /// other outputs start at DateTime.MinValue or 0 and keep those values for keys that are
        /// not read.
        /// </summary>
        public bool ReadOldestValueReadTimeStamp(out DateTime TimeStampWatchdogFile, out DateTime TimeStampOldestValueRead, out DateTime TimeStampLastCsvExport, out int MaxIntervalValueRead, out int IntervalCsvImport) {

            // Read from inifile if Opcclient is running (returns true if successful)
            List<string> inidata;

            // get file name
            var fullName = FOpcTools.GetOpcClientIniFileName();

            // get timestamp of last  ini file write
            TimeStampWatchdogFile = File.GetLastWriteTime(fullName).ToUniversalTime();

            // These defaults are what a caller gets when the file cannot be read or a key is
            // absent.
            TimeStampOldestValueRead = DateTime.MinValue;
            TimeStampLastCsvExport = DateTime.MinValue;
            MaxIntervalValueRead = 0;
            IntervalCsvImport = 0;

            // Read File
            Exception ex = FOpcTools.ReadIni(fullName, out inidata);
            if (ex == null) {

                // Read time stamp for oldest value read
                int value;
                bool ok;
                // Each assignment inside the conditions feeds ok, so the first missing key stops
                // all later keys from being read. Example: if TimeStampLastCsvExport is missing,
                // both interval outputs stay 0.
                if (ok = swtools.INI_GetInteger(inidata, "WATCHDOG", "TimeStampOldestValue", out value)) {
                    TimeStampOldestValueRead = swtools.Time1980ToTime((uint)value);
                }
                if (ok)
                    if (ok = swtools.INI_GetInteger(inidata, "WATCHDOG", "TimeStampLastCsvExport", out value)) {
                        TimeStampLastCsvExport = swtools.Time1980ToTime((uint)value);
                    }
                if (ok) ok = swtools.INI_GetInteger(inidata, "WATCHDOG", "MaxIntervalValueRead", out MaxIntervalValueRead);
                if (ok) ok = swtools.INI_GetInteger(inidata, "WATCHDOG", "IntervalCsvImport", out IntervalCsvImport);

                // Returns true whenever the file was read, even when keys were missing, so callers
                // must check for MinValue or 0 themselves.
                return true;
            }
            LogText.Write_Line(Loglevel.Errors, string.Format("Reading  TimeStampOldestValue failed! ({0})", ex.Message), TimeMode.Time_Date_s);

            // Reached when ReadIni failed, including the case of a missing file.
            return false;
        }

        #endregion
    }
} // namespace
