using System;

namespace DiagrammController
{
    /// <summary>
    /// Eintrag der Monatsauswahl: der Zeitbereich vom Ersten des Monats 0 Uhr bis zum Ersten des
    /// Folgemonats 0 Uhr. Monat 0 ist der leere Platzhalter am Anfang der Liste.
    /// </summary>
    public class MonatEntry
    {
        public int Monat { get; private set; }
        public int Jahr { get; private set; }

        public MonatEntry(int Monat, int Jahr)
        {
            this.Monat = Monat;
            this.Jahr = Jahr;
        }

        public DateTime Von { get { return new DateTime(Jahr, Monat, 1); } }
        public DateTime Bis { get { return Von.AddMonths(1); } }

        public override string ToString()
        {
            return Monat == 0 ? string.Empty : Von.ToString("MMMM yyyy");
        }
    }
}
