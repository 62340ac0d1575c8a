/*
 * Edits the time events of an EMPQ_SETTINGS configuration in a WPF user control, working on a copy
 * of the list. ShowControl swaps this control into a parent panel, copies Config.TimeEvents into
 * TimeEvents, shows a sorted view of it in lbEvents and binds every editor control to the single
 * scratch event AktTimeEvent. Selecting a list entry copies it into AktTimeEvent. New, Add,
 * Replace and Delete then move data between AktTimeEvent and the working list, while the editor
 * change handlers set AktTimeEventGeändert to enable Add and Replace. OK writes the working list
 * back into Config, and Cancel closes without writing. Config and TimeEvents are set in
 * ShowControl, so it must run before any command or handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Reflection;

using GARNENO_Interfaces;
using DrameNo;
using SWTOOLS;
using TalriTra;
using MelsaLix;

namespace EMPQ_Control
{
    /// <summary>
    /// Interaction logic for ConfigEreignisquellen.xaml
    /// </summary>
    public partial class ConfigEreignisquellen : UserControl, IPartialConfigControl
    {
        /// <summary>
        /// Working copy of the configured events, filled by GetCopiesOfParams. Config's own list is
        /// only rewritten in AcceptChangedParams.
        /// </summary>
        private ObservableCollection<TimeEvent> TimeEvents;
        /// <summary>
        /// Scratch event that the editor controls are bound to. Selection and New pass it by ref to
        /// CopyableObject.CopyObject instead of assigning a new object to it, and the bindings were
        /// made against the instance present when SetBinding ran.
        /// </summary>
        private TimeEvent AktTimeEvent;
        /// <summary>
        /// True once an editor control changed AktTimeEvent since the last selection, New, Add or
        /// Replace. It enables Add and Replace.
        /// </summary>
        private bool AktTimeEventGeändert;

        /// <summary>
        /// Set by Add, Replace and Delete and reset by ShowControl. The OK command is enabled only
        /// while it is true.
        /// </summary>
        public bool ParameterGeändert
        {
            get;
            set;
        }
        public Panel ParentContainer
        {
            get;
            set;
        }

        /// <summary>
        /// The parent panel's first child at the time ShowControl ran. HideControl puts it back.
        /// </summary>
        public Panel ContainerToGoBack
        {
            get;
            set;
        }

        public SWCOM.Gerät GR
        {
            get;
            set;
        }

        public event UserControlClosedEventHandler UserControlClosed;

        public ConfigEreignisquellen()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Konstruktor für von anderen Programmteilen aus erstelltes ConfigEreignisquellen-Objekt: übernimmt das Gerät
        /// </summary>
        /// <param name="GR">Gerät</param>
        public ConfigEreignisquellen(SWCOM.Gerät_PNET GR)
            : this()
        {
            this.GR = GR;
            // Bindings in XAML für Editoren nicht möglich, da Methode SymetricUpDownEdit.set_NumberFormatInfo fehlerhaft.
            // Tritt auf, falls mit DataContext und direktem Binding auf DependencyProperty NumberFormatInfo gearbeitet wird.
            // Quick and dirty workaround: nachträgliche Zuweisung von NumberFormatInfo
            udIntervall.NumberFormatInfo = new System.Globalization.NumberFormatInfo();
            // Eingabe nur ganze Zahlen in ms
            udIntervall.NumberFormatInfo.NumberDecimalDigits = 0;
            // Keine Tausendertrennzeichen
            udIntervall.NumberFormatInfo.NumberGroupSeparator = " ";
            udIntervall.NumberFormatInfo.NumberDecimalSeparator = SWTOOLS.swtools.GetDecimalTrenner().ToString();
        }

        /// <summary>
        /// Wraps each configured TIMEEVENT in a new TimeEvent. Config must already be set, because
        /// Config.TimeEvents is read here.
        /// </summary>
        private void GetCopiesOfParams()
        {
            // Als Erstes: echte liste der Ereignisse
            TimeEvents = new ObservableCollection<TimeEvent>();
            foreach (TIMEEVENT TE in Config.TimeEvents)
            {
                TimeEvents.Add(new TimeEvent(TE));
            }
        }

        /// <summary>
        /// Creates an instance of TE's runtime type through its parameterless constructor, so a
        /// subclass such as TIMEEVENT_INTERVAL is copied as the same subclass. CopyableObject then
        /// fills that instance.
        /// </summary>
        private TIMEEVENT CopyTimeEvent(TIMEEVENT TE)
        {
            TIMEEVENT Kopie = (TIMEEVENT)TE.GetType().InvokeMember(null, System.Reflection.BindingFlags.CreateInstance, null, null, null);
            CopyableObject.CopyObject<TIMEEVENT>(TE, ref Kopie);

            return Kopie;
        }
        /// <summary>
        /// Clears Config.TimeEvents and refills it in working-list insertion order, not the sorted
        /// display order. MarkChanged then flags the configuration as modified.
        /// </summary>
        private void AcceptChangedParams()
        {
            // Echte Liste: TimeEvents
            Config.TimeEvents.Clear();
            foreach (TimeEvent TE in TimeEvents)
            {
                Config.TimeEvents.Add(TE.ToTIMEEVENT());
            }

            Config.MarkChanged();
        }

        private void SetBinding()
        {
            // The view sorts by type first and then by each type's parameters, without reordering
            // TimeEvents itself. Add and Replace can therefore append at the end while the list
            // box still shows each entry at its sorted place.
            ListCollectionView myView = new ListCollectionView(TimeEvents);
            myView.SortDescriptions.Add(new SortDescription("Type", ListSortDirection.Ascending));
            myView.SortDescriptions.Add(new SortDescription("Interval", ListSortDirection.Ascending));
            myView.SortDescriptions.Add(new SortDescription("Start", ListSortDirection.Ascending));
            myView.SortDescriptions.Add(new SortDescription("Month", ListSortDirection.Ascending));
            myView.SortDescriptions.Add(new SortDescription("DayOfMonth", ListSortDirection.Ascending));
            myView.SortDescriptions.Add(new SortDescription("TimeOfDay", ListSortDirection.Ascending));
            myView.SortDescriptions.Add(new SortDescription("S0_Input_ID", ListSortDirection.Ascending));
            myView.SortDescriptions.Add(new SortDescription("ExpectedInterval", ListSortDirection.Ascending));
            
            this.lbEvents.ItemsSource = myView;

            // Anzeige und Bearbeitung einer neuen TimeEvent-Struktur (von VC verwendet bei "Add"und "Replace")
            if (AktTimeEvent == null)
            {
                // Created only on the first ShowControl. A later call keeps the existing instance
                // and binds the controls to it again.
                AktTimeEvent = new TimeEvent(new TIMEEVENT_INTERVAL());
            }
            
            // Binding cbEventType
            FillAndBindcbEventType();

            // Selecting the first entry raises lbEvents_SelectionChanged, which loads that entry
            // into AktTimeEvent. With an empty list the editor keeps showing a default interval
            // event.
            if (lbEvents.Items.Count > 0)
            {
                lbEvents.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Each combo box is cleared before it is filled, so calling this again through a repeated
        /// ShowControl does not duplicate entries.
        /// </summary>
        private void FillAndBindcbEventType()
        {
            cbEventType.Items.Clear();
            cbEventType.Items.Add(new TimeEventTypeEntry(TimeEventType.Interval));
            cbEventType.Items.Add(new TimeEventTypeEntry(TimeEventType.YearMonth));
            cbEventType.Items.Add(new TimeEventTypeEntry(TimeEventType.Pulse));
            FWTools.BindComboBox(cbEventType, AktTimeEvent, "Type", "TimeEventType", null, null);

            // The date control and the time control bind to the same Start property.
            FWTools.BindDateTimeEdit(dtStartDate, AktTimeEvent, "Start", null, null);
            FWTools.BindDateTimeUpDown(dtStartTime, AktTimeEvent, "Start", null, null);
            FWTools.BindUpDown(udIntervall, AktTimeEvent, "Interval", null, null);

            FillAndBindMonths();
            
            FillAndBindDayOfMonth();
            // TimeOfDay wird als Typ DateTime gebunden: UI zeigt aktuelle Zeit als Derfault an. Mit Converter soll
            // AktTimeEvent.TimeOfDay = 0 sein, wenn Uhrzeitcontrol nicht manuell bearbeitet wurde (sonst wird Zeitereignis
            // als Ereignis mit der aktuellen Uhrzeit gespeichert
            FWTools.BindDateTimeUpDown(dtTimeOfDay, AktTimeEvent, "TimeOfDay", new DateTimeToSekOfDayConverter(), null);

            FillAndBind_cbPulseEdge();
            FillAndBind_cbS0_Input_ID();

            FWTools.BindUpDown(udExpectedIntervall, AktTimeEvent, "ExpectedInterval", null, null);

        }
        private void FillAndBindMonths()
        {
            cbMonth.Items.Clear();
            // Thirteen entries, 0 to 12. Entry 0 is the one that cbDayOfMonth_SelectionChanged
            // selects and locks when day 0 is chosen.
            for (byte iMon = 0; iMon <= 12; iMon++)
            {
                cbMonth.Items.Add(new MonthEntry(iMon));
            }

            FWTools.BindComboBox(cbMonth, AktTimeEvent, "Month", "Month", null, null);
        }

        private void FillAndBindDayOfMonth()
        {
            cbDayOfMonth.Items.Clear();
            // Thirty-two entries, 0 to 31. Choosing 0 disables the month combo box.
            for (byte iMon = 0; iMon <= 31; iMon++)
            {
                cbDayOfMonth.Items.Add(new DayOfMonthEntry(iMon));
            }

            FWTools.BindComboBox(cbDayOfMonth, AktTimeEvent, "DayOfMonth", "DayOfMonth", null, null);
        }
        private void FillAndBind_cbPulseEdge()
        {
            cbPulseEdge.Items.Clear();

            // One entry for each PulseEdge value, in the order returned by Enum.GetValues, which
            // is sorted by underlying value.
            foreach (PulseEdge PulsFlanke in Enum.GetValues(typeof(PulseEdge)))
            {
                cbPulseEdge.Items.Add(new PulsEdgeEntry(PulsFlanke));
            }

            FWTools.BindComboBox(cbPulseEdge, AktTimeEvent, "PulseEdge", "PulseEdge", null, null);
        }

        private void FillAndBind_cbS0_Input_ID()
        {
            cbS0_Input_ID.Items.Clear();

            // The choices are the S0 inputs configured in Config at the time of binding, each
            // entry carrying its ID and name.
            foreach (S0_INPUT s0i in Config.S0_Inputs)
            {
                cbS0_Input_ID.Items.Add(new S0_InputEntry(s0i.ID, s0i.Name));
            }

            FWTools.BindComboBox(cbS0_Input_ID, AktTimeEvent, "S0_Input_ID", "S0_Input_ID", null, null);
        }

        /// <summary>
        /// Shows the tab page that matches AktTimeEvent.Type. Any other type value leaves the
        /// selected tab unchanged.
        /// </summary>
        private void SetTimeEventConfigTabsAndBinding()
        {
            switch (AktTimeEvent.Type)
            {
                case TimeEventType.Interval:
                    this.tabEventConfig.SelectedItem = this.tiTimeEvent_Intervall;
                    break;
                case TimeEventType.Pulse:
                    this.tabEventConfig.SelectedItem = this.tiTimeEvent_Pulse;
                    break;
                case TimeEventType.YearMonth:
                    this.tabEventConfig.SelectedItem = this.tiTimeEvent_YearMonth;
                    break;
                default:
                    break;
            }
        }
        #region IPartialConfigControl Member

        public EMPQ_SETTINGS Config
        {
            get;
            set;
        }

        /// <summary>
        /// Copying must come before SetBinding, because the list view is built on TimeEvents. Both
        /// flags are reset last, after the first entry has been selected and loaded into
        /// AktTimeEvent.
        /// </summary>
        public UserControl ShowControl(Panel ParentContainer, bool IsConfigControl, DRAMENO_BASE Config_Base)
        {
            this.ParentContainer = ParentContainer;
            // Always true whatever the argument. The argument only decides IsConfigControlActive.
            this.IsConfigControl = true;
            // A Config_Base that is not EMPQ_SETTINGS leaves Config null, and GetCopiesOfParams
            // then throws a NullReferenceException on Config.TimeEvents.
            this.Config = Config_Base as EMPQ_SETTINGS;
            // Requires the parent panel to have at least one child, and that child must be a
            // Panel. Otherwise the index access or the cast throws.
            this.ContainerToGoBack = (Panel)ParentContainer.Children[0];

            if (IsConfigControl)
            {
                this.IsConfigControlActive = true;
            }

            ParentContainer.Children.Clear();
            ParentContainer.Children.Add(this);
            this.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

            this.GetCopiesOfParams();
            this.SetBinding();
            this.ParameterGeändert = false;
            this.AktTimeEventGeändert = false;
            return this;
        }

        /// <summary>
        /// Restores the saved panel, clears IsConfigControlActive and raises UserControlClosed. It
        /// does not write anything back, so for OK, AcceptChangedParams must run before it.
        /// </summary>
        public void HideControl()
        {
            ParentContainer.Children.Clear();
            ParentContainer.Children.Add(ContainerToGoBack);

            IsConfigControlActive = false;

            if(UserControlClosed != null)
            {
                UserControlClosed(this);
            }

        }

        public bool IsConfigControl { get; set; }

        public bool IsConfigControlActive { get; set; }
        #endregion

        #region RoutedCommands IMMER
        public static RoutedCommand OK_Zurück = new RoutedCommand();
        public static RoutedCommand Abbruch_Zurück = new RoutedCommand();

        private void cbOK_Zurück_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AcceptChangedParams();
            HideControl();
        }

        private void cbOK_Zurück_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only Add, Replace and Delete set ParameterGeändert. Editor changes that were never
            // added or replaced do not enable OK.
            e.CanExecute = ParameterGeändert;
        }

        /// <summary>
        /// Closes without calling AcceptChangedParams, which discards the working list.
        /// </summary>
        private void cbAbbruch_Zurück_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            HideControl();
        }

        private void cbAbbruch_Zurück_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion

        private void lbEvents_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies the selected entry into AktTimeEvent, so that editing does not alter the
            // listed entry until Replace.
            CopyableObject.CopyObject<TimeEvent>(this.lbEvents.SelectedItem as TimeEvent, ref AktTimeEvent);
            // Reset after the copy, so a freshly selected entry counts as unedited and Add and
            // Replace stay disabled.
            AktTimeEventGeändert = false;
        }

        private void lbEvents_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void cbEventType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Switching the type also counts as an edit.
            SetTimeEventConfigTabsAndBinding();
            AktTimeEventGeändert = true;
        }

        #region RoutedCommands Neu - Einfügen - Ersetzen - Löschen

        public static RoutedCommand NewEvent = new RoutedCommand();
        public static RoutedCommand AddEvent = new RoutedCommand();
        public static RoutedCommand ReplaceEvent = new RoutedCommand();
        public static RoutedCommand DeleteEvent = new RoutedCommand();


        private void cbNewEvent_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Resets the editor to a default interval event without touching the list. The flag
            // stays false until a control is edited.
            CopyableObject.CopyObject<TimeEvent>(new TimeEvent(new TIMEEVENT_INTERVAL()), ref AktTimeEvent);
            AktTimeEventGeändert = false;
        }

        private void cbNewEvent_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Rejects the event when the list already holds EMPQ_SETTINGS.MaxTimeEvents entries, or
        /// when an entry with the same type-specific parameters exists. Otherwise it appends a copy
        /// with a new ID from GetNextID and selects it.
        /// </summary>
        private void cbAddEvent_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.lbEvents.Items.Count >= EMPQ_SETTINGS.MaxTimeEvents)
            {
                MessageBox.Show(ConfigEreignisquellen_Res.ErrMsgZuVieleZeitereignisse, ConfigEreignisquellen_Res.MsgHeaderInfo, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (GetTimeEventWithThisParam(AktTimeEvent) != null)
            {
                MessageBox.Show(ConfigEreignisquellen_Res.MsgTimeEventExists, ConfigEreignisquellen_Res.MsgHeaderInfo, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Kopie für die Fälle Einfügen und Ersetzen
            TimeEvent NewTimeEvent = new TimeEvent();
            // A separate copy is needed because appending AktTimeEvent itself would make later
            // editor changes alter the listed entry directly.
            CopyableObject.CopyObject(AktTimeEvent, ref NewTimeEvent);
            NewTimeEvent.GetNextID(TimeEvents);
            TimeEvents.Add(NewTimeEvent);
            // Selecting the new entry raises lbEvents_SelectionChanged, which copies it back into
            // AktTimeEvent.
            this.lbEvents.SelectedItem = NewTimeEvent;
            AktTimeEventGeändert = false;
            ParameterGeändert = true;
        }

        /// <summary>
        /// Returns the first entry with the same Type and equal type-specific fields. For Interval
        /// these are Start and Interval; for Pulse, PulseEdge, S0_Input_ID and ExpectedInterval;
        /// for YearMonth, Month, DayOfMonth and TimeOfDay. ID is not compared, a Type outside these
        /// three never matches, and the method returns null when nothing matches.
        /// </summary>
        private TimeEvent GetTimeEventWithThisParam(TimeEvent TE)
        {
            bool bFound = false;

            foreach (TimeEvent tmpTE in TimeEvents)
            {
                if (tmpTE.Type == TE.Type) // Gleicher Typ gebraucht
                {
                    // Auf spezielle Parameter prüfen
                    switch (TE.Type)
                    {
                        case TimeEventType.Interval:
                            if ((tmpTE.Start == TE.Start) &&
                                (tmpTE.Interval == TE.Interval))
                            {
                                bFound = true;
                            }
                            break;

                        case TimeEventType.Pulse:
                            if ((tmpTE.PulseEdge == TE.PulseEdge) &&
                                (tmpTE.S0_Input_ID == TE.S0_Input_ID) && 
                                (tmpTE.ExpectedInterval == TE.ExpectedInterval))
                            {
                                bFound = true;
                            }
                            break;

                        case TimeEventType.YearMonth:
                            if ((tmpTE.Month == TE.Month) &&
                                (tmpTE.DayOfMonth == TE.DayOfMonth) &&
                                (tmpTE.TimeOfDay == TE.TimeOfDay))
                            {
                                bFound = true;
                            }
                            break;
                    }

                    if (bFound)
                    {
                        return tmpTE;
                    }
                }
            }

            return null;
        }
        private void cbAddEvent_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only after an edit, so re-adding an unchanged selected entry is not offered.
            e.CanExecute = AktTimeEventGeändert;
        }

        /// <summary>
        /// The new entry keeps the selected entry's ID, so references to that ID, as checked by
        /// TIMEEVENT.IsUsedBy on delete, still point to it. The number of entries stays the same.
        /// </summary>
        private void cbReplaceEvent_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Vorhandenes Element raus, neues rein. ID hölen wird nicht gebraucht
            TimeEvent SelectedTimeEvent= this.lbEvents.SelectedItem as TimeEvent;

            // Kopie für die Fälle Einfügen und Ersetzen
            TimeEvent NewTimeEvent = new TimeEvent();
            CopyableObject.CopyObject(AktTimeEvent, ref NewTimeEvent);
            NewTimeEvent.ID = SelectedTimeEvent.ID;


            // Remove and Add put the entry at the end of TimeEvents. The sorted view still shows
            // it in its ordered place.
            TimeEvents.Remove(SelectedTimeEvent);
            TimeEvents.Add(NewTimeEvent);
            this.lbEvents.SelectedItem = NewTimeEvent;
            AktTimeEventGeändert = false;
            ParameterGeändert = true;
        }

        private void cbReplaceEvent_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Before the control is initialized, CanExecute keeps its default of false.
            if (!IsInitialized) return;
            // Knopf nur aktiv, wenn in der Auswahl ein Ereignis steht und an der mit AktTimeEvent verknüpften GUI etwas geändert wurde.
            e.CanExecute = (AktTimeEventGeändert ) && (!(lbEvents.SelectedIndex < 0));
        }

        private void cbDeleteEvent_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int iSelectedIndex = this.lbEvents.SelectedIndex;
            
            if(iSelectedIndex >= 0)
            {
                TimeEvent SelectedTimeEvent = this.lbEvents.SelectedItem as TimeEvent;

                // Prüfung, ob Ereignis in Ausgängen eingesetzt ist
                List<EMPQSETTINGS_MEMBER> sd = TIMEEVENT.IsUsedBy(SelectedTimeEvent.ID, Config);

                // An event still referenced in the configuration is not deleted. The message lists
                // each referencing member on its own line.
                if (sd.Count > 0)
                {
                    string sUses = String.Empty;
                    foreach(EMPQSETTINGS_MEMBER member in sd)
                    {
                        sUses += member.ToString() + "\n";
                    }

                    MessageBox.Show(string.Format(ConfigEreignisquellen_Res.MsgDeleteTimeEvent, sUses), ConfigEreignisquellen_Res.MsgHeaderInfo, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                
                TimeEvents.Remove(SelectedTimeEvent);

                // Keeps the same position selected, so the entry that moved up into it becomes
                // selected. For example, deleting index 2 of three entries leaves two entries and
                // selects index 1. Deleting the only entry sets the index to -1, which leaves
                // nothing selected.
                if(iSelectedIndex < this.lbEvents.Items.Count)
                {
                    this.lbEvents.SelectedIndex = iSelectedIndex;
                }
                else
                {
                    this.lbEvents.SelectedIndex = this.lbEvents.Items.Count -1;
                }
                ParameterGeändert = true;
            }
        }

        private void cbDeleteEvent_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Before initialization, CanExecute keeps its default of false.
            if (!IsInitialized) return;
            // Löschen per Knopf nur aktiv, wenn in der Auswahl ein Ereignis steht.
            e.CanExecute = (lbEvents.SelectedIndex >= 0);
        }
        #endregion

        private void dtStartDate_DateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Every editor change handler below sets the flag the same way, enabling Add and,
            // while an entry is selected, Replace.
            AktTimeEventGeändert = true;
        }

        private void udIntervall_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AktTimeEventGeändert = true;
        }

        private void cbMonth_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AktTimeEventGeändert = true;
        }

        private void cbDayOfMonth_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // AddedItems is empty when the selection is cleared. In that case the month lock is
            // left as it is.
            if (e.AddedItems.Count > 0)
            {
                if ((e.AddedItems[0] as DayOfMonthEntry).DayOfMonth == 0)
                {
                    // Day 0 forces month entry 0 and locks the month combo box. Any other day
                    // unlocks it again.
                    cbMonth.SelectedIndex = 0;
                    cbMonth.IsEnabled = false;
                }
                else
                {
                    cbMonth.IsEnabled = true;
                }

            }
            AktTimeEventGeändert = true;
        }

        private void dtTimeOfDay_DateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AktTimeEventGeändert = true;
        }

        private void cbPulseEdge_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AktTimeEventGeändert = true;
        }

        private void cbS0_Input_ID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AktTimeEventGeändert = true;
        }

        private void udExpectedIntervall_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AktTimeEventGeändert = true;
        }

        private void dtStartDate_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void dtStartTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The time part of Start counts as an edit like the date part.
            AktTimeEventGeändert = true;
        }


    }
}
