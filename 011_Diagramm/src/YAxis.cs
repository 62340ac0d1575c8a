using System;
using System.Linq;
using System.Windows.Media;
using System.Windows;

namespace Diagramm
{ 
    public delegate void YAxisTypeChangedEventHandler(YAxis YAx);
    public delegate double CosidToAnzeigeHandler(double cos);
    public delegate void AktYAxisChangedEventHandler(YAxis YAx);
    /// <summary>
    /// Time and Percent are axis types DiagrammController tells apart; they are drawn like Curve.
    /// </summary>
    public enum YAxisType { Curve, CosPhi, State, Time, Percent }
    public enum YAxisPos { Left, Right }
    /// <summary>
    /// How Diagram.Redraw fits the axis to the points of its curves in the visible time range
    /// (DiagramMath.AutoRange); Off keeps Min and Max as set.
    /// </summary>
    public enum AutorangeMode { Off, Full, GoldenRatio, ZeroBased, FullSymmetric }

    /// <summary>
    /// Vertical axis. Several can share one diagram; their order in D.YAxisList decides how far
    /// each sits from the plot.
    /// </summary>
    public class YAxis : Axis
    {

        private double distance = 50;
        public double Distance { get { return distance; } set { distance = value; Changed("Distance"); } }

        string formatStr; 
        public string FormatStr { get { return formatStr; } set { formatStr = value; Changed("FormatStr"); } }

        string unit; 
        public string Unit { get { return unit; } set { unit = value; Changed("Unit"); } }

        double xPosYAxis;
        public double XPosYAxis { get { return xPosYAxis; } }

        YAxisPos axisPos;
        public YAxisPos AxisPos { get { return axisPos; } set { axisPos = value; Changed("AxisPos"); } }

        YAxisType axisType;
        public YAxisType AxisType
        {
            get { return axisType; }
            set
            {
                axisType = value;
                if (OnYAxisTypeChanged != null) OnYAxisTypeChanged(this);
                Changed("AxisType");
            }
        }

        AutorangeMode autoSize = AutorangeMode.Full;
        public AutorangeMode AutoSize { get { return autoSize; } set { autoSize = value; Changed("AutoSize"); } }

        /// <summary>
        /// Both setters raise OnYRangeChanged before PropertyChanged. Handlers see the range with
        /// only one end changed, so set both ends through SetYRange.
        /// </summary>
        public double Min { get { return min; } set { min = value; if (OnYRangeChanged != null) OnYRangeChanged(D, Min, Max); Changed("Min"); }}

        public double Max { get { return max; } set { max = value; if (OnYRangeChanged != null) OnYRangeChanged(D, Min, Max); Changed("Max"); } }

        private bool autoSetMajorTickCount;
        public bool AutoSetMajorTickCount { get { return autoSetMajorTickCount; } set { autoSetMajorTickCount = value; Changed("AutoSetMajorTickCount"); } }

        public event YTickTextDrawingEventhandler OnTickTextDraw;
        public event YAxisTypeChangedEventHandler OnYAxisTypeChanged;
        public event RangeChangedEventHandler OnYRangeChanged;
        
        Pen NullPen;
        
        
        
        public YAxis(Diagram D, YAxisType AxisType)
            : base(D)
        {
            this.majorTickCount = 20;
            AutoSetMajorTickCount = true;

            formatStr = "G9";
            unit = ""; //z.B: mA, V, VA, C°, rpm...
            this.axisType = AxisType;         
        }

        /// <summary>
        /// Sets both ends before any event fires, so handlers never see a half-updated range.
        /// </summary>
        public void SetYRange(double Min, double Max)
        {
            this.min = Min;
            this.max = Max;
            if (OnYRangeChanged != null) OnYRangeChanged(D, Min, Max);

            //Raise event
            Changed("Min");        
            Changed("Max");
        }

        /// <summary>
        /// Konvertiert Benutzerkordinate zum Bildschirmkordinate
        /// </summary>
        /// <param name="uy">Kordinate  in Benutzer Einheit</param>
        /// <returns></returns>
        public double UserCordToScreen(double uy) //Benutzer-Koordinate in Bildschirmkoordinate (y-Achse)
        {
            // Screen y grows downwards, so min maps to the plot bottom. Example: min 0, max 10,
            // top 20, height 200: uy 5 gives 20 + 200 - 100 = 120. Equal min and max divide by
            // zero.
            return D.DiagramTop + D.DiagramHeight - (uy - min) / (max - min) * D.DiagramHeight;
        }

        /// <summary>
        /// Bildschirmkordinate zu Benutzerkordinate
        /// </summary>
        /// <param name="y">Kordinate in Pixel</param>
        /// <returns></returns>
        public double ScreenToUserCord(double y)
        {
            //y=startwert+m(y-y1)
            return Min - (y - D.DiagramTop - D.DiagramHeight) * (max - min) / D.DiagramHeight;
        }

        /// <summary>
        /// Axes listed before this one push it outward by their Distance on their own side.
        /// Example: two left axes of Distance 50: the first sits on the plot edge, the second 50 px
        /// further left.
        /// </summary>
        private double GetXPos(YAxis YAx) //in Pixel
        {
            double l, r; //Die Pixelkoordinaten die Diagramm links und rechts des Plotbereichs zur Beschriftung der Y-Achsen reserviert.
            l = D.XAxis.UserCordToScreen(D.XAxis.Min);
            r = D.XAxis.UserCordToScreen(D.XAxis.Max);

            foreach (YAxis YA in D.YAxisList)
            {
                // Only the axes before this one count, not its own Distance.
                if (YA == YAx) break;
                if (YA.axisPos == YAxisPos.Left) l -= YA.distance;
                else if (YA.axisPos == YAxisPos.Right) r += YA.distance;
            }

            if (axisPos == YAxisPos.Left) return l;
            else return r; //axisPos==YAxisPos.Right
        }

        /// <summary>
        /// Stellt den Rand um den Plottbereich des Diagrammes ein um zusätzliche YAchsen unterzubringen
        /// </summary>
        private void SetMargins()
        {
            double l = 0;
            double r = 0;
 
            foreach (YAxis YA in D.YAxisList)
            {
                if (YA.axisPos == YAxisPos.Left) l += YA.Distance;
                else r += YA.Distance;
            }

            if (l > 30) D.DiagramLeft = l;
            else D.DiagramLeft = 30; //Minimaler Rand

            if (r > 30) D.DiagramRight = r;
            else D.DiagramRight = 30;
        }


        /// <summary>
        /// setzt den anzuzeigenden Text für die Benutzerkordinate
        /// </summary>
        /// <param name="dc">Drawingcontext</param>
        /// <param name="uY">Kordinate in Benutzer Einheit</param>
        /// <returns></returns>
        private bool DrawTickText(DrawingContext dc, double uY)
        {
            // Snaps rounding residue to zero, so the zero tick is labelled "0" and not with a tiny
            // exponent.
            if (Math.Abs(uY) < 1E-12) uY = 0;
            string[] text; //Text des Tikmarks. Im normalfall steht nur einn Text im Arrayindex Null zur Verfügung. Das zweite Element ist optional.

            if (axisType != YAxisType.CosPhi) text = new string[2] { uY.ToString(formatStr), "" };
            else //Wenn die Y-Achse die Verschiebungszahl anzeigen soll
            {
                string str;
                if (uY < 0) str = " cap";
                else str = " ind";
                
                double help = Math.Abs(get_AnzeigeWertAusCos(uY));
                if (help < 0.001) text = new string[2] { "0" + str, "" };
                else text = new string[2] { help.ToString(formatStr) + str, ""};
            }

            //Raise Event
            if (OnTickTextDraw != null) OnTickTextDraw(this, uY, ref text);

            //setzt den Offset des Textes vor der Hauptmarkierung
            double off1;
            double off2;
            // A single line is centred on the tick. With two lines the first moves up a full text
            // height.
            if (text[1] == "")
            {
                off1 = -AxisTextSize / 2;
                off2 = 0;
            }
            else
            {
                off1 = -AxisTextSize;
                off2 = 0;
            }

            if (axisPos == YAxisPos.Left)
            {
                D.DrawText(dc,           this, text[0], D.XAxis.ScreenToUserCord(xPosYAxis - majorTickLength), uY, -2, off1,  AxisTextSize, color, TextAlignment.Right);
                if(text[1] != "") D.DrawText(dc, this, text[1], D.XAxis.ScreenToUserCord(xPosYAxis - majorTickLength), uY, -2, off2, AxisTextSize, color, TextAlignment.Right);
            }
            else //(axisPos == YAxisPos.Right)
            {
                D.DrawText(dc,           this, text[0], D.XAxis.ScreenToUserCord(xPosYAxis + majorTickLength), uY, 2, off1, AxisTextSize, color, TextAlignment.Left);
                if (text[1] != "") D.DrawText(dc, this, text[1], D.XAxis.ScreenToUserCord(xPosYAxis + majorTickLength), uY, 2, off2, AxisTextSize, color, TextAlignment.Left);
            }

            // False when both lines are empty, and DrawTick then leaves out the tick mark.
            return text[0] != "" || text[1] != "";
        }

        /// <summary>
        /// Zeichnet die Hilfslinien (bzw. für die Z=0 Linie) über den Plottbereich
        /// </summary>
        /// <param name="dc">Drawingcontext</param>
        /// <param name="YPos">Benutzerkordinate</param>
        /// <param name="MajorTick">Handelt es sich um eine major oder minor tick?</param>
        private void DrawTickLines(DrawingContext dc, double YPos, bool MajorTick)
        {
            DrawTick(dc, YPos, MajorTick);
            // Only the active axis draws grid lines, and only on major ticks. The zero value gets
            // the dash-dot NullPen.
            if (D.AktYAxis == this)
            {
                Pen pen;
                if (Math.Abs(YPos) < 1E-12) pen = NullPen; //Line at X=0
                else pen = DashPen;

                if (MajorTick) D.DrawLine(dc, D.XAxis.Min, YPos, D.XAxis.Max, YPos, pen, false);
            }            
        }

        /// <summary>
        /// Uses a floating remainder with a tolerance. A remainder just under TickInterv also
        /// counts as a multiple.
        /// </summary>
        private bool isMajorTick(double TickPos, double TickInterv)
        {
            double ungenau = 0.00000001;

            double temp = Math.Abs(TickPos % TickInterv);
            return temp < ungenau || Math.Abs(temp - TickInterv) < ungenau;
        }

        /// <summary>
        /// Returns the signed distance of the value from 1 (positive input) or from -1 (zero or
        /// negative input).
        /// </summary>
        internal double get_AnzeigeWertAusCos(double cos)
        {
            double ret;
            if (cos > 0)
            {
                ret = 1d - cos;
            }
            else
            {
                ret = -1d - cos;
            }
            return ret;
        }


        /// <summary>
        /// Zeichnet die einzelnen Tickmarken samt Text auf die Y-Achse des entsprechenen Plots oder in den PlotBereich (falls Linie bei Z=0)
        /// </summary>
        /// <param name="dc">Drawingcontext</param>
        internal void Draw(DrawingContext dc)
        {
            // The pens are rebuilt on each draw from the current color. This must come before tick
            // drawing, because DrawTickLines uses them.
            SolidColorBrush br = new SolidColorBrush(color);
            SolidColorBrush dashbr = new SolidColorBrush(color);
            dashbr.Opacity = 0.5;
            DashPen = new Pen(dashbr, 0.5);
            DashPen.DashStyle = new DashStyle(new double[] { 2, 8 }, 0);
            SolidColorBrush NullPenBr = new SolidColorBrush(color);
            NullPenBr.Opacity = 1;
            NullPen = new Pen(NullPenBr, 1);            
            NullPen.DashStyle = new DashStyle(new double[] { 8, 6, 1, 6 }, 0);


            // The margins are set before the position is worked out, since the position is
            // measured from the plot edges.
            SetMargins(); 

            xPosYAxis = GetXPos(this);

            Pen pen = new Pen(br, axisThickness);
            dc.DrawLine(pen, new Point(xPosYAxis, UserCordToScreen(min)), new Point(xPosYAxis, UserCordToScreen(max))); //Die Y-Achsen

            //Setzt den Abstand der Ticks in der Benutzereinheit
            switch (AxisType)
            {
                case YAxisType.Curve: TickInterv = GetInterv(min, max, majorTickCount); break;
                case YAxisType.Time:
                case YAxisType.Percent: TickInterv = GetInterv(min, max, majorTickCount); break;
                case YAxisType.CosPhi: TickInterv = GetInterv(min, max, majorTickCount); break;
                // State axes get one tick per whole number.
                case YAxisType.State: TickInterv = 1; break;
            }

            double d = 0;

            // Floor puts the start at or below min, so every tick from min to max is drawn once.
            // The d >= min check skips the steps below min.
            d = Math.Floor(min / TickInterv) * TickInterv;
            uint count = 0;
            while (d <= max)
            {
                if (d >= min)
                    DrawTickLines(dc, d, isMajorTick(d, TickInterv));
                // Ticks come every half interval, and isMajorTick sorts out which of them fall on
                // full intervals.
                d += (TickInterv/2); //Das vielfache 0.5, 1 oder 2 muss angeglichen werden falls TickInterv nicht durch 5 teilbar ist.
            }
            

            DrawUnit(dc);
        }

        /// <summary>
        //Zeichnet eine Tickmarkierung und falls MajorTick true ist den zugehörigen Text
        /// </summary>
        /// <param name="dc">Drawingcontext</param>
        /// <param name="uY">Benutzerkordinate Y in YAxis</param>
        /// <param name="MajorTick">Handelt es sich um eine Hauptmarkierung?</param>
        private void DrawTick(DrawingContext dc, double uY, bool MajorTick)
        {
            double tickLen;
            if (MajorTick) tickLen = majorTickLength;
            else tickLen = minorTickLength;

            // On a State axis a minor tick draws nothing. A major tick draws only when it has
            // label text.
            bool textExist = axisType != YAxisType.State;
            if (MajorTick) //Hauptmarkierung
                { textExist = DrawTickText(dc, uY); }

            if (textExist)
            {
                double uX;

                if (axisPos==YAxisPos.Left) uX =  D.XAxis.ScreenToUserCord(xPosYAxis - tickLen);
                else uX = D.XAxis.ScreenToUserCord(xPosYAxis + tickLen);              

                SolidColorBrush br = new SolidColorBrush(color);
                Pen pen;
                if(MajorTick) pen = new Pen(br, majorTickThickness);
                else pen = new Pen(br, minorTickThickness);
                D.DrawLine(dc, this, uX, uY, D.XAxis.ScreenToUserCord(xPosYAxis), uY, pen, false);
            }
        }


        /// <summary>
        /// Zeichnet die Einheit (z.B. °C, A oder V) in das Diagramm
        /// </summary>
        /// <param name="dc">Drawing context</param>
        private void DrawUnit(DrawingContext dc)
        {
            Typeface fc = new Typeface("Arial");
            SolidColorBrush br = new SolidColorBrush(color);
            br.Opacity = 0.6;
            FormattedText ft = new FormattedText(Unit, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, fc, 15, br);
            if (axisPos == YAxisPos.Left)
            {
                ft.TextAlignment = TextAlignment.Right;
                // The unit sits above the top end of the axis, pushed outward past the tick marks.
                D.DrawText(dc, ft, this, D.XAxis.ScreenToUserCord(xPosYAxis), max, -majorTickLength-2, -ft.Height-5);
            }
            else //(axisPos == YAxisPos.Right)
            {
                ft.TextAlignment = TextAlignment.Left;
                D.DrawText(dc, ft, this, D.XAxis.ScreenToUserCord(xPosYAxis), max, majorTickLength+2, -ft.Height - 5);
            }
        }
    }
}
