/*
 * Builds the row data for one month of the year and month views: one CalRowVM per day, header
 * brushes that mark the current year and month, and, when enabled, the next full and new moon
 * dates. FillInEntries clears the rows and places each group's entries on their days. It also
 * collects periods from begin entries that have a partner, colours every day within a period and
 * names its inner days. The moon dates live in static CalRowVM fields, so building any month
 * overwrites them for all rows.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

using Calendar1.Constants;
using Calendar1.Entities;
using Calendar1.Data;
using Calendar1.Utilities;
using PrivoVan;

namespace Calendar1.Windows.ViewModel
{
    // wird nur für die ersten 2 Fenstertype verwendet  --  NormalWindows Year Month
    public class MonthCalDataVM
    {
        /// <param name="pMonth">Januar = 1</param>
        public MonthCalDataVM(int pMonth, int pYear, List<Group> pSelectedGroups)
        {
            _month = pMonth;
            _year = pYear;

            _firstOfMonth = new DateTime(_year, _month, 1);

            _days = new List<CalRowVM>();
            HeaderForeground = Consts.HeaderFgColor;
            // The strongest header applies only to the current month of the current year while
            // Global.ShowToday is set; other months of the current year get the current-year
            // brush.
            if (pYear == Global.Today.Year)
            {
                if (pMonth == Global.Today.Month && Global.ShowToday)
                {
                    HeaderBackground = Consts.CurYearAndMonthHeaderBgLgb;
                    HeaderForeground = Consts.CurYearAndMonthHeaderFgColor;
                }
                else
                {
                    HeaderBackground = Consts.CurYearHeaderBgLgb;
                }
            }
            else
            {
                HeaderBackground = Consts.NotCurYearHeaderBgLgb;
            }

            TimeSpan oneDay = new TimeSpan(1, 0, 0, 0);
            DateTime dt = new DateTime(pYear, pMonth, 1);
            
            if (Global.BasicSetup.ShowMoonPhases)
            {
                CalRowVM.NextFullMoonDT = ApplUtil.NextFullMoonAfter(dt);
                // The new moon is placed Consts.SynodischerHalfMonatTS before the next full moon.
                // If that falls before the 1st, Consts.SynodischerMonatTS is added so the date
                // lands inside or after this month.
                CalRowVM.NextNewMoonDT = CalRowVM.NextFullMoonDT - Consts.SynodischerHalfMonatTS;
                if (CalRowVM.NextNewMoonDT < _firstOfMonth)
                {
                    CalRowVM.NextNewMoonDT += Consts.SynodischerMonatTS;
                }
            }

            // Adds rows until the date rolls into the next month, so Days holds 28 to 31 rows and
            // day n sits at index n-1.
            do
            {
                _days.Add(new CalRowVM(dt));
                dt += oneDay;
            } while (dt.Month == pMonth);
        }
        /// <summary>
        /// Sets the start of the first same-named period whose from is still MinValue; when there
        /// is no such period, the given one is appended.
        /// </summary>
        private void AddBeginPeriod(List<Period> pList, Period pPeriod)
        {
            bool wasFound = false;
            bool isEndOfList = false;
            int i = -1;
            while (!wasFound && !isEndOfList)
            {
                isEndOfList = (++i >= pList.Count);
                if (!isEndOfList)
                {
                    wasFound = (pList[i].periodName == pPeriod.periodName) && (pList[i].from == DateTime.MinValue);
                }
            }
            if (!wasFound)
            {
                pList.Add(pPeriod);
            }
            else
            {
                pList[i].from = pPeriod.from;
            }
        }
        /// <summary>
        /// Looks first for a same-named period with an unset to, then for the last period of any
        /// name with an unset to, and appends the given period if neither exists. Example: with the
        /// list [A from the 1st, B from the 3rd], ending C on the 9th finds no open C, so B, the
        /// last open period, gets to = 9th.
        /// </summary>
        private void AddEndPeriod(List<Period> pList, Period pPeriod)
        {
            bool wasFound = false;
            bool isEndOfList = false;

            int i = -1;
            do
            {
                isEndOfList = (++i >= pList.Count);
                if (!isEndOfList)
                {
                    wasFound = (pList[i].periodName == pPeriod.periodName) && (pList[i].to == DateTime.MinValue);
                }
            } while (!wasFound && !isEndOfList);
            
            if (wasFound)
            {
                pList[i].to = pPeriod.to;
                return;
            }
            
            i = pList.Count;
            isEndOfList = wasFound = false;
            do
            {
                isEndOfList = (--i < 0);
                if (!isEndOfList)
                {
                    wasFound = (pList[i].to == DateTime.MinValue);
                }
            } while (!wasFound && !isEndOfList);
            if (wasFound)
            {
                pList[i].to = pPeriod.to;
                return;
            }
            
            
            pList.Add(pPeriod);
        }
        /// <summary>
        ///  Periods List ist nur dann sinnvoll, wenn die Einträge komplett sind, d.h. mit beiden Partner
        ///  In diesem Fall bereinigt diese Methode die Liste von den unkompletten Perioden
        /// </summary>
        private void ClearPeriods(List<Period> pList)
        {
            if (pList.Count == 0) return;

            bool isFinished = false;
            int idx = 0;
            // The empty-list return above prevents pList[0] from throwing. idx advances only when
            // an item is kept, because Remove shifts the next item into the current slot.
            do
            {
                if (pList[idx].from == DateTime.MinValue || pList[idx].to == DateTime.MinValue)
                {
                    pList.Remove(pList[idx]);
                }
                else
                {
                    idx++;
                }
                isFinished = idx >= pList.Count;
            } while (!isFinished);
        }

        private class Period
        {
            public DateTime from;
            public DateTime to;
            public string periodName;
            public int bgColorIdx;

            public Period(DateTime pFrom, DateTime pTo, string pName, int pBgColorIdx)
            {
                from = pFrom;
                to = pTo;
                periodName = pName;
                bgColorIdx = pBgColorIdx;
            }
            
            // wird nur für Debug benutzt
            public string toString()
            {
                return "From: " + from.ToString("d") +  "  To " + to.ToString("d") + "  <" + periodName + ">";
            }
        }





       
        private List<CalRowVM> _days;
        private int _month;
        private int _year;
        private DateTime _firstOfMonth;

        #region properties

        public int Year { get { return _year; } }
        public int Month { get { return _month; } }

        public String MonthName { get { return Consts.MonthNames[_month - 1]; } }
        public String MonthShortName { get { return Consts.MonthShortNames[_month - 1]; } }

        public LinearGradientBrush HeaderBackground { get; private set; }
        public SolidColorBrush HeaderForeground { get; private set; }

        public List<CalRowVM> Days { get { return _days; } }

        public CalRowVM this[int i]{ get {return _days[i];}}

        #endregion


        public void FillInEntries(List<Group> pDisplayGroups, CalRowVM.EntryClearMode pEntryClearMode)
        {

            List<Period> periodEntryList = new List<Period>();

            // erst alle Einträge rausschmeißen
            foreach (CalRowVM day in _days)
            {
                day.ClearEntries(pEntryClearMode);
            }

            foreach (Group group in pDisplayGroups)
            {
                // periodEntryList is shared across all groups. Clearing it before each group drops
                // only incomplete periods, so complete periods from earlier groups stay and are
                // drawn too.
                ClearPeriods(periodEntryList);
                foreach (Entry entry in group.Entries)
                {
                    if (entry.IsBeginOfPeriod && entry.PartnerEntry != null)
                    {
                        // Periods come only from begin entries that have a partner; from and to
                        // are the dates of the two entries.
                        periodEntryList.Add(new Period(entry.Date, entry.PartnerEntry.Date, entry.PeriodName, group.GroupBgColorIdx));
                    }

                    DateTime dtFromEntry = entry.Date;
                    // A 29 February birthday shown in February or March of a year without that day
                    // moves to 1 March. For an entry of 29 Feb 2000 viewed in 2023, the DateTime
                    // constructor throws and the entry lands on 1 March, so February shows
                    // nothing. In 2024 it stays on 29 February.
                    if (group.Kind == Group.Kinds.Birthday && dtFromEntry.Day == 29 && dtFromEntry.Month == 2)
                    {
                        if (this._month == 2 || this._month == 3)
                        {
                            try
                            {
                                new DateTime(this._year, entry.Date.Month, entry.Date.Day);
                            }
                            catch (Exception)
                            {
                                dtFromEntry = new DateTime(dtFromEntry.Year, 3, 1);
                            }
                        }
                    }

                    if (dtFromEntry.Month == this._month)   // Relevant für diesen Monat
                    {
                        // Termin entries show only in their own year. Other kinds repeat every
                        // year from the entry's year on: an entry of 12 May 1990 appears in May
                        // 1990 and each later May, but not in May 1989.
                        if (group.Kind == Group.Kinds.Termin)
                        {
                            if (dtFromEntry.Year != this._year) continue;
                        }
                        else
                        {
                            if (dtFromEntry.Year > this._year) continue;                            
                        }

                        // Skips days beyond this month's length, such as a 29 February entry of a
                        // non-birthday kind viewed in a 28-day February.
                        if (dtFromEntry.Day <= this._days.Count)
                        {
                            _days[dtFromEntry.Day - 1].AddEntry(entry);
                        }
                    }
                }
            }

            bool placeWeekMark = false;
            bool weekMarkDone = true;
            foreach (CalRowVM row in _days)
            {
                // A week mark is placed on Mondays and carried to the following days while
                // SetCalRowTextsAndColors reports it was not placed. Because weekMarkDone starts
                // true, the 1st gets a mark only if it is a Monday.
                placeWeekMark = (row.Date.DayOfWeek == DayOfWeek.Monday) || !weekMarkDone;
                weekMarkDone = row.SetCalRowTextsAndColors(placeWeekMark);


                foreach (Period period in periodEntryList)
                {
                    if (period.from == DateTime.MinValue) continue;
                    // Days from from.Date through to.Date inclusive are counted and take the
                    // period colour; a day inside several periods counts each of them.
                    if (row.Date >= period.from.Date && row.Date <= period.to.Date)
                    {
                        row.IsInPeriodCnt++;
                        row.AddPeriodColorIdx(period.bgColorIdx);
                    }
                    // Names go only on days strictly between start and end: a period from the 3rd
                    // to the 6th is coloured on the 3rd to the 6th and named on the 4th and 5th.
                    if (row.Date > period.from && row.Date < period.to.Date)
                    {
                        row.PeriodNames.Add(period.periodName);
                    }

                }
                
                row.ToolTipText = null;
            }
        
        }
    }
}
