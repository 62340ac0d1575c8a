/*
 * Sets up the application: unhandled UI exceptions and the exit event are logged, the SWTOOLS data
 * directory is fixed, and all Trace output is sent through LogTextWriter into ERRORS.LOG in that
 * directory, followed by a start entry with the assembly version. It also makes WPF elements
 * format numbers with the current culture. LogTextWriter opens, appends to and closes the file for
 * each line and moves it aside once it grows too large.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Globalization;

using SWTOOLS;
using System.IO;
using System.Diagnostics;

namespace DataPreparerEdit
{
    /// <summary>
    /// Interaktionslogik für "App.xaml"
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            //
            // Ausnahmebehandlung
            //
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            Exit += App_Exit;

            SWTOOLS.swtools.DataDirMode = SWTOOLS.DataDirMode.Common;
            // DataDir must be assigned before LogTextWriter is created, because its constructor
            // reads it to build the log path.
            SWTOOLS.swtools.DataDir = SWTOOLS.swtools.GetDataDir();

            //
            // Logging initialisieren
            //
            var error_log_filename = SWTOOLS.swtools.DataDir + "ERRORS.LOG";
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(error_log_filename));
            LogTextWriter tw = new LogTextWriter();
            TextWriterTraceListener twtl = new TextWriterTraceListener(tw, "ERRORS");
            twtl.TraceOutputOptions |= TraceOptions.DateTime;
            Trace.Listeners.Add(twtl);
            Trace.AutoFlush = true;

            // The empty line separates this session's entries from earlier ones in the log.
            Trace.WriteLine(""); // Markierung
            // Startmeldung
            Trace.WriteLine(DateTime.Now.ToString() + String.Format(" DataPreparerEdit V{0} gestartet!", SWTOOLS.swtools.GetMainAssemblyName().Version.ToString()));

            //
            // Die aktuell eingestellte Sprache benutzen,
            // damit XAML Editor und Converter das richtige Zahlenformat anzeigt.
            //
            FrameworkElement.LanguageProperty.OverrideMetadata(
              typeof(FrameworkElement),
              new FrameworkPropertyMetadata(
                  XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
        }

        void App_Exit(object sender, ExitEventArgs e)
        {
            Trace.WriteLine(DateTime.Now.ToString() + " DataPreparerEdit beendet!");
        }

        void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // The exception is framed by BEGIN/END lines naming its type so it can be found in the
            // log; Handled is left false, so WPF's default handling still follows after the
            // message box.
            Trace.WriteLine(String.Format("===>BEGIN: {0}<===", e.Exception.GetType().ToString()));
            Trace.WriteLine(e.Exception);
            Trace.WriteLine(String.Format("===>END: {0}<===", e.Exception.GetType().ToString()));
            MessageBox.Show(e.Exception.ToString(), "Fehler in der Anwendung aufgetreten!");
        }
    }

    public class LogTextWriter : TextWriter
    {
        /// <summary>
        /// Size limit in bytes, compared with FileInfo.Length, so about 100 MB.
        /// </summary>
        const int MaxLength = 100000000;
        string Filename;

        public LogTextWriter()
        {
            Filename = SWTOOLS.swtools.DataDir + "ERRORS.LOG";
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Filename));
        }

        /// <summary>
        /// The size is checked before every line: at 100000001 bytes ERRORS.LOG is renamed to
        /// ERRORS_OLD.LOG and the next write starts a new file.
        /// </summary>
        public override void WriteLine(string value)
        {
            try
            {
                if (File.Exists(Filename))
                {
                    FileInfo fi = new FileInfo(Filename);
                    if (fi.Length > MaxLength)
                    {
                        string ext = Path.GetExtension(Filename);
                        string name = Path.GetFileNameWithoutExtension(Filename);
                        string path = Path.GetDirectoryName(Filename);
                        string destFile = Path.Combine(path, name) + "_OLD" + ext;
                        try
                        {
                            // Any older backup is removed first because File.Move throws when the
                            // target exists; errors here are ignored.
                            File.Delete(destFile);
                        }
                        catch (Exception) { }
                        File.Move(Filename, destFile);
                    }
                }

                // The header is written only when the file is newly created, including right after
                // a rollover.
                if (!File.Exists(Filename))
                {
                    using (StreamWriter w = File.AppendText(Filename))
                    {
                        w.WriteLine(String.Format("*** Logfile gestartet am {0} ***", DateTime.Now));
                        w.WriteLine(value);
                    }
                }
                else
                {
                    using (StreamWriter w = File.AppendText(Filename))
                    {
                        w.WriteLine(value);
                    }
                }
            
            }
            catch (Exception)
            {
                    // On any failure the line is lost; the directory is recreated so later writes
                    // can succeed.
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Filename));
            }
        }

        public override System.Text.Encoding Encoding
        {
            get { return System.Text.Encoding.UTF8; }
        }
    }
}
