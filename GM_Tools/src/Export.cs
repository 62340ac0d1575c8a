/*
 * Builds a semicolon-separated text export of a diagram. The lines of Diag.Header come first. Then
 * each visible curve gets a block with a dashed header and one row per point inside the X axis
 * time window. There are two row builders. One reads MWSEntry tags and uses their status byte and
 * offset, skipping manual entries. The other uses each point's value and valid flag. All lines
 * collect in Lines until WriteTo writes or appends them. The precision of the time column follows
 * the smallest spacing between the curve's points.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SWCOM;
using SWTOOLS;

namespace GM_Tools
{
   public class Export
   {
      private const int LineLength = 60;
      /// <summary>
      /// Negative widths left-align and positive ones right-align, so the format becomes "{0,-23};
      /// {1,16}; {2,-7}; {3,7}".
      /// </summary>
      private const int SpZeit = -23;
      private const int SpWert = 16;
      private const int SpEinheit = -7;
      private const int SpStatus = 7;
      /// <summary>
      /// Points whose status byte equals this value are left out of the MWSEntry export.
      /// </summary>
      private const byte AddedManually = 200;

      /// <summary>
      /// Curves with style 3 or 4 are exported as Ein/Aus text with no unit.
      /// </summary>
      private const Diagramm.CurveStyle OnOffStyle1 = (Diagramm.CurveStyle)3;
      private const Diagramm.CurveStyle OnOffStyle2 = (Diagramm.CurveStyle)4;

      private Diagramm.Diagram Diag;
      private string HeaderFormatStr;
      /// <summary>
      /// Collects the header lines and all curve blocks, which WriteTo then writes out in one go.
      /// </summary>
      private List<string> Lines = new List<string>();

      public Export(Diagramm.Diagram Diag)
      {
         this.Diag = Diag;
         HeaderFormatStr = "{0," + SpZeit.ToString() + "}; {1," + SpWert.ToString() + "}; {2," + SpEinheit.ToString() + "}; {3," + SpStatus.ToString() + "}";
      }

      private bool IsOnOffCurve(Diagramm.Curve C)
      {
         return C.Style == OnOffStyle1 || C.Style == OnOffStyle2;
      }

      private void WriteHeader(Diagramm.Curve C)
      {
         Lines.Add("".PadRight(LineLength, '-'));
         Lines.Add(C.Name);
         Lines.Add("".PadRight(LineLength, '-'));
         Lines.Add(string.Format(HeaderFormatStr, Export_Res.Zeit, Export_Res.Wert, Export_Res.Einheit, Export_Res.Status));
         Lines.Add("".PadRight(LineLength, '-'));
      }

      private void WriteCurve_WithMWSEntry(Diagramm.Curve C)
      {
         // The spacing is taken over all of the curve's points, including those outside the export
         // window.
         TimeSpan minDiff = GetMinDiff(C);
         List<string> curveLines = new List<string>();
         char decimalSeparator = swtools.GetDecimalTrenner();
         foreach (Diagramm.CurvePoint point in C.Points.Values)
         {
            if (point.Tag == null)
               continue;

            MWSEntry entry = point.Tag as MWSEntry;
            if (entry.Status == AddedManually)
               continue;

            DateTime time = entry.Key.TimeStamp.ToLocalTime();
            // Assumes points are in ascending time order: earlier points are skipped, and the
            // first point after Tmax ends the loop.
            if (time < Diag.XAxis.Tmin)
               continue;
            if (time > Diag.XAxis.Tmax)
               break;

            string status = GetMPStatusStr(entry.Status);
            string value, unit;
            if (IsOnOffCurve(C))
            {
               // Values below 0.5 print as Aus, and all others as Ein. For example, 0.4 gives Aus
               // and 1 gives Ein.
               value = entry.Value < 0.5 ? Export_Res.Aus : Export_Res.Ein;
               unit = string.Empty;
            }
            else
            {
               // The offset is added when present. Then the F6 text has the character returned by
               // GetDecimalTrenner replaced with a comma. For example, 12.5 plus 0.25 gives
               // "12.750000", which becomes "12,750000".
               value = (entry.Offset.HasValue ? entry.Value + (double)entry.Offset.Value : entry.Value).ToString("F6");
               value = value.Replace(decimalSeparator, ',');
               unit = C.YAxis.Unit;
            }
            curveLines.Add(string.Format(HeaderFormatStr, GetTimeStr(time, minDiff), value, unit, status));
         }
         // A curve with no rows in the window produces no block at all. Every block ends with an
         // empty line.
         if (curveLines.Count > 0)
         {
            WriteHeader(C);
            Lines.AddRange(curveLines);
            Lines.Add(string.Empty);
         }
      }

      private void WriteCurve(Diagramm.Curve C)
      {
         TimeSpan minDiff = GetMinDiff(C);
         List<string> curveLines = new List<string>();
         char decimalSeparator = swtools.GetDecimalTrenner();
         foreach (Diagramm.CurvePoint point in C.Points.Values)
         {
            // Same window rule as for MWSEntry points, but using XDate, UY and the point's Valid
            // flag.
            if (point.XDate < Diag.XAxis.Tmin)
               continue;
            if (point.XDate > Diag.XAxis.Tmax)
               break;

            string status = point.Valid ? Export_Res.WertGültig : Export_Res.WertUngültig;
            string value, unit;
            if (IsOnOffCurve(C))
            {
               value = point.UY < 0.5 ? Export_Res.Aus : Export_Res.Ein;
               unit = string.Empty;
            }
            else
            {
               value = point.UY.ToString("F6");
               value = value.Replace(decimalSeparator, ',');
               unit = C.YAxis.Unit;
            }
            curveLines.Add(string.Format(HeaderFormatStr, GetTimeStr(point.XDate, minDiff), value, unit, status));
         }
         if (curveLines.Count > 0)
         {
            WriteHeader(C);
            Lines.AddRange(curveLines);
            Lines.Add(string.Empty);
         }
      }

      private TimeSpan GetMinDiff(Diagramm.Curve C)
      {
         Diagramm.CurvePoint previous = null;
         double minDiff = double.MaxValue;
         foreach (Diagramm.CurvePoint point in C.Points.Values)
         {
            if (previous != null)
            {
               double diff = point.UX - previous.UX;
               if (diff < minDiff)
                  minDiff = diff;
            }
            previous = point;
         }
         // Multiplying by 10 converts UX units to 100 ns ticks, so one UX unit counts as one
         // microsecond. For example, a spacing of 1,000,000 gives 10,000,000 ticks, which is 1 s.
         return new TimeSpan((long)(minDiff * 10d));
      }

      private string GetTimeStr(DateTime T, TimeSpan Tdiff)
      {
         // Each tenfold smaller spacing adds one fraction digit. Spacing over 10 s shows whole
         // seconds. A spacing of 0.5 s is 5,000,000 ticks, which is above 1,000,000, so it gets
         // ".ff".
         if (Tdiff.Ticks > 100000000)
            return T.ToString("dd.MM.yyyy HH:mm:ss");
         else if (Tdiff.Ticks > 10000000)
            return T.ToString("dd.MM.yyyy HH:mm:ss.f");
         else if (Tdiff.Ticks > 1000000)
            return T.ToString("dd.MM.yyyy HH:mm:ss.ff");
         else if (Tdiff.Ticks > 100000)
            return T.ToString("dd.MM.yyyy HH:mm:ss.fff");
         else if (Tdiff.Ticks > 10000)
            return T.ToString("dd.MM.yyyy HH:mm:ss.ffff");
         else if (Tdiff.Ticks > 1000)
            return T.ToString("dd.MM.yyyy HH:mm:ss.fffff");
         else if (Tdiff.Ticks > 100)
            return T.ToString("dd.MM.yyyy HH:mm:ss.ffffff");
         else
            return T.ToString("dd.MM.yyyy HH:mm:ss.fffffff");
      }

      public Exception WriteTo(string Filename, bool PointsTagIsMWSEntry, bool AppendIfFileExists)
      {
         string[] headerLines = Diag.Header.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
         foreach (string line in headerLines)
            Lines.Add(line);

         if (PointsTagIsMWSEntry)
         {
            foreach (Diagramm.Curve curve in Diag.Curves)
            {
               if (curve.Visible)
                  WriteCurve_WithMWSEntry(curve);
            }
         }
         else
         {
            foreach (Diagramm.Curve curve in Diag.Curves)
            {
               if (curve.Visible)
                  WriteCurve(curve);
            }
         }

         try
         {
            // When appending, lines are joined with CRLF. The text starts right after the file's
            // last character and ends without a line break.
            if (AppendIfFileExists && File.Exists(Filename))
            {
               StringBuilder sb = new StringBuilder(string.Empty);
               foreach (string line in Lines)
               {
                  if (sb.Length > 0)
                     sb.Append("\r\n");
                  sb.Append(line);
               }
               File.AppendAllText(Filename, sb.ToString());
            }
            else
               File.WriteAllLines(Filename, Lines.ToArray());
         }
         catch (Exception ex)
         {
            // I/O errors are returned rather than thrown. A null return means success.
            return ex;
         }
         return null;
      }

      public string GetMPStatusStr(byte Status)
      {
         try
         {
            // Casting a byte to the enum does not check the value. Bytes without a case fall to
            // default, which formats the raw number into UnbekannterStatus.
            MPStatus status = (MPStatus)Status;
            switch (status)
            {
               case MPStatus.WertGültig:
                  return Export_Res.WertGültig;
               case MPStatus.BeginnNetzausfall:
                  return Export_Res.BeginnNetzausfall;
               case MPStatus.EndeNetzAusfall:
                  return Export_Res.EndeNetzausfall;
               case MPStatus.Tageswechsel:
                  return Export_Res.Tageswechsel;
               case MPStatus.GerätNichtErreichbar:
                  return Export_Res.GerätNichtErreichbar;
               case MPStatus.Adressfehler:
                  return Export_Res.Adressfehler;
               case MPStatus.WertNochnichtVerfügbar:
                  return Export_Res.WertNochnichtVerfügbar;
               case MPStatus.WertNichtBerechenbar:
                  return Export_Res.WertNichtBerechenbar;
               case MPStatus.WertUngültig:
                  return Export_Res.WertUngültig;
               default:
                  return string.Format(Export_Res.UnbekannterStatus, Status);
            }
         }
         catch
         {
            return string.Format(Export_Res.UnbekannterStatus, Status);
         }
      }
   }
}
