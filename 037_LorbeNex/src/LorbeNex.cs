/*
 * Starts the application. It reads the command line, sets log levels, creates and starts the
 * shared DataCollector, then runs the Kestrel web host whose controllers read Program.dc.
 * IP_Settings keeps address, subnet mask and gateway in IP_Settings.xml in the application folder.
 * Its Ex property carries the result of the last load and is not written to the file. Any
 * exception during startup or hosting is logged and ends the process with exit code -1.
 */
using System;
using System.Linq;

using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Internal;

using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System.Reflection;
using SWTOOLS;
using SerialPort_Emulation;
using System.Text;
using OBRINO_Tools;
using Data_Collector;


namespace LorbeNex
{
    public class GARNENO_Konfigdata_With_Result
    {
        [XmlIgnore]
        public Exception Ex { get; set; }           // Ergebnis von Methoden wird hier übergeben - wird nicht in Datei gespeichert
    }

////////////////////////////////////////////////////////////////////////////////////////////
//    IP-Setup (can be set from GUI)
////////////////////////////////////////////////////////////////////////////////////////////
    public class IP_Settings : GARNENO_Konfigdata_With_Result
    {
        string filename;
        [XmlAttribute] public string IpAddress { get; set; }
        [XmlAttribute] public string SubnetMask { get; set; }
        [XmlAttribute] public string Gateway { get; set; }

        public IP_Settings()
        {
            filename = swtools.ibksl(AppContext.BaseDirectory) + "IP_Settings.xml";
        }

        public Exception load()
        { 
            // On failure the three properties keep their previous values, and both Ex and the
            // return value hold the exception.
            Ex = Configuration.LoadFromFile(filename, typeof(IP_Settings), out object o);
            if (Ex == null)
            {
                IpAddress = ((IP_Settings)o).IpAddress;
                SubnetMask = ((IP_Settings)o).SubnetMask;
                Gateway = ((IP_Settings)o).Gateway;
            }
            return Ex;
        }
        public Exception save()
        { return Configuration.SaveToFile(filename, this); }
    }



////////////////////////////////////////////////////////////////////////////////////////////
//    Main Program
////////////////////////////////////////////////////////////////////////////////////////////
    public class Program
    {
        public static DataCollector dc;
        public static int ControllerCount = 0;
        public static void Main(string[] args)
        {
            try
            {
                // Registers the code page encodings that .NET Core does not provide by default,
                // making legacy encodings such as Windows-1252 available.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            
                AssemblyName an = Assembly.GetEntryAssembly().GetName();

                LogText.Write_Line("");
                LogText.Write_Line(Loglevel.Info, $"{an.Name} V{an.Version} gestartet!", TimeMode.Time_Date_ms);

                // Must run before the log levels are set, because it sets OBRINOTools.Param_Debug,
                // which the next call reads.
                CheckParam(args);

                // Kommandozeile-Parameter 
                //  	/DEBUG=TRUE                                 : Debug-Ausgaben ins Log
                //      /Local=TRUE/FALSE                           : default server = 0.0.0.0 (alle Interfaces), mit /Local = True -> Server = 127.0.0.1 
                //		/ShutdownTimeout=300 bis 10 bis 0 bis -10   : Wartezeit, bis zum auschecken des letzten clients zur Termination des Servers 

                LogText.SetLogLevel(Loglevel.Debug, OBRINOTools.Param_Debug);
                LogText.SetLogLevel(Loglevel.Errors, true);
                LogText.SetLogLevel(Loglevel.Info, true);
                LogText.SetLogLevel(Loglevel.History, true);
                dc = new DataCollector();

                // The collector is started before the web host exists; controllers that find
                // Program.dc null either return null or wait for it.
                dc.Start(null);
            
                // Listens on port 5000 only on the loopback interface with /Local=TRUE, or on all
                // interfaces by default.
                string server_aktiv = OBRINOTools.Param_IsLocalServer ? "http://127.0.0.1:5000" : "http://0.0.0.0:5000" ;

                var host = new WebHostBuilder()
                        .UseKestrel()
                        .UseContentRoot(Directory.GetCurrentDirectory())
                        .UseUrls(server_aktiv)
                        .UseIISIntegration()
                        .UseStartup<Startup>()
                        .Build();

                // Blocks until the host shuts down.
                host.Run();
            }
            catch (Exception ex)
            {
                LogText.Write_Line(Loglevel.Errors, ex.ToString(), TimeMode.Time_Date_ms);
                AssemblyName an = Assembly.GetEntryAssembly().GetName();
                LogText.Write_Line(Loglevel.Info, $"{an.Name} V{an.Version} beendet", TimeMode.Time_Date_ms);
                Environment.Exit(-1);
            }
        }




        public static void CheckParam(string[] args)
        {
            // defaults
            OBRINOTools.Param_IsLocalServer = false;                      // default server = 0.0.0.0 
            // Param_Debug is not reset here, so it keeps whatever value it had before this call.
            OBRINOTools.Param_ServerShutdownTimeout = 0;

            LogText.Write_Line(Loglevel.Info, "Start-Parameter:");
            foreach (string a in args)
            {
                LogText.Write_Line(Loglevel.Info, "  " + a);

                // Matching ignores case and all spaces, and uses StartsWith, so "/local = true" is
                // accepted. Arguments that match no option are only logged.
                string a0 = a.ToUpper().Trim().Replace(" ", "");

                if (a0.StartsWith("/LOCAL=TRUE"))
                {
                    OBRINOTools.Param_IsLocalServer = true;
                }
                else if (a0.StartsWith("/SHUTDOWNTIMEOUT="))
                {
                    // A value that does not parse as an integer leaves the timeout as it was,
                    // which is 0 unless an earlier argument set it.
                    if (int.TryParse( swtools.GetEintrag(a0, 0, "=", " |/", true), out int i))
                    {
                        // Positive values below 10 are raised to 10 before multiplying by 1000, so
                        // 5 becomes 10000 and 300 becomes 300000. Zero and negative values pass
                        // through unchanged, so -10 gives -10000.
                        if (i > 0 && i < 10)
                            i = 10;               // sonst Beendet der Server auch bei GET/POST jeden!! client ...
                        OBRINOTools.Param_ServerShutdownTimeout = i * 1000;
                    }
                }
                else if (a.ToUpper().Trim().Replace(" ", "").StartsWith("/DEBUG=TRUE"))
                {
                    OBRINOTools.Param_Debug = true;
                }
            }
        }


    }
}
