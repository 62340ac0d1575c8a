// Stand-in for the meter gateway (PQM) on 127.0.0.1 (see Gateway.cs).
// PqmGateway [CONFIGFILE] [/PORT=n]: CONFIGFILE defaults to PQM.CFG beside the exe, the port to 8000.
// Lines on standard input are taken as further configuration lines (e.g. new alarm entries).
// Runs until it is ended.
using System;
using System.IO;
using System.Threading;

namespace PqmGateway
{
    static class Program
    {
        static int Main(string[] args)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PQM.CFG");
            int port = 8000;
            foreach (string arg in args)
            {
                if (arg.ToUpperInvariant().StartsWith("/PORT=")) port = int.Parse(arg.Substring(6));
                else file = arg;
            }
            Config cfg = Config.Load(file);
            var gateway = new Gateway(cfg);
            gateway.Start(port);
            Console.WriteLine("PQM stand-in on 127.0.0.1:{0} ({1}): {2} couplers, {3} Modbus slaves, {4} PNET devices, {5} data point texts, {6} alarm entries, {7} event entries",
                port, file, cfg.Couplers.Count, cfg.ModbusSlaves.Count, cfg.PnetDevices.Count, cfg.Specs.Count, cfg.Alarms.Count, cfg.Events.Count);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try { gateway.Add(line); }
                catch (FormatException ex) { Console.Error.WriteLine(ex.Message); }
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
