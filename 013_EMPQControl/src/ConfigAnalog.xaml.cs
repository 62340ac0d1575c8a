/*
 * Lets the user edit the settings of two analog outputs held in an EMPQ_SETTINGS object.
 * ShowControl puts the control in place of the parent panel's content and copies the config's
 * analog output entries into notifyable working copies. It then binds channel 1 and 2 combo boxes
 * and double text boxes to copies 0 and 1, and runs validation to style bad fields. Selection and
 * value handlers mark the edit as changed and show or hide fields. The OK command writes the
 * copies back into Config only when something changed and no field has an error, while cancel
 * discards them after an optional confirmation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Data;
using SWCOM;
using TalriTra;
using MelsaLix;
using GARNENO_Interfaces;
using DrameNo;
using SWTOOLS;

namespace EMPQ_Control
{
  /// <summary>
  /// Interaction logic for ConfigAnalog.xaml
  /// </summary>
  public partial class ConfigAnalog : UserControl, IPartialConfigControl
  {
    /// <summary>
    /// Working copies the UI binds to; Config is untouched until AcceptChangedParams. SetBinding
    /// indexes entries 0 and 1, so Config.AnalogOutputs needs at least two.
    /// </summary>
    private ANALOGOUTPUT_Notifyable[] AnalogOutputs;
    /// <summary>
    /// Only the three-argument constructor assigns this; SetBinding wraps it in collection views.
    /// </summary>
    private List<MPSOURCE> AnalogSources;

    /// <summary>
    /// Static, so one command instance of each kind is shared by every ConfigAnalog.
    /// </summary>
    public static RoutedCommand OK_Zurück = new RoutedCommand();
    public static RoutedCommand Abbruch_Zurück = new RoutedCommand();

    public Panel ParentContainer { get; set; }
    public Panel ContainerToGoBack { get; set; }

    public Gerät GR { get; set; }

    public ConfigAnalog()
    {
      InitializeComponent();
    }

    /// <summary>
    /// this() runs InitializeComponent first, so the named controls exist before any field is
    /// stored.
    /// </summary>
    public ConfigAnalog(Gerät_PNET GR, SWCOM_Base SWC, List<MPSOURCE> MPSources)
      : this()
    {
      this.GR = GR;
      this.AnalogSources = MPSources;
    }

    /// <summary>
    /// Builds a new list per combo box with one entry for each AnalogOutputType value, in the order
    /// Enum.GetValues returns them (by underlying value).
    /// </summary>
    private void FillcbOutputType(ComboBox CB)
    {
      List<AnalogOutputTypeEntry> Entries = new List<AnalogOutputTypeEntry>();
      foreach (AnalogOutputType val in Enum.GetValues(typeof(AnalogOutputType)))
      {
        Entries.Add(new AnalogOutputTypeEntry(val));
      }
      CB.ItemsSource = Entries;
    }

    /// <summary>
    /// Keeps only sources whose isAnalog flag is set, so the source combo boxes offer analog
    /// sources alone.
    /// </summary>
    private bool AnalogSourcesFilter(object o)
    {
      return (o as MPSOURCE).isAnalog;
    }

    /// <summary>
    /// Each source combo box gets its own view, so each has its own current position; both sort by
    /// GroupName then Text and group by GroupName. The type lists are filled before they are bound,
    /// so a bound OutputType value has an entry to match.
    /// </summary>
    private void SetBinding()
    {
      ListCollectionView CollView = new ListCollectionView(AnalogSources);
      CollView.SortDescriptions.Add(new System.ComponentModel.SortDescription("GroupName", System.ComponentModel.ListSortDirection.Ascending));
      CollView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Text", System.ComponentModel.ListSortDirection.Ascending));
      CollView.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
      CollView.Filter = AnalogSourcesFilter;

      cbSource1.ItemsSource = CollView; ;

      ListCollectionView CollView2 = new ListCollectionView(AnalogSources);
      CollView2.SortDescriptions.Add(new System.ComponentModel.SortDescription("GroupName", System.ComponentModel.ListSortDirection.Ascending));
      CollView2.SortDescriptions.Add(new System.ComponentModel.SortDescription("Text", System.ComponentModel.ListSortDirection.Ascending));
      CollView2.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
      CollView2.Filter = AnalogSourcesFilter;

      cbSource2.ItemsSource = CollView2;

      FWTools.BindComboBox(cbSource1, AnalogOutputs[0], "Source_ID", "ID");
      FWTools.BindComboBox(cbSource2, AnalogOutputs[1], "Source_ID", "ID");

      FillcbOutputType(cbOutputType1);
      FillcbOutputType(cbOutputType2);

      FWTools.BindComboBox(cbOutputType1, AnalogOutputs[0], "OutputType", "OutputType");
      FWTools.BindComboBox(cbOutputType2, AnalogOutputs[1], "OutputType", "OutputType");

      FWTools.BindDoubleTextBox(tbSourceValueForOutputMin1, AnalogOutputs[0], "SourceValueForOutputMin");
      FWTools.BindDoubleTextBox(tbSourceValueForOutputMin2, AnalogOutputs[1], "SourceValueForOutputMin");

      FWTools.BindDoubleTextBox(tbSourceValueForOutputMax1, AnalogOutputs[0], "SourceValueForOutputMax");
      FWTools.BindDoubleTextBox(tbSourceValueForOutputMax2, AnalogOutputs[1], "SourceValueForOutputMax");
    }

    /// <summary>
    /// Each config entry is copied field-wise into a new notifyable object at the same index, so a
    /// cancel leaves Config as it was.
    /// </summary>
    private void GetCopiesOfParams()
    {
      AnalogOutputs = new ANALOGOUTPUT_Notifyable[Config.AnalogOutputs.Length];
      int pos = 0;
      foreach (ANALOGOUTPUT o in Config.AnalogOutputs)
      {
        ANALOGOUTPUT_Notifyable copy = new ANALOGOUTPUT_Notifyable();
        CopyableObject.CopyObject(o, ref copy);
        AnalogOutputs[pos++] = copy;
      }
    }

    /// <summary>
    /// Parameterauswahlen werden an die Parameterklasse zurückgegeben.
    /// </summary>
    private void AcceptChangedParams()
    {
      // Each working copy is turned back into a plain ANALOGOUTPUT and replaces the config entry
      // at the same position; MarkChanged then flags the config.
      int pos = 0;
      foreach (ANALOGOUTPUT_Notifyable o in AnalogOutputs)
      {
        ANALOGOUTPUT simple = new ANALOGOUTPUT();
        CopyableObject.CopyObject(o, ref simple);
        Config.AnalogOutputs[pos++] = simple;
      }
      Config.MarkChanged();
    }

    /// <summary>
    /// Assigned in ShowControl with an as-cast, so a Config_Base of another type leaves this null.
    /// </summary>
    public EMPQ_SETTINGS Config { get; set; }

    public event UserControlClosedEventHandler UserControlClosed;

    /// <summary>
    /// IsConfigControl is set true whatever the argument; the argument only decides
    /// IsConfigControlActive. The first child is saved as the panel HideControl restores. Copies
    /// must exist before SetBinding, and the validation result is discarded because only its error
    /// styling is wanted. ParameterGeändert is reset last so that changes raised while filling and
    /// binding the controls do not count as user edits.
    /// </summary>
    public UserControl ShowControl(Panel ParentContainer, bool IsConfigControl, DRAMENO_BASE Config_Base)
    {
      this.ParentContainer = ParentContainer;
      this.IsConfigControl = true;

      Config = Config_Base as EMPQ_SETTINGS;

      ContainerToGoBack = ParentContainer.Children[0] as Panel;
      if (IsConfigControl)
        this.IsConfigControlActive = true;
      ParentContainer.Children.Clear();
      ParentContainer.Children.Add(this);
      this.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
      this.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
      GetCopiesOfParams();
      this.SetBinding();
      FindControlsWithError();
      ParameterGeändert = false;
      return this;
    }

    /// <summary>
    /// Joins the error lists of both channels; an empty result means every field is valid.
    /// </summary>
    List<Control> FindControlsWithError()
    {
      List<Control> controls = new List<Control>();
      controls.AddRange(FindControlsWithError(1));
      controls.AddRange(FindControlsWithError(2));
      return controls;
    }

    /// <summary>
    /// Puts the saved panel back, clears the active flag and raises UserControlClosed when a
    /// handler is attached.
    /// </summary>
    public void HideControl()
    {
      ParentContainer.Children.Clear();
      ParentContainer.Children.Add(ContainerToGoBack);
      this.IsConfigControlActive = false;
      if (UserControlClosed != null)
        UserControlClosed(this);
    }

    #region implementierung von IPartialConfigControl
    /// <summary>
    /// Set true by every change handler below; it gates the OK command and the cancel confirmation.
    /// </summary>
    public bool ParameterGeändert
    {
      get;
      set;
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
    /// Control names are built from the channel number, e.g. Ausgang 2 finds cbSource2 and
    /// tbSourceValueForOutputMin2. Each bound value is checked against the selected source's
    /// Analog_Min..Analog_Max. Then min and max equal within 1e-9 is an error unless the type is
    /// Deactivated. Example: range 0..10, min 5, max 5, type U0_10V gives no range error but both
    /// fields get the equality message. The equality style is applied only to a field not already
    /// out of range, so its range message stays visible. A field failing both checks is added
    /// twice.
    /// </summary>
    List<Control> FindControlsWithError(byte Ausgang)
    {
      ErrControl ControlsWithErrors = new ErrControl();
      MPSOURCE Def = (this.FindName("cbSource" + Ausgang.ToString()) as ComboBox).SelectedItem as MPSOURCE;
      AnalogOutputType OpType = ((this.FindName("cbOutputType" + Ausgang.ToString()) as ComboBox).SelectedItem as AnalogOutputTypeEntry).OutputType;
      var MinVal = this.FindName("tbSourceValueForOutputMin" + Ausgang.ToString()) as Syncfusion.Windows.Shared.DoubleTextBox;
      var MaxVal = this.FindName("tbSourceValueForOutputMax" + Ausgang.ToString()) as Syncfusion.Windows.Shared.DoubleTextBox;

      bool MinMaxEqual = false;
      bool MaxOutOfRange = false;
      bool MinOutOfRange = false;

      MinOutOfRange = MinVal.Value < Def.Analog_Min || MinVal.Value > Def.Analog_Max;
      FWTools.ShowControlInErrorStyle(MinVal, MinOutOfRange, Colors.Pink, String.Format(ConfigAnalog_Res.ErrNotInRange, Def.Analog_Min, Def.Analog_Max), Colors.White);
      if (MinOutOfRange)
        ControlsWithErrors.Add(MinVal);

      MaxOutOfRange = MaxVal.Value < Def.Analog_Min || MaxVal.Value > Def.Analog_Max;
      FWTools.ShowControlInErrorStyle(MaxVal, MaxOutOfRange, Colors.Pink, String.Format(ConfigAnalog_Res.ErrNotInRange, Def.Analog_Min, Def.Analog_Max), Colors.White);
      if (MaxOutOfRange)
        ControlsWithErrors.Add(MaxVal);

      MinMaxEqual = Math.Abs((MaxVal.Value - MinVal.Value).Value) < 0.000000001 && OpType != AnalogOutputType.Deactivated;
      if (!MinOutOfRange)
        FWTools.ShowControlInErrorStyle(MinVal, MinMaxEqual, Colors.Pink, ConfigAnalog_Res.ErrMinMaxEqual, Colors.White);
      if (MinMaxEqual)
        ControlsWithErrors.Add(MinVal);
      if (!MaxOutOfRange)
        FWTools.ShowControlInErrorStyle(MaxVal, MinMaxEqual, Colors.Pink, ConfigAnalog_Res.ErrMinMaxEqual, Colors.White);
      if (MinMaxEqual)
        ControlsWithErrors.Add(MaxVal);

      return ControlsWithErrors.ControlsWithErrors;
    }

    /// <summary>
    /// Writes the working copies back before hiding, so Config holds the edits when
    /// UserControlClosed is raised.
    /// </summary>
    private void cbOK_Zurück_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      AcceptChangedParams();
      HideControl();
    }

    /// <summary>
    /// Before initialization e.CanExecute keeps its default false. Each requery reruns validation,
    /// which also refreshes the pink error styling.
    /// </summary>
    private void cbOK_Zurück_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      if (!this.IsInitialized)
        return;
      e.CanExecute = ParameterGeändert && FindControlsWithError().Count == 0;
    }

    /// <summary>
    /// Without changes it hides at once. Otherwise only an OK answer hides, with Cancel as the
    /// dialog's default; the working copies are dropped either way they close.
    /// </summary>
    private void cbAbbruch_Zurück_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      if (!ParameterGeändert ||
        MessageBox.Show(ConfigAnalog_Res.MsgAbbruchConfirmation, ConfigAnalog_Res.MsgHeaderWarnung,
        MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel) == MessageBoxResult.OK)
        HideControl();
    }

    private void cbAbbruch_Zurück_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    /// <summary>
    /// Any edit of a numeric field marks the parameters as changed.
    /// </summary>
    private void Float_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      this.ParameterGeändert = true;
    }

    /// <summary>
    /// A deselection with no new item is ignored. A source with ID 0 hides the type selector and
    /// the min/max fields. Min/max also stay hidden when no type is selected yet (taken as
    /// Deactivated) or the type is Deactivated. The unit labels take the unit EMPQ_Tools reports
    /// for the new source.
    /// </summary>
    private void cbSource1_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (e.AddedItems.Count == 0)
        return;

      MPSOURCE Def = e.AddedItems[0] as MPSOURCE;
      var vis = Def.ID == 0 ? Visibility.Collapsed : Visibility.Visible;
      var OpType = cbOutputType1.SelectedItem as AnalogOutputTypeEntry;
      var OpTypeVal = OpType == null ? AnalogOutputType.Deactivated : OpType.OutputType;
      var MinMaxVisible = vis != Visibility.Visible || OpTypeVal == AnalogOutputType.Deactivated ? Visibility.Collapsed : Visibility.Visible;

      SetMinMaxVisibility_CH1(MinMaxVisible);
      lOutputType1.Visibility = vis;
      cbOutputType1.Visibility = vis;

      String Name, Einheit;
      EMPQ_Tools.GetNameUndEinheit(Def, this.Config, out Name, out Einheit);
      lSourceValueForOutputMinUnit1.Content = Einheit;
      lSourceValueForOutputMaxUnit1.Content = Einheit;

      this.ParameterGeändert = true;
    }

    /// <summary>
    /// Same logic as cbSource1_SelectionChanged for the channel 2 controls.
    /// </summary>
    private void cbSource2_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (e.AddedItems.Count == 0)
        return;

      MPSOURCE Def = e.AddedItems[0] as MPSOURCE;
      var vis = Def.ID == 0 ? Visibility.Collapsed : Visibility.Visible;
      var OpType = cbOutputType2.SelectedItem as AnalogOutputTypeEntry;
      var OpTypeVal = OpType == null ? AnalogOutputType.Deactivated : OpType.OutputType;
      var MinMaxVisible = vis != Visibility.Visible || OpTypeVal == AnalogOutputType.Deactivated ? Visibility.Collapsed : Visibility.Visible;

      SetMinMaxVisibility_CH2(MinMaxVisible);
      lOutputType2.Visibility = vis;
      cbOutputType2.Visibility = vis;

      String Name, Einheit;
      EMPQ_Tools.GetNameUndEinheit(Def, this.Config, out Name, out Einheit);
      lSourceValueForOutputMinUnit2.Content = Einheit;
      lSourceValueForOutputMaxUnit2.Content = Einheit;

      this.ParameterGeändert = true;
    }
    
    /// <summary>
    /// Shows or hides the min/max labels, fields and unit labels of channel 1 together.
    /// </summary>
    private void SetMinMaxVisibility_CH1(Visibility MinMaxVisible)
    {
        lSourceValueForOutputMin1.Visibility = MinMaxVisible;
        lSourceValueForOutputMax1.Visibility = MinMaxVisible;

        tbSourceValueForOutputMax1.Visibility = MinMaxVisible; ;
        tbSourceValueForOutputMin1.Visibility = MinMaxVisible;

        lSourceValueForOutputMaxUnit1.Visibility = MinMaxVisible;
        lSourceValueForOutputMinUnit1.Visibility = MinMaxVisible;
        
    }

    /// <summary>
    /// Channel 2 counterpart of SetMinMaxVisibility_CH1.
    /// </summary>
    private void SetMinMaxVisibility_CH2(Visibility MinMaxVisible)
    {
        lSourceValueForOutputMin2.Visibility = MinMaxVisible;
        lSourceValueForOutputMax2.Visibility = MinMaxVisible;

        tbSourceValueForOutputMax2.Visibility = MinMaxVisible;
        tbSourceValueForOutputMin2.Visibility = MinMaxVisible; ;

        lSourceValueForOutputMaxUnit2.Visibility = MinMaxVisible;
        lSourceValueForOutputMinUnit2.Visibility = MinMaxVisible;

    }

    /// <summary>
    /// Min/max fields are hidden only for Deactivated. For the other types the labels name the
    /// measured value mapped to the lower and upper output end, e.g. I4_20mA pairs the 4 mA and 20
    /// mA texts. Deactivated keeps the previous label text, as the labels are hidden then.
    /// </summary>
    private void cbOutputType1_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (e.AddedItems.Count == 0)
        return;

      AnalogOutputType OpType = (e.AddedItems[0] as AnalogOutputTypeEntry).OutputType;
      var MinMaxVisible = OpType == AnalogOutputType.Deactivated ? Visibility.Collapsed : Visibility.Visible;

      SetMinMaxVisibility_CH1(MinMaxVisible);

      switch (OpType)
      {
        case AnalogOutputType.U0_10V:
          lSourceValueForOutputMin1.Content = ConfigAnalog_Res.Messwert_U0;
          lSourceValueForOutputMax1.Content = ConfigAnalog_Res.Messwert_U10;
          break;
        case AnalogOutputType.I0_20mA:
          lSourceValueForOutputMin1.Content = ConfigAnalog_Res.Messwert_I0;
          lSourceValueForOutputMax1.Content = ConfigAnalog_Res.Messwert_I20;
          break;
        case AnalogOutputType.I4_20mA:
          lSourceValueForOutputMin1.Content = ConfigAnalog_Res.Messwert_I4;
          lSourceValueForOutputMax1.Content = ConfigAnalog_Res.Messwert_I20;
          break;
        case AnalogOutputType.Deactivated:
          break;
      }

      this.ParameterGeändert = true;
    }

    /// <summary>
    /// Same logic as cbOutputType1_SelectionChanged for the channel 2 controls.
    /// </summary>
    private void cbOutputType2_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (e.AddedItems.Count == 0)
        return;

      AnalogOutputType OpType = (e.AddedItems[0] as AnalogOutputTypeEntry).OutputType;
      var MinMaxVisible = OpType == AnalogOutputType.Deactivated ? Visibility.Collapsed : Visibility.Visible;

      SetMinMaxVisibility_CH2(MinMaxVisible);
      
      switch (OpType)
      {
        case AnalogOutputType.U0_10V:
          lSourceValueForOutputMin2.Content = ConfigAnalog_Res.Messwert_U0;
          lSourceValueForOutputMax2.Content = ConfigAnalog_Res.Messwert_U10;
          break;
        case AnalogOutputType.I0_20mA:
          lSourceValueForOutputMin2.Content = ConfigAnalog_Res.Messwert_I0;
          lSourceValueForOutputMax2.Content = ConfigAnalog_Res.Messwert_I20;
          break;
        case AnalogOutputType.I4_20mA:
          lSourceValueForOutputMin2.Content = ConfigAnalog_Res.Messwert_I4;
          lSourceValueForOutputMax2.Content = ConfigAnalog_Res.Messwert_I20;
          break;
        case AnalogOutputType.Deactivated:
          break;
      }

      this.ParameterGeändert = true;
    }
  }
}
