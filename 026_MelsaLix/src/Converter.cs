/*
 * WPF value converters that turn stored numeric fields (16-bit versions, serial numbers, second
 * counts, 1980-based timestamps) into the text, numbers or DateTime values bound in the UI, and
 * back. Each class stands alone. Convert goes from the source value to the displayed one and
 * ConvertBack reverses it. The version and timestamp encodings are delegated to swtools. Inputs
 * are unboxed by direct cast, so a boxed value of another type throws InvalidCastException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SWTOOLS;

namespace MelsaLix {
  [ValueConversion(typeof(UInt16), typeof(String))]
  public class VersionConverter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      // The value must be a boxed UInt16. It is unboxed first and then widened, because unboxing
      // straight to Int32 would throw.
      return swtools.GetStrVersion((Int32)(UInt16)value);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      Int32 version = swtools.GetIntVersion((string)value);
      // Only results that fit in 16 bits are passed back as UInt16; anything else, negatives
      // included, yields 0.
      if (version >= 0 && version <= 0xFFFF) return (UInt16)version;
      return 0;
    }
  }

  [ValueConversion(typeof(UInt32), typeof(String))]
  public class SerienNrConverter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      // Pads to at least six digits, so 42 becomes "000042"; longer numbers print in full.
      return ((uint)value).ToString("000000");
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      UInt32 result;
      if (UInt32.TryParse((string)value, out result)) {
        // Parsable text comes back as the same padded string, so "42" gives "000042"; anything
        // else is passed back as typed.
        return result.ToString("000000");
      }
      return value;
    }
  }

  public class MinSekConverter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      UInt32 Value = (UInt32)value;
      // Integer division drops the remainder, so 125 seconds shows as 2.
      return Value / 60;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      // Expects a boxed double, which Convert.ToUInt32 rounds to nearest even: 2.5 becomes 2,
      // giving 120 seconds. Negative input throws OverflowException.
      UInt32 Value = System.Convert.ToUInt32((double)value);
      return Value * 60;
    }
  }

  [ValueConversion(typeof(UInt32), typeof(String))]
  public class SekToMinSekConverter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      UInt32 Time = (UInt32)value;
      UInt32 min = Time / 60;
      UInt32 sek = Time % 60;
      // 125 seconds gives "02:05". More than 99 minutes prints every digit, so 6000 gives
      // "100:00".
      return string.Format("{0:00}:{1:00}", min, sek);
    }
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      string s = (string)value;
      UInt32 min = 0;
      UInt32 sek = 0;
      // With a colon, "2:05" gives 125; an unparsable part counts as 0 and parts after the second
      // are ignored. Without a colon the whole text is minutes, so "3" gives 180.
      if (s.IndexOf(":") > -1) {
        string[] t = s.Split(new char[] { ':' });
        if (!UInt32.TryParse(t[0], out min)) min = 0;
        if (t.Length > 1) { if (!UInt32.TryParse(t[1], out sek)) sek = 0; }
        return min * 60 + sek;
      }
      else {
        if (UInt32.TryParse(s, out min)) return min * 60;
      }
      return 0;
    }
  }

  [ValueConversion(typeof(DateTime), typeof(UInt32))]
  public class DateTimeTime1980Converter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      UInt32 Time1980 = (UInt32)value;
      return swtools.Time1980ToTime(Time1980);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      DateTime aDateTime = (DateTime)value;
      return swtools.TimeToTime1980(aDateTime);
    }
  }

  [ValueConversion(typeof(DateTime), typeof(UInt32))]
  public class DateTimeLocal_Time1980Utc_Converter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      UInt32 Time1980 = (UInt32)value;
      // The stored value is read as UTC and shown in local time. ConvertBack turns it back to UTC
      // before encoding.
      return swtools.Time1980ToTime(Time1980).ToLocalTime();
    }
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      return swtools.TimeToTime1980(((DateTime)value).ToUniversalTime());
    }
  }

  [ValueConversion(typeof(DateTime), typeof(UInt32))]
  public class DateTimeToSekOfDayConverter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      UInt32 Sek = (UInt32)value;
      // The seconds become the time of day on the day after DateTime.MinValue, so 3700 shows
      // 01:01:40. Counts of 86400 or more spill into later days, which ConvertBack drops.
      DateTime Time = DateTime.MinValue;
      Time = Time.AddDays(1);
      return Time.AddSeconds(Sek);
    }
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      // Seconds since midnight, as the UInt32 that Convert takes.
      return (UInt32)((DateTime)value).TimeOfDay.TotalSeconds;
    }
  }

  [ValueConversion(typeof(string), typeof(string))]
  public class StrToHexStrConverter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      return ConvertToHex(value);
    }

    /// <summary>
    /// Used by both directions. Text starting with "0x" in any case is read as hex, other text as
    /// decimal, and unparsable text is returned unchanged.
    /// </summary>
    private static object ConvertToHex(object value) {
      string s = ((string)value).ToLower().Trim();
      UInt64 result;
      if (s.StartsWith("0x")) {
        string n = s.Substring(2);
        if (!ulong.TryParse(n, System.Globalization.NumberStyles.HexNumber, CultureInfo.CurrentCulture, out result)) {
          return value;
        }
      }
      else {
        if (!ulong.TryParse(s, out result)) {
          return value;
        }
      }
      // X4 sets a minimum width, so "255" and "0xff" both become "0x00FF", while larger values
      // keep all their digits.
      return "0x" + result.ToString("X4");
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      return ConvertToHex(value);
    }
  }
}
