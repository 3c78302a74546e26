/*
 * Builds the calendar window's grid of month columns and runs the commands that create, edit,
 * delete and highlight entries. CreateCalendarWdw applies a user setup to the group selection,
 * window placement and column widths. It then creates one MonthCalendarUC per shown month, with
 * splitters between them, and fills them through DoUpdateCalendar. CreateCalendarPrintWdw builds
 * the same grid for printing, taking its widths from the current grid. Refresh paths first take a
 * snapshot with CreateCurrentUserSetup, write changed entries, reload and rebuild, so the window
 * keeps its months, groups and layout. Entry commands change _calEntryData and then call
 * DoUpdateCalendar; whenever month rows are replaced, the selection state in _selectedCalRows and
 * _selEntries is cleared, because it points at rows of the old months.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.ComponentModel;

using PrivoVan;

using Calendar1.Entities;
using Calendar1.Data;
using Calendar1.UserControls;
using Calendar1.Constants;
using Calendar1.Utilities;
using Calendar1.Windows.ViewModel;



namespace Calendar1.Windows
{
    public partial class CalendarWdw : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Builds or rebuilds the screen window. A null argument keeps the current groups or setup,
        /// but _calUserSetup must already be set, because it is read later whatever the arguments
        /// are. BeginInit and EndInit enclose all changes, so the window applies them as one batch.
        /// </summary>
        public void CreateCalendarWdw(List<Group> pAllGroups, CalUserSetup pCalUserSetup)
        {
            BeginInit();
            // IsBigFont is read through the type, so it is shared by all rows. The screen view
            // always turns it off; the print window sets it from its print settings.
            CalRowVM.IsBigFont = false;

            if (pAllGroups != null)
                _allGroups = pAllGroups;

            if (pCalUserSetup != null)
            {
                _calUserSetup = pCalUserSetup;
                Global.CalUserStartSetup = pCalUserSetup;

                // Every group is cleared first, so that in the end only the groups named in the
                // setup plus the unknown groups are selected.
                foreach (Group gr in _allGroups)
                    gr.IsSelected = false;

                // The selected list follows the order of _allGroups, not the order of the names in
                // the setup.
                _selGroups = _allGroups.Where(g => _calUserSetup.SelGroupNames.Contains(g.Name)).ToList();

                // Gruppen, die im Setup noch nicht bekannt sind, werden ebenfalls angezeigt
                List<Group> unknownGroups = _allGroups.Where(g => !_calUserSetup.AllGroupNames.Contains(g.Name)).ToList();
                _selGroups.AddRange(unknownGroups);

                foreach (Group gr in _selGroups)
                    gr.IsSelected = true;

                // Each group, selected or not, gets the setup applied with its final selection
                // flag.
                foreach (Group gr in _allGroups)
                    gr.ApplyCalUserSetup(gr.IsSelected);

                // A negative StartYear means the shown months were never set. Only then are they
                // taken from the setup, so a rebuild keeps the months the user has moved to.
                // _HomeCal gets its own instance from a second call.
                if (_calTimParams.StartYear < 0)
                {
                    _calTimParams = _calUserSetup.CreateCalTimeParams();
                    _HomeCal = _calUserSetup.CreateCalTimeParams();
                }
            }

            SetMenu0Country(Global.BasicSetup.CountryShortcut);
            SetMenuItemsDetailLevel();
            SetMni1ChangeLanguage();

            // A WindowTop of -1 means no position is stored: columns go back to equal widths, the
            // window gets the standard width and a height that fits its content, and it is
            // centred. Otherwise the stored position and size are applied.
            if (_calUserSetup.WindowTop == -1)
            {
                _calUserSetup.ResetColumnWidths();
                Width = _standardWidth;
                SizeToContent = SizeToContent.Height;
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.Manual;
                SizeToContent = SizeToContent.Manual;
                _calUserSetup.ApplyWindowPosAndSize(this);
            }

            // Also sets _monthUCMinWidth, which the new columns below use as their minimum width.
            _equalMonthUCWidth = GetEqualMonthWidth(_calUserSetup.WindowWidth);

            int month = _calTimParams.StartMonth;
            int year = _calTimParams.StartYear;

            // Existing month controls are reused unless none exist or RebuiltMonthCalUCs asks for
            // new ones. When reused, the array and the grid columns must still hold CntMonth
            // items, because the loop indexes both up to CntMonth - 1.
            if (_monthCalUCs == null || RebuiltMonthCalUCs)
            {
                RebuiltMonthCalUCs = false;
                _monthCalUCs = new MonthCalendarUC[_calTimParams.CntMonth];
                grdMonthCals.Children.Clear();
                grdMonthCals.ColumnDefinitions.Clear();
            }
            // The data view models are always new, even when the controls are reused.
            _monthCalDats = new MonthCalDataVM[_calTimParams.CntMonth];

            for (int iMonth = 0; iMonth < _calTimParams.CntMonth; iMonth++)
            {
                _monthCalDats[iMonth] = new MonthCalDataVM(month, year, _selGroups);

                // A stored width is used where the setup has one for this index; -1 stands for
                // equal width. For example, ColumnWidths {-1, 320} with 3 months gives equal, 320,
                // equal.
                double colWidth = iMonth < _calUserSetup.ColumnWidths.Length ? _calUserSetup.ColumnWidths[iMonth] : _equalMonthUCWidth;
                if (colWidth == -1)
                    colWidth = _equalMonthUCWidth;

                // A reused control keeps its column and splitter; only the width of its column is
                // set again.
                if (_monthCalUCs[iMonth] == null)
                {
                    _monthCalUCs[iMonth] = new MonthCalendarUC(iMonth, colWidth, null,
                                                               new CalRowsSelectedEH(this.CalRowsSelectedEH),
                                                               new CalRowSelectedEH(CalRowDoubleClickEH),
                                                               new DragNDropStartEH(DragNDropStartedEH),
                                                               new CalRowDroppedEH(DragNDropEndedEH),
                                                               new CursorMoveEH(CursorHorVertMoveEH));
                    grdMonthCals.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(colWidth, GridUnitType.Pixel), MinWidth = _monthUCMinWidth });
                    grdMonthCals.Children.Add(_monthCalUCs[iMonth]);
                    Grid.SetColumn(_monthCalUCs[iMonth], iMonth);
                    Grid.SetRow(_monthCalUCs[iMonth], 0);

                    // Every column but the last gets a splitter on its right edge, inside that
                    // month's own column, so n months get n - 1 splitters. The Tag holds the
                    // column index for the drag handlers, and the name is padded, for example
                    // "Gspl_003" for index 3.
                    if (iMonth < _calTimParams.CntMonth - 1)
                    {
                        GridSplitter gspl = new GridSplitter()
                        {
                            HorizontalAlignment = HorizontalAlignment.Right,
                            VerticalContentAlignment = VerticalAlignment.Stretch,
                            Width = WIDTH_GRIDSPLITTER,
                            Tag = iMonth
                        };
                        gspl.Name = "Gspl_" + iMonth.ToString("000");
                        gspl.DragDelta += gspl_DragDelta;
                        gspl.DragStarted += gspl_DragStarted;
                        grdMonthCals.Children.Add(gspl);
                        Grid.SetColumn(gspl, iMonth);
                    }
                }
                else
                    grdMonthCals.ColumnDefinitions[iMonth].Width = new GridLength(colWidth, GridUnitType.Pixel);

                _monthCalUCs[iMonth].SetData(_monthCalDats[iMonth]);
                // Steps to the following month for the next column, moving to January of the next
                // year after December.
                NextMonth(ref month, ref year);
            }

            // Group selector controls are rebuilt only when new groups or a new setup were passed
            // in.
            if (pAllGroups != null || pCalUserSetup != null)
                CreateGroupSelectorsUCs();

            // Half a page is CntMonth / 2 with integer division, raised from 1 to 2. For example,
            // 5 months give 2, 3 months give 1 raised to 2, and 1 month gives 0.
            int halfPage = _calTimParams.CntMonth / 2;
            if (halfPage == 1)
                halfPage++;

            btnPageBackw.ToolTip = TG.get("TT_MonthsBack2", _calTimParams.CntMonth.ToString());
            btnHalfPageBackw.ToolTip = TG.get("TT_MonthsBack1", halfPage.ToString());
            btnPageForw.ToolTip = TG.get("TT_MonthsForward2", _calTimParams.CntMonth.ToString());
            btnHalfPageForw.ToolTip = TG.get("TT_MonthsForward1", halfPage.ToString());

            tbxCntMonth.Text = _calTimParams.CntMonth.ToString();

            // Selected rows belong to the old month data, so the selection is dropped.
            _selectedCalRows.Clear();
            _selEntries.Clear();
            _selectionStartCalRow = _selectionEndCalRow = null;

            // Fills the new rows with the entries of the selected groups and hands them to the
            // controls.
            DoUpdateCalendar();
            EndInit();
        }

        /// <summary>
        /// Shows an empty sticker image for null or empty content and a full one otherwise. The
        /// Image control is created once and then reused.
        /// </summary>
        public void SetStickerIcon(string pContentStr)
        {
            if (_stickerIcon == null)
                _stickerIcon = new Image();

            string imageName = string.IsNullOrEmpty(pContentStr) ? "StickerEmpty.png" : "StickerFull.png";

            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri("Images/" + imageName, UriKind.Relative);
            bitmap.EndInit();

            _stickerIcon.Source = bitmap;
            btnSticker.Content = _stickerIcon;
        }

        /// <summary>
        /// Builds a print layout: the controls are always new and get the print settings, and drag,
        /// drop and cursor handlers are left out. The current grid must still have at least
        /// CntMonth columns, because their widths are indexed by month.
        /// </summary>
        public void CreateCalendarPrintWdw(PrintUserSettings pPrintUserSettings)
        {
            BeginInit();
            CalRowVM.IsBigFont = pPrintUserSettings.IsBigFont;

            // The equal width here comes from the primary screen width and not from the window
            // width.
            _equalMonthUCWidth = Math.Floor(SystemParameters.PrimaryScreenWidth * STANDARD_WIDTH_FACTOR / _calTimParams.CntMonth);

            int month = _calTimParams.StartMonth;
            int year = _calTimParams.StartYear;

            _monthCalUCs = new MonthCalendarUC[_calTimParams.CntMonth];
            // The current widths are read before the columns are cleared, so the printout keeps
            // the user's column widths.
            double[] colWidths = grdMonthCals.ColumnDefinitions.Select(c => c.ActualWidth).ToArray();
            grdMonthCals.Children.Clear();
            grdMonthCals.ColumnDefinitions.Clear();

            _monthCalDats = new MonthCalDataVM[_calTimParams.CntMonth];

            for (int iMonth = 0; iMonth < _calTimParams.CntMonth; iMonth++)
            {
                _monthCalDats[iMonth] = new MonthCalDataVM(month, year, _selGroups);
                double colWidth = colWidths[iMonth];

                if (_monthCalUCs[iMonth] == null)
                {
                    _monthCalUCs[iMonth] = new MonthCalendarUC(iMonth, colWidth, pPrintUserSettings,
                                                               new CalRowsSelectedEH(this.CalRowsSelectedEH),
                                                               new CalRowSelectedEH(CalRowDoubleClickEH),
                                                               null, null, null);
                    grdMonthCals.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(colWidth, GridUnitType.Pixel), MinWidth = _monthUCMinWidth });
                    grdMonthCals.Children.Add(_monthCalUCs[iMonth]);
                    Grid.SetColumn(_monthCalUCs[iMonth], iMonth);
                    Grid.SetRow(_monthCalUCs[iMonth], 0);

                    if (iMonth < _calTimParams.CntMonth - 1)
                    {
                        // These splitters have no name, tag or drag handlers.
                        GridSplitter gspl = new GridSplitter()
                        {
                            HorizontalAlignment = HorizontalAlignment.Right,
                            VerticalContentAlignment = VerticalAlignment.Stretch,
                            Width = WIDTH_GRIDSPLITTER
                        };
                        grdMonthCals.Children.Add(gspl);
                        Grid.SetColumn(gspl, iMonth);
                    }
                }

                _monthCalUCs[iMonth].SetData(_monthCalDats[iMonth]);
                NextMonth(ref month, ref year);
            }

            // The selectors are built and the unchecked ones are then removed from the panel, so
            // only the groups that are shown appear in the printout. The loop runs over
            // _groupSelectorUCs, not over the panel it removes from.
            if (pPrintUserSettings.ShowGroupSelectors)
            {
                CreateGroupSelectorsUCs();
                foreach (GroupSelectorUC groupSelUC in _groupSelectorUCs)
                {
                    if (!groupSelUC.IsChecked)
                        stpGroupSelectors.Children.Remove(groupSelUC);
                }
                stpGroupSelectors.UpdateLayout();
            }

            tbxCntMonth.Text = _calTimParams.CntMonth.ToString();
            _selectedCalRows.Clear();
            _selEntries.Clear();
            DoUpdateCalendar();
            EndInit();
            Current = this;
        }

        /// <summary>
        /// Redraws the calendar from memory: the rows of every month get the entries of the
        /// selected groups again, then the month controls show them.
        /// </summary>
        private void DoUpdateCalendar()
        {
            // _monthCalUCs must hold at least as many controls as _monthCalDats, because both are
            // indexed by the same month index.
            for (int iMonth = 0; iMonth < _monthCalDats.Length; iMonth++)
            {
                _monthCalDats[iMonth].FillInEntries(_selGroups, CalRowVM.EntryClearMode.EntriesOnly);
                _monthCalUCs[iMonth].SetData(_monthCalDats[iMonth]);
            }
        }

        /// <summary>
        /// Reloads all groups from their files and rebuilds the window with its current layout.
        /// Changed private entries are written first; the undo command clears DataChanged before,
        /// so its changes are dropped.
        /// </summary>
        public void DoRefreshCalendar()
        {
            // The snapshot is taken before reloading, so the rebuilt window keeps its months,
            // group selection and colours, widths, position and scroll offsets.
            CalUserSetup calUserSetup = CreateCurrentUserSetup();

            // Changed entries are written before LoadEntries reads the files again; otherwise the
            // reload would replace them in memory.
            if (_calEntryData.DataChanged)
                _calEntryData.WriteToEntryFile();

            _calEntryData.LoadEntries();
            CreateCalendarWdw(_calEntryData.Groups, calUserSetup);
        }

        /// <summary>
        /// Fills the existing month columns with the months of _calTimParams. With columns of
        /// their own widths each width moves with its month.
        /// </summary>
        private void DoRefreshCalendarLight()
        {
            if (_differentColWidthMode)
            {
                // For example a step from March to May moves every width two columns to the left.
                int cntShift = (_calTimParams.StartYear - _monthCalDats[0].Year) * 12 + _calTimParams.StartMonth - _monthCalDats[0].Month;
                if (cntShift != 0)
                    ShiftColumnWidths(cntShift);
            }

            int month = _calTimParams.StartMonth;
            int year = _calTimParams.StartYear;
            // Only the data is replaced; the number of months must match the existing arrays and
            // controls, which DoUpdateCalendar fills through SetData.
            for (int iMonth = 0; iMonth < _calTimParams.CntMonth; iMonth++)
            {
                _monthCalDats[iMonth] = new MonthCalDataVM(month, year, _selGroups);
                NextMonth(ref month, ref year);
            }

            // The rows of the old months are gone, as in CreateCalendarWdw.
            _selectedCalRows.Clear();
            _selEntries.Clear();
            _selectionStartCalRow = _selectionEndCalRow = null;

            DoUpdateCalendar();
        }

        /// <summary>
        /// A snapshot of the window as a user setup: shown months, group selection and colours,
        /// column widths (-1 while all columns are equal), window position and scroll offsets.
        /// </summary>
        private CalUserSetup CreateCurrentUserSetup()
        {
            // All per-group arrays are parallel to _allGroups: index i describes _allGroups[i].
            int cntGroups = _allGroups.Count;
            string[] allGroupNames = new string[cntGroups];
            int[] fgColorIdxs = new int[cntGroups];
            int[] bgColorIdxs = new int[cntGroups];
            int[] textmarkerColorIdxs = new int[cntGroups];
            bool[] isBold = new bool[cntGroups];
            bool[] showCollision = new bool[cntGroups];
            for (int i = 0; i < cntGroups; i++)
            {
                Group gr = _allGroups[i];
                allGroupNames[i] = gr.Name;
                fgColorIdxs[i] = gr.GroupFgColorIdx;
                bgColorIdxs[i] = gr.GroupBgColorIdx;
                textmarkerColorIdxs[i] = (int)gr.TextmarkerValue;
                isBold[i] = gr.IsBold;
                showCollision[i] = gr.ShowCollision;
            }

            // The array always has MAX_CNT_MONTH items. For example, 3 columns of their own widths
            // give [w0, w1, w2, -1, -1, ...].
            double[] columnWidths = new double[CalUserSetup.MAX_CNT_MONTH];
            for (int i = 0; i < columnWidths.Length; i++)
                columnWidths[i] = (_differentColWidthMode && i < grdMonthCals.ColumnDefinitions.Count) ? grdMonthCals.ColumnDefinitions[i].ActualWidth : -1;

            // The window values are copied from the previous setup and are replaced just below
            // when the window is normal and loaded.
            CalUserSetup calUserSetup = new CalUserSetup(_calTimParams.StartYear, _calTimParams.StartMonth, _calTimParams.CntMonth, 0,
                                                         _selGroups.Select(g => g.Name).ToArray(), allGroupNames,
                                                         fgColorIdxs, bgColorIdxs, textmarkerColorIdxs, isBold, showCollision, columnWidths,
                                                         _calUserSetup.WindowTop, _calUserSetup.WindowLeft,
                                                         _calUserSetup.WindowWidth, _calUserSetup.WindowHeight, WindowState);
            calUserSetup.SetCntMonthsInPast(_calTimParams);
            // A maximized or minimized window keeps the normal position stored last.
            if (WindowState == WindowState.Normal && IsLoaded)
                calUserSetup.StoreWindowPosAndSize(this);
            // Scroll offsets are stored so that a rebuild can return to the same view.
            calUserSetup.HorScrollOffset = scvMonths.HorizontalOffset;
            calUserSetup.VertScrollOffset = scvMonths.VerticalOffset;
            return calUserSetup;
        }

        /// <summary>
        /// pMonth runs from 1 to 12; December is followed by January of the next year.
        /// </summary>
        private static void NextMonth(ref int pMonth, ref int pYear)
        {
            pMonth++;
            if (pMonth > 12)
            {
                pMonth = 1;
                pYear++;
            }
        }

        /// <summary>
        /// The width of each month column when all are equal and fill the window (never narrower
        /// than the standard width): frame, vertical scroll bar and splitters are taken off first.
        /// Sets _monthUCMinWidth to a third of it.
        /// </summary>
        private double GetEqualMonthWidth(double pWindowWidth)
        {
            // A narrower window is treated as having the standard width. For example, with a width
            // of 1200, a frame of 8, a scroll bar of 17, splitters of 5 and 4 months: floor((1200
            // - 16 - 17 - 15) / 4) = 288, and the minimum becomes 96.
            double windowWidth = (pWindowWidth > _standardWidth) ? pWindowWidth : _standardWidth;
            int cntMonth = _calTimParams.CntMonth;
            double equalWidth = Math.Floor((windowWidth - 2 * WINDOW_FRAME_WIDTH - SystemParameters.VerticalScrollBarWidth
                                            - (cntMonth - 1) * WIDTH_GRIDSPLITTER) / cntMonth);
            _monthUCMinWidth = Math.Floor(equalWidth / 3);
            return equalWidth;
        }

        /// <summary>
        /// Fits the month columns to a new window width: equal columns get the new equal width,
        /// columns of their own widths are all scaled by the same factor.
        /// </summary>
        private void ExpandCompressColWidths(double pNewWindowWidth)
        {
            // For example, columns of 200, 300 and 100 (sum 600) with a new equal width of 250
            // give a factor of 750 / 600 = 1.25, so the widths become 250, 375 and 125. A sum of
            // 0, as before the first layout, falls back to equal widths. Every width is kept at
            // least at the minimum width.
            _equalMonthUCWidth = GetEqualMonthWidth(pNewWindowWidth);
            double sumWidths = grdMonthCals.ColumnDefinitions.Sum(c => c.ActualWidth);
            double factor = sumWidths > 0 ? _equalMonthUCWidth * grdMonthCals.ColumnDefinitions.Count / sumWidths : 1;
            foreach (ColumnDefinition colDef in grdMonthCals.ColumnDefinitions)
            {
                double colWidth = (_differentColWidthMode && sumWidths > 0) ? Math.Floor(colDef.ActualWidth * factor) : _equalMonthUCWidth;
                colDef.MinWidth = _monthUCMinWidth;
                colDef.Width = new GridLength(Math.Max(colWidth, _monthUCMinWidth), GridUnitType.Pixel);
            }
        }

        /// <summary>
        /// Back to equal column widths, which the next CreateCalendarWdw applies.
        /// </summary>
        private void ResetColumnWidths()
        {
            _calUserSetup.ResetColumnWidths();
            _differentColWidthMode = false;
        }

        private void HandleCloseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The group to open comes from the selector that raised the command, through the index in
        /// its Tag; otherwise it is the last selected group, or none.
        /// </summary>
        private void HandleOpenGroupWdwExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Group LastSelectedGroup = null;

            GroupSelectorUC groupSelUC = e.Source as GroupSelectorUC;
            if (groupSelUC != null)
                LastSelectedGroup = _calEntryData[(int)groupSelUC.Tag];
            else
                if (_lastSelectedGroup != null)
                    LastSelectedGroup = _lastSelectedGroup;

            // The group dialog works on the same _calEntryData, so pending changes are written
            // before it opens.
            if (_calEntryData.DataChanged)
                _calEntryData.WriteToEntryFile();

            GroupTabsWdw editGroupWdw = new GroupTabsWdw(_calEntryData, LastSelectedGroup, Global.Today.Year);
            editGroupWdw.ShowDialog();

            // The window is rebuilt only when the dialog reports changes, keeping the current
            // layout through the snapshot.
            if (editGroupWdw.DataChanged)
            {
                CalUserSetup calUserSetup = CreateCurrentUserSetup();
                CreateCalendarWdw(_calEntryData.Groups, calUserSetup);
            }
        }
        private void HandleOpenGroupWdwCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void HandleOpenCalFileExecuted(object sender, ExecutedRoutedEventArgs e)
        {
			CalUserSetup calUserSetup = CreateCurrentUserSetup();

			if (_calEntryData.DataChanged)
				_calEntryData.WriteToEntryFile();

            // Opens the entry file in the editor, up to 99 times. A round stops the loop when the
            // file is unchanged (filesChanged becomes false, so there is no rebuild) or when a
            // changed file loads (LoadEntries returns true). When a changed file does not load,
            // the editor opens again. The post-decrement checks the values 99 down to 1.
            int retryCnt = 99;
            bool stopIt = false;
            bool filesChanged = true;
			while (!stopIt
                && (retryCnt-- != 0 && filesChanged != false)
                )
			{
                _calEntryData.OpenEditor(true);
                if (filesChanged = _calEntryData.EntryFileContentChanged())
                    stopIt = _calEntryData.LoadEntries();
			}

            if (filesChanged)
			    CreateCalendarWdw(_calEntryData.Groups, calUserSetup);  
        }
        private void HandleOpenCalFileCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Only asks for and reports a new entry file path; the calendar is not reloaded here.
        /// </summary>
        private void HandleChangeCalFileExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            string msgTxt = TG.get("Msg_CalWillChangeMsg");
            MsgBoxes.Info(msgTxt);
            bool gotFilePath =  Global.GetSpecialPrivateEntryFilePath(); // bolleinhalber neuen Pfad holen
            if (gotFilePath)
                MsgBoxes.Info("Wir haben eine neue Kalenderdatei [" + Global.BasicSetup.SpecialEntryFilePath + "] !");   
        }
        private void HandleChangeCalFileCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        
        private void HandleNewEntryExecuted(object sender, ExecutedRoutedEventArgs e)
        {
			// With no groups at all, the user is led to create one first. If _calEntryData still
			// has no group afterwards, nothing is done.
			if (_allGroups.Count == 0) // wenn keine Gruppen vorhanden eine neue anlegen
			{
				HandleNewGroupExecuted(null, null);
				if (_calEntryData.Groups.Count == 0)  // keine neue angelegt
					return;
			}

            Entry entryToEdit = null;
            
            // The default is today with DateTime.MinValue as the end date, which this code passes
            // wherever an entry has no end date.
            DateTime choosenFromDate = DateTime.Now.Date;
            DateTime choosenToDate = DateTime.MinValue;

            // The first selected row gives the start date. An end date is set only for a connected
            // selection of more than one row, from the last selected row.
            int selCnt = _selectedCalRows.Count;
            if (selCnt > 0)
                choosenFromDate = (_selectedCalRows[0]).Date;

            if (SelectionCompact() && selCnt > 1)
                choosenToDate = _selectedCalRows.Last().Date;
    

            // The group for the new entry, in order: the group selector that raised the command (e
            // is null when called from code), then the last selected group if writable, then the
            // first selected group if writable, and otherwise the first of all groups.
            Group newEntriesGroup = null;
            GroupSelectorUC groupSelUC = null;
            if (e != null)
                groupSelUC = e.Source as GroupSelectorUC;

            if (groupSelUC != null)
                newEntriesGroup = _calEntryData[(int)groupSelUC.Tag];
            else            
            {
                if (_lastSelectedGroup != null && _lastSelectedGroup.IsWritable)
                    newEntriesGroup = _lastSelectedGroup;
                else
                    if (_selGroups.Count > 0 && _selGroups[0].IsWritable)
                        newEntriesGroup = _selGroups[0];
                    else
                        newEntriesGroup = _allGroups[0];
            }

            entryToEdit = new Entry(newEntriesGroup,
                                  choosenFromDate.Date,
                                  choosenToDate,
                                  String.Empty, String.Empty);
             
            _dlgNewOrEditEntry = new NewOrEditEntryDlg(entryToEdit, _calEntryData, GetDaySelectionKind(), false, _firstEntryChar);
            _dlgNewOrEditEntry.ShowDialog();
    
             // Nothing is stored unless the dialog returned entries together with an entry that
             // has a group.
             if (_dlgNewOrEditEntry.Entries.Count > 0 && _dlgNewOrEditEntry.Entry != null && _dlgNewOrEditEntry.Entry.Group != null)
             {
                // A single appointment is either stored as one period over the connected selection
                // or copied onto each selected row, keeping the time of day from the dialog; with
                // no row selected it is stored once on the dialog's date.
                if (_dlgNewOrEditEntry.Entries.Count == 1 && _dlgNewOrEditEntry.Entry.Group.Kind == Group.Kinds.Termin)
                {
                    Entry entryTmp = _dlgNewOrEditEntry.Entries[0];
                    if (SelectionCompact() && _dlgNewOrEditEntry.UsePeriod)
                    {
                        _calEntryData.AddEntry(new Entry(entryTmp.Group, entryTmp.Date, entryTmp.ToDate,
                                                               entryTmp.Name, entryTmp.Comment,
                                                               entryTmp.AlarmLevel, entryTmp.TextmarkerValue));
                    }
                    else if (_selectedCalRows.Count > 0)
                    {
                        string  rawPrefix = string.Empty;
                        string rawPostFix = string.Empty;
                        int autonum = -1;
                        string newName;

                        // With automatic numbering, the name is split around a number. When none
                        // is found, "-" is appended to the prefix and counting starts at 1, so
                        // "Course" on 3 rows gives "Course-1", "Course-2" and "Course-3". A number
                        // that is found is counted on from.
                        if (_dlgNewOrEditEntry.IsAutoNumerationSet)
                        {
                            Util.ExtractNumber(entryTmp.Name,  out rawPrefix, out autonum, out rawPostFix);
                            if (autonum == -1)
                            {
                                rawPrefix += "-";
                                autonum = 1;
                            }
                        }

                        foreach (CalRowVM calRowVM in _selectedCalRows)
                        {
                            // Date from the selected row, time of day from the dialog's entry.
                            DateTime fromDt = new DateTime(calRowVM.Date.Year, calRowVM.Date.Month, calRowVM.Date.Day, entryTmp.Date.Hour, entryTmp.Date.Minute, entryTmp.Date.Second);
                            if (!_dlgNewOrEditEntry.IsAutoNumerationSet)
                                newName = entryTmp.Name;
                            else
                            {
                                newName = String.Format("{0}{1}{2}", rawPrefix, autonum.ToString(), rawPostFix);
                                autonum++;
                            }

                            _calEntryData.AddEntry(new Entry(entryTmp.Group, fromDt, DateTime.MinValue,
                                                           newName, entryTmp.Comment,
                                                           entryTmp.AlarmLevel, entryTmp.TextmarkerValue));
                        }
                    }
                    else
                    {
                        _calEntryData.AddEntry(new Entry(entryTmp.Group, entryTmp.Date, DateTime.MinValue,
                                                               entryTmp.Name, entryTmp.Comment,
                                                               entryTmp.AlarmLevel, entryTmp.TextmarkerValue));
                    }
                }
                else
                {
                    // A birthday is refused when more than one row is selected, and nothing is
                    // added. Otherwise every entry from the dialog is added as it is.
                    if (_selectedCalRows.Count > 1 && _dlgNewOrEditEntry.Entry.Group.Kind == Group.Kinds.Birthday)
                        MsgBoxes.Warning(TG.get("Msg_HavyBirthTooOnlyOneDay"), TG.get("Gen_Hint"));
                    else
                        foreach (Entry entryTmp in _dlgNewOrEditEntry.Entries)
                            _calEntryData.AddEntry(entryTmp);
                }

                if (_dlgNewOrEditEntry.NewGroupCreated)
                    CreateGroupSelectorsUCs();

                // If the group of the new entries is hidden, it is selected, so the new entries
                // are shown.
                Group gr = _dlgNewOrEditEntry.Entries[0].Group;
                if (!_selGroups.Contains(gr))
                {
                    gr.IsSelected = true; 
                    _selGroups.Add(gr);
                    DoUpdateGroupSelectors();
                }
				DoUpdateCalendar();

                // The selection is rebuilt after DoUpdateCalendar has refilled the rows, so
                // entries just added on selected rows count as selected.
                _selEntries.Clear();
                foreach (CalRowVM calRowVM in _selectedCalRows)
                    _selEntries.AddRange(calRowVM.Entries);

                // Remembered as the first choice of group for the next new entry.
                _lastSelectedGroup = _dlgNewOrEditEntry.Entries[0].Group;

            }
        }
        private void HandleNewEntryCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;

            GroupSelectorUC groupSelUC = e.Source as GroupSelectorUC;
            // From a group selector, the command is enabled only for a writable group.
            if (groupSelUC != null) // Wenn die Anfrage von einem GroupSelectorUC kommt
            {
                Group gr = groupSelUC.Group;
                e.CanExecute = gr.IsWritable;
            }           
        }

        private void HandleEditEntryExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Editing needs a last selected row that holds exactly one entry; each other case
            // shows its own hint.
            if (_lastSelectedCalRow == null)
            {
                MsgBoxes.Warning(TG.get("Msg_PlsSelectACalLine"), TG.get("Gen_Hint"));
                return;
            }
            if (_lastSelectedCalRow.Entries.Count == 0)
            {
                MsgBoxes.Warning(TG.get("Msg_PlsSelectACalLineWithEntry"), TG.get("Gen_Hint"));
                return;
            }

            if (_lastSelectedCalRow.Entries.Count > 1)
            {
                MsgBoxes.Warning(TG.get("Msg_LineHasMoreThan1Entry"), TG.get("Gen_Hint"));
                return;
            }

            Entry ent = _lastSelectedCalRow.Entries[0];
            HandleEditEntry(ent);
        }

		// dieser Code für CalendarWdw und CalendarToRTFWdw gemeinsam
        public Entry HandleEditEntry(Entry pEntryToEdit)
        {
            // Returns the new entry after an edit, the removed entry after a delete, or null when
            // the edit is cancelled, fails or leaves nothing changed.
            Entry selectedEntry = null;

            // For a group stored on disk, the calendar is reloaded first so the edit works on the
            // file's current content. The entry is then looked up again, because the old object is
            // no longer in the reloaded lists. After that, the group's lock file is written.
            if (pEntryToEdit.Group.IsDiskGroup)
            {
				DoRefreshCalendar();
                pEntryToEdit = _calEntryData.SearchEqualEntry(pEntryToEdit); // wichtig!
				if (pEntryToEdit == null)
				{
					MsgBoxes.Warning(TG.get("Msg_CantFindEntryToEdit"), TG.get("Gen_Trouble"));
					return selectedEntry;
				}

                // Öffentliche Gruppe sperren und evtl entsperren
                bool gotTheLock = pEntryToEdit.Group.PublGrFiInfo.WriteGroupLockFile();
                // If the group is locked by someone else, answering Yes gives up and returns null;
                // any other answer removes the lock unconditionally and writes its own. Any other
                // lock error shows the group's error text and returns null.
                if (!gotTheLock)
                {
                    if (pEntryToEdit.Group.PublGrFiInfo.ErrorText == "LOCKED")
                    {
                            MessageBoxResult mbxResult = MsgBoxes.Question(TG.get("Msg_GroupLocked_TryAgain_UnLock"), TG.get("Gen_Trouble"));
                            if (mbxResult == MessageBoxResult.Yes)
                                return null;
                            else
                            {
                        	    pEntryToEdit.Group.PublGrFiInfo.RemoveLock(true);  // unconditionally remove the lock
                                pEntryToEdit.Group.PublGrFiInfo.WriteGroupLockFile();
                            }
                    }
                    else
                    {
                        MsgBoxes.Error(pEntryToEdit.Group.ErrorText, TG.get("Gen_Error"));
                        return selectedEntry;
                    }
                }
            }

            // Entries of groups that are not writable open in a read-only dialog.
            bool dlgIsReadOnly = !(pEntryToEdit.Group.IsWritable); 
            _dlgNewOrEditEntry = new NewOrEditEntryDlg(pEntryToEdit, _calEntryData, DaySelectionKind.Single, dlgIsReadOnly);
            _dlgNewOrEditEntry.ShowDialog();

             // wenn die Gruppe eine öffentliche Gruppe ist, dann entferne den Sperrvermerk
             if (pEntryToEdit.Group.IsDiskGroup)
                pEntryToEdit.Group.PublGrFiInfo.RemoveLock(false);

            // The dialog's Entry is null when nothing was saved, for example after a cancel or a
            // delete.
            Entry newEntry = _dlgNewOrEditEntry.Entry;

            if (newEntry != null)
            {
                selectedEntry = newEntry;
                _calEntryData.ReplaceEntry(pEntryToEdit, newEntry);

                // The selection list is updated in place, so it holds the new object instead of
                // the replaced one.
                int iSelEntry = _selEntries.IndexOf(pEntryToEdit);  // Ist der edierte Entry ein selektierter ?
                if (iSelEntry >= 0)  // ja, dann ersetze in der Selectiosliste
                    _selEntries[iSelEntry] = newEntry;

                // For the begin or end of a period, the old entry's partner takes over the new
                // name and alarm level; its dates are left as they are.
                if (newEntry.IsBeginOfPeriod || newEntry.IsEndOfPeriod)
                {
                    Entry partnerEntryToReplaceOrMove = pEntryToEdit.PartnerEntry;
                    if (partnerEntryToReplaceOrMove != null)
                    {
                        partnerEntryToReplaceOrMove.Name = newEntry.Name;
                        partnerEntryToReplaceOrMove.AlarmLevel = newEntry.AlarmLevel;
                    }
                }

                bool recreate = false;
                // Reminders are moved from the old entry ID to the new one.
                Global.AlarmJobs.ModifyEntryReminders(pEntryToEdit.ID, newEntry.ID);
				DoUpdateCalendar();
                if (_dlgNewOrEditEntry.NewGroupCreated || recreate)
                    CreateGroupSelectorsUCs();

                // If the edited entry's group is hidden, it is selected so the entry stays
                // visible.
                if (!newEntry.Group.IsSelected)
                {
                    newEntry.Group.IsSelected = true;
                    _selGroups.Add(newEntry.Group);
                    DoUpdateGroupSelectors();
                }
            }
            else
                if (_dlgNewOrEditEntry.EntryDeleted)
                {
                    // Deleting an appointment that lies in the future asks once more; answering No
                    // keeps it and returns null. Past appointments and other kinds are removed
                    // without asking again.
                    if (pEntryToEdit.Group.Kind == Group.Kinds.Termin)
                       if (pEntryToEdit.Date > DateTime.Now)
                            if (MsgBoxes.Question(TG.get("Msg_QstReallyDeleteEntry", pEntryToEdit.Name), TG.get("Gen_BetterAsked")) == MessageBoxResult.No)
                                return null;

                    selectedEntry = pEntryToEdit;
                    _calEntryData.RemoveEntry(pEntryToEdit);
                    _selEntries.Remove(pEntryToEdit);
                    DoUpdateCalendar();
                }
        
            return selectedEntry;
        }

        private void HandleEditEntryCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
             // Enabled only when exactly one entry is selected and its group is writable.
             e.CanExecute = _selEntries != null && _selEntries.Count == 1 && _selEntries[0].Group.IsWritable;
        }
        private void HandleDeleteEntryExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            int selEntryCnt = RealSelectedEntryCount();
            if (selEntryCnt == 0)
            {
                MsgBoxes.Warning(TG.get("Msg_PlsSelectEntryToDelete"), TG.get("Gen_Hint"));
                return;
            }

            // The question is skipped only for a single appointment in the past; in every other
            // case it asks, naming the first selected entry.
            if (!(selEntryCnt == 1  && _selEntries[0].Group.Kind == Group.Kinds.Termin && _selEntries[0].Date < DateTime.Now))
                 if (MsgBoxes.Question(TG.get("Msg_QstReallyDeleteEntry", _selEntries[0].Name), TG.get("Gen_BetterAsked")) == MessageBoxResult.No)
                    return;

            // Every entry in _selEntries is removed, and the selection is then emptied.
            foreach (Entry entry in _selEntries)
                _calEntryData.RemoveEntry(entry);
            _selEntries.Clear();
            DoUpdateCalendar();
        }
        private void HandleDeleteEntryCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _selEntries != null && _selEntries.Count == 1 && _selEntries[0].Group.IsWritable;
        }

        /// <summary>
        /// Asks once, naming the entry when there is one and giving the count otherwise. It then
        /// removes every entry on the selected rows whose group is writable, whether or not that
        /// entry is in _selEntries.
        /// </summary>
        private void HandleDeleteEntriesExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            int selEntryCnt = RealSelectedEntryCount();
            string msgTxt = selEntryCnt == 1 ? TG.get("Msg_QstReallyDeleteEntry", _selEntries[0].Name) :
                  TG.get("Msg_QstReallyDelete", selEntryCnt.ToString() + " " + TG.get("Gen_Entries") + " ");

            if (MsgBoxes.Question(msgTxt, TG.get("Gen_BetterAsked")) == MessageBoxResult.No)
            return;

            foreach (CalRowVM calRowVM in _selectedCalRows)
            {
                foreach (Entry entry in calRowVM.Entries)
                {
                    if (entry.Group.IsWritable)
                    {
                        _calEntryData.RemoveEntry(entry);
                        _selEntries.Remove(entry);
                    }
                }
            }
            DoUpdateCalendar();
        }
        private void HandleDeleteEntriesCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            int delCnd = 0;
            if (_selEntries != null && _selEntries.Count > 0)
                delCnd = _selEntries.Where(en => en.Group.IsWritable).ToList().Count();
             
            e.CanExecute = delCnd > 0;
            return;
        }

        private void HandleUseTextmarkerExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Gives every entry on the selected rows the current highlight colour. Writable
            // entries, and their period partners, change only when the colour differs. A group
            // stored on disk is written at once, while a change to an own group only raises
            // DataChanged. For groups that are not writable, the marking is recorded in the
            // group's file info, both for the entry and its partner, and is saved once at the end.
            int ownEntryCnt = 0;
            int publEntryCnt = 0;

            foreach (CalRowVM calRowVM in _selectedCalRows)
            {
                foreach (Entry entry in calRowVM.Entries)
                {
                    if (entry.Group.IsWritable)
                    {
                        if (entry.TextmarkerValue != Global.ColorSetup.CurTextmarkerColorIdx)
                        {
                            entry.TextmarkerValue = Global.ColorSetup.CurTextmarkerColorIdx;
                            if (entry.PartnerEntry != null)
                                entry.PartnerEntry.TextmarkerValue = Global.ColorSetup.CurTextmarkerColorIdx;                          
                        }

                        // eventuell Eintrag in den Gruppen schreiben (beim Beenden aber auch )  
                        if (entry.Group.IsDiskGroup)
                            entry.Group.WriteToFile();
                        else
                            ownEntryCnt++;
                    }
                    else
                    {
                        // mit Namen in die publFI-Gruppen-Infos schreiben
                        entry.Group.PublGrFiInfo.AddMarkedEntry(entry, Global.ColorSetup.CurTextmarkerColorIdx);
                        entry.TextmarkerValue = Global.ColorSetup.CurTextmarkerColorIdx;
                        if (entry.PartnerEntry != null)
                        {
                            entry.Group.PublGrFiInfo.AddMarkedEntry(entry.PartnerEntry, Global.ColorSetup.CurTextmarkerColorIdx);
                            entry.PartnerEntry.TextmarkerValue = entry.TextmarkerValue;
                        }
                        publEntryCnt++;
                    }
                }
            }

            // DataChanged is set once for all changed own entries; those are written by the next
            // WriteToEntryFile.
            if (ownEntryCnt > 0)  
                _calEntryData.DataChanged = true;

            // The file infos of the groups that are not writable are saved together, once, after
            // all the rows.
            if (publEntryCnt > 0)
                Global.PublicGroupFileInfos.SaveToXMLFile();

             DoUpdateCalendar();
        }
        private void HandleUseTextmarkerCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _selEntries != null && _selEntries.Count > 0;
        }

        /// <summary>
        /// Each of the four commands passes one fixed highlight colour to SetTextmarkerColor.
        /// </summary>
        private void HandleSetTextmarkerColor1Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SetTextmarkerColor(Consts.TM.Yellow);
        }
        private void HandleSetTextmarkerColor2Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SetTextmarkerColor(Consts.TM.Green);
        }
        private void HandleSetTextmarkerColor3Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SetTextmarkerColor(Consts.TM.Orange);
        }
        private void HandleSetTextmarkerColor4Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SetTextmarkerColor(Consts.TM.Blue);
        }
        private void HandleSetTextmarkerColor1CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _selEntries != null && _selEntries.Count > 0;
        }

    }
}
