using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using System.Reflection;
using System.Linq;


namespace SWTOOLS
{
    /// <summary>
    /// Werkzeugkasten    
    /// </summary>
    public static class swtools
    {

        public const string KeyNotFound = "KEY NOT FOUND!";

        [DllImport("shell32.dll")]
        private static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags, [Out] StringBuilder pszPath);

        // Datum und Zeit


        /// <summary>
        /// konvertiert eine uint des 1980 basierten Timestamm nach DateTime
        /// </summary>
        /// <param name="T1980"></param>
        /// <returns></returns>
        public static DateTime Time1980ToTime(uint T1980)
        {
            // The result has DateTimeKind.Unspecified. Each unit is one second, so 86400 gives
            // 1980-01-02 00:00:00.
            DateTime T0 = new DateTime(1980, 1, 1, 0, 0, 0);
            return T0.AddSeconds(T1980);
        }

        /// <summary>
        /// konvertiert einen DateTime nach eine uint des 1980 basierten Timestamm. Die negativen Werte ergeben 0 und die zu großen Werte max. uint
        /// </summary>
        /// <param name="T1980"></param>
        /// <returns></returns>
        public static uint TimeToTime1980(DateTime T)
        {
            DateTime T0 = new DateTime(1980, 1, 1, 0, 0, 0);
            TimeSpan Ts = T.Subtract(T0);
            // Dates before the 1980 base clamp to 0, and dates after about the year 2116 clamp to
            // uint.MaxValue.
            if (Ts.TotalSeconds < 0) return 0;
            if (Ts.TotalSeconds > uint.MaxValue) return uint.MaxValue;
            // Convert rounds fractional seconds to the nearest whole number instead of truncating
            // them.
            return Convert.ToUInt32(Ts.TotalSeconds);
        }

        /// <summary>
        /// Konvertiert eine Zeit (in µs) nach 1980 nach Datetime.
        /// </summary>
        /// <param name="T1980µs"></param>
        /// <returns></returns>
        public static DateTime Time1980µsToTime(long T1980µs)
        {
            DateTime T0 = new DateTime(1980, 1, 1, 0, 0, 0);
            // One microsecond is 10 ticks, so 1,500,000 gives 1.5 s after the base. Values outside
            // the DateTime range make AddTicks throw.
            return T0.AddTicks(T1980µs * 10);
        }

        /// <summary>
        ///  Konvertiert eine Zeit (in µs) nach 1980 nach Datetime.
        /// </summary>
        /// <param name="T1980µs"></param>
        /// <returns></returns>
        public static long TimeToTime1980µs(DateTime T)
        {
            DateTime T0 = new DateTime(1980, 1, 1, 0, 0, 0);
            // Integer division drops the sub-microsecond ticks. Dates before 1980 give negative
            // values.
            return Convert.ToInt64(T.Subtract(T0).Ticks / 10);
        }

        /// <summary>
        /// Gibt ders letzten Wochentag als DateTime
        /// </summary>
        /// <param name="DoW"></param>
        /// <returns></returns>
        public static DateTime GetLastWeekDay(DayOfWeek DoW)
        {
            DateTime T = DateTime.Today;
            // Includes today. If today already is DoW, today is returned, and at most six steps
            // back are taken.
            while (T.DayOfWeek != DoW)
            {
                T = T.AddDays(-1);
            }
            return T;
        }

        /// <summary>
        /// interpretiert einen DayOfWeek-Wert als Wochentag string
        /// </summary>
        /// <param name="DoW"></param>
        /// <returns></returns>
        public static string GetWeekDayStr(DayOfWeek DoW)
        {
            switch (DoW)
            {
                case DayOfWeek.Monday:
                    return SWTOOLS.swtoolsRes.Montag;
                case DayOfWeek.Tuesday:
                    return SWTOOLS.swtoolsRes.Dienstag;
                case DayOfWeek.Wednesday:
                    return SWTOOLS.swtoolsRes.Mittwoch;
                case DayOfWeek.Thursday:
                    return SWTOOLS.swtoolsRes.Donnerstag;
                case DayOfWeek.Friday:
                    return SWTOOLS.swtoolsRes.Freitag;
                case DayOfWeek.Saturday:
                    return SWTOOLS.swtoolsRes.Samstag;
                case DayOfWeek.Sunday:
                    return SWTOOLS.swtoolsRes.Sonntag;
                default:
                    return string.Empty;
            }

        }

        /// <summary>
        /// Gibt den Monatsnamen für 1-12 zurück
        /// </summary>
        /// <param name="Month"></param>
        /// <returns></returns>
        public static string GetMonth(int Month)
        {
            switch (Month)
            {
                case 1:
                    return SWTOOLS.swtoolsRes.Januar;
                case 2:
                    return SWTOOLS.swtoolsRes.Februar;
                case 3:
                    return SWTOOLS.swtoolsRes.März;
                case 4:
                    return SWTOOLS.swtoolsRes.April;
                case 5:
                    return SWTOOLS.swtoolsRes.Mai;
                case 6:
                    return SWTOOLS.swtoolsRes.Juni;
                case 7:
                    return SWTOOLS.swtoolsRes.Juli;
                case 8:
                    return SWTOOLS.swtoolsRes.August;
                case 9:
                    return SWTOOLS.swtoolsRes.September;
                case 10:
                    return SWTOOLS.swtoolsRes.Oktober;
                case 11:
                    return SWTOOLS.swtoolsRes.November;
                case 12:
                    return SWTOOLS.swtoolsRes.Dezember;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Konvertiert Sekunden in "mm:ss"
        /// </summary>
        /// <param name="TSek"></param>
        /// <returns></returns>
        public static string SekToMinSek(uint TSek)
        {
            // Minutes are not capped at 59, so 3725 becomes "62:05".
            uint TMin = TSek / 60;
            uint TExtraSek = TSek % 60;
            return string.Format("{0:00}:{1:00}", TMin, TExtraSek);
        }

        /// <summary>
        /// Konvertiert Sekunden in "hh:mm:ss" oder "mm:ss"
        /// </summary>
        /// <param name="TSek"></param>
        /// <returns></returns>
        public static string SekToStdMinSek(uint Tsek)
        {
            uint Std = Tsek / 3600;
            uint Rest = Tsek % 3600;
            uint Min = Rest / 60;
            uint Sek = Rest % 60;

            // Hours are shown only when non-zero: 3725 becomes "01:02:05", while 125 becomes
            // "02:05".
            if (Std != 0) return string.Format("{0:00}:{1:00}:{2:00}", Std, Min, Sek);
            else return string.Format("{0:00}:{1:00}", Min, Sek);
        }

        /// <summary>
        /// gibt einen Zeitspannenangabe in der Form 0,500ms, 1,0s, 1m 05s, 1h 53m 13s
        /// </summary>
        /// <param name="TS"></param>
        /// <returns></returns>
        public static string getTimeSpanStr(TimeSpan TS)
        {
            // The unit is chosen on the absolute value, so a negative span uses the same unit as
            // its positive counterpart. "T" marks days.
            if (Math.Abs(TS.TotalDays) >= 1.0) return string.Format("{0}T {1}h {2}m {3}s", TS.Days, TS.Hours, TS.Minutes, TS.Seconds).Trim();
            if (Math.Abs(TS.TotalHours) >= 1.0) return string.Format("{0}h {1}m {2}s", TS.Hours, TS.Minutes, TS.Seconds).Trim();
            if (Math.Abs(TS.TotalMinutes) >= 1.0) return string.Format("{0}m {1}s {2:D3}ms", TS.Minutes, TS.Seconds, TS.Milliseconds).Trim();
            if (Math.Abs(TS.TotalSeconds) >= 1.0) return string.Format("{0}s {1:D3}ms", TS.Seconds, TS.Milliseconds).Trim();
            // Below one second the total milliseconds are printed with G format, so 0.5 s gives
            // "500ms".
            return string.Format("{0:G}ms", TS.TotalMilliseconds);
        }

        /// <summary>
        /// konvertiert HEXString nach uint
        /// </summary>
        /// <param name="hexValue"></param>
        /// <returns></returns>
        public static uint HexToDec(string hexValue)
        {
            // HexNumber accepts no "0x" prefix. Invalid digits throw FormatException, and more
            // than 8 significant digits throw OverflowException.
            return uint.Parse(hexValue, NumberStyles.HexNumber);
        }

        /// <summary>
        /// prüft, ob float number eine gültige Gleitkommazahl ist
        /// </summary>
        /// <param name="si"></param>
        /// <returns></returns>
        public static bool CheckSingle(float si)
        {
            return !(float.IsInfinity(si)) && !(float.IsNaN(si));
        }

        /// <summary>
        /// prüft, ob float number eine gültige Gleitkommazahl ist
        /// </summary>
        /// <param name="si"></param>
        /// <returns></returns>
        public static bool CheckDouble(double db)
        {
            return !double.IsInfinity(db) && !double.IsNaN(db);
        }


        /// <summary>
        /// Wenn der umzurechnende Wert kleiner als Epsilon ist, wird er 0 gesetzt...
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static float SetTo0IfToSmall(float value)
        {
            // Magnitudes below 1e-12 become exactly 0, for example to avoid printing tiny
            // residues.
            if (Math.Abs(value) < 1e-12)
            {
                return 0;
            }
            else
            {
                return value;
            }
        }


        /// <summary>
        /// Backslash anhängen falls keiner vorhanden...
        /// </summary>
        /// <param name="Pfad"></param>
        /// <returns></returns>
        public static string ibksl(this string Pfad)
        {
            // Only Path.DirectorySeparatorChar is checked, so a path ending in '/' still gets a
            // backslash.
            if (!Pfad.EndsWith(Path.DirectorySeparatorChar.ToString())) return Pfad + Path.DirectorySeparatorChar;
            else return Pfad;
        }

        /// <summary>
        /// Mit AZ abgeschlossenen String rausnehmen...
        /// </summary>
        /// <param name="s"></param>
        /// <param name="AZchar"></param>
        /// <returns></returns>
        public static string RemoveAZ(string s, char AZchar)
        {
            // Only one quote character is removed from each end, after trimming.
            s = s.Trim();
            if (s == string.Empty) return string.Empty;
            if (s[0] == AZchar) s = s.Remove(0, 1);
            if (s.Length > 0 && s[s.Length - 1] == AZchar) s = s.Remove(s.Length - 1, 1);
            return s;
        }
        /// <summary>
        /// prüft ob an der Stelle TrennerPos in der Zeichenkette s das Zeichen sich in "" befindet 
        /// </summary>
        /// <param name="S"></param>
        /// <returns></returns>
        public static bool IsInAZ(string S, int TrennerPos, char AZChar)
        {
            bool InAZ = false;
            bool Result = false;
            for (int i = 0; i < S.Length; i++)
            {
                // The quote at the checked position toggles the state before the check, so an
                // opening quote itself counts as inside and a closing quote as outside.
                if (S[i] == AZChar) InAZ = !InAZ;
                if (i == TrennerPos)
                {
                    Result = InAZ;
                    break;
                }
            }
            return Result;
        }

        /// <summary>
        /// liefert einen Index des Schlüsselwortes [KW], das nicht in "" steht.
        /// </summary>
        /// <param name="KW"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        private static int getPosKW(string KW, string s, bool IgnoreKeywordInAZ)
        {
            // Starts at -1 so the first IndexOf searches from index 0.
            int i = -1;
            if (IgnoreKeywordInAZ)
            {
                do
                {
                    // Each pass searches after the previous hit, skipping matches that lie inside
                    // double quotes. When IndexOf returns -1, IsInAZ returns false, which ends the
                    // loop.
                    i = s.IndexOf(KW, i + 1);
                }
                while (IsInAZ(s, i, '"') && (i > -1));
            }
            else
            {
                i = s.IndexOf(KW);
            }
            return i;
        }

        /// <summary>
        /// sucht zu einem Begriff ExtrKeyao das nächst gelegene Wort der Datei und gibt diesen Eintrag getrimmt zurück (Eine Textdatei ist in Zeile und Wort unterteilt)
        /// ACHTUNG: ExtrKey kan mehrere durch | getrennte Begriffe enthalten. Es werden alle getestet und der erste gültige Eintrag wird zurückgegeben.
        /// </summary>
        /// <param name="S"></param>
        /// <param name="PosStart"></param>
        /// <param name="KeywordBegin"></param>
        /// <param name="KeywordEnd"></param>
        /// <returns></returns>
        public static string GetEintrag(this string S, int PosStart, string KeywordBegin, string KeywordEnd, bool IgnoreKeywordInAZ = false)
        {

            // PosStart equal to the length is allowed and yields an empty remainder.
            if (PosStart > S.Length) return string.Empty;

            int posBeginn;
            int posEnde;
            int PosCorr;
            string Res = S.Substring(PosStart);

            if (KeywordBegin != string.Empty)
                posBeginn = getPosKW(KeywordBegin, Res, IgnoreKeywordInAZ);
            else
                posBeginn = 0;

            if (posBeginn >= 0)
            {
                // Moves past the begin keyword. Example: "Key=Val // c" with begin "Key=" gives
                // position 0 + 3, and removing 4 characters leaves "Val // c".
                posBeginn += KeywordBegin.Length - 1; //s.Indexof gibt index beginnend von 0 zurück
                Res = Res.Remove(0, posBeginn + 1);

                if (KeywordEnd != string.Empty)
                {
                    bool EndFound = false;
                    posEnde = Res.Length;
                    string[] Trenner = (KeywordEnd.Split(new char[] { '|' }));

                    foreach (string Endbegriff in Trenner)
                    {
                        PosCorr = getPosKW(Endbegriff, Res, IgnoreKeywordInAZ);
                        // Only positions above 0 count, so an end keyword directly at the start of
                        // the remainder is ignored. The earliest of the '|'-separated end keywords
                        // wins.
                        if (PosCorr > 0) EndFound = true;
                        if ((PosCorr > 0) && (PosCorr < posEnde)) posEnde = PosCorr;
                    }
                    if (!EndFound) posEnde = Res.Length;
                }
                else
                {
                    posEnde = Res.Length;
                }

                if (posEnde < 0) return string.Empty;
                // Continuing the example, the end "//" at position 4 gives "Val ", which RemoveAZ
                // trims to "Val" and strips of one outer quote on each side.
                return RemoveAZ(Res.Substring(0, posEnde), '"');
            }
            else
            {
                // Returned only when the begin keyword is missing. An empty begin keyword always
                // matches at position 0.
                return KeyNotFound;
            }
        }


        /// <summary>
        /// entfernt Eintrag bis zum 1. Auftreten von Delimiter, gibt diesen Eintrag getrimmt zurück. Wenn kein Delimiter mehr enthalten ist, wird der 
        /// gesamte String getrimmt zurüchgegeben...
        /// String S wird dabei um den Eintrag gekürzt und ist getrimmt!
        /// </summary>
        /// <param name="s"></param>
        /// <param name="Delimiter"></param>
        /// <returns></returns>
        public static string MoveEintrag(ref string s, string Trenner)
        {
            string Res = s;
            // Skips exactly one character after the match, so the separator is treated as one
            // character long.
            int pos = s.IndexOf(Trenner);

            if (pos < 0)
            {
                // With no separator left, the whole string becomes the entry and s becomes empty,
                // which lets callers loop until s is empty.
                s = string.Empty;
                return Res.Trim();
            }
            else
            {
                string S = s.Substring(0, pos);
                string r = s.Substring(pos + 1);
                s = r.Trim();
                return S.Trim();
            }
        }

        /// <summary>
        /// liefert Anzahl des Auftretens von Charraktere C in Zeichenkette s z.B. IP-Adresssatzvalidierung...
        /// </summary>
        /// <param name="s"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        public static int GetAnzahlCharInStr(string s, char c)
        {
            int Anzahl = 0;
            foreach (char Zeichen in s)
            {
                if (Zeichen == c) Anzahl++;
            }
            return Anzahl;
        }


        /// <summary>
        /// Prüft ob Text aussschließlich Zeichen aus ErlaubteZeichen enthält, wenn nichterlaubte Zeichen enthalten sind, wird true zurückgegeben, ansonsten false.
        /// </summary>
        /// <param name="Text"></param>
        /// <param name="ErlaubteZeichen"></param>
        /// <returns></returns>
        public static bool EnthältNichtErlaubteZeichen(string Text, string ErlaubteZeichen)
        {
            foreach (char c in Text)
            {
                // An empty Text contains nothing disallowed and returns false.
                if (ErlaubteZeichen.IndexOf(c) < 0) return true;
            }
            return false;
        }


        /// <summary>
        /// prüft String ob nur alphanumerische Zeichen enthält!
        /// </summary>
        /// <param name="strAlphanum"></param>
        /// <returns></returns>
        public static bool IsValidAlphaNumericString(string strAlphanum)
        {
            Regex isValidAlphaNumeric = new Regex("^[A-Za-z0-9]+$");
            // Surrounding white space is ignored, and an empty or white-space-only string fails
            // because '+' needs at least one character.
            return isValidAlphaNumeric.IsMatch(strAlphanum.Trim());
        }

        /// <summary>
        /// prüft String ob gültige IP-Adresse!
        /// </summary>
        /// <param name="strIP"></param>
        /// <returns></returns>
        public static bool IsValidIPAddr(string strIP)
        {
            // The pattern is anchored to the whole trimmed input, and the dot count below limits
            // the input to exactly three dots.
            Regex isValidIP = new Regex(@"^(([01]?\d?\d|2[0-4]\d|25[0-5])\.){3}([01]?\d?\d|2[0-4]\d|25[0-5])$");

            if (GetAnzahlCharInStr(strIP, '.') == 3) return isValidIP.IsMatch(strIP.Trim());
            return false;
        }

        /// <summary>
        /// liefert C:\Users\Public\Documents unter WIN7
        /// liefert C:\Documents And Settings\All Users\Documents unter WINXP
        /// </summary>
        /// <returns></returns>
        public static string GetCommonDocumentsDir()
        {
            try
            {
                int CSIDL_COMMON_DOCUMENTS = 0x002E; // All Users\Documents
                // 260 characters is the path buffer size the shell call writes into.
                StringBuilder lpszPath = new StringBuilder(260);
                SHGetFolderPath(IntPtr.Zero, CSIDL_COMMON_DOCUMENTS, IntPtr.Zero, 0, lpszPath);

                return ibksl(lpszPath.ToString());
            }
            catch
            {
                // Used when the native call throws, for example if shell32 cannot be loaded. The
                // PUBLIC environment variable then provides the root, else the common application data folder.
                return Path.Combine(System.Environment.GetEnvironmentVariable("PUBLIC") ?? System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Documents\\");
            }

        }

        /// <summary>
        /// liefert das gemeinsame Dokumentenverzeichnis dieser Anwendung (CompanyName\ProductName\)
        /// </summary>
        /// <returns></returns>
        public static string GetCommonDocumentsDirForThisApplication()
        {
            string Pfad = GetCommonDocumentsDir();
            // Relies on GetCommonDocumentsDir ending in a separator; the other folder helpers add
            // the separator themselves.
            return Pfad + Application.CompanyName + "\\" + Application.ProductName + "\\";
        }

        /// <summary>
        /// liefert das gemeinsame Dokumentenverzeichnis (CompanyName\ApplicationName\)
        /// </summary>
        /// <param name="ApplicationName"></param>
        /// <returns></returns>
        public static string GetCommonDocumentsDirForThisApplication(string ApplicationName)
        {
            string Pfad = GetCommonDocumentsDir();
            return Pfad + Application.CompanyName + "\\" + ApplicationName + "\\";
        }

        /// <summary>
        /// liefert das gemeinsame Dokumentenverzeichnis (CompanyName\ApplicationName\)
        /// </summary>
        /// <param name="CompanyName"></param>
        /// <param name="ApplicationName"></param>
        /// <returns></returns>
        public static string GetCommonDocumentsDirForThisApplication(string CompanyName, string ApplicationName)
        {
            string Pfad = GetCommonDocumentsDir();
            return Pfad + CompanyName + "\\" + ApplicationName + "\\";
        }

        /// <summary>
        /// liefert das eigene Dokumentenverzeichnis dieser Anwendung (CompanyName\ProductName\)
        /// </summary>
        /// <returns></returns>
        public static string GetMyDocumentsDirForThisApplication()
        {
            string Pfad = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return Pfad + "\\" + Application.CompanyName + "\\" + Application.ProductName + "\\";
        }

        /// <summary>
        /// liefert das eigene Dokumentenverzeichnis (CompanyName\ApplicationName\)
        /// </summary>
        /// <param name="ApplicationName"></param>
        /// <returns></returns>
        public static string GetMyDocumentsDirForThisApplication(string ApplicationName)
        {
            string Pfad = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return Pfad + "\\" + Application.CompanyName + "\\" + ApplicationName + "\\";
        }

        /// <summary>
        /// liefert das eigene Dokumentenverzeichnis (CompanyName\ApplicationName\)
        /// </summary>
        /// <param name="CompanyName"></param>
        /// <param name="ApplicationName"></param>
        /// <returns></returns>
        public static string GetMyDocumentsDirForThisApplication(string CompanyName, string ApplicationName)
        {
            string Pfad = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return Pfad + "\\" + CompanyName + "\\" + ApplicationName + "\\";
        }

        /// <summary>
        /// liefert das Anwendungsdatenverzeichnis dieser Anwendung (CompanyName\ProductName\)
        /// </summary>
        /// <returns></returns>
        public static string GetApplicationDataDirForThisApplication()
        {
            string Pfad = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            return Pfad + "\\" + Application.CompanyName + "\\" + Application.ProductName + "\\";
        }

        /// <summary>
        /// liefert das Anwendungsdatenverzeichnis (CompanyName\ApplicationName\)
        /// </summary>
        /// <param name="ApplicationName"></param>
        /// <returns></returns>
        public static string GetApplicationDataForThisApplication(string ApplicationName)
        {
            string Pfad = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            return Pfad + "\\" + Application.CompanyName + "\\" + ApplicationName + "\\";
        }

        /// <summary>
        /// liefert das Anwendungsdatenverzeichnis (CompanyName\ApplicationName\)
        /// </summary>
        /// <param name="CompanyName"></param>
        /// <param name="ApplicationName"></param>
        /// <returns></returns>
        public static string GetApplicationDataForThisApplication(string CompanyName, string ApplicationName)
        {
            string Pfad = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            return Pfad + "\\" + CompanyName + "\\" + ApplicationName + "\\";
        }

        /// <summary>
        /// liefert das Datenverzeichnis entsprechend dem eingestellten DataDirMode
        /// </summary>
        /// <returns></returns>
        public static string GetDataDir()
        {
            // Uses the static DataDirMode field, so changing that field changes every later
            // result.
            return GetDataDir(DataDirMode);
        }

        /// <summary>
        /// liefert das Datenverzeichnis entsprechend RootDirMode (Common: gemeinsame Dokumente, Private: eigene Dokumente)
        /// </summary>
        /// <param name="RootDirMode"></param>
        /// <returns></returns>
        public static string GetDataDir(DataDirMode RootDirMode)
        {
            string Pfad;
            switch (RootDirMode)
            {
                case SWTOOLS.DataDirMode.Common:
                    Pfad = GetCommonDocumentsDirForThisApplication();
                    break;
                case SWTOOLS.DataDirMode.Private:
                    Pfad = GetMyDocumentsDirForThisApplication();
                    break;
                case SWTOOLS.DataDirMode.USE_FRAKONET_ROOT:
                    // The system folder HKLM\SOFTWARE\GARNENO\SYSTEM\SYSTEMDIR, read as TalriTra.FTools.GetSystempfad reads it.
                    using (Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\GARNENO\\SYSTEM", false))
                        Pfad = ibksl(rk?.GetValue("SYSTEMDIR") as string ?? string.Empty);
                    break;
                case SWTOOLS.DataDirMode.IsEXE:
                    Pfad = ibksl(AppDomain.CurrentDomain.BaseDirectory);
                    break;
                // Unknown modes fall back to the shared documents folder.
                default:
                    Pfad = GetCommonDocumentsDirForThisApplication();
                    break;
            }
            return Pfad;
        }


        /// <summary>
        /// gibt das Dateipfadverzeichnis des Executing Assemblies zurück, getrimmt um die letzte Dateipath-Ebene!!!
        /// </summary>
        /// <returns></returns>
        public static string GetExecutingAssemblyPath()
        {
            string R = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // Returns the folder without a trailing backslash.
            int pos = R.LastIndexOf("\\");
            if (pos >= 0)
                return R.Substring(0, pos);
            else
                return R;
        }


        /// <summary>
        /// gibt einen gültigen Dateinamen zurück indem alle Zeichenverboten + ':' durch ReplaceChar ersetzt werden...
        /// </summary>
        /// <param name="Filename"></param>
        /// <param name="ReplaceChar"></param>
        /// <returns></returns>
        public static string MakeValidFilename(string Filename, char ReplaceChar)
        {
            string[] S2;

            S2 = Filename.Split('\\');

            string FNwithoutPath = S2[S2.Length - 1];

            // ':' and '/' are replaced before Path.GetFileName, so they do not cut the name.
            FNwithoutPath = FNwithoutPath.Replace(':', ReplaceChar);
            FNwithoutPath = FNwithoutPath.Replace('/', ReplaceChar);

            FNwithoutPath = Path.GetFileName(FNwithoutPath);

            // In the directory part only '/' is replaced; ':' is kept so a drive letter survives.
            string Pathname = Filename.Replace('/', ReplaceChar);
            Pathname = Path.GetDirectoryName(Pathname);

            char[] IC = Path.GetInvalidFileNameChars();

            foreach (char c in IC)
            {
                FNwithoutPath = FNwithoutPath.Replace(c, ReplaceChar);
            }

            IC = Path.GetInvalidPathChars();

            foreach (char c in IC)
            {
                Pathname = Pathname.Replace(c, ReplaceChar);
            }
            return Path.Combine(Pathname, FNwithoutPath);
        }

        /// <summary>
        /// liefert den Hilfedateinamen aus dem Application.StartupPath und den 3+1 Buchstabencode nach ISO 639-2 (ENG oder DEU)
        /// </summary>
        /// <returns></returns>
        public static string GetHelpfileName()
        {
            CultureInfo CI = Application.CurrentCulture;
            string HelpFileNameSuffix = CI.ThreeLetterISOLanguageName.ToUpper();
            string HelpFileName;

            string FN = Path.GetFileNameWithoutExtension(Application.ExecutablePath);
            string Pfad = Path.GetDirectoryName(Application.ExecutablePath);

            // "C:\Tools\App.exe" with a German culture gives "C:\Tools\App_DEU.CHM"; every other
            // language gives "_ENG.CHM".
            HelpFileName = Path.Combine(Pfad, FN) + "_";

            if (HelpFileNameSuffix == "DEU")
            {
                HelpFileName = HelpFileName + "DEU.CHM";
            }
            else // ENG ist Default
            {
                HelpFileName = HelpFileName + "ENG.CHM";
            }

            return HelpFileName;
        }

        /// <summary>
        /// kürzt einen Pfad sinnvoll und unter Beibehaltung der Reihenfolge ZB.    C:\abc\def\iii\c_3345_1.dep zu C:\abc\...\c_3345_1.dep auf Wunsch mit vorheriger Trimmung
        /// </summary>
        /// <param name="Pfad"></param>
        /// <param name="Anzahl"></param>
        /// <returns></returns>
        public static string KürzePfad(string Pfad, int Anzahl)
        {
            if (Pfad.Length <= Anzahl) return Pfad;

            // The string is split at its middle, and about half of Kürzen characters is removed
            // from each side of the split, with ".." inserted.
            int i = Pfad.Length / 2;

            string s1 = Pfad.Substring(0, i);
            string s2 = Pfad.Substring(i);

            int Kürzen = Math.Min(Pfad.Length - Anzahl + 2, Pfad.Length);

            string Res = s1.Substring(0, s1.Length - (Kürzen / 2)) + ".." + s2.Substring(Kürzen - (Kürzen / 2));

            // If the shortened form would not be shorter than the input, the input is returned as
            // it is.
            if (Res.Length >= Pfad.Length) return Pfad;

            return Res;

        }

        /// <summary>
        /// kürzt einen Pfad sinnvoll und unter Beibehaltung der Reihenfolge ZB.    C:\abc\def\iii\c_3345_1.dep zu C:\abc\...\c_3345_1.dep
        /// </summary>
        /// <param name="Pfad"></param>
        /// <param name="Anzahl"></param>
        /// <returns></returns>
        public static string KürzeString(string s, int Anzahl)
        {
            if (s.Length <= Anzahl) return s;
            int Laenge = s.Length;

            // Keeps the head and tail around "..". For a 20-character string, Anzahl 10 gives 4 +
            // 2 + 4 = 10 characters, and Anzahl 11 gives 4 + 2 + 5 = 11.
            string s1 = s.Substring(0, Anzahl / 2 - 1);
            string s2 = s.Substring(Laenge - (Anzahl / 2) + 1 - (Anzahl % 2));

            return s1 + ".." + s2;
        }


        // Programmausführungen
        /// <summary>
        /// zeigt Textdatei zeilenweise an, wenn Editor angegeben wird, wird nach dem Editor filename gestartet. falls es ein Fehler gibt, wird eine Messagebox angezeigt und die exception wird zurückgegeben, falss success ist die Exception = null
        /// </summary>
        /// <param name="S"></param>
        public static Exception ShowTextfile(string FilePath, string Editor = "Notepad.exe")
        {
            try
            {
                // Outer quotes are stripped and added once, so paths with spaces reach the editor
                // as one argument. An empty or null path is passed unchanged.
                string Argument = string.IsNullOrEmpty(FilePath) ? FilePath : "\"" + FilePath.Trim('"') + "\"";
                Process.Start(Editor, Argument);
                return null;
            }
            catch (Exception Ex)
            {
                MessageBox.Show(GetCompleteExceptionMessage(Ex), "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return Ex;
            }

        }


        /// <summary>
        /// wartet eine einstellbare systembedingte Mindestzeit auf Wunsch mit Ausführung der Messagequeue T_ms in ms
        /// </summary>
        /// <param name="T_ms"></param>
        public static void delay(int T_ms, bool Events)
        {
            DateTime jetzt = DateTime.Now;
            DateTime Soll = jetzt.AddMilliseconds(T_ms);

            // Spins without sleeping. The wait lasts at least T_ms, and with Events set the UI
            // keeps processing messages meanwhile.
            while (DateTime.Now < Soll)
            {
                if (Events) Application.DoEvents();
            }
        }

        /// <summary>
        /// wartet eine einstellbare systembedingte Mindestzeit T_ms in ms mit Ausführung von Thread.Sleep(1)
        /// </summary>
        /// <param name="T_ms"></param>
        public static void delay(int T_ms)
        {
            DateTime jetzt = DateTime.Now;
            DateTime Soll = jetzt.AddMilliseconds(T_ms);

            while (DateTime.Now < Soll) Thread.Sleep(1);
        }

        /// <summary>
        /// gibt einen String einer Zeitspanne an (hhh:mm:ss)
        /// </summary>
        /// <param name="T"></param>
        /// <returns></returns>
        public static string GetTimeString(TimeSpan T)
        {
            int h = (int)T.TotalHours;
            int i = T.Minutes;
            int s = T.Seconds;
            // The total hours are used, so days are included in the hour value.
            return string.Format("{0:000}:{1:00}:{2:00}", h, i, s);
        }


        /// <summary>
        /// liefert den für diesen Thread gültigen (Aus Culture-Info bezogenen) Trenner für den Dezimalpunkt 
        /// </summary>
        /// <returns></returns>
        public static char GetDecimalTrenner()
        {
            NumberFormatInfo NF = CultureInfo.CurrentCulture.NumberFormat;
            // Uses the currency decimal separator of the current culture.
            return NF.CurrencyDecimalSeparator[0];
        }

        /// <summary>
        /// ersetze . , und liefert einen double falls möglich
        /// </summary>
        /// <param name="s"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public static bool GetDouble(string s, out double Value)
        {
            s = s.Replace('.', GetDecimalTrenner());
            // Both '.' and ',' become the culture separator, so "1.5" and "1,5" parse alike, while
            // "1.234,5" gets two separators and fails.
            s = s.Replace(',', GetDecimalTrenner());
            return double.TryParse(s, out Value);
        }

        /// <summary>
        /// ersetze . , und liefert einen float falls möglich
        /// </summary>
        /// <param name="s"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public static bool GetSingle(string s, out float Value)
        {
            s = s.Replace('.', GetDecimalTrenner());
            s = s.Replace(',', GetDecimalTrenner());
            return float.TryParse(s, out Value);
        }





        /// <summary>
        /// gibt einen double Wert an der_Wert_x_100 auf den nächsten int als gerundet e.g. 7.29 --> 729 bzw 2.0 --> 200 bzw. nicht lesbar --> -1
        /// </summary>
        /// <param name="sVersion"></param>
        /// <returns></returns>
        public static int GetIntVersion(string sVersion)
        {
            string Vstr = sVersion.Replace('.', GetDecimalTrenner());
            Vstr = Vstr.Replace(',', GetDecimalTrenner());
            double Version;
            if (double.TryParse(Vstr, out Version))
            {
                // Rounding absorbs binary error: 7.29 * 100 is slightly below 729 as a double, and
                // a plain cast would give 728.
                return (int)Math.Round(Version * 100);
            }
            else
                return -1;
        }



        /// <summary>
        /// gibt einen String einer Versionsnummer (x.yz) wobei der_Wert_x_100 (+-1) entspricht
        /// </summary>
        /// <param name="sVersion"></param>
        /// <returns></returns>
        public static string GetStrVersion(int iVersion)
        {
            // 0 gives an empty string; 729 gives "7.29", with the culture separator turned back
            // into '.'.
            if (iVersion == 0) return string.Empty;
            double i = (double)iVersion / 100;
            string s = i.ToString("0.00");
            return s.Replace(GetDecimalTrenner(), '.');
        }



        /// <summary>
        /// liefert den AssemblyName des Main-Assemblys (@see System.Reflection.Assembly.GetEntryAssembly();null, wenn nicht gefunden)        
        /// </summary>
        /// <returns></returns>
        public static AssemblyName GetMainAssemblyName()
        {
            Assembly Entry = Assembly.GetEntryAssembly();
            if (Entry != null)
            {
                return Entry.GetName();
            }
            return null;
        }

        /// <summary>
        /// liefert die vom Main-Assembly referenzierten Assemblies (@see System.Reflection.Assembly.GetReferencedAssemblies(); leere Liste, wenn kein Main-Assembly)
        /// </summary>
        /// <returns></returns>
        public static List<AssemblyName> GetFromMainAssemblyReferencedAssemblies()
        {
            List<AssemblyName> AssemblyList = new List<AssemblyName>();

            Assembly Entry = Assembly.GetEntryAssembly();
            if (Entry != null)
            {
                AssemblyName[] ANref = Entry.GetReferencedAssemblies();
                AssemblyList.AddRange(ANref);
            }
            return AssemblyList;
        }


        /// <summary>
        /// liefert seit .NET-2 english natural names !!!
        /// </summary>
        /// <returns></returns>
        public static string GetLanguageStr()
        {
            // Takes the first word of the English culture name, for example "German (Germany)"
            // becomes "GERMAN".
            return swtools.GetEintrag(Application.CurrentCulture.EnglishName, 0, string.Empty, " ", false).ToUpper();
        }

        /// <summary>
        /// liefert seit .NET-2 english natural names 2LetterIso !!!
        /// </summary>
        /// <returns></returns>
        public static string GetLanguageStrTwoLetter()
        {
            return Application.CurrentCulture.TwoLetterISOLanguageName.ToUpper();
        }


        /// <summary>
        /// kompletter Text aus der Exception mit hierarchischer Auflösung der Innerexceptions
        /// </summary>
        /// <param name="Ex"></param>
        /// <returns></returns>
        public static string GetCompleteExceptionMessage(this Exception Ex)
        {
            string Message = Ex.Message;
            Exception IntEX = Ex.InnerException;
            while (IntEX != null)
            {
                Message = Message + "\n" + IntEX.Message;
                IntEX = IntEX.InnerException;
            }
            return Message;
        }

        /// <summary>
        /// überprüft den Objektinhalt auf identität, dass heißt nicht die Objektreferenzen werden geprüft, sondern der Inhalt!!!
        /// </summary>
        /// <param name="obj1"></param>
        /// <param name="obj2"></param>
        /// <returns></returns>
        public static bool ObjectContentIsEqual(object obj1, object obj2)
        {
            // BinaryFormatter needs both objects to be serialisable; otherwise Serialize throws.
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter BF = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            MemoryStream MS1 = new MemoryStream();
            BF.Serialize(MS1, obj1);
            // GetBuffer returns the whole internal buffer, including unused capacity beyond the
            // written length.
            byte[] B1 = MS1.GetBuffer();
            MS1.Close();

            MemoryStream MS2 = new MemoryStream();
            BF.Serialize(MS2, obj2);
            byte[] B2 = MS2.GetBuffer();
            MS2.Close();

            if (B1.Length != B2.Length) return false;
            for (int i = 0; i < B1.Length; i++)
            {
                if (B1[i] != B2[i]) return false;
            }

            return true;
        }

        /// <summary>
        /// Fügt O der Liste L hinzu, wenn er nicht vorhanden ist! Liefert den Index auf O in der Liste! Wenn -2 geliefert wird, konnte O nicht der List hinzugefügt werden!
        /// </summary>
        /// <param name="O"></param>
        /// <param name="List"></param>
        /// <returns></returns>
        public static int AddToListIfNotExits(object O, System.Collections.IList List)
        {
            int Ind = List.IndexOf(O);

            if (Ind < 0)
            {
                try
                {
                    Ind = List.Add(O);
                }
                catch (Exception)
                {
                    Ind = -2;
                }
            }
            return Ind;
        }




        // String ByteArray Konvertierungen

        /// <summary>
        /// wandelt String nach byte-Array um (ANSI)
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static byte[] StringToByteArray(string str)
        {
            // ASCII encoding turns every character above 127 into '?'.
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            return encoding.GetBytes(str);
        }


        /// <summary>
        /// wandelt byte-Array nach String um (ANSI)
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ByteArrayToString(byte[] arr)
        {
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            return encoding.GetString(arr);
        }

        /// <summary>
        ///  ACHTUNG HIER MUSS HEX  oder WINDOWS 1252 rauskommen!!!
        /// </summary>
        /// <param name="arr"></param>
        /// <param name="Encoding"></param>
        /// <returns></returns>
        public static string ByteArrayToString(Byte[] arr, Encoding Encoding)
        {
            return Encoding.GetString(arr);
        }



        /// <summary>
        /// Wandelt ein byte-Array in ein als hex darstellbares sichtbares Format
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ByteArrayToHexString(byte[] arr)
        {
            StringBuilder ret = new StringBuilder();
            foreach (byte b in arr)
            {
                // Each byte is followed by a space, so {0xAB, 0x01} gives "AB 01 ".
                ret.Append(string.Format("{0:X2} ", b));
            }
            return ret.ToString();
        }


        /// <summary>
        /// splitet ein byteArray an CLRF in viele Teile
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="SL"></param>
        /// <returns></returns>
        public static Exception GetLinesFromByteArray(byte[] Data, out List<string> SL)
        {
            SL = new List<string>();

            try
            {
                Encoding Eu = Encoding.GetEncoding(1252);

                string Text = Eu.GetString(Data);
                // CR is removed before splitting on LF. Empty lines are dropped, so list positions
                // do not match the file's line numbers.
                Text = Text.Replace("\r", string.Empty);
                SL = Text.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();

                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }

        }

        /// <summary>
        /// liefert die INHALTE des Abschnittes (ohne Kommentierung).
        /// Eine Kommentierung bis Zeilenende beginnt beginnt mit ; oder //
        /// </summary>
        /// <param name="SLall"></param>
        /// <param name="SectionName"></param>
        /// <returns></returns>
        public static List<string> INI_GetSectionContent(List<string> SLall, string SectionName)
        {
            List<string> SL = new List<string>();

            SectionName = SectionName.Trim();
            if (!SectionName.StartsWith("[")) SectionName = "[" + SectionName;
            if (!SectionName.EndsWith("]")) SectionName += "]";

            bool Secfound = false;



            foreach (string S in SLall)
            {
                string Z = S.Trim();

                // Uses a prefix match, so a header followed by a trailing comment still opens the
                // section. The section name is normalised to "[Name]" first.
                if (Z.StartsWith(SectionName))
                {
                    Secfound = true;
                }
                else
                {
                    if (!Secfound) continue;        // =====> hier gehts weiter


                    // Collection stops at the next header. If the same section header appears
                    // again later, that block is never read.
                    if (Z.Trim().StartsWith("[") && Z.Trim().IndexOf(']') > 0)
                    {
                        break;      // =====> raus
                    }

                    // Blank lines and lines starting with ';' or "//" are skipped. A ';' later in
                    // a line is kept; only "//" outside double quotes is cut off by GetEintrag.
                    if ((Z != string.Empty) && (!Z.StartsWith(";")) && (!Z.StartsWith("//")))
                    {
                        // Strips a trailing "//" comment unless it sits inside quotes, then trims
                        // the line and removes its outer quotes.
                        string ST = swtools.GetEintrag(S, 0, string.Empty, "//", true);
                        SL.Add(ST);
                    }
                }

            }

            return SL;
        }

        /// <summary>
        /// liefert die INHALTE des Abschnittes (ohne Kommentierung)
        /// wenn KeyBeginsWith Leerstring ist, werden alle Einträge des Abschnitts rausgegeben
        /// Eine Kommentierung bis Zeilenende beginnt beginnt mit ; oder //
        /// </summary>
        /// <param name="SLall"></param>
        /// <param name="SectionName"></param>
        /// <returns></returns>
        public static List<string> INI_GetLinesInSections_Where_KeyBeginsWith(List<string> SLall, string SectionName, string KeyBeginsWith)
        {
            List<string> SL;

            List<string> Result = new List<string>();

            SL = swtools.INI_GetSectionContent(SLall, SectionName);

            foreach (string s in SL)
            {
                // TrimStart with an empty array removes leading white space only. The prefix
                // compare is case-insensitive, and an empty prefix keeps every line.
                string tS = s.TrimStart(new char[] { }).ToUpper();
                if (tS.StartsWith(KeyBeginsWith.ToUpper())) Result.Add(s);
            }
            return Result;
        }



        /// <summary>
        /// liefert einen String aus einem Ini-Abschnitt (falls Section (thus Key) nicht vorhanden null)
        /// ein Value ist zu extrahieren, indem der 1. Schlüssel = abgetrennt wird
        /// Wenn Section Leerstring ist, wird Key im Wurzelabschnitt gesucht!
        /// Wenn in SLall Kommentarzeichen (beginnend an Zeilenanfang) vorhanden sind, müssen ALLE Zeilen mit vorhandenen
        /// Kommentarzeichen getrimmt sein
        /// Eine Kommentierung bis Zeilenende beginnt beginnt mit ; oder //
        /// </summary>
        /// <param name="SL"></param>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        /// <returns>den gefundenen Eintrag getrimmt</returns>
        public static string INI_GetString(List<string> SLall, string Section, string Key)
        {
            List<string> SL;
            // With an empty Section the whole list is searched unfiltered, including headers,
            // comments and keys from every section. The first hit wins.
            if (Section != string.Empty) SL = INI_GetSectionContent(SLall, Section);
            else SL = SLall;

            foreach (string S in SL)
            {
                string ST = S.TrimStart(new char[] { });

                // Splits at the first '='. ST keeps the trimmed value, for example "Port = 80"
                // gives key "Port" and value "80".
                string K = swtools.MoveEintrag(ref ST, "=").Trim();

                // Keys are compared case-insensitively. The result is null when no line matches,
                // and a line without '=' yields an empty value.
                if (K.ToUpper() == Key.Trim().ToUpper()) return ST;
            }
            return null;
        }

        /// <summary>
        /// liefert einen double Wert aus einem Ini-Abschnitt (falls Section (thus Key) nicht vorhanden null)
        /// ein Value ist zu extrahieren, indem der 1. Schlüssel = abgetrennt wird
        /// Wenn Section Leerstring ist, wird Key im Wurzelabschnitt gesucht!
        /// Wenn in SLall Kommentarzeichen (beginnend an Zeilenanfang) vorhanden sind, müssen ALLE Zeilen mit vorhandenen
        /// Kommentarzeichen getrimmt sein
        /// Eine Kommentierung bis Zeilenende beginnt beginnt mit ; oder //
        /// </summary>
        /// <param name="SL"></param>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        /// <returns>true, if suc-cess</returns>
        public static bool INI_GetDouble(List<string> SLall, string Section, string Key, out double Value)
        {
            string S = INI_GetString(SLall, Section, Key);
            // TryParse with a null string returns false and sets Value to 0. Parsing uses the
            // current culture's number format.
            return double.TryParse(S, out Value);
        }

        /// <summary>
        /// liefert einen Integer-Wert aus einem Ini-Abschnitt (falls Section (thus Key) nicht vorhanden null)
        /// ein Value ist zu extrahieren, indem der 1. Schlüssel = abgetrennt wird
        /// Wenn Section Leerstring ist, wird Key im Wurzelabschnitt gesucht!
        /// Wenn in SLall Kommentarzeichen (beginnend an Zeilenanfang) vorhanden sind, müssen ALLE Zeilen mit vorhandenen
        /// Kommentarzeichen getrimmt sein
        /// Eine Kommentierung bis Zeilenende beginnt beginnt mit ; oder //
        /// </summary>
        /// <param name="SL"></param>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        /// <returns>true, if suc-cess</returns>
        public static bool INI_GetInteger(List<string> SLall, string Section, string Key, out int Value)
        {
            string S = INI_GetString(SLall, Section, Key);
            // A missing key gives null, so the result is false with Value 0.
            return Int32.TryParse(S, out Value);
        }


        /// <summary>
        /// liefert eine StringList mit den im Leerstring-Abschnitt zu findenen Abschnittsnamen, wenn diese mit SectionBeginsWith
        /// (den auch als Leerstring möglich) anfängt!
        /// Sectionsname wird ... da er ANSISTRING sein muß, nach 1. auftretendem Leerzeichen im Sectionsnamen abgetrennt.
        /// Eine Kommentierung bis Zeilenende beginnt beginnt mit ; oder //
        /// </summary>
        /// <param name="SL"></param>
        /// <param name="SectionBeginsWith"></param>
        /// <returns></returns>
        public static List<string> INI_GetSectionNames(List<string> SLall, string SectionBeginsWith)
        {
            List<string> SL = new List<string>();



            foreach (string s in SLall)
            {
                string S = s.TrimStart(new char[] { });
                if (S.StartsWith("["))
                {

                    // Takes the text between the first '[' and the next ']', so "[Main] ; note"
                    // yields "Main". The prefix filter is case-sensitive.
                    string Z = swtools.GetEintrag(s, 0, @"[", @"]", false);
                    if (Z.StartsWith(SectionBeginsWith)) SL.Add(Z);
                }
            }


            return SL;
        }



        /// <summary>
        /// ein Value in einem bestehenden Inifile schreiben, dabei wird eigentlich nur die Line mit Key= ersetzt bzw eingefügt
        /// Ist Value == string.Empty wird bei der Aktualisierung des Inifiles der ausgebitzte Abschnitt als nicht in der Datei vorhandener Schlüssel
        /// mit dem Wert "" behandelt.
        /// Section wird an eine Stelle eingefügt, sobald noch eine Section in Section auftaucht!
        /// Returns true, wenn gefunden und false, wenn hinzugefügt wurde
        /// Eine Kommentierung bis Zeilenende beginnt beginnt mit ; oder //
        /// </summary>
        /// <param name="Lines"></param>
        /// <param name="Section">Sectionsname ohne Klammern</param>
        /// <param name="Key">Schlüssel ohne =</param>
        /// <param name="Value">Wert nach !!!  =   !!!</param>
        public static bool INI_Write_String(ref List<string> Lines, string Section, string Key, string Value)
        {
            // A key counts only when its line, after trimming, starts with exactly Key + "=".
            // Matching is case-sensitive, and a key written as "Key = x" is not found, so a new
            // line is added.
            bool inSec = false;
            bool ExistsSection = false;
            bool FoundKey = false;
            int LastLineInSection = -1;
            for (int i = 0; i < Lines.Count; i++)
            {
                string S = Lines[i];
                if (S.Trim().StartsWith("[" + Section + "]"))
                {
                    inSec = true;
                    ExistsSection = true;
                }
                else if (S.Trim().StartsWith("["))
                {
                    // Marks the last line before the next header as the end of the wanted section,
                    // so a new key lands inside that section rather than at the end of the file.
                    if (inSec)
                        LastLineInSection = i - 1;
                    inSec = false;
                }

                // Only the first matching key in the first matching section is replaced. Later
                // duplicates stay untouched.
                if (inSec && S.Trim().StartsWith(Key + "="))
                {
                    FoundKey = true;
                    Lines[i] = Key + "=" + Value.ToString();
                    break;
                }

            }
            if (!FoundKey)
            {
                // A missing section is appended at the end of the list, and the key line follows
                // directly after it.
                if (!ExistsSection) Lines.Add("[" + Section + "]");

                string Line = Key + "=" + Value;
                // Stays -1 when the section is the last one in the file or did not exist. In both
                // cases appending at the end still places the key inside the section.
                if (LastLineInSection < 0)
                    Lines.Add(Line);
                else
                    Lines.Insert(LastLineInSection + 1, Line);
            }
            // Returns true only when an existing line was replaced, and false when a line was
            // added.
            return FoundKey;
        }

        /// <summary>
        /// ein Integer-Value in einem bestehenden Inifile schreiben, dabei wird eigentlich nur die Line mit Key= ersetzt bzw eingefügt
        /// Section wird an eine Stelle eingefügt, sobald noch eine Section in Section auftaucht!
        /// Returns true, wenn gefunden und false, wenn hinzugefügt wurde
        /// Eine Kommentierung bis Zeilenende beginnt beginnt mit ; oder //
        /// </summary>
        /// <param name="Lines"></param>
        /// <param name="Section">Sectionsname ohne Klammern</param>
        /// <param name="Key">Schlüssel ohne =</param>
        /// <param name="Value">Wert nach !!!  =   !!!</param>
        public static bool INI_Write_Integer(ref List<string> Lines, string Section, string Key, int Value)
        {
            return INI_Write_String(ref Lines, Section, Key, Value.ToString());
        }

        /// <summary>
        /// ein UInt32-Value in einem bestehenden Inifile schreiben, dabei wird eigentlich nur die Line mit Key= ersetzt bzw eingefügt
        /// Section wird an eine Stelle eingefügt, sobald noch eine Section in Section auftaucht!
        /// Returns true, wenn gefunden und false, wenn hinzugefügt wurde
        /// Eine Kommentierung bis Zeilenende beginnt beginnt mit ; oder //
        /// </summary>
        /// <param name="Lines"></param>
        /// <param name="Section">Sectionsname ohne Klammern</param>
        /// <param name="Key">Schlüssel ohne =</param>
        /// <param name="Value">Wert nach !!!  =   !!!</param>
        public static bool INI_Write_UInt32(ref List<string> Lines, string Section, string Key, UInt32 Value)
        {
            return INI_Write_String(ref Lines, Section, Key, Value.ToString());
        }

        /// <summary>
        /// byte swap (endianess)
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static UInt16 endian_swap(UInt16 x)
        {
            // The left shift is widened to int, and the cast drops the bits above 16, so 0x1234
            // becomes 0x3412.
            return (UInt16)((x >> 8) | (x << 8));
        }

        /// <summary>
        /// byte swap (endianess)
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static UInt32 endian_swap(UInt32 x)
        {
            // Reverses all four bytes, for example 0x11223344 becomes 0x44332211; each mask keeps
            // exactly one moved byte.
            return (x >> 24) | ((x << 8) & 0x00FF0000) | ((x >> 8) & 0x0000FF00) | (x << 24);
        }

        /// <summary>
        /// byte swap (endianess)
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static UInt64 endian_swap(UInt64 x)
        {
            // Moves each of the eight bytes to its mirrored position. The masks isolate one byte
            // per shift, so 0x0102030405060708 becomes 0x0807060504030201.
            return (x >> 56) |
                    ((x << 40) & 0x00FF000000000000) |
                    ((x << 24) & 0x0000FF0000000000) |
                    ((x << 8) & 0x000000FF00000000) |
                    ((x >> 8) & 0x00000000FF000000) |
                    ((x >> 24) & 0x0000000000FF0000) |
                    ((x >> 40) & 0x000000000000FF00) |
                    (x << 56);
        }

        /// <summary>
        /// Reihenfolge der Bytes im Array umkehren
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static byte[] SwapBytes(byte[] b)
        {
            // Writes into a new array, so the input stays unchanged. An empty input gives an empty
            // array.
            byte[] B2 = new byte[b.Length];
            int last = b.Length;
            int zähler = 0;
            foreach (byte B in b)
            {
                zähler++;
                B2[last - zähler] = B; //Byte swap
            }
            return B2;
        }

        /// <summary>
        /// Culture-Info als von SW dem Thread zugeordnete setzen entspricht nicht Thread.CurrentThread.CurrentUICulture , und Thread.CurrentThread.CurrentCulture sondern Localization...
        /// </summary>
        /// <param name="culture"></param>
        public static void SetDefaultCulture(CultureInfo culture)
        {
            // Sets non-public static fields of CultureInfo by name. Two sets of field names are
            // tried; a set that does not exist in the running runtime throws, and that exception
            // is swallowed, so the call never fails.
            Type type = typeof(System.Globalization.CultureInfo);
            try
            {
                type.InvokeMember("s_userDefaultCulture", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.SetField, null, culture, new object[] { culture });
                type.InvokeMember("s_userDefaultUICulture", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.SetField, null, culture, new object[] { culture });
            }
            catch
            { }
            try
            {
                type.InvokeMember("m_userDefaultCulture", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.SetField, null, culture, new object[] { culture });
                type.InvokeMember("m_userDefaultUICulture", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.SetField, null, culture, new object[] { culture });
            }
            catch
            { }
         
        }

        public static DataDirMode DataDirMode = DataDirMode.Common;
        /// <summary>
        /// Data-files should go here... diese Variable kommt über andere Schnittstellen und ist default null
        /// </summary>
        public static string DataDir = null;

        /// <summary>
        /// Evaluated once when the type is initialised. Later culture changes do not update it.
        /// </summary>
        public static string LangTwoLetter = GetLanguageStrTwoLetter();

    } // end class swtools


}
