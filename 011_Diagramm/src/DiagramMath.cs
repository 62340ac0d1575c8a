using System;
using System.Collections.Generic;

namespace Diagramm
{
    /// <summary>
    /// Rechnungen des Diagramms ohne WPF-Typen: Autoskalierung der Y-Achsen, Ausdünnen der
    /// Kurvenpunkte und Zoom.
    /// </summary>
    internal static class DiagramMath
    {
        private const double GoldenRatio = 1.6180339887;

        /// <summary>
        /// Bereich einer Y-Achse für Werte von DataMin bis DataMax. False (Bereich bleibt) bei Off
        /// und ohne Werte (DataMin > DataMax).
        /// Full: DataMin..DataMax. ZeroBased: wie Full, die Null eingeschlossen. FullSymmetric:
        /// -M..M mit M = größter Betrag. GoldenRatio: die Werte füllen 1/1,618 der Achse, mittig.
        /// Ein Bereich der Breite 0 wird um 1 nach beiden Seiten erweitert.
        /// </summary>
        internal static bool AutoRange(AutorangeMode Mode, double DataMin, double DataMax, out double Min, out double Max)
        {
            Min = DataMin;
            Max = DataMax;
            if (Mode == AutorangeMode.Off || DataMin > DataMax || double.IsNaN(DataMin) || double.IsNaN(DataMax))
                return false;
            switch (Mode)
            {
                case AutorangeMode.ZeroBased:
                    Min = Math.Min(0, DataMin);
                    Max = Math.Max(0, DataMax);
                    break;
                case AutorangeMode.FullSymmetric:
                    Max = Math.Max(Math.Abs(DataMin), Math.Abs(DataMax));
                    Min = -Max;
                    break;
                case AutorangeMode.GoldenRatio:
                    double Rand = (DataMax - DataMin) * (GoldenRatio - 1) / 2;
                    Min = DataMin - Rand;
                    Max = DataMax + Rand;
                    break;
            }
            if (Max - Min <= 0)
            {
                Min -= 1;
                Max += 1;
            }
            return true;
        }

        /// <summary>
        /// Dünnt Points (nach Zeit sortiert) auf höchstens MaxPoints aus: die Punkte werden in
        /// MaxPoints/2 gleich große Gruppen geteilt, von jeder bleiben der kleinste und der größte
        /// Wert in ihrer Zeitfolge, so dass Spitzen sichtbar bleiben.
        /// </summary>
        internal static List<CurvePoint> Reduce(List<CurvePoint> Points, int MaxPoints)
        {
            if (MaxPoints < 2 || Points.Count <= MaxPoints)
                return Points;
            int Gruppen = MaxPoints / 2;
            List<CurvePoint> Result = new List<CurvePoint>(Gruppen * 2);
            for (int g = 0; g < Gruppen; g++)
            {
                int Start = (int)((long)Points.Count * g / Gruppen);
                int Ende = (int)((long)Points.Count * (g + 1) / Gruppen);
                CurvePoint PMin = Points[Start], PMax = Points[Start];
                for (int i = Start + 1; i < Ende; i++)
                {
                    if (Points[i].UY < PMin.UY) PMin = Points[i];
                    if (Points[i].UY > PMax.UY) PMax = Points[i];
                }
                if (PMin == PMax)
                    Result.Add(PMin);
                else if (PMin.UX <= PMax.UX)
                {
                    Result.Add(PMin);
                    Result.Add(PMax);
                }
                else
                {
                    Result.Add(PMax);
                    Result.Add(PMin);
                }
            }
            return Result;
        }

        /// <summary>
        /// Zoomt von Min..Max auf den Bereich zwischen U1 und U2 (in beliebiger Reihenfolge): der
        /// bisherige Bereich kommt auf den Stapel, zurück kommt der neue. Null (nichts gemerkt),
        /// wenn U1 und U2 gleich sind.
        /// </summary>
        internal static ZoomRange ZoomIn(Stack<ZoomRange> ZoomRangeStack, double Min, double Max, double U1, double U2)
        {
            if (U1 == U2)
                return null;
            ZoomRangeStack.Push(new ZoomRange(Min, Max));
            return new ZoomRange(Math.Min(U1, U2), Math.Max(U1, U2));
        }

        /// <summary>
        /// Der zuletzt gemerkte Bereich, vom Stapel genommen; null, wenn der Stapel leer ist.
        /// </summary>
        internal static ZoomRange ZoomOut(Stack<ZoomRange> ZoomRangeStack)
        {
            return ZoomRangeStack.Count > 0 ? ZoomRangeStack.Pop() : null;
        }
    }
}
