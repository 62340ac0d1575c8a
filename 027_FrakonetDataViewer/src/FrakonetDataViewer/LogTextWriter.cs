/*
 * A TextWriter that appends each traced line to ERRORS.LOG in the application data directory. init
 * sets up that directory, registers the writer as a trace listener with timestamps and auto-flush,
 * and logs a start line with the assembly version. Each WriteLine opens the file, appends and
 * closes it again. Once the file grows past MaxLength bytes, it is renamed to ERRORS_OLD.LOG,
 * replacing the previous one, and a new file is started with a banner line. Write errors are
 * swallowed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using SWTOOLS;

namespace FrakonetDataViewer
{
   public class LogTextWriter : TextWriter
   {
      /// <summary>
      /// Size limit in bytes, compared with FileInfo.Length before every write.
      /// </summary>
      private const int MaxLength = 20000000;
      private string Filename;

      public static void init()
      {
         // DataDir must be set before the writer is constructed, because the constructor builds
         // Filename from swtools.DataDir.
         swtools.DataDirMode = default(DataDirMode);
         swtools.DataDir = swtools.GetDataDir(default(DataDirMode));
         string logFile = swtools.DataDir + "ERRORS.LOG";
         Directory.CreateDirectory(Path.GetDirectoryName(logFile));
         LogTextWriter writer = new LogTextWriter();
         TextWriterTraceListener listener = new TextWriterTraceListener(writer, "ERRORS");
         listener.TraceOutputOptions |= TraceOptions.DateTime;
         Trace.Listeners.Add(listener);
         // AutoFlush makes the listener flush after every trace call instead of buffering.
         Trace.AutoFlush = true;
         Trace.WriteLine(DateTime.Now.ToString() + string.Format(" DatenVisualisierung V{0} gestartet!", swtools.GetMainAssemblyName().Version.ToString()));
      }

      public LogTextWriter()
      {
         Filename = swtools.DataDir + "ERRORS.LOG";
         Directory.CreateDirectory(Path.GetDirectoryName(Filename));
      }

      public override void WriteLine(string value)
      {
         try
         {
            if (File.Exists(Filename))
            {
               FileInfo info = new FileInfo(Filename);
               if (info.Length > MaxLength)
               {
                  string extension = Path.GetExtension(Filename);
                  string name = Path.GetFileNameWithoutExtension(Filename);
                  string dir = Path.GetDirectoryName(Filename);
                  // Example: ERRORS.LOG in the data directory becomes ERRORS_OLD.LOG in the same
                  // directory.
                  string oldFile = Path.Combine(dir, name) + "_OLD" + extension;
                  try
                  {
                     // Any error deleting the previous old file is ignored here.
                     File.Delete(oldFile);
                  }
                  catch (Exception)
                  {
                  }
                  File.Move(Filename, oldFile);
               }
            }
            // Reached when the file is new or has just been rotated away. The banner line goes in
            // front of the first entry.
            if (!File.Exists(Filename))
            {
               using (StreamWriter sw = File.AppendText(Filename))
               {
                  sw.WriteLine(string.Format("*** Logfile gestartet am {0} ***", DateTime.Now));
                  sw.WriteLine(value);
               }
            }
            else
            {
               using (StreamWriter sw = File.AppendText(Filename))
               {
                  sw.WriteLine(value);
               }
            }
         }
         catch (Exception)
         {
            // A failed write loses only this line. Recreating the directory lets later writes
            // succeed if the folder was removed.
            Directory.CreateDirectory(Path.GetDirectoryName(Filename));
         }
      }

      public override Encoding Encoding
      {
         // Matches File.AppendText, which writes UTF-8.
         get { return Encoding.UTF8; }
      }
   }
}
