using System;
using System.Collections.Generic;

namespace EMPQ_Control
{
    /// <summary>
    /// An analysis file (EN 50160 / IEC 61000-2-2) as Analysis_50160_61000 reads it: the device,
    /// the time range, the limits (percent of the nominal value) and the results per measurand.
    /// </summary>
    public class File_Analysis_Result
    {
        public string Filename;
        public Exception FileReadResult;
        public Analysis_Type Analysis_Type = Analysis_Type.undefined;
        public ushort Device_Type;
        public string Device_SerNo = String.Empty, Device_Name = String.Empty;
        public DateTime Timestamp_Start, Timestamp_End;
        public TimeSpan Duration;
        public float Nominal_Voltage, Nominal_Frequency;
        public float Limit_Min_Freq_1, Limit_Max_Freq_1, Time_Percent_Freq_1, Limit_Min_Freq_2, Limit_Max_Freq_2, Time_Percent_Freq_2;
        public float Limit_Min_Slow_Voltage_Variation_1, Limit_Max_Slow_Voltage_Variation_1, Time_Percent_Slow_Voltage_Variation_1;
        public float Limit_Min_Slow_Voltage_Variation_2, Limit_Max_Slow_Voltage_Variation_2, Time_Percent_Slow_Voltage_Variation_2;
        public float Limit_Max_Voltage_Asymmetry, Time_Percent_Voltage_Asymmetry;
        /// <summary>
        /// By harmonic number 0..51.
        /// </summary>
        public float[] Limits_Max_Hnn_U = new float[52];
        public float Time_Percent_Hnn_U, Limit_THD_U, Time_Percent_THD_U, Limit_Voltage_Drops, Limit_Voltage_Overshoots;

        public Analysis_Result Analysis_Frequency = new Analysis_Result(), Analysis_VoltageAsymmetry = new Analysis_Result();
        /// <summary>
        /// By phase 0..2 (and harmonic number 0..51).
        /// </summary>
        public Analysis_Result[] Analysis_Voltage = Results(3), Analysis_THD = Results(3);
        public Analysis_Result[,] Analysis_Harmonics = new Analysis_Result[3, 52];
        public List<DistributionEntry> Distribution_Frequency = new List<DistributionEntry>(), Distribution_VoltageAsymmetry = new List<DistributionEntry>();
        public List<DistributionEntry>[] Distribution_Voltage = { new List<DistributionEntry>(), new List<DistributionEntry>(), new List<DistributionEntry>() };
        public List<DistributionEntry>[] Distribution_THD = { new List<DistributionEntry>(), new List<DistributionEntry>(), new List<DistributionEntry>() };
        public List<VoltageDropEntry> Analysis_Voltage_Drops = new List<VoltageDropEntry>();

        public File_Analysis_Result()
        {
            for (int p = 0; p < 3; p++)
                for (int h = 0; h < 52; h++)
                    Analysis_Harmonics[p, h] = new Analysis_Result();
        }

        private static Analysis_Result[] Results(int n)
        {
            Analysis_Result[] R = new Analysis_Result[n];
            for (int i = 0; i < n; i++)
                R[i] = new Analysis_Result();
            return R;
        }
    }

    /// <summary>
    /// Result of one measurand: share of time (percent) and count of limit violations for the
    /// two limit sets F1 and F2, and min/average/max (no value: Min MaxValue, Max MinValue).
    /// </summary>
    public class Analysis_Result
    {
        public double F1_Duration_Limit_violated, F2_Duration_Limit_violated;
        public uint F1_Count_Limit_violated, F2_Count_Limit_violated;
        public double Min_Value = double.MaxValue, Average_Value, Max_Value = double.MinValue;
    }

    /// <summary>
    /// A class of a distribution curve: its value, share and count of values; non-zero when it
    /// also counts the values below (first class) or above (last class).
    /// </summary>
    public class DistributionEntry
    {
        public uint Nr;
        public double Value;
        public double Relative_Frequency;
        public uint Count;
        public short IncludesAlsoLowerOrHigherValues;
    }

    public class VoltageDropEntry
    {
        public uint Nr { get; }
        public DateTime Timestamp { get; }
        public TimeSpan Duration { get; }
        public float VoltageDropInPercent { get; }
        /// <summary>
        /// 1..3.
        /// </summary>
        public byte Phase { get; }

        public VoltageDropEntry(uint Nr, DateTime Timestamp, TimeSpan Duration, float VoltageDropInPercent, byte Phase)
        {
            this.Nr = Nr;
            this.Timestamp = Timestamp;
            this.Duration = Duration;
            this.VoltageDropInPercent = VoltageDropInPercent;
            this.Phase = Phase;
        }
    }

    public class AnalysisFileReadException : Exception
    {
        public AnalysisFileReadException(string Message) : base(Message) { }
    }
}
