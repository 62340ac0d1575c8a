/*
 * Tests that drive device jobs through SWCOM_Local against a local gateway process, and that parse
 * the INI-style files a device sends. Each device test writes a device tree that points at a free
 * port and seeds the gateway with text lines for couplers, data points and measurement rows. It
 * then starts SWCOM_Local and polls its jobs with the shared WaitUntil helper until they leave
 * Busy. The parsing tests build file bytes in memory, or write analysis files into a fresh system
 * directory, and check the handlers' fields and the text report. The gateway and SWCOM are stopped
 * in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using EMPQ_Control;
using EMPQ_Control.Monitor;
using GR_MWS_Info;
using SWCOM;
using SWTOOLS;
using Xunit;
using static Tests.SwcomTests;

namespace Tests
{
    /// <summary>
    /// What 013's main control and monitors do with the device (SWCOM against the data-collector
    /// stand-in, device 5 behind coupler 3 of DS 1) and with the files a device sends: the
    /// attachments of events (metering, waveform) and the analyses (EN 50160).
    /// </summary>
    public class EmpqDeviceTests
    {
        /// <summary>
        /// Serializes any object with XmlSerializer for its runtime type, so two configurations can
        /// be compared field by field as one string instead of by reference.
        /// </summary>
        internal static string Xml(object O)
        {
            var w = new StringWriter();
            new XmlSerializer(O.GetType()).Serialize(w, O);
            return w.ToString();
        }

        /// <summary>
        /// Polls FTP_GetProgress until the transfer leaves Busy and returns the status it ended
        /// with. This status may be an error such as VarNotFound, which callers assert themselves.
        /// </summary>
        static AuftragsStatus Ende(SWCOM_Local swc, int handle)
        {
            float p;
            AuftragsStatus s = AuftragsStatus.Busy;
            WaitUntil(() => (s = swc.FTP_GetProgress(handle, out p, false)) != AuftragsStatus.Busy);
            return s;
        }

        /// <summary>
        /// Waits for the transfer, then asks FTP_GetData for the result as type T. Both steps must
        /// report Finished, so a failed transfer fails the test here rather than at the cast.
        /// </summary>
        static T Fertig<T>(SWCOM_Local swc, int handle)
        {
            Assert.Equal(AuftragsStatus.Finished, Ende(swc, handle));
            object data;
            Assert.Equal(AuftragsStatus.Finished, swc.FTP_GetData(handle, typeof(T), out data));
            return (T)data;
        }

        /// <summary>
        /// Builds a job for data point dp of device 5 on coupler 3, lets the caller fill in the
        /// value to write, and calls DoAuftrag until it reports finished. The job object is
        /// returned, so callers read Status or the received bytes from it.
        /// </summary>
        static SysAuftrag_Data Job(SWCOM_Local swc, ushort dp, AuftragsTyp typ, Action<SysAuftrag_Data> write = null)
        {
            var a = new SysAuftrag_Data(new SysID(3, 5, dp), typ, TimeSpan.FromSeconds(3));
            write?.Invoke(a);
            float p;
            bool finished = false;
            WaitUntil(() => { swc.DoAuftrag(a, out p, out finished); return finished; });
            return a;
        }

        [Fact]
        public void Configuration_WrittenToTheDevice_ReadBack_AndKeptOnTheServer()
        {
            // The tree is written for the chosen port before the gateway starts on it, so SWCOM
            // and the gateway meet on that port. The seeded rows give recording 1 two values on
            // the first day, recording 2 one value, and recording 1 one more value on a later day.
            int port = FreePort();
            WriteTree(port);
            PqmGateway.Gateway gateway = StandIn(port, "coupler 3 1000 100 000103 PNET PNET-Koppler",
                "mws 3 5 2024-03-01 08:00:00;1;230.5;0", "mws 3 5 2024-03-01 08:15:00;1;231.25;0", "mws 3 5 2024-03-01 08:15:00;2;229;0", "mws 3 5 2024-03-02 08:00:00;1;1;0");
            var swc = new SWCOM_Local();
            try
            {
                // LocalFile makes Start read the device tree just written instead of querying a
                // server.
                Assert.Null(swc.Start(DeviceTreeSource.LocalFile, ""));
                int h;
                float p;
                // A device with no configuration yet.
                Assert.Equal(AuftragsStatus.Busy, swc.FTP_StartReadConfig(3, 5, typeof(EMPQ_SETTINGS), out h));
                // Nothing has been configured yet, so the read ends with VarNotFound rather than
                // Finished.
                Assert.Equal(AuftragsStatus.VarNotFound, Ende(swc, h));

                var config = new EMPQ_SETTINGS(true, null) { Config_Version = 8, Config_Date = 1400000000 };
                // 40000 characters push the serialized configuration over one transfer block, so
                // the write has to be split.
                config.BasicSettings.Name = new string('x', 40000);   // more than one block
                Assert.Equal(AuftragsStatus.Busy, swc.FTP_StartWriteConfig(3, 5, config, out h));
                Assert.Equal(AuftragsStatus.Finished, Ende(swc, h));

                // The device took the version and date of the file.
                SysAuftrag_Data version = Job(swc, 600, AuftragsTyp.ReadOnce);
                Assert.Equal(AuftragsStatus.Finished, version.Status);
                // Data point 600 holds two UInt32 values: the version 8 at byte offset 0 and the
                // date 1400000000 at offset 4.
                Assert.Equal((8u, 1400000000u), (version.rUInt32(0), version.rUInt32(4)));

                Assert.Equal(AuftragsStatus.Busy, swc.FTP_StartReadConfig(3, 5, typeof(EMPQ_SETTINGS), out h));
                Assert.Equal(Xml(config), Xml(Fertig<EMPQ_SETTINGS>(swc, h)));

                // The meta info of the measurement stores comes from the configuration.
                swc.FTP_StartReadMWSInfo(3, 5, out h);
                Ende(swc, h);
                MWS_Info info;
                Assert.Equal(AuftragsStatus.Finished, swc.FTP_GetMWSInfo(h, out info));
                Assert.Equal(config.MWSSettings.Select(m => m.Name), info.GR_MWSSettings.Select(m => m.Name));
                Assert.Equal(config.MWSSettings[0].DataRecordings, info.GR_MWSSettings[0].DataRecordings);
                Assert.Equal(RecordType.RECORDTYPE_MIN, GR_DATARECORDING.Find(2, info.GR_DataRecordingSettings).RecordType);

                // The values of data recording 1 of a day.
                swc.FTP_MWS_StartGetData(3, 5, 1, new DateTime(2024, 3, 1, 0, 0, 0, DateTimeKind.Utc), new DateTime(2024, 3, 1, 23, 0, 0, DateTimeKind.Utc), new List<ushort> { 1 }, out h);
                object last = null;
                // This overload of FTP_GetProgress also hands out the last timestamp delivered so
                // far, which is the later of the two matching rows.
                WaitUntil(() => swc.FTP_GetProgress(h, out p, out last, false) != AuftragsStatus.Busy);
                Assert.Equal(new DateTime(2024, 3, 1, 8, 15, 0), last);
                var values = Fertig<SortedDictionary<MWSKey, MWSEntry>>(swc, h);
                Assert.Equal(new[] { 230.5, 231.25 }, values.Values.Select(v => v.Value));

                // The server keeps the configuration saved last (version 0) and each version.
                Assert.Null(swc.SaveConfig(1, 5, typeof(EMPQ_SETTINGS), config));
                DrameNo.DRAMENO_BASE loaded;
                Assert.Null(swc.LoadConfig(1, 5, 8, typeof(EMPQ_SETTINGS), out loaded));
                Assert.Equal(Xml(config), Xml(loaded));
                List<ConfigFilesEntry> files;
                Assert.Null(swc.GetConfigBackupList(1, 5, out files));
                Assert.Equal(new uint[] { 0, 8 }, files.Select(f => f.Version).OrderBy(v => v));
                // No file exists for version 7, so LoadConfig returns a FileNotFoundException
                // instead of throwing it.
                Assert.IsType<FileNotFoundException>(swc.LoadConfig(1, 5, 7, typeof(EMPQ_SETTINGS), out loaded));
            }
            finally
            {
                // Both are stopped even when an assertion fails, so the port and SWCOM's worker do
                // not outlive the test.
                swc.Stop();
                gateway.Stop();
            }
        }

        [Fact]
        public void DeviceJobs_ReadWriteAndPasswordCheck_ThroughDoAuftrag()
        {
            int port = FreePort();
            WriteTree(port);
            // Data point 365 is seeded with the text "geheim", and data point 50085 with three
            // bytes of which byte 1 is 1.
            PqmGateway.Gateway gateway = StandIn(port, "coupler 3 1000 100 000103 PNET PNET-Koppler", "dp 3 5 365 text geheim", "dp 3 5 50085 u8 0 1 0");
            var swc = new SWCOM_Local();
            try
            {
                Assert.Null(swc.Start(DeviceTreeSource.LocalFile, ""));
                // A wrong password, then the right one, as GARNENO_Passwort checks it.
                Job(swc, 370, AuftragsTyp.WriteVerify_Once, a => a.wString("falsch"));
                // The finished write job for this data point and type is removed, so the later
                // write of the right password to 370 runs as a new job.
                swc.RemoveAuftrag(new SysID(3, 5, 370), AuftragsTyp.WriteVerify_Once);
                Assert.Equal(0, Job(swc, 375, AuftragsTyp.ReadOnce).rByte(0));
                // A failure shows up as a negative status. Writing 365 fails while 375 reads 0,
                // and succeeds at 263 once 375 reads 1.
                Assert.True(Job(swc, 365, AuftragsTyp.WriteVerify_Once, a => a.wString("neu")).Status < 0);
                swc.RemoveAuftrag(new SysID(3, 5, 365), AuftragsTyp.WriteVerify_Once);
                Job(swc, 370, AuftragsTyp.WriteVerify_Once, a => a.wString("geheim"));
                Assert.Equal(1, Job(swc, 375, AuftragsTyp.ReadOnce).rByte(0));
                Assert.Equal(AuftragsStatus.Finished, Job(swc, 365, AuftragsTyp.WriteVerify_Once, a => a.wString("neu")).Status);

                // A data point the device does not have: the job ends with the error.
                Assert.Equal(AuftragsStatus.VarNotFound, Job(swc, 999, AuftragsTyp.ReadOnce).Status);
                float p;
                bool finished;

                // A cyclic job hands out its last value while it reads anew.
                var flags = Job(swc, 50085, AuftragsTyp.ReadAlways);
                Assert.Equal(1, flags.rByte(1));
                gateway.Add("dp 3 5 50085 u8 0 0 0");
                // Each DoAuftrag call on the cyclic job finishes at once without error and returns
                // the value it already had. Only after a later cycle does byte 1 change from 1 to
                // the 0 that the gateway was just given.
                WaitUntil(() => { Assert.Null(swc.DoAuftrag(flags, out p, out finished)); Assert.True(finished); return flags.rByte(1) == 0; });
            }
            finally
            {
                swc.Stop();
                gateway.Stop();
            }
        }

        /// <summary>
        /// Handlers get raw bytes: CRLF line endings and code page 1252, built from test text
        /// written with plain newlines.
        /// </summary>
        static byte[] Ini(string text) { return Encoding.GetEncoding(1252).GetBytes(text.Replace("\n", "\r\n")); }

        /// <summary>
        /// {0} is the Type value. The trigger time is 1400000000 seconds plus 250000 microseconds,
        /// which is the extra 250 ms added at 290.
        /// </summary>
        const string Header = "[HEADER_GENERAL]\nType={0}\nDevice_Type=2300\nDevice_SerNo=004711\nDevice_Name=Einspeisung\nEvent_Type=Grenzwert\nTimestamp_TRIGGER_Sek=1400000000\nTimestamp_TRIGGER_us=250000\n";

        [Fact]
        public void Attachments_MeteringAndWaveform_Parsed()
        {
            DateTime trigger = swtools.Time1980ToTime(1400000000).ToLocalTime().AddMilliseconds(250);
            var me = new MeasuringHandler_METERING();
            Assert.Null(me.GetCurveData(Ini(string.Format(Header, "Metering") +
                "[DATARECORDING_ID_2]\nSource-ID=301\nRecordType=MAX\nName=U2\nUnit=V\nValueType=FLOATVALUE\n" +
                "[DATARECORDING_ID_1]\nSource-ID=300\nRecordType=AVERAGE\nName=Alarm\nUnit=\nValueType=BOOLVALUE\n" +
                "[DATARECORDING_DATA]\nT1400000000=1;230.5\nT1400000060=0;231.25\n")));
            Assert.Equal(trigger, me.Timestamp_TRIGGER);
            // The file lists ID 2 first, but the columns come out sorted by ID. For "1;230.5", the
            // first value goes to the BOOL recording 1 and 230.5 goes to recording 2.
            Assert.Equal(new[] { 1, 2 }, me.DRs.Select(d => d.ID));   // columns in ID order
            Assert.Equal((SWCOM.ValueType.Bool, RecordType.RECORDTYPE_AVERAGE), (me.DRs[0].ValueType, me.DRs[0].RecordType));
            Assert.Equal(new[] { 230.5, 231.25 }, me.DRs[1].MWs.Select(v => v.Value));
            Assert.Equal(swtools.Time1980ToTime(1400000060).ToLocalTime(), me.DRs[1].MWs[1].TimeStamp);

            // A bad value is reported, the other values of the line are kept.
            me = new MeasuringHandler_METERING();
            // A Type of "METERING" is parsed like "Metering" above. The value x in the second
            // column makes GetCurveData return a FileFormatException.
            Assert.Equal("FileFormatException", me.GetCurveData(Ini(string.Format(Header, "METERING") +
                "[DATARECORDING_ID_1]\nSource-ID=300\nRecordType=MIN\nName=U1\nUnit=V\nValueType=FLOATVALUE\n[DATARECORDING_ID_2]\nSource-ID=301\nRecordType=MIN\nName=U2\nUnit=V\nValueType=FLOATVALUE\n" +
                "[DATARECORDING_DATA]\nT1400000000=1.5;x\n")).GetType().Name);
            // The 1.5 parsed before the bad value stays in recording 1, while recording 2 gets no
            // value for that line.
            Assert.Single(me.DRs[0].MWs);
            Assert.Empty(me.DRs[1].MWs);

            var curve = new MeasuringHandler_CURVE();
            Assert.Null(curve.GetCurveData(Ini(string.Format(Header, "CURVE") +
                "[HEADER_CURVE_FORM]\nIntervall_us=200\nTimestamp_Start_Sek=1400000000\nTimestamp_Start_us=0\nTimestamp_End_Sek=1400000001\nTimestamp_End_us=0\n" +
                "[HEADER_CURVE_EFFECTIVE]\nIntervall_us=10000\nTimestamp_Start_Sek=1400000000\nTimestamp_Start_us=20000\nTimestamp_End_Sek=1400000001\nTimestamp_End_us=0\n" +
                "[DATA_CURVE_FORM]\nMW0=1;2;3;4;5;6;7;8\nMW250=-1.5;2;3;4;5;6;7;-8\n[DATA_CURVE_EFFECTIVE]\nMW1=230;231;232;0;1;2;3;0\n")));
            Assert.Equal(new[] { 1, -1.5 }, curve.U1.Select(c => c.Value));
            // MW250 with Intervall_us=200 lies 250 × 200 µs = 50 ms after the form curve's start.
            Assert.Equal(curve.CurveTimeStart.AddMilliseconds(50), curve.In[1].TimeStamp);
            // The RMS curve starts 20000 µs after the form curve, and MW1 × 10000 µs adds 10 ms,
            // giving 30 ms.
            Assert.Equal(curve.CurveTimeStart.AddMilliseconds(30), curve.Ueff2[0].TimeStamp);   // RMS from its own start
            // A file of another Type is refused with an exception by the curve handler.
            Assert.IsType<UnexpectedCurveTypeException>(new MeasuringHandler_CURVE().GetCurveData(Ini(string.Format(Header, "METERING"))));
            Assert.IsType<NotSupportedException>(new MeasuringHandler_Base().GetCurveData(Ini(string.Format(Header, "TREND"))));
        }

        [Fact]
        public void Attachments_WithoutTypeOrValueType_ReportedOrDefaulted()
        {
            var me = new MeasuringHandler_METERING();
            Assert.Null(me.GetCurveData(Ini(string.Format(Header, "METERING") +
                "[DATARECORDING_ID_1]\nSource-ID=300\nRecordType=MAX\nName=U1\nUnit=V\n[DATARECORDING_DATA]\nT1400000000=230.5\n")));
            // With no ValueType line the recording keeps the enum's default value, and the
            // one-column data line is still read.
            Assert.Equal(default(SWCOM.ValueType), me.DRs[0].ValueType);
            // A header without any Type line is returned as NotSupportedException.
            Assert.IsType<NotSupportedException>(new MeasuringHandler_Base().GetCurveData(Ini(Header.Replace("Type={0}\n", ""))));
        }

        /// <summary>
        /// {0} is filled with a VD1 line in front of the fixed VD2 line, so each test chooses
        /// whether the first voltage drop is valid, broken or absent.
        /// </summary>
        const string Analyse = @"[HEADER_GENERAL]
Type=ANALYSIS_EN50160
Device_Type=2300
Device_SerNo=004711
Device_Name=Einspeisung
[HEADER_ANALYSIS]
Timestamp_Start_Sek=1400000000
Timestamp_End_Sek=1400604800
Duration_Sek=604800
Nominal_Voltage=230
Nominal_Frequency=50
[ANALYSIS_LIMITS]
Limit_Min_Freq_1=99
Limit_Max_Freq_1=101
Time_Percent_Freq_1=99.5
Limit_Min_Freq_2=94
Limit_Max_Freq_2=104
Time_Percent_Freq_2=100
Limit_Min_Slow_Voltage_Variation_1=90
Limit_Max_Slow_Voltage_Variation_1=110
Time_Percent_Slow_Voltage_Variation_1=95
Limit_Min_Slow_Voltage_Variation_2=85
Limit_Max_Slow_Voltage_Variation_2=110
Time_Percent_Slow_Voltage_Variation_2=100
Limit_Max_Voltage_Asymmetry=2
Time_Percent_Voltage_Asymmetry=95
Time_Percent_Hnn_U=95
Limit_THD_U=8
Time_Percent_THD_U=95
[ANALYSIS_FREQUENCY]
F1=0.2;3;49.8;50.0;50.3
F2=0;0;49.8;50.0;50.3
[ANALYSIS_FREQUENCY_DISTRIBUTION]
F1=49.9;10;5;0
F2=50.0;80;40;0
F3=50.1;10;5;0
[ANALYSIS_SLOW_VOLTAGE_VARIATIONS]
SVV1_L1=6;12;200;229;245
SVV2_L1=0;0;200;229;245
[ANALYSIS_VOLTAGE_DISTRIBUTION]
V_L1_1=230;100;10;0
V_L2_1=230;100;10;0
V_L3_1=230;100;10;0
[ANALYSIS_VOLTAGE_ASYMMETRY]
VA=0;0;0.1;0.5;1.2
[ANALYSIS_ASYMMETRY_DISTRIBUTION]
VA1=0.5;100;10;0
[ANALYSIS_THD]
THD_L1=0;0;1;2;3
[ANALYSIS_THD_DISTRIBUTION]
THD_L1_1=2;100;10;0
THD_L2_1=2;100;10;0
THD_L3_1=2;100;10;0
[ANALYSIS_HARMONICS]
H3_L1=1;2;0.5;1.0;6.1
[ANALYSIS_VOLTAGE_DROPS]
{0}
VD2=1400300000.5;150;35.5;2
";

        [Fact]
        public void Analysis_ReportFromAnalysisFile_AndParseErrorsReported()
        {
            string dir = TestSystem.NewSystemDir();
            // without an asymmetry distribution: that chart stays empty
            File.WriteAllText(dir + "analyse.ini", string.Format(Analyse, "VD1=1400200000.25;40;12.5;2").Replace("VA1=0.5;100;10;0", ""));
            var a = new Analysis_50160_61000(new List<string> { dir + "analyse.ini" });
            Assert.Null(a.ReadFiles());
            File_Analysis_Result far = a.FARs[0];
            Assert.Equal((Analysis_Type.EN50160, (ushort)2300, 230f), (far.Analysis_Type, far.Device_Type, far.Nominal_Voltage));
            Assert.Equal(new uint[] { 1, 2 }, far.Analysis_Voltage_Drops.Select(v => v.Nr));
            // The second field of a VD line is the duration in milliseconds: 150 in VD2.
            Assert.Equal(TimeSpan.FromMilliseconds(150), far.Analysis_Voltage_Drops[1].Duration);
            // The 6 is the first field of the SVV1_L1 line.
            Assert.Equal(6, far.Analysis_Voltage[0].F1_Duration_Limit_violated);

            // The report is opened in Notepad.exe: here a script of that name that does nothing.
            File.WriteAllText(dir + "Notepad.exe", "#!/bin/sh\n");
            // The script is made executable so that starting the viewer after writing the report
            // succeeds without opening anything.
            System.Diagnostics.Process.Start("chmod", "+x " + dir + "Notepad.exe").WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            // The test directory is put first on PATH, with the colon as separator, so its script
            // is found before any other program of that name. PATH is restored in finally.
            Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
            try { Assert.Null(a.WriteToFile(far, dir + "bericht.txt")); }
            finally { Environment.SetEnvironmentVariable("PATH", path); }
            string[] report = File.ReadAllLines(dir + "bericht.txt");
            // Each report line ends in ":" followed by the verdict. The text after the last colon
            // is taken as the result.
            Func<string, string> result = label => report.First(l => l.StartsWith(label)).Split(':').Last().Trim();
            // The report prints 99.5 with the current culture's decimal separator, so the label is
            // built the same way.
            Assert.Equal("OK", result("Frequenz -1 % .. 1 % in 99,5 % der Zeit".Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
            Assert.Equal("FEHLER", result("Spannung L1 -10 % .. 10 % in 95 % der Zeit"));
            Assert.Equal("OK", result("Spannungseinbrüche L1"));
            Assert.Equal("FEHLER", result("Spannungseinbrüche L2"));

            // A broken voltage drop line is reported even when another one follows it.
            File.WriteAllText(dir + "analyse.ini", string.Format(Analyse, "VD1=1400200000.25;lang;12.5;2"));
            // ReadFiles reads the same path again, now holding "lang" in the duration field of
            // VD1. The error is returned even though the valid VD2 line follows it.
            Assert.IsType<AnalysisFileReadException>(a.ReadFiles());
        }

        [Fact]
        public void Analysis_ThdAndHarmonics_SummaryAndDetailAgree()
        {
            string dir = TestSystem.NewSystemDir();
            // Out of limit 3 % (THD L1) and 6 % (THD L2, H3 L1) of the time, where 95 % in the limit are required.
            File.WriteAllText(dir + "analyse.ini", string.Format(Analyse, "").Replace("THD_L1=0;0;1;2;3", "THD_L1=3;1;1;2;9\nTHD_L2=6;2;1;2;9").Replace("H3_L1=1;", "H3_L1=6;"));
            var a = new Analysis_50160_61000(new List<string> { dir + "analyse.ini" });
            Assert.Null(a.ReadFiles());
            File.WriteAllText(dir + "Notepad.exe", "#!/bin/sh\n");
            System.Diagnostics.Process.Start("chmod", "+x " + dir + "Notepad.exe").WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
            try { Assert.Null(a.WriteToFile(a.FARs[0], dir + "bericht.txt")); }
            finally { Environment.SetEnvironmentVariable("PATH", path); }
            string[] report = File.ReadAllLines(dir + "bericht.txt");
            // Each label appears once in the summary and once in the detail part, so all matching
            // lines are collected. The trailing space keeps a label from matching longer labels
            // that start with the same text.
            Func<string, string[]> results = label => report.Where(l => l.StartsWith(label)).Select(l => l.Split(':').Last().Trim()).ToArray();
            // THD L1 is out of limit 3 % of the time, leaving 97 % in the limit, which meets the
            // required 95 %. THD L2 at 6 % leaves 94 %, which fails.
            Assert.Equal(new[] { "OK", "OK" }, results("THD L1 "));
            Assert.Equal(new[] { "FEHLER", "FEHLER" }, results("THD L2 "));
            Assert.Equal(new[] { "FEHLER" }, results("H3 L1 "));
        }
    }
}
