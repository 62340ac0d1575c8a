using System;
using System.Collections.Generic;

namespace String_Tools
{
    class StringTools
    {
        public const string CRLF = "\r\n";
        /// <summary>
        /// Gibt den ersten Substring bis zum ersten vorkommen eines des trenners zurück gibt und s den Rest zurück.
        /// </summary>
        public static string MoveEintrag(ref string s, string Trenner)
        {
            // An empty separator matches at index 0, so the method returns "" and leaves s
            // unchanged.
            int i = s.IndexOf(Trenner);
            // With no separator left the whole rest is returned and s becomes "", so a loop
            // calling this ends on an empty string.
            if (i < 0)
            {
                string w = s;
                s = "";
                return w;
            }
            else
            {
                string w = s.Substring(0, i);
                // The separator itself is dropped too, e.g. s = "a;b;c", Trenner = ";" gives "a"
                // and leaves "b;c".
                s = s.Remove(0, i+Trenner.Length);
                return w;
            }
        }
        /// <summary>
        /// Gibt den ersten Substring bis zum ersten vorkommen eines des trenners zurück gibt und s den Rest zurück.
        /// </summary>
        /// <param name="TrimChar">Gibt die zu entfernenden Zeichen am Anfang/Ende des Strings an</param>
        public static string MoveEintrag(ref string s, string Trenner, char[] TrimChar)
        {
            string w = MoveEintrag(ref s, Trenner);
            return w.Trim(TrimChar);
        }
        /// <summary>
        /// Schneidet alle \ vom Ende ab und hängt dann immer ein \ an
        /// </summary>
        public static string ibksl(string s)
        {
            string Ausgabe = s;
            // Trailing spaces are cut as well, so "C:\dir \\" becomes "C:\dir\"; an empty input
            // gives "\".
            return Ausgabe.TrimEnd(new char[] { '\\', ' ' }) + "\\";
        }
    }
}
