/*
 * Reads sectioned text files holding power-quality analysis results into File_Analysis_Result
 * objects, and renders one such result as a plain-text report with pass/fail verdicts, statistics,
 * ASCII distribution bars and voltage-drop lists. ReadFiles passes each path to ReadFile, which
 * walks the lines in order. CheckAbschnitt switches the current section when a line is exactly a
 * known bracketed header, and every section parser then sees the line but acts only while its own
 * section is current. Parse errors come back as Exception values rather than being thrown, and the
 * first one ends reading. WriteToFile does not use FARs: it takes any parsed result, builds the
 * report as a list of lines, writes it and opens it in Notepad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SWTOOLS;
using TalriTra;

namespace EMPQ_Control
{
    /// <summary>
    /// Callers must run ReadFiles before using FARs. WriteToFile can be called for any
    /// File_Analysis_Result, whether or not it came from this instance. The layout fields below fix
    /// the report's column widths and bar lengths.
    /// </summary>
    public class Analysis_50160_61000
    {
        /// <summary>
        /// A full-width rule of Gesamtbreite dashes (80), built once in the constructor and reused
        /// as the separator between every block of the report.
        /// </summary>
        private string Underline;
        /// <summary>
        /// Width of the label column. Labels are padded with dots to 47 characters and then
        /// followed by ": ", so every value starts after 49 characters and the values line up
        /// vertically.
        /// </summary>
        private int Labelbreite = 47;
        /// <summary>
        /// Total report width. Besides sizing Underline, it caps the bar length in AddBalken at 80
        /// - 15 - 1 = 64 characters.
        /// </summary>
        private int Gesamtbreite = 80;

        /// <summary>
        /// Paths read by ReadFiles, in list order. The constructor stores the list reference it is
        /// given, so later changes to that list are seen by ReadFiles.
        /// </summary>
        public List<string> AnalysisFiles;
        /// <summary>
        /// Null until ReadFiles runs, then replaced by a new list on each call. If a file fails, it
        /// keeps only the results of the files read before that file.
        /// </summary>
        public List<File_Analysis_Result> FARs;

        public Analysis_50160_61000(List<string> AnalysisFiles)
        {
            // Builds the separator once, so every report from this instance uses the same 80-dash
            // line.
            Underline = new string('-', Gesamtbreite);
            this.AnalysisFiles = AnalysisFiles;
        }

        public Exception ReadFiles()
        {
            // Starting a fresh list means results from an earlier call are dropped, not merged.
            FARs = new List<File_Analysis_Result>();
            File_Analysis_Result FAR;
            Exception Ex = null;
            foreach (string AnalysisFile in AnalysisFiles)
            {
                // ReadFile always hands back a FAR, even on failure. It is added to FARs only when
                // no error came back, so FARs never holds a partly parsed file.
                Ex = ReadFile(AnalysisFile, out FAR);
                if (Ex == null)
                {
                    FARs.Add(FAR);
                }
                else
                {
                    // Stops at the first failing file. Later files are not read, and the caller
                    // gets that file's exception, whose message names the offending line.
                    return Ex;
                }
            }
            return null;
        }

        private Exception ReadFile(string Filename, out File_Analysis_Result FAR)
        {
            Abschnitt AktAbschnitt = Abschnitt.None;
            // Loads the whole file into memory at once. Exceptions from File.ReadAllLines, such as
            // a missing file, are thrown to the caller rather than returned like parse errors.
            List<string> SL = File.ReadAllLines(Filename).ToList<string>();
            Exception Ex = null;

            // FAR is created before parsing, so the out parameter is assigned on every return
            // path, including the early error returns below.
            FAR = new File_Analysis_Result();
            FAR.Filename = Filename;

            foreach (string sZeile in SL) 
            {
                // The section is updated before the parsers run, so a header line switches the
                // section for itself and the lines after it. Header lines begin with "[", so no
                // parser prefix matches them. Lines before the first known header stay in section
                // None and are ignored.
                CheckAbschnitt(ref AktAbschnitt, sZeile);

                // Each parser first compares AktAbschnitt with its own section, so exactly one of
                // these calls does work for any line and the others return null at once. The first
                // non-null result stops parsing of the whole file.
                Ex = CheckAbschnitt_HEADER_GENERAL(AktAbschnitt, sZeile, ref FAR);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = CheckAbschnitt_HEADER_ANALYSIS(AktAbschnitt, sZeile, ref FAR);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = CheckAbschnitt_ANALYSIS_LIMITS(AktAbschnitt, sZeile, ref FAR);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = CheckAbschnitt_ANALYSIS_FREQUENCY(AktAbschnitt, sZeile, ref FAR);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = CheckAbschnitt_ANALYSIS_FREQUENCY_DISTRIBUTION(AktAbschnitt, sZeile, ref FAR);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = CheckAbschnitt_ANALYSIS_SLOW_VOLTAGE_VARIATIONS(AktAbschnitt, sZeile, ref FAR);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = CheckAbschnitt_ANALYSIS_VOLTAGE_DISTRIBUTION(AktAbschnitt, sZeile, ref FAR);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = CheckAbschnitt_ANALYSIS_VOLTAGE_ASYMMETRY(AktAbschnitt, sZeile, ref FAR);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = CheckAbschnitt_ANALYSIS_ASYMMETRY_DISTRIBUTION(AktAbschnitt, sZeile, ref FAR);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = CheckAbschnitt_ANALYSIS_THD(AktAbschnitt, sZeile, ref FAR);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = CheckAbschnitt_ANALYSIS_THD_DISTRIBUTION(AktAbschnitt, sZeile, ref FAR);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = CheckAbschnitt_ANALYSIS_HARMONICS(AktAbschnitt, sZeile, ref FAR);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = CheckAbschnitt_ANALYSIS_VOLTAGE_DROPS(AktAbschnitt, sZeile, ref FAR);
                if (Ex != null)
                {
                    return Ex;
                }
            }

            // Reached only when every call for every line returned null, so this stores null and
            // returns null. After an early return, FileReadResult is not assigned here.
            FAR.FileReadResult = Ex;
            return Ex;
        }

        /// <summary>
        /// The second argument is the percentage of time a value must stay within its limits. The
        /// result is OK while the share of time in violation does not exceed the rest of 100.
        /// Example: with 95.0, a violation share of 4.9 gives OK and 5.1 gives FEHLER.
        /// </summary>
        private string GetTestresultStr(double Duration_Percent, double MaxDuration_Percent_Allowed)
        {
            if (Duration_Percent <= 100.0 - MaxDuration_Percent_Allowed)
            {
                return Analysis_50160_61000_Res.OK;
            }
            else
            {
                return Analysis_50160_61000_Res.FEHLER;
            }
        }

        /// <summary>
        /// A phase passes only if every harmonic order from 2 to 51 passes against the single
        /// shared time percentage Time_Percent_Hnn_U. Orders 0 and 1 are not judged here.
        /// </summary>
        private string GetTestResultStr_Harmonic_All(byte Phase, File_Analysis_Result FAR)
        {
            string Result = Analysis_50160_61000_Res.OK;
            for (int h = 2; h <= 51; h++)
            {
                // Result is overwritten on each pass, and the method returns at the first failing
                // order. If all fifty orders pass, the last OK is returned.
                Result = GetTestresultStr(FAR.Analysis_Harmonics[Phase, h].F1_Duration_Limit_violated, 
                                            FAR.Time_Percent_Hnn_U);
                if (Result == Analysis_50160_61000_Res.FEHLER)
                {
                    return Result;
                }
            }
            return Result;
        }

        /// <summary>
        /// Any recorded drop on the given phase, however short or shallow, makes the phase FEHLER;
        /// Limit_Voltage_Drops is not consulted here. Phase is compared with VoltageDropEntry.Phase
        /// as read from the file, so callers pass 1 to 3, not a 0-based index.
        /// </summary>
        private string GetTestResult_VoltageDrops(byte Phase, File_Analysis_Result FAR)
        {
            foreach (VoltageDropEntry VE in FAR.Analysis_Voltage_Drops)
            {
                if (VE.Phase == Phase)
                {
                    return Analysis_50160_61000_Res.FEHLER;
                }
            }
            return Analysis_50160_61000_Res.OK;
        }

        /// <summary>
        /// Builds the report top to bottom: header and device data, a summary with one verdict per
        /// criterion, details with limits, statistics and distribution bars, then the voltage drops
        /// per phase. Write and viewer errors are returned as an Exception; null means success.
        /// </summary>
        public Exception WriteToFile(File_Analysis_Result FAR, string OutputFilename)
        {
            List<string> SL = new List<string>();

            SL.Add(Underline);
            // The header shows the analysis type and only the end date. ToShortDateString formats
            // the date in the current culture.
            SL.Add(string.Format(Analysis_50160_61000_Res.Header, 
                                        FAR.Analysis_Type, FAR.Timestamp_End.ToShortDateString()));
            SL.Add(Underline);
            // Uses a narrower label width (25) than the rest of the block, so these lines are
            // aligned differently from the device lines below.
            SL.Add(Analysis_50160_61000_Res.Label_Filename.PadRight(25, '.') + ": " +
                                        Path.GetFileName(FAR.Filename));
            // Two substrings are cut from the file path with swtools.GetEintrag: one between "\DS"
            // and "GR", and one between "GR" and the next backslash. They fill the
            // AnalysedateiPfad template.
            string s1 = swtools.GetEintrag(FAR.Filename, 0, "\\DS", "GR", false);
            string s2 = swtools.GetEintrag(FAR.Filename, 0, "GR", "\\", false);
            // The path line is added only when neither lookup returned the "KEY NOT FOUND!"
            // marker, so paths without both markers simply omit the line.
            if (s1 != "KEY NOT FOUND!" && s2 != "KEY NOT FOUND!")
            {
                SL.Add(Analysis_50160_61000_Res.Label_AnalysedateiPfad.PadRight(25, '.') + ": " +
                                        string.Format(Analysis_50160_61000_Res.AnalysedateiPfad,
                                        s1, s2));
            }
            SL.Add("");
            SL.Add(Analysis_50160_61000_Res.Label_Gerätename.PadRight(Labelbreite, '.') + ": " + 
                                        FAR.Device_Name);
            SL.Add(Analysis_50160_61000_Res.Label_Gerät_SerNr.PadRight(Labelbreite, '.') + ": " +
                                        FAR.Device_SerNo);
            SL.Add(Analysis_50160_61000_Res.Label_Gerätetyp.PadRight(Labelbreite, '.') + ": " +
                                        FTools.GetGeräteTypStrFromTypNr(FAR.Device_Type));
            SL.Add(Analysis_50160_61000_Res.Label_Startdatum.PadRight(Labelbreite, '.') + ": " + 
                                        FAR.Timestamp_Start.ToString());
            SL.Add(Analysis_50160_61000_Res.Label_Endedatum.PadRight(Labelbreite, '.') + ": " + 
                                        FAR.Timestamp_End.ToString());
            // The total span is computed from the start and end timestamps. The following line
            // shows FAR.Duration as read from DURATION_SEK, and the two values can differ.
            SL.Add(Analysis_50160_61000_Res.Label_Dauer_Gesamt.PadRight(Labelbreite, '.') + ": " +
                                        swtools.getTimeSpanStr(FAR.Timestamp_End.Subtract(FAR.Timestamp_Start)));
            SL.Add(Analysis_50160_61000_Res.Label_Dauer.PadRight(Labelbreite, '.') + ": " +
                                        swtools.getTimeSpanStr(FAR.Duration));

            // Accepts a recording span from 6 days 20 hours to 7 days 4 hours, which is seven days
            // give or take four hours. Any span outside this, such as 6 days 19 hours, adds the
            // "does not match the standard" note, but the report is still written in full.
            if (FAR.Timestamp_End.Subtract(FAR.Timestamp_Start) < new TimeSpan(6, 20, 0, 0) ||
                 FAR.Timestamp_End.Subtract(FAR.Timestamp_Start) > new TimeSpan(7, 4, 0, 0)) 
            {
                SL.Add("");
                SL.Add(Analysis_50160_61000_Res.EntsprichtNichtDerNorm);
                SL.Add("");
            }


            // The nominal values use float.ToString() in the current culture, so the decimal
            // separator follows the machine settings.
            SL.Add(Analysis_50160_61000_Res.Label_Nennspannung.PadRight(Labelbreite, '.') + ": " + 
                                        FAR.Nominal_Voltage.ToString() + " V");
            SL.Add(Analysis_50160_61000_Res.Label_Nennfrequenz.PadRight(Labelbreite, '.') + ": " + 
                                        FAR.Nominal_Frequency.ToString() + " Hz");
            SL.Add(Underline);
            // Summary block: one line per criterion, each showing a label and its OK or FEHLER
            // verdict.
            SL.Add(Analysis_50160_61000_Res.Header_Ergebnis);
            SL.Add("");
            // Limits are stored as a percentage of nominal, so subtracting 100 gives the allowed
            // deviation shown in the label. Example: 99 and 101 appear as -1 and 1. The verdict
            // compares the F1 violation duration with Time_Percent_Freq_1.
            SL.Add(string.Format(Analysis_50160_61000_Res.Label_Analyse_Freq, 
                                        FAR.Limit_Min_Freq_1 - 100, 
                                        FAR.Limit_Max_Freq_1 - 100, 
                                        FAR.Time_Percent_Freq_1).PadRight(Labelbreite, '.') + ": " + 
                                GetTestresultStr(FAR.Analysis_Frequency.F1_Duration_Limit_violated, 
                                                 FAR.Time_Percent_Freq_1));
            // The second frequency criterion has its own limits and time percentage, and its
            // verdict is judged from the F2 violation duration.
            SL.Add(string.Format(Analysis_50160_61000_Res.Label_Analyse_Freq, 
                                        FAR.Limit_Min_Freq_2 - 100, 
                                        FAR.Limit_Max_Freq_2 - 100, 
                                        FAR.Time_Percent_Freq_2).PadRight(Labelbreite, '.') + ": " + 
                                GetTestresultStr(FAR.Analysis_Frequency.F2_Duration_Limit_violated, 
                                                 FAR.Time_Percent_Freq_2));


            // Phase indexes Analysis_Voltage from 0, while the label shows Phase + 1, so users see
            // L1 to L3.
            for (byte Phase = 0; Phase <= 2; Phase++)
            {
                SL.Add(string.Format(Analysis_50160_61000_Res.Label_Analyse_Spannung_Ln, 
                                                Phase + 1, FAR.Limit_Min_Slow_Voltage_Variation_1 - 100, FAR.Limit_Max_Slow_Voltage_Variation_1 - 100, 
                                                FAR.Time_Percent_Slow_Voltage_Variation_1).PadRight(Labelbreite, '.') + ": " + 
                                GetTestresultStr(FAR.Analysis_Voltage[Phase].F1_Duration_Limit_violated, 
                                                 FAR.Time_Percent_Slow_Voltage_Variation_1));
            }
            // Same layout as the loop above, but for the second slow-voltage criterion, which is
            // judged from the F2 durations.
            for (int Phase = 0; Phase <= 2; Phase++)
            {
                SL.Add(string.Format(Analysis_50160_61000_Res.Label_Analyse_Spannung_Ln, 
                                                Phase + 1, FAR.Limit_Min_Slow_Voltage_Variation_2 - 100, FAR.Limit_Max_Slow_Voltage_Variation_2 - 100, 
                                                FAR.Time_Percent_Slow_Voltage_Variation_2).PadRight(Labelbreite, '.') + ": " + 
                                GetTestresultStr(FAR.Analysis_Voltage[Phase].F2_Duration_Limit_violated, 
                                                 FAR.Time_Percent_Slow_Voltage_Variation_2));
            }
            // Passing 100.0 as the required time percentage leaves a permitted violation share of
            // 0, so asymmetry is OK only when its F1 violation duration is 0 or less.
            // Time_Percent_Voltage_Asymmetry appears in the label but does not affect the verdict.
            SL.Add(string.Format(Analysis_50160_61000_Res.Label_Anayse_Asymmetrie, 
                                        FAR.Limit_Max_Voltage_Asymmetry,
                                        FAR.Time_Percent_Voltage_Asymmetry).PadRight(Labelbreite, '.') + ": " + 
                                GetTestresultStr(FAR.Analysis_VoltageAsymmetry.F1_Duration_Limit_violated,
                                             100.0));
            // THD lines appear only when a THD time percentage above 0.000001 was read, so a file
            // with 0 there, or with no such entry left at a zero default, produces no THD summary.
            if (FAR.Time_Percent_THD_U > 0.000001)
            {
                for (byte Phase = 0; Phase <= 2; Phase++)
                {
                    SL.Add(string.Format(Analysis_50160_61000_Res.Label_Analyse_THD_Ln, 
                                                Phase + 1, FAR.Limit_THD_U,
                                                FAR.Time_Percent_THD_U).PadRight(Labelbreite, '.') + ": " +
                                GetTestresultStr(FAR.Analysis_THD[Phase].F1_Duration_Limit_violated,
                                             FAR.Time_Percent_THD_U));
                }

            }
            // One summary line per phase stands for all harmonic orders 2 to 51 together; the
            // detail section lists each order separately.
            for (byte Phase = 0; Phase <= 2; Phase++)
            {
                SL.Add(string.Format(Analysis_50160_61000_Res.Label_AnalyseHarmonische, 
                                                Phase + 1).PadRight(Labelbreite, '.') + ": " +
                            GetTestResultStr_Harmonic_All(Phase, FAR));
            }

            // This loop counts 1 to 3 because drop entries carry the phase as written in the file,
            // unlike the 0-based arrays used above.
            for (byte Phase = 1; Phase <= 3; Phase++)
            {
                SL.Add(string.Format(Analysis_50160_61000_Res.Spannungseinbrüche_Ln,
                                                Phase).PadRight(Labelbreite, '.') + ": " +
                            GetTestResult_VoltageDrops(Phase, FAR));
            }

            SL.Add(string.Empty);
            SL.Add(string.Empty);
            SL.Add(Underline);
            SL.Add(Analysis_50160_61000_Res.Details);
            SL.Add(string.Empty);

            SL.Add(Underline);
            // Detail block for the first frequency criterion. The verdict line repeats the summary
            // line above, and the limits, statistics and bars follow.
            SL.Add(string.Format(Analysis_50160_61000_Res.Label_Analyse_Freq, FAR.Limit_Min_Freq_1 - 100, FAR.Limit_Max_Freq_1 - 100, FAR.Time_Percent_Freq_1).PadRight(Labelbreite, '.') + ": " + GetTestresultStr(FAR.Analysis_Frequency.F1_Duration_Limit_violated, FAR.Time_Percent_Freq_1));
            SL.Add(Underline);
            Write_AnalyseResult(SL, "Hz", FAR.Nominal_Frequency, FAR.Limit_Min_Freq_1, FAR.Limit_Max_Freq_1,
                                            FAR.Time_Percent_Freq_1, 1, FAR.Analysis_Frequency);
            // Limit percentages are converted to absolute values for marking the bar chart.
            // Example: 50 Hz nominal with limits 99 and 101 gives boundaries 49.5 Hz and 50.5 Hz.
            // Both frequency criteria draw from the same Distribution_Frequency list.
            WriteVerteilungsKurve(ref SL, Analysis_50160_61000_Res.Verteilungskurve_Frequenz, "Hz",
                                                                       FAR.Nominal_Frequency * FAR.Limit_Min_Freq_1/100f,
                                                                       FAR.Nominal_Frequency * FAR.Limit_Max_Freq_1/100f,
                                                                       FAR.Distribution_Frequency);
            SL.Add(Underline);
            SL.Add(string.Format(Analysis_50160_61000_Res.Label_Analyse_Freq, FAR.Limit_Min_Freq_2 - 100, FAR.Limit_Max_Freq_2 - 100, FAR.Time_Percent_Freq_2).PadRight(Labelbreite, '.') + ": " + GetTestresultStr(FAR.Analysis_Frequency.F2_Duration_Limit_violated, FAR.Time_Percent_Freq_2));
            SL.Add(Underline);
            Write_AnalyseResult(SL, "Hz", FAR.Nominal_Frequency, FAR.Limit_Min_Freq_2, FAR.Limit_Max_Freq_2, 
                                            FAR.Time_Percent_Freq_2, 1, FAR.Analysis_Frequency);
            WriteVerteilungsKurve(ref SL, Analysis_50160_61000_Res.Verteilungskurve_Frequenz, "Hz",
                                                                       FAR.Nominal_Frequency * FAR.Limit_Min_Freq_2 / 100f,
                                                                       FAR.Nominal_Frequency * FAR.Limit_Max_Freq_2 / 100f,
                                                                       FAR.Distribution_Frequency);

            // Per-phase detail for the first slow-voltage criterion. Limits become volts in the
            // same way, for example 230 V × 90 / 100 = 207 V.
            for (byte Phase = 0; Phase <= 2; Phase++)
            {
                SL.Add(Underline);
                SL.Add(string.Format(Analysis_50160_61000_Res.Label_Analyse_Spannung_Ln, Phase + 1, 
                                            FAR.Limit_Min_Slow_Voltage_Variation_1 - 100, FAR.Limit_Max_Slow_Voltage_Variation_1 - 100, 
                                            FAR.Time_Percent_Slow_Voltage_Variation_1).PadRight(Labelbreite, '.') + ": " + 
                    GetTestresultStr(FAR.Analysis_Voltage[Phase].F1_Duration_Limit_violated, 
                                     FAR.Time_Percent_Slow_Voltage_Variation_1));
                SL.Add(Underline);
                Write_AnalyseResult(SL, "V", FAR.Nominal_Voltage, FAR.Limit_Min_Slow_Voltage_Variation_1,
                                            FAR.Limit_Max_Slow_Voltage_Variation_1,
                                            FAR.Time_Percent_Slow_Voltage_Variation_1, 1, 
                                            FAR.Analysis_Voltage[Phase]);
                WriteVerteilungsKurve(ref SL, string.Format(
                                                        Analysis_50160_61000_Res.Verteilungskurve_Spannung,
                                                        Phase + 1),
                                                        "V", 
                                                        FAR.Nominal_Voltage * FAR.Limit_Min_Slow_Voltage_Variation_1 / 100f,
                                                        FAR.Nominal_Voltage * FAR.Limit_Max_Slow_Voltage_Variation_1 / 100f,
                                                        FAR.Distribution_Voltage[Phase]);
            }

            for (byte Phase = 0; Phase <= 2; Phase++)
            {
                SL.Add(Underline);
                SL.Add(string.Format(Analysis_50160_61000_Res.Label_Analyse_Spannung_Ln, Phase + 1, 
                                            FAR.Limit_Min_Slow_Voltage_Variation_2 - 100, FAR.Limit_Max_Slow_Voltage_Variation_2 - 100, 
                                            FAR.Time_Percent_Slow_Voltage_Variation_2).PadRight(Labelbreite, '.') + ": " + 
                    GetTestresultStr(FAR.Analysis_Voltage[Phase].F2_Duration_Limit_violated, 
                                     FAR.Time_Percent_Slow_Voltage_Variation_2));
                SL.Add(Underline);
                // Passing 2 makes Write_AnalyseResult show the F2 violation duration and count,
                // which the parser filled from the SVV2 lines.
                Write_AnalyseResult(SL, "V", FAR.Nominal_Voltage, FAR.Limit_Min_Slow_Voltage_Variation_2,
                                            FAR.Limit_Max_Slow_Voltage_Variation_2,
                                            FAR.Time_Percent_Slow_Voltage_Variation_2, 2,
                                            FAR.Analysis_Voltage[Phase]);
                WriteVerteilungsKurve(ref SL, string.Format(
                                                        Analysis_50160_61000_Res.Verteilungskurve_Spannung,
                                                        Phase + 1),
                                                        "V", 
                                                        FAR.Nominal_Voltage * FAR.Limit_Min_Slow_Voltage_Variation_2 / 100f,
                                                        FAR.Nominal_Voltage * FAR.Limit_Max_Slow_Voltage_Variation_2 / 100f,
                                                        FAR.Distribution_Voltage[Phase]);
            }

            SL.Add(Underline);
            SL.Add(string.Format(Analysis_50160_61000_Res.Label_Anayse_Asymmetrie, 
                                    FAR.Limit_Max_Voltage_Asymmetry,
                                    FAR.Time_Percent_Voltage_Asymmetry).PadRight(Labelbreite, '.') + ": " + 
                GetTestresultStr(FAR.Analysis_VoltageAsymmetry.F1_Duration_Limit_violated, 100.0));
            SL.Add(Underline);
            // With nominal 100 and minimum 0, the upper limit is shown as the limit value itself,
            // since 100 × L / 100 = L. Because the unit is "%" and the minimum is 0, the
            // lower-limit line is left out.
            Write_AnalyseResult(SL, "%", 100.0, 0.0, FAR.Limit_Max_Voltage_Asymmetry,
                                        FAR.Time_Percent_Voltage_Asymmetry, 1, 
                                        FAR.Analysis_VoltageAsymmetry);
            // The asymmetry bars are marked from 0 up to the limit, both already in percent, so no
            // conversion by nominal is needed.
            WriteVerteilungsKurve(ref SL, Analysis_50160_61000_Res.Verteilungskurve_Asymmetrie,
                                                                       "%", 
                                                                       0.0,
                                                                       FAR.Limit_Max_Voltage_Asymmetry,
                                                                       FAR.Distribution_VoltageAsymmetry);

            // Uses the same threshold as the summary, so THD details and THD summary lines either
            // both appear or both stay out.
            if (FAR.Time_Percent_THD_U > 0.000001)
            {
                for (byte Phase = 0; Phase <= 2; Phase++)
                {
                    SL.Add(Underline);
                    SL.Add(string.Format(Analysis_50160_61000_Res.Label_Analyse_THD_Ln, Phase + 1,
                                            0, FAR.Limit_THD_U,
                                            FAR.Time_Percent_THD_U).PadRight(Labelbreite, '.') + ": " + 
                        GetTestresultStr(FAR.Analysis_THD[Phase].F1_Duration_Limit_violated, 
                                                 FAR.Time_Percent_THD_U));
                    SL.Add(Underline);
                    // Passes 1, so the shown violation figures come from F1. The heading result
                    // above uses F1 as well. The THD parser fills only the F1 fields.
                    Write_AnalyseResult(SL, "%", 100.0, 0.0, FAR.Limit_THD_U,
                                                FAR.Time_Percent_THD_U, 1,
                                                FAR.Analysis_THD[Phase]);
                    WriteVerteilungsKurve(ref SL, string.Format(
                                                            Analysis_50160_61000_Res.Verteilungskurve_THD,
                                                            Phase + 1),
                                                            "%", 
                                                            0.0,
                                                            FAR.Limit_THD_U,
                                                            FAR.Distribution_THD[Phase]);
                }

            }

            // Harmonic details list each order from 2 to 51 for every phase, which makes 150
            // blocks. Unlike the other criteria, they get no distribution curve.
            for (byte Phase = 0; Phase <= 2; Phase++)
            {
                SL.Add("");

                for (byte h = 2; h <= 51; h++)
                {
                    SL.Add(Underline);
                    // Limits_Max_Hnn_U is indexed by harmonic order, so order h uses its own
                    // limit, as set by the general or per-order limit lines in the file. All
                    // orders share Time_Percent_Hnn_U.
                    SL.Add(string.Format(Analysis_50160_61000_Res.Label_Analyse_Harmonische_Einzeln, h, 
                                                            Phase + 1, 0, FAR.Limits_Max_Hnn_U[h],
                                                            FAR.Time_Percent_Hnn_U).PadRight(Labelbreite, '.') + ": " + 
                        GetTestresultStr(FAR.Analysis_Harmonics[Phase, h].F1_Duration_Limit_violated, 
                                                 FAR.Time_Percent_Hnn_U));
                    SL.Add(Underline);
                    Write_AnalyseResult(SL, "%", 100.0, 0.0, FAR.Limits_Max_Hnn_U[h],
                                                FAR.Time_Percent_Hnn_U, 1, 
                                                FAR.Analysis_Harmonics[Phase, h]);
                }
            }
            SL.Add("");

            // Spannungseinbrüche
            int NrEinbrüche = 0;
            // Voltage drops are listed per phase in three passes over the same list. Entries keep
            // their file order within each phase.
            SL.Add(Underline);
            SL.Add(String.Format(Analysis_50160_61000_Res.Label_Analyse_VoltageDrops_Ln, 1));
            // NrEinbrüche counts the entries written for this phase, so a phase without drops gets
            // the KeineSpannungseinbrüche line instead of an empty block.
            foreach (VoltageDropEntry VE in FAR.Analysis_Voltage_Drops)
            {
                if (VE.Phase == 1)
                {
                    Write_VoltageDrop(SL, VE);
                    NrEinbrüche++;
                }
            }
            if (NrEinbrüche == 0)
            {
                SL.Add(Analysis_50160_61000_Res.KeineSpannungseinbrüche);
            }

            // The counter is reset for each phase; without the reset, a drop on an earlier phase
            // would hide the "no drops" line here.
            NrEinbrüche = 0;
            SL.Add(Underline);
            SL.Add(String.Format(Analysis_50160_61000_Res.Label_Analyse_VoltageDrops_Ln, 2));
            foreach (VoltageDropEntry VE in FAR.Analysis_Voltage_Drops)
            {
                if (VE.Phase == 2)
                {
                    Write_VoltageDrop(SL, VE);
                    NrEinbrüche++;
                }
            }
            if (NrEinbrüche == 0)
            {
                SL.Add(Analysis_50160_61000_Res.KeineSpannungseinbrüche);
            }

            NrEinbrüche = 0;
            SL.Add(Underline);
            SL.Add(String.Format(Analysis_50160_61000_Res.Label_Analyse_VoltageDrops_Ln, 3));
            foreach (VoltageDropEntry VE in FAR.Analysis_Voltage_Drops)
            {
                if (VE.Phase == 3)
                {
                    Write_VoltageDrop(SL, VE);
                    NrEinbrüche++;
                }
            }
            if (NrEinbrüche == 0)
            {
                SL.Add(Analysis_50160_61000_Res.KeineSpannungseinbrüche);
            }
            try
            {
                // Only writing the file and opening the viewer are inside the try. WriteAllLines
                // replaces an existing file of the same name.
                File.WriteAllLines(OutputFilename, SL.ToArray());
                // The report is opened through swtools.ShowTextfile with Notepad.exe, and its
                // result is passed on as this method's result.
                return swtools.ShowTextfile(OutputFilename, "Notepad.exe");
            }
            catch (Exception ex)
            {
                // Write errors, such as a locked or unreachable output path, are returned to the
                // caller instead of being thrown.
                return ex;
            }
        }

        /// <summary>
        /// Writes one line per drop: the timestamp, the duration right-aligned in 15 characters,
        /// and the depth in percent with one decimal right-aligned in 5, for example " 12.3".
        /// </summary>
        private static void Write_VoltageDrop(List<string> SL, VoltageDropEntry VDE)
        {
            SL.Add(String.Format(Analysis_50160_61000_Res.Entry_VoltageDrop, VDE.Timestamp,
                                                swtools.getTimeSpanStr(VDE.Duration).PadLeft(15),
                                                VDE.VoltageDropInPercent.ToString("F1").PadLeft(5)));


        }

        /// <summary>
        /// Writes the limits, required time percentage, min, average and max, plus the violation
        /// duration and count of the chosen pass, each as a dotted label and a value right-aligned
        /// in six characters. UsedValueF1F2 set to 1 selects the F1 fields; any other value selects
        /// the F2 fields.
        /// </summary>
        private void Write_AnalyseResult(List<string> SL, string Einheit, double Nominal_Value, 
                                            double Limit_Min, double Limit_Max, double Time_Percent,
                                            byte UsedValueF1F2, Analysis_Result AR)
        {
            // A maximum still at double.MinValue, or a minimum still at double.MaxValue, is shown
            // as NaN instead of an extreme number. The change is made on the AR passed in.
            if (AR.Max_Value <= double.MinValue)
            {
                AR.Max_Value = double.NaN;
            }
            if (AR.Min_Value >= double.MaxValue)
            {
                AR.Min_Value = double.NaN;
            }
            // Field width for all numbers in this block. "F2" values longer than six characters,
            // such as "1234.56", just widen the column.
            int AufführungStellen = 6;
            // The lower-limit line is skipped only for percent quantities whose minimum is 0,
            // which covers asymmetry, THD and harmonics. Frequency and voltage always show both
            // limits.
            if (!(Einheit == "%" && Limit_Min <= 0.000001))
            {
                // The limit percentage is turned into an absolute value. Example: 230 V nominal
                // with Limit_Min 90 prints "207.00 V".
                SL.Add(Analysis_50160_61000_Res.UntereGrenze.PadRight(Labelbreite, '.') + ": " +
                    string.Format("{0} {1}", (Nominal_Value * Limit_Min / 100.0).ToString("F2").PadLeft(AufführungStellen), Einheit));
            }

            SL.Add(Analysis_50160_61000_Res.ObereGrenze.PadRight(Labelbreite, '.') + ": " + 
                    string.Format( "{0} {1}", (Nominal_Value * Limit_Max/100.0).ToString("F2").PadLeft(AufführungStellen), Einheit)
                    );
            // Time_Percent is printed as it is, without conversion, because it is already a
            // percentage of the measuring time.
            SL.Add(Analysis_50160_61000_Res.MinZeitOK.PadRight(Labelbreite, '.') + ": " + 
                    string.Format( "{0} %", Time_Percent.ToString("F2").PadLeft(AufführungStellen))
                    );
            SL.Add(Analysis_50160_61000_Res.Minimum.PadRight(Labelbreite, '.') + ": " +
                    string.Format("{0} {1}", AR.Min_Value.ToString("F2").PadLeft(AufführungStellen), Einheit)
                    );
            SL.Add(Analysis_50160_61000_Res.Mittelwert.PadRight(Labelbreite, '.') + ": " + 
                    string.Format("{0} {1}",AR.Average_Value.ToString("F2").PadLeft(AufführungStellen), Einheit)
                    );
            SL.Add(Analysis_50160_61000_Res.Maximum.PadRight(Labelbreite, '.') + ": " + 
                    string.Format("{0} {1}", AR.Max_Value.ToString("F2").PadLeft(AufführungStellen), Einheit)
                    );

            double Duration_Limit_violated;
            uint Count_Limit_violated;
            // Only the violation figures depend on the pass. Min, average and max are shared by
            // both passes, because the parser writes the F1 and F2 lines into the same fields.
            if (UsedValueF1F2 == 1)
            {
                Duration_Limit_violated = AR.F1_Duration_Limit_violated;
                Count_Limit_violated = AR.F1_Count_Limit_violated;
            }
            else
            {
                Duration_Limit_violated = AR.F2_Duration_Limit_violated;
                Count_Limit_violated = AR.F2_Count_Limit_violated;
            }
            SL.Add(Analysis_50160_61000_Res.ZeitGrenzwertverletzungen.PadRight(Labelbreite, '.') + ": " + 
                    string.Format("{0} %", Duration_Limit_violated.ToString("F2").PadLeft(AufführungStellen))
                    );

            SL.Add(Analysis_50160_61000_Res.AnzahlGrenzwertverletzungen.PadRight(Labelbreite, '.') + ": " + 
                    string.Format( "{0}", Count_Limit_violated.ToString().PadLeft(AufführungStellen))
                    );
        }

        /// <summary>
        /// Appends one bar-chart row: a text front with the bin value, unit, relative frequency and
        /// marker, padded to 15 characters, then a bar of '*' scaled against the largest relative
        /// frequency.
        /// </summary>
        private void AddBalken(ref List<string>SL, 
                                    double Value, string Einheit, 
                                    double Percent, double MaxPercent,
                                    bool MarkGrenzeUnten, bool MarkGrenzeOben)
        {
            int FrontLength = 15;

            string Marker;
            // Both boundaries use the same ">" marker, so a row shows only that it is a limit row,
            // not whether it is the lower or the upper one.
            if (MarkGrenzeUnten)
            {
                Marker = ">";
            }
            else
            if (MarkGrenzeOben)
            {
                Marker = ">";
            }
            else
            {
                Marker = " ";
            }

            // Bar length is the share of the maximum, scaled to 80 - 15 - 1 = 64 characters and
            // cut down to an int. Example: Percent 12.5 with MaxPercent 50 gives 0.25 × 64 = 16,
            // and the largest bin gets 64.
            int BGesamtbreite = (int)((Percent / MaxPercent) * ((float)Gesamtbreite - (float)FrontLength - 1));
            // "|".PadRight(n, '*') yields a pipe followed by n - 1 stars, so a length of 0 or 1
            // shows just the pipe. PadRight never shortens, so a front part longer than 15
            // characters pushes that row's bar to the right.
            SL.Add(string.Format("{0,5}{1}={2,6}%{3}", Value.ToString("F2"), Einheit, Percent.ToString("F2"), Marker).PadRight(FrontLength) + "|".PadRight(BGesamtbreite, '*'));
        }

        /// <summary>
        /// Draws one histogram of the distribution bins, from the first bin with counts to the
        /// last, widened so that both limit rows appear. The row next to each limit carries a
        /// "&gt;" marker. DEs is expected to be ordered by ascending Value, since the limit
        /// searches walk the list from both ends.
        /// </summary>
        private void WriteVerteilungsKurve(ref List<string> SL, string Label, 
                                            string Einheit,
                                            double GrenzeUnten, double GrenzeOben,
                                            List<DistributionEntry> DEs)
        {
            int FirstNr = 0;
            int LastNr = 0;
            int iMarkerGrenzeUnten = 0;
            int iMarkerGrenzeOben = 0;
            // With an empty list (a file without this distribution) MaxVerteilung stays at
            // double.MinValue and the draw loop below draws no bar.
            double MaxVerteilung = double.MinValue;
            // The largest relative frequency becomes the full bar width in AddBalken, so bars are
            // relative to the tallest bin rather than to 100 percent.
            foreach (DistributionEntry D in DEs)
            {
                if (D.Relative_Frequency > MaxVerteilung)
                {
                    MaxVerteilung = D.Relative_Frequency;
                }
            }

            // Finde erste und letzte Fundstelle der Vertilungsgrenze
            for (int i = 0; i < DEs.Count; i++)
            {
                // Bins with a count of 0 at the start are skipped. If all bins are empty, FirstNr
                // stays 0.
                if (DEs[i].Count > 0)
                {
                    FirstNr = i;
                    break;
                }
            }

            for (int i = DEs.Count - 1; i >= 0; i--)
            {
                // This search runs from the end, so empty bins at the top are skipped. If all bins
                // are empty, LastNr stays 0.
                if (DEs[i].Count > 0)
                {
                    LastNr = i;
                    break;
                }
            }

            // Grenze unten finden
            for (int i = 0; i < DEs.Count; i++)
            {
                // The lower marker goes on the last bin whose value does not exceed the lower
                // limit. Example: values 49.4, 49.5, 49.6 with limit 49.5 find 49.6 at index 2, so
                // the marker lands on index 1. If no bin lies above the limit, the marker stays at
                // 0.
                if (DEs[i].Value > GrenzeUnten)
                {
                    // When the very first bin is already above the limit, no bin lies at or below
                    // it, so the marker falls on bin 0.
                    if (i > 0)
                    {
                        iMarkerGrenzeUnten = i - 1;
                        break;
                    }
                    else
                    {
                        iMarkerGrenzeUnten = 0;
                        break;
                    }
                }
            }
            
            // Grenze oben finden
            for (int i = DEs.Count - 1; i >= 0; i--)
            {
                // This is the mirror of the lower search: the marker goes on the first bin whose
                // value is not below the upper limit. If the top bin is still below the limit, it
                // takes the marker. If no bin lies below the limit, the marker stays at 0.
                if (DEs[i].Value < GrenzeOben) 
                {
                    if (i < DEs.Count - 1)
                    {
                        iMarkerGrenzeOben = i + 1;
                    }
                    else
                    {
                        iMarkerGrenzeOben = DEs.Count - 1;
                    }
                    break;
                }
            }


            SL.Add(Underline);
            SL.Add(Label);


            // Widens the drawn range so that both limit rows appear even when no counts lie near
            // them. Example: counts only in bins 10 to 12, with markers at 4 and 20, draw rows 4
            // to 20.
            FirstNr = Math.Min(FirstNr, iMarkerGrenzeUnten);
            LastNr = Math.Max(LastNr, iMarkerGrenzeOben);

            // The i < DEs.Count check ends the loop at once for an empty list, so only the heading
            // and a blank line are written.
            for (int i = FirstNr; i <= LastNr && i < DEs.Count; i++)
            {
                // A row gets the marker when its index equals either boundary index. On an
                // empty-count or out-of-limit list, both indices can be 0 and mark the same row.
                AddBalken(ref SL, DEs[i].Value, Einheit, DEs[i].Relative_Frequency,
                            MaxVerteilung,
                            i == iMarkerGrenzeUnten, 
                            i == iMarkerGrenzeOben);
            }

            SL.Add(string.Empty);
        }

        /// <summary>
        /// Acts only on a line whose trimmed, upper-cased text starts with Name, compared without
        /// regard to case. On any other line it returns null and leaves Value untouched, which lets
        /// callers try many names on the same line.
        /// </summary>
        private Exception Get_DoubleValue(string s, string Name, ref double Value)
        {
            // This is a prefix match, so a name also matches longer keys that begin with it. Keys
            // must differ in their leading characters to stay apart.
            if (s.Trim().ToUpper().StartsWith(Name.ToUpper()))
            {
                double D;
                // The text after "=" is trimmed and parsed with swtools.GetDouble. A matching key
                // with an unreadable value is an error, not a skip.
                if (swtools.GetDouble(swtools.GetEintrag(s, 1, "=", "", false).Trim(), out D))
                {
                    Value = D;
                }
                else
                {
                    return new AnalysisFileReadException(String.Format("Error in Line '{0}'", s));
                }
            }
            return null;
        }

        /// <summary>
        /// A float wrapper around Get_DoubleValue with the same rules. The current value is passed
        /// in as the start value, so a non-matching line writes the same value back. A parse error
        /// sets Value to NaN before returning the exception.
        /// </summary>
        private Exception Get_SingleValue(string s, string Name, ref float Value)
        {
            double D = Value;
            Exception Ex = Get_DoubleValue(s, Name, ref D);
            if (Ex == null)
            {
                Value = (float)D;
                return Ex;
            }
            Value = float.NaN;
            return Ex;
        }

        private Exception CheckAbschnitt_HEADER_GENERAL(Abschnitt AktAbschnitt, string s, ref File_Analysis_Result FAR)
        {
            if (AktAbschnitt == Abschnitt.HEADER_GENERAL)
            {
                // This test does not take "DEVICE_TYPE" lines, because those begin with "DEVICE".
                // Any type text other than the two known names results in Analysis_Type.undefined
                // instead of an error.
                if (s.Trim().ToUpper().StartsWith("TYPE"))
                {
                    string Type = swtools.GetEintrag(s, 1, "=", "", false);
                    // The comparison ignores case, but the value from GetEintrag is not trimmed
                    // here, unlike the device fields below.
                    if (Type.ToUpper() == "ANALYSIS_EN50160")
                    {
                        FAR.Analysis_Type = Analysis_Type.EN50160;
                    }
                    else
                    if (Type.ToUpper() == "ANALYSIS_EN61000")
                    {
                        FAR.Analysis_Type = Analysis_Type.EN61000;
                    }
                    else
                    {
                        FAR.Analysis_Type = Analysis_Type.undefined;
                    }

                }
                if (s.Trim().ToUpper().StartsWith("DEVICE_TYPE"))
                {
                    // Parses directly into the FAR field. A value that is not a whole number from
                    // 0 to 65535 ends reading with an error.
                    if (!ushort.TryParse(swtools.GetEintrag(s, 1, "=", "", false).Trim(), out FAR.Device_Type))
                    {
                        return new AnalysisFileReadException(String.Format("Error in Line '{0}'", s));
                    }
                }
                // Serial number and name are kept as trimmed text, without any checks, and may be
                // empty.
                if (s.Trim().ToUpper().StartsWith("DEVICE_SERNO"))
                {
                    FAR.Device_SerNo = swtools.GetEintrag(s, 1, "=", "", false).Trim();
                }
                if (s.Trim().ToUpper().StartsWith("DEVICE_NAME"))
                {
                    FAR.Device_Name = swtools.GetEintrag(s, 1, "=", "", false).Trim();
                }
            }
            return null;
        }

        private Exception CheckAbschnitt_HEADER_ANALYSIS(Abschnitt AktAbschnitt, string s, ref File_Analysis_Result FAR)
        {
            Exception Ex = null;

            if (AktAbschnitt == Abschnitt.HEADER_ANALYSIS)
            {
                // Timestamps are whole seconds, converted by swtools.Time1980ToTime and then to
                // local time. A negative or non-numeric value is an error.
                if (s.Trim().ToUpper().StartsWith("TIMESTAMP_START_SEK"))
                {
                    uint uiE;
                    if (uint.TryParse(swtools.GetEintrag(s, 1, "=", "", false).Trim(), out uiE))
                    {
                        FAR.Timestamp_Start = swtools.Time1980ToTime(uiE).ToLocalTime();
                    }
                    else
                    {
                        return new AnalysisFileReadException(String.Format("Error in Line '{0}'", s));
                    }
                }
                if (s.Trim().ToUpper().StartsWith("TIMESTAMP_END_SEK"))
                {
                    uint uiE;
                    if (uint.TryParse(swtools.GetEintrag(s, 1, "=", "", false).Trim(), out uiE))
                    {
                        FAR.Timestamp_End = swtools.Time1980ToTime(uiE).ToLocalTime();
                    }
                    else
                    {
                        return new AnalysisFileReadException(String.Format("Error in Line '{0}'", s));
                    }
                }
                // The prefix is checked here and again inside Get_DoubleValue. Only the parse
                // result decides whether Duration is set.
                if (s.Trim().ToUpper().StartsWith("DURATION_SEK"))
                {
                    double  D = 0;
                    Ex = Get_DoubleValue(s, "DURATION_SEK", ref D);
                    if (Ex == null)
                    {
                        // Seconds become TimeSpan ticks at 10,000,000 ticks per second, and the
                        // cast truncates to whole ticks. Example: 3600.5 seconds gives
                        // 36,005,000,000 ticks, which is 1 h 0.5 s.
                        FAR.Duration = new TimeSpan((long)(D * 1e7));
                    }
                    else
                    {
                        return Ex;
                    }
                }

                // These calls run for every line of the section. A line that does not match leaves
                // the value unchanged, so the nominal lines may appear anywhere in the section.
                Ex = Get_SingleValue(s, "NOMINAL_VOLTAGE", ref FAR.Nominal_Voltage);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = Get_SingleValue(s, "NOMINAL_FREQUENCY", ref FAR.Nominal_Frequency);
                if (Ex != null)
                {
                    return Ex;
                }
            }
            return null;
        }

        /// <summary>
        /// Every known limit key is tried against each line of the section, in a fixed order. The
        /// first parse error ends reading, and lines with unknown keys are ignored.
        /// </summary>
        private Exception CheckAbschnitt_ANALYSIS_LIMITS(Abschnitt AktAbschnitt, string s,
                                                        ref File_Analysis_Result FAR)
        {
            if (AktAbschnitt == Abschnitt.ANALYSIS_LIMITS)
            {
                Exception Ex = null;
                // Frequency and slow-voltage limits are read as a percentage of the nominal value,
                // for example 99 and 101. The report subtracts 100 from them to show the
                // deviation.
                Ex = Get_SingleValue(s, "LIMIT_MIN_FREQ_1", ref FAR.Limit_Min_Freq_1);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = Get_SingleValue(s, "LIMIT_MAX_FREQ_1", ref FAR.Limit_Max_Freq_1);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = Get_SingleValue(s, "TIME_PERCENT_FREQ_1", ref FAR.Time_Percent_Freq_1);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = Get_SingleValue(s, "LIMIT_MIN_FREQ_2", ref FAR.Limit_Min_Freq_2);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = Get_SingleValue(s, "LIMIT_MAX_FREQ_2", ref FAR.Limit_Max_Freq_2);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = Get_SingleValue(s, "TIME_PERCENT_FREQ_2", ref FAR.Time_Percent_Freq_2);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = Get_SingleValue(s, "LIMIT_MIN_SLOW_VOLTAGE_VARIATION_1", ref FAR.Limit_Min_Slow_Voltage_Variation_1);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = Get_SingleValue(s, "LIMIT_MAX_SLOW_VOLTAGE_VARIATION_1", ref FAR.Limit_Max_Slow_Voltage_Variation_1);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = Get_SingleValue(s, "TIME_PERCENT_SLOW_VOLTAGE_VARIATION_1", ref FAR.Time_Percent_Slow_Voltage_Variation_1);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = Get_SingleValue(s, "LIMIT_MIN_SLOW_VOLTAGE_VARIATION_2", ref FAR.Limit_Min_Slow_Voltage_Variation_2);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = Get_SingleValue(s, "LIMIT_MAX_SLOW_VOLTAGE_VARIATION_2", ref FAR.Limit_Max_Slow_Voltage_Variation_2);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = Get_SingleValue(s, "TIME_PERCENT_SLOW_VOLTAGE_VARIATION_2", ref FAR.Time_Percent_Slow_Voltage_Variation_2);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = Get_SingleValue(s, "LIMIT_MAX_VOLTAGE_ASYMMETRY", ref FAR.Limit_Max_Voltage_Asymmetry);
                if (Ex != null)
                {
                    return Ex;
                }

                // Key names given in mixed case still match, because Get_DoubleValue upper-cases
                // both the line and the name.
                Ex = Get_SingleValue(s, "Time_Percent_Voltage_Asymmetry", ref FAR.Time_Percent_Voltage_Asymmetry);
                if (Ex != null)
                {
                    return Ex;
                }

                // A general harmonic limit line sets the same limit for every order at once. Its
                // 0.5 start value is overwritten by the parsed value, or by NaN when parsing
                // fails.
                if (s.Trim().ToUpper().StartsWith("LIMIT_MAX_HNN_U"))
                {
                    float f1 = 0.5f;

                    Ex = Get_SingleValue(s, "LIMIT_MAX_HNN_U", ref f1);
                    if (Ex != null)
                    {
                        return Ex;
                    }
                    // The loop stops one short of the array length, so the last element of
                    // Limits_Max_Hnn_U is not set by the general line.
                    for (int i = 0; i < FAR.Limits_Max_Hnn_U.Length - 1; i++)
                    {
                        FAR.Limits_Max_Hnn_U[i] = f1;
                    }
                }
                // Per-order keys use a two-digit order, such as "LIMIT_MAX_H05_U". Lines are
                // applied in file order, so a general line placed after per-order lines overwrites
                // them.
                for (int i = 0; i < FAR.Limits_Max_Hnn_U.Length - 1; i++)
                {
                    // The loop index starts at 0, so keys for orders 0 and 1 are accepted too,
                    // even though the report judges only orders 2 to 51.
                    string Name = string.Format("LIMIT_MAX_H{0:00}_U", i);
                    Ex = Get_SingleValue(s, Name, ref FAR.Limits_Max_Hnn_U[i]);
                }

                Ex = Get_SingleValue(s, "Time_Percent_Hnn_U", ref FAR.Time_Percent_Hnn_U);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = Get_SingleValue(s, "LIMIT_THD_U", ref FAR.Limit_THD_U);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = Get_SingleValue(s, "Time_Percent_THD_U", ref FAR.Time_Percent_THD_U);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = Get_SingleValue(s, "LIMIT_VOLTAGE_DROPS", ref FAR.Limit_Voltage_Drops);
                if (Ex != null)
                {
                    return Ex;
                }

                Ex = Get_SingleValue(s, "LIMIT_VOLTAGE_OVERSHOOTS", ref FAR.Limit_Voltage_Overshoots);
                if (Ex != null)
                {
                    return Ex;
                }
            }
            return null;
        }

        /// <summary>
        /// Parses the five ';'-separated fields after "=": violation duration in percent, violation
        /// count, minimum, average and maximum, for example "F1 = 0.25;3;49.90;50.00;50.10". The
        /// fields are read left to right and the first unreadable one ends parsing.
        /// </summary>
        private Exception Get_AnalysisLine(string s, 
                                            out double Duration_Limit_violated, 
                                            out uint Count_Limit_violated, 
                                            out double Min_Value, 
                                            out double Average_Value, 
                                            out double Max_Value)
        {
            // All outputs are set to 0 first, because out parameters must be assigned before any
            // early return. After an error, the fields not yet reached hold 0.
            Duration_Limit_violated = 0.0;
            Count_Limit_violated = 0;
            Min_Value = 0.0;
            Max_Value = 0.0;
            Average_Value = 0.0;
            string sValues = swtools.GetEintrag(s, 1, "=", "", false).Trim();

            if (!swtools.GetDouble(swtools.MoveEintrag(ref sValues, ";"), out Duration_Limit_violated))
            {
                return new AnalysisFileReadException(String.Format("Error in Line '{0}'", s));
            }
            // The count must be a non-negative whole number. A decimal such as "3.0" is rejected
            // as an error.
            if (!uint.TryParse(swtools.MoveEintrag(ref sValues, ";"), out Count_Limit_violated))
            {
                return new AnalysisFileReadException(String.Format("Error in Line '{0}'", s));
            }

            if (!swtools.GetDouble(swtools.MoveEintrag(ref sValues, ";"), out Min_Value))
            {
                return new AnalysisFileReadException(String.Format("Error in Line '{0}'", s));
            }

            if (!swtools.GetDouble(swtools.MoveEintrag(ref sValues, ";"), out Average_Value))
            {
                return new AnalysisFileReadException(String.Format("Error in Line '{0}'", s));
            }

            if (!swtools.GetDouble(swtools.MoveEintrag(ref sValues, ";"), out Max_Value))
            {
                return new AnalysisFileReadException(String.Format("Error in Line '{0}'", s));
            }

            return null;
        }

        /// <summary>
        /// Reads a drop line of the form "VD&lt;number&gt; = timestamp;duration;depth;phase". The
        /// number between "VD" and "=" becomes the entry's first constructor argument. VD stays
        /// null whenever an error is returned.
        /// </summary>
        private Exception Get_VoltageDropLine(string s, out VoltageDropEntry VD)
        {
            uint uiHelp = 0;
            string sRemaining;
            double Timestamp_1980_µs;
            DateTime Timestamp = DateTime.MinValue;
            TimeSpan Duration = TimeSpan.MinValue;
            float VoltageDropInPercent = 0.0f;
            byte Phase = 0;

            VD = null;

            // The text between "VD" and "=" must parse as an unsigned number, so a line like
            // "VDX=..." is an error.
            if (!uint.TryParse(swtools.GetEintrag(s, 0, "VD", "=", false), out uiHelp))
            {
                return new AnalysisFileReadException(String.Format("Error in Line '{0}'", s));
            }
            sRemaining = swtools.GetEintrag(s, 1, "=", "", false).Trim();
            // An unreadable timestamp is not treated as an error: parsing goes on, and the entry
            // keeps DateTime.MinValue as its timestamp.
            if (swtools.GetDouble(swtools.MoveEintrag(ref sRemaining, ";"),
                                        out Timestamp_1980_µs))
            {
                // The fractional value is scaled by 1e6 and truncated to Int64 before being passed
                // to swtools.Time1980µsToTime. Example: 12.5 becomes 12,500,000.
                Timestamp = swtools.Time1980µsToTime((Int64)(Timestamp_1980_µs * 1e6)).ToLocalTime();
            }

            long DurationLl;
            if (long.TryParse(swtools.MoveEintrag(ref sRemaining, ";"),
                                        out DurationLl))
            {
                // The duration is in milliseconds, converted at 10,000 ticks each. Example: 250
                // gives 2,500,000 ticks, or 0.25 s.
                Duration = new TimeSpan(DurationLl * 10000);
            }
            else
            {
                return new AnalysisFileReadException(String.Format("Error in Line '{0}'", s));
            }

            if (!swtools.GetSingle(swtools.MoveEintrag(ref sRemaining, ";"),
                                    out VoltageDropInPercent))
            {
                return new AnalysisFileReadException(String.Format("Error in Line '{0}'", s));
            }

            // The phase must fit a byte and is stored as written. The report expects the values 1
            // to 3, and drops with any other phase appear nowhere in it.
            if (!byte.TryParse(swtools.MoveEintrag(ref sRemaining, ";"),
                                        out Phase))
            {
                return new AnalysisFileReadException(String.Format("Error in Line '{0}'", s));
            }

            VD = new VoltageDropEntry(uiHelp, Timestamp, Duration, VoltageDropInPercent, Phase);

            return null;
        }

        private Exception CheckAbschnitt_ANALYSIS_FREQUENCY(Abschnitt AktAbschnitt, string s,
                                        ref File_Analysis_Result FAR)
        {
            Exception Ex;
            if (AktAbschnitt == Abschnitt.ANALYSIS_FREQUENCY)
            {
                // F1 and F2 lines fill separate violation fields, but both write the shared min,
                // average and max. Whichever of the two lines comes later in the file supplies
                // those statistics.
                if (s.Trim().ToUpper().StartsWith("F1"))
                {
                    Ex = Get_AnalysisLine(s, out FAR.Analysis_Frequency.F1_Duration_Limit_violated,
                                                out FAR.Analysis_Frequency.F1_Count_Limit_violated,
                                                out FAR.Analysis_Frequency.Min_Value,
                                                out FAR.Analysis_Frequency.Average_Value,
                                                out FAR.Analysis_Frequency.Max_Value);
                    if (Ex != null)
                    {
                        return Ex;
                    }
                }
                if (s.Trim().ToUpper().StartsWith("F2"))
                {
                    Ex = Get_AnalysisLine(s, out FAR.Analysis_Frequency.F2_Duration_Limit_violated,
                                                out FAR.Analysis_Frequency.F2_Count_Limit_violated,
                                                out FAR.Analysis_Frequency.Min_Value,
                                                out FAR.Analysis_Frequency.Average_Value,
                                                out FAR.Analysis_Frequency.Max_Value);
                    if (Ex != null)
                    {
                        return Ex;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a parsed bin when the line starts with Prefix and null D with no error
        /// otherwise. The fields after "=" are value, relative frequency, count and a short flag,
        /// for example "F12=49.60;3.125;45;0", which gives Nr 12.
        /// </summary>
        private Exception Get_DistributionEntry(string s, string Prefix, out DistributionEntry D)
        {
            // The whole line is trimmed and upper-cased before parsing, so prefixes match without
            // regard to case. Error messages therefore quote the upper-cased text.
            s = s.Trim().ToUpper();
            if (s.StartsWith(Prefix.ToUpper()))
            {
                D = new DistributionEntry();
                if (!uint.TryParse(swtools.GetEintrag(s, 0, Prefix, "=", false), out D.Nr))
                {
                    return new AnalysisFileReadException(String.Format("Error in Line '{0}'", s));
                }
                // Drops the text up to the "=" so that the next ';'-separated fields start with
                // the value.
                swtools.MoveEintrag(ref s, "=");
                if (!swtools.GetDouble(swtools.MoveEintrag(ref s, ";"), out D.Value))
                {
                    return new AnalysisFileReadException(String.Format("Error in Line '{0}'", s));
                }
                if (!swtools.GetDouble(swtools.MoveEintrag(ref s, ";"), out D.Relative_Frequency))
                {
                    return new AnalysisFileReadException(String.Format("Error in Line '{0}'", s));
                }
                if (!uint.TryParse(swtools.MoveEintrag(ref s, ";"), out D.Count))
                {
                    return new AnalysisFileReadException(String.Format("Error in Line '{0}'", s));
                }
                // The flag must fit a short; any other text in this position, including a missing
                // field, is an error.
                if (!short.TryParse(swtools.MoveEintrag(ref s, ";"), out D.IncludesAlsoLowerOrHigherValues))
                {
                    return new AnalysisFileReadException(String.Format("Error in Line '{0}'", s));
                }
            }
            else
            {
                // A null D with a null result tells the caller that the line was not a bin of this
                // kind.
                D = null;
            }
            return null;
        }

        private Exception CheckAbschnitt_ANALYSIS_FREQUENCY_DISTRIBUTION(Abschnitt AktAbschnitt, string s,
                                        ref File_Analysis_Result FAR)
        {
            Exception Ex = null;
            if (AktAbschnitt == Abschnitt.ANALYSIS_FREQUENCY_DISTRIBUTION)
            {
                DistributionEntry D;
                // In this section, every line starting with "F", in any case, is parsed as a
                // frequency bin and must be well formed. Bins are appended in file order, which
                // WriteVerteilungsKurve relies on.
                Ex = Get_DistributionEntry(s, "F", out D);
                if (Ex == null)
                {
                    if (D != null)
                    {
                        FAR.Distribution_Frequency.Add(D);
                    }
                }
            }
            return Ex;
        }

        private Exception CheckAbschnitt_ANALYSIS_SLOW_VOLTAGE_VARIATIONS(Abschnitt AktAbschnitt, string s,
                                                    ref File_Analysis_Result FAR)
        {
            Exception Ex = null;
            if (AktAbschnitt == Abschnitt.ANALYSIS_SLOW_VOLTAGE_VARIATIONS)
            {
                // SVV1_Ln lines fill the F1 fields and SVV2_Ln lines fill the F2 fields of phase n
                // (index n - 1). Both write the shared min, average and max for that phase.
                if (s.Trim().ToUpper().StartsWith("SVV1_L1"))
                {
                    Ex = Get_AnalysisLine(s, out FAR.Analysis_Voltage[0].F1_Duration_Limit_violated,
                                        out FAR.Analysis_Voltage[0].F1_Count_Limit_violated,
                                        out FAR.Analysis_Voltage[0].Min_Value,
                                        out FAR.Analysis_Voltage[0].Average_Value,
                                        out FAR.Analysis_Voltage[0].Max_Value);
                    if (Ex != null)
                    {
                        return Ex;
                    }
                }
                if (s.Trim().ToUpper().StartsWith("SVV2_L1"))
                {
                    Ex = Get_AnalysisLine(s, out FAR.Analysis_Voltage[0].F2_Duration_Limit_violated,
                                        out FAR.Analysis_Voltage[0].F2_Count_Limit_violated,
                                        out FAR.Analysis_Voltage[0].Min_Value,
                                        out FAR.Analysis_Voltage[0].Average_Value,
                                        out FAR.Analysis_Voltage[0].Max_Value);
                    if (Ex != null)
                    {
                        return Ex;
                    }
                }
                if (s.Trim().ToUpper().StartsWith("SVV1_L2"))
                {
                    Ex = Get_AnalysisLine(s, out FAR.Analysis_Voltage[1].F1_Duration_Limit_violated,
                                        out FAR.Analysis_Voltage[1].F1_Count_Limit_violated,
                                        out FAR.Analysis_Voltage[1].Min_Value,
                                        out FAR.Analysis_Voltage[1].Average_Value,
                                        out FAR.Analysis_Voltage[1].Max_Value);
                    if (Ex != null)
                    {
                        return Ex;
                    }
                }
                if (s.Trim().ToUpper().StartsWith("SVV2_L2"))
                {
                    Ex = Get_AnalysisLine(s, out FAR.Analysis_Voltage[1].F2_Duration_Limit_violated,
                                        out FAR.Analysis_Voltage[1].F2_Count_Limit_violated,
                                        out FAR.Analysis_Voltage[1].Min_Value,
                                        out FAR.Analysis_Voltage[1].Average_Value,
                                        out FAR.Analysis_Voltage[1].Max_Value);
                    if (Ex != null)
                    {
                        return Ex;
                    }
                }
                if (s.Trim().ToUpper().StartsWith("SVV1_L3"))
                {
                    Ex = Get_AnalysisLine(s, out FAR.Analysis_Voltage[2].F1_Duration_Limit_violated,
                                        out FAR.Analysis_Voltage[2].F1_Count_Limit_violated,
                                        out FAR.Analysis_Voltage[2].Min_Value,
                                        out FAR.Analysis_Voltage[2].Average_Value,
                                        out FAR.Analysis_Voltage[2].Max_Value);
                    if (Ex != null)
                    {
                        return Ex;
                    }
                }
                if (s.Trim().ToUpper().StartsWith("SVV2_L3"))
                {
                    Ex = Get_AnalysisLine(s, out FAR.Analysis_Voltage[2].F2_Duration_Limit_violated,
                                        out FAR.Analysis_Voltage[2].F2_Count_Limit_violated,
                                        out FAR.Analysis_Voltage[2].Min_Value,
                                        out FAR.Analysis_Voltage[2].Average_Value,
                                        out FAR.Analysis_Voltage[2].Max_Value);
                    return Ex;
                }
            }
            return Ex;
        }

        private Exception CheckAbschnitt_ANALYSIS_VOLTAGE_DISTRIBUTION(Abschnitt AktAbschnitt, string s, ref File_Analysis_Result FAR)
        {
            Exception Ex = null;
            if (AktAbschnitt == Abschnitt.ANALYSIS_VOLTAGE_DISTRIBUTION)
            {
                DistributionEntry D;
                // Each line is tried against all three phase prefixes. At most one matches and
                // appends the bin to that phase's list, keeping the phase lists apart.
                Ex = Get_DistributionEntry(s, "V_L1_", out D);
                if (Ex == null)
                {
                    if (D != null)
                    {
                        FAR.Distribution_Voltage[0].Add(D);
                    }
                }
                Ex = Get_DistributionEntry(s, "V_L2_", out D);
                if (Ex == null)
                {
                    if (D != null)
                    {
                        FAR.Distribution_Voltage[1].Add(D);
                    }
                }
                Ex = Get_DistributionEntry(s, "V_L3_", out D);
                if (Ex == null)
                {
                    if (D != null)
                    {
                        FAR.Distribution_Voltage[2].Add(D);
                    }
                }
            }
            return Ex;
        }

        private Exception CheckAbschnitt_ANALYSIS_VOLTAGE_ASYMMETRY(Abschnitt AktAbschnitt, string s,
                                        ref File_Analysis_Result FAR)
        {
            Exception Ex = null;
            if (AktAbschnitt == Abschnitt.ANALYSIS_VOLTAGE_ASYMMETRY)
            {
                // A "VA" prefix also catches "ValidCount" lines once upper-cased, so those are
                // excluded. That exclusion compares the trimmed line with its original casing, so
                // only that exact spelling is skipped.
                if (s.Trim().ToUpper().StartsWith("VA") && !s.Trim().StartsWith("ValidCount"))
                {
                    Ex = Get_AnalysisLine(s, out FAR.Analysis_VoltageAsymmetry.F1_Duration_Limit_violated,
                        out FAR.Analysis_VoltageAsymmetry.F1_Count_Limit_violated,
                        out FAR.Analysis_VoltageAsymmetry.Min_Value,
                        out FAR.Analysis_VoltageAsymmetry.Average_Value,
                        out FAR.Analysis_VoltageAsymmetry.Max_Value);
                    return Ex;
                }
            }
            return Ex;
        }

        private Exception CheckAbschnitt_ANALYSIS_ASYMMETRY_DISTRIBUTION(Abschnitt AktAbschnitt, string s,
                                        ref File_Analysis_Result FAR)
        {
            Exception Ex = null;
            if (AktAbschnitt == Abschnitt.ANALYSIS_ASYMMETRY_DISTRIBUTION)
            {
                DistributionEntry D;
                // Asymmetry bins use the "VA" prefix, for example "VA3=1.20;4.5;30;0", and are
                // appended in file order.
                Ex = Get_DistributionEntry(s, "VA", out D);
                if (Ex == null)
                {
                    if (D != null)
                    {
                        FAR.Distribution_VoltageAsymmetry.Add(D);
                    }
                }
            }
            return Ex;
        }

        /// <summary>
        /// THD lines fill only the F1 violation fields of phases 1 to 3; the report reads THD
        /// results only through F1.
        /// </summary>
        private Exception CheckAbschnitt_ANALYSIS_THD(Abschnitt AktAbschnitt, string s,
                                                    ref File_Analysis_Result FAR)
        {
            Exception Ex = null;
            if (AktAbschnitt == Abschnitt.ANALYSIS_THD)
            {
                if (s.Trim().ToUpper().StartsWith("THD_L1"))
                {
                    Ex = Get_AnalysisLine(s, out FAR.Analysis_THD[0].F1_Duration_Limit_violated,
                        out FAR.Analysis_THD[0].F1_Count_Limit_violated,
                        out FAR.Analysis_THD[0].Min_Value,
                        out FAR.Analysis_THD[0].Average_Value,
                        out FAR.Analysis_THD[0].Max_Value);
                    if (Ex != null)
                    {
                        return Ex;
                    }
                }
                if (s.Trim().ToUpper().StartsWith("THD_L2"))
                {
                    Ex = Get_AnalysisLine(s, out FAR.Analysis_THD[1].F1_Duration_Limit_violated,
                        out FAR.Analysis_THD[1].F1_Count_Limit_violated,
                        out FAR.Analysis_THD[1].Min_Value,
                        out FAR.Analysis_THD[1].Average_Value,
                        out FAR.Analysis_THD[1].Max_Value);
                    if (Ex != null)
                    {
                        return Ex;
                    }
                }
                if (s.Trim().ToUpper().StartsWith("THD_L3"))
                {
                    Ex = Get_AnalysisLine(s, out FAR.Analysis_THD[2].F1_Duration_Limit_violated,
                        out FAR.Analysis_THD[2].F1_Count_Limit_violated,
                        out FAR.Analysis_THD[2].Min_Value,
                        out FAR.Analysis_THD[2].Average_Value,
                        out FAR.Analysis_THD[2].Max_Value);
                    return Ex;
                }
            }
            return Ex;
        }

        private Exception CheckAbschnitt_ANALYSIS_THD_DISTRIBUTION(Abschnitt AktAbschnitt, string s,
                                        ref File_Analysis_Result FAR)
        {
            Exception Ex = null;
            if (AktAbschnitt == Abschnitt.ANALYSIS_THD_DISTRIBUTION)
            {
                DistributionEntry D;
                // Works like the voltage distribution: each line is tested against the three phase
                // prefixes and goes to at most one phase list.
                Ex = Get_DistributionEntry(s, "THD_L1_", out D);
                if (Ex == null)
                {
                    if (D != null)
                    {
                        FAR.Distribution_THD[0].Add(D);
                    }
                }
                Ex = Get_DistributionEntry(s, "THD_L2_", out D);
                if (Ex == null)
                {
                    if (D != null)
                    {
                        FAR.Distribution_THD[1].Add(D);
                    }
                }
                Ex = Get_DistributionEntry(s, "THD_L3_", out D);
                if (Ex == null)
                {
                    if (D != null)
                    {
                        FAR.Distribution_THD[2].Add(D);
                    }
                }
            }
            return Ex;
        }

        /// <summary>
        /// Matches lines such as "H5_L2 = ..." to Analysis_Harmonics[1, 5]. Order and phase are
        /// written without padding, and Analysis_Harmonics must have room for order indices up to
        /// 51.
        /// </summary>
        private Exception CheckAbschnitt_ANALYSIS_HARMONICS(Abschnitt AktAbschnitt, string s, ref File_Analysis_Result FAR)
        {
            Exception Ex = null;
            if (AktAbschnitt == Abschnitt.ANALYSIS_HARMONICS)
            {
                for (int iPhase = 0; iPhase <= 2; iPhase++)
                {
                    for (int iHarm = 0; iHarm <= 51; iHarm++)
                    {
                        // Every line of the section is tested against all 3 × 52 patterns. "H1_L1"
                        // does not match "H11_L1" because the character after "H1" differs, so
                        // each order reaches only its own slot.
                        if (s.Trim().ToUpper().StartsWith(string.Format("H{0}_L{1}", iHarm, iPhase + 1)))
                        {
                            Ex = Get_AnalysisLine(s, out FAR.Analysis_Harmonics[iPhase, iHarm].F1_Duration_Limit_violated,
                                        out FAR.Analysis_Harmonics[iPhase, iHarm].F1_Count_Limit_violated,
                                        out FAR.Analysis_Harmonics[iPhase, iHarm].Min_Value,
                                        out FAR.Analysis_Harmonics[iPhase, iHarm].Average_Value,
                                        out FAR.Analysis_Harmonics[iPhase, iHarm].Max_Value);
                            if (Ex != null)
                            {
                                return Ex;
                            }
                        }
                    }
                }
            }
            return Ex;
        }

        private Exception CheckAbschnitt_ANALYSIS_VOLTAGE_DROPS(Abschnitt AktAbschnitt, string s, ref File_Analysis_Result FAR)
        {
            Exception Ex = null;
            if (AktAbschnitt == Abschnitt.ANALYSIS_VOLTAGE_DROPS)
            {
                // Every line of this section starting with "VD", in any case, must be a valid drop
                // line. Valid drops are appended in file order.
                if (s.Trim().ToUpper().StartsWith("VD"))
                {
                    VoltageDropEntry VD;
                    Ex = Get_VoltageDropLine(s, out VD);
                    if (Ex == null)
                    {
                        FAR.Analysis_Voltage_Drops.Add(VD);
                    }
                    else
                    {
                        return Ex;
                    }
                }
            }
            return Ex;
        }
        /// <summary>
        /// Changes AktAbschnitt only when the trimmed line is exactly one of the known bracketed
        /// headers, with matching case. Any other line, including an unknown header, leaves the
        /// section as it was, so lines under an unknown header are handled by the previous
        /// section's parser.
        /// </summary>
        private void CheckAbschnitt(ref Abschnitt AktAbschnitt, string s)
        {
            // The comparison is case-sensitive and ignores only leading and trailing whitespace,
            // so "[header_general]" or "[HEADER_GENERAL] x" is not recognised as a header.
            if (s.Trim() == "[HEADER_GENERAL]")
            {
                AktAbschnitt = Abschnitt.HEADER_GENERAL;
                return;
            }
            if (s.Trim() == "[HEADER_ANALYSIS]")
            {
                AktAbschnitt = Abschnitt.HEADER_ANALYSIS;
                return;
            }
            if (s.Trim() == "[ANALYSIS_LIMITS]")
            {
                AktAbschnitt = Abschnitt.ANALYSIS_LIMITS;
                return;
            }
            if (s.Trim() == "[ANALYSIS_FREQUENCY]")
            {
                AktAbschnitt = Abschnitt.ANALYSIS_FREQUENCY;
                return;
            }
            if (s.Trim() == "[ANALYSIS_FREQUENCY_DISTRIBUTION]")
            {
                AktAbschnitt = Abschnitt.ANALYSIS_FREQUENCY_DISTRIBUTION;
                return;
            }
            if (s.Trim() == "[ANALYSIS_SLOW_VOLTAGE_VARIATIONS]")
            {
                AktAbschnitt = Abschnitt.ANALYSIS_SLOW_VOLTAGE_VARIATIONS;
                return;
            }
            if (s.Trim() == "[ANALYSIS_VOLTAGE_DISTRIBUTION]")
            {
                AktAbschnitt = Abschnitt.ANALYSIS_VOLTAGE_DISTRIBUTION;
                return;
            }
            if (s.Trim() == "[ANALYSIS_VOLTAGE_ASYMMETRY]")
            {
                AktAbschnitt = Abschnitt.ANALYSIS_VOLTAGE_ASYMMETRY;
                return;
            }
            if (s.Trim() == "[ANALYSIS_ASYMMETRY_DISTRIBUTION]")
            {
                AktAbschnitt = Abschnitt.ANALYSIS_ASYMMETRY_DISTRIBUTION;
                return;
            }
            if (s.Trim() == "[ANALYSIS_THD]")
            {
                AktAbschnitt = Abschnitt.ANALYSIS_THD;
                return;
            }
            if (s.Trim() == "[ANALYSIS_THD_DISTRIBUTION]")
            {
                AktAbschnitt = Abschnitt.ANALYSIS_THD_DISTRIBUTION;
                return;
            }
            if (s.Trim() == "[ANALYSIS_HARMONICS]")
            {
                AktAbschnitt = Abschnitt.ANALYSIS_HARMONICS;
                return;
            }
            if (s.Trim() == "[ANALYSIS_VOLTAGE_DROPS]")
            {
                AktAbschnitt = Abschnitt.ANALYSIS_VOLTAGE_DROPS;
                return;
            }
        }
    }
}
