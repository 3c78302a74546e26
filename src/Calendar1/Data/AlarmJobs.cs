using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrivoVan;
using Calendar1.Entities;
using Calendar1.Handler;

namespace Calendar1.Data
{
    /// <summary>
    /// The short-term reminders (alarm clock jobs), kept as XML in the application directory. Every
    /// change is saved at once, because the reminder process and ManageAlarmJobsDlg reload the file.
    /// A reminder removed from the list also loses its scheduled task.
    /// </summary>
    public class AlarmJobs
    {
        public const string AlarmJobsXML_Fn = "C1_AlarmJobs.xml";

        public List<AlarmJob> Reminders { get; set; }
        public int Count { get { return Reminders.Count; } }
        public AlarmJob this[int i] { get { return Reminders[i]; } }

        #region Constructor
        public AlarmJobs()
        {
            Reminders = new List<AlarmJob>();
        }
        #endregion

        #region XML
        /// <summary>
        /// Never null: a missing or unreadable file gives an empty list.
        /// </summary>
        public static AlarmJobs LoadFromXMLFile()
        {
            AlarmJobs aj = Util.ReadFromXML<AlarmJobs>(FilePath);
            if (aj == null)
                aj = new AlarmJobs();
            return aj;
        }

        public bool SaveToXMLFile()
        {
            return Util.WriteToXML<AlarmJobs>(this, FilePath);
        }

        static string FilePath { get { return Path.Combine(Global.ApplDir, AlarmJobsXML_Fn); } }
        #endregion

        #region list
        public void Add(AlarmJob pAlarmJob)
        {
            Reminders.Add(pAlarmJob);
            SaveToXMLFile();
        }

        /// <summary>
        /// Removes the reminder and its scheduled task.
        /// </summary>
        public bool Remove(AlarmJob pAlarmJob)
        {
            bool removed = Reminders.Remove(pAlarmJob);
            if (removed)
            {
                TaskScheduling.DeleteScheduledTasksEntry(pAlarmJob);
                SaveToXMLFile();
            }
            return removed;
        }

        /// <summary>
        /// The ID is compared case-insensitively (the command line ID arrives upper-cased).
        /// </summary>
        public AlarmJob Get(string pId)
        {
            return Reminders.FirstOrDefault(aj => string.Equals(aj.ID, pId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The first reminder of the entry with this ID, or null.
        /// </summary>
        public AlarmJob Get(Entry.IDStruct pEntryId)
        {
            return Reminders.FirstOrDefault(aj => IsOfEntry(aj, pEntryId));
        }

        public void DeleteEntryReminders(Entry.IDStruct pEntryId)
        {
            RemoveAll(Reminders.Where(aj => IsOfEntry(aj, pEntryId)).ToList());
        }

        /// <summary>
        /// Removes the entry reminders whose time has passed; free reminders stay (they are shown
        /// as missed reminders).
        /// </summary>
        public void DeleteEntryExpiredReminders(DateTime pNow)
        {
            RemoveAll(Reminders.Where(aj => !string.IsNullOrEmpty(aj.EntryId.Name) && aj.RemindDT < pNow).ToList());
        }

        /// <summary>
        /// Moves the reminders of an entry to its new ID (changed name or date).
        /// </summary>
        public void ModifyEntryReminders(Entry.IDStruct pOldId, Entry.IDStruct pNewId)
        {
            List<AlarmJob> jobs = Reminders.Where(aj => IsOfEntry(aj, pOldId)).ToList();
            foreach (AlarmJob aj in jobs)
                aj.EntryId = pNewId;
            if (jobs.Count > 0)
                SaveToXMLFile();
        }
        #endregion

        #region privates
        void RemoveAll(List<AlarmJob> pJobs)
        {
            if (pJobs.Count == 0)
                return;
            foreach (AlarmJob aj in pJobs)
            {
                Reminders.Remove(aj);
                TaskScheduling.DeleteScheduledTasksEntry(aj);
            }
            SaveToXMLFile();
        }

        static bool IsOfEntry(AlarmJob pAlarmJob, Entry.IDStruct pEntryId)
        {
            return !string.IsNullOrEmpty(pEntryId.Name)
                   && pAlarmJob.EntryId.Name == pEntryId.Name
                   && pAlarmJob.EntryId.DateNTime == pEntryId.DateNTime;
        }
        #endregion
    }
}
