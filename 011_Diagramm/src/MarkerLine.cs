/*
 * Draws a dashed vertical line at a point in time across the plot height of its Diagram, with an
 * optional label at the top. Diagram.OnRender calls Draw inside the plot clip for every registered
 * line.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Diagramm
{
    /// <summary>
    /// Senkrechte Markierung zum Zeitpunkt Time über die Höhe des Diagramms, mit Text oben.
    /// </summary>
    public class MarkerLine
    {
        public Diagram D;
        public DateTime Time { get; set; }
        public string Text { get; set; }
        public Color Color { get; set; }

        public MarkerLine(Diagram D, DateTime Time, string Text)
        {
            this.D = D;
            this.Time = Time;
            this.Text = Text;
            // Red unless Color is changed after construction.
            Color = Colors.Red;
        }

        internal void Draw(DrawingContext dc)
        {
            // The time goes to X axis units and then to pixels; nothing is drawn while it lies
            // outside the visible range.
            double ux = D.XAxis.FromTime(Time);
            if (ux < D.XAxis.Min || ux > D.XAxis.Max) return;
            Pen pen = new Pen(new SolidColorBrush(Color), 1.5);
            pen.DashStyle = DashStyles.Dash;
            double x = D.XAxis.UserCordToScreen(ux);
            dc.DrawLine(pen, new Point(x, D.DiagramTop), new Point(x, D.DiagramTop + D.DiagramHeight));
            if (!string.IsNullOrEmpty(Text))
            {
                FormattedText ft = new FormattedText(Text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 10, new SolidColorBrush(Color));
                dc.DrawText(ft, new Point(x + 3, D.DiagramTop + 2));
            }
        }
    }
}
