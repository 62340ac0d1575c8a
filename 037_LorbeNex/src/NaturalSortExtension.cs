/*
 * Sorts a sequence by a string key so that runs of digits compare by numeric value and the text
 * between them compares ordinally without regard to case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace LorbeNex
{
    /// <summary>
    /// Natürliche Sortierung: Ziffernfolgen werden als Zahlen verglichen, so steht COM2 vor COM10.
    /// </summary>
    public static class NaturalSortExtension
    {
        public static IOrderedEnumerable<T> OrderByNatural<T>(this IEnumerable<T> source, Func<T, string> selector)
        {
            return source.OrderBy(selector, Comparer<string>.Create(CompareNatural));
        }

        private static int CompareNatural(string a, string b)
        {
            // Splitting on a captured digit group keeps the digits as elements, so text and digit
            // runs alternate with digits always at odd indexes: "COM10" gives "COM", "10", "" and
            // "10a" gives "", "10", "a".
            string[] pa = Regex.Split(a ?? string.Empty, "([0-9]+)");
            string[] pb = Regex.Split(b ?? string.Empty, "([0-9]+)");
            for (int i = 0; i < Math.Min(pa.Length, pb.Length); i++)
            {
                // Jeder zweite Teil ist eine Ziffernfolge.
                int r = (i % 2 == 1)
                    ? decimal.Parse(pa[i]).CompareTo(decimal.Parse(pb[i]))
                    : string.Compare(pa[i], pb[i], StringComparison.OrdinalIgnoreCase);
                if (r != 0)
                    return r;
            }
            // When all shared parts are equal, the string with fewer parts sorts first, so "A"
            // (one part) comes before "A1" (three parts).
            return pa.Length.CompareTo(pb.Length);
        }
    }
}
