using System;
using CALSAVO;

static class Program
{
    /// <summary>
    /// Opens AlriRex's connection dialog on the connection string given (or an EMIS over TCP/IP)
    /// for all device types and prints the dialog's result and the connection string it returns.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        string Verbindung = args.Length > 0 ? args[0] : "EMIS_TCP:IPAdr=127.0.0.1; BkId=1";
        Gerätetyp[] Geräte = { Gerätetyp.EMG, Gerätetyp.EMIS, Gerätetyp.EMISBK, Gerätetyp.EM232, Gerätetyp.EMPEMT, Gerätetyp.EML };
        var Ergebnis = new AlriRex.FormKonfigVerbindung().ShowKonfig(Geräte, ref Verbindung);
        Console.WriteLine("{0}: {1}", Ergebnis, Verbindung);
    }
}
