using System.Collections.Generic;
using System.IO;
using System.Text;
using SWTOOLS;

namespace IniFiles
{
    /// <summary>
    /// Reads values of an INI file (code page 1252, as the Windows profile functions do) through
    /// the INI helpers of SWTOOLS.
    /// </summary>
    public class IniFile
    {
        private readonly List<string> lines;

        public IniFile(string Filename)
        {
            lines = new List<string>(File.ReadAllLines(Filename, Encoding.GetEncoding(1252)));
        }

        /// <summary>
        /// Returns the value of Key in Section, or an empty string when there is none.
        /// </summary>
        public string ReadValue(string Section, string Key)
        {
            return swtools.INI_GetString(lines, Section, Key) ?? string.Empty;
        }
    }
}
