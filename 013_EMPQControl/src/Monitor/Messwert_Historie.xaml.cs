/*
 * Shows the stored history of one measurement storage of a device as a time diagram. ShowControl
 * swaps the control into its parent panel and starts an FTP read of the storage metadata.
 * MWSInfo_Timer polls that read every 200 ms and falls back to a direct server read when the job
 * fails or the connection drops. With the metadata, PrepareDiagramm collects the storage's data
 * recordings, builds Y axes shared by unit and value type and one curve per recording, and sets
 * the X range to today. Each X range change starts a data job over that range, which MWS_Timer
 * polls until GetCurves adds the returned points to the curves.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using Diagramm;

using DiagrammController;

using EreignisAnzeige;

using GARNENO_Interfaces;

using GARNENO_Passwort;

using DrameNo;

using TalriTra;

using MelsaLix;

using nsGeraeteInfoControl;

using GM_Tools;

using GR_MWS_Info;

using MesswertAnzeige;

using SWCOM;

using SWTOOLS;

namespace EMPQ_Control.Monitor {
    /// <summary>
    /// Interaction logic for Messwert_Historie.xaml
    /// </summary>
    public partial class Messwert_Historie : UserControl, IMonitorControl_WithConfig {
        private const int StateOffset = 25;
        #region ############################# Membervariablen ###################################################
        protected TraceSwitch TS = new( "DS", "Debugschalter DS" );
        /// <summary>
        /// Polls the running data job every 200 ms. It is enabled only between
        /// XAxis_OnTimeRangeChanged and the tick that sees the job end, which is how
        /// Diag_OnAutoUpdateStarted and cbOK_Zurück_Executed tell that a load is running.
        /// </summary>
        private DispatcherTimer MWS_Timer;
        /// <summary>
        /// No interval is set here; the timer is handed to each FWTools.ShowStatusText call, and
        /// its tick clears the status text once.
        /// </summary>
        private DispatcherTimer StatusTimer;
        /// <summary>
        /// Polls the metadata job started in ShowControl every 200 ms until it finishes, fails or
        /// the connection drops.
        /// </summary>
        private DispatcherTimer MWSInfo_Timer;
        /// <summary>
        /// Handle of the metadata job from FTP_StartReadMWSInfo, passed to each progress and result
        /// call for that job.
        /// </summary>
        private int MWSInfo_Handle;
        private ushort MWS_ID;

        private SortedList<ushort, Curve> Curves = new();
        /// <summary>
        /// Storage metadata; it must be set by MWSInfo_Timer_Tick before PrepareDiagramm runs,
        /// because the recording lookup dereferences it.
        /// </summary>
        private GR_MWS_Info.MWS_Info MWS_MetaInfo;
        /// <summary>
        /// Data recordings of the displayed storage in the storage's order. Once
        /// Create_All_YAxis_And_Curves has run, each recording's Tag holds its Curve and the
        /// curve's Tag points back.
        /// </summary>
        private List<GR_DATARECORDING> DRs = new();
        /// <summary>
        /// Measurement sources supplied by the caller, used to look up each recording's type, name
        /// and unit. Create_All_YAxis_And_Curves writes the chosen unit back into the matching
        /// entry.
        /// </summary>
        private List<MPSOURCE> MPSources;
        private AuftragsStatus MWS_Status = AuftragsStatus.Nichts;
        /// <summary>
        /// Handle of the current data job; it is -1 until XAxis_OnTimeRangeChanged starts the first
        /// job and is overwritten by each new request.
        /// </summary>
        private int MWS_Handle = -1;
        private bool MWS_Abbruch;
        /// <summary>
        /// Set by the auto-update command so that the next completed load switches the diagram to
        /// AutoDate instead of a plain redraw; it is reset once used.
        /// </summary>
        private bool enableAutoDateRequested;
        /// <summary>
        /// Settings passed to ShowControl and used for source names and units; the field is null
        /// before ShowControl runs.
        /// </summary>
        private EMPQ_SETTINGS Config;
        /// <summary>
        /// UTC bounds of the last requested range, kept so the poll tick can hand the running job's
        /// range to GetCurves.
        /// </summary>
        private DateTime NewTminUTC;
        private DateTime NewTmaxUTC;
        #endregion ############################# Membervariablen ###################################################

        #region ############################# Kommandos ###################################################
        /// <summary>
        /// Static routed commands; each has an Executed and a CanExecute handler in the Commands
        /// region, and every CanExecute handler always allows execution.
        /// </summary>
        public static RoutedCommand OK_Zurück = new();
        public static RoutedCommand Export = new();
        public static RoutedCommand Aktualisieren = new();
        public static RoutedCommand AutoUpdate = new();
        #endregion ############################# Kommandos ###################################################

        /// <summary>
        /// The event to be handled, when this control is closed.
        /// </summary>
        public event UserControlClosedEventHandler UserControlClosed;

        #region ############################# Konstruktoren ###################################################

        public Messwert_Historie () {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the device, connection, storage ID and source list, creates the three timers and
        /// hooks the diagram events. Nothing is read here; loading begins in ShowControl.
        /// </summary>
        public Messwert_Historie ( Gerät_PNET GR, SWCOM_Base SWC, ushort MWS_ID, List<MPSOURCE> MPSources ) : this() {
            this.GR = GR;
            this.SWC = SWC;
            this.MPSources = MPSources;
            this.MWS_ID = MWS_ID;

            MWS_Timer = new DispatcherTimer();

            MWS_Timer.Interval = new TimeSpan( 0, 0, 0, 0, 200 );
            MWS_Timer.Tick += MWS_Timer_Tick;

            MWSInfo_Timer = new DispatcherTimer();
            MWSInfo_Timer.Interval = new TimeSpan( 0, 0, 0, 0, 200 );
            MWSInfo_Timer.Tick += MWSInfo_Timer_Tick;

            StatusTimer = new DispatcherTimer();
            StatusTimer.Tick += StatusTimer_Tick;

            Diag.OnRedraw += Diag_OnRedraw;
            Diag.OnCursorLineMoved += Diag_OnCursorLineMoved;
            Diag.OnCursorLineRemoved += Diag_OnCursorLineRemoved;
            Diag.OnShowCursorValue += Diag_OnShowCursorValue;
            Diag.XAxis.OnTimeRangeChanged += XAxis_OnTimeRangeChanged;
            Diag.OnAutoUpdateStarted += Diag_OnAutoUpdateStarted;
            Diag.HeaderTextSize = 10.0;

            // Copies the control's own current Visibility value to the refresh and auto-update
            // buttons.
            bAktualisieren.Visibility = Visibility;
            bAutoUpdate.Visibility = Visibility;

            // A date-time X axis matches the local time stamps that GetCurves gives its points and
            // the DateTime bounds the range handler receives.
            Diag.XAxis.AxisType = XAxisType.DateTime;
        }

        /// <summary>
        /// Tells the diagram whether a data job is still being polled.
        /// </summary>
        private bool Diag_OnAutoUpdateStarted () {
            return MWS_Timer.IsEnabled;
        }

        /// <summary>
        /// Handles three outcomes. A finished job has its result read and builds the diagram. A
        /// failed job or lost connection stops polling and reads the metadata from the server
        /// directly. Otherwise the job is still running and the reading text stays shown.
        /// </summary>
        private void MWSInfo_Timer_Tick ( object sender, EventArgs e ) {
            float Progress;
            // A lost connection is passed as the last argument of the progress query and also
            // sends this tick to the server fallback below.
            bool isConnected = SWC.IsConnected( GR.BK.ID );

            AuftragsStatus status = SWC.FTP_GetProgress( MWSInfo_Handle, out Progress, !isConnected );

            if ( status == AuftragsStatus.Finished ) {
                MWSInfo_Timer.Stop();

                status = SWC.FTP_GetMWSInfo( MWSInfo_Handle, out MWS_MetaInfo );

                // Both a finished status and a non-null result are required, since PrepareDiagramm
                // dereferences the metadata.
                if ( status == AuftragsStatus.Finished && MWS_MetaInfo != null ) {
                    PrepareDiagramm();
                } else {
                    FWTools.ShowStatusText( Statusbar, StatusText, StatusTimer, string.Format( Messwert_Historie_Res.ErrTxtFehlerBeimLesenDerMWSInfo, status ), 3000, AnzeigeMode.ERROR );
                }
            } else if ( status < 0 || !isConnected ) {
                MWSInfo_Timer.Stop();
                // Fallback read by GR.BK.ID and GR.ID instead of the handle; only a negative
                // status counts as an error here.
                status = SWC.FTP_GetMWSInfoFromServer( GR.BK.ID, GR.ID, out MWS_MetaInfo );

                if ( status < 0 ) {
                    FWTools.ShowStatusText( Statusbar, StatusText, StatusTimer, string.Format( Messwert_Historie_Res.ErrTxtFehlerBeimLesenDerMWSInfo, status ), 3000, AnzeigeMode.ERROR );
                } else {
                    FWTools.ShowStatusText( Statusbar, StatusText, StatusTimer, Messwert_Historie_Res.TxtMWSInfoErfolgreichGelesen, 3000, AnzeigeMode.INFO );
                    PrepareDiagramm();
                }
            } else {
                FWTools.ShowStatusText( Statusbar, StatusText, StatusTimer, Messwert_Historie_Res.MWSReadInfo, 3000, AnzeigeMode.INFO );
            }
        }

        /// <summary>
        /// Order matters: curves are built from the recordings collected first, and the X range is
        /// set last, once curves exist to receive data.
        /// </summary>
        private void PrepareDiagramm () {
            FWTools.ShowStatusText( Statusbar, StatusText, StatusTimer, Messwert_Historie_Res.TxtMWSInfoErfolgreichGelesen, 3000, AnzeigeMode.INFO );
            Get_DataRecordingsForDiagram();
            Create_All_YAxis_And_Curves();

            DiagCtrl.Diagram = Diag;

            // Sets the range from today's local midnight to the next one. Range changes reported
            // by the axis are what XAxis_OnTimeRangeChanged turns into data requests.
            Diag.XAxis.SetXRangeTime( DateTime.Today, DateTime.Today.AddDays( 1 ) );
        }

        private void Get_DataRecordingsForDiagram () {
            // If the storage is not in the metadata, DRs stays empty and the diagram gets no
            // header, axes or curves from here.
            GR_MWS MWS = GR_MWS.Find( MWS_ID, MWS_MetaInfo.GR_MWSSettings );

            if ( MWS != null ) {
                // A description that is blank after trimming leaves only the name as header;
                // otherwise the header resource combines name and description.
                if ( MWS.Description.Trim() == string.Empty ) {
                    Diag.Header = MWS.Name;
                } else {
                    Diag.Header = string.Format( Messwert_Historie_Res.HeaderWithDescription, MWS.Name, MWS.Description );
                }

                // DRs is only appended to here, never cleared.
                foreach ( ushort DR_ID in MWS.DataRecordings ) {
                    GR_DATARECORDING DR = GR_DATARECORDING.Find( DR_ID, MWS_MetaInfo.GR_DataRecordingSettings );
                    DRs.Add( DR );
                }
            }
        }

        /// <summary>
        /// Counts recordings whose source is Bool; recordings without a matching source are not
        /// counted. The count sizes the state axis: with 3 Bool recordings, the axis spans 0 to 4,
        /// so levels 1, 2 and 3 lie inside it.
        /// </summary>
        private int GetAnzahlBoolMPs () {
            int Result = 0;

            foreach ( GR_DATARECORDING DR in DRs ) {
                MPSOURCE MP = MPSOURCE.Find( DR.Source_ID, MPSources );
                if ( MP != null ) {
                    if ( MP.Type == SWCOM.ValueType.Bool ) {
                        Result++;
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// For each recording with a known source, the loop picks a label and unit, reuses a Y axis
        /// with the same unit and matching type or adds one, and creates a curve linked both ways
        /// to the recording. Recordings without a source get no curve from here.
        /// </summary>
        private void Create_All_YAxis_And_Curves () {
            Curve Curve;
            // Starts at Left but is toggled before each new axis is added, so new axes alternate
            // Right, Left, Right and so on.
            YAxisPos YAxisPos = YAxisPos.Left;
            Diag.YAxisList.Clear();
            CurveStyle CurveStyle;
            // Numbers the stair curves 1, 2, 3 and so on, so that each Bool curve is drawn on its
            // own level of the shared state axis.
            int StateCounter = 0;

            foreach ( GR_DATARECORDING DR in DRs ) {
                MPSOURCE MP = MPSOURCE.Find( DR.Source_ID, MPSources );

                if ( MP != null ) {
                    string MPName, Unit;
                    EMPQ_Tools.GetNameUndEinheit( MP, Config, out MPName, out Unit );

                    // Enum and Bool sources replace the configured unit. As a result, all Bool
                    // sources share one unit and thus one state axis, and all Enum sources share
                    // one cos-phi axis.
                    if ( MP.Type == SWCOM.ValueType.Enum ) {
                        Unit = "ind/cap";
                    } else if ( MP.Type == SWCOM.ValueType.Bool ) {
                        Unit = Messwert_Historie_Res.OnOff;
                    }

                    // Written back before the axis lookup, which compares against MP.Einheit.
                    MP.Einheit = Unit;

                    // Matches the unit case-insensitively after trimming and checks the type
                    // through TypeIsEqual; returns null when no axis fits.
                    YAxis YA = GetYAxisWithThisUnitAndAxisType( MP );
                    YAxisType AxisType;

                    switch ( MP.Type ) {
                        case SWCOM.ValueType.Bool:
                            AxisType = YAxisType.State;
                            CurveStyle = CurveStyle.Stair;
                            break;

                        case SWCOM.ValueType.Float:
                            AxisType = YAxisType.Curve;
                            CurveStyle = CurveStyle.PointToPoint;
                            break;

                        case SWCOM.ValueType.Enum:
                            AxisType = YAxisType.CosPhi;
                            CurveStyle = CurveStyle.PointToPoint;
                            break;

                        // Other value types are drawn like Float, but TypeIsEqual never matches
                        // them, so each such source gets a new axis of its own.
                        default:
                            AxisType = YAxisType.Curve;
                            CurveStyle = CurveStyle.PointToPoint;
                            break;
                    }

                    if ( YA == null ) {
                        if ( YAxisPos == YAxisPos.Left ) {
                            YAxisPos = YAxisPos.Right;
                        } else {
                            YAxisPos = YAxisPos.Left;
                        }

                        // The state axis range depends on the count of all Bool recordings, taken
                        // once when that axis is made.
                        if ( AxisType == YAxisType.State ) {
                            int AnzahlBoolMPs = GetAnzahlBoolMPs();
                            
                            YA = Diag.AddYAxis( 0, AnzahlBoolMPs + 1, Colors.Black, YAxisPos, AxisType, Unit );
                            // Only state axes get the tick-text hook that puts curve names at the
                            // stair levels.
                            YA.OnTickTextDraw += YA_OnTickTextDraw;
                        } else {
                            // Non-state axes start with a fixed range of 0 to 100.
                            YA = Diag.AddYAxis( 0, 100, Colors.Black, YAxisPos, AxisType, Unit );
                        }
                    }

                    // The curve name is the source name followed by the recording's record type
                    // string.
                    Curve = new Curve( Diag, YA, 1, Diag.GetNextCurveColor(), CurveStyle, MPName + DR.sRecordType );

                    if ( Curve.Style == CurveStyle.Stair ) {
                        StateCounter++;
                        Curve.StateCurveOffset = StateCounter;
                    }

                    // Two-way link: GetCurves goes from a recording to its curve, and the
                    // tick-text hook reads the curves through DR.Tag.
                    DR.Tag = Curve;
                    Curve.Tag = DR;
                    Diag.AddCurve( Curve );

                    // Makes the first axis in the list the active one; this runs inside the loop,
                    // so it is reapplied after every curve.
                    Diag.AktYAxis = Diag.YAxisList.First();
                }
            }

            // An axis that carries exactly one curve takes that curve's color; axes with several
            // curves keep the black they were created with.
            foreach ( YAxis YAxis in Diag.YAxisList ) {
                List<Curve> Curves = Diag.GetCurvesOfYAxis( YAxis );

                if ( Curves.Count == 1 ) {
                    YAxis.Color = Curves.First().Color;
                }
            }
        }

        /// <summary>
        /// Splits a label into two lines with at most 20 characters in the first. For example, a
        /// 30-character name gives its first 20 characters, and the remaining 10 are handed to
        /// KürzeString with limit 20. Text of 20 characters or fewer goes unchanged into the first
        /// line, and the second line is empty.
        /// </summary>
        private string[] FormatYAchsenBeschriftung ( string Text ) {
            int Length = 20;

            string[] Result = new string[2];

            if ( Text.Length > Length ) {
                Result[ 0 ] = Text.Substring( 0, Length );

                string Rest = Text.Substring( Length );
                Result[ 1 ] = SWTOOLS.swtools.KürzeString( Rest, Length );
            } else {
                Result[ 0 ] = Text;
                Result[ 1 ] = string.Empty;
            }
            return Result;
        }

        /// <summary>
        /// Longest tick label seen so far on a state axis; it is never reset, so the axis distance
        /// can only grow.
        /// </summary>
        private double MaxNameLength = 0;

        /// <summary>
        /// Runs for each tick of a state axis. A tick whose position equals a stair curve's
        /// StateCurveOffset gets that curve's name on two lines, while other labels of up to two
        /// characters are blanked. The code reads TickText[1], so it relies on the array having at
        /// least two entries.
        /// </summary>
        private void YA_OnTickTextDraw ( YAxis YA, double TickPos, ref string[] TickText ) {
            if ( YA.AxisType == YAxisType.State ) {
                foreach ( GR_DATARECORDING DR in DRs ) {
                    Curve Curve = (Curve)DR.Tag;
                    if ( Curve == null ) {
                        continue;
                    }

                    if ( Curve.YAxis.AxisType == YAxisType.State && TickPos == Curve.StateCurveOffset ) {
                        TickText = FormatYAchsenBeschriftung( Curve.Name );
                    } else {
                        if ( TickText[ 0 ].Length <= 2 ) {
                            TickText[ 0 ] = string.Empty;
                        }
                    }

                    if ( TickText[ 0 ].Length > MaxNameLength ) {
                        MaxNameLength = TickText[ 0 ].Length;
                    }
                    if ( TickText[ 1 ].Length > MaxNameLength ) {
                        MaxNameLength = TickText[ 1 ].Length;
                    }
                }

                // The axis distance is 5.5 per character of the longest label; for example, 20
                // characters give 110.
                YA.Distance = MaxNameLength * 5.5;
            }
        }

        private void Diag_OnShowCursorValue ( CurvePoint CP, ref string sWertName, ref string sZeit, ref string sWert ) {
        }

        private void Diag_OnCursorLineRemoved ( object Sender ) {
        }

        private void Diag_OnCursorLineMoved ( object Sender, double UX, List<CurvePoint> CPs ) {
        }

        private void Diag_OnRedraw ( System.Windows.Media.DrawingContext DC ) {
        }

        /// <summary>
        /// Every new X range starts a data job for all recordings of the storage over that range
        /// and starts polling.
        /// </summary>
        private void XAxis_OnTimeRangeChanged ( object Sender, DateTime Tmin, DateTime Tmax ) {
            // The UTC bounds are kept in fields so that the poll tick can pass the same range to
            // GetCurves.
            NewTminUTC = Tmin.ToUniversalTime();
            NewTmaxUTC = Tmax.ToUniversalTime();

            pbProgress.Visibility = Visibility.Visible;
            pbProgress.Value = 0;

            List<ushort> DR_IDs = new List<ushort>();
            foreach ( GR_DATARECORDING DR in DRs ) {
                DR_IDs.Add( DR.ID );
            }

            // Requests the data of all listed recordings for the range; the returned handle is
            // what MWS_Timer_Tick polls.
            MWS_Status = SWC.FTP_MWS_StartGetData( GR.BK.ID, GR.ID, MWS_ID, NewTminUTC, NewTmaxUTC, DR_IDs, out MWS_Handle );
            FWTools.ShowStatusText( Statusbar, StatusText, StatusTimer, Messwert_Historie_Res.MWSWaitForData, 30000, AnzeigeMode.INFO );
            MWS_Timer.Start();
        }

        /// <summary>
        /// Pairs each value type with the axis type Create_All_YAxis_And_Curves gives it: Bool with
        /// State, Float with Curve and Enum with CosPhi. Any other pair is false.
        /// </summary>
        private bool TypeIsEqual ( SWCOM.ValueType VT, YAxisType YT ) {
            if ( ( VT == SWCOM.ValueType.Bool && YT == YAxisType.State ) ||
                ( VT == SWCOM.ValueType.Float && YT == YAxisType.Curve ) ||
                ( VT == SWCOM.ValueType.Enum && YT == YAxisType.CosPhi ) ) {
                return true;
            } else {
                return false;
            }
        }

        private YAxis GetYAxisWithThisUnitAndAxisType ( MPSOURCE MP ) {
            string MPUNIT = MP.Einheit.Trim().ToUpper();

            foreach ( YAxis YA in Diag.YAxisList ) {
                if ( YA.Unit.Trim().ToUpper() == MPUNIT && TypeIsEqual( MP.Type, YA.AxisType ) ) {
                    return YA;
                }
            }

            return null;
        }

        /// <summary>
        /// One-shot: the timer stops itself and clears the status bar.
        /// </summary>
        private void StatusTimer_Tick ( object sender, EventArgs e ) {
            StatusTimer.Stop();
            FWTools.ClearStatusText( Statusbar, StatusText );
        }

        /// <summary>
        /// Compares the job status by order. Values at or above Finished end the job successfully,
        /// negative values are errors, and Busy means it is still running. MWS_Abbruch is passed as
        /// the last argument of the progress query.
        /// </summary>
        private void MWS_Timer_Tick ( object sender, EventArgs e ) {
            float Progress;
            object Result;

            DateTime MWSTimeStamp = DateTime.MinValue;

            MWS_Status = SWC.FTP_GetProgress( MWS_Handle, out Progress, out Result, MWS_Abbruch );

            // The job may report a time stamp as an extra result, which is converted to local
            // time; DateTime.MinValue means none was given.
            if ( Result is DateTime ) {
                MWSTimeStamp = ( (DateTime)Result ).ToLocalTime();
            }

            if ( MWS_Status >= AuftragsStatus.Finished ) {
                FWTools.ShowStatusText( Statusbar, StatusText, StatusTimer, Messwert_Historie_Res.MWSReadDataOK, 3000, AnzeigeMode.INFO );
            } else if ( MWS_Status < 0 ) {
                FWTools.ShowStatusText( Statusbar, StatusText, StatusTimer, string.Format( Messwert_Historie_Res.MWSReadDataError, MWS_Status ), 3000, AnzeigeMode.ERROR );
            }

            if ( MWS_Status == AuftragsStatus.Busy ) {
                // Below a progress of 0.1 the job counts as waiting. A known time stamp in the
                // past is shown with the waiting text, and one not yet reached clears the status
                // bar.
                if ( Progress < 0.1 ) {
                    if ( MWSTimeStamp == DateTime.MinValue ) {
                        FWTools.ShowStatusText( Statusbar, StatusText, StatusTimer, Messwert_Historie_Res.MWSWaitForData, 10000, AnzeigeMode.INFO );
                    } else {
                        if ( MWSTimeStamp < DateTime.Now ) {
                            FWTools.ShowStatusText( Statusbar, StatusText, StatusTimer, string.Format( Messwert_Historie_Res.MWSWaitForDataMitDatum, MWSTimeStamp ), 3000, AnzeigeMode.INFO );
                        } else {
                            FWTools.ClearStatusText( Statusbar, StatusText );
                        }
                    }
                } else {
                    if ( MWSTimeStamp == DateTime.MinValue ) {
                        FWTools.ShowStatusText( Statusbar, StatusText, StatusTimer, Messwert_Historie_Res.MWSReadData, 3000, AnzeigeMode.INFO );
                    } else {
                        FWTools.ShowStatusText( Statusbar, StatusText, StatusTimer, string.Format( Messwert_Historie_Res.MWSReadDataMitDatum, MWSTimeStamp ), 3000, AnzeigeMode.INFO );
                    }
                }

                pbProgress.Value = Progress;
            } else if ( MWS_Status >= AuftragsStatus.Finished || MWS_Status < 0 ) {
                // Polling stops first. GetCurves is also called on a failed job, and the status it
                // returns replaces MWS_Status.
                MWS_Timer.Stop();

                MWS_Status = GetCurves( NewTminUTC, NewTmaxUTC );
                if ( MWS_Status < 0 ) {
                    FWTools.ShowStatusText( Statusbar, StatusText, StatusTimer, string.Format( Messwert_Historie_Res.MWSReadDataError, MWS_Status ), 3000, AnzeigeMode.ERROR );
                }

                // An auto-update request turns on AutoDate once the 24-hour load has arrived;
                // otherwise the diagram is redrawn with the new points.
                if ( enableAutoDateRequested ) {
                    Diag.AutoDate = true;
                    enableAutoDateRequested = false;
                } else {
                    Diag.Redraw();
                }

                pbProgress.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Fetches the finished job's result as a sorted dictionary and adds each entry as a point
        /// to its recording's curve, in the dictionary's key order. A fetch status other than
        /// Finished is returned unchanged, and an exception from the cast or from adding points
        /// becomes UnexpectedData.
        /// </summary>
        private AuftragsStatus GetCurves ( DateTime TminUTC, DateTime TmaxUTC ) {
            object Result;
            MWS_Status = SWC.FTP_GetData( MWS_Handle, typeof( SortedDictionary<MWSKey, MWSEntry> ), out Result );
            if ( MWS_Status != AuftragsStatus.Finished ) {
                return MWS_Status;
            }

            try {
                SortedDictionary<MWSKey, MWSEntry> Data = (SortedDictionary<MWSKey, MWSEntry>)Result;
                foreach ( MWSEntry Entry in Data.Values ) {
                    // Converted to local time for the date-time X axis, the reverse of the UTC
                    // conversion of the requested range.
                    DateTime TimeStamp = Entry.Key.TimeStamp.ToLocalTime();
                    bool BP_OK;

                    // Point validity follows the entry status: OK, not-yet and deleted entries
                    // count as valid points, while no-data and unknown status bytes count as
                    // invalid.
                    switch ( Entry.Status ) {
                        case (byte)GR_MWS.GR_MWS_STATUS.WERT_OK:
                            BP_OK = true;
                            break;
                        case (byte)GR_MWS.GR_MWS_STATUS.NO_DATA_YET:
                            BP_OK = true;
                            break;
                        case (byte)GR_MWS.GR_MWS_STATUS.NO_DATA:
                            BP_OK = false;
                            break;
                        case (byte)GR_MWS.GR_MWS_STATUS.DELETED:
                            BP_OK = true;
                            break;
                        default:
                            BP_OK = false;
                            break;
                    }

                    // Entries whose recording ID is not in DRs, or whose recording has no curve,
                    // are skipped.
                    GR_DATARECORDING DR = GR_DATARECORDING.Find( Entry.Key.ID, DRs );
                    if ( DR != null && DR.Tag != null ) {
                        ( DR.Tag as Curve ).AddPoint( new CurvePoint( TimeStamp, Entry.Value, BP_OK, Entry ) );
                    }
                }
                return AuftragsStatus.Finished;
            } catch ( Exception ) {
                return AuftragsStatus.UnexpectedData;
            }
        }
        #endregion ############################# Konstruktoren ###################################################

        #region ############################# IMonitorControl ###################################################
        /// <summary>
        /// This property defines the parent container that is holding this user control. 
        /// This value may not be null.
        /// </summary>
        public Panel ParentContainer { get; set; }

        /// <summary>
        /// This property tells the control where to make its container visible, once this user control is hidden.
        /// </summary>
        public Panel ContainerToGoBack { get; set; }

        /// <summary>
        /// This property must not be null any time
        /// </summary>
        public Gerät GR { get; set; }

        /// <summary>
        /// SWCOM is needed to make an FTP-connection to read data
        /// </summary>
        public SWCOM_Base SWC { get; set; }

        /// <summary>
        /// This function is used to set the given user control to the parent container.
        /// Therefore the current content of the ParentContainer is hidden.
        /// </summary>
        /// <param name="ParentContainer">the parent control to be manipulated</param>
        public UserControl ShowControl ( Panel ParentContainer, DRAMENO_BASE Config_Base ) {
            // Config_Base must be an EMPQ_SETTINGS, otherwise the cast throws.
            this.ParentContainer = ParentContainer;
            this.Config = (EMPQ_SETTINGS)Config_Base;

            // The parent's first child is remembered and must be a Panel. All children are then
            // replaced by this control, and HideControl puts back only that first child.
            ContainerToGoBack = (Panel)ParentContainer.Children[ 0 ];
            ParentContainer.Children.Clear();
            ParentContainer.Children.Add( this );

            VerticalAlignment = VerticalAlignment.Stretch;
            HorizontalAlignment = HorizontalAlignment.Stretch;

            // Starts the metadata read; the returned handle is what MWSInfo_Timer_Tick polls.
            SWC.FTP_StartReadMWSInfo( GR.BK.ID, GR.ID, out MWSInfo_Handle );
            MWSInfo_Timer.Start();

            FWTools.ShowStatusText( Statusbar, StatusText, StatusTimer, Messwert_Historie_Res.MWSReadInfo, 3000, AnzeigeMode.INFO );

            return this;
        }

        /// <summary>
        /// This function is used to hide the current user control and show the precessor control instead.
        /// </summary>
        public void HideControl () {
            // Without a parent the panel swap is skipped, but UserControlClosed is still raised.
            if ( ParentContainer != null ) {
                ParentContainer.Children.Clear();
                ParentContainer.Children.Add( ContainerToGoBack );
            }

            UserControlClosed?.Invoke( this );
        }

        #endregion ############################# IMonitorControl ###################################################

        #region ############################# Commands ###################################################
        /// <summary>
        /// Before leaving, stops a running data poll and passes true to the progress query in the
        /// argument slot that the poll tick fills with MWS_Abbruch.
        /// </summary>
        private void cbOK_Zurück_Executed ( object sender, ExecutedRoutedEventArgs e ) {
            if ( MWS_Timer.IsEnabled ) {
                MWS_Timer.Stop();

                float Progress;
                SWC.FTP_GetProgress( MWS_Handle, out Progress, true );
            }

            HideControl();
        }

        private void cbOK_Zurück_CanExecute ( object sender, CanExecuteRoutedEventArgs e ) {
            e.CanExecute = true;
        }

        private void cbExport_Executed ( object sender, ExecutedRoutedEventArgs e ) {
            // Export folder below the data directory; Directory.CreateDirectory does nothing if
            // the folder already exists.
            string Tools = swtools.DataDir + "EMPQ-SW\\EXPORT";

            Directory.CreateDirectory( Tools );

            // The file name holds the device ID, the diagram header made file-safe with '_', and
            // both axis bounds to the second, written with '-' and '_' because colons are not
            // allowed in Windows file names.
            string FileName = swtools.ibksl( Tools ) + string.Format( "GR{0} Export {1} {2} to {3}.txt", GR.ID, swtools.MakeValidFilename( Diag.Header, '_' ), Diag.XAxis.Tmin.ToString( "yyyy-MM-dd_HH-mm-ss" ), Diag.XAxis.Tmax.ToString( "yyyy-MM-dd_HH-mm-ss" ) );

            // WriteTo returns the exception instead of throwing; null means the file was written.
            Exception Ex = new GM_Tools.Export( Diag ).WriteTo( FileName, false, false );

            if ( Ex != null ) {
                System.Windows.MessageBox.Show( string.Format( Messwert_Historie_Res.ErrorMsgExport, FileName, swtools.GetCompleteExceptionMessage( Ex ) ),
                                    Messwert_Historie_Res.ErrorMsgHeader, MessageBoxButton.OK, MessageBoxImage.Error );
            } else {
                try {
                    // Opens the written file in Notepad; if Notepad cannot be started, the error
                    // is shown and the file remains.
                    Process.Start( "Notepad.exe", FileName );
                } catch ( Exception ex ) {
                    System.Windows.MessageBox.Show( swtools.GetCompleteExceptionMessage( ex ),
                                                    Messwert_Historie_Res.ErrorMsgHeader, MessageBoxButton.OK, MessageBoxImage.Error );
                }
            }
        }

        private void cbExport_CanExecute ( object sender, CanExecuteRoutedEventArgs e ) {
            e.CanExecute = true;
        }

        private void cbAktualisieren_Executed ( object sender, ExecutedRoutedEventArgs e ) {
            Diag.Refresh();
        }

        private void cbAktualisieren_CanExecute ( object sender, CanExecuteRoutedEventArgs e ) {
            e.CanExecute = true;
        }
        /// <summary>
        /// Sets the last 24 hours as the range and flags that AutoDate is to be turned on after the
        /// load. Setting the flag after the range call still works, because the flag is read only
        /// in MWS_Timer_Tick, which runs after this handler returns.
        /// </summary>
        private void cbAutoUpdate_Executed ( object sender, ExecutedRoutedEventArgs e ) {
            Diag.XAxis.SetXRangeTime( DateTime.Now.Subtract( new TimeSpan( 24, 00, 00 ) ), DateTime.Now );
            enableAutoDateRequested = true;
        }

        private void cbAutoUpdate_CanExecute ( object sender, CanExecuteRoutedEventArgs e ) {
            e.CanExecute = true;
        }

        #endregion ############################# Commands ###################################################
    }
}
