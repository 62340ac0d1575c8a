/*
 * Runs a hidden launcher window that opens a network scan dialog and writes the chosen device, or
 * a no-selection marker, to a text file. Window_Loaded sets the UI culture, reads command-line
 * switches into the filter and deep-search fields, then starts the timer. The first timer tick
 * hides the window, passes those fields to the dialog, writes the result file and closes.
 */
using Network_Tools;
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;

namespace GalleVex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        DispatcherTimer Timer = new DispatcherTimer();
        Network_Scan_Window nws;
        string cml_Culture = "";
        bool clFilterEMPQ2300 = false;
        bool clFilterEMMC2200 = false;
        bool clFilterPQM1588 = false;
        bool clDeepSearch = false;

        public MainWindow()
        {
            InitializeComponent();

            // The interval is one tick (100 ns), so the dialog opens almost at once, but from the
            // dispatcher after Window_Loaded has finished.
            Timer.Interval = new TimeSpan(1);
            Timer.Tick += Timer_Tick;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            Hide();
            // Stopping at once keeps this single tick from opening a second dialog.
            Timer.Stop();
            nws = new Network_Tools.Network_Scan_Window();
            nws.Setup(clDeepSearch, clFilterEMMC2200, clFilterEMPQ2300, clFilterPQM1588);
            bool? dialogResult = nws.ShowDialog();
            // The directory is created before either branch writes the file into it.
            if (!Directory.Exists(SWTOOLS.swtools.GetCommonDocumentsDirForThisApplication()))
                Directory.CreateDirectory(SWTOOLS.swtools.GetCommonDocumentsDirForThisApplication());

            string fName = SWTOOLS.swtools.ibksl(SWTOOLS.swtools.GetCommonDocumentsDirForThisApplication()) + "SelectedDevice.txt";
            if (dialogResult == true)
            {
                // The MAC is written as 12 uppercase hex digits padded with zeros, e.g. 0x1A2B
                // becomes 000000001A2B.
                string deviceString = "MAC=" + string.Format("{0:X12}", nws.SelectedDevice.MacAddr) + ";IP=" + nws.SelectedDevice.IPAddr + ";TYP=" + nws.SelectedDevice.TypNr + ";SERNO=" + nws.SelectedDevice.SerNr + ";NAME=" + nws.SelectedDevice.Name;
                File.WriteAllText(fName, deviceString);

                Close();
            }
            else
            {
                // The file is rewritten on cancel too, so a reader never finds a previous
                // selection.
                File.WriteAllText(fName, "NO SELECTION!");
                Close();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            cml_Culture = TalriTra.FTools.GetSpracheAusRegistry();
            Infralution.Localization.Wpf.CultureManager.UICulture = new System.Globalization.CultureInfo(cml_Culture);

            CheckComandLineParams();
            Timer.Start();
        }
        void CheckComandLineParams()
        {
            string commandLine = Environment.CommandLine;
            SWTOOLS.swtools.MoveEintrag(ref commandLine, "/");
            string[] split = commandLine.Split(new char[] { '/' });


            foreach (string s in split)
            {
                // Matching ignores case, e.g. "/filter_pqm1588=true " trims and uppercases to end
                // in TRUE, while any other ending sets the flag false.
                string sTrim = s.Trim().ToUpper();
                if (sTrim.StartsWith("FILTER_EMPQ2300"))
                {
                    clFilterEMPQ2300 = sTrim.EndsWith("TRUE");
                }
                else if (sTrim.StartsWith("FILTER_EMMC2200"))
                {
                    clFilterEMMC2200 = sTrim.EndsWith("TRUE");
                }
                else if (sTrim.StartsWith("FILTER_PQM1588"))
                {
                    clFilterPQM1588 = sTrim.EndsWith("TRUE");
                }
                else if (sTrim.StartsWith("DEEPSEARCH"))
                {
                    // DEEPSEARCH turns deep search on whatever follows it, and nothing here turns
                    // it off.
                    clDeepSearch = true;
                }
            }
        }
    }
}
