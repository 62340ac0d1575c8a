using System;
using System.Windows.Data;
using System.Windows;

/// <summary>
/// Maps a short to a checkbox state: only values above zero count as checked, so zero and negatives
/// both show unchecked.
/// </summary>
public class ShortToBool_Converter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        short s = (short)value;
        bool b = false;
        if (s > 0) b = true;

        return b;
    }

    /// <summary>
    /// Writes back 1 or 0 boxed as short, so the bound source gets a short.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        bool b = (bool)value;

        short s = 0;
        if (b) s = 1;

        return s;
    }
}
