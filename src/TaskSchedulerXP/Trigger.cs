using System;
using TaskSchedulerInterop;

namespace TaskSchedulerXP
{
    /// <summary>
    /// Bit mask of weekdays as the trigger data holds it: bit 0 is Sunday, bit 6 Saturday.
    /// </summary>
    [Flags]
    public enum DaysOfTheWeek : short { }

    /// <summary>
    /// Bit mask of the weeks of a month: bits 0 to 3 are the first to fourth week, bit 4 the last.
    /// </summary>
    [Flags]
    public enum WhichWeek : short { }

    /// <summary>
    /// Bit mask of months: bit 0 is January, bit 11 December.
    /// </summary>
    [Flags]
    public enum MonthsOfTheYear : short { }

    #region Class Trigger ___________________________________________________________
    /// <summary>
    /// Base of all triggers. A new trigger keeps its data in taskTrigger, beginning today; a
    /// trigger made from an ITaskTrigger reads the scheduler's data and writes each change back
    /// through SyncTrigger.
    /// </summary>
    public abstract class Trigger
    {
        internal TaskTrigger taskTrigger;
        private readonly ITaskTrigger _iTaskTrigger;

        internal Trigger()
        {
            SetBeginDate(DateTime.Today);
        }

        internal Trigger(ITaskTrigger iTrigger)
        {
            _iTaskTrigger = iTrigger;
            iTrigger.GetTrigger(ref taskTrigger);
        }

        internal void SetBeginDate(DateTime date)
        {
            taskTrigger.BeginYear = (ushort)date.Year;
            taskTrigger.BeginMonth = (ushort)date.Month;
            taskTrigger.BeginDay = (ushort)date.Day;
            SyncTrigger();
        }

        /// <summary>
        /// Writes taskTrigger back to the scheduler's trigger; a trigger not yet held by the
        /// scheduler has nothing to write to.
        /// </summary>
        protected void SyncTrigger()
        {
            if (_iTaskTrigger != null)
            {
                _iTaskTrigger.SetTrigger(ref taskTrigger);
            }
        }
    }
    #endregion Trigger

    #region Class StartableTrigger __________________________________________________
    /// <summary>
    /// A trigger that fires at a time of day.
    /// </summary>
    public abstract class StartableTrigger : Trigger
    {
        internal StartableTrigger()
        {
        }

        internal StartableTrigger(ITaskTrigger iTrigger) : base(iTrigger)
        {
        }

        protected void SetStartTime(ushort hour, ushort minutes)
        {
            taskTrigger.StartHour = hour;
            taskTrigger.StartMinute = minutes;
            SyncTrigger();
        }
    }
    #endregion StartableTrigger

    /// <summary>
    /// Fires once, at the given date and minute.
    /// </summary>
    public class RunOnceTrigger : StartableTrigger
    {
        public RunOnceTrigger(DateTime runDateTime)
        {
            SetBeginDate(runDateTime);
            SetStartTime((ushort)runDateTime.Hour, (ushort)runDateTime.Minute);
            taskTrigger.Type = TaskTriggerType.TIME_TRIGGER_ONCE;
        }
    }
}
