using System;
using System.Threading;
using SyneTec;

namespace GarnenoOpcClient
{
    /// <summary>
    /// Host of the OPC client engine (024 SyneTec), started and watched by the CalmeLor service (029) as
    /// FRAKONET-OPC-CLIENT\GarnenoOpcClient.exe in the program folder: runs the engine until the
    /// OPCCLIENT.INI asks it to close (or the engine's watchdog does), then stops it.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main()
        {
            GarnenoOPCClientsManagment opcClients = new GarnenoOPCClientsManagment();
            OPCErrors result = opcClients.Start();
            if (result == OPCErrors.OK)
            {
                while (!opcClients.CloseRequested)
                    Thread.Sleep(200);
            }
            if (opcClients.IsRunning)
                opcClients.Stop();
            return (int)result;
        }
    }
}
