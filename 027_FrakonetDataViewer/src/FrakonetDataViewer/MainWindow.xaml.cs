/*
 * Plots the stored history of data points from a database as curves in a time diagram, in a WPF
 * window. At startup the code loads the program settings and applies command-line overrides to
 * them. It then opens the database, fills the multi-select list with one entry for each point,
 * interval and value type, and restores the selection kept in the current setup file. Each change
 * to the selection rebuilds the setup's key list and redraws the diagram. Y axes are made per unit
 * and curves per selected entry, and the diagram pulls each curve's data through a callback that
 * reads either interval values or raw history. ProgSetup holds the program-wide options, AktSetup
 * holds the selection saved to XML, and SetupChanged marks unsaved edits for the save prompts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

using System.Diagnostics;
using HDBreader;
using TalriTra;
using DataPrepare;
using DataAccess_Base;
using DataAccess_Database;
using FrakonetDataViewer.Properties;
using Diagramm;
using Xceed.Wpf.Toolkit;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using SWTOOLS;
using System.Windows.Forms;
using DataPreparerToolsAndDef;
using GM_Tools;

namespace FrakonetDataViewer
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Curves on the state axis, in the order they were added; Show_DPs rebuilds it, and the
        /// tick-label handler finds a curve here by its offset.
        /// </summary>
        List<Curve> StateCurves = new List<Curve>();
        public MainWindow()
        {
            InitializeComponent();

            // Fixed location of the default selection file; GetStartParams resolves relative SETUP
            // names against its directory, and "new selection" writes to it.
            DefaultSetupPath = FTools.GetSystempfad() + @"KONFIGPRGDATA\FrakonetDataViewer\DefaultSetup.xml";


            // Loaded settings come first, because the start parameters read next overwrite
            // individual values in ProgSetup.
            DataViewer_ProgSetup.LoadConfig(out ProgSetup);

            // A bad start parameter shows the message and closes the window once it is shown (a
            // window closed in its constructor cannot be shown); Setup does not run, so no
            // database connection is opened.
            Exception ex = GetStartParams();
            if (ex != null)
            {
                System.Windows.MessageBox.Show(ex.Message, FrakonetDataViewer.Properties.Resources.FEHLER, MessageBoxButton.OK, MessageBoxImage.Error);
                Dispatcher.BeginInvoke(new Action(Close));
                return;
            }

            // Setup must run before Show_DPs, since it fills the selectable list and reapplies the
            // stored selection that Show_DPs draws.
            Setup();
            Show_DPs();
        }




        /// <summary>
        /// Command bound to the close action; its CanExecute handler always allows it.
        /// </summary>
        public static RoutedCommand OK_Zurück = new RoutedCommand();
        /// <summary>
        /// Database access object; it is created and connected in Setup, and every later read goes
        /// through it.
        /// </summary>
        DataAccess_Base.IFRAKONET_DataAccess DA;


        /// <summary>
        /// Program-wide options such as grouping, interval display, diff calculation and curve
        /// style; they are stored again when the window closes.
        /// </summary>
        DataViewer_ProgSetup ProgSetup;
        /// <summary>
        /// Current selection setup: the keys of the chosen points and, for each, whether its curve
        /// is visible.
        /// </summary>
        DataViewerSetup AktSetup;
        string AktSetupFilePath;
        string DefaultSetupPath;

        /// <summary>
        /// Set by selection changes and cleared after a load, a save or a new selection; while it
        /// is true, closing or starting a new selection asks whether to save.
        /// </summary>
        bool SetupChanged = false;
        /// <summary>
        /// True while the list selection is being restored from AktSetup, so the selection-changed
        /// handler does not overwrite the stored keys.
        /// </summary>
        bool SelectingFromAktSetup = false;



        #region LOAD UND SETUP ------------
        /// <summary>
        /// Reads options of the form /NAME=value from the process command line into ProgSetup.
        /// Option names are compared case-insensitively by prefix. The method returns an exception
        /// for the first unknown option, the first bad value or the first setup file it cannot
        /// find, and null when all options apply.
        /// </summary>
        public Exception GetStartParams()
        {
            Exception ex = null;

            string CmdLine = Environment.CommandLine;
            swtools.MoveEintrag(ref CmdLine, "/");
            // Options are separated by '/', so "/SETUP=Plant1 /TIMERANGE=86400" gives the parts
            // "SETUP=Plant1" and "TIMERANGE=86400", each trimmed below.
            string[] Params = CmdLine.Split('/');
            foreach (string _Param in Params)
            {
                string Param = _Param.Trim().ToUpper();
                string sVal = null;

                if (Param.StartsWith("SETUP"))
                {
                    // The value is taken from the unmodified part, so a file path keeps its case;
                    // only the option name is upper-cased for matching.
                    sVal = swtools.GetEintrag(_Param, 0, "=", string.Empty, true).Trim();
                    if (File.Exists(sVal))
                    {
                        ProgSetup.LastSetupFilePath = sVal;
                    }
                    else
                    {
                        // A name that is not an existing path is tried in the default setup
                        // directory, first as given and then with ".XML" appended; for example
                        // "Plant1" is tried as <dir>\Plant1 and then as <dir>\Plant1.XML.
                        string NewPath = Path.GetDirectoryName(DefaultSetupPath) + "\\" + sVal;
                        if (File.Exists(NewPath))
                            ProgSetup.LastSetupFilePath = NewPath;
                        else
                        {
                            NewPath = Path.GetDirectoryName(DefaultSetupPath) + "\\" + sVal + ".XML";
                            if (File.Exists(NewPath))
                                ProgSetup.LastSetupFilePath = NewPath;
                            else
                                return new ApplicationException(string.Format(FrakonetDataViewer.Properties.Resources.Die_SetupDatei_0_wurde_nicht_gefunden, sVal));
                        }
                    }
                }
                else if (Param.StartsWith("SHOWALLINTERVALS"))
                {
                    sVal = swtools.GetEintrag(_Param, 0, "=", string.Empty, true);
                    // Any value other than "true", in any case, turns the option off.
                    ProgSetup.ShowAllIntervals = sVal.Trim().ToUpper() == "TRUE";
                }
                else if (Param.StartsWith("SHOWDIFFPDS_PERHOUR"))
                {
                    sVal = swtools.GetEintrag(_Param, 0, "=", string.Empty, true);
                    // This one option drives two settings: TRUE offers diff entries computed per
                    // hour, and any other value hides the diff entries and sets the calculation to
                    // per interval.
                    ProgSetup.ShowDiffDPs = sVal.Trim().ToUpper() == "TRUE";
                    ProgSetup.Diff_Calculation = ProgSetup.ShowDiffDPs ? Diff_Calculation.PerHour : Diff_Calculation.PerInterval;
                }
                else if (Param.StartsWith("TIMERANGE"))
                {
                    sVal = swtools.GetEintrag(_Param, 0, "=", string.Empty, true);
                    uint n;
                    // The value must parse as an unsigned integer; Setup uses it as seconds back
                    // from now for the initial X range, so 86400 shows the last day.
                    if (!uint.TryParse(sVal, out n))
                    {
                        string sException = string.Format(FrakonetDataViewer.Properties.Resources.Der_Parameter_0_ist_ungültig, Param);
                        return new ApplicationException(sException);
                    }
                    ProgSetup.StartTimeRange = n;
                }
                else if (Param.StartsWith("CURVESTYLE"))
                {
                    // The value is upper-cased, so the three style names match in any case.
                    sVal = swtools.GetEintrag(_Param, 0, "=", string.Empty, true).ToUpper();

                    if (sVal == "POINTTOPOINT")
                        ProgSetup.CurveStyle = CurveStyle.PointToPoint;
                    else if (sVal == "STAIRAFTERPOINT")
                        ProgSetup.CurveStyle = CurveStyle.StairAfterPoint;
                    else if (sVal == "STAIRBEFOREPOINT")
                        ProgSetup.CurveStyle = CurveStyle.StairBeforePoint;
                    else
                    {
                        string sException = string.Format(FrakonetDataViewer.Properties.Resources.Der_Parameter_0_ist_ungültig, Param);
                        return new ApplicationException(sException);
                    }
                }
                else if (Param != null && Param.Trim() != string.Empty)
                {
                    string sException = string.Format(FrakonetDataViewer.Properties.Resources.Der_Parameter_0_ist_unbekannt, Param);
                    return new ApplicationException(sException);
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the list of selectable entries from the point and group descriptions and binds
        /// it, grouped and sorted, to the multi-select box. A failure of either description read is
        /// returned as is, without changing the list.
        /// </summary>
        Exception FillcbSelectDps()
        {

            ObservableCollection<CurveDPDescriptionEntry> DPListe = new ObservableCollection<CurveDPDescriptionEntry>();
            SortedList<uint, GR_Description> GrDescs;
            SortedList<uint, DP_Description> DpDescs;

            Exception ex = DA.Read_DpDescriptions((ushort)0, (ushort)0, out DpDescs);
            if (ex != null)
                return ex;

            ex = DA.Read_GrDescriptions((ushort)0, (ushort)0, out GrDescs);
            if (ex != null)
                return ex;

            foreach (DP_Description DPD in DpDescs.Values)
            {
                // Group descriptions are keyed by the group id plus 256 times the DsId; for
                // example GrId 5 with DsId 2 looks up key 517. Points whose group is missing are
                // skipped.
                uint GR_SysId = DPD.GrId + 256 * DPD.DsId;
                if (!GrDescs.ContainsKey(GR_SysId))
                {
                    continue;
                }

                DPDescriptionEntry DPE = new DPDescriptionEntry(GrDescs[GR_SysId],DPD);

                // Points are dropped when their device is inactive (if configured), when they have
                // no user-defined name while only channels are wanted, or when they have no
                // history in the database.
                if (ProgSetup.IgnoreInactiveDevices && !DPE.GR.Active)
                    continue;

                if (ProgSetup.OnlyChannels && DPE.DP.UserDefined_Name == string.Empty)
                    continue;

                if (DPD.HasHistoryInDB==0)
                    continue;

                CurveDPDescriptionEntry CDPE;
                // With ShowAllIntervals every interval is offered as an absolute value, from raw
                // data (IntervUndefined) up to one week. Otherwise only intervals that suit the point's
                // native interval are offered.
                if (ProgSetup.ShowAllIntervals)
                {
                    CDPE = new CurveDPDescriptionEntry(DPE, (uint)DBInterval.IntervUndefined, DpValueType.ABS, ProgSetup);
                    DPListe.Add(CDPE);
                    CDPE = new CurveDPDescriptionEntry(DPE, (uint)DBInterval.Interv5Minuten, DpValueType.ABS, ProgSetup);
                    DPListe.Add(CDPE);
                    CDPE = new CurveDPDescriptionEntry(DPE, (uint)DBInterval.Interv15Minuten, DpValueType.ABS, ProgSetup);
                    DPListe.Add(CDPE);
                    CDPE = new CurveDPDescriptionEntry(DPE, (uint)DBInterval.IntervStunde, DpValueType.ABS, ProgSetup);
                    DPListe.Add(CDPE);
                    CDPE = new CurveDPDescriptionEntry(DPE, (uint)DBInterval.IntervTag, DpValueType.ABS, ProgSetup);
                    DPListe.Add(CDPE);
                    CDPE = new CurveDPDescriptionEntry(DPE, (uint)DBInterval.IntervWoche, DpValueType.ABS, ProgSetup);
                    DPListe.Add(CDPE);

                    // Diff entries are never offered for STORAGE points or for DpType 3 points,
                    // which Create_YAxis draws on state and cos phi axes.
                    if (ProgSetup.ShowDiffDPs && DPE.DP.Processing_Prep != (int)DataPreparerToolsAndDef.DP_CharacterType.STORAGE && DPE.DP.DpType!=3)
                    {
                        CDPE = new CurveDPDescriptionEntry(DPE, (uint)DBInterval.Interv5Minuten, DpValueType.DIFF, ProgSetup);
                        DPListe.Add(CDPE);
                        CDPE = new CurveDPDescriptionEntry(DPE, (uint)DBInterval.Interv15Minuten, DpValueType.DIFF, ProgSetup);
                        DPListe.Add(CDPE);
                        CDPE = new CurveDPDescriptionEntry(DPE, (uint)DBInterval.IntervStunde, DpValueType.DIFF, ProgSetup);
                        DPListe.Add(CDPE);
                        CDPE = new CurveDPDescriptionEntry(DPE, (uint)DBInterval.IntervTag, DpValueType.DIFF, ProgSetup);
                        DPListe.Add(CDPE);
                        CDPE = new CurveDPDescriptionEntry(DPE, (uint)DBInterval.IntervWoche, DpValueType.DIFF, ProgSetup);
                        DPListe.Add(CDPE);
                    }
                }
                else
                {
                    // The native interval in seconds is read as a DBInterval, so the comparisons
                    // below order intervals by their length.
                    DBInterval DpInt;
                    try
                    {
                        DpInt = (DBInterval)DPD.Native_Interval_sec;
                    }
                    catch
                    {
                        DpInt = DBInterval.IntervUndefined;
                    }
                    // A native interval below five minutes offers raw data and five-minute values.
                    if ((int)DpInt < (int)DBInterval.Interv5Minuten)
                    {
                        CDPE = new CurveDPDescriptionEntry(DPE, (uint)DBInterval.IntervUndefined, DpValueType.ABS, ProgSetup);
                        DPListe.Add(CDPE);
                        CDPE = new CurveDPDescriptionEntry(DPE, (uint)DBInterval.Interv5Minuten, DpValueType.ABS, ProgSetup);
                        DPListe.Add(CDPE);

                        if (ProgSetup.ShowDiffDPs && DPE.DP.Processing_Prep != (int)DataPreparerToolsAndDef.DP_CharacterType.STORAGE && DPE.DP.DpType!=3)
                        {
                            CDPE = new CurveDPDescriptionEntry(DPE, (uint)DBInterval.IntervUndefined, DpValueType.DIFF, ProgSetup);
                            DPListe.Add(CDPE);
                            CDPE = new CurveDPDescriptionEntry(DPE, (uint)DBInterval.Interv5Minuten, DpValueType.DIFF, ProgSetup);
                            DPListe.Add(CDPE);
                        }
                    }
                    else if ((int)DpInt > (int)DBInterval.IntervTag)
                    {
                        CDPE = new CurveDPDescriptionEntry(DPE, (uint)DBInterval.IntervTag, DpValueType.ABS, ProgSetup);
                        DPListe.Add(CDPE);

                        if (ProgSetup.ShowDiffDPs && DPE.DP.Processing_Prep != (int)DataPreparerToolsAndDef.DP_CharacterType.STORAGE && DPE.DP.DpType!=3)
                        {
                            CDPE = new CurveDPDescriptionEntry(DPE, (uint)DBInterval.IntervTag, DpValueType.DIFF, ProgSetup);
                            DPListe.Add(CDPE);
                        }
                    }
                    else
                    {
                        CDPE = new CurveDPDescriptionEntry(DPE, DPD.Native_Interval_sec, DpValueType.ABS, ProgSetup);
                        DPListe.Add(CDPE);
                        if (ProgSetup.ShowDiffDPs && DPE.DP.Processing_Prep != (int)DataPreparerToolsAndDef.DP_CharacterType.STORAGE && DPE.DP.DpType!=3)
                        {
                            CDPE = new CurveDPDescriptionEntry(DPE, DPD.Native_Interval_sec, DpValueType.DIFF, ProgSetup);
                            DPListe.Add(CDPE);
                        }
                    }
                }
            }

            // The view sorts by the grouping property first and then by Name, Unit and Interval,
            // so the entries inside each group are ordered by name.
            ListCollectionView lcv = new ListCollectionView(DPListe);

            switch (ProgSetup.DP_Grouping)
            {
                case DP_Grouping.Field_Medium:
                    lcv.SortDescriptions.Add(new SortDescription("Field_Medium", ListSortDirection.Ascending));
                    lcv.GroupDescriptions.Add(new PropertyGroupDescription("Field_Medium"));
                    break;
                case DP_Grouping.Medium_Field:
                    lcv.SortDescriptions.Add(new SortDescription("Medium_Field", ListSortDirection.Ascending));
                    lcv.GroupDescriptions.Add(new PropertyGroupDescription("Medium_Field"));
                    break;
                case DP_Grouping.Medium:
                    lcv.SortDescriptions.Add(new SortDescription("Medium", ListSortDirection.Ascending));
                    lcv.GroupDescriptions.Add(new PropertyGroupDescription("Medium"));
                    break;
                case DP_Grouping.Field:
                    lcv.SortDescriptions.Add(new SortDescription("Field", ListSortDirection.Ascending));
                    lcv.GroupDescriptions.Add(new PropertyGroupDescription("Field"));
                    break;
                case DP_Grouping.Device:
                    lcv.SortDescriptions.Add(new SortDescription("Device", ListSortDirection.Ascending));
                    lcv.GroupDescriptions.Add(new PropertyGroupDescription("Device"));
                    break;
                case DP_Grouping.Unit:
                    lcv.SortDescriptions.Add(new SortDescription("Unit", ListSortDirection.Ascending));
                    lcv.GroupDescriptions.Add(new PropertyGroupDescription("Unit"));
                    break;
                case DP_Grouping.None:
                    break;
            }
            lcv.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            lcv.SortDescriptions.Add(new SortDescription("Unit", ListSortDirection.Ascending));
            lcv.SortDescriptions.Add(new SortDescription("Interval", ListSortDirection.Ascending));

            cbSelectDPs.ItemsSource = lcv;

            return null;
        }



        /// <summary>
        /// Startup sequence: resolve and load the selection setup, wire the diagram events, set the
        /// initial time range, load the data-preparer configuration, connect to the database, fill
        /// the list and restore the selection. A failure of the configuration load or the
        /// connection shows a message and queues a close, because the window is still being built
        /// in its constructor.
        /// </summary>
        void Setup()
        {
            AktSetupFilePath = ProgSetup.LastSetupFilePath;

            InitSetup();

            // The diagram raises this event when a curve needs points for a time range; the
            // handler fills the curve from the database.
            Diag.OnNewCurveDataRequired_DateTime += new NewCurveDataRequiredEventHandler_DateTime(Diag_OnNewCurveDataRequired_DateTime);
            Diag.Legende.OnCurveOver += new CurveOverLegendeCheckboxEventHandler(Legende_OnCurveOver);

            DiagCtrl.Diagram = Diag;

            DateTime n = DateTime.Now;

            // The initial X range ends now and starts StartTimeRange seconds earlier.
            Diag.XAxis.SetXRangeTime(n.AddSeconds(-(long)ProgSetup.StartTimeRange), n);

            DataPreparer_Config.DatapreparerConfig DPC;
            Exception ex = DataPreparer_Config.DatapreparerConfig.LoadConfig(out DPC);
            if (ex != null)
            {
                System.Windows.MessageBox.Show(ex.Message);
                Dispatcher.BeginInvoke(new Action(Close));
                return;
            }
            else
            {
                // The loaded configuration is only written to the trace output here.
                Trace.WriteLine(string.Format("Verwendete Einstellungen:\n{0}",DPC));
            }

            DA = new DataAccessDatabase();

            ex = DA.Connect_All();
            if (ex != null)
            {
                System.Windows.MessageBox.Show(ex.Message);
                Dispatcher.BeginInvoke(new Action(Close));
                return;
            }

            ex = FillcbSelectDps();
            if (ex != null)
            {
                return;
            }
            else
            {
                // The stored selection can only be matched once the list has its entries.
                SelectCbSelectedItemsFromAktSetup();
            }
        }

        /// <summary>
        /// Tooltip for a legend checkbox, taken from the entry that Show_DPs stored in the curve's
        /// Tag.
        /// </summary>
        void Legende_OnCurveOver(Curve C,System.Windows.Controls.CheckBox CB)
        {
            CurveDPDescriptionEntry CDPE = (CurveDPDescriptionEntry)C.Tag;
            CB.ToolTip = CDPE.ToolTip;
        }

        /// <summary>
        /// Selection is matched by SysId, interval and value type, so entries that are no longer
        /// offered are dropped silently. The selection handler is held off meanwhile, so AktSetup
        /// keeps every stored key.
        /// </summary>
        void SelectCbSelectedItemsFromAktSetup()
        {
            SelectingFromAktSetup = true;
            cbSelectDPs.SelectedItems.Clear();
            foreach (CurveDPDescriptionEntry C in cbSelectDPs.Items)
            {
                if(DataViewerSetup.DPisSelected(AktSetup, new DP_key(C.SysId,C.Interval,C.dpValueType,true)))
                    cbSelectDPs.SelectedItems.Add(C);
            }
            SelectingFromAktSetup = false;
        }
        /// <summary>
        /// Picks the setup file path and loads AktSetup from it. An empty path falls back to the
        /// default file. If its directory cannot be created, a file in the user's documents folder
        /// for this application is used instead. A file that is missing or fails to load gives an
        /// empty setup.
        /// </summary>
        void InitSetup()
        {
            if (AktSetupFilePath == string.Empty)
            {
                AktSetupFilePath = FTools.GetSystempfad() +  @"KONFIGPRGDATA\FrakonetDataViewer\DefaultSetup.xml";
            }

            if (!Directory.Exists(Path.GetDirectoryName(AktSetupFilePath)))
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(AktSetupFilePath));
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(string.Format("Das Verzeichnis {0} existiert nicht und kann auch nicht angelegt werden! Es wird ein Verzeichnis unter dem aktuellen Benutzer verwendet.\nFehler: {1}",AktSetupFilePath,ex.Message), "FEHLER!", MessageBoxButton.OK, MessageBoxImage.Error);
                    AktSetupFilePath = swtools.GetMyDocumentsDirForThisApplication() + @"\DefaultSetup.xml";
                    Directory.CreateDirectory(Path.GetDirectoryName(AktSetupFilePath));
                }
            }
            if (File.Exists(AktSetupFilePath))
            {
                Exception ex = DataViewerSetup.LoadConfig(out AktSetup, AktSetupFilePath);
                if (ex != null)
                    AktSetup = new DataViewerSetup();
            }
            else
            {
                AktSetup = new DataViewerSetup();
            }
        }

        /// <summary>
        /// Finds an axis whose unit matches, ignoring case and surrounding spaces, so "kW" and "
        /// KW" share one axis; null if none exists.
        /// </summary>
        YAxis GetYAxisWithThisUnit(string Unit)
        {
            foreach (YAxis YA in Diag.YAxisList)
            {
                if (YA.Unit.Trim().ToUpper() == Unit.Trim().ToUpper())
                    return YA;
            }
            return null;
        }

        /// <summary>
        /// Finds the curve whose Tag is this same entry object, compared by reference; curves
        /// without a Tag are skipped.
        /// </summary>
        Curve GetCurveForThisDP(CurveDPDescriptionEntry DPE)
        {
            foreach (Curve C in Diag.Curves)
            {
                if (C.Tag == null)
                    continue;
                CurveDPDescriptionEntry E = (CurveDPDescriptionEntry)C.Tag;
                if (E == DPE)
                    return C;
            }
            return null;
        }

        /// <summary>
        /// Builds one Y axis for each distinct unit among the selected entries, alternating between
        /// left and right. State axes are spaced 150 apart and all others 80. An axis that a second
        /// entry reuses is set to black, and Show_DPs reads black as "shared", giving each curve on
        /// it its own color.
        /// </summary>
        void Create_YAxis()
        {
            Diag.YAxisList.Clear();
            YAxisPos Pos = YAxisPos.Left;
            Diag.ResetCurveColors(1);
            YAxis ParentAxis = null;

            foreach (CurveDPDescriptionEntry DPE in cbSelectDPs.SelectedItems)
            {
                YAxisType YType = YAxisType.Curve;

                // STORAGE points go on a state axis; DpType 3 points get the unit "Cos(phi)" and a
                // cos phi axis.
                if (DPE.DPE.DP.Processing_Prep == (int)DataPreparerToolsAndDef.DP_CharacterType.STORAGE)
                    YType = YAxisType.State;
                else if (DPE.DPE.DP.DpType == 3)
                {
                    DPE.DPE.DP.Unit = "Cos(phi)";
                    YType = YAxisType.CosPhi;
                }

                YAxis YA = GetYAxisWithThisUnit(DPE.Unit);
                if (YA == null)
                {
                    // The axis is created with the range 0 to 100 and the next color in the
                    // diagram's sequence.
                    YA = Diag.AddYAxis(0, 100, Diag.GetNextCurveColor(), Pos, YType, DPE.Unit);
                    if (YA.AxisType == YAxisType.State)
                        YA.Distance = 150;
                    else
                        YA.Distance = 80;

                    if (YA.AxisPos == YAxisPos.Left)
                        Pos = YAxisPos.Right;
                    else
                        Pos = YAxisPos.Left;

                    // The first non-state axis becomes the active axis of the diagram; if all axes
                    // are state axes, it stays null.
                    if (YA.AxisType != YAxisType.State && ParentAxis == null)
                        ParentAxis = YA;
                }
                else
                    YA.Color = Colors.Black;

                Diag.AktYAxis = ParentAxis;

            }
        }


        YAxis GetYAxisWithThisColor(Color C)
        {
            foreach (YAxis YA in Diag.YAxisList)
            {
                if (C == YA.Color)
                    return YA;
            }
            return null;
        }

        /// <summary>
        /// Asks the diagram for up to 20 further colors and returns the first one that no axis
        /// uses; black is returned if none is free.
        /// </summary>
        Color GetNextCurveColor()
        {
            for (int i = 0; i < 20; i++)
            {
                Color C = Diag.GetNextCurveColor();
                if (GetYAxisWithThisColor(C) == null)
                    return C;
            }
            return Colors.Black;
        }

        /// <summary>
        /// Rebuilds the diagram from the current list selection: axes first, then one curve per
        /// selected entry with the axis color, or a fresh color on shared axes. Each curve's
        /// visibility comes from the key stored in AktSetup. Curves on the state axis are drawn as
        /// stairs and stacked by offset.
        /// </summary>
        void Show_DPs()
        {
            UpdateTitle();

            Diag.ClearCurves();

            Create_YAxis();
            // The color sequence is reset after the axes took their colors, so curve colors start
            // again from the beginning of the sequence.
            Diag.ResetCurveColors(1);
            YAxis StateAxis = null;

            StateCurves.Clear();
            double StateOffset = 0;
            foreach (CurveDPDescriptionEntry DPE in cbSelectDPs.SelectedItems)
            {
                YAxis YA = GetYAxisWithThisUnit(DPE.Unit);
                if (YA == null)
                {
                    System.Windows.MessageBox.Show(string.Format(FrakonetDataViewer.Properties.Resources.Für_den_Datenpunkt_0_mit_Einheit_1_wurde_keine_YAchse_gefunden_Der_DP_wird_ignoriert, DPE.Name, DPE.Unit));
                }
                else
                {
                    Color C;
                    if (YA.Color == Colors.Black)
                        C = GetNextCurveColor();
                    else
                        C = YA.Color;


                    Curve Cu = new Curve(Diag, YA, 2, C, ProgSetup.CurveStyle, DPE.ToString());
                    Cu.PointType = PointType.Off;
                    Cu.PointsVisible = true;
                    // The Tag links the curve back to its entry; the data callback, the legend
                    // tooltip and saving all read it.
                    Cu.Tag = DPE;

                    DP_key key = DataViewerSetup.Get_DP_Key(DPE, AktSetup);
                    if (key != null)
                    {
                        // Without a stored key the curve keeps the visibility it was created with.
                        Cu.Visible = key.IsInDiagramSelected;
                    }

                    DPE.Curve = Cu;

                    Diag.AddCurve(Cu);

                    if (YA.AxisType == YAxisType.State)
                    {
                        Cu.Style = CurveStyle.Stair;
                        StateAxis = YA;
                        StateCurves.Add(Cu);
                        // The offsets count up from 1, so the first state curve sits at 1 and the
                        // second at 2; these are the tick positions the label handler looks up.
                        Cu.StateCurveOffset = StateOffset += 1;
                        Cu.PointsVisible = false;
                    }

                }
            }

            if (StateAxis != null)
            {
                StateAxis.OnTickTextDraw+= new YTickTextDrawingEventhandler(yAState_OnTickTextDraw);
                // The upper bound works out to 25 for any number of state curves, so the axis
                // spans 0 to 25.
                StateAxis.SetYRange(0,StateCurves.Count + (25-StateCurves.Count));
            }
            DiagCtrl.Diagram = Diag;
            Diag.Refresh();
        }

        /// <summary>
        /// The window title shows the assembly version and the setup file name without its
        /// extension, and the diagram header shows that name as well.
        /// </summary>
        void UpdateTitle()
        {
            string Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            MainWin.Title = string.Format(FrakonetDataViewer.Properties.Resources.FRAKONETDataviewer_0_1,Version,Path.GetFileNameWithoutExtension(AktSetupFilePath));
            Diag.Header = Path.GetFileNameWithoutExtension(AktSetupFilePath);
            Diag.Refresh();

        }



        /// <summary>
        /// Looks up the state curve at a tick position; the small tolerance absorbs floating-point
        /// error in the tick value.
        /// </summary>
        Curve GetStateCurve(double Tickpos)
        {
            foreach (Curve C in StateCurves)
            {
                if (Math.Abs(C.StateCurveOffset - Tickpos) < 0.000001)
                {
                    return C;
                }
            }
            return null;
        }

        void yAState_OnTickTextDraw(YAxis YA, double TickPos, ref string[] TickText)
        {
            Curve C = GetStateCurve(TickPos);
            if (C != null)
            {
                // A curve name like "Pump 1 [kW]" splits into "Pump 1" and "kW]". The bracket is
                // put back on the second line (empty for a name without " ["), and the first line
                // is shortened to 25 characters.
                string[] Teile = C.Name.Split(new string[]{" ["},2,StringSplitOptions.RemoveEmptyEntries);
                TickText[0] = swtools.KürzeString(Teile[0],25);
                TickText[1] = Teile.Length > 1 ? "[" + Teile[1] : string.Empty;
            }
            else
            {
                TickText[0] = string.Empty;
                TickText[1] = string.Empty;
            }
        }


        /// <summary>
        /// Fills a curve for the requested time range from either interval data or raw history. The
        /// range is converted to UTC and widened by 14 days on each side, so a requested range from
        /// 1 June to 2 June reads from 18 May to 16 June. Timestamps are converted back to local
        /// time for the points.
        /// </summary>
        void Diag_OnNewCurveDataRequired_DateTime(ref Curve C, DateTime Tmin, DateTime Tmax)
        {
            Exception ex = null;

            DateTime Tmin2 = Tmin.ToUniversalTime().AddDays(-14);
            DateTime Tmax2 = Tmax.ToUniversalTime().AddDays(14);

            List<DP_Value> Values;

            CurveDPDescriptionEntry DPE = (CurveDPDescriptionEntry)C.Tag;
            // Counter and HEX curves start at zero only when that option is set and the entry
            // shows absolute values.
            C.BeginsAtZero = ProgSetup.CounterBeginsAtZero && DPE.dpValueType == DpValueType.ABS && (DPE.DPE.DP.Processing_Prep == (int)DataPreparerToolsAndDef.DP_CharacterType.COUNTER || DPE.DPE.DP.Processing_Prep == (int)DataPreparerToolsAndDef.DP_CharacterType.HEX);

            Stopwatch Stopper = Stopwatch.StartNew();

            if (DPE.Interval != (int)DBInterval.IntervUndefined)
            {
                // An error from the interval read is thrown to the diagram that raised the
                // request.
                ex = DA.Read_DpValues(DPE.SysId, (DataPreparerToolsAndDef.DBInterval)DPE.Interval, Tmin2, Tmax2, out Values);

                if (ex != null)
                    throw ex;

                Trace.WriteLine(string.Format("Abfragedauer Zeitbereich {0} bis {1} = {2}, {3,6} Datensätze aus PREP_DATA_300 lesen: {4}", Tmin2, Tmax2, new TimeSpan(Tmax2.Ticks - Tmin2.Ticks), Values.Count, Stopper.Elapsed));

                foreach (DataAccess_Base.DP_Value DPV in Values)
                {
                    double Val;
                    if (DPE.dpValueType == DpValueType.DIFF)
                    {
                        switch (ProgSetup.Diff_Calculation)
                        {
                            case Diff_Calculation.PerInterval:
                                Val = DPV.Value_Diff;
                                break;
                            case Diff_Calculation.PerHour:
                                // The per-hour diff divides by the interval length in seconds and
                                // multiplies by 3600, so the diff of a 900-second interval is
                                // scaled up fourfold.
                                Val = DPV.Value_Diff / DPE.Interval * 3600;
                                break;
                            default:
                                Val = DPV.Value_Diff;
                                break;
                        }
                    }
                    else
                    {
                        // Absolute values are shifted by the point's configured ValueOffset.
                        Val = DPV.Value + DPE.DPE.DP.ValueOffset;
                    }

                    // For DpType 3 points a value above 1 is reduced by 2, so 1.2 is plotted as
                    // -0.8.
                    if (DPE.DPE.DP.DpType == 3 && Val > 1)
                        Val -= 2;

                    // The point keeps the raw status and a flag derived from it by
                    // FTools.HDBEntry_Status_OK.
                    CurvePoint CP = new CurvePoint(DPV.TimeStamp.ToLocalTime(), Val, FTools.HDBEntry_Status_OK((byte)DPV.Status), DPV.Status);
                    C.AddPoint(CP);
                }
            }
            else
            {
                // Interval IntervUndefined means raw history. The whole device's raw data is loaded, and
                // only this point's entries are used.
                DataPrepare.DataPreparer DP = new DataPrepare.DataPreparer(DA, null);
                byte Bus;
                byte Dev;
                ushort Field;
                // Bus and device are taken from the SysId, because raw data is loaded for a whole
                // device.
                FTools.GetIDsFromSysID(DPE.SysId, out Bus, out Dev, out Field);

                Stopper = Stopwatch.StartNew();
                DataPreparerToolsAndDef.RawDataSource src;
                // If the raw load fails, the curve is left without points.
                ex = DP.LoadRawData(Bus, Dev, Tmin2, Tmax2, out src);

                if (ex != null)
                    return;

                if (DP.HDBData.Count > 0)
                {
                    if (DP.HDBData.ContainsKey(DPE.SysId))
                    {
                        Trace.WriteLine(string.Format("Abfragedauer Zeitbereich {0} bis {1} = {2}, {3,6} Datensätze aus HDB lesen ({4,3} Ids): {5}", Tmin2, Tmax2, new TimeSpan(Tmax2.Ticks - Tmin2.Ticks), DP.HDBData[DPE.SysId].Count, DP.HDBData.Count, Stopper.Elapsed));
                        List<HDB_Entry> Entrys = DP.HDBData[DPE.SysId];
                        foreach (HDB_Entry HDBE in Entrys)
                        {
                            // Raw entries are plotted as stored; the offset, diff and DpType 3
                            // handling above applies only to interval data.
                            CurvePoint CP = new CurvePoint(HDBE.TimeStamp.ToLocalTime(), HDBE.Value, FTools.HDBEntry_Status_OK(HDBE.Status), HDBE.Status);
                            C.AddPoint(CP);
                        }
                    }
                }
            }

        }



        #endregion  --- LOAD UND SETUP -----------





        # region bOK UND OK_Zurück -----------------

        private void cbOK_Zurück_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void cbOK_Zurück_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        # endregion bOK UND OK_Zurück -----------------

        /// <summary>
        /// Stores the program settings together with the setup file currently in use, so the next
        /// start opens that file.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            ProgSetup.LastSetupFilePath = AktSetupFilePath;
            DataViewer_ProgSetup.StoreConfig(ProgSetup);
        }

        /// <summary>
        /// With unsaved changes the user can save to the current file, discard, or cancel the
        /// close.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (SetupChanged)
            {
                MessageBoxResult MB = System.Windows.MessageBox.Show(string.Format(FrakonetDataViewer.Properties.Resources.Aktuelle_Konfiguration_unter_0_speichern,AktSetupFilePath),FrakonetDataViewer.Properties.Resources.Konfiguration_speichern, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                switch (MB)
                {
                    case MessageBoxResult.Cancel:
                        e.Cancel = true;
                        break;
                    case MessageBoxResult.No:
                        e.Cancel = false;
                        break;
                    case MessageBoxResult.Yes:
                        DataViewerSetup.StoreConfig(AktSetup, AktSetupFilePath);
                        e.Cancel = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Finds a key that matches SysId, interval and value type; the diagram visibility flag is
        /// not compared.
        /// </summary>
        DP_key GetDpKeyFromList(List<DP_key> DPKs,DP_key DPK)
        {
            foreach (DP_key key in DPKs)
            {
                if (key.SysId == DPK.SysId && key.Interval == DPK.Interval && key.DpValueType == DPK.DpValueType)
                    return key;
            }
            return null;
        }

        /// <summary>
        /// Replaces the stored keys with keys for the current list selection. Entries that were
        /// already selected keep their stored visibility, and new ones start visible. The diagram
        /// is then rebuilt and the setup marked as changed.
        /// </summary>
        private void cbSelectDPs_ItemSelectionChanged(object sender, Xceed.Wpf.Toolkit.Primitives.ItemSelectionChangedEventArgs e)
        {
            if (SelectingFromAktSetup)
                return;
            List<DP_key> Keys = new List<DP_key>();
            Keys.AddRange(AktSetup.SelectedDPs);
            AktSetup.SelectedDPs.Clear();
            foreach (CurveDPDescriptionEntry DPE in cbSelectDPs.SelectedItems)
            {
                DP_key key = new DP_key(DPE.SysId, DPE.Interval, DPE.dpValueType, true);
                DP_key exkey = GetDpKeyFromList(Keys, key);
                if(exkey!=null)
                    key.IsInDiagramSelected = exkey.IsInDiagramSelected;
                AktSetup.SelectedDPs.Add(key);
            }

            Show_DPs();
            SetupChanged = true;
        }

        /// <summary>
        /// Opening a file replaces AktSetup only if it loads; LoadAktSetup shows any error.
        /// </summary>
        private void bLoadDPAuswahl_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.InitialDirectory = Path.GetDirectoryName(AktSetupFilePath);
            ofd.Filter = FrakonetDataViewer.Properties.Resources.DataviewerKonfigurationsdateixml_xml;
            ofd.FileName = Path.GetFileName(AktSetupFilePath);
            ofd.RestoreDirectory = true;
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                AktSetupFilePath = ofd.FileName;
                LoadAktSetup();
            }
        }

        /// <summary>
        /// After a successful load the list selection is restored from the file and the diagram is
        /// rebuilt, and the setup counts as unchanged.
        /// </summary>
        private Exception LoadAktSetup()
        {
            Exception ex = DataViewerSetup.LoadConfig(out AktSetup, AktSetupFilePath);
            if (ex != null)
            {
                System.Windows.MessageBox.Show(string.Format(FrakonetDataViewer.Properties.Resources.Beim_Laden_der_Konfiguration_0_ist_folgender_Fehler_aufgetretenn, AktSetupFilePath, ex), FrakonetDataViewer.Properties.Resources.FEHLER, MessageBoxButton.OK, MessageBoxImage.Error);
                return ex;
            }
            else
            {
                SelectCbSelectedItemsFromAktSetup();
                Show_DPs();
                SetupChanged = false;
                return null;
            }
        }

        private void bSaveDPAuswahl_Click(object sender, RoutedEventArgs e)
        {
            SaveDPAuswahl();
        }

        /// <summary>
        /// Before writing, each curve's current visibility is copied into its stored key, so the
        /// file keeps which curves were hidden in the diagram. The chosen file becomes the current
        /// setup path.
        /// </summary>
        void SaveDPAuswahl()
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.InitialDirectory = Path.GetDirectoryName(AktSetupFilePath);
            sfd.Filter = FrakonetDataViewer.Properties.Resources.DataviewerKonfigurationsdateixml_xml;
            sfd.FileName = Path.GetFileName(AktSetupFilePath);
            sfd.RestoreDirectory = true;
            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                AktSetupFilePath = sfd.FileName;
                foreach (Curve C in Diag.Curves)
                {
                    CurveDPDescriptionEntry DPE = (CurveDPDescriptionEntry)C.Tag;
                    DP_key key = DataViewerSetup.Get_DP_Key(DPE, AktSetup);
                    if (key != null)
                    {
                        key.IsInDiagramSelected = C.Visible;
                    }
                }

                DataViewerSetup.StoreConfig(AktSetup, AktSetupFilePath);

                UpdateTitle();
                SetupChanged = false;
            }
        }

        /// <summary>
        /// Starts an empty selection in the default file. Cancel, or closing the save prompt,
        /// aborts; Yes opens the save dialog first. The empty setup then overwrites the default
        /// file, which also becomes the file used at the next start.
        /// </summary>
        private void bAuswahlNeu_Click(object sender, RoutedEventArgs e)
        {
            if(SetupChanged)
            {
                MessageBoxResult MR = System.Windows.MessageBox.Show(FrakonetDataViewer.Properties.Resources.Wollen_Sie_die_aktuelle_Konfiguration_vorher_speichern, FrakonetDataViewer.Properties.Resources.Neue_Konfiguration_erstellen, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
                switch (MR)
                {
                    case MessageBoxResult.Cancel:
                        return;
                    case MessageBoxResult.No:
                        break;
                    case MessageBoxResult.Yes:
                        SaveDPAuswahl();
                        break;
                    default:
                        return;
                }
            }

            cbSelectDPs.SelectedItems.Clear();
            AktSetup.Init();

            AktSetupFilePath = DefaultSetupPath;
            DataViewerSetup.StoreConfig(AktSetup, DefaultSetupPath);

            ProgSetup.LastSetupFilePath = AktSetupFilePath;

            Show_DPs();
            SetupChanged = false;
        }

        /// <summary>
        /// The dialog edits a copy of the settings. Only on OK are they copied back, the list
        /// rebuilt with the new filters and grouping, the selection restored and the diagram
        /// redrawn.
        /// </summary>
        private void bEinstellungen_Click(object sender, RoutedEventArgs e)
        {
            DataViewer_ProgSetupDialog dlg = new DataViewer_ProgSetupDialog(Diag, AktSetupFilePath);

            dlg.Setup.CopyFrom(ProgSetup);
            if (dlg.ShowDialog() == true)
            {
                ProgSetup.CopyFrom(dlg.Setup);
                FillcbSelectDps();
                SelectCbSelectedItemsFromAktSetup();
                Show_DPs();
            }
        }

        private void bExport_Click(object sender, RoutedEventArgs e)
        {
            Export Exporter = new Export(Diag);
            string Exportpfad = swtools.DataDir + @"\EXPORT";
            Directory.CreateDirectory(Exportpfad);
            // The file name carries the current local time down to the second, as in
            // Export_<yyyy-MM-dd_HH-mm-ss>.txt.
            string FName = swtools.ibksl(Exportpfad) + string.Format("Export_{0}.txt", DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
            Exception ex;
            if ((ex = Exporter.WriteTo(FName, false, false))!=null)
            {
                System.Windows.MessageBox.Show(string.Format(FrakonetDataViewer.Properties.Resources.Export_fehlgeschlagen,FName,swtools.GetCompleteExceptionMessage(ex)), FrakonetDataViewer.Properties.Resources.FEHLER, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                try
                {
                    // A successful export is opened in Notepad; a failure to start it is shown as
                    // an error.
                    Process.Start("Notepad.exe", FName);
                }
                catch (Exception exc)
                {
                    System.Windows.MessageBox.Show(swtools.GetCompleteExceptionMessage(exc), FrakonetDataViewer.Properties.Resources.FEHLER, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }







    }
}
