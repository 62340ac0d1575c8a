using System;
using System.Collections.Generic;
using System.Globalization;

namespace SWCOM
{
    /// <summary>
    /// The alarm protocol of one data collector, fetched by SWCOM_Local.StartGetEMISAlarms: the
    /// entries it logged from TBeginUTC / Refid on. The request is the EMIS command
    /// 0x0110 with the time (seconds since 1980, UTC, 4 bytes) and the reference id (2 bytes); the
    /// answer is the entries as text lines (code page 1252, CR LF between them), each
    ///   yyyy-MM-dd HH:mm:ss;REFID;ALARMID;SYSID;STATUS;GROUP;TEXT
    /// (time in UTC, SYSID as 8 hex digits DS GR DP, STATUS 0 going, 1 coming, 2 acknowledged).
    /// </summary>
    public class EMIS_AlarmProtokoll
    {
        internal const ushort EMIS_Befehl_AlarmProtokoll = 0x0110;
        internal const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        private volatile AuftragsStatus status = AuftragsStatus.Waiting;

        public ushort DSid { get; set; }
        /// <summary>
        /// Busy while the request runs, Finished with AlarmStrings filled, negative on an error.
        /// </summary>
        public AuftragsStatus Status { get { return status; } internal set { status = value; } }
        /// <summary>
        /// Set to end the running request; it then ends with ErrAuftragAbgebrochen.
        /// </summary>
        public bool Abbruch { get; set; }
        public List<string> AlarmStrings { get; internal set; } = new List<string>();
        /// <summary>
        /// Count of the entries read since the protocol was made or the count was set to 0.
        /// </summary>
        public int Alarmcounter { get; set; }
        public DateTime TBeginUTC { get; set; }
        public ushort Refid { get; set; }

        public Exception ParseLine(string Line, out DateTime TBegin, out ushort RefId, out uint AlarmId, out uint SysId,
                                   out string Text, out ushort Status, out ushort Group)
        {
            TBegin = DateTime.MinValue;
            RefId = 0;
            AlarmId = 0;
            SysId = 0;
            Text = String.Empty;
            Status = 0;
            Group = 0;
            string[] F = Line.Split(new char[] { ';' }, 7);
            if (F.Length < 7 ||
                !DateTime.TryParseExact(F[0], TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out TBegin) ||
                !ushort.TryParse(F[1], out RefId) ||
                !uint.TryParse(F[2], out AlarmId) ||
                !uint.TryParse(F[3], NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out SysId) ||
                !ushort.TryParse(F[4], out Status) ||
                !ushort.TryParse(F[5], out Group))
                return new FormatException(String.Format("DS{0:00}: ungültiger Eintrag im Alarmprotokoll: {1}", DSid, Line));
            Text = F[6];
            return null;
        }
    }
}
