using System;

using Calendar1.Data;

namespace Calendar1.Entities
{
    /// <summary>
    /// One line of the entry list of a group (GroupTabsWdw) for a displayed year, sortable by date,
    /// age or name.
    /// </summary>
    public class DisplayEntry : IComparable
    {
        #region fields
        private int _displayYear;
        private SortBy _sortBy;
        private SortDir _sortDir;
        private Group.Kinds _kind;
        #endregion fields

        #region properties
        public Entry Entry { get; private set; }
        /// <summary> padded line of the list; empty when the entry does not show in the displayed year.
        /// </summary>
        public String DisplayText { get; private set; }
        /// <summary> the entry falls on today.
        /// </summary>
        public Boolean isCurrent { get; set; }
        /// <summary> the next entry after today (set by Group).
        /// </summary>
        public Boolean isNext { get; set; }
        /// <summary> a round birthday (10, 20, ...) in the displayed year.
        /// </summary>
        public Boolean isRound { get; set; }
        /// <summary> age in the displayed year (birthdays).
        /// </summary>
        private int AgeInYear { get { return _displayYear - Entry.Date.Year; } }
        #endregion properties

        #region ctors
        public DisplayEntry(Entry pEntry, int pDisplayYear, SortBy pSortBy, SortDir pSortDir, Group.Kinds pKind, int pMaxNameLength)
        {
            Entry = pEntry;
            _displayYear = pDisplayYear;
            _sortBy = pSortBy;
            _sortDir = pSortDir;
            _kind = pKind;
            isNext = false;
            DateTime _today = Global.Today;
            String _name = pEntry.NameWithBeginEndPrefix.PadRight(pMaxNameLength);
            if (_kind == Group.Kinds.Birthday)
            {
                // birthdays show from their year on, with the age reached in the displayed year
                Boolean _shows = pEntry.Date.Year <= pDisplayYear;
                DisplayText = _shows ? pEntry.Date.ToString("dd.MM.") + "  " + _name + "  " + AgeInYear.ToString().PadLeft(3) : String.Empty;
                isCurrent = _shows && pDisplayYear == _today.Year && pEntry.Date.Month == _today.Month && pEntry.Date.Day == _today.Day;
                isRound = _shows && AgeInYear > 0 && AgeInYear % 10 == 0;
            }
            else
            {
                // appointments show only in their own year
                Boolean _shows = pEntry.Date.Year == pDisplayYear;
                DisplayText = _shows ? pEntry.Date.ToString("d") + "  " + (pEntry.HasTime ? pEntry.TimeStr : String.Empty).PadRight(5) + "  " + _name : String.Empty;
                isCurrent = _shows && pEntry.Date.Date == _today;
                isRound = false;
            }
        }
        #endregion ctors

        #region methods
        /// <summary> order by the chosen SortBy (date within the year, age or name) and SortDir.
        /// </summary>
        public int CompareTo(object pObj)
        {
            DisplayEntry _o = pObj as DisplayEntry;
            if (_o == null)
                return 1;
            int _res;
            switch (_sortBy)
            {
                case SortBy.Alter:
                    _res = _o.Entry.Date.CompareTo(Entry.Date);       // younger (later born) first
                    break;
                case SortBy.Name:
                    _res = String.Compare(Entry.Name.Trim(), _o.Entry.Name.Trim(), StringComparison.CurrentCulture);
                    break;
                default:
                    _res = DayInYear(Entry.Date).CompareTo(DayInYear(_o.Entry.Date));
                    break;
            }
            if (_res == 0)
                _res = Entry.Date.CompareTo(_o.Entry.Date);
            return _sortDir == SortDir.Down ? -_res : _res;
        }

        /// <summary> month, day and time of day, without the year (birthdays recur yearly).
        /// </summary>
        private static TimeSpan DayInYear(DateTime pDT)
        {
            return new TimeSpan(pDT.Month * 31 + pDT.Day, 0, 0, 0) + pDT.TimeOfDay;
        }
        #endregion methods
    }
}
