using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Calendar1.Constants;
using Calendar1.Entities;
using Calendar1.Utilities;
using Calendar1.Windows;
using Calendar1.Windows.ViewModel;
using PrivoVan;

namespace Calendar1.UserControls
{
    /// <summary>
    /// One month column of the calendar window: the header of its MonthCalDataVM over a DataGrid
    /// with one CalRowVM row per day. Selection, double-click, arrow keys and drag and drop are
    /// passed on to the window through the delegates given to the constructor.
    /// </summary>
    public partial class MonthCalendarUC : UserControl
    {
        #region Fields
        private int _index;
        private double _colWidth;
        private MonthCalDataVM _monthCalData;
        private CalRowsSelectedEH _rowsSelected;
        private CalRowSelectedEH _rowDoubleClick;
        private DragNDropStartEH _dragStart;
        private CalRowDroppedEH _dropped;
        private CursorMoveEH _cursorMove;

        /// <summary>
        /// While set, SelectionChanged events come from code; the change is reported once, from
        /// the selection taken before (_selBeforeCode) to the one after.
        /// </summary>
        private bool _selectionByCode;
        private List<CalRowVM> _selBeforeCode;

        private Point _dragStartPoint;
        private CalRowVM _dragStartRow;
        private DataGridCell _dropAimCell;
        #endregion

        #region Properties
        /// <summary>
        /// A day can be dragged only while this is set. Every mouse press in a month column sets
        /// it; GroupColorSelectDlg clears it when it hands the focus back to the window while the
        /// mouse button may still be down.
        /// </summary>
        public static bool DragNDropAllowed { get; set; }

        /// <summary>
        /// Position of the column in the window, 0 for the first.
        /// </summary>
        public int Index { get { return _index; } }

        /// <summary>
        /// Month shown, January = 1; 0 before SetData.
        /// </summary>
        public int Month { get { return _monthCalData != null ? _monthCalData.Month : 0; } }
        #endregion

        /// <summary>
        /// pPrintUserSettings is set when the column is built for printing; pDragStart, pDropped
        /// and pCursorMove are null then.
        /// </summary>
        public MonthCalendarUC(int pIndex, double pColWidth, PrintUserSettings pPrintUserSettings,
                               CalRowsSelectedEH pRowsSelected, CalRowSelectedEH pRowDoubleClick,
                               DragNDropStartEH pDragStart, CalRowDroppedEH pDropped, CursorMoveEH pCursorMove)
        {
            InitializeComponent();
            _index = pIndex;
            _colWidth = pColWidth;
            _rowsSelected = pRowsSelected;
            _rowDoubleClick = pRowDoubleClick;
            _dragStart = pDragStart;
            _dropped = pDropped;
            _cursorMove = pCursorMove;
            _selectionByCode = false;

            // A printed column takes the print font for its header as well as for its rows.
            if (pPrintUserSettings != null && pPrintUserSettings.IsBigFont)
                lblHeader.FontSize = Consts.BigFontSize;
            dgrDays.AllowDrop = (_dropped != null);
        }

        #region Data
        public void SetData(MonthCalDataVM pMonthCalData)
        {
            _monthCalData = pMonthCalData;
            DataContext = pMonthCalData;
            // The same rows only need their own change notifications; new rows replace the old
            // ones and with them the selection, which is reported as made by code.
            if (dgrDays.ItemsSource != pMonthCalData.Days)
            {
                BeginCodeSelection();
                dgrDays.UnselectAll();
                dgrDays.ItemsSource = pMonthCalData.Days;
                EndCodeSelection(false, false);
            }
            SetHeaderText(ActualWidth > 0 ? ActualWidth : _colWidth);
        }

        /// <summary>
        /// The full month name when it fits the column width, else the short one.
        /// </summary>
        private void SetHeaderText(double pWidth)
        {
            string text = _monthCalData.MonthName.Trim() + " " + _monthCalData.Year;
            double needed = Util.GetTextWidth(text, lblHeader) + lblHeader.Padding.Left + lblHeader.Padding.Right;
            if (needed > pWidth)
                text = _monthCalData.MonthShortName.Trim() + " " + _monthCalData.Year;
            lblHeader.Content = text;
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged && _monthCalData != null)
                SetHeaderText(e.NewSize.Width);
        }

        /// <summary>
        /// The DataGrid's own scroll viewer would swallow the wheel; it goes on to the window's
        /// month scroller instead.
        /// </summary>
        private void UserControl_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            UIElement parent = Parent as UIElement;
            if (e.Handled || parent == null) return;
            e.Handled = true;
            MouseWheelEventArgs wheelArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            wheelArgs.RoutedEvent = UIElement.MouseWheelEvent;
            wheelArgs.Source = this;
            parent.RaiseEvent(wheelArgs);
        }

        /// <summary>
        /// The day row that holds the element, or null outside the rows.
        /// </summary>
        private CalRowVM RowAt(object pElement)
        {
            DependencyObject element = pElement as DependencyObject;
            DataGridRow dgRow = element == null ? null : ItemsControl.ContainerFromElement(dgrDays, element) as DataGridRow;
            return dgRow == null ? null : dgRow.Item as CalRowVM;
        }
        #endregion

        #region Selection
        /// <summary>
        /// Selection by code: the rows pFrom to pTo (0-based, both included) become the selection
        /// of this column.
        /// </summary>
        public void SelectFromTo(int pFrom, int pTo)
        {
            if (_monthCalData == null) return;
            BeginCodeSelection();
            for (int i = 0; i < _monthCalData.Days.Count; i++)
            {
                CalRowVM row = _monthCalData[i];
                if (i >= pFrom && i <= pTo)
                {
                    if (!dgrDays.SelectedItems.Contains(row)) dgrDays.SelectedItems.Add(row);
                }
                else
                {
                    dgrDays.SelectedItems.Remove(row);
                }
            }
            EndCodeSelection(false, false);
        }

        public void SelectFrom(int pFrom)
        {
            if (_monthCalData != null) SelectFromTo(pFrom, _monthCalData.Days.Count - 1);
        }

        public void SelectTo(int pTo)
        {
            SelectFromTo(0, pTo);
        }

        /// <summary>
        /// Every row is reported as added: the window's select-all command empties its selection
        /// before.
        /// </summary>
        public void SelectAll()
        {
            BeginCodeSelection();
            _selBeforeCode.Clear();
            dgrDays.SelectAll();
            EndCodeSelection(false, false);
        }

        public void DeSelectRows()
        {
            BeginCodeSelection();
            dgrDays.UnselectAll();
            EndCodeSelection(false, false);
        }

        /// <summary>
        /// The cursor step of the arrow keys (pDay 1-based; a day the month lacks, like the 31st,
        /// becomes its last day): the day gets the selection and the keyboard focus, with Shift it
        /// is added to the selection. Reported as made by the user with an arrow key.
        /// </summary>
        public void SelectSingleDay(int pDay)
        {
            if (_monthCalData == null) return;
            int idx = Math.Min(Math.Max(pDay, 1), _monthCalData.Days.Count) - 1;
            CalRowVM row = _monthCalData[idx];

            BeginCodeSelection();
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == 0) dgrDays.UnselectAll();
            if (!dgrDays.SelectedItems.Contains(row)) dgrDays.SelectedItems.Add(row);
            dgrDays.CurrentCell = new DataGridCellInfo(row, dgrDays.Columns[0]);
            DataGridCell cell = dgrDays.GetCell(idx, 0);
            if (cell != null) cell.Focus();
            EndCodeSelection(true, true, row);
        }

        private void BeginCodeSelection()
        {
            _selectionByCode = true;
            _selBeforeCode = dgrDays.SelectedItems.OfType<CalRowVM>().ToList();
        }

        /// <summary>
        /// pCursorRow is reported as added even when it was selected before: with Shift it ends
        /// the range, which may shrink to it.
        /// </summary>
        private void EndCodeSelection(bool pArrowKey, bool pDoneByUser, CalRowVM pCursorRow = null)
        {
            _selectionByCode = false;
            List<CalRowVM> selNow = dgrDays.SelectedItems.OfType<CalRowVM>().ToList();
            List<CalRowVM> added = selNow.Except(_selBeforeCode).ToList();
            List<CalRowVM> removed = _selBeforeCode.Except(selNow).ToList();
            if (pCursorRow != null && !added.Contains(pCursorRow)) added.Add(pCursorRow);
            if (added.Count > 0 || removed.Count > 0)
                RaiseRowsSelected(added, removed, pArrowKey, pDoneByUser);
        }

        private void RaiseRowsSelected(List<CalRowVM> pAdded, List<CalRowVM> pRemoved, bool pArrowKey, bool pDoneByUser)
        {
            if (_rowsSelected == null) return;
            bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) > 0;
            bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) > 0;
            _rowsSelected(_index, pAdded, pRemoved, pArrowKey, ctrl, shift, pDoneByUser);
        }

        private void dgrDays_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_selectionByCode) return;
            RaiseRowsSelected(e.AddedItems.OfType<CalRowVM>().ToList(), e.RemovedItems.OfType<CalRowVM>().ToList(), false, true);
        }

        private void dgrDays_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CalRowVM row = RowAt(e.OriginalSource);
            if (row != null && _rowDoubleClick != null) _rowDoubleClick(row);
        }

        /// <summary>
        /// The arrow keys move the cursor through the window, which may pass it on to the
        /// neighbouring column; the DataGrid does not move it itself.
        /// </summary>
        private void dgrDays_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_cursorMove == null) return;
            Direction direction;
            switch (e.Key)
            {
                case Key.Left: direction = Direction.Left; break;
                case Key.Right: direction = Direction.Right; break;
                case Key.Up: direction = Direction.Up; break;
                case Key.Down: direction = Direction.Down; break;
                default: return;
            }
            CalRowVM row = (dgrDays.CurrentItem as CalRowVM) ?? (dgrDays.SelectedItem as CalRowVM);
            if (row == null) return;
            e.Handled = true;
            _cursorMove(_index, row, direction);
        }
        #endregion

        #region Drag and drop
        /// <summary>
        /// A press on a day that is selected already and has entries may start a drag of the
        /// day; from any other day the mouse selects as usual.
        /// </summary>
        private void dgrDays_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragNDropAllowed = true;
            _dragStartPoint = e.GetPosition(dgrDays);
            CalRowVM row = RowAt(e.OriginalSource);
            _dragStartRow = (row != null && row.Entries.Count > 0 && dgrDays.SelectedItems.Contains(row)) ? row : null;
        }

        private void dgrDays_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_dragStart == null || _dragStartRow == null || !DragNDropAllowed) return;
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                _dragStartRow = null;
                return;
            }
            Vector moved = e.GetPosition(dgrDays) - _dragStartPoint;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance) return;

            CalRowVM row = _dragStartRow;
            _dragStartRow = null;
            // Ctrl at the start copies the entries of the day, else they are moved.
            DragDropEffects effects = (Keyboard.Modifiers & ModifierKeys.Control) > 0 ? DragDropEffects.Copy : DragDropEffects.Move;
            _dragStart(row, effects);
            DragDropEffects result = DragDrop.DoDragDrop(dgrDays, new DataObject(typeof(CalRowVM), row), DragDropEffects.Copy | DragDropEffects.Move);
            // A drag that ended nowhere must not leave the window holding the dragged day.
            if (result == DragDropEffects.None) _dragStart(null, DragDropEffects.None);
        }

        /// <summary>
        /// Copy with Ctrl, else move, as far as the drag source allows it.
        /// </summary>
        private DragDropEffects DropEffects(DragEventArgs e)
        {
            DragDropEffects effects = (e.KeyStates & DragDropKeyStates.ControlKey) != 0 ? DragDropEffects.Copy : DragDropEffects.Move;
            if ((e.AllowedEffects & effects) == 0)
                effects = e.AllowedEffects & (DragDropEffects.Copy | DragDropEffects.Move);
            return effects;
        }

        /// <summary>
        /// A day dragged from a month column or an entry dragged from DayViewDlg can be dropped
        /// on a day.
        /// </summary>
        private void dgrDays_DragOver(object sender, DragEventArgs e)
        {
            CalRowVM row = RowAt(e.OriginalSource);
            bool isOurData = e.Data.GetDataPresent(typeof(CalRowVM)) || e.Data.GetDataPresent(typeof(Entry));
            e.Effects = (row != null && isOurData && _dropped != null) ? DropEffects(e) : DragDropEffects.None;
            MarkDropAim(e.Effects != DragDropEffects.None ? row : null);
            e.Handled = true;
        }

        private void dgrDays_DragLeave(object sender, DragEventArgs e)
        {
            MarkDropAim(null);
        }

        private void dgrDays_Drop(object sender, DragEventArgs e)
        {
            MarkDropAim(null);
            CalRowVM row = RowAt(e.OriginalSource);
            bool isOurData = e.Data.GetDataPresent(typeof(CalRowVM)) || e.Data.GetDataPresent(typeof(Entry));
            if (row == null || !isOurData || _dropped == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            e.Effects = DropEffects(e);
            e.Handled = true;
            // A day arrives without an entry: the window takes the day from the drag start.
            Entry entry = e.Data.GetDataPresent(typeof(Entry)) ? e.Data.GetData(typeof(Entry)) as Entry : null;
            _dropped(row, entry, e.Effects);
        }

        /// <summary>
        /// Colours the text cell of the day a drop would land on; null clears the mark.
        /// </summary>
        private void MarkDropAim(CalRowVM pRow)
        {
            DataGridCell cell = null;
            if (pRow != null)
                cell = dgrDays.GetCell(dgrDays.ItemContainerGenerator.ContainerFromItem(pRow) as DataGridRow, 1);
            if (cell == _dropAimCell) return;
            if (_dropAimCell != null) _dropAimCell.ClearValue(DataGridCell.BackgroundProperty);
            _dropAimCell = cell;
            if (_dropAimCell != null) _dropAimCell.Background = Consts.IsPossibleDropAimColor;
        }
        #endregion
    }
}
