/*
 * A WPF user control for editing a diagram's Y axis, whose autorange mode, minimum, maximum and
 * unit are held as dependency properties. The constructor takes the axis and keeps it with its
 * diagram. It fills the autorange combo box with one entry per AutorangeMode value and sets the
 * allowed input range of the min and max boxes from the axis type. The refresh button puts the two
 * entered limits in order and widens them when they are nearly equal, then redraws the diagram.
 * AutoRangeEntry supplies the localized label for each mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Diagramm;
using SW_WPF_Controls;

namespace DiagrammController
{
    /// <summary>
    /// Interaktionslogik für YAxisSettingsControl.xaml
    /// </summary>
    public partial class YAxisSettingsControl : UserControl
    {
        /// <summary>
        /// Defaults to AutorangeMode.Full when never set.
        /// </summary>
        public Diagramm.AutorangeMode AutorangeMode
        {
            get { return (Diagramm.AutorangeMode)GetValue(AutorangeModeProperty); }
            set { SetValue(AutorangeModeProperty, value); }
        }

        public static readonly DependencyProperty AutorangeModeProperty =
            DependencyProperty.Register("AutorangeMode", typeof(Diagramm.AutorangeMode), typeof(YAxisSettingsControl),
            new UIPropertyMetadata(Diagramm.AutorangeMode.Full));

        /// <summary>
        /// Defaults to 0.0, and Ymax to 1.0, so an unset control still describes a span of one.
        /// </summary>
        public double Ymin
        {
            get { return (double)GetValue(YminProperty); }
            set { SetValue(YminProperty, value); }
        }
        public static readonly DependencyProperty YminProperty =
            DependencyProperty.Register("Ymin", typeof(double), typeof(YAxisSettingsControl),
            new UIPropertyMetadata(0.0));


        public double Ymax
        {
            get { return (double)GetValue(YmaxProperty); }
            set { SetValue(YmaxProperty, value); }
        }
        public static readonly DependencyProperty YmaxProperty =
            DependencyProperty.Register("Ymax", typeof(double), typeof(YAxisSettingsControl),
            new UIPropertyMetadata(1.0));

        public string Einheit
        {
            get { return (string)GetValue(EinheitProperty); }
            set { SetValue(EinheitProperty, value); }
        }
        public static readonly DependencyProperty EinheitProperty =
            DependencyProperty.Register("Einheit", typeof(string), typeof(YAxisSettingsControl),
            new UIPropertyMetadata(string.Empty));


        /// <summary>
        /// Taken from the axis passed to the constructor and used only by the refresh click to
        /// redraw.
        /// </summary>
        Diagram Diagram;
        YAxis YA;


        public YAxisSettingsControl(YAxis YA)
        {
            InitializeComponent();
            Diagram = YA.D;
            this.YA = YA;

            // Entries follow the enum's declaration order, and the combo box shows each one
            // through AutoRangeEntry.ToString.
            foreach (AutorangeMode mode in Enum.GetValues(typeof(AutorangeMode)))
            {
                AutoRangeEntry entry = new AutoRangeEntry(mode);
                cbAutoRange.Items.Add(entry);
            }

            // Percent axes accept only -1 to 1 in both boxes, and all other axis types accept plus
            // or minus one billion.
            if (YA.AxisType == YAxisType.Percent)
            {
                dtbYmin.MinValue = -1;
                dtbYmin.MaxValue = 1;
                dtbYmax.MinValue = -1;
                dtbYmax.MaxValue = 1;
            }
            else
            {
                dtbYmin.MinValue = -1000000000;
                dtbYmin.MaxValue = 1000000000;
                dtbYmax.MinValue = -1000000000;
                dtbYmax.MaxValue = 1000000000;
            }
        }

        private void bDiagRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Swaps reversed limits. For example, min 5 and max 2 become min 2 and max 5.
            if (dtbYmin.Value > dtbYmax.Value)
            {
                double t = dtbYmin.Value;
                dtbYmin.Value = dtbYmax.Value;
                dtbYmax.Value = t;
            }

            // Runs after the swap, so max is at least min here. For min 3 and max 3.0005 the
            // difference is below 0.001, so max becomes 4.
            if (Math.Abs(dtbYmin.Value - dtbYmax.Value) < 0.001)
            {
                dtbYmax.Value = dtbYmin.Value + 1;
            }
            Diagram.Redraw();
        }
    }
    public class AutoRangeEntry
    {
        public AutorangeMode AutoRangeMode { get; set; }

        public AutoRangeEntry(AutorangeMode AutoRangeMode)
        { 
            this.AutoRangeMode = AutoRangeMode;
        }

        /// <summary>
        /// Labels come from the project resources, and a value not listed in the switch yields an
        /// empty string.
        /// </summary>
        public override string ToString()
        {
            switch (AutoRangeMode)
            {
                case AutorangeMode.Off:
                    return Properties.Resources.AutorangeMode_None;
                case AutorangeMode.Full:
                    return Properties.Resources.AutorangeMode_Full;
                case AutorangeMode.ZeroBased:
                    return Properties.Resources.AutorangeMode_ZeroBased;
                case AutorangeMode.FullSymmetric:
                    return Properties.Resources.AutorangeMode_FullSymmetric;
                default: return string.Empty;
            }
        }
    }

    public enum TimeEditSource { dtVon, dtBis, dtRange }
    public enum UpdateRangeMode { UpdateTimeVon, UpdateTimeBis }
}
