/*
 * Shows live device monitors in place of a panel's content. MonitorSeite swaps the panel's first
 * child out for itself, adds an OK button that calls HideControl, and calls Aktualisieren every
 * second while visible. HideControl stops the timer, puts the saved child back and raises
 * UserControlClosed. Three monitors build on it. AktuelleMesswerte_Monitor binds a grid to
 * AMW_MonitorData. Alarm_Monitor reads data point 50085 and shows one row per error flag.
 * Kurvenform_Monitor fetches the waveform over an FTP job across several ticks and draws it in a
 * diagram.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using Diagramm;
using DrameNo;
using GARNENO_Interfaces;
using SWCOM;

namespace EMPQ_Control.Monitor
{
    /// <summary>
    /// A monitor of the main control: takes the place of the panel it is shown in (HideControl
    /// puts the panel back) and refreshes its values every second while it is visible.
    /// </summary>
    public abstract class MonitorSeite : UserControl
    {
        /// <summary>
        /// Both are set only in Zeigen, so HideControl needs Zeigen to have run first.
        /// </summary>
        private Panel ParentContainer, ContainerToGoBack;
        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so Aktualisieren can change controls directly.
        /// </summary>
        private readonly DispatcherTimer Timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public event UserControlClosedEventHandler UserControlClosed;
        public Gerät_PNET GR { get; set; }
        public SWCOM_Base SWC { get; set; }

        protected MonitorSeite(Gerät_PNET GR, SWCOM_Base SWC)
        {
            this.GR = GR;
            this.SWC = SWC;
            // The IsVisible check makes hidden monitors skip updates while the timer keeps
            // running.
            Timer.Tick += (s, e) => { if (IsVisible) Aktualisieren(); };
        }

        protected abstract void Aktualisieren();

        protected void Zeigen(Panel ParentContainer, UIElement Inhalt)
        {
            this.ParentContainer = ParentContainer;
            // Only this first child is saved; the cast needs it to be a Panel, and HideControl
            // puts back only this child.
            ContainerToGoBack = (Panel)ParentContainer.Children[0];
            ParentContainer.Children.Clear();
            ParentContainer.Children.Add(this);
            // The OK button's click handler calls HideControl, which undoes the swap.
            Content = Ansicht.Seite(Inhalt, Ansicht.Knopf("OK", (s, e) => HideControl()));
            // The timer starts last, so the first refresh runs one second after showing, not right
            // away.
            Timer.Start();
        }

        public UserControl ShowControl(Panel ParentContainer)
        {
            // Uses the subclass's Inhalt override; the base version returns null.
            Zeigen(ParentContainer, Inhalt());
            return this;
        }

        protected virtual UIElement Inhalt() { return null; }

        public void HideControl()
        {
            // The timer is stopped first, so no tick updates the control after it has left the
            // panel.
            Timer.Stop();
            ParentContainer.Children.Clear();
            ParentContainer.Children.Add(ContainerToGoBack);
            UserControlClosed?.Invoke(this);
        }
    }

    /// <summary>
    /// The current measured values of the device (AMW_MonitorData, read every second).
    /// </summary>
    public class AktuelleMesswerte_Monitor : MonitorSeite, IMonitorControl_WithConfig
    {
        private readonly AMW_MonitorData MD = new AMW_MonitorData();
        private readonly TextBlock Fehler = new TextBlock { Foreground = Brushes.Red };

        public AktuelleMesswerte_Monitor(Gerät_PNET GR, SWCOM_Base SWC) : base(GR, SWC) { }

        /// <summary>
        /// Config_Base must be an EMPQ_SETTINGS; any other type makes the cast throw. MD is
        /// initialised before the bindings to it are built.
        /// </summary>
        public UserControl ShowControl(Panel ParentContainer, DRAMENO_BASE Config_Base)
        {
            MD.Initialize(GR, SWC, (EMPQ_SETTINGS)Config_Base);
            UniformGrid Werte = new UniformGrid { Columns = 2, DataContext = MD };
            // Each string is both the label and the binding path on MD, so a name added here needs
            // a property of the same name on AMW_MonitorData. With two columns, every pair of
            // cells forms a label/value row.
            foreach (string P in new[] { "EMPQ_Zeit", "U_L1_N", "U_L2_N", "U_L3_N", "U_N_PE", "U_L1_L2", "U_L2_L3", "U_L3_L1", "I_L1", "I_L2", "I_L3", "I_N",
                "I_PE", "I_Diff", "THD_U_L1_N", "THD_U_L2_N", "THD_U_L3_N", "THD_I_L1", "THD_I_L2", "THD_I_L3", "P_gesamt", "Q_gesamt", "S_gesamt",
                "CosPhi_gesamt", "Frequenz", "Temperatur" })
            {
                Werte.Children.Add(new TextBlock { Text = P });
                TextBlock W = new TextBlock();
                W.SetBinding(TextBlock.TextProperty, new Binding(P));
                Werte.Children.Add(W);
            }
            StackPanel S = new StackPanel();
            S.Children.Add(Werte);
            S.Children.Add(Fehler);
            Zeigen(ParentContainer, new ScrollViewer { Content = S });
            return this;
        }

        protected override void Aktualisieren()
        {
            // Update returns an exception instead of throwing it; a null result clears the error
            // text.
            Exception Ex = MD.Update();
            Fehler.Text = Ex?.Message ?? String.Empty;
        }
    }

    /// <summary>
    /// The states of the device's alarm flags: the measuring points of the group "error flags"
    /// in the catalogue's order, flag n set when byte n of data point 50085 (the alarm flags,
    /// as AMW_MonitorData reads them) is not 0.
    /// </summary>
    public class Alarm_Monitor : MonitorSeite, IMonitorControl
    {
        private readonly SysAuftrag_Data SA_Alarmflags;
        private readonly List<MPSOURCE> Flags;
        private readonly EMPQ_SETTINGS Config;
        private readonly ListBox Liste = new ListBox();

        public Alarm_Monitor(EMPQ_SETTINGS Config, Gerät_PNET GR, SWCOM_Base SWC, List<MPSOURCE> MPSources) : base(GR, SWC)
        {
            this.Config = Config;
            // A null list gives no flags and so an empty list view; the group name must match
            // exactly.
            Flags = (MPSources ?? new List<MPSOURCE>()).Where(M => M.Group == "error flags").ToList();
            // The job reads data point 50085 with ReadAlways and a ten-second span, and is reused
            // on every tick.
            SA_Alarmflags = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, 50085), AuftragsTyp.ReadAlways, new TimeSpan(0, 0, 10));
        }

        protected override UIElement Inhalt() { return Liste; }

        protected override void Aktualisieren()
        {
            float P;
            bool Fertig;
            Exception Ex = SWC.DoAuftrag(SA_Alarmflags, out P, out Fertig);
            // Until the job is done the list keeps its last rows.
            if (!Fertig)
                return;
            List<string> Zeilen = new List<string>();
            // Flag i is read from byte i, e.g. the third flag in catalogue order comes from byte
            // 2.
            for (int i = 0; i < Flags.Count; i++)
            {
                string Name, Einheit;
                EMPQ_Tools.GetNameUndEinheit(Flags[i], Config, out Name, out Einheit);
                // On an error every row shows the job status instead of Alarm or Aus.
                string Zustand = Ex != null ? SA_Alarmflags.Status.ToString()
                    : SA_Alarmflags.rByte((ushort)i) != 0 ? AktuelleMesswerte_Monitor_Res.Alarm : AktuelleMesswerte_Monitor_Res.Aus;
                Zeilen.Add(Name + ": " + Zustand);
            }
            // A new list is set each time, replacing the rows of the last refresh.
            Liste.ItemsSource = Zeilen;
        }
    }

    /// <summary>
    /// The waveform of the device (its file CURVE, as MeasuringHandler_CURVE reads it): the
    /// samples of U1..U3 and I1..I3, or with Effektivwerte their RMS values; read anew every
    /// second.
    /// </summary>
    public class Kurvenform_Monitor : MonitorSeite, IMonitorControl
    {
        private readonly bool Effektivwerte;
        private readonly Diagram Diag = new Diagram();
        private readonly TextBlock Status = new TextBlock();
        /// <summary>
        /// -1 means no transfer is running; otherwise it is the handle of the running FTP job.
        /// </summary>
        private int Handle = -1;

        public Kurvenform_Monitor(Gerät_PNET GR, SWCOM_Base SWC, bool Effektivwerte) : base(GR, SWC)
        {
            this.Effektivwerte = Effektivwerte;
        }

        protected override UIElement Inhalt()
        {
            DockPanel D = new DockPanel();
            DockPanel.SetDock(Status, Dock.Bottom);
            D.Children.Add(Status);
            D.Children.Add(Diag);
            return D;
        }

        protected override void Aktualisieren()
        {
            // A tick that starts a transfer does nothing else, so the data appear at the earliest
            // one tick later.
            if (Handle < 0)
            {
                SWC.FTP_KURVENFORM_StartGetData(GR.BK.ID, GR.ID, out Handle);
                return;
            }
            float P;
            AuftragsStatus S = SWC.FTP_GetProgress(Handle, out P, false);
            // While busy the handle is kept and the job is asked again on the next tick.
            if (S == AuftragsStatus.Busy)
                return;
            object Daten = null;
            // The status of FTP_GetData replaces the progress status, so a failed fetch counts as
            // not finished.
            if (S == AuftragsStatus.Finished)
                S = SWC.FTP_GetData(Handle, typeof(byte[]), out Daten);
            // The handle is reset whatever the outcome, so the next tick starts a new transfer.
            Handle = -1;
            MeasuringHandler_CURVE C = new MeasuringHandler_CURVE();
            Exception Ex = S == AuftragsStatus.Finished ? C.GetCurveData((byte[])Daten) : null;
            // Shows the job status if it did not finish, else the parse error, or nothing on
            // success.
            Status.Text = S != AuftragsStatus.Finished ? S.ToString() : Ex?.Message ?? String.Empty;
            if (S == AuftragsStatus.Finished && Ex == null)
                Zeigen(Diag, C, Effektivwerte);
        }

        /// <summary>
        /// Draws the voltages (left axis) and currents (right axis) of a waveform into Diag.
        /// </summary>
        public static void Zeigen(Diagram Diag, MeasuringHandler_CURVE C, bool Effektivwerte)
        {
            // Removes the previous curves and axes and resets the colour sequence, so each redraw
            // starts with the same colours.
            Diag.ClearCurves();
            Diag.YAxisList.Clear();
            Diag.ResetCurveColors(0);
            Diag.XAxis.AxisType = XAxisType.DateTime;
            // Fixed axis ranges: -400 to 400 V on the left and -10 to 10 A on the right.
            YAxis U = Diag.AddYAxis(-400, 400, Colors.Black, YAxisPos.Left, YAxisType.Curve, "V");
            YAxis I = Diag.AddYAxis(-10, 10, Colors.Black, YAxisPos.Right, YAxisType.Curve, "A");
            // Each tuple is curve name, points and axis; voltages use U and currents use I.
            var Reihen = Effektivwerte
                ? new[] { ("U1", C.Ueff1, U), ("U2", C.Ueff2, U), ("U3", C.Ueff3, U), ("I1", C.Ieff1, I), ("I2", C.Ieff2, I), ("I3", C.Ieff3, I) }
                : new[] { ("U1", C.U1, U), ("U2", C.U2, U), ("U3", C.U3, U), ("I1", C.I1, I), ("I2", C.I2, I), ("I3", C.I3, I) };
            foreach (var (Name, Punkte, Achse) in Reihen)
            {
                Curve K = new Curve(Diag, Achse, 1, Diag.GetNextCurveColor(), CurveStyle.PointToPoint, Name);
                foreach (CPoint P in Punkte)
                    K.AddPoint(new CurvePoint(P.TimeStamp, P.Value, true));
                Diag.AddCurve(K);
            }
            // The x range is set to the waveform's start and end times after all curves are added.
            Diag.XAxis.SetXRangeTime(C.CurveTimeStart, C.CurveTimeEnd);
        }
    }
}
