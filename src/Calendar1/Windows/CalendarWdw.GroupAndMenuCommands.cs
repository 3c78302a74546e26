/*
 * Runs the calendar window's routed commands for text markers, groups, the daily view, search,
 * settings, help and loading of public group files. Most group commands find their target the same
 * way: first from a GroupSelectorUC that raised the command (through its Tag index into
 * _calEntryData or its Group property), and otherwise from _lastSelectedGroup or the current
 * selection. Changes to writable groups stay in _calEntryData and are flagged with DataChanged,
 * while public groups keep marks and settings in their PublGrFiInfo and
 * Global.PublicGroupFileInfos is saved at once. Afterwards a handler either redraws with
 * DoUpdateCalendar and the group selectors, or captures the current user setup and rebuilds the
 * window with CreateCalendarWdw. Loading handlers write pending private changes to the entry file
 * before LoadEntries reads all entries again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using Calendar1.Entities;
using Calendar1.Constants;
using Calendar1.Utilities;
using Calendar1.Windows;
using Calendar1.Windows.ViewModel;
using Calendar1.Dialogs;
using Calendar1.Data;
using Calendar1.Handler;
using Calendar1.UserControls;

using PrivoVan;

namespace Calendar1.Windows {

   public partial class CalendarWdw : Window, INotifyPropertyChanged {

      /// <summary>
      /// Stores the chosen marker as the current one and saves the colour setup. It then raises
      /// change notices for the current colour and the four visibility properties so their bindings
      /// refresh. Last, it calls HandleUseTextmarkerExecuted with null for both sender and
      /// arguments.
      /// </summary>
      private void SetTextmarkerColor(Consts.TM pTextmarkerValue) {
         Global.ColorSetup.CurTextmarkerColorIdx = pTextmarkerValue;
         Global.ColorSetup.SaveToXML();
         PropChanged("CurTextmarkerColor");
         PropChanged("TextmarkerColor1Visib");
         PropChanged("TextmarkerColor2Visib");
         PropChanged("TextmarkerColor3Visib");
         PropChanged("TextmarkerColor4Visib");
         HandleUseTextmarkerExecuted(null, null);
      }

      // ------------ command execution handlers for delete textmarks -------------
      private void HandleDeleteTextmarksExecuted(object sender, ExecutedRoutedEventArgs e) {
         // The two counters only decide which store has to be saved after the loop.
         int markedPrivEntries = 0;
         int markedPublEntries = 0;
         foreach(CalRowVM vm in _selectedCalRows) {
            foreach(Entry en in vm.Entries) {
               // Writable groups keep the mark on the entry itself. For other groups the mark is
               // read from the group's PublGrFiInfo, and the deletion is recorded there as a
               // marked entry as well.
               if(en.Group.IsWritable) {
                  // Only marker values whose integer is above zero are replaced; all others are
                  // left as they are.
                  if((int)en.TextmarkerValue > 0) {
                     // The mark is set to ExplDeleted rather than cleared, and a partner entry
                     // gets the same value so both halves of the pair agree.
                     en.TextmarkerValue = Consts.TM.ExplDeleted;
                     if(en.PartnerEntry != null) {
                        en.PartnerEntry.TextmarkerValue = Consts.TM.ExplDeleted;
                     }
                     markedPrivEntries++;
                  }
               }
               else {
                  // GetTextmarkerValue gives the mark the public file info holds for this entry,
                  // which can differ from the entry's own TextmarkerValue.
                  Consts.TM r = en.Group.PublGrFiInfo.GetTextmarkerValue(en);
                  if((int)r > 0) {
                     en.Group.PublGrFiInfo.AddMarkedEntry(en, Consts.TM.ExplDeleted);
                     en.TextmarkerValue = Consts.TM.ExplDeleted;
                     if(en.PartnerEntry != null) {
                        en.Group.PublGrFiInfo.AddMarkedEntry(en.PartnerEntry, Consts.TM.ExplDeleted);
                        en.PartnerEntry.TextmarkerValue = Consts.TM.ExplDeleted;
                     }
                     markedPublEntries++;
                  }
               }
            }
         }


         if(markedPrivEntries > 0) { // should be saved on Unload time
            _calEntryData.DataChanged = true;
         }
         // Public marks live in the public group file infos, which are written to XML right away.
         if(markedPublEntries > 0) {
            Global.PublicGroupFileInfos.SaveToXMLFile();
         }
         DoUpdateCalendar();
      }
      /// <summary>
      /// Enables the command when at least one selected row holds a mark. Writable entries are
      /// judged by TextmarkerResult, and public entries either by their group-wide mark or by the
      /// mark recorded for the single entry.
      /// </summary>
      private void HandleDeleteTextmarksCanExecute(object sender, CanExecuteRoutedEventArgs e) {
         int markedPrivEntries = 0;
         int markedPublEntries = 0;
         // Before any row is selected the list can be null, so CanExecute keeps its default of
         // false.
         if(_selectedCalRows != null) {
            foreach(CalRowVM vm in _selectedCalRows) {
               foreach(Entry en in vm.Entries) {
                  if(en.Group.IsWritable) {
                     if(en.TextmarkerResult != Consts.TM.NotSet) {
                        markedPrivEntries++;
                     }
                  }
                  else {
                     // A group-wide mark on a public group enables the command even when no single
                     // entry carries its own mark.
                     if(en.Group.PublGrFiInfo.TextmarkerValue != Consts.TM.NotSet || en.Group.PublGrFiInfo.GetTextmarkerValue(en) != Consts.TM.NotSet) {
                        markedPublEntries++;
                     }
                  }
               }
            }
         }
         e.CanExecute = (markedPrivEntries + markedPublEntries > 0);
      }

      // ------------ command execution handlers for groups -------------
      #region groups
      // --------------------------------------------------------
      private void HandleDeleteGroupExecuted(object sender, ExecutedRoutedEventArgs e) {
         // GetPrivateGroupToTreat can still hand back a public group (through the last selected
         // group or the first group), which is why public groups are rejected below.
         Group g = this.GetPrivateGroupToTreat(e);
         // IndexOf gives -1 for a null or unknown group. The index is taken from _allGroups but
         // passed to _calEntryData.DeleteGroup, so both lists must keep the same order.
         int idx = _allGroups.IndexOf(g);
         if(idx < 0) {
            MsgBoxes.Warning("Bitte die zu löschende Gruppe am Gruppenschalter auswählen", "Hinweis");
            return;
         }
         if(g.IsPublic) {
            MsgBoxes.Warning("Öffentliche Gruppen bitte über das Kontextmenü (rechte Maustaste) am Gruppenschalter löschen", "Hinweis");
            return;
         }

         // The question adds the note about the group's entries only when the group has entries;
         // any answer other than Yes cancels the deletion.
         if(MsgBoxes.Question(TG.get("Msg_QstReallyDeleteGroup", g.Name, g != null && g.Entries.Length > 0 ? TG.get("Msg_inclusiveAllEntries") : ""), TG.get("Gen_BetterAsked")) != MessageBoxResult.Yes) {
            return;
         }
         // The deleted group is remembered as the last selected one before the window is rebuilt.
         _lastSelectedGroup = g;
         _calEntryData.DeleteGroup(idx);
         _allGroups.Remove(g);
         // The current user setup is captured before the window is rebuilt from the shortened
         // group list.
         CalUserSetup notifySetup = this.CreateCurrentUserSetup();
         this.CreateCalendarWdw(_allGroups, notifySetup);
      }

      // --------------------------------------------------------
      private void HandlePublishGroupExecuted(object sender, ExecutedRoutedEventArgs e) {
         // The target comes from the selector's Tag index or else from the last selected group. If
         // neither gives one, grP stays null, IndexOf returns -1 and the handler returns.
         Group grP = null;
         GroupSelectorUC gsC = e == null ? null : e.Source as GroupSelectorUC;
         if(gsC != null) {
            grP = _calEntryData[(int)gsC.Tag];
         }
         else if(_lastSelectedGroup != null) {
            grP = _lastSelectedGroup;
         }

         int idx = _allGroups.IndexOf(grP);
         if(idx < 0) {
            return;
         }

         PublishGroupDlg dlg = new PublishGroupDlg(grP.Name);
         dlg.ShowDialog();
         if(dlg.Confirmed) {
            // The group is written to the path chosen in the dialog, with write access for
            // everyone only if the dialog asked for it.
            EntryFile file = new EntryFile(dlg.SelectedPath, true, dlg.WriteAccessForAll);
            bool s = file.Write(grP);
            Global.PublicGroupFileInfos.Add(new PublicGroupFileInfo(dlg.SelectedPath));
            // The private copy is removed only when writing succeeded and the user chose to delete
            // it, and the entry file is then written at once.
            if(s && dlg.DeletePrivateGroup) {
               _calEntryData.DeleteGroup(idx);
               _calEntryData.WriteToEntryFile();
            }
            if(s) {
               MsgBoxes.Info(TG.get("Msg_GroupPublished", grP.Name), TG.get("Gen_Info"));
            }
            // Setup is captured first; then pending private changes are written, entries are
            // reloaded and the window is rebuilt from the freshly loaded Groups.
            CalUserSetup notifySetup = this.CreateCurrentUserSetup();
            if(_calEntryData.DataChanged) _calEntryData.WriteToEntryFile();   // pending private changes first, as DoRefreshCalendar does
            _calEntryData.LoadEntries();
            this.CreateCalendarWdw(_calEntryData.Groups, notifySetup);
         }
      }

      // --------------------------------------------------------
      private void HandleDeleteGroupCanExecute(object sender, CanExecuteRoutedEventArgs e) {
         // When entry data is missing, CanExecute keeps its default of false. Public groups also
         // enable the command, and the executed handler then rejects them with a warning.
         if(_calEntryData != null) {
            e.CanExecute = _calEntryData.Groups.Count > 0;
         }
      }

      // --------------------------------------------------------
      private void HandleMovePrivGroupToLeftExecuted(object sender, ExecutedRoutedEventArgs e) {
         // Works only when a group selector raised the command; from a menu it does nothing.
         Group grP = null;

         GroupSelectorUC gsC = e == null ? null : e.Source as GroupSelectorUC;
         if(gsC == null) {
            return;
         }
         grP = _calEntryData[(int)gsC.Tag];

         int idx = _allGroups.IndexOf(grP);
         // An index below 1 means the group is either already first or not found.
         if(idx < 1) {
            return;
         }
         // Reverse over two elements swaps the group with its left neighbour; for idx 3, elements
         // 2 and 3 trade places and the group ends at index 2. The index comes from _allGroups, so
         // its order has to match _calEntryData.Groups.
         _calEntryData.Groups.Reverse(idx - 1, 2);
         _calEntryData.DataChanged = true;
         // Only the selectors are redrawn; the new order reaches disk later through DataChanged.
         CreateGroupSelectorsUCs();
      }

      // --------------------------------------------------------
      private void HandleMovePrivGroupToLeftCanExecute(object sender, CanExecuteRoutedEventArgs e) {
         Group grP = null;

         GroupSelectorUC gsC = e == null ? null : e.Source as GroupSelectorUC;
         if(gsC == null) {
            return;
         }
         grP = _calEntryData[(int)gsC.Tag];

         // Enabled for any found group that is not first; -1 for an unknown group also gives
         // false.
         int idx = _allGroups.IndexOf(grP);
         e.CanExecute = (idx > 0);
      }

      // --------------------------------------------------------
      private void HandleMovePrivGroupToRightExecuted(object sender, ExecutedRoutedEventArgs e) {
         Group grP = null;

         GroupSelectorUC gsC = e == null ? null : e.Source as GroupSelectorUC;
         if(gsC == null) {
            return;
         }
         // Here the group comes from the selector's Group property, and its index from
         // _calEntryData.Groups.
         grP = gsC.Group;

         int idx = _calEntryData.Groups.IndexOf(grP);
         // The highest index a private group may take is the count of private groups minus one,
         // which treats the private groups as the leading part of the list. With 4 private groups
         // maxIdx is 3.
         int maxIdx = _calEntryData.Groups.Where(g => g.IsPublic == false).Count() - 1;
         // No private groups at all: there is nothing to move.
         if(maxIdx < 0) {
            return;
         }
         // A group at or beyond the last private position stays put; with maxIdx 3, a group at
         // index 1 swaps with index 2, but one at index 3 does not move.
         if(idx >= maxIdx) {
            return;
         }

         _calEntryData.Groups.Reverse(idx, 2);
         _calEntryData.DataChanged = true;
         CreateGroupSelectorsUCs();
      }

      /// <summary>
      /// The four numbered marker commands map to Yellow, Green, Orange and Blue, and number 0
      /// clears the group mark with NotSet.
      /// </summary>
      private void HandleMarkAllEntriesOfGroupTM1Executed(object sender, ExecutedRoutedEventArgs e) {
         MarkAllEntriesOfEvtSrc(e, Consts.TM.Yellow);
      }
      private void HandleMarkAllEntriesOfGroupTM2Executed(object sender, ExecutedRoutedEventArgs e) {
         MarkAllEntriesOfEvtSrc(e, Consts.TM.Green);
      }
      private void HandleMarkAllEntriesOfGroupTM3Executed(object sender, ExecutedRoutedEventArgs e) {
         MarkAllEntriesOfEvtSrc(e, Consts.TM.Orange);
      }
      private void HandleMarkAllEntriesOfGroupTM4Executed(object sender, ExecutedRoutedEventArgs e) {
         MarkAllEntriesOfEvtSrc(e, Consts.TM.Blue);
      }
      private void HandleMarkAllEntriesOfGroupTM0Executed(object sender, ExecutedRoutedEventArgs e) {
         MarkAllEntriesOfEvtSrc(e, Consts.TM.NotSet);
      }
      /// <summary>
      /// The marker commands are always enabled; MarkAllEntriesOfEvtSrc ignores calls that did not
      /// come from a selector.
      /// </summary>
      private void HandleMarkAllEntriesOfGroupTMXCanExecute(object sender, CanExecuteRoutedEventArgs e) {

         e.CanExecute = true;
      }

      /// <summary>
      /// Only a GroupSelectorUC as event source names a group; from any other source the command
      /// has no effect.
      /// </summary>
      private void MarkAllEntriesOfEvtSrc(ExecutedRoutedEventArgs pEv, Consts.TM pTextMarkerValue) {
         GroupSelectorUC gsC = pEv == null ? null : pEv.Source as GroupSelectorUC;
         if(gsC != null) {
            MarkAllEntriesOfGroupSelUC(gsC, pTextMarkerValue);
         }
         return;
      }
      /// <summary>
      /// Sets a mark for a whole group. The group-wide value is stored, and every entry's own mark
      /// is cleared so the group mark applies. The change is saved according to the kind of group,
      /// and the group is added to the selection if it was not already in it.
      /// </summary>
      public void MarkAllEntriesOfGroupSelUC(GroupSelectorUC pGroupSelUC, Consts.TM pTextMarkerValue) {
         Group g = pGroupSelUC.Group;

         g.TextmarkerValue = pTextMarkerValue;
         bool dataChanged = false;
         // Any entry that still had its own mark is reset, and dataChanged records whether at
         // least one entry changed.
         foreach(Entry e in g.Entries) {
            if(e.TextmarkerValue != Consts.TM.NotSet) { // don't mark days (deleted)
               e.TextmarkerValue = Consts.TM.NotSet; // this time do not take over group color for last action
               dataChanged = true;
            }
         }
         // Writable groups are saved only when an entry actually changed; non-disk groups are only
         // flagged, while disk groups are written to their file right away.
         if(g.IsWritable) {
            if(dataChanged) {
               if(!g.IsDiskGroup) { // first save after this is on close
                  _calEntryData.DataChanged = true;
               }
               else { // here "undo" is no more possible
                  g.WriteToFile();
               }
            }
         }
         else {
            // For public groups, the marks recorded per entry are discarded and the group-wide
            // value is kept in the file info. This method does not save the file infos to XML.
            g.PublGrFiInfo.ClearMarkedEntries();
            g.PublGrFiInfo.TextmarkerValue = pTextMarkerValue;
         }

         // The selector's colour bindings are refreshed so its button shows the new mark.
         pGroupSelUC.PropChanged("GroupTextmarkerColor");
         pGroupSelUC.PropChanged("GroupPresentationColor");
         // A group that is not yet selected is selected now, and the pre-selection and the
         // selectors are updated.
         if(!_selGroups.Contains(g)) {
            _selGroups.Add(g);
            g.IsSelected = true;
            this.ResetPreSelection();
            this.DoUpdateGroupSelectors();
         }
         DoUpdateCalendar();
      }

      /// <summary>
      /// Makes the clicked group the only selected one: every group's IsSelected flag is cleared
      /// first, then the selection list is reset to just this group.
      /// </summary>
      private void HandleShowThisGroupOnlyExecuted(object sender, ExecutedRoutedEventArgs e) {
         Group grP = null;

         GroupSelectorUC gsC = e == null ? null : e.Source as GroupSelectorUC;
         if(gsC == null) {
            return;
         }
         grP = _calEntryData[(int)gsC.Tag];

         // The indexer can return null, and then nothing changes.
         if(grP == null) {
            return;
         }

         foreach(Group g in _allGroups) {
            g.IsSelected = false;
         }
         grP.IsSelected = true;
         _selGroups.Clear();
         _selGroups.Add(grP);
         _lastSelectedGroup = grP;
         this.ResetPreSelection();
         DoUpdateCalendar();
         DoUpdateGroupSelectors();
      }
      /// <summary>
      /// Always enabled; the executed handler ignores calls that do not come from a selector.
      /// </summary>
      private void HandleShowThisGroupOnlyCanExecute(object sender, CanExecuteRoutedEventArgs e) {
         e.CanExecute = true;
      }

      // --------------------------------------------------------
      private void HandleMovePrivGroupToRightCanExecute(object sender, CanExecuteRoutedEventArgs e) {
         // CanExecute starts false so that every early return below leaves the command disabled.
         e.CanExecute = false;
         Group grP = null;

         GroupSelectorUC gsC = e == null ? null : e.Source as GroupSelectorUC;
         if(gsC == null) {
            return;
         }
         grP = _calEntryData[(int)gsC.Tag];

         // The index is taken from _allGroups, while maxIdx is counted over _calEntryData.Groups,
         // so both lists must keep the same order.
         int idx = _allGroups.IndexOf(grP);
         int maxIdx = _calEntryData.Groups.Where(g => g.IsPublic == false).Count() - 1;
         if(maxIdx < 0) {
            return;
         }
         e.CanExecute = (idx < maxIdx);
      }

      #endregion
      // ---------- command execution handlers for daily view ---------------
      #region dayview

      private void HandleDayViewExecuted(object sender, ExecutedRoutedEventArgs e) {
         // The daily view needs a calendar row as its source, so without a last selected row only
         // a hint is shown.
         if(_lastSelectedCalRow == null) {
            MsgBoxes.Warning(TG.get("Msg_PlsSelectACalLine"), TG.get("Gen_Hint"));
            return;
         }

         // The selected entries are rebuilt after the dialog closes from the row's entries that
         // have a group.
         _selEntries.Clear();
         DayViewDlg dlgDayView = new DayViewDlg(_lastSelectedCalRow, _calEntryData, _selGroups);
         dlgDayView.ShowDialog();
         foreach(Entry en in _lastSelectedCalRow.Entries) {
            if(en.Group != null) {
               _selEntries.Add(en);
            }
         }

         // Calendar and selectors are refreshed only when the dialog reports a change.
         if(dlgDayView.DataChanged) {
            // Cut and text marker changes of the dialog are saved like any other entry change.
            _calEntryData.DataChanged = true;
            CalUserSetup notifySetup = this.CreateCurrentUserSetup();
            PropChanged("CurTextmarkerColor");
            this.DoUpdateCalendar();
            CreateGroupSelectorsUCs();
         }
      }
      /// <summary>
      /// Enabled only for exactly one selected row; while the list is null CanExecute stays false.
      /// </summary>
      private void HandleDayViewCanExecute(object sender, CanExecuteRoutedEventArgs e) {
         if(_selectedCalRows != null) {
            e.CanExecute = _selectedCalRows.Count == 1;
         }
      }
      #endregion
      private void HandleRenameGroupExecuted(object sender, ExecutedRoutedEventArgs e) {
         // The group is kept in a field because CheckDuplikateGroup, called by the input dialog
         // while it is open, reads it.
         _renameGroup = null;
         GroupSelectorUC gsC = e == null ? null : e.Source as GroupSelectorUC;
         if(gsC != null) {
            _renameGroup = _calEntryData[(int)gsC.Tag]; // even when public groups are renamed.
         }
         else if(_lastSelectedGroup != null) {
            _renameGroup = _lastSelectedGroup;
         }

         int idx = _allGroups.IndexOf(_renameGroup);
         if(idx < 0) {
            return;
         }

         // The dialog starts with the prefixed name and checks each input through
         // CheckDuplikateGroup.
         StringInputDlg dlg = new StringInputDlg(TG.get("RENGR_Titel"), TG.get("RENGR_lbl1_NewNameForGroup"), _renameGroup.NameWithPrefix, this.CheckDuplikateGroup, TG.get("NGR_ttt_GroupName"));
         dlg.ShowDialog();
         if(!dlg.Confirmed) {
            return;
         }
         // Trailing stars are dropped from the input before the name is stored.
         string newName = this.CutStar(dlg.InputText);
         // Private groups are renamed in the entry data by index; public groups keep the user's
         // name in their file info, which is saved to XML at once.
         if(!_renameGroup.IsPublic) {
            _calEntryData.RenameGroup(idx, newName);
         }
         else {
            if(_renameGroup.PublGrFiInfo != null) {
               _renameGroup.PublGrFiInfo.GroupNameByUser = newName;
               _renameGroup.PublGrFiInfo.GroupNameDisplayed = _renameGroup.Name;
               Global.PublicGroupFileInfos.SaveToXMLFile();
            }
         }
         // The current setup becomes the start setup and is saved, and the renamed group becomes
         // the last selected one.
         Global.CalUserStartSetup = this.CreateCurrentUserSetup();
         Global.CalUserStartSetup.SaveToXML();
         _lastSelectedGroup = _renameGroup;
         DoUpdateCalendar();
         CreateGroupSelectorsUCs();
      }

      //==============================================================
      private string CutStar(string s) {
         string ret = s;
         while(ret.EndsWith("*")) {
            ret = ret.Substring(0, ret.Length - 1);
         }
         return ret;
      }
      /// <summary>
      /// Returns true when no existing group has the checked name, and false after warning
      /// otherwise. For a public group being renamed, the trailing stars are reduced to one, so an
      /// input ending in "**" is compared as ending in a single star. The comparison uses exact,
      /// case-sensitive string equality.
      /// </summary>
      private bool CheckDuplikateGroup(string pCheckName) {
         bool ret = true;
         string newGrName = Group.GetNameWithPrefix(pCheckName);
         if(_renameGroup.IsPublic) {
            newGrName = this.CutStar(newGrName);
            newGrName += "*";
         }

         if(_calEntryData.Groups.Select(p => p.NameWithPrefix).Contains(newGrName)) {
            MsgBoxes.Warning(TG.get("Msg_WrnGroupAlreadyExists", newGrName), TG.get("Gen_Hint"));
            ret = false;
         }
         return ret;
      }


      #region group reminding #############################################

      /// <summary>
      /// Finds the group the same way as publishing: first the selector's Tag, then the last
      /// selected group. An unknown group ends the handler.
      /// </summary>
      private void HandleGroupAlarmingExecuted(object sender, ExecutedRoutedEventArgs e) {
         Group grP = null;

         GroupSelectorUC gsC = e == null ? null : e.Source as GroupSelectorUC;
         if(gsC != null) {
            grP = _calEntryData[(int)gsC.Tag];
         }
         else if(_lastSelectedGroup != null) {
            grP = _lastSelectedGroup;
         }

         int idx = _allGroups.IndexOf(grP);
         if(idx < 0) {
            return;
         }
         GroupRemindingDlg dlg = new GroupRemindingDlg(grP);
         dlg.ShowDialog();
         if(dlg.Saved) {
            if(!grP.IsPublic) {
               // For private groups the dialog can reset every entry's own alarm level to
               // LevelNotSet, so no entry keeps a level of its own; the change is saved through
               // DataChanged.
               if(dlg.UpdateAllEntries) {
                  foreach(Entry en in grP.Entries) {
                     en.AlarmLevel = Reminding.LevelNotSet;
                  }
               }
               _calEntryData.DataChanged = true;
            }
            else {
               // For public groups the alarm level the dialog left on the group is copied into its
               // file info, which is saved at once.
               grP.PublGrFiInfo.AlarmLevel = grP.AlarmLevel;
               Global.PublicGroupFileInfos.SaveToXMLFile();
            }
         }
      }
      #endregion

      #region new group
      // --------------------------------------------------------
      private void HandleNewGroupExecuted(object sender, ExecutedRoutedEventArgs e) {
         // The limit on private groups is checked before any dialog opens; at the limit an error
         // is shown and the text under Gen_ApplUrlFullVersion is handed to Process.Start.
         if(_calEntryData.CountPrivateGroups >= Consts.MaxDisplayedGroups) {
            MsgBoxes.Error(TG.get("Msg_MaxGroupCountReached", Consts.MaxDisplayedGroups.ToString()));
            System.Diagnostics.Process.Start(TG.get("Gen_ApplUrlFullVersion"));
            return;
         }

         // The new group takes the kind of the group being treated, or Termin when there is none.
         Group g = this.GetPrivateGroupToTreat(e);
         Group.Kinds gt = g != null ? g.Kind : Group.Kinds.Termin;
         this.NewGroupExecuted(g, gt);
      }
      // --------------------------------------------------------
      private void HandleNewTerminGroupExecuted(object sender, ExecutedRoutedEventArgs e) {
         // Passing null skips the selector source, so the group is taken from the selection, the
         // last selected group or the first group.
         Group g = this.GetPrivateGroupToTreat(null);
         this.NewGroupExecuted(g, Group.Kinds.Termin);
      }
      // --------------------------------------------------------
      private void HandleNewBDGroupExecuted(object sender, ExecutedRoutedEventArgs e) {
         Group g = this.GetPrivateGroupToTreat(null);
         this.NewGroupExecuted(g, Group.Kinds.Birthday);
      }
      // --------------------------------------------------------
      private void NewGroupExecuted(Group pGroup, Group.Kinds pGroupKind) {
         // Repeats the limit check because the Termin and Birthday commands reach this method
         // without passing through HandleNewGroupExecuted.
         if(_calEntryData.CountPrivateGroups >= Consts.MaxDisplayedGroups) {
            MsgBoxes.Error(TG.get("Msg_MaxGroupCountReached", Consts.MaxDisplayedGroups.ToString()));
            System.Diagnostics.Process.Start(TG.get("Gen_ApplUrlFullVersion"));
            return;
         }

         NewGroupDlg dlgNew = new NewGroupDlg(_calEntryData, pGroup, pGroupKind);
         dlgNew.ShowDialog();
         // A non-null Group means the dialog created one; it is selected and becomes the last
         // selected group.
         if(dlgNew.Group != null) {
            if(!_selGroups.Contains(dlgNew.Group)) {
               dlgNew.Group.IsSelected = true;
               _selGroups.Add(dlgNew.Group);
            }
            this.CreateCurrentUserSetup();
            _lastSelectedGroup = dlgNew.Group;
            DoUpdateCalendar();
            CreateGroupSelectorsUCs();
         }
      }
      #endregion
      /// <summary>
      /// Picks the group a command works on, in this order: a private group from the raising
      /// selector, the only selected group if it is private, the last selected group, then the
      /// first group. Only the first two steps check for a private group, so the result can still
      /// be public, or null when there are no groups.
      /// </summary>
      private Group GetPrivateGroupToTreat(ExecutedRoutedEventArgs pEvArgs) {
         Group g = null;

         GroupSelectorUC gsC = pEvArgs == null ? null : pEvArgs.Source as GroupSelectorUC;
         if(gsC != null && !gsC.Group.IsPublic) {
            g = gsC.Group;
         }
         else if(_selGroups != null && _selGroups.Count == 1 && _selGroups[0].IsPublic == false) {
            g = _selGroups[0];
         }
         else if(_lastSelectedGroup != null) {
            g = _lastSelectedGroup;
         }
         else if(_calEntryData.Groups.Count > 0) {
            g = _calEntryData.Groups[0];
         }
         return g;
      }

      // --------------------------------------------------------
      private void HandleLanguageSetupCmdExecuted(object sender, ExecutedRoutedEventArgs e) {
         // The parameter is a language code; a missing code or the language already in use does
         // nothing.
         string language = e.Parameter as string;
         if(language == null || language == Global.Lang.ToString().ToLower()) {
            return;
         }
         Global.BasicSetup.Language = language;
         Global.BasicSetup.SaveToXML();
         CalendarStarter.SetLanguage(language);
         // The window is closed (saving as usual) without ending the process and opened again
         // with the texts of the new language; its timer would go on refreshing the shared data.
         _timer.Stop();
         // The flag is set before Close so it is already in place while the closing handlers run.
         _windowCloseForLanguageChange = true;
         Close();
         new CalendarStarter().CreateCalendarWdw();
      }
      // --------------------------------------------------------
      private void HandleCalendarSettingsCmdExecuted(object sender, ExecutedRoutedEventArgs e) {
         // The dialog edits Global.CalendarOptions; afterwards the scheduled task is created or
         // updated from its two start options.
         Dialogs.CalendarOptionsDlg calOptionsDlg = new Calendar1.Dialogs.CalendarOptionsDlg(Global.CalendarOptions);
         calOptionsDlg.ShowDialog();
         // The daily task starts the program with AUTOSTART; it is enabled while the calendar or
         // the reminding is wanted at computer start.
         Reminding.CreateScheduledTasksEntry(calOptionsDlg.AtComputerStart_DoStartCalendar || calOptionsDlg.AtComputerStart_DoRemind);
      }
      // --------------------------------------------------------
      private void HandleColorSetupCmdExecuted(object sender, ExecutedRoutedEventArgs e) {
         // Use and save adopts the edited setup and writes it to XML; use only adopts it for the
         // running session. In both cases Consts.Setup runs before the window is rebuilt with null
         // arguments.
         ColorSetupDlg colorSetupDlg = new ColorSetupDlg(Global.ColorSetup);
         colorSetupDlg.ShowDialog();
         if(colorSetupDlg.UseAndSaveSetupDone) {
            Global.ColorSetup = colorSetupDlg.WorkSetup;
            Global.ColorSetup.SaveToXML();
            Consts.Setup();
            CreateCalendarWdw(null, null);
         }
         else if(colorSetupDlg.UseSetupDone) {
            Global.ColorSetup = colorSetupDlg.WorkSetup;
            Consts.Setup();
            CreateCalendarWdw(null, null);
         }
      }
      // --------------------------------------------------------
      private void HandleRefreshCalendarCmdExecuted(object sender, ExecutedRoutedEventArgs e) {
         DoRefreshCalendar();
      }
      // --------------------------------------------------------
      private void HandleCheckVersionCmdExecuted(object sender, ExecutedRoutedEventArgs e) {
         // A failed lookup shows the checker's error text and ends the handler.
         bool ok = NewVersionChecker.GetVersions(true);
         if(ok == false) {
            MsgBoxes.Error(TG.get("Msg_ErrorGettingCurVersion") + "\n" + NewVersionChecker.Error);
            return;
         }
         // When the running version is current, the version show file is deleted and an info
         // message is shown.
         if(NewVersionChecker.RunningIsCurrent()) {
            NewVersionChecker.DeleteVersionShowFile();
            MsgBoxes.Info(TG.get("Msg_ThisIsCurVersion"));
            return;
         }
         CheckNewVersionDlg dlg = new CheckNewVersionDlg(NewVersionChecker.RunningVersion, NewVersionChecker.CurrentVersion);
         dlg.ShowDialog();
         NewVersionChecker.DeleteVersionShowFile();
         // If the dialog started a download, the calendar window closes.
         if(dlg.DownloadStarted) {
            this.Close();
         }
      }
      // --------------------------------------------------------
      private void HandlePrintCmdExecuted(object sender, ExecutedRoutedEventArgs e) {
         PrintCalendarDlg dlg = new PrintCalendarDlg(this);
         dlg.ShowDialog();
         return;
      }
      // --------------------------------------------------------
      private void HandleSearchCmdExecuted(object sender, ExecutedRoutedEventArgs e) {
         // The start dialog is created once and the same instance is shown again each time.
         if(_dlgSearchStart == null) {
            _dlgSearchStart = new Calendar1.Dialogs.SearchStartDlg(Searcher.SearchRange.All);
         }
         _dlgSearchStart.ShowDialog();
         if(!_dlgSearchStart.DoSearch) {
            return;
         }

         if(!_dlgSearchStart.SearchForGroup) {
            // All groups are loaded before the entry search runs; a single hit opens the entry
            // editor directly, and several hits are listed in a result dialog.
            _calEntryData.LateLoadAllGroups();
            Searcher s = new Searcher(_dlgSearchStart.SearchText, _dlgSearchStart.OptionCaseSensitive, _dlgSearchStart.OptionCommentsToo, null);
            List<Entry> foundEntries = s.Search();
            if(foundEntries != null && foundEntries.Count > 0) {
               if(foundEntries.Count == 1) {
                  this.HandleEditEntry(foundEntries[0]);
               }
               else {
                  SearchResultDlg dlg = new SearchResultDlg(foundEntries, this);
                  dlg.ShowDialog();
               }
            }
            else {
               MsgBoxes.Info(TG.get("Msg_NoEntriesFound"));
            }
         }
         else {
            // Without case sensitivity both sides are lowered, so "team" finds a group named "Team
            // A".
            string s = _dlgSearchStart.OptionCaseSensitive ? _dlgSearchStart.SearchText : _dlgSearchStart.SearchText.ToLower();
            List<Group> grL = new List<Group>();
            foreach(Group gr in _allGroups) {
               if(_dlgSearchStart.OptionCaseSensitive) {
                  if(gr.Name.Contains(s)) {
                     grL.Add(gr);
                  }
               }
               else {
                  if(gr.Name.ToLower().Contains(s)) {
                     grL.Add(gr);
                  }
               }
            }
            // Matching groups replace the whole selection. Selected entries and rows are cleared,
            // and the first match becomes the last selected group.
            if(grL.Count > 0) {
               foreach(Group gr in _allGroups) {
                  gr.IsSelected = false;
               }
               foreach(Group gr in grL) {
                  gr.IsSelected = true;
               }
               _selGroups.Clear();
               _selGroups.AddRange(grL);
               _selEntries.Clear();
               _selectedCalRows.Clear();
               _lastSelectedGroup = grL.First();
               this.ResetPreSelection();
               DoUpdateGroupSelectors();
               DoUpdateCalendar();
            }
            else {
               MsgBoxes.Info(TG.get("Msg_NoGroupFound"));
            }
         }
      }
      // --------------------------------------------------------
      private void HandleHelpCmdExecuted(object sender, ExecutedRoutedEventArgs e) {
         // The help window is created once and reused on later calls; the upgrade window below
         // works the same way.
         if(_helpWdw == null) {
            _helpWdw = new Calendar1.Windows.HelpWdw();
         }
         _helpWdw.ShowDialog();
      }
      // --------------------------------------------------------
      private void HandleUpgradeCmdExecuted(object sender, ExecutedRoutedEventArgs e) {
         if(_helpUpgradeWdw == null) {
            _helpUpgradeWdw = new Calendar1.Windows.HelpUpgradeWdw();
         }
         _helpUpgradeWdw.ShowDialog();
      }
      // --------------------------------------------------------
      private void HandleBuyRequestCmdExecuted(object sender, ExecutedRoutedEventArgs e) {
         BuyMailDlg dlg = new BuyMailDlg();
         dlg.ShowDialog();
      }
      // --------------------------------------------------------
      private void HandleImportKeyFileCmdExecuted(object sender, ExecutedRoutedEventArgs e) {
         ExpirationChecker.ImportKeyFile();
      }

      // ------------ command execution handlers for load ical -------------
      // --------------------------------------------------------
      private void HandleLoadFromDiskCmdExecuted(object sender, ExecutedRoutedEventArgs e) {
         // Only after a successful load is the calendar reloaded and rebuilt; any ErrorText is
         // then shown as a warning after the rebuild.
         bool ok = Global.PublicGroupFileInfos.LoadNewDiskFileInfo();
         if(ok) {
            CalUserSetup notifyData = this.CreateCurrentUserSetup();
            if(_calEntryData.DataChanged) _calEntryData.WriteToEntryFile();   // pending private changes first, as DoRefreshCalendar does
            _calEntryData.LoadEntries();
            this.CreateCalendarWdw(_calEntryData.Groups, notifyData);
            if(Global.PublicGroupFileInfos.ErrorText.Length > 0) {
               MsgBoxes.Warning(Global.PublicGroupFileInfos.ErrorText, TG.get("Gen_FileError"));
            }
         }
      }

      // ------------ command execution handlers for load ical from web -------------
      // --------------------------------------------------------
      private void HandleLoadFromNetCmdExecuted(object sender, ExecutedRoutedEventArgs e) {
         // The dialog starts with the last URL used. LastUrl is updated after the load even when
         // the load reports an error.
         LoadFromNetDlg dlg = new LoadFromNetDlg(Global.PublicGroupFileInfos.LastUrl);
         dlg.ShowDialog();
         if(dlg.DialogResult == true) {
            Global.PublicGroupFileInfos.LoadNewNetFileInfo(dlg.Url, dlg.Filter);
            Global.PublicGroupFileInfos.LastUrl = dlg.Url;
            if(Global.PublicGroupFileInfos.HasError == false) {
               CalUserSetup notifyData = this.CreateCurrentUserSetup();
               if(_calEntryData.DataChanged) _calEntryData.WriteToEntryFile();   // pending private changes first, as DoRefreshCalendar does
               _calEntryData.LoadEntries();
               this.CreateCalendarWdw(_calEntryData.Groups, notifyData);
            }
            else {
               MsgBoxes.Error(Global.PublicGroupFileInfos.ErrorText);
            }
         }
      }
      /// <summary>
      /// The command stays disabled while Global.WorkingInternetConnection is false.
      /// </summary>
      private void CanExecuteLoadFromNetCmd(object sender, CanExecuteRoutedEventArgs e) {
         e.CanExecute = Global.WorkingInternetConnection;
      }
      #region load from program web site
      // ------------ command execution handlers for load from program web site -------------
      // --------------------------------------------------------
      /// <summary>
      /// User gets all available groups from the program's web site
      /// </summary>
      private void HandleLoadFromK1AllExecuted(object sender, ExecutedRoutedEventArgs e) {
         // The dialog is built with an empty string and reports its own Error. It is shown only
         // when that is false; otherwise its ErrorText is shown instead.
         LoadFromK1deDlg dlg = new LoadFromK1deDlg("");
         if(dlg.Error == false) {
            dlg.ShowDialog();
            if(dlg.DialogResult == true) {
               // A failed load shows ErrorText; a successful one writes pending changes, reloads
               // entries and rebuilds the window.
               bool ok = Global.PublicGroupFileInfos.LoadNewNetFileInfo(dlg.Url, dlg.Filter);
               if(ok) {
                  CalUserSetup notifyData = this.CreateCurrentUserSetup();
                  if(_calEntryData.DataChanged) _calEntryData.WriteToEntryFile();   // pending private changes first, as DoRefreshCalendar does
                  _calEntryData.LoadEntries();
                  this.CreateCalendarWdw(_calEntryData.Groups, notifyData);
               }
               else {
                  MsgBoxes.Error(Global.PublicGroupFileInfos.ErrorText);
               }
            }
         }
         else {
            MsgBoxes.Error(TG.get("Msg_ErorrLoadingCal1ContentPage") + "\n\n" + dlg.ErrorText);
         }
      }

      private void CanExecuteLoadFromK1AllCmd(object sender, CanExecuteRoutedEventArgs e) {
         e.CanExecute = Global.WorkingInternetConnection;
      }
      #endregion
   }
}
