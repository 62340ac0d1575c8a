/*
 * Serves the serial connection settings and the list of COM ports to the web client, and applies
 * changed settings. All requests share one static ConnectionSetup. GET reloads it from storage and
 * falls back to saved defaults. POST copies the posted values into it, saves them and restarts the
 * collector in Program.dc. The port list comes from an external helper program that writes the
 * ports to a text file, which is then read back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.AspNetCore.Mvc;
using SerialPort_Emulation;
using SWTOOLS;
using Data_Collector;

namespace LorbeNex.Controllers
{
    [Route("api/[controller]/[action]")]
    public class ConnectionSetupController : Controller
    {
        /// <summary>
        /// Static because ASP.NET Core creates a new controller for every request, so only this
        /// instance persists between calls.
        /// </summary>
        private static ConnectionSetup conSetup = new ConnectionSetup("COM1", 19200, SerialPort_Emulation.Parity.None, SerialPort_Emulation.StopBits.One);

////////////////////////////////////////////////////////////////////////////////////////////
//    GET 
////////////////////////////////////////////////////////////////////////////////////////////

        [HttpGet]
        public ConnectionSetup GetConnectionSetup()
        {
            // A null result from Load counts as success; any other result replaces the shared
            // instance with the defaults and writes them out.
            if (conSetup.Load() == null)
            {
                return conSetup;
            }
            else
            {
                conSetup = new ConnectionSetup("COM1", 19200, SerialPort_Emulation.Parity.None, SerialPort_Emulation.StopBits.One);
                conSetup.Save();
                return conSetup;
            }
        }


        [HttpGet]
        public List<string> GetCOMPorts()
        {
            return ReadCOMPorts();
        }

        static public List<string> ReadCOMPorts()
        {
            try
            {
                // ---------- Native Alternative ------------------
                string s = swtools.ibksl(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
                string exe = s + "TOOLS\\getCOMPorts.exe";
                string txt = s + "TOOLS\\COMPorts.txt";
                // The old list is deleted first, so a stale file is never read if the helper
                // writes no new one; a missing file then yields null.
                if (System.IO.File.Exists(txt))
                    System.IO.File.Delete(txt);
                Process p = Process.Start(
                    new ProcessStartInfo(exe)
                    {
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        // No trailing backslash: Mono maps backslashes in file names (MONO_IOMAP), not in the working folder.
                        WorkingDirectory = s + "TOOLS"
                    });
                // Waits with no timeout, polling every 5 ms until the helper exits.
                Thread.Sleep(100);
                while (!p.HasExited)
                    Thread.Sleep(5);
                if (!System.IO.File.Exists(txt))
                    return null;
                return System.IO.File.ReadAllLines(txt).OrderByNatural(port => port).ToList();
                // END Native Alternative
            }
            catch (Exception)
            { return null; }
        }

////////////////////////////////////////////////////////////////////////////////////////////
//    POST 
////////////////////////////////////////////////////////////////////////////////////////////

        [HttpPost]
        public Exception PostConnectionSetup(ConnectionSetup ConSetup)
        {
            // The shared instance takes the new values even when the save below fails.
            conSetup.CopyFrom(ConSetup);

            LogText.Write_Line(Loglevel.Info, "Verbindung geändert: " + ConSetup.ToString(), TimeMode.Time_Date_ms);
            Exception e = ConSetup.Save();
            if (e == null)
            {
                // The collector is restarted only after a successful save; the returned exception
                // is null on success.
                Program.dc.Stop();
                Program.dc.Start(null);
            }

            return e;
        }

    }
}
