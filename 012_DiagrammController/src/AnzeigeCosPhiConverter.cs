using System;
using System.Globalization;
using System.Windows.Data;

namespace DiagrammController
{
    /// <summary>
    /// Zwischen dem Wert einer CosPhi-Achse (-1..1, wie YAxis ihn beschriftet) und dem angezeigten
    /// cos phi: ein Achsenwert u > 0 ist 1 - u (induktiv, positiv), sonst -1 - u (kapazitiv,
    /// negativ). Die Abbildung ist ihre eigene Umkehrung, so rechnen beide Richtungen gleich.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class AnzeigeCosPhiConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return AnzeigeWert((double)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return AnzeigeWert((double)value);
        }

        private static double AnzeigeWert(double cos)
        {
            return cos > 0 ? 1d - cos : -1d - cos;
        }
    }
}
