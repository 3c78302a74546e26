// Stand-in for the store of the Windows Task Scheduler service, shared by the stand-ins of its two
// interfaces (TaskScheduler.cs for Windows 7 and above, TaskSchedulerXP/ScheduledTasks.cs for XP).
// Windows keeps registered tasks in its own service; this stand-in keeps each task as one text file
// in a folder under the user's local application data, so a later process finds it. Nothing is run
// at a task's trigger time.
using System;
using System.IO;

namespace TaskScheduler
{
    /// <summary>
    /// One file "&lt;task name&gt;.task" per registered task, holding "Key=Value" lines.
    /// </summary>
    internal static class TaskStore
    {
        public static string Folder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                    "TaskSchedulerStandIn");
            }
        }

        public static string FilePath(string pName)
        {
            return Path.Combine(Folder, pName + ".task");
        }

        /// <summary>
        /// Writes the task's file, replacing an earlier task of the same name.
        /// </summary>
        public static void Write(string pName, string pText)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(FilePath(pName), "Name=" + pName + Environment.NewLine + pText);
        }

        /// <summary>
        /// Removes the task's file; false when there is no task of that name.
        /// </summary>
        public static bool Delete(string pName)
        {
            string path = FilePath(pName);
            if (!File.Exists(path))
            {
                return false;
            }
            File.Delete(path);
            return true;
        }

        /// <summary>
        /// A "Key=Value" line; line breaks in the value are written as blanks so that each key stays
        /// on one line.
        /// </summary>
        public static string Line(string pKey, object pValue)
        {
            string value = pValue == null ? string.Empty : pValue.ToString();
            return pKey + "=" + value.Replace("\r\n", " ").Replace('\n', ' ') + Environment.NewLine;
        }
    }
}
