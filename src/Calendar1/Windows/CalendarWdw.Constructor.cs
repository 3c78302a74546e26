/*
 * Sets up the main calendar window. It makes the window its own binding source and clears
 * selection and mode state. It then creates every routed command with a label from TG and its
 * keyboard shortcuts, and registers each command in this window's CommandBindings with Executed
 * and CanExecute handlers from the class's other partial files. After that it loads the markup,
 * fills the data fields, builds the calendar from the entry data's groups and the user setup,
 * starts the clock timer, and finally stores the instance in Current. Later steps depend on
 * earlier ones.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;
using System.Windows.Threading;
using System.Windows.Markup;
using Calendar1.Data;
using Calendar1.Entities;
using Calendar1.Windows.ViewModel;
using Calendar1.Utilities;

namespace Calendar1.Windows{
    public partial class CalendarWdw : Window, INotifyPropertyChanged {
        /// <summary>
        /// Both arguments are dereferenced without checks. pCalUserSetup.ColumnWidths must be
        /// non-null and have at least one element, or the constructor throws before the window is
        /// built. pCalEntryData must be non-null, because its Groups are read when the calendar is
        /// created.
        /// </summary>
        public CalendarWdw(CalEntryData pCalEntryData, CalUserSetup pCalUserSetup){
            // Bindings in the markup resolve against the window itself. The class implements
            // INotifyPropertyChanged, so properties for which it raises PropertyChanged refresh
            // the bound controls.
            DataContext = this;
            _windowCloseForLanguageChange = false;
            _firstEntryChar = null;
            // This chained assignment clears both ends of the row selection in one statement: the
            // end bound first, then the start bound.
            _selectionStartCalRow = _selectionEndCalRow = null;
            // PrimaryScreenWidth is in device-independent units, not physical pixels. For example,
            // a factor of 0.5 on a screen reported as 1920 wide gives 960.
            _standardWidth = SystemParameters.PrimaryScreenWidth * STANDARD_WIDTH_FACTOR;
            // Only the first stored width is checked: -1 there turns off different-column-width
            // mode, and any other value turns it on. For example, widths starting with -1 give
            // false, and widths starting with 120 give true.
            _differentColWidthMode = !(pCalUserSetup.ColumnWidths[0] == -1);
            // Each command takes its visible label from TG.get, so menus show the text for the
            // language active when the window is built. The second argument is the command name
            // and the third is the owner type. The gesture below makes Ctrl+K run this command.
            _openCalFile = new RoutedUICommand(TG.get("Cmd_OpenCalFile"), "OpenCalFile", typeof(CalendarWdw));
            _openCalFile.InputGestures.Add(new KeyGesture(Key.K, ModifierKeys.Control));
            // Not every command gets an input gesture. Commands without one, like this one, can
            // only be run from controls or menu items bound to them.
            _changeCalFile = new RoutedUICommand(TG.get("Cmd_ChangeCalFile"), "ChangeCalFileCmd", typeof(CalendarWdw));
            _newEntry = new RoutedUICommand(TG.get("Cmd_NewEntry"), "NewEntry", typeof(CalendarWdw));
            _newEntry.InputGestures.Add(new KeyGesture(Key.N, ModifierKeys.Control));
            _editEntry = new RoutedUICommand(TG.get("Cmd_EditEntry"), "EditEntry", typeof(CalendarWdw));
            _editEntry.InputGestures.Add(new KeyGesture(Key.M, ModifierKeys.Control));
            _deleteEntry = new RoutedUICommand(TG.get("Cmd_DeleteEntry"), "DeleteEntry", typeof(CalendarWdw));
            _deleteEntries = new RoutedUICommand(TG.get("Cmd_DeleteEntries"), "DeleteEntries", typeof(CalendarWdw));
            _useTextmarker = new RoutedUICommand(TG.get("Cmd_HighlightText"), "TextMarker", typeof(CalendarWdw));
            // The four colour commands are separate objects. At the bindings further down they
            // share HandleSetTextmarkerColor1CanExecute, so all four are enabled or disabled by
            // the same rule and differ only in their Executed handler.
            _setTextmarkerColor1 = new RoutedUICommand(TG.get("Gen_Yellow"), "TextMarker1", typeof(CalendarWdw));
            _setTextmarkerColor2 = new RoutedUICommand(TG.get("Gen_Green"), "TextMarker2", typeof(CalendarWdw));
            _setTextmarkerColor3 = new RoutedUICommand(TG.get("Gen_Red"), "TextMarker3", typeof(CalendarWdw));
            _setTextmarkerColor4 = new RoutedUICommand(TG.get("Gen_Blue"), "TextMarker4", typeof(CalendarWdw));
            _deleteTextmarks = new RoutedUICommand(TG.get("Cmd_UnHighlightText"), "DelTextMarks", typeof(CalendarWdw));
            // The owner type here is GroupTabsWdw, but the command is still bound in this window's
            // CommandBindings. The owner type only labels the command and does not decide where it
            // is handled.
            _openGroupWdw = new RoutedUICommand(TG.get("Cmd_GroupInfo"), "GroupInfo", typeof(GroupTabsWdw));
            _dayView = new RoutedUICommand(TG.get("Cmd_DayView"), "DayView", typeof(CalendarWdw));
            _dayView.InputGestures.Add(new KeyGesture(Key.T, ModifierKeys.Control));
            _newGroup = new RoutedUICommand(TG.get("Cmd_NewGroup"), "NewGroup", typeof(CalendarWdw));
            _newGroup.InputGestures.Add(new KeyGesture(Key.U, ModifierKeys.Control));
            _newTerminGroup = new RoutedUICommand(TG.get("Cmd_NewTerminGroup"), "NewTerminGroup", typeof(CalendarWdw));
            _newBDGroup = new RoutedUICommand(TG.get("Cmd_NewBirthdayGroup"), "NewBDGroup", typeof(CalendarWdw));
            _renameGroupCmd = new RoutedUICommand(TG.get("Cmd_Rename"), "RenameGroup", typeof(CalendarWdw));
            _groupAlarming = new RoutedUICommand(TG.get("Cmd_GroupAlarming"), "GroupAlarming", typeof(CalendarWdw));
            _deletePrivGroup = new RoutedUICommand(TG.get("Cmd_DeleteGroup"), "DeleteGroup", typeof(CalendarWdw));
            _publishGroup = new RoutedUICommand(TG.get("Cmd_PublishGroup"), "PublishGroup", typeof(CalendarWdw));
            _movePrivGroupToLeft = new RoutedUICommand(TG.get("Cmd_ShiftGroupToLeft"), "MoveGroupToLeft", typeof(CalendarWdw));
            _movePrivGroupToRight = new RoutedUICommand(TG.get("Cmd_ShiftGroupToRight"), "MoveGroupToRight", typeof(CalendarWdw));
            // These five commands share one label and differ only in their names and in the TM0 to
            // TM4 Executed handlers they are bound to. Any menu that shows them side by side shows
            // identical text.
            _markAllEntriesOfGroupTM0 = new RoutedUICommand(TG.get("Cmd_Textmarker"), "MarkAllEntriesOfGroupTM0", typeof(CalendarWdw));
            _markAllEntriesOfGroupTM1 = new RoutedUICommand(TG.get("Cmd_Textmarker"), "MarkAllEntriesOfGroupTM1", typeof(CalendarWdw));
            _markAllEntriesOfGroupTM2 = new RoutedUICommand(TG.get("Cmd_Textmarker"), "MarkAllEntriesOfGroupTM2", typeof(CalendarWdw));
            _markAllEntriesOfGroupTM3 = new RoutedUICommand(TG.get("Cmd_Textmarker"), "MarkAllEntriesOfGroupTM3", typeof(CalendarWdw));
            _markAllEntriesOfGroupTM4 = new RoutedUICommand(TG.get("Cmd_Textmarker"), "MarkAllEntriesOfGroupTM4", typeof(CalendarWdw));
            _showThisGroupOnly = new RoutedUICommand(TG.get("Cmd_ShowThisGroupOnly"), "ShowThisGroupOnly", typeof(CalendarWdw));
            _languageSetupCmd = new RoutedUICommand(TG.get("Cmd_SetLanguage"), "LanguageSetupCmd", typeof(CalendarWdw));
            _calendarOptionsCmd = new RoutedUICommand(TG.get("Cmd_CalendarOptions"), "CalendarOPtionsCmd", typeof(CalendarWdw));
            _colorSetupCmd = new RoutedUICommand(TG.get("Cmd_SetCalColors"), "ColorSetupCmd", typeof(CalendarWdw));
            _checkVersionCmd = new RoutedUICommand(TG.get("Cmd_NewVersionCheck"), "CheckVersionCmd", typeof(CalendarWdw));
            _refreshCalendarCmd = new RoutedUICommand(TG.get("Cmd_Refresh"), "RefreshCmd", typeof(CalendarWdw));
            // F5 with no modifier is a valid KeyGesture, so pressing F5 alone refreshes the
            // calendar.
            _refreshCalendarCmd.InputGestures.Add(new KeyGesture(Key.F5, ModifierKeys.None));
            _printCmd = new RoutedUICommand(TG.get("Cmd_Print"), "PrintCmd", typeof(CalendarWdw));
            _printCmd.InputGestures.Add(new KeyGesture(Key.D, ModifierKeys.Control));
            _searchCmd = new RoutedUICommand(TG.get("Cmd_Find"), "FindCmd", typeof(CalendarWdw));
            _searchCmd.InputGestures.Add(new KeyGesture(Key.F, ModifierKeys.Control));
            _helpCmd = new RoutedUICommand(TG.get("Cmd_Help"), "HelpWdwCmd", typeof(CalendarWdw));
            _helpCmd.InputGestures.Add(new KeyGesture(Key.F1));
            _upgradeCmd = new RoutedUICommand(TG.get("Cmd_Upgrade"), "UpgradeCmd", typeof(CalendarWdw));
            _buyRequestCmd = new RoutedUICommand(TG.get("Cmd_Cal1BuyRequest"), "BuyRequestCmd", typeof(CalendarWdw));
            _importKeyFileCmd = new RoutedUICommand(TG.get("Cmd_AfterBuyKeyFileImport"), "ImportKeyFileCmd", typeof(CalendarWdw));
            _loadPublicGroupFileFromDisk = new RoutedUICommand(TG.get("Cmd_LoadFromDiscOrLan"), "LoadPublickGroupFromDiskCmd", typeof(CalendarWdw));
            // Ctrl+O loads a group file from disk, and Ctrl+Shift+O, on the next command, loads
            // one from the web. WPF treats the two modifier sets as different gestures.
            _loadPublicGroupFileFromDisk.InputGestures.Add(new KeyGesture(Key.O, ModifierKeys.Control));
            _loadPublicGroupFileFromNet = new RoutedUICommand(TG.get("Cmd_LoadFromWeb"), "LoadPublickGroupFromNetCmd", typeof(CalendarWdw));
            _loadPublicGroupFileFromNet.InputGestures.Add(new KeyGesture(Key.O, ModifierKeys.Control | ModifierKeys.Shift));
            _loadFromK1All = new RoutedUICommand(TG.get("Cmd_AllEventsOnC1Website"), "LoadPublickGroupFromHPCmd", typeof(CalendarWdw));
            _loadFromK1Ferien = new RoutedUICommand(TG.get("Cmd_SchoolHolidays"), "LoadFromK1FerienCMD", typeof(CalendarWdw));
            _loadFromK1Sport = new RoutedUICommand(TG.get("Cmd_SportEvents"), "LoadFromK1SportCMD", typeof(CalendarWdw));
            _loadFromOutlookCalendar = new RoutedUICommand(TG.get("Cmd_ImportOutlookEntries"), "LoadFromOutlookCalendar", typeof(CalendarWdw));
            _writeToOutlookCalendar = new RoutedUICommand(TG.get("Cmd_ExportGroupToOutlook"), "WriteToOutlookCalendar", typeof(CalendarWdw));
            _makePublicGroupPrivate = new RoutedUICommand(TG.get("Cmd_MakeGroupPrivate"), "MakePublGrPrivateCmdCmd", typeof(CalendarWdw));
            _managePublicGroups = new RoutedUICommand(TG.get("Cmd_PublicGroupStartList"), "ManagePublicGroupsCcmd", typeof(CalendarWdw));
            _movePublicGroupToLeft = new RoutedUICommand(TG.get("Cmd_MovePublicGroupToLeft"), "MovePublicGroupToLeftCcmd", typeof(CalendarWdw));
            _movePublicGroupToRight = new RoutedUICommand(TG.get("Cmd_MovePublicGroupToRight"), "MovePublicGroupToRightCcmd", typeof(CalendarWdw));
            _groupFilter = new RoutedUICommand(TG.get("Cmd_GroupFilter"), "GroupFilterCcmd", typeof(CalendarWdw));
            _deaktivatePubGroup = new RoutedUICommand(TG.get("Cmd_DeactPublicGroup"), "DeaktivatePubGroup", typeof(CalendarWdw));
            _delFromListPubGroup = new RoutedUICommand(TG.get("Cmd_RemovePublicGroup"), "DelFromListPubGroup", typeof(CalendarWdw));
            _delRealPubGroup = new RoutedUICommand(TG.get("Cmd_DelPublicGroupPhys"), "DelRealPubGroup", typeof(CalendarWdw));
            _aboutCmd = new RoutedUICommand(TG.get("Cmd_AboutC1"), "AboutCmd", typeof(CalendarWdw));
            _aboutCmd.InputGestures.Add(new KeyGesture(Key.I, ModifierKeys.Control));
            // These navigation labels are literal strings, not TG lookups, so they do not follow
            // the selected language.
            _goFwd1Cmd = new RoutedUICommand("Einen Monat vor ...", "Fwd1Cmd", typeof(CalendarWdw));
            _goFwd1Cmd.InputGestures.Add(new KeyGesture(Key.Next, ModifierKeys.Shift));
            _goFwd2Cmd = new RoutedUICommand("Einen halben ZR vor ...", "Fwd2Cmd", typeof(CalendarWdw));
            _goFwd2Cmd.InputGestures.Add(new KeyGesture(Key.Next, ModifierKeys.Control));
            _goFwd3Cmd = new RoutedUICommand("Einen ganzen ZR vor ...", "Fwd3Cmd", typeof(CalendarWdw));
            // Key.Next is Page Down. Shift, Ctrl and no modifier give three step sizes forward,
            // and the matching Key.Prior (Page Up) gestures below give the same three steps
            // backward.
            _goFwd3Cmd.InputGestures.Add(new KeyGesture(Key.Next, ModifierKeys.None));
            _goBwd1Cmd = new RoutedUICommand("Einen Monat zur. ...", "Bwd1Cmd", typeof(CalendarWdw));
            _goBwd1Cmd.InputGestures.Add(new KeyGesture(Key.Prior, ModifierKeys.Shift));
            _goBwd2Cmd = new RoutedUICommand("Einen halben ZR zur. ...", "Bwd2Cmd", typeof(CalendarWdw));
            _goBwd2Cmd.InputGestures.Add(new KeyGesture(Key.Prior, ModifierKeys.Control));
            _goBwd3Cmd = new RoutedUICommand("Einen ganzen ZR zur. ...", "Bwd3Cmd", typeof(CalendarWdw));
            _goBwd3Cmd.InputGestures.Add(new KeyGesture(Key.Prior, ModifierKeys.None));
            _goHomeCmd = new RoutedUICommand("Startzeitraum. ...", "HomeCmd", typeof(CalendarWdw));
            // Home with no modifier goes back to the start period.
            _goHomeCmd.InputGestures.Add(new KeyGesture(Key.Home, ModifierKeys.None));
            _normalizeColumnWidthCmd = new RoutedUICommand(TG.get("Cmd_NormalColWidths"), "ResetColumnWidth", typeof(CalendarWdw));
            _normalizeColumnWidthCmd.InputGestures.Add(new KeyGesture(Key.B, ModifierKeys.Control));
            _copyCmd = new RoutedUICommand(TG.get("Cmd_Copy"), "CopyCmd", typeof(CalendarWdw));
            _copyCmd.InputGestures.Add(new KeyGesture(Key.C, ModifierKeys.Control));
            _cutCmd = new RoutedUICommand(TG.get("Cmd_Cut"), "CutCmd", typeof(CalendarWdw));
            _cutCmd.InputGestures.Add(new KeyGesture(Key.X, ModifierKeys.Control));
            _pasteCmd = new RoutedUICommand(TG.get("Cmd_Paste"), "PasteCmd", typeof(CalendarWdw));
            _pasteCmd.InputGestures.Add(new KeyGesture(Key.V, ModifierKeys.Control));
            // Ctrl+Z is bound to this command, whose label is looked up as Cmd_UnDo.
            _reDoCmd = new RoutedUICommand(TG.get("Cmd_UnDo"), "ReDoCmd", typeof(CalendarWdw));
            _reDoCmd.InputGestures.Add(new KeyGesture(Key.Z, ModifierKeys.Control));
            _selectAll = new RoutedUICommand(TG.get("Cmd_SelectAll"), "SelectAll", typeof(CalendarWdw));
            _selectAll.InputGestures.Add(new KeyGesture(Key.A, ModifierKeys.Control));
            _showSticker = new RoutedUICommand(TG.get("Cmd_ShowSticker"), "ShowSticker", typeof(CalendarWdw));
            _showSticker.InputGestures.Add(new KeyGesture(Key.N, ModifierKeys.Alt));
            _showInternalProps = new RoutedUICommand("Interne Eigenschaften", "InternProps", typeof(CalendarWdw));
            // These three commands use Ctrl+Alt+Shift chords and literal labels. They are reached
            // by keyboard and their labels are not localized.
            _showInternalProps.InputGestures.Add(new KeyGesture(Key.I, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift));
            _createKeyFile = new RoutedUICommand("CreateKeyFile", "CreateKeyFile", typeof(CalendarWdw));
            _createKeyFile.InputGestures.Add(new KeyGesture(Key.Q, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift));

            _deleteKeyFile = new RoutedUICommand("DeleteKeyFile", "DeleteKeyFile", typeof(CalendarWdw));
            _deleteKeyFile.InputGestures.Add(new KeyGesture(Key.W, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift));

            _checkAlarms = new RoutedUICommand(TG.get("Cmd_MemeoTestRun"), "CheckAlarms", typeof(CalendarWdw));
            // The next two commands are created with the same name string. Routed commands are
            // matched by object reference, not by name, so the two separate bindings below still
            // route each one to its own handler.
            _newShortTermReminder = new RoutedUICommand(TG.get("Cmd_NewShortTermFreeReminder"), "NewShortTermReminder", typeof(CalendarWdw));
            _newShortTermEntryReminder = new RoutedUICommand(TG.get("Cmd_NewShortTermEntryReminder"), "NewShortTermReminder", typeof(CalendarWdw));
            _manageRemindersCmd = new RoutedUICommand(TG.get("Cmd_ManageReminders"), "ManageRemindersCmd", typeof(CalendarWdw));
            // Each binding joins a command to its Executed handler and, where given, a CanExecute
            // handler. If a binding has an Executed handler and no CanExecute handler, WPF reports
            // the command as executable, so those commands are always enabled within this window.
            CommandBindings.Add(new CommandBinding(_openGroupWdw, HandleOpenGroupWdwExecuted, HandleOpenGroupWdwCanExecute));
            CommandBindings.Add(new CommandBinding(_openCalFile, HandleOpenCalFileExecuted, HandleOpenCalFileCanExecute));
            CommandBindings.Add(new CommandBinding(_changeCalFile, HandleChangeCalFileExecuted, HandleChangeCalFileCanExecute));
            CommandBindings.Add(new CommandBinding(_newEntry, HandleNewEntryExecuted, HandleNewEntryCanExecute));
            CommandBindings.Add(new CommandBinding(_editEntry, HandleEditEntryExecuted, HandleEditEntryCanExecute));
            CommandBindings.Add(new CommandBinding(_deleteEntry, HandleDeleteEntryExecuted, HandleDeleteEntryCanExecute));
            CommandBindings.Add(new CommandBinding(_deleteEntries, HandleDeleteEntriesExecuted, HandleDeleteEntriesCanExecute));

            CommandBindings.Add(new CommandBinding(_useTextmarker, HandleUseTextmarkerExecuted, HandleUseTextmarkerCanExecute));
            CommandBindings.Add(new CommandBinding(_setTextmarkerColor1, HandleSetTextmarkerColor1Executed, HandleSetTextmarkerColor1CanExecute));
            // Colours 2 to 4 deliberately reuse the colour 1 CanExecute handler, as noted where
            // the commands are created.
            CommandBindings.Add(new CommandBinding(_setTextmarkerColor2, HandleSetTextmarkerColor2Executed, HandleSetTextmarkerColor1CanExecute));
            CommandBindings.Add(new CommandBinding(_setTextmarkerColor3, HandleSetTextmarkerColor3Executed, HandleSetTextmarkerColor1CanExecute));
            CommandBindings.Add(new CommandBinding(_setTextmarkerColor4, HandleSetTextmarkerColor4Executed, HandleSetTextmarkerColor1CanExecute));
            CommandBindings.Add(new CommandBinding(_deleteTextmarks, HandleDeleteTextmarksExecuted, HandleDeleteTextmarksCanExecute));
            CommandBindings.Add(new CommandBinding(_dayView, HandleDayViewExecuted, HandleDayViewCanExecute));
            // The options, language, colour, version, refresh, print, search, help and licensing
            // commands have no CanExecute handler, so they never disable themselves.
            CommandBindings.Add(new CommandBinding(_languageSetupCmd, HandleLanguageSetupCmdExecuted));
            CommandBindings.Add(new CommandBinding(_calendarOptionsCmd, HandleCalendarSettingsCmdExecuted));
            CommandBindings.Add(new CommandBinding(_colorSetupCmd, HandleColorSetupCmdExecuted));
            CommandBindings.Add(new CommandBinding(_checkVersionCmd, HandleCheckVersionCmdExecuted));
            CommandBindings.Add(new CommandBinding(_refreshCalendarCmd, HandleRefreshCalendarCmdExecuted));
            CommandBindings.Add(new CommandBinding(_printCmd, HandlePrintCmdExecuted));
            CommandBindings.Add(new CommandBinding(_searchCmd, HandleSearchCmdExecuted));
            CommandBindings.Add(new CommandBinding(_helpCmd, HandleHelpCmdExecuted));
            CommandBindings.Add(new CommandBinding(_upgradeCmd, HandleUpgradeCmdExecuted));
            CommandBindings.Add(new CommandBinding(_buyRequestCmd, HandleBuyRequestCmdExecuted));
            CommandBindings.Add(new CommandBinding(_importKeyFileCmd, HandleImportKeyFileCmdExecuted));
            CommandBindings.Add(new CommandBinding(_loadPublicGroupFileFromDisk, HandleLoadFromDiskCmdExecuted));

            // The web, website and Outlook import and export commands each have their own
            // CanExecute handler. Whether they are enabled is decided there, not here.
            CommandBindings.Add(new CommandBinding(_loadPublicGroupFileFromNet, HandleLoadFromNetCmdExecuted, CanExecuteLoadFromNetCmd));
            CommandBindings.Add(new CommandBinding(_loadFromK1All, HandleLoadFromK1AllExecuted, CanExecuteLoadFromK1AllCmd));
            CommandBindings.Add(new CommandBinding(_loadFromK1Ferien, HandleLoadFromK1FerienExecuted, CanExecuteLoadFromK1Ferien));
            CommandBindings.Add(new CommandBinding(_loadFromK1Sport, HandleLoadFromK1SportExecuted, CanExecuteLoadFromK1Sport));
            CommandBindings.Add(new CommandBinding(_loadFromOutlookCalendar, HandleLoadFromOutlookCalendarExecuted, CanExecuteLoadFromOutlookCalendar));
            CommandBindings.Add(new CommandBinding(_writeToOutlookCalendar, HandleWriteToOutlookCalendarExecuted, CanExecuteWriteToOutlookCalendar));

            CommandBindings.Add(new CommandBinding(_makePublicGroupPrivate, HandleMakePublGroupPrivCmdExecuted));
            CommandBindings.Add(new CommandBinding(_managePublicGroups, HandleManagePublicGroupsCmdExecuted));
            CommandBindings.Add(new CommandBinding(_movePublicGroupToLeft, HandleMovePublicGroupToLeftCmdExecuted, CanExecuteMovePublicGroupToLeftCmd));
            CommandBindings.Add(new CommandBinding(_movePublicGroupToRight, HandleMovePublicGroupToRightCmdExecuted, CanExecuteMovePublicGroupToRightCmd));
            CommandBindings.Add(new CommandBinding(_groupFilter, HandleGroupFilterCmdExecuted, GroupFilterCmdCanExecute));
            // The two public-group commands bound here use handlers ending in EH and have no
            // CanExecute check. The physical delete on the next binding has one.
            CommandBindings.Add(new CommandBinding(_deaktivatePubGroup, DeaktivatePubGroupsCmdEH));
            CommandBindings.Add(new CommandBinding(_delFromListPubGroup, DelFromListPubGroupsCmdEH));
            CommandBindings.Add(new CommandBinding(_delRealPubGroup, DelRealPubGroupCmdEH, DelRealPubGroupCanExecute));
            CommandBindings.Add(new CommandBinding(_aboutCmd, HandleAboutCmdExecuted));
            // Each of the seven navigation commands is bound with only an Executed handler, so the
            // Page Up, Page Down and Home gestures are always active in this window.
            CommandBindings.Add(new CommandBinding(_goFwd1Cmd, HandleGoFwd1CmdExecuted));
            CommandBindings.Add(new CommandBinding(_goFwd2Cmd, HandleGoFwd2CmdExecuted));
            CommandBindings.Add(new CommandBinding(_goFwd3Cmd, HandleGoFwd3CmdExecuted));
            CommandBindings.Add(new CommandBinding(_goBwd1Cmd, HandleGoBwd1CmdExecuted));
            CommandBindings.Add(new CommandBinding(_goBwd2Cmd, HandleGoBwd2CmdExecuted));
            CommandBindings.Add(new CommandBinding(_goBwd3Cmd, HandleGoBwd3CmdExecuted));
            CommandBindings.Add(new CommandBinding(_goHomeCmd, HandleGoHomeCmdExecuted));
            // Resetting column widths has a CanExecute handler, so Ctrl+B can be turned off
            // depending on the column width state.
            CommandBindings.Add(new CommandBinding(_normalizeColumnWidthCmd, HandleNormalizeColWidthsCmd, HandleNormalizeColumnWidthCanExec)); 
            CommandBindings.Add(new CommandBinding(_copyCmd, HandleCopyCmdExecuted, HandleCopyCmdCanExec));
            CommandBindings.Add(new CommandBinding(_cutCmd, HandleCutCmdExecuted, HandleCutCmdCanExec)); 
            CommandBindings.Add(new CommandBinding(_pasteCmd, HandlePasteCmdExecuted, HandlePasteCmdCanExec));
            CommandBindings.Add(new CommandBinding(_reDoCmd, HandleReDoCmdExecuted, HandleReDoCmdCanExec));
            CommandBindings.Add(new CommandBinding(_selectAll, HandleSelectAllCmdExecuted, HandleSelectAllCmdCanExec));
            CommandBindings.Add(new CommandBinding(_showSticker, HandleShowStickerCmdExecuted, HandleShowStickerCmdCanExec));
            CommandBindings.Add(new CommandBinding(_showInternalProps, HandleShowInternalPropsCmdExecuted));
            CommandBindings.Add(new CommandBinding(_createKeyFile, HandleCreateKeyFileCmdExecuted));
            CommandBindings.Add(new CommandBinding(_deleteKeyFile, HandleDeleteKeyFileCmdExecuted));
            CommandBindings.Add(new CommandBinding(_checkAlarms, HandleCheckAlarmsCmdExecuted));
            // The free reminder and the entry reminder are bound to different CanExecute handlers,
            // so they can be enabled independently even though they share a command name.
            CommandBindings.Add(new CommandBinding(_newShortTermReminder, HandleNewShortTermReminderCmdExecuted, HandleReminderStuffCanExecute));
            CommandBindings.Add(new CommandBinding(_newShortTermEntryReminder, HandleNewShortTermEntryReminderCmdExecuted, 
                                                    HandleNewShortTermEntryReminderCanExecute));
            CommandBindings.Add(new CommandBinding(_manageRemindersCmd, HandleManageRemindersCmdExecuted, ManageRemindersCmdCanExecute));
            // The handlers for creating, renaming and alarming groups are bound without a
            // CanExecute handler and are always available.
            CommandBindings.Add(new CommandBinding(_newGroup, HandleNewGroupExecuted));
            CommandBindings.Add(new CommandBinding(_newTerminGroup, HandleNewTerminGroupExecuted));
            CommandBindings.Add(new CommandBinding(_newBDGroup, HandleNewBDGroupExecuted));
            CommandBindings.Add(new CommandBinding(_renameGroupCmd, HandleRenameGroupExecuted));
            CommandBindings.Add(new CommandBinding(_groupAlarming, HandleGroupAlarmingExecuted));
            CommandBindings.Add(new CommandBinding(_deletePrivGroup, HandleDeleteGroupExecuted, HandleDeleteGroupCanExecute));
            // Publishing a group reuses HandleDeleteGroupCanExecute, so publish and delete are
            // enabled under exactly the same condition.
            CommandBindings.Add(new CommandBinding(_publishGroup, HandlePublishGroupExecuted, HandleDeleteGroupCanExecute));
            CommandBindings.Add(new CommandBinding(_movePrivGroupToLeft, HandleMovePrivGroupToLeftExecuted, HandleMovePrivGroupToLeftCanExecute));
            CommandBindings.Add(new CommandBinding(_movePrivGroupToRight, HandleMovePrivGroupToRightExecuted, HandleMovePrivGroupToRightCanExecute));
            // All five mark-all-entries commands share one CanExecute handler, so they are enabled
            // or disabled together.
            CommandBindings.Add(new CommandBinding(_markAllEntriesOfGroupTM0, HandleMarkAllEntriesOfGroupTM0Executed, HandleMarkAllEntriesOfGroupTMXCanExecute));
            CommandBindings.Add(new CommandBinding(_markAllEntriesOfGroupTM1, HandleMarkAllEntriesOfGroupTM1Executed, HandleMarkAllEntriesOfGroupTMXCanExecute));
            CommandBindings.Add(new CommandBinding(_markAllEntriesOfGroupTM2, HandleMarkAllEntriesOfGroupTM2Executed, HandleMarkAllEntriesOfGroupTMXCanExecute));
            CommandBindings.Add(new CommandBinding(_markAllEntriesOfGroupTM3, HandleMarkAllEntriesOfGroupTM3Executed, HandleMarkAllEntriesOfGroupTMXCanExecute));
            CommandBindings.Add(new CommandBinding(_markAllEntriesOfGroupTM4, HandleMarkAllEntriesOfGroupTM4Executed, HandleMarkAllEntriesOfGroupTMXCanExecute));
            CommandBindings.Add(new CommandBinding(_showThisGroupOnly, HandleShowThisGroupOnlyExecuted, HandleShowThisGroupOnlyCanExecute));
            // Escape is added to the shared ApplicationCommands.Close gesture list, which belongs
            // to the whole application and not just this window. Each new instance of this window
            // adds another Escape gesture to that same list; Window_Closed removes it again.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, HandleCloseExecuted));
            ApplicationCommands.Close.InputGestures.Add(new KeyGesture(Key.Escape));
            // InitializeComponent loads the markup and creates named elements such as btnClose.
            // Any use of those elements, like the visibility and focus calls below, must come
            // after it. The command bindings are already in place when the markup's command
            // sources first ask CanExecute.
            InitializeComponent();
            // The time parameters are set up with -1 for all three arguments before
            // CreateCalendarWdw runs.
            _calTimParams = new CalendarTimeParams(-1, -1, -1);
            _lastSelectedCalRow = null;
            _lastSelectedGroup = null;
            _radioMode = false;
            // The selection lists start empty rather than null, so code that counts or walks the
            // selection works before anything is selected.
            _selectedCalRows = new List<CalRowVM>();
            _selEntries = new List<Entry>();
            // The entry data must be stored before CreateCalendarWdw runs, because that call
            // receives its Groups.
            _calEntryData = pCalEntryData;
            _menuControlPanelClick = false;
            // ShowToday lives on the static Global class, so this setting is shared with all code
            // that reads it, and every new window sets it back to true.
            Global.ShowToday = true;
            // PrimaryScreenHeight is in device-independent units, so display scaling matters. A
            // 1080-pixel-high screen at 100 percent reports 1080 and shows the button. At 125
            // percent it reports 864, and the button is collapsed.
            btnClose.Visibility = SystemParameters.PrimaryScreenHeight > 1000 ? Visibility.Visible : Visibility.Collapsed;
            // This builds the calendar columns from the groups and the user setup. It needs the
            // fields set above, among them the column width mode, standard width, selection lists
            // and entry data.
            CreateCalendarWdw(_calEntryData.Groups, pCalUserSetup);
            // Global.StickerSetup must already be loaded, because its Notes are read here to
            // choose the sticker icon.
            SetStickerIcon(Global.StickerSetup.Notes);
            btnClose.Focus();
            // The timer is started only after the columns and the sticker icon exist, so its first
            // tick finds a fully built window.
            InitNStartTimer(CLOCK_CYCLE_SEC);
            // Each new window replaces any earlier value in Current, so readers of Current always
            // get the most recently fully built window.
            Current = this; // Jetzt erst publizieren, Daten sind konsistent.
        }
    }
}
