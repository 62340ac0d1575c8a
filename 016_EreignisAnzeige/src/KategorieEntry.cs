/*
 * Wraps a Kategorie value for a choice list. ToString gives the localized resource text for the
 * known values and the enum name for any other, and CompareTo orders entries by that display text,
 * so sorting follows the words the user sees in the current culture.
 */
using System;
using SWCOM;

namespace EreignisAnzeige
{
    /// <summary>
    /// A category in the choice list, shown by its name and sorted by it.
    /// </summary>
    public class KategorieEntry : IComparable
    {
        public Kategorie Kategorie { get; set; }

        public KategorieEntry(Kategorie Kategorie)
        {
            this.Kategorie = Kategorie;
        }

        public override string ToString()
        {
            // A value without a case here falls back to its enum name, so it still shows and
            // sorts, only untranslated.
            switch (Kategorie)
            {
                case Kategorie.Alle: return Properties.Resources.Kategorie_Alle;
                case Kategorie.IO_Module: return Properties.Resources.Kategorie_IO_Module;
                case Kategorie.PCD_Steuergeräte: return Properties.Resources.Kategorie_PCD_Steuergeräte;
                case Kategorie.Serversystem: return Properties.Resources.Kategorie_Serversystem;
                case Kategorie.Applikation: return Properties.Resources.Kategorie_Applikation;
                case Kategorie.Kundenmeldung: return Properties.Resources.Kategorie_Kundenmeldung;
                default: return Kategorie.ToString();
            }
        }

        public int CompareTo(object obj)
        {
            return String.Compare(ToString(), obj.ToString(), StringComparison.CurrentCulture);
        }
    }
}
