/*
 * Small enums for sorting, sharing and holiday settings; most have explicit values, while
 * HolidayFreeLevelEn and DaySelectionKind take implicit ones starting at zero.
 */
using System;

namespace Calendar1.Entities
{
  public enum SortDir { Up = 0, Down = 1 }
  public enum SortBy { Datum = 0, Alter = 1, Name = 2 }
  public enum SortFor { EntryFile = 0, Tooltips = 1 }

  public enum ShareStatusEn { Non = 0, Own = 1, Common = 2 }
  public enum HolidayFreeLevelEn { WorkDay, No, Half, Full }
  /// <summary>
  /// Unlike HolidayDetailLevelEn, High is 0 here, so a lower number means a higher priority.
  /// </summary>
  public enum HolidayPriorityEn { High = 0, Medium = 1, Low = 2 }
  public enum HolidayDetailLevelEn { Low = 0, Medium = 1, High = 2 }
  public enum DaySelectionKind { None, Single, Compact, Divers }

  }
