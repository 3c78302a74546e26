/*
 * Trigger types for the XP task scheduler wrapper. Each public constructor sets taskTrigger.Type
 * to one TaskSchedulerInterop value. Each internal constructor wraps an existing ITaskTrigger
 * through the base class. MonthlyDOWTrigger fires on selected weekdays in selected weeks of
 * selected months. It stores those selections as ushort values in taskTrigger.Data.monthlyDOW, and
 * each of its setters calls SyncTrigger after writing.
 */
using System;
using TaskSchedulerXP;

namespace TaskSchedulerXP
{
    #region Class MonthlyDOWTrigger ________________________________________________
    public class MonthlyDOWTrigger : StartableTrigger
    {
        /// <summary>
        /// Set up a "monthly trigger" for a scheduled task which will be triggered on daily basis
        /// </summary>
        /// <param name="hour">at which hour</param>
        /// <param name="minutes">at which minutes</param>
        /// <param name="daysOfTheWeek">on which days</param>
        /// <param name="whichWeeks">in which weeks </param>
        /// <param name="months">at which month</param>
        public MonthlyDOWTrigger(short hour,short minutes,DaysOfTheWeek daysOfTheWeek,WhichWeek whichWeeks,MonthsOfTheYear months)
        {
            // The hour and minutes are cast from short to ushort before SetStartTime.
            SetStartTime((ushort)hour,(ushort)minutes);
            taskTrigger.Type=TaskSchedulerInterop.TaskTriggerType.TIME_TRIGGER_MONTHLYDOW;
            taskTrigger.Data.monthlyDOW.WhichWeek = (ushort)whichWeeks;
            taskTrigger.Data.monthlyDOW.DaysOfTheWeek = (ushort)daysOfTheWeek;
            taskTrigger.Data.monthlyDOW.Months = (ushort) months;
        }

        public MonthlyDOWTrigger
            (short hour, short minutes, DaysOfTheWeek daysOfTheWeek, WhichWeek whichWeeks):
            this (hour, minutes, daysOfTheWeek, whichWeeks,(MonthsOfTheYear)4095 )
        {
        }
        /// <summary>
        /// Used when wrapping an existing trigger, so Type and Data come from iTrigger rather than
        /// being set here.
        /// </summary>
        internal MonthlyDOWTrigger(TaskSchedulerInterop.ITaskTrigger iTrigger):base(iTrigger)
        {
        }
        /// <summary>
        /// Exposes the stored week selection as a plain short rather than the WhichWeek enum,
        /// casting to and from ushort.
        /// </summary>
        public short WhichWeeks
        {
            get
            {
                return (short) taskTrigger.Data.monthlyDOW.WhichWeek;
            }
            set
            {
                taskTrigger.Data.monthlyDOW.WhichWeek = (ushort) value;
                SyncTrigger();
            }
        }

        /// <summary>
        /// Round-trips the DaysOfTheWeek flags through the ushort field without checking them.
        /// </summary>
        public DaysOfTheWeek WeekDays
        {
            get
            {
                return (DaysOfTheWeek) taskTrigger.Data.monthlyDOW.DaysOfTheWeek;
            }
            set
            {
                taskTrigger.Data.monthlyDOW.DaysOfTheWeek = (ushort) value;
                SyncTrigger();
            }
        }
        public MonthsOfTheYear Months
        {
            get
            {
                return (MonthsOfTheYear) taskTrigger.Data.monthlyDOW.Months;
            }
            set
            {
                taskTrigger.Data.monthlyDOW.Months = (ushort) value;
                SyncTrigger();
            }
        }
    }
    #endregion MonthlyDOWTrigger

    /// <summary>
    /// An idle trigger carries only its type and no schedule data.
    /// </summary>
    public class OnIdleTrigger : Trigger
    {
        public OnIdleTrigger()
        {
            taskTrigger.Type=TaskSchedulerInterop.TaskTriggerType.EVENT_TRIGGER_ON_IDLE;
        }

        internal OnIdleTrigger(TaskSchedulerInterop.ITaskTrigger iTrigger):base(iTrigger)
        {
        }
    }
    /// <summary>
    /// Fires at system start; like OnIdleTrigger, only the type is set.
    /// </summary>
    public class OnSystemStartTrigger : Trigger
    {
        public OnSystemStartTrigger()
        {
            taskTrigger.Type=TaskSchedulerInterop.TaskTriggerType.EVENT_TRIGGER_AT_SYSTEMSTART;
        }
        
        internal OnSystemStartTrigger(TaskSchedulerInterop.ITaskTrigger iTrigger):base(iTrigger)
        {
        }
    }

    /// <summary>
    /// Fires at user logon; only the type is set.
    /// </summary>
    public class OnLogonTrigger : Trigger
    {
        public OnLogonTrigger()
        {
            taskTrigger.Type = TaskSchedulerInterop.TaskTriggerType.EVENT_TRIGGER_AT_LOGON;
        }

        internal OnLogonTrigger(TaskSchedulerInterop.ITaskTrigger iTrigger)
            : base(iTrigger)
        {
        }
    }
}
