/*
 * Shows one recorded measurement as a time-based diagram in a WPF user control. The value
 * constructor finds the time span of all recorded values, builds one curve per data recording and
 * draws the trigger time as a marker line. Each curve goes on a Y axis shared by recordings with
 * the same unit and type. State axes label their ticks with the names of the Bool recordings
 * through a tick-drawing callback. The back command restores the panel content that ShowControl
 * replaced and raises UserControlClosed, and the export command writes the diagram to a text file
 * and opens it in Notepad.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DiagrammController;
using Diagramm;
using MelsaLix;
using TalriTra;
using GARNENO_Interfaces;
using SWCOM;
using SWTOOLS;
using System.Windows.Documents;
using CALSAVO;
using Stream = System.IO.Stream;
using System.IO;

namespace EMPQ_Control.Monitor
{
    public partial class Messung_Monitor : UserControl, IMonitorControl
    {
        protected System.Diagnostics.TraceSwitch TS = new System.Diagnostics.TraceSwitch("DS", "Debugschalter DS");

        SortedList<ushort, Curve> Curves = new SortedList<ushort, Curve>();
        List<MPSOURCE> MPSources;

        /// <summary>
        /// Supplies the recordings, trigger time, device name and type that nearly every method
        /// reads. The parameterless constructor leaves it null, which cbExport_CanExecute checks
        /// for.
        /// </summary>
        MeasuringHandler_METERING ME;
        /// <summary>
        /// Holds the trigger marker currently on the diagram, so AddMarkerLines can remove it
        /// before adding a new one. It starts as null.
        /// </summary>
        MarkerLine mlTrigger = null;

        EMPQ_SETTINGS Config;

        /// <summary>
        /// Longest tick label part seen so far, in characters. It only grows and is never reset,
        /// and it sets the spacing of the state axis.
        /// </summary>
        double MaxNameLength = 0;
        public static RoutedCommand OK_Zurück = new RoutedCommand();
        public static RoutedCommand Export = new RoutedCommand();

        public event UserControlClosedEventHandler UserControlClosed;
        public System.Windows.Controls.Panel ParentContainer { get; set; }
        public System.Windows.Controls.Panel ContainerToGoBack { get; set; }
        public Gerät GR { get; set; }
        public SWCOM_Base SWC { get; set; }

        public Messung_Monitor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The X range is first set with one millisecond of padding on each side while axes and
        /// curves are built. It is set again to the exact bounds after the diagram is attached to
        /// DiagCtrl.
        /// </summary>
        public Messung_Monitor(MeasuringHandler_METERING ME, List<MPSOURCE> MPSources, EMPQ_SETTINGS Config) : this()
        {
            this.ME = ME;
            this.MPSources = MPSources;
            this.Config = Config;

            Diag.HeaderTextSize = 10;

            Diag.XAxis.AxisType = XAxisType.DateTime;

            DateTime TMin, TMax;
            GetTimeRange(ME.DRs, out TMin, out TMax);

            Diag.XAxis.SetXRangeTime(TMin.AddMilliseconds(-1), TMax.AddMilliseconds(1));

            Create_All_YAxis_And_Curves();

            Diag.Header = string.Format(Messung_Monitor_Res.DiagHeader, ME.Device_Name, ME.Timestamp_TRIGGER);

            DiagCtrl.Diagram = Diag;
            Diag.XAxis.SetXRangeTime(TMin, TMax);
        }

        /// <summary>
        /// Scans every value of every recording. For example, values at 10:00 and 10:05 give TMin
        /// 10:00 and TMax 10:05. A single value gives TMin equal to TMax.
        /// </summary>
        private void GetTimeRange(List<DataRecording> DRs, out DateTime TMin, out DateTime TMax)
        {
            TMin = DateTime.MaxValue;
            TMax = DateTime.MinValue;

            foreach (DataRecording DR in DRs)
            {
                foreach (var item in DR.MWs)
                {
                    if (item.TimeStamp < TMin)
                        TMin = item.TimeStamp;
                    if (item.TimeStamp > TMax)
                        TMax = item.TimeStamp;
                }
            }

            // Both bounds keep their start values only when no recording holds any value. In that
            // case the range falls back to today through tomorrow.
            if (TMin == DateTime.MaxValue || TMax == DateTime.MinValue)
            {
                TMin = DateTime.Today;
                TMax = DateTime.Today.AddDays(1);
            }
        }

        /// <summary>
        /// Only three value-type and axis-type pairs match. Any other value type matches no axis,
        /// so each such recording gets an axis of its own.
        /// </summary>
        private bool TypeIsEqual(SWCOM.ValueType VT, YAxisType YT)
        {
            if (VT == SWCOM.ValueType.Bool && YT == YAxisType.State) return true;
            if (VT == SWCOM.ValueType.Float && YT == YAxisType.Curve) return true;
            if (VT == SWCOM.ValueType.Enum && YT == YAxisType.CosPhi) return true;

            return false;
        }

        /// <summary>
        /// Units are compared trimmed and upper-cased, so "V " and "v" share an axis. The first
        /// matching axis in list order wins.
        /// </summary>
        private YAxis GetYAxisWithThisUnitAndYAxisType(DataRecording DR)
        {
            string Unit = DR.Unit.Trim().ToUpper();

            foreach (var YA in Diag.YAxisList)
                if (YA.Unit.Trim().ToUpper() == Unit && TypeIsEqual(DR.ValueType, YA.AxisType))
                    return YA;

            return null;
        }


        /// <summary>
        /// Trigger-Marker-Line hinzufügen
        /// </summary>
        private void AddMarkerLines()
        {
            string Text = string.Format(Messung_Monitor_Res.TriggerLineText, ME.Timestamp_TRIGGER);

            // This runs once per recording, and removing first leaves exactly one trigger line at
            // the end.
            Diag.RemoveMarkerLine(mlTrigger);
            Diag.AddMarkerLine(mlTrigger = new MarkerLine(Diag, ME.Timestamp_TRIGGER, Text));
        }

        private int GetAnzahlBoolMPs()
        {
            int i = 0;

            foreach (var DR in ME.DRs)
            {
                if (DR.ValueType == SWCOM.ValueType.Bool)
                    i++;
            }

            return i;
        }

        /// <summary>
        /// Rebuilds every axis, curve and the trigger marker from ME.DRs. Each recording's unit may
        /// be completed from its measuring-point source before its axis is looked up.
        /// </summary>
        private void Create_All_YAxis_And_Curves()
        {
            Curve C;
            // The position toggles before each new axis is added, so the first new axis goes on
            // the right, the second on the left, and so on.
            YAxisPos Xp = YAxisPos.Left;
            CurveStyle Cs;

            int yStateCurveOffset = 0;

            Diag.YAxisList.Clear();
            foreach (var DR in ME.DRs)
            {
                YAxisType YT;


                //! Damit die Namen und Einheiten korrekt angezeigt werden: nachsehen, ob der MP irgendwie anders benannt wurde
                if (MPSources != null)
                {
                    // The name and unit from the source are copied only when the recording's own
                    // value is empty.
                    MPSOURCE MP = MPSOURCE.Find((ushort)DR.Source_ID, MPSources);

                    if (MP != null)
                    {
                        string MPName, Eh;

                        EMPQ_Tools.GetNameUndEinheit(MP, Config, out MPName, out Eh);

                        if ((DR.Name == string.Empty) && (MPName.Trim() != string.Empty))
                            DR.Name = MPName;

                        if ((DR.Unit == string.Empty) && (Eh.Trim() != string.Empty))
                            DR.Unit = Eh;

                        // This overwrites even a non-empty unit. As a result, all Bool recordings
                        // share the unit "0/1" and so one State axis.
                        if (MP.Type == SWCOM.ValueType.Enum)
                            DR.Unit = "ind/cap";
                        else if (MP.Type == SWCOM.ValueType.Bool)
                            DR.Unit = "0/1";

                    }
                }

                YAxis YA = GetYAxisWithThisUnitAndYAxisType(DR);

                switch (DR.ValueType)
                {
                    case SWCOM.ValueType.Bool:
                        YT = YAxisType.State;
                        Cs = CurveStyle.Stair;
                        break;
                    case SWCOM.ValueType.Float:
                        YT = YAxisType.Curve;
                        Cs = CurveStyle.PointToPoint;
                        break;
                    case SWCOM.ValueType.Enum:
                        YT = YAxisType.CosPhi;
                        Cs = CurveStyle.PointToPoint;
                        break;
                    default:
                        YT = YAxisType.Curve;
                        Cs = CurveStyle.PointToPoint;
                        break;
                }

                // A new axis is created only when no existing axis matches the unit and value
                // type.
                if (YA == null)
                {
                    if (Xp == YAxisPos.Left)Xp = YAxisPos.Right;
                    else Xp = YAxisPos.Left;

                    if (YT == YAxisType.State)
                    {
                        // This counts every record of type Bool, and offsets below count every
                        // record with StateDiagram style, so both must agree for the top state
                        // line to stay inside the axis.
                        int NumberOfStates = GetAnzahlBoolMPs();
                        // The range 0 to N+1 keeps state offsets 1 to N inside the axis. For
                        // example, three Bool recordings give an axis from 0 to 4 with state lines
                        // at 1, 2 and 3.
                        YA = Diag.AddYAxis(0, NumberOfStates + 1, Colors.Black, Xp, YT, DR.Unit);
                        // Only State axes get the tick-label callback.
                        YA.OnTickTextDraw += YA_OnTickTextDraw;
                    }
                    else
                        YA = Diag.AddYAxis(0, 100, Colors.Black, Xp, YT, DR.Unit);
                }

                // Bool recordings keep their plain name because the state axis shows it as a tick
                // label. Other recordings get "-" and their record type appended.
                string Name = DR.Name;
                if (DR.ValueType != SWCOM.ValueType.Bool)
                {
                   Name = DR.Name + "-" + DR.sRecordType;
                }
                
                C = new Curve(Diag, YA, 1, Diag.GetNextCurveColor(), Cs, Name);


                // Only the Bool case chooses the Stair style, so offsets count Stair curves in
                // creation order.
                if (C.Style == CurveStyle.Stair)
                {
                    //Der Offset des ersten StateDiagramms ist 1, des zweiten ist 2 usw.
                    yStateCurveOffset++;
                    C.StateCurveOffset = yStateCurveOffset;
                }

                // A NaN value is still added, with value 0 and false as the third argument, so its
                // timestamp stays on the curve.
                foreach (var point in DR.MWs)
                {
                    if (!double.IsNaN(point.Value))
                        C.AddPoint(new CurvePoint(point.TimeStamp, point.Value, true));
                    else
                        C.AddPoint(new CurvePoint(point.TimeStamp, 0, false));
                }

                // These are two-way links, and YA_OnTickTextDraw relies on every DR.Tag being a
                // Curve.
                DR.Tag = C;
                C.Tag = DR;

                Diag.AddCurve(C);

                //Die zuerst angelegte Achse ist immer die Aktuelle (zur Anzeige in der StatusBar und entsprechender Veränderung der YA-Scale)
                Diag.AktYAxis = Diag.YAxisList.First();

                //Trigger-Marker in diesen Graph einzeichnen
                AddMarkerLines();
            }

            //Farben der Achsen an verwendete Farbe aller davon abhängigen Kurve anpassen, falls nur eine Kurve von der Achse abhängt
            foreach (YAxis YA in Diag.YAxisList)
            {
                // This is a local list per axis, separate from the Curves field.
                List<Curve> Curves = Diag.GetCurvesOfYAxis(YA);

                if (Curves.Count == 1)
                    YA.Color = Curves.First().Color;
            }
        }

        /// <summary>
        /// Splits a label into two lines at 20 characters. A 25-character name gives the first 20
        /// characters and passes the last 5 to KürzeString with a limit of 20. A shorter name
        /// leaves the second line empty.
        /// </summary>
        private string[] FormatYAchsenBeschriftung(string Text)
        {
            int Umbruch = 20;
            string[] sRetVal = new string[2];

            if (Text.Length > Umbruch)
            {
                sRetVal[0] = Text.Substring(0, Umbruch);
                string Rem = Text.Substring(Umbruch);
                sRetVal[1] = swtools.KürzeString(Rem, Umbruch);
            }
            else
            {
                sRetVal[0] = Text;
                sRetVal[1] = string.Empty;
            }
            return sRetVal;
        }

        /// <summary>
        /// Requires TickText to have at least two entries and every recording's Tag to be set.
        /// After a replacement, later loop passes see the name and do not blank it.
        /// </summary>
        private void YA_OnTickTextDraw(YAxis YA, double TickPos, ref string[] TickText)
        {
            if (YA.AxisType == YAxisType.State)
            {
                foreach (var item in ME.DRs)
                {
                    Curve C = (Curve)item.Tag;

                    //Ein Zustandsdiagramm wird auf der Achse bei seinem Offset beschriftet (Offset 1 bei "1")
                    if (C.YAxis.AxisType == YAxisType.State && TickPos == C.StateCurveOffset)
                        TickText = FormatYAchsenBeschriftung(C.Name);
                    else if (TickText[0].Length <= 2)
                        TickText[0] = string.Empty;

                    // The axis distance is 5.5 units per character of the longest label, so 20
                    // characters give 110.
                    if (TickText[0].Length > MaxNameLength)
                        MaxNameLength = TickText[0].Length;
                    if (TickText[1].Length > MaxNameLength)
                        MaxNameLength = TickText[1].Length;
                }
                YA.Distance = MaxNameLength * 5.5;
            }
        }

        #region Commands
        private void cbOK_Zurück_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            HideControl();
        }

        private void cbOK_Zurück_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Files go to the EMPQ-SW\EXPORT folder under the data directory. The name begins with the
        /// device's ID when GR is set, otherwise with the device name made filename-safe, and then
        /// the type and trigger time.
        /// </summary>
        private void cbExport_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GM_Tools.Export Export = new GM_Tools.Export(Diag);
            string sDir = swtools.DataDir + @"EMPQ-SW\EXPORT";
            System.IO.Directory.CreateDirectory(sDir);


            string FN;
            if (GR != null)
                FN = swtools.ibksl(sDir) + string.Format("GR{0} Export_{1}_{2}.txt", GR.ID, ME.Type, ME.Timestamp_TRIGGER.ToString("yyyy-MM-dd_HH-mm-ss"));
            else
                FN = swtools.ibksl(sDir) + string.Format("{0} Export_{1}_{2}.txt", swtools.MakeValidFilename(ME.Device_Name,'_'), ME.Type, ME.Timestamp_TRIGGER.ToString("yyyy-MM-dd_HH-mm-ss"));

            Exception e1;
            // WriteTo returns an exception instead of throwing one. A non-null result shows an
            // error and stops before Notepad is started.
            if ((e1 = Export.WriteTo(FN, false, false)) != null)
            {
                MessageBox.Show(string.Format(Messung_Monitor_Res.ErrorMsgExport, FN, swtools.GetCompleteExceptionMessage(e1)), Messung_Monitor_Res.ErrorMsgHeader, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
               // A failure to start Notepad is caught and shown as a message, and the file stays
               // written.
               Process.Start("Notepad.exe", FN);
            }
            catch (Exception e2)
            {
                MessageBox.Show(swtools.GetCompleteExceptionMessage(e2), Messung_Monitor_Res.ErrorMsgHeader, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Export is disabled with no handler, and also when the trigger time lies more than 20
        /// years in the past, which includes default timestamps.
        /// </summary>
        private void cbExport_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ME == null)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = ME.Timestamp_TRIGGER > DateTime.Now.AddYears(-20);
        }
        #endregion

        #region IMonitorControl
        /// <summary>
        /// The parent must already have a first child that is a Panel; otherwise the cast or the
        /// index fails. That child is kept so HideControl can restore it, then all children are
        /// replaced by this control.
        /// </summary>
        public System.Windows.Controls.UserControl ShowControl(System.Windows.Controls.Panel ParentContainer)
        {
            this.ParentContainer = ParentContainer;
            this.ContainerToGoBack = (System.Windows.Controls.Panel)ParentContainer.Children[0];
            ParentContainer.Children.Clear();
            ParentContainer.Children.Add(this);
            this.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            return this;
        }

        /// <summary>
        /// If ShowControl was never called, only the closed event is raised.
        /// </summary>
        public void HideControl()
        {
            if (ParentContainer != null)
            {
                ParentContainer.Children.Clear();
                ParentContainer.Children.Add(ContainerToGoBack);
            }

            if (UserControlClosed != null)
                UserControlClosed(this);
        }
        #endregion
    }
}
