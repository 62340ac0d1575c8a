/*
 * Code-behind for a WPF dialog that scans an IPv4 address range for devices through a Network_Scan
 * instance and lets the user pick one. The user picks a network adapter, which fills the range
 * boxes, and sets the filter or deep-search options; bStartScan_Click then checks the range and
 * starts the scan. Scanner callbacks are posted to the UI dispatcher, where found devices go into
 * the bound ScanInfos collection. Results persist in MAC_Scan.txt: they are loaded when the window
 * opens and saved when it closes. Accepting returns the selected device and the scanner's result
 * list to the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using SWTOOLS;

namespace Network_Tools
{
	public delegate void DeviceFound_EventHandler( ScanInfo Scaninfo );
	/// <summary>
	/// The scanner receives the handler's return value; here it is the Abbruch flag, so it becomes
	/// true once the dialog is cancelled.
	/// </summary>
	public delegate bool Progress_EventHandler( ScanInfo Scaninfo, uint CountReady, uint CountAll );
	public delegate void ScanCompleted_EventHandler( List< ScanInfo > Scaninfos );

	/// <summary>
	/// Interaction logic for Network_Scan_Window.xaml
	/// </summary>
	public partial class Network_Scan_Window : Window
	{
		#region Fields

		public ScanInfo SelectedDevice;
		public List<ScanInfo> FoundDevices;

		/// <summary>
		/// Bound collection shown in lbOutput; kept alongside NS.Scaninfos, which holds the
		/// scanner's own results and is the list that is saved and returned.
		/// </summary>
		private ObservableCollection<ScanInfo> ScanInfos;

		private Network_Scan NS;

		private List<NetworkInfo> NetworkInfos;

		private NetworkInfo AktNetworkInfo;

		private bool ScanInProgress;

		/// <summary>
		/// Set only by cbCancel_Executed and reported back to the scanner by NS_Progress.
		/// </summary>
		private bool Abbruch;

		#endregion // Fields
  
		#region Constructor
		
		public Network_Scan_Window()
		{
			InitializeComponent();

			ScanInfos = new ObservableCollection<ScanInfo>();

			NS = new Network_Scan();

			NS.Progress += NS_Progress;
			NS.ScanCompleted += NS_ScanCompleted;
			NS.DeviceFound += NS_DeviceFound;

			NetworkTools.GetNetworkInfo( out NetworkInfos );
			foreach ( var item in NetworkInfos )
			{
				cbNetworkCards.Items.Add( item );
			}
			// Selecting the first adapter fills the range boxes below with its network and
			// broadcast addresses.
			cbNetworkCards.SelectedIndex = 0;
			
			AktNetworkInfo = cbNetworkCards.SelectedItem as NetworkInfo;
			cbFilterEMMC2200.IsChecked = true;
			cbFilterEMPQ2300.IsChecked = true;
			tbMinIPAddr.Text = NetworkTools.GetNetworkAddress( AktNetworkInfo.IPAddress, AktNetworkInfo.SubNetMask ).ToString();
			tbMaxIPAddr.Text = NetworkTools.GetBroadcastAddress( AktNetworkInfo.IPAddress, AktNetworkInfo.SubNetMask ).ToString();

			lbOutput.Items.Clear();
			// Keeps the list sorted ascending by IPAddr_int whatever order devices arrive in.
			lbOutput.Items.SortDescriptions.Add( new System.ComponentModel.SortDescription( "IPAddr_int", System.ComponentModel.ListSortDirection.Ascending ) );
			lbOutput.ItemsSource = ScanInfos;

			// Runs after the range texts are set, because the TextChanged handlers for the range
			// boxes clear both result lists.
			LoadScan();

			SetFilterCBs( cbDeepSearch.IsChecked == true );

			var assemblyName = swtools.GetMainAssemblyName();
			if ( assemblyName != null )
			{
				this.Title = string.Format( Properties.Resources.Title, assemblyName.Version.ToString() );
			}
		}

		/// <summary>
		/// Checks deep search first and the filters after it, so a checked filter can clear deep
		/// search again through cbFilter_Checked.
		/// </summary>
		public void Setup( bool DeepSearch_checked, bool FilterEMMC2200_Checked, bool FilterEMPQ2300_Checked, bool FilterPQM1588_Checked )
		{
			cbDeepSearch.IsChecked = DeepSearch_checked;
			cbFilterEMMC2200.IsChecked = FilterEMMC2200_Checked;
			cbFilterEMPQ2300.IsChecked = FilterEMPQ2300_Checked;
			cbFilterPQM1588.IsChecked = FilterPQM1588_Checked;
		}

		#endregion // Constructor

		#region Properties

		public static RoutedCommand Cancel = new RoutedCommand();
		public static RoutedCommand Accept = new RoutedCommand();

		#endregion // Properties
		
		#region Events

		private void NS_ScanCompleted( List< ScanInfo > ScanInfos )
		{
			// Every scanner callback is posted with BeginInvoke, so control updates run on the
			// dispatcher thread whichever thread raised the callback.
			Application.Current.Dispatcher.BeginInvoke( DispatcherPriority.Normal, new Action( () => 
			{
				DoScanQuitActions();
			} ) );
		}

		private bool NS_Progress( ScanInfo ti, uint CountReady, uint CountAll )
		{
			Application.Current.Dispatcher.BeginInvoke( DispatcherPriority.Normal, new Action( () => 
			{
				tbStatus_Bottom.Text = string.Format( Properties.Resources.Ermittle_MACAdresse_von_IPAdresse_0_1_von_2, ti.IPAddr, CountReady, CountAll );
			} ) );
			return Abbruch;
		}

		private void NS_DeviceFound( ScanInfo Scaninfo )
		{
			Application.Current.Dispatcher.BeginInvoke( DispatcherPriority.Normal, new Action( () => 
			{
				ScanInfos.Add( Scaninfo );
			} ) );
		}

		private void bStartScan_Click( object sender, RoutedEventArgs e )
		{
			// Commas become dots and spaces are removed, so "192,168,1,0" parses as 192.168.1.0.
			tbMinIPAddr.Text = tbMinIPAddr.Text.Replace( ',', '.' );
			tbMaxIPAddr.Text = tbMaxIPAddr.Text.Replace( ',', '.' );
			tbMinIPAddr.Text = tbMinIPAddr.Text.Replace( " ", "" );
			tbMaxIPAddr.Text = tbMaxIPAddr.Text.Replace( " ", "" );

			IPAddress MinIPAddr;
			if ( false == IPAddress.TryParse( tbMinIPAddr.Text, out MinIPAddr ) )
			{
				MessageBox.Show( Properties.Resources.Ungültige_min_IPAdresse, Properties.Resources.FEHLER, MessageBoxButton.OK, MessageBoxImage.Stop );
				return;
			}

			IPAddress MaxIPAddr;
			if ( false == IPAddress.TryParse( tbMaxIPAddr.Text, out MaxIPAddr ) )
			{
				MessageBox.Show( Properties.Resources.Ungültige_max_IPAdresse, Properties.Resources.FEHLER, MessageBoxButton.OK, MessageBoxImage.Stop );
				return;
			}

			// A reversed range is swapped and written back to the boxes rather than rejected.
			if ( MinIPAddr.GetUIntValue() > MaxIPAddr.GetUIntValue() )
			{
				var tmp = MaxIPAddr;
				MaxIPAddr = MinIPAddr;
				MinIPAddr = tmp;
				tbMinIPAddr.Text = MinIPAddr.ToString();
				tbMaxIPAddr.Text = MaxIPAddr.ToString();
			}

			uint AnzahlAdressen = MaxIPAddr.GetUIntValue() - MinIPAddr.GetUIntValue();
			if ( AnzahlAdressen > 65536 )
			{
				MessageBox.Show( Properties.Resources.Der_Adressbereich_ist_zu_groß_Bitte_reduzieren_Sie_den_Adressbereich, Properties.Resources.FEHLER, MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel );
				return;
			}

			if ( AnzahlAdressen > 8192 )
			{
				// Estimate of 5 seconds per 512 addresses in whole blocks: 65535 / 512 = 127,
				// times 5 gives 635.
				uint remTime = ( AnzahlAdressen / 512 ) * 5;
				if ( MessageBoxResult.Cancel == MessageBox.Show( string.Format( Properties.Resources.Die_Scandauer_wird_voraussichtlich_0_Minuten_betragen, swtools.SekToMinSek( remTime ) ), Properties.Resources.WARNUNG, MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel ) )
				{
					return;
				}
			}

			// Deep search over more than 256 addresses needs the user to confirm with Yes; No
			// aborts.
			if ( ( ( cbDeepSearch.IsChecked == true ) && ( AnzahlAdressen > 256 ) ) && ( MessageBoxResult.No == MessageBox.Show( Properties.Resources.Adressbereich_für_DeepSearch_zu_groß, Properties.Resources.WARNUNG, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.Cancel ) ) )
			{
				return;
			}

			// Now start scan:

			dpScanSetup.IsEnabled = false;
			dpNetworkCard.IsEnabled = false;
			bStartScan.Visibility = System.Windows.Visibility.Collapsed;
			ScanInProgress = true;

			// The earlier text rewrite already cleared both lists through TextChanged, but this
			// line clears ScanInfos even when no text changed.
			ScanInfos.Clear();

			NS.StartScan( MinIPAddr, MaxIPAddr, (bool)cbFilterEMMC2200.IsChecked, (bool)cbFilterEMPQ2300.IsChecked, (bool)cbFilterPQM1588.IsChecked, (bool)cbDeepSearch.IsChecked );

			tbStatus_Bottom.Text = Properties.Resources.Scan_gestartet;
		}

		private void DoScanQuitActions()
		{
			ScanInProgress = false;
			// The count comes from NS.Scaninfos, not from the displayed collection.
			tbStatus_Bottom.Text = string.Format( Properties.Resources.Scan_abgeschlossen_0_Geräte_gefunden, NS.Scaninfos.Count );
			bStartScan.Visibility = System.Windows.Visibility.Visible;
			dpScanSetup.IsEnabled = true;
			dpNetworkCard.IsEnabled = true;
		}

		private bool SaveScan()
		{
			List<string> lines = new List< string >();
			// With no results nothing is written, so an existing file is left unchanged.
			if ( NS.Scaninfos.Count > 0 )
			{

				try
				{
					string Filename = swtools.GetCommonDocumentsDirForThisApplication() + "MAC_Scan.txt";
					if ( !System.IO.Directory.Exists( System.IO.Path.GetDirectoryName( Filename ) ) )
						System.IO.Directory.CreateDirectory( System.IO.Path.GetDirectoryName( Filename ) );

					foreach ( var item in NS.Scaninfos )
					{
						// Only entries with a nonzero MacAddr are saved; the lines are then sorted
						// as strings, not by numeric address.
						if ( item.MacAddr > 0 )
						{
							lines.Add( item.ToString() );
						}
					}
					lines.Sort();
					System.IO.File.WriteAllLines( Filename, lines.ToArray() );
					return true;
				}
				catch ( Exception )
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns false if the file cannot be read, for example on the first run. Lines that
		/// ScanInfo cannot parse are skipped one by one, so the other lines still load.
		/// </summary>
		private bool LoadScan()
		{
			string Filename = swtools.GetCommonDocumentsDirForThisApplication() + "MAC_Scan.txt";
			try
			{
				List< string > lines = System.IO.File.ReadAllLines( Filename ).ToList();
				NS.Scaninfos.Clear();
				foreach ( var item in lines )
				{
					try
					{
						var ti = new ScanInfo( item );
						NS.Scaninfos.Add( ti );
						ScanInfos.Add( ti );
					}
					catch ( Exception )
					{
						continue;
					}
				}
				return true;
			}
			catch ( Exception )
			{
				return false;
			}
		}

		private void tbMinIPAddr_TextChanged( object sender, System.Windows.Controls.TextChangedEventArgs e )
		{
			// Changing the range makes earlier results stale, so both the scanner list and the
			// displayed list are emptied.
			NS.Scaninfos.Clear();
			ScanInfos.Clear();
		}

		private void tbMaxIPAddr_TextChanged( object sender, System.Windows.Controls.TextChangedEventArgs e )
		{
			NS.Scaninfos.Clear();
			ScanInfos.Clear();
		}

		private void Window_Closing( object sender, System.ComponentModel.CancelEventArgs e )
		{
			// Saves on every close, whether the dialog was accepted or cancelled; the result is
			// ignored.
			SaveScan();
		}

		private void cbAccept_Executed( object sender, ExecutedRoutedEventArgs e )
		{
			DoAccept();
		}

		private void DoAccept()
		{
			this.SelectedDevice = (ScanInfo)lbOutput.SelectedItem;
			// Callers get the scanner's whole result list, not only the entries shown or saved.
			this.FoundDevices = NS.Scaninfos;
			this.DialogResult = true;
			Close();
		}

		private void cbAccept_CanExecute( object sender, CanExecuteRoutedEventArgs e )
		{
			e.CanExecute = ( lbOutput.SelectedItem != null );
		}

		private void cbCancel_Executed( object sender, ExecutedRoutedEventArgs e )
		{
			// Scanner progress callbacks that arrive after this return true.
			Abbruch = true;
			this.DialogResult = false;
			Close();
		}

		private void cbCancel_CanExecute( object sender, CanExecuteRoutedEventArgs e )
		{
			e.CanExecute = true;
		}

		#endregion // Events

		private void lbOutput_MouseDoubleClick( object sender, MouseButtonEventArgs e )
		{
			if ( lbOutput.SelectedItem != null )
				DoAccept();
		}

		private void cbNetworkCards_SelectionChanged( object sender, System.Windows.Controls.SelectionChangedEventArgs e )
		{
			AktNetworkInfo = cbNetworkCards.SelectedItem as NetworkInfo;
			// Every adapter change overwrites the range boxes, which also clears the results.
			tbMinIPAddr.Text = NetworkTools.GetNetworkAddress( AktNetworkInfo.IPAddress, AktNetworkInfo.SubNetMask ).ToString();
			tbMaxIPAddr.Text = NetworkTools.GetBroadcastAddress( AktNetworkInfo.IPAddress, AktNetworkInfo.SubNetMask ).ToString();
		}


		private void tbMinMaxIPAddr_PreviewTextInput( object sender, System.Windows.Input.TextCompositionEventArgs e )
		{
			string AllowedChars = "0123456789.," ;
			// Input is rejected unless its text appears as a run inside AllowedChars; commas are
			// allowed because bStartScan_Click turns them into dots.
			if ( AllowedChars.IndexOf( e.Text ) < 0 )
			{
				e.Handled = true;
			}
		}

		private void SetFilterCBs( bool Checked )
		{
			// Deep search and the device filters exclude each other: turning on deep search
			// unchecks and hides all three filters, and turning it off only shows them again,
			// still unchecked.
			if ( Checked )
			{
				cbFilterEMMC2200.IsChecked = false;
				cbFilterEMMC2200.Visibility = System.Windows.Visibility.Hidden;
				cbFilterEMPQ2300.IsChecked = false;
				cbFilterEMPQ2300.Visibility = System.Windows.Visibility.Hidden;
				cbFilterPQM1588.IsChecked = false;
				cbFilterPQM1588.Visibility = System.Windows.Visibility.Hidden;
			}
			else
			{
				cbFilterEMMC2200.Visibility = System.Windows.Visibility.Visible;
				cbFilterEMPQ2300.Visibility = System.Windows.Visibility.Visible;
				cbFilterPQM1588.Visibility = System.Windows.Visibility.Visible;
			}
		}

		private void cbDeepSearch_Checked( object sender, RoutedEventArgs e )
		{
			SetFilterCBs( cbDeepSearch.IsChecked == true );
		}

		private void cbFilter_Checked( object sender, RoutedEventArgs e )
		{
			// Checking any filter turns deep search off, which leaves the filters visible again
			// through SetFilterCBs.
			if ( ( sender as System.Windows.Controls.CheckBox ).IsChecked == true )
			{
				cbDeepSearch.IsChecked = false;
			}
		}
	}
}
