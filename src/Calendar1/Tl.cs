/*
 * Prints labelled timing lines to the console. Start sets the reference time, and each Log prints
 * the milliseconds since the previous Start or Log, then moves the reference to now.
 */
using System;

namespace Calendar1
  {
  /// <summary>
  /// for measuring time in milliseconds
  /// </summary>
  public static class Tl
    {
    /// <summary>
    /// Before any Start this is DateTime.MinValue, so a first Log shows a huge interval.
    /// </summary>
    private static DateTime _lastDt;
    #region Methods
    public static void Start(string pText)
      {
      _lastDt = DateTime.Now;
      Console.WriteLine(pText);
      }


    public static void Log(string pText)
      {
      DateTime dtNow = DateTime.Now;
      Console.WriteLine(pText.PadRight(20) + (dtNow - _lastDt).TotalMilliseconds.ToString().PadRight(5));
      _lastDt = dtNow;
      }
    #endregion Methods
    }
  }
