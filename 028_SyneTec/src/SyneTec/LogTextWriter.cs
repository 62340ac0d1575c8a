/*
 * Writes log lines to ERRORS.LOG under swtools.DataDir, opening and closing the file on each
 * WriteLine(string) call. Before each write, a file over the size limit is renamed to an _OLD
 * backup. A new or rotated file starts with a timestamped header line. Errors are swallowed, so
 * logging never throws to the caller.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using SWTOOLS;

namespace SyneTec
{
    public class LogTextWriter : TextWriter
    {
        /// <summary>
        /// Limit in bytes; it is checked before each write, so the file can pass it by one line.
        /// </summary>
        private const int MaxLength = 100000000;
        private string Filename;

        public LogTextWriter()
        {
            Filename = swtools.DataDir + "ERRORS.LOG";
            Directory.CreateDirectory(Path.GetDirectoryName(Filename));
        }

        public override void WriteLine(string value)
        {
            try
            {
                if (File.Exists(Filename) && new FileInfo(Filename).Length > MaxLength)
                {
                    string ext = Path.GetExtension(Filename);
                    string file = Path.GetFileNameWithoutExtension(Filename);
                    // For example, ERRORS.LOG becomes ERRORS_OLD.LOG in the same directory.
                    string filenew = Path.Combine(Path.GetDirectoryName(Filename), file) + "_OLD" + ext;

                    try
                    {
                        // File.Move throws if the target exists, so the previous backup is removed
                        // first.
                        File.Delete(filenew);
                    }
                    catch (Exception ex1)
                    {
                    }

                    File.Move(Filename, filenew);
                }

                // A missing file, including one just rotated away, gets the header before the
                // entry.
                if (!File.Exists(Filename))
                {
                    using (StreamWriter wr = File.AppendText(Filename))
                    {
                        wr.WriteLine(string.Format("*** Logfile gestartet am {0} ***", DateTime.Now));
                        wr.WriteLine(value);
                    }
                    return;
                }

                using (StreamWriter w = File.AppendText(Filename))
                {
                    w.WriteLine(value);
                }
           }
            catch (Exception ex)
            {
                // The entry is lost. Recreating the directory lets a later write succeed if it had
                // been removed.
                Directory.CreateDirectory(Path.GetDirectoryName(Filename));
            }
        }

        public override Encoding Encoding
        {
            get { return Encoding.UTF8; }
        }
    }
}
