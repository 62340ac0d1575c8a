/*
 * Shows a work-counter monitor for a device as a WPF control and lets the user reset the counter
 * behind a password check. The two-argument constructor stores the device and communication
 * object, takes the shared data object from the XAML resources and starts a two-second polling
 * timer that calls its Update. ShowControl puts the control in place of the parent panel's first
 * child and initializes the data object. HideControl stops polling, puts the saved child back and
 * raises UserControlClosed. Both rely on the two-argument constructor having created the data
 * object and the timer.
 */
using GARNENO_Interfaces;
using GARNENO_Passwort;
using DrameNo;
using TalriTra;
using MelsaLix;
using SWCOM;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace EMPQ_Control.Monitor
{
    public partial class Arbeitszähler_Monitor : UserControl, IMonitorControl_WithConfig
    {

        DispatcherTimer ReadTimer;
        DispatcherTimer StatusTimer;
        AZ_MonitorData MD;
        bool isReadOnly;
        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
            set
            {
                isReadOnly = value;
                // Read-only mode only hides the reset button; the setter is the only place in this
                // class that changes the button's visibility.
                bResetArbeitszählerA.Visibility = isReadOnly ? Visibility.Collapsed : Visibility.Visible;
            }
        }
       
        public Arbeitszähler_Monitor()
        {
            this.InitializeComponent();
        }

        public Arbeitszähler_Monitor(Gerät_PNET GR, SWCOM_Base SWC)
            : this()
        {
            this.GR = GR;
            this.SWC = SWC;

            // FindResource throws if no resource keyed "MD" is found, and the cast throws if it is
            // not an AZ_MonitorData.
            MD = (AZ_MonitorData)this.FindResource("MD");

            ReadTimer = new DispatcherTimer();
            ReadTimer.Interval = new TimeSpan(0, 0, 2);
            // DispatcherTimer ticks run on the UI thread, so MD.Update can change bound data
            // directly.
            ReadTimer.Tick += new EventHandler(ReadTimer_Tick);
            ReadTimer.Start();

            StatusTimer = new DispatcherTimer();
            StatusTimer.Interval = new TimeSpan(0, 0, 1);
            StatusTimer.Tick += new EventHandler(StatusTimer_Tick);
        }

        void StatusTimer_Tick(object sender, EventArgs e)
        {
        }

        void ReadTimer_Tick(object sender, EventArgs e)
        {
            MD.Update();            
        }

        #region IMonitorControl       

        public event UserControlClosedEventHandler UserControlClosed;

        public EMPQ_SETTINGS Config { get; set; }
        public Gerät GR { get; set; }
        public SWCOM_Base SWC { get; set; }

        public Panel ParentContainer { get; set; }
        public Panel ContainerToGoBack { get; set; }

        public UserControl ShowControl(Panel ParentContainer, DRAMENO_BASE Config_Base)
        {
            this.ParentContainer = ParentContainer;
            Config = Config_Base as EMPQ_SETTINGS;

            // The first child is kept so HideControl can restore it; this throws if the container
            // is empty or that child is not a Panel.
            ContainerToGoBack = (Panel)ParentContainer.Children[0];

            ParentContainer.Children.Clear();
            ParentContainer.Children.Add(this);

            this.VerticalAlignment = VerticalAlignment.Stretch;
            this.HorizontalAlignment = HorizontalAlignment.Stretch;

            // The as-cast passes null when GR is not a Gerät_PNET.
            MD.Initialize(GR as Gerät_PNET, SWC, Config);
            // Restarts the polling that HideControl stops, so the same instance can be shown
            // again.
            ReadTimer.Start();
            return this;
        }

        #endregion        

        #region Commands
        public static RoutedCommand OK_Zurück = new RoutedCommand();
        void cbOK_Zurück_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            HideControl();
        }
        void cbOK_Zurück_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion
        public void HideControl()
        {
            // Polling stops before the swap so no updates run while the control is hidden.
            ReadTimer.Stop();
            ParentContainer.Children.Clear();
            ParentContainer.Children.Add(ContainerToGoBack);

            if (UserControlClosed != null)
                UserControlClosed(this);        
        }

        public static RoutedCommand Reset_Arbeitszähler = new RoutedCommand();
        void cbReset_Arbeitszähler_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //Passwortabfrage:        
            if (!PasswordCheck.CheckPasswort(Arbeitszähler_Monitor_Res.PasswortBoxTitleReset, string.Empty, SWC, GR, false, 370, 375))
                return;

            //Rücksetzen (Wrapper):             
            new ArbeitszählerReset_Window(GR as Gerät_PNET, SWC)
            {
                // The owner is the window that holds this control, so the modal dialog stays in
                // front of it.
                Owner = FWTools.FindWindow(this)
            }.ShowDialog();
        }
        void cbReset_Arbeitszähler_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
    }
}
