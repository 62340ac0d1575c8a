/*
 * Lets the user configure one input as a counter, an analog value or a state, with one tab in
 * tcEingang for each kind. Each setting is held in a dependency property, and the constructor
 * binds each property to its text box or check box through FWTools. The handlers below set
 * HasChanged whenever a field or check box changes. The pulse-input check box limits which tabs
 * apply: checking it leaves the state tab, and unchecking it forces the state tab.
 * FindControlsWithError checks only the fields of the tab now shown, and two buttons convert
 * between the counter multiplier and the analog frequency and value ranges.
 */
using TalriTra;
using MelsaLix;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace EMPQ_Control
{
    /// <summary>
    /// Interaction logic for S0_InputConfigControl.xaml
    /// </summary>
    public partial class S0_InputConfigControl : UserControl
    {
        public static readonly DependencyProperty CounterNameProperty = DependencyProperty.Register("CounterName", typeof(string), typeof(S0_InputConfigControl), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty CounterUnitProperty = DependencyProperty.Register("CounterUnit", typeof(string), typeof(S0_InputConfigControl), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// Defaults to 1.0, a value that passes the zero check in FindControlsWithError.
        /// </summary>
        public static readonly DependencyProperty CounterMultiplierProperty = DependencyProperty.Register("CounterMultiplier", typeof(double), typeof(S0_InputConfigControl), new UIPropertyMetadata(1.0));
        public static readonly DependencyProperty AnalogNameProperty = DependencyProperty.Register("AnalogName", typeof(string), typeof(S0_InputConfigControl), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty AnalogUnitProperty = DependencyProperty.Register("AnalogUnit", typeof(string), typeof(S0_InputConfigControl), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// With these defaults the analog frequency runs from 0 to 5 and the value from 0 to 5,
        /// which passes both analog checks.
        /// </summary>
        public static readonly DependencyProperty AnalogFreqMinProperty = DependencyProperty.Register("AnalogFreqMin", typeof(double), typeof(S0_InputConfigControl), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty AnalogFreqMaxProperty = DependencyProperty.Register("AnalogFreqMax", typeof(double), typeof(S0_InputConfigControl), new UIPropertyMetadata(5.0));
        public static readonly DependencyProperty AnalogValueMinProperty = DependencyProperty.Register("AnalogValueMin", typeof(double), typeof(S0_InputConfigControl), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty AnalogValueMaxProperty = DependencyProperty.Register("AnalogValueMax", typeof(double), typeof(S0_InputConfigControl), new UIPropertyMetadata(5.0));
        public static readonly DependencyProperty StateNameProperty = DependencyProperty.Register("StateName", typeof(string), typeof(S0_InputConfigControl), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty StateIsInvertedProperty = DependencyProperty.Register("StateIsInverted", typeof(bool), typeof(S0_InputConfigControl), new UIPropertyMetadata(false));
        /// <summary>
        /// Set to true by every change handler below. Nothing in this class sets it back to false.
        /// </summary>
        public static readonly DependencyProperty HasChangedProperty = DependencyProperty.Register("HasChanged", typeof(bool), typeof(S0_InputConfigControl), new UIPropertyMetadata(false));
        /// <summary>
        /// Defaults to Counter. The enum value is also used as the tab index, in the setter and in
        /// UserControl_Loaded, so the enum order must match the order of the tabs in tcEingang.
        /// </summary>
        public static readonly DependencyProperty SelectedInputTypeProperty = DependencyProperty.Register("SelectedInputType", typeof(SelectedInputType), typeof(S0_InputConfigControl), new UIPropertyMetadata(SelectedInputType.Counter));
        public static readonly DependencyProperty TabLabelTextProperty = DependencyProperty.Register("TabLabelText", typeof(string), typeof(S0_InputConfigControl), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty IsUsedAsPulseInputProperty = DependencyProperty.Register("IsUsedAsPulseInput", typeof(bool), typeof(S0_InputConfigControl), new UIPropertyMetadata(false));

        #region Properties
        public string CounterName
        {
            get { return (string)GetValue(CounterNameProperty); }
            set { SetValue(CounterNameProperty, value); }
        }
        public string CounterUnit
        {
            get { return (string)GetValue(CounterUnitProperty); }
            set { SetValue(CounterUnitProperty, value); }
        }
        public double CounterMultiplier
        {
            get { return (double)GetValue(CounterMultiplierProperty); }
            set { SetValue(CounterMultiplierProperty, value); }
        }

        public string AnalogName
        {
            get { return (string)GetValue(AnalogNameProperty); }
            set { SetValue(AnalogNameProperty, value); }
        }
        public string AnalogUnit
        {
            get { return (string)GetValue(AnalogUnitProperty); }
            set { SetValue(AnalogUnitProperty, value); }
        }
        public double AnalogFreqMin
        {
            get { return (double)GetValue(AnalogFreqMinProperty); }
            set { SetValue(AnalogFreqMinProperty, value); }
        }
        public double AnalogFreqMax
        {
            get { return (double)GetValue(AnalogFreqMaxProperty); }
            set { SetValue(AnalogFreqMaxProperty, value); }
        }
        public double AnalogValueMin
        {
            get { return (double)GetValue(AnalogValueMinProperty); }
            set { SetValue(AnalogValueMinProperty, value); }
        }
        public double AnalogValueMax
        {
            get { return (double)GetValue(AnalogValueMaxProperty); }
            set { SetValue(AnalogValueMaxProperty, value); }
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

        public bool HasChanged
        {
            get { return (bool)GetValue(HasChangedProperty); }
            set { SetValue(HasChangedProperty, value); }
        }
        public SelectedInputType SelectedInputType
        {
            get { return (SelectedInputType)GetValue(SelectedInputTypeProperty); }
            // The setter selects a tab instead of calling SetValue. The getter reads the
            // dependency property, which this setter never writes. Reading the property right
            // after setting it therefore returns whatever the tab control binding, made in the
            // constructor with SelectedInputTypeConverter, has stored.
            set { tcEingang.SelectedIndex = (int)value; }
        }

        public string TabLabelText
        {
            get { return (string)GetValue(TabLabelTextProperty); }
            set { SetValue(TabLabelTextProperty, value); }
        }

        public bool IsUsedAsPulseInput
        {
            get { return (bool)GetValue(IsUsedAsPulseInputProperty); }
            set { SetValue(IsUsedAsPulseInputProperty, value); }
        }
        #endregion

        public S0_InputConfigControl()
        {
            // The bindings come after InitializeComponent because the named controls exist only
            // once it has run.
            InitializeComponent();

            //  Mit Counter-TextBox verbinden
            FWTools.BindTextBox(tbCounter_Name, this, "CounterName");
            FWTools.BindTextBox(tbCounter_Unit, this, "CounterUnit");
            FWTools.BindDoubleTextBox(tbCounter_CounterMultiplier, this, "CounterMultiplier");

            // Mit Analog-TextBox verbinden
            FWTools.BindTextBox(tbAnalog_Name, this, "AnalogName");
            FWTools.BindTextBox(tbAnalog_Unit, this, "AnalogUnit");
            FWTools.BindDoubleTextBox(tbAnalog_FreqMin, this, "AnalogFreqMin");
            FWTools.BindDoubleTextBox(tbAnalog_FreqMax, this, "AnalogFreqMax");
            FWTools.BindDoubleTextBox(tbAnalog_ValueMin, this, "AnalogValueMin");
            FWTools.BindDoubleTextBox(tbAnalog_ValueMax, this, "AnalogValueMax");

            // Mit Digital-TextBox verbinden
            FWTools.BindTextBox(tbState_Name, this, "StateName");
            FWTools.BindCheckBox(cbStateIsInverted, this, "StateIsInverted");

            // Eingabedialog-Anzeige an "SelectedInputType" binden
            FWTools.BindTabControlSelectedIndex(tcEingang, this, "SelectedInputType", new SelectedInputTypeConverter());

            FWTools.BindCheckBox(cbIsUsedAsPulseInput, this, "IsUsedAsPulseInput");
        }

        /// <summary>
        /// Validates only the fields on the selected tab and returns the failing controls. The list
        /// is empty when all checks pass, and also when the state tab is shown, since nothing is
        /// checked there. Each check passes its flag to ShowControlInErrorStyle whether it is true
        /// or false, so the call is made on every validation and not just on failure.
        /// </summary>
        public List<Control> FindControlsWithError()
        {
            List<Control> errorControls = new List<Control>();

            if (tcEingang.SelectedItem == tiAnalog)
            {
                // Frequencies must rise strictly. Min 2 with max 2 is flagged, and so is min 3
                // with max 2, while min 2 with max 3 passes. If either box is empty the pair is
                // not flagged. Both boxes receive the same flag and message.
                bool hasError = tbAnalog_FreqMin.Value >= tbAnalog_FreqMax.Value && tbAnalog_FreqMin.Value != null && tbAnalog_FreqMax.Value != null;
                FWTools.ShowControlInErrorStyle(tbAnalog_FreqMin, hasError, Colors.Pink, S0_InputConfigControl_Res.ErrFreqMinGrößerGleichFreqMax, Colors.White, null);
                FWTools.ShowControlInErrorStyle(tbAnalog_FreqMax, hasError, Colors.Pink, S0_InputConfigControl_Res.ErrFreqMinGrößerGleichFreqMax, Colors.White, null);
                if (hasError)
                {
                    errorControls.Add(tbAnalog_FreqMin);
                    errorControls.Add(tbAnalog_FreqMax);
                }
                // Subtracting nullable doubles gives null when either box is empty, and the check
                // below relies on that.
                double? diff = tbAnalog_ValueMax.Value - tbAnalog_ValueMin.Value;
                // A span under 1e-6 counts as equal. Because the absolute value is taken, min may
                // exceed max, and only equal values are rejected. An empty value field gives a
                // null difference and is flagged as well.
                hasError = diff == null || (Math.Abs((double)diff) < 0.000001);
                FWTools.ShowControlInErrorStyle(tbAnalog_ValueMin, hasError, Colors.Pink, S0_InputConfigControl_Res.ErrValueMinGleichValueMax, Colors.White, null);
                FWTools.ShowControlInErrorStyle(tbAnalog_ValueMax, hasError, Colors.Pink, S0_InputConfigControl_Res.ErrValueMinGleichValueMax, Colors.White, null);
                if(hasError)
                {
                    errorControls.Add(tbAnalog_ValueMin);
                    errorControls.Add(tbAnalog_ValueMax);
                }
            }
            else if(tcEingang.SelectedItem == tiCounter)
            {
                // Only a zero multiplier is rejected, and negative values pass. An empty field is
                // flagged as well.
                bool hasError = tbCounter_CounterMultiplier.Value == null || (Math.Abs((double)tbCounter_CounterMultiplier.Value) < 0.000001);
                FWTools.ShowControlInErrorStyle(tbCounter_CounterMultiplier, hasError, Colors.Pink, S0_InputConfigControl_Res.ImpulswertigkeitIst0, Colors.White, null);
                if(hasError)
                {
                    errorControls.Add(tbCounter_CounterMultiplier);
                }
            }
            return errorControls;
        }

        /// <summary>
        /// Each edit to a name or unit marks the configuration as changed, even when the text is
        /// typed back to its former value.
        /// </summary>
        private void tbNameOrUnit_TextChanged(object sender, TextChangedEventArgs e)
        {
            HasChanged = true;
        }

        /// <summary>
        /// Does the same for the numeric fields. Its signature matches a dependency property change
        /// callback rather than a routed event handler.
        /// </summary>
        private void tbFloatValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HasChanged = true;
        }

        private void cbStateIsInverted_Checked(object sender, RoutedEventArgs e)
        {
            // Any toggle of the inversion box counts as a change.
            HasChanged = true;
        }

        private void cbIsUsedAsPulseInput_Checked(object sender, RoutedEventArgs e)
        {
            // A pulse input has no state tab, so checking the box moves the view from the state
            // tab to the counter tab. If the counter or analog tab is already shown, it stays.
            if (tcEingang.SelectedItem == tiState)
            {
                tcEingang.SelectedItem = tiCounter;
            }
            HasChanged = true;
        }

        private void cbIsUsedAsPulseInput_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking always jumps to the state tab, whichever tab was shown. The counter and
            // analog values are not cleared, so they stay in their properties.
            tcEingang.SelectedItem = tiState;
            HasChanged = true;
        }

        /// <summary>
        /// Runs on load so that the shown tab agrees with the check box. When pulse input is off,
        /// the stored type is ignored and the state tab is shown.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Korrekten Tab bei Initialisierung des Dialoges anzeigen
            if(cbIsUsedAsPulseInput.IsChecked == true)
                tcEingang.SelectedIndex = (int)SelectedInputType;
            else
                tcEingang.SelectedIndex = (int)SelectedInputType.State;
        }

        /// <summary>
        /// Fills the analog ranges from the multiplier: frequency from 0 to 1 and value from 0 to
        /// 3600 times the multiplier. For example, a multiplier of 0.5 gives AnalogValueMax = 1 *
        /// 3600 * 0.5 = 1800.
        /// </summary>
        private void bImpulswertigkeitAusCounterMulErmitteln_Click(object sender, RoutedEventArgs e)
        {
            AnalogFreqMin = 0.0;
            AnalogFreqMax = 1.0;
            AnalogValueMin = 0.0;
            // AnalogFreqMax is read back after being set to 1.0 just above, so the result equals
            // 3600 * CounterMultiplier. A zero multiplier gives a maximum of 0, equal to the
            // minimum, which FindControlsWithError then flags.
            AnalogValueMax = AnalogFreqMax * 3600.0 * CounterMultiplier;
        }

        /// <summary>
        /// Reverses the other button. With values from 0 to 1800 and frequencies from 0 to 1, the
        /// multiplier is 1800 / (3600 * 1) = 0.5, so the two buttons agree with each other. Only
        /// the spans count, so values from 10 to 1810 with frequencies from 2 to 3 also give 0.5.
        /// </summary>
        private void bImpulswertigkeitAusAnalogWertenErmitteln_Click(object sender, RoutedEventArgs e)
        {
            // Equal frequencies make the divisor zero. Double division then yields infinity or NaN
            // instead of throwing, and that value is stored in CounterMultiplier.
            CounterMultiplier = (AnalogValueMax - AnalogValueMin) / (3600.0 * (AnalogFreqMax - AnalogFreqMin));
        }
    }
}
