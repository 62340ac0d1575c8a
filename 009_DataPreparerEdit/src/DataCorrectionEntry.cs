/*
 * Holds one correction, made of a SysId and time key with a new value and status, and converts it
 * to and from one line of the script file. ReadFromString and WriteToString mirror each other. The
 * key is written in the day.month.year layout that the parser reads with the de-de culture, and
 * the value uses the current culture on both sides.
 */
namespace DataPreparerEdit
{
    using System;
    using System.Globalization;
    using SWTOOLS;

    public class DataCorrectionEntry : CopyableObject
    {
        public DataCorrectionEntry_Key ID;

        public double NewValue { get; set; }

        public short NewStatus { get; set; }

        public DataCorrectionEntry()
        {
            ID = new DataCorrectionEntry_Key(0, DateTime.MinValue);

            return;
        }

        public DataCorrectionEntry(uint SysId, System.DateTime TimeStamp, double Value_Diff, short Status)
        {
            this.ID = new DataCorrectionEntry_Key(SysId, TimeStamp);

            this.NewValue = Value_Diff;

            this.NewStatus = Status;
        }

        /// <summary>
        /// Used by the file load; an unparsable line throws instead of leaving a default entry
        /// behind.
        /// </summary>
        public DataCorrectionEntry(string s)
        {
            if (!this.ReadFromString(s))
                throw new DataCorrectionEntryException(string.Format(Properties.Resources.Der_Eintrag_0_ist_kein_gültiger_DataCorrectionEntry, s));
        }

        public bool ReadFromString(string s)
        {
            string[] Splitted = s.Split(';');

            // A written line ends with ";" and so splits into five parts. Only the first four are
            // read, so further fields, such as the old value and old status named in the header,
            // are ignored.
            if (Splitted.Length < 4)
                return false;

            string s2 = Splitted[0].Trim();

            uint SysId;

            if (!uint.TryParse(s2, out SysId))
                return false;



            s2 = Splitted[1].Trim();

            DateTime TimeStamp;

            if (!DateTime.TryParse(s2, new CultureInfo("de-de"), DateTimeStyles.None, out TimeStamp))
                return false;


            s2 = Splitted[2].Trim();

            double Value_Diff;

            if (!double.TryParse(s2, out Value_Diff))
                return false;


            s2 = Splitted[3].Trim();

            short Status;

            if (!short.TryParse(s2, out Status))
                return false;

            // Fields are assigned only after all four parts have parsed, so a false result leaves
            // the entry unchanged.
            this.ID = new DataCorrectionEntry_Key(SysId, TimeStamp);

            this.NewValue = Value_Diff;

            this.NewStatus = Status;

            return true;
        }

        public override string ToString()
        {
            return this.WriteToString();
        }

        public string WriteToString()
        {
            string s1 = this.ID.ToString();

            // The key text already ends with "; ". The value is padded to 18 characters with six
            // decimals, so 1.5 with status 3 yields "0000000042; dd.MM.yyyy HH:mm:ss;
            // 1.500000; 3;".
            s1 += string.Format("{0,18:F6}", NewValue);

            s1 += "; " + this.NewStatus.ToString() + ";";

            return s1;
        }
    }
}
