/*
 * Sets up startup: hooks unhandled UI-thread exceptions, chooses the data directory from saved
 * settings, adds an "ERRORS" trace listener, logs the start with the version, and sets the WPF
 * display language. Dispatcher exceptions are written to that trace and shown to the user.
 */
using System;
using System.Windows;
using System.IO;
using SWTOOLS;
using System.Windows.Threading;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Markup;

namespace SyneTec
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        public App()
        {
            DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);

            // setup the data directory
            swtools.DataDirMode = DataDirMode.Common;
            // The stored setting is cast to DataDirMode, so its value must match a member of that
            // enum.
            swtools.DataDir = swtools.GetDataDir((DataDirMode)global::SyneTec.Properties.Settings.Default.DataDirMode);

            // create trace directory
            Directory.CreateDirectory(Path.GetDirectoryName(swtools.DataDir + @"ERRORS.LOG"));
            // The directory holding the log path is created before the listener is attached.
            TextWriterTraceListener myListener = new TextWriterTraceListener(new LogTextWriter(), "ERRORS");
            myListener.TraceOutputOptions |= TraceOptions.DateTime;
            Trace.Listeners.Add(myListener);
            // Each trace line is flushed as it is written, so entries survive a crash.
            Trace.AutoFlush = true;
            Trace.WriteLine(DateTime.Now.ToString() + string.Format(" Gerätemanager V{0} gestartet!", swtools.GetMainAssemblyName().Version.ToString()));

            // WPF formats bound dates and numbers as en-US by default, so this applies the user's
            // current culture instead.
            FrameworkElement.LanguageProperty.OverrideMetadata(
            typeof(FrameworkElement),
            new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
        }

        void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // The begin and end markers set off each multi-line exception report in the log.
            Trace.WriteLine(string.Format("===>BEGIN: {0}<===", e.Exception.GetType().ToString()));
            Trace.WriteLine(swtools.GetCompleteExceptionMessage(e.Exception));
            Trace.WriteLine(string.Format("===>END: {0}<===", e.Exception.GetType().ToString()));
            MessageBox.Show(swtools.GetCompleteExceptionMessage(e.Exception), "Fehler in der Anwendung aufgetreten!");
        }
    }
}
