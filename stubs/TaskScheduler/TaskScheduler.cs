// Stand-in for the Windows Task Scheduler 2.0 (Windows 7 and above), which the program reaches on
// Windows through the COM interop namespace TaskScheduler (taskschd.dll). Only the members that
// Handler/TaskScheduling.cs and Handler/Reminding.cs call are here. Registered tasks go to the
// stand-in's task store (TaskStore.cs): one file per task under the user's local application data.
// Nothing is run at the trigger time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TaskScheduler
{
    public enum _TASK_TRIGGER_TYPE2 { TASK_TRIGGER_TIME = 1, TASK_TRIGGER_DAILY = 2 }

    public enum _TASK_ACTION_TYPE { TASK_ACTION_EXEC = 0 }

    public enum _TASK_CREATION { TASK_CREATE = 2, TASK_UPDATE = 4, TASK_CREATE_OR_UPDATE = 6 }

    public enum _TASK_LOGON_TYPE { TASK_LOGON_INTERACTIVE_TOKEN = 3 }

    #region interfaces
    public interface ITaskDefinition
    {
        IRegistrationInfo RegistrationInfo { get; }
        ITaskSettings Settings { get; }
        ITriggerCollection Triggers { get; }
        IActionCollection Actions { get; }
    }

    public interface IRegistrationInfo
    {
        string Author { get; set; }
        string Description { get; set; }
    }

    public interface ITaskSettings
    {
        bool Enabled { get; set; }
        bool DisallowStartIfOnBatteries { get; set; }
    }

    public interface ITriggerCollection
    {
        ITrigger Create(_TASK_TRIGGER_TYPE2 pType);
    }

    public interface ITrigger
    {
        string StartBoundary { get; set; }
        bool Enabled { get; set; }
    }

    public interface ITimeTrigger : ITrigger { }

    public interface IDailyTrigger : ITrigger { }

    public interface IActionCollection
    {
        IAction Create(_TASK_ACTION_TYPE pType);
    }

    public interface IAction
    {
        string Id { get; set; }
    }

    public interface IExecAction : IAction
    {
        string Path { get; set; }
        string Arguments { get; set; }
        string WorkingDirectory { get; set; }
    }

    public interface ITaskFolder
    {
        IRegisteredTask RegisterTaskDefinition(string pPath, ITaskDefinition pDefinition, int pFlags,
            object pUserId, object pPassword, _TASK_LOGON_TYPE pLogonType, object pSddl);
        void DeleteTask(string pName, int pFlags);
    }

    public interface IRegisteredTask
    {
        string Name { get; }
    }
    #endregion interfaces

    /// <summary>
    /// The scheduler service of this machine. The stand-in serves the local machine only and has
    /// only the root folder "\".
    /// </summary>
    public class TaskScheduler
    {
        private bool _connected;

        /// <summary>
        /// Connects to the task store of this machine, as the callers' null arguments ask.
        /// </summary>
        public void Connect(object pServerName, object pUser, object pDomain, object pPassword)
        {
            Directory.CreateDirectory(TaskStore.Folder);
            _connected = true;
        }

        public ITaskDefinition NewTask(uint pFlags)
        {
            CheckConnected();
            return new TaskDefinition();
        }

        public ITaskFolder GetFolder(string pPath)
        {
            CheckConnected();
            if (pPath != "\\")
            {
                throw new FileNotFoundException("Task folder " + pPath + " does not exist.");
            }
            return new TaskFolder();
        }

        private void CheckConnected()
        {
            if (!_connected)
            {
                throw new InvalidOperationException("Connect must be called first.");
            }
        }
    }

    #region implementations
    internal class TaskDefinition : ITaskDefinition, IRegistrationInfo, ITaskSettings
    {
        private readonly TriggerCollection _triggers = new TriggerCollection();
        private readonly ActionCollection _actions = new ActionCollection();

        public IRegistrationInfo RegistrationInfo { get { return this; } }
        public ITaskSettings Settings { get { return this; } }
        public ITriggerCollection Triggers { get { return _triggers; } }
        public IActionCollection Actions { get { return _actions; } }

        public string Author { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; } = true;
        public bool DisallowStartIfOnBatteries { get; set; } = true;

        /// <summary>
        /// The task's file text: author, description, settings, one line per trigger and three per
        /// action.
        /// </summary>
        public string ToFileText()
        {
            var sb = new StringBuilder();
            sb.Append(TaskStore.Line("Author", Author));
            sb.Append(TaskStore.Line("Description", Description));
            sb.Append(TaskStore.Line("Enabled", Enabled));
            sb.Append(TaskStore.Line("DisallowStartIfOnBatteries", DisallowStartIfOnBatteries));
            foreach (Trigger t in _triggers.Items)
            {
                sb.Append(TaskStore.Line("Trigger", t.Type + " " + t.StartBoundary + (t.Enabled ? "" : " disabled")));
            }
            foreach (ExecAction a in _actions.Items)
            {
                sb.Append(TaskStore.Line("Path", a.Path));
                sb.Append(TaskStore.Line("Arguments", a.Arguments));
                sb.Append(TaskStore.Line("WorkingDirectory", a.WorkingDirectory));
            }
            return sb.ToString();
        }
    }

    internal class TriggerCollection : ITriggerCollection
    {
        public readonly List<Trigger> Items = new List<Trigger>();

        public ITrigger Create(_TASK_TRIGGER_TYPE2 pType)
        {
            var t = new Trigger { Type = pType, Enabled = true };
            Items.Add(t);
            return t;
        }
    }

    internal class Trigger : ITimeTrigger, IDailyTrigger
    {
        public _TASK_TRIGGER_TYPE2 Type { get; set; }
        public string StartBoundary { get; set; }
        public bool Enabled { get; set; }
    }

    internal class ActionCollection : IActionCollection
    {
        public readonly List<ExecAction> Items = new List<ExecAction>();

        public IAction Create(_TASK_ACTION_TYPE pType)
        {
            var a = new ExecAction();
            Items.Add(a);
            return a;
        }
    }

    internal class ExecAction : IExecAction
    {
        public string Id { get; set; }
        public string Path { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
    }

    internal class TaskFolder : ITaskFolder
    {
        /// <summary>
        /// Writes the task's file. TASK_CREATE alone fails on an existing task, TASK_UPDATE alone on
        /// a missing one; TASK_CREATE_OR_UPDATE writes or replaces it.
        /// </summary>
        public IRegisteredTask RegisterTaskDefinition(string pPath, ITaskDefinition pDefinition, int pFlags,
            object pUserId, object pPassword, _TASK_LOGON_TYPE pLogonType, object pSddl)
        {
            bool exists = File.Exists(TaskStore.FilePath(pPath));
            if (exists && (pFlags & (int)_TASK_CREATION.TASK_UPDATE) == 0)
            {
                throw new IOException("Task " + pPath + " already exists.");
            }
            if (!exists && (pFlags & (int)_TASK_CREATION.TASK_CREATE) == 0)
            {
                throw new FileNotFoundException("Task " + pPath + " does not exist.");
            }
            TaskStore.Write(pPath, ((TaskDefinition)pDefinition).ToFileText()
                                   + TaskStore.Line("LogonType", pLogonType));
            return new RegisteredTask(pPath);
        }

        /// <summary>
        /// Throws when there is no task of that name, as the Windows service does.
        /// </summary>
        public void DeleteTask(string pName, int pFlags)
        {
            if (!TaskStore.Delete(pName))
            {
                throw new FileNotFoundException("The task " + pName + " cannot be found.");
            }
        }
    }

    internal class RegisteredTask : IRegisteredTask
    {
        public RegisteredTask(string pName)
        {
            Name = pName;
        }

        public string Name { get; private set; }
    }
    #endregion implementations
}
