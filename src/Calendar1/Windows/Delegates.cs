/*
 * Event handler signatures for the calendar window: row selection, dropping and drag start, cursor
 * moves by Direction, and group deactivation or color choice. They pass row view models or integer
 * indexes.
 */
using System;
using Calendar1.Handler;
using System.Windows;
using Calendar1.Constants;
using System.Collections.Generic;
using Calendar1.Entities;
using Calendar1.Windows.ViewModel;


namespace Calendar1.Windows
  {
  public delegate void CalRowDroppedEH(CalRowVM selCalRow, Entry dropEntry, DragDropEffects dndEffects);

  /// <summary>
  /// Added and removed rows arrive together with modifier and user flags, so one handler can tell
  /// arrow, Ctrl, Shift and programmatic selection apart.
  /// </summary>
  public delegate void CalRowsSelectedEH(int idx, List<CalRowVM> addedRows, List<CalRowVM> removedRows, bool pArrowKeyPressed, bool controlPressed, bool shiftPressed, bool doneByUser);
  public delegate void CalRowSelectedEH(CalRowVM selCalRow);
  public delegate void CursorMoveEH(int monthIdx, CalRowVM selCalRow, Direction direction);
  public delegate void DragNDropStartEH(CalRowVM selCalRow, DragDropEffects eff);

  public delegate void GroupAcDeactivatedEH(Int32 idx);
  public delegate void GroupColorSelectEH(Int32 groupIdx, Int32 colorIdx);
  }
