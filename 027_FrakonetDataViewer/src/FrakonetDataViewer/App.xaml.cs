/*
 * Sends any exception that reaches the WPF dispatcher unhandled to the trace log, between begin
 * and end markers naming its type, and shows the full exception text in a message box.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;

namespace FrakonetDataViewer
{
   public partial class App : Application
   {
      public App()
      {
         DispatcherUnhandledException += App_DispatcherUnhandledException;
         // This registers the ERRORS.LOG trace listener, so the handler's Trace.WriteLine calls
         // are written to the log file.
         LogTextWriter.init();
      }

      private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
      {
         Trace.WriteLine(string.Format("===>BEGIN: {0}<===", e.Exception.GetType().ToString()));
         Trace.WriteLine(e.Exception);
         Trace.WriteLine(string.Format("===>END: {0}<===", e.Exception.GetType().ToString()));
         MessageBox.Show(e.Exception.ToString(), "Fehler in der Anwendung aufgetreten!");
      }
   }
}
