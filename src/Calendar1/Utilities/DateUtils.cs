/*
 * Computes a calendar week number and the year that week belongs to. One method uses the current
 * culture's week rule; the other uses Julian day arithmetic for the German week. Both shift the
 * year when a week straddles New Year.
 */
using System;
using System.Globalization;

namespace Calendar1.Utilities
{
  public class DateUtils
  {
    public class CalendarWeek
    {
      public int Year;
      public int Week;
      //
      public CalendarWeek(int year, int week)
      {
        Year = year;
        Week = week;
      }
    }
    
    // https://stackoverflow.com/questions/38039/how-can-i-get-the-datetime-for-the-start-of-the-week
    // https://stackoverflow.com/questions/11154673/get-the-correct-week-number-of-a-given-date
    public static CalendarWeek GetCalendarWeek(DateTime date)
    {
      CultureInfo ci = CultureInfo.CurrentCulture;
      Calendar cal   = ci.Calendar;
      int calWeek    = cal.GetWeekOfYear(date, ci.DateTimeFormat.CalendarWeekRule, ci.DateTimeFormat.FirstDayOfWeek);

      // The culture calendar can report week 53 for late-December days that belong to week 1 of
      // the next year. The date is moved one week ahead, and a result of week 2 there means week 1
      // now. The year below is taken from the shifted date. A late-December day shifted into
      // January keeps the next year with week 1. If week 53 is kept, the January rule steps the
      // year back.
      if (calWeek > 52)
      {
        date = date.AddDays(7);
        int wtest = cal.GetWeekOfYear(date, ci.DateTimeFormat.CalendarWeekRule, ci.DateTimeFormat.FirstDayOfWeek);
        if (wtest == 2)
          calWeek = 1;
      }

      int year = date.Year;
      // Week 1 in December belongs to the next year; week 52 or 53 in January belongs to the
      // previous year.
      if (calWeek == 1 && date.Month == 12)
        year++;
      if (calWeek >= 52 && date.Month == 1)
        year--;

      return new CalendarWeek(year, calWeek);
    }
    //
    //
    //---------------------------------------------------------------------------
    public static CalendarWeek GetGermanCalendarWeek(DateTime date)
    {
      //--Berechnung des Julianische Datum
      //--Da der erste Monat im Jahr laut dieser Funktion der 01.März ist, 
      //--müssen die Monate Januar und Februar umgerechnet werden.
      double a = System.Math.Floor((14 - date.Month) / 12.0);
      // Julian day number: a is 1 only for January and February, which are counted as months 10
      // and 11 of the previous year, so the computed year starts in March.
      double b = date.Year + 4800 - a;
      double m = date.Month + (12 * a) - 3;
      double j = date.Day + System.Math.Floor(((153 * m) + 2) / 5) + (365 * b) + System.Math.Floor(b / 4) - System.Math.Floor(b / 100) + System.Math.Floor(b / 400) - 32045;

      // Aligns the Julian day to a week boundary via j % 7, then reduces it by the 400-, 100- and
      // 4-year cycle lengths (146097, 36524 and 1461 days). L covers the last day of a four-year
      // cycle.
      double d4 = (j + 31741 - (j % 7)) % 146097 % 36524 % 1461;
      double L = System.Math.Floor(d4 / 1460);
      double d1 = ((d4 - L) % 365) + L;

      // d1 is a zero-based day within the week year, so days 0 to 6 give week 1.
      int calWeek = (int)System.Math.Floor(d1 / 7) + 1;
      int year = date.Year;
      if (calWeek == 1 && date.Month == 12)
        year++;
      if (calWeek >= 52 && date.Month == 1)
        year--;

      return new CalendarWeek(year, calWeek);
    }
  }
}
