/*
 * Draws a time-based line chart on a WPF Canvas. The constructor wires the X axis so that any
 * range change redraws, and a time-range change first asks OnNewCurveDataRequired_DateTime for
 * points the curves lack. Redraw autoscales the Y axes from the visible points and then
 * invalidates. OnRender paints the header, the Y axes, the X axis, the clipped curves and marker
 * lines, the cursor and the drag rectangle, and finally hands the context to OnRedraw. The mouse
 * handlers share dragStart and dragEnd: a left drag zooms through the per-axis zoom stacks, a
 * short click places the cursor, and a right click removes the cursor or steps the zoom back.
 * AutoDate runs a timer that slides the time window up to now.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Diagramm
{
    /// <summary>
    /// Liniendiagramm: Kurven aus Zeit/Wert-Punkten über einer X-Achse (Zeit) und beliebig vielen
    /// Y-Achsen links und rechts, mit Überschrift, Legende, Markierungslinien und Cursor.
    /// Maus: links ziehen zoomt auf den Bereich (X, und die Y-Achsen ohne Autoskalierung), links
    /// klicken setzt die Cursorlinie, rechts klicken nimmt den Cursor weg bzw. den letzten Zoom
    /// zurück.
    /// </summary>
    public class Diagram : Canvas
    {
        /// <summary>
        /// AffectsRender means that setting MaxCurvePoints re-renders the chart without an explicit
        /// InvalidateVisual; the default is 5000.
        /// </summary>
        public static readonly DependencyProperty MaxCurvePointsProperty = DependencyProperty.Register("MaxCurvePoints", typeof(int), typeof(Diagram),
            new FrameworkPropertyMetadata(5000, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// GetNextCurveColor cycles through these 20 colours in order and wraps around after the
        /// last.
        /// </summary>
        private static readonly Color[] CurveColors =
        {
            Colors.Blue, Colors.Red, Colors.Green, Colors.DarkOrange, Colors.Purple, Colors.Brown, Colors.DeepPink,
            Colors.Teal, Colors.Olive, Colors.Navy, Colors.Maroon, Colors.DarkCyan, Colors.Magenta, Colors.Goldenrod,
            Colors.SlateBlue, Colors.Crimson, Colors.SeaGreen, Colors.Chocolate, Colors.DodgerBlue, Colors.DarkViolet
        };

        // Platz unter dem Plotbereich für die Beschriftung der X-Achse (zwei Zeilen).
        private const double XAxisTextHeight = 35;
        // Abstand der Schritte der automatischen Aktualisierung (AutoDate).
        private static readonly TimeSpan AutoUpdateInterval = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Marker lines are drawn in the order they were added, inside the plot clip.
        /// </summary>
        private readonly List<MarkerLine> MarkerLines = new List<MarkerLine>();
        /// <summary>
        /// Fallback axis with a fixed range of 0 to 1. AktYAxis returns it while YAxisList is
        /// empty, so the X axis check and the DrawLine/DrawText overloads always have an axis.
        /// </summary>
        private readonly YAxis NoYAxis;
        private readonly DispatcherTimer AutoUpdateTimer;
        /// <summary>
        /// The stored choice can point to an axis that is no longer in YAxisList; the AktYAxis
        /// getter checks for that.
        /// </summary>
        private YAxis aktYAxis;
        /// <summary>
        /// Can be any int, including a negative one, because ResetCurveColors accepts any start
        /// value.
        /// </summary>
        private int nextCurveColor;
        private string header = string.Empty;
        private double headerTextSize = 14;
        private bool cursorModeActive;
        /// <summary>
        /// Cursor position in X axis units, not pixels, so the cursor moves with the data when the
        /// range changes.
        /// </summary>
        private double cursorUX;
        private bool autoDate;
        /// <summary>
        /// Non-null only between a left press inside the plot and the release; while it is set,
        /// OnRender draws the drag rectangle.
        /// </summary>
        private Point? dragStart;
        private Point dragEnd;

        public XAxis XAxis { get; private set; }
        public List<YAxis> YAxisList { get; private set; }
        public List<Curve> Curves { get; private set; }
        public Legende Legende { get; private set; }

        public double DiagramLeft { get; set; }
        public double DiagramRight { get; set; }
        /// <summary>
        /// 25 px, plus room for the header when there is one: at the default size 14 that is 25 +
        /// 22.4 = 47.4.
        /// </summary>
        public double DiagramTop { get { return 25 + (header.Length > 0 ? headerTextSize * 1.6 : 0); } }
        /// <summary>
        /// Both sizes are clamped to at least 1, so coordinate conversion never gets a zero or
        /// negative extent; the height also leaves room for the X axis text and for the legend at
        /// its last laid-out height.
        /// </summary>
        public double DiagramWidth { get { return Math.Max(1, ActualWidth - DiagramLeft - DiagramRight); } }
        public double DiagramHeight { get { return Math.Max(1, ActualHeight - DiagramTop - XAxisTextHeight - Legende.ActualHeight); } }

        public event NewCurveDataRequiredEventHandler_DateTime OnNewCurveDataRequired_DateTime;
        public event RedrawEventHandler OnRedraw;
        public event ShowCursorValueEventHandler OnShowCursorValue;
        public event CursorLineMovedEventHandler OnCursorLineMoved;
        public event CursorLineRemovedEventHandler OnCursorLineRemoved;
        public event AutoUpdateStartedEventHandler OnAutoUpdateStarted;

        public Diagram()
        {
            Background = Brushes.White;
            ClipToBounds = true;
            DiagramLeft = 30;
            DiagramRight = 30;
            YAxisList = new List<YAxis>();
            Curves = new List<Curve>();
            NoYAxis = new YAxis(this, YAxisType.Curve);
            NoYAxis.SetYRange(0, 1);
            XAxis = new XAxis(this, XAxisType.DateTime);
            // The initial visible range is today from midnight to the next midnight.
            XAxis.SetXRangeTime(DateTime.Today, DateTime.Today.AddDays(1));
            XAxis.OnXRangeChanged += (D, Min, Max) => Redraw();
            // Data is requested before Redraw, so AutoSizeYAxes scales to the newly loaded points.
            XAxis.OnTimeRangeChanged += (Sender, Tmin, Tmax) => { RequestCurveData(); Redraw(); };
            Legende = new Legende();
            Children.Add(Legende);
            // The timer is created stopped; only the AutoDate setter starts and stops it.
            AutoUpdateTimer = new DispatcherTimer();
            AutoUpdateTimer.Interval = AutoUpdateInterval;
            AutoUpdateTimer.Tick += (s, e) => AutoUpdate();
        }

        /// <summary>
        /// Die Achse, an der Gitterlinien und X-Achse stehen. Ohne gesetzte (oder nicht mehr
        /// vorhandene) Achse ist es die erste der Liste.
        /// </summary>
        public YAxis AktYAxis
        {
            get
            {
                // An axis that was removed from the list is ignored, and the getter falls back to
                // the first axis or to NoYAxis.
                if (aktYAxis != null && YAxisList.Contains(aktYAxis)) return aktYAxis;
                return YAxisList.Count > 0 ? YAxisList[0] : NoYAxis;
            }
            set { aktYAxis = value; InvalidateVisual(); }
        }

        public string Header { get { return header; } set { header = value ?? string.Empty; InvalidateVisual(); } }
        public double HeaderTextSize { get { return headerTextSize; } set { headerTextSize = value; InvalidateVisual(); } }

        /// <summary>Höchstzahl der Punkte, die eine Kurve im sichtbaren Bereich zeichnet (DiagramMath.Reduce).</summary>
        public int MaxCurvePoints { get { return (int)GetValue(MaxCurvePointsProperty); } set { SetValue(MaxCurvePointsProperty, value); } }

        /// <summary>Cursorlinie an; beim Ausschalten verschwindet sie und OnCursorLineRemoved kommt.</summary>
        public bool CursorModeActive
        {
            get { return cursorModeActive; }
            set
            {
                // Raised only on the change from on to off, and before the flag is cleared, so the
                // handler still sees the cursor as active.
                if (cursorModeActive && !value && OnCursorLineRemoved != null) OnCursorLineRemoved(this);
                cursorModeActive = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Automatische Aktualisierung: der Zeitbereich wird alle 10 s (und gleich beim
        /// Einschalten) mit gleicher Breite bis jetzt geschoben, außer OnAutoUpdateStarted meldet,
        /// dass noch eine Aktualisierung läuft.
        /// </summary>
        public bool AutoDate
        {
            get { return autoDate; }
            set
            {
                autoDate = value;
                if (value)
                {
                    // One step runs immediately, so switching AutoDate on moves the window at once
                    // instead of after the first 10 s tick.
                    AutoUpdate();
                    AutoUpdateTimer.Start();
                }
                else AutoUpdateTimer.Stop();
            }
        }

        private void AutoUpdate()
        {
            // A handler that returns true skips this step; with no handler the window always
            // moves.
            if (OnAutoUpdateStarted != null && OnAutoUpdateStarted()) return;
            // The window width is kept: a range of 08:00–09:00 at 12:30 becomes 11:30–12:30.
            TimeSpan Breite = XAxis.Tmax - XAxis.Tmin;
            DateTime Jetzt = DateTime.Now;
            XAxis.SetXRangeTime(Jetzt - Breite, Jetzt);
        }

        #region Achsen, Kurven, Markierungen
        public YAxis AddYAxis(double Min, double Max, Color Color, YAxisPos Pos, YAxisType Type, string Unit)
        {
            YAxis YA = new YAxis(this, Type);
            YA.Color = Color;
            YA.AxisPos = Pos;
            YA.Unit = Unit;
            YA.SetYRange(Min, Max);
            // The handler only invalidates and doesn't call Redraw, which would run AutoSizeYAxes
            // and its SetYRange calls again.
            YA.OnYRangeChanged += (D, Ymin, Ymax) => InvalidateVisual();
            YAxisList.Add(YA);
            InvalidateVisual();
            return YA;
        }

        public void AddCurve(Curve C)
        {
            // No points are requested here; RequestCurveData runs only from the X axis
            // OnTimeRangeChanged handler.
            Curves.Add(C);
            Legende.Refresh(Curves);
            Redraw();
        }

        public void ClearCurves()
        {
            Curves.Clear();
            Legende.Refresh(Curves);
            Redraw();
        }

        public List<Curve> GetCurvesOfYAxis(YAxis YA)
        {
            // Compares axes by reference and returns a new list on every call.
            return Curves.FindAll(C => C.YAxis == YA);
        }

        /// <summary>Die nächste Kurvenfarbe ist die mit Index Start der Farbliste.</summary>
        public void ResetCurveColors(int Start)
        {
            nextCurveColor = Start;
        }

        public Color GetNextCurveColor()
        {
            // The double modulo also maps negative counters into range: -1 gives ((-1 % 20) + 20)
            // % 20 = 19, the last colour, and 21 gives 1.
            Color C = CurveColors[((nextCurveColor % CurveColors.Length) + CurveColors.Length) % CurveColors.Length];
            nextCurveColor++;
            return C;
        }

        public void AddMarkerLine(MarkerLine M)
        {
            MarkerLines.Add(M);
            InvalidateVisual();
        }

        public void RemoveMarkerLine(MarkerLine M)
        {
            // Remove returns false for a line that isn't registered, and no repaint follows in
            // that case.
            if (M != null && MarkerLines.Remove(M)) InvalidateVisual();
        }
        #endregion

        #region Neu zeichnen, Daten
        /// <summary>Zeichnet neu mit den vorhandenen Punkten; die Y-Achsen mit Autoskalierung werden vorher angepasst.</summary>
        public void Redraw()
        {
            // Autoscaling runs before the invalidate, so the next OnRender already uses the new Y
            // ranges.
            AutoSizeYAxes();
            InvalidateVisual();
        }

        /// <summary>Holt die Punkte aller Kurven neu (OnNewCurveDataRequired_DateTime) und zeichnet neu.</summary>
        public void Refresh()
        {
            // With Loaded cleared, the next RequestCurveData treats every curve as uncovered and
            // fetches it again.
            foreach (Curve C in Curves) C.Loaded = false;
            XAxis.Refresh();
            Redraw();
        }

        /// <summary>
        /// Fragt für jede Kurve, deren geladener Bereich den sichtbaren Zeitbereich nicht abdeckt,
        /// die Punkte an. Als geladen gilt danach der angefragte Bereich, erweitert bis zum ersten
        /// und letzten gelieferten Punkt.
        /// </summary>
        private void RequestCurveData()
        {
            if (OnNewCurveDataRequired_DateTime == null) return;
            // Points are requested only for a time axis; otherwise the curves keep whatever points
            // they have.
            if (XAxis.AxisType == XAxisType.Float || XAxis.AxisType == XAxisType.None) return;
            for (int i = 0; i < Curves.Count; i++)
            {
                Curve C = Curves[i];
                // Curves are skipped when their loaded range covers the visible one: loaded
                // 100..500 with visible 200..400 is skipped, but visible 50..400 is reloaded.
                if (C.Loaded && C.LoadedMin <= XAxis.Min && C.LoadedMax >= XAxis.Max) continue;
                // The old points are dropped before the handler runs, and the handler fills them.
                // Because C is passed by ref the handler may replace the curve, so the result is
                // written back into Curves.
                C.Points.Clear();
                OnNewCurveDataRequired_DateTime(ref C, XAxis.Tmin, XAxis.Tmax);
                Curves[i] = C;
                C.Loaded = true;
                // The loaded range is the requested range widened to the data: a request for
                // 200..400 that returns points from 150 to 390 counts as loaded for 150..400.
                C.LoadedMin = XAxis.Min;
                C.LoadedMax = XAxis.Max;
                if (C.Points.Count > 0)
                {
                    C.LoadedMin = Math.Min(C.LoadedMin, C.Points.Keys[0]);
                    C.LoadedMax = Math.Max(C.LoadedMax, C.Points.Keys[C.Points.Count - 1]);
                }
            }
        }

        /// <summary>Passt jede Y-Achse (außer State-Achsen) nach ihrem AutoSize an die sichtbaren Punkte ihrer sichtbaren Kurven an.</summary>
        private void AutoSizeYAxes()
        {
            foreach (YAxis YA in YAxisList)
            {
                // Axes with AutoSize off keep their manual or zoomed range, and State axes are
                // never autoscaled.
                if (YA.AutoSize == AutorangeMode.Off || YA.AxisType == YAxisType.State) continue;
                // If no valid point is found, these sentinels reach AutoRange unchanged.
                double DataMin = double.MaxValue, DataMax = double.MinValue;
                foreach (Curve C in Curves)
                {
                    if (C.YAxis != YA || !C.Visible) continue;
                    double Offset = double.NaN;
                    foreach (CurvePoint P in C.GetPointsInRange(XAxis.Min, XAxis.Max))
                    {
                        // Checked again here, so only valid points within the visible X range
                        // count.
                        if (P.UX < XAxis.Min || P.UX > XAxis.Max || !P.Valid) continue;
                        // With BeginsAtZero, the first counted point becomes the offset: values
                        // 230, 232, 228 give 0, 2, -2, so DataMin is -2 and DataMax is 2.
                        if (double.IsNaN(Offset)) Offset = C.BeginsAtZero ? P.UY : 0;
                        DataMin = Math.Min(DataMin, P.UY - Offset);
                        DataMax = Math.Max(DataMax, P.UY - Offset);
                    }
                }
                double Min, Max;
                // The range is set only when it actually changes, which avoids a redundant
                // OnYRangeChanged invalidation.
                if (DiagramMath.AutoRange(YA.AutoSize, DataMin, DataMax, out Min, out Max) && (Min != YA.Min || Max != YA.Max))
                    YA.SetYRange(Min, Max);
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Die Legende bricht in der Breite des Diagramms um; das Diagramm selbst nimmt, was es bekommt.
            Legende.Measure(new Size(double.IsInfinity(constraint.Width) ? 800 : constraint.Width, double.PositiveInfinity));
            return new Size();
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // The legend sits at the bottom across the full width; DiagramHeight subtracts its
            // height.
            Legende.Arrange(new Rect(0, arrangeSize.Height - Legende.DesiredSize.Height, arrangeSize.Width, Legende.DesiredSize.Height));
            return arrangeSize;
        }

        private Rect PlotRect { get { return new Rect(DiagramLeft, DiagramTop, DiagramWidth, DiagramHeight); } }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            // Nothing is drawn before the first layout has given the chart a size.
            if (ActualWidth <= 0 || ActualHeight <= 0) return;

            if (header.Length > 0)
            {
                FormattedText ft = MakeText(header, headerTextSize, Colors.Black);
                ft.TextAlignment = TextAlignment.Center;
                dc.DrawText(ft, new Point(ActualWidth / 2, 5));
            }
            // With an empty or inverted X range, only the header is drawn.
            if (XAxis.Max <= XAxis.Min) return;

            // Die Y-Achsen zuerst: sie setzen die Ränder links und rechts, die auch die X-Achse braucht.
            foreach (YAxis YA in YAxisList)
                if (YA.Max > YA.Min) YA.Draw(dc);
            // The X axis is drawn only when the current Y axis has a valid range.
            if (AktYAxis.Max > AktYAxis.Min) XAxis.Draw(dc);

            // Curves and marker lines are clipped to the plot area; the cursor and the drag
            // rectangle drawn after Pop are not.
            dc.PushClip(new RectangleGeometry(PlotRect));
            foreach (Curve C in Curves)
                if (C.Visible && C.YAxis != null && C.YAxis.Max > C.YAxis.Min) C.Draw(dc);
            foreach (MarkerLine M in MarkerLines) M.Draw(dc);
            dc.Pop();

            if (cursorModeActive) DrawCursor(dc);
            // A Rect built from two points is normalised, so a drag in any direction draws
            // correctly.
            if (dragStart.HasValue)
                dc.DrawRectangle(new SolidColorBrush(Color.FromArgb(40, 0, 0, 255)), new Pen(Brushes.Blue, 1), new Rect(dragStart.Value, dragEnd));

            // The handler draws last, on top of everything else.
            if (OnRedraw != null) OnRedraw(dc);
        }

        /// <summary>Die Cursorlinie und daneben je sichtbare Kurve Name, Zeit und Wert des Punkts dort.</summary>
        private void DrawCursor(DrawingContext dc)
        {
            // A cursor outside the visible range isn't drawn, but cursor mode stays on.
            if (cursorUX < XAxis.Min || cursorUX > XAxis.Max) return;
            double x = XAxis.UserCordToScreen(cursorUX);
            dc.DrawLine(new Pen(Brushes.Black, 1), new Point(x, DiagramTop), new Point(x, DiagramTop + DiagramHeight));
            // Labels stack downward from the top of the plot, one per visible curve that has a
            // point at the cursor.
            double y = DiagramTop + 2;
            foreach (Curve C in Curves)
            {
                if (!C.Visible) continue;
                CurvePoint CP = C.GetPointAt(cursorUX);
                if (CP == null) continue;
                string sWertName = C.Name;
                // The time text uses the X axis tick interval to choose its format.
                string sZeit = XAxis.getDateTimeStr(CP.XDate, XAxis.TickInterv);
                string sWert = CP.UY.ToString(C.YAxis.FormatStr, CultureInfo.CurrentCulture) + " " + C.YAxis.Unit;
                // The handler may rewrite the name, time and value texts by ref before they are
                // combined.
                if (OnShowCursorValue != null) OnShowCursorValue(CP, ref sWertName, ref sZeit, ref sWert);
                FormattedText ft = MakeText(string.Format("{0}: {1}  ({2})", sWertName, sWert, sZeit), 10, C.Color);
                // Rechts der Linie, oder links, wenn der Text rechts nicht mehr hinpasst.
                double tx = x + ft.Width + 6 < DiagramLeft + DiagramWidth ? x + 4 : x - ft.Width - 4;
                // A white box behind the label keeps it readable over the curves.
                dc.DrawRectangle(Brushes.White, null, new Rect(tx - 1, y, ft.Width + 2, ft.Height));
                dc.DrawText(ft, new Point(tx, y));
                y += ft.Height;
            }
        }

        private static FormattedText MakeText(string Text, double Size, Color C)
        {
            return new FormattedText(Text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), Size, new SolidColorBrush(C));
        }
        #endregion

        #region Zeichenhilfen der Achsen (X in Einheiten der X-Achse, Y in Einheiten der Y-Achse)
        /// <summary>Linie an der aktuellen Y-Achse; Clip: nur innerhalb des Plotbereichs.</summary>
        public void DrawLine(DrawingContext dc, double x1, double y1, double x2, double y2, Pen P, bool Clip)
        {
            DrawLine(dc, AktYAxis, x1, y1, x2, y2, P, Clip);
        }

        /// <summary>
        /// Both ends go from X axis units and YA units to pixels. With Clip set, the plot-area clip
        /// is pushed and popped around this single line only.
        /// </summary>
        public void DrawLine(DrawingContext dc, YAxis YA, double x1, double y1, double x2, double y2, Pen P, bool Clip)
        {
            if (Clip) dc.PushClip(new RectangleGeometry(PlotRect));
            dc.DrawLine(P, new Point(XAxis.UserCordToScreen(x1), YA.UserCordToScreen(y1)), new Point(XAxis.UserCordToScreen(x2), YA.UserCordToScreen(y2)));
            if (Clip) dc.Pop();
        }

        /// <summary>Text an der aktuellen Y-Achse, um dx/dy Pixel verschoben; Alignment bezieht sich auf den Punkt.</summary>
        public void DrawText(DrawingContext dc, string Text, double ux, double uy, double dx, double dy, double Size, Color C, TextAlignment Alignment)
        {
            // Uses AktYAxis for the Y conversion.
            DrawText(dc, AktYAxis, Text, ux, uy, dx, dy, Size, C, Alignment);
        }

        public void DrawText(DrawingContext dc, YAxis YA, string Text, double ux, double uy, double dx, double dy, double Size, Color C, TextAlignment Alignment)
        {
            FormattedText ft = MakeText(Text, Size, C);
            ft.TextAlignment = Alignment;
            DrawText(dc, ft, YA, ux, uy, dx, dy);
        }

        /// <summary>
        /// dx and dy are added in pixels after conversion; the FormattedText alignment is measured
        /// from the resulting point.
        /// </summary>
        public void DrawText(DrawingContext dc, FormattedText ft, YAxis YA, double ux, double uy, double dx, double dy)
        {
            dc.DrawText(ft, new Point(XAxis.UserCordToScreen(ux) + dx, YA.UserCordToScreen(uy) + dy));
        }
        #endregion

        #region Maus: Zoom und Cursor
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Point p = e.GetPosition(this);
            // Drags and clicks start only inside the plot area.
            if (!PlotRect.Contains(p)) return;
            dragStart = p;
            dragEnd = p;
            // Capturing the mouse means the button-up still arrives here when the button is
            // released outside the chart.
            CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!dragStart.HasValue) return;
            dragEnd = e.GetPosition(this);
            InvalidateVisual();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!dragStart.HasValue) return;
            Point a = dragStart.Value;
            Point b = e.GetPosition(this);
            // Cleared before zooming, so the drag rectangle is gone on the next render.
            dragStart = null;
            ReleaseMouseCapture();
            // Only the horizontal distance decides between zoom and click: a move of 3 px sideways
            // and 100 px down is treated as a click.
            if (Math.Abs(b.X - a.X) > 5)
                ZoomIn(a, b);
            else
            {
                // Ein Klick setzt die Cursorlinie.
                cursorUX = XAxis.ScreenToUserCord(a.X);
                // When the cursor was already on, no event comes from this setter; the new
                // position is reported through OnCursorLineMoved below.
                CursorModeActive = true;
                if (OnCursorLineMoved != null)
                {
                    List<CurvePoint> CPs = new List<CurvePoint>();
                    foreach (Curve C in Curves)
                    {
                        // Only visible curves that have a point at the cursor position are
                        // reported.
                        CurvePoint CP = C.Visible ? C.GetPointAt(cursorUX) : null;
                        if (CP != null) CPs.Add(CP);
                    }
                    OnCursorLineMoved(this, cursorUX, CPs);
                }
            }
            InvalidateVisual();
            e.Handled = true;
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            // A right click first removes the cursor; only a later right click steps the zoom
            // back.
            if (cursorModeActive)
                CursorModeActive = false;
            else
                ZoomOut();
            e.Handled = true;
        }

        private void ZoomIn(Point a, Point b)
        {
            // Auto update is switched off, so the timer cannot move the window away from the
            // zoomed range.
            AutoDate = false;
            foreach (YAxis YA in YAxisList)
            {
                // Autoscaled axes are skipped here; Redraw rescales them afterwards.
                if (YA.AutoSize != AutorangeMode.Off) continue;
                // A drag taller than 5 px zooms Y to the dragged band. Otherwise the current range
                // is passed as the target, so the axis goes through the same zoom-stack call as X
                // without changing its span.
                ZoomRange YR = Math.Abs(b.Y - a.Y) > 5
                    ? DiagramMath.ZoomIn(YA.ZoomRangeStack, YA.Min, YA.Max, YA.ScreenToUserCord(a.Y), YA.ScreenToUserCord(b.Y))
                    : DiagramMath.ZoomIn(YA.ZoomRangeStack, YA.Min, YA.Max, YA.Min, YA.Max);
                // A null result leaves the axis unchanged.
                if (YR != null) YA.SetYRange(YR.Min, YR.Max);
            }
            ZoomRange R = DiagramMath.ZoomIn(XAxis.ZoomRangeStack, XAxis.Min, XAxis.Max, XAxis.ScreenToUserCord(a.X), XAxis.ScreenToUserCord(b.X));
            if (R != null) XAxis.SetXRange(R.Min, R.Max);
            Redraw();
        }

        private void ZoomOut()
        {
            // Every Y axis stack is popped regardless of its AutoSize setting; a null result
            // leaves that axis as it is.
            foreach (YAxis YA in YAxisList)
            {
                ZoomRange YR = DiagramMath.ZoomOut(YA.ZoomRangeStack);
                if (YR != null) YA.SetYRange(YR.Min, YR.Max);
            }
            ZoomRange R = DiagramMath.ZoomOut(XAxis.ZoomRangeStack);
            if (R != null) XAxis.SetXRange(R.Min, R.Max);
            // Redraw reapplies autoscaling to the restored X range.
            Redraw();
        }
        #endregion
    }
}
