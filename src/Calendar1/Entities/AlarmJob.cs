/*
 * AlarmJob holds one reminder: its text, the event time, the time to remind, an optional calendar
 * entry id and the ring tone to play. Both value constructors give the job a new ID and take the
 * ring tone from Global.BasicSetup. TaskScheduling uses that ID as the scheduled task's name and
 * passes it on the program's command line.
 */
using System;
using Calendar1.Handler;
using Calendar1.Utilities;
using Calendar1.Data;

namespace Calendar1.Entities
{
    public class AlarmJob
    {
        public string ID { set; get; }
        public string Text { set; get; }
        public DateTime EventDT { set; get; }       // Date-time of event
        public DateTime RemindDT { set; get; }       // Date-time of reminding
        public Entry.IDStruct EntryId { set; get; }    // if calendar's entry-Id defined: short-term-reminder
        public static string IdStartString = TG.get("AlarmClock_TaskSchedEntry");

        public enum TimeChooseModeEn
        {
            Undef,
            Before,
            At,
            In
        }
        public enum RingToneEn
        {
            WindowsShort,
            WindowsLong,
            AlarmClock,
            None
        }

        public RingToneEn RingTone { set; get; }

        public AlarmJob(string pText, DateTime pEventDT, DateTime pRemindDT)
        {
            this.ID = CreateReminderID();
            this.Text = pText;
            this.EventDT = pEventDT;
            this.RemindDT = pRemindDT;
            this.EntryId = new Entry.IDStruct(null);
            RingTone = Global.BasicSetup.RingTone;
        }
        /// <summary>
        /// The remind time is set equal to the entry's date, so the reminder fires at the event
        /// itself.
        /// </summary>
        public AlarmJob(Entry pEn)
        {
            this.ID = CreateReminderID();
            this.Text = pEn.Name;
            this.EventDT = pEn.Date;
            this.RemindDT = this.EventDT;
            RingTone = Global.BasicSetup.RingTone;
        }
        /// <summary>
        /// Parameterless constructor leaves every property at its default, including an ID of null.
        /// </summary>
        public AlarmJob() { }

        public override string ToString()
        {
            // The "G" format gives the general date with long time in the current culture.
            return "Message: " + this.Text + "> \n  Time: " + this.RemindDT.ToString("G");
        }

        /// <summary>
        /// The ID is the configured prefix, then the current tick count, then a trailing dash. Two
        /// jobs built within the same tick get the same ID.
        /// </summary>
        static string CreateReminderID()
        {
            return IdStartString + DateTime.Now.Ticks.ToString() + "-";
        }
    }

}
