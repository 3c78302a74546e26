using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Calendar1.Constants;
using Calendar1.Data;
using Calendar1.Handler;

namespace Calendar1.Entities
{
    /// <summary>
    /// An appointment or birthday of a group. A period is held in its group as two linked entries,
    /// a begin half and an end half, each with ToDate MinValue.
    /// </summary>
    public class Entry : IComparable
    {
        #region const
        /// <summary> Time format of the entry file, read back by EntryFileLineParser.
        /// </summary>
        private const string FILE_TIME_FORMAT = "HH:mm";
        /// <summary> A deactivated entry is written as a comment line ("#x"), which the parser skips.
        /// </summary>
        private const string DEACTIVATED_TAG = "#x ";
        #endregion const

        #region IDStruct
        /// <summary>
        /// Identifies an entry by name and date/time, e.g. for the short-term reminders of an entry.
        /// It is a value copy: changing it leaves the entry alone.
        /// </summary>
        public struct IDStruct
        {
            private string _name;
            private DateTime _dateNTime;

            public string Name { get { return _name; } set { _name = value; } }
            public DateTime DateNTime { get { return _dateNTime; } set { _dateNTime = value; } }

            /// <summary> pEntry null gives an empty ID (a reminder without entry).
            /// </summary>
            public IDStruct(Entry pEntry)
            {
                _name = pEntry != null ? pEntry.Name.Trim() : null;
                _dateNTime = pEntry != null ? pEntry.Date : DateTime.MinValue;
            }
        }
        #endregion IDStruct

        #region fields
        private String _name;
        private String _comment;
        #endregion fields

        #region properties

        /// <summary> decides the order of CompareTo for all entries.
        /// </summary>
        public static SortFor SortFor { get; set; }

        public Group Group { get; set; }
        /// <summary> date (with time of day, if given) of the entry, for birthdays the birth date.
        /// </summary>
        public DateTime Date { get; set; }
        /// <summary> end of a period; DateTime.MinValue for a single date.
        /// </summary>
        public DateTime ToDate { get; set; }
        public String Name
        {
            get { return _name; }
            set { _name = value ?? String.Empty; }
        }
        public String Comment
        {
            get { return _comment; }
            set { _comment = value ?? String.Empty; }
        }
        /// <summary> days of reminding before the entry; -1: level of the group, -2: never.
        /// </summary>
        public int AlarmLevel { get; set; }
        public Consts.TM TextmarkerValue { get; set; }
        /// <summary> own textmarker, else the textmarker of the group.
        /// </summary>
        public Consts.TM TextmarkerResult
        {
            get { return TextmarkerValue != Consts.TM.NotSet || Group == null ? TextmarkerValue : Group.TextmarkerValue; }
        }
        public Boolean IsBeginOfPeriod { get; set; }
        public Boolean IsEndOfPeriod { get; set; }
        /// <summary> the other half of a period.
        /// </summary>
        public Entry PartnerEntry { get; set; }
        public Boolean Deaktivated { get; set; }

        /// <summary> date format of the entry file: day, month and year dot-separated in the order and calendar of the
        /// current culture, as EntryFileLineParser reads them (DateTime.TryParse under the current culture).
        /// </summary>
        private static String FileDateFormat
        {
            get
            {
                String _p = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                if (_p.IndexOf('y') < _p.IndexOf('M'))
                    return "yyyy.MM.dd";
                return _p.IndexOf('M') < _p.IndexOf('d') ? "MM.dd.yyyy" : "dd.MM.yyyy";
            }
        }

        /// <summary> computed on each read from name and date.
        /// </summary>
        public IDStruct ID { get { return new IDStruct(this); } }

        public Boolean HasTime { get { return Date.TimeOfDay != TimeSpan.Zero; } }
        public String TimeStr { get { return HasTime ? Date.ToString("t") : String.Empty; } }

        public Boolean IsBirthday { get { return Group != null && Group.Kind == Group.Kinds.Birthday; } }
        /// <summary> age reached in the current year (Global.Today).
        /// </summary>
        public int Age { get { return Global.Today.Year - Date.Year; } }

        /// <summary> one line for the reminder popup, e.g. "10:30 Dentist" or "Anna (40)" (age reached this year).
        /// </summary>
        public String CalRowStr { get { return CalRowStrInYear(Global.Today.Year); } }
        /// <summary> CalRowStr with the age reached in pYear, for a day row of that year.
        /// </summary>
        public String CalRowStrInYear(int pYear)
        {
            if (IsBirthday)
                return Name.Trim() + " (" + (pYear - Date.Year) + ")";
            return (HasTime ? TimeStr + " " : String.Empty) + NameWithBeginEndPrefix.Trim();
        }
        /// <summary> name shown on the days of a period.
        /// </summary>
        public String PeriodName { get { return Name.Trim(); } }
        /// <summary> name with the begin/end shortcut of the country file for period halves.
        /// </summary>
        public String NameWithBeginEndPrefix
        {
            get
            {
                if (IsBeginOfPeriod)
                    return CountryFileData.LangBeginSC + " " + Name;
                if (IsEndOfPeriod)
                    return CountryFileData.LangEndSC + " " + Name;
                return Name;
            }
        }

        #endregion properties

        #region ctors

        public Entry(Group pGroup, DateTime pDate, DateTime pToDate, String pName, String pComment, int pAlarmLevel, Consts.TM pTextmarkerValue)
        {
            Group = pGroup;
            Date = pDate;
            ToDate = pToDate;
            Name = pName;
            Comment = pComment;
            AlarmLevel = pAlarmLevel;
            TextmarkerValue = pTextmarkerValue;
            IsBeginOfPeriod = false;
            IsEndOfPeriod = false;
            PartnerEntry = null;
            Deaktivated = false;
        }

        public Entry(Group pGroup, DateTime pDate, DateTime pToDate, String pName, String pComment)
            : this(pGroup, pDate, pToDate, pName, pComment, Reminding.LevelNotSet, Consts.TM.NotSet) { }

        #endregion ctors

        #region methods

        /// <summary> links both halves of a period to each other.
        /// </summary>
        public void LinkToPartner(Entry pPartner)
        {
            PartnerEntry = pPartner;
            if (pPartner != null)
                pPartner.PartnerEntry = this;
        }

        /// <summary> begin half of a period.
        /// </summary>
        public Entry FromEntry()
        {
            Entry _e = Half(Date);
            _e.IsBeginOfPeriod = true;
            return _e;
        }

        /// <summary> end half of a period.
        /// </summary>
        public Entry ToEntry()
        {
            Entry _e = Half(ToDate);
            _e.IsEndOfPeriod = true;
            return _e;
        }

        private Entry Half(DateTime pDate)
        {
            return new Entry(Group, pDate, DateTime.MinValue, Name, Comment, AlarmLevel, TextmarkerValue) { Deaktivated = Deaktivated };
        }

        /// <summary> value copy (the partner is shared, not copied).
        /// </summary>
        public Entry Clone()
        {
            return (Entry)MemberwiseClone();
        }

        /// <summary> copies of the entries, moved by pShift (ToDate only when set), for copy and paste:
        /// the copied halves of one period are linked to each other, a half without its partner
        /// in pEntries becomes a plain entry.
        /// </summary>
        public static List<Entry> CopiesOf(List<Entry> pEntries, TimeSpan pShift)
        {
            List<Entry> _copies = pEntries.ConvertAll(e => e.Clone());
            foreach (Entry _c in _copies)
            {
                _c.Date += pShift;
                if (_c.ToDate > DateTime.MinValue)
                    _c.ToDate += pShift;
                int _partnerIdx = _c.PartnerEntry == null ? -1 : pEntries.IndexOf(_c.PartnerEntry);
                _c.PartnerEntry = _partnerIdx >= 0 ? _copies[_partnerIdx] : null;
                _c.IsBeginOfPeriod &= _c.PartnerEntry != null;
                _c.IsEndOfPeriod &= _c.PartnerEntry != null;
            }
            return _copies;
        }

        /// <summary> copy to be written to the entry file: a begin half carries the end of its period as ToDate.
        /// </summary>
        public Entry CloneForWrite()
        {
            Entry _e = Clone();
            if (IsBeginOfPeriod && PartnerEntry != null)
                _e.ToDate = PartnerEntry.Date;
            return _e;
        }

        public void PadName(int pLength)
        {
            Name = Name.PadRight(pLength);
        }

        /// <summary> date text of the edit dialog, in the date format its parser reads: date [time] [ - date [time]].
        /// </summary>
        public String DatesToEditDlgStr()
        {
            String _s = DateStr(Date, FileDateFormat, FILE_TIME_FORMAT);
            if (ToDate != DateTime.MinValue)
                _s += " - " + DateStr(ToDate, FileDateFormat, FILE_TIME_FORMAT);
            return _s;
        }

        /// <summary> line of the entry file, read back by EntryFileLineParser:
        /// appointments "date [time] [- date [time]] name", birthdays "name date",
        /// then "# comment" and "#* Alarm=n TM=n" when set. pMaxNameLength aligns the comments.
        /// </summary>
        public String ToCalFileLine(int pMaxNameLength)
        {
            StringBuilder _sb = new StringBuilder();
            if (Deaktivated)
                _sb.Append(DEACTIVATED_TAG);
            if (IsBirthday)
                _sb.Append(Name.Trim().PadRight(pMaxNameLength) + "  " + Date.ToString(FileDateFormat, CultureInfo.CurrentCulture));
            else
            {
                _sb.Append(DateStr(Date, FileDateFormat, FILE_TIME_FORMAT));
                if (ToDate != DateTime.MinValue)
                    _sb.Append(" - " + DateStr(ToDate, FileDateFormat, FILE_TIME_FORMAT));
                _sb.Append(" " + Name.Trim().PadRight(pMaxNameLength));
            }
            if (Comment.Length > 0)
                _sb.Append("   # " + Comment);
            String _ctrl = (AlarmLevel != Reminding.LevelNotSet ? " Alarm=" + AlarmLevel.ToString() : String.Empty)
                           + (TextmarkerValue != Consts.TM.NotSet ? " TM=" + ((int)TextmarkerValue).ToString() : String.Empty);
            if (_ctrl.Length > 0)
                _sb.Append("  #* " + _ctrl);
            return _sb.ToString().TrimEnd();
        }

        private static String DateStr(DateTime pDT, String pDateFormat, String pTimeFormat)
        {
            String _s = pDT.ToString(pDateFormat, CultureInfo.CurrentCulture);
            if (pDT.TimeOfDay != TimeSpan.Zero)
                _s += " " + pDT.ToString(pTimeFormat, CultureInfo.InvariantCulture);
            return _s;
        }

        public override String ToString()
        {
            return CalRowStr;
        }

        /// <summary> order for List.Sort: by date and time for the entry file, by time of day for tooltips.
        /// </summary>
        public int CompareTo(object pObj)
        {
            Entry _o = pObj as Entry;
            if (_o == null)
                return 1;
            int _res = SortFor == SortFor.Tooltips
                       ? Date.TimeOfDay.CompareTo(_o.Date.TimeOfDay)
                       : Date.CompareTo(_o.Date);
            return _res != 0 ? _res : String.Compare(Name, _o.Name, StringComparison.CurrentCulture);
        }

        #endregion methods
    }
}
