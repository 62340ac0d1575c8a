/*
 * Maps a bool to Visibility in reverse: true gives Collapsed, false gives Visible, and null gives
 * Collapsed. ConvertBack returns its input unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Calrito.Opc.Client.AddressSpaceModeler.Converters
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToOppositeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return Visibility.Collapsed;

            // A non-null value that is not a bool makes the unboxing cast throw
            // InvalidCastException.
            return (bool)value == true ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
