/*
 * Reacts to the calendar window's user events and keeps its selection state. Day rows picked in
 * the month columns are gathered into _selectedCalRows, turned into shift ranges across columns,
 * and flattened into _selEntries, which the entry commands such as new, delete and day view work
 * on. Keys, mouse wheel, drag and drop, the month-count box, group filters and the country,
 * holiday and language menus change the setup or the data and then redraw through
 * DoUpdateCalendar, DoRefreshCalendarLight or CreateCalendarWdw. _monthCalUCs and _monthCalDats
 * are read at the same index for the same month. Window_Activated does the start work once, and
 * closing saves changed setups and entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calendar1.Entities;
using PrivoVan;
using System.ComponentModel;
using Calendar1.Utilities;
using Calendar1.Handler;
using Calendar1.Dialogs;
using Calendar1.Data;
using Calendar1.UserControls;
using System.Linq.Expressions;

namespace Calendar1.Windows
{
    public partial class CalendarWdw : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Called when rows change selection in month column pMonthColIdx. Added rows are merged
        /// into _selectedCalRows without duplicates. Removed rows are dropped only without Shift,
        /// because a shift range is rebuilt below from its start and end. pDoneByUser separates
        /// user actions from selections this code makes itself, and only user actions move the
        /// range anchors or clear other columns. The result is the sorted selection, its entries in
        /// _selEntries and the context menu that matches their count.
        /// </summary>
        public void CalRowsSelectedEH(int pMonthColIdx, List<Windows.ViewModel.CalRowVM> pAddedRows, List<Windows.ViewModel.CalRowVM> pRemovedRows, bool pArrowKeyPressed, bool pCtrlPressed, bool pShiftPressed, bool pDoneByUser)
        {
            // The Contains check keeps each row at most once, so the single Remove calls below
            // take a row out completely.
            foreach (Windows.ViewModel.CalRowVM r in pAddedRows)
            {
                if (!_selectedCalRows.Contains(r)) _selectedCalRows.Add(r);
            }

            if (!pShiftPressed)
            {
                foreach (Windows.ViewModel.CalRowVM r in pRemovedRows)
                {
                    _selectedCalRows.Remove(r);
                }
            }

            if (pDoneByUser)
            {
                // Without Shift, a single newly picked row becomes the anchor of any later shift
                // range. With Shift, it becomes the range end.
                if (!pShiftPressed)
                {
                    if (pAddedRows != null && pAddedRows.Count == 1) _selectionStartCalRow = pAddedRows[0];
                }
                else
                {
                    if (pAddedRows != null && pAddedRows.Count == 1) _selectionEndCalRow = pAddedRows[0];
                    // After the months were rebuilt (paging), the range starts at the first row
                    // reached with shift.
                    if (_selectionStartCalRow == null) _selectionStartCalRow = _selectionEndCalRow;
                }
            }

            // A plain click or arrow move, without Ctrl or Shift, clears the selection in every
            // other month column, so only the acting column keeps rows.
            if (!pCtrlPressed)
            {
                if (!pShiftPressed)
                {
                    if (pDoneByUser)
                    {
                        int i = 0;
                        foreach (MonthCalendarUC mcUC in _monthCalUCs)
                        {
                            if (i != pMonthColIdx) mcUC.DeSelectRows();
                            i++;
                        }
                    }
                }
            }

            // Without a user shift range these stay at MinValue and MaxValue, so the trimming step
            // below keeps every row.
            DateTime minSelDT = DateTime.MinValue;
            DateTime maxSelDT = DateTime.MaxValue;
            if (pShiftPressed)
            {
                if (pDoneByUser)
                {
                    if (_selectedCalRows.Count >= 2)
                    {
                        // With the mouse, the range spans the earliest and latest selected dates.
                        // With arrow keys, it runs from the anchor to the end row and is swapped
                        // when the user moved backwards; for example, anchor 12 Mar and end 8 Mar
                        // give 8 to 12 Mar.
                        if (!pArrowKeyPressed)  //selection by mouse
                        {
                            minSelDT = _selectedCalRows.Min(r => r.Date);
                            maxSelDT = _selectedCalRows.Max(r => r.Date);
                        }
                        else    //selection by arrowkey
                        {
                            minSelDT = _selectionStartCalRow.Date;
                            maxSelDT = _selectionEndCalRow.Date;
                            if (minSelDT > maxSelDT)
                            {
                                DateTime h;
                                h = maxSelDT;
                                maxSelDT = minSelDT;
                                minSelDT = h;
                            }
                        }
                        // This takes the column of the range start's month and year, so with 13 or
                        // more months shown the later column of a month number is found too. A range
                        // whose month is not shown throws.
                        int i = _monthCalUCs.Where(r => r.Month == minSelDT.Month && _monthCalDats[r.Index].Year == minSelDT.Year).First().Index;

                        // For a range over several months, the first column is selected from the
                        // start day to its end, each following column whole until the end month,
                        // and the end column up to the end day. For example, 28 Jan to 3 Mar gives
                        // Jan SelectFrom(27), Feb SelectAll and Mar SelectTo(2). A range inside
                        // one month uses SelectFromTo.
                        if ((minSelDT.Month != maxSelDT.Month || minSelDT.Year != maxSelDT.Year))
                        {
                            _monthCalUCs[i].SelectFrom(minSelDT.Day - 1);  //-1: originally day = 1 is index = 0
                            i++;
                            while (i < _monthCalUCs.Length && (_monthCalUCs[i].Month != maxSelDT.Month || _monthCalDats[i].Year != maxSelDT.Year))
                            {
                                _monthCalUCs[i].SelectAll();
                                i++;
                            }
                            _monthCalUCs[i].SelectTo(maxSelDT.Day - 1);
                        }
                        else
                        {
                            _monthCalUCs[i].SelectFromTo(minSelDT.Day - 1, maxSelDT.Day - 1);
                        }
                    }
                }
            }

            // An arrow-key shift range can shrink when the user turns back, so rows outside the
            // new range are removed. i only advances when a row stays, because Remove shifts the
            // following rows down onto the current index.
            if (pShiftPressed)
            {
                if (pArrowKeyPressed)
                {
                    int i = 0;
                    while (i < _selectedCalRows.Count)
                    {
                        Windows.ViewModel.CalRowVM r = _selectedCalRows[i];
                        if (r.Date < minSelDT) _selectedCalRows.Remove(r);
                        else if (r.Date > maxSelDT) _selectedCalRows.Remove(r);
                        else i++;
                    }
                }
            }

            // The last added row is the one the single-day commands work on next.
            if (pAddedRows.Count > 0)
            {
                _lastSelectedCalRow = pAddedRows.Last();
            }

            // _selEntries is rebuilt from the sorted rows, so the entries follow the order that
            // CalRowVM's own comparison gives the rows.
            _selEntries.Clear();

            _selectedCalRows.Sort(); 		// revolving; is relevant for sequential pasting
            foreach (Windows.ViewModel.CalRowVM r in _selectedCalRows)
            {
                foreach (Entry e in r.Entries) _selEntries.Add(e);
            }

            // More than one selected entry gets the multi-selection menu. One entry or none gets
            // the ordinary calendar menu.
            if ((_selEntries.Count > 1))
            {
                this.grdMonthCals.ContextMenu = (ContextMenu)FindResource("ctmMultiSelection");
            }
            else if ((_selEntries.Count == 1))
            {
                this.grdMonthCals.ContextMenu = (ContextMenu)FindResource("ctmCalendar");
            }
            else
            {
                this.grdMonthCals.ContextMenu = (ContextMenu)FindResource("ctmCalendar");
            }
        }

        /// <summary>
        /// Returns the first column whose month number equals the date's month. The year is not
        /// compared, and a month that is not shown throws from First.
        /// </summary>
        private MonthCalendarUC GetMonthUC(DateTime pDate)
        {
            return _monthCalUCs.Where(r => r.Month == pDate.Month).First();
        }

        //From MonthCalendarUC (wrapper-class VM) when a date-cell is double-clicked
        public void CalRowDoubleClickEH(Windows.ViewModel.CalRowVM pSelCalRow)
        {
            // A row with no entries opens a new entry and a row with entries opens the day view.
            // _lastSelectedCalRow is set before either handler is called with null sender and
            // arguments.
            if (pSelCalRow == null) { return; }
            _lastSelectedCalRow = pSelCalRow;
            if (_lastSelectedCalRow.Entries.Count <= 0)
            {
                HandleNewEntryExecuted(null, null);
            }
            else
            {
                HandleDayViewExecuted(null, null);
            }
        }

        /// <summary>
        /// Moves the single-day cursor from pSelCalRow in column pMonthIdx. SelectSingleDay is
        /// given day numbers counted from 1, so a month's last day is its Days.Count.
        /// </summary>
        private void CursorHorVertMoveEH(int pMonthIdx, Windows.ViewModel.CalRowVM pSelCalRow, Constants.Direction pDirection)
        {

            // Right keeps the day number in the next column. From the last column it beeps, pages
            // one month forward and selects in the same column index, which then shows the next
            // month. For example, with Jan–Mar shown, 15 Mar goes to 15 Apr in the third column.
            if (pDirection == Constants.Direction.Right)
            {
                int i = pMonthIdx + 1;
                if (i < _monthCalUCs.Length)
                {
                    _monthCalUCs[i].SelectSingleDay(pSelCalRow.Date.Day);
                }
                else
                {
                    System.Media.SystemSounds.Asterisk.Play();
                    HandleGoFwd1CmdExecuted(null, null);
                    this.scvMonths.Focus();
                    _monthCalUCs[pMonthIdx].SelectSingleDay(pSelCalRow.Date.Day);
                }

            }
            else if (pDirection == Constants.Direction.Left)
            {
                // Left mirrors Right. When i < 0, pMonthIdx is 0, so after paging back the first
                // column is focused and now shows the previous month with the same day.
                int i = pMonthIdx - 1;
                if (i >= 0)
                {
                    _monthCalUCs[i].SelectSingleDay(pSelCalRow.Date.Day);
                }
                else
                {
                    System.Media.SystemSounds.Asterisk.Play();
                    HandleGoBwd1CmdExecuted(null, null);
                    _monthCalUCs[pMonthIdx].Focus();
                    _monthCalUCs[0].SelectSingleDay(pSelCalRow.Date.Day);

                }
            }
            else if (pDirection == Constants.Direction.Down)
            {
                // With Ctrl held, the column's selection is cleared before the next day is
                // selected.
                bool ctrlPressed = (Keyboard.Modifiers & ModifierKeys.Control) > 0;

                DateTime d = pSelCalRow.Date;
                // Down goes to the next day until the month's last day. From there it goes to day
                // 1 of the next column, and from the last column it only beeps, without paging.
                if (d.Day < _monthCalDats[pMonthIdx].Days.Count)
                {
                    if (ctrlPressed) _monthCalUCs[pMonthIdx].DeSelectRows();
                    _monthCalUCs[pMonthIdx].SelectSingleDay(pSelCalRow.Date.Day + 1);
                }
                else
                {
                    if (pMonthIdx < (_monthCalUCs.Length - 1))
                    {
                        if (ctrlPressed)
                        {
                            _monthCalUCs[pMonthIdx].DeSelectRows();
                            _monthCalUCs[pMonthIdx + 1].DeSelectRows();
                        }
                        _monthCalUCs[pMonthIdx + 1].SelectSingleDay(1);
                    }
                    else
                    {
                        System.Media.SystemSounds.Asterisk.Play();
                    }
                }
            }
            else if (pDirection == Constants.Direction.Up)
            {
                bool ctrlPressed = (Keyboard.Modifiers & ModifierKeys.Control) > 0;

                DateTime d = pSelCalRow.Date;
                // Up goes to the previous day. From day 1 it goes to the last day of the previous
                // column, for example 1 Mar to 28 or 29 Feb, and from the first column it only
                // beeps.
                if (d.Day > 1)
                {
                    if (ctrlPressed) _monthCalUCs[pMonthIdx].DeSelectRows();
                    _monthCalUCs[pMonthIdx].SelectSingleDay(pSelCalRow.Date.Day - 1);
                }
                else
                {
                    if (pMonthIdx > 0)
                    {
                        if (ctrlPressed)
                        {
                            _monthCalUCs[pMonthIdx].DeSelectRows();
                            _monthCalUCs[pMonthIdx - 1].DeSelectRows();
                        }
                        _monthCalUCs[pMonthIdx - 1].SelectSingleDay(_monthCalDats[pMonthIdx - 1].Days.Count);
                    }
                    else
                    {
                        System.Media.SystemSounds.Asterisk.Play();
                    }
                }
            }
        }

        /// <summary>
        /// Remembers the row a whole-day drag started from and its effect. DragNDropEndedEH reads
        /// both at the drop.
        /// </summary>
        private void DragNDropStartedEH(Windows.ViewModel.CalRowVM pStartCalRowVM, DragDropEffects pDrDrEff)
        {
            _dragStartCalRowVM = pStartCalRowVM;
            _dragDropEffects = pDrDrEff;
        }

        /// <summary>
        /// Either a whole day's entries are moved or copied, when a drag start row with entries was
        /// stored, or a single dragged entry is. Both shift by ts = drop date − source date; for
        /// example, a drag from 10 May onto 13 May gives 3 days.
        /// </summary>
        private void DragNDropEndedEH(Windows.ViewModel.CalRowVM pDropDay, Entry pSourceEntry, DragDropEffects pDndEffects)
        {
            if ((_dragStartCalRowVM != null) && (_dragStartCalRowVM.Entries.Count > 0))
            {
                TimeSpan ts = pDropDay.Date - _dragStartCalRowVM.Date;
                // The halves of a period on that day stay linked to each other in the copies, a
                // lone half is copied as a plain entry.
                List<Entry> copies = Entry.CopiesOf(_dragStartCalRowVM.Entries, ts);

                // Copies are taken from the list at the index of their original. On a move the
                // reminders are re-keyed first, from the entry's ID to one whose DateNTime is
                // shifted by ts, and then Date and, if set, ToDate move by ts. A ToDate of
                // MinValue means there is none. Groups kept on disk are written at once.
                foreach (Entry e1 in _dragStartCalRowVM.Entries)
                {
                    if (_dragDropEffects == DragDropEffects.Copy)
                    {
                        _calEntryData.AddEntry(copies[_dragStartCalRowVM.Entries.IndexOf(e1)]);
                    }
                    else
                    {
                        Entry.IDStruct idStruct = e1.ID;
                        idStruct.DateNTime = idStruct.DateNTime + ts;
                        Global.AlarmJobs.ModifyEntryReminders(e1.ID, idStruct);
                        e1.Date += ts;
                        if (e1.ToDate > DateTime.MinValue) e1.ToDate += ts;
                        if (e1.Group.IsDiskGroup) e1.Group.WriteToFile();
                    }
                }
                // Clearing the start row keeps a later single-entry drop from being taken as a
                // whole-day drop.
                _dragStartCalRowVM = null;
                _calEntryData.DataChanged = true;
                DoUpdateCalendar();

            }
            else
            {
                if (pSourceEntry != null)
                {
                    TimeSpan ts;
                    // A birthday's offset is measured from its date moved by Age years, not from
                    // the stored date. For example, Date 5 Jun 1990 with Age 34 gives 5 Jun 2024,
                    // and a drop on 8 Jun 2024 gives 3 days, so the birth date becomes 8 Jun 1990.
                    if (pSourceEntry.IsBirthday)
                        ts = pDropDay.Date - (pSourceEntry.Date.Date).AddYears(pSourceEntry.Age);
                    else
                        ts = pDropDay.Date - pSourceEntry.Date.Date;

                    if (pDndEffects == DragDropEffects.Copy)
                    {
                        // A half of a period is copied as a plain entry.
                        _calEntryData.AddEntry(Entry.CopiesOf(new List<Entry> { pSourceEntry }, ts)[0]);
                    }
                    else
                    {   //For moved Entries
                        Entry.IDStruct idStruct = pSourceEntry.ID;
                        idStruct.DateNTime = idStruct.DateNTime + ts;
                        Global.AlarmJobs.ModifyEntryReminders(pSourceEntry.ID, idStruct);
                        pSourceEntry.Date += ts;
                        if (pSourceEntry.ToDate > DateTime.MinValue) pSourceEntry.ToDate += ts;
                        if (pSourceEntry.Group.IsDiskGroup) pSourceEntry.Group.WriteToFile();
                    }
                    _calEntryData.DataChanged = true;

                    DoUpdateCalendar();
                }
            }
        }

        #region mouse/key handling for window

        /// <summary>
        /// Records that the mouse was released over a menu item; _menuControlPanelClick is read
        /// elsewhere.
        /// </summary>
        private void MenuItem_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _menuControlPanelClick = true;
        }

        #region Button "Save as Startup Settings"
        /// <summary>
        /// Answering No keeps the stored start setup. Otherwise the current layout becomes
        /// Global.CalUserStartSetup and is written to XML, and a failure shows the setup's
        /// ErrorText.
        /// </summary>
        private void btnSaveAsStandard_Click(object sender, RoutedEventArgs e)
        {
            if (MsgBoxes.Question(TG.get("Msg_QstSaveAsStartupSettings"), TG.get("Gen_BetterAsked"), null, null, "SaveAsStartupSetup") == MessageBoxResult.No)
                return;
            Global.CalUserStartSetup = CreateCurrentUserSetup();

            bool result = Global.CalUserStartSetup.SaveToXML();
            if (!result)
            {
                MsgBoxes.Error(TG.get("Msg_ErrSavingSettings") + "\n--------------------\n" + Global.CalUserStartSetup.ErrorText, TG.get("Gen_SaveError"));
            }
        }
        #endregion

        #region Button "Home"
        /// <summary>
        /// Takes the start year and month of _HomeCal with reset column widths and rebuilds the
        /// window.
        /// </summary>
        private void btnHome_Click(object sender, RoutedEventArgs e)
        {

            ResetColumnWidths();
            _calTimParams.StartYear = _HomeCal.StartYear;
            _calTimParams.StartMonth = _HomeCal.StartMonth;
            CreateCalendarWdw(null, null);
        }
        #endregion

        #region Buttons for montly calendar count
        /// <summary>
        /// Return or Tab in the month-count box applies the value, as the Set button does.
        /// </summary>
        private void tbxCntMonth_KeyUp(object sender, KeyEventArgs e)
        {
            if ((sender as TextBox) != tbxCntMonth) return;
            if ((e != null && (e.Key == Key.Return || e.Key == Key.Tab))) CntMonthSet();
        }

        /// <summary>
        /// Plus and minus only change the text within MIN_CNT_MONTH to MAX_CNT_MONTH. The calendar
        /// changes only when CntMonthSet runs. Text that is not a number, returned as int.MinValue,
        /// is left alone.
        /// </summary>
        private void btnCntMonthPlus_Click(object sender, RoutedEventArgs e)
        {
            int i = Util.TextBoxToInt(tbxCntMonth);
            if (i == int.MinValue) return;
            i++;
            if (i > CalUserSetup.MAX_CNT_MONTH)
            {
                MsgBoxes.Warning(TG.get("Msg_WrongMonthCount", CalUserSetup.MIN_CNT_MONTH.ToString(), CalUserSetup.MAX_CNT_MONTH.ToString()));
                return;
            }

            tbxCntMonth.Text = i.ToString();

        }

        private void btnCntMonthMinus_Click(object sender, RoutedEventArgs e)
        {
            int i = Util.TextBoxToInt(tbxCntMonth);
            if (i == int.MinValue) return;
            i--;
            if (i < CalUserSetup.MIN_CNT_MONTH)
            {
                MsgBoxes.Warning(TG.get("Msg_WrongMonthCount", CalUserSetup.MIN_CNT_MONTH.ToString(), CalUserSetup.MAX_CNT_MONTH.ToString()));
                return;
            }
            tbxCntMonth.Text = i.ToString();

        }

        /// <summary>
        /// Turning the wheel towards the user (negative Delta) adds a month, and turning it away
        /// removes one.
        /// </summary>
        private void tbxCntMonth_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta < 0) btnCntMonthPlus_Click(null, null);
            else btnCntMonthMinus_Click(null, null);

        }

        /// <summary>
        /// A middle click applies the count and is marked handled, so the text box does not act on
        /// it.
        /// </summary>
        private void tbxCntMonth_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.MiddleButton == MouseButtonState.Pressed)
            {
                CntMonthSet();
                e.Handled = true;
            }
        }

        private void btnCntMonthSet_Click(object sender, RoutedEventArgs e)
        {
            CntMonthSet();
        }
        /// <summary>
        /// Applies the month count from the text box, bounded to MIN_CNT_MONTH to MAX_CNT_MONTH. A
        /// value that fails to parse or lies outside the bounds puts the current count back into
        /// the box. An unchanged count only moves focus away.
        /// </summary>
        private void CntMonthSet()
        {
            int i = Util.TextBoxToInt(this.tbxCntMonth, CalUserSetup.MIN_CNT_MONTH, CalUserSetup.MAX_CNT_MONTH);
            CalUserSetup cUserSetup = CreateCurrentUserSetup();
            if (i > int.MinValue)
            {
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                if (i != _calTimParams.CntMonth)
                {
                    // A new count builds new time parameters and resets column widths.
                    // _monthCalUCs is emptied so CreateCalendarWdw makes the columns for the new
                    // count, and column 0 is used right after the rebuild.
                    cUserSetup.CntMonths = i;
                    _calTimParams = cUserSetup.CreateCalTimeParams();
                    _calTimParams.CntMonth = i;
                    _monthCalUCs = null;
                    cUserSetup.ResetColumnWidths();
                    CreateCalendarWdw(null, cUserSetup);
                    _monthCalUCs[0].MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                }
            }
            else
            {
                tbxCntMonth.Text = cUserSetup.CntMonths.ToString();
                return;
            }
        }
        #endregion
        #endregion
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The color setup on disk is compared with the one in use, and the user is asked only
            // when they differ.
            ColorSetup cs = ColorSetup.LoadFromXML();
            if (!Global.ColorSetup.Equals(cs))
            {
                if (MsgBoxes.Question(TG.get("Msg_QstSaveColorSetup")) == MessageBoxResult.Yes)
                {
                    Global.ColorSetup.SaveToXML();
                }
            }

            // The sticker window's state is saved only when it changed, with a StickerSetup
            // created first when none exists.
            if (_wdwSticker != null && _wdwSticker.HasChanged)
            {
                if (Global.StickerSetup == null) Global.StickerSetup = new StickerSetup();
                Global.StickerSetup.SaveToXML(_wdwSticker, this);
            }
            if (Global.WindowDataTable.HasChanged) Global.WindowDataTable.SaveTableToXML();

        }

        #region on Window closed
        private void Window_Closed(object sender, EventArgs e)
        {
            // Entries are written to the entry file only when DataChanged is set. A failed write
            // shows the data's ErrorText.
            if (_calEntryData.DataChanged)
            {
                bool result = _calEntryData.WriteToEntryFile();
                if (!result)
                {
                    MsgBoxes.Error(_calEntryData.ErrorText, TG.get("Gen_Error"));
                }
            }

            // The Escape gesture the constructor added to the shared Close command is removed again.
            int n;
            if ((n = ApplicationCommands.Close.InputGestures.Count) > 0)
                ApplicationCommands.Close.InputGestures.RemoveAt(n - 1);

            // The process ends unless the window was closed for a language change.
            if (!_windowCloseForLanguageChange) Environment.Exit(0);
        }

        #endregion

        /// <summary>
        /// Delete removes the one selected entry, or several through the multi-delete command when
        /// more are selected. Return starts a new entry. Both keys are marked handled, so the
        /// grid's own handling of them does not also run.
        /// </summary>
        private void grdMonthCals_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                if (_selEntries != null)
                {
                    if (_selEntries.Count <= 1) HandleDeleteEntryExecuted(null, null);
                    else HandleDeleteEntriesExecuted(null, null);
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                HandleNewEntryExecuted(null, null);
                e.Handled = true;
            }
        }


        #region Radiobuttons for Group-Selection
        #region radioMode
        /// <summary>
        /// Each group radio button sets IsSelected and keeps _selGroups in step, then redraws the
        /// calendar and the selectors and leaves radio mode. This one turns every group on.
        /// </summary>
        private void rbnAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (Group g in _allGroups)
            {
                g.IsSelected = true;
                if (!_selGroups.Contains(g)) _selGroups.Add(g);
            }
            DoUpdateCalendar();
            DoUpdateGroupSelectors();
            _radioMode = false;
        }

        /// <summary>
        /// Turns every group off and empties _selGroups.
        /// </summary>
        private void rbnAllOff_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            foreach (Group g in _allGroups)
            {
                g.IsSelected = false;
            }
            _selGroups.Clear();
            DoUpdateCalendar();
            DoUpdateGroupSelectors();
            _radioMode = false;
        }

        /// <summary>
        /// Keeps only groups of kind Termin that are not public, and drops every other group from
        /// _selGroups.
        /// </summary>
        private void rbnAllTermins_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            foreach (Group g in _allGroups)
            {
                if ((g.Kind == Group.Kinds.Termin) && (!g.IsPublic))
                {
                    g.IsSelected = true;
                    if (!_selGroups.Contains(g)) _selGroups.Add(g);
                }
                else
                {
                    g.IsSelected = false;
                    if (_selGroups.Contains(g)) _selGroups.Remove(g);
                }
            }
            DoUpdateCalendar();
            DoUpdateGroupSelectors();
            _radioMode = false;
        }

        /// <summary>
        /// Keeps only birthday groups.
        /// </summary>
        private void rbnAllBirthdays_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            foreach (Group g in _allGroups)
            {
                if (g.Kind == Group.Kinds.Birthday)
                {
                    g.IsSelected = true;
                    if (!_selGroups.Contains(g)) _selGroups.Add(g);
                }
                else
                {
                    g.IsSelected = false;
                    if (_selGroups.Contains(g)) _selGroups.Remove(g);
                }
            }
            DoUpdateCalendar();
            DoUpdateGroupSelectors();
            _radioMode = false;
        }


        /// <summary>
        /// The start setup is read again from its file, so setup saved since program start is used,
        /// and the whole window is rebuilt from it.
        /// </summary>
        private void rbnStartSetup_Click(object sender, RoutedEventArgs e)
        {
            // Before the first save there is no start setup file yet.
            Global.CalUserStartSetup = CalUserSetup.LoadFromXML() ?? CalUserSetup.GetInitialized();
            _calTimParams.StartYear = -1;
            RebuiltMonthCalUCs = true;
            CreateCalendarWdw(null, Global.CalUserStartSetup);
            _radioMode = false;
        }


        /// <summary>
        /// Checking the button turns radio mode on. In either case all groups are deselected.
        /// </summary>
        private void rbnRadioMode_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (rbnRadioMode.IsChecked == true)
            {
                _radioMode = true;
            }
            DeSelectAllGroups();
        }
        #endregion

        #endregion

        /// <summary>
        /// Shows the path of the entry file in an info box.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            MsgBoxes.Info(TG.get("Msg_CalfilePath") + _calEntryData.EntryFilePath, TG.get("Gen_Info"));
        }

        #region Menu country, detail level, view

        /// <summary>
        /// The header names the current country (and state); the items are the countries of the
        /// country files, those with states carry their states as sub items.
        /// </summary>
        private void SetMenu0Country(string pCountryShortcut)
        {
            string header = CountryFileData.CountryName;
            if (CountryFileData.HasStates && Global.BasicSetup.StateIndex >= 0 && Global.BasicSetup.StateIndex < CountryFileData.StateNames.Length)
                header += " - " + CountryFileData.StateNames[Global.BasicSetup.StateIndex];
            mni0Country.Header = header;

            mni0Country.Items.Clear();
            // The countries are read when the menu opens first, as each country file is looked
            // for on the website before the built-in one.
            if (Global.Countries == null)
            {
                mni0Country.Items.Add(new MenuItem() { Header = "...", IsEnabled = false });
                return;
            }
            foreach (Country country in Global.Countries)
            {
                // A country is checked when its Shortcut equals pCountryShortcut. A state is
                // checked only inside that country and at the current StateIndex.
                bool isCurrent = country.Shortcut == pCountryShortcut;
                MenuItem mniCountry = new MenuItem() { Header = country.Name, Tag = country, IsChecked = isCurrent };
                for (int i = 0; i < country.StateNames.Count; i++)
                {
                    mniCountry.Items.Add(new MenuItem() { Header = country.StateNames[i], Tag = i, IsChecked = isCurrent && i == Global.BasicSetup.StateIndex });
                }
                mni0Country.Items.Add(mniCountry);
            }
        }

        /// <summary>
        /// Countries are loaded on the first opening only. Once Global.Countries is set, later
        /// openings keep the built menu.
        /// </summary>
        private void mni0Country_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            if (Global.Countries != null)
                return;
            Global.LoadCountries();
            SetMenu0Country(Global.BasicSetup.CountryShortcut);
        }

        /// <summary>
        /// A click on a country without states or on a state (the clicked item is the original
        /// source) chooses country and state; holidays and calendar are loaded anew.
        /// </summary>
        private void mni0Country_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mni = e.OriginalSource as MenuItem;
            if (mni == null || mni == mni0Country)
                return;

            // A state item holds its index, and its parent item holds the country. A country item
            // gives state 0.
            Country country = mni.Tag as Country;
            int stateIdx = 0;
            if (country == null)
            {
                country = (Country)((MenuItem)mni.Parent).Tag;
                stateIdx = (int)mni.Tag;
            }
            Global.BasicSetup.CountryShortcut = country.Shortcut;
            Global.BasicSetup.StateIndex = stateIdx;
            Global.BasicSetup.SaveToXML();
            ReloadHolidays(true);
        }

        /// <summary>
        /// The header names the current detail level, whose item is checked.
        /// </summary>
        private void SetMenuItemsDetailLevel()
        {
            HolidayDetailLevelEn level = Global.BasicSetup.DetailLevel;
            mni1DetailLevelLow.IsChecked = level == HolidayDetailLevelEn.Low;
            mni1DetailLevelMedium.IsChecked = level == HolidayDetailLevelEn.Medium;
            mni1DetailLevelHigh.IsChecked = level == HolidayDetailLevelEn.High;
            mni0DetailLevel.Header = TG.get("DetailLevel_" + level.ToString());
        }

        private void mni1DetailLevelLow_Click(object sender, RoutedEventArgs e)
        {
            SetDetailLevel(HolidayDetailLevelEn.Low);
        }

        private void mni1DetailLevelMedium_Click(object sender, RoutedEventArgs e)
        {
            SetDetailLevel(HolidayDetailLevelEn.Medium);
        }

        private void mni1DetailLevelHigh_Click(object sender, RoutedEventArgs e)
        {
            SetDetailLevel(HolidayDetailLevelEn.High);
        }

        /// <summary>
        /// The detail level only changes which holidays are shown, so the country file is not read
        /// again.
        /// </summary>
        private void SetDetailLevel(HolidayDetailLevelEn pDetailLevel)
        {
            Global.BasicSetup.DetailLevel = pDetailLevel;
            Global.BasicSetup.SaveToXML();
            ReloadHolidays(false);
        }

        /// <summary>
        /// Takes the holidays of the chosen state and detail level, after reading the country file
        /// anew when the country changed (as at program start), and shows the months again.
        /// </summary>
        private void ReloadHolidays(bool pReadCountryFile)
        {
            if (pReadCountryFile)
            {
                CountryFileData.ReadInCountryTextFile(Global.BasicSetup.CountryShortcut);
                if (CountryFileData.HasError || !CountryFileData.OK)
                {
                    MsgBoxes.Warning(CountryFileData.ErrorText);
                    Global.BasicSetup.CountryShortcut = Global.COUNTRY_SHORTNAMES[0];
                    Global.BasicSetup.SaveToXML();
                    CountryFileData.ReadInCountryTextFile(Global.BasicSetup.CountryShortcut);
                }
                AbsoluteHolidayFileHandler.UpdateAbsoluteHolidayFilesCurAndNextYear();
                // Month and day names come from the country file.
                Constants.Consts.Setup();
            }
            HdsOfYears.SetHolidayDescriptions(Global.BasicSetup.StateIndex, Global.BasicSetup.DetailLevel);
            if (!string.IsNullOrEmpty(HdsOfYears.ErrorText))
                MsgBoxes.Warning(TG.get("Prob_In_CountryFile", Global.BasicSetup.CountryShortcut, HdsOfYears.ErrorText));

            SetMenu0Country(Global.BasicSetup.CountryShortcut);
            SetMenuItemsDetailLevel();
            DoRefreshCalendarLight();
        }

        /// <summary>
        /// Moon phases are marked when the month rows are built, so the months are built anew.
        /// </summary>
        private void mni1ShowMoonPhases_Click(object sender, RoutedEventArgs e)
        {
            Global.BasicSetup.ShowMoonPhases = !Global.BasicSetup.ShowMoonPhases;
            Global.BasicSetup.SaveToXML();
            mni1ShowMoonPhases.IsChecked = Global.BasicSetup.ShowMoonPhases;
            DoRefreshCalendarLight();
        }

        /// <summary>
        /// One item per language of Global.LANGUAGES, named in its own language; the current one
        /// is checked. The items run LanguageSetupCmd with the language code.
        /// </summary>
        private void SetMni1ChangeLanguage()
        {
            mni1SetLanguage.Items.Clear();
            foreach (string lang in Global.LANGUAGES)
            {
                mni1SetLanguage.Items.Add(new MenuItem()
                {
                    Header = new System.Globalization.CultureInfo(lang).NativeName,
                    Command = LanguageSetupCmd,
                    CommandParameter = lang,
                    IsChecked = lang == Global.Lang.ToString().ToLower()
                });
            }
        }

        #endregion

        #region Window handling

        /// <summary>
        /// Any key restarts the auto-update countdown. Window input bindings and then routed
        /// commands of the command bindings are run when their key gesture matches the key and the
        /// current modifiers exactly, always with parameter 0.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            _autoupdateCycles = AUTOUPDATE_CYCLES;

            foreach (InputBinding CB in InputBindings)
            {
                KeyGesture kg = CB.Gesture as KeyGesture;
                if (kg != null)
                {
                    if (kg.Key == e.Key && kg.Modifiers == Keyboard.Modifiers)
                    {
                        if (CB.Command != null)
                        {
                            CB.Command.Execute(0);
                            e.Handled = true;
                        }
                    }
                }
            }

            foreach (CommandBinding CB in CommandBindings)
            {
                RoutedCommand RC = CB.Command as RoutedCommand;
                if (RC != null)
                {
                    foreach (var ig in RC.InputGestures)
                    {
                        KeyGesture kg = ig as KeyGesture;
                        if (kg != null)
                        {
                            if (kg.Key == e.Key && kg.Modifiers == Keyboard.Modifiers)
                            {
                                RC.Execute(0, this);
                                e.Handled = true;
                            }
                        }
                    }
                }
            }
            // Only a key that no gesture took goes on to the typing shortcut below.
            if (e.Handled) return;

            // In a day cell, a letter or digit opens a new entry with that character as its first
            // character, kept upper case with Shift and made lower case otherwise. For example,
            // NumPad7 gives '7'. _firstEntryChar is cleared afterwards, so entries started another
            // way begin empty.
            if (Keyboard.FocusedElement is DataGridCell)
            {
                char c = (char)KeyInterop.VirtualKeyFromKey(e.Key);
                // Only the keys A-Z and 0-9 have their character as key code; a numeric keypad
                // digit gives its digit, any other key (function keys, ...) no character.
                if (c > 'Z') c = (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) ? (char)('0' + (e.Key - Key.NumPad0)) : '\0';
                if (char.IsLetter(c) || char.IsDigit(c))
                {
                    if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                    {
                        _firstEntryChar = c.ToString();
                    }
                    else
                    {
                        _firstEntryChar = c.ToString().ToLower();
                    }
                    HandleNewEntryExecuted(null, null);
                    _firstEntryChar = null;
                    e.Handled = true;
                }
            }

        }

        /// <summary>
        /// A mouse release also restarts the auto-update countdown.
        /// </summary>
        private void Window_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _autoupdateCycles = AUTOUPDATE_CYCLES;

        }

        /// <summary>
        /// The sticker window follows the main window by the distance it moved; for example, Left
        /// going from 100 to 130 moves the sticker 30 to the right. The new position is stored as
        /// the base for the next move.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            if (_wdwSticker != null)
            {
                _wdwSticker.UpdatePosition(Left - _wdwLeft, Top - _wdwTop);
            }
            _wdwLeft = Left;
            _wdwTop = Top;
        }

        /// <summary>
        /// Only the first activation does this work. It restores the saved scroll offsets, stores
        /// the window position for LocationChanged, opens the sticker if it was visible, checks
        /// reminders, and on the first start of the day may show the test countdown and the
        /// new-version dialog.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            if (!_isWindowActivated)
            {
                _isWindowActivated = true;
                if (WindowState == System.Windows.WindowState.Maximized)
                {
                    brdGroupSelectors.MaxWidth = pnlMain.ActualWidth;
                }

                if (_calUserSetup.HorScrollOffset > 0)
                {
                    scvMonths.ScrollToHorizontalOffset(_calUserSetup.HorScrollOffset);
                }
                if (_calUserSetup.VertScrollOffset > 0)
                {
                    scvMonths.ScrollToVerticalOffset(_calUserSetup.VertScrollOffset);
                }

                _wdwLeft = Left;
                _wdwTop = Top;
                if (_wdwSticker == null)
                {
                    if (Global.StickerSetup != null && Global.StickerSetup.WdwIsVisible)
                    {
                        _wdwSticker = new StickerWdw(Global.StickerSetup, this, false);
                        _wdwSticker.Show();
                        // HasChanged is reset after Show, so only later changes count when
                        // Window_Closing decides to save. Activate gives focus back to the
                        // calendar window.
                        _wdwSticker.HasChanged = false;
                        _wdwSticker.Owner = this;
                        this.Activate();
                    }
                }

                if (Global.CalendarOptions.AtProgramStart_DoRemind)
                {
                    // The program-start check runs unless the computer-start option is also on and
                    // the program was started by AutoStart.
                    if ((!Global.CalendarOptions.AtComputerStart_DoRemind) || (Global.CallMode != Global.CallModeEn.AutoStart))
                    {
                        Reminding.CheckAlarms(Global.CalendarOptions.Reminding_ShowEmptyMsgToo, Global.CalendarOptions.Reminding_OnlyOnceADay);
                    }
                }
				AlarmJobHandling.ShowMissedReminders();

                if (Global.RunMode == Global.RunModeEn.Window && CalendarStarter.IsFirstK1StartOfDay)
                {
                    if (ExpirationChecker.ExpireStatus == ExpirationChecker.ExpirationStatus.Testing && ExpirationChecker.DaysLeft <= ExpirationChecker.DaysLeftToStartCountdown)
                    {
                        CountdownDlg cd = new CountdownDlg();
                        cd.ShowDialog();
                    }
                    bool check = NewVersionChecker.DoCheck();
                    if (check)
                    {
                        NewVersionChecker.GetVersions(true);
                        CheckNewVersionDlg cnvDlg = new CheckNewVersionDlg(NewVersionChecker.RunningVersion, NewVersionChecker.CurrentVersion);
						cnvDlg.ShowDialog();
						// If a download was started the program ends. Otherwise the refusal is
						// stored with today's date and the offered version.
						if (cnvDlg.DownloadStarted)
                        {
                            Environment.Exit(0);
                            return;
                        }
                        else
                        {
                            NewVersionChecker.WriteRefusedVersionCheckDate(DateTime.Now.Date, NewVersionChecker.CurrentVersion);
                        }
                    }
                }

            }
        }

        #region Resize (WindowState)

        /// <summary>
        /// Minimizing refreshes the calendar. Restoring fits the columns to the saved width, or the
        /// standard width when that is larger, less 17, and lifts the group selector limit.
        /// Maximizing fits both to the primary screen's width.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Minimized)
            {
                DoRefreshCalendar();
            }
            else if (this.WindowState == WindowState.Normal)
            {
                double w = (_calUserSetup.WindowWidth > _standardWidth) ? _calUserSetup.WindowWidth : _standardWidth;
                ExpandCompressColWidths(w - 17);
                brdGroupSelectors.MaxWidth = double.PositiveInfinity;
            }
            else if (this.WindowState == WindowState.Maximized)
            {
                ExpandCompressColWidths(SystemParameters.PrimaryScreenWidth);
                brdGroupSelectors.MaxWidth = SystemParameters.PrimaryScreenWidth;
            }
        }

        /// <summary>
        /// Columns are fitted to the panel only when the window is wider than the standard width.
        /// Position and size are stored only in the Normal state, so maximized bounds are never
        /// saved as the window size.
        /// </summary>
        private void WindowSizeOrPosChangedByUser()
        {
            if (this.ActualWidth > _standardWidth)
            {
                ExpandCompressColWidths(pnlMain.ActualWidth);
            }

            if (this.WindowState == WindowState.Normal)
            {
                _calUserSetup.StoreWindowPosAndSize(this);
            }
        }
        #endregion
        #endregion

		private void mni0SetTextmarker_Click(object sender, RoutedEventArgs e)
		{

		}
	}
}
