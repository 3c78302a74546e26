/*
 * Shows the calendar's groups as tabs, each holding a list box of that group's entries for one
 * displayed year. From there the user can add, edit, delete and deactivate entries, add or delete
 * groups, open the entry file in an editor, and search within the current tab. The constructor
 * creates routed commands with key gestures and binds them to handlers, then UpdateWindow rebuilds
 * every tab from CalEntryData after year, sort or data changes. A tab change sets _selectedGroup
 * and _curLbx, which the handlers and helpers read, and loads a group's entries if they are still
 * missing. Each list item keeps its DisplayEntry in Tag, and search state persists between Find,
 * Find next/previous and de-highlighting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using Calendar1.Data;
using Calendar1.Entities;
using Calendar1.Constants;
using Calendar1.Utilities;
using Calendar1.Windows;
using Calendar1.Dialogs;
using PrivoVan;
using Calendar1.Handler;

namespace Calendar1
{
  public partial class GroupTabsWdw : Window
  {
    // Data containg Members
    private CalEntryData _calEntryData;       //the class containing the functions to read in entries and more
    /// <summary>
    /// Read-only access to the data object handed to the constructor; the handlers below change it
    /// in place through AddEntry, RemoveEntry, DeleteGroup and the other calls.
    /// </summary>
    public CalEntryData CalEntryData { get { return _calEntryData; } }

    /// <summary>
    /// Year whose entries are shown; the year buttons step it by one, and every rebuild passes it
    /// to Group.CreateDisplayEntries.
    /// </summary>
    private int _displayYear; 

    /// <summary>
    /// Current sort key; clicking the radio button of the active key toggles the direction,
    /// clicking another key switches to it and resets the direction to Up.
    /// </summary>
    private SortBy _sortBy;
    private SortDir _sortDir;
    private Group _selectedGroup;
    private ListBox _curLbx;      // points to one of the Listboxes in the TabControl/TabItems
    /// <summary>
    /// Filled by HandleSearchCmdExecuted with the current tab's entries, starting at the selected
    /// item and wrapping around, then handed to Searcher.
    /// </summary>
    private List<Entry> _curEntryList;    // EntryList of the currently selected TabItems   

    /// <summary>
    /// Looked up once per constructor call from the window resources and set as background on every
    /// list box built later.
    /// </summary>
    private static LinearGradientBrush _listBoxLGB;

    // Set when changes were written or the entry file reloaded here (new group objects): the caller
    // must show the groups anew
    private bool _writtenOrReloaded;

    // Flag indicating if there are unsaved changes in the Group, or changes written or reloaded here
    public bool DataChanged
    {
      get
      {
        // A null data object counts as unchanged, so only the local written/reloaded flag can make
        // this true then.
        return _writtenOrReloaded || (_calEntryData != null ? _calEntryData.DataChanged : false);
      }
    }

    // Commands
    private static RoutedUICommand _editEntry;
    private static RoutedUICommand _newEntry;
    private static RoutedUICommand _deleteEntry;
    private static RoutedUICommand _deleteEntries;
    private static RoutedUICommand _deActivateEntry;
    private static RoutedUICommand _newGroup;
    private static RoutedUICommand _deleteGroup;
    private static RoutedUICommand _openTextFile;
    private static RoutedUICommand _searchCmd;
    private static RoutedUICommand _searchOnForwCmd;
    private static RoutedUICommand _searchOnBackwCmd;
    private static RoutedUICommand _deHighlightMatchesCmd;

    /// <summary>
    /// The static fields behind these properties are reassigned by every constructor call, so they
    /// return the command objects created by the most recently constructed window.
    /// </summary>
    public static RoutedUICommand EditEntry { get { return _editEntry; } }
    public static RoutedUICommand NewEntry { get { return _newEntry; } }
    public static RoutedUICommand DeleteEntry { get { return _deleteEntry; } }
    public static RoutedUICommand DeleteEntries { get { return _deleteEntries; } }
    public static RoutedUICommand DeActivateEntry { get { return _deActivateEntry; } }
    public static RoutedUICommand NewGroup { get { return _newGroup; } }
    public static RoutedUICommand DeleteGroup { get { return _deleteGroup; } }
    public static RoutedUICommand OpenTextFile { get { return _openTextFile; } }
    public static RoutedUICommand SearchCmd { get { return _searchCmd; } }
    public static RoutedUICommand SearchOnForwCmd { get { return _searchOnForwCmd; } }
    public static RoutedUICommand SearchOnBackwCmd { get { return _searchOnBackwCmd; } }
    public static RoutedUICommand DeHighlightMatchesCmd { get { return _deHighlightMatchesCmd; } }

    public GroupTabsWdw(CalEntryData pCalEntryData, Group pStartGroup)
      : this(pCalEntryData, pStartGroup, DateTime.Now.Year)
    {
    }

    /// <summary>
    /// Commands and their bindings are set up before InitializeComponent, size limits and sort
    /// state after it, and the tabs are built last by UpdateWindow once the data object and start
    /// index are known.
    /// </summary>
    public GroupTabsWdw(CalEntryData pCalEntryData, Group pStartGroup, int pDisplayYear)
    {
      // Commands anlegen
      _editEntry = new RoutedUICommand(TG.get("Cmd_EditEntry"), "EditEntry", typeof(GroupTabsWdw));
      // Enter runs the edit command on the selected entry; double-click reaches the same handler
      // directly.
      _editEntry.InputGestures.Add(new KeyGesture(Key.Enter));

      _newEntry = new RoutedUICommand(TG.get("Cmd_NewEntry"), "NewEntry", typeof(GroupTabsWdw));
      _newEntry.InputGestures.Add(new KeyGesture(Key.N, ModifierKeys.Control));

      _deleteEntry = new RoutedUICommand(TG.get("Cmd_DeleteEntry"), "DeleteEntry", typeof(GroupTabsWdw));
      _deleteEntry.InputGestures.Add(new KeyGesture(Key.Delete));

      _deleteEntries = new RoutedUICommand(TG.get("Cmd_DeleteEntries"), "DeleteEntries", typeof(GroupTabsWdw));

      _deActivateEntry = new RoutedUICommand(TG.get("Cmd_DeActivateEntry"), "DeActivateEntry", typeof(GroupTabsWdw));

      _newGroup = new RoutedUICommand(TG.get("Cmd_NewGroup"), "NewGroup", typeof(GroupTabsWdw));
      _newGroup.InputGestures.Add(new KeyGesture(Key.G, ModifierKeys.Control));

      _deleteGroup = new RoutedUICommand(TG.get("Cmd_DeleteGroup"), "DeleteGroup", typeof(GroupTabsWdw));

      _openTextFile = new RoutedUICommand(TG.get("Cmd_OpenCalFile"), "OpenTextFile", typeof(GroupTabsWdw));
      _openTextFile.InputGestures.Add(new KeyGesture(Key.K, ModifierKeys.Control));

      _searchCmd = new RoutedUICommand(TG.get("Cmd_Find"), "FindCmd", typeof(GroupTabsWdw));
      _searchCmd.InputGestures.Add(new KeyGesture(Key.F, ModifierKeys.Control));

      _searchOnForwCmd = new RoutedUICommand(TG.get("Cmd_FindNext"), "FindOnCmd", typeof(GroupTabsWdw));
      _searchOnForwCmd.InputGestures.Add(new KeyGesture(Key.F3, ModifierKeys.None));

      _searchOnBackwCmd = new RoutedUICommand(TG.get("Cmd_FindPrevious"), "FindOnPrevCmd", typeof(GroupTabsWdw));
      _searchOnBackwCmd.InputGestures.Add(new KeyGesture(Key.F3, ModifierKeys.Shift));

      _deHighlightMatchesCmd = new RoutedUICommand(TG.get("Cmd_DeHighlightMatches"), "DeHighlightMatches", typeof(GroupTabsWdw));
      _deHighlightMatchesCmd.InputGestures.Add(new KeyGesture(Key.Escape, ModifierKeys.None));

      // Bindings anlegen
      CommandBindings.Add(new CommandBinding(_editEntry, HandleEditEntryExecuted, HandleEditEntryCanExecute));
      CommandBindings.Add(new CommandBinding(_newEntry, HandleNewEntryExecuted, HandleNewEntryCanExecute));
      CommandBindings.Add(new CommandBinding(_deleteEntry, HandleEntryDeleteExecuted, HandleEntryDeleteCanExecute));
      // Deleting several entries shares the single-delete CanExecute, so both are enabled exactly
      // when a selected entry's group is writable.
      CommandBindings.Add(new CommandBinding(_deleteEntries, HandleEntriesDeleteExecuted, HandleEntryDeleteCanExecute));
      CommandBindings.Add(new CommandBinding(_deActivateEntry, HandleEntryDeactivatedExecuted, HandleEntryDeactivatedCanExecute));
      CommandBindings.Add(new CommandBinding(_newGroup, HandleNewGroupExecuted, HandleNewGroupCanExecute));
      CommandBindings.Add(new CommandBinding(_deleteGroup, HandleDeleteGroupExecuted, HandleDeleteGroupCanExecute));
      CommandBindings.Add(new CommandBinding(_openTextFile, HandleOpenTextFileExecuted, HandleOpenTextFileCanExecute));
      CommandBindings.Add(new CommandBinding(_searchCmd, HandleSearchCmdExecuted, HandleSearchCmdCanExecute));
      CommandBindings.Add(new CommandBinding(_searchOnForwCmd, HandleSearchOnForwCmdExecuted, HandleSearchOnCmdCanExecute));
      CommandBindings.Add(new CommandBinding(_searchOnBackwCmd, HandleSearchOnBackwCmdExecuted, HandleSearchOnCmdCanExecute));
      // Bound without a CanExecute handler, so this command is always enabled; with no active
      // matches its handler closes the window instead.
      CommandBindings.Add(new CommandBinding(_deHighlightMatchesCmd, HandleDeHighlightMatchesCmdExecuted));
      CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, HandleCloseExecuted));
      ApplicationCommands.Close.InputGestures.Add(new KeyGesture(Key.Escape));

      InitializeComponent();

      // Size limits follow the primary screen: a 1080-pixel-high screen gives MaxHeight 918 and
      // MinHeight 780.3, a 1920-pixel-wide screen gives MaxWidth 1440 and MinWidth 950.4.
      MaxHeight = SystemParameters.PrimaryScreenHeight * 0.85;
      MaxWidth = SystemParameters.PrimaryScreenWidth * 0.75;
      MinHeight = MaxHeight * 0.85;
      MinWidth = MaxWidth * 0.66;

      _displayYear = pDisplayYear;

      _sortBy = SortBy.Datum;
      _sortDir = SortDir.Up;

      // Checks the date button to match the Datum/Up state set just above.
      rbnSortDate.IsChecked = true;

      // Tab changes go to tbcPanel_SelectionChanged, which sets _selectedGroup and _curLbx for the
      // command handlers.
      tbcPanel.SelectionChanged += new SelectionChangedEventHandler(tbcPanel_SelectionChanged);


      if (pCalEntryData != null)
      {
        _calEntryData = pCalEntryData;
      }
      else
      {
        MsgBoxes.Error(TG.get("GroupView_msg_NoEntryData"), TG.get("GroupView_msgProbGrande") + " ... ");
      }

      // -1 means no start group, and IndexOf also returns -1 for a group not in the list;
      // UpdateWindow then keeps the current tab or falls back to the first.
      int startIdx = -1;
      if (pStartGroup != null)
        startIdx = _calEntryData.Groups.IndexOf(pStartGroup);

      _listBoxLGB = (LinearGradientBrush)this.FindResource("ListBoxLGB");

      // -1 in both marks that no search has run yet.
      _matchCount = _matchIndex = -1;

      UpdateWindow(startIdx);
    }

    /// <summary>
    /// Updates all existing TabItems and creates New TabItems if a new group was added.
    /// </summary>
    private void UpdateWindow(int pSelIdxStart)
    {
      // Update the Header with the current year and its color based on past, future or current year.
      lblYear.Content = _displayYear.ToString();
      if (_displayYear == DateTime.Now.Year)
        lblYear.Foreground = Consts.CurrentYearColor;
      else if (_displayYear < DateTime.Now.Year)
        lblYear.Foreground = Consts.PastYearColor;
      else
        lblYear.Foreground = Consts.FutureYearColor;

      // Remember the current selected item and listboxindex if any
      int currTabCtrlIdx = tbcPanel.SelectedIndex;
      // Read before the tabs are cleared, then restored below on _curLbx if it is still within
      // that list box's item count.
      int currLbIdx = _curLbx != null ? _curLbx.SelectedIndex : -1;

      // Clear Tabcontrol for refilling
      tbcPanel.Items.Clear();

      tbcPanel.IsManipulationEnabled = true;

      // BeginInit and EndInit bracket the whole refill, including the tab and item selection.
      tbcPanel.BeginInit();

      // Every group gets a new tab and list box, so earlier item selection and search highlighting
      // do not carry over; tab order equals the order of Groups, which index-based lookups
      // elsewhere depend on.
      foreach (Group g in _calEntryData.Groups)
      {
        TabItem tbi = new TabItem();
        tbi.Header = g.NameWithPrefix;
        ListBox lb = new ListBox();
        lb.Background = _listBoxLGB;
        lb.SelectionMode = SelectionMode.Extended;

        lb.ItemsSource = GroupToListBoxItems(g);

        tbi.Content = lb;

        tbcPanel.Items.Add(tbi);
      }

      // An explicit start index overrides the remembered tab; the constructor passes the start
      // group's index, all other callers pass -1.
      if (pSelIdxStart >= 0)
      {
        currTabCtrlIdx = pSelIdxStart;
      }

      if (currTabCtrlIdx >= 0 && currTabCtrlIdx < tbcPanel.Items.Count)
      {
        tbcPanel.SelectedIndex = currTabCtrlIdx;
      }
      else
      {
        // Out-of-range indices, such as -1 after a group deletion or a remembered index past the
        // last tab, fall back to the first tab.
        tbcPanel.SelectedIndex = 0;
      }

      if (currLbIdx >= 0 && currLbIdx < _curLbx.Items.Count)
        _curLbx.SelectedIndex = currLbIdx;


      tbcPanel.EndInit();

      tbcPanel.Focus();
    }


    /// <summary>
    /// Creates a List of ListboxItem to be used as Itemsource direktly for the Listbox.
    /// </summary>
    /// <param name="group"></param>
    /// <returns></returns>
    private List<ListBoxItem> GroupToListBoxItems(Group group)
    {
      List<ListBoxItem> result = new List<ListBoxItem>();
      // CreateDisplayEntries does the year selection and sorting; this method only wraps each
      // result in a styled item and keeps the order.
      DisplayEntry[] des = group.CreateDisplayEntries(_displayYear, _sortBy, _sortDir);
      foreach (DisplayEntry de in des)
      {
        result.Add(DisplayEntryToListboxItem(de));
      }
      return result;
    }

    /// <summary>
    /// Creates a ListboxItem with content and style from the DisplayEntry. Colors depending on the entry state are added.
    /// </summary>
    /// <param name="pDe"></param>
    /// <returns></returns>
    private ListBoxItem DisplayEntryToListboxItem(DisplayEntry pDe)
    {
      ListBoxItem result = new ListBoxItem();
      result.Content = pDe.DisplayText;
      result.Style = (Style)Resources["EntryStyleDefault"];
      // The first true flag decides the colour: current is red, next blue, round green, anything
      // else black; an entry both current and round is shown red.
      if (pDe.isCurrent)
      {
        result.Foreground = new SolidColorBrush(Colors.Red);
      }
      else if (pDe.isNext)
      {
        result.Foreground = new SolidColorBrush(Colors.Blue);
      }
      else if (pDe.isRound)
      {
        result.Foreground = new SolidColorBrush(Colors.Green);
      }
      else
      {
        result.Foreground = new SolidColorBrush(Colors.Black);
      }
      // The Tag is how selection, search, highlighting and deletion map an item back to its
      // DisplayEntry and Entry.
      result.Tag = pDe;
      return result;
    }
    #region EventHandler Code behind
    private void HandleCloseExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      Close();
    }

    private void mw_Closing(object sender, CancelEventArgs e)
    {
      // The Escape gesture the constructor added to the shared Close command is removed again.
      int n;
      if ((n = ApplicationCommands.Close.InputGestures.Count) > 0)
        ApplicationCommands.Close.InputGestures.RemoveAt(n - 1);
    }

    private void btnYearBackw_Click(object sender, RoutedEventArgs e)
    {
      // No bounds on the year; each step rebuilds all tabs for the new year and keeps the selected
      // tab.
      _displayYear--;
      UpdateWindow(-1);
    }

    private void btnYearForw_Click(object sender, RoutedEventArgs e)
    {
      _displayYear++;
      UpdateWindow(-1);
    }

    private void rbnSortDate_Click(object sender, RoutedEventArgs e)
    {
      // A click on the active key flips the direction, e.g. Datum/Up, then Datum/Down, then
      // Datum/Up; a click coming from another key starts at Up.
      if (_sortBy != SortBy.Datum)
      {
        _sortBy = SortBy.Datum;
        _sortDir = SortDir.Up;
      }
      else
      {
        _sortDir = _sortDir == SortDir.Up ? SortDir.Down : SortDir.Up;
      }

      UpdateWindow(-1);
    }

    private void rbnSortAge_Click(object sender, RoutedEventArgs e)
    {
      // Same toggle rule as the date button, for the Alter key.
      if (_sortBy != SortBy.Alter)
      {
        _sortBy = SortBy.Alter;
        _sortDir = SortDir.Up;
      }
      else
      {
        _sortDir = _sortDir == SortDir.Up ? SortDir.Down : SortDir.Up;
      }

      UpdateWindow(-1);
    }

    private void rbnSortText_Click(object sender, RoutedEventArgs e)
    {
      // Same toggle rule as the date button, for the Name key.
      if (_sortBy != SortBy.Name)
      {
        _sortBy = SortBy.Name;
        _sortDir = SortDir.Up;
      }
      else
      {
        _sortDir = _sortDir == SortDir.Up ? SortDir.Down : SortDir.Up;
      }

      UpdateWindow(-1);
    }

    private void tbcPanel_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // SelectionChanged from the inner list boxes bubbles up to the tab control too; only the tab
      // control's own changes are handled here.
      if (!(e.Source is TabControl)) return;
      if (tbcPanel.SelectedIndex < 0) return;

      // The data object's indexer maps the tab index to a group, which relies on tabs being in
      // Groups order.
      _selectedGroup = _calEntryData[tbcPanel.SelectedIndex];
      if (_selectedGroup == null) return;

      if (_selectedGroup != null && !_selectedGroup.EntriesLoaded)
      {
        // A group without loaded entries loads them on first selection; on success only this tab's
        // list box is replaced, not the whole window.
        bool ok = _calEntryData.LateEntriesLoad(_selectedGroup);
        if (ok)
        {
          TabItem tbi = (TabItem)tbcPanel.SelectedItem;
          ListBox lb = new ListBox();
          lb.Background = _listBoxLGB;
          lb.SelectionMode = SelectionMode.Extended;

          lb.ItemsSource = GroupToListBoxItems(_selectedGroup);

          tbi.Content = lb;
        }
        else
        {
          // After a failed load the group's public file info is set to deactivated and the info
          // list is written to its XML file.
          MsgBoxes.Warning(_calEntryData.ErrorText, TG.get("Msg_ErrorDownloadingFile"));
          _selectedGroup.PublGrFiInfo.Status = PublicGroupFileInfo.StatusE.Deaktiviert;
          Global.PublicGroupFileInfos.SaveToXMLFile();
        }
      }

      // Age sorting is offered only for birthday groups; leaving a birthday tab with age sort
      // active resets to date ascending and rebuilds all tabs.
      if (_selectedGroup.Kind == Group.Kinds.Birthday)
      {
        rbnSortAge.IsEnabled = true;
      }
      else
      {
        if (rbnSortAge.IsChecked.Value)
        {
          rbnSortDate.IsChecked = true;
          _sortBy = SortBy.Datum;
          _sortDir = SortDir.Up;

          UpdateWindow(-1);
        }
        rbnSortAge.IsEnabled = false;
      }

      // Sort options are disabled for a group with fewer than two entries.
      if (_selectedGroup.Entries.Length < 2)
        gpxSortBy.IsEnabled = false;
      else
        gpxSortBy.IsEnabled = true;

      // Old matches are cleared on every tab change, so F3 on the new tab reruns the last dialog's
      // search there.
      if (_matchingEntries != null)
        HighlightEntries(_matchingEntries, Brushes.Transparent);
      _matchingEntries = null;

      // Only a tab change that added an item goes on to set _curLbx and its context menu.
      if (e.AddedItems.Count < 1) return;

      // The selected tab, not the added one: a rebuild above (age sort left) has replaced the tabs.
      TabItem newTabItem = tbcPanel.SelectedItem as TabItem;
      if (newTabItem != null)
      {
        _curLbx = newTabItem.Content as ListBox;
        // The context menu is chosen at tab change: none or one selected item gets the
        // single-entry menu, more get the multi-selection menu.
        if (_curLbx != null && _curLbx.SelectedItems.Count <= 1)
          _curLbx.ContextMenu = (ContextMenu)FindResource("ctmList");
        else
          _curLbx.ContextMenu = (ContextMenu)FindResource("ctmListMultiSel");
      }
    }

    // Command handler for Group window itself

    private void HandleNewEntryExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      // Without a selected tab there is no group for the new entry.
      if (tbcPanel.SelectedIndex < 0) return;

      Entry newEntry = null;
      // The template entry belongs to the selected tab's group, carries today's date,
      // DateTime.MinValue as second date and empty texts.
      newEntry = new Entry(
        _calEntryData.Groups[tbcPanel.SelectedIndex],
        DateTime.Now.Date,
        DateTime.MinValue,
        string.Empty,
        string.Empty
        );

      // true opens the dialog for a new entry; the edit handler passes false.
      NewOrEditEntryDlg neD = new NewOrEditEntryDlg(newEntry, _calEntryData, true);
      neD.ShowDialog();
      // Only a non-null Entry from the dialog is added to the data.
      if (neD.Entry != null)
      {
        _calEntryData.AddEntry(neD.Entry);
        UpdateWindow(-1);
        // Runs after the rebuild on the current list box; an entry outside the displayed year or
        // in another group is not found, and nothing is selected.
        SelectEntry(neD.Entry);
      }
    }

    private void HandleNewEntryCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = false;
      // Enabled only when a tab is selected and its group is writable.
      Group grp = GetSelectedGroup();
      if (grp != null)
        e.CanExecute = grp.IsWritable;
    }

    private void HandleEditEntryExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      // Reached also by double-click and by a search with a single match, so a missing list box or
      // selection just returns.
      if (_curLbx == null)
        return;

      ListBoxItem lbItem = _curLbx.SelectedItem as ListBoxItem;
      if (lbItem == null)
        return;

      DisplayEntry de = lbItem.Tag as DisplayEntry;
      // Double-click and a single search match call this directly, so the group's write right
      // that HandleEditEntryCanExecute checks is checked here too.
      if (de == null || de.Entry == null || de.Entry.Group == null || !de.Entry.Group.IsWritable)
        return;

      // The dialog works on the entry and the data object; false selects edit mode.
      Entry entry = de.Entry;
      NewOrEditEntryDlg eeD = new NewOrEditEntryDlg(entry, _calEntryData, false);
      eeD.ShowDialog();
      if (eeD.Entry != null)
      {
        // The edited entry replaces the original in the group chosen in the dialog, and the change
        // flag is set explicitly.
        _calEntryData.ReplaceEntry(de.Entry, eeD.Entry);
        // ReplaceEntry puts the dialog's entry in place of the original, and the change flag is
        // set explicitly.
        _calEntryData.DataChanged = true;
        UpdateWindow(-1);
      }
      else if (eeD.EntryDeleted)
      {
        // fragen? muss nicht sein, weil man ein Entry bei Terminen mit Datum >Now ja noch nicht gelöscht haben kann.
        if (entry.Group.Kind == Group.Kinds.Termin && entry.Date > DateTime.Now)
        {
          // Asked only for appointment-kind entries dated after now; any other deletion chosen in
          // the dialog goes ahead without a question.
          MessageBoxResult qRes = MsgBoxes.Question(TG.get("Msg_QstReallyDeleteEntry", entry.Name), TG.get("Gen_BetterAsked"));
          if (qRes == MessageBoxResult.No) return;
        }

        // Deletion chosen inside the dialog is carried out here and marked as a change.
        _calEntryData.RemoveEntry(entry);
        _calEntryData.DataChanged = true;
        UpdateWindow(-1);
      }
    }

    private void HandleEditEntryCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = false;

      // Needs a selected entry whose group is writable.
      Entry entry = GetSelectedEntry();
      if (entry != null)
        e.CanExecute = entry.Group.IsWritable;

    }

    private void HandleEntryDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      DisplayEntry de = ((ListBoxItem)_curLbx.SelectedItem).Tag as DisplayEntry;
      if (de != null)
      {
        // With more than one item selected, deletion goes to the multi-delete handler, which asks
        // once for all of them.
        int count = _curLbx.SelectedItems.Count;
        if (count == 1)
        {
          MessageBoxResult qRes = MsgBoxes.Question(TG.get("Msg_QstReallyDeleteEntry", de.Entry.Name.Trim()), TG.get("Gen_BetterAsked"));
          if (qRes == MessageBoxResult.Yes)
          {
            _calEntryData.RemoveEntry(de.Entry);
            // Clearing the selection makes UpdateWindow remember -1, so no item is selected after
            // the rebuild.
            _curLbx.SelectedIndex = -1;
            UpdateWindow(-1);
          }
        }
        else
        {
          HandleEntriesDeleteExecuted(null, null);
        }
      }
    }

    private void HandleEntryDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = false;

      Entry entry = GetSelectedEntry();
      if (entry != null)
        e.CanExecute = entry.Group.IsWritable;
    }


    private void HandleEntriesDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      List<Entry> selectedEntries = GetSelectedEntries();
      // Runs the deletion only for two or more entries; one or none gives the no-entries warning.
      // Three selected items give a question starting with "3 ".
      if (selectedEntries.Count > 1)
      {
        MessageBoxResult qRes = MsgBoxes.Question(selectedEntries.Count.ToString() + " " + TG.get("Msg_QstReallyDelete", TG.get("Gen_Entries")), TG.get("Gen_BetterAsked"));
        if (qRes == MessageBoxResult.Yes)
        {
          // The entries were copied out of SelectedItems, so removing them from the data does not
          // disturb this loop.
          foreach (Entry ent in selectedEntries)
          {
            _calEntryData.RemoveEntry(ent);
          }
          _curLbx.SelectedIndex = -1;
          UpdateWindow(-1);
        }
      }
      else
      {
        MsgBoxes.Warning(TG.get("Msg_NoEntriesSelected"));
      }

    }

    private void HandleEntryDeactivatedExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      int grIdx = tbcPanel.SelectedIndex;
      DisplayEntry de = ((ListBoxItem)_curLbx.SelectedItem).Tag as DisplayEntry;
      if (grIdx >= 0 && de != null)
      {
        // The tab index is passed as group index, which matches because tabs follow the order of
        // Groups.
        _calEntryData.DeActivateEntry(grIdx, de.Entry);
        _curLbx.SelectedIndex = -1;
        UpdateWindow(-1);
      }
    }

    private void HandleEntryDeactivatedCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      if (tbcPanel.SelectedIndex > -1)
      {
        // Enabled when a tab and an item in its list box are selected, regardless of write rights.
        e.CanExecute = _curLbx.SelectedIndex >= 0;
      }
      else
        e.CanExecute = false;
    }

    private void HandleNewGroupExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      // MayAddPrivateGroup decides whether a group can be added; when it returns false nothing is
      // shown here.
      if (!_calEntryData.MayAddPrivateGroup())
        return;
      // The dialog gets the selected group and its kind as default, birthday when no group is
      // selected.
      NewGroupDlg ngD = new NewGroupDlg(_calEntryData, _selectedGroup, _selectedGroup != null ? _selectedGroup.Kind : Group.Kinds.Birthday);
      ngD.ShowDialog();
      if (ngD.Group != null)
      {
        // Rebuilds with the current tab kept; the new group appears as an additional tab.
        UpdateWindow(-1);
        this.Focus();
      }
    }

    private void HandleNewGroupCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    private void HandleDeleteGroupExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      Group grp = _calEntryData[tbcPanel.SelectedIndex];
      // The all-entries note is added to the question only when the group has entries.
      MessageBoxResult qRes = MsgBoxes.Question(TG.get("Msg_QstReallyDeleteGroup", grp.Name, grp != null && grp.Entries.Length > 0 ? TG.get("Msg_inclusiveAllEntries") : ""), TG.get("Gen_BetterAsked"));
      if (qRes == MessageBoxResult.Yes)
      {
        _calEntryData.DeleteGroup(tbcPanel.SelectedIndex);
        // Resetting the selection makes UpdateWindow fall back to the first tab.
        tbcPanel.SelectedIndex = -1;
        UpdateWindow(-1);
      }
    }

    private void HandleDeleteGroupCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = false;
      // Enabled only for a selected, writable group.
      Group grp = GetSelectedGroup();
      if (grp != null)
        e.CanExecute = grp.IsWritable;
    }

    #endregion

    private void tbcPanel_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // Double-click anywhere in the tab control edits the selected entry; the handler returns
      // early when nothing editable is selected.
      HandleEditEntryExecuted(null, null);
    }

    #region Search

    private void HandleOpenTextFileExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      // Unsaved changes are written first, so the editor shows them and the reload keeps them.
      if (_calEntryData.DataChanged)
      {
        _calEntryData.WriteToEntryFile();
        _writtenOrReloaded = true;
      }
      // After the editor, only a file whose content changed is reloaded; the reload creates new
      // group objects, so all tabs are rebuilt and the caller is told.
      _calEntryData.OpenEditor(true);
      if (_calEntryData.EntryFileContentChanged())
      {
        _calEntryData.LoadEntries();
        _writtenOrReloaded = true;
        UpdateWindow(-1);
      }
    }

    private void HandleOpenTextFileCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      // Always enabled, even with no groups.
      e.CanExecute = true;
    }

    // Search

    private static Brush HighlightBrush = Brushes.LightYellow;

    /// <summary>
    /// Created once and kept, so it remembers the last text and options, and F3 can rerun a search
    /// through its DoSearch without showing it.
    /// </summary>
    private SearchStartDlg _dlgSearchStart;
    /// <summary>
    /// Matches of the last search in the current tab; null means no active search or highlighting.
    /// </summary>
    private List<Entry> _matchingEntries;
    private int _matchCount;
    /// <summary>
    /// Position in _matchingEntries that F3 and Shift+F3 step through, wrapping at both ends.
    /// </summary>
    private int _matchIndex;

    private void HandleSearchCmdExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      // if execute was called by the menu item, show search start dialog box
      if (sender != null)
      {
        // Old highlights are removed before a new search from the dialog.
        if (_matchingEntries != null)
          HighlightEntries(_matchingEntries, Brushes.Transparent);

        // Created with group range on first use and reused afterwards.
        if (_dlgSearchStart == null)
          _dlgSearchStart = new SearchStartDlg(Searcher.SearchRange.Group);

        _dlgSearchStart.ShowDialog();
      }

      // if called by search menu item (Suchen) or by further search menu items and search dialog was ok'ed
      if (_dlgSearchStart.DoSearch)
      {
        // Create entry list from current group
        if (_curEntryList == null)
          _curEntryList = new List<Entry>();
        else
          _curEntryList.Clear();

        // Entries are collected from the selected item on, wrapping around: with 5 items and item
        // 3 selected the order is 3, 4, 0, 1, 2, so the search list begins at the selection.
        int currIdx = _curLbx.SelectedIndex >= 0 ? _curLbx.SelectedIndex : 0;
        int idx = currIdx;
        bool done = false;
        while (!done)
        {
          _curEntryList.Add(((DisplayEntry)((ListBoxItem)_curLbx.Items[idx]).Tag).Entry);
          idx++;
          if (idx == _curLbx.Items.Count) idx = 0;
          done = idx == currIdx;
        }

        Searcher srch = new Searcher(_dlgSearchStart.SearchText,
                                _dlgSearchStart.OptionCaseSensitive,
                                _dlgSearchStart.OptionCommentsToo,
                                _curEntryList);
        _matchingEntries = srch.Search();

        HighlightEntries(_matchingEntries, HighlightBrush);

        if (_matchingEntries != null && _matchingEntries.Count > 0)
        {
          _matchCount = _matchingEntries.Count;
          _matchIndex = 0;
          // The first match in the list is selected and scrolled into view; _matchCount records
          // how many were found.
          SelectEntry(_matchingEntries[_matchIndex]);

          // if only one match was found edit immediatley the matching entry.
          if (_matchingEntries.Count == 1)
            HandleEditEntryExecuted(null, null);

        }
        else
        {
          MsgBoxes.Info(TG.get("Msg_NoEntriesFound"));
          // With no match the selection is cleared.
          _curLbx.SelectedIndex = -1;
        }
      }
    }

    private void HandleSearchCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      // Search is enabled for a non-empty current list.
      e.CanExecute = _curLbx != null && _curLbx.Items.Count > 0;
    }

    private void HandleSearchOnForwCmdExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      // Without matches (none found, or cleared by a tab change or Escape) F3 reruns the last
      // dialog's search without showing the dialog.
      if (_matchingEntries == null || _matchingEntries.Count == 0)
      {
        HandleSearchCmdExecuted(null, null);
        return;
      }

      // Wraps forward: with 3 matches the index goes 0, 1, 2, 0, and returning to 0 reports the
      // starting point, or no more hits with a single match.
      _matchIndex++;
      if (_matchIndex == _matchingEntries.Count) _matchIndex = 0;
      SelectEntry(_matchingEntries[_matchIndex]);

      if (_matchIndex == 0)
      {
        if (_matchingEntries.Count == 1)
          MsgBoxes.Info(TG.get("Search_msg_NoMoreHits"));
        else
        {
          SystemSounds.Asterisk.Play();
          MsgBoxes.Info(TG.get("Search_msg_StartingPointREached"));
        }
      }
    }

    /// <summary>
    /// Decrease current match by one and if this is a negative number the last element is taken
    /// </summary>
    private void HandleSearchOnBackwCmdExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      if (_matchingEntries == null || _matchingEntries.Count == 0)
      {
        HandleSearchCmdExecuted(null, null);
        return;
      }

      // Wraps backward: with 3 matches from index 0 the steps are 2, 1, 0, and the message fires
      // on reaching 0.
      _matchIndex--;
      if (_matchIndex < 0) _matchIndex = _matchingEntries.Count - 1;
      SelectEntry(_matchingEntries[_matchIndex]);

      if (_matchIndex == 0)
      {
        if (_matchingEntries.Count == 1)
          MsgBoxes.Info(TG.get("Search_msg_NoMoreHits"));
        else
        {
          SystemSounds.Asterisk.Play();
          MsgBoxes.Info(TG.get("Search_msg_StartingPointREached"));
        }
      }
    }

    private void HandleDeHighlightMatchesCmdExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      // A first Escape with matches only removes the highlighting; with no matches left Escape
      // closes the window.
      if (_matchingEntries != null)
      {
        HighlightEntries(_matchingEntries, Brushes.Transparent);
        _matchingEntries = null;
      }
      else
        HandleCloseExecuted(null, null);
    }


    private void HandleSearchOnCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      // F3 and Shift+F3 stay disabled until the search dialog has been created once.
      e.CanExecute = _curLbx != null
                    && _curLbx.Items.Count > 0
                    && _dlgSearchStart != null;
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Searches the current list box by entry reference and selects and scrolls to the first match.
    /// An empty list (a new entry of another year or group) selects nothing.
    /// </summary>
    private void SelectEntry(Entry pEntry)
    {
      bool found = false;
      bool done = _curLbx.Items.Count == 0;
      int idx = 0;
      Entry curEntry = null;
      while (!found && !done)
      {
        // An item without a DisplayEntry tag keeps the previous item's entry in curEntry.
        DisplayEntry de = ((ListBoxItem)_curLbx.Items[idx]).Tag as DisplayEntry;
        if (de != null)
          curEntry = de.Entry;

        // Compared by reference, so only the identical Entry object is found.
        found = curEntry == pEntry;
        if (found)
        {
          _curLbx.SelectedIndex = idx;
          _curLbx.ScrollIntoView(_curLbx.Items[idx]);
        }
        else
        {
          idx++;
          done = idx == _curLbx.Items.Count;
        }
      }
    }

    /// <summary>
    /// Sets the background only on items whose entry is in the list. Passing Transparent undoes the
    /// highlighting. It reads the first item before checking the count.
    /// </summary>
    private void HighlightEntries(List<Entry> pEntryList, Brush pHighlightBrush)
    {
      bool found = false;
      bool done = false;
      int idx = 0;
      Entry curEntry = null;
      while (!done)
      {
        // Only matching items get the brush; all others keep the background they already had.
        DisplayEntry de = ((ListBoxItem)_curLbx.Items[idx]).Tag as DisplayEntry;
        if (de != null)
          curEntry = de.Entry;

        found = pEntryList.Contains(curEntry);
        if (found)
        {
          ((ListBoxItem)_curLbx.Items[idx]).Background = pHighlightBrush;

        }
        idx++;
        done = idx == _curLbx.Items.Count;
      }
    }


    private Group GetSelectedGroup()
    {
      Group grp = null;
      // Returns null for no selected tab or an index past the group list, which the CanExecute
      // handlers treat as disabled.
      if (tbcPanel.SelectedIndex >= 0 && tbcPanel.SelectedIndex < _calEntryData.Groups.Count)
      {
        grp = _calEntryData.Groups[tbcPanel.SelectedIndex];
      }
      return grp;
    }

    /// <summary>
    /// Helper to get current selected displayentry 
    /// </summary>
    /// <returns></returns>
    private Entry GetSelectedEntry()
    {
      Entry result = null;
      // Returns null when no tab, no list item or no DisplayEntry tag is selected.
      if (tbcPanel.SelectedIndex < 0) return result;

      ListBoxItem lbi = _curLbx.SelectedItem as ListBoxItem;
      if (lbi == null) return result;

      DisplayEntry de = lbi.Tag as DisplayEntry;
      if (de == null) return result;


      return de.Entry;
    }
    private List<Entry> GetSelectedEntries()
    {
      List<Entry> entries = new List<Entry>();
      if (tbcPanel.SelectedIndex < 0)
        return entries;

      if (_curLbx == null || _curLbx.SelectedItems.Count == 0)
        return entries;

      // Every selected item is expected to be a ListBoxItem tagged with a DisplayEntry, as
      // UpdateWindow and the lazy load build them.
      foreach (var selItem in _curLbx.SelectedItems)
      {
        entries.Add(((DisplayEntry)((ListBoxItem)selItem).Tag).Entry);
      }
      return entries;
    }

    private void mniExtraTest(object sender, RoutedEventArgs e)
    {
    }

    #endregion

  }

}
