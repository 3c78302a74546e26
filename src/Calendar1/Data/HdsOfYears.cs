using System;
using System.Collections.Generic;
using System.Linq;
using Calendar1.Entities;
using Calendar1.Handler;
using PrivoVan;

namespace Calendar1.Data {
  /// <summary>
  /// Static per-year holiday cache for the selected country and state. SetHolidayDescriptions must
  /// run first, because it creates the lists that GetHolidays reads.
  /// </summary>
  public static class HdsOfYears {
    private class HolLisOfAYear {
      public List<Holiday> HDs;

      public HolLisOfAYear(List<Holiday> pLis) {
        HDs = pLis;
      }
    }
    // ==========================================================================

    private static string _countryName;
    private static int _stateIdx;
    private static string _stateName;
    private static string _stateShortcut;
    private static HolidayDescr[] _hdDescr;
    /// <summary>
    /// Kept parallel to _availableYears: entry k holds the holidays of the year stored at index k
    /// there, so both lists are always added to and cleared together.
    /// </summary>
    private static List<HolLisOfAYear> _holDaysOfYears;
    private static List<int> _availableYears;
    /// <summary>
    /// Set per year in CreateHolidaysOfYear and read by CreateHoliday for the RES and R4A modes.
    /// </summary>
    private static DateTime _ES;
    private static DateTime _Advent4;

    public static string Countryname { get { return _countryName; } }

    /// <summary>
    /// Get the selected name of the selected State
    /// </summary>
    public static string StateName { get { return _stateName; } }

    /// <summary>
    /// if the last Function was successfull
    /// </summary>
    public static bool IsOk { get { return ErrorText == null || ErrorText.Length == 0; } }

    /// <summary>
    /// in case of error by a Function this contains an explanation text
    /// </summary>
    public static String ErrorText { get; private set; }

    // --------------------------------------------------------------------------

    public static bool SetHolidayDescriptions(int pStateIdx, HolidayDetailLevelEn pDetailLevel) {
      ErrorText = null;
      if (!CountryFileData.OK) {
        return false;
      }
      List<HolidayDescr> lui = new List<HolidayDescr>();
      _countryName = CountryFileData.CountryName;

      _stateIdx = pStateIdx;
      // A negative index means no state is selected. An index past the end falls back to the first
      // state.
      if (_stateIdx >= 0) {
        if (_stateIdx >= CountryFileData.StateNames.Length) {
          _stateIdx = 0;
        }
        _stateName = CountryFileData.StateNames[_stateIdx];
        _stateShortcut = CountryFileData.StateShortCuts[_stateIdx];
      } else {
        _stateName = string.Empty;
        _stateShortcut = string.Empty;
      }
      HolidayPriorityEn hp;
      // Detail level maps inversely to the priority threshold: Low detail only admits High
      // priority entries, and High detail admits down to Low.
      switch (pDetailLevel) {
        case HolidayDetailLevelEn.Low: hp = HolidayPriorityEn.High; break;
        case HolidayDetailLevelEn.Medium: hp = HolidayPriorityEn.Medium; break;
        case HolidayDetailLevelEn.High: hp = HolidayPriorityEn.Low; break;
        default: hp = HolidayPriorityEn.Medium; break;
      }
      foreach (HolidayDescr hd in CountryFileData.HolidayDescriptions) {
        if (hd.Priority > hp) { // just consider higher prios
          continue;
        }
        // if no State is selected ignore the State signs
        if (string.IsNullOrEmpty(_stateName)) {
          lui.Add(hd);
          continue;
        }

        // "-" applies to every state. A leading "!" lists the excluded states; otherwise the
        // listed states are the included ones.
        if (hd.States == "-") {
          lui.Add(hd);
        } else if ((!hd.States.StartsWith("!") && hd.States.Contains(_stateShortcut)) ||
                    (hd.States.StartsWith("!") && !hd.States.Contains(_stateShortcut))) {
          lui.Add(hd);
        }
      }
      _hdDescr = lui.ToArray();
      // Cached years were built from the previous descriptions, so they are dropped and rebuilt on
      // demand.
      if (_availableYears == null) {
        _availableYears = new List<int>();
      } else {
        _availableYears.Clear();
      }
      if (_holDaysOfYears == null) {
        _holDaysOfYears = new List<HolLisOfAYear>();
      } else {
        _holDaysOfYears.Clear();
      }
      return true;
    }

    //---------------------------------------------------------------

    /// <summary>
    /// is looked, if the given Date is a Holiday
    /// if not, an empty list is given back.
    /// </summary>
    public static List<Holiday> GetHolidays(DateTime pCheckDate) {
      // The first request for a year builds that whole year. The match compares the full DateTime,
      // so pCheckDate needs no time of day to hit. The result lists the highest free level first.
      int yinx = _availableYears.IndexOf(pCheckDate.Year);
      if (yinx < 0) {
        HolLisOfAYear hoa = new HolLisOfAYear(CreateHolidaysOfYear(pCheckDate.Year));
        _holDaysOfYears.Add(hoa);
        _availableYears.Add(pCheckDate.Year);
        yinx = _availableYears.Count - 1;
      }

      return _holDaysOfYears[yinx].HDs.Where(r => r.Date == pCheckDate).OrderByDescending(r => r.HolFreeLevel).ToList();
    }

    //---------------------------------------------------------------
    // Create the Holiday List of a Year

    private static List<Holiday> CreateHolidaysOfYear(int pYear) {
      List<Holiday>  hoy=new List<Holiday>();
      // Must precede the loop, since CreateHoliday reads these for relative dates.
      _ES = Util.GetEasterSunday(pYear);
      _Advent4 = Get4thAdvent(pYear);
      // absolute Holidays in Country file
      Holiday hdA, hdS;
      foreach (HolidayDescr hd in _hdDescr) {
        hdA = CreateHoliday(pYear, hd);
        if (hdA != null) {
          hoy.Add(hdA);
          if (hd.SubsHolidayStr != null) {
            hdS = CreateSubstituteHoliday(hdA, hd.SubsHolidayStr);
            if (hdS!=null) {
              hoy.Add(hdS);
            }
          }
        }
      }
      // additional Absolute Holidays
      List<Holiday> absHoliday = Data.HdsOfYears.GetHolidaysAbsolute(pYear, CountryFileData.CountryShortCut, Holiday.MaxPriority(Global.BasicSetup.DetailLevel));
      if (absHoliday != null && hoy != null) {
        int i;
        int len;
        string test;
        // A file entry removes every generated holiday starting with its name minus the last
        // character, e.g. "Easter Monday" gives "Easter Monda", which also removes the substitute
        // "Easter Monday*". Empty names are skipped because Substring(0, -1) would throw.
        foreach (Holiday ho in absHoliday) {
          i = 0;
          len = ho.Name.Length;
          if (len==0) { continue; }
          test = ho.Name.Substring(0, len - 1);
          // i only advances when nothing is removed, since RemoveAt shifts the next item into i.
          while (i < hoy.Count) {
            if (hoy[i].Name.StartsWith(test)) {
              hoy.RemoveAt(i);
            } else {
              i++;
            }
          }
        }
      }
      if (absHoliday!=null) {
        hoy.AddRange(absHoliday);
      }
      return hoy;
    }

    /// <summary>
    /// compute the correct date of a holiday
    /// </summary>
    private static Holiday CreateHoliday(int pYear, HolidayDescr pHdds) {
      String name = pHdds.Name;
      DateTime date=DateTime.MinValue;
      HolidayPriorityEn priority = pHdds.Priority;
      HolidayFreeLevelEn freeLevel=pHdds.HolFreeLevel;
      ErrorText = null;
      bool noError = false;
      // A mode not listed here leaves date at DateTime.MinValue.
      switch (pHdds.Modus) {
        case HolidayDescr.ModusEn.FIX: // fixes day 
          date=new DateTime(pYear, pHdds.Month, pHdds.Day);
          break;
        case HolidayDescr.ModusEn.RES: // relative to Easter Sunday
          // Day is a signed offset, e.g. -2 is the Friday before Easter and 1 is Easter Monday.
          date = _ES.AddDays(pHdds.Day);
          break;
        case HolidayDescr.ModusEn.R4A: // relative to 4th Advent
          // The 4th Advent of 2023 is Sunday 24 Dec, so offset 1 gives 25 Dec.
          date = _Advent4.AddDays(pHdds.Day);
          break;
        case HolidayDescr.ModusEn.WDM: // weekday of month  (nth weekday)
          date = GetNthWeekdayOfMonth(pHdds.Day, pHdds.Month, pYear);
          break;
        case HolidayDescr.ModusEn.WDB: // weekday on or before date  
          date = GetLastWeekdayOnOrBeforeDate(pHdds.Day, pHdds.Month, pYear);
          break;
      }
      if (noError) { return null; }

      return new Holiday(name, date, freeLevel, priority);
    }

    /// <summary>
    /// Format "su-X" or "we-X": "su" triggers on Sunday only, "we" on Saturday or Sunday. X is a
    /// DayOfWeek number (Sunday = 0) or "near". Returns null when nothing applies.
    /// </summary>
    private static Holiday CreateSubstituteHoliday(Holiday pHolidayOrig, string pSubsHolidayStr) {
      Holiday hd=null;
      string[] elements = pSubsHolidayStr.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
      if (elements.Length<2) {
        return hd;
      }
      // only for Substitube days on saturday and sunday
      if (elements[0].ToLower() == "su" && pHolidayOrig.Date.DayOfWeek == DayOfWeek.Sunday ||
          elements[0].ToLower() == "we" && (pHolidayOrig.Date.DayOfWeek == DayOfWeek.Saturday || pHolidayOrig.Date.DayOfWeek == DayOfWeek.Sunday)) {
        int wday;
        bool ok;
        int addDays = 0;
        ok = int.TryParse(elements[1], out wday);
        if (ok) {
          // Moves forward to the next given weekday, e.g. a holiday on Saturday (6) with target 1
          // gives -5, then +7, so +2 lands on Monday. A target equal to the holiday's own weekday
          // gives 0, and no substitute is made.
          addDays = wday - (int)pHolidayOrig.Date.DayOfWeek;
          // switch Backwards if <0 and not same day (0)
          if (addDays < 0) {
            addDays += 7;
          }
        }
        // Reached when X is not a number: Sunday moves to Monday, Saturday to Friday.
        if (addDays == 0 && elements[1].ToLower() == "near") {
          if (pHolidayOrig.Date.DayOfWeek == DayOfWeek.Sunday) {
            addDays = 1;
          } else if (pHolidayOrig.Date.DayOfWeek == DayOfWeek.Saturday) {
            addDays = -1;
          }
        }
        if (addDays != 0) {
          // The "*" suffix marks the substitute, so the prefix removal in CreateHolidaysOfYear
          // also catches it.
          hd = new Holiday(pHolidayOrig.Name + "*", pHolidayOrig.Date.AddDays(addDays), pHolidayOrig.HolFreeLevel,pHolidayOrig.Priority);
        }
      }
      return hd;
    }

    //------------------
    // absolute Day function

    /// <summary>
    /// compute the Easter Sunday of a year
    /// </summary>
    public static DateTime GetEasterSunday(int pYear) {
      // Gregorian Easter computus. For 2024: g=10, h=4, i=4, j=1, l=3, which gives 31 March. Month
      // is always 3 or 4.
      int g = pYear % 19;
      int century = pYear / 100;
      int h = (century - century / 4 - (8 * century + 13) / 25 + 19 * g + 15) % 30;
      int i = h - h / 28 * (1 - 29 / (h + 1) * ((21 - g) / 11));
      int j = (pYear + pYear / 4 + i + 2 - century + century / 4) % 7;
      int l = i - j;
      int month = 3 + (l + 40) / 44;
      int day = l + 28 - 31 * (month / 4);
      return new DateTime(pYear, month, day);
    }

    /// <summary>
    /// compute the 4th Advent 
    /// for calculating relative to this day
    /// </summary>
    private static DateTime Get4thAdvent(int pYear) {
      // The last Sunday on or before 24 Dec, e.g. 2024: 24 Dec is a Tuesday (2), giving 22 Dec.
      DateTime dt = new DateTime(pYear, 12, 24);
      return dt.AddDays(-(int)dt.DayOfWeek);
    }

    /// <summary>
    /// get n.th weekday in the given month
    /// </summary>
    private static DateTime GetNthWeekdayOfMonth(int pDay, int pMonth, int pYear) {
      // parse the day string: CounterWeekday
      int n = pDay / 10;
      // pDay = n*10 + weekday, e.g. 31 is the third Monday. For 51 in a month with only four
      // Mondays, the month check below steps back one week to the last Monday.
      int wday = pDay % 10;
      DateTime dt = new DateTime(pYear, pMonth, 1);
      int diff = wday - (int)dt.DayOfWeek;
      if (diff < 0) { diff += 7; }
      dt = dt.AddDays(diff + (n - 1) * 7);
      if (dt.Month != pMonth) { dt = dt.AddDays(-7); } // if day out of month go in the month left
      return dt;
    }

    // ------------

    /// <summary>
    /// get the date of the last date of a weekday before a date
    /// </summary>
    /// <param name="pDay">
    /// 00MM  MM = day of month,,checkday
    /// x000  x = weekday
    /// 000x
    /// </param>
    private static DateTime GetLastWeekdayOnOrBeforeDate(int pDay, int pMonth, int pYear) {
      int wday = pDay / 100;
      // The lower two digits are the day of the month.
      int day = pDay % 100;
      DateTime dt = new DateTime(pYear, pMonth, day);
      int diff = wday - (int)dt.DayOfWeek; // negative values means, we have to go backward
      if (diff > 0) { diff -= 7; }
      return dt.AddDays(diff);
    }

    /// <summary>
    /// date description in file
    /// 01.01,,default
    /// 01.01,HH-MM,CH:HH
    /// etc.
    /// </summary>
    private static List<Holiday> GetHolidaysAbsolute(int pYear,string pCountryShortCut, HolidayPriorityEn pMaxPriority) {
      // Stays null when there is no file content; the caller checks for this.
      List<Holiday> lst = null;
      List<String> fileContent = AbsoluteHolidayFileHandler.GetContent(pCountryShortCut, pYear);
      if (fileContent != null) {
        lst = new List<Holiday>();
        Holiday ho;
        for (int i = 0; i < fileContent.Count; i++) {
          string line = fileContent[i];
          if (line.StartsWith("//")) { continue; } // comment character
          // long description
          if (line.EndsWith(">")) {
            i++;
            if (i == fileContent.Count) {
              break;
            }
            line = line.Replace(">", " ") + fileContent[i];
          }
          // Parsed against the currently selected state shortcut.
          ho = Holiday.Parse(line, pYear, _stateShortcut);
          if (ho!=null && ho.Priority <= pMaxPriority) {
            lst.Add(ho);
          }
        }
      }
      return lst;
    }
  }
}
