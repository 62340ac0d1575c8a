// Stand-in for Syncfusion.Windows.Shared.UpDown of Syncfusion WPF: a text box that holds a number,
// starting at 0, shown with NumberDecimalDigits decimals; the arrow keys step it by one; it never goes below MinValue.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Syncfusion.Windows.Shared
{
    public class UpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double?), typeof(UpDown),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        private readonly TextSync sync;
        private Brush unfocusedBackground;
        private int numberDecimalDigits = 2;
        private NumberFormatInfo numberFormatInfo;

        public UpDown()
        {
            MinValue = double.MinValue;
            sync = new TextSync(this, Format, Parse);
            sync.Show();
        }

        public double? Value { get { return (double?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public double MinValue { get; set; }
        public int NumberDecimalDigits { get { return numberDecimalDigits; } set { numberDecimalDigits = value; sync.Show(); } }
        /// <summary>Format of the shown number; null means the current culture with NumberDecimalDigits.</summary>
        public NumberFormatInfo NumberFormatInfo { get { return numberFormatInfo; } set { numberFormatInfo = value; sync.Show(); } }
        public Brush FocusedBackground { get; set; }

        public event PropertyChangedCallback ValueChanged;

        private string Format()
        {
            if (!Value.HasValue) return string.Empty;
            if (numberFormatInfo != null) return Value.Value.ToString("N", numberFormatInfo);
            return Value.Value.ToString("N" + numberDecimalDigits, CultureInfo.CurrentCulture);
        }

        private void Parse(string text)
        {
            double v;
            IFormatProvider fp = (IFormatProvider)numberFormatInfo ?? CultureInfo.CurrentCulture;
            if (text.Length == 0) Value = null;
            else if (double.TryParse(text, NumberStyles.Number, fp, out v)) Value = v < MinValue ? MinValue : v;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key != Key.Up && e.Key != Key.Down) return;
            // Each arrow key steps by a fixed 1, and no upper limit applies, while the UpDown of
            // Syncfusion has Step and MaxValue properties for these.
            double v = (Value ?? 0) + (e.Key == Key.Up ? 1 : -1);
            Value = v < MinValue ? MinValue : v;
            sync.Show();
            e.Handled = true;
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            unfocusedBackground = Background;
            if (FocusedBackground != null) Background = FocusedBackground;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (FocusedBackground != null && Background == FocusedBackground && unfocusedBackground != null) Background = unfocusedBackground;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpDown ud = (UpDown)d;
            ud.sync.Show();
            if (ud.ValueChanged != null) ud.ValueChanged(d, e);
        }
    }
}
