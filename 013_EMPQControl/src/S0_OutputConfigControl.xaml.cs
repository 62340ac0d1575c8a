/*
 * Edits one S0 output: four dependency properties hold its settings and are tied by FWTools to the
 * controls of two tabs, a pulse tab and a state tab. Source_ID picks the tab, 0 the state tab and
 * any other the pulse tab, both when the control is loaded and whenever Source_ID changes. Picking
 * the state tab by hand sets Source_ID back to 0. Each edit through the controls sets HasChanged.
 * FindControlsWithError checks the pulse tab's fields only, and only while that tab is selected.
 */
using MelsaLix;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EMPQ_Control
{
    /// <summary>
    /// One S0 output: pulses of a measuring point (Source_ID, PulseValencyInKWh kWh a pulse) or
    /// a 0/1 state switched by actions (Source_ID 0, StateName, StateIsInverted).
    /// </summary>
    public partial class S0_OutputConfigControl : UserControl
    {
        /// <summary>
        /// The callback runs ShowOutputType on each change of Source_ID, whether from the combo box
        /// or from code. So setting it to 0 in tcAusgang_SelectionChanged selects the state tab,
        /// which is already selected, and no further switch follows.
        /// </summary>
        public static readonly DependencyProperty Source_IDProperty = DependencyProperty.Register("Source_ID", typeof(ushort), typeof(S0_OutputConfigControl), new UIPropertyMetadata((ushort)0, (d, e) => (d as S0_OutputConfigControl).ShowOutputType()));
        /// <summary>
        /// The default of 1.0 kWh a pulse already passes the "above 0" check in
        /// FindControlsWithError.
        /// </summary>
        public static readonly DependencyProperty PulseValencyInKWhProperty = DependencyProperty.Register("PulseValencyInKWh", typeof(double), typeof(S0_OutputConfigControl), new UIPropertyMetadata(1.0));
        public static readonly DependencyProperty StateNameProperty = DependencyProperty.Register("StateName", typeof(string), typeof(S0_OutputConfigControl), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty StateIsInvertedProperty = DependencyProperty.Register("StateIsInverted", typeof(bool), typeof(S0_OutputConfigControl), new UIPropertyMetadata(false));

        public ushort Source_ID
        {
            get { return (ushort)GetValue(Source_IDProperty); }
            set { SetValue(Source_IDProperty, value); }
        }
        public double PulseValencyInKWh
        {
            get { return (double)GetValue(PulseValencyInKWhProperty); }
            set { SetValue(PulseValencyInKWhProperty, value); }
        }
        public string StateName
        {
            get { return (string)GetValue(StateNameProperty); }
            set { SetValue(StateNameProperty, value); }
        }
        public bool StateIsInverted
        {
            get { return (bool)GetValue(StateIsInvertedProperty); }
            set { SetValue(StateIsInvertedProperty, value); }
        }

        /// <summary>
        /// Set by the owner; this control only ever sets it to true.
        /// </summary>
        public bool HasChanged { get; set; }

        public EMPQ_SETTINGS Config { get; set; }

        /// <summary>
        /// The measuring points whose pulses the output can give.
        /// </summary>
        public ObservableCollection<MeteringSourceEntry> MPs
        {
            get { return cbSource.ItemsSource as ObservableCollection<MeteringSourceEntry>; }
            set { cbSource.ItemsSource = value; }
        }

        public SelectedOutputType SelectedOutputType
        {
            // The cast takes the tab's index as the enum value, so the tab order of tcAusgang must
            // match the numbers of SelectedOutputType.
            get { return (SelectedOutputType)tcAusgang.SelectedIndex; }
            set { tcAusgang.SelectedIndex = (int)value; }
        }

        public S0_OutputConfigControl()
        {
            InitializeComponent();
            FWTools.BindComboBox(cbSource, this, "Source_ID", "MP.ID");
            FWTools.BindDoubleTextBox(tbPulseValencyInKWh, this, "PulseValencyInKWh");
            FWTools.BindTextBox(tbState_Name, this, "StateName");
            FWTools.BindCheckBox(cbStateIsInverted, this, "StateIsInverted");
            // Loaded runs ShowOutputType again because WPF calls the Source_ID callback only when
            // the value changes. An output left at its default 0 would otherwise never get its tab
            // picked.
            Loaded += (s, e) => ShowOutputType();
        }

        /// <summary>
        /// An output with a measuring point shows its pulse tab, one without its state tab: when
        /// the control is loaded and when its measuring point changes.
        /// </summary>
        private void ShowOutputType()
        {
            SelectedOutputType = Source_ID == 0 ? SelectedOutputType.State : SelectedOutputType.Pulse;
        }

        /// <summary>
        /// A pulse output needs a measuring point and a valency above 0.
        /// </summary>
        public List<Control> FindControlsWithError()
        {
            List<Control> errorControls = new List<Control>();
            // The choice rests on the selected tab, not on Source_ID, so a state output is never
            // reported as faulty.
            bool PulseSelected = tcAusgang.SelectedItem == tiPulse;
            bool hasError = PulseSelected && Source_ID == 0;
            // Called on every check with that check's result, so the style always follows the
            // latest result.
            FWTools.ShowControlInErrorStyle(cbSource, hasError, Colors.Pink, ConfigS0_IOs_Res.ErrKeineQuelle);
            if (hasError)
                errorControls.Add(cbSource);
            // Written as !(… > 0), so any value that isn't above 0, including one that doesn't
            // compare at all, counts as an error.
            hasError = PulseSelected && !(tbPulseValencyInKWh.Value > 0);
            FWTools.ShowControlInErrorStyle(tbPulseValencyInKWh, hasError, Colors.Pink, ConfigS0_IOs_Res.ErrImpulswertigkeit);
            if (hasError)
                errorControls.Add(tbPulseValencyInKWh);
            return errorControls;
        }

        private void tcAusgang_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event and bubbles up from selectors inside the tabs,
            // such as cbSource. Only the tab control's own change is handled here.
            if (e.Source != tcAusgang)
                return;
            // A state output has no measuring point.
            if (tcAusgang.SelectedItem == tiState && Source_ID != 0)
            {
                // Example: Source_ID 7 with the state tab chosen becomes 0, and the output then
                // gives no pulses.
                Source_ID = 0;
                HasChanged = true;
            }
        }

        private void cbSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            HasChanged = true;
        }

        private void tbPulseValencyInKWh_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HasChanged = true;
        }

        private void tbState_Name_TextChanged(object sender, TextChangedEventArgs e)
        {
            HasChanged = true;
        }

        private void cbStateIsInverted_Checked(object sender, RoutedEventArgs e)
        {
            HasChanged = true;
        }
    }
}
