using System;
using SWTOOLS;

namespace Diagramm
{
    /// <summary>
    /// Ein Punkt einer Kurve: Zeitpunkt XDate (UX ist derselbe Zeitpunkt als SWTOOLS Time1980µs,
    /// die Einheit der X-Achse) und Wert UY. Ungültige Punkte (Valid false) werden nicht mit ihren
    /// Nachbarn verbunden. Tag trägt, was der Aufrufer zum Punkt merkt (z.B. den Status).
    /// </summary>
    public class CurvePoint
    {
        public DateTime XDate;
        public double UX;
        public double UY;
        public bool Valid;
        public object Tag;

        public CurvePoint(DateTime XDate, double UY, bool Valid)
            : this(XDate, UY, Valid, null)
        {
        }

        public CurvePoint(DateTime XDate, double UY, bool Valid, object Tag)
        {
            this.XDate = XDate;
            this.UX = swtools.TimeToTime1980µs(XDate);
            this.UY = UY;
            this.Valid = Valid;
            this.Tag = Tag;
        }
    }
}
