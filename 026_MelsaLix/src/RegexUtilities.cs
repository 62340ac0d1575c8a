/*
 * Checks an address string in two passes: DomainMapper first turns everything after the first @
 * into its ASCII form, then a pattern demands exactly one @, a dot in the domain and no
 * whitespace.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace MelsaLix
{
    /// <summary>
    /// Prüft E-Mail-Adressen der Form name@domain.tld; ein internationaler Domainname wird vorher
    /// in Punycode umgesetzt.
    /// </summary>
    public class RegexUtilities
    {
        public bool IsValidEmail(string strIn)
        {
            if (string.IsNullOrWhiteSpace(strIn))
                return false;
            try
            {
                // The 200 and 250 ms limits bound each regex run; running out gives false rather
                // than an exception.
                strIn = Regex.Replace(strIn, @"(@)(.+)$", DomainMapper, RegexOptions.None, TimeSpan.FromMilliseconds(200));
                // A domain without a dot, or a space anywhere, fails the pattern.
                return Regex.IsMatch(strIn, @"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
            catch (ArgumentException)     // IdnMapping: kein gültiger Domainname
            {
                return false;
            }
        }

        private static string DomainMapper(Match match)
        {
            IdnMapping idn = new IdnMapping();
            return match.Groups[1].Value + idn.GetAscii(match.Groups[2].Value);
        }
    }
}
