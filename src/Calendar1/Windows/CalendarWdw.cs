/*
 * Declares the main calendar window's state and command set, which its other partial files use.
 * Fields hold the loaded entry data, the full and selected group lists, the month controls and
 * their view models, the row and entry selection, the time range shown and its home position, the
 * column widths and a DispatcherTimer. Each command is a static RoutedUICommand exposed through a
 * read-only static property, so markup and handlers share one instance per command. Several
 * computed properties derive visibility and colour values from the screen width, the expiration
 * status and the colour setup, and they are evaluated again on every read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Calendar1.Constants;
using Calendar1.Data;
using Calendar1.Dialogs;
using Calendar1.Entities;
using Calendar1.Handler;
using Calendar1.UserControls;
using Calendar1.Utilities;
using Calendar1.Windows.ViewModel;
using Window = System.Windows.Window;
namespace Calendar1.Windows {
  public partial class CalendarWdw : Window, INotifyPropertyChanged {
    //
    // Singleton
    //
    public static CalendarWdw Current;

    //
    // constants
    //
    const double STANDARD_WIDTH_FACTOR = 0.93;
    const double WIDTH_GRIDSPLITTER = 2.0;
    const double WINDOW_FRAME_WIDTH = 8.5;
    /// <summary>
    /// 1600 - 1 = 1599, so ToolbarIconVisib shows the icons only for screens at least 1600 units
    /// wide.
    /// </summary>
    const double SMALL_SCREEN_WIDTH = 1600 - 1;
    const bool OK = true;
    const bool ERROR = false;
    /// <summary>
    /// 96 matches the density of WPF device-independent units, which are 1/96 inch each.
    /// </summary>
    const double DotsPerInch = 96.0;
    const int CLOCK_CYCLE_SEC = 5;
    const int AUTOUPDATE_CYCLES = 12;

    private Window _helpWdw;
    private Window _helpUpgradeWdw;
    /// <summary>
    /// Entry data of the window; the handlers flag edits through its DataChanged property and read
    /// failures from its ErrorText.
    /// </summary>
    private CalEntryData _calEntryData;
    /// <summary>
    /// _allGroups is ordered as the selectors are shown and is indexed by selector position;
    /// _selGroups holds the selected groups, and the group handlers keep it free of duplicates.
    /// </summary>
    private List<Group> _allGroups, _selGroups;
    /// <summary>
    /// Target of a menu-started export; it is set when a group is activated or imported and cleared
    /// when that group is deselected.
    /// </summary>
    private Group _lastSelectedGroup;
    /// <summary>
    /// Month controls; the select-all command asks each of them to select its rows.
    /// </summary>
    private MonthCalendarUC[] _monthCalUCs;
    private MonthCalDataVM[] _monthCalDats;
    /// <summary>
    /// One selector per item of _allGroups, rebuilt by CreateGroupSelectorsUCs.
    /// </summary>
    private GroupSelectorUC[] _groupSelectorUCs;
    private CalRowVM _lastSelectedCalRow;
    /// <summary>
    /// Selected rows; the first one supplies the date for copy and paste, and SelectionCompact
    /// expects them in date order.
    /// </summary>
    private List<CalRowVM> _selectedCalRows;
    /// <summary>
    /// Selected entries, possibly including entries of read-only groups; the edit commands filter
    /// on IsWritable.
    /// </summary>
    private List<Entry> _selEntries;
    /// <summary>
    /// User view setup; the normalise command clears the column widths kept in it.
    /// </summary>
    private CalUserSetup _calUserSetup;
    /// <summary>
    /// Start year, start month and month count of the shown range, moved by the navigation
    /// commands.
    /// </summary>
    private CalendarTimeParams _calTimParams;
    /// <summary>
    /// Start position that the home command copies back into _calTimParams.
    /// </summary>
    private CalendarTimeParams _HomeCal;
    /// <summary>
    /// _equalMonthUCWidth is the width each month control gets when all columns are equal;
    /// _monthUCMinWidth is the lower bound for a column while resizing.
    /// </summary>
    private double _equalMonthUCWidth, _monthUCMinWidth;
    private double _colWidthAtLastDragStart;
    /// <summary>
    /// DispatcherTimer raises its Tick on the UI thread, so a tick handler may touch the controls
    /// directly.
    /// </summary>
    private DispatcherTimer _timer;
    private int _autoupdateCycles = 0;

    /// <summary>
    /// When set, activating a group deselects all others first.
    /// </summary>
    private bool _radioMode;
    private CalRowVM _selectionStartCalRow;
    private CalRowVM _selectionEndCalRow;
    private double _standardWidth;
    /// <summary>
    /// Cleared when the column widths are normalised.
    /// </summary>
    private bool _differentColWidthMode = false;

    #region UICommands

    /// <summary>
    /// Static command objects are shared by every window instance; the parameterless constructor
    /// gives them no name, text or key gestures, so none are set here.
    /// </summary>
    private static RoutedUICommand _openGroupWdw = new RoutedUICommand();
    private static RoutedUICommand _openCalFile = new RoutedUICommand();
    private static RoutedUICommand _changeCalFile = new RoutedUICommand();

    private static RoutedUICommand _newEntry = new RoutedUICommand();
    private static RoutedUICommand _editEntry = new RoutedUICommand();
    private static RoutedUICommand _deleteEntry = new RoutedUICommand();
    private static RoutedUICommand _deleteEntries = new RoutedUICommand();
    private static RoutedUICommand _useTextmarker = new RoutedUICommand();
    private static RoutedUICommand _setTextmarkerColor1 = new RoutedUICommand();
    private static RoutedUICommand _setTextmarkerColor2 = new RoutedUICommand();
    private static RoutedUICommand _setTextmarkerColor3 = new RoutedUICommand();
    private static RoutedUICommand _setTextmarkerColor4 = new RoutedUICommand();
    private static RoutedUICommand _deleteTextmarks = new RoutedUICommand();
    private static RoutedUICommand _dayView = new RoutedUICommand();

    private static RoutedUICommand _newGroup = new RoutedUICommand();
    private static RoutedUICommand _newTerminGroup = new RoutedUICommand();
    private static RoutedUICommand _newBDGroup = new RoutedUICommand();
    private static RoutedUICommand _renameGroupCmd = new RoutedUICommand();
    private static RoutedUICommand _groupAlarming = new RoutedUICommand();
    private static RoutedUICommand _deletePrivGroup = new RoutedUICommand();
    private static RoutedUICommand _publishGroup = new RoutedUICommand();
    private static RoutedUICommand _movePrivGroupToLeft = new RoutedUICommand();
    private static RoutedUICommand _movePrivGroupToRight = new RoutedUICommand();
    private static RoutedUICommand _markAllEntriesOfGroupTM0 = new RoutedUICommand();
    private static RoutedUICommand _markAllEntriesOfGroupTM1 = new RoutedUICommand();
    private static RoutedUICommand _markAllEntriesOfGroupTM2 = new RoutedUICommand();
    private static RoutedUICommand _markAllEntriesOfGroupTM3 = new RoutedUICommand();
    private static RoutedUICommand _markAllEntriesOfGroupTM4 = new RoutedUICommand();
    private static RoutedUICommand _showThisGroupOnly = new RoutedUICommand();
    private static RoutedUICommand _deaktivatePubGroup = new RoutedUICommand();
    private static RoutedUICommand _delFromListPubGroup = new RoutedUICommand();
    private static RoutedUICommand _delRealPubGroup = new RoutedUICommand();
    private static RoutedUICommand _loadPublicGroupFileFromDisk = new RoutedUICommand();
    private static RoutedUICommand _loadPublicGroupFileFromNet = new RoutedUICommand();
    private static RoutedUICommand _loadFromK1All = new RoutedUICommand();
    private static RoutedUICommand _loadFromK1Ferien = new RoutedUICommand();
    private static RoutedUICommand _loadFromK1Sport = new RoutedUICommand();
    private static RoutedUICommand _loadFromOutlookCalendar = new RoutedUICommand();
    private static RoutedUICommand _writeToOutlookCalendar = new RoutedUICommand();
    private static RoutedUICommand _makePublicGroupPrivate = new RoutedUICommand();
    private static RoutedUICommand _managePublicGroups = new RoutedUICommand();
    private static RoutedUICommand _movePublicGroupToLeft = new RoutedUICommand();
    private static RoutedUICommand _movePublicGroupToRight = new RoutedUICommand();
    private static RoutedUICommand _groupFilter = new RoutedUICommand();
    private static RoutedUICommand _checkAlarms = new RoutedUICommand();

    private static RoutedUICommand _newShortTermReminder = new RoutedUICommand();
    private static RoutedUICommand _newShortTermEntryReminder = new RoutedUICommand();
    private static RoutedUICommand _manageRemindersCmd = new RoutedUICommand();

    private static RoutedUICommand _languageSetupCmd = new RoutedUICommand();
    private static RoutedUICommand _calendarOptionsCmd = new RoutedUICommand();
    private static RoutedUICommand _colorSetupCmd = new RoutedUICommand();
    private static RoutedUICommand _checkVersionCmd = new RoutedUICommand();
    private static RoutedUICommand _refreshCalendarCmd = new RoutedUICommand();
    private static RoutedUICommand _printCmd = new RoutedUICommand();
    private static RoutedUICommand _searchCmd = new RoutedUICommand();
    private static RoutedUICommand _helpCmd = new RoutedUICommand();
    private static RoutedUICommand _upgradeCmd = new RoutedUICommand();
    private static RoutedUICommand _importKeyFileCmd = new RoutedUICommand();
    private static RoutedUICommand _buyRequestCmd = new RoutedUICommand();
    private static RoutedUICommand _aboutCmd = new RoutedUICommand();

    private static RoutedUICommand _goFwd1Cmd = new RoutedUICommand();
    private static RoutedUICommand _goFwd2Cmd = new RoutedUICommand();
    private static RoutedUICommand _goFwd3Cmd = new RoutedUICommand();
    private static RoutedUICommand _goBwd1Cmd = new RoutedUICommand();
    private static RoutedUICommand _goBwd2Cmd = new RoutedUICommand();
    private static RoutedUICommand _goBwd3Cmd = new RoutedUICommand();
    private static RoutedUICommand _goHomeCmd = new RoutedUICommand();

    private static RoutedUICommand _normalizeColumnWidthCmd = new RoutedUICommand();
    private static RoutedUICommand _copyCmd = new RoutedUICommand();
    private static RoutedUICommand _cutCmd = new RoutedUICommand();
    private static RoutedUICommand _pasteCmd = new RoutedUICommand();
    private static RoutedUICommand _reDoCmd = new RoutedUICommand();
    private static RoutedUICommand _selectAll = new RoutedUICommand();
    private static RoutedUICommand _showSticker = new RoutedUICommand();

    private static RoutedUICommand _showInternalProps = new RoutedUICommand();
    private static RoutedUICommand _createKeyFile = new RoutedUICommand();
    private static RoutedUICommand _deleteKeyFile = new RoutedUICommand();

    /// <summary>
    /// Read-only static properties expose each command, for example to markup through x:Static,
    /// while the instance behind each one never changes.
    /// </summary>
    public static RoutedUICommand OpenGroupWdw { get { return _openGroupWdw; } } 
    public static RoutedUICommand OpenCalFile { get { return _openCalFile; } } 
    public static RoutedUICommand ChangeCalFile { get { return _changeCalFile; } } 

    public static RoutedUICommand NewEntry { get { return _newEntry; } }
    public static RoutedUICommand EditEntry { get { return _editEntry; } } 
    public static RoutedUICommand DeleteEntry { get { return _deleteEntry; } } 
    public static RoutedUICommand DeleteEntries { get { return _deleteEntries; } } 
    public static RoutedUICommand UseTextmarker { get { return _useTextmarker; } } 
    public static RoutedUICommand SetTextmarkerColor1 { get { return _setTextmarkerColor1; } } 
    public static RoutedUICommand SetTextmarkerColor2 { get { return _setTextmarkerColor2; } } 
    public static RoutedUICommand SetTextmarkerColor3 { get { return _setTextmarkerColor3; } } 
    public static RoutedUICommand SetTextmarkerColor4 { get { return _setTextmarkerColor4; } } 
    public static RoutedUICommand DeleteTextmarks { get { return _deleteTextmarks; } } 
    public static RoutedUICommand DayView { get { return _dayView; } } 

    public static RoutedUICommand NewGroup { get { return _newGroup; } } 
    public static RoutedUICommand NewTerminGroup { get { return _newTerminGroup; } } 
    public static RoutedUICommand NewBDGroup { get { return _newBDGroup; } } 
    public static RoutedUICommand RenameGroup { get { return _renameGroupCmd; } } 
    public static RoutedUICommand GroupAlarming { get { return _groupAlarming; } } 
    public static RoutedUICommand DeletePrivGroup { get { return _deletePrivGroup; } } 
    public static RoutedUICommand PublishGroup { get { return _publishGroup; } } 
    public static RoutedUICommand MovePrivGroupToLeft { get { return _movePrivGroupToLeft; } } 
    public static RoutedUICommand MovePrivGroupToRight { get { return _movePrivGroupToRight; } } 
    public static RoutedUICommand MarkAllEntriesOfGroupTM0 { get { return _markAllEntriesOfGroupTM0; } }
    public static RoutedUICommand MarkAllEntriesOfGroupTM1 { get { return _markAllEntriesOfGroupTM1; } }
    public static RoutedUICommand MarkAllEntriesOfGroupTM2 { get { return _markAllEntriesOfGroupTM2; } }
    public static RoutedUICommand MarkAllEntriesOfGroupTM3 { get { return _markAllEntriesOfGroupTM3; } }
    public static RoutedUICommand MarkAllEntriesOfGroupTM4 { get { return _markAllEntriesOfGroupTM4; } }

    public static RoutedUICommand ShowThisGroupOnly { get { return _showThisGroupOnly; } } 

    public static RoutedUICommand DeaktivatePubGroup { get { return _deaktivatePubGroup; } } 
    public static RoutedUICommand DelFromListPubGroup { get { return _delFromListPubGroup; } } 
    public static RoutedUICommand DelRealPubGroup { get { return _delRealPubGroup; } } 
    public static RoutedUICommand LoadPublicGroupFileFromDisk { get { return _loadPublicGroupFileFromDisk; } } 
    public static RoutedUICommand LoadPublicGroupFileFromNet { get { return _loadPublicGroupFileFromNet; } } 
    public static RoutedUICommand LoadFromK1Ferien { get { return _loadFromK1Ferien; } } 
    public static RoutedUICommand LoadFromK1Sport { get { return _loadFromK1Sport; } } 
    public static RoutedUICommand LoadFromOutlookCalendar { get { return _loadFromOutlookCalendar; } } 
    public static RoutedUICommand WriteToOutlookCalendar { get { return _writeToOutlookCalendar; } } 
    public static RoutedUICommand LoadFromK1All { get { return _loadFromK1All; } } 
    public static RoutedUICommand MakePublicGroupPrivate { get { return _makePublicGroupPrivate; } } 
    public static RoutedUICommand ManagePublicGroups { get { return _managePublicGroups; } } 
    public static RoutedUICommand MovePublicGroupToLeft { get { return _movePublicGroupToLeft; } } 
    public static RoutedUICommand MovePublicGroupToRight { get { return _movePublicGroupToRight; } } 
    public static RoutedUICommand GroupFilter { get { return _groupFilter; } }
    public static RoutedUICommand CheckAlarms { get { return _checkAlarms; } }

    public static RoutedUICommand CalendarOptionsCmd { get { return _calendarOptionsCmd; } }
    public static RoutedUICommand NewShortTermReminder { get { return _newShortTermReminder; } }
    public static RoutedUICommand NewShortTermEntryReminder { get { return _newShortTermEntryReminder; } }
    public static RoutedUICommand ManageRemindersCmd { get { return _manageRemindersCmd; } }
    public static RoutedUICommand LanguageSetupCmd { get { return _languageSetupCmd; } }
    public static RoutedUICommand ColorSetupCmd { get { return _colorSetupCmd; } }
    public static RoutedUICommand CheckVersionCmd { get { return _checkVersionCmd; } } 
    public static RoutedUICommand RefreshCalendar { get { return _refreshCalendarCmd; } }
    public static RoutedUICommand PrintCmd { get { return _printCmd; } }
    public static RoutedUICommand SearchCmd { get { return _searchCmd; } }
    public static RoutedUICommand HelpCmd { get { return _helpCmd; } }
    public static RoutedUICommand UpgradeCmd { get { return _upgradeCmd; } }
    public static RoutedUICommand ImportKeyFileCmd { get { return _importKeyFileCmd; } }
    public static RoutedUICommand BuyRequestCmd { get { return _buyRequestCmd; } }
    public static RoutedUICommand AboutCmd { get { return _aboutCmd; } } 

    public static RoutedUICommand GoFwd1Cmd { get { return _goFwd1Cmd; } }
    public static RoutedUICommand GoFwd2Cmd { get { return _goFwd2Cmd; } }
    public static RoutedUICommand GoFwd3Cmd { get { return _goFwd3Cmd; } }
    public static RoutedUICommand GoBwd1Cmd { get { return _goBwd1Cmd; } }
    public static RoutedUICommand GoBwd2Cmd { get { return _goBwd2Cmd; } }
    public static RoutedUICommand GoBwd3Cmd { get { return _goBwd3Cmd; } }
    public static RoutedUICommand GoHomeCmd { get { return _goHomeCmd; } }

    public static RoutedUICommand NormalizeColumnWidthCmd { get { return _normalizeColumnWidthCmd; } }
    public static RoutedUICommand CopyCmd { get { return _copyCmd; } }
    public static RoutedUICommand CutCmd { get { return _cutCmd; } }
    public static RoutedUICommand PasteCmd { get { return _pasteCmd; } }
    public static RoutedUICommand ReDoCmd { get { return _reDoCmd; } }
    public static RoutedUICommand SelectAll { get { return _selectAll; } }
    public static RoutedUICommand ShowSticker { get { return _showSticker; } }

    #endregion UICommands

    /// <summary>
    /// toolbar icons are only shown on wide screens
    /// </summary>
    public static Visibility ToolbarIconVisib {
      // Computed on each read, not cached.
      get {
        // Written as not-greater rather than less-or-equal, so a NaN width, which compares false
        // both ways, also collapses the icons; a 1920-wide screen shows them, a 1366-wide one
        // hides them.
        if ( !( SystemParameters.PrimaryScreenWidth > SMALL_SCREEN_WIDTH ) ) {
          return Visibility.Collapsed;
        }
        return Visibility.Visible;
      }
    }

    public static Visibility BuyRequestMIVisibility {
      get {
        // The buy item is visible only in the Testing status; every other status hides it.
        if ( ExpirationChecker.ExpireStatus != ExpirationChecker.ExpirationStatus.Testing ) {
          return Visibility.Collapsed;
        }
        return Visibility.Visible;
      }
    }

    public static Visibility HelpUpgradeVisibility {
      get {
        // The upgrade help is visible only in the Freeware status.
        if ( ExpirationChecker.ExpireStatus != ExpirationChecker.ExpirationStatus.Freeware ) {
          return Visibility.Collapsed;
        }
        return Visibility.Visible;
      }
    }

    public SolidColorBrush CurTextmarkerColor {
      get {
        // Without a colour setup the brush at index 1 is returned; otherwise the current colour
        // index selects from TextmarkerColors.
        if ( Global.ColorSetup == null ) {
          return Consts.TextmarkerColors[1];
        }
        return Consts.TextmarkerColors[( int ) Global.ColorSetup.CurTextmarkerColorIdx];
      }
    }

    /// <summary>
    /// A text-marker colour item is hidden while its colour is the current one.
    /// </summary>
    public Visibility TextmarkerColor1Visib {
      get {
        // Each colour item compares the current index with its own colour; with Green current,
        // only item 2 is collapsed and items 1, 3 and 4 are shown.
        return Global.ColorSetup.CurTextmarkerColorIdx != Consts.TM.Yellow ? Visibility.Visible : Visibility.Collapsed;
      }
    }
    public Visibility TextmarkerColor2Visib {
      get {
        return Global.ColorSetup.CurTextmarkerColorIdx != Consts.TM.Green ? Visibility.Visible : Visibility.Collapsed;
      }
    }
    public Visibility TextmarkerColor3Visib {
      get {
        return Global.ColorSetup.CurTextmarkerColorIdx != Consts.TM.Orange ? Visibility.Visible : Visibility.Collapsed;
      }
    }
    public Visibility TextmarkerColor4Visib {
      get {
        return Global.ColorSetup.CurTextmarkerColorIdx != Consts.TM.Blue ? Visibility.Visible : Visibility.Collapsed;
      }
    }

    public CalendarTimeParams CalTimParams {
      get { return _calTimParams; }
    }

    public bool RebuiltMonthCalUCs { get; set; }

    public string CurDateTimeText {
      // Recomputed from DateTime.Now on every read, so a binding shows a new time only when the
      // property is read again.
      get { return ApplUtil.CurDateTimeStr( DateTime.Now ); }
    }

    /// <summary>
    /// Static, so it is shared by all instances of the window.
    /// </summary>
    private static Group _renameGroup;
    /// <summary>
    /// One-shot flag: the load and write handlers read it and reset it to false, and while it is
    /// set they do not take their group from the command source.
    /// </summary>
    private bool _menuControlPanelClick;
    //
    // Drag And Drop
    //
    private DragDropEffects _dragDropEffects;
    private CalRowVM _dragStartCalRowVM;

    private Image _flagIcon;

    /// <summary>
    /// Flag to close window at output a a new Language Select window
    /// </summary>
    private bool _windowCloseForLanguageChange;

    private Image _stickerIcon;
    private NewOrEditEntryDlg _dlgNewOrEditEntry;
    private SearchStartDlg _dlgSearchStart;
    /// <summary>
    /// Created by the first show-sticker command and reused afterwards.
    /// </summary>
    private StickerWdw _wdwSticker;
    private double _wdwLeft;
    private double _wdwTop;
    private bool _isWindowActivated;

    private string _firstEntryChar;

  }
}
