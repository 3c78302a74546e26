/*
 * Keeps one process-wide buffer of copied calendar entries together with the start date of the
 * area they came from; each Copy replaces the previous contents and date.
 */
using System;
using System.Collections.Generic;
using Calendar1.Entities;

namespace Calendar1.Handler
{
  static class K1ClipBoard
  {
    static DateTime _sourceAreaStartDate;
    static List<Entry> _entryBuffer;
    //
    //
    //-----------------------------------------------------------------------------------------
    static K1ClipBoard()
    {
      // The minimum date stands for the start date before anything has been copied.
      _sourceAreaStartDate = DateTime.MinValue.Date;
      _entryBuffer = new List<Entry>();
    }
    //
    //
    //-----------------------------------------------------------------------------------------
    public static bool IsEmpty { get { return _entryBuffer.Count == 0; } }
    public static DateTime SourceAreaStartDate { get { return _sourceAreaStartDate; } }
    /// <summary>
    /// Returns the live buffer list itself, so changes made by callers alter the clipboard
    /// contents.
    /// </summary>
    public static List<Entry> EntryBuffer { get { return _entryBuffer; } }
    //
    //
    //-----------------------------------------------------------------------------------------
    public static void Copy(List<Entry> pEntriesToCopy, DateTime pSourceAreaStartDate)
    {
      _entryBuffer.Clear();
      // Buffers the result of Entry.CopiesOf with a zero time shift, not the caller's list itself.
      _entryBuffer.AddRange(Entry.CopiesOf(pEntriesToCopy, TimeSpan.Zero));
      _sourceAreaStartDate = pSourceAreaStartDate;
    }
  }
}
