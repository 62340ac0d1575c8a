/*
 * Parses a measurement export, given as INI-style bytes, into typed objects. MeasuringHandler_Base
 * splits the bytes into the shared Lines list and reads the common [HEADER_GENERAL] keys.
 * MeasuringHandler_CURVE and MeasuringHandler_METERING override GetCurveData: each calls the base
 * first, checks that the header Type matches, then reads its own sections from the same Lines.
 * Failures are returned as Exception objects rather than thrown, and null means success; parsing
 * stops at the first failing key, except in the metering value loop. Samples become CPoint pairs
 * of time and value, and metering columns are assigned to DataRecording entries in ascending ID
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SWTOOLS;
using System.Windows.Documents;

namespace EMPQ_Control.Monitor
{
    /// <summary>
    /// Parser for the common header; the derived handlers rely on it to fill Lines before they read
    /// their own sections.
    /// </summary>
    public class MeasuringHandler_Base
    {
        /// <summary>
        /// Text lines of the current data set, filled by GetCurveData and read by the derived
        /// classes; stays null until the first call.
        /// </summary>
        protected List<string> Lines;

        #region public properties
        public MeasuringType Type { get; set; }
        public int Device_Type { get; set; }
        public string Device_SerNo { get; set; }
        public string Device_Name { get; set; }
        public string Event_Type { get; set; }
        /// <summary>
        /// Trigger moment built from whole seconds plus a microsecond part, expressed in local
        /// time.
        /// </summary>
        public DateTime Timestamp_TRIGGER { get; set; }
        #endregion

        #region constructor
        public MeasuringHandler_Base() { }
        #endregion

        #region public methods
        /// <summary>
        /// Returns null on success, or the first problem found as an Exception without throwing it;
        /// properties assigned before a failure keep their new values.
        /// </summary>
        public virtual Exception GetCurveData(byte[] Data)
        {
            // Load DebugData from File
            if (Data == null)
                Data = File.ReadAllBytes(@"d:\Projekte\VisualStudio\_GARNENO\Geraete-Manager\EMPQ-Control\Dokumentation\Metering.ini");
            // Splits the bytes into Lines; a non-null result ends parsing immediately, before any
            // key is read.
            Exception ex = swtools.GetLinesFromByteArray(Data, out Lines);

            if (ex != null)
                return ex;

            #region determine the type of curve from header
            // Determine the curve type
            // curve type: CURVE, METERING, ANALYSIS_EN50160
            string sValue = (swtools.INI_GetString(Lines, "HEADER_GENERAL", "Type") ?? string.Empty).Trim().ToUpper();
            // The value is trimmed and upper-cased first, so " curve " matches CURVE; a missing
            // key becomes an empty string and falls through to NotSupportedException.
            if (sValue == "CURVE") Type = MeasuringType.CURVE;
            else if (sValue == "METERING") Type = MeasuringType.METERING;
            else if (sValue == "ANALYSIS_EN50160") Type = MeasuringType.ANALYSIS_EN50160;
            else if (sValue == "ANALYSIS_IEC61000_2_2") Type = MeasuringType.ANALYSIS_IEC61000_2_2;
            else return new NotSupportedException(String.Format(">{0}< is not a valid Metering type", sValue));
            #endregion

            #region device type
            // determine device type
            sValue = swtools.INI_GetString(Lines, "HEADER_GENERAL", "Device_Type");
            // Presence and number format are checked separately, so a missing key and non-integer
            // text produce different exception types.
            if (sValue == null) return new KeyNotFoundException(@"Key >DeviceType< not found in section [HEADER_GENERAL]!");

            int DeviceType;
            if (int.TryParse(sValue, out DeviceType)) Device_Type = DeviceType;
            else return new InvalidCastException(String.Format("{0} is not a valid Device_Type", sValue));
            #endregion

            #region device serial
            // Serial, name and event type are kept as raw strings without further parsing; only
            // their absence is an error.
            sValue = swtools.INI_GetString(Lines, "HEADER_GENERAL", "Device_SerNo");
            if (sValue != null) Device_SerNo = sValue;
            else return new KeyNotFoundException(@"Key >Device_SerNo< not found in section [HEADER_GENERAL]!");
            #endregion

            #region device name
            sValue = swtools.INI_GetString(Lines, "HEADER_GENERAL", "Device_Name");
            if (sValue != null) Device_Name = sValue;
            else return new KeyNotFoundException(@"Key >Device_Name< not found in section [HEADER_GENERAL]!");
            #endregion

            #region event type
            sValue = swtools.INI_GetString(Lines, "HEADER_GENERAL", "Event_Type");
            if (sValue != null) Event_Type = sValue;
            else return new KeyNotFoundException(@"Key >Event_Type< not found in section [HEADER_GENERAL]!");
            #endregion

            #region curve start time stamp
            sValue = swtools.INI_GetString(Lines, "HEADER_GENERAL", "Timestamp_TRIGGER_Sek");
            if (sValue == null) return new KeyNotFoundException(@"Key >Timestamp_TRIGGER_Sek< not found in section [HEADER_GENERAL]!");

            uint TstampTrigS;
            if (!uint.TryParse(sValue, out TstampTrigS)) return new InvalidCastException(String.Format(">{0}< is not valid for Timestamp_TRIGGER_Sek", sValue));
            // Whole seconds are converted with Time1980ToTime and then to local time; the
            // microsecond part is added below, so this assignment must come first.
            Timestamp_TRIGGER = swtools.Time1980ToTime(TstampTrigS).ToLocalTime();

            sValue = swtools.INI_GetString(Lines, "HEADER_GENERAL", "Timestamp_TRIGGER_us");
            if (sValue == null) return new KeyNotFoundException(@"Key >Timestamp_TRIGGER_us< not found in section [HEADER_GENERAL]!");

            uint TstampTrigUS;
            if (!uint.TryParse(sValue, out TstampTrigUS)) return new InvalidCastException(String.Format(">{0}< is not valid for Timestamp_TRIGGER_us", sValue));
            // Microseconds times 10 gives ticks of 100 ns; for example, 250 µs adds 2500 ticks to
            // the seconds value set above.
            Timestamp_TRIGGER = Timestamp_TRIGGER.AddTicks(TstampTrigUS * 10);

            #endregion

            // Every header key was present and parsed.
            return null;
        }
        #endregion
    }

    /// <summary>
    /// Handler for CURVE data with two series sets, waveform samples and RMS samples, each with its
    /// own start time and sample interval.
    /// </summary>
    public class MeasuringHandler_CURVE: MeasuringHandler_Base
    {
        #region public properties
        /// <summary>
        /// Start and end of the waveform series, each built from a seconds key plus a microseconds
        /// key, like the trigger time.
        /// </summary>
        public DateTime CurveTimeStart { get; set; }
        public DateTime CurveTimeEnd { get; set; }
        /// <summary>
        /// Spacing of waveform samples; a sample with index n is placed at CurveTimeStart plus n
        /// times CurveIntervall.
        /// </summary>
        public TimeSpan CurveIntervall { get; set; }
        public DateTime CurveEffTimeStart { get; set; }
        public DateTime CurveEffTimeEnd { get; set; }
        public TimeSpan CurveEffIntervall { get; set; }
        /// <summary>
        /// Each list holds one channel's waveform samples in the order the data lines are read.
        /// </summary>
        public List<CPoint> U1 { get; set; }
        public List<CPoint> U2 { get; set; }
        public List<CPoint> U3 { get; set; }
        public List<CPoint> U4 { get; set; }
        public List<CPoint> I1 { get; set; }
        public List<CPoint> I2 { get; set; }
        public List<CPoint> I3 { get; set; }
        public List<CPoint> In { get; set; }
        /// <summary>
        /// RMS counterparts, filled from DATA_CURVE_EFFECTIVE using the effective start time and
        /// interval.
        /// </summary>
        public List<CPoint> Ueff1 { get; set; }
        public List<CPoint> Ueff2 { get; set; }
        public List<CPoint> Ueff3 { get; set; }
        public List<CPoint> Ueff4 { get; set; }
        public List<CPoint> Ieff1 { get; set; }
        public List<CPoint> Ieff2 { get; set; }
        public List<CPoint> Ieff3 { get; set; }
        public List<CPoint> Ieffn { get; set; }
        #endregion

        #region constructor
        /// <summary>
        /// Every list is created up front, so none is null, even when GetCurveData fails or is
        /// never called.
        /// </summary>
        public MeasuringHandler_CURVE() :
            base()
        {
            U1 = new List<CPoint>();
            U2 = new List<CPoint>();
            U3 = new List<CPoint>();
            U4 = new List<CPoint>();
            I1 = new List<CPoint>();
            I2 = new List<CPoint>();
            I3 = new List<CPoint>();
            In = new List<CPoint>();
            Ueff1 = new List<CPoint>();
            Ueff2 = new List<CPoint>();
            Ueff3 = new List<CPoint>();
            Ueff4 = new List<CPoint>();
            Ieff1 = new List<CPoint>();
            Ieff2 = new List<CPoint>();
            Ieff3 = new List<CPoint>();
            Ieffn = new List<CPoint>();
        }
        #endregion

        #region public methods
        /// <summary>
        /// Runs in order: base header, type check, timing from HEADER_CURVE_FORM and
        /// HEADER_CURVE_EFFECTIVE, then the two data sections; the timing must be read first
        /// because each sample time is derived from it.
        /// </summary>
        public override Exception GetCurveData(byte[] Data)
        {
            Exception ex = base.GetCurveData(Data);

            if (ex != null)
                return ex;

            // A valid header of another type, such as METERING, is rejected here instead of being
            // read as a curve.
            if (Type != MeasuringType.CURVE)
                return new UnexpectedCurveTypeException("Invalid data for expected curve type CURVE!");

            string sValue;
            #region curve standard interval
            sValue = swtools.INI_GetString(Lines, "HEADER_CURVE_FORM", "Intervall_us");
            if (sValue == null) return new KeyNotFoundException(@"Key >Intervall_us< not found in section [HEADER_GENERAL]!");

            uint Intervall;
            if (!uint.TryParse(sValue, out Intervall)) return new InvalidCastException(String.Format(">{0}< is not valid for Intervall_us", sValue));
            // Microseconds times 10 gives ticks; for example, Intervall_us 200 yields 2000 ticks,
            // or 0.2 ms.
            CurveIntervall = new TimeSpan(Intervall * 10);
            #endregion

            #region curve standard start time stamp
            sValue = swtools.INI_GetString(Lines, "HEADER_CURVE_FORM", "Timestamp_Start_Sek");
            if (sValue == null) return new KeyNotFoundException(@"Key >Timestamp_Start_Sek< not found in section [HEADER_GENERAL]!");

            uint TimestampSec;

            if (!uint.TryParse(sValue, out TimestampSec)) return new InvalidCastException(String.Format(">{0}< is not valid for Timestamp_Start_Sek", sValue));

            // Seconds converted and localised first; the microsecond part from the next key is
            // added afterwards.
            CurveTimeStart = swtools.Time1980ToTime(TimestampSec).ToLocalTime();

            sValue = swtools.INI_GetString(Lines, "HEADER_CURVE_FORM", "Timestamp_Start_us");
            if (sValue == null) return new KeyNotFoundException(@"Key >Timestamp_Start_us< not found in section [HEADER_GENERAL]!");

            uint Timestamp_uSec;

            if (!uint.TryParse(sValue, out Timestamp_uSec)) return new InvalidCastException(String.Format(">{0}< is not valid for Timestamp_Start_us", sValue));
            CurveTimeStart = CurveTimeStart.AddTicks(Timestamp_uSec * 10);
            #endregion

            #region curve standard end time stamp
            sValue = swtools.INI_GetString(Lines, "HEADER_CURVE_FORM", "Timestamp_End_Sek");
            if (sValue == null) return new KeyNotFoundException(@"Key >Timestamp_End_Sek< not found in section [HEADER_GENERAL]!");

            // TimestampSec and Timestamp_uSec are reused from the start-time block; TryParse
            // overwrites each before it is used.
            if (!uint.TryParse(sValue, out TimestampSec)) return new InvalidCastException(String.Format(">{0}< is not valid for Timestamp_End_Sek", sValue));
            CurveTimeEnd = swtools.Time1980ToTime(TimestampSec).ToLocalTime();

            sValue = swtools.INI_GetString(Lines, "HEADER_CURVE_FORM", "Timestamp_End_us");
            if (sValue == null) return new KeyNotFoundException(@"Key >Timestamp_End_us< not found in section [HEADER_GENERAL]!");

            if (!uint.TryParse(sValue, out Timestamp_uSec)) return new InvalidCastException(String.Format(">{0}< is not valid for Timestamp_End_us", sValue));
            CurveTimeEnd = CurveTimeEnd.AddTicks(Timestamp_uSec * 10);
            #endregion

            #region curve effective interval
            // Same key name as in the waveform header, but looked up in HEADER_CURVE_EFFECTIVE, so
            // the RMS interval can differ.
            sValue = swtools.INI_GetString(Lines, "HEADER_CURVE_EFFECTIVE", "Intervall_us");
            if (sValue == null) return new KeyNotFoundException(@"Key >Intervall_us< not found in section [HEADER_GENERAL]!");

            if (!uint.TryParse(sValue, out Intervall)) return new InvalidCastException(String.Format(">{0}< is not valid for Intervall_us", sValue));
            CurveEffIntervall = new TimeSpan(Intervall * 10);
            #endregion

            #region curve effective start time stamp
            sValue = swtools.INI_GetString(Lines, "HEADER_CURVE_EFFECTIVE", "Timestamp_Start_Sek");
            if (sValue == null) return new KeyNotFoundException(@"Key >Timestamp_Start_Sek< not found in section [HEADER_GENERAL]!");

            if (!uint.TryParse(sValue, out TimestampSec)) return new InvalidCastException(String.Format(">{0}< is not valid for Timestamp_Start_Sek", sValue));

            CurveEffTimeStart = swtools.Time1980ToTime(TimestampSec).ToLocalTime();

            sValue = swtools.INI_GetString(Lines, "HEADER_CURVE_EFFECTIVE", "Timestamp_Start_us");
            if (sValue == null) return new KeyNotFoundException(@"Key >Timestamp_Start_us< not found in section [HEADER_GENERAL]!");

            if (!uint.TryParse(sValue, out Timestamp_uSec)) return new InvalidCastException(String.Format(">{0}< is not valid for Timestamp_Start_us", sValue));
            CurveEffTimeStart = CurveEffTimeStart.AddTicks(Timestamp_uSec * 10);
            #endregion

            #region curve effective end time stamp
            sValue = swtools.INI_GetString(Lines, "HEADER_CURVE_EFFECTIVE", "Timestamp_End_Sek");
            if (sValue == null) return new KeyNotFoundException(@"Key >Timestamp_End_Sek< not found in section [HEADER_GENERAL]!");

            if (!uint.TryParse(sValue, out TimestampSec)) return new InvalidCastException(String.Format(">{0}< is not valid for Timestamp_End_Sek", sValue));
            CurveEffTimeEnd = swtools.Time1980ToTime(TimestampSec).ToLocalTime();

            sValue = swtools.INI_GetString(Lines, "HEADER_CURVE_EFFECTIVE", "Timestamp_End_us");
            if (sValue == null) return new KeyNotFoundException(@"Key >Timestamp_End_us< not found in section [HEADER_GENERAL]!");

            if (!uint.TryParse(sValue, out Timestamp_uSec)) return new InvalidCastException(String.Format(">{0}< is not valid for Timestamp_End_us", sValue));
            CurveEffTimeEnd = CurveEffTimeEnd.AddTicks(Timestamp_uSec * 10);
            #endregion

            #region analyze the standard curve data
            // Only lines of DATA_CURVE_FORM whose key begins with MW are taken; other keys in that
            // section are ignored.
            List<string> DataLines = swtools.INI_GetLinesInSections_Where_KeyBeginsWith(Lines, "DATA_CURVE_FORM", "MW");

            // Clearing first makes a repeat call replace the points rather than append; if a line
            // fails, the lists keep the points added before it.
            U1.Clear();
            U2.Clear();
            U3.Clear();
            U4.Clear();
            I1.Clear();
            I2.Clear();
            I3.Clear();
            In.Clear();

            // Holds one parsed line, whose eight values are split across the eight channel lists
            // with a shared timestamp.
            CurvePointsAtTimestamp CP;
            foreach (string l in DataLines)
            {
                // The timestamp comes from the index written in the line, not from the line's
                // position in the section.
                if (!GetCurvePointsFromLine(l, CurveTimeStart, CurveIntervall, out CP))
                    return new InvalidCastException(String.Format(@"At least one value in Line >{0}< couldn't be converted to double!", l));

                // GetPoint pairs the line's timestamp with one channel's value.
                U1.Add(CP.GetPoint(CP.U1));
                U2.Add(CP.GetPoint(CP.U2));
                U3.Add(CP.GetPoint(CP.U3));
                U4.Add(CP.GetPoint(CP.U4));
                I1.Add(CP.GetPoint(CP.I1));
                I2.Add(CP.GetPoint(CP.I2));
                I3.Add(CP.GetPoint(CP.I3));
                In.Add(CP.GetPoint(CP.In));
            }
            #endregion

            #region analyze the curve effective data
            // The RMS section is read with the same MW prefix rule as the waveform section.
            List<string> DataLines_eff = swtools.INI_GetLinesInSections_Where_KeyBeginsWith(Lines, "DATA_CURVE_EFFECTIVE", "MW");

            Ueff1.Clear();
            Ueff2.Clear();
            Ueff3.Clear();
            Ueff4.Clear();
            Ieff1.Clear();
            Ieff2.Clear();
            Ieff3.Clear();
            Ieffn.Clear();

            foreach (string l in DataLines_eff)
            {
                // The RMS samples use the RMS interval and start time.
                if (!GetCurvePointsFromLine(l, CurveEffTimeStart, CurveEffIntervall, out CP))
                    return new InvalidCastException(String.Format(@"At least one value in Line >{0}< couldn't be converted to double!", l));

                Ueff1.Add(CP.GetPoint(CP.U1));
                Ueff2.Add(CP.GetPoint(CP.U2));
                Ueff3.Add(CP.GetPoint(CP.U3));
                Ueff4.Add(CP.GetPoint(CP.U4));
                Ieff1.Add(CP.GetPoint(CP.I1));
                Ieff2.Add(CP.GetPoint(CP.I2));
                Ieff3.Add(CP.GetPoint(CP.I3));
                Ieffn.Add(CP.GetPoint(CP.In));
            }
            #endregion

            return null;
        }
        /// <summary>
        /// Reads the sample index between the MW prefix and '=', then eight semicolon-separated
        /// values in the order U1, U2, U3, U4, I1, I2, I3, In; returns false at the first field
        /// that does not parse, leaving CP partly filled.
        /// </summary>
        private bool GetCurvePointsFromLine(string Line, DateTime Start, TimeSpan Intervall, out CurvePointsAtTimestamp CP)
        {
            // CP is created before anything else, so the out parameter is assigned even when the
            // method returns false.
            CP = new CurvePointsAtTimestamp();

            int pos;
            // A non-integer index rejects the whole line.
            if (!int.TryParse(swtools.GetEintrag(Line, 0, "MW", "=", false), out pos))
                return false;

            // Sample index times the interval gives the offset from Start. The index
            // is cast to long so the product cannot overflow int; for example, index 250 at an
            // interval of 200 µs (2000 ticks) gives 500000 ticks, which is 50 ms after the start.
            CP.Timestamp = Start.AddTicks((long)pos * Intervall.Ticks);

            double Value;
            // The text after '=' holds the values; each GetValue call consumes one field from the
            // front of it.
            string Values = swtools.GetEintrag(Line, 0, "=", string.Empty, false);
            // The order of these eight calls decides which column lands in which property.
            if (GetValue(ref Values, out Value))
                CP.U1 = Value;
            else
                return false;

            if (GetValue(ref Values, out Value))
                CP.U2 = Value;
            else
                return false;

            if (GetValue(ref Values, out Value))
                CP.U3 = Value;
            else
                return false;

            if (GetValue(ref Values, out Value))
                CP.U4 = Value;
            else
                return false;
            if (GetValue(ref Values, out Value))
                CP.I1 = Value;
            else
                return false;

            if (GetValue(ref Values, out Value))
                CP.I2 = Value;
            else
                return false;

            if (GetValue(ref Values, out Value))
                CP.I3 = Value;
            else
                return false;

            if (GetValue(ref Values, out Value))
                CP.In = Value;
            else
                return false;

            // Any fields after the eighth are ignored.
            return true;
        }
        /// <summary>
        /// Takes the next field from sValues through MoveEintrag and parses it; replacing '.' with
        /// the local decimal separator lets double.TryParse read "230.5" as 230.5 under a culture
        /// that uses a comma.
        /// </summary>
        private bool GetValue(ref string sValues, out double Value)
        {
            string sValue = swtools.MoveEintrag(ref sValues, ";").Replace('.', swtools.GetDecimalTrenner());
            return double.TryParse(sValue, out Value);
        }
        #endregion
    }

    /// <summary>
    /// One sample: a point in time paired with a measured value.
    /// </summary>
    public class CPoint
    {
        #region public properties
        public DateTime TimeStamp { get; set; }
        public double Value { get; set; }
        #endregion

        #region constructor
        public CPoint(DateTime TimeStamp, double Value)
        {
            this.TimeStamp = TimeStamp;
            this.Value = Value;
        }
        /// <summary>
        /// Accepts the time as a microsecond count, converted by Time1980µsToTime.
        /// </summary>
        public CPoint(long TimeStamp_µs, double Value)
        {
            this.TimeStamp = swtools.Time1980µsToTime(TimeStamp_µs);
            this.Value = Value;
        }
        #endregion
    }

    /// <summary>
    /// All eight channel values of one data line at a single timestamp.
    /// </summary>
    public class CurvePointsAtTimestamp
    {
        #region public properties
        public DateTime Timestamp { get; set; }
        public double U1 { get; set; }
        public double U2 { get; set; }
        public double U3 { get; set; }
        public double U4 { get; set; }
        public double I1 { get; set; }
        public double I2 { get; set; }
        public double I3 { get; set; }
        public double In { get; set; }
        #endregion

        #region constructor
        public CurvePointsAtTimestamp() { }
        public CurvePointsAtTimestamp(DateTime Timestamp, double U1, double U2, double U3, double U4, double I1, double I2, double I3, double IN)
        {
            this.Timestamp = Timestamp;
            this.U1 = U1;
            this.U2 = U2;
            this.U3 = U3;
            this.U4 = U4;
            this.I1 = I1;
            this.I2 = I2;
            this.I3 = I3;
            this.In = IN;
        }
        /// <summary>
        /// Converts the microsecond count and chains to the DateTime constructor.
        /// </summary>
        public CurvePointsAtTimestamp(long Timestamp_µs, double U1, double U2, double U3, double U4, double I1, double I2, double I3, double IN) :
            this(swtools.Time1980µsToTime(Timestamp_µs), U1, U2, U3, U4, I1, I2, I3, IN) { }
        #endregion

        #region public methods
        /// <summary>
        /// Used to split one parsed line into per-channel CPoints that share this object's
        /// timestamp.
        /// </summary>
        public CPoint GetPoint(double Value)
        {
            return new CPoint(Timestamp, Value);
        }
        #endregion
    }

    /// <summary>
    /// Handler for METERING data: a set of recordings, each with its own series of values.
    /// </summary>
    public class MeasuringHandler_METERING : MeasuringHandler_Base
    {
        #region public properties
        /// <summary>
        /// Sorted by ID after parsing; a recording's position in this list is the column position
        /// it takes in each data line.
        /// </summary>
        public List<DataRecording> DRs;
        #endregion

        #region constructor
        public MeasuringHandler_METERING() :
            base()
        {
            DRs = new List<DataRecording>();
        }
        #endregion

        #region public methods
        public override Exception GetCurveData(byte[] Data)
        {
            Exception ex = base.GetCurveData(Data);

            if (ex != null)
                return ex;

            if (Type != MeasuringType.METERING)
                return new UnexpectedCurveTypeException("Invalid data for expected curve type METERING!");

            string sValue;
            int value;
            uint v32;

            #region analyze recordings
            // Each section whose name begins with DATARECORDING_ID_ describes one recording.
            List<string> RecLines = swtools.INI_GetSectionNames(Lines, "DATARECORDING_ID_");
            List<string> Rec;
            DataRecording dr;

            foreach (string s in RecLines)
            {
                Rec = swtools.INI_GetSectionContent(Lines, s);
                dr = new DataRecording();

                // The ID is the text after the prefix; for example, DATARECORDING_ID_12 gives 12.
                sValue = swtools.GetEintrag(s, 0, "DATARECORDING_ID_", string.Empty, false);
                if (int.TryParse(sValue, out value))
                    dr.ID = value;
                else
                    return new InvalidCastException(String.Format("{0} is an invalid ID", sValue));

                // Rec holds only this section's lines, so keys are looked up with an empty section
                // name.
                if (swtools.INI_GetInteger(Rec, string.Empty, "Source-ID", out value))
                    dr.Source_ID = value;
                else
                    return new InvalidCastException("Source_ID couldn't be read");

                sValue = swtools.INI_GetString(Rec, string.Empty, "RecordType");
                // Matching is case-insensitive through ToUpper; any other record type aborts
                // parsing.
                if (sValue.ToUpper() == "AVERAGE")
                    dr.RecordType = GR_MWS_Info.RecordType.RECORDTYPE_AVERAGE;
                else if (sValue.ToUpper() == "MIN")
                    dr.RecordType = GR_MWS_Info.RecordType.RECORDTYPE_MIN;
                else if (sValue.ToUpper() == "MAX")
                    dr.RecordType = GR_MWS_Info.RecordType.RECORDTYPE_MAX;
                else
                    return new InvalidCastException("RecordType couldn't be read");

                // Name and Unit are stored exactly as INI_GetString returns them, without checks.
                dr.Name = swtools.INI_GetString(Rec, string.Empty, "Name");
                dr.Unit = swtools.INI_GetString(Rec, string.Empty, "Unit");

                // Null is turned into an empty string before ToUpper; an unrecognised or missing
                // ValueType leaves the property at its default.
                sValue = swtools.INI_GetString(Rec, string.Empty, "ValueType") ?? string.Empty;
                if (sValue.ToUpper() == "BOOLVALUE")
                    dr.ValueType = SWCOM.ValueType.Bool;
                else if (sValue.ToUpper() == "FLOATVALUE")
                    dr.ValueType = SWCOM.ValueType.Float;
                else if (sValue.ToUpper() == "COSPHI")
                    dr.ValueType = SWCOM.ValueType.Enum;

                DRs.Add(dr);
            }

            // Sorting by ID through CompareTo is required before the value loop, because the
            // fields of each data line are assigned to DRs by position, with the first field going
            // to the lowest ID.
            DRs.Sort();
            #endregion

            #region get values
            // Value lines are the keys beginning with T in the DATARECORDING_DATA section.
            List<string> DataLines = swtools.INI_GetLinesInSections_Where_KeyBeginsWith(Lines, "DATARECORDING_DATA", "T");
            DateTime Timestamp;
            bool error = false;
            string sError = string.Empty;
            foreach (string l in DataLines)
            {
                // The text between 'T' and '=' is the line's time in seconds, converted like the
                // header timestamps.
                sValue = swtools.GetEintrag(l, 0, "T", "=", false);
                if (uint.TryParse(sValue, out v32))
                    Timestamp = swtools.Time1980ToTime(v32).ToLocalTime();
                else
                {
                    // A bad timestamp skips the whole line but parsing continues; only the first
                    // bad line is remembered for the message.
                    error = true;
                    if (sError == string.Empty)
                        sError = l;

                    continue;
                }

                string Line = l;
                double d;
                // Drops everything up to '=' so that Line starts with the first value field.
                swtools.MoveEintrag(ref Line, "=");

                // One field per recording; a field that fails to parse is skipped for that
                // recording only, so the other recordings still get a point at this time.
                foreach (DataRecording d1 in DRs)
                {
                    sValue = swtools.MoveEintrag(ref Line, ";");
                    sValue = sValue.Replace('.', swtools.GetDecimalTrenner());
                    if (double.TryParse(sValue, out d))
                        d1.MWs.Add(new CPoint(Timestamp, d));
                    else
                    {
                        error = true;
                        if (sError == string.Empty)
                            sError = l;
                    }
                }
            }
            #endregion

            // The error is reported only after every line has been processed, so DRs hold every
            // value that parsed even when an exception is returned.
            if (error)
                return new FileFormatException(string.Format("Data format Error in Line >{0}<", sError));

            return null;
        }
        #endregion
    }

    /// <summary>
    /// One metering channel; CompareTo orders instances by ID for List.Sort.
    /// </summary>
    public class DataRecording: IComparable
    {
        public int ID { get; set; }
        public int Source_ID { get; set; }
        public int TimeEvent_ID { get; set; }
        public string Name { get; set; }
        public string Unit { get; set; }
        public SWCOM.ValueType ValueType { get; set; }
        public GR_MWS_Info.RecordType RecordType { get; set; }
        /// <summary>
        /// Display text for RecordType from resources; any other value gives an empty string.
        /// </summary>
        public string sRecordType
        {
            get
            {
                switch (RecordType)
                {
                    case GR_MWS_Info.RecordType.RECORDTYPE_AVERAGE:
                        return CurveHandler_Res.Avg;
                    case GR_MWS_Info.RecordType.RECORDTYPE_MAX:
                        return CurveHandler_Res.Max;
                    case GR_MWS_Info.RecordType.RECORDTYPE_MIN:
                        return CurveHandler_Res.Min;
                    default:
                        return string.Empty;
                }
            }
        }
        /// <summary>
        /// Measured values, appended in the order of the data lines.
        /// </summary>
        public List<CPoint> MWs;
        public object Tag { get; set; }
        #region constructor
        public DataRecording() { MWs = new List<CPoint>(); }

        public int CompareTo(object obj)
        {
            // obj is cast directly, so comparing with anything other than a DataRecording throws
            // InvalidCastException.
            DataRecording dr = (DataRecording)obj;
            return ID.CompareTo(dr.ID);
        }
        #endregion
    }

    /// <summary>
    /// Returned by the handlers when the header Type does not match the handler's own type.
    /// </summary>
    public class UnexpectedCurveTypeException : ApplicationException
    {
        public UnexpectedCurveTypeException(String Message): base(Message) { }
    }
    public class DataLengthToShortException : ApplicationException
    {
        public DataLengthToShortException(String Message) : base(Message) { }
    }
    public class CurveReadErrorException : ApplicationException
    {
        public CurveReadErrorException(String Message) : base(Message) { }
    }
}
