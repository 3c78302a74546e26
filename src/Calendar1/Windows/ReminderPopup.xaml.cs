/*
 * Shows the due reminders from Reminding.CheckAlarms as a list grouped under day headings, where
 * the user can tick entries that should never remind again. It also offers a short-term reminder
 * for a selected entry. Each AlarmEntry gets an EntryView row, and a TimeView heading goes before
 * the first row of each new date, which relies on the list arriving sorted. Ticks write straight
 * into AlarmEntry.DontAlarmAnymore, which the caller reads after ShowDialog returns, together with
 * DoOpenCalendar. A null or empty list shows only a no-entries message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Globalization;
using PrivoVan;
using Calendar1.Constants;
using Calendar1.Dialogs;
using Calendar1.Entities;
using Calendar1.Data;
using Calendar1.Utilities;
using AlarmEntry = Calendar1.Handler.Reminding.AlarmEntry;
using Calendar1.Handler;
using Microsoft.Win32;

namespace Calendar1.Windows
{
	public partial class ReminderPopup : Window
	{
		private const double			WidthText1Default = 350.0;

		private DateTime						_today;
		private List<AlarmEntry>		_alarmEntries;
		private List<EntryView>			_evList;
		private static RoutedUICommand	_newShortTermEntryReminder;
		public static RoutedUICommand	NewShortTermEntryReminder { get { return _newShortTermEntryReminder; } }
		public bool										DoOpenCalendar {get; private set;}

		public ReminderPopup(List<AlarmEntry> pAlarmEntries, bool pShowBtnOpenCal)
		{
			// Each window creates a fresh command and overwrites the static field, so
			// NewShortTermEntryReminder refers to the most recently constructed popup.
			_newShortTermEntryReminder = new RoutedUICommand(TG.get("Cmd_NewShortTermEntryReminder"), 
														                   "NewShortTimeEntryReminder", typeof(CalendarWdw));
			CommandBinding cbNewShortTermEntryReminder = 
			  new CommandBinding(_newShortTermEntryReminder, 
						       						 HandleNewShortTermEntryReminderExecuted,
													     HandleNewShortTermEntryReminderCanExecute);
			this.CommandBindings.Add(cbNewShortTermEntryReminder);

			InitializeComponent();

			// Caps the window at three quarters of the primary screen height.
			this.MaxHeight = SystemParameters.PrimaryScreenHeight*0.75;
			if (pAlarmEntries != null && pAlarmEntries.Count > 0)
			{
				tblDontForget.Text = CountryFileData.LangDontForget;

				_alarmEntries = pAlarmEntries;
				_today = DateTime.Now.Date;
				_evList = new List<EntryView>();
				foreach (AlarmEntry ae in _alarmEntries)
				{ _evList.Add(new EntryView(ae, _today)); }
				// Texte 1 gleich breit machen.
				double maxText1Width = _evList.Max(r => r.Text1Width); 
				// Starting from MinValue makes the first row always get a heading.
				DateTime prevDt = DateTime.MinValue;
				foreach (EntryView ev in _evList)
				{
					if (ev.Date.Date != prevDt)
					{
						prevDt = ev.Date.Date;
						TimeView tv = new TimeView(ev.Date.Date, _today);
						lbxMain.Items.Add(tv.ToListBoxItem());
					}
					lbxMain.Items.Add(ev.ToListBoxItem(maxText1Width));
				}
			}
			else
			{
				tblDontForget.Text = TG.get("Reminding_NoEntriesToRemind");
			}

			if (pShowBtnOpenCal)
			{ btnOpenCalendar.Visibility = Visibility.Visible; }
			else
			{ btnOpenCalendar.Visibility = Visibility.Collapsed; }

			DoOpenCalendar = false;
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			// With no rows there is nothing to confirm, so the window closes at once.
			if (_evList == null || _evList.Count == 0)
			{ Close(); return; }

			int cnt = 0;
			string n1 = string.Empty;
			foreach (EntryView ev in _evList)
			{
				// Re-reads every checkbox, so the flags match the visible ticks even if the
				// Checked events were missed.
				ev.AlarmEntry.DontAlarmAnymore = ev.IsSelected;
				if (ev.AlarmEntry.DontAlarmAnymore) 
				{ cnt++; if (cnt == 1) { n1 = ev.AlarmEntry.Text1; }}
			}

			MessageBoxResult res = MessageBoxResult.None;
			string headTxt;
			if (cnt > 0)
			{
				if (cnt == 1)
				{ headTxt = TG.get("Reminding_Qst_NoRemindAnyMore1", n1); }
				else
				{ headTxt = TG.get("Reminding_Qst_NoRemindAnyMoreX", cnt.ToString()); }
				res = MsgBoxes.Question(headTxt);
			}

			// None means nothing was ticked, so the window closes without asking. Any other answer
			// except Yes keeps the window open so the user can change the ticks, and drops a request
			// to open the calendar.
			if (res == MessageBoxResult.None || res == MessageBoxResult.Yes)
			{ Close(); }
			else
			{ DoOpenCalendar = false; }
		}

		private void btnOpenCalendar_Click(object sender, RoutedEventArgs e)
		{
			DoOpenCalendar = true;
			// Goes through the close path so the confirmation question still applies. If the user
			// declines, the window remains open and DoOpenCalendar is reset, so a later plain close
			// does not open the calendar.
			btnClose_Click(null, null);

		}

		private void lbxMain_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{ HandleNewShortTermEntryReminderExecuted(null, null); }

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{ System.Media.SystemSounds.Asterisk.Play(); }

		private void HandleNewShortTermEntryReminderExecuted(object sender, ExecutedRoutedEventArgs e)
		{ 
			if (lbxMain.SelectedItem == null) { return; }
			EntryView ev = ((ListBoxItem)lbxMain.SelectedItem).Content as EntryView;
			if (ev == null) { return; }

			AlarmEntry ae = ev.AlarmEntry;
			if (ae == null) { return; }

			Entry entry = ae.Entry;
			if (entry == null) { return; }

			NewAlarmJobDlg dlg = new NewAlarmJobDlg(entry);
			dlg.ShowDialog();
			// A returned job is registered; without one, the dialog may instead ask for the
			// entry's existing reminders to be deleted by ID.
			if (dlg.AlarmJob != null)
			{ 
				bool success = AlarmJobHandling.CheckInReminder(dlg.AlarmJob);
				if (!success)
				{ MsgBoxes.Error(AlarmJobHandling.ErrorText); }
			}
			else
			{
				if (dlg.DoDeleteReminder) { Global.AlarmJobs.DeleteEntryReminders(entry.ID); }
			}
		}

		private void HandleNewShortTermEntryReminderCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{ 
			e.CanExecute = false;

			if (lbxMain.SelectedItem == null) { return; }
			EntryView ev = ((ListBoxItem)lbxMain.SelectedItem).Content as EntryView;
			if (ev == null) { return; }

			AlarmEntry ae = ev.AlarmEntry;
			if (ae == null) { return; }

			Entry entry = ae.Entry;
			if (entry == null) { return; }

			DateTime dtNow = DateTime.Now;
			// Enabled for timed entries not yet past, untimed entries dated today or later, and
			// birthdays whose near-today date is not past.
			e.CanExecute = (entry.HasTime && entry.Date >= dtNow) ||
										 (!entry.HasTime && entry.Date >=dtNow.Date) ||
										 (entry.IsBirthday && ae.Date.Date >= _today);
		  // Den Menükopf mit der Erinnerungszeit aktualisieren
			string parStr = string.Empty;
			// Runs only after all checks pass, so the first context-menu item shows the existing
			// reminder time, for example " (14:30)", or just the base text.
			AlarmJob aj	= null;;
			if (entry != null)
			{ aj = Global.AlarmJobs.Get(entry.ID); }
			if (aj != null)
			{ parStr = " (" + aj.RemindDT.ToShortTimeString() + ")"; }
			((MenuItem)lbxMain.ContextMenu.Items[0]).Header = TG.get("AlarmClock_Item") + parStr;
		}

		private class TimeView : TextBlock
		{
			public TimeView(DateTime pDt, DateTime pToday)
					: base()
			{
				base.FontSize = 20.0;
				base.FontStyle = System.Windows.FontStyles.Italic;
				base.FontWeight = FontWeights.Bold;
				base.Foreground = Brushes.Maroon;
				// Swallowing preview mouse events keeps the heading row from being selected or
				// clicked.
				this.PreviewMouseDown += TimeView_PreviewMouseDown;
				this.PreviewMouseUp += TimeView_PreviewMouseDown;

				// Both values are midnight dates, so TotalDays is whole. Example: two days before
				// today gives -2 and the "#1" placeholder becomes "2".
				int dayDiff = (int)(pDt - pToday).TotalDays;
				string dow = " (" + Consts.DayShortNames[(int)pDt.DayOfWeek] + ")";
				if (dayDiff < -1)
				{ Text = CountryFileData.LangBeforeXDays.Replace("#1", (dayDiff*-1).ToString()) + dow; }
				else if (dayDiff == -1)
				{ Text = CountryFileData.LangYesterday + dow; }
				else if (dayDiff == 0)
				{ 
					Text = CountryFileData.LangToday + dow;
					Foreground = Brushes.Red;
				}
				else if (dayDiff == 1)
				{ Text = CountryFileData.LangTomorrow + dow; }
				else
				{ Text = CountryFileData.LangInXDays.Replace("#1", dayDiff.ToString()) + dow; }
			}

			private void TimeView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
			{ e.Handled = true; }

			public ListBoxItem ToListBoxItem()
			{ return new ListBoxItem {Content = this}; }
		}

		private class EntryView : StackPanel
		{
			private CheckBox			_cbxDelete;
			private TextBlock			_tbl1, _tbl2;
			private AlarmEntry	_alarmEntry;

			public DateTime		Date {get {return _alarmEntry.Date;}}
			public bool				IsSelected { get { return _cbxDelete.IsChecked.Value; } }
			public AlarmEntry AlarmEntry {get {return _alarmEntry;}}
			public double			Text1Width {get {return MeasureText1Width();}}

			public EntryView(AlarmEntry pAlarmEntry, DateTime pToday)
			{
				_alarmEntry = pAlarmEntry;

				Orientation = Orientation.Horizontal;
				Margin = new Thickness(10, 5, 5, 5);
				SolidColorBrush fgBrush = pAlarmEntry.IsBirthday ? Brushes.Green : Brushes.Navy;

				_tbl1 = new TextBlock0();
				_tbl1.Text = pAlarmEntry.Text1;
				_tbl1.Foreground = fgBrush;

				_tbl2 = new TextBlock0();
				_tbl2.Foreground = fgBrush;
				_tbl2.Text = pAlarmEntry.Text2;

				_cbxDelete = new CheckBox
				{
					IsChecked = false,
					Margin = new Thickness(0, 0, 20, 0),
					VerticalAlignment = System.Windows.VerticalAlignment.Center
				};
				_cbxDelete.ToolTip = TG.get("Reminding_ttt_DontRemAnyLonger");
				// Checking and unchecking update DontAlarmAnymore immediately, before the close
				// button reads the boxes again.
				_cbxDelete.Checked += _cbxDelete_Checked;
				_cbxDelete.Unchecked += _cbxDelete_Unchecked;
				// The cast truncates, so an entry later today gives 0 and hides its checkbox.
				// Hidden rather than Collapsed keeps its space, so the texts stay aligned with the
				// other rows.
				if ((int)(pAlarmEntry.Date - pToday).TotalDays <= 0)
				{ _cbxDelete.Visibility = System.Windows.Visibility.Hidden; }

				Children.Add(_cbxDelete);
				Children.Add(_tbl1);
				Children.Add(_tbl2);

				this.MouseLeftButtonDown += EntryView_MouseLeftButtonDown;
			}

			private void _cbxDelete_Unchecked(object sender, RoutedEventArgs e)
			{ _alarmEntry.DontAlarmAnymore = false; }

			private void _cbxDelete_Checked(object sender, RoutedEventArgs e)
			{ _alarmEntry.DontAlarmAnymore = true; }

			private void EntryView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
			{
			}

			public ListBoxItem ToListBoxItem(double pTextWidth)
			{
				// Applies the common width from the constructor so every row's first text has the
				// same width.
				_tbl1.Width = pTextWidth;
				string tt = "Doppelklick oder rechte Maustaste für Kurzzeit-Erinnerung.";
				return new ListBoxItem {Content = this, ToolTip = tt};
			}

			public double MeasureText1Width()
			{
				// One extra "X" adds roughly a character of padding; the text block's own font
				// settings (20 pt italic from TextBlock0) keep the measurement in line with how it
				// is drawn.
				FormattedText fText = new FormattedText(_tbl1.Text + "X",
										System.Globalization.CultureInfo.CurrentCulture,
										System.Windows.FlowDirection.LeftToRight,
										new Typeface(_tbl1.FontFamily, _tbl1.FontStyle, 
																 _tbl1.FontWeight, _tbl1.FontStretch),
										_tbl1.FontSize, _tbl1.Foreground);
				return fText.Width;
			}
		}

		private class TextBlock0 : TextBlock
		{
			/// <summary>
			/// Shared look for both row texts; MeasureText1Width depends on these font settings.
			/// </summary>
			public TextBlock0()
					: base()
			{
				base.FontSize = 20.0;
				base.FontStyle = System.Windows.FontStyles.Italic;
			}
		}
	}
}
