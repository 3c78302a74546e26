namespace TaskSchedulerInterop
{
    /// <summary>
    /// Trigger kinds as the scheduler's trigger data names them.
    /// </summary>
    internal enum TaskTriggerType
    {
        TIME_TRIGGER_ONCE = 0,
        TIME_TRIGGER_MONTHLYDOW = 4,
        EVENT_TRIGGER_ON_IDLE = 5,
        EVENT_TRIGGER_AT_SYSTEMSTART = 6,
        EVENT_TRIGGER_AT_LOGON = 7
    }

    /// <summary>
    /// Weeks, weekdays and months of a monthly day-of-week trigger, each a bit mask.
    /// </summary>
    internal struct MonthlyDOW
    {
        public ushort WhichWeek;
        public ushort DaysOfTheWeek;
        public ushort Months;
    }

    /// <summary>
    /// The type-dependent part of the trigger data; Type tells which member is meant.
    /// </summary>
    internal struct TriggerTypeData
    {
        public MonthlyDOW monthlyDOW;
    }

    /// <summary>
    /// The trigger data the scheduler keeps for each trigger of a task: first day, start time,
    /// kind and the kind's data.
    /// </summary>
    internal struct TaskTrigger
    {
        public ushort BeginYear;
        public ushort BeginMonth;
        public ushort BeginDay;
        public ushort StartHour;
        public ushort StartMinute;
        public TaskTriggerType Type;
        public TriggerTypeData Data;
    }

    /// <summary>
    /// A trigger held by the scheduler: its data is read with GetTrigger and written back with
    /// SetTrigger.
    /// </summary>
    internal interface ITaskTrigger
    {
        void SetTrigger(ref TaskTrigger pTrigger);
        void GetTrigger(ref TaskTrigger pTrigger);
    }
}
