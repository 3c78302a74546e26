/*
 * Shows all entries of one calendar day in a list and lets the user open, create, delete, copy,
 * cut, drag and highlight them. The constructor binds WPF commands, adds key gestures to shared
 * application commands and fills the list from the day's row view model. Window_Closed takes the
 * added gestures off again and stores the window position. Each edit goes to both the CalEntryData
 * store and the CalRowVM the list is bound to; then the collection view is refreshed and
 * DataChanged is set. Most commands act on _selEntries, a mirror of the list selection, while Open
 * and New use the collection view's current item.
 */
namespace Calendar1.Windows {
	using Calendar1.Entities;
	using Calendar1.Data;
	using Calendar1.Handler;
	using Calendar1.Dialogs;
	using Calendar1.Utilities;
	using Calendar1.Constants;
	using Calendar1.Windows.ViewModel;

	using System;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Data;
	using System.Linq;

	public partial class DayViewDlg : Window, INotifyPropertyChanged {
		// Routed commands
		private static RoutedUICommand _useTextmarker;
		/// <summary>
		/// These are static so the public static properties can expose them to XAML, and each
		/// constructor run replaces them with new command objects whose texts come from TG.get.
		/// </summary>
		private static RoutedUICommand _setTextmarkerColor1;
		private static RoutedUICommand _setTextmarkerColor2;
		private static RoutedUICommand _setTextmarkerColor3;
		private static RoutedUICommand _setTextmarkerColor4;
		private static RoutedUICommand _deleteTextmarks;
		private static RoutedUICommand _newShortTermEntryReminder;

		/// <summary>
		/// Foreground of the holiday text: Salmon only when HolFreeLevel is Full, white for every
		/// other level.
		/// </summary>
		private static SolidColorBrush FreeHolidayClr = Brushes.Salmon;
		private static SolidColorBrush NotFreeHolidayClr = Brushes.White;

		// Fields
		private CalEntryData _calEntryData;
		/// <summary>
		/// Day row whose Entries collection is the list's ItemsSource, so an entry appears in the
		/// list only after it has been added here as well.
		/// </summary>
		private Calendar1.Windows.ViewModel.CalRowVM _calRowVM;
		/// <summary>
		/// Groups handed in by the caller; may be null, in which case NewCmdEH falls back to all
		/// groups of _calEntryData.
		/// </summary>
		private List<Calendar1.Entities.Group> _selGroups;
		/// <summary>
		/// Mirror of the list's SelectedItems, rebuilt on every selection change without
		/// duplicates; it includes entries of read-only groups, so each command filters by
		/// IsWritable itself.
		/// </summary>
		private List<Calendar1.Entities.Entry> _selEntries;
		/// <summary>
		/// Set when a drag starts and cleared on mouse up or leave, so holding the button while the
		/// mouse moves starts only one DoDragDrop.
		/// </summary>
		private bool _dragNDropStarted;
		/// <summary>
		/// Default view over _calRowVM.Entries; its CurrentItem picks the entry for Open and New,
		/// and Refresh redraws the list after edits.
		/// </summary>
		private CollectionView _cvw;

		// Properties
		public static RoutedUICommand UseTextmarker { get { return _useTextmarker; } }
		public static RoutedUICommand SetTextmarkerColor1 { get { return _setTextmarkerColor1; } }
		public static RoutedUICommand SetTextmarkerColor2 { get { return _setTextmarkerColor2; } }
		public static RoutedUICommand SetTextmarkerColor3 { get { return _setTextmarkerColor3; } }
		public static RoutedUICommand SetTextmarkerColor4 { get { return _setTextmarkerColor4; } }
		public static RoutedUICommand DeleteTextmarks { get { return _deleteTextmarks; } }
		public static RoutedUICommand NewShortTermEntryReminder { get { return _newShortTermEntryReminder; } }

		/// <summary>
		/// Only ever set to true by the edit handlers; the constructor resets it to false after
		/// setup.
		/// </summary>
		public bool DataChanged { get; private set; }	// Set if any changes detected

		/// <summary>
		/// Indexes Consts.TextmarkerColors by the numeric value of the global current marker index;
		/// SetTextmarkerColor raises its change notification.
		/// </summary>
		public SolidColorBrush CurTextmarkerColor {
			get { return Consts.TextmarkerColors[(int)Global.ColorSetup.CurTextmarkerColorIdx]; }
		}

		/// <summary>
		/// Each of the four Visib properties hides the menu item of the colour that is already
		/// current, so only the other three are offered; they read global state, so their
		/// notifications come from SetTextmarkerColor.
		/// </summary>
		public static Visibility TextmarkerColor1Visib {
			get {
				return Global.ColorSetup.CurTextmarkerColorIdx != Consts.TM.Yellow ? Visibility.Visible : Visibility.Collapsed;
			}
		}
		public static Visibility TextmarkerColor2Visib {
			get {
				return Global.ColorSetup.CurTextmarkerColorIdx != Consts.TM.Green ? Visibility.Visible : Visibility.Collapsed;
			}
		}
		public static Visibility TextmarkerColor3Visib {
			get {
				return Global.ColorSetup.CurTextmarkerColorIdx != Consts.TM.Orange ? Visibility.Visible : Visibility.Collapsed;
			}
		}
		public static Visibility TextmarkerColor4Visib {
			get {
				return Global.ColorSetup.CurTextmarkerColorIdx != Consts.TM.Blue ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		// Constructor
		public DayViewDlg(CalRowVM pCalRow, CalEntryData pCalEntryData, List<Calendar1.Entities.Group> pSelGroups) {
			// XAML bindings resolve against the window itself, for example CurTextmarkerColor and
			// the Visib properties.
			this.DataContext = this;

			CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, DeleteCmdEH, DeleteCmdCanExecute));
			// Gestures are added to the application-wide command objects, not to this window;
			// Window_Closed removes the last gesture of each so repeated dialogs do not pile them
			// up.
			ApplicationCommands.Delete.InputGestures.Add(new KeyGesture(Key.Delete));

			CommandBindings.Add(new CommandBinding(ApplicationCommands.Open, OpenCmdEH));

			CommandBindings.Add(new CommandBinding(ApplicationCommands.New, NewCmdEH));
			ApplicationCommands.New.InputGestures.Add(new KeyGesture(Key.N, ModifierKeys.Control));

			CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, CloseCmdEH));
			ApplicationCommands.Close.InputGestures.Add(new KeyGesture(Key.Escape));
			// Both Escape and Return close the dialog.
			ApplicationCommands.Close.InputGestures.Add(new KeyGesture(Key.Return));

			CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, CopyCmdEH, CopyCmdCanExecute));
			ApplicationCommands.Copy.InputGestures.Add(new KeyGesture(Key.C, ModifierKeys.Control));

			CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, CutCmdEH, CutCmdCanExecute));
			ApplicationCommands.Cut.InputGestures.Add(new KeyGesture(Key.X, ModifierKeys.Control));

			// Translate texts
			_useTextmarker = new RoutedUICommand(TG.get("Cmd_HighlightText"), "TextMarker", typeof(CalendarWdw));
			_setTextmarkerColor1 = new RoutedUICommand(TG.get("Gen_Yellow"), "TextMarker1", typeof(CalendarWdw));
			_setTextmarkerColor2 = new RoutedUICommand(TG.get("Gen_Green"), "TextMarker2", typeof(CalendarWdw));
			_setTextmarkerColor3 = new RoutedUICommand(TG.get("Gen_Red"), "TextMarker3", typeof(CalendarWdw));
			_setTextmarkerColor4 = new RoutedUICommand(TG.get("Gen_Blue"), "TextMarker3", typeof(CalendarWdw));
			_deleteTextmarks = new RoutedUICommand(TG.get("Cmd_UnHighlightText"), "DeleteTextMarker", typeof(CalendarWdw));
			_newShortTermEntryReminder = new RoutedUICommand("Neue Kurzzeit-Erinnerung", "NewShortTimeEntryReminder", typeof(CalendarWdw));

			// Bound right after being recreated, so the bindings use the same instances that the
			// static properties return.
			CommandBindings.Add(new CommandBinding(_useTextmarker, TextmarkerCmdH, TextmarkerCmdCan));
			CommandBindings.Add(new CommandBinding(_setTextmarkerColor1, HandleSetTextmarkerColor1Executed));
			CommandBindings.Add(new CommandBinding(_setTextmarkerColor2, HandleSetTextmarkerColor2Executed));
			CommandBindings.Add(new CommandBinding(_setTextmarkerColor3, HandleSetTextmarkerColor3Executed));
			CommandBindings.Add(new CommandBinding(_setTextmarkerColor4, HandleSetTextmarkerColor4Executed));
			CommandBindings.Add(new CommandBinding(_deleteTextmarks, HandleDeleteTextmarksExecuted, HandleDeleteTextmarksCanExecute));
			CommandBindings.Add(new CommandBinding(NewShortTermEntryReminder, HandleNewShortTermEntryReminderExecuted, HandleNewShortTermEntryReminderCanExecute));

			// Created before InitializeComponent so the CanExecute handlers, which iterate it
			// without a null check, always find a list.
			_selEntries = new List<Entry>();
			InitializeComponent();

			// Restores the size and position that Window_Closed stores under the same key.
			Global.WindowDataTable.SetWindowPosAndSize("DayViewDlg", this);

			_calEntryData = pCalEntryData;
			_calRowVM = pCalRow;
			_selGroups = pSelGroups;
			_dragNDropStarted = false;

			// Output
			string sToday = _calRowVM.Date.Date == DateTime.Now.Date ? TG.get("Gen_Today") + ", " : "";
			// Example: for the current date the header is the Gen_Today text, a comma, the full
			// day text and the short date.
			tblHeader.Text = sToday + _calRowVM.DayTxtFull + ", " + _calRowVM.Date.ToString("d");
			tblHoliday.Text = _calRowVM.HolidayText;
			if (_calRowVM.HolFreeLevel == HolidayFreeLevelEn.Full)
				tblHoliday.Foreground = FreeHolidayClr;
			else
				tblHoliday.Foreground = NotFreeHolidayClr;

			lvwEntriesOfDay.ItemsSource = _calRowVM.Entries;
			// Preselects the first entry so Open and the edit buttons have a target; an empty day
			// leaves SelectedIndex at -1.
			if (_calRowVM.Entries.Count > 0)
				lvwEntriesOfDay.SelectedIndex = 0;
			_cvw = (CollectionView)CollectionViewSource.GetDefaultView(_calRowVM.Entries);

			EnableDisableButtons();
			// Reset last, so filling the list during setup never counts as a change.
			DataChanged = false;
		}


		// Delete command
		private void DeleteCmdEH(object sender, ExecutedRoutedEventArgs evArgs) {
			// Works on the whole selection. The question names a single entry in quotes and gives
			// a count for more than one.
			int cnt = _selEntries.Count;
			if (cnt == 0) {
				ApplUtil.WarningMsgBox("Bitte Eintrag auswählen", "Hinweis...");
				return;
			}
			string sEntry;
			if (cnt == 1)
				sEntry = "\"" + _selEntries[0].Name + "\"";
			else
				sEntry = cnt + " Einträge";

			if (ApplUtil.QuestionBox(sEntry + " wirklich löschen ?", "Besser nachgefragt ...") == MessageBoxResult.No)
				return;

			foreach (Entry en in _selEntries) {
				// Entries of read-only groups stay, as RealSelectedEntryCount and cut leave them out
				if (en.Group != null && !en.Group.IsWritable)
					continue;
				// Removed from both the day's view model and the data store, so the list and the
				// stored data lose it together.
				_calRowVM.RemoveEntry(en);

				_calEntryData.RemoveEntry(en);
			}

			_cvw.Refresh();
			EnableDisableButtons();
			DataChanged = true;
		}

		/// <summary>
		/// Counts writable entries only, so a selection made up only of read-only entries disables
		/// Delete.
		/// </summary>
		private void DeleteCmdCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = RealSelectedEntryCount() > 0;
		}

		// Open command
		private void OpenCmdEH(object sender, ExecutedRoutedEventArgs e) {
			if (lvwEntriesOfDay.SelectedIndex < 0) {
				ApplUtil.WarningMsgBox("Bitte Eintrag auswählen", "Hinweis");
				return;
			}

			Entry entry = _cvw.CurrentItem as Entry;
			// The last argument opens entries of read-only groups in view-only mode.
			NewOrEditEntryDlg dlg = new NewOrEditEntryDlg(entry, _calEntryData, DaySelectionKind.Single, !entry.Group.IsWritable);
			dlg.ShowDialog();

			// Remove Lock if public filegroup
			if (entry.Group.IsDiskGroup)
				entry.Group.PublGrFiInfo.RemoveLock(false);

			// A non-null dlg.Entry means the user saved. The old object is swapped for the new one
			// in the store and in _selEntries, so later commands act on the new entry.
			Entry modified = dlg.Entry;
			if (modified != null) {
				_calEntryData.ReplaceEntry(entry, modified);

				int itm = _selEntries.IndexOf(entry);
				if (itm >= 0)
					_selEntries[itm] = modified;	//Replace old with new entry

				// For the begin or end of a period, the partner part takes over the edited name.
				if (modified.IsBeginOfPeriod || modified.IsEndOfPeriod) {
					Entry partner = entry.PartnerEntry;
					if (partner != null)
						partner.Name = modified.Name;
				}
				// Remove entry and update entry of day
				_calRowVM.RemoveEntry(entry);

				// Example: if a non-Termin entry is moved to the same day and month of an earlier
				// year, it stays in this day's list, but a Termin moved to another year drops out.
				if (modified.ToDate == DateTime.MinValue) {
					// An appointment shows only in its own year, other kinds from their year on
					if (modified.Date.Day == _calRowVM.Date.Day && modified.Date.Month == _calRowVM.Date.Month
						&& (modified.Group.Kind == Calendar1.Entities.Group.Kinds.Termin ? modified.Date.Year == _calRowVM.Date.Year : modified.Date.Year <= _calRowVM.Date.Year))
						_calRowVM.AddEntry(modified);
				}
				else {
					// A period is split into separate begin and end entries that are linked as
					// partners; each is added to the row only if its date is this day.
					Entry from = modified.FromEntry();		// Begin entry
					Entry to = modified.ToEntry();			// End entry

					// Additionally update CalRow for BeginOfPeriod and Endof period
					from.LinkToPartner(to);
					if (from.Date.Date == _calRowVM.Date)
						_calRowVM.AddEntry(from);
					if (to.Date.Date == _calRowVM.Date)
						_calRowVM.AddEntry(to);
				}
				lvwEntriesOfDay.SelectedItem = modified;

				_cvw.Refresh();
				EnableDisableButtons();
				DataChanged = true;
				return;
			}
			else if (dlg.EntryDeleted) {
				// Delete entry and partner of period, if exists
				DeleteCmdEH(null, null);
				// DeleteCmdEH acts on _selEntries and asks for confirmation again; afterwards the
				// first remaining row is selected.
				if (lvwEntriesOfDay.Items.Count > 0)
					lvwEntriesOfDay.SelectedIndex = 0;
			}
		}

		// Create new entry
		private void NewCmdEH(object sender, ExecutedRoutedEventArgs e) {
			// If the current entry is writable, the new entry goes into its group; only otherwise
			// does the preference order below apply.
			Entry curSelEntry = _cvw.CurrentItem as Entry;
			Calendar1.Entities.Group targetGroup = null;

			if (curSelEntry != null && curSelEntry.Group.IsWritable == true)
				targetGroup = curSelEntry.Group;
			else {
				// NewEntry: Preference order
				// 1. Selected groups, if writeable
				// 2. All groups, if writeable
				List<Calendar1.Entities.Group> writeableGroups = null;
				if (_selGroups != null)
					writeableGroups = _selGroups.Where(g => g.IsWritable == true).ToList();
				if ((writeableGroups == null || writeableGroups.Count == 0) && _calEntryData.Groups != null)
					writeableGroups = _calEntryData.Groups.Where(g => g.IsWritable == true).ToList();
				if (writeableGroups != null && writeableGroups.Count > 0)
					targetGroup = writeableGroups.First();
				if (targetGroup == null)
					// No writable group -> No new entry
					return;
			}

			// The new entry starts on this day with empty texts and MinValue as ToDate, which
			// marks a one-day entry.
			curSelEntry = new Entry(targetGroup, _calRowVM.Date, DateTime.MinValue, string.Empty, string.Empty);

			NewOrEditEntryDlg dlg = new NewOrEditEntryDlg(curSelEntry, _calEntryData);
			dlg.ShowDialog();

			// A null result means the dialog was cancelled, and nothing changes.
			curSelEntry = dlg.Entry;
			if (curSelEntry != null) {
				if (curSelEntry.ToDate == DateTime.MinValue) {
					// New one day entry
					_calEntryData.AddEntry(curSelEntry);
					// The dialog may move the date, so the row gets the entry only if it still
					// falls on this day.
					if (curSelEntry.Date.Date == _calRowVM.Date)
						_calRowVM.AddEntry(curSelEntry);		// New one day entry, refresh view
				}
				else {
					// New period entry
					Entry from = curSelEntry.FromEntry();		// Begin entry
					Entry to = curSelEntry.ToEntry();			// End entry

					// Both parts go into the store, so one dialog result becomes two stored,
					// linked entries.
					from.LinkToPartner(to);
					// New one period entry, add both parts
					_calEntryData.AddEntry(from);
					_calEntryData.AddEntry(to);

					// New one day entry, refresh view
					if (from.Date.Date == _calRowVM.Date)
						_calRowVM.AddEntry(from);
					if (to.Date.Date == _calRowVM.Date)
						_calRowVM.AddEntry(to);
				}
				_cvw.Refresh();
				DataChanged = true;
				EnableDisableButtons();
			}
		}

		// Copy command
		private void CopyCmdEH(object sender, ExecutedRoutedEventArgs e) {
			if (_selEntries == null || _selEntries.Count == 0)
				return;

			// The clipboard gets the whole selection, including read-only entries, together with
			// this day's date.
			K1ClipBoard.Copy(_selEntries, _calRowVM.Date);
		}

		private void CopyCmdCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = RealSelectedEntryCount() > 0;
		}

		// Cut command
		private void CutCmdEH(object sender, ExecutedRoutedEventArgs e) {
			if (_selEntries == null || _selEntries.Count == 0)
				return;

			if (_selEntries != null && _selEntries.Count > 0)
				K1ClipBoard.Copy(_selEntries, _calRowVM.Date);

			// Everything selected was copied, but only entries without a group or with a writable
			// group are removed; read-only entries stay in the list. Removal from storage goes
			// through the entry's own group.
			foreach (Entry entry in _selEntries) {

				if (entry.Group == null || entry.Group.IsWritable == true) {
					_calRowVM.RemoveEntry(entry);

					if (entry.Group != null)
						entry.Group.RemoveEntry(entry);
				}
			}
			_cvw.Refresh();
			EnableDisableButtons();
			DataChanged = true;
		}

		private void CutCmdCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = RealSelectedEntryCount() > 0;
		}

		// Texmarker command
		private void TextmarkerCmdH(object sender, ExecutedRoutedEventArgs e) {
			if (_selEntries == null || _selEntries.Count == 0)
				return;
			int nChg1 = 0;
			int nChg2 = 0;

			// A writable entry already marked in the current colour gets ExplDeleted, and any
			// other value gets the current colour. For read-only groups the mark is recorded in
			// the group's PublGrFiInfo, and the entry shows the value that PublGrFiInfo returns.
			foreach (Entry entry in _selEntries) {
				if (entry.Group.IsWritable) {
					if (entry.TextmarkerValue != Global.ColorSetup.CurTextmarkerColorIdx)
						entry.TextmarkerValue = Global.ColorSetup.CurTextmarkerColorIdx;
					else
						entry.TextmarkerValue = Consts.TM.ExplDeleted;
					nChg1++;
				}
				else {
					// Last marker value for PG user written to entry only !!!
					entry.Group.PublGrFiInfo.AddMarkedEntry(entry, Global.ColorSetup.CurTextmarkerColorIdx);

					entry.TextmarkerValue = entry.Group.PublGrFiInfo.GetTextmarkerValue(entry);
					nChg2++;
				}
			}
			// Sets both this dialog's flag and the global CalEntryData flag; the public group file
			// infos are saved only when a read-only entry was marked.
			if (nChg1 + nChg2 > 0) {
				DataChanged = true;
				CalendarStarter.CalEntryData.DataChanged = true;
			}
			if (nChg2 > 0)
				Global.PublicGroupFileInfos.SaveToXMLFile();
		}

		private void TextmarkerCmdCan(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = _selEntries.Count > 0;
		}

		// DeleteTextmark command
		private void HandleDeleteTextmarksExecuted(object sender, ExecutedRoutedEventArgs e) {
			int nChgedDays = 0;
			int nChgedPGs = 0;
			// Note: Can be combination of private and pg entries
			Consts.TM newValue;
			foreach (Entry entry in _selEntries) {
				if (entry.Group.IsWritable) {
					// A writable entry gets ExplDeleted when its group has no marker of its own
					// and NotSet otherwise. The partner of a period entry gets the same value, and
					// disk groups are written out once per entry.
					newValue = (entry.Group.TextmarkerValue == Consts.TM.NotSet) ? Consts.TM.ExplDeleted : Consts.TM.NotSet;
					entry.TextmarkerValue = newValue;
					if (entry.PartnerEntry != null)
						entry.PartnerEntry.TextmarkerValue = newValue;
					nChgedDays++;
					if (entry.Group.IsDiskGroup)
						entry.Group.WriteToFile();
				}
				else {
					// Last marker value for PG user written to entry only !!!
					entry.Group.PublGrFiInfo.AddMarkedEntry(entry, Consts.TM.ExplDeleted);

					entry.TextmarkerValue = Consts.TM.ExplDeleted; // New value explicitly deleted ! (NotSet: No info like this entry)
					if (entry.PartnerEntry != null) {
						// For period entries: Mark partner also
						entry.Group.PublGrFiInfo.AddMarkedEntry(entry.PartnerEntry, Consts.TM.ExplDeleted);
						entry.PartnerEntry.TextmarkerValue = Consts.TM.ExplDeleted;
					}
					nChgedPGs++;
				}
			}
			if ((nChgedDays + nChgedPGs) > 0)
				DataChanged = true;
			if (nChgedPGs > 0)
				Global.PublicGroupFileInfos.SaveToXMLFile();
		}

		/// <summary>
		/// Enabled when at least one selected entry carries a mark: its TextmarkerResult for
		/// writable groups, or for other groups either the group's PublGrFiInfo marker or the
		/// entry's recorded value. Entries without a group are skipped.
		/// </summary>
		private void HandleDeleteTextmarksCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			int markedDays = 0;
			int markedPGs = 0;
			foreach (Entry entry in _selEntries) {
				if (entry.Group != null)
					if (entry.Group.IsWritable) {
						if (entry.TextmarkerResult != Consts.TM.NotSet)
							markedDays++;
					}
					else {
						if (entry.Group.PublGrFiInfo.TextmarkerValue != Consts.TM.NotSet ||
									entry.Group.PublGrFiInfo.GetTextmarkerValue(entry) != Consts.TM.NotSet)
							markedPGs++;
					}
			}
			e.CanExecute = (markedDays + markedPGs) > 0;
		}

		private void HandleSetTextmarkerColor1Executed(object sender, ExecutedRoutedEventArgs e) {
			SetTextmarkerColor(Consts.TM.Yellow);
		}

		private void HandleSetTextmarkerColor2Executed(object sender, ExecutedRoutedEventArgs e) {
			SetTextmarkerColor(Consts.TM.Green);
		}

		private void HandleSetTextmarkerColor3Executed(object sender, ExecutedRoutedEventArgs e) {
			SetTextmarkerColor(Consts.TM.Orange);
		}

		private void HandleSetTextmarkerColor4Executed(object sender, ExecutedRoutedEventArgs e) {
			SetTextmarkerColor(Consts.TM.Blue);
		}

		/// <summary>
		/// Stores the new colour globally and to XML and raises notifications so menu icons and
		/// item visibility update. It then applies the colour to the selection through
		/// TextmarkerCmdH, which toggles: choosing Green for a writable entry that is already Green
		/// sets it to ExplDeleted.
		/// </summary>
		private void SetTextmarkerColor(Consts.TM pColorIdx) {
			Global.ColorSetup.CurTextmarkerColorIdx = pColorIdx;
			Global.ColorSetup.SaveToXML();

			PropChanged("CurTextmarkerColor");
			PropChanged("TextmarkerColor1Visib");
			PropChanged("TextmarkerColor2Visib");
			PropChanged("TextmarkerColor3Visib");
			PropChanged("TextmarkerColor4Visib");

			TextmarkerCmdH(null, null);
		}

		private void HandleNewShortTermEntryReminderExecuted(object sender, ExecutedRoutedEventArgs e) {
			// Only the first selected entry is used; CanExecute already demands exactly one.
			Entry currSelEntry = _selEntries != null && _selEntries.Count > 0 ? _selEntries.First() : null;
			if (currSelEntry == null)
				return;

			NewAlarmJobDlg dlg = new NewAlarmJobDlg(currSelEntry);
			dlg.ShowDialog();
		}

		private void HandleNewShortTermEntryReminderCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			// The command can be queried before InitializeComponent has created the list;
			// CanExecute then keeps its default of false.
			if (lvwEntriesOfDay == null)
				return;

			// Allowed only for one entry that is not in the past: with a time, the full date and
			// time must be now or later; without one, the date must be today or later. Example: an
			// untimed entry for today qualifies at any hour, but one timed at 09:00 no longer does
			// at 10:00.
			DateTime now = DateTime.Now;
			Entry currSelEntry = _selEntries != null && _selEntries.Count == 1 ? _selEntries[0] : null;
			e.CanExecute = currSelEntry != null && ((currSelEntry.HasTime && currSelEntry.Date >= now) || (!currSelEntry.HasTime && currSelEntry.Date >= now.Date));
		}

		// Close
		private void CloseCmdEH(object sender, ExecutedRoutedEventArgs e) {
			this.Close();
		}


		// Handle doulbe-click as open command
		private void lvwEntriesOfDay_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
			// Takes the same path as the Open command, including the warning when nothing is
			// selected.
			OpenCmdEH(null, null);
		}

		private void lvwEntriesOfDay_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			// Rebuilt from SelectedItems on every change, and the Contains check keeps each entry
			// once.
			_selEntries.Clear();
			foreach (Entry selentry in lvwEntriesOfDay.SelectedItems) {
				if (_selEntries.Contains(selentry) == false)
					_selEntries.Add(selentry);
			}
			EnableDisableButtons();
		}

		// Hide overflow indicator of toolbar
		private void ToolBar_Loaded(object sender, RoutedEventArgs e) {
			ToolBar tb = sender as ToolBar;
			// OverflowGrid is a named part of the standard ToolBar template; if the template lacks
			// it, nothing happens.
			var overflowGrid = tb.Template.FindName("OverflowGrid", tb) as FrameworkElement;
			if (overflowGrid != null) {
				overflowGrid.Visibility = Visibility.Collapsed;
			}
		}

		private void Window_Closed(object sender, EventArgs e) {
			int n;
			if ((n = ApplicationCommands.Close.InputGestures.Count) > 0)
				ApplicationCommands.Close.InputGestures.RemoveAt(n - 1);
			// The other gestures the constructor added to the shared commands go as well
			foreach (RoutedUICommand cmd in new RoutedUICommand[] { ApplicationCommands.Delete, ApplicationCommands.New, ApplicationCommands.Close, ApplicationCommands.Copy, ApplicationCommands.Cut })
				if ((n = cmd.InputGestures.Count) > 0)
					cmd.InputGestures.RemoveAt(n - 1);

			// Stored under the same key the constructor reads.
			Global.WindowDataTable.StoreWindowData("DayViewDlg", this);
		}

		// Drag & drop
		private void lvwEntriesOfDay_MouseMove(object sender, MouseEventArgs evMMove) {
			// One drag per press, and only when exactly one entry is selected; the DataObject is
			// keyed by the Entry type.
			if (!_dragNDropStarted && evMMove.LeftButton == MouseButtonState.Pressed) {   // Not yet started ?
				if (_selEntries != null && _selEntries.Count == 1) {
					_dragNDropStarted = true;
					Entry entry = _selEntries[0];
					DataObject dataObj = new DataObject(typeof(Entry), entry);	// Prepare dropped data

					// Ctrl offers a copy and otherwise a move is offered; entries of read-only
					// groups are dragged with effect None.
					bool IsCtrlPressed = (Keyboard.Modifiers & ModifierKeys.Control) > 0;

					if (entry != null && entry.Group.IsWritable == true) {
						if (IsCtrlPressed)
							DragDrop.DoDragDrop((ListView)sender, dataObj, DragDropEffects.Copy);
						else {
							DragDropEffects dddeffect = DragDrop.DoDragDrop((ListView)sender, dataObj, DragDropEffects.Move);
							// After a move, the list is rebound to the row's entries, the first
							// row is selected and _cvw is fetched again.
							if (dddeffect == DragDropEffects.Move) {	// Item moved ?
								lvwEntriesOfDay.ItemsSource = _calRowVM.Entries;
								if (_calRowVM.Entries.Count > 0)
									lvwEntriesOfDay.SelectedIndex = 0;
								_cvw = (CollectionView)CollectionViewSource.GetDefaultView(_calRowVM.Entries);
							}
						}
					}
					else
						DragDrop.DoDragDrop((ListView)sender, dataObj, DragDropEffects.None);
				}
			}
		}

		/// <summary>
		/// Ending the press lets the next drag start.
		/// </summary>
		private void lvwEntriesOfDay_MouseUp(object sender, MouseButtonEventArgs e) {
			_dragNDropStarted = false;
		}

		/// <summary>
		/// Leaving the list also lets the next drag start.
		/// </summary>
		private void lvwEntriesOfDay_MouseLeave(object sender, MouseEventArgs e) {
			_dragNDropStarted = false;
		}


		// Enable / disable buttons for editable groups only
		private void EnableDisableButtons() {
			// The Edit and Delete buttons follow the single SelectedItem, while the commands
			// follow CanExecute over the whole selection.
			Entry entry = lvwEntriesOfDay.SelectedItem as Entry;

			if (entry != null && entry.Group.IsWritable == true) {
				btnEdit.IsEnabled = true;
				btnDelete.IsEnabled = true;
			}

			else {
				btnEdit.IsEnabled = false;
				btnDelete.IsEnabled = false;
			}

			// An empty selection keeps whatever context menu is already set.
			if (_selEntries != null) {
				if (_selEntries.Count == 1)
					lvwEntriesOfDay.ContextMenu = (ContextMenu)FindResource("ctmDayViewMultiSelection");
				else if (_selEntries.Count > 1)     // Show delete TM commands only
					lvwEntriesOfDay.ContextMenu = (ContextMenu)FindResource("ctmDayViewMultiSelection");
			}
		}

		// Count editable entries only
		private int RealSelectedEntryCount() {
			// Counts writable entries, and an end-of-period entry whose partner is also selected
			// counts once for the pair. Example: the begin and end of one period plus one
			// read-only entry give 1.
			int cnt = 0;
			foreach (Entry selEntry in _selEntries) {
				if (selEntry.Group != null && selEntry.Group.IsWritable == true) {
					if (!(selEntry.IsEndOfPeriod && _selEntries.Contains(selEntry.PartnerEntry)))
						cnt++;
				}
			}
			return cnt;
		}

		private void PropChanged(string propertyName) {
			// Does nothing when no handler is subscribed.
			if (this.PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		public event PropertyChangedEventHandler PropertyChanged;
	}
}
