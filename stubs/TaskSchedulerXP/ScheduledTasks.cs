// Stand-in for the part of the XP Task Scheduler wrapper (namespace TaskSchedulerXP) that talks to
// the Windows XP Task Scheduler service (mstask). Only the members that Handler/TaskScheduling.cs
// and TaskSchedulerXP/Scheduler.cs use are here. A saved task goes to the stand-in's task store
// (TaskScheduler/TaskStore.cs): one file per task under the user's local application data.
// Nothing is run at the trigger time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using TaskScheduler;

namespace TaskSchedulerXP
{
    /// <summary>
    /// Task flags as the XP scheduler stores them.
    /// </summary>
    [Flags]
    public enum TaskFlags
    {
        DeleteWhenDone = 0x2,
        RunOnlyIfLoggedOn = 0x2000
    }

    /// <summary>
    /// The tasks of one computer; null names this computer, the only one the stand-in serves.
    /// </summary>
    public class TaskList
    {
        public string TargetComputer { get; set; }
    }

    /// <summary>
    /// The scheduled tasks of this computer.
    /// </summary>
    public class ScheduledTasks
    {
        /// <summary>
        /// A new task that exists in the store once it is saved.
        /// </summary>
        public Task CreateTask(string name)
        {
            return new Task(name);
        }

        /// <summary>
        /// False when there is no task of that name.
        /// </summary>
        public bool DeleteTask(string name)
        {
            return TaskStore.Delete(name);
        }
    }

    /// <summary>
    /// The triggers of a task.
    /// </summary>
    public class TriggerList
    {
        internal readonly List<Trigger> Items = new List<Trigger>();

        public int Add(Trigger trigger)
        {
            Items.Add(trigger);
            return Items.Count - 1;
        }
    }

    /// <summary>
    /// A task of the XP scheduler; its settings are stored by Save.
    /// </summary>
    public class Task
    {
        private readonly string _name;
        private string _accountName;

        internal Task(string name)
        {
            _name = name;
            Triggers = new TriggerList();
        }

        public string ApplicationName { get; set; }
        public string Parameters { get; set; }
        public string Comment { get; set; }
        public string Creator { get; set; }
        public string WorkingDirectory { get; set; }
        public TaskFlags Flags { get; set; }
        public short IdleWaitDeadlineMinutes { get; set; }
        public short IdleWaitMinutes { get; set; }
        public TimeSpan MaxRunTime { get; set; }
        public ProcessPriorityClass Priority { get; set; }
        public TriggerList Triggers { get; private set; }

        /// <summary>
        /// The account the task runs under; the stand-in runs nothing, so the password is not kept.
        /// </summary>
        public void SetAccountInformation(string accountName, string password)
        {
            _accountName = accountName;
        }

        /// <summary>
        /// Writes the task to the store, replacing an earlier task of the same name.
        /// </summary>
        public void Save()
        {
            var sb = new StringBuilder();
            sb.Append(TaskStore.Line("Author", Creator));
            sb.Append(TaskStore.Line("Description", Comment));
            sb.Append(TaskStore.Line("Account", _accountName));
            sb.Append(TaskStore.Line("Flags", Flags));
            sb.Append(TaskStore.Line("Priority", Priority));
            sb.Append(TaskStore.Line("MaxRunTime", MaxRunTime));
            sb.Append(TaskStore.Line("IdleWait", IdleWaitMinutes + " " + IdleWaitDeadlineMinutes));
            foreach (Trigger t in Triggers.Items)
            {
                sb.Append(TaskStore.Line("Trigger", string.Format("{0} {1:0000}-{2:00}-{3:00}T{4:00}:{5:00}",
                    t.taskTrigger.Type, t.taskTrigger.BeginYear, t.taskTrigger.BeginMonth, t.taskTrigger.BeginDay,
                    t.taskTrigger.StartHour, t.taskTrigger.StartMinute)));
            }
            sb.Append(TaskStore.Line("Path", ApplicationName));
            sb.Append(TaskStore.Line("Arguments", Parameters));
            sb.Append(TaskStore.Line("WorkingDirectory", WorkingDirectory));
            TaskStore.Write(_name, sb.ToString());
        }
    }
}
