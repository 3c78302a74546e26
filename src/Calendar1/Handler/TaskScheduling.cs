/*
 * Registers and removes one-off Windows scheduled tasks that start this program again with the
 * argument SHORTTERMREMINDER and a reminder's ID at its remind time. Global.OSisXP selects between
 * the Task Scheduler 2.0 COM interfaces and the XP-era ScheduledTasks wrapper. The wrapper
 * instance sits in a static field that either create or delete builds on first use. Each public
 * method returns false and leaves a message in ErrorText instead of throwing. ErrorText is never
 * cleared on success, so it holds the most recent error.
 */
using Calendar1.Data;
using Calendar1.Entities;
using Calendar1.Utilities;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using TaskScheduler;
using TaskSchedulerXP;
using PrivoVan;

namespace Calendar1.Handler
{
    public static class TaskScheduling
    {
        static TaskScheduling()
        {
        }
        public static string ErrorText { get; private set; }
        /// <summary>
        /// Dispatches on the operating system flag and returns the chosen path's result unchanged.
        /// </summary>
        public static bool CreateScheduledTasksEntry(AlarmJob pShortTermReminder)
        {
            bool success;
            if (!Global.OSisXP)
            {
                success = CreateScheduledTasksEntryW7(pShortTermReminder);
            }
            else
            {
                success = CreateScheduledTasksEntryXP(pShortTermReminder);
            }
            return success;
        }

        /// <summary>
        /// Creates a 'shortterm reminder' job in the windows task planer (WIN7 and above)
        /// </summary>
        /// <param name="pShortTermReminder"></param>
        /// <returns></returns>
        public static bool CreateScheduledTasksEntryW7(AlarmJob pShortTermReminder)
        {
            bool success = false;
            try
            {
                // Get the service on the local machine
                var taskService = new TaskScheduler.TaskScheduler();
                // Null arguments connect to the local machine's scheduler as the current user.
                taskService.Connect(null, null, null, null);

                // Create a new task definition and assign properties
                ITaskDefinition task = taskService.NewTask(0);
                task.RegistrationInfo.Author = "K1";
                // The reminder text becomes the task description visible in the scheduler.
                task.RegistrationInfo.Description = pShortTermReminder.Text;
                task.Settings.Enabled = true;
                // Cleared so the reminder still starts while the machine runs on battery.
                task.Settings.DisallowStartIfOnBatteries = false;
                
                DateTime dt = pShortTermReminder.RemindDT;
                // Set Trigger Time
               ITimeTrigger trigger = (ITimeTrigger)task.Triggers.Create(_TASK_TRIGGER_TYPE2.TASK_TRIGGER_TIME);
               // Builds the start time as yyyy-MM-ddTHH:mm:ss from RemindDT's fields, with no
               // time-zone suffix. Milliseconds are dropped.
               trigger.StartBoundary = dt.Year.ToString("0000") + "-" + dt.Month.ToString("00") + "-" + dt.Day.ToString("00") + "T" +
                   dt.Hour.ToString("00") + ":" + dt.Minute.ToString("00") + ":" + dt.Second.ToString("00");
               trigger.Enabled = true;

                // Create task action
                IExecAction action = (IExecAction)task.Actions.Create(_TASK_ACTION_TYPE.TASK_ACTION_EXEC);
                action.Id = "Action-ID: " + pShortTermReminder.ID;
                action.Path = "%windir%\\System32\\cmd.exe";
                Assembly oThisAssembly = Assembly.GetExecutingAssembly();
                FileInfo oFileInfo = new FileInfo(oThisAssembly.Location);
                // Only the executable's file name is passed, so cmd's start finds it through the
                // working directory set on the next line.
                action.Arguments = @"/c start " + oFileInfo.Name + " SHORTTERMREMINDER " + pShortTermReminder.ID;
                action.WorkingDirectory = oFileInfo.DirectoryName;

                // Register task using
                ITaskFolder folder = taskService.GetFolder("\\");
                // The task is registered in the root folder under the reminder ID.
                // TASK_CREATE_OR_UPDATE replaces an existing task of the same name. The
                // interactive-token logon runs it in the logged-on user's session.
                folder.RegisterTaskDefinition(pShortTermReminder.ID, task, (int)_TASK_CREATION.TASK_CREATE_OR_UPDATE, null, null,
                    _TASK_LOGON_TYPE.TASK_LOGON_INTERACTIVE_TOKEN, "");

               success = true;
            }
            catch (Exception e)
            {
                success = false;
                // The message is a localized header, a separator line and the exception message.
                ErrorText = TG.get("Reminding_Err_RegistrationTaskScheduler") + "\n" + 
                            "------------------------------------\n" + e.Message + ")";
            }
            return success;
        }

        /// <summary>
        /// Creates a 'shortterm reminder' job in the windows task scheduler (XP)
        /// </summary>
        /// <returns></returns>
        public static bool CreateScheduledTasksEntryXP(AlarmJob pShortTermReminder)
        {
            // The initial value is overwritten on both the success and the failure path.
            bool success = true;
            try
            {
                // Kept in the static field so that a later delete or create on XP reuses this instance.
                if (_scheduledTasksXP == null)
                {
                    _scheduledTasksXP = new ScheduledTasks();
                }
                Task newTask;
                newTask = _scheduledTasksXP.CreateTask(pShortTermReminder.ID);
                Assembly oThisAssembly = Assembly.GetExecutingAssembly();
                FileInfo oFileInfo = new FileInfo(oThisAssembly.Location);
                newTask.ApplicationName = @"%WINDIR%\System32\cmd.exe";
                // The XP path passes the full, quoted executable path. The empty "" comes first
                // because start takes the first quoted argument as the window title.
                newTask.Parameters = "/c start \"\" \"" + oFileInfo.FullName + "\" SHORTTERMREMINDER " + pShortTermReminder.ID;
                newTask.Comment = pShortTermReminder.Text;
                newTask.Creator = "K1";
                newTask.WorkingDirectory = string.Empty;
                newTask.Flags = TaskFlags.RunOnlyIfLoggedOn;
                // A null password together with the RunOnlyIfLoggedOn flag set above ties the task
                // to the current user's session.
                newTask.SetAccountInformation(Environment.UserName, null);
                newTask.IdleWaitDeadlineMinutes = 600;
                newTask.IdleWaitMinutes = 0;
                // The task may run for at most one hour.
                newTask.MaxRunTime = new TimeSpan(1,0,0);
                newTask.Priority = ProcessPriorityClass.High;
                newTask.Triggers.Add(new RunOnceTrigger(pShortTermReminder.RemindDT.DTMinute()));
                // DeleteWhenDone is OR-ed in so the RunOnlyIfLoggedOn flag set earlier is kept.
                newTask.Flags = newTask.Flags | TaskFlags.DeleteWhenDone;
                // Nothing reaches the scheduler until Save is called.
                newTask.Save();
                success = true;
            }
            catch (Exception e)
            {
                success = false;
                ErrorText = e.Message;
            }
            return success;
        }

        /// <summary>
        /// Deletes the task named by the reminder's ID, on whichever scheduler the OS flag selects.
        /// Any exception, such as no task of that name being found, gives false plus an ErrorText.
        /// </summary>
        public static bool DeleteScheduledTasksEntry(AlarmJob pShortTermReminder)
        {
            bool success = true;
            try
            {
                if (!Global.OSisXP)
                {
                    TaskScheduler.TaskScheduler taskScheduleService = new TaskScheduler.TaskScheduler();
                    taskScheduleService.Connect(null, null, null, null);
                    ITaskFolder rootFolder = taskScheduleService.GetFolder(@"\");
                    rootFolder.DeleteTask(pShortTermReminder.ID, 0);
                }
                else
                {
                    if (_scheduledTasksXP == null)
                    {
                        _scheduledTasksXP = new ScheduledTasks();
                    }
                    _scheduledTasksXP.DeleteTask(pShortTermReminder.ID);

                }
            }
            catch (Exception e)
            {
                ErrorText = e.Message;
                success = false;
            }
            return success;
        }
        /// <summary>
        /// Shared by the XP create and delete paths, so both operate on one ScheduledTasks
        /// instance.
        /// </summary>
        static ScheduledTasks _scheduledTasksXP;
    }
}
