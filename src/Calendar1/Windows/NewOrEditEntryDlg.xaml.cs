/*
 * A modal dialog to create, edit, show or delete one calendar entry in a group of kind Termin or
 * of another kind, which the code treats as a birthday. The constructors pick a dialog mode from
 * the entry's name and a read-only flag, then fill the group combo box, name, date, comment and
 * reminder fields. On save, GetEntryFromMask builds a text line in the layout EntryFileParser
 * expects and parses it into a new Entry. btnSave_Click adds that entry and any repeated copies to
 * Entries and closes with DialogResult true. Static fields carry the repeat, period and
 * autonumbering choices from one dialog instance to the next, and Window_Closing empties the
 * results unless the dialog closed with true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using System.Data;
using System.Text;

using Calendar1.Utilities;
using Calendar1.Entities;
using Calendar1.Data;
using Calendar1.Constants;
using Calendar1.Handler;

using PrivoVan;


namespace Calendar1.Windows
{
    /// <summary>
    /// Interaction logic for NewOrEditEntryDlg.xaml
    /// </summary>
    public partial class NewOrEditEntryDlg : Window
    {
        /// <summary>
        /// Source of the selectable groups; it is also passed to the new-group dialog.
        /// </summary>
        private CalEntryData _calEntryData;
        private Entry _entry;                   // bestehender oder zu erzeugender Eintrag
        /// <summary>
        /// Filled by btnSave_Click with the first entry followed by any repeats; emptied on cancel,
        /// on a failed repeat check, and when closing without DialogResult true.
        /// </summary>
        private List<Entry> _entries;           // neue Einträge
        /// <summary>
        /// The group currently chosen in the combo box; set from _groupList by index. Its Kind
        /// switches the layout between event and birthday.
        /// </summary>
        private Group _group;
        private bool _entryDeleted;
        /// <summary>
        /// Kept in step with the combo box items, so cbxGroup.SelectedIndex indexes into it
        /// directly; after a new group is created it becomes the full, unfiltered
        /// _calEntryData.Groups.
        /// </summary>
        private List<Group> _groupList;
        /// <summary>
        /// True only for a new entry whose day selection is not Divers, and the three-argument
        /// constructor can still turn it off; SetRepeatModeSelVis also requires a Termin group
        /// before it shows the repeat expander.
        /// </summary>
        private bool _repeatAllowed;
        /// <summary>
        /// Set by a mouse-up on the combo box, so only a selection the user makes resets the name,
        /// date and reminder fields; the selection the constructor sets keeps the entry's own
        /// values.
        /// </summary>
        private bool _cbxGroupClicked;
        /// <summary>
        /// Static: the last repeat end date picked, reused by SetRepeatFields in later dialogs;
        /// MinValue means none has been picked yet.
        /// </summary>
        private static DateTime _dtPickSelDate = DateTime.MinValue;
        /// <summary>
        /// Static, so the period or single-entries choice outlives the dialog; UsePeriod reports it
        /// to the caller.
        /// </summary>
        private static bool _rbnPeriodIsChecked = true;                     // Ausgangszustand auf TRUE (Zeitraum)
        /// <summary>
        /// Static index of the repeat radio saved at the last repeat save: 0 no repeat, 1 weeks, 2
        /// days, 3 xth weekday, 4 xth day of month; the starting value -1, like 0, makes
        /// SetRepeatFields show the defaults.
        /// </summary>
        private static int _rbnNrChecked = -1;                              // unchecked
        /// <summary>
        /// Static state of the autonumbering checkbox; restored in the constructor and saved on
        /// every successful save.
        /// </summary>
        private static bool? _cbxAutoNumerationIsChecked = false;
        /// <summary>
        /// Static state of the autonumbering checkbox inside the repeat expander; it is saved only
        /// when the expander was open during save.
        /// </summary>
        private static bool? _cbxAutoNumeration2IsChecked = false;

        /// <summary>
        /// Popups created on demand; Window_PreviewMouseUp closes whichever is open.
        /// </summary>
        private TimePicker _timePicker;
        /// <summary>
        /// A new instance is created on each date-picker button click.
        /// </summary>
        private DatePickerK1 _datePicker;

        /// <summary>
        /// NewEntry when the passed entry's name is empty, DisplayOnly when the read-only flag is
        /// set, otherwise ModifyEntry.
        /// </summary>
        private enum DialogMode
        {
            NewEntry,
            ModifyEntry,
            DisplayOnly
        }
        /// <summary>
        /// Fixed by the main constructor; it decides which controls are usable and which title text
        /// is shown.
        /// </summary>
        private DialogMode _dialogMode;

        /// <summary>
        /// Derived in btnSave_Click from whichever repeat radio is checked, with Off when none of
        /// those it tests is checked.
        /// </summary>
        private enum RepeatMode
        {
            Off, EveryXWeeks, EveryXDays, EveryXthWeekdayOfMonth, EveryXthDayOfMonth, EverLastOfMonth, EveryYear
        }

        private string _errorText;          // Text für Errormessage wenn beim Datenparsen ein Fehler gefunden wird
        /// <summary>
        /// Static texts of the two interval boxes; SetRepeatFields restores them when a saved
        /// repeat choice exists.
        /// </summary>
        private static string _tbxEveryXWeeksText;
        private static string _tbxEveryXDaysText;
        /// <summary>
        /// After a save this holds the parsed entry; after cancel, delete or closing without
        /// DialogResult true it is null.
        /// </summary>
        public Entry Entry { get { return _entry; } set { _entry = value; } }  // gibt den bestehenden oder neuen Entry zurück
        /// <summary>
        /// The entries a caller should write: the first entry plus repeated copies, empty when the
        /// dialog was not saved.
        /// </summary>
        public List<Entry> Entries { get { return _entries; } }

        /// <summary>
        /// True only after the delete button, which also sets Entry to null.
        /// </summary>
        public bool EntryDeleted { get { return _entryDeleted; } }
        /// <summary>
        /// Set when the nested new-group dialog returned a group, so the caller knows the group
        /// list changed.
        /// </summary>
        public bool NewGroupCreated { get; private set; }

        /// <summary>
        /// Visible only when the day selection kind is Compact; read through the binding set up by
        /// DataContext = this.
        /// </summary>
        public Visibility RbnsPeriodSingleVisib { get; private set; }
        /// <summary>
        /// Visible only for a new entry on a Divers day selection.
        /// </summary>
        public Visibility CbxAutoNumerationVisib { get; private set; }

        public bool UsePeriod { get { return _rbnPeriodIsChecked; } }
        /// <summary>
        /// Light gray in DisplayOnly mode, light yellow in the other modes.
        /// </summary>
        public SolidColorBrush ExpAlarmingBg { get; private set; }

        /// <summary>
        /// When given, this text replaces the entry's name and the caret goes to its end, so typing
        /// can continue instead of overwriting a selection.
        /// </summary>
        private string _firstInputChar;
        public bool IsAutoNumerationSet { get { return (bool)cbxAutoNumeration.IsChecked; } }

        /// <summary>
        /// Running number for autonumbered names; -1 means not yet set up in the current save, and
        /// btnSave_Click resets it to -1 before each build.
        /// </summary>
        private int _entryRunningNbr;
        /// <summary>
        /// Text before and after the running number, found once per save by AddEntryToList.
        /// </summary>
        private string _leftStr;
        private string _rightStr;

        // Konstruktoren  Datumsauswahl    
        public NewOrEditEntryDlg(Entry pEntry, CalEntryData pCalEntryData, DaySelectionKind pDaySelKind, bool pDlgIsReadOnly)
            : this(pEntry, pCalEntryData, pDaySelKind, pDlgIsReadOnly, null) { }

        // Konstruktoren  Datumsauswahl  ohne pDlgIsReadOnly
        public NewOrEditEntryDlg(Entry pEntry, CalEntryData pCalEntryData, DaySelectionKind pDaySelKind)
            : this(pEntry, pCalEntryData, pDaySelKind, false) { }

        // Konstruktoren  Datumsauswahl  ohne pDaySelKind und pDlgIsReadOnly
        public NewOrEditEntryDlg(Entry pEntry, CalEntryData pCalEntryData, bool pRepeatAllowed)
            : this(pEntry, pCalEntryData, DaySelectionKind.Single)
        {
            // false takes the repeats away that the main constructor would offer.
            _repeatAllowed = _repeatAllowed && pRepeatAllowed;
            // Recomputes the repeat expander visibility with the narrowed flag, since the main
            // constructor's group selection may have evaluated it with the wider value.
            SetRepeatModeSelVis();
        }

        // Konstruktoren  Datumsauswahl  ohne pDaySelKind und pDlgIsReadOnly
        public NewOrEditEntryDlg(Entry pEntry, CalEntryData pCalEntryData)
            : this(pEntry, pCalEntryData, true) { }

        // Konstruktoren   Hauptkonstruktor
        public NewOrEditEntryDlg(Entry pEntry, CalEntryData pCalEntryData, DaySelectionKind pDaySelKind, bool pDlgIsReadOnly, string pFirstInputChar)
        {
            // Controls must exist before any of the code below touches them.
            InitializeComponent();
            // Restores the stored window placement under the same key that Window_Closing stores
            // it with.
            Global.WindowDataTable.SetWindowPosAndSize("NewOrEditEntryDlg", this);

            DataContext = this;     // wird für die Visibilities gebraucht
            _entry = pEntry;
            _group = pEntry.Group;
            _calEntryData = pCalEntryData;

            // Zuerst den DialogModus feststellen
            _dialogMode = (pEntry.Name == string.Empty ? DialogMode.NewEntry : 
                         (pDlgIsReadOnly ? DialogMode.DisplayOnly : DialogMode.ModifyEntry));
            // Restores the autonumbering checkbox from the previous dialog.
            cbxAutoNumeration.IsChecked = _cbxAutoNumerationIsChecked;
            // A new entry gets its save button enabled from the start, and repeats are offered
            // unless the days were picked as Divers.
            if (_dialogMode == DialogMode.NewEntry)
            {
                btnDelete.Visibility = Visibility.Hidden;       // künstlich
                btnTimePicker.Visibility = Visibility.Visible;
                btnSave.IsEnabled = true;                       // ist nur im Dialog NewModifyEntry nötig, da dort bei Multiselect nicht gesagt werden kann, was sich geändert hat, deshalb standardmässig hier einmal anknipsen
                _repeatAllowed = (pDaySelKind != DaySelectionKind.Divers);
                btnCancel.Content = TG.get("Gen_Cancel");
                // Autonumbering is offered only for Divers, where several scattered days get the
                // same name.
                CbxAutoNumerationVisib = (pDaySelKind == DaySelectionKind.Divers ? Visibility.Visible : Visibility.Collapsed);
            }
            else if (_dialogMode == DialogMode.ModifyEntry)
            {
                // Editing offers no repeats; the save button stays off until a change handler
                // enables it.
                _repeatAllowed = false;
                btnSave.IsEnabled = false;
                btnCancel.Content = TG.get("Gen_Cancel");
                CbxAutoNumerationVisib = Visibility.Collapsed;
            }
            else if (_dialogMode == DialogMode.DisplayOnly)
            {
                // Read-only mode: inputs are disabled, editing buttons hidden, tooltips removed
                // and the cancel button becomes a close button.
                _repeatAllowed = false;
                cbxGroup.IsEnabled = false;
                tbxName.IsEnabled = false;
                tbxDate.IsEnabled = false;
                expRepeatMode.IsEnabled = false;
                expRepeatMode.IsEnabled = false;
                expRepeatMode.IsEnabled = false;
                ExpAlarmingBg = Brushes.LightGray;
                tbxComment.IsEnabled = false;
                
                btnNewGroup.Visibility = Visibility.Hidden;     // künstlich
                btnDatePicker.Visibility = Visibility.Hidden;   // künstlich
                btnTimePicker.Visibility = Visibility.Hidden;  // künstlich
                expRepeatMode.Visibility = Visibility.Hidden;   // künstlich
                btnDelete.Visibility = Visibility.Hidden;       // künstlich
                btnSave.Visibility = Visibility.Hidden;         // künstlich
                CbxAutoNumerationVisib = Visibility.Collapsed;

                cbxGroup.ToolTip = null;
                tbxDate.ToolTip = null;
                tbxName.ToolTip = null;
                tbxComment.ToolTip = null;
                expAlarming.ToolTip = null;
                btnCancel.Content = TG.get("Gen_Close");
            }

            // First label choice by group kind; SetNameAndDateTimeFields sets it again below
            // together with the title and tab order.
            if (_group.Kind == Group.Kinds.Termin)
                tblDatum.Text = TG.get("Noee_tbl_DateTime"); 
            else
                tblDatum.Text = TG.get("Noee_tbl_DateOfBirth"); 

            _entries = new List<Entry>();
            _entryDeleted = false;
            _cbxGroupClicked = false;
            NewGroupCreated = false;
            // _groupList must be filled before cbxGroup.SelectedItem is set, because the selection
            // event indexes into it.
            _groupList = new List<Group>();
            List<string> groupTextList = new List<string>();

            // Filter of the writable Groups, the modified has to be in it !!!
            if (_dialogMode == DialogMode.ModifyEntry || _dialogMode == DialogMode.NewEntry)
            {
                // Only writable groups are offered; for an existing entry only those of the same
                // kind, so an event cannot be moved into a birthday group or the other way round.
                foreach (Group grp in _calEntryData.Groups)
                {
                    if (grp.IsWritable)
                    {
                        if (pEntry.Name == string.Empty || grp.Kind == pEntry.Group.Kind)
                        {
                            _groupList.Add(grp);
                            groupTextList.Add(grp.NameWithPrefix);
                        }
                    }
                }
                cbxGroup.ItemsSource = groupTextList;
                // Selecting by display text works because groupTextList and _groupList were filled
                // in step; the resulting selection event sets _group from the same index.
                if (_entry.Group != null)
                    cbxGroup.SelectedItem = pEntry.Group.NameWithPrefix;
                else
                    cbxGroup.SelectedItem = null;

                // An entry in a public group keeps its group: the combo box is locked and no new
                // group can be made.
                if (_group.IsPublic)
                {
                    cbxGroup.IsEnabled = false;
                    btnNewGroup.Visibility = Visibility.Hidden;
                };
            }
            else
            {
                // Read-only mode lists only the entry's own group.
                _groupList.Add(pEntry.Group);
                groupTextList.Add(pEntry.Group.NameWithPrefix);
                cbxGroup.ItemsSource = groupTextList;
                cbxGroup.SelectedIndex = 0;
            }

            // Felder Name und Datum ausfüllen
            _firstInputChar = pFirstInputChar;
            // A first typed character that opened the dialog takes the place of the stored name.
            if (_firstInputChar != null)
                tbxName.Text = _firstInputChar;
            else
                tbxName.Text = _entry.Name;
            // The date text comes from the entry in the format the edit dialog uses;
            // GetEntryFromMask later parses it back.
            tbxDate.Text = _entry.DatesToEditDlgStr();           
            SetVisibilityTimePicker();

            // The period/single choice is shown only for Compact selections and starts from the
            // static choice of the last dialog.
            RbnsPeriodSingleVisib = (pDaySelKind == DaySelectionKind.Compact ? Visibility.Visible : Visibility.Collapsed);
            rbnPeriod.IsChecked = _rbnPeriodIsChecked;
            rbnSingleEntries.IsChecked = !_rbnPeriodIsChecked;

            // Mehrfachselektion
            if (_dialogMode != DialogMode.DisplayOnly && (pDaySelKind == DaySelectionKind.Compact || pDaySelKind == DaySelectionKind.Single))
                tbxDate.IsEnabled = btnDatePicker.IsEnabled = btnTimePicker.IsEnabled = true;
            else
                tbxDate.IsEnabled = btnDatePicker.IsEnabled = btnTimePicker.IsEnabled = false;
            // For Divers the date box stays disabled, but a time of day can still be picked.
            if (_dialogMode != DialogMode.DisplayOnly && pDaySelKind == DaySelectionKind.Divers)
                btnTimePicker.IsEnabled = true;

            // Comments are stored with "#|" in place of line breaks; GetEntryFromMask converts
            // them back before parsing.
            tbxComment.Text = _entry.Comment.Replace("#|", Environment.NewLine);

            // Loads the reminder choice from the entry itself, not from the group.
            SetAlarmingFields(false);

            // Editable modes focus the name: everything is selected for a plain open, while the
            // caret goes to the end after a first input character.
            if (_dialogMode != DialogMode.DisplayOnly)
            {
                ExpAlarmingBg = Brushes.LightYellow;
                if (_firstInputChar == null)
                    tbxName.SelectAll();
                else
                    tbxName.CaretIndex = tbxName.Text.Length;
                tbxName.Focus();    
            }
            else
                btnCancel.Focus();
            
            // Sets title, labels and tab order for the group kind.
            SetNameAndDateTimeFields();
            SetTooltipsNameAndDate();

            EntryFileParser.Init(null);

        }
   
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Saves window placement on every close, whatever the result.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Global.WindowDataTable.StoreWindowData("NewOrEditEntryDlg", this);
            // Only save and delete close with DialogResult true; closing by the title bar returns
            // nothing, as the cancel button does.
            if (DialogResult != true)
            {
                _entries.Clear();
                _entry = null;
            }
        }

        /// <summary>
        /// Builds the entry from the mask, then for an open repeat expander appends one copy per
        /// interval up to the picked end date, and closes with DialogResult true only when
        /// everything checked out.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Nothing to save after a delete has set the entry to null.
            if (_entry == null)
                return;

            // The newly parsed entry does not carry these values, so they are taken from the
            // original entry and copied onto it.
            bool entryBegOfPeriod = _entry.IsBeginOfPeriod;
            bool entryEndOfPeriod = _entry.IsEndOfPeriod;
            Consts.TM textmarkerValue = _entry.TextmarkerValue;

            // Makes AddEntryToList set up autonumbering again for this save.
            _entryRunningNbr = -1;
            Entry newEntry = GetEntryFromMask();

            // A null result means the mask or the parser failed; the else branch shows why.
            if (newEntry != null)
            {
                _entry = newEntry;
                _entry.IsBeginOfPeriod = entryBegOfPeriod;
                _entry.IsEndOfPeriod = entryEndOfPeriod;
                _entry.TextmarkerValue = textmarkerValue;
                                   
                // First Entry !!!
                AddEntryToList(_entry.Date, _entry.ToDate);

                // Repeat behandeln
                RepeatMode repeatMode =
                    rbnEveryXWeeks.IsChecked == true ? RepeatMode.EveryXWeeks :
                    (rbnEveryXDays.IsChecked == true ? RepeatMode.EveryXDays :
                    (rbnEveryXthWeekdayOfMonth.IsChecked == true ? RepeatMode.EveryXthWeekdayOfMonth :
                    (rbnEveryXthDayOfMonth.IsChecked == true ? RepeatMode.EveryXthDayOfMonth :
                    (rbnEveryYear.IsChecked == true ? RepeatMode.EveryYear : RepeatMode.Off))));
                // Working start date moved forward for each copy; toDtStarting is the end of a
                // period, and MinValue marks a single-day entry.
                DateTime dtStarting = _entry.Date;
                DateTime toDtStarting = _entry.ToDate.Date;

                // Es wird eine Liste von Einträgen generiert, die geschrieben wird
                if (expRepeatMode.IsExpanded)
                {
                    DateTime toDate;

                    string errStr = null;
                    // The repeat end date; SetRepeatFields gives dtPick a date whenever the
                    // expander opens.
                    toDate = (DateTime)dtPick.SelectedDate;

                    // Yearly repeats need a span of at least 365 days and at most 100 years, other
                    // modes at most 365 days; for example a yearly repeat from the 1st of March to
                    // the 1st of January after it spans 306 days and is refused.
                    if (repeatMode == RepeatMode.EveryYear)
                    {
                        if (toDate.Year - _entry.Date.Year > 100)
                            errStr = TG.get("Noee_msg_TSmax100years");
                        else if ((toDate - _entry.Date).TotalDays < 365)
                            errStr = TG.get("Noee_msg_TSmin1year");
                    }
                    else
                        if ((toDate - _entry.Date).TotalDays > 365)
                            errStr = TG.get("Noee_msg_TSmax1year");

                    // The first entry is already in _entries, so the list is cleared to leave the
                    // dialog open and unchanged for another try.
                    if (errStr != null)
                    {
                        MsgBoxes.Warning(errStr);
                        dtPick.Focus();
                        _entries.Clear();
                        return;
                    }
                
                    bool ready = true;
                    if (repeatMode == RepeatMode.EveryXWeeks)
                    {
                        int intVal;
                        bool isNumber = Int32.TryParse(tbxEveryXWeeks.Text, out intVal);
                        // Accepted interval is 1 to 53 weeks; anything else or non-numeric text
                        // stops the save.
                        if (!isNumber || intVal <= 0 || intVal > 53)
                        {
                            MsgBoxes.Warning(TG.get("Gen_EnterValueFromTo", "0", "52"));
                            tbxEveryXWeeks.SelectAll();
                            tbxEveryXWeeks.Focus();
                            _entries.Clear();
                            return;
                        }
                        int addXDays = intVal * 7;
                        ready = false;
                        if (isNumber && intVal > 0)
                        {
                            // Shifts start and end by the interval until the compared date passes
                            // toDate; a copy on toDate itself is kept. Starting on the 1st every 2
                            // weeks with toDate the 31st gives copies on the 15th and 29th.
                            do
                            {
                                dtStarting = dtStarting.AddDays(addXDays);
                                if (toDtStarting > DateTime.MinValue) 
                                    toDtStarting = toDtStarting.AddDays(addXDays);

                                // For a period the end date is compared, so a copy whose period
                                // would reach past toDate is left out.
                                ready = ((toDtStarting > DateTime.MinValue ? toDtStarting : dtStarting) > toDate);

                                if (!ready)
                                    AddEntryToList(dtStarting, toDtStarting);
                            }
                            while (!ready);
                        }
                    }
                    else if (repeatMode == RepeatMode.EveryXDays)
                    {
                        int intVal;
                        bool isNumber = Int32.TryParse(tbxEveryXDays.Text, out intVal);
                        // Accepted interval is 1 to 365 days.
                        if (!isNumber || intVal <= 0 || intVal > 365)
                        {
                            MsgBoxes.Warning(TG.get("Gen_EnterValueFromTo", "0", "365"));
                            tbxEveryXDays.SelectAll();
                            tbxEveryXDays.Focus();
                            _entries.Clear();
                            return;
                        }
                        ready = false;
                        // Same stepping as the weekly case, with the interval in days.
                        do
                        {
                            dtStarting = dtStarting.AddDays(intVal);
                            if (toDtStarting > DateTime.MinValue) toDtStarting = toDtStarting.AddDays(intVal);

                            ready = ((toDtStarting > DateTime.MinValue ? toDtStarting : dtStarting) > toDate);
                            if (!ready)
                                AddEntryToList(dtStarting, toDtStarting);
                        }
                        while (!ready);
                    }
                    else if (repeatMode == RepeatMode.EveryXthWeekdayOfMonth)
                    {
                        // Which occurrence of its weekday the start date is: days 1-7 give 1, 8-14
                        // give 2, up to 29-31 giving 5; the 16th gives (15 / 7) + 1 = 3.
                        int thDayOfWk = (_entry.Date.Day - 1) / 7 + 1;
                        // Begins with the month after the entry and stops before reaching toDate.
                        dtStarting = _entry.Date.AddMonths(1);
                        while (dtStarting < toDate)
                        {
                            // A month without that occurrence, such as a fifth one, returns
                            // MinValue and gets no copy; copies here are single-day entries.
                            DateTime newDT = GetXthWeekdayOfMonth(dtStarting, _entry.Date.DayOfWeek, thDayOfWk);
                            if (newDT > DateTime.MinValue && newDT <= toDate)
                                AddEntryToList(newDT);
                            dtStarting = dtStarting.AddMonths(1);
                        }
                    }
                    else if (repeatMode == RepeatMode.EveryXthDayOfMonth)
                    {
                            // Each copy lands on the date one month after the previous one;
                            // DateTime.AddMonths uses the month's last day when the day does not
                            // exist, and a copy on toDate itself is included.
                            int day = _entry.Date.Day;
                            dtStarting = _entry.Date.AddMonths(1);
                            while (dtStarting <= toDate)
                            {
                                AddEntryToList(dtStarting);
                                dtStarting = dtStarting.AddMonths(1);
                            };
                    }
                    else if (repeatMode == RepeatMode.EveryYear)
                    {
                        // Same stepping as the weekly case, one year at a time.
                        ready = false;
                        do
                        {
                            dtStarting = dtStarting.AddYears(1);
                            if (toDtStarting > DateTime.MinValue) toDtStarting = toDtStarting.AddYears(1);
                       
                            ready = ((toDtStarting > DateTime.MinValue ? toDtStarting : dtStarting) > toDate);
                            if (!ready)
                                AddEntryToList(dtStarting, toDtStarting);
                        }
                        while (!ready);
                    }

                    // Für den nächsten Aufruf muss gespeichert werden
                    if (rbnNoRepeat.IsChecked == true)
                        _rbnNrChecked = 0;
                    else if (rbnEveryXWeeks.IsChecked == true)
                        _rbnNrChecked = 1;
                    else if (rbnEveryXDays.IsChecked == true)
                        _rbnNrChecked = 2;
                    else if (rbnEveryXthWeekdayOfMonth.IsChecked == true)
                        _rbnNrChecked = 3;
                    else if (rbnEveryXthDayOfMonth.IsChecked == true)
                        _rbnNrChecked = 4;
                    // These texts and the radio index are restored by SetRepeatFields in the next
                    // dialog that opens its repeat expander.
                    _tbxEveryXWeeksText = tbxEveryXWeeks.Text;
                    _tbxEveryXDaysText = tbxEveryXDays.Text;
                    _cbxAutoNumeration2IsChecked = cbxAutoNumeration2.IsChecked;
                    
                }

                // Saved whether or not repeats were used.
                _cbxAutoNumerationIsChecked = cbxAutoNumeration.IsChecked;

                // Setting DialogResult closes the modal dialog, and Window_Closing then keeps
                // Entry and Entries.
                this.DialogResult = true;
            }
            else
            {
                
                // A parser error text takes priority; otherwise the message set by
                // GetEntryFromMask is shown.
                if (EntryFileParser.Error.Length > 0)
                {
                    MsgBoxes.Warning(EntryFileParser.Error, TG.get("Msg_InputError"));
                    tbxDate.Select(2, 4);
                    tbxDate.Focus();
                }
                else
                    MsgBoxes.Warning(_errorText, TG.get("Msg_InputError"));
            }
        }

        /// <summary>
        /// Appends one entry with the given dates; with autonumbering on, each call gives the next
        /// number, so the first entry and its repeats get rising numbers.
        /// </summary>
        private void AddEntryToList(DateTime pDTFrom, DateTime pDtTo)
        {
            string entryName;
            // With autonumbering off every copy keeps the name unchanged.
            if (cbxAutoNumeration2.IsChecked == false)
                entryName = _entry.Name;
            else
            {
                if (_entryRunningNbr == -1)
                {
                    // Splits the name around a number via Util.ExtractNumber, and the count
                    // carries on from the number it finds.
                    Util.ExtractNumber(_entry.Name, out _leftStr, out _entryRunningNbr, out _rightStr);
                    // No number found: numbering starts at 1 after a dash, so "Kurs" gives
                    // "Kurs-1", "Kurs-2", "Kurs-3".
                    if (_entryRunningNbr == -1) 
                    {
                        _leftStr = _entry.Name + "-";
                        _rightStr = string.Empty;
                        _entryRunningNbr = 1;    
                    }
                }
                entryName = $"{_leftStr}{_entryRunningNbr.ToString()}{_rightStr}";
                _entryRunningNbr++;
            }
            // Every generated entry takes the group, comment, reminder and textmarker of the parsed
            // first entry; only dates and name vary.
            _entries.Add(new Entry(_entry.Group, pDTFrom, pDtTo, entryName, _entry.Comment, _entry.AlarmLevel, _entry.TextmarkerValue));
        }

        /// <summary>
        /// Single-day variant: MinValue as end marks an entry without period.
        /// </summary>
        private void AddEntryToList(DateTime pDTFrom)
        {
            AddEntryToList(pDTFrom, DateTime.MinValue);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The caller sees a deletion through EntryDeleted and a null Entry.
            _entryDeleted = true;
            _entry = null;
            // True, so Window_Closing does not treat this as a cancel.
            this.DialogResult = true;
        }

        private void btnNewGroup_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when _calEntryData does not allow another private group.
            if (!_calEntryData.MayAddPrivateGroup())
                return;
            NewGroupDlg ngDlg = new NewGroupDlg(_calEntryData, _entry.Group, _entry.Group.Kind);
            ngDlg.ShowDialog();   // Dies arbeitet mit Referenzen, is'klar
            // A null group means the nested dialog was left without creating one.
            if (ngDlg.Group != null)
            { 
                NewGroupCreated = true;
                // List and items are now both built from the full group list, unfiltered, so
                // indices stay aligned; setting SelectedItem raises the selection event that
                // updates _group.
                _groupList = _calEntryData.Groups;
                cbxGroup.ItemsSource = _calEntryData.Groups.Select(p => p.NameWithPrefix);
                cbxGroup.SelectedItem = ngDlg.Group.NameWithPrefix;
                tbxName.Focus();
                btnSave.IsEnabled = true;
            }
        }

        private void btncancel_Click(object sender, RoutedEventArgs e)
        {
            // Same clearing as in Window_Closing for a result that is not true.
            _entries.Clear();
            _entry = null;
        }

        /// <summary>
        /// Keeps _group, the repeat expander and the time button in line with the chosen group; a
        /// user click also resets fields to the new group's defaults.
        /// </summary>
        private void cbxGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _group = _groupList[cbxGroup.SelectedIndex];
            SetRepeatModeSelVis();
            SetVisibilityTimePicker(); 
            // The flag is false during the constructor's own selection, so the entry's values are
            // not overwritten at opening.
            if (_cbxGroupClicked)
            {
                SetNameAndDateTimeFields();
                SetAlarmingFields(true);
                btnSave.IsEnabled = true;
                SetTooltipsNameAndDate(); 
                tbxName.SelectAll();
                tbxName.Focus();
            }
        }

        /// <summary>
        /// Focusing an interval box checks its repeat radio, so typing a number selects that mode.
        /// </summary>
        private void tbxAllXWeeks_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null)
                return;
            rbnEveryXWeeks.IsChecked = true;
        }

        private void tbxAllXDays_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null)
                return;
            rbnEveryXDays.IsChecked = true;
        }

        /// <summary>
        /// Checking a radio with an interval box moves focus into that box with its text selected.
        /// </summary>
        private void rbnClickEH(object sender, RoutedEventArgs e)
        {
            RadioButton rbn = sender as RadioButton;
            if (rbn == null)
                return;
            if (rbn == rbnEveryXWeeks)
            {
                tbxEveryXWeeks.SelectAll();
                tbxEveryXWeeks.Focus();
            }
            else if (rbn == rbnEveryXDays)
            {
                tbxEveryXDays.SelectAll();
                tbxEveryXDays.Focus();
            }
        }

        private void expRepeatMode_Expanded(object sender, RoutedEventArgs e)
        {
            // Parses the mask first so the repeat labels and date limits can be based on the
            // entered date; without a valid date the expander closes again. The parsed entry is kept
            // apart, so the entry passed in stays for save.
            Entry entry = GetEntryFromMask();
            // Without a parseable mask the repeat options cannot be based on a date.
            if (entry == null)
            {
                MsgBoxes.Warning(TG.get("Reminding_Wrn_EnterDate"), TG.get("Gen_Hint"));
                expRepeatMode.IsExpanded = false;
                tbxDate.SelectAll();
                tbxDate.Focus();
            }
            else
            {
                // Labels and picker limits follow the parsed date, and stored repeat choices are
                // restored.
                SetRepeatFields(entry);
            }
        }

        /// <summary>
        /// The text blocks act as larger click targets for their radio buttons.
        /// </summary>
        private void tblRepeatClick(object sender, MouseButtonEventArgs e)
        {
            TextBlock tbl = sender as TextBlock;
            if (tbl == tblNoRepeat)
                rbnNoRepeat.IsChecked = true;
            else if (tbl == tblEveryXWeeks1 || tbl == tblEveryXWeeks2)
            {
                rbnEveryXWeeks.IsChecked = true;
                tbxEveryXWeeks.SelectAll();
                tbxEveryXWeeks.Focus();
            }
            else if (tbl == tblEveryXDays1 || tbl == tblEveryXDays2)
            {
                rbnEveryXDays.IsChecked = true;
                tbxEveryXDays.SelectAll();
                tbxEveryXDays.Focus();
            }
            else if (tbl == tblEveryXthWeekdayOfMonth)
                rbnEveryXthWeekdayOfMonth.IsChecked = true;
            else if (tbl == tblEveryXthDayOfMonth)
                rbnEveryXthDayOfMonth.IsChecked = true;
            else if (tbl == tblEveryYear)
                rbnEveryYear.IsChecked = true;
        }

        private void expReminding_Expanded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Labels for the reminder radios; any click counts as a change and enables save.
        /// </summary>
        private void tblAlarmingClick(object sender, MouseButtonEventArgs e)
        {
            TextBlock tbl = sender as TextBlock;
            if (tbl == tblAlarmingFromGroup1 || tbl == tblAlarmingFromGroup2)
                rbnAlarmingFromGroup.IsChecked = true;
            else if (tbl == tblNoAlarming)
                rbnNoAlarming.IsChecked = true;
            else if (tbl == tblDoAlarming)
            {
                rbnDoAlarming.IsChecked = true;
                tbxCntDaysBefore.SelectAll();
                tbxCntDaysBefore.Focus();
            }
            btnSave.IsEnabled = true;
        }

        /// <summary>
        /// Typing a day count implies an explicit reminder.
        /// </summary>
        private void tbxCntDaysBefore_GotFocus(object sender, RoutedEventArgs e)
        {
            rbnDoAlarming.IsChecked = true;
            btnSave.IsEnabled = true;
        }

        /// <summary>
        /// Marks the next combo box selection as made by the user; see cbxGroup_SelectionChanged.
        /// </summary>
        private void cbxGroup_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _cbxGroupClicked = true;
        }

        /// <summary>
        /// Any edit enables save, which matters for ModifyEntry where save starts disabled.
        /// </summary>
        private void tbxEntryData_PrevKeyDown(object sender, RoutedEventArgs e)
        {
            btnSave.IsEnabled = true;    // enable save button  
        }

        private void rbnReminding_Click(object sender, RoutedEventArgs e)
        {
            btnSave.IsEnabled = true;    // enable save button
        }

        /// <summary>
        /// Same as the overload above, for key events.
        /// </summary>
        private void tbxEntryData_PrevKeyDown(object sender, KeyEventArgs e)
        {
            btnSave.IsEnabled = true;    // enable save button  
        }

        /// <summary>
        /// Selecting the whole date on focus lets a new date be typed over it.
        /// </summary>
        private void tbxDate_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            tbxDate.SelectAll();
        }

        /// <summary>
        /// Any mouse release inside the window closes an open picker popup, whose Closed handler
        /// then takes over its choice.
        /// </summary>
        private void Window_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_timePicker != null && _timePicker.IsOpen)
                _timePicker.IsOpen = false;
            if (_datePicker != null  && _datePicker.IsOpen)
                _datePicker.IsOpen = false;
        }

        /// <summary>
        /// Opens a date popup starting on the typed date, or failing that the entry's date, or
        /// today.
        /// </summary>
        private void btnDatePicker_Click(object sender, RoutedEventArgs e)           // Datepicker
        {
            DateTime dt;
            bool wasParseable = DateTime.TryParse(tbxDate.Text, out dt);            
            DateTime selectedDate = (wasParseable ? dt : (_entry != null ? _entry.Date : DateTime.Now.Date));

            // A new popup each time, with its own Closed handler.
            _datePicker = new DatePickerK1(selectedDate);
            _datePicker.PlacementTarget = btnDatePicker;
            _datePicker.Placement = PlacementMode.Right;
            _datePicker.VerticalOffset = 0;      // hoffset =  10 bringt es gerade davor
            _datePicker.HorizontalOffset = 10;
            _datePicker.IsOpen = false;
            _datePicker.Closed += _datePicker_Closed;
            _datePicker.IsOpen = !_datePicker.IsOpen;
        }

        /// <summary>
        /// Writes the picked date into the date box; MinValue means nothing was picked.
        /// </summary>
        private void _datePicker_Closed(object sender, EventArgs e)
        {
            if (_datePicker.SelectedDate != DateTime.MinValue)
            {
                tbxDate.Text.EndsWith(" ");
                string textBoxText = tbxDate.Text.Trim();
                string dpSelDateString = _datePicker.SelectedDate.ToShortDateString();
                // Text ending with "-" is an open period, so the picked date becomes its end:
                // "01.03.2025 -" turns into "01.03.2025 - 15.03.2025"; otherwise the text is
                // replaced.
                if (!textBoxText.EndsWith("-"))
                    tbxDate.Text = dpSelDateString;
                else
                    tbxDate.Text = textBoxText + " " + dpSelDateString;
                btnSave.IsEnabled = true;
            }
        }

        /// <summary>
        /// The time popup is created once and reused; each click toggles it.
        /// </summary>
        private void btnTimePicker_Click(object sender, RoutedEventArgs e)
        {
            if (_timePicker == null)
            {
                _timePicker = new TimePicker();
                _timePicker.PlacementTarget = this;
                _timePicker.Placement = PlacementMode.Right;
                _timePicker.VerticalOffset = -12;   
                _timePicker.HorizontalOffset = -20;
                _timePicker.IsOpen = false;
                _timePicker.ScrollToMiddle();
                _timePicker.Closed += _timePopup_Closed;
            }
            if (! _timePicker.IsOpen)
                _timePicker.IsOpen = true;
            else
                _timePicker.IsOpen = false;
        }

        /// <summary>
        /// Adds the picked time to the date text; an empty pick changes nothing.
        /// </summary>
        private void _timePopup_Closed(object sender, EventArgs e)
        {
            if (! string.IsNullOrEmpty(_timePicker.SelectedTimeOfDayStr))
            {
                // For a single date the first token is kept as date and any old time is replaced,
                // so "12.05.2025 10:00" with 14:30 gives "12.05.2025 14:30"; unparseable text
                // falls back to the entry's date.
                if (! tbxDate.Text.Contains(" - "))
                {
                    string[] dtParts = tbxDate.Text.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    DateTime dt = DateTime.MinValue;
                    if (dtParts != null && dtParts.Length > 0 && DateTime.TryParse(dtParts[0], out dt))
                        tbxDate.Text = dt.ToString("d") + " " + _timePicker.SelectedTimeOfDayStr;
                    else
                        tbxDate.Text = _entry.Date.Date.ToString("d") + " " + _timePicker.SelectedTimeOfDayStr;
                }
                else
                    tbxDate.Text += " " + _timePicker.SelectedTimeOfDayStr; 
                tbxName.Focus();
                btnSave.IsEnabled = true;
            }
        }

        /// <summary>
        /// Stored statically so the next dialog starts the repeat end at the same date.
        /// </summary>
        private void dtPick_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            _dtPickSelDate = (DateTime)dtPick.SelectedDate;
        }

        /// <summary>
        /// Static storage lets UsePeriod and the next dialog see the choice.
        /// </summary>
        private void rbnPeriod_Checked(object sender, RoutedEventArgs e)
        {
            _rbnPeriodIsChecked = true;
        }

        private void rbnSingleEntries_Checked(object sender, RoutedEventArgs e)
        {
            _rbnPeriodIsChecked = false;
        }

        #region Hilfsmethoden
        /// <summary>
        /// For events the date comes first in tab order, for birthdays the name; the title also
        /// distinguishes new from edit.
        /// </summary>
        private void SetNameAndDateTimeFields()
        {
            if (_group.Kind == Group.Kinds.Termin)
            {
                tblHeadLine.Text = (_dialogMode == DialogMode.NewEntry ? 
                    TG.get("Noee_TitleNewEntry", TG.get("Gen_Event")) :
                    TG.get("Noee_TitleEditEntry", TG.get("Gen_Event")));

                tblDatum.Text = TG.get("Noee_tbl_DateTime");
                tblName.Text = TG.get("Gen_Event"); 
                tbxDate.TabIndex = 10;
                tbxName.TabIndex = 20;
                tbxComment.TabIndex = 30;
            }
            else    // Geburtstag
            {
                tblHeadLine.Text = (_dialogMode == DialogMode.NewEntry ? 
                    TG.get("Noee_TitleNewEntry", TG.get("Gen_Birthday")) :
                    TG.get("Noee_TitleEditEntry", TG.get("Gen_Birthday")) );

                tblName.Text = TG.get("Gen_Name");
                tblDatum.Text = TG.get("Noee_tbl_DateOfBirth");
                tbxName.TabIndex = 10;
                tbxDate.TabIndex = 20;
                tbxComment.TabIndex = 30;
            }
                

        }

        /// <summary>
        /// Repeats are offered only for Termin groups and only when _repeatAllowed holds.
        /// </summary>
        private void SetRepeatModeSelVis()
        {
            if (_group.Kind != Group.Kinds.Termin || !_repeatAllowed)
                expRepeatMode.Visibility = Visibility.Hidden;
            else
                expRepeatMode.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// The time button is shown for Termin groups outside DisplayOnly.
        /// </summary>
        private void SetVisibilityTimePicker()
        {
            if (_dialogMode != DialogMode.DisplayOnly && _group.Kind == Group.Kinds.Termin)
                btnTimePicker.Visibility = Visibility.Visible;
            else
                btnTimePicker.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Fills the repeat controls when the expander opens: saved choices from the last repeat
        /// save, or defaults, plus labels and picker limits based on the entry's date.
        /// </summary>
        private void SetRepeatFields(Entry e)
        {
            // No saved choice: "no repeat" is checked and both interval boxes get "x", each fixed
            // to the width measured for that text.
            if (_rbnNrChecked <= 0)
            {
                rbnNoRepeat.IsChecked = true;
                tbxEveryXWeeks.Text = "x";
                tbxEveryXWeeks.Measure(new Size(100, 100));
                tbxEveryXWeeks.MaxWidth = tbxEveryXWeeks.MinWidth = tbxEveryXWeeks.DesiredSize.Width;
                tbxEveryXDays.Text = "x";
                tbxEveryXDays.Measure(new Size(100, 100));
                tbxEveryXDays.MaxWidth = tbxEveryXDays.MinWidth = tbxEveryXDays.DesiredSize.Width;
            }
            else
            {
                // Restores the radio saved as _rbnNrChecked by btnSave_Click.
                switch (_rbnNrChecked)
                {
                    case 0: rbnNoAlarming.IsChecked = true; break;
                    case 1: rbnEveryXWeeks.IsChecked = true; break;
                    case 2: rbnEveryXDays.IsChecked = true; break;
                    case 3: rbnEveryXthWeekdayOfMonth.IsChecked = true; break;
                    case 4: rbnEveryXthDayOfMonth.IsChecked = true; break;
                    default: rbnNoAlarming.IsChecked = true; break;
                }
                tbxEveryXWeeks.Text = _tbxEveryXWeeksText;
                tbxEveryXDays.Text = _tbxEveryXDaysText;
                cbxAutoNumeration2.IsChecked = _cbxAutoNumeration2IsChecked;
            }

            // Datumsdependenten Checkbox-Texte setzen
            // -----------------------------------------
            int thDayOfWk = (e.Date.Day - 1) / 7 + 1;
            // Uses the same occurrence formula as btnSave_Click, so the label matches the dates
            // generated; DayNames is indexed by DayOfWeek, where Sunday is 0.
            tblEveryXthWeekdayOfMonth.Text = $"{TG.get("Gen_Every")} {thDayOfWk.ToString()}. {Consts.DayNames[(int)e.Date.DayOfWeek]} {TG.get("Gen_OfMonth")}";
            tblEveryXthDayOfMonth.Text = $"{TG.get("Gen_Every")} {e.Date.Day}{TG.get("Gen_Xth")} {TG.get("Gen_OfMonth")}";

            // Datepicker vorbereiten
            dtPick.SelectedDate = (_dtPickSelDate > DateTime.MinValue ? _dtPickSelDate : e.Date.Date.AddMonths(2));
            // The picker shows dates from the entry's date to one year later.
            dtPick.DisplayDateStart = e.Date.Date;
            dtPick.DisplayDateEnd = e.Date.Date.AddYears(1);
        }

        /// <summary>
        /// false loads the reminder from the entry; true resets it to the group's level after a
        /// user picked another group.
        /// </summary>
        private void SetAlarmingFields(bool pNewGroupSelected)
        {
            if (! pNewGroupSelected)
            {
                // The header shows the level that applies, as worked out by
                // Reminding.ActualAlarmLevel for the entry.
                expAlarming.Header = TG.get("Gen_Reminder") + "   [" + Reminding.AlarmLevelString(Reminding.ActualAlarmLevel(_entry)) + "]";
                tblAlarmingFromGroup2.Text = " [" + Reminding.AlarmLevelString(_entry.Group.AlarmLevel) + "]";

                // A negative level shows a blank day count.
                tbxCntDaysBefore.Text = (_entry.AlarmLevel >= 0 ? _entry.AlarmLevel.ToString() : " ");
                tblCntDaysSglPlu.Text = (_entry.AlarmLevel == 1 ? TG.get("Reminding_lbl_DayBefore") : TG.get("Reminding_lbl_DaysBefore"));
                // LevelNotSet means the group's reminder applies, LevelNever no reminder, any
                // other value an explicit number of days before.
                if (_entry.AlarmLevel == Reminding.LevelNotSet)
                    rbnAlarmingFromGroup.IsChecked = true;
                else if (_entry.AlarmLevel == Reminding.LevelNever)
                    rbnNoAlarming.IsChecked = true;
                else
                {
                    rbnDoAlarming.IsChecked = true;
                    tbxCntDaysBefore.SelectAll();
                    tbxCntDaysBefore.Focus();
                }
            }
            else
            {
                // After a group change the entry's own reminder is dropped and the group's level
                // is shown and selected.
                expAlarming.Header = TG.get("Gen_Reminder") + "   [" + Reminding.AlarmLevelString(_group.AlarmLevel) + "]";
                tblAlarmingFromGroup2.Text = " [" + Reminding.AlarmLevelString(_group.AlarmLevel) + "]";

                tbxCntDaysBefore.Text = "x";
                rbnAlarmingFromGroup.IsChecked = true;
                tblCntDaysSglPlu.Text = $"{TG.get("Gen_Days")} {TG.get("Gen_Before")}";
            }
        }

        /// <summary>
        /// Finds the first day of the month with the wanted weekday, then adds whole weeks; if the
        /// first match is the 3rd, the 2nd occurrence is the 10th and the 5th the 31st, and in a
        /// 30-day month that lands in the next month, so MinValue is returned.
        /// </summary>
        private DateTime GetXthWeekdayOfMonth(DateTime pMonth, DayOfWeek pDayOfWeek, int pXthDay)
        {
            DateTime firstOfMonth = new DateTime(pMonth.Year, pMonth.Month, 1);
            while (firstOfMonth.DayOfWeek != pDayOfWeek)
                firstOfMonth = firstOfMonth.AddDays(1);
              
            firstOfMonth = firstOfMonth.AddDays((pXthDay - 1) * 7);
            if (firstOfMonth.Month != pMonth.Month)
                firstOfMonth = DateTime.MinValue;
            return firstOfMonth;
        }

        /// <summary>
        /// Builds one text line from the mask in the layout EntryFileParser reads and returns its
        /// parsed Entry, or null with _errorText or the parser's error set.
        /// </summary>
        private Entry GetEntryFromMask()
        {
            // The group is read again from the combo box, so a changed selection is used.
            if (cbxGroup.SelectedIndex >= 0)
                _group = _groupList[cbxGroup.SelectedIndex];

            string entryName = tbxName.Text.Trim();            // Name des Events/Geburtstages
            // For events a leading "+" stands for the group name: group "Sport" and name "+
            // Tennis" give "Sport Tennis".
            if (_group.Kind == Group.Kinds.Termin && entryName.StartsWith("+") && entryName.Length > 1)
                entryName = _group.Name + entryName.Substring(1);    // es wird '+' plus String anstelle von Namen verwendet

            // An empty event name takes the group name; a birthday needs a name.
            if (entryName == string.Empty)
            {
                if (_group.Kind == Group.Kinds.Termin)
                    entryName = _group.Name;                      // der Gruppenname wird übernommen
                else
                {
                    _errorText = TG.get("Reminding_Err_EnterAName");
                    tbxName.Focus();
                    return null;
                }
            }

            string resultString;
            string comment = tbxComment.Text.Trim().Replace(Environment.NewLine, "#|");   // Kommentar, durch #| statt line terminator, denn der ist als Parser-Trennzeichen und janz jefährlich
            string dtString = tbxDate.Text.Trim();
            // The date text may be rewritten here, with a dot before the time changed to a colon.
            if (!DateTimePreCheck(ref dtString))              // prüfen, ob der DateTime-String mit einem Datum mit oder ohne Zeit anfängt
            {
                _errorText = TG.get(_group.Kind == Group.Kinds.Termin ? "Noee_msg_DateTimeParseError" : "Noee_msg_DateParseError");
                tbxDate.SelectAll();
                tbxDate.Focus();
                return null;                                                                              // bei Fehler Abbruch 
            }
            // Events put date before name, birthdays name before date; a comment follows after "
            // # ".
            if (_group.Kind == Group.Kinds.Termin)
                resultString = dtString + " " + entryName + (comment == string.Empty ? "" : "   # " + comment); // der String wird so aufgebaut, wie ihn das EntryFileParser-modul erwartet 
            else
                resultString = entryName + "  " + dtString + (comment == string.Empty ? "" : "   # " + comment); // der String wird so aufgebaut, wie ihn das EntryFileParser-modul erwartet 

            // Alarming
            // --------
            if (rbnAlarmingFromGroup.IsChecked != true)
            {
                // A reminder that differs from the group's is appended as "  #*  Alarm=" plus the
                // level.
                if (rbnNoAlarming.IsChecked == true)
                    resultString += "  #*  Alarm=" + Reminding.LevelNever.ToString();
                else if (rbnDoAlarming.IsChecked == true)
                {
                    // Int32.MinValue signals text that Util.TextBoxToInt could not read.
                    int cntDaysBefore = Util.TextBoxToInt(tbxCntDaysBefore);
                    if (cntDaysBefore == Int32.MinValue)
                        return null;
                    // Allowed range runs from Reminding.MinDayCnt to Reminding.MaxLevel.
                    if (cntDaysBefore < Reminding.MinDayCnt || cntDaysBefore > Reminding.MaxLevel)
                    {
                        MsgBoxes.Error(Reminding.AlarmLevelOORString());
                        tbxCntDaysBefore.SelectAll();
                        tbxCntDaysBefore.Focus();
                        return null;
                    }
                    resultString += "  #*  Alarm=" + cntDaysBefore.ToString();
                }
            }

            // When this returns null, btnSave_Click shows EntryFileParser.Error.
            return EntryFileParser.ParseEntryLine(resultString, _group);  // es wird eine Entry produziert

        }

        /// <summary>
        /// A period is recognized by " - " with spaces on both sides; "01.03.2025-05.03.2025" does
        /// not count.
        /// </summary>
        private bool IsPeriodStr(string pDTStr)
        {
            return (pDTStr != null && pDTStr.Contains(" - "));
        }

        /// <summary>
        /// Checks only event dates; birthday text, empty text and periods pass unchecked and are
        /// left to the parser.
        /// </summary>
        private bool DateTimePreCheck(ref string pDTStr)
        {
            bool ok = true;
            if (_group.Kind == Group.Kinds.Termin)
            {
                if (string.IsNullOrEmpty(pDTStr) || IsPeriodStr(pDTStr)) // ist wahrscheinlich ein Bereichseintrag
                    return ok;

                string toCheck = pDTStr.Trim();          // es wird der String minus dem am Ende sein könnenden Event-String oder wie auch immer betrachtet         
                // If a dot follows the last blank and is not the last character, it becomes a
                // colon: "12.05.2025 14.30" becomes "12.05.2025 14:30", and the ref parameter
                // hands the changed text back.
                int lastBlank = toCheck.LastIndexOf(" ");
                int lastDot;
                if (lastBlank > -1)                           // enthält blanks
                {
                    lastDot = toCheck.LastIndexOf(".");
                    if (lastDot > lastBlank && lastDot < toCheck.Length - 1)
                    {
                        toCheck = toCheck.Substring(0, lastDot) + ":" + toCheck.Substring(lastDot + 1);
                        pDTStr = toCheck;
                    }
                }

                DateTime dt;
                // Parsed with the current culture's rules.
                ok = DateTime.TryParse(toCheck, out dt);
            }

            return ok;
        }

        /// <summary>
        /// Drops a trailing time token: "12.05.2025 14.30" gives "12.05.2025 ", while text without
        /// time comes back trimmed with one trailing blank.
        /// </summary>
        private string CutTime(string pDateTimeStr)
        {
            StringBuilder sb = new StringBuilder();
            bool hasTime = false;

            // String in seine Blanks verlegten Teile splitten
            string[] ts = pDateTimeStr.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (ts.Length > 1)
            {
                // A dot in the last token is read as a time separator before trying TimeSpan.
                string ts2 = ts[ts.Length - 1].Replace(".", ":");
                TimeSpan timeSpan;
                hasTime = TimeSpan.TryParse(ts2, out timeSpan);      // gibt es im String eine TimeSpan?
            }

            if (hasTime)
            {
                for (int i = 0; i < ts.Length - 1; i++)
                    sb.Append(ts[i] + " ");
            }
            else
            {
                sb.Append(pDateTimeStr.Trim() + " ");
            }

            return sb.ToString();

        }

        /// <summary>
        /// Example tooltips use dates relative to today: an event in 17 days, tomorrow with time,
        /// and a period from day 2 to day 9; birthdays show the 23rd of July 40 years ago and this
        /// year with age 40.
        /// </summary>
        private void SetTooltipsNameAndDate()
        {
            if (_group == null) return;
            DateTime dt = DateTime.Now;
            if (_group.Kind == Group.Kinds.Termin)
            {
                tbxName.ToolTip = TG.get("Noee_ttt_NameIfEvent");
                tbxDate.ToolTip = TG.get("Noee_ttt_DateTimeIfEvent", dt.AddDays(17).ToString("d"), dt.AddDays(1).ToString("g"),
                                   dt.AddDays(2).ToString("d") + " - " + dt.AddDays(9).ToString("d"));
            }
            else
            {
                tbxName.ToolTip = TG.get("Noee_ttt_NameIfBirthday");
                int age = 40;
                tbxDate.ToolTip = TG.get("Noee_ttt_DateTimeIfBirthday", new DateTime(dt.Year - age, 7, 23).ToString("d"),
                                   new DateTime(dt.Year, 7, 23).ToString("d") + "  " + age.ToString());
            }
        }

        #endregion

        private void tbxDate_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }
    }

}
