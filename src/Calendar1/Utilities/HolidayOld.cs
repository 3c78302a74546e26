/*
 * Builds and caches a list of dated calendar entries for a year, and answers date lookups against
 * it. Each entry is flagged as fixed-date or moving, and as work-free or not. The private
 * HolidaysOfYear constructor computes every date for one year from fixed month/day pairs, the
 * computed Easter Sunday, the Sunday on or before 24 December and a few weekday rules. For state
 * indexes 0 to 15 it then appends six entries whose work-free flags depend on the static state
 * index. Built instances live in two static caches: a single slot used by GetInstance, and a
 * per-year list used by GetInstance_1, GetHoliday and GetHolidays. Setting StateIndex empties both
 * caches, so it must be set before lookups for them to reflect the state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;

namespace Calendar1.Utilities
{
    /// <summary>
    /// Description: This code creates a list of holidays for a selected year.
    /// </summary>
    public class HolidaysOfYear
    {
        /// <summary>
        /// Single-slot cache for GetInstance; it holds at most one year at a time and is replaced
        /// whenever another year is requested.
        /// </summary>
        private static HolidaysOfYear _Instance;
        /// <summary>
        /// Per-year cache for GetInstance_1, created on first use; it grows by one instance for
        /// each distinct year looked up until StateIndex is set again.
        /// </summary>
        private static List<HolidaysOfYear> _InstanceList;
        
        /// <summary>
        /// Entries in insertion order: fixed dates first, then moving dates, then the
        /// state-specific entries. First-match lookups depend on this order.
        /// </summary>
        private List<HolidayOld> _holidays;
        /// <summary>
        /// Year whose dates fill _holidays; both caches use it as their key.
        /// </summary>
        private int _year;
        /// <summary>
        /// Shared by all instances and read only inside the constructor, so an instance keeps the
        /// flags of the state that was current when it was built. Values outside 0 to 15 add no
        /// state-specific entries.
        /// </summary>
        private static int _stateIndex;

        #region Properties

        /// <summary>
        /// Cache key for both GetInstance and GetInstance_1; setting it does not recompute
        /// _holidays.
        /// </summary>
        public int HolidayYear
        {
            get { return _year; }
            set { _year = value; }
        }

        static public int StateIndex
        {
            get { return _stateIndex; }
            set {

                // Clearing the per-year list and the single slot forces GetInstance_1 and
                // GetInstance to rebuild each year with the new state's work-free flags. Without
                // the clear, earlier years would keep the old state's entries.
                if (_InstanceList != null)
                {
                    // Cached instances are removed but not rebuilt here; rebuilding happens lazily
                    // on the next lookup for each year.
                    _InstanceList.Clear();
                }
                _Instance = null;
                // Assigned after the caches are cleared, so no instance built with the old index
                // survives the change.
                _stateIndex = value; 
            }
        }

        public List<HolidayOld> Holidays
        {
            // Returns the internal list itself, so a caller that adds or removes entries changes
            // the cached data seen by every later lookup for that year.
            get { return _holidays; }
        }

        #endregion //Properties

        /// <summary>
        /// This is a single-slot cache that is rebuilt whenever another year is asked for or the
        /// state has changed. It is separate from the list used by GetInstance_1 and GetHoliday.
        /// </summary>
        public static HolidaysOfYear GetInstance(int pYear)
        {
            // A rebuild happens on a year change alone. For example, requests for 2024, then 2025,
            // then 2024 construct three instances, because only the last year is kept.
            if (_Instance == null || pYear != _Instance.HolidayYear)
            {
                _Instance = new HolidaysOfYear(pYear);
                return _Instance;
            }
            else
            {
                return _Instance;
            }
        }

        /// <summary>
        /// Returns the cached instance for the year if one exists, otherwise builds one with the
        /// current static state index and adds it to the list. The second argument is not consulted
        /// by this body.
        /// </summary>
        public static HolidaysOfYear GetInstance_1(int pYear, int pStateIndex)
        {
            if (_InstanceList == null)
            {
                _InstanceList = new List<HolidaysOfYear>();
            }
            // Linear search by year; the list holds at most one instance per year, because an
            // instance is added only when no match is found.
            foreach (HolidaysOfYear h in _InstanceList)
            {
                if (h.HolidayYear == pYear)
                {
                    return h;
                }
            }

            HolidaysOfYear freiTagsFuer = new HolidaysOfYear(pYear);
            _InstanceList.Add(freiTagsFuer);
            return freiTagsFuer;
        }

        /// <summary>
        /// Returns the first entry in list order that falls on the same month and day, or null if
        /// there is none. Example for 2024: Easter Sunday and the daylight saving start both fall
        /// on 31 March, and Ostersonntag is returned because it was added earlier. GetHolidays
        /// returns both entries.
        /// </summary>
        public static HolidayOld GetHoliday(DateTime pDt)
        {
            HolidayOld ret = null;

            // Builds or reuses the instance for pDt's year, so the month and day comparison below
            // is enough to match the full date.
            HolidaysOfYear freiTagsFuer  = GetInstance_1(pDt.Year, _stateIndex);
            foreach (HolidayOld f in freiTagsFuer.Holidays)
            {
                if (f.Date.Month == pDt.Month)
                {
                    if (f.Date.Day == pDt.Day)
                    {
                        ret = f;
                        break;
                    }
                }
            }


            // Null means the date has no entry for that year and the current state.
            return ret;
        }

        //Gibt es mehr als ein Straft- oder Feiertag, so kann es mehr als einen Eintrag geheben.
        static public List<HolidayOld> GetHolidays(DateTime pDt)
        {
            // Uses the same per-year cache as GetHoliday and returns a new list, possibly empty,
            // holding every entry on that day in insertion order.
            HolidaysOfYear freiTagsFuer = GetInstance_1(pDt.Year, _stateIndex);
            return freiTagsFuer.Holidays.Where(h => h.Date.Month == pDt.Month && h.Date.Day == pDt.Day).ToList();
        }

        /// <summary>
        /// Die Liste der Feiertage, die es in jedem Jahr gibt
        /// </summary>
        public List<HolidayOld> FixHolidays
        {
            // FindAll returns a new list on each call, so changes to the result do not affect
            // _holidays.
            get { return _holidays.FindAll(delegate(HolidayOld f) { return f.IsFix; }); }
        }

        /// <summary>
        /// Die Liste der Feiertage, die es nicht gibt in jedem Jahr > FlexFeiertag
        /// </summary>
        public List<HolidayOld> FlexHolidays
        {
            // Entries whose date is computed from Easter, Advent or a weekday rule rather than a
            // fixed month and day.
            get { return _holidays.FindAll(delegate(HolidayOld f) { return !f.IsFix; }); }
        }

        /// <summary>
        /// Prüft, ob das Datum ein Feiertag ist
        /// </summary>
        /// <param name="value">Das zuprüfende Datum</param>
        public bool IsHoliday(DateTime value)
        {
            // Only the date parts are compared, so any time of day in value is ignored. This is an
            // instance method, so it searches only this instance's year.
            return _holidays.Find(delegate(HolidayOld f) { return f.Date.Date == value.Date; }) != null;
        }

        /// <summary>
        /// Ermittelt den Feiertag anhand des <paramref name="value"/>, der Übergeben wird.
        /// </summary>
        public HolidayOld GetHolidayName(DateTime value)
        {
            // Same predicate as IsHoliday but returns the first matching entry, or null. When two
            // entries share a date, the earlier-added one is returned.
            return _holidays.Find(delegate(HolidayOld f) { return f.Date.Date == value.Date; });
        }

        #region Construktor
        /// <summary>
        /// Runs only through GetInstance or GetInstance_1. Year values outside the range DateTime
        /// accepts make the first DateTime constructor throw ArgumentOutOfRangeException.
        /// </summary>
        private HolidaysOfYear(int pYear)
        {
            // Must be set before the Get* helpers below run, because they all read _year.
            this.HolidayYear = pYear;
            _holidays = new List<HolidayOld>();
            /* Feste Termine im Jahr */
            _holidays.Add(new HolidayOld(true, new DateTime(pYear, 01, 01), "Neujahr", true));
            // Constructor arguments are fixed flag, date, name and work-free flag; here the last
            // argument marks the entry as not work-free.
            _holidays.Add(new HolidayOld(true, new DateTime(pYear, 02, 14), "Valentinstag", false));
           
            _holidays.Add(new HolidayOld(true, new DateTime(pYear, 05, 01), "Tag der Arbeit", true));
            _holidays.Add(new HolidayOld(true, new DateTime(pYear, 10, 03), "Tag d. Deutschen Einheit", true));

            _holidays.Add(new HolidayOld(true, new DateTime(pYear, 11, 11), "Martinstag", false));

            _holidays.Add(new HolidayOld(true, new DateTime(pYear, 12, 24), "Heiligabend", false));
            _holidays.Add(new HolidayOld(true, new DateTime(pYear, 12, 25), "1. Weihnachtsfeiertag", true));
            _holidays.Add(new HolidayOld(true, new DateTime(pYear, 12, 26), "2. Weihnachtsfeiertag", true));
            _holidays.Add(new HolidayOld(true, new DateTime(pYear, 12, 31), "Silvester", false));

            /* Veränderliche Termine im Jahr */
            DateTime easter = this.GetOsterSonntag();

            // Easter-based offsets follow. For 2024, Easter is 31 March, giving Rosenmontag on 12
            // February, Karfreitag on 29 March, Christi Himmelfahrt on 9 May, Pfingstsonntag on 19
            // May and Pfingstmontag on 20 May.
            _holidays.Add(new HolidayOld(false, easter, "Ostersonntag", true));
            _holidays.Add(new HolidayOld(false, easter.AddDays(-48), "Rosenmontag", false));
            _holidays.Add(new HolidayOld(false, easter.AddDays(-2), "Karfreitag", true));

            _holidays.Add(new HolidayOld(false, easter.AddDays(1), "Ostermontag", true));

            _holidays.Add(new HolidayOld(false, easter.AddDays(39), "Christi Himmelfahrt", true));
            _holidays.Add(new HolidayOld(false, easter.AddDays(49), "Pfingstsonntag", true));
            _holidays.Add(new HolidayOld(false, easter.AddDays(50), "Pfingstmontag", true));

            // Second Sunday of May, computed by GetMuttertag.
            _holidays.Add(new HolidayOld(false, this.GetMuttertag(), "Mutttertag", false));

            // Sunday on or before 24 December; the four Advent Sundays and the two November
            // Sundays are whole weeks back from it. For 2024 this is 22 December, giving 1. Advent
            // on 1 December, Totensonntag on 24 November and Volkstrauertag on 17 November.
            DateTime adventBeginn = this.Get4thAdvent();
            _holidays.Add(new HolidayOld(false, adventBeginn.AddDays(-35), "Volkstrauertag", false));

            _holidays.Add(new HolidayOld(false, adventBeginn.AddDays(-28), "Totensonntag", false));
            _holidays.Add(new HolidayOld(false, adventBeginn.AddDays(-21), "1. Advent", false));
            _holidays.Add(new HolidayOld(false, adventBeginn.AddDays(-14), "2. Advent", false));
            _holidays.Add(new HolidayOld(false, adventBeginn.AddDays(-7), "3. Advent", false));
            _holidays.Add(new HolidayOld(false, adventBeginn, "4. Advent", false));
            // Last Sundays of March and October, computed by weekday arithmetic independent of the
            // machine's time zone rules.
            _holidays.Add(new HolidayOld(false, GetDaylightSavingTimeBegin(), "Anfang Sommerzeit", false));
            _holidays.Add(new HolidayOld(false, GetDaylightSavingTimeEnd(), "Ende Sommerzeit", false));

            // Each case adds the same six entries; only the work-free flags differ per state.
            // Fronleichnam is Easter plus 60 days, e.g. 30 May in 2024, and Buß- und Bettag comes
            // from GetBussUndBettag.
            switch (_stateIndex)
            {
                case 0: //Baden-Württemberg
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 01, 06), "Heilige Drei Könige", true));
                    this._holidays.Add(new HolidayOld(false, easter.AddDays(60), "Fronleichnam", true));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 08, 15), "Mariä Himmelfahrt", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 10, 31), "Reformationstag", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 11, 01), "Allerheiligen ", true));
                    this._holidays.Add(new HolidayOld(false, this.GetBussUndBettag(), "Buß- und Bettag", false));
                    break;

                case 1: //Bayern
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 01, 06), "Heilige Drei Könige", true));
                    this._holidays.Add(new HolidayOld(false, easter.AddDays(60), "Fronleichnam", true));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 08, 15), "Mariä Himmelfahrt", true));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 10, 31), "Reformationstag", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 11, 01), "Allerheiligen ", true));
                    this._holidays.Add(new HolidayOld(false, this.GetBussUndBettag(), "Buß- und Bettag", false));
                    break;

                case 2: //Berlin
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 01, 06), "Heilige Drei Könige", false));
                    this._holidays.Add(new HolidayOld(false, easter.AddDays(60), "Fronleichnam", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 08, 15), "Mariä Himmelfahrt", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 10, 31), "Reformationstag", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 11, 01), "Allerheiligen ", false));
                    this._holidays.Add(new HolidayOld(false, this.GetBussUndBettag(), "Buß- und Bettag", false));
                    break;

                case 3: //Brandenburg
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 01, 06), "Heilige Drei Könige", false));
                    this._holidays.Add(new HolidayOld(false, easter.AddDays(60), "Fronleichnam", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 08, 15), "Mariä Himmelfahrt", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 10, 31), "Reformationstag", true));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 11, 01), "Allerheiligen ", false));
                    this._holidays.Add(new HolidayOld(false, this.GetBussUndBettag(), "Buß- und Bettag", false));
                    break;

                case 4: //Bremen
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 01, 06), "Heilige Drei Könige", false));
                    this._holidays.Add(new HolidayOld(false, easter.AddDays(60), "Fronleichnam", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 08, 15), "Mariä Himmelfahrt", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 10, 31), "Reformationstag", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 11, 01), "Allerheiligen ", false));
                    this._holidays.Add(new HolidayOld(false, this.GetBussUndBettag(), "Buß- und Bettag", false));
                    break;

                case 5: //Hamburg
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 01, 06), "Heilige Drei Könige", false));
                    this._holidays.Add(new HolidayOld(false, easter.AddDays(60), "Fronleichnam", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 08, 15), "Mariä Himmelfahrt", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 10, 31), "Reformationstag", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 11, 01), "Allerheiligen ", false));
                    this._holidays.Add(new HolidayOld(false, this.GetBussUndBettag(), "Buß- und Bettag", false));
                    break;

                case 6: //Hessen
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 01, 06), "Heilige Drei Könige", false));
                    this._holidays.Add(new HolidayOld(false, easter.AddDays(60), "Fronleichnam", true));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 08, 15), "Mariä Himmelfahrt", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 10, 31), "Reformationstag", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 11, 01), "Allerheiligen ", false));
                    this._holidays.Add(new HolidayOld(false, this.GetBussUndBettag(), "Buß- und Bettag", false));
                    break;

                case 7: //Mecklenburg-Vorpommern
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 01, 06), "Heilige Drei Könige", false));
                    this._holidays.Add(new HolidayOld(false, easter.AddDays(60), "Fronleichnam", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 08, 15), "Mariä Himmelfahrt", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 10, 31), "Reformationstag", true));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 11, 01), "Allerheiligen ", false));
                    this._holidays.Add(new HolidayOld(false, this.GetBussUndBettag(), "Buß- und Bettag", false));
                    break;

                case 8: //Niedersachsen
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 01, 06), "Heilige Drei Könige", false));
                    this._holidays.Add(new HolidayOld(false, easter.AddDays(60), "Fronleichnam", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 08, 15), "Mariä Himmelfahrt", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 10, 31), "Reformationstag", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 11, 01), "Allerheiligen ", false));
                    this._holidays.Add(new HolidayOld(false, this.GetBussUndBettag(), "Buß- und Bettag", false));
                    break;

                case 9: //Nordrhein-Westfalen
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 01, 06), "Heilige Drei Könige", false));
                    this._holidays.Add(new HolidayOld(false, easter.AddDays(60), "Fronleichnam", true));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 08, 15), "Mariä Himmelfahrt", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 10, 31), "Reformationstag", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 11, 01), "Allerheiligen ", true));
                    this._holidays.Add(new HolidayOld(false, this.GetBussUndBettag(), "Buß- und Bettag", false));
                    break;

                case 10: //Rheinland-Pfalz
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 01, 06), "Heilige Drei Könige", false));
                    this._holidays.Add(new HolidayOld(false, easter.AddDays(60), "Fronleichnam", true));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 08, 15), "Mariä Himmelfahrt", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 10, 31), "Reformationstag", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 11, 01), "Allerheiligen ", true));
                    this._holidays.Add(new HolidayOld(false, this.GetBussUndBettag(), "Buß- und Bettag", false));
                    break;

                case 11: //Saarland
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 01, 06), "Heilige Drei Könige", false));
                    this._holidays.Add(new HolidayOld(false, easter.AddDays(60), "Fronleichnam", true));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 08, 15), "Mariä Himmelfahrt", true));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 10, 31), "Reformationstag", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 11, 01), "Allerheiligen ", true));
                    this._holidays.Add(new HolidayOld(false, this.GetBussUndBettag(), "Buß- und Bettag", false));
                    break;

                case 12: //Sachsen
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 01, 06), "Heilige Drei Könige", false));
                    this._holidays.Add(new HolidayOld(false, easter.AddDays(60), "Fronleichnam", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 08, 15), "Mariä Himmelfahrt", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 10, 31), "Reformationstag", true));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 11, 01), "Allerheiligen ", false));
                    this._holidays.Add(new HolidayOld(false, this.GetBussUndBettag(), "Buß- und Bettag", true));
                    break;

                case 13: //Sachsen-Anhalt
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 01, 06), "Heilige Drei Könige", true));
                    this._holidays.Add(new HolidayOld(false, easter.AddDays(60), "Fronleichnam", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 08, 15), "Mariä Himmelfahrt", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 10, 31), "Reformationstag", true));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 11, 01), "Allerheiligen ", false));
                    this._holidays.Add(new HolidayOld(false, this.GetBussUndBettag(), "Buß- und Bettag", false));
                    break;

                case 14: //Schleswig-Holstein
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 01, 06), "Heilige Drei Könige", false));
                    this._holidays.Add(new HolidayOld(false, easter.AddDays(60), "Fronleichnam", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 08, 15), "Mariä Himmelfahrt", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 10, 31), "Reformationstag", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 11, 01), "Allerheiligen ", false));
                    this._holidays.Add(new HolidayOld(false, this.GetBussUndBettag(), "Buß- und Bettag", false));
                    break;

                case 15: //Thüringen
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 01, 06), "Heilige Drei Könige", false));
                    this._holidays.Add(new HolidayOld(false, easter.AddDays(60), "Fronleichnam", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 08, 15), "Mariä Himmelfahrt", false));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 10, 31), "Reformationstag", true));
                    this._holidays.Add(new HolidayOld(true, new DateTime(pYear, 11, 01), "Allerheiligen ", false));
                    this._holidays.Add(new HolidayOld(false, this.GetBussUndBettag(), "Buß- und Bettag", false));
                    break;

            }

        }
        #endregion //Construktor

        /// <summary>
        /// Ermittelt den Ostersonntag
        /// </summary>
        /// <returns>Ostersonntag</returns>
        private DateTime GetOsterSonntag()
        {
            // Step in the year's Easter Sunday computation: position of the year in the 19-year
            // lunar cycle. Worked for 2024: golden 10, century 20, epact 4, fullMoon 4, weekday 1,
            // offset 3, month 3, day 31, giving 31 March.
            int golden = this._year % 19;
            int century = this._year / 100;
            // The century terms correct for leap days skipped by the Gregorian calendar; the % 30
            // keeps epact in the range 0 to 29.
            int epact = (century - century / 4 - (8 * century + 13) / 25 + 19 * golden + 15) % 30;
            // Moves the result back by one day only when epact is 29, or when epact is 28 and
            // golden is above 10; in all other cases fullMoon equals epact.
            int fullMoon = epact - epact / 28 * (1 - 29 / (epact + 1) * ((21 - golden) / 11));
            // Finds the weekday offset, so that subtracting it on the next line lands on a Sunday.
            int weekday = (this._year + this._year / 4 + fullMoon + 2 - century + century / 4) % 7;
            int offset = fullMoon - weekday;
            // Yields 3 for an offset up to 3 and 4 from an offset of 4; offset + 22 is the March
            // day number. For 2025: offset 23, month 4, day 23 + 28 - 31 = 20, giving 20 April.
            int month = 3 + (offset + 40) / 44;
            // 31 * (month / 4) subtracts March's 31 days only when the month is April.
            int day = offset + 28 - 31 * (month / 4);
            return new DateTime(this._year, month, day);
        }

        /// <summary>
        /// Ermittelt das Datum des Buß- und Bettag
        /// </summary>
        /// <returns>DateTime</returns>
        private DateTime GetBussUndBettag()
        {
            DateTime nov = new DateTime(_year, 11, 16);
            // Adds 0 to 6 days to reach the first Wednesday (DayOfWeek value 3) on or after 16
            // November. For 2024, 16 November is a Saturday (6), so (3 - 6 + 7) % 7 = 4 gives 20
            // November.
            return nov.AddDays((3 - (int)nov.DayOfWeek + 7) % 7);
        }

        /// <summary>
        /// Ermittelt das Datum des 4. Advents (Wichtig für Beginn aller weiteren Advents)
        /// </summary>
        private DateTime Get4thAdvent()
        {
            DateTime weihnachtstag = new DateTime(_year, 12, 24);
            // Subtracts the DayOfWeek value (Sunday is 0), so the result is 24 December itself
            // when that day is a Sunday. In that case 4. Advent and Heiligabend share a date.
            return weihnachtstag.AddDays(-(int)weihnachtstag.DayOfWeek);
        }

        private DateTime GetMuttertag()
        {
            DateTime may = new DateTime(_year, 5, 1);
            // The first term is the number of days to the first Sunday on or after 1 May (0 if 1
            // May is a Sunday); the extra 7 moves to the second one. For 2024, 1 May is a
            // Wednesday (3): (7 - 3 + 7) % 7 = 4, plus 7 gives 12 May.
            return may.AddDays(((7-(int)may.DayOfWeek + 7) % 7)+7);
        }

        private DateTime GetDaylightSavingTimeBegin()
        {
            DateTime march31 = new DateTime(_year, 3, 31);
            // Steps back to the last Sunday of March; for 2024, 31 March is a Sunday, so nothing
            // is subtracted.
            return march31.AddDays(-(int)march31.DayOfWeek);
        }

        private DateTime GetDaylightSavingTimeEnd()
        {
            DateTime october31 = new DateTime(_year, 10, 31);
            // Steps back to the last Sunday of October; for 2024, 31 October is a Thursday (4),
            // giving 27 October.
            return october31.AddDays(-(int)october31.DayOfWeek);
        }

    }

    /// <summary>
    /// Enthält das Datum und die Bezeichnung eines Feiertages 
    /// </summary>
    public class HolidayOld : IComparable<HolidayOld>
    {
        /// <summary>
        /// True for entries built from a fixed month and day; FixHolidays and FlexHolidays split
        /// the list on this flag.
        /// </summary>
        private bool _isFix;
        private DateTime _date;
        private string _name;
        /// <summary>
        /// The per-state work-free flag, which is the only value that differs between the switch
        /// cases.
        /// </summary>
        private bool _isFree;


        public HolidayOld(bool isFix, DateTime datum, string name, bool  isFree)
        {
            this.IsFix = isFix;
            this.Date = datum;
            this.Name = name;
            this.IsFree = isFree;
        }

        /// <summary>
        /// Der Name des Feiertages
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Das Datum, des Feiertages
        /// </summary>
        public DateTime Date
        {
            get { return _date; }
            set { _date = value; }
        }

        /// <summary>
        /// true, wenn der Feiertag fest ist jedes Jahr ist
        /// </summary>
         public bool IsFix
        {
            get { return _isFix; }
            set { _isFix = value; }
        }

         public bool IsFree
        {
            get { return _isFree; }
            set { _isFree = value; }
        }


        /// <summary>
        /// Orders entries by calendar date only, ignoring name and flags, so two entries on the
        /// same day compare as equal. The argument must not be null, because its field is read
        /// directly.
        /// </summary>
        public int CompareTo(HolidayOld other)
        {
            return this._date.Date.CompareTo(other._date.Date);
        }
    }

}
