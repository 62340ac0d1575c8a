/*
 * Provides a numeric text box. Value is a dependency property that binds two-way by default and is
 * coerced into the range MinValue to MaxValue. ShowValue writes Value into Text, and OnTextChanged
 * parses typed text back into Value. The showing and parsing flags break the loop between the two:
 * text written by ShowValue is not parsed again, and a value set from typed text does not
 * overwrite what the user is typing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SW_WPF_Controls
{
    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(double OldValue, double NewValue)
        {
            this.OldValue = OldValue;
            this.NewValue = NewValue;
        }

        public double OldValue { get; private set; }
        public double NewValue { get; private set; }
    }

    /// <summary>
    /// Zahleneingabe: ein Textfeld, das seinen Wert (Value) hält und ihn mit UnitText dahinter
    /// anzeigt. Eingetippter Text wird zum Wert, sobald er sich lesen lässt; Pfeil auf/ab ändert den
    /// Wert um 1. Werte außerhalb MinValue..MaxValue werden auf die nähere Grenze gesetzt.
    /// </summary>
    public class UpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(UpDown),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        private bool showing, parsing;
        private string unitText = string.Empty;
        private double minValue = double.MinValue;
        private double maxValue = double.MaxValue;

        public UpDown()
        {
            ShowValue();
        }

        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        /// <summary>
        /// Re-coerces the current Value at once, so narrowing the range moves a value that now lies
        /// outside it.
        /// </summary>
        public double MinValue { get { return minValue; } set { minValue = value; CoerceValue(ValueProperty); } }
        public double MaxValue { get { return maxValue; } set { maxValue = value; CoerceValue(ValueProperty); } }
        public string UnitText { get { return unitText; } set { unitText = value ?? string.Empty; ShowValue(); } }

        public event EventHandler<ValueChangedEventArgs> ValueChangedEvent;

        private static object CoerceValue(DependencyObject d, object value)
        {
            UpDown ud = (UpDown)d;
            double v = (double)value;
            // Min is tested first: with MinValue 0 and MaxValue 10, 12 becomes 10 and -3 becomes
            // 0; if MinValue exceeds MaxValue, MinValue wins.
            return v < ud.minValue ? ud.minValue : v > ud.maxValue ? ud.maxValue : v;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpDown ud = (UpDown)d;
            ud.ShowValue();
            // WPF calls this only when the coerced value actually changed; the event follows the
            // text update and carries the old and new coerced values.
            if (ud.ValueChangedEvent != null) ud.ValueChangedEvent(ud, new ValueChangedEventArgs((double)e.OldValue, (double)e.NewValue));
        }

        private void ShowValue()
        {
            // While the user types, the text stays as typed; it is shown again on focus loss.
            if (parsing) return;
            showing = true;
            // With Value 12.5, UnitText "mm" and a German current culture, this shows "12,5 mm".
            Text = unitText.Length == 0 ? Value.ToString(CultureInfo.CurrentCulture) : Value.ToString(CultureInfo.CurrentCulture) + " " + unitText;
            showing = false;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (showing) return;
            string t = Text.Trim();
            // Strips the unit the control appended, so "12,5 mm" parses back to 12.5; text that
            // does not parse leaves Value unchanged.
            if (unitText.Length > 0 && t.EndsWith(unitText)) t = t.Substring(0, t.Length - unitText.Length).Trim();
            double v;
            if (double.TryParse(t, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out v))
            {
                // Typed text outside the range is coerced: typing "15" with MaxValue 10 sets Value
                // to 10 but leaves "15" in the box until focus is lost.
                parsing = true;
                Value = v;
                parsing = false;
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            ShowValue();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // ShowValue is called explicitly because a step clamped at a limit does not change
            // Value and so raises no change. Handled keeps the key from reaching the text box.
            if (e.Key == Key.Up) { Value += 1; ShowValue(); e.Handled = true; }
            else if (e.Key == Key.Down) { Value -= 1; ShowValue(); e.Handled = true; }
        }
    }
}
