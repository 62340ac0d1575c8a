// Stand-in for Syncfusion.Windows.Shared.EditorBase, DoubleTextBox and IntegerTextBox of Syncfusion WPF:
// text boxes that hold a number; a value outside MinValue..MaxValue is set to the nearer limit.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Syncfusion.Windows.Shared
{
    /// <summary>Shows FocusedBackground instead of Background while it has the focus.</summary>
    public class EditorBase : TextBox
    {
        private Brush focusedBackground;
        private Brush unfocusedBackground;

        public Brush FocusedBackground
        {
            get { return focusedBackground; }
            set { focusedBackground = value; if (IsKeyboardFocusWithin && value != null) base.Background = value; }
        }

        protected override void OnGotKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            unfocusedBackground = Background;
            if (focusedBackground != null) Background = focusedBackground;
        }

        protected override void OnLostKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (focusedBackground != null && Background == focusedBackground && unfocusedBackground != null) Background = unfocusedBackground;
        }
    }

    public class DoubleTextBox : EditorBase
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double?), typeof(DoubleTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        private readonly TextSync sync;

        public DoubleTextBox()
        {
            MinValue = double.MinValue;
            MaxValue = double.MaxValue;
            sync = new TextSync(this, () => Value.HasValue ? Value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty, Parse);
        }

        public double? Value { get { return (double?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }

        public event PropertyChangedCallback ValueChanged;

        private void Parse(string text)
        {
            double v;
            if (text.Length == 0) Value = null;
            else if (double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out v))
                Value = v < MinValue ? MinValue : v > MaxValue ? MaxValue : v;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DoubleTextBox tb = (DoubleTextBox)d;
            tb.sync.Show();
            if (tb.ValueChanged != null) tb.ValueChanged(d, e);
        }
    }

    public class IntegerTextBox : EditorBase
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(long?), typeof(IntegerTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        private readonly TextSync sync;

        public IntegerTextBox()
        {
            sync = new TextSync(this, () => Value.HasValue ? Value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty, Parse);
        }

        public long? Value { get { return (long?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        public event PropertyChangedCallback ValueChanged;

        private void Parse(string text)
        {
            long v;
            // This stub has no MinValue or MaxValue, so any long that parses is taken as it is,
            // while the IntegerTextBox of Syncfusion has both limits.
            if (text.Length == 0) Value = null;
            else if (long.TryParse(text, NumberStyles.Integer | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out v)) Value = v;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntegerTextBox tb = (IntegerTextBox)d;
            tb.sync.Show();
            if (tb.ValueChanged != null) tb.ValueChanged(d, e);
        }
    }
}
