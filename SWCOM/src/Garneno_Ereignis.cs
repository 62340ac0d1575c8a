using System;
using System.Collections.Generic;
using System.Globalization;

namespace SWCOM
{
    /// <summary>
    /// Category of an entry of a device's event log. The categories of IO modules are numbered
    /// below 100, those of PCD controllers above 100; Alle asks for every category.
    /// </summary>
    public enum Kategorie : ushort
    {
        Alle = 0,
        IO_Module = 1,
        Serversystem = 100,
        PCD_Steuergeräte = 101,
        Applikation = 102,
        Kundenmeldung = 103,
    }

    /// <summary>
    /// An entry of a device's event log (FTP_EREIGNISSE_StartGetData). Zustand: the event came
    /// (true) or went; VerweisID: the entry it refers to, 0 none.
    /// </summary>
    public class Garneno_Ereignis
    {
        public uint ID { get; set; }
        public DateTime Zeitstempel { get; set; }
        public Kategorie Kategorie { get; set; }
        public bool Zustand { get; set; }
        public uint VerweisID { get; set; }
        public string Text { get; set; } = String.Empty;
        /// <summary>
        /// The list the entry is shown in (GARNENO_Ereignis_Controller.SetOwner).
        /// </summary>
        public IEnumerable<Garneno_Ereignis> Owner { get; set; }

        public override string ToString()
        {
            return String.Format("{0:dd.MM.yyyy HH:mm:ss}  {1,8}  {2,-16} {3}  {4}", Zeitstempel, ID, Kategorie, Zustand ? "+" : "-", Text);
        }
    }

    /// <summary>
    /// An event log entry with an attachment on the device (type 1).
    /// </summary>
    public class Garneno_Ereignis_T01 : Garneno_Ereignis
    {
    }

    /// <summary>
    /// The event log of one device.
    /// </summary>
    public class GARNENO_Ereignis_Controller
    {
        internal const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        public SWCOM_Base SWC { get; }
        public Gerät GR { get; }

        public GARNENO_Ereignis_Controller(SWCOM_Base SWC, Gerät GR)
        {
            this.SWC = SWC;
            this.GR = GR;
        }

        public static void SetOwner(IEnumerable<Garneno_Ereignis> Ereignisse)
        {
            foreach (Garneno_Ereignis E in Ereignisse)
                E.Owner = Ereignisse;
        }

        /// <summary>
        /// The entries of the device's answer, one a line (CR LF between them):
        ///   yyyy-MM-dd HH:mm:ss;ID;KATEGORIE;ZUSTAND;VERWEISID;TYP;TEXT
        /// (time UTC, ZUSTAND 1 came, 0 went, TYP 1 with attachment); times become local.
        /// </summary>
        internal static List<Garneno_Ereignis> Parse(string Text)
        {
            List<Garneno_Ereignis> L = new List<Garneno_Ereignis>();
            foreach (string Line in Text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] F = Line.Split(new char[] { ';' }, 7);
                DateTime T;
                if (F.Length < 7 || !DateTime.TryParseExact(F[0], TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out T))
                    throw new FormatException(String.Format("Ungültiger Eintrag im Ereignisprotokoll: {0}", Line));
                Garneno_Ereignis E = F[5] == "1" ? new Garneno_Ereignis_T01() : new Garneno_Ereignis();
                E.Zeitstempel = T.ToLocalTime();
                E.ID = uint.Parse(F[1]);
                E.Kategorie = (Kategorie)ushort.Parse(F[2]);
                E.Zustand = F[3] == "1";
                E.VerweisID = uint.Parse(F[4]);
                E.Text = F[6];
                L.Add(E);
            }
            return L;
        }
    }
}
