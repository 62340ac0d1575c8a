using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Xml.Serialization;

namespace SWTOOLS
{
    /// <summary>
    /// Static logger: one on/off flag per Loglevel gates output, and every call re-derives the file
    /// path before writing.
    /// </summary>
    public static class LogText
    {
        /// <summary>
        /// Rotation threshold in bytes; a file is rotated only once it is strictly larger than
        /// 10,000,000 bytes.
        /// </summary>
        const int MaxLength = 10000000;
        public static bool LogLevel_Errors = true;
        public static bool LogLevel_Level_1 = false;
        public static bool LogLevel_Level_2 = false;
        public static bool LogLevel_Level_3 = false;
        public static bool LogLevel_Level_4 = false;
        public static bool LogLevel_Level_5 = false;
        public static bool LogLevel_Level_6 = false;
        public static bool LogLevel_Level_7 = false;
        public static bool LogLevel_Debug = false;
        public static bool LogLevel_Info = false;
        public static string Filename;
        public static byte LogLevel = 0;

        public static void SetLogLevel(Loglevel Level, bool value)
        {
            switch (Level)
            {
                case Loglevel.Errors: LogLevel_Errors = value; break;
                case Loglevel.Level_1: LogLevel_Level_1 = value; break;
                case Loglevel.Level_2: LogLevel_Level_2 = value; break;
                case Loglevel.Level_3: LogLevel_Level_3 = value; break;
                case Loglevel.Level_4: LogLevel_Level_4 = value; break;
                case Loglevel.Level_5: LogLevel_Level_5 = value; break;
                case Loglevel.Level_6: LogLevel_Level_6 = value; break;
                case Loglevel.Level_7: LogLevel_Level_7 = value; break;
                case Loglevel.Debug: LogLevel_Debug = value; break;
                case Loglevel.Info: LogLevel_Info = value; break;
            }
        }

        public static void SetAllLogLevels(bool bLogLevel_Errors, bool bLogLevel_Level_1, bool bLogLevel_Level_2, bool bLogLevel_Level_3, bool bLogLevel_Level_4, bool bLogLevel_Level_5, bool bLogLevel_Level_6, bool bLogLevel_Level_7, bool bLogLevel_Debug)
        {
            LogLevel_Errors = bLogLevel_Errors;
            LogLevel_Level_1 = bLogLevel_Level_1;
            LogLevel_Level_2 = bLogLevel_Level_2;
            LogLevel_Level_3 = bLogLevel_Level_3;
            LogLevel_Level_4 = bLogLevel_Level_4;
            LogLevel_Level_5 = bLogLevel_Level_5;
            LogLevel_Level_6 = bLogLevel_Level_6;
            LogLevel_Level_7 = bLogLevel_Level_7;
            LogLevel_Debug = bLogLevel_Debug;
        }



        /// <summary>
        /// Returns false for any Loglevel value not listed, so such levels are never written.
        /// </summary>
        public static bool CheckLoglevel(Loglevel Level)
        {
            switch (Level)
            {
                case Loglevel.Errors: return LogLevel_Errors;
                case Loglevel.Level_1: return LogLevel_Level_1;
                case Loglevel.Level_2: return LogLevel_Level_2;
                case Loglevel.Level_3: return LogLevel_Level_3;
                case Loglevel.Level_4: return LogLevel_Level_4;
                case Loglevel.Level_5: return LogLevel_Level_5;
                case Loglevel.Level_6: return LogLevel_Level_6;
                case Loglevel.Level_7: return LogLevel_Level_7;
                case Loglevel.Debug: return LogLevel_Debug;
                case Loglevel.Info: return LogLevel_Info;

            }
            return false;

        }


        /// <summary>
        /// Up to five attempts, 50 ms apart, so a write blocked by a transient error waits at most
        /// about 250 ms before the last exception is rethrown to the caller.
        /// </summary>
        private static void WriteLn(StreamWriter sw, string s)
        {
            Exception lastE = null;
            for (int i = 0; i < 5; i++)
            {
                try 
                { 
                    sw.WriteLine(s); 
                } 
                catch (Exception e)
                {
                    lastE = e;
                    Thread.Sleep(50);
                    continue;
                }
                return;
            }//for (int i = 0; i < 5; i++)
            if (lastE != null)  throw lastE;

        }//	private static void WriteLn(StreamWriter sw, string s)

        /// <summary>
        /// Returns false only when the level is disabled; true otherwise, even if the write failed,
        /// because all exceptions are swallowed below.
        /// </summary>
        public static bool Write_Line(Loglevel Level,string value)
        {
            if(CheckLoglevel(Level) == false) return false;

            try
            {
                // The data folder and file name are recomputed on every call, so a change of
                // DataDirMode takes effect with the next line.
                swtools.DataDir = swtools.GetDataDir(swtools.DataDirMode);
                Filename = swtools.DataDir
                    + swtools.GetMainAssemblyName().Name + ".LOG";

                if (File.Exists(Filename))
                {
                    FileInfo fi = new FileInfo(Filename);
                    if (fi.Length > MaxLength)
                    {
                        string extension = Path.GetExtension(Filename);
                        string Filename_Without_Extension = Path.GetFileNameWithoutExtension(Filename);
                        string Directory_Path = Path.GetDirectoryName(Filename);
                        // Example: "C:\Data\Tool.LOG" becomes "C:\Data\Tool_OLD.LOG"; only one
                        // backup is kept.
                        string NewFilename
                            = Path.Combine(Directory_Path, Filename_Without_Extension)
                            + "_OLD" + extension;
                        try
                        {
                            // The old backup must be removed first because File.Move fails when
                            // the target exists; a missing backup is ignored.
                            File.Delete(NewFilename);
                        }
                        catch (Exception) { ;}
                        File.Move(Filename, NewFilename);
                    }
                }

                // Checked again after rotation, so a freshly rotated log is recreated with the
                // start banner.
                if (File.Exists(Filename) == false)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogText.Filename));
                    using (StreamWriter sw = File.CreateText(Filename))
                    {
                        WriteLn(sw, string.Format("*** Logfile gestartet am {0} ***", DateTime.Now));

                        WriteLn(sw, value);
                    }
                }
                else
                {
                    using (StreamWriter w = File.AppendText(Filename))
                    {
                        WriteLn(w, value);
                        // Lines are echoed to the console only when appending, not for the first
                        // line of a new file.
                        Console.WriteLine(value);
                    }
                }


            }
            catch (Exception) 
            { 
                // Any failure drops the line; the folder is created so that a later call can
                // succeed.
                try { Directory.CreateDirectory(Path.GetDirectoryName(LogText.Filename)); } catch (Exception) { }
            }//catch(Exception) 
            return true;
        }//	public static bool Write_Line(Loglevel Level,string value)

        /// <summary>
        /// Prefixes the line with a timestamp padded to 25 characters and the level name padded to
        /// 8, then delegates to the plain overload.
        /// </summary>
        public static bool Write_Line(Loglevel Level,string value, TimeMode TM)
        {
            if(CheckLoglevel(Level) == false) return false;

            string strFormatDate;
            switch (TM)
            {

                case TimeMode.Time_ms: strFormatDate = "HH:mm:ss.fff"; break;
                case TimeMode.Time_s: strFormatDate = "HH:mm:ss"; break;
                case TimeMode.Time_Date_s: strFormatDate = "dd.MM.yyyy HH:mm:ss"; break;
                case TimeMode.Time_Date_ms: strFormatDate = "dd.MM.yyyy HH:mm:ss.fff"; break;
                // An empty format makes DateTime.ToString fall back to its default general format.
                default: strFormatDate = string.Empty; break;
            }
            string s_timestamp = DateTime.Now.ToString(strFormatDate);

            string s_loglevel = string.Format("{0,-25} {1,-8}: "
                , s_timestamp, Level.ToString());
            string s = string.Format("{0} {1}", s_loglevel, value);
            Write_Line(Level, s);
            return true;
        }//	public static bool Write_Line(Loglevel Level,string value, TimeMode TM)
    }//public static class LogText
}//namespace SWTOOLS
