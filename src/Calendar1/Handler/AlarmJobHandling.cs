/*
 * Manages alarm jobs held in Data.Global.AlarmJobs. CheckInReminder registers a job and creates a
 * scheduled task for it. DoAlarmJob runs when that task restarts the program with a job ID.
 * ShowMissedReminders shows every job whose time has passed. Both showing methods load the job
 * list from its XML file if it is not loaded yet. Each shown job is removed from the list.
 * PlayRingTone maps a tone option to a system or embedded sound.
 */
using System;
using System.IO;
using System.Media;
using System.Windows;

using PrivoVan;


namespace Calendar1.Handler
{
    public class AlarmJobHandling
    {
        /// <summary>
        /// Set only when CheckInReminder fails. A successful call leaves the old text in place.
        /// </summary>
        public static string ErrorText { get; private set; }


        public static bool CheckInReminder(Entities.AlarmJob pShortTermReminder)
        {
            // A job tied to an entry replaces that entry's earlier reminders, so an entry keeps at
            // most one of its jobs from this path.
            if (!string.IsNullOrEmpty(pShortTermReminder.EntryId.Name))
            {
                Data.Global.AlarmJobs.DeleteEntryReminders(pShortTermReminder.EntryId);
            }
            // Expired jobs are purged on every check-in, which keeps the list from growing.
            Data.Global.AlarmJobs.DeleteEntryExpiredReminders(DateTime.Now);
            Data.Global.AlarmJobs.Add(pShortTermReminder);

            bool resultIsOk = TaskScheduling.CreateScheduledTasksEntry(pShortTermReminder);
            if (!resultIsOk)
            {
                ErrorText = TaskScheduling.ErrorText;
            }
            return resultIsOk;
        }


        public static void DoAlarmJob(string pAlarmJobID)
        {
            // The application directory is set here because this path starts from the task
            // scheduler with only the job ID.
            Data.Global.ApplDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Constants.Consts.ApplName);
            if (Data.Global.AlarmJobs == null)
            {
                Data.Global.AlarmJobs = Data.AlarmJobs.LoadFromXMLFile();
            }

            Entities.AlarmJob alarmJob = Data.Global.AlarmJobs.Get(pAlarmJobID);
            if (alarmJob == null)
            {
                MsgBoxes.Warning(Utilities.TG.get("AlarmClock_IDNotFound", pAlarmJobID));
                return;
            }

            string titel;
            if (alarmJob.EntryId.DateNTime > DateTime.MinValue)
            {
                titel = Utilities.TG.get("AlarmClock_MissedRemTitel");
            }
            else
            {
                titel = Utilities.TG.get("AlarmClock_MissedRemTitel");
            }
            Dialogs.AlarmClockPopup popup = new Dialogs.AlarmClockPopup(alarmJob.Text, titel, alarmJob.RingTone, alarmJob);
            // The job is removed before the modal popup opens, so it is gone from the list even if
            // the popup is left open.
            Data.Global.AlarmJobs.Remove(alarmJob);
            popup.ShowDialog();
        }


        public static void ShowMissedReminders()
        {
            if (Data.Global.AlarmJobs == null)
            {
                Data.Global.AlarmJobs = Data.AlarmJobs.LoadFromXMLFile();
            }

            // Each overdue job's elapsed time is measured against this single timestamp.
            DateTime now = Util.NowSec();
            int index = 0;
            while (index < Data.Global.AlarmJobs.Count)
            {
                Entities.AlarmJob alarmJob = Data.Global.AlarmJobs[index];
                // A job is due when its time is earlier than now. Each due job gets a popup
                // without a ringtone and is then removed. The index moves on only for jobs that
                // stay, because removal shifts the next job into the current slot. For example,
                // [past, future, past] shows the first job, skips the future one at index 0, then
                // shows the last one at index 1.
                if (alarmJob.RemindDT < now)
                {
                    string titel = Utilities.TG.get("AlarmClock_MissedRem", Util.TimeSpanString(now - alarmJob.RemindDT));
                    Dialogs.AlarmClockPopup popup = new Dialogs.AlarmClockPopup(alarmJob.Text, titel, Entities.AlarmJob.RingToneEn.None, alarmJob);
                    popup.ShowDialog();
                    Data.Global.AlarmJobs.Remove(alarmJob);
                }
                else
                {
                    index++;
                }
            }
        }


        public static void PlayRingTone(Entities.AlarmJob.RingToneEn pRingTone)
        {
            switch (pRingTone)
            {
                case Entities.AlarmJob.RingToneEn.WindowsShort:
                    SystemSounds.Asterisk.Play();
                    break;

                // Plays the sound four times with 300 ms pauses, which blocks the calling thread
                // for about 0.9 seconds.
                case Entities.AlarmJob.RingToneEn.WindowsLong:
                    SystemSounds.Asterisk.Play();
                    for (int repeat = 0; repeat < 3; repeat++)
                    {
                        System.Threading.Thread.Sleep(300);
                        SystemSounds.Asterisk.Play();
                    }
                    break;

                case Entities.AlarmJob.RingToneEn.AlarmClock:
                    try
                    {
                        // The wave file is loaded as an application resource. Any failure, such as
                        // a missing resource, is shown as an info message and not thrown.
                        System.Windows.Resources.StreamResourceInfo soundInfo = Application.GetResourceStream(new Uri("../Images/alter_wecker.wav", UriKind.Relative));
                        SoundPlayer player = new SoundPlayer(soundInfo.Stream);
                        player.Play();
                    }
                    catch (Exception ex)
                    {
                        MsgBoxes.Info(ex.Message, "SoundProblem");
                    }
                    break;

                default:
                    break;
            }
        }
    }
}
