using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Diagramm
{
    /// <summary>
    /// Linienform einer Kurve. Stair ist eine Zustandskurve (aus/ein, Wert unter/ab 0,5) auf der
    /// Spur StateCurveOffset einer State-Achse.
    /// </summary>
    public enum CurveStyle { PointToPoint, StairAfterPoint, StairBeforePoint, Stair }

    /// <summary>Form der Punktmarken (bei PointsVisible).</summary>
    public enum PointType { Off, Circle }

    /// <summary>
    /// Eine Kurve aus Zeit/Wert-Punkten, gezeichnet an der X-Achse und ihrer Y-Achse.
    /// </summary>
    public class Curve
    {
        public Diagram D;
        public string Name { get; set; }
        public YAxis YAxis { get; set; }
        public double Width { get; set; }
        public Color Color { get; set; }
        public CurveStyle Style { get; set; }
        public PointType PointType { get; set; }
        public bool PointsVisible { get; set; }
        public object Tag { get; set; }
        /// <summary>Spur einer Zustandskurve (Style Stair) auf ihrer State-Achse.</summary>
        public double StateCurveOffset { get; set; }
        /// <summary>Die Kurve wird um den Wert ihres ersten sichtbaren Punkts verschoben, beginnt also bei 0.</summary>
        public bool BeginsAtZero { get; set; }

        /// <summary>Die Punkte, nach UX (Zeit) sortiert; ein Punkt zur selben Zeit ersetzt den alten.</summary>
        public SortedList<double, CurvePoint> Points { get; private set; }

        // Zeitbereich, für den OnNewCurveDataRequired_DateTime schon Punkte geliefert hat.
        internal bool Loaded;
        internal double LoadedMin, LoadedMax;
        internal CheckBox LegendCheckBox;

        private bool visible = true;
        /// <summary>Sichtbar im Diagramm; folgt dem Haken der Kurve in der Legende.</summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                if (LegendCheckBox != null && LegendCheckBox.IsChecked != value) LegendCheckBox.IsChecked = value;
                D.Redraw();
            }
        }

        public Curve(Diagram D, YAxis YAxis, double Width, Color Color, CurveStyle Style, string Name)
        {
            this.D = D;
            this.YAxis = YAxis;
            this.Width = Width;
            this.Color = Color;
            this.Style = Style;
            this.Name = Name;
            PointType = PointType.Circle;
            Points = new SortedList<double, CurvePoint>();
        }

        public void AddPoint(CurvePoint CP)
        {
            Points[CP.UX] = CP;
        }

        /// <summary>
        /// Die Punkte im Bereich Min..Max der X-Achse, dazu je ein Nachbar davor und danach, damit
        /// die Linie bis an den Rand reicht.
        /// </summary>
        internal List<CurvePoint> GetPointsInRange(double Min, double Max)
        {
            IList<double> Keys = Points.Keys;
            int Erster = FirstIndexAtOrAfter(Keys, Min);
            if (Erster > 0) Erster--;
            List<CurvePoint> Result = new List<CurvePoint>();
            for (int i = Erster; i < Keys.Count; i++)
            {
                Result.Add(Points.Values[i]);
                if (Keys[i] > Max) break;
            }
            return Result;
        }

        private static int FirstIndexAtOrAfter(IList<double> Keys, double X)
        {
            int lo = 0, hi = Keys.Count;
            while (lo < hi)
            {
                int m = (lo + hi) / 2;
                if (Keys[m] < X) lo = m + 1;
                else hi = m;
            }
            return lo;
        }

        /// <summary>Y-Wert, an dem ein Punkt gezeichnet wird (Spur bei Stair, Verschiebung bei BeginsAtZero).</summary>
        private double GetDrawY(CurvePoint P, double Offset)
        {
            if (Style == CurveStyle.Stair)
                return StateCurveOffset + (P.UY < 0.5 ? -0.3 : 0.3);
            return P.UY - Offset;
        }

        internal void Draw(DrawingContext dc)
        {
            XAxis XA = D.XAxis;
            List<CurvePoint> Pts = DiagramMath.Reduce(GetPointsInRange(XA.Min, XA.Max), D.MaxCurvePoints);
            if (Pts.Count == 0) return;

            double Offset = 0;
            if (BeginsAtZero)
            {
                foreach (CurvePoint P in Pts)
                    if (P.UX >= XA.Min) { Offset = P.UY; break; }
            }

            Pen pen = new Pen(new SolidColorBrush(Color), Width);
            StreamGeometry geo = new StreamGeometry();
            using (StreamGeometryContext ctx = geo.Open())
            {
                CurvePoint Vorher = null;
                Point pVorher = new Point();
                foreach (CurvePoint P in Pts)
                {
                    Point p = new Point(XA.UserCordToScreen(P.UX), YAxis.UserCordToScreen(GetDrawY(P, Offset)));
                    // Ein Stück wird nur zwischen zwei gültigen Punkten gezogen.
                    if (Vorher != null && Vorher.Valid && P.Valid)
                    {
                        ctx.BeginFigure(pVorher, false, false);
                        switch (Style)
                        {
                            case CurveStyle.PointToPoint:
                                ctx.LineTo(p, true, false);
                                break;
                            case CurveStyle.StairBeforePoint:
                                ctx.LineTo(new Point(pVorher.X, p.Y), true, false);
                                ctx.LineTo(p, true, false);
                                break;
                            default:     // StairAfterPoint, Stair: der Wert gilt bis zum nächsten Punkt
                                ctx.LineTo(new Point(p.X, pVorher.Y), true, false);
                                ctx.LineTo(p, true, false);
                                break;
                        }
                    }
                    Vorher = P;
                    pVorher = p;
                }
            }
            geo.Freeze();
            dc.DrawGeometry(null, pen, geo);

            if (PointsVisible && PointType != PointType.Off)
            {
                Brush Fill = new SolidColorBrush(Color);
                double r = Width + 1.5;
                foreach (CurvePoint P in Pts)
                {
                    Point p = new Point(XA.UserCordToScreen(P.UX), YAxis.UserCordToScreen(GetDrawY(P, Offset)));
                    // Ungültige Punkte sind hohl.
                    dc.DrawEllipse(P.Valid ? Fill : null, pen, p, r, r);
                }
            }
        }

        /// <summary>Der letzte Punkt bei oder vor UX (sonst der erste danach); null ohne Punkte.</summary>
        internal CurvePoint GetPointAt(double UX)
        {
            if (Points.Count == 0) return null;
            int i = FirstIndexAtOrAfter(Points.Keys, UX);
            if (i < Points.Count && Points.Keys[i] == UX) return Points.Values[i];
            return i > 0 ? Points.Values[i - 1] : Points.Values[0];
        }
    }
}
