using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;

using Calendar1.Constants;
using Calendar1.Entities;
using Calendar1.Data;
using Calendar1.Utilities;

namespace Calendar1.Windows.ViewModel
{
    /// <summary>
    /// One day row of a month column: the day with its holidays, moon phase, entries and period
    /// bands, and the texts and brushes the row shows for them.
    /// </summary>
    public class CalRowVM : IComparable<CalRowVM>, INotifyPropertyChanged
    {
        /// <summary>
        /// EntriesOnly empties the row for a new fill.
        /// </summary>
        public enum EntryClearMode { EntriesOnly }

        /// <summary>
        /// One entry as the row shows it: its one-line text in the group's colours.
        /// </summary>
        public class EntryView
        {
            public string Text { get; private set; }
            public SolidColorBrush Foreground { get; private set; }
            public SolidColorBrush Background { get; private set; }
            public FontWeight FontWeight { get; private set; }

            public EntryView(Entry pEntry, int pYear)
            {
                Text = pEntry.CalRowStrInYear(pYear);
                // Deactivated entries stay in the row, but dimmed.
                Foreground = pEntry.Deaktivated ? Consts.NotImportantScb : Consts.GroupFgColors[pEntry.Group.GroupFgColorIdx];
                Background = Consts.TextmarkerColors[(int)pEntry.TextmarkerResult];
                FontWeight = pEntry.Group.IsBold ? FontWeights.Bold : FontWeights.Normal;
            }
        }

        #region static
        /// <summary>
        /// Set by the window before the month columns are built: the print font or the screen
        /// font.
        /// </summary>
        public static bool IsBigFont { get; set; }

        /// <summary>
        /// Set by MonthCalDataVM for each new month; every row that reaches the date marks the
        /// phase and moves the date on by one synodic month.
        /// </summary>
        public static DateTime NextFullMoonDT { get; set; }
        public static DateTime NextNewMoonDT { get; set; }

        private const string FullMoonSign = "\u25CB";
        private const string NewMoonSign = "\u25CF";
        #endregion

        private DateTime _date;
        private List<Entry> _entries;
        private List<EntryView> _entryViews;
        private List<int> _periodColorIdxs;
        private List<string> _periodNames;
        private int _isInPeriodCnt;
        private string _toolTipText;
        private string _moonText;
        private string _weekText;

        public CalRowVM(DateTime pDay)
        {
            _date = pDay.Date;
            _entries = new List<Entry>();
            _entryViews = new List<EntryView>();
            _periodColorIdxs = new List<int>();
            _periodNames = new List<string>();
            _moonText = string.Empty;
            _weekText = string.Empty;

            // The rows of a month are built day by day, so each phase date is met by exactly one
            // row, which then moves it to the next cycle.
            if (Global.BasicSetup.ShowMoonPhases)
            {
                if (NextFullMoonDT.Date == _date)
                {
                    _moonText = FullMoonSign;
                    NextFullMoonDT += Consts.SynodischerMonatTS;
                }
                if (NextNewMoonDT.Date == _date)
                {
                    _moonText = NewMoonSign;
                    NextNewMoonDT += Consts.SynodischerMonatTS;
                }
            }
            ReadHolidays();
        }

        #region properties

        public DateTime Date { get { return _date; } }

        /// <summary>
        /// The entries of the day; DayViewDlg shows and edits this list directly.
        /// </summary>
        public List<Entry> Entries { get { return _entries; } }
        public List<EntryView> EntryViews { get { return _entryViews; } }

        public string DayTxt { get { return _date.Day.ToString(); } }
        public string DayShortTxt { get { return Consts.DayShortNames[(int)_date.DayOfWeek]; } }
        public string DayTxtFull { get { return Consts.DayNames[(int)_date.DayOfWeek]; } }
        public string MoonText { get { return _moonText; } }
        /// <summary>
        /// The calendar-week mark, set on one free row per week.
        /// </summary>
        public string WeekText { get { return _weekText; } }

        public string HolidayText { get; private set; }
        public HolidayFreeLevelEn HolFreeLevel { get; private set; }

        public double FontSize { get { return IsBigFont ? Consts.BigFontSize : Consts.NormalFontSize; } }

        /// <summary>
        /// Background of the day number and weekday: today, a free holiday, Sunday, a marked
        /// Saturday, else the colour of even or uneven years.
        /// </summary>
        public Brush DayBg
        {
            get
            {
                if (Global.ShowToday && _date == Global.Today) return Consts.TodayLgb;
                if (HolFreeLevel == HolidayFreeLevelEn.Full) return Consts.HolidayScb;
                if (_date.DayOfWeek == DayOfWeek.Sunday) return Consts.SundayScb;
                if (_date.DayOfWeek == DayOfWeek.Saturday && Consts.MarkSaturdays) return Consts.SaturdayScb;
                return (_date.Year % 2 == 0) ? Consts.EvenYearDayBgScb : Consts.UnevenYearDayBgScb;
            }
        }

        public SolidColorBrush DayFg
        {
            get
            {
                if (_date.DayOfWeek == DayOfWeek.Sunday || HolFreeLevel == HolidayFreeLevelEn.Full) return Consts.SundayFgColor;
                if (HolFreeLevel == HolidayFreeLevelEn.Half) return Consts.HalfHolidayFgColor;
                return Consts.NormalForegroundColor;
            }
        }

        /// <summary>
        /// Holidays without free time are shown dimmed.
        /// </summary>
        public SolidColorBrush HolidayFg
        {
            get
            {
                if (HolFreeLevel == HolidayFreeLevelEn.Full) return Consts.SundayFgColor;
                if (HolFreeLevel == HolidayFreeLevelEn.Half) return Consts.HalfHolidayFgColor;
                return Consts.NotImportantScb;
            }
        }

        /// <summary>
        /// Background of the text part: a collision first, then the period bands (one period in
        /// its group colour, overlapping periods darker), else the day background.
        /// </summary>
        public Brush TextBg
        {
            get
            {
                if (HasCollision) return Consts.CollisionScb;
                if (_isInPeriodCnt == 1 && _periodColorIdxs.Count > 0) return Consts.GroupBgScbs[_periodColorIdxs[0]];
                if (_isInPeriodCnt > 1)
                {
                    // Overlapping periods of one colour keep it, only darker.
                    if (_periodColorIdxs.Distinct().Count() == 1) return Consts.GroupBgOverlapScbs[_periodColorIdxs[0]];
                    return Consts.PeriodOverlapScb;
                }
                return DayBg;
            }
        }

        /// <summary>
        /// Two or more entries on the day, at least one of them in a group that shows collisions.
        /// </summary>
        public bool HasCollision
        {
            get { return _entries.Count > 1 && _entries.Any(e => e.Group.ShowCollision); }
        }

        /// <summary>
        /// Counts the periods the day lies in; MonthCalDataVM adds one per period.
        /// </summary>
        public int IsInPeriodCnt
        {
            get { return _isInPeriodCnt; }
            set
            {
                _isInPeriodCnt = value;
                PropChanged("TextBg");
            }
        }

        /// <summary>
        /// Names of the periods running through the day (not those starting or ending on it).
        /// </summary>
        public List<string> PeriodNames { get { return _periodNames; } }

        /// <summary>
        /// Set to null when the row changed; the next read builds the text from the day's
        /// holidays, periods and entries. Null when the day has none of them.
        /// </summary>
        public string ToolTipText
        {
            get
            {
                if (_toolTipText == null) _toolTipText = CreateToolTipText();
                return _toolTipText.Length > 0 ? _toolTipText : null;
            }
            set
            {
                _toolTipText = value;
                PropChanged("ToolTipText");
            }
        }

        #endregion

        #region methods

        public void AddEntry(Entry pEntry)
        {
            _entries.Add(pEntry);
            _toolTipText = null;
        }

        public void RemoveEntry(Entry pEntry)
        {
            _entries.Remove(pEntry);
            _toolTipText = null;
        }

        /// <summary>
        /// Empties the row before MonthCalDataVM fills it again: entries, period marks and the
        /// week mark.
        /// </summary>
        public void ClearEntries(EntryClearMode pEntryClearMode)
        {
            _entries.Clear();
            _entryViews = new List<EntryView>();
            _periodColorIdxs.Clear();
            _periodNames.Clear();
            _isInPeriodCnt = 0;
            _weekText = string.Empty;
            _toolTipText = null;
        }

        public void AddPeriodColorIdx(int pColorIdx)
        {
            _periodColorIdxs.Add(pColorIdx);
            PropChanged("TextBg");
        }

        /// <summary>
        /// Builds the shown entries and, when pPlaceWeekMark is set, puts the calendar-week mark
        /// on the row if it is free (no entries, no holiday). Returns false only when the mark was
        /// asked for and did not fit, so that the next row takes it.
        /// </summary>
        public bool SetCalRowTextsAndColors(bool pPlaceWeekMark)
        {
            _entryViews = SortedEntries().Select(e => new EntryView(e, _date.Year)).ToList();

            bool markDone = true;
            _weekText = string.Empty;
            if (pPlaceWeekMark)
            {
                if (_entries.Count == 0 && string.IsNullOrEmpty(HolidayText))
                {
                    _weekText = CountryFileData.LangCalendarWeekSC + " " + DateUtils.GetCalendarWeek(_date).Week;
                }
                else
                {
                    markDone = false;
                }
            }
            // An empty name refreshes every binding of the row.
            PropChanged(string.Empty);
            return markDone;
        }

        public int CompareTo(CalRowVM pOther)
        {
            return _date.CompareTo(pOther._date);
        }

        /// <summary>
        /// Holidays of the day for the chosen country, state and detail level; the first one has
        /// the highest free level.
        /// </summary>
        private void ReadHolidays()
        {
            List<Holiday> holidays = HdsOfYears.GetHolidays(_date);
            HolidayText = string.Join(", ", holidays.Select(h => h.Name));
            HolFreeLevel = holidays.Count > 0 ? holidays[0].HolFreeLevel : HolidayFreeLevelEn.WorkDay;
        }

        /// <summary>
        /// The entries of the day in the order of their time of day.
        /// </summary>
        private List<Entry> SortedEntries()
        {
            List<Entry> sorted = new List<Entry>(_entries);
            Entry.SortFor = SortFor.Tooltips;
            sorted.Sort();
            return sorted;
        }

        private string CreateToolTipText()
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(HolidayText)) sb.AppendLine(HolidayText);
            foreach (string name in _periodNames) sb.AppendLine(name);

            foreach (Entry e in SortedEntries())
            {
                sb.Append(e.Group.Name + ": " + e.CalRowStrInYear(_date.Year));
                if (!string.IsNullOrEmpty(e.Comment)) sb.Append("  (" + e.Comment + ")");
                sb.AppendLine();
            }
            return sb.ToString().TrimEnd();
        }

        #endregion

        private void PropChanged(string pPropertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(pPropertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
