/*
 * A WPF user control that edits the displayed time range and y-axis settings of a connected
 * Diagram and applies them on request. Start (Von), end (Bis) and span (Range, held in five
 * up-down fields) are kept consistent: editing one recomputes another according to
 * UpdateRangeMode, while preset buttons and the month combo box set all three at once. Span edits
 * are normalized on a dispatcher timer tick, and the flags NoDateTimeChanged, NoSetTimeVonBis and
 * NoUpdateRange stop programmatic writes from re-entering those handlers. Range changes from the
 * diagram's x-axis flow back into the fields, and the apply button pushes them to the axis and
 * redraws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using Xceed.Wpf.Toolkit;
using System.Windows.Threading;
using Diagramm;
using SWTOOLS;

namespace DiagrammController
{
	/// <summary>
	/// Interaction logic for DiagrammController.xaml
	/// </summary>
	public partial class DiagrammController : UserControl, INotifyPropertyChanged
	{
		// updates time-range for Diagramm
		private DispatcherTimer TUpdateRange;

		/// <summary>
		/// By default an edit of the span or of Bis moves Von, so the range stays anchored at its
		/// end.
		/// </summary>
		private UpdateRangeMode updateRangeMode = UpdateRangeMode.UpdateTimeVon;

		private Diagram diagram;
		/// <summary>
		/// returns/sets the diagram associated with
		/// this settings control
		/// 
		/// </summary>
		public Diagram Diagram
		{
			get { return diagram; }
			set
			{
				// Unsubscribe from the previous diagram first so its x-axis events no longer
				// update this control. A null value is not handled, because the subscription below
				// dereferences it.
				if (diagram != null) diagram.XAxis.OnTimeRangeChanged -= XAxis_OnTimeRangeChanged;
				diagram = value;
				// Rebuilds the y-axis tabs for the new diagram before listening to its time range.
				RefreshBindings(diagram);
				diagram.XAxis.OnTimeRangeChanged += 
					new TimeRangeChangedEventHandler(XAxis_OnTimeRangeChanged);
			}
		}

		void XAxis_OnTimeRangeChanged(
			object Sender, DateTime Tmin, DateTime Tmax)
		{
			Von = Tmin;
			Bis = Tmax;
            Range = Bis.Subtract(Von);
        }

		public TimeSpan Range
		{
			get
			{
				// TimeSpan normalizes overflowing parts, e.g. 0 days and 25 hours gives 1 day 1
				// hour.
				return new TimeSpan(
					(int)udTage.Value, (int)udStunden.Value, (int)udMinuten.Value,
					(int)udSekunden.Value, (int)udMs.Value);
			}
			set
			{
				udTage.Value = (double)value.Days;
				udStunden.Value = (double)value.Hours;
				udMinuten.Value = (double)value.Minutes;
				udSekunden.Value = (double)value.Seconds;
				udMs.Value = (double)value.Milliseconds;
			}
		}

		public DateTime Von
		{
			get 
			{
				try
				{
					// Unboxing a null picker value throws, so an empty Von field reads as today at
					// midnight.
					return (DateTime)dtVonDate.Value;
				}
				catch
				{
					return DateTime.Today;
				}
			}
			set 
			{
				// Suppresses dtVonDate_ValueChanged, so a programmatic write never triggers
				// SetTimeVonBis.
				NoDateTimeChanged = true;
				dtVonDate.Value = value;
				NoDateTimeChanged = false;
			}
		}
		public DateTime Bis
		{
			get
			{
				try
				{
					return (DateTime)dtBisDate.Value;
				}
				catch
				{
					// An empty Bis field reads as tomorrow at midnight, matching the constructor's
					// default one-day range.
					return DateTime.Today.AddDays(1);
				}
			}
			set 
			{ 
				NoDateTimeChanged = true; 
				// Bis also blocks SetTimeVonBis while the flag is raised, so setting Bis never
				// moves Von.
				NoSetTimeVonBis = true; 
				dtBisDate.Value = value;
				NoSetTimeVonBis = false;
				NoDateTimeChanged = false;
			}
		}

		public bool XaxisSetupVisible
		{
			set
			{
				XaxisSetup.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
				// With the x-axis tab collapsed, the next tab is selected so no hidden tab stays
				// active.
				if (XaxisSetup.Visibility != Visibility.Visible) tcSettings.SelectedIndex = 1;
				else tcSettings.SelectedIndex = 0;
			}
		}

		// are milliseconds displayed?
		private bool showMilliSeconds = false;
		public bool ShowMilliSeconds
		{
			get { return showMilliSeconds; }
			set 
			{
				showMilliSeconds = value;
				Changed("ShowMilliSeconds");
			}
		}

		public DiagrammController()
		{
			InitializeComponent();
			FillCbMonat();
			// Created after InitializeComponent, which is why the up-down handlers check the timer
			// for null.
			TUpdateRange = new DispatcherTimer();
			// 10000 ticks is 1 ms; the timer only defers UpdateRange out of the value-changed
			// callback.
			TUpdateRange.Interval = new TimeSpan(10000);
			TUpdateRange.Tick += TUpdateRange_Tick;
			Von = DateTime.Today;
			Bis = DateTime.Today.AddDays(1);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="Diagram"></param>
		public DiagrammController(Diagram Diagram)
			: this()
		{
			this.Diagram = Diagram;
			RefreshBindings(Diagram);
			ShowMilliSeconds = false;
		}

		// refreshes the bingings on the Diagram settings
		private void RefreshBindings(Diagram Diagram)
		{
			// make items to delete list
			List<TabItem> ToDel = new List<TabItem>();
			foreach (TabItem I in tcSettings.Items) 
			{
				// Only tabs tagged with uint 1 were generated here; fixed tabs from the XAML are
				// kept.
				if ((I.Tag != null) && (((uint)I.Tag) == 1)) ToDel.Add(I); 
			}
			// delete them
			foreach (TabItem I in ToDel) tcSettings.Items.Remove(I);

			Binding bind;

			// now insert new tabitems for each yaxis
			foreach(YAxis ya in Diagram.YAxisList)
			{
				bind = new Binding("MaxCurvePoints");
				bind.Mode = BindingMode.TwoWay;
				bind.Source = Diagram;
				udMaxCurvePoints.SetBinding(SW_WPF_Controls.UpDown.ValueProperty, bind);
				// Pushes the up-down's current value into Diagram.MaxCurvePoints right away.
				udMaxCurvePoints.GetBindingExpression(SW_WPF_Controls.UpDown.ValueProperty).UpdateSource();

				// if this is the time axis, do not show contol
				if (ya.AxisType == YAxisType.Time) continue;
				// make tabitem
				TabItem ti = new TabItem();
				ti.Tag = (uint)1;
				ti.Header = string.Format(Diagrammcontroller_Res.TabYHeaderText, ya.Unit);
				// add grid for yaxis setigs
				Grid G = new Grid();
				// add control
				YAxisSettingsControl yasc = new YAxisSettingsControl(ya);
				// bindings
				// autorange
				bind = new Binding("AutoSize");
				bind.Mode = BindingMode.TwoWay;
				bind.Source = ya;
				yasc.SetBinding(YAxisSettingsControl.AutorangeModeProperty, bind);
				// ymin
				bind = new Binding("Min");
				bind.Mode = BindingMode.TwoWay;
                // update Min as soon as textchanges
                bind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
				bind.Source = ya;
				// for cos phi -> convert from -1 tp 1 to CosPhi
				if (ya.AxisType == YAxisType.CosPhi) bind.Converter = new AnzeigeCosPhiConverter();
				yasc.SetBinding(YAxisSettingsControl.YminProperty, bind);
				// ymax
				bind = new Binding("Max");
				bind.Mode = BindingMode.TwoWay;
				// update Max as soon as textchanges
				bind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
				bind.Source = ya;
				// for cos phi -> convert from -1 tp 1 to CosPhi
				if (ya.AxisType == YAxisType.CosPhi) bind.Converter = new AnzeigeCosPhiConverter();
				yasc.SetBinding(YAxisSettingsControl.YmaxProperty, bind);
				// unit
				bind = new Binding("Unit");
				bind.Mode = BindingMode.OneWay;
				bind.Source = ya;
				yasc.SetBinding(YAxisSettingsControl.EinheitProperty, bind);
				// add to grid
				G.Children.Add(yasc);
				// put the grid on the tab
				ti.Content = G;
				// Inserting before the last item keeps the final fixed tab at the end.
				tcSettings.Items.Insert(tcSettings.Items.Count - 1, ti);
			}
		}

		public UpdateRangeMode UpdateRangeMode
		{
			set { updateRangeMode = value; Changed("UpdateRangeMode"); }
			get { return updateRangeMode; }
		}

		bool NoSetTimeVonBis = false;
		bool NoUpdateRange = false;
		bool NoDateTimeChanged = false;

		private void SetTimeVonBis(TimeEditSource Source)
		{
			if (NoSetTimeVonBis) return;
			switch (UpdateRangeMode)
			{
				case UpdateRangeMode.UpdateTimeVon:
					// In this mode a span or Bis edit moves Von: Bis 12:00 with Range 2 h gives
					// Von 10:00. A Von edit instead recomputes the span.
					if (Source != TimeEditSource.dtVon) Von = Bis - Range;
					else Range = Bis - Von;
					break;
				case UpdateRangeMode.UpdateTimeBis:
					// Here Von is the anchor and Bis follows: Von 08:00 plus Range 30 min gives
					// Bis 08:30.
					Bis = Von + Range;
					break;
			}
		}

		private void UpdateRange()
		{
			if (NoUpdateRange) return;
			// Writing the fields below fires their ValueChanged handlers again; the flag keeps a
			// nested call from running.
			NoUpdateRange = true;
			// Round-trips the fields through TimeSpan to normalize them, e.g. 90 minutes becomes 1
			// hour 30 minutes.
			TimeSpan RealRange = new TimeSpan(
				(int)udTage.Value, (int)udStunden.Value, (int)udMinuten.Value,
				(int)udSekunden.Value, (int)udMs.Value);

			udTage.Value = (double)RealRange.Days;
			udStunden.Value = (double)RealRange.Hours;
			udMinuten.Value = (double)RealRange.Minutes;
			udSekunden.Value = (double)RealRange.Seconds;
			udMs.Value = (double)RealRange.Milliseconds;
			SetTimeVonBis(TimeEditSource.dtRange);
			NoUpdateRange = false;
		}

		private void udTage_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (TUpdateRange != null) TUpdateRange.Start();
		}

		private void udStunden_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (TUpdateRange != null) TUpdateRange.Start();
		}

		private void udMinuten_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (TUpdateRange != null) TUpdateRange.Start();
		}

		private void udSekunden_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (TUpdateRange != null) TUpdateRange.Start();
		}

		private void udMs_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (TUpdateRange != null) TUpdateRange.Start();
		}

		void TUpdateRange_Tick(object sender, EventArgs e)
		{
			// Stopped first so each start of the timer gives one UpdateRange call.
			TUpdateRange.Stop();
			UpdateRange();
		}

		private void dtVonDate_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			// Only user edits of the picker continue; the Von and Bis setters raise this flag.
			if (NoDateTimeChanged) return;
			// get out if initialization has not been completed.
			if (dtBisDate == null) return;
			SetTimeVonBis(TimeEditSource.dtVon);
		}

		private void dtBisDate_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			if (NoDateTimeChanged) return;
			// get out if initialization has not been completed.
			if (dtVonDate == null) return;
            // An edit of Bis always recomputes the span, whatever UpdateRangeMode says.
            Range = Bis.Subtract(Von);
        }

		private void SetDiagrammXRange()
		{
			switch (diagram.XAxis.AxisType)
			{
				case XAxisType.DateTime:
					diagram.XAxis.SetXRangeTime(Von, Bis);
					break;
				case XAxisType.Day:
					diagram.XAxis.SetXRangeTime(Von, Bis);
					break;
				case XAxisType.Month:
					diagram.XAxis.SetXRangeTime(Von, Bis);
					break;
				// Float axes are not time based, so their range is left unchanged.
				case XAxisType.Float:
					break;
			}
		}

		#region buttons
		private void bBereichÜbernehmen_Click(object sender, RoutedEventArgs e)
		{
			// interchange, if wrong order
			if (Von > Bis) 
			{
				// Both setters suppress the picker handlers, so the swap does not trigger
				// SetTimeVonBis.
				DateTime Z = Bis; Bis = Von; Von = Z;
				Range = Bis.Subtract(Von);
			}
			if (ShowMilliSeconds)
			{
				if (Bis.Subtract(Von).TotalMilliseconds < 1)
				{
					// Enforces a minimum span: with seconds shown, Von 10:00:00 and Bis 10:00:00.4
					// becomes Bis 10:00:01.
					Bis = Von.AddMilliseconds(1);
					Range = Bis.Subtract(Von);
				}
			}
			else
			{
				if (Bis.Subtract(Von).TotalSeconds < 1)
				{
					Bis = Von.AddSeconds(1);
					Range = Bis.Subtract(Von);
				}
			}
			SetDiagrammXRange();
			diagram.Redraw();
		}

		private void bHeute0Uhr_Click(object sender, RoutedEventArgs e)
		{
			// Blocks SetTimeVonBis during the synchronous writes; the deferred timer tick from
			// setting Range then finds a span already equal to Bis minus Von.
			NoSetTimeVonBis = true;
			Von = DateTime.Today;
			Range = Bis.Subtract(Von);
			NoSetTimeVonBis = false;

		}

		private void bMorgen_Click(object sender, RoutedEventArgs e)
		{
			NoSetTimeVonBis = true;
			Bis = DateTime.Today.AddDays(1);
			Range = Bis.Subtract(Von);
			NoSetTimeVonBis = false;
		}

		private void bHeute_Click(object sender, RoutedEventArgs e)
		{
			NoSetTimeVonBis = true;
			Von = DateTime.Today;
			Bis = DateTime.Today.AddDays(1);
			Range = Bis.Subtract(Von);
			NoSetTimeVonBis = false;
			// The range no longer matches one month, so the combo box returns to its blank entry,
			// which cbMonat_SelectionChanged ignores.
			cbMonat.SelectedIndex = 0;
		}
		 
		private void bGestern_Click(object sender, RoutedEventArgs e)
		{
			NoSetTimeVonBis = true;
			Von = DateTime.Today.AddDays(-1);
			Bis = DateTime.Today;
			Range = Bis.Subtract(Von);
			NoSetTimeVonBis = false;
			cbMonat.SelectedIndex = 0;
		}

		private void bDieseWoche_Click(object sender, RoutedEventArgs e)
		{
			NoSetTimeVonBis = true;
			Von = swtools.GetLastWeekDay(DayOfWeek.Monday);
			Bis = Von.AddDays(7);
			Range = Bis.Subtract(Von);
			NoSetTimeVonBis = false;
			cbMonat.SelectedIndex = 0;
		}

		private void bDiesenMonat_Click(object sender, RoutedEventArgs e)
		{
			NoSetTimeVonBis = true;
			DateTime Now = DateTime.Now;
			Von = new DateTime(Now.Year, Now.Month, 1);
			// Today at midnight, so today itself is excluded; on the 1st of a month Von equals Bis
			// and the span is zero.
			Bis = DateTime.Today;
			Range = Bis.Subtract(Von);
			NoSetTimeVonBis = false;
			SelectMonth(Von.Year, Von.Month);
		}

		private void bJetzt_Click(object sender, RoutedEventArgs e)
		{
			NoSetTimeVonBis = true;
			Bis = DateTime.Now;
			Range = Bis.Subtract(Von);
			NoSetTimeVonBis = false;
			cbMonat.SelectedIndex = 0;
		}

		private void bLetzteWoche_Click(object sender, RoutedEventArgs e)
		{
			NoSetTimeVonBis = true;
			Bis = swtools.GetLastWeekDay(DayOfWeek.Monday);
			Von = Bis.AddDays(-7);
			Range = Bis.Subtract(Von);
			NoSetTimeVonBis = false;
			cbMonat.SelectedIndex = 0;
			cbMonat.SelectedIndex = 0;
		}

		private void bLetztenMonat_Click(object sender, RoutedEventArgs e)
		{
			NoSetTimeVonBis = true;
			DateTime Now = DateTime.Now;
			// AddMonths crosses year boundaries: in January Von becomes 1 December of the previous
			// year and Bis 1 January.
			Von = new DateTime(Now.Year, Now.Month, 1).AddMonths(-1);
			Bis = new DateTime(Now.Year, Now.Month, 1);
			Range = Bis.Subtract(Von);
			NoSetTimeVonBis = false;
			SelectMonth(Von.Year, Von.Month);
		}

		#endregion

		private void FillCbMonat()
		{
			DateTime Now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
			// Entry 0 is a blank placeholder with month and year 0; index 1 is the current month,
			// followed by the 47 months before it.
			MonatEntry item = new MonatEntry(0, 0);
			cbMonat.Items.Add(item);
			for (int i = 0; i < 48; i++)
			{
				DateTime newDate = Now.AddMonths(-i);
				item = new MonatEntry(newDate.Month, newDate.Year);
				cbMonat.Items.Add(item);
			}
			cbMonat.SelectedIndex = 0;
		}

		private void cbMonat_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Index 0 is the placeholder, so selecting it leaves the range alone.
			if (cbMonat.SelectedIndex > 0)
			{
				MonatEntry Me = cbMonat.SelectedItem as MonatEntry;
				Von = Me.Von;
				Bis = Me.Bis;
				Range = Bis.Subtract(Von);
			}
		}

		private void SelectMonth(int Jahr, int Monat)
		{
			foreach (MonatEntry item in cbMonat.Items)
			{
				// Months older than the 48 listed entries find no match and leave the selection
				// unchanged. Selecting a different entry raises cbMonat_SelectionChanged, which
				// then sets Von and Bis from that entry.
				if ((item.Monat == Monat) && (item.Jahr == Jahr))
				{
					cbMonat.SelectedItem = item;
				}
			}
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		private void Changed(string info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		#endregion

		// if the visibility of the settings changes,
		// switch off cursor mode for the connected diagram
		private void Grid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Cursor mode is switched off whenever the settings change visibility, in either
			// direction.
			if (Diagram != null) Diagram.CursorModeActive = false;
		}

		private void udTage_GotFocus(object sender, RoutedEventArgs e)
		{
			// Focusing the days field turns off the diagram's AutoDate.
			Diagram.AutoDate = false;
		}

        private void bEinstellungenÜbernehmen_Click(object sender, RoutedEventArgs e)
        {
            // Clamps MaxCurvePoints to the up-down's limits before redrawing, e.g. a value below
            // MinValue is raised to MinValue.
            if (Diagram.MaxCurvePoints < udMaxCurvePoints.MinValue) Diagram.MaxCurvePoints = (int)udMaxCurvePoints.MinValue;
            if (Diagram.MaxCurvePoints > udMaxCurvePoints.MaxValue) Diagram.MaxCurvePoints = (int)udMaxCurvePoints.MaxValue;
            MelsaLix.WpfApplication.DoEvents();
            Diagram.Redraw();
        }
	}
}
