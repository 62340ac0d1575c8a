/*
 * Sets up the application's data directory, routes Trace output into a size-capped ERRORS.LOG
 * there, and makes the UI language follow the current culture. Any exception left unhandled on the
 * dispatcher is written to that log between BEGIN and END markers and shown in a message box.
 * LogTextWriter handles the file work: each WriteLine appends one line and first rotates the file
 * into an _OLD copy once it passes the size cap.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;
using SWTOOLS;

namespace Geraete_Manager
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            this.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
            swtools.DataDirMode = DataDirMode.Common;
            // DataDir must be set before the listener below is built, because LogTextWriter reads
            // it once in its constructor to fix its file path.
            swtools.DataDir = swtools.GetDataDir((DataDirMode)Geraete_Manager.Properties.Settings.Default.DataDirMode);

            Directory.CreateDirectory(Path.GetDirectoryName(swtools.DataDir + "ERRORS.LOG"));
            System.Diagnostics.TextWriterTraceListener twtl = new System.Diagnostics.TextWriterTraceListener(new LogTextWriter(), "ERRORS");
            twtl.TraceOutputOptions |= System.Diagnostics.TraceOptions.DateTime;
            System.Diagnostics.Trace.Listeners.Add(twtl);
            System.Diagnostics.Trace.AutoFlush = true;
            System.Diagnostics.Trace.WriteLine(DateTime.Now + string.Format(" Gerätemanager V{0} gestartet!", swtools.GetMainAssemblyName().Version.ToString()));
          
            // Without this override WPF formats bound dates and numbers as en-US; this makes every
            // element use the current culture instead.
            FrameworkElement.LanguageProperty.OverrideMetadata(
   typeof(FrameworkElement),
   new FrameworkPropertyMetadata(
       XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));
        }
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
        }
        void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("===>BEGIN: {0}<===", e.Exception.GetType().ToString()));
            System.Diagnostics.Trace.WriteLine(e.Exception);
            System.Diagnostics.Trace.WriteLine(string.Format("===>END: {0}<===", e.Exception.GetType().ToString()));

            // e.Handled stays false, so once the box is closed the exception still takes WPF's
            // default path and ends the application.
            MessageBox.Show(e.Exception.ToString(), "Fehler in der Anwendung aufgetreten!");
        }
    }


    public class LogTextWriter : TextWriter
    {
        /// <summary>
        /// Size cap in bytes, checked before each write rather than after it.
        /// </summary>
        const Int32 MaxLength = 100000000;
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
                if (File.Exists(Filename))
                {
                    FileInfo f = new FileInfo(Filename);
                    // Example: with ERRORS.LOG at 100000001 bytes, any existing ERRORS_OLD.LOG is
                    // deleted, ERRORS.LOG is renamed to it, and the next branch starts a fresh
                    // file.
                    if (f.Length > MaxLength)
                    {
                        // max reached, archive the file
                        string extension = Path.GetExtension(Filename);
                        string name = Path.GetFileNameWithoutExtension(Filename);
                        string NewFilename = Path.Combine(Path.GetDirectoryName(Filename), name) + "_OLD" + extension;
                        try
                        {
                            File.Delete(NewFilename); // does not exist ? -> catch
                        } 
                        catch (Exception) { }
                        File.Move(Filename, NewFilename);
                    }   
                }

                // This is checked again after the rotation, so both a brand-new log and a
                // just-archived one begin with a header line.
                if (!File.Exists(Filename))
                {
                    using (StreamWriter sw = File.AppendText(Filename))
                    {
                        sw.WriteLine(string.Format("*** Logfile gestartet am {0} ***",DateTime.Now));
                        sw.WriteLine(value);
                    }
                }
                else
                {
                    using (StreamWriter sw = File.AppendText(this.Filename))
                    {
                        sw.WriteLine(value);
                    }
                }
            }
            catch (Exception)
            {
                // Any I/O failure drops this line without notice; recreating the directory lets a
                // later call succeed if the folder was removed.
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(Filename));
            }
        }
        public override Encoding Encoding
        {
            get { return Encoding.UTF8; }
        }
    }
}
