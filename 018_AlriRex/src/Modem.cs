using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace AlriRex
{
    /// <summary>
    /// What this machine has for dial-up links: its TAPI modems and its dial-up (RAS) entries.
    /// </summary>
    internal static class Modem
    {
        /// <summary>
        /// The names of the modems installed in Windows (device class Modem), as TAPI lists them.
        /// </summary>
        public static List<string> GetModems()
        {
            List<string> L = new List<string>();
            using (RegistryKey Klasse = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Class\{4D36E96D-E325-11CE-BFC1-08002BE10318}"))
            {
                if (Klasse == null)
                    return L;
                foreach (string Nr in Klasse.GetSubKeyNames())
                {
                    using (RegistryKey Gerät = Klasse.OpenSubKey(Nr))
                    {
                        string Name = Gerät?.GetValue("FriendlyName") as string;
                        if (!String.IsNullOrEmpty(Name))
                            L.Add(Name);
                    }
                }
            }
            return L;
        }

        /// <summary>
        /// The entries of the dial-up phone books (rasphone.pbk) of the user and of all users;
        /// each entry is a [section] of the file.
        /// </summary>
        public static List<string> GetDFÜ_Verbindungen()
        {
            List<string> L = new List<string>();
            foreach (Environment.SpecialFolder Ordner in new[] { Environment.SpecialFolder.ApplicationData, Environment.SpecialFolder.CommonApplicationData })
            {
                string Datei = Path.Combine(Environment.GetFolderPath(Ordner), @"Microsoft\Network\Connections\Pbk\rasphone.pbk");
                if (!File.Exists(Datei))
                    continue;
                foreach (string Zeile in File.ReadAllLines(Datei))
                {
                    string z = Zeile.Trim();
                    if (z.StartsWith("[") && z.EndsWith("]"))
                        L.Add(z.Substring(1, z.Length - 2));
                }
            }
            return L;
        }
    }
}
