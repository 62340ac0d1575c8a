namespace DataPreparerEdit
{
    using System;
    using System.ComponentModel;
    using DataAccess_Base;

    /// <summary>
    /// A row of the counter grid: one value DPV of the data point DPD. Value_Diff and Status write
    /// through to DPV; Value_Diff is given rounded to digits decimals, TimeStamp as local time in
    /// dateFormat.
    /// </summary>
    public class DPValueEntry : INotifyPropertyChanged
    {
        public static ushort digits = 3;

        public static string dateFormat = "dd.MM.yyyy HH:mm:ss";

        public DP_Value DPV { get; private set; }

        public DP_Description DPD { get; private set; }

        public short DpType { get; private set; }

        public DPValueEntry(DP_Value DPV, short DpType, DP_Description DPD)
        {
            this.DPV = DPV;
            this.DpType = DpType;
            this.DPD = DPD;
        }

        public string TimeStamp
        {
            get { return DPV.TimeStamp.ToLocalTime().ToString(dateFormat); }
        }

        public double Value_Diff
        {
            get { return Math.Round(DPV.Value_Diff, Math.Min((int)digits, 15)); }
            set { DPV.Value_Diff = value; Changed("Value_Diff"); }
        }

        public short Status
        {
            get { return DPV.Status; }
            set { DPV.Status = value; Changed("Status"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string info)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }
}
