// Stand-in for DatenLoader.exe, the outside program that imports a CSV export of the OPC client into a
// project of the main system. Called by 024_SyneTec (CsvExport.ExportCsvFileToTeltatec) as
//   DatenLoader.exe /PROJEKT: name=<project> /CSVIMPORT: dsid=<n>, filename=<csv file>
// It reads the [DATA] rows of the CSV file (cp1252) that belong to data collector <n> (serial number
// DS*256+GR) and writes its result file DatenLoader_<user>_<project>.ERG beside itself, in the layout
// SWTOOLS.Resultfile reads: status 0 with an INFO line "DS_ID=<n>; <count> Werte ... importiert", -1030
// when the file holds no value of that collector, -1 when the file cannot be read. Each call also
// appends a line (project, collector, status, text) to DatenLoader.LOG beside it.
// It needs no library of the project, as it is started from its own folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace DatenLoader
{
    static class Program
    {
        static int Main(string[] args)
        {
            DateTime start = DateTime.UtcNow;
            string commandLine = string.Join(" ", args);
            string projekt = Argument(commandLine, "name=", " ");
            string dsid = Argument(commandLine, "dsid=", ",");
            string filename = Argument(commandLine, "filename=", null);

            int status;
            string text;
            try
            {
                ushort ds = ushort.Parse(dsid);
                int values = 0;
                HashSet<string> channels = new HashSet<string>();
                bool inData = false;
                foreach (string raw in File.ReadAllLines(filename, Encoding.GetEncoding(1252)))
                {
                    string line = raw.Trim();
                    if (line.StartsWith("["))
                    {
                        inData = line == "[DATA]";
                        continue;
                    }
                    if (!inData || line == string.Empty || line.StartsWith("//"))
                        continue;
                    // Absolutnummer; Seriennummer; Kanalnummer; Wertart;;;; Datum; Uhrzeit; Wert; Einheit
                    string[] f = line.Split(';');
                    ushort serial;
                    double value;
                    if (f.Length > 9 && ushort.TryParse(f[1].Trim(), out serial) && serial / 256 == ds
                        && double.TryParse(f[9].Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    {
                        values++;
                        channels.Add(f[2].Trim());
                    }
                }
                if (values > 0)
                {
                    status = 0;
                    text = string.Format("INFO: DS_ID={0}; {1} Werte ({2} Kanaele) aus {3} in Projekt {4} importiert",
                        ds, values, channels.Count, Path.GetFileName(filename), projekt);
                }
                else
                {
                    status = -1030;
                    text = string.Format("FEHLER: DS_ID={0}; keine Werte des Datensammlers in {1}", ds, Path.GetFileName(filename));
                }
            }
            catch (Exception ex)
            {
                status = -1;
                text = "FEHLER: " + ex.Message;
            }

            string exe = Assembly.GetEntryAssembly().Location;
            string dir = Path.GetDirectoryName(exe);
            string logFile = Path.Combine(dir, "DatenLoader.LOG");
            string prefix = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss").PadRight(25);
            File.AppendAllText(logFile, string.Format("{0}PROJEKT={1} DS_ID={2} Status={3} {4}{5}", prefix, projekt, dsid, status, text, Environment.NewLine));

            // Ergebnisdatei: Programm, Start, Ende, Status, Wiederholungen, Logdatei, Fehlerliste, Prozess-ID
            CultureInfo de = new CultureInfo("de-DE");
            string[] erg =
            {
                exe, start.ToString(de), DateTime.UtcNow.ToString(de), status.ToString(), "0", logFile,
                prefix + text, Process.GetCurrentProcess().Id.ToString()
            };
            File.WriteAllLines(Path.Combine(dir, string.Format("DatenLoader_{0}_{1}.ERG", Environment.UserName, projekt)), erg);
            return status;
        }

        /// <summary>
        /// value after key up to the end mark (or the end of the command line)
        /// </summary>
        static string Argument(string commandLine, string key, string end)
        {
            int pos = commandLine.IndexOf(key);
            if (pos < 0)
                return string.Empty;
            string value = commandLine.Substring(pos + key.Length);
            int stop = end == null ? -1 : value.IndexOf(end);
            return (stop < 0 ? value : value.Substring(0, stop)).Trim().Trim('"');
        }
    }
}
