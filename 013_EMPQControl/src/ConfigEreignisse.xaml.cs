/*
 * Edits a device's event, action and event-to-action link settings on working copies until the
 * user confirms. ShowControl swaps itself into the parent panel, copies Config.EventSettings into
 * three observable collections and binds the editor controls to two scratch objects, AktEvent and
 * AktAction. Selecting a list entry copies it into the matching scratch object. The routed
 * commands copy the scratch object back out as a new or replacing entry, and their CanExecute
 * handlers validate the input and paint controls that fail. OK writes the collections back into
 * Config; Abbruch only restores the previous panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using MelsaLix;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Net.Sockets;
using System.ComponentModel;

namespace EMPQ_Control
{
    /// <summary>
    /// Interaction logic for ConfigEreignisse.xaml
    /// </summary>
    public partial class ConfigEreignisse : UserControl, GARNENO_Interfaces.IPartialConfigControl
    {
        /// <summary>
        /// Routed commands shared by all instances. Each one has an Executed/CanExecute handler
        /// pair below, and the CanExecute result enables or disables whatever invokes the command.
        /// </summary>
        public static RoutedCommand OK_Zurück = new RoutedCommand();
        public static RoutedCommand Abbruch_Zurück = new RoutedCommand();

        public static RoutedCommand Add_HarmonicsLimitExceedingEvents = new RoutedCommand();

        public static RoutedCommand NewEvent = new RoutedCommand();
        public static RoutedCommand AddEvent = new RoutedCommand();
        public static RoutedCommand ReplaceEvent = new RoutedCommand();
        public static RoutedCommand DeleteEvent = new RoutedCommand();
        public static RoutedCommand NewAction = new RoutedCommand();
        public static RoutedCommand AddAction = new RoutedCommand();
        public static RoutedCommand ReplaceAction = new RoutedCommand();
        public static RoutedCommand DeleteAction = new RoutedCommand();
        public static RoutedCommand AddMP = new RoutedCommand();
        public static RoutedCommand DeleteMP = new RoutedCommand();
        public static RoutedCommand NewEventControlledAction = new RoutedCommand();
        public static RoutedCommand AddEventControlledAction = new RoutedCommand();
        public static RoutedCommand ReplaceEventControlledAction = new RoutedCommand();
        public static RoutedCommand DeleteEventControlledAction = new RoutedCommand();
        
        /// <summary>
        /// Set whenever Events, Actions or EventControlledActions change. Together with an
        /// error-free grid it enables OK, and ShowControl clears it at the end of setup.
        /// </summary>
        public bool ParameterGeändert { get; set; }
        public Panel ParentContainer { get; set; }
        public Panel ContainerToGoBack { get; set; }
        public SWCOM.Gerät GR { get; set; }
        /// <summary>
        /// Measuring-point sources passed to the constructor. Every list of selectable sources is
        /// built from it, and SetBinding returns early while it is null.
        /// </summary>
        List<SWCOM.MPSOURCE> MPSources = null;

        /// <summary>
        /// Scratch event the event editors are bound to. Selecting a list entry copies that entry
        /// into it, and Add/Replace copy it out into a new Event_Notifyable. The bound object
        /// therefore stays the same and is never itself stored in Events.
        /// </summary>
        private Event_Notifyable AktEvent;
        /// <summary>
        /// Scratch action the action editors are bound to, handled the same way as AktEvent. Its
        /// MeteringMPs collection is what the selected-points list shows and what AddMP/DeleteMP
        /// edit.
        /// </summary>
        private Action_Notifyable AktAction;
        /// <summary>
        /// When set, both validation methods return a fixed list of controls instead of checking
        /// the input. A non-empty result keeps Add and Replace disabled.
        /// </summary>
        private bool InitErrors;
        /// <summary>
        /// True when the event editors hold input that differs from what was last loaded or stored.
        /// The Add and Replace commands for events require it.
        /// </summary>
        private bool AktEventGeändert;

        #region Constructors

        public ConfigEreignisse()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores GR and the source list. Both must be non-null before SetBinding binds anything.
        /// </summary>
        public ConfigEreignisse(SWCOM.Gerät_PNET GR, SWCOM.SWCOM_Base SWC, List<SWCOM.MPSOURCE> MPSources)
            : this()
        {
            this.GR = GR;
            this.MPSources = MPSources;
        }

        #endregion

        #region Local overlay

        /// <summary>
        /// Working copies edited by this control. Config.EventSettings stays untouched until
        /// AcceptChangedParams rebuilds it from them.
        /// </summary>
        ObservableCollection<Event_Notifyable> Events = new ObservableCollection<Event_Notifyable>();
        ObservableCollection<Action_Notifyable> Actions = new ObservableCollection<Action_Notifyable>();
        ObservableCollection<EventControlledAction_Notifyable> EventControlledActions = new ObservableCollection<EventControlledAction_Notifyable>();

        /// <summary>
        /// Refills the working collections from Config.EventSettings, wrapping each stored item in
        /// a notifying copy so edits don't reach Config directly. Event-controlled actions are
        /// wrapped as they are.
        /// </summary>
        private void GetCopiesOfParams()
        {
            Events.Clear();
            foreach (EVENT E in Config.EventSettings.Events)
            {
                Event_Notifyable EN = new Event_Notifyable(MPSources, Config, E);
                // Events whose wrapper ends up with a null Name are left out of the working list.
                if (EN.Name != null)
                {
                    Events.Add(EN);
                }
            }

            Actions.Clear();
            Action_Notifyable AN;
            // Actions always starts with a placeholder of type ACT_NONE and ID 0. An action slot
            // holding ID 0 means "no action", and the grid's action columns offer this entry as
            // that choice.
            AN = new Action_Notifyable(MPSources, Config);
            AN.ID = 0;
            AN.Type = ActionType.ACT_NONE;
            AN.Name = ConfigEreignisse_Res.Type_ACT_NONE;
            Actions.Add(AN);
            foreach (ACTION A in Config.EventSettings.Actions)
            {
                AN = new Action_Notifyable(MPSources, Config, A);
                Actions.Add(AN);
            }

            EventControlledActions.Clear();
            foreach (EVENTCONTROLLEDACTION E in Config.EventSettings.EventControlledActions)
            {
                EventControlledAction_Notifyable EN = new EventControlledAction_Notifyable(E);
                EventControlledActions.Add(EN);
            }
        }

        /// <summary>
        /// Writes the working copies back. Each Config.EventSettings list is cleared and gets one
        /// converted item per entry, in collection order rather than the name-sorted order shown in
        /// the lists.
        /// </summary>
        private void AcceptChangedParams()
        {
            Config.EventSettings.Events.Clear();
            foreach (Event_Notifyable EN in Events)
            {
                Config.EventSettings.Events.Add(EN.CreateEVENT(Config));
            }

            Config.EventSettings.Actions.Clear();
            foreach (Action_Notifyable AN in Actions)
            {
                // Actions of type ACT_NONE, including the placeholder, are not written to the
                // settings.
                if (AN.Type != ActionType.ACT_NONE)
                {
                    Config.EventSettings.Actions.Add(AN.CreateACTION());
                }
            }

            Config.EventSettings.EventControlledActions.Clear();
            foreach (EventControlledAction_Notifyable EN in EventControlledActions)
            {
                Config.EventSettings.EventControlledActions.Add(EN.Create_EVENTCONTROLLEDACTION());
            }

            // MarkChanged is called on every commit, even when nothing was edited.
            Config.MarkChanged();
        }

        /// <summary>
        /// Fills every selector and binds each editor to AktEvent or AktAction. At the end it
        /// resets both scratch objects to default content and hands the working collections to the
        /// grid.
        /// </summary>
        private void SetBinding()
        {
            // Without an initialized control, GR and MPSources, nothing is bound and the scratch
            // objects keep the content ShowControl gave them.
            if (!this.IsInitialized) return;
            if (this.GR == null) return;
            if (this.MPSources == null) return;

            //************************ Events ****************************

            Bind_lbEvents();

            FillAndBindcbEventType();
            FillAndBindcbCounter();
            FillAndBindcbSourceLimitChanged();
            FillAndBindcbSourceConfigChanged();
            FillAndBindcbTimeEvent_ID();
            FillAndBindcbAlarmFlag_Source_ID();

            FillAndBindcbLimitExceding_Source_ID();

            // The four limit-exceeding numbers are bound by property name to AktEvent. Their
            // ValueChanged handlers below set AktEventGeändert.
            FWTools.BindDoubleTextBox(dbLimitExceeding_Limit, AktEvent, "Limit");
            FWTools.BindDoubleTextBox(dbLimitExceeding_Delay, AktEvent, "Delay");
            FWTools.BindDoubleTextBox(dbLimitExceeding_Integral, AktEvent, "Integral");
            FWTools.BindDoubleTextBox(dbLimitExceeding_Hysteresis, AktEvent, "Hysteresis");
            FillAndBindcbLimitExceding_TriggerWhen();
            FillAndBindcbLimitExceding_RaiseEventWhen();

            FWTools.BindDoubleTextBox(dbVoltage_eff, AktEvent, "Voltage_eff");
            FWTools.BindDoubleTextBox(dbTolerance_abs, AktEvent, "Tolerance_abs");
            FillAndBindcbPhase();

            //************************ Actions ****************************

            ListCollectionView ActionLCV = new ListCollectionView(Actions);
            // The actions list shows a name-sorted view over the working collection. Adding to or
            // removing from Actions updates the list without rebinding.
            ActionLCV.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            lbActions.ItemsSource = ActionLCV;

            FillAndBindcbActionType();
            FWTools.BindTextBox(tbActionName, AktAction, "Name");
            FWTools.BindTextBox(tbEmailAddr1, AktAction, "Addr1");
            FWTools.BindTextBox(tbEmailAddr2, AktAction, "Addr2");
            FillandBindcbACT_EMAIL_MaxAttachmentSize();
            FWTools.BindTextBox(tbSMSAddr1, AktAction, "Addr1");
            FWTools.BindTextBox(tbSMSAddr2, AktAction, "Addr2");
            FWTools.BindTextBox(tbFAXAddr1, AktAction, "Addr1");
            FWTools.BindTextBox(tbFAXAddr2, AktAction, "Addr2");
            FWTools.BindUpDown(udACT_STARTMETERING_Pretrigger, AktAction, "Pretrigger");
            FWTools.BindDoubleTextBox(dtbACT_STARTMETERING_IntegralTimeForExtrema, AktAction, "IntegralTimeForExtrema");
            FWTools.BindIntegerTextBox(itbACT_STARTMETERING_MaxDuration, AktAction, "MaxDuration");
            FillAndBindcbACT_STARTMETERING_TimeEvent_ID();
            FillAndBindlbVerfügbareMesspunkte();
            FillAndBindlbAusgewählteMesspunkte();
            FillcbMPVerarbeitung();
            // Preselects the second processing type, so AddMP finds a selection even if the user
            // never touches this combo.
            cbMPVerarbeitung.SelectedIndex = 1;
            FWTools.BindUpDown(udACT_AQUIRECURVE_Pretrigger, AktAction, "Pretrigger");
            FillAndBindcbACT_AQUIRECURVE_Data();
            FillAndBindcbACT_AQUIRECURVE_Duration();
            FillAndBindcbACT_RESETCOUNTER_Counter();
            FillAndBindcbACT_S0OUTPUT_Output_ID();
            FWTools.BindUpDown(udACT_S0OUTPUT_Duration, AktAction, "Duration");
            FWTools.BindUpDown(udACT_ALARMREL_Duration, AktAction, "Duration");
            FWTools.BindTextBox(tbACT_PRINTER_IPAddr, AktAction, "IPAddr");
            FillAndBindcbACT_PRINTER_PrinterType();
            FillAndBindtbACT_DISPLAY_DisplayDuration();


            //************************************************************

            AktEvent.CopyFrom(new E_LIMITEXCEEDING());
            // After binding, the scratch objects get default content: a fresh limit-exceeding
            // event and an e-mail action named from the e-mail type resource.
            ACTION A = new ACT_EMAIL();
            A.Name = ConfigEreignisse_Res.Type_ACT_EMAIL;
            AktAction.CopyFrom(A);
            // The grid's combo columns take their choices straight from Events and Actions, so the
            // ACT_NONE placeholder appears as an action choice.
            dgcEvent.ItemsSource = Events;
            dgcAction1.ItemsSource = Actions;
            dgcAction2.ItemsSource = Actions;
            dgcAction3.ItemsSource = Actions;
            dgEventControlledActions.ItemsSource = EventControlledActions;
        }

        /// <summary>
        /// Replaces the events list's source with a new name-sorted view over Events. Setting
        /// ItemsSource to null first detaches the previous view. It runs at setup and after the
        /// harmonics batch.
        /// </summary>
        private void Bind_lbEvents()
        {
            lbEvents.ItemsSource = null;
            ListCollectionView EventLCV = new ListCollectionView(Events);
            EventLCV.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            lbEvents.ItemsSource = EventLCV;
        }

        /// <summary>
        /// fills the combobox cbEventType and binds it
        /// </summary>
        private void FillAndBindcbEventType()
        {
            // Every EventType value gets an entry, shown sorted by Name. AktEvent.Type is bound
            // through the entry's Type member.
            cbEventType.Items.Clear();
            foreach (EventType ET in Enum.GetValues(typeof(EventType)))
            {
                EventTypeEntry ETE = new EventTypeEntry(ET);
                cbEventType.Items.Add(ETE);
            }

            cbEventType.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            FWTools.BindComboBox(cbEventType, AktEvent, "Type", "Type");
        }

        private void FillandBindcbACT_EMAIL_MaxAttachmentSize()
        {
            cbACT_EMAIL_MaxAttachmentSize.Items.Clear();
            foreach (Max_AttachmentSize MAS in Enum.GetValues(typeof(Max_AttachmentSize)))
            {
                MaxAttachmentSizeEntry MASE = new MaxAttachmentSizeEntry(MAS);
                cbACT_EMAIL_MaxAttachmentSize.Items.Add(MASE);
            }
            FWTools.BindComboBox(cbACT_EMAIL_MaxAttachmentSize, AktAction, "MaxAttachmentSize", "MaxAttachmentSize");
        }

        private void FillAndBindcbACT_STARTMETERING_TimeEvent_ID()
        {
            // Time events come directly from Config.TimeEvents and are matched by ID against
            // AktAction.TimeEvent_ID.
            cbACT_STARTMETERING_TimeEvent_ID.ItemsSource = Config.TimeEvents;
            FWTools.BindComboBox(cbACT_STARTMETERING_TimeEvent_ID, AktAction, "TimeEvent_ID", "ID");
        }

        private void FillAndBindlbVerfügbareMesspunkte()
        {
            // Only sources flagged as meters with an ID above 0 are offered. They are sorted and
            // grouped by GroupName, then sorted by Name within each group.
            ObservableCollection<MeteringSourceEntry> MeteringSources = new ObservableCollection<MeteringSourceEntry>();
            foreach (SWCOM.MPSOURCE MP in MPSources)
            {
                if (MP.isMeter && MP.ID > 0)
                {
                    MeteringSources.Add(new MeteringSourceEntry(MP, Config));
                }
            }

            ListCollectionView MeteringSourcesLCV = new ListCollectionView(MeteringSources);
            MeteringSourcesLCV.SortDescriptions.Add(new SortDescription("GroupName", ListSortDirection.Ascending));
            MeteringSourcesLCV.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            MeteringSourcesLCV.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
            lbVerfügbareMesspunkte.ItemsSource = MeteringSourcesLCV;
        }

        private void FillAndBindlbAusgewählteMesspunkte()
        {
            // Shows the scratch action's metering points. AddMP and DeleteMP change this
            // collection, not a stored action.
            ListCollectionView MeteringMPsLCV = new ListCollectionView(AktAction.MeteringMPs);
            MeteringMPsLCV.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            lbAusgewählteMesspunkte.ItemsSource = MeteringMPsLCV;
        }

        private void FillcbMPVerarbeitung()
        {
            // This combo is not bound to any property. The chosen processing type is read only
            // when a metering point is added.
            cbMPVerarbeitung.Items.Clear();
            foreach (MP_RecordType MP_RT in Enum.GetValues(typeof(MP_RecordType)))
            {
                MP_RecordTypeEntry MP_RTE = new MP_RecordTypeEntry(MP_RT);
                cbMPVerarbeitung.Items.Add(MP_RTE);
            }
        }

        private void FillAndBindcbCounter()
        {
            cbCounter.Items.Clear();
            foreach (Counter C in Enum.GetValues(typeof(Counter)))
            {
                cbCounter.Items.Add(new CounterEntry(C));
            }
            FWTools.BindComboBox(cbCounter, AktEvent, "Counter", "Counter");
        }

        /// <summary>
        /// This combo and cbSourceLimitChanged are both bound to AktEvent.Source. Which one the
        /// user sees depends on the event type's tab.
        /// </summary>
        private void FillAndBindcbSourceConfigChanged()
        {
            cbSourceConfigChanged.Items.Clear();
            foreach (ChangeSource S in Enum.GetValues(typeof(ChangeSource)))
            {
                cbSourceConfigChanged.Items.Add(new ChangeSourceEntry(S));
            }
            FWTools.BindComboBox(cbSourceConfigChanged, AktEvent, "Source", "Source");
        }

        private void FillAndBindcbSourceLimitChanged()
        {
            cbSourceLimitChanged.Items.Clear();
            foreach (ChangeSource S in Enum.GetValues(typeof(ChangeSource)))
            {
                cbSourceLimitChanged.Items.Add(new ChangeSourceEntry(S));
            }
            FWTools.BindComboBox(cbSourceLimitChanged, AktEvent, "Source", "Source");
        }

        private void FillAndBindcbTimeEvent_ID()
        {
            // Setting ItemsSource to null before reassigning makes the combo rebuild its items
            // from Config.TimeEvents. The name sort is then added to the combo's own item view.
            cbTimeEvent_ID.ItemsSource = null;
            cbTimeEvent_ID.ItemsSource = Config.TimeEvents;
            FWTools.BindComboBox(cbTimeEvent_ID, AktEvent, "TimeEvent_ID", "ID");
            cbTimeEvent_ID.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }

        private void FillAndBindcbAlarmFlag_Source_ID()
        {
            cbAlarmFlag_Source_ID.Items.Clear();
            foreach (SWCOM.MPSOURCE MP in MPSources)
            {
                // The group name must match exactly, including case. All other sources are left
                // out of the alarm-flag choices.
                if (MP.Group == "error flags")
                {
                    cbAlarmFlag_Source_ID.Items.Add(MP);
                }
            }
            FWTools.BindComboBox(cbAlarmFlag_Source_ID, AktEvent, "AlarmFlag_Source_ID", "ID");
        }

        private void FillAndBindcbLimitExceding_Source_ID()
        {
            ObservableCollection<AlarmSourceEntry> AlarmEvents = new ObservableCollection<AlarmSourceEntry>();
            foreach (SWCOM.MPSOURCE MP in MPSources)
            {
                // Uses the same filter and grouping as the metering list but on the alarm flag.
                // The chosen entry's ID is bound to AktEvent.Source_ID.
                if (MP.isAlarm && MP.ID > 0)
                {
                    AlarmEvents.Add(new AlarmSourceEntry(MP, Config));
                }
            }

            ListCollectionView AlarmEventsLCV = new ListCollectionView(AlarmEvents);
            AlarmEventsLCV.SortDescriptions.Add(new SortDescription("GroupName", ListSortDirection.Ascending));
            AlarmEventsLCV.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            AlarmEventsLCV.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
            cbLimitExceding_Source_ID.ItemsSource = AlarmEventsLCV;
            FWTools.BindComboBox(cbLimitExceding_Source_ID, AktEvent, "Source_ID", "ID");
        }

        private void FillAndBindcbLimitExceding_TriggerWhen()
        {
            cbLimitExceding_TriggerWhen.Items.Clear();
            foreach (TriggerWhen TW in Enum.GetValues(typeof(TriggerWhen)))
            {
                cbLimitExceding_TriggerWhen.Items.Add(new TriggerWhenEntry(TW));
            }
            FWTools.BindComboBox(cbLimitExceding_TriggerWhen, AktEvent, "TriggerWhen", "TriggerWhen");
        }

        private void FillAndBindcbLimitExceding_RaiseEventWhen()
        {
            cbLimitExceding_RaiseEventWhen.Items.Clear();
            foreach (RaiseEventWhen RE in Enum.GetValues(typeof(RaiseEventWhen)))
            {
                cbLimitExceding_RaiseEventWhen.Items.Add(new RaiseEventWhenEntry(RE));
            }
            FWTools.BindComboBox(cbLimitExceding_RaiseEventWhen, AktEvent, "RaiseEventWhen", "RaiseEventWhen");
        }

        private void FillAndBindcbPhase()
        {
            cbPhase.Items.Clear();
            // Phase choices are the fixed values 0 to 3.
            cbPhase.Items.Add(new PhaseEntry(0));
            cbPhase.Items.Add(new PhaseEntry(1));
            cbPhase.Items.Add(new PhaseEntry(2));
            cbPhase.Items.Add(new PhaseEntry(3));
            FWTools.BindComboBox(cbPhase, AktEvent, "Phase", "Phase");
        }

        private void FillAndBindcbActionType()
        {
            cbActionType.Items.Clear();
            foreach (ActionType AT in Enum.GetValues(typeof(ActionType)))
            {
                // SMS, fax and printer types are not offered. Stored actions of those types still
                // load, validate and get their own tabs, but the combo has no entry to show for
                // them, and the type check in FindActionControlsWithError reports a combo without
                // a selection.
                if (AT == ActionType.ACT_SMS || AT == ActionType.ACT_FAX || AT == ActionType.ACT_PRINTER)
                {
                }
                else
                {
                    ActionTypeEntry ATE = new ActionTypeEntry(AT);
                    cbActionType.Items.Add(ATE);
                }
            }
            FWTools.BindComboBox(cbActionType, AktAction, "Type", "Type");
        }

        private void FillAndBindtbACT_DISPLAY_DisplayDuration()
        {
            cbACT_DISPLAY_DisplayDuration.Items.Clear();
            foreach (DisplayDuration DD in Enum.GetValues(typeof(DisplayDuration)))
            {
                DisplayDurationEntry DDE = new DisplayDurationEntry(DD);
                cbACT_DISPLAY_DisplayDuration.Items.Add(DDE);
            }
            FWTools.BindComboBox(cbACT_DISPLAY_DisplayDuration, AktAction, "DisplayDuration", "DisplayDuration");
        }

        private void FillAndBindcbACT_RESETCOUNTER_Counter()
        {
            cbACT_RESETCOUNTER_Counter.Items.Clear();
            foreach (Counter Cntr in Enum.GetValues(typeof(Counter)))
            {
                CounterEntry CE = new CounterEntry(Cntr);
                cbACT_RESETCOUNTER_Counter.Items.Add(CE);
            }
            FWTools.BindComboBox(cbACT_RESETCOUNTER_Counter, AktAction, "Counter", "Counter");
        }

        private void FillAndBindcbACT_S0OUTPUT_Output_ID()
        {
            cbACT_S0OUTPUT_Output_ID.Items.Clear();
            // Outputs are listed as configured in Config.S0_Outputs and matched by ID against
            // AktAction.Output_ID.
            foreach (S0_OUTPUT S0O in Config.S0_Outputs)
            {
                cbACT_S0OUTPUT_Output_ID.Items.Add(S0O);
            }
            FWTools.BindComboBox(cbACT_S0OUTPUT_Output_ID, AktAction, "Output_ID", "ID");
        }

        private void FillAndBindcbACT_PRINTER_PrinterType()
        {
            cbACT_PRINTER_PrinterType.Items.Clear();
            foreach (PrinterType PT in Enum.GetValues(typeof(PrinterType)))
            {
                PrinterTypeEntry PTE = new PrinterTypeEntry(PT);
                cbACT_PRINTER_PrinterType.Items.Add(PTE);
            }
            FWTools.BindComboBox(cbACT_PRINTER_PrinterType, AktAction, "PrinterType", "PrinterType");
        }

        private void FillAndBindcbACT_AQUIRECURVE_Data()
        {
            cbACT_AQUIRECURVE_Data.Items.Clear();
            foreach (Curve_Data CD in Enum.GetValues(typeof(Curve_Data)))
            {
                CurveData_Entry CDE = new CurveData_Entry(CD);
                cbACT_AQUIRECURVE_Data.Items.Add(CDE);
            }
            FWTools.BindComboBox(cbACT_AQUIRECURVE_Data, AktAction, "CurveData", "CurveData");
        }

        private void FillAndBindcbACT_AQUIRECURVE_Duration()
        {
            cbACT_AQUIRECURVE_Duration.Items.Clear();
            foreach (Curve_Duration CD in Enum.GetValues(typeof(Curve_Duration)))
            {
                CurveDuration_Entry CDE = new CurveDuration_Entry(CD);
                cbACT_AQUIRECURVE_Duration.Items.Add(CDE);
            }
            FWTools.BindComboBox(cbACT_AQUIRECURVE_Duration, AktAction, "CurveDuration", "CurveDuration");
        }

        #endregion

        #region implements interface IconfigControl

        public event GARNENO_Interfaces.UserControlClosedEventHandler UserControlClosed;

        /// <summary>
        /// Takes over the parent panel, loads the working copies and binds the editors. Config_Base
        /// must be an EMPQ_SETTINGS; any other type leaves Config null.
        /// </summary>
        public System.Windows.Controls.UserControl ShowControl(System.Windows.Controls.Panel ParentContainer, bool IsConfigControl, DrameNo.DRAMENO_BASE Config_Base)
        {
            this.ParentContainer = ParentContainer;
            // IsConfigControl becomes true whatever is passed. The argument only decides
            // IsConfigControlActive.
            this.IsConfigControl = true;
            this.Config = Config_Base as EMPQ_SETTINGS;
            // The scratch objects must exist before SetBinding, because every editor binds to
            // them.
            this.AktEvent = new Event_Notifyable(MPSources, Config, new E_LIMITEXCEEDING());
            this.AktAction = new Action_Notifyable(MPSources, Config, new ACT_EMAIL());
            // The parent's first child must be a Panel. It is kept so HideControl can put it back
            // after Children is cleared.
            ContainerToGoBack = (Panel)ParentContainer.Children[0];
            if (IsConfigControl) IsConfigControlActive = true;
            ParentContainer.Children.Clear();
            ParentContainer.Children.Add(this);
            this.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            // The copies are loaded before binding, so the lists and grid columns receive filled
            // collections.
            GetCopiesOfParams();
            SetBinding();
            // The attachment settings are visible only when GR.Version is at least 159.
            grAnhang.Visibility = GR.Version >= 159 ? Visibility.Visible : Visibility.Collapsed;
            // Filling and binding the editors can fire their change handlers, which set these
            // flags. Clearing them last starts the control with OK, Add and Replace disabled.
            ParameterGeändert = false;
            AktEventGeändert = false;
            AktActionGeändert = false;
            return this;
        }

        /// <summary>
        /// Restores the panel saved by ShowControl and raises UserControlClosed. Nothing is written
        /// to Config here: OK calls AcceptChangedParams first, while Abbruch does not, so
        /// cancelling drops all edits.
        /// </summary>
        public void HideControl()
        {
            ParentContainer.Children.Clear();
            ParentContainer.Children.Add(ContainerToGoBack);
            IsConfigControlActive = false;
            // Raises the event only if a handler is attached.
            if (this.UserControlClosed != null) this.UserControlClosed(this);
        }

        public bool IsConfigControl { get; set; }

        public bool IsConfigControlActive { get; set; }

        #endregion

        /// <summary>
        /// Settings object the working copies are loaded from and written back to, set by
        /// ShowControl.
        /// </summary>
        public EMPQ_SETTINGS Config { get; set; }

        /// <summary>
        /// Checks the event editors for the current AktEvent.Type and returns the controls in
        /// error. Every check passes its condition to ShowControlInErrorStyle, so controls that
        /// pass get false and failing ones get marked. It runs from CanExecute handlers, so it is
        /// evaluated again whenever WPF requeries the commands.
        /// </summary>
        private List<Control> FindEventControlsWithError()
        {
            List<Control> Result = new List<Control>();
            if (InitErrors)
            {
                Result.Add(cbAlarmFlag_Source_ID);
                Result.Add(cbLimitExceding_Source_ID);
                return Result;
            }

            bool cond;

            // A type must be chosen, whatever the type-specific checks find.
            cond = cbEventType.SelectedIndex < 0;
            FWTools.ShowControlInErrorStyle(cbEventType, cond, Colors.Pink, ConfigEreignisse_Res.KeinEreignisTypAusgewählt);
            if (cond) Result.Add(cbEventType);
            // Only the types listed here need an extra selection. Other types pass once a type is
            // chosen.
            switch (AktEvent.Type)
            {
                case EventType.E_COUNTERSET:
                    cond = cbCounter.SelectedIndex < 0;
                    FWTools.ShowControlInErrorStyle(cbCounter, cond, Colors.Pink, ConfigEreignisse_Res.KeinZählerAusgewählt);
                    if (cond) Result.Add(cbCounter);
                    break;
                case EventType.E_LIMITCHANGED:
                    cond = cbSourceLimitChanged.SelectedIndex < 0;
                    FWTools.ShowControlInErrorStyle(cbSourceLimitChanged, cond, Colors.Pink, ConfigEreignisse_Res.KeineÄnderungsquelleAusgewählt);
                    if (cond) Result.Add(cbSourceLimitChanged);
                    break;
                case EventType.E_CONFIGCHANGED:
                    cond = cbSourceConfigChanged.SelectedIndex < 0;
                    FWTools.ShowControlInErrorStyle(cbSourceConfigChanged, cond, Colors.Pink, ConfigEreignisse_Res.KeineÄnderungsquelleAusgewählt);
                    if (cond) Result.Add(cbSourceConfigChanged);
                    break;
                case EventType.E_TIMEEVENT:
                    cond = cbTimeEvent_ID.SelectedIndex < 0;
                    FWTools.ShowControlInErrorStyle(cbTimeEvent_ID, cond, Colors.Pink, ConfigEreignisse_Res.KeinZeitereignisAusgewählt);
                    if (cond) Result.Add(cbTimeEvent_ID);
                    break;
                case EventType.E_LIMITEXCEEDING:
                    cond = cbLimitExceding_Source_ID.SelectedIndex < 0;
                    FWTools.ShowControlInErrorStyle(cbLimitExceding_Source_ID, cond, Colors.Pink, ConfigEreignisse_Res.KeinMesswertAusgewählt);
                    if (cond) Result.Add(cbLimitExceding_Source_ID);
                    if (cbLimitExceding_Source_ID.SelectedItem != null)
                    {
                        AlarmSourceEntry ASE = cbLimitExceding_Source_ID.SelectedItem as AlarmSourceEntry;
                        if (ASE != null)
                        {
                            // The limit must lie between the source's Analog_Min and Analog_Max,
                            // or between 0 and 1 for boolean sources. Example: with Analog_Min 0
                            // and Analog_Max 500, a limit of 520 marks the limit box.
                            double Min = ASE.AL.Analog_Min;
                            double Max = ASE.AL.Analog_Max;
                            if (ASE.AL.Type == SWCOM.ValueType.Bool)
                            {
                                Min = 0; Max = 1;
                            }
                            cond = dbLimitExceeding_Limit.Value < Min || dbLimitExceeding_Limit.Value > Max;
                            FWTools.ShowControlInErrorStyle(dbLimitExceeding_Limit, cond, Colors.Pink, string.Format(ConfigEreignisse_Res.LimitGrenzenVerletzt, ASE.AL.Analog_Min, ASE.AL.Analog_Max, ASE.Einheit));
                            if (cond) Result.Add(dbLimitExceeding_Limit);
                            // Hysteresis must lie between 0 and the limit's magnitude. With a
                            // limit of -10, any hysteresis from 0 to 10 passes and 12 fails.
                            cond = dbLimitExceeding_Hysteresis.Value < 0 || dbLimitExceeding_Hysteresis.Value > Math.Abs(dbLimitExceeding_Limit.Value.Value);
                            FWTools.ShowControlInErrorStyle(dbLimitExceeding_Hysteresis, cond, Colors.Pink, string.Format(ConfigEreignisse_Res.HystereseGrößerLimit, dbLimitExceeding_Limit.Value, ASE.Einheit));
                            if (cond) Result.Add(dbLimitExceeding_Hysteresis);
                        }
                    }
                    break;
            }
            return Result;
        }

        /// <summary>
        /// Checks the action editors for AktAction.Type and returns the controls in error, painting
        /// each checked control. NoSameNameCheck is true for Replace, where the action being
        /// replaced already holds its name, and false for Add, where the name must be new.
        /// </summary>
        private List<Control> FindActionControlsWithError(bool NoSameNameCheck)
        {
            List<Control> Result = new List<Control>();
            if (InitErrors)
            {
                Result.Add(lbVerfügbareMesspunkte);
                Result.Add(lbAusgewählteMesspunkte);
                return Result;
            }

            bool cond;

            cond = cbActionType.SelectedIndex < 0;
            FWTools.ShowControlInErrorStyle(cbActionType, cond, Colors.Pink, ConfigEreignisse_Res.KeinAktionstypAusgewählt);
            if (cond) Result.Add(cbActionType);

            // A duplicate name is shown with a white style rather than pink. When it fires, the
            // empty-name check is skipped, so that check's style doesn't overwrite the duplicate
            // message.
            if (!NoSameNameCheck)
            {
                cond = FindActionwithThisName(tbActionName.Text) != null;
                FWTools.ShowControlInErrorStyle(tbActionName, cond, Colors.White, ConfigEreignisse_Res.AktionNameBereitsVerwendet);
                if (cond) Result.Add(tbActionName);
            }
            else
            {
                cond = false;
            }

            if (!cond)
            {
                cond = tbActionName.Text.Trim() == string.Empty;
                FWTools.ShowControlInErrorStyle(tbActionName, cond, Colors.Pink, ConfigEreignisse_Res.ActionNameLeer);
                if (cond) Result.Add(tbActionName);
            }

            switch (AktAction.Type)
            {
                case ActionType.ACT_EMAIL:
                    // Each address box is checked only while the other box is blank, so one valid
                    // address is enough. With both boxes blank, both are checked. The SMS and fax
                    // cases follow the same pattern.
                    cond = tbEmailAddr2.Text.Trim() == string.Empty && EmailAddrValidationRule.Check(tbEmailAddr1.Text, null) != System.Windows.Controls.ValidationResult.ValidResult;
                    FWTools.ShowControlInErrorStyle(tbEmailAddr1, cond, Colors.Pink, ConfigEreignisse_Res.UngültigeEMailAdresse);
                    if (cond) Result.Add(tbEmailAddr1);
                    cond = tbEmailAddr1.Text.Trim() == string.Empty && EmailAddrValidationRule.Check(tbEmailAddr2.Text, null) != System.Windows.Controls.ValidationResult.ValidResult;
                    FWTools.ShowControlInErrorStyle(tbEmailAddr2, cond, Colors.Pink, ConfigEreignisse_Res.UngültigeEMailAdresse);
                    if (cond) Result.Add(tbEmailAddr2);
                    break;
                case ActionType.ACT_SMS:
                    cond = tbSMSAddr2.Text.Trim() == string.Empty && SMSValidationRule.Check(tbSMSAddr1.Text, null) != System.Windows.Controls.ValidationResult.ValidResult;
                    FWTools.ShowControlInErrorStyle(tbSMSAddr1, cond, Colors.Pink, ConfigEreignisse_Res.UngültigeSMSNr);
                    if (cond) Result.Add(tbSMSAddr1);
                    cond = tbSMSAddr1.Text.Trim() == string.Empty && SMSValidationRule.Check(tbSMSAddr2.Text, null) != System.Windows.Controls.ValidationResult.ValidResult;
                    FWTools.ShowControlInErrorStyle(tbSMSAddr2, cond, Colors.Pink, ConfigEreignisse_Res.UngültigeSMSNr);
                    if (cond) Result.Add(tbSMSAddr2);
                    break;
                case ActionType.ACT_FAX:
                    cond = tbFAXAddr2.Text.Trim() == string.Empty && SMSValidationRule.Check(tbFAXAddr1.Text, null) != System.Windows.Controls.ValidationResult.ValidResult;
                    FWTools.ShowControlInErrorStyle(tbFAXAddr1, cond, Colors.Pink, ConfigEreignisse_Res.UngültigeFAXNr);
                    if (cond) Result.Add(tbFAXAddr1);
                    cond = tbFAXAddr1.Text.Trim() == string.Empty && SMSValidationRule.Check(tbFAXAddr2.Text, null) != System.Windows.Controls.ValidationResult.ValidResult;
                    FWTools.ShowControlInErrorStyle(tbFAXAddr2, cond, Colors.Pink, ConfigEreignisse_Res.UngültigeFAXNr);
                    if (cond) Result.Add(tbFAXAddr2);
                    break;
                case ActionType.ACT_STARTMETERING:
                    cond = cbACT_STARTMETERING_TimeEvent_ID.SelectedIndex < 0;
                    FWTools.ShowControlInErrorStyle(cbACT_STARTMETERING_TimeEvent_ID, cond, Colors.Pink, ConfigEreignisse_Res.KeineIntervalldauerAusgewählt);
                    if (cond) Result.Add(cbACT_STARTMETERING_TimeEvent_ID);
                    // A start-metering action needs at least one chosen metering point.
                    cond = lbAusgewählteMesspunkte.Items.Count == 0;
                    FWTools.ShowControlInErrorStyle(lbAusgewählteMesspunkte, cond, Colors.Pink, ConfigEreignisse_Res.KeineMesspunkteAusgewählt);
                    if (cond) Result.Add(lbAusgewählteMesspunkte);
                    break;
                case ActionType.ACT_RESETCOUNTER:
                    cond = cbACT_RESETCOUNTER_Counter.SelectedIndex < 0;
                    FWTools.ShowControlInErrorStyle(cbACT_RESETCOUNTER_Counter, cond, Colors.Pink, ConfigEreignisse_Res.ZählerAuswählen);
                    if (cond) Result.Add(cbACT_RESETCOUNTER_Counter);
                    break;
                case ActionType.ACT_S0OUTPUT:
                    cond = cbACT_S0OUTPUT_Output_ID.SelectedIndex < 0;
                    FWTools.ShowControlInErrorStyle(cbACT_S0OUTPUT_Output_ID, cond, Colors.Pink, ConfigEreignisse_Res.S0_AusgangAuswählen);
                    if (cond) Result.Add(cbACT_S0OUTPUT_Output_ID);
                    break;
                case ActionType.ACT_PRINTER:
                    bool IP_Ok;
                    bool DNS_Ok;
                    bool Printer_Ok;
                    string ErrMsg = string.Empty;
                    // The printer address passes if it is a valid IP address. It also passes if it
                    // is a name accepted by NameInNetworkValidationRule while at least one DNS
                    // server is set in Config.TCP_Settings.
                    IP_Ok = IPAddrValidationRule.Check(tbACT_PRINTER_IPAddr.Text, null) == System.Windows.Controls.ValidationResult.ValidResult;
                    DNS_Ok = Config.TCP_Settings.DNS1 != string.Empty || Config.TCP_Settings.DNS2 != string.Empty;
                    Printer_Ok = NameInNetworkValidationRule.Check(tbACT_PRINTER_IPAddr.Text, null) == System.Windows.Controls.ValidationResult.ValidResult;

                    // The message says which part failed. A name that passes with DNS configured
                    // sets no message, because cond is false in that case.
                    if (!IP_Ok && !DNS_Ok && !Printer_Ok) ErrMsg = ConfigEreignisse_Res.PrinterIPAddrUngültig;
                    else if (!IP_Ok && !DNS_Ok && Printer_Ok) ErrMsg = ConfigEreignisse_Res.PrinterKeinDNS;
                    else if (!IP_Ok && DNS_Ok && !Printer_Ok) ErrMsg = ConfigEreignisse_Res.PrinterServernameUngültig;

                    cond = !IP_Ok && !(DNS_Ok && Printer_Ok);
                    FWTools.ShowControlInErrorStyle(tbACT_PRINTER_IPAddr, cond, Colors.Pink, ErrMsg);
                    if (cond) Result.Add(tbACT_PRINTER_IPAddr);
                    cond = cbACT_PRINTER_PrinterType.SelectedIndex < 0;
                    FWTools.ShowControlInErrorStyle(cbACT_PRINTER_PrinterType, cond, Colors.Pink, ConfigEreignisse_Res.DruckertypAuswählen);
                    if (cond) Result.Add(cbACT_PRINTER_PrinterType);
                    break;
                case ActionType.ACT_DISPLAY:
                    cond = cbACT_DISPLAY_DisplayDuration.SelectedIndex < 0;
                    FWTools.ShowControlInErrorStyle(cbACT_DISPLAY_DisplayDuration, cond, Colors.Pink, ConfigEreignisse_Res.AnzeigedauerAuswählen);
                    if (cond) Result.Add(cbACT_DISPLAY_DisplayDuration);
                    break;
            }


            return Result;
        }
        
        /// <summary>
        /// Finds an action by name, ignoring case and surrounding spaces, so " alarm " matches
        /// "Alarm". The ACT_NONE placeholder is in Actions too, so its resource name counts as
        /// taken.
        /// </summary>
        private Action_Notifyable FindActionwithThisName(string Name)
        {
            Name = Name.ToUpper().Trim();
            foreach (Action_Notifyable A in Actions)
            {
                if (A.Name.ToUpper().Trim() == Name)
                {
                    return A;
                }
            }
            return null;
        }

        /// <summary>
        /// Commits the working copies to Config, then closes.
        /// </summary>
        private void cbOK_Zurück_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AcceptChangedParams();
            HideControl();
        }

        /// <summary>
        /// Returns each grid row that has ACT_AQUIREANALYSIS_EN50160 or
        /// ACT_AQUIREANALYSIS_IEC61000_2_2 in any of its three slots. Each slot ID is looked up in
        /// Actions, where an empty slot's ID 0 finds the ACT_NONE placeholder.
        /// </summary>
        private List<EventControlledAction_Notifyable> GetEventControlledActionsWithAnalysis()
        {
            List<EventControlledAction_Notifyable> Result = new List<EventControlledAction_Notifyable>();

            foreach (EventControlledAction_Notifyable EN in EventControlledActions)
            {
                Action_Notifyable AN1 = Action_Notifyable.Find(EN.Action1_ID, Actions);
                Action_Notifyable AN2 = Action_Notifyable.Find(EN.Action2_ID, Actions);
                Action_Notifyable AN3 = Action_Notifyable.Find(EN.Action3_ID, Actions);
                // A row holding both analysis types is added once for each type.
                if (AN1.Type == ActionType.ACT_AQUIREANALYSIS_EN50160 || AN2.Type == ActionType.ACT_AQUIREANALYSIS_EN50160 || AN3.Type == ActionType.ACT_AQUIREANALYSIS_EN50160)
                {
                    Result.Add(EN);
                }
                if (AN1.Type == ActionType.ACT_AQUIREANALYSIS_IEC61000_2_2 || AN2.Type == ActionType.ACT_AQUIREANALYSIS_IEC61000_2_2 || AN3.Type == ActionType.ACT_AQUIREANALYSIS_IEC61000_2_2)
                {
                    Result.Add(EN);
                }
            }

            return Result;
        }

        /// <summary>
        /// Validates every row of the event-to-action grid and returns true if any row fails. It
        /// paints cell 0 (event) and cells 1 to 3 (actions). The rules are: at least one action per
        /// row, no action twice in a row, an event that exists and is not E_POWEROFF, at most one
        /// analysis entry overall, and analysis rows only on time events.
        /// </summary>
        private bool GridHasErrors()
        {
            bool HasErrors = false;
            foreach (EventControlledAction_Notifyable EN in EventControlledActions)
            {
                int Row = dgEventControlledActions.Items.IndexOf(EN);
                // Only the first matching case is reported per row. For example, actions 4, 4, 4
                // mark cells 1 and 2 and clear cell 3.
                if (EN.Action1_ID == 0 && EN.Action2_ID == 0 && EN.Action3_ID == 0)
                {
                    HasErrors = true;
                    FWTools.ShowDGCellInErrorStyle(dgEventControlledActions, 1, Row, true, Colors.Pink, ConfigEreignisse_Res.KeineAktionAusgewählt);
                    FWTools.ShowDGCellInErrorStyle(dgEventControlledActions, 2, Row, true, Colors.Pink, ConfigEreignisse_Res.KeineAktionAusgewählt);
                    FWTools.ShowDGCellInErrorStyle(dgEventControlledActions, 3, Row, true, Colors.Pink, ConfigEreignisse_Res.KeineAktionAusgewählt);
                }
                else if (EN.Action1_ID > 0 && EN.Action1_ID == EN.Action2_ID)
                {
                    HasErrors = true;
                    FWTools.ShowDGCellInErrorStyle(dgEventControlledActions, 1, Row, true, Colors.Pink, ConfigEreignisse_Res.AktionWurdeSchonAusgewählt);
                    FWTools.ShowDGCellInErrorStyle(dgEventControlledActions, 2, Row, true, Colors.Pink, ConfigEreignisse_Res.AktionWurdeSchonAusgewählt);
                    FWTools.ShowDGCellInErrorStyle(dgEventControlledActions, 3, Row, false, Colors.Pink, ConfigEreignisse_Res.AktionWurdeSchonAusgewählt);
                }
                else if (EN.Action1_ID > 0 && EN.Action1_ID == EN.Action3_ID)
                {
                    HasErrors = true;
                    FWTools.ShowDGCellInErrorStyle(dgEventControlledActions, 1, Row, true, Colors.Pink, ConfigEreignisse_Res.AktionWurdeSchonAusgewählt);
                    FWTools.ShowDGCellInErrorStyle(dgEventControlledActions, 2, Row, false, Colors.Pink, ConfigEreignisse_Res.AktionWurdeSchonAusgewählt);
                    FWTools.ShowDGCellInErrorStyle(dgEventControlledActions, 3, Row, true, Colors.Pink, ConfigEreignisse_Res.AktionWurdeSchonAusgewählt);
                }
                else if (EN.Action2_ID > 0 && EN.Action2_ID == EN.Action3_ID)
                {
                    HasErrors = true;
                    FWTools.ShowDGCellInErrorStyle(dgEventControlledActions, 1, Row, false, Colors.Pink, ConfigEreignisse_Res.AktionWurdeSchonAusgewählt);
                    FWTools.ShowDGCellInErrorStyle(dgEventControlledActions, 2, Row, true, Colors.Pink, ConfigEreignisse_Res.AktionWurdeSchonAusgewählt);
                    FWTools.ShowDGCellInErrorStyle(dgEventControlledActions, 3, Row, true, Colors.Pink, ConfigEreignisse_Res.AktionWurdeSchonAusgewählt);
                }
                else
                {
                    // A row without action problems gets false on all three action cells, so
                    // earlier marks clear.
                    FWTools.ShowDGCellInErrorStyle(dgEventControlledActions, 1, Row, false, Colors.Pink, ConfigEreignisse_Res.KeineAktionAusgewählt);
                    FWTools.ShowDGCellInErrorStyle(dgEventControlledActions, 2, Row, false, Colors.Pink, ConfigEreignisse_Res.KeineAktionAusgewählt);
                    FWTools.ShowDGCellInErrorStyle(dgEventControlledActions, 3, Row, false, Colors.Pink, ConfigEreignisse_Res.KeineAktionAusgewählt);
                }

                Event_Notifyable Ev = Event_Notifyable.Find(EN.Event_ID, Events);
                // A row whose event ID no longer matches any working event is marked the same way
                // as a power-off event.
                bool FoundPowerOffWarning = Ev == null || Ev.Type == EventType.E_POWEROFF;
                FWTools.ShowDGCellInErrorStyle(dgEventControlledActions, 0, Row, FoundPowerOffWarning, Colors.Pink, ConfigEreignisse_Res.EventPowerOffNotAllowed);
                if (FoundPowerOffWarning)
                {
                    HasErrors = true;
                }
            }

            // When more than one analysis entry exists, every analysis action cell in those rows
            // is marked.
            List<EventControlledAction_Notifyable> EN2 = GetEventControlledActionsWithAnalysis();
            if (EN2.Count > 1)
            {
                HasErrors = true;
                foreach (EventControlledAction_Notifyable EN in EN2)
                {
                    int Row = dgEventControlledActions.Items.IndexOf(EN);
                    bool condition;

                    Action_Notifyable Ac = Action_Notifyable.Find(EN.Action1_ID, Actions);
                    condition = Ac.Type == ActionType.ACT_AQUIREANALYSIS_EN50160 || Ac.Type == ActionType.ACT_AQUIREANALYSIS_IEC61000_2_2;
                    FWTools.ShowDGCellInErrorStyle(dgEventControlledActions, 1, Row, condition, Colors.Pink, ConfigEreignisse_Res.NurEineAnalyseZulässig);
                    Ac = Action_Notifyable.Find(EN.Action2_ID, Actions);
                    condition = Ac.Type == ActionType.ACT_AQUIREANALYSIS_EN50160 || Ac.Type == ActionType.ACT_AQUIREANALYSIS_IEC61000_2_2;
                    FWTools.ShowDGCellInErrorStyle(dgEventControlledActions, 2, Row, condition, Colors.Pink, ConfigEreignisse_Res.NurEineAnalyseZulässig);
                    Ac = Action_Notifyable.Find(EN.Action3_ID, Actions);
                    condition = Ac.Type == ActionType.ACT_AQUIREANALYSIS_EN50160 || Ac.Type == ActionType.ACT_AQUIREANALYSIS_IEC61000_2_2;
                    FWTools.ShowDGCellInErrorStyle(dgEventControlledActions, 3, Row, condition, Colors.Pink, ConfigEreignisse_Res.NurEineAnalyseZulässig);
                }
            }

            // Analysis rows must be triggered by a time event. A missing event also fails this
            // check.
            if (EN2.Count > 0)
            {
                foreach (EventControlledAction_Notifyable EN in EN2)
                {
                    int Row = dgEventControlledActions.Items.IndexOf(EN);
                    Event_Notifyable EV = Event_Notifyable.Find(EN.Event_ID, Events);
                    bool condition = EV == null || EV.Type != EventType.E_TIMEEVENT;
                    FWTools.ShowDGCellInErrorStyle(dgEventControlledActions, 0, Row, condition, Colors.Pink, ConfigEreignisse_Res.AnalyseNurMitZeiteriegnissVerknüpfbar);
                    if (condition) HasErrors = true;
                }
            }

            return HasErrors;
        }

        /// <summary>
        /// OK needs a change and an error-free grid. Calling GridHasErrors here also keeps the
        /// grid's error marks current on every requery.
        /// </summary>
        private void cbOK_Zurück_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !GridHasErrors() && ParameterGeändert;
        }

        /// <summary>
        /// Closes without writing back, so the working copies are dropped.
        /// </summary>
        private void cbAbbruch_Zurück_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            HideControl();
        }

        private void cbAbbruch_Zurück_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #region Events

        /// <summary>
        /// Re-initialises AktEvent through Init(true) for fresh input. The stored list is
        /// untouched, so this doesn't count as a change.
        /// </summary>
        private void cbNewEvent_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AktEvent.Init(true);
            AktEventGeändert = false;
        }

        private void cbNewEvent_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Adds a copy of AktEvent as a new event. The same-attribute lookup runs first, then the
        /// MaxEvents limit is checked against the list's item count. A duplicate then asks whether
        /// to jump to the existing event, and the method returns without adding whichever button is
        /// pressed.
        /// </summary>
        private void cbAddEvent_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Event_Notifyable EN;
            EN = AktEvent.FindEventWithSameAttributes(Events);
            if (lbEvents.Items.Count >= EMPQ_SETTINGS.MaxEvents)
            {
                MessageBox.Show(string.Format(ConfigEreignisse_Res.MsgMaxEvents, EMPQ_SETTINGS.MaxEvents), ConfigEreignisse_Res.MsgHeaderERROR, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (EN != null)
            {
                if (MessageBox.Show(ConfigEreignisse_Res.MsgEventExists, ConfigEreignisse_Res.MsgHeaderERROR, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    lbEvents.SelectedItem = EN;
                    lbEvents.ScrollIntoView(EN);
                }
                return;
            }
           
            // The entry stored is a new object, not AktEvent. getNextID is called against the
            // current events before the copy joins them.
            Event_Notifyable ANew = new Event_Notifyable(MPSources, Config);
            ANew.CopyFrom(AktEvent);
            ANew.getNextID(Events);
            Events.Add(ANew);
            // Selecting the new entry fires lbEvents_SelectionChanged, which copies it back into
            // AktEvent. AktEventGeändert is cleared after that.
            lbEvents.SelectedItem = ANew;
            lbEvents.ScrollIntoView(ANew);
            AktEventGeändert = false;
            ParameterGeändert = true;

        }

        private void cbAddEvent_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!this.IsInitialized) return;
            // Add needs valid input that differs from what was loaded. Running the validation here
            // also paints its error marks.
            e.CanExecute = FindEventControlsWithError().Count == 0 && AktEventGeändert;
        }

        /// <summary>
        /// Replaces the selected event with a copy of AktEvent that keeps the old ID. Grid rows
        /// pointing at that ID now refer to the new content. Resetting the grid's ItemsSource makes
        /// it redraw with the updated event.
        /// </summary>
        private void cbReplaceEvent_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Event_Notifyable EOld = lbEvents.SelectedItem as Event_Notifyable;
            Event_Notifyable ENew = new Event_Notifyable(MPSources, Config);
            ENew.CopyFrom(AktEvent);
            ENew.ID = EOld.ID;
            // Remove then Add moves the replacement to the end of Events. The list still shows it
            // in name order, but AcceptChangedParams writes it last.
            Events.Remove(EOld);
            Events.Add(ENew);
            lbEvents.SelectedItem = ENew;
            lbEvents.ScrollIntoView(ENew);
            dgEventControlledActions.ItemsSource = null;
            dgEventControlledActions.ItemsSource = EventControlledActions;
            AktEventGeändert = false;
            ParameterGeändert = true;
        }

        private void cbReplaceEvent_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!this.IsInitialized) return;
            e.CanExecute = FindEventControlsWithError().Count == 0 && AktEventGeändert && (lbEvents.SelectedIndex >= 0);
        }

        /// <summary>
        /// Removes the selected event and keeps a selection at the same position, or on the new
        /// last item.
        /// </summary>
        private void cbDeleteEvent_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int SelectedIndex = lbEvents.SelectedIndex;
            if (SelectedIndex >= 0)
            {
                Events.Remove(lbEvents.SelectedItem as Event_Notifyable);
                // Example: with three events, deleting index 2 leaves two items, so index 1 is
                // selected. Deleting the only event sets index -1.
                if (SelectedIndex < lbEvents.Items.Count)
                {
                    lbEvents.SelectedIndex = SelectedIndex;
                }
                else
                {
                    lbEvents.SelectedIndex = lbEvents.Items.Count - 1;
                }
                ParameterGeändert = true;
            }
        }

        /// <summary>
        /// Returns the grid rows whose event ID equals EN's ID.
        /// </summary>
        private List<EventControlledAction_Notifyable> GetEventControlledActionsUsesThisEvent(Event_Notifyable EN)
        {
            List<EventControlledAction_Notifyable> Result = new List<EventControlledAction_Notifyable>();

            foreach (EventControlledAction_Notifyable ECA in EventControlledActions)
            {
                if (ECA.Event_ID == EN.ID)
                {
                    Result.Add(ECA);
                }
            }

            return Result;
        }

        /// <summary>
        /// An event can't be deleted while any grid row uses the ID held by AktEvent, which holds
        /// the content of the selected event.
        /// </summary>
        private void cbDeleteEvent_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!this.IsInitialized) return;
            e.CanExecute = lbEvents.SelectedIndex >= 0
                          && GetEventControlledActionsUsesThisEvent(AktEvent).Count == 0;
        }

        #endregion

        #region Actions

        /// <summary>
        /// Re-initialises AktAction through Init(true). The stored actions are untouched.
        /// </summary>
        private void cbNewAction_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AktAction.Init(true);
        }

        private void cbNewAction_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Rejects a start-metering action whose value count would exceed
        /// MaxValuesPerMeteringAction and shows a message. The count is MaxDuration divided by the
        /// time event's interval, converted with Convert.ToInt32, times the number of metering
        /// points. Example: 3600 / 60 = 60, and 60 × 5 points = 300. Other action types, and time
        /// events that are not TIMEEVENT_INTERVAL, pass.
        /// </summary>
        bool Check_Action(Action_Notifyable A)
        {
            if (A.Type == ActionType.ACT_STARTMETERING)
            {
                TIMEEVENT TE = TIMEEVENT.Find(A.TimeEvent_ID);
                if (TE is TIMEEVENT_INTERVAL)
                {
                    TIMEEVENT_INTERVAL TEI = TE as TIMEEVENT_INTERVAL;
                    int N = Convert.ToInt32(A.MaxDuration / TEI.Interval) * A.MeteringMPs.Count;
                    if (N > EMPQ_SETTINGS.MaxValuesPerMeteringAction)
                    {
                        MessageBox.Show(string.Format(ConfigEreignisse_Res.AnzahlWerteZuHoch, N, EMPQ_SETTINGS.MaxValuesPerMeteringAction), ConfigEreignisse_Res.MsgHeaderERROR, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Adds a copy of AktAction as a new action after three gates. First Check_Action, then the
        /// MaxActions limit, then the duplicate prompt, which returns whichever button is pressed.
        /// The limit counts the list's items, and these include the ACT_NONE placeholder.
        /// </summary>
        private void cbAddAction_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Action_Notifyable AN;
            AN = AktAction.FindActionWithSameAttributes(Actions);

            if (!Check_Action(AktAction)) return;

            if (lbActions.Items.Count >= EMPQ_SETTINGS.MaxActions)
            {
                MessageBox.Show(string.Format(ConfigEreignisse_Res.MsgMaxActions, EMPQ_SETTINGS.MaxActions), ConfigEreignisse_Res.MsgHeaderERROR, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (AN != null)
            {
                if (MessageBox.Show(ConfigEreignisse_Res.MsgActionExists, ConfigEreignisse_Res.MsgHeaderWARNUNG, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    lbActions.SelectedItem = AN;
                    lbActions.ScrollIntoView(AN);
                }
                return;
            }
            // The entry stored is a separate object from AktAction. getNextID is called against
            // the current Actions before it is added.
            Action_Notifyable ANew = new Action_Notifyable(MPSources, Config);
            ANew.CopyFrom(AktAction);
            ANew.getNextID(Actions);
            Actions.Add(ANew);
            lbActions.SelectedItem = ANew;
            lbActions.ScrollIntoView(ANew);
            AktActionGeändert = false;
            ParameterGeändert = true;

        }

        /// <summary>
        /// Add requires changed input that passes validation, including the unique-name check.
        /// </summary>
        private void cbAddAction_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!this.IsInitialized) return;
            e.CanExecute = AktActionGeändert
                        && FindActionControlsWithError(false).Count == 0;
        }

        /// <summary>
        /// Replaces the selected action with a copy of AktAction that keeps the old ID, so grid
        /// rows using that ID refer to the new content. The grid's ItemsSource is reset to redraw
        /// it. Check_Action runs first and can cancel the replace.
        /// </summary>
        private void cbReplaceAction_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!Check_Action(AktAction)) return;
            Action_Notifyable AOld = lbActions.SelectedItem as Action_Notifyable;
            Action_Notifyable ANew = new Action_Notifyable(MPSources, Config);
            ANew.CopyFrom(AktAction);
            ANew.ID = AOld.ID;
            Actions.Remove(AOld);
            Actions.Add(ANew);
            lbActions.SelectedItem = ANew;
            lbActions.ScrollIntoView(ANew);
            dgEventControlledActions.ItemsSource = null;
            dgEventControlledActions.ItemsSource = EventControlledActions;
            AktActionGeändert = false;
            ParameterGeändert = true;
        }

        private void cbReplaceAction_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!this.IsInitialized) return;
            // The ACT_NONE placeholder can't be replaced. The name check is skipped because the
            // action being replaced already holds its name.
            e.CanExecute = AktActionGeändert && (lbActions.SelectedIndex >= 0)
                        && FindActionControlsWithError(true).Count == 0
                        && AktAction.Type != ActionType.ACT_NONE;
        }

        /// <summary>
        /// Uses the same selection rule as deleting an event: keep the index, or fall back to the
        /// last item.
        /// </summary>
        private void cbDeleteAction_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int SelectedIndex = lbActions.SelectedIndex;
            if (SelectedIndex >= 0)
            {
                Actions.Remove(lbActions.SelectedItem as Action_Notifyable);
                if (SelectedIndex < lbActions.Items.Count)
                {
                    lbActions.SelectedIndex = SelectedIndex;
                }
                else
                {
                    lbActions.SelectedIndex = lbActions.Items.Count - 1;
                }
                ParameterGeändert = true;
            }
        }

        /// <summary>
        /// Returns the grid rows that use the action in any of their three slots.
        /// </summary>
        private List<EventControlledAction_Notifyable> GetEventControlledActionsUsesThisAction(Action_Notifyable AN)
        {
            List<EventControlledAction_Notifyable> Result = new List<EventControlledAction_Notifyable>();

            foreach (EventControlledAction_Notifyable ECA in EventControlledActions)
            {
                if (ECA.Action1_ID == AN.ID || ECA.Action2_ID == AN.ID || ECA.Action3_ID == AN.ID)
                {
                    Result.Add(ECA);
                }
            }

            return Result;
        }

        private void cbDeleteAction_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!this.IsInitialized) return;
            // Deleting is blocked for the ACT_NONE placeholder and for any action still used by a
            // grid row.
            e.CanExecute = lbActions.SelectedIndex >= 0
                            && AktAction.Type != ActionType.ACT_NONE
                            && GetEventControlledActionsUsesThisAction(AktAction).Count == 0;
        }

        /// <summary>
        /// Adds the selected available source to the scratch action's metering points, using the
        /// processing type chosen in cbMPVerarbeitung. It is also called from a double click with
        /// null arguments, so it checks the selection itself rather than relying on CanExecute.
        /// </summary>
        private void cbAddMP_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (lbVerfügbareMesspunkte.SelectedItem == null) return;
            // At most MaxMeteringMPsPerAction points are allowed per action.
            if (lbAusgewählteMesspunkte.Items.Count >= EMPQ_SETTINGS.MaxMeteringMPsPerAction)
            {
                MessageBox.Show(string.Format(ConfigEreignisse_Res.MsgMaxMeteringMPs, EMPQ_SETTINGS.MaxMeteringMPsPerAction), ConfigEreignisse_Res.MsgHeaderERROR, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            
            SWCOM.MPSOURCE MP = (lbVerfügbareMesspunkte.SelectedItem as MeteringSourceEntry).MP;
            MP_RecordTypeEntry MP_RTE = cbMPVerarbeitung.SelectedItem as MP_RecordTypeEntry;
            MeteringMP_Notifyable MME = new MeteringMP_Notifyable(MPSources, Config, MP, MP_RTE.MP_RecordType);
            // A point that FindMP considers equal to an existing one is rejected with a warning
            // instead of being added twice.
            if (Action_Notifyable.FindMP(MME, AktAction.MeteringMPs) != null)
            {
                MessageBox.Show(ConfigEreignisse_Res.MsgMesspunktExistiertBereits, ConfigEreignisse_Res.MsgHeaderWARNUNG, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The new point's ID is derived from the IDs already in MeteringMPs. The change
            // reaches Actions only when the scratch action is added or replaced, which is why
            // AktActionGeändert is set.
            MME.ID = MME.getNextID(AktAction.MeteringMPs);
            AktAction.MeteringMPs.Add(MME);
            AktActionGeändert = true;
        }

        private void cbAddMP_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!this.IsInitialized) return;
            e.CanExecute = lbVerfügbareMesspunkte.SelectedItem != null;
        }

        /// <summary>
        /// Uses the same index-keeping selection rule as the other deletes, applied to the scratch
        /// action's points.
        /// </summary>
        private void cbDeleteMP_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (lbAusgewählteMesspunkte.SelectedItem == null) return;
            int SelectedIndex = lbAusgewählteMesspunkte.SelectedIndex;
            if (SelectedIndex >= 0)
            {
                AktAction.MeteringMPs.Remove(lbAusgewählteMesspunkte.SelectedItem as MeteringMP_Notifyable);
                if (SelectedIndex < lbAusgewählteMesspunkte.Items.Count)
                {
                    lbAusgewählteMesspunkte.SelectedIndex = SelectedIndex;
                }
                else
                {
                    lbAusgewählteMesspunkte.SelectedIndex = lbAusgewählteMesspunkte.Items.Count - 1;
                }
                AktActionGeändert = true;
            }
        }

        private void cbDeleteMP_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!this.IsInitialized) return;
            e.CanExecute = lbAusgewählteMesspunkte.SelectedItem != null;
        }

        #endregion

        #region Ereignisgesteuerzte Aktionen

        /// <summary>
        /// Adds a grid row linking the selected event to the selected action in slot 1. Rows are
        /// capped at MaxEventControlledActions. An analysis action can't be linked to an interval
        /// time event whose interval is below 86400. It is also called from a list double click
        /// with null arguments.
        /// </summary>
        private void cbAddEventControlledAction_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (EventControlledActions.Count >= EMPQ_SETTINGS.MaxEventControlledActions)
            {
                MessageBox.Show(string.Format(ConfigEreignisse_Res.MsgMaxEventControlledActions, EMPQ_SETTINGS.MaxEventControlledActions), ConfigEreignisse_Res.MsgHeaderERROR, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            EventControlledAction_Notifyable EN = new EventControlledAction_Notifyable();
            Event_Notifyable E = lbEvents.SelectedItem as Event_Notifyable;
            Action_Notifyable A = lbActions.SelectedItem as Action_Notifyable;
            if (A != null && (A.Type == ActionType.ACT_AQUIREANALYSIS_EN50160 || A.Type == ActionType.ACT_AQUIREANALYSIS_IEC61000_2_2))
            {
                if (E != null && E.Type == EventType.E_TIMEEVENT)
                {
                    TIMEEVENT T = TIMEEVENT.Find(E.TimeEvent_ID); 
                    // Only TIMEEVENT_INTERVAL time events are checked here. Other time events pass
                    // and are judged later by GridHasErrors.
                    if (T is TIMEEVENT_INTERVAL && (T as TIMEEVENT_INTERVAL).Interval  < 86400)
                    {
                        MessageBox.Show(ConfigEreignisse_Res.MsgEreignisFürENAnalyseZuKurz, ConfigEreignisse_Res.MsgHeaderWARNUNG, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
            }
            // Without a selection, the new row keeps its default value for that ID.
            if (E != null) EN.Event_ID = E.ID;
            if (A != null) EN.Action1_ID = A.ID;
            EN.getNextID(EventControlledActions);
            EventControlledAction_Notifyable EN2;
            EN2 = EN.FindEventControlledActionWithSameAttributes(EventControlledActions);
            // The prompt appears only for a duplicate. Yes selects the existing row and stops; No
            // falls through and adds the duplicate row.
            if (EN2 != null && MessageBox.Show(ConfigEreignisse_Res.MsgEventControlledActionExists, ConfigEreignisse_Res.MsgHeaderERROR, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                dgEventControlledActions.SelectedItem = EN2;
                dgEventControlledActions.ScrollIntoView(EN2);
                return;
            }
            EventControlledActions.Add(EN);
            // The row has already been added before this block. A NullReferenceException from
            // selecting or scrolling is swallowed, and ParameterGeändert is set only when both
            // calls return.
            try
            {
                dgEventControlledActions.SelectedItem = EN;
                dgEventControlledActions.ScrollIntoView(EN);
                ParameterGeändert = true;
            }
            catch (NullReferenceException)
            {
            }
        }

        private void cbAddEventControlledAction_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!this.IsInitialized) return;
            // Actions holds the ACT_NONE placeholder after loading and that entry can't be
            // deleted, so in practice this waits for at least one event.
            e.CanExecute = Events.Count > 0 && Actions.Count > 0;
        }

        /// <summary>
        /// Removes the selected grid row and keeps the same index, or falls back to the last row.
        /// </summary>
        private void cbDeleteEventControlledAction_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int SelectedIndex = dgEventControlledActions.SelectedIndex;
            if (SelectedIndex >= 0)
            {
                EventControlledActions.Remove(dgEventControlledActions.SelectedItem as EventControlledAction_Notifyable);
                if (SelectedIndex < dgEventControlledActions.Items.Count)
                {
                    dgEventControlledActions.SelectedIndex = SelectedIndex;
                }
                else
                {
                    dgEventControlledActions.SelectedIndex = dgEventControlledActions.Items.Count - 1;
                }
                ParameterGeändert = true;
            }
        }

        private void cbDeleteEventControlledAction_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!this.IsInitialized) return;
            e.CanExecute = dgEventControlledActions.SelectedIndex >= 0;
        }

        #endregion

        #region SelectionChanges Events

        /// <summary>
        /// Choosing an event type re-initialises AktEvent through Init(false) and shows that type's
        /// settings tab. The choice counts as an edit.
        /// </summary>
        private void cbEventType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbEventType.SelectedIndex < 0) return;
            EventType ET = (cbEventType.SelectedItem as EventTypeEntry).Type;
            AktEvent.Init(false);
            switch (ET)
            {
                case EventType.E_POWERON:
                    tabEventConfig.SelectedItem = tiE_POWERON;
                    break;
                case EventType.E_POWEROFF:
                    tabEventConfig.SelectedItem = tiE_POWEROFF;
                    break;
                case EventType.E_COUNTERSET:
                    tabEventConfig.SelectedItem = tiE_COUNTERSET;
                    break;
                case EventType.E_EXTREMARESET:
                    tabEventConfig.SelectedItem = tiE_EXTREMARESET;
                    break;
                case EventType.E_LIMITCHANGED:
                    tabEventConfig.SelectedItem = tiE_LIMITCHANGED;
                    break;
                case EventType.E_CONFIGCHANGED:
                    tabEventConfig.SelectedItem = tiE_CONFIGCHANGED;
                    break;
                case EventType.E_TIMECHANGED:
                    tabEventConfig.SelectedItem = tiE_TIMECHANGED;
                    break;
                case EventType.E_MEASURINGFINISHED:
                    tabEventConfig.SelectedItem = tiE_MEASURINGFINISHED;
                    break;
                case EventType.E_TIMEEVENT:
                    tabEventConfig.SelectedItem = tiE_TIMEEVENT;
                    break;
                case EventType.E_LIMITEXCEEDING:
                    tabEventConfig.SelectedItem = tiE_LIMITEXCEEDING;
                    break;
                case EventType.E_ENVELOPEVIOLATION:
                    tabEventConfig.SelectedItem = tiE_ENVELOPEVIOLATION;
                    break;
            }
            AktEventGeändert = true;
        }

        private bool NolbEvents_SelectionChanged;
        /// <summary>
        /// Copies the selected event into AktEvent and marks the event editors as unchanged. While
        /// NolbEvents_SelectionChanged is true, selection changes don't load anything.
        /// </summary>
        private void lbEvents_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (NolbEvents_SelectionChanged) return;
            if (lbEvents.SelectedItem == null) return;
            Event_Notifyable EN = lbEvents.SelectedItem as Event_Notifyable;
            AktEvent.CopyFrom(EN);
            AktEventGeändert = false;
        }

        /// <summary>
        /// Mouse-down arrives before the selection changes, so this reloads the currently selected
        /// event. Clicking the selected entry again discards unsaved edits in the editors. Clicking
        /// another entry then loads that one through SelectionChanged.
        /// </summary>
        private void lbEvents_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            lbEvents_SelectionChanged(sender, null);
        }

        /// <summary>
        /// True when the action editors differ from what was last loaded or stored. The Add and
        /// Replace commands for actions require it.
        /// </summary>
        private bool AktActionGeändert;
        /// <summary>
        /// Re-initialises AktAction for the chosen type and shows the matching settings tab. If the
        /// name is blank after Init, it takes the type's DefaultName.
        /// </summary>
        private void cbActionType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbActionType.SelectedIndex < 0) return;
            ActionType AT = (cbActionType.SelectedItem as ActionTypeEntry).Type;
            
            AktAction.Init(false);
            AktAction.Type = AT;
            if (AktAction.Name.Trim() == string.Empty) AktAction.Name = AktAction.DefaultName;
            switch (AT)
            {
                case ActionType.ACT_EMAIL:
                    tabActionConfig.SelectedItem = tiACT_EMAIL;
                    break;
                case ActionType.ACT_SMS:
                    tabActionConfig.SelectedItem = tiACT_SMS;
                    break;
                case ActionType.ACT_FAX:
                    tabActionConfig.SelectedItem = tiACT_FAX;
                    break;
                case ActionType.ACT_STARTMETERING:
                    tabActionConfig.SelectedItem = tiACT_STARTMETERING;
                    break;
                case ActionType.ACT_AQUIRECURVE:
                    tabActionConfig.SelectedItem = tiACT_AQUIRECURVE;
                    break;
                case ActionType.ACT_AQUIREANALYSIS_EN50160:
                    tabActionConfig.SelectedItem = tiACT_AQUIREANALYSIS_EN50160;
                    break;
                case ActionType.ACT_AQUIREANALYSIS_IEC61000_2_2:
                    tabActionConfig.SelectedItem = tiACT_AQUIREANALYSIS_IEC61000_2_2;
                    break;
                case ActionType.ACT_RESETCOUNTER:
                    tabActionConfig.SelectedItem = tiACT_RESETCOUNTER;
                    break;
                case ActionType.ACT_RESETEXTREMVALUES:
                    tabActionConfig.SelectedItem = tiACT_RESETEXTREMVALUES;
                    break;
                case ActionType.ACT_S0OUTPUT:
                    tabActionConfig.SelectedItem = tiACT_S0OUTPUT;
                    break;
                case ActionType.ACT_ALARMREL:
                    tabActionConfig.SelectedItem = tiACT_ALARMREL;
                    break;
                case ActionType.ACT_PRINTER:
                    tabActionConfig.SelectedItem = tiACT_PRINTER;
                    break;
                case ActionType.ACT_DISPLAY:
                    tabActionConfig.SelectedItem = tiACT_DISPLAY;
                    break;
                case ActionType.ACT_NONE:
                    tabActionConfig.SelectedItem = tiACT_NONE;
                    break;
            }

            AktActionGeändert = true;
        }

        /// <summary>
        /// Before the grid handles a left click on an editable cell that isn't already editing,
        /// this focuses the cell and selects it, or selects its row when the grid uses full-row
        /// selection. If Focus throws, the handler returns without selecting.
        /// </summary>
        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Controls.DataGridCell cell = sender as System.Windows.Controls.DataGridCell;
            if (cell != null && !cell.IsEditing && !cell.IsReadOnly)
            {
                if (!cell.IsFocused)
                {
                    try
                    {
                        cell.Focus();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }

                System.Windows.Controls.DataGrid dataGrid = FindVisualParent<System.Windows.Controls.DataGrid>(cell);
                if (dataGrid != null)
                {
                    if (dataGrid.SelectionUnit != System.Windows.Controls.DataGridSelectionUnit.FullRow)
                    {
                        if (!cell.IsSelected)
                            cell.IsSelected = true;
                    }
                    else
                    {
                        System.Windows.Controls.DataGridRow row = FindVisualParent<System.Windows.Controls.DataGridRow>(cell);
                        if (row != null && !row.IsSelected)
                        {
                            row.IsSelected = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree, starting with element itself, and returns the first node of
        /// type T. It returns null at the root or when a parent is not a UIElement.
        /// </summary>
        private static T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            UIElement parent = element;
            while (parent != null)
            {
                T correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }

                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return null;
        }

        /// <summary>
        /// Linear lookup by ID in the working events, returning the first match or null. GetAction
        /// and GetEventControlledAction below work the same way on their collections.
        /// </summary>
        private Event_Notifyable GetEvent(UInt16 ID)
        {
            foreach (Event_Notifyable EN in Events)
            {
                if (EN.ID == ID) return EN;
            }
            return null;
        }

        private Action_Notifyable GetAction(UInt16 ID)
        {
            foreach (Action_Notifyable AN in Actions)
            {
                if (AN.ID == ID) return AN;
            }
            return null;
        }

        private EventControlledAction_Notifyable GetEventControlledAction(UInt16 ID)
        {
            foreach (EventControlledAction_Notifyable ECA in EventControlledActions)
            {
                if (ECA.ID == ID) return ECA;
            }
            return null;
        }

        /// <summary>
        /// Copies the selected action into AktAction. AktActionGeändert is not touched here.
        /// </summary>
        private void lbActions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbActions.SelectedItem == null) return;
            Action_Notifyable AN = lbActions.SelectedItem as Action_Notifyable;
            AktAction.CopyFrom(AN);
        }

        /// <summary>
        /// Works like lbEvents_PreviewMouseDown: clicking the selected action again restores its
        /// stored content into the editors.
        /// </summary>
        private void lbActions_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            lbActions_SelectionChanged(sender, null);
        }

        /// <summary>
        /// Shows the chosen source's unit next to the limit and hysteresis, and adapts the limit
        /// editors to the source's value type.
        /// </summary>
        private void cbLimitExceding_Source_ID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbLimitExceding_Source_ID.SelectedIndex < 0) return;
            AlarmSourceEntry ASE = cbLimitExceding_Source_ID.SelectedItem as AlarmSourceEntry;
            lLimitExceeding_Einheit.Content = ASE.Einheit;
            lLimitExceeding_Hysteresis_Einheit.Content = ASE.Einheit;
            if (ASE.AL.Type == SWCOM.ValueType.Bool)
            {
                // Boolean sources need a limit strictly between 0 and 1. Any other value becomes
                // 0.5: 5 becomes 0.5, while 0.3 is kept. Hysteresis is forced to 0 and hidden.
                if (AktEvent.Limit <= 0 || AktEvent.Limit >= 1) AktEvent.Limit = 0.5F;
                AktEvent.Hysteresis = 0;
                gHysteresis.Visibility = System.Windows.Visibility.Collapsed;
                dbLimitExceeding_Limit.ToolTip = ConfigEreignisse_Res.TooltipLimit_BoolValue;
            }
            else
            {
                dbLimitExceeding_Limit.ToolTip = string.Format(ConfigEreignisse_Res.TooltipLimit_FloatValue, ASE.AL.Analog_Min, ASE.AL.Analog_Max, ASE.Einheit);
                gHysteresis.Visibility = Visibility.Visible;
                dbLimitExceeding_Hysteresis.MinValue = 0;
                dbLimitExceeding_Hysteresis.MaxValue = double.MaxValue;
            }
            // The limit box itself accepts any double. The source's range is enforced by
            // FindEventControlsWithError instead.
            dbLimitExceeding_Limit.MinValue = double.MinValue;
            dbLimitExceeding_Limit.MaxValue = double.MaxValue;
            AktEventGeändert = true;
        }

        /// <summary>
        /// Selecting a chosen metering point selects its source in the available list, matched by
        /// source ID, and scrolls to it.
        /// </summary>
        private void lbAusgewählteMesspunkte_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbAusgewählteMesspunkte.SelectedIndex < 0) return;
            MeteringMP_Notifyable ASMMo = lbAusgewählteMesspunkte.SelectedItem as MeteringMP_Notifyable;
            MeteringSourceEntry SelectedMSE = null;
            foreach (MeteringSourceEntry MSE in lbVerfügbareMesspunkte.Items)
            {
                if (MSE.MP.ID == ASMMo.MP_Source_ID)
                {
                    SelectedMSE = MSE;
                    break;
                }
            }
            if (SelectedMSE != null)
            {
                lbVerfügbareMesspunkte.SelectedItem = SelectedMSE;
            }
            lbVerfügbareMesspunkte.ScrollIntoView(SelectedMSE);
        }

        /// <summary>
        /// Selecting a grid row selects its event and its slot-1 action in the lists. Through their
        /// SelectionChanged handlers, this loads both into the editors.
        /// </summary>
        private void dgEventControlledActions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EventControlledAction_Notifyable ECA = dgEventControlledActions.SelectedItem as EventControlledAction_Notifyable;
            if (ECA == null) return;
            lbEvents.SelectedItem = Event_Notifyable.Find(ECA.Event_ID, Events);
            lbEvents.ScrollIntoView(lbEvents.SelectedItem);
            lbActions.SelectedItem = Action_Notifyable.Find(ECA.Action1_ID, Actions);
            lbActions.ScrollIntoView(lbActions.SelectedItem);
        }

        /// <summary>
        /// Starting a cell edit counts as a change, even if the edit is then cancelled.
        /// </summary>
        private void dgEventControlledActions_BeginningEdit(object sender, System.Windows.Controls.DataGridBeginningEditEventArgs e)
        {
            ParameterGeändert = true;
        }

        /// <summary>
        /// This handler and the ones after it mark that an event editor now differs from the stored
        /// entry. Once validation passes, this enables the event Add and Replace commands.
        /// </summary>
        private void cbSourceLimitChanged_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AktEventGeändert = true;
        }

        private void cbCounter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AktEventGeändert = true;
        }

        private void cbSourceConfigChanged_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AktEventGeändert = true;
        }

        private void cbTimeEvent_ID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AktEventGeändert = true;
        }

        private void cbAlarmFlag_Source_ID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AktEventGeändert = true;
        }

        private void dbLimitExceeding_Limit_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AktEventGeändert = true;
        }

        private void dbLimitExceeding_Hysteresis_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AktEventGeändert = true;
        }

        private void dbLimitExceeding_Delay_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AktEventGeändert = true;
        }

        private void dbLimitExceeding_Integral_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AktEventGeändert = true;
        }

        private void cbLimitExceding_TriggerWhen_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AktEventGeändert = true;
        }

        private void cbLimitExceding_RaiseEventWhen_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AktEventGeändert = true;
        }

        /// <summary>
        /// From here on, the handlers mark changes to the action editors. Once validation passes,
        /// this enables the action Add and Replace commands.
        /// </summary>
        private void tbEmailAddr1_TextChanged(object sender, TextChangedEventArgs e)
        {
            AktActionGeändert = true;
        }

        private void tbEmailAddr2_TextChanged(object sender, TextChangedEventArgs e)
        {
            AktActionGeändert = true;
        }

        private void tbSMSAddr1_TextChanged(object sender, TextChangedEventArgs e)
        {
            AktActionGeändert = true;
        }

        private void tbSMSAddr2_TextChanged(object sender, TextChangedEventArgs e)
        {
            AktActionGeändert = true;
        }

        private void tbFAXAddr1_TextChanged(object sender, TextChangedEventArgs e)
        {
            AktActionGeändert = true;
        }

        private void tbFAXAddr2_TextChanged(object sender, TextChangedEventArgs e)
        {
            AktActionGeändert = true;
        }

        private void tbActionName_TextChanged(object sender, TextChangedEventArgs e)
        {
            AktActionGeändert = true;
        }
        
        private void udACT_STARTMETERING_Pretrigger_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AktActionGeändert = true;
        }

        private void dtbACT_STARTMETERING_IntegralTimeForExtrema_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AktActionGeändert = true;
        }

        private void itbACT_STARTMETERING_MaxDuration_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AktActionGeändert = true;
        }

        private void cbACT_STARTMETERING_TimeEvent_ID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AktActionGeändert = true;
        }
        
        private void udACT_AQUIRECURVE_Pretrigger_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AktActionGeändert = true;
        }

        private void cbACT_RESETCOUNTER_Counter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AktActionGeändert = true;
        }

        private void cbACT_S0OUTPUT_Output_ID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AktActionGeändert = true;
        }

        private void udACT_S0OUTPUT_Duration_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AktActionGeändert = true;
        }

        private void udACT_ALARMREL_Duration_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AktActionGeändert = true;
        }

        private void cbACT_DISPLAY_DisplayDuration_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AktActionGeändert = true;
        }
 
        #endregion

        #region DoubleClick events

        /// <summary>
        /// A double click adds the source as a metering point. The command's CanExecute is
        /// bypassed, so cbAddMP_Executed checks the selection itself.
        /// </summary>
        private void lbVerfügbareMesspunkte_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            cbAddMP_Executed(sender, null);
        }

        /// <summary>
        /// A double click on either list links the selected event and action, but only when both
        /// lists have a selection.
        /// </summary>
        private void lbActions_or_Events_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lbActions.SelectedIndex < 0 || lbEvents.SelectedIndex < 0) return;
            cbAddEventControlledAction_Executed(sender, null);
        }

        #endregion

        /// <summary>
        /// The phase, voltage and tolerance editors belong to the event side, so their handlers set
        /// AktEventGeändert.
        /// </summary>
        private void cbPhase_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AktEventGeändert = true;
        }

        private void dbVoltage_eff_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AktEventGeändert = true;
        }

        private void dbTolerance_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AktEventGeändert = true;
        }

        /// <summary>
        /// Enabled while Events has fewer than MaxEvents entries. Additions inside the batch are
        /// limited by the ID bound in AddHarmonicsLimitExceedingEvents, not by MaxEvents.
        /// </summary>
        private void cbAdd_HarmonicsLimitExceedingEvents_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Events.Count < EMPQ_SETTINGS.MaxEvents;
        }

        /// <summary>
        /// Creates or updates one limit-exceeding event per table entry on consecutive source IDs,
        /// then one more for source 2060 with a fixed limit of 3. An existing event with the same
        /// source ID only gets its limit updated, so a second run adds nothing new. Returns false
        /// if any new event would get an ID above 199; that event is skipped and the loop
        /// continues.
        /// </summary>
        private bool AddHarmonicsLimitExceedingEvents()
        {
            #region grenzen abhaengig von der Grundschwingungsspannung Spannung berechnen
            // Percent factors applied to the nominal voltage, one per source ID. Their order must
            // match the ID sequence that starts at AlarmSourceID.
            float[] Lim = new float[]
                {
                2, 5,   1, 6,   0.5F, 5,   0.5F, 1.5F,   0.5F, 3.5F,   0.46F, 3,   0.43F, 0.40F,   0.41F, 2,   0.39F, 1.76F,   0.38F, 0.30F,   0.36F, 1.41F,
                0.35F, 1.27F,  0.35F, 0.20F,  0.34F, 1.06F,   0.33F, 0.97F,   0.33F, 0.20F,   0.32F, 0.83F,   0.32F, 0.77F,   0.32F, 0.20F,   0.31F, 0.67F,
                0.31F, 0.63F,  0.31F, 0.20F,  0.30F, 0.55F,   0.30F, 0.52f,   0.30F, 0.30F,    0.30F
                };
            ushort AlarmSourceID = 3007;
            float UnomDIV100;
            float SqrtFactor;
            // For a phase-to-phase harmonics source, the phase-to-neutral nominal voltage is
            // scaled by the square root of 3; otherwise it is used as is.
            if (Config.BasicSettings.VoltageHarmonics_Source == VoltageHarmonics_Source.Ph_Ph) SqrtFactor = Convert.ToSingle(Math.Sqrt(3));
            else SqrtFactor = 1;
            bool Result = true;
            #endregion
            Event_Notifyable EN;
            foreach (float Limit in Lim)
            {
                // Example: factor 2 with NominalVoltage_PhN 230 gives 2 × 230 / 100 = 4.6. A
                // phase-to-phase source gives 2 × 230 × 1.732 / 100 ≈ 7.97.
                UnomDIV100 = Limit * (Config.BasicSettings.NominalVoltage_PhN * SqrtFactor) / 100;
                EN = Event_Notifyable.FindEventLimitExceedingWithSameSourceID(Events, AlarmSourceID);
                if (EN == null)
                {
                    EN = new Event_Notifyable(MPSources, Config)
                    {
                        Type = EventType.E_LIMITEXCEEDING,
                        Source_ID = AlarmSourceID,
                        Limit = UnomDIV100,
                        TriggerWhen = TriggerWhen.Greater,
                        RaiseEventWhen = RaiseEventWhen.ComingAndGoing,
                        Delay = 0,
                        Integral = 0,
                        Hysteresis = 0.1F
                    };
                    // The result of getNextID is compared with 199, and the new event is added
                    // only at or below that value.
                    if (EN.getNextID(Events) <= 199) Events.Add(EN);
                    else Result = false;
                }
                else
                {
                    EN.Limit = UnomDIV100;
                }
                // The next table factor belongs to the next source ID.
                AlarmSourceID++;
            }
            EN = Event_Notifyable.FindEventLimitExceedingWithSameSourceID(Events, 2060);
            if (EN == null)
            {
                EN = new Event_Notifyable(MPSources, Config)
                {
                    Type = EventType.E_LIMITEXCEEDING,
                    Source_ID = 2060,
                    Limit = 3,
                    TriggerWhen = TriggerWhen.Greater,
                    RaiseEventWhen = RaiseEventWhen.ComingAndGoing,
                    Delay = 0,
                    Integral = 0,
                    Hysteresis = 0.1F
                };
                if (EN.getNextID(Events) <= 199) Events.Add(EN);
                else Result = false;
            }
            else
            {
                EN.Limit = 3;
            }
            // Rebuilds the sorted view over Events after the batch of additions and limit changes.
            Bind_lbEvents();
            return Result;
        }

        private void cbAdd_HarmonicsLimitExceedingEvents_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!AddHarmonicsLimitExceedingEvents())
            {
                MessageBox.Show(ConfigEreignisse_Res.MsgErrorAddHamonics, ConfigEreignisse_Res.MsgHeaderERROR, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            // Marks the settings as changed even when some events could not be added.
            ParameterGeändert = true;
        }

        private void cbACT_AQUIRECURVE_Data_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AktActionGeändert = true;
        }

        private void cbACT_AQUIRECURVE_Duration_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AktActionGeändert = true;
        }

        private void cbACT_EMAIL_MaxAttachmentSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AktActionGeändert = true;
        }
    }
}
