// Stand-in for the column chart of Syncfusion WPF (Syncfusion.Windows.Chart: Chart, ChartArea,
// ChartSeries, ChartAxis, DoubleRange, the segment presenters), as far as 013 Harmonics_Monitor
// uses it: each series draws one column per item of its DataSource (value: the property
// BindingPathsY), side by side per item, scaled to the range of the area's SecondaryAxis; each
// column is a ChartSegmentPresenter that draws the column in the series' colour beneath the
// series' Template.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Chart")]

namespace Syncfusion.Windows.Chart
{
    public enum ChartTypes { Column }

    public struct DoubleRange
    {
        public double Start { get; }
        public double End { get; }
        public DoubleRange(double Start, double End) { this.Start = Start; this.End = End; }
    }

    public class Chart : ContentControl { }

    public class ChartAxis : DependencyObject
    {
        private DoubleRange range = new DoubleRange(0, 1);
        internal ChartArea Area;
        public DoubleRange Range { get { return range; } set { range = value; Area?.Refresh(); } }
    }

    [ContentProperty("Series")]
    public class ChartArea : Canvas
    {
        private ChartAxis secondaryAxis = new ChartAxis();
        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();
        public ChartAxis SecondaryAxis { get { return secondaryAxis; } set { secondaryAxis = value; value.Area = this; Refresh(); } }

        public ChartArea()
        {
            secondaryAxis.Area = this;
            Series.CollectionChanged += (s, e) => { foreach (ChartSeries S in e.NewItems ?? new ChartSeries[0]) { S.Area = this; AddLogicalChild(S); } Refresh(); };
            SizeChanged += (s, e) => Refresh();
        }

        /// <summary>Lays out the columns anew.</summary>
        public void Refresh()
        {
            Children.Clear();
            double Span = SecondaryAxis.Range.End - SecondaryAxis.Range.Start;
            for (int s = 0; s < Series.Count; s++)
            {
                ChartSeries S = Series[s];
                if (S.DataSource == null || Span <= 0) continue;
                List<object> Items = new List<object>();
                foreach (object O in S.DataSource) Items.Add(O);
                double W = ActualWidth / System.Math.Max(1, Items.Count) / Series.Count;
                for (int i = 0; i < Items.Count; i++)
                {
                    double Wert = System.Convert.ToDouble(Items[i].GetType().GetProperty(S.BindingPathsY).GetValue(Items[i]));
                    double H = System.Math.Max(0, System.Math.Min(1, (Wert - SecondaryAxis.Range.Start) / Span)) * ActualHeight;
                    ChartSeriesPresenter.ChartSegmentPresenter P = new ChartSeriesPresenter.ChartSegmentPresenter
                    {
                        Segment = new ChartSegment(S, Items[i], i), ContentTemplate = S.Template, Width = W * 0.9, Height = H,
                        Fill = Farben[s % Farben.Length],
                    };
                    SetLeft(P, (i * Series.Count + s) * W);
                    SetTop(P, ActualHeight - H);
                    Children.Add(P);
                }
            }
        }

        protected override IEnumerator LogicalChildren { get { return Series.GetEnumerator(); } }

        /// <summary>The colours of the series' columns, by the series' place.</summary>
        private static readonly Brush[] Farben = { Brushes.SteelBlue, Brushes.IndianRed, Brushes.SeaGreen };
    }

    public class ChartSeries : FrameworkElement
    {
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(ChartSeries));
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(IEnumerable), typeof(ChartSeries),
            new PropertyMetadata((d, e) => ((ChartSeries)d).Area?.Refresh()));
        private int Updating;
        internal ChartArea Area;

        public string Label { get { return (string)GetValue(LabelProperty); } set { SetValue(LabelProperty, value); } }
        public IEnumerable DataSource { get { return (IEnumerable)GetValue(DataSourceProperty); } set { SetValue(DataSourceProperty, value); } }
        public ChartTypes Type { get; set; }
        public string BindingPathX { get; set; }
        public string BindingPathsY { get; set; }
        public DataTemplate Template { get; set; }
        public Visibility VisibilityOnLegend { get; set; }

        public void BeginUpdate() { Updating++; }

        /// <summary>Draws the columns anew once the last update has ended.</summary>
        public void EndUpdate() { if (--Updating <= 0) { Updating = 0; Area?.Refresh(); } }
    }

    public class ChartDataPoint
    {
        public object Item { get; internal set; }
    }

    public class ChartPointWithIndex
    {
        public ChartDataPoint DataPoint { get; internal set; }
        public int Index { get; internal set; }
    }

    /// <summary>A column: the series and the item (with its index in the DataSource) it shows.</summary>
    public class ChartSegment
    {
        public ChartSeries Series { get; }
        public List<ChartPointWithIndex> CorrespondingPoints { get; } = new List<ChartPointWithIndex>();

        public ChartSegment(ChartSeries Series, object Item, int Index)
        {
            this.Series = Series;
            CorrespondingPoints.Add(new ChartPointWithIndex { DataPoint = new ChartDataPoint { Item = Item }, Index = Index });
        }
    }

    public class ChartSeriesPresenter
    {
        public class ChartSegmentPresenter : ContentPresenter
        {
            public ChartSegment Segment { get; set; }
            public Brush Fill { get; set; }

            /// <summary>The column itself, beneath the content (the series' Template).</summary>
            protected override void OnRender(DrawingContext dc)
            {
                dc.DrawRectangle(Fill, null, new Rect(RenderSize));
            }
        }
    }
}
