/*
 * Holds a calendar view range as a start year, a start month and a month count, and shifts the
 * start month forward or back, carrying into the year when it crosses a year boundary.
 */
namespace Calendar1.Data
{
  public struct CalendarTimeParams
  {
    public int StartYear;
    public int StartMonth;
    public int CntMonth;
    //
    //
    //-----------------------------------------------------------------------------------------
    public CalendarTimeParams(int pStartYear, int pStartMonth, int pCntMonth)
    {
      StartYear = pStartYear;
      StartMonth = pStartMonth;
      CntMonth = pCntMonth;
    }
    //
    //
    //-----------------------------------------------------------------------------------------
    public void IncrCal(int pCntMonth)
    {
      // The single wrap keeps the month in 1..12 only for shifts of at most 12; e.g. month 11 plus
      // 3 gives 14, which becomes month 2 of the next year.
      StartMonth += pCntMonth;
      if (StartMonth > 12)
      {
        StartMonth -= 12;
        StartYear++;
      }
    }
    //
    //
    //-----------------------------------------------------------------------------------------
    public void DecrCal(int pCntMonth)
    {
      // Mirror of IncrCal; e.g. month 2 minus 3 gives -1, which becomes month 11 of the previous
      // year.
      StartMonth -= pCntMonth;
      if (StartMonth < 1)
      {
        StartMonth += 12;
        StartYear--;
      }
    }
    //
    //
    //-----------------------------------------------------------------------------------------
    public override string ToString()
    {
      return "CalTimeParams: " + StartYear + " / " + StartMonth + " /  Anz Mon.: " + CntMonth;
    }
  }
}
