/*
 * Main window of a WPF device manager. It shows a three-level tree of data collectors
 * (Datensammler), bus couplers (Buskoppler) and devices (Gerät) held by an SWCOM_Local instance,
 * and lets the user add, scan for, edit, remove and save them. Window_Loaded reads command-line
 * switches, applies the UI culture, starts SWC from a local file or a system-wide source and
 * builds the TreeView from SWC.DeviceTree; a one-shot timer then finishes startup. Each
 * TreeViewItem keeps its model object in Tag, and the command handlers, CanExecute checks and
 * SaveTree all walk or cast through that fixed three-level shape. Edits update SWC and the tree
 * together and raise DeviceTreeChanged, which enables saving and triggers a prompt on closing; a
 * non-local source makes the tree read-only. Selecting an item swaps the matching configuration or
 * help control into gControl, and two status bars show timed messages that such controls can
 * request.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using SWCOM;
using SWTOOLS;
using TalriTra;
using MelsaLix;
using Geraete_Manager.Properties;
using Syncfusion.Windows.Tools.Controls;
using GARNENO_Interfaces;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Infralution.Localization.Wpf;
using HDBreader;


namespace Geraete_Manager
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        #region C#-Variable

        /// <summary>
        /// Static routed commands shared by every instance of this window. GerätEigenschaftenÄndern
        /// is also bound to a left double-click on each device item in AddTreeEntry.
        /// </summary>
        public static RoutedCommand Beenden = new RoutedCommand();
        public static RoutedCommand GerätebaumSpeichern = new RoutedCommand();
        public static RoutedCommand VerbindungHinzufügen = new RoutedCommand();
        public static RoutedCommand VerbindungEntfernen = new RoutedCommand();
        public static RoutedCommand VerbindungEigenschaftenÄndern = new RoutedCommand();
        public static RoutedCommand BuskopplerKonfigurieren = new RoutedCommand();
        public static RoutedCommand GerätHinzufügen = new RoutedCommand();
        public static RoutedCommand GeräteSuchen = new RoutedCommand();
        public static RoutedCommand GerätEntfernen = new RoutedCommand();
        public static RoutedCommand GerätEigenschaftenÄndern = new RoutedCommand();
        public static RoutedCommand Info = new RoutedCommand();
        /// <summary>
        /// Path of the help file. It is assigned only in Window_Loaded when a culture is applied.
        /// cbShowHelp_CanExecute disables help while the path names no existing file, and
        /// File.Exists returns false for null.
        /// </summary>
        private String Helpfile;

        /// <summary>
        /// Device-tree and communication backend, created in Window_Loaded. All tree edits go
        /// through it, and Window_Closed stops it.
        /// </summary>
        private SWCOM.SWCOM_Local SWC = null;
        /// <summary>
        /// There is one timer per status bar. Each clears its bar after the interval given to
        /// ShowStatusText or ShowStatusText2.
        /// </summary>
        private DispatcherTimer StatusTimer = null;
        private DispatcherTimer StatusTimer2 = null;
        /// <summary>
        /// One-shot timer started from Window_Loaded's finally block. Its tick completes startup
        /// after loading has returned.
        /// </summary>
        private DispatcherTimer StartTimer = null;
        /// <summary>
        /// Bus scan dialog, assigned by ExecGeräteSuchen.
        /// </summary>
        private WinBusScan WB = null;
        /// <summary>
        /// Set in Window_Loaded when the system-wide source has no configuration; StartTimer_Tick
        /// then closes the window.
        /// </summary>
        private Boolean Close_Required = false;

        /// <summary>
        /// True when the tree comes from a source other than the local file. Every editing
        /// CanExecute handler then reports false.
        /// </summary>
        private Boolean DeviceTreeIsReadOnly { get; set; }
        /// <summary>
        /// Unsaved-edit flag. AddTreeEntry, UpdateTreeEntry and the remove commands set it;
        /// BuildTree and a successful SaveTree clear it. It enables the save command and makes
        /// Window_Closing ask before closing.
        /// </summary>
        private Boolean DeviceTreeChanged = false;

        /// <summary>
        /// Results of CheckCommandLineParams. InitCommandlineParams restores these defaults, with
        /// the culture taken from FTools.GetSpracheAusRegistry.
        /// </summary>
        private String cml_Culture = String.Empty;
        private ushort cml_DSid = 0;
        private ushort cml_GRid = 0;
        private Boolean cml_UseGarnenoSystem = false;
        private Boolean cml_UseOPCSystem = false;
        private Boolean cml_Read = false;
        private Boolean cml_Service = false;
        private String cml_DS_Filter = String.Empty;
        /// <summary>
        /// Path of the info RTF file next to the executing assembly. The info command is enabled
        /// only while that file exists.
        /// </summary>
        private String InfoFilename;

        #endregion C#-Variable

        public Window1()
        {
            this.InitializeComponent();
            // Seeds the localization manager with the thread culture. Window_Loaded may replace it
            // with a culture from the command line or the registry.
            CultureManager.UICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            InfoFilename = Path.Combine(swtools.GetExecutingAssemblyPath(), "Info_GeraeteManager.rtf");
            
            StatusTimer = new DispatcherTimer();
            StatusTimer2 = new DispatcherTimer();
            StatusTimer.Tick += new EventHandler(StatusTimer_Tick);
            StatusTimer2.Tick += new EventHandler(StatusTimer2_Tick);
            StartTimer = new DispatcherTimer();
            StartTimer.Tick += new EventHandler(StartTimer_Tick);
            // 100 ms delay before StartTimer_Tick runs. The timer is started only at the end of
            // Window_Loaded.
            StartTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
          
            try
            {
                // Restores the saved size and position. If reading or applying the settings
                // throws, the catch block centres the window on screen instead.
                this.Height = Geraete_Manager.Properties.Settings.Default.GM_Height;
                this.Width = Geraete_Manager.Properties.Settings.Default.GM_Width;

                // Keeps a saved position from landing off screen. For example, with a 1920-pixel
                // virtual screen and a saved Left of 1915, the window is placed at 1920 - Width,
                // so its right edge meets the screen edge.
                if (Geraete_Manager.Properties.Settings.Default.GM_Left > SystemParameters.VirtualScreenWidth - 10.0)
                {
                    this.Left = SystemParameters.VirtualScreenWidth - this.Width;
                }
                else
                {
                    this.Left = Geraete_Manager.Properties.Settings.Default.GM_Left;
                }

                // Same clamp for the vertical position. It triggers only when Top lies beyond the
                // full virtual height, with no 10-pixel margin.
                if (Geraete_Manager.Properties.Settings.Default.GM_Top > SystemParameters.VirtualScreenHeight)
                {
                    this.Top = SystemParameters.VirtualScreenHeight - this.Height;
                }
                else
                {
                    this.Top = Geraete_Manager.Properties.Settings.Default.GM_Top;
                }
            }
            catch (Exception ex)
            {
                // Fallback used when any of the settings steps above throws.
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        /// <summary>
        /// Moves the two application subfolders from the old per-user folder under Personal
        /// documents to this application's common documents folder, then deletes the old per-user
        /// folders. A subfolder is moved only when its source exists and its target does not, so
        /// existing common data is never overwritten. The method returns null on success; on the
        /// first exception it stops the remaining steps and returns that exception instead of
        /// throwing.
        /// </summary>
        private Exception MoveFilesToCommonDir()
        {
            String Personal = swtools.ibksl(Environment.GetFolderPath(Environment.SpecialFolder.Personal)) + "GARNENO\\";
            String Remote_Personal = swtools.GetCommonDocumentsDirForThisApplication("Geraete_Manager");

            String OldDir = Personal + "EMMC-SW";
            String newDir = Remote_Personal + "EMMC-SW";
            
            try
            {
                if (!Directory.Exists(newDir))
                {
                    if (Directory.Exists(OldDir))
                    {
                        Directory.Move(OldDir, newDir);
                    }
                }

                OldDir = Personal + "EMPQ-SW";
                newDir = Remote_Personal + "EMPQ-SW";
                if (!Directory.Exists(newDir))
                {
                    if (Directory.Exists(OldDir))
                    {
                        Directory.Move(OldDir, newDir);
                    }
                }


                // Deleted recursively, including anything that was not moved above, such as a
                // subfolder whose target already existed.
                if (Directory.Exists(Personal))
                {
                    Directory.Delete(Personal, true);
                }

                // A second old per-user folder, removed the same way if present.
                Personal = swtools.ibksl(Environment.GetFolderPath(Environment.SpecialFolder.Personal)) + "GARNENO GmbH";

                if (Directory.Exists(Personal))
                {
                    Directory.Delete(Personal, true);
                }


                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        /// <summary>
        /// Runs once after Window_Loaded, because the timer is stopped first. The order matters:
        /// the folder migration runs before any close, a pending close ends here, and only then
        /// does the /READ switch read the configuration of the device chosen by SelectDeviceInTree.
        /// </summary>
        void StartTimer_Tick(object sender, EventArgs e)
        {
            StartTimer.Stop();
            MoveFilesToCommonDir();
            // Window_Loaded sets this flag when the system-wide source is not configured. The
            // close happens here because Window_Loaded's finally block starts this timer on every
            // exit path.
            if (Close_Required)
            {
                this.Close();
                return;
            }
            if (cml_Read)
            {
                // Only a Gerät_PNET whose ConfigControl implements IConfigControl can be read. Any
                // other selection skips the read silently.
                if (tvDevices.SelectedItem != null)
                {
                    Gerät_PNET GR = (tvDevices.SelectedItem as TreeViewItem).Tag as Gerät_PNET;
                    if (GR != null)
                    {
                        IConfigControl CC = GR.ConfigControl as IConfigControl;
                        if (CC != null)
                        {
                            CC.ReadConfigFromDevice();
                        }
                    }
                }
            }
            // Scrolls the selected item into view, for example the device picked by /SELECTDEVICE
            // or the first collector selected by BuildTree.
            if (tvDevices.SelectedItem != null)
            {
                (tvDevices.SelectedItem as TreeViewItem).BringIntoView();
            }

        }

        /// <summary>
        /// Returns status bar 1 to an empty beige state once its display interval has elapsed.
        /// </summary>
        private void StatusTimer_Tick(object sender, EventArgs e)
        {
            this.StatusTimer.Stop();
            this.StatusText.Text = String.Empty;
            this.StatusText.Background = Brushes.Beige;
            this.Statusbar.Background = this.StatusText.Background;
        }

        private void StatusTimer2_Tick(object sender, EventArgs e)
        {
            this.StatusTimer2.Stop();
            this.StatusText2.Text = String.Empty;
            this.StatusText2.Background = Brushes.Beige;
            this.Statusbar2.Background = this.StatusText2.Background;
        }

        /// <summary>
        /// Shows Text in status bar 1, coloured by Mode: ERROR is red, OK is lime, and INFO or any
        /// other value is beige. The text is cleared after Interval milliseconds by
        /// StatusTimer_Tick.
        /// </summary>
        private void ShowStatusText(String Text, int Interval, AnzeigeMode Mode)
        {
            this.StatusText.Text = Text;
            Brush b = System.Windows.Media.Brushes.Beige;
            switch (Mode)
            {
                case AnzeigeMode.ERROR:
                    b = Brushes.Red;
                    break;
                case AnzeigeMode.INFO:
                    b = Brushes.Beige;
                    break;
                case AnzeigeMode.OK:
                    b = Brushes.Lime;
                    break;
            }

            this.StatusText.Background = b;
            this.Statusbar.Background = b;

            // Calling Stop before Start restarts the countdown. A new message therefore always
            // gets its full interval, even if an earlier one was still showing.
            this.StatusTimer.Interval = new TimeSpan(0, 0, 0, 0, Interval);
            this.StatusTimer.Stop();
            this.StatusTimer.Start();
        }

        /// <summary>
        /// Counterpart of ShowStatusText for status bar 2. It uses its own timer, so messages in
        /// the two bars expire independently.
        /// </summary>
        private void ShowStatusText2(String Text, int Interval, AnzeigeMode Mode)
        {
            this.StatusText2.Text = Text;
            Brush b = System.Windows.Media.Brushes.Beige;
            switch (Mode)
            {
                case AnzeigeMode.ERROR:
                    b = Brushes.Red;
                    break;
                case AnzeigeMode.INFO:
                    b = Brushes.Beige;
                    break;
                case AnzeigeMode.OK:
                    b = Brushes.Lime;
                    break;
            }

            this.StatusText2.Background = b;
            this.Statusbar2.Background = b;

            this.StatusTimer2.Interval = new TimeSpan(0, 0, 0, 0, Interval);
            this.StatusTimer2.Stop();
            this.StatusTimer2.Start();
        }

        /// <summary>
        /// Uses a default display time of 3000 ms.
        /// </summary>
        private void ShowStatusText(String Text, AnzeigeMode Mode)
        {
            ShowStatusText(Text, 3000, Mode);
        }

        private void ShowStatusText2(String Text, AnzeigeMode Mode)
        {
            ShowStatusText2(Text, 3000, Mode);
        }


        #region Treeview-Tools

        /// <summary>
        /// Rebuilds the header of an existing item with icon and name. Device must be a Gerät
        /// because it is cast without a check. Unlike UpdateTreeEntry, this does not mark the tree
        /// as changed.
        /// </summary>
        private void EditTreeEntry(TreeViewItem Tvi, object Device)
        {
            StackPanel SP1 = (Tvi.Header as StackPanel);
            SP1.Children.Clear();
            SP1.Children.Add(GM_Tools.GetImageForDevice((SWCOM.Gerät)Device, true, 16.0));
            
            TextBlock TB = new TextBlock();
            TB.Text = ((Gerät)Device).Name;
            SP1.Children.Add(TB);
        }

        /// <summary>
        /// Creates the TreeViewItem for a collector, coupler or device, stores the model object in
        /// Tag, attaches the matching context menu resource and appends the item to ParentItems.
        /// Devices also get a double-click binding to GerätEigenschaftenÄndern. Each call marks the
        /// tree as changed, which is why BuildTree resets the flag after its loop.
        /// </summary>
        private TreeViewItem AddTreeEntry(ItemCollection ParentItems, object Device)
        {
            TreeViewItem TV = new TreeViewItem();
            TV.Tag = Device;
            TextBlock TB = new TextBlock();

            if (Device is SWCOM.Datensammler)
            {
                SWCOM.Datensammler DS = Device as Datensammler;
                TB.Text = DS.Name;
                TV.ContextMenu = ((this.FindResource("DS_Contextmenu")) as ContextMenu);
            }
            else if (Device is SWCOM.Buskoppler)
            {
                SWCOM.Buskoppler BK = Device as Buskoppler;
                TB.Text = BK.Name;
                TV.ContextMenu = ((this.FindResource("BK_Contextmenu")) as ContextMenu);
            }
            else if (Device is SWCOM.Gerät)
            {
                SWCOM.Gerät GR = Device as Gerät;
                TB.Text = GR.Name;
                TV.ContextMenu = ((this.FindResource("GR_Contextmenu")) as ContextMenu);
                MouseGesture mg = new MouseGesture(MouseAction.LeftDoubleClick);
                MouseBinding mb = new MouseBinding(GerätEigenschaftenÄndern, mg);
                TV.InputBindings.Add(mb);
            }

            if ((TV != null) && (TV.Parent is TreeViewItem))
            {
                (TV.Parent as TreeViewItem).IsExpanded = true;
            }
            TB.VerticalAlignment = VerticalAlignment.Center;

            StackPanel SP = new StackPanel();
            SP.Orientation = Orientation.Horizontal;
            // The header is a horizontal StackPanel holding a 16-pixel icon followed by the name.
            // UpdateTreeEntry and EditTreeEntry rebuild it in the same order.
            Image IM = GM_Tools.GetImageForDevice(Device, true, 16.0);
            SP.Children.Add(IM);
            SP.Children.Add(TB);
            TV.Header = SP;
            ParentItems.Add(TV);
            DeviceTreeChanged = true;
            return TV;
        }



        /// <summary>
        /// Replaces the icon and name in a header created by AddTreeEntry after the model object
        /// was edited; the header must be a StackPanel. Objects of any other type get an empty
        /// name. The tree is marked as changed.
        /// </summary>
        private void UpdateTreeEntry(TreeViewItem TVGR, object Device)
        {
            StackPanel SP1 = (TVGR.Header as StackPanel);
            SP1.Children.Clear();
            SP1.Children.Add(GM_Tools.GetImageForDevice(Device, true, 16.0));
            
            TextBlock TB = new TextBlock();

            if (Device is SWCOM.Datensammler)
            {
                SWCOM.Datensammler DS = Device as Datensammler;
                TB.Text = DS.Name;
            }
            else if (Device is SWCOM.Buskoppler)
            {
                SWCOM.Buskoppler BK = Device as Buskoppler;
                TB.Text = BK.Name;
            }
            else if (Device is SWCOM.Gerät)
            {
                SWCOM.Gerät GR = Device as Gerät;
                TB.Text = GR.Name;
            }
            
            SP1.Children.Add(TB);
            DeviceTreeChanged = true;
        }


        /// <summary>
        /// Rebuilds the whole TreeView from SWC.DeviceTree, sorting it first if the
        /// DeviceTreeSorted setting is on. Collectors become top-level items, with couplers below
        /// them and devices below those, all expanded. Selecting the first collector at the end
        /// fires tvDevices_SelectedItemChanged.
        /// </summary>
        private void BuildTree()
        {
            SWCOM.DEVICETREE DeviceTree = this.SWC.DeviceTree;
            if (Geraete_Manager.Properties.Settings.Default.DeviceTreeSorted)
            {
                DeviceTree.Sort();
            }


            System.Windows.Controls.TreeViewItem TVBK, TVDS, TV;
            tvDevices.Items.Clear();
            TVBK = null;
            TVDS = null;

            // An empty tree gets one default collector with ID 1, named from
            // Window1Res.Verbindungen, added to both the model and the view. Returning here skips
            // the reset of DeviceTreeChanged. The flag set by AddTreeEntry therefore stays true,
            // the save command is enabled for this new collector, and no item is selected.
            if (DeviceTree.DSList.Count == 0)
            {
                Datensammler DS = new Datensammler(DeviceTree, 1, String.Empty, Window1Res.Verbindungen, String.Empty);
                DeviceTree.DSList.Add(DS);
                TV = this.AddTreeEntry(tvDevices.Items, DS);
                TV.IsExpanded = true;
                System.Windows.Controls.TreeViewItem TVBK1 = TV;
                TVBK = TVBK1;
                return;
            }

            foreach (SWCOM.Datensammler DS1 in DeviceTree.DSList)
            {
                TV = AddTreeEntry(this.tvDevices.Items, DS1);
                TV.IsExpanded = true;
                // Remembers only the first collector so it can be selected after the loop.
                if (TVBK == null)
                    TVBK = TV;
                foreach (SWCOM.Buskoppler Bk in DS1.BKList)
                {
                    if (TV != null)
                    {
                        TVDS = AddTreeEntry(TV.Items, Bk);
                        TVDS.IsExpanded = true;
                    }


                    foreach (SWCOM.Gerät Gr in Bk.GRList)
                    {
                        if (TVDS != null)
                        {
                            AddTreeEntry(TVDS.Items, Gr);
                        }
                    }
                }
            }
            if (TVBK != null)
                TVBK.IsSelected = true;
            // The view now mirrors the model exactly, so the flag raised by each AddTreeEntry call
            // is reset.
            DeviceTreeChanged = false;

        }



        /// <summary>
        /// Writes the TreeView back into the model and saves it. The collector, coupler and device
        /// lists are cleared and refilled from the Tag objects in item order, so the view is the
        /// source of truth and the saved order follows the visible order. Every Tag must hold the
        /// type of its level, because the casts are not checked. Returns the exception from
        /// SaveDeviceTree, or null on success.
        /// </summary>
        private Exception SaveTree()
        {
            SWCOM.DEVICETREE DeviceTree = this.SWC.DeviceTree;
            DeviceTree.DSList.Clear();
            foreach (TreeViewItem DS in tvDevices.Items)
            {
                SWCOM.Datensammler DSW = DS.Tag as Datensammler;

                DSW.BKList.Clear();
                DeviceTree.DSList.Add(DSW);

                foreach (TreeViewItem BK in DS.Items)
                {
                    SWCOM.Buskoppler BKW = BK.Tag as Buskoppler;
                    BKW.GRList.Clear();
                    DSW.BKList.Add(BKW);

                    foreach (TreeViewItem GR in BK.Items)
                    {
                        SWCOM.Gerät GRW = GR.Tag as Gerät;
                        BKW.GRList.Add(GRW);
                    }
                }
            }
            // On success DeviceTreeChanged is cleared. On failure a message naming
            // SWCOM_Local.DeviceTreeFile is shown, and the flag stays set.
            Exception Ex = this.SWC.SaveDeviceTree();
            if (Ex == null)
            {
                this.DeviceTreeChanged = false;
            }
            else
            {
                System.Windows.MessageBox.Show(String.Format(Geraete_Manager.Window1Res.ErrMsg_SaveTree, Ex.Message, SWCOM_Local.DeviceTreeFile));
            }
            return Ex;
        }

        #endregion Trewview-Tools

        #region Initialization

        /// <summary>
        /// Parses Environment.CommandLine into the cml_ fields. It returns false if any switch is
        /// unknown or a SELECTDEVICE ID does not parse; in that case all fields are reset to
        /// defaults, so one bad switch discards the valid ones too. CommandLine returns the parsed
        /// text for the error message.
        /// </summary>
        private Boolean CheckCommandLineParams(out String CommandLine)
        {
            InitCommandlineParams();
            Boolean Ret = true;
            CommandLine = Environment.CommandLine;
            swtools.MoveEintrag(ref CommandLine, "/");
            // Each '/' starts a switch. Tokens are trimmed and uppercased, so '/culture:de-de' is
            // matched as 'CULTURE:DE-DE'.
            String[] Tokens = CommandLine.Split('/');
            foreach (String s in Tokens)
            {
                String S = s.Trim().ToUpper();
                if (S == "SERVICE")
                {
                    cml_Service = true;
                    continue;
                }

                if (S.StartsWith("CULTURE:"))
                {
                    // Takes the value after the colon. Culture names are case-insensitive, so the
                    // uppercasing does not stop CultureInfo from accepting it.
                    cml_Culture = swtools.GetEintrag(S, 0, ":", "/|,| ");
                    continue;
                }
                // Both IDs are required. A missing or non-numeric DS= or GR= value makes TryParse
                // fail, which marks the whole command line invalid.
                if (S.StartsWith("SELECTDEVICE:"))
                {
                    if (!ushort.TryParse(swtools.GetEintrag(S, 0, "DS=", "/|,| "), out cml_DSid))
                        Ret = false;
                    if (!ushort.TryParse(swtools.GetEintrag(S, 0, "GR=", "/|,| "), out cml_GRid))
                        Ret = false;
                    continue;
                }

                // The two system switches exclude each other, so whichever appears last wins.
                if (S.StartsWith("USEOPCSYSTEM"))
                {
                    cml_UseOPCSystem = true;
                    cml_UseGarnenoSystem = false;
                    continue;
                }

                if (S.StartsWith("USEFRAKOSYSTEM"))
                {
                    cml_UseGarnenoSystem = true;
                    cml_UseOPCSystem = false;
                    continue;
                }

                // This is a prefix match: any token beginning with READ turns on the read-at-start
                // step in StartTimer_Tick.
                if (S.StartsWith("READ"))
                {
                    cml_Read = true;
                    continue;
                }

                if (S.StartsWith("DS-FILTER"))
                {
                    // The whole uppercased token, prefix included, is later passed to SWC.Start as
                    // the filter string.
                    cml_DS_Filter = S;

                    continue;
                }
                // Empty tokens, such as text before the first '/', are ignored. Anything else
                // unrecognised invalidates the line.
                if (S.Trim() != String.Empty)
                    Ret = false;
            }
            if (!Ret)
                InitCommandlineParams();

            return Ret;
        }

        /// <summary>
        /// Sets the defaults for all command-line results. It is called before parsing and again
        /// when parsing fails.
        /// </summary>
        private void InitCommandlineParams()
        {
            cml_DSid = 0;
            cml_GRid = 0;
            cml_UseGarnenoSystem = false;
            cml_UseOPCSystem = false;
            cml_Read = false;
            cml_Service = false;
            cml_Culture = FTools.GetSpracheAusRegistry();
            cml_DS_Filter = String.Empty;
        }


        /// <summary>
        /// Startup sequence: create SWC, parse the command line (showing an error if it is
        /// invalid), apply the culture, and set the title with the main assembly version. It then
        /// starts SWC with the chosen tree source and filter, builds the tree and optionally
        /// selects a device. The finally block starts StartTimer on every path, including the early
        /// returns, so StartTimer_Tick always runs and can act on Close_Required.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Thread.Sleep(100);
                SWC = new SWCOM_Local();
                
                cml_Culture = FTools.GetSpracheAusRegistry();
                
                Exception Ex;
                String s;
                if (!CheckCommandLineParams(out s))
                {
                    System.Windows.MessageBox.Show(String.Format(Geraete_Manager.Window1Res.MsgCommandlineError, s),
                                                          Window1Res.TitleTextErrorMsg, MessageBoxButton.OK, MessageBoxImage.Hand);

                }
                // An unsupported culture only produces a message. Helpfile then stays unassigned,
                // and help remains disabled.
                if (cml_Culture != String.Empty)
                {
                    try
                    {
                        Infralution.Localization.Wpf.CultureManager.UICulture = new CultureInfo(cml_Culture);
                        swtools.LangTwoLetter = swtools.GetLanguageStrTwoLetter();
                        Helpfile = swtools.GetHelpfileName();
                    }
                    catch (Exception ec)
                    {
                        System.Windows.MessageBox.Show(String.Format(Window1Res.ErrorMsgSpracheWirdnichtUnterstützt, cml_Culture),
                                                                    Window1Res.HeaderError, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
                
                AssemblyName mainAssemblyName = swtools.GetMainAssemblyName();
                if (mainAssemblyName != null)
                {
                    Title = String.Format(Geraete_Manager.Properties.Resources.Title, mainAssemblyName.Version.ToString());
                }

                
                // Source precedence is the system-wide source first, then the OPC system,
                // otherwise the local device-tree file. Only the local file can be edited.
                SWCOM.DeviceTreeSource DeviceTreeSource = SWCOM.DeviceTreeSource.None;
                if (cml_UseGarnenoSystem)
                    DeviceTreeSource = SWCOM.DeviceTreeSource.GarnenoNetSystem;    // FRAKONET-System
                else if (cml_UseOPCSystem)
                    DeviceTreeSource = SWCOM.DeviceTreeSource.OPC_System;    // OPC-CE-System
                else
                    DeviceTreeSource = SWCOM.DeviceTreeSource.LocalFile; // GM-DevicTree

                DeviceTreeIsReadOnly = DeviceTreeSource != SWCOM.DeviceTreeSource.LocalFile;

                String DSFilterString = String.Empty;
                if (cml_DS_Filter != String.Empty)
                {
                    DSFilterString += cml_DS_Filter;
                }

                // Start errors are handled by type. An unconfigured system source closes the
                // window through Close_Required. A missing local tree file is silent, and
                // BuildTree then creates a default collector. A missing system path shows its
                // message and stops before the tree is built. Any other error is shown, and
                // startup continues.
                if ((Ex = this.SWC.Start(DeviceTreeSource, DSFilterString)) != null)
                {
                    if (cml_UseGarnenoSystem && Ex is NoSYSTEM_DTD_File_Found)
                    {
                        System.Windows.MessageBox.Show(Geraete_Manager.Window1Res.MsgFrakonetSystemNichtKonfiguriert, Window1Res.HeaderInformation, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        this.Close_Required = true;
                        return;
                    }
                    if (!(Ex is DeviceTreeNotFoundException))
                    {
                        System.Windows.MessageBox.Show(Ex.Message, Window1Res.HeaderError, MessageBoxButton.OK, MessageBoxImage.Hand);
                        if (Ex is NoSystemPathDefinedException)
                        {
                            return;
                        }
                    }
                }
                
                this.SWC.SetWaitTimeUntilDisconnect(5);


                // Built even when Start reported a non-fatal error, so the window shows whatever
                // tree SWC holds.
                this.BuildTree();
              
                // A system source without any device counts as not configured. The changed flag is
                // cleared so closing does not ask to save.
                if (cml_UseGarnenoSystem && (this.SWC.GetAnzahlGeräte() == 0))
                {
                    System.Windows.MessageBox.Show(Geraete_Manager.Window1Res.MsgFrakonetSystemNichtKonfiguriert, 
                                            Window1Res.HeaderInformation, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    this.Close_Required = true;
                    this.DeviceTreeChanged = false;
                    return;
                }
                else
                {
                    // A device is selected only when both IDs are non-zero. Zero is the default
                    // when /SELECTDEVICE was not given or failed to parse.
                    if ((cml_DSid > 0) && (cml_GRid > 0))
                    {
                        this.SelectDeviceInTree(cml_DSid, cml_GRid);
                        DockingManager.SetState(grDeviceTree, Syncfusion.Windows.Tools.Controls.DockState.Document);
                    }
                }
            }
            finally
            {
                StartTimer.Start();
            }
        }

        /// <summary>
        /// Looks up the device in SWC by collector and device ID and selects its tree item. Returns
        /// false when either the device or its item is not found.
        /// </summary>
        private bool SelectDeviceInTree(ushort DSID, ushort GRID)
        {
            Gerät GR = SWC.GetGerät(DSID, GRID);
            if (GR != null)
            {
                TreeViewItem TVI = FindTreeViewItemFromDevice(GR);
                if (TVI != null)
                {
                    TVI.IsSelected = true;
                    return true;
                }
            }
            return false;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion Initialization


        #region Menucommands

        private void cbVerbindungHinzufügen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ExecVerbindungHinzufügen();
        }

        /// <summary>
        /// Adds a new connection (bus coupler) under the selected collector. The coupler gets the
        /// collector's next free ID, a default name built from that ID and type RS485_PNET, and the
        /// user edits it in WinBuskopplerInfoEdit. It enters the view only if the dialog is
        /// confirmed and SWC.AddBK returns no exception; otherwise nothing changes.
        /// </summary>
        private void ExecVerbindungHinzufügen()
        {
            if (tvDevices.SelectedItem == null)
                return;
            TreeViewItem TVDS = (TreeViewItem)this.tvDevices.SelectedItem;
            if (TVDS.Tag is Datensammler)
            {
                Datensammler DS = (Datensammler)TVDS.Tag;
                WinBuskopplerInfoEdit WB = new WinBuskopplerInfoEdit(this);
                ushort BKid = DS.getNextFreeBKid();
                String Vname = String.Format(Window1Res.DefaultVerbindungsname, BKid);

                Buskoppler BK = new Buskoppler(DS, BKid, BuskopplerTyp.RS485_PNET, Vname);

                if (WB.ShowModal(Window1Res.TitleVerbindungskonfigNew, BK))
                {
                    if (this.SWC.AddBK(BK) == null)
                    {
                        this.AddTreeEntry(TVDS.Items, BK);
                    }
                }
            }

        }

        /// <summary>
        /// Edits the selected coupler in place. Its header is refreshed only when the dialog is
        /// confirmed and SWC.UpdateBK succeeds.
        /// </summary>
        private void cbVerbindungEigenschaftenÄndern_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (tvDevices.SelectedItem == null)
                return;
            TreeViewItem TVBK = (TreeViewItem)this.tvDevices.SelectedItem;
            if (TVBK.Tag is Buskoppler)
            {
                Buskoppler BK = (Buskoppler)TVBK.Tag;
                WinBuskopplerInfoEdit WB = new WinBuskopplerInfoEdit(this);

                if (WB.ShowModal(Window1Res.TitleVerbindungskonfigEdit, BK))
                {
                    if (this.SWC.UpdateBK(BK) == null)
                    {
                        this.UpdateTreeEntry(TVBK, BK);
                    }
                }
            }
        }


        private void cbVerbindungEigenschaftenÄndern_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Like every CanExecute handler here, it returns without setting CanExecute when
            // nothing is selected, which leaves the default of false.
            if (tvDevices.SelectedItem == null)
            {
                return;
            }
            if (DeviceTreeIsReadOnly)
            {
                e.CanExecute = false;
                return;
            }

            TreeViewItem TV = (TreeViewItem)this.tvDevices.SelectedItem;
            if (TV.Tag is SWCOM.Buskoppler)
            {
                e.CanExecute = true;
            }
            else
                e.CanExecute = false;
        }

        private void cbVerbindungHinzufügen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (tvDevices.SelectedItem == null)
            {
                return;
            }
            if (DeviceTreeIsReadOnly)
            {
                e.CanExecute = false;
                return;
            }

            TreeViewItem TV = (TreeViewItem)this.tvDevices.SelectedItem;
            if (TV.Tag is SWCOM.Datensammler)
            {
                e.CanExecute = true;
            }
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Removes the selected coupler after confirmation; Cancel is also the dialog's default
        /// answer. The tree item is removed first, then the coupler is removed from SWC without
        /// checking the result, and the tree is marked changed. The cast relies on CanExecute
        /// allowing only couplers.
        /// </summary>
        private void cbVerbindungEntfernen_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            if (tvDevices.SelectedItem == null)
                return;
            TreeViewItem TVBK = (TreeViewItem)this.tvDevices.SelectedItem;
            Buskoppler BK = (Buskoppler)TVBK.Tag;


            if (System.Windows.MessageBox.Show(String.Format(Geraete_Manager.Window1Res.ConfirmationVerbindungEntfernen, BK.Name),
                                                Geraete_Manager.Window1Res.HeaderBitteBestätigen,
                                                MessageBoxButton.OKCancel,
                                                MessageBoxImage.Warning,
                                                MessageBoxResult.Cancel) == MessageBoxResult.Cancel)
            {
                return;
            }



            (TVBK.Parent as TreeViewItem).Items.Remove(TVBK);
            this.SWC.RemoveBK(BK);

            this.DeviceTreeChanged = true;

        }

        private void cbVerbindungEntfernen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (tvDevices.SelectedItem == null)
            {
                return;
            }
            if (DeviceTreeIsReadOnly)
            {
                e.CanExecute = false;
                return;
            }

            TreeViewItem TV = (TreeViewItem)this.tvDevices.SelectedItem;
            if (TV.Tag is SWCOM.Buskoppler)
            {
                e.CanExecute = true;
            }
            else
                e.CanExecute = false;
        }

        private void cbGerätHinzufügen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ExecGerätHinzufügen();
        }

        /// <summary>
        /// Adds one device to the selected coupler, using the collector's next free device ID. Only
        /// couplers whose numeric Typ is below 1000 are handled, creating a Gerät_PNET; for any
        /// other type nothing happens. After a confirmed dialog and a successful SWC.AddGR, the
        /// item is added and an existing config control is told to refresh its device info.
        /// </summary>
        private void ExecGerätHinzufügen()
        {
            TreeViewItem TVBK = (TreeViewItem)tvDevices.SelectedItem;
            if (TVBK.Tag is Buskoppler)
            {
                Datensammler DS = (TVBK.Parent as TreeViewItem).Tag as Datensammler;
                Buskoppler BK = (Buskoppler)TVBK.Tag;
                if ((ushort)BK.Typ < 1000)
                {
                    Gerät_PNET GR = new Gerät_PNET(BK, DS.getNextFreeGRid(), 0, 0, 0, (byte)255);
                    WinGeräteInfoEdit WB = new WinGeräteInfoEdit(this, SWC);
                    if (WB.ShowModal(WinGeraeteInfoEditRes.TitleGerätHinzufügen, GR, DeviceEditMode.Add))
                    {
                        if (this.SWC.AddGR(GR, BK) == null)
                        {
                            this.AddTreeEntry(TVBK.Items, GR);
                            if (GR.ConfigControl != null)
                                ((IConfigControl)GR.ConfigControl).UpdateGerätInfo();
                        }
                    }
                }

           }
        }

        /// <summary>
        /// Finds the tree item that shows a model object. Collectors are matched by ID and couplers
        /// by isEqual. Devices are matched by their coupler's isEqual plus their own ID, so device
        /// IDs are compared within one coupler. Returns null for other types or when no item
        /// matches.
        /// </summary>
        private TreeViewItem FindTreeViewItemFromDevice(object Device)
        {

            if (Device is Datensammler)
            {
                SWCOM.Datensammler DS = Device as Datensammler;
                foreach (TreeViewItem TV in tvDevices.Items)
                {
                    if ((TV.Tag as Datensammler).ID == DS.ID)
                        return TV;
                }
                return null;
            }
            
            if (Device is Buskoppler)
            {
                SWCOM.Buskoppler BK = Device as Buskoppler;
                // Suche nach dem TreeViewItem des Buskopplers
                foreach (TreeViewItem TVDS in tvDevices.Items)
                {
                    foreach (TreeViewItem TVBK in TVDS.Items)
                    {
                        if ((TVBK.Tag as Buskoppler).isEqual(BK))
                            return TVBK;
                    }
                }
                return null;
            }

            if (Device is Gerät)
            {
                SWCOM.Gerät GR = Device as Gerät;
                // Suche nach dem TreeViewItem des Gerätes
                foreach (TreeViewItem TVDS in tvDevices.Items)
                {
                    foreach (TreeViewItem TVBK in TVDS.Items)
                    {
                        foreach (TreeViewItem TVGR in TVBK.Items)
                        {
                            Gerät GR_DEV = TVGR.Tag as Gerät;
                            if ((GR_DEV.BK.isEqual(GR.BK)) &&
                                (GR_DEV.ID == GR.ID))
                                return TVGR;
                        }
                    }
                }
                return null;
            }
            return null;
        }


        private void cbGerätHinzufügen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (tvDevices.SelectedItem == null)
            {
                return;
            }
            if (this.DeviceTreeIsReadOnly)
            {
                e.CanExecute = false;
                return;
            }

            TreeViewItem TVBK = (TreeViewItem)this.tvDevices.SelectedItem;
            Buskoppler BK = TVBK.Tag as Buskoppler;
            // Adding is allowed on couplers for which Buskoppler.isPNETBusKoppler is true, or on
            // any coupler that has no devices yet. ExecGerätHinzufügen still requires Typ below
            // 1000.
            if ((BK != null) && (Buskoppler.isPNETBusKoppler(BK.Typ) || (BK.GRList.Count == 0)))
            {
                e.CanExecute = true;
            }
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Returns the direct child item of a coupler item whose device has the same ID, or null if
        /// none matches.
        /// </summary>
        private TreeViewItem FindGRinBKTree(TreeViewItem BK_Tree, Gerät GR)
        {
            foreach (TreeViewItem TV in BK_Tree.Items)
            {
                if (((Gerät)TV.Tag).ID == GR.ID)
                {
                    return TV;
                }
            }
            return null;
        }


        private void cbGeräteSuchen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ExecGeräteSuchen();
        }

        /// <summary>
        /// Runs a bus scan on the selected coupler. The dialog receives the devices already in the
        /// coupler's tree and hands back, by ref, the list to apply. Each returned device is added
        /// through SWC.AddGR; if SWC reports that it already exists, its item is looked up by ID
        /// and the device is updated instead. Devices that SWC knows but this coupler's tree lacks
        /// are skipped without a message. All other errors are collected, one line each, into a
        /// single message.
        /// </summary>
        private void ExecGeräteSuchen()
        {


            TreeViewItem TVBK = (TreeViewItem)this.tvDevices.SelectedItem;
            if (TVBK.Tag is Buskoppler)
            {
                Buskoppler BK = (Buskoppler)TVBK.Tag;

                WB = new WinBusScan(String.Format(Geraete_Manager.Window1Res.TitleBuscan, BK.Name), SWC, BK, 100, 999, 0);
                WB.Owner = this;
                List<Gerät> AddGRList = new List<Gerät>();
                foreach (TreeViewItem TVGR in TVBK.Items)
                {
                    Gerät g = (Gerät)TVGR.Tag;
                    AddGRList.Add(g);
                }
                // Nothing is applied when the dialog is not confirmed.
                if (WB.ShowModal(ref AddGRList))
                {

                    String s = String.Empty;
                    foreach (Gerät GR in AddGRList)
                    {
                        Exception Ex = this.SWC.AddGR(GR, BK);
                        if (Ex == null)
                        {
                            this.AddTreeEntry(TVBK.Items, GR);
                        }
                        else if (Ex is FN_GRAllreadyExistsInDevicetreeException)
                        {
                            TreeViewItem TVGR = FindGRinBKTree(TVBK, GR);
                            if (TVGR == null)   // unbekanntes Gerät im Gerätebaum gefunden
                                continue;
                            Ex = this.SWC.UpdateGR(GR, BK);
                            if (Ex == null)
                            {
                                this.UpdateTreeEntry(TVGR, GR);
                            }
                        }

                        if (Ex != null)
                        {
                            s += Ex.Message + "\n";
                        }
                    }
                    if (s != String.Empty)
                    {
                        System.Windows.MessageBox.Show(String.Format(Geraete_Manager.Window1Res.FehlerBeimHinzufügenGefundenerGeräte, s), 
                                                       Window1Res.TitleTextErrorMsg,
                                                       MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                    TVBK.IsExpanded = true;
                }
            }
        }

        private void cbGeräteSuchen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (tvDevices.SelectedItem == null)
            {
                return;
            }
            if (DeviceTreeIsReadOnly)
            {
                e.CanExecute = false;
                return;
            }

            TreeViewItem TV = (TreeViewItem)this.tvDevices.SelectedItem;
            if (TV.Tag is Buskoppler)
            {
                e.CanExecute = true;
            }
            else
                e.CanExecute = false;
        }


        /// <summary>
        /// Removes the selected device after confirmation: first from the tree, then from SWC by
        /// device ID and coupler, and marks the tree as changed. The cast relies on CanExecute
        /// allowing only devices.
        /// </summary>
        private void cbGerätEntfernen_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            if (tvDevices.SelectedItem == null)
                return;
            TreeViewItem TVGR = (TreeViewItem)this.tvDevices.SelectedItem;
            Gerät GR = (Gerät)TVGR.Tag;


            if (System.Windows.MessageBox.Show(String.Format(Geraete_Manager.Window1Res.ConfirmationGerätEntfernen, GR.Name), 
                                               Geraete_Manager.Window1Res.HeaderBitteBestätigen, 
                                               MessageBoxButton.OKCancel,
                                               MessageBoxImage.Warning,
                                               MessageBoxResult.Cancel) == MessageBoxResult.Cancel)
            {
                return;
            }

            (TVGR.Parent as TreeViewItem).Items.Remove(TVGR);
            this.SWC.RemoveGR(GR.ID, GR.BK);
            this.DeviceTreeChanged = true;
        }

        private void cbGerätEntfernen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (tvDevices.SelectedItem == null)
            {
                return;
            }
            if (DeviceTreeIsReadOnly)
            {
                e.CanExecute = false;
                return;
            }

            TreeViewItem TV = (TreeViewItem)this.tvDevices.SelectedItem;
            if (TV.Tag is SWCOM.Gerät)
            {
                e.CanExecute = true;
            }
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Edits the selected device. As with adding, this works only for couplers with a numeric
        /// Typ below 1000, where the device is cast to Gerät_PNET. The item and its config control
        /// are refreshed only after a confirmed dialog and a successful SWC.UpdateGR.
        /// </summary>
        private void cbGerätEigenschaftenÄndern_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            TreeViewItem TVGR = (TreeViewItem)this.tvDevices.SelectedItem;
            if (TVGR.Tag is Gerät)
            {
                Buskoppler BK = (TVGR.Parent as TreeViewItem).Tag as Buskoppler;
                if ((ushort)BK.Typ < 1000)
                {
                    Gerät_PNET GR_PNET = (Gerät_PNET)TVGR.Tag;
                    WinGeräteInfoEdit WB = new WinGeräteInfoEdit(this, SWC);
                    if (WB.ShowModal(WinGeraeteInfoEditRes.TitleGerätEigenschaftenÄndern, GR_PNET, DeviceEditMode.Update))
                    {
                        if (this.SWC.UpdateGR(GR_PNET, BK) == null)
                        {
                            this.UpdateTreeEntry(TVGR, GR_PNET);
                            if (GR_PNET.ConfigControl != null)
                                ((IConfigControl)GR_PNET.ConfigControl).UpdateGerätInfo();
                        }
                    }
                }
            }
        }

        private void cbGerätEigenschaftenÄndern_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (tvDevices.SelectedItem == null)
            {
                return;
            }
            if (DeviceTreeIsReadOnly)
            {
                e.CanExecute = false;
                return;
            }

            TreeViewItem TV = (TreeViewItem)this.tvDevices.SelectedItem;
            if (TV.Tag is SWCOM.Gerät)
            {
                e.CanExecute = true;
            }
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Saves the tree and reports progress and result in status bar 2. SaveTree has already
        /// shown a message box if saving failed.
        /// </summary>
        private void cbGerätebaumspeichern_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.ShowStatusText2(Geraete_Manager.Window1Res.StatusTextGerätebaumWirdGespeichert, AnzeigeMode.INFO);

            if (this.SaveTree() == null)
            {
                this.ShowStatusText2(Geraete_Manager.Window1Res.StatusTextGerätebaumErfolgreichGespeichert, AnzeigeMode.OK);
            }
            else
                this.ShowStatusText2(Geraete_Manager.Window1Res.StatusTextFehlerBeiSpeichernDesGerätebaums, AnzeigeMode.ERROR);
        }

        /// <summary>
        /// Enabled only for an editable tree with unsaved changes. Unlike the other handlers, it
        /// does not need a selection.
        /// </summary>
        private void cbGerätebaumspeichern_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (DeviceTreeIsReadOnly)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = DeviceTreeChanged;
        }

        /// <summary>
        /// Shows the IDs of the item's collector, coupler and device in status bar 2, using the
        /// format strings in Window1Res. Null items are ignored.
        /// </summary>
        private void ShowInfo(TreeViewItem M)
        {
            if (M == null) return;

            if (M.Tag is Gerät)
            {
                SWCOM.Gerät GR = M.Tag as Gerät;
                Buskoppler BK = GR.BK;
                ShowStatusText2(String.Format(
                    Window1Res.GR_Info, BK.DS.ID, BK.ID, GR.ID),
                    AnzeigeMode.INFO);
            }
            else if (M.Tag is Buskoppler)
            {
                SWCOM.Buskoppler BK = M.Tag as Buskoppler;
                ShowStatusText2(String.Format(
                    Window1Res.BK_Info, BK.DS.ID, BK.ID),
                    AnzeigeMode.INFO);
            }
            else if (M.Tag is Datensammler)
            {
                SWCOM.Datensammler DS = M.Tag as Datensammler;
                ShowStatusText2(String.Format(
                    Window1Res.DS_Info, DS.ID),
                    AnzeigeMode.INFO);
            }
        }

        /// <summary>
        /// Swaps the panel in gControl to match the selection. Devices get their config control
        /// from GM_Tools.showConfigControl, and its two status events are routed to the status
        /// bars. Collectors and couplers get a FirstHelpControl that is created once and cached in
        /// their ConfigControl, so its hyperlink handler is attached only once.
        /// </summary>
        private void tvDevices_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem TVGR = (TreeViewItem)tvDevices.SelectedItem;

            ShowInfo(TVGR);

            // Removing the selected item clears the selection (TVGR null): the panel is cleared below.
            if (TVGR?.Tag is Gerät)
            {
                SWCOM.Gerät GR = (Gerät)TVGR.Tag;
                // Detaches the status handlers from the control currently shown, so a control that
                // is shown again does not end up with the handlers attached twice.
                if ((gControl.Children.Count > 0) && ((gControl.Children[0]) is IConfigControl))
                {
                    IConfigControl CC = (IConfigControl)gControl.Children[0];
                    CC.StatusMessageRequest -= new StatusMessageRequestEventHandler(C_StatusMessageRequest);
                    CC.StatusMessage2Request -= new StatusMessageRequestEventHandler(C_StatusMessage2Request);
                }

                // Service mode follows /SERVICE and is set on every selection, before the control
                // is shown.
                GR.ServiceModeActive = cml_Service;
                // showConfigControl receives gControl and returns the control as IConfigControl or
                // null. Only a non-null result gets the status handlers.
                IConfigControl C=GM_Tools.showConfigControl(this.gControl, this.SWC, GR);
                if (C != null)
                {
                    C.StatusMessageRequest += new StatusMessageRequestEventHandler(C_StatusMessageRequest);
                }


                if (C != null)
                {
                    C.StatusMessage2Request += new StatusMessageRequestEventHandler(C_StatusMessage2Request);
                }

            }
            else if (TVGR?.Tag is SWCOM.Datensammler)
            {
                FirstHelpControl FHC;
                SWCOM.Datensammler DS = (Datensammler)TVGR.Tag;
                gControl.Children.Clear();
                if (DS.ConfigControl == null)
                {
                    // For a collector's help control, the second flag is always false and the
                    // first is true only when the tree is editable.
                    FHC = new FirstHelpControl(!DeviceTreeIsReadOnly, false);
                    DS.ConfigControl = FHC;
                    FHC.HyperlinkClicked += new HyperlinkClickedEventHandler(FHC_HyperlinkClicked);

                }
                else
                    FHC = DS.ConfigControl as FirstHelpControl;

                gControl.Children.Add(FHC);
            }
            else if (TVGR?.Tag is SWCOM.Buskoppler)
            {
                FirstHelpControl FHC;
                SWCOM.Buskoppler BK = (Buskoppler)TVGR.Tag;
                gControl.Children.Clear();
                if (BK.ConfigControl == null)
                {
                    // For a coupler's help control, both flags follow whether the tree is
                    // editable.
                    FHC=new FirstHelpControl(!DeviceTreeIsReadOnly, !DeviceTreeIsReadOnly);
                    BK.ConfigControl = FHC;
                    FHC.HyperlinkClicked += new HyperlinkClickedEventHandler(FHC_HyperlinkClicked);
                }
                else
                    FHC = BK.ConfigControl as FirstHelpControl;

                gControl.Children.Add(FHC);
            }
            else
            {
                gControl.Children.Clear();
            }
        }

        /// <summary>
        /// Returns the first top-level item tagged with a collector, or null if there is none.
        /// </summary>
        TreeViewItem GetItemVerbindungen()
        {
            foreach (TreeViewItem TVDS in tvDevices.Items)
            {
                if (TVDS.Tag is Datensammler)
                {
                    return TVDS;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the action chosen in a help control. AddConnection first selects the first
        /// collector, because ExecVerbindungHinzufügen works on the selection. AddDevice and
        /// FindDevices act on whatever is currently selected.
        /// </summary>
        void FHC_HyperlinkClicked(HelpcontrolHyperlinkAction Action)
        {
            switch (Action)
            {
                case HelpcontrolHyperlinkAction.AddConnection:
                    TreeViewItem TVDS = GetItemVerbindungen();
                    if (TVDS != null)
                        TVDS.IsSelected = true;
                    ExecVerbindungHinzufügen();
                    break;
                case HelpcontrolHyperlinkAction.AddDevice:
                    ExecGerätHinzufügen();
                    break;
                case HelpcontrolHyperlinkAction.FindDevices:
                    ExecGeräteSuchen();
                    break;
            }
        }



        /// <summary>
        /// Handlers for the two status events of a config control. They always return true.
        /// </summary>
        Boolean C_StatusMessageRequest(String Message, TalriTra.AnzeigeMode Mode)
        {
            this.ShowStatusText(Message, Mode);
            return true;
        }

        Boolean C_StatusMessage2Request(String Message, TalriTra.AnzeigeMode Mode)
        {
            this.ShowStatusText2(Message, Mode);
            return true;
        }

        private void cbBeenden_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        private void cbBeenden_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Records the save state of every device config control (active, changed or saved) in a
        /// list. If at least one is not saved, ParamchangedSaveDialog shows the whole list and its
        /// result decides; a dialog closed without a result counts as false. For example, three
        /// devices with controls, one with changed parameters, give NotSaved = 1 and a dialog
        /// listing all three. Returns true when nothing is unsaved.
        /// </summary>
        private Boolean CheckConfigSaved()
        {
            ObservableCollection<ConfigControlListEntry> LL = new ObservableCollection<ConfigControlListEntry>();
            int NotSaved = 0;
            foreach (TreeViewItem TVDS in tvDevices.Items)
            {
                SWCOM.Datensammler DS = TVDS.Tag as SWCOM.Datensammler;
                foreach (TreeViewItem TVBK in TVDS.Items)
                {
                    SWCOM.Buskoppler BK = TVBK.Tag as SWCOM.Buskoppler;
                    foreach (TreeViewItem TVGR in TVBK.Items)
                    {
                        SWCOM.Gerät GR = TVGR.Tag as SWCOM.Gerät;
                        if ((GR.ConfigControl != null) && (GR.ConfigControl is IConfigControl))
                        {
                            IConfigControl CC = GR.ConfigControl as IConfigControl;
                            SaveStatusEntry SS;
                            // An active control counts as unsaved even when no parameters have
                            // changed.
                            if (CC.ConfigControlActive)
                            {
                                SS = new SaveStatusEntry(SaveStatus.ConfigControlActive);
                                NotSaved++;
                            }
                            else if (CC.ParameterGeändert)
                            {
                                SS = new SaveStatusEntry(SaveStatus.NotSaved);
                                NotSaved++;
                            }
                            else
                                SS = new SaveStatusEntry(SaveStatus.Saved);

                            ConfigControlListEntry SCE = new ConfigControlListEntry(CC, SS);
                            LL.Add(SCE);
                        }
                    }
                }
            }
            if (NotSaved > 0)
            {
                ParamchangedSaveDialog PSD = new ParamchangedSaveDialog(LL);
                PSD.Owner = this;
                return PSD.ShowDialog().GetValueOrDefault();
            }
            else
                return true;
        }

        /// <summary>
        /// Asks about unsaved tree edits. Cancel, or any other answer, keeps the window open; No
        /// discards the edits; Yes saves and keeps the window open only if saving failed. The
        /// config check runs afterwards in every case and can also cancel, even after the first
        /// step already cancelled.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (DeviceTreeChanged)
            {
                MessageBoxResult Res = System.Windows.MessageBox.Show(Geraete_Manager.Window1Res.QuestionEinstellungenGeändert, 
                    Window1Res.HeaderBitteBestätigen, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
                switch (Res)
                {
                    case MessageBoxResult.Cancel:
                        {
                            e.Cancel = true;
                            break;
                        }
                    case MessageBoxResult.No:
                        {
                            e.Cancel = false;
                            break;
                        }
                    case MessageBoxResult.Yes:
                        {
                            Exception Ex = this.SaveTree();
                            e.Cancel = (Ex != null);
                            break;
                        }
                    default:
                        e.Cancel = true;
                        break;
                }
            }
            if (!CheckConfigSaved())
            {
                e.Cancel = true;
            }

            // Only an actual close resets the window state to Normal before Window_Closed stores
            // its bounds.
            if (!e.Cancel)
                WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Clicks on gControl pass focus to the config control found among its visual children. The
        /// event is marked handled for every sender.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //Focus auf Config-Control setzen
            if (sender == gControl)
            {
                UIElement UI = FWTools.GetVisualChild<UIElement>(gControl);
                if (UI is IConfigControl)
                {
                    (UI as IConfigControl).SetFocus();
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Refreshes the ID info in status bar 2 on a click, even when the selection did not
        /// change.
        /// </summary>
        private void tvDevices_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem TVGR = (TreeViewItem)tvDevices.SelectedItem;
            ShowInfo(TVGR);
        }

        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
        }



        /// <summary>
        /// Saves the window's current size and position to the user settings, then stops SWC.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Geraete_Manager.Properties.Settings.Default.GM_Width = this.ActualWidth;
            Geraete_Manager.Properties.Settings.Default.GM_Height = this.ActualHeight;
            Geraete_Manager.Properties.Settings.Default.GM_Top = Top;
            Geraete_Manager.Properties.Settings.Default.GM_Left = this.Left;
            Geraete_Manager.Properties.Settings.Default.Save();

            SWC.Stop();
        }
        #endregion Menucommands

        private void cbShowHelp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (System.IO.File.Exists(Helpfile))
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        private void cbShowHelp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens the help file at topic ID 1 through the Windows Forms help API.
            System.Windows.Forms.Help.ShowHelp(null, Helpfile, System.Windows.Forms.HelpNavigator.TopicId, "1");
        }

        private void cbShowInfo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens the info RTF file with Wordpad.exe via swtools.ShowTextfile.
            swtools.ShowTextfile(InfoFilename,"Wordpad.exe");
        }

        private void cbShowInfo_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = File.Exists(InfoFilename);
        }
    }
}
