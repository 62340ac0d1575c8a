/*
 * Edits the three S0 inputs, two S0 outputs and the temperature sensor name of an EMPQ_SETTINGS
 * configuration. The constructor loads the metering sources and hands them to both output
 * controls. ShowControl then swaps this control into the parent panel, copies the settings into
 * notifyable working copies, binds the child controls to those copies and clears the change flags.
 * The OK command writes the copies back into Config before HideControl restores the previous panel
 * and raises UserControlClosed, while cancel simply hides, so unconfirmed edits never reach
 * Config. Child controls are looked up by the names "ipcE1" to "ipcE3" and "opcA1" to "opcA2".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;

using TalriTra;
using MelsaLix;
using GARNENO_Interfaces;
using DrameNo;
using SWTOOLS;
using SWCOM;

namespace EMPQ_Control
{
	public partial class ConfigS0_IOs : UserControl, IPartialConfigControl
	{
		#region Public static fields

		/// <summary>
		/// Shared by every instance; the cbOK_Zurück_* and cbAbbruch_Zurück_* handlers below
		/// execute and enable these commands.
		/// </summary>
		public static RoutedCommand OK_Zurück  = new RoutedCommand();
		public static RoutedCommand Abbruch_Zurück = new RoutedCommand();		
		#endregion Public static fields

		#region Private fields
		/// <summary>
		/// Set to true when the constructor could not load the metering sources.
		/// </summary>
		bool InitErrors;
		/// <summary>
		/// The temperature name text box has no HasChanged flag of its own, so its edits are
		/// tracked here through tbTempSensor_Name_TextChanged.
		/// </summary>
		bool TempNameHasChanged = false;

		/// <summary>
		/// Working copies indexed 0..2 for ipcE1..ipcE3 and 0..1 for opcA1..opcA2, filled by
		/// GetCopiesOfParams and written back by AcceptChangedParams.
		/// </summary>
		private S0_Input_Settings_Notifyable[] S0_InputSettings;
		private S0_Output_Settings_Notifyable[] S0_OutputSettings;
		private TempSensor_Settings_Notifyable TempSensor_Settings;


		#endregion Private fields

		#region Public properties

		/// <summary>
		/// The getter is true as soon as any of the five child controls or the temperature name
		/// reports a change. The setter pushes one value to all six flags. The loop counts 3 and 2
		/// must match the named child controls, or FindName yields null and the access throws.
		/// </summary>
		public bool ParameterGeändert
		{
			get
			{
				for (int i = 0; i < 3; i++)
				{
					if ((FindName("ipcE" + (i + 1).ToString()) as S0_InputConfigControl).HasChanged) return true;
				}
		
				for (int i = 0; i < 2; i++)
				{
					if ((FindName("opcA" + (i + 1).ToString()) as S0_OutputConfigControl).HasChanged) return true;
				}
				if(TempNameHasChanged) return true;
				return false;
			}
			set
			{
				// ShowControl sets this to false after binding, so values loaded by the bindings
				// do not count as user edits.
				for (int i = 0; i < 3; i++)
				{
					(FindName("ipcE" + (i + 1).ToString()) as S0_InputConfigControl).HasChanged = value;
				}

				for (int i = 0; i < 2; i++)
				{
					(FindName("opcA" + (i + 1).ToString()) as S0_OutputConfigControl).HasChanged = value;
				}
				TempNameHasChanged = value;
			}
		}
		/// <summary>
		/// Enthält ein Panel, auf dem eine andere Seite angezeigt werden soll, wenn der Benutzer auf die OK oder Abbrechen-Schaltflächen klickt.
		/// </summary>
		public Panel ParentContainer { get; set; }
		/// <summary>
		/// Enthält ein Panel von dem zurück zur aufrufenden Seite gegangen werden kann, wenn der Benutzer auf die OK oder Abbrechen-Schaltflächen klickt.
		/// </summary>
		public Panel ContainerToGoBack { get; set; }
		/// <summary>
		/// Enthält ein Gerät
		/// </summary>
		public Gerät GR { get; set; }
		#endregion Public properties

		#region Construction, Initialization and Loading
		public ConfigS0_IOs()
			: base()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Loads the metering sources for the device type number in the current two-letter
		/// language, wraps each one with Config and shares one collection between both outputs. On
		/// failure it shows the error and leaves the output controls without MPs or Config.
		/// this.Config itself is only set later in ShowControl.
		/// </summary>
		public ConfigS0_IOs(Gerät_PNET GR, EMPQ_SETTINGS Config, SWCOM_Base SWC) : this()
		{
			this.GR = GR;
			List<MPSOURCE> MPSources;
			Exception Ex = SWC.GetMPSources(GR.TypNr, swtools.LangTwoLetter, out MPSources);

			if (Ex == null)
			{
				ObservableCollection<MeteringSourceEntry> MeteringSources = new ObservableCollection<MeteringSourceEntry>();

				foreach (MPSOURCE MPSource in MPSources)
				{
					MeteringSourceEntry MeteringSource = new MeteringSourceEntry(MPSource, Config);
					MeteringSources.Add(MeteringSource);
				}
				opcA1.MPs = MeteringSources;
				opcA2.MPs = MeteringSources;
				opcA1.Config = Config;
				opcA2.Config = Config;
			}
			else
			{
				MessageBox.Show(swtools.GetCompleteExceptionMessage(Ex), ConfigS0_IOs_Res.MsgHeaderERROR, MessageBoxButton.OK, MessageBoxImage.Error);
				InitErrors = true;
			}

		}
		#endregion Construction, Initialization and Loading

		#region Private methods
		/// <summary>
		/// The two-way binding with the PropertyChanged trigger writes each change of the target
		/// property into the working copy at once, not on focus loss.
		/// </summary>
		private void BindIPC(S0_InputConfigControl IPC, DependencyProperty DP, object BindungSource, string PropertyToBind)
		{
			Binding BindungNameIPC = new Binding(PropertyToBind);
			BindungNameIPC.Mode = BindingMode.TwoWay;
			BindungNameIPC.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
			BindungNameIPC.Source = BindungSource;

			IPC.SetBinding(DP, BindungNameIPC);
		}

		/// <summary>
		/// Same binding as BindIPC, for an output control.
		/// </summary>
		private void BindOPC(S0_OutputConfigControl IPC, DependencyProperty DP, object BindungSource, string PropertyToBind)
		{
			Binding BindungNameIPC = new Binding(PropertyToBind);
			BindungNameIPC.Mode = BindingMode.TwoWay;
			BindungNameIPC.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
			BindungNameIPC.Source = BindungSource;

			IPC.SetBinding(DP, BindungNameIPC);
		}

		/// <summary>
		/// Needs GetCopiesOfParams to have run first, otherwise the settings arrays are null. An
		/// input's counter name and state name are both bound to "Name", so editing one changes the
		/// other.
		/// </summary>
		void SetBindings()
		{
			//IO Eingänge
			for (int i = 0; i < 3; i++)
			{
				S0_InputConfigControl IPC = FindName("ipcE" + (i + 1).ToString()) as S0_InputConfigControl;
				BindIPC(IPC, S0_InputConfigControl.CounterNameProperty, S0_InputSettings[i], "Name");
				BindIPC(IPC, S0_InputConfigControl.CounterUnitProperty, S0_InputSettings[i], "Unit_Counter");
				BindIPC(IPC, S0_InputConfigControl.CounterMultiplierProperty, S0_InputSettings[i], "Counter_Mul");
				BindIPC(IPC, S0_InputConfigControl.AnalogFreqMinProperty, S0_InputSettings[i], "Analog_FreqMin");
				BindIPC(IPC, S0_InputConfigControl.AnalogFreqMaxProperty, S0_InputSettings[i], "Analog_FreqMax");
				BindIPC(IPC, S0_InputConfigControl.AnalogValueMinProperty, S0_InputSettings[i], "Analog_ValueMin");
				BindIPC(IPC, S0_InputConfigControl.AnalogValueMaxProperty, S0_InputSettings[i], "Analog_ValueMax");
				BindIPC(IPC, S0_InputConfigControl.AnalogNameProperty, S0_InputSettings[i], "Name_Analog");
				BindIPC(IPC, S0_InputConfigControl.AnalogUnitProperty, S0_InputSettings[i], "Unit_Analog");
				BindIPC(IPC, S0_InputConfigControl.StateNameProperty, S0_InputSettings[i], "Name");
				BindIPC(IPC, S0_InputConfigControl.StateIsInvertedProperty, S0_InputSettings[i], "Inverted");
				BindIPC(IPC, S0_InputConfigControl.IsUsedAsPulseInputProperty, S0_InputSettings[i], "IsUsedAsPulseInput");
			}
			// Binds the three input name text blocks to the same Name properties that the input
			// controls edit.
			FWTools.BindTextBlock(tbS0_E1_Name, S0_InputSettings[0], "Name");
			FWTools.BindTextBlock(tbS0_E2_Name, S0_InputSettings[1], "Name");
			FWTools.BindTextBlock(tbS0_E3_Name, S0_InputSettings[2], "Name");
			//IO Ausgänge
			for (int i = 0; i < 2; i++)
			{
				S0_OutputConfigControl OPC = FindName("opcA" + (i + 1).ToString()) as S0_OutputConfigControl;
				BindOPC(OPC, S0_OutputConfigControl.Source_IDProperty, S0_OutputSettings[i], "Source_ID");
				BindOPC(OPC, S0_OutputConfigControl.PulseValencyInKWhProperty, S0_OutputSettings[i], "PulseValencyInKWh");
				BindOPC(OPC, S0_OutputConfigControl.StateNameProperty, S0_OutputSettings[i], "Name");
				BindOPC(OPC, S0_OutputConfigControl.StateIsInvertedProperty, S0_OutputSettings[i], "Inverted");
			}
			//Analogoger Temperatursensor
			FWTools.BindTextBox(tbTempSensor_Name, TempSensor_Settings, "Name", null, null);
		}

		/// <summary>
		/// Makes fresh notifyable copies of Config's inputs, outputs and temperature sensor, so
		/// edits stay off Config until OK. Config must hold at most 3 inputs and 2 outputs, since
		/// the arrays are fixed at those sizes and ID indexes them directly.
		/// </summary>
		private void GetCopiesOfParams()
		{
			int ID = 0;

			//IO Eingänge
			S0_InputSettings = new S0_Input_Settings_Notifyable[3];
			foreach (S0_INPUT S0In in Config.S0_Inputs)
			{
				S0_InputSettings[ID] = new S0_Input_Settings_Notifyable();
				CopyableObject.CopyObject(S0In, ref S0_InputSettings[ID]);
				ID++;
			}

			//IO Ausgänge
			S0_OutputSettings = new S0_Output_Settings_Notifyable[2];
			ID = 0;
			foreach (S0_OUTPUT S0Out in Config.S0_Outputs)
			{
				S0_OutputSettings[ID] = new S0_Output_Settings_Notifyable();
				CopyableObject.CopyObject(S0Out, ref S0_OutputSettings[ID]);
				ID++;
			}
			
			//Analogoger Temperatursensor
			TempSensor_Settings = new TempSensor_Settings_Notifyable();

			CopyableObject.CopyObject(Config.TempSensorSettings, ref TempSensor_Settings);
			
		}

		/// <summary>
		/// Copies each working copy back by index into the matching Config entry, then calls
		/// MarkChanged. Config's arrays must have at least 3 inputs and 2 outputs for these indexes
		/// to exist.
		/// </summary>
		private void AcceptChangedParams()
		{
			int ID = 0;

			//IO Eingänge
			foreach (S0_Input_Settings_Notifyable S0In in S0_InputSettings)
			{
				CopyableObject.CopyObject(S0In, ref Config.S0_Inputs[ID]);
				ID++;
			}
			ID = 0;

			//IO Ausgänge
			foreach (S0_Output_Settings_Notifyable S0OutPNET in S0_OutputSettings)
			{
				CopyableObject.CopyObject(S0OutPNET, ref Config.S0_Outputs[ID]);
				ID++;
			}
			CopyableObject.CopyObject(TempSensor_Settings, ref Config.TempSensorSettings);
			Config.MarkChanged();

		
		}
		#endregion Private methods

		#region Public methods
		#endregion Public methods

		#region Event Handlers

		/// <summary>
		/// Raised by HideControl after the previous panel is back, both after OK and after cancel.
		/// </summary>
		public event UserControlClosedEventHandler UserControlClosed;

		/// <summary>
		/// Set by ShowControl through an "as" cast, so it is null when the given configuration is
		/// not an EMPQ_SETTINGS.
		/// </summary>
		public EMPQ_SETTINGS Config { get; set; }

		#region IPartialConfigControl Members

		/// <summary>
		/// The order matters: copies are made before the bindings need them, and the change flags
		/// are cleared only after binding has loaded the initial values. IsConfigControl is always
		/// set to true, and the parameter only decides whether IsConfigControlActive is set.
		/// </summary>
		public UserControl ShowControl(Panel ParentContainer, bool IsConfigControl, DRAMENO_BASE Config_Base)
		{
			this.ParentContainer = ParentContainer;
			this.IsConfigControl = true;
			this.Config = Config_Base as EMPQ_SETTINGS;
			
			// The parent panel must already contain a child, and its first child must be a Panel,
			// or this cast throws; that panel is restored by HideControl.
			ContainerToGoBack = (Panel) ParentContainer.Children[0];
			if (IsConfigControl)
			{
				IsConfigControlActive = true;
			}
			ParentContainer.Children.Clear();
			ParentContainer.Children.Add(this);
			this.VerticalAlignment = VerticalAlignment.Stretch;
			this.HorizontalAlignment = HorizontalAlignment.Stretch;

			GetCopiesOfParams();
			SetBindings();
			ParameterGeändert = false;
			return this;
		}
		
		/// <summary>
		/// Replaces this control with the saved panel, marks the control inactive and notifies
		/// subscribers.
		/// </summary>
		public void HideControl()
		{
			ParentContainer.Children.Clear();
			ParentContainer.Children.Add(ContainerToGoBack);
			IsConfigControlActive = false;
			if (UserControlClosed != null)
				UserControlClosed(this);
		}

		public bool IsConfigControl
		{
			get;
			set;
		}

		public bool IsConfigControlActive
		{
			get;
			set;
		}
		#endregion

		/// <summary>
		/// Writes back before hiding, so UserControlClosed subscribers already see the updated
		/// Config.
		/// </summary>
		private void cbOK_Zurück_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			AcceptChangedParams();
			HideControl();
		}

		private void cbOK_Zurück_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// OK is enabled only when no child control reports a faulty entry and at least one
			// value has changed.
			e.CanExecute =FindControlsWithError().Count==0 &&  ParameterGeändert;
		}

		private void cbAbbruch_Zurück_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Without changes it hides at once. Otherwise it asks for confirmation, with Cancel as
			// the default button; confirming discards the edits, since the working copies are
			// never written back.
			if (!ParameterGeändert || System.Windows.MessageBox.Show(ConfigS0_IOs_Res.MsgAbbruchConfirmation, ConfigS0_IOs_Res.MsgHeaderWarning, MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel) == MessageBoxResult.OK)
			{
				HideControl();
			}
		}

		private void cbAbbruch_Zurück_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// Gathers error controls from the three input and two output controls; the temperature
		/// sensor adds none.
		/// </summary>
		private List<Control> FindControlsWithError()
		{
			List<Control> ControlsWithError = new List<Control>();
			#region IO Eingänge
			for (int i = 0; i < 3; i++)
			{
				S0_InputConfigControl IPC = FindName("ipcE" + (i + 1).ToString()) as S0_InputConfigControl;
				ControlsWithError.AddRange(IPC.FindControlsWithError());
			}
			#endregion

			#region IO Ausgänge
			for (int i = 0; i < 2; i++)
			{
				S0_OutputConfigControl OPC = FindName("opcA" + (i + 1).ToString()) as S0_OutputConfigControl;
				ControlsWithError.AddRange(OPC.FindControlsWithError());
			}
			#endregion

			#region Analogoger Temperatursensor
			#endregion

			return ControlsWithError;
		}
		/// <summary>
		/// Only real tab switches are handled, since the first selection has no removed item. A
		/// tab's Tag holds the input number, so Tag "3" finds "ipcE3". Example: leaving tab 1 for
		/// tab 3 while both inputs agree on IsUsedAsPulseInput gives ipcE3 the input type of ipcE1.
		/// </summary>
		private void tcS0Eingänge_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count > 0 && e.RemovedItems.Count > 0)
			{
				TabItem RemovedItem = e.RemovedItems[0] as TabItem;
				TabItem AddedItem = e.AddedItems[0] as TabItem;
				if (RemovedItem == null || AddedItem == null ||
						RemovedItem.Tag == null || AddedItem.Tag == null) return;
				
				S0_InputConfigControl IPCremovedItem = FindName("ipcE" + RemovedItem.Tag) as S0_InputConfigControl;
				S0_InputConfigControl IPCaddedItem = FindName("ipcE" + AddedItem.Tag) as S0_InputConfigControl;

				//Die Konfiguration Parameter der soeben verlassenen Karteikarte auf die Karteikarte kopieren
				//zu der man hin will, falls der Eingangs auf die Karteikarte zu gehen kann diese Funktion 
				//haben, versuchen
				if (IPCaddedItem.IsUsedAsPulseInput == IPCremovedItem.IsUsedAsPulseInput)
				{
					IPCaddedItem.SelectedInputType = IPCremovedItem.SelectedInputType;
				}
			}

		}

		/// <summary>
		/// A target output with Source_ID 0 takes over the type of the output being left, e.g.
		/// Pulse from opcA1 when opcA2 has Source_ID 0. Any other Source_ID forces Pulse.
		/// </summary>
		private void tcS0Ausgänge_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count > 0 && e.RemovedItems.Count > 0)
			{
				TabItem RemovedItem = e.RemovedItems[0] as TabItem;
				TabItem AddedItem = e.AddedItems[0] as TabItem;
				if (RemovedItem == null || AddedItem == null ||
						RemovedItem.Tag == null || AddedItem.Tag == null) return;
				
				S0_OutputConfigControl OPCremovedItem = FindName("opcA" + RemovedItem.Tag) as S0_OutputConfigControl;
				S0_OutputConfigControl OPCaddedItem = FindName("opcA" + AddedItem.Tag) as S0_OutputConfigControl;

				//Die Konfiguration Parameter der soeben verlassenen Karteikarte auf die Karteikarte kopieren
				//zu der man hin will, falls der Eingangs auf die Karteikarte zu gehen kann diese Funktion 
				//haben, versuchen
				if (OPCaddedItem.Source_ID == 0)
					OPCaddedItem.SelectedOutputType = OPCremovedItem.SelectedOutputType;
				else
					OPCaddedItem.SelectedOutputType = SelectedOutputType.Pulse;
			}
		}

		/// <summary>
		/// This also fires when the binding loads the initial name, which is why ShowControl resets
		/// ParameterGeändert after SetBindings.
		/// </summary>
		private void tbTempSensor_Name_TextChanged(object sender, TextChangedEventArgs e)
		{
			TempNameHasChanged = true;
		}
		#endregion Event Handlers
	}
}
