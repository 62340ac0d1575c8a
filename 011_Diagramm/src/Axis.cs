/*
 * Holds the state shared by every diagram axis: the owning Diagram, tick and line styling, the
 * value range and the wanted number of major ticks. Each public property setter stores into its
 * protected field and then raises PropertyChanged through Changed, so bound views see the change.
 * Derived classes can write the fields directly to skip that notification. GetInterv turns a range
 * and a tick count into a readable spacing between major ticks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace Diagramm
{
    public delegate void RangeChangedEventHandler(Diagram D, double Min, double Max); //Neue Skalierung zur Anzeige abfragen

    public class Axis : INotifyPropertyChanged
    {
        public Diagram D;
        internal double TickInterv;
        protected Pen DashPen;

        public double LastMin;


        // Private Felder.
        protected double axisThickness;
        protected double majorTickThickness;
        protected double minorTickThickness;
        protected double majorTickLength;
        protected double minorTickLength;
        private double axisTextSize;
        protected Color color;
        protected double min;
        protected double max;      
        protected int majorTickCount;

        public Stack<ZoomRange> ZoomRangeStack = new Stack<ZoomRange>();
        
        //Konstruktor
        public Axis(Diagram D)
        {
            // Min, Max and MajorTickCount are not set here and stay 0 until assigned.
            this.D = D;
            color = Colors.Black;
            majorTickLength = 5;
            minorTickLength = 3;
            majorTickThickness = 1.5;
            minorTickThickness = 1;
            axisThickness = 1.5;
            axisTextSize = 10;
        }

        // Public Properties.
        public double AxisThickness { get { return axisThickness; } set { axisThickness = value; Changed("AxisThickness"); } }
        public double MajorTickThickness { get { return majorTickThickness; } set { majorTickThickness = value; Changed("MajorTickThickness"); } }
        public double MinorTickThickness { get { return minorTickThickness; } set { minorTickThickness = value; Changed("MinorTickThickness"); } }
        public double MajorTickLength { get { return majorTickLength; } set { majorTickLength = value; Changed("MajorTickLength"); } }
        public double MinorTickLength { get { return minorTickLength; } set { minorTickLength = value; Changed("MinorTickLength"); } }
        public double AxisTextSize { get { return axisTextSize; } set { axisTextSize = value; Changed("AxisTextSize"); } }
        public Color Color { get { return color; } set { color = value; Changed("Color"); } }

        public double Min { get { return min; } set { min = value; Changed("Min"); } }

        public double Max { get { return max; } set { max = value; Changed("Max"); } }
 
        public int MajorTickCount { get { return majorTickCount; } set { majorTickCount = value; Changed("MajorTickCount"); } }

        //Berechnet den passenden Intervall zwischen den Hauptmarkierungen
        protected double GetInterv(double Min, double Max, int Tickcount)
        {
            int[] dTicks = { 1, 2, 5 };
            double newInterv;
            double usrRange;

            usrRange= Max - Min;

            // Candidate spacings go up from 1e-9 to 5e9 in steps of 1, 2 and 5 times a power of
            // ten.
            for (int i = -9; i <= 9; i++)
            {
                for (int j = 0; j <= 2; j++) //Die 3 Vielfache 1, 2 und 5 sind nötig, damit die Achseneinteilung eingermaßen schön aussieht.
                {
                    newInterv = dTicks[j] * (Math.Pow(10, i));
                    // The first and so smallest candidate that gives fewer than Tickcount
                    // intervals wins. Example: range 0..100 with Tickcount 20 gives 100 for 1, 50
                    // for 2 and 20 for 5, so 10 is returned with 10 intervals.
                    if (usrRange / newInterv < Tickcount) return newInterv;
                }
            }
            // Reached when even 5e9 leaves at least Tickcount intervals; the spacing is then not
            // rounded.
            return usrRange / Tickcount;        
        }

        #region EventHandling
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Changed(string info)
        {
            // The check avoids calling a null delegate when nothing has subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
    }
}
