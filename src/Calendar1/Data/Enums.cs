/*
 * Period modes and two languages, each member given an explicit integer value.
 */
namespace Calendar1.Data
  {
  public enum PeriodModus { Fix = 0, CurQuarter = 1, CurHalfYear = 2, CurYear = 3 };


  public enum Langs { De = 0, En = 1 }
  }
