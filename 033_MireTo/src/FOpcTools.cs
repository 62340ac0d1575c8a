using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TalriTra;
using SWTOOLS;

namespace MireTo {

    /// <summary>
    /// Static helpers for the OPC client's shared INI file: path building plus read and write with
    /// retries, returning the exception instead of throwing.
    /// </summary>
    public static class FOpcTools {

        #region IO

        // Returns the name of the OPC client config file
        public static string GetOpcClientConfigFileName() {
            return FTools.GetSystempfad() + @"KONFIGPRGDATA\TELTATEC-OPC-CLIENT\OPCCLIENT_CONFIG.XML";
        }


        public static string GetOpcClientIniFileName() {
            return FTools.GetSystempfad() + @"KONFIGPRGDATA\TELTATEC-OPC-CLIENT\OPCCLIENT.INI";
        }


        /// <summary>
        /// Tries up to five reads, 200 ms apart, so about one second before the last error is
        /// returned. A missing file is returned at once without retry. On failure Lines is an empty
        /// list, never null.
        /// </summary>
        public static Exception ReadIni(string Filename, out List<string> Lines) {
            // Read in opc client ini-file

            Exception ex = null;
            Lines = new List<string>();

            // Read with try loop
            for (int i = 0; i < 5; i++) {
                try {
                    Lines = File.ReadAllLines(Filename).ToList();
                    return null;
                } catch (Exception e) {
                    ex = e;
                    // A missing file will not appear by waiting, so retrying would only add delay;
                    // callers treat this case as an empty file.
                    if (ex is FileNotFoundException) {
                        // no retry
                        return ex;
                    }
                    Thread.Sleep(200);
                    continue;
                }
            }

            // Get here if an exception was thrown in every loop
            return ex;
        }
        /// <summary>
        /// Same five tries, 200 ms apart, as ReadIni. Every exception is retried, including a
        /// missing directory, which is why Update creates the directory first.
        /// </summary>
        public static Exception WriteIni(string Filename, List<string> Lines) {
            // Write opc client ini-file

            Exception ex = null;

            // Write with try loop
            for (int i = 0; i < 5; i++) {
                try {
                    File.WriteAllLines(Filename, Lines.ToArray());
                    return null;
                } catch (Exception e) {
                    ex = e;
                    Thread.Sleep(200);
                    continue;
                }
            }

            // Get here if an exception was thrown in every loop
            Lines = null;
            return ex;
        }
        /// <summary>
        /// On any read error Info stays empty and the exception is returned.
        /// </summary>
        public static Exception ReadInfo(out string Info) {

            Info = string.Empty;
            List<string> inidata;

            // Read File
            var ex = ReadIni(GetOpcClientIniFileName(), out inidata);
            if (ex == null) {
                // Get Info
                Info = swtools.INI_GetString(inidata, "INFO", "DPsFromDS");
            }

            return ex;
        }
        /// <summary>
        /// Read-modify-write keeps every other section and key in the file. Nothing is written when
        /// the read fails, even when only the file is missing.
        /// </summary>
        public static Exception Write_Info(string Info) {

            // Get file name
            var fullName = GetOpcClientIniFileName();

            // Read File
            List<string> inidata;
            var ex = ReadIni(fullName, out inidata);
            if (ex == null) {
                // Write current datapoint coll
                swtools.INI_Write_String(ref inidata, "INFO", "DPsFromDS", Info);

                // Write iniFile back to OPC client
                ex = WriteIni(fullName, inidata);
            }

            return ex;
        }

        #endregion
    }
}
