/*
 * Handles the main calendar window's routed commands for public groups, external calendars,
 * navigation, the clipboard and reminders, plus the callbacks of the group selector controls. Most
 * handlers find their target group through the GroupSelectorUC that raised the command, whose Tag
 * holds the group's index. They then change shared state in _calEntryData, Data.Global or the
 * window's group and selection lists, and save settings to XML where these changed.
 * DoUpdateCalendar follows changes to entries or group flags, while DoRefreshCalendar or
 * CreateCalendarWdw follow changes to stored or reloaded data. CreateGroupSelectorsUCs runs
 * whenever the order or count of _allGroups changes, and the one-shot flag _menuControlPanelClick
 * tells the import and export handlers that the command came from the menu rather than from a
 * selector.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calendar1.Constants;
using Calendar1.Dialogs;
using Calendar1.Entities;
using Calendar1.Handler;
using Calendar1.UserControls;
using Calendar1.Windows.ViewModel;

namespace Calendar1.Windows
{
    public partial class CalendarWdw
    {
        #region input

        /// <summary>
        /// Runs LoadFromK1deDlg titled with the Gen_SchoolHolidays text; on OK the chosen address
        /// and filter are added to the public group file list and the whole window is rebuilt so
        /// the new group appears.
        /// </summary>
        void HandleLoadFromK1FerienExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog can fail while it is being built, so Error is checked before it is shown;
            // in the else branch its ErrorText is appended to the general load message.
            var vDlg = new LoadFromK1deDlg(Utilities.TG.get("Gen_SchoolHolidays"));
            if (!vDlg.Error)
            {
                vDlg.ShowDialog();
                if (vDlg.DialogResult == true)
                {
                    // LoadNewNetFileInfo returns false on failure and leaves the reason in
                    // PublicGroupFileInfos.ErrorText, which the else branch shows.
                    var rc = Data.Global.PublicGroupFileInfos.LoadNewNetFileInfo(vDlg.Url, vDlg.Filter);
                    if (rc)
                    {
                        // The user setup is taken from the window before the entries are reloaded,
                        // so the rebuilt window keeps its current settings.
                        var vCalUserSetup = CreateCurrentUserSetup();
                        if (_calEntryData.DataChanged) _calEntryData.WriteToEntryFile();   // pending private changes first, as DoRefreshCalendar does
                        _calEntryData.LoadEntries();
                        CreateCalendarWdw(_calEntryData.Groups, vCalUserSetup);
                    }
                    else
                    {
                        PrivoVan.MsgBoxes.Error(Data.Global.PublicGroupFileInfos.ErrorText);
                    }
                }
            }
            else
            {
                PrivoVan.MsgBoxes.Error(Utilities.TG.get("Msg_ErorrLoadingCal1ContentPage") + "\n\n" + vDlg.ErrorText);
            }
        }

        /// <summary>
        /// Both web-loading commands are enabled only while Data.Global reports a working internet
        /// connection.
        /// </summary>
        private void CanExecuteLoadFromK1Ferien(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Data.Global.WorkingInternetConnection;
        }

        /// <summary>
        /// Same flow as HandleLoadFromK1FerienExecuted; only the dialog title differs, taken from
        /// Gen_Sport.
        /// </summary>
        void HandleLoadFromK1SportExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var vDlg = new LoadFromK1deDlg(Utilities.TG.get("Gen_Sport"));
            if (!vDlg.Error)
            {
                vDlg.ShowDialog();
                if (vDlg.DialogResult == true)
                {
                    var rc = Data.Global.PublicGroupFileInfos.LoadNewNetFileInfo(vDlg.Url, vDlg.Filter);
                    if (rc)
                    {
                        var vCalUserSetup = CreateCurrentUserSetup();
                        if (_calEntryData.DataChanged) _calEntryData.WriteToEntryFile();   // pending private changes first, as DoRefreshCalendar does
                        _calEntryData.LoadEntries();
                        CreateCalendarWdw(_calEntryData.Groups, vCalUserSetup);
                    }
                    else
                    {
                        PrivoVan.MsgBoxes.Error(Data.Global.PublicGroupFileInfos.ErrorText);
                    }
                }
            }
            else
            {
                PrivoVan.MsgBoxes.Error(Utilities.TG.get("Msg_ErorrLoadingCal1ContentPage") + "\n\n" + vDlg.ErrorText);
            }
        }


        private void CanExecuteLoadFromK1Sport(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Data.Global.WorkingInternetConnection;
        }

        
        /// <summary>
        /// Imports entries through LoadFromOutlookCalendarDlg into one group, which is then shown
        /// and selected; settings changed in the dialog are saved even when the user does not start
        /// the import.
        /// </summary>
        void HandleLoadFromOutlookCalendarExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Group vGroup = null;
            // From a selector, the selector's Tag gives the group that is handed to the dialog;
            // from the menu no group is passed, and the flag is reset so the next command is
            // judged on its own.
            if (!_menuControlPanelClick)
            {
                var vGrpSelCtrl = (e != null) ? e.Source as GroupSelectorUC : null;
                if (vGrpSelCtrl != null) vGroup = _calEntryData[(int)(vGrpSelCtrl.Tag)];
            }
            else _menuControlPanelClick = false;

            var vOlsWdw = new LoadFromOutlookCalendarDlg(Data.Global.BasicSetup, vGroup);
            vOlsWdw.ShowDialog();
            // Setup replaces the global BasicSetup and is written to XML only when the dialog
            // reports a change.
            if (vOlsWdw.DataChanged) 
            {
                Data.Global.BasicSetup = vOlsWdw.Setup;
                Data.Global.BasicSetup.SaveToXML();
            }
            // LoadOutlookEntries runs only when the dialog asked for the import, and it returns
            // null when no group could be made.
            if (!vOlsWdw.DoLoadFromOutlookCalendar) return;
            var vOlsGroup = CalendarStarter.CalEntryData.LoadOutlookEntries();
            if (vOlsGroup == null)
            {
                // An empty ErrorText: the group limit was reached, which the user has been told.
                if (CalendarStarter.CalEntryData.ErrorText.Length > 0)
                    PrivoVan.MsgBoxes.Error(CalendarStarter.CalEntryData.ErrorText);
                return;
            }
            // An empty group is still added and selected; the user is only told that the time span
            // held no entries.
            if (vOlsGroup.Entries.Length == 0) PrivoVan.MsgBoxes.Info(Utilities.TG.get("Msg_NoEntriesInTimeSpan"));
            // The Contains checks keep both lists free of duplicates when the same group object
            // comes back from a later import.
            if (!_allGroups.Contains(vOlsGroup)) _allGroups.Add(vOlsGroup);
            if (!_selGroups.Contains(vOlsGroup)) _selGroups.Add(vOlsGroup);
            // The group is registered with the entry data and the data is flagged as changed. The
            // group then becomes selected and the last selected group, the calendar is redrawn,
            // and the selectors are rebuilt because _allGroups may have grown.
            _calEntryData.SetOutlookGroup(vOlsGroup);
            _calEntryData.DataChanged = true;
            vOlsGroup.IsSelected = true;
            _lastSelectedGroup = vOlsGroup;
            DoUpdateCalendar();
            CreateGroupSelectorsUCs();
        }
        
        private void CanExecuteLoadFromOutlookCalendar(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        
        
        /// <summary>
        /// Exports one group after a confirmation: the selector's group, or, when started from the
        /// menu, the last selected group; with no group selected the user is warned and nothing
        /// happens.
        /// </summary>
        void HandleWriteToOutlookCalendarExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Group vGroup = null;
            GroupSelectorUC vGrpSelCtrl = null;
            if (!_menuControlPanelClick)
            {
                if (e != null) vGrpSelCtrl = e.Source as GroupSelectorUC;
                if (vGrpSelCtrl != null) vGroup = _calEntryData[(int)(vGrpSelCtrl.Tag)];
            }
            else
            {
                _menuControlPanelClick = false;
                if (_lastSelectedGroup != null) vGroup = _lastSelectedGroup;
                else
                {
                    PrivoVan.MsgBoxes.Warning("Bitte die zu exportierende Gruppe auswählen !");
                    return;
                }
            }

            
            // A group without entries is not exported.
            var vEntryCount = vGroup.Entries.Length;
            if (vEntryCount == 0)
            {
                PrivoVan.MsgBoxes.Warning(Utilities.TG.get("Msg_EmptyGroup"));
                return;
            }
            // Any answer other than Yes cancels; when ExportGroupToOutLook returns false, the
            // message is read from _calEntryData.ErrorText.
            if (PrivoVan.MsgBoxes.Question(Utilities.TG.get("Msg_GroupXReallyExportToOL", vGroup.Name)) != MessageBoxResult.Yes) return;
            var rc = _calEntryData.ExportGroupToOutLook(vGroup);
            if (rc) PrivoVan.MsgBoxes.Info(Utilities.TG.get("Msg_GroupXExportedToOutlook", vGroup.Name));
            else PrivoVan.MsgBoxes.Error(_calEntryData.ErrorText);
        }
        
        private void CanExecuteWriteToOutlookCalendar(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Turns a public group into a private one after a yes/no question. The private-group limit
        /// is checked first: at Consts.MaxDisplayedGroups or more, an error is shown, the address
        /// from Gen_ApplUrlFullVersion is opened with Process.Start, and nothing is converted.
        /// </summary>
        void HandleMakePublGroupPrivCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (_calEntryData.CountPrivateGroups >= Constants.Consts.MaxDisplayedGroups)
            {
                PrivoVan.MsgBoxes.Error(Utilities.TG.get("Msg_MaxGroupCountReached", Constants.Consts.MaxDisplayedGroups.ToString()));
                System.Diagnostics.Process.Start(Utilities.TG.get("Gen_ApplUrlFullVersion"));
                return;
            }
            // Without a selector as source there is no group to convert.
            var vGrpSelCtrl = e.Source as GroupSelectorUC;
            if (vGrpSelCtrl == null) return;
            var vFileInfo = vGrpSelCtrl.Group.PublGrFiInfo;
            var rc = PrivoVan.MsgBoxes.Question(Utilities.TG.get("Msg_QstGroupToMadePrivate", vGrpSelCtrl.Group.Name), Utilities.TG.get("Gen_Yes"), Utilities.TG.get("Gen_No"));
            if (rc == MessageBoxResult.Yes)
            {
                var vRC = _calEntryData.MakePublicGroupToPrivate(vGrpSelCtrl.Group);
                // The view is refreshed only when the conversion succeeded; else the user sees why.
                if (vRC)DoRefreshCalendar();
                else PrivoVan.MsgBoxes.Error(_calEntryData.ErrorText);
            }
        }

        /// <summary>
        /// Opens ManagePublicGroupsDlg with the file info of the selector's group when the command
        /// came from a selector, else with null.
        /// </summary>
        void HandleManagePublicGroupsCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var vGrpSelCtrl = e.Source as GroupSelectorUC;
            var vFileInfo = (vGrpSelCtrl != null) ? vGrpSelCtrl.Group.PublGrFiInfo : null;
            var vMangPubGrpWdw = new ManagePublicGroupsDlg(vFileInfo);
            vMangPubGrpWdw.ShowDialog();
            // On a change the list is either saved (confirmed) or reloaded from its XML file,
            // which replaces Data.Global.PublicGroupFileInfos so unconfirmed changes do not stay
            // in memory; the calendar is refreshed in both cases.
            if (vMangPubGrpWdw.DataChanged)
            {
                if (vMangPubGrpWdw.Confirmed)Data.Global.PublicGroupFileInfos.SaveToXMLFile();
                else Data.Global.PublicGroupFileInfos = Data.PublicGroupFileInfos.LoadFromXMLFile();
                DoRefreshCalendar();
            }
        }

        /// <summary>
        /// Moves a public group one place to the left in both the public file list and _allGroups,
        /// then saves the list and rebuilds the selectors so their indexes match the new order.
        /// </summary>
        void HandleMovePublicGroupToLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var vGrpSelCtrl = e.Source as GroupSelectorUC;
            if (vGrpSelCtrl == null) return;
            var vGroup = _calEntryData[(int)(vGrpSelCtrl.Tag)];
            if (vGroup == null) return;
            var vFileInfo = vGroup.PublGrFiInfo;
            if (vFileInfo == null) return;
            // Reverse(i - 1, 2) swaps the items at i - 1 and i; at index 3, for example, the file
            // info trades places with the one at 2. Index 0 (already first) and -1 (not found) are
            // left alone.
            var vFileIdx = Data.Global.PublicGroupFileInfos.FileInfos.IndexOf(vFileInfo);
            if (vFileIdx > 0)
            {
                Data.Global.PublicGroupFileInfos.FileInfos.Reverse(vFileIdx - 1, 2);
                Data.Global.PublicGroupFileInfos.SaveToXMLFile();
                var vGroupIdx = _allGroups.IndexOf(vGroup);
                // _allGroups is swapped with its left neighbour using the group's own index in
                // that list, separately from the file list.
                if (vGroupIdx > 0) _allGroups.Reverse(vGroupIdx - 1, 2);
                CreateGroupSelectorsUCs();
            }
        }

        /// <summary>
        /// Enabled only for a selector whose group has a public file info that is not first in the
        /// list; CanExecute starts false, so every early return leaves the command disabled.
        /// </summary>
        void CanExecuteMovePublicGroupToLeftCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            var vGrpSelCtrl = e.Source as GroupSelectorUC;
            var vFileInfo = (vGrpSelCtrl != null) ? vGrpSelCtrl.Group.PublGrFiInfo : null;
            if (vFileInfo == null) return;
            var vFileIdx = Data.Global.PublicGroupFileInfos.FileInfos.IndexOf(vFileInfo);
            if (vFileIdx > 0) e.CanExecute = true;
        }

        /// <summary>
        /// Mirror of the move-left handler: Reverse(i, 2) swaps the file info with its right
        /// neighbour, allowed for 0 &lt;= i &lt; Count - 1; with 4 files, index 2 trades with 3 and
        /// index 3 stays.
        /// </summary>
        void HandleMovePublicGroupToRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var vGrpSelCtrl = e.Source as GroupSelectorUC;
            if (vGrpSelCtrl == null) return;
            var vGroup = _calEntryData[(int)(vGrpSelCtrl.Tag)];
            if (vGroup == null) return;
            var vFileInfo = vGroup.PublGrFiInfo;
            if (vFileInfo == null) return;
            var vFileIdx = Data.Global.PublicGroupFileInfos.FileInfos.IndexOf(vFileInfo);
            if (vFileIdx > -1 && vFileIdx < Data.Global.PublicGroupFileInfos.Count -1)
            {
                Data.Global.PublicGroupFileInfos.FileInfos.Reverse(vFileIdx, 2);
                Data.Global.PublicGroupFileInfos.SaveToXMLFile();
                var vGroupIdx = _allGroups.IndexOf(vGroup);
                if (vGroupIdx > -1) _allGroups.Reverse(vGroupIdx, 2);
                CreateGroupSelectorsUCs();
            }
        }

        /// <summary>
        /// Starts false and is enabled when the file info's index lies below Count - 1.
        /// </summary>
        void CanExecuteMovePublicGroupToRightCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            var vGrpSelCtrl = e.Source as GroupSelectorUC;
            var vFileInfo = (vGrpSelCtrl != null) ? vGrpSelCtrl.Group.PublGrFiInfo : null;
            if (vFileInfo == null) return;
            var vFileIdx = Data.Global.PublicGroupFileInfos.FileInfos.IndexOf(vFileInfo);
            if (vFileIdx < Data.Global.PublicGroupFileInfos.Count -1) e.CanExecute = true;
        }


        /// <summary>
        /// Edits the filter of a public group's file info in StringInputDlg, prefilled with the
        /// current filter; on OK the filter is set, the list is saved and the calendar is
        /// refreshed.
        /// </summary>
        void HandleGroupFilterCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var vGrpSelCtrl = e.Source as GroupSelectorUC;
            var vFileInfo = (vGrpSelCtrl != null) ? vGrpSelCtrl.Group.PublGrFiInfo : null;
            if (vFileInfo == null) return;
            var vInitFilter = vFileInfo.Filter;
            var vDlg = new Utilities.StringInputDlg(Utilities.TG.get("CngFil_Titel"), Utilities.TG.get("CngFil_FilterLabel", vFileInfo.DsplPathUrl), vInitFilter,null,Utilities.TG.get("OEGR_TT_Filter"));
            vDlg.ShowDialog();
            if (vDlg.DialogResult == true)
            {
                vFileInfo.SetFilter(vDlg.InputText);
                Data.Global.PublicGroupFileInfos.SaveToXMLFile();
                DoRefreshCalendar();
            }
        }

        void GroupFilterCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Toggles the file info's status, where Aktiv becomes Deaktiviert and any other status
        /// becomes Aktiv, then saves the list and refreshes the calendar.
        /// </summary>
        void DeaktivatePubGroupsCmdEH(object sender, ExecutedRoutedEventArgs e)
        {
            var vGrpSelCtrl = e.Source as GroupSelectorUC;
            var vFileInfo = (vGrpSelCtrl != null) ? vGrpSelCtrl.Group.PublGrFiInfo : null;
            if (vFileInfo == null) return;
            if (vFileInfo.Status == PublicGroupFileInfo.StatusE.Aktiv) vFileInfo.Status = PublicGroupFileInfo.StatusE.Deaktiviert;
            else vFileInfo.Status = PublicGroupFileInfo.StatusE.Aktiv;
            Data.Global.PublicGroupFileInfos.SaveToXMLFile();
            DoRefreshCalendar();
        }

        /// <summary>
        /// Removes a public group's file info from the start list after a question; only a No
        /// answer cancels, so any other result goes ahead.
        /// </summary>
        void DelFromListPubGroupsCmdEH(object sender, ExecutedRoutedEventArgs e)
        {
            var vGrpSelCtrl = e.Source as GroupSelectorUC;
            var vFileInfo = (vGrpSelCtrl != null) ? vGrpSelCtrl.Group.PublGrFiInfo : null;
            if (vFileInfo == null) return;
            var vMsg = Utilities.TG.get("Msg_QstGroupReallyRemoveFromStartlist", vFileInfo.GroupNameDisplayed);
            var rc = PrivoVan.MsgBoxes.Question(vMsg, Utilities.TG.get("Gen_BetterAsked"));
            if (rc == MessageBoxResult.No) return;
            Data.Global.PublicGroupFileInfos.DeleteFileInfo(vFileInfo);
            Data.Global.PublicGroupFileInfos.SaveToXMLFile();
            DoRefreshCalendar();
        }

       
        void DelRealPubGroupCmdEH(object sender, ExecutedRoutedEventArgs e)
        {
            return;
        }

        void DelRealPubGroupCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            return;
        }

        #endregion

        #region navigation

        private void HandleAboutCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var vAbtWdw = new AboutWindow();
            vAbtWdw.ShowDialog();
        }

        /// <summary>
        /// The navigation handlers move the start month through _calTimParams and then call
        /// DoRefreshCalendarLight; the three step sizes are one month, half the shown months and
        /// all shown months.
        /// </summary>
        private void HandleGoFwd1CmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _calTimParams.IncrCal(1);
            DoRefreshCalendarLight();
        }

        private void HandleGoFwd2CmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Integer half of the shown month count, at least 2: CntMonth 12 gives 6, 5 gives 2,
            // and 3 gives 1, which is raised to 2.
            var vIncrement = _calTimParams.CntMonth / 2;
            _calTimParams.IncrCal((vIncrement > 1) ? vIncrement : 2);
            DoRefreshCalendarLight();
        }

        private void HandleGoFwd3CmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Pages by the full number of shown months, for example 12 in a twelve-month view.
            _calTimParams.IncrCal(_calTimParams.CntMonth);
            DoRefreshCalendarLight();
        }

        private void HandleGoBwd1CmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _calTimParams.DecrCal(1);
            DoRefreshCalendarLight();
        }

        private void HandleGoBwd2CmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Same step rule as the forward half step, applied backwards.
            var vIncrement = _calTimParams.CntMonth / 2;
            _calTimParams.DecrCal((vIncrement > 1) ? vIncrement : 2);
            DoRefreshCalendarLight();
        }

        private void HandleGoBwd3CmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _calTimParams.DecrCal(_calTimParams.CntMonth);
            DoRefreshCalendarLight();
        }

        /// <summary>
        /// Restores the start year and month from _HomeCal; other time parameters, such as
        /// CntMonth, stay as they are.
        /// </summary>
        private void HandleGoHomeCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _calTimParams.StartYear = _HomeCal.StartYear;
            _calTimParams.StartMonth = _HomeCal.StartMonth;
            DoRefreshCalendarLight();
        }

        /// <summary>
        /// Gives every month column the same pixel width, derived from the window's ActualWidth by
        /// GetEqualMonthWidth, resets the widths stored in the user setup and leaves the
        /// different-width mode.
        /// </summary>
        private void HandleNormalizeColWidthsCmd(object sender, ExecutedRoutedEventArgs e)
        {
            _equalMonthUCWidth = GetEqualMonthWidth(ActualWidth);
            foreach (ColumnDefinition vColDef in grdMonthCals.ColumnDefinitions)
            {
                vColDef.Width = new GridLength(_equalMonthUCWidth, GridUnitType.Pixel);
            }
            _calUserSetup.ResetColumnWidths();
            _differentColWidthMode = false;
        }

        /// <summary>
        /// Enabled only when the columns differ in width, for example 180 and 220 pixels; before
        /// grdMonthCals exists the handler returns and CanExecute keeps its default of false.
        /// </summary>
        private void HandleNormalizeColumnWidthCanExec(object sender, CanExecuteRoutedEventArgs e)
        {
            if (grdMonthCals == null) return;
            var vMinWidth = grdMonthCals.ColumnDefinitions.Min(c => c.ActualWidth);
            var vMaxWidth = grdMonthCals.ColumnDefinitions.Max(c => c.ActualWidth);
            e.CanExecute = vMaxWidth > vMinWidth;
        }

        #endregion

        #region working area

        /// <summary>
        /// Copies the whole entry selection together with the date of the first selected row, which
        /// Paste later subtracts to find the shift.
        /// </summary>
        private void HandleCopyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            K1ClipBoard.Copy(_selEntries, _selectedCalRows.First().Date);
        }

        /// <summary>
        /// Enabled when at least one selected entry belongs to a writable group.
        /// </summary>
        private void HandleCopyCmdCanExec(object sender, CanExecuteRoutedEventArgs args)
        {
            int vCnt = 0;
            if (_selEntries != null && _selEntries.Count > 0) 
            {
                vCnt =_selEntries.Select(e => e.Group).Where(g=>g.IsWritable).Count();
            }
            args.CanExecute = vCnt > 0;
        }

        /// <summary>
        /// Puts all selected entries on the clipboard but removes only those of writable groups,
        /// both from their groups and from _selEntries; entries of read-only groups stay in place
        /// and stay selected.
        /// </summary>
        private void HandleCutCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var vEntriesToDelete = _selEntries.Where(en => en.Group.IsWritable).Count();
            K1ClipBoard.Copy(_selEntries, _selectedCalRows.First().Date);
            foreach (var vRow in _selectedCalRows)
            {
                foreach (var vEntry in vRow.Entries)
                {
                    if (vEntry.Group.IsWritable)
                    {
                        vEntry.Group.RemoveEntry(vEntry);
                        _selEntries.Remove(vEntry);
                    }
                }
            }
            // The removal is flagged as a pending change and the calendar is redrawn.
            _calEntryData.DataChanged = true;
            DoUpdateCalendar();
        }

        /// <summary>
        /// Same rule as for Copy, also skipping entries that have no group.
        /// </summary>
        private void HandleCutCmdCanExec(object sender, CanExecuteRoutedEventArgs args)
        {
            int vCnt = 0;
            if (_selEntries != null && _selEntries.Count > 0)
            {
                vCnt = _selEntries.Select(e => e.Group).Where (g=> g != null && g.IsWritable).Count();
            }
            args.CanExecute = vCnt > 0;
        }

        /// <summary>
        /// Pastes the clipboard entries relative to the first selected row; it needs a row
        /// selection and a non-empty clipboard.
        /// </summary>
        private void HandlePasteCmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            if (_selectedCalRows != null && _selectedCalRows.Count > 0)
                if (!K1ClipBoard.IsEmpty)
                {
                    // Shift from source to target: entries copied from the 10th and pasted at the
                    // 15th give a 5-day TimeSpan, which is handed to CopiesOf with the buffer.
                    var vTimeSpan = _selectedCalRows.First().Date - K1ClipBoard.SourceAreaStartDate;
                    // Copies are added, so the clipboard buffer stays intact for repeated
                    // pastes; the halves of a copied period are linked to each other.
                    foreach (var vEntry in Entry.CopiesOf(K1ClipBoard.EntryBuffer, vTimeSpan))
                    {
                        // A reload replaces the group objects: the entry goes into the current
                        // group of the same name.
                        vEntry.Group = _calEntryData.Groups.FirstOrDefault(g => g.Name == vEntry.Group.Name);
                        // Copies whose group name no longer exists are dropped without a message.
                        if (vEntry.Group != null)
                            _calEntryData.AddEntry(vEntry);
                    }
                    // DataChanged is set even if no copy was added.
                    _calEntryData.DataChanged = true;
                    DoUpdateCalendar();
                }
        }

        /// <summary>
        /// Depends only on the clipboard; the executed handler also needs a selected row and does
        /// nothing without one.
        /// </summary>
        private void HandlePasteCmdCanExec(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !K1ClipBoard.IsEmpty;
        }

        /// <summary>
        /// Clearing DataChanged before DoRefreshCalendar marks the in-memory edits as no longer
        /// pending before the redraw; it also disables this command, whose CanExecute reads the
        /// same flag.
        /// </summary>
        private void HandleReDoCmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            _calEntryData.DataChanged = false;
            DoRefreshCalendar();
        }

        private void HandleReDoCmdCanExec(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _calEntryData.DataChanged;
        }

        /// <summary>
        /// Both selection lists are emptied before each month control selects all of its rows.
        /// </summary>
        private void HandleSelectAllCmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            _selectedCalRows.Clear();
            _selEntries.Clear();
            foreach (var sMonthCalUC in _monthCalUCs)
            {
                sMonthCalUC.SelectAll();
            }
        }

        private void HandleSelectAllCmdCanExec(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// The sticker window is created on first use and kept; later calls toggle it between shown
        /// and hidden.
        /// </summary>
        private void HandleShowStickerCmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            if (_wdwSticker == null)
            {
                _wdwSticker = new StickerWdw(Data.Global.StickerSetup, this, true);
                _wdwSticker.Show();
            }
            else
            {
                if (!_wdwSticker.IsVisible) _wdwSticker.Show();
                else _wdwSticker.Hide();
            }
        }
        
        private void HandleShowStickerCmdCanExec(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        
        /// <summary>
        /// Shows the freeware flag from Consts in a warning box.
        /// </summary>
        private void HandleShowInternalPropsCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var vMsg = "IsFreeVersion = " + (Consts.IsFreeware);
            PrivoVan.MsgBoxes.Warning(vMsg, "Interne Eigenschaften");
        }

        /// <summary>
        /// Creates the key file first and only then deletes the test-period expiration files.
        /// </summary>
        private void HandleCreateKeyFileCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Handler.ExpirationChecker.CreateKeyFile();
            Handler.ExpirationChecker.DeleteTestperiodExpirationFiles();
        }

        private void HandleDeleteKeyFileCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Handler.ExpirationChecker.DeleteKeyFile();
        }

        private void HandleCheckAlarmsCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Handler.Reminding.CheckAlarms(true, false);
        }

        /// <summary>
        /// Builds a reminder with NewAlarmJobDlg, prefilled with the stored short-term text. A
        /// non-null AlarmJob means the user created one, which CheckInReminder either registers or
        /// rejects with ErrorText.
        /// </summary>
        private void HandleNewShortTermReminderCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var vSTWdw = new NewAlarmJobDlg(Data.Global.BasicSetup.ShorttermReminderText);
            vSTWdw.ShowDialog();
            if (vSTWdw.AlarmJob != null)
            {
                var vOK = AlarmJobHandling.CheckInReminder(vSTWdw.AlarmJob);
                if (!vOK) PrivoVan.MsgBoxes.Error(AlarmJobHandling.ErrorText);
            }
        }

        private void HandleReminderStuffCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Works on the first selected entry. The dialog returns either a new job to register, or
        /// none together with DoDeleteReminder, in which case all reminders stored under the
        /// entry's ID are deleted.
        /// </summary>
        private void HandleNewShortTermEntryReminderCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var vSelEntry = (_selEntries != null && _selEntries.Count > 0) ? _selEntries.First() : null;
            if (vSelEntry == null) return;
            var vSTWdw = new NewAlarmJobDlg(vSelEntry);
            vSTWdw.ShowDialog();
            if (vSTWdw.AlarmJob != null)
            {
                var vOK = AlarmJobHandling.CheckInReminder(vSTWdw.AlarmJob);
                if (!vOK)
                {
                    PrivoVan.MsgBoxes.Error(AlarmJobHandling.ErrorText);
                    return;
                }
            }
            else if (vSTWdw.DoDeleteReminder) Data.Global.AlarmJobs.DeleteEntryReminders(vSelEntry.ID);
        }

        /// <summary>
        /// Besides deciding whether the command is available, this handler relabels the
        /// context-menu item third from the end. When exactly one entry is selected and has a
        /// reminder, the reminder's short time is appended in brackets.
        /// </summary>
        private void HandleNewShortTermEntryReminderCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var vDtString = string.Empty;
            AlarmJob vAlJob = null;
            if (_selEntries != null && _selEntries.Count == 1) vAlJob = Data.Global.AlarmJobs.Get(_selEntries[0].ID);
            if (vAlJob != null) vDtString = " (" + vAlJob.RemindDT.ToShortTimeString() + ")";
            var vMenuIndex = grdMonthCals.ContextMenu.Items.Count - 3;
            ((MenuItem)grdMonthCals.ContextMenu.Items[vMenuIndex]).Header = Utilities.TG.get("Cmd_NewShortTermEntryReminder") + vDtString;
            // Enabled for exactly one selected entry that is not past: a timed entry compares its
            // date and time with now, an untimed one compares the first selected row's date with
            // today, so an all-day entry dated today stays enabled until midnight.
            e.CanExecute = ((_selEntries != null && _selEntries.Count == 1 && ((_selEntries[0].HasTime && _selEntries[0].Date >= DateTime.Now)
                                                                               || (!_selEntries[0].HasTime && _selectedCalRows[0].Date >= DateTime.Now.Date))));
        }

        private void HandleManageRemindersCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var vMngRemWdw = new ManageAlarmJobsDlg();
            vMngRemWdw.ShowDialog();
        }

        /// <summary>
        /// Enabled only when at least one alarm job exists.
        /// </summary>
        private void ManageRemindersCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Data.Global.AlarmJobs.Count > 0;
        }

        #endregion

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #region group selections

        /// <summary>
        /// Callback from a group selector; pIdx is the group's position in _allGroups. In radio
        /// mode all groups are deselected first so that only this one stays selected, and the
        /// selectors are synced afterwards so the others show unchecked.
        /// </summary>
        public void GroupActivatedEH(int pIdx)
        {
            if (_radioMode) DeSelectAllGroups();
            _allGroups[pIdx].IsSelected = true;
            // Contains keeps _selGroups free of duplicates.
            if (!_selGroups.Contains(_allGroups[pIdx])) _selGroups.Add(_allGroups[pIdx]);
            _lastSelectedGroup = _allGroups[pIdx];
            DoUpdateCalendar();
            if (_radioMode) DoUpdateGroupSelectors();
            ResetPreSelection();
        }

        /// <summary>
        /// Deselects the group and, if it was the last selected one, clears that reference so a
        /// menu-started export no longer targets it.
        /// </summary>
        public void GroupDeActivatedEH(int pIdx)
        {
            _allGroups[pIdx].IsSelected = false;
            _selGroups.Remove(_allGroups[pIdx]);
            if (_allGroups[pIdx] == _lastSelectedGroup) _lastSelectedGroup = null;
            DoUpdateCalendar();
            ResetPreSelection();
        }

        /// <summary>
        /// The colour and style callbacks store the new value on the group at that index in
        /// _allGroups and redraw.
        /// </summary>
        public void GroupFgColorSelectedEH(int pGroupIdx, int pColorIdx)
        {
            _allGroups[pGroupIdx].GroupFgColorIdx = pColorIdx;
            DoUpdateCalendar();
        }

        public void GroupBgColorSelectedEH(int pGroupIdx, int pColorIdx)
        {
            _allGroups[pGroupIdx].GroupBgColorIdx = pColorIdx;
            DoUpdateCalendar();
        }

        public void GroupIsBoldChangedEH(int pGroupIdx, int pBoldInt)
        {
            // Any non-zero value means bold; ShowCollision below follows the same rule.
            _allGroups[pGroupIdx].IsBold = (pBoldInt == 0) ? false : true;
            DoUpdateCalendar();
        }

        public void GroupShowCollisionsChangedEH(int pGroupIdx, int pShowCollsInt)
        {
            _allGroups[pGroupIdx].ShowCollision = (pShowCollsInt == 0) ? false : true;
            DoUpdateCalendar();
        }

        /// <summary>
        /// One selector per group in stpGroupSelectors; its Tag (and GroupSelIdx) is the index of
        /// the group in _allGroups.
        /// </summary>
        private void CreateGroupSelectorsUCs()
        {
            // Rebuilds every selector from scratch; the import and move handlers call it after
            // _allGroups changes size or order, because each selector's index is fixed when it is
            // created.
            stpGroupSelectors.Children.Clear();
            _groupSelectorUCs = new GroupSelectorUC[_allGroups.Count];
            for (int i = 0; i < _allGroups.Count; i++)
            {
                // Each selector gets its group, its index and the window's callbacks for
                // activation, deactivation, double click, and the colour and style changes.
                _groupSelectorUCs[i] = new GroupSelectorUC(_allGroups[i], i, GroupActivatedEH, GroupDeActivatedEH, GroupDoubleClick,
                                                           GroupFgColorSelectedEH, GroupBgColorSelectedEH,
                                                           GroupIsBoldChangedEH, GroupShowCollisionsChangedEH);
                stpGroupSelectors.Children.Add(_groupSelectorUCs[i]);
            }
        }

        /// <summary>
        /// The selectors show the selection state of their groups again.
        /// </summary>
        private void DoUpdateGroupSelectors()
        {
            // Only the checked state is copied back; the selectors are not recreated.
            foreach (GroupSelectorUC vGroupSelUC in _groupSelectorUCs)
            {
                vGroupSelUC.IsChecked = vGroupSelUC.Group.IsSelected;
            }
        }

        /// <summary>
        /// Clears the selection on every group and in _selGroups, forgets the last selected group,
        /// then redraws the calendar and the selectors.
        /// </summary>
        private void DeSelectAllGroups()
        {
            foreach (Group vGroup in _allGroups)
            {
                vGroup.IsSelected = false;
            }
            _selGroups.Clear();
            _lastSelectedGroup = null;
            DoUpdateCalendar();
            DoUpdateGroupSelectors();
        }

        /// <summary>
        /// A group chosen by hand no longer matches a preset of the radio buttons; the radio mode
        /// stays on.
        /// </summary>
        private void ResetPreSelection()
        {
            // All five preset radio buttons are unchecked.
            foreach (RadioButton vRbn in new RadioButton[] { rbnAllOff, rbnAllOn, rbnAllTermins, rbnAllBirthdays, rbnStartSetup })
            {
                vRbn.IsChecked = false;
            }
        }

        /// <summary>
        /// Opens GroupTabsWdw for the group at the given index and the current year; on a change
        /// the window is rebuilt from the dialog's groups with the present user setup.
        /// </summary>
        public void GroupDoubleClick(int groupIdx)
        {
            var vTabWdw = new GroupTabsWdw(_calEntryData, _allGroups[groupIdx], Data.Global.Today.Year);
            vTabWdw.ShowDialog();
            if (vTabWdw.DataChanged)
            {
                var vSetup = CreateCurrentUserSetup();
                CreateCalendarWdw(vTabWdw.CalEntryData.Groups, vSetup);
            }
        }

        #endregion

        #region manage entry selection

        /// <summary>
        /// Only remembers the row; the selection lists are not changed here.
        /// </summary>
        public void CalRowSelectedEH(CalRowVM pSelCalRow)
        {
            _lastSelectedCalRow = pSelCalRow;
        }

        /// <summary>
        /// True when the selected rows (kept sorted by date) follow each other without a gap.
        /// </summary>
        private bool SelectionCompact()
        {
            for (int i = 1; i < _selectedCalRows.Count; i++)
            {
                // Example: 3, 4 and 5 May give true; 3 and 5 May give false at the second row.
                if (_selectedCalRows[i].Date != _selectedCalRows[i - 1].Date.AddDays(1)) return false;
            }
            return true;
        }

        /// <summary>
        /// No or one row counts as a single day, several rows in a row as compact, else divers.
        /// </summary>
        private DaySelectionKind GetDaySelectionKind()
        {
            if (_selectedCalRows.Count <= 1) return DaySelectionKind.Single;
            return SelectionCompact() ? DaySelectionKind.Compact : DaySelectionKind.Divers;
        }

        /// <summary>
        /// Selected entries of writable groups; a period counts once when both its ends are
        /// selected.
        /// </summary>
        private int RealSelectedEntryCount()
        {
            int vCnt = 0;
            foreach (Entry vEntry in _selEntries)
            {
                if (vEntry.Group != null && vEntry.Group.IsWritable)
                {
                    // The end of a period whose partner is also selected is skipped: selecting the
                    // start and end of one period plus one single entry gives 2.
                    if (!(vEntry.IsEndOfPeriod && _selEntries.Contains(vEntry.PartnerEntry))) vCnt++;
                }
            }
            return vCnt;
        }

        #endregion
    }
}
