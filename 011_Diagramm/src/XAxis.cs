using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using SWTOOLS;


namespace Diagramm
{
    /// <summary>
    /// X-Achse eines Diagramms
    /// </summary>
    public class XAxis : Axis
    {
        private XAxisType axisType;
        /// <summary>
        /// Gibt an, wie diese Achse dargestellt werden soll
        /// Beim setzen wird das Event OnXAxisTypeChanged aufgerufen
        /// </summary>
        public XAxisType AxisType
        {
            get { return axisType; }
            set {
                axisType = value;
                // Unlike Min and Max, this fires the event even when the same type is assigned
                // again.
                if (OnXAxisTypeChanged != null)
                    OnXAxisTypeChanged(this);
            }
        }

        #region Events
        /// <summary>
        /// Wird ausgelöst, wenn sich die Darstellung der x-Achse ändern soll
        /// </summary>
        public event XAxisTypeChangedEventHandler OnXAxisTypeChanged;
        /// <summary>
        /// Wird ausgelöst wenn der Skalentext der X- Achse geändert wird
        /// Diese eignet sich für texte, die mit einem "\n" getrennt in zwei Zelen
        /// dargestellt werden sollen
        /// </summary>
        public event XDateTimeTickTextDrawingEventhandler OnDateTimeTickTextDraw;
        /// <summary>
        /// Wird ausgelöst wenn der Skalentext der X- Achse geändert wird
        /// Diese eignet sich für texte, die mit einem "\n" getrennt in zwei Zelen
        /// dargestellt werden sollen
        /// </summary>
        public event XFloatTickTextDrawingEventhandler OnFloatTickTextDraw;
        /// <summary>
        /// Wird ausgelöst wenn der Wertebereich der X-Achse (Min Max) geändert wird
        /// Diese Event wird vor allem aufgerufen, wenn der Wertebereich über die Eigenschaften
        /// Min und Max geändert wird. Änderungen am Wertebereich über TMin und TMax bzw. SetTimeRange(), SetXRange()
        /// werden zusätzlich noch von den Events OnTimeRangeChanged und OnXRangeChanged begleitet
        /// </summary>
        public event RangeChangedEventHandler OnXRangeChanged;
        /// <summary>
        /// Wird ausgelöst wenn der Zeitbereich der X-Achse encodiert als SWTOOLS.Time1980µs
        /// geändert wird
        /// <para><see cref="OnXRangeChanged"/> <see cref="OnTimeRangeChanged"/></para>
        /// </summary>
        public event TimeRangeChangedEventHandler OnTimeRangeChanged;
        #endregion

        public double Min
        {
            get { return min; }
            set
            {
               // Setting the same value again returns early, so listeners are not notified of a
               // non-change.
               if (value == min) return;
               min = value;             
               if (OnXRangeChanged != null) OnXRangeChanged(this.D, Min, Max);
               Changed("Min");
            }
        }
        public double Max
        {
            get { return max; }
            set
            {
                if (value == max) return;
                max = value;
                if (OnXRangeChanged != null) OnXRangeChanged(this.D, Min, Max);
                Changed("Max");
            }
        }
        /// <summary>
        /// Aktualisiert den Bereich der X-Achse in user cords und ruft das OnXRangeChanged
        /// Event auf. Bei Zeitachsen wird zusätzlich noch OnTimeRangeChanged aufgerufen.
        /// </summary>
        /// <param name="Min"></param>
        /// <param name="Max"></param>
        public void SetXRange(double Min, double Max)
        {
            this.min = Min;
            this.max = Max;
            if (OnXRangeChanged != null) OnXRangeChanged(this.D, Min, Max);
            // For a Float axis only OnXRangeChanged fires here. Changed is raised only for the
            // time-based axis types.
            if (axisType == XAxisType.DateTime || 
                axisType == XAxisType.Day ||
                axisType == XAxisType.Month)
            {
                DateTime Tmin = swtools.Time1980µsToTime((long)Min);
                DateTime Tmax = swtools.Time1980µsToTime((long)Max);
                if (OnTimeRangeChanged != null) OnTimeRangeChanged(this.D, Tmin, Tmax);
                Changed("Min");
                Changed("Max");
             }
        }
        
        /// <summary>
        /// Wird ein min und max uebergeben die sich nicht unterscheiden, so muss der Unterschied auf 1us hochgestzt werden,
        /// da sonnst die Positionierung der Zeitwerte zur Mausposition nicht funktioniert.
        /// </summary>
        private void SetMinTimeRangeIfToSmall()
        {
            // If min and max are less than one unit apart, min is moved one million units below
            // max. This keeps the later division by (max - min) in the coordinate conversions away
            // from zero.
            if( Math.Abs( max - min ) < 1 )
            {
                min = max - 1000000;
            }
        }

        /// <summary>
        /// Minimale Zeit des Wertebereichs der X-Achse wird auf DateTime gecastet
        /// </summary>
        public DateTime Tmin
        {
            get { return swtools.Time1980µsToTime((long)min); }
            set
            {
                // A DateTime tick is 100 ns, so a difference under 10 ticks is below 1 µs. That
                // cannot be represented in the microsecond value, so no change and no events
                // follow.
                if (Math.Abs(value.Ticks - swtools.Time1980µsToTime((long)min).Ticks) < 10) return;
                Min = swtools.TimeToTime1980µs(value);
                SetMinTimeRangeIfToSmall();
                if (OnTimeRangeChanged != null) OnTimeRangeChanged(this.D, Tmin, Tmax);
            }
        }
        /// <summary>
        /// Maximale Zeit der x-Asche auf DateTime gecastet
        /// </summary>
        public DateTime Tmax
        {
            get { return swtools.Time1980µsToTime((long)max); }
            set {
                if (Math.Abs(value.Ticks - swtools.Time1980µsToTime((long)max).Ticks) < 10)
                    return;
                Max = swtools.TimeToTime1980µs(value);
                SetMinTimeRangeIfToSmall();
                if (OnTimeRangeChanged != null) 
                    OnTimeRangeChanged(this.D, Tmin, Tmax); 
            }
        }

        /// <summary>
        /// Zeitbereich, Startzeit und Ende werden übergeben. Weicht der Bereich vom aktuellen ab,
        /// so wird er übernommen und die Events OnXRangeChanged und OnTimeRangeChanged werden ausgelöst.
        /// </summary>
        /// <param name="TMin">DateTime</param>
        /// <param name="TMax">DateTime</param>
        public void SetXRangeTime(DateTime TMin, DateTime TMax)
        {
           // This returns only when both bounds lie within 1 µs of the current ones. If either
           // differs, both are taken over.
           if (Math.Abs(TMin.Ticks - this.Tmin.Ticks) < 10)
                if (Math.Abs(TMax.Ticks - this.Tmax.Ticks) < 10)
                    return;
           min = swtools.TimeToTime1980µs(TMin);
           max = swtools.TimeToTime1980µs(TMax);
           SetMinTimeRangeIfToSmall();
           if (OnXRangeChanged != null) OnXRangeChanged(this.D, Min, Max);
           if (OnTimeRangeChanged != null) OnTimeRangeChanged(this.D, Tmin, Tmax);
           Changed("Min");
           Changed("Max");
        }
        
        /// <summary>
        /// Ruft so ziemlich alle Change- und Änderungsevents auf, so dass
        /// das Diagramm neu gezeichnet wird
        /// </summary>
        public void Refresh()
        {
            // Only the events are raised here. Changed is not called.
            if (OnXRangeChanged != null) OnXRangeChanged(this.D, Min, Max);
            if (OnTimeRangeChanged != null) OnTimeRangeChanged(this.D, Tmin, Tmax);            
        }


        /// <summary>
        /// Mögliche Schrittweiten der Stricheinteilung in μs
        /// </summary>
        private readonly long[] fµs = 
            new long[]
            {   1,
                2,
                5,
                10,
                20,
                50,
                100,
                200,
                500,
                1000,                //1ms = 10³μs
                2000,                //2 ms
                5000,                //5 ms
                10000,               //10 ms
                20000,               //20 ms
                50000,               //50 ms
                100000,              //100 ms
                200000,              //200 ms
                500000,              //500 ms
                1000000,             //1000 ms = 10^6 μs
                2000000,             //2 s = 2000 ms                   
                5000000,             //5 s = 5000 ms                    
                10000000,            //10 s = 10000 ms                  
                30000000,            //30 s = 30000 ms                  
                60000000,            //1:00  = 60000 ms                 
                120000000,           //2:00  = 120000 ms                
                300000000,           //5:00  = 300000 ms                
                900000000,           //15:00 = 900000 ms                
                1800000000,          //30:00 = 1800000 ms               
                3600000000,          //1h = 3600000 ms        
                7200000000,          //2h = 7200000 ms                  
                21600000000,         //6h = 21600000 ms                 
                43200000000,         //12h = 43200000 ms                
                86400000000,         //1T = 86400000 ms                 
                172800000000,        //2T = 172800000 ms                
                604800000000,        //1W = 604800000 ms                
                1209600000000,       //2W = 1209600000 ms               
                2419200000000,       //4W = 2419200000 ms               
                4838400000000,       // 8W     
                9676800000000,       // 16W    
                19353600000000,      // 32W    
                38707200000000,      // 64W    
                77414400000000,      // 128W   
                154828800000000      // 256W   
            };

  
        /// <summary>
        /// Erstellt eine neue x-Achse
        /// </summary>
        /// <param name="D">Diagramm, zu der die X-Achse gehört</param>
        /// <param name="AxisType">Darstellungstq der x-Achse</param>
        public XAxis(Diagram D, XAxisType AxisType)
            : base(D)
        {
            axisType = AxisType;
            // The major tick count feeds the step calculation for the DateTime and Float axes.
            majorTickCount = 10;  //10 Striche sind voreingestellt
            System.Windows.Media.SolidColorBrush Brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.DarkGray);
            Brush.Opacity = 0.5;
            DashPen = new System.Windows.Media.Pen(Brush, 1);                 
            // The grid lines use a dash pattern of 2 on and 4 off, measured in pen-thickness
            // units, with a half-transparent gray.
            DashPen.DashStyle = new System.Windows.Media.DashStyle(new double[] { 2, 4 }, 0);        
        }

   
        #region grafische Darstellung von X-Achsen
        /// <summary>
        /// Umwandlung der Koordinate uX (in user cords) in Bildschirmkoordinaten
        /// </summary>
        /// <param name="ux"></param>
        /// <returns></returns>
        public double UserCordToScreen(double ux)
        {
            // This is a linear mapping of the range min..max onto the diagram width. Example: with
            // min 0, max 100, width 500 and left 50, a value of 20 gives 150. It requires max !=
            // min.
            return (ux - min) / (max - min) * D.DiagramWidth + D.DiagramLeft;
           
        }

        /// <summary>
        /// Umwandlug von x (in Bildschirmkoordinaten) in 'User' Koordinaten 
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public double ScreenToUserCord(double x)
        {
            // This is the inverse of UserCordToScreen, so screen 150 maps back to 20 with the same
            // settings.
            return (x - D.DiagramLeft) * (max - min) / D.DiagramWidth + min;
        }

        /// <summary>
        /// Bestimmt aus der Tabelle die passende Schrittweite für die Stricheinteilung
        /// zwischen Min und Max bei der gewünschten Anzahl von Strichen.
        /// </summary>
        /// <param name="TickCount"></param>
        /// <returns></returns>
        private long GetZeitInterv(long Min, long Max, int TickCount)
        {
            // The chosen entry is the first table value strictly greater than range / TickCount.
            // If none is greater, the last (256 W) entry is used. For example, 60 s = 60,000,000
            // µs over 10 ticks gives 6,000,000, so 10,000,000 (10 s) is chosen. TickCount must not
            // be zero.
            long ZeitIntervall = (Max - Min) / TickCount;
            int i = 0;
            //aus der Tabelle die passende Schrittweite herausfinden(Abstand der Stricheinteilung)
            while (fµs[i] <= ZeitIntervall)
            {
                if (i >= fµs.Length - 1)
                    break;
                i++;
            } 

            return fµs[i];   
        }

        /// <summary>
        /// Von der Endzeit auf der x-Achse aus rewind-artig den Zeitstempel finden,
        /// der auf den richtigen Zeitabstand Trifft. Die richtige Zeit liegt davor.
        /// Z.B. sollten die Zeitabstände 00, 05, 10, 15, 20 ... sein, so wird beim
        /// Endzeitpunkt (der zb bereits bei 05 Sekunden ist) der Endzeitpunkt vor
        /// der 05 Sekunde liegen. Nämlich 00.
        /// </summary>
        /// <param name="Tmax">Annahmenorm: Ende des Datensatzes. Tpos darf aber auch nach Tmax liegen</param>
        /// <param name="Intervall"></param>
        /// <returns></returns>
        private long FindLastTickPos(long Tmax, long Intervall)
        {
            long Tpos;     
            DateTime Midnight = swtools.Time1980µsToTime(Tmax).Date;
            Tpos = swtools.TimeToTime1980µs(Midnight.AddDays(1));

            // Integer division truncates toward zero. For a positive Tmax this already floors to a
            // multiple of Intervall. For a negative Tmax it gives a value above Tmax, and the loop
            // then steps down, e.g. Tmax -7 with interval 5 gives -5, then -10.
            Tpos = Tmax / Intervall * Intervall;
            while (Tpos > Tmax)
                Tpos = Tpos - Intervall;
            return Tpos;
        }
        /// <summary>
        /// Zeit DateTime in Mikrosekunden Zeitwert _Time1980µs umwandeln
        /// </summary>
        /// <param name="DT"></param>
        /// <returns></returns>
        public double FromTime(DateTime DT)
        {
            return swtools.TimeToTime1980µs(DT);
        }
        /// <summary>
        /// Aus X-Wert als Digitiziertem Zeitwert, wie Zeitwert in Mikrosekunden Zeitwert _Time1980µs einen
        /// Zeit-Wert DateTime machen
        /// </summary>
        /// <param name="X"></param>
        /// <returns></returns>
        public DateTime ToTime(double X)
        {
            return swtools.Time1980µsToTime((long)X);
        }


        /// <summary>
        /// Zeichnet einen Stich an der X-Achse bei uX. MajorTick gibt an, ob ein
        /// langer oder kurzer Strich gezeichnet wird.
        /// </summary>
        /// <param name="dc"></param>
        /// <param name="uX">X-Wert wo der Strich gezeichnet werden soll</param>
        /// <param name="MajorTick">langer Strich (mit Text) oder kurzer Strich</param>
        private void DrawTick(DrawingContext dc, double uX, bool MajorTick)
        {
            DrawTick(dc, uX, MajorTick, this.Color);
        }
        private void DrawTick(DrawingContext dc, double uX, bool MajorTick, System.Windows.Media.Color CL)
        {
             //Linie zeichnen

            double dy;

            //wenn text dargestellt wird länger zeichnen
            if (MajorTick == true) dy = majorTickLength;

            //wenn kein Text eingeblendet wird
            else dy = minorTickLength;

            //Position der ersten Koordinate (y) berechnen (beide strichmarkern sind auf der y-achse)
            double dx = D.AktYAxis.UserCordToScreen(D.AktYAxis.Min) + dy;  

            System.Windows.Media.SolidColorBrush sb = new System.Windows.Media.SolidColorBrush(CL);
            System.Windows.Media.Pen MyPen;
            if (MajorTick == true)
                MyPen = new System.Windows.Media.Pen(sb, majorTickThickness);
            else MyPen = new System.Windows.Media.Pen(sb, minorTickThickness);
            D.DrawLine(dc, uX, D.AktYAxis.Min, uX, D.AktYAxis.ScreenToUserCord(dx), MyPen, false);
        }



        internal void Draw(DrawingContext dc)
        {
            switch (axisType)
            {
                // None, like any value not listed, draws nothing at all, not even the axis line.
                case XAxisType.None: break;                  //der X-Wert soll nicht gezeichnet werden
                case XAxisType.DateTime: DrawDateTime(dc); break;  //der X-Wert soll als Zeitpunkt dargestellt werden
                case XAxisType.Day: DrawDay(dc); break;            //der X-Wert ist Datum
                case XAxisType.Month: DrawMonth(dc); break;        //X-Wert ist als Monat dargestellt
                case XAxisType.Float: DrawFloat(dc); break;        //X-Wert wird als Float gezeigt
            }
        }
        internal string getTimeStr(DateTime DT, double TickInterv)
        {
            // The number of fractional digits follows the step size: none from 1 s up, one digit
            // from 100 ms, and so on down to six digits at 1 µs. This way the last shown digit
            // changes from tick to tick.
            if (TickInterv >= 1000000)
                return DT.ToString("HH:mm:ss");
            else if (TickInterv >= 100000)
                return DT.ToString("HH:mm:ss.f");
            else if (TickInterv >= 10000)
                return DT.ToString("HH:mm:ss.ff");
            else if (TickInterv >= 1000)
                return DT.ToString("HH:mm:ss.fff");
            else if (TickInterv >= 100)
                return DT.ToString("HH:mm:ss.ffff");
            else if (TickInterv >= 10)
                return DT.ToString("HH:mm:ss.fffff");
            else if (TickInterv >= 1)
                return DT.ToString("HH:mm:ss.ffffff");
            else return DT.ToString("HH:mm:ss");
        }

        internal string getDateTimeStr(DateTime DT, double TickInterv)
        {
            if (TickInterv >= 1000000)
                return DT.ToString("dd.MM.yy HH:mm:ss");
            else if (TickInterv >= 100000)
                return DT.ToString("dd.MM.yy HH:mm:ss.f");
            else if (TickInterv >= 10000)
                return DT.ToString("dd.MM.yy HH:mm:ss.ff");
            else if (TickInterv >= 1000)
                return DT.ToString("dd.MM.yy HH:mm:ss.fff");
            else if (TickInterv >= 100)
                return DT.ToString("dd.MM.yy HH:mm:ss.ffff");
            else if (TickInterv >= 10)
                return DT.ToString("dd.MM.yy HH:mm:ss.fffff");
            else if (TickInterv >= 1)
                return DT.ToString("dd.MM.yy HH:mm:ss.ffffff");
            else return DT.ToString("dd.MM.yy HH:mm:ss");
        }

        internal string getTimeSpanStr(TimeSpan TS)
        {
            // Units are checked from largest to smallest. Abs makes negative spans pick the same
            // format as positive ones. Trim removes surrounding spaces from the formatted text.
            if (Math.Abs(TS.TotalDays) >= 1)
                return string.Format("{0}T {1}h {2}m {3}s",
                    TS.Days, TS.Hours, TS.Minutes, TS.Seconds).Trim();

            if (Math.Abs(TS.TotalHours) >= 1)
                return string.Format("{0}h {1}m {2}s", TS.Hours,TS.Minutes,TS.Seconds).Trim();

            if (Math.Abs(TS.TotalMinutes) >= 1)
                return  string.Format("{0}m {1}s {2:D3}ms",
                    TS.Minutes, TS.Seconds, TS.Milliseconds).Trim();

            if (Math.Abs(TS.TotalSeconds) >= 1)
                return string.Format("{0}s {1:D3}ms",
                    TS.Seconds, TS.Milliseconds).Trim();

            // Spans under one second are shown only in milliseconds, using the general format, so
            // fractional milliseconds are kept.
            return string.Format("{0:G}ms", TS.TotalMilliseconds);
        }

        /// <summary>
        /// Achsenbeschriftung unterhalb des Diagramms
        /// </summary>
        private void DrawDateTime(DrawingContext dc)
        {
            TickInterv = GetZeitInterv((long)min, (long)max, this.MajorTickCount);
            double uTpos = FindLastTickPos((long)max, (long)TickInterv);
            System.Windows.Media.Pen AxisPen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, axisThickness);
            D.DrawLine(dc, min, D.AktYAxis.Min, max, D.AktYAxis.Min, AxisPen, false);
            System.Windows.Media.Color cl;

            bool ShowTimeAll = true;
            bool TimeTickSet = false;
            bool ShowMajorTick = true;
            while (uTpos >= min)
            {
                // ShowTimeAll stays true only if every position visited, major or minor, falls
                // exactly on midnight. In that case the labels show only the date. TimeTickSet
                // records that at least one midnight tick exists in the range.
                if (ToTime(uTpos).TimeOfDay.TotalSeconds != 0)
                    ShowTimeAll = false;
                else TimeTickSet = true;

                // Half-interval steps are also what give the major/minor alternation. Changing the
                // step size here means changing it at line 525 too, or the ticks will drift off
                // their multiples.
                uTpos = uTpos - TickInterv / 2;
                ShowMajorTick = !ShowMajorTick;
            }

            // The backward walk always ends one step below min, so this step and the flag toggle
            // undo that last move.
            uTpos = uTpos + (TickInterv / 2);
            ShowMajorTick = !ShowMajorTick;


            //die X-Striche von Links nach Rechts zeichnen             
            while (uTpos <= this.Max)            
            {
                DrawTick(dc, uTpos, ShowMajorTick);

                //major ticks auswerten

                if (ShowMajorTick == true)
                {
                    D.DrawLine(dc, uTpos, D.AktYAxis.Min, uTpos, D.AktYAxis.Max, DashPen, false);


                                          
                    DateTime ZZ = ToTime(uTpos);                
                    string TimeStr = getTimeStr(ZZ, TickInterv);
                    string Text = ZZ.Date.ToString("ddd dd.MM.yy");
                        
                    if (OnDateTimeTickTextDraw != null)
                    {
                        string[] TxArr = new string[] { TimeStr, Text };
                        // The handler may replace the array. The length checks let it return fewer
                        // than two entries, and missing entries keep the default text.
                        OnDateTimeTickTextDraw(ZZ, ref TxArr);
                        if (TxArr.Length >= 1)
                            TimeStr = TxArr[0];
                        if (TxArr.Length >= 2)
                            Text = TxArr[1];

                    }


                    // Ticks that fall on a Sunday are drawn in red.
                    if (ZZ.DayOfWeek == DayOfWeek.Sunday)
                        cl = System.Windows.Media.Colors.Red;
                    else cl = System.Windows.Media.Colors.Black;


                    if (ShowTimeAll == true)
                    {
                        D.DrawText(dc, Text, uTpos, D.AktYAxis.Min, 0, 4, 10, cl, TextAlignment.Center);
                    }

                    else if (!(ToTime(uTpos).TimeOfDay.TotalSeconds == 0) & TimeTickSet == true)
                    {
                        D.DrawText(dc, TimeStr, uTpos, D.AktYAxis.Min, 0, 4, 10, cl, TextAlignment.Center);
                    }

                    else
                    {
                        // This is a full two-line label: time on top, date below. Setting
                        // TimeTickSet afterwards means later ticks only get the time line.
                        D.DrawText(dc, TimeStr, uTpos, D.AktYAxis.Min, 0, 4, AxisTextSize, cl, TextAlignment.Center);
                        if (Text != string.Empty)
                            D.DrawText(dc, Text, uTpos, D.AktYAxis.Min, 0, 15, AxisTextSize, cl, TextAlignment.Center);
                        TimeTickSet = true;
                    }

                }

                uTpos = uTpos + TickInterv / 2;
                ShowMajorTick = !ShowMajorTick;                
            }
        }

        private void DrawDay(DrawingContext dc)
        {

            double dPixBreite = UserCordToScreen(max) - UserCordToScreen(min);
            TimeSpan TS = Tmax.Subtract(Tmin);
            int TageGesamt = TS.Days;     //Derzeit sichtbare Tage im Diaramm
            double PixProTag = dPixBreite / TageGesamt;   //Pixel pro Tag
            // The aim is roughly 55 pixels between labelled day ticks. Example: 500 px across 50
            // days is 10 px per day, and 55 / 10 = 5.5 rounds to 6 days per label. The value is
            // kept at least 1 so the loop always advances.
            int TagesTickAbst = (int)Math.Round(55 / PixProTag);   //Anzahl der Teilstriche
            if (TagesTickAbst < 1) TagesTickAbst = 1;


            DateTime Time = Tmin;
            double ux = SWTOOLS.swtools.TimeToTime1980µs(Time);

            System.Windows.Media.Pen AxisPen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, axisThickness);
            D.DrawLine(dc, min, D.AktYAxis.Min, max, D.AktYAxis.Min, AxisPen, false);

            while (ux <= max)
            {
                DrawTick(dc, ux, true);
                D.DrawLine(dc, ux, D.AktYAxis.Min, ux, D.AktYAxis.Max, DashPen, false);


                DateTime ZZ = ToTime(ux);
                string TextTag = ZZ.Date.ToString("dd. MMM");
                string TextJahr = ZZ.Date.ToString("yyyy");
                if (OnDateTimeTickTextDraw != null)
                {
                    string[] TxArr = new string[] { TextTag, TextJahr };
                    OnDateTimeTickTextDraw(ZZ, ref TxArr);
                    if (TxArr.Length >= 1)
                        TextTag = TxArr[0];
                    if (TxArr.Length >= 2)
                        TextJahr = TxArr[1];

                }

                System.Windows.Media.Color cl = System.Windows.Media.Colors.Black;
                if (ZZ.DayOfWeek == DayOfWeek.Sunday)
                    cl = System.Windows.Media.Colors.Red;
                else cl = System.Windows.Media.Colors.Black;

                D.DrawText(dc, TextTag, ux, D.AktYAxis.Min, 0, 4, AxisTextSize, cl, TextAlignment.Center);
                D.DrawText(dc, TextJahr, ux, D.AktYAxis.Min, 0, 15, AxisTextSize, cl, TextAlignment.Center);  

                // One minor tick is drawn per day between labels. Drawing stops as soon as a day
                // lies past max.
                for (int i = 0; i < TagesTickAbst; i++)
                {
                    Time = Time.AddDays(1);
                    ux = SWTOOLS.swtools.TimeToTime1980µs(Time);
                    if (ux > max) break;
                    DrawTick(dc, ux, false);
                }
                // Recomputing ux from Time makes the outer loop test the day the inner loop
                // stopped at.
                ux = SWTOOLS.swtools.TimeToTime1980µs(Time);
            }
        }

        private DateTime FindFirstMonth(DateTime T)
        { 
            // This returns the first day of the month at or after T: 1 March 00:00 stays,
            // 1 March 00:01 gives 1 April.
            if (T.Day == 1 && T.TimeOfDay == TimeSpan.Zero) return T;
            DateTime Naechster = T.AddMonths(1);
            return new DateTime(Naechster.Year, Naechster.Month, 1);
        }

        private void DrawMonth(DrawingContext dc)
        {
            double dPixBreite = UserCordToScreen(max) - UserCordToScreen(min);
            TimeSpan TS = Tmax.Subtract(Tmin);
            // Months are approximated as 30 days here. The target spacing is about 45 pixels
            // between labelled months.
            int MonateGesamt = TS.Days / 30;     //in Anzahl in Dargestellterter Bereich
            double PixProMon = dPixBreite / MonateGesamt;  //Pixel pro Monat
            int MoTickAbst = (int)Math.Round(45 / PixProMon);  //Anzahl der Teilstriche
            if (MoTickAbst < 1) MoTickAbst = 1;

            DateTime Time = FindFirstMonth(Tmin);
            double ux = SWTOOLS.swtools.TimeToTime1980µs(Time);

            System.Windows.Media.Pen AxisPen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, axisThickness);
            D.DrawLine(dc, min, D.AktYAxis.Min, max, D.AktYAxis.Min, AxisPen, false);

            while (ux <= max)
            {
                DrawTick(dc, ux, true);
                D.DrawLine(dc, ux, D.AktYAxis.Min, ux, D.AktYAxis.Max, DashPen, false);

                DateTime ZZ = ToTime(ux);
                string TextTag = ZZ.Date.ToString("d. MMM");
                string TextJahr = ZZ.Date.ToString("yyyy");
                if (OnDateTimeTickTextDraw != null)
                {
                    string[] TxArr = new string[] { TextTag, TextJahr };
                    OnDateTimeTickTextDraw(ZZ, ref TxArr);
                    if (TxArr.Length >= 1)
                        TextTag = TxArr[0];
                    if (TxArr.Length >= 2)
                        TextJahr = TxArr[1];

                }

                System.Windows.Media.Color cl = System.Windows.Media.Colors.Black;                

                D.DrawText(dc, TextTag, ux, D.AktYAxis.Min, 0, 4, AxisTextSize, cl, TextAlignment.Center);
                D.DrawText(dc, TextJahr, ux, D.AktYAxis.Min, 0, 15, AxisTextSize, cl, TextAlignment.Center);
                
                for (int i = 0; i < MoTickAbst; i++)
                {
                    Time = Time.AddMonths(1);
                    ux = SWTOOLS.swtools.TimeToTime1980µs(Time);
                    if (ux > max) break;
                    DrawTick(dc, ux, false);
                }
                // This continues from the month the inner loop reached, so labels keep to every
                // MoTickAbst-th month.
                ux = SWTOOLS.swtools.TimeToTime1980µs(Time);
            }
        }

        private double GetFloatInterv(double Min, double Max, int TickCount)
        {
            double i = (Max - Min) / TickCount;      

            //den Exponent der Zehnerpotenz bestimmen und selbige Herrechnen
            double Exponent = Math.Truncate(Math.Log10(i));
            double Exp10 = Math.Pow(10, Exponent);

            //auf eine Mantisse runden
            double Mantisse = i / Exp10;
            double TickInterv;
            if (Mantisse <= 0.2) TickInterv = 0.2;
            else if (Mantisse <= 0.5) TickInterv = 0.5;
            else if (Mantisse <= 1) TickInterv = 1;
            else if (Mantisse <= 2) TickInterv = 2;
            else if (Mantisse <= 5) TickInterv = 5;
            else TickInterv = 10;

            return TickInterv * Math.Pow(10, Exponent);

        }
        private double FindLastTickPos(double Max, double Intervall)
        {
            // The cast to int floors positive values to a multiple of Intervall. The loop corrects
            // negative values the same way as the long overload does.
            double Tpos = (int)(Max / Intervall) * Intervall;
            while (Tpos > Max) Tpos = Tpos - Intervall;
            return Tpos;
        }
      

        private void DrawFloat(DrawingContext dc)
        {
            //Intervall zwischen zwei Rastern berechnen
            TickInterv = GetFloatInterv(min, max, this.MajorTickCount);
            if (!(TickInterv > 0)) return;

            double uTpos = FindLastTickPos(max, TickInterv);

            System.Windows.Media.Pen AxisPen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, axisThickness);
            D.DrawLine(dc, min, D.AktYAxis.Min, max, D.AktYAxis.Min, AxisPen, false);

            bool ShowMajorTick = true;
            while (uTpos >= min)
            {
                uTpos = uTpos - TickInterv / 2;
                ShowMajorTick = !ShowMajorTick;
            }

            uTpos = uTpos + (TickInterv / 2);
            ShowMajorTick = !ShowMajorTick;

            //die X-Striche von Links nach Rechts zeichnen             
            while (uTpos <= this.Max)
            {
                DrawTick(dc, uTpos, ShowMajorTick);

                //major ticks auswerten
                if (ShowMajorTick == true)
                {
                    D.DrawLine(dc, uTpos, D.AktYAxis.Min, uTpos, D.AktYAxis.Max, DashPen, false);                    

                    System.Windows.Media.Color cl = System.Windows.Media.Colors.Black;
                    // Repeated half-step additions leave tiny residues near zero. Snapping them to
                    // 0 keeps the label reading "0" instead of a value like 1E-17.
                    if (Math.Abs(uTpos) < 0.0000000001) uTpos = 0;                   

                    // An empty second string means only one label line is drawn. A handler can
                    // fill it in to add a second line.
                    string[] Strings = new string[] { uTpos.ToString("G8"), string.Empty };
                        if (OnFloatTickTextDraw != null)
                            OnFloatTickTextDraw(uTpos, ref Strings);
                        
                    

                    D.DrawText(dc, Strings[0], uTpos, D.AktYAxis.Min, 0, 4, 10, cl, TextAlignment.Center);
                    if (Strings[1] != string.Empty)
                        D.DrawText(dc, Strings[1], uTpos, D.AktYAxis.Min, 0, 15, 10, cl, TextAlignment.Center);


                }
                uTpos = uTpos + TickInterv / 2;
                ShowMajorTick = !ShowMajorTick;
            }
        }

        #endregion

    }

    /// <summary>
    /// This holds a plain pair of range bounds. No ordering between Min and Max is enforced.
    /// </summary>
    public class ZoomRange
    {
        public double Min, Max;
        public ZoomRange(double Min, double Max)
        {
            this.Min = Min; 
            this.Max = Max;
        }
    }
}
