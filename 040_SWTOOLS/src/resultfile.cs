/*
 * Resultfile holds one run's result record: the program path, start and end times, a status, a
 * count, the log path, an error list, the process id and optional extra lines. The constructor
 * presets these values from the running executable and the current time. Save writes them one per
 * line in a fixed order, and Load reads that same order back. Both methods return the caught
 * exception on failure and null on success.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;
using System.Diagnostics;

using System.Windows.Forms;

namespace SWTOOLS
{
    /// <summary>
    /// Ergebnisfile, das beim Beenden geschrieben wird
    /// </summary>
    public class Resultfile
    {
        
        /// <summary>
        /// Ergebnisfile im Create-Konstruktor vorbelegen...
        /// </summary>
        public Resultfile()
        {
            // ProgrammName also supplies the base of the default .LOG and .ERG file names, using
            // its file name without extension.
            this.ProgrammName = Application.ExecutablePath; // default...
            this.ZeitStartUTC = DateTime.Now.ToUniversalTime();
            // MinValue marks an end time that has not been set yet.
            this.ZeitEndeUTC = DateTime.MinValue;
            this.Status = 0;
            this.MaxWiederholungen = 0;
            // Example: an executable named Tool.exe gives Tool.LOG in this application's common
            // documents directory.
            this.Logfilename = Path.Combine(SWTOOLS.swtools.GetCommonDocumentsDirForThisApplication(), Path.GetFileNameWithoutExtension(ProgrammName) + ".LOG");
            this.ErrorList = new List<string>();
            this.ProcessID = Process.GetCurrentProcess().Id;
            this.RückgabeParams = null;
        }

        /// <summary>
        /// Lade das Ergebnisfile (*.ERG) (UTF8)
        /// bzw. falls es Fehler gegeben hat in den initialwert
        /// </summary>
        /// <returns></returns>
        public Exception Load(string Filename)
        {
            string[] Res;

            try
            {
                // If the file is missing or unreadable, the exception is returned here and every
                // field keeps its current value.
                Res = File.ReadAllLines(Filename, Encoding.UTF8);
            }
            catch (Exception Ex)
            {
                return Ex;
            }

            try
            {
                this.ProgrammName = Res[0].Trim();  
                // Times are parsed with the de-DE culture, the same culture Save uses to format
                // them.
                this.ZeitStartUTC = DateTime.Parse(Res[1], new CultureInfo("de-DE",true));
                this.ZeitEndeUTC = DateTime.Parse(Res[2], new CultureInfo("de-DE",true));
                this.Status = int.Parse(Res[3]);
                this.MaxWiederholungen = int.Parse(Res[4]);
                this.Logfilename = Res[5].Trim();
                this.ErrorList.Clear();
                // RemoveEmptyEntries turns an empty error line into an empty list rather than a
                // list with one blank entry.
                this.ErrorList.AddRange(Res[6].Split(new string[] { ":CRLF:" }, StringSplitOptions.RemoveEmptyEntries));
                this.ProcessID = int.Parse(Res[7]);

                // Every line after the eighth becomes an entry in RückgabeParams. With exactly
                // eight lines, the existing RückgabeParams value is left unchanged.
                if (Res.Length > 8)
                {
                    List<string> Lst = new List<string>();
                    for (int i = 8; i < Res.Length; i++)
                    {
                        Lst.Add(Res[i]);
                    }
                    this.RückgabeParams = Lst.ToArray();
                }
            }
            catch (Exception Ex)
            {

                return Ex;
            }
            return null;

        }

        /// <summary>
        /// Speichere das Ergebnisfile (*.ERG) in Application.CommonApplication\Programname (UTF8) XX.ERG
        /// </summary>
        /// <returns></returns>
        public Exception Save(string Filename)
        {
            // Only an empty string selects the default name, for example Tool.ERG next to the
            // default log file.
            if (Filename == string.Empty) 
            {
                Filename = Path.Combine(SWTOOLS.swtools.GetCommonDocumentsDirForThisApplication(), Path.GetFileNameWithoutExtension(ProgrammName) + ".ERG");
            }

            List<string> Result = new List<string>();
            Result.Add(this.ProgrammName);
            Result.Add(this.ZeitStartUTC.ToString(new CultureInfo("de-DE", true)));
            Result.Add(this.ZeitEndeUTC.ToString(new CultureInfo("de-DE", true)));
            Result.Add(this.Status.ToString());
            Result.Add(this.MaxWiederholungen.ToString());
            Result.Add(this.Logfilename);

            string ErrorList = string.Empty;

            for (int i = 0; i < this.ErrorList.Count; i++)
            {
                // Line breaks are replaced with spaces so all errors fit on one line. Example:
                // entries "a\r\nb" and "c" become "a b:CRLF:c", which Load splits back into "a b"
                // and "c".
                ErrorList += this.ErrorList[i].Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
                if (i < this.ErrorList.Count - 1) ErrorList += ":CRLF:";
            }

            Result.Add(ErrorList);
            Result.Add(this.ProcessID.ToString());

            // A null RückgabeParams writes no trailing lines, so Load later sees exactly eight
            // lines.
            if (this.RückgabeParams != null)
            {
                foreach (string s in this.RückgabeParams)
                    Result.Add(s);
            }

            try
            {


                File.WriteAllLines(Filename, Result.ToArray());
            }
            catch (Exception Ex)
            {

                return Ex;
            }
            return null;

        }

        public string ProgrammName;
        public DateTime ZeitStartUTC;
        public DateTime ZeitEndeUTC;
        public int Status;
        public int MaxWiederholungen;
        public string Logfilename;
        public List<string> ErrorList;
        public int ProcessID;
        public string[] RückgabeParams;




    }
}
