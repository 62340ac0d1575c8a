// Stand-in for Xceed.Wpf.Toolkit.DateTimeUpDown / DateTimePicker of the Xceed Extended WPF Toolkit:
// a text box that holds a DateTime? value, shown and parsed in the current culture.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.Primitives")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>The display formats the project's XAML names.</summary>
    public enum DateTimeFormat { FullDateTime, LongTime }

    public class DateTimeUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimeUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>), typeof(DateTimeUpDown));

        private bool showing, parsing;
        private DateTimeFormat format = DateTimeFormat.FullDateTime;

        public DateTime? Value { get { return (DateTime?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        public DateTimeFormat Format { get { return format; } set { format = value; ShowValue(); } }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// FullDateTime is shown with the general pattern G here, while Xceed shows it with the
        /// full date and time pattern of the culture.
        /// </summary>
        private string Pattern { get { return format == DateTimeFormat.LongTime ? "T" : "G"; } }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeUpDown ud = (DateTimeUpDown)d;
            ud.ShowValue();
            ud.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        private void ShowValue()
        {
            // While the user types, the text stays as typed; it is formatted again on focus loss.
            if (parsing) return;
            showing = true;
            Text = Value.HasValue ? Value.Value.ToString(Pattern, CultureInfo.CurrentCulture) : string.Empty;
            showing = false;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (showing) return;
            parsing = true;
            DateTime t;
            if (Text.Trim().Length == 0)
                Value = null;
            else if (DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out t))
            {
                // A time-only format keeps the date part of the value it edits.
                if (format == DateTimeFormat.LongTime && Value.HasValue)
                    t = Value.Value.Date + t.TimeOfDay;
                Value = t;
            }
            parsing = false;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            ShowValue();
        }
    }

    /// <summary>
    /// The class is empty, so it has no calendar drop-down, unlike the DateTimePicker of Xceed.
    /// </summary>
    public class DateTimePicker : DateTimeUpDown
    {
    }
}
