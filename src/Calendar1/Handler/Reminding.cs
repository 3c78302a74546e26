/*
 * Decides which calendar entries are due for a reminder, shows them in a ReminderPopup and saves
 * the outcome. CheckAlarms must set the shared static _today and _lastCheckDate first, because
 * ReadLastAlarmCheckDate and GetAlarmEntries both read them. It then collects the due entries,
 * sorts them by date and shows the popup. After that it switches off reminding for entries the
 * user ticked, saves the entry data if it changed and records today's date in a text file in the
 * application directory. CreateScheduledTasksEntry registers a daily Windows Task Scheduler job
 * that restarts the program with the Autostart argument, so the check also runs unattended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;
using System.Reflection;
using TaskScheduler;
using PrivoVan;
using Calendar1.Utilities;
using Calendar1.Windows;
using Calendar1.Entities;
using Calendar1.Data;

namespace Calendar1.Handler
{
	public class Reminding
	{
		public enum StartModeEn {AtComputerStartup, AtProgramStartup, Never};
		public enum RunCondition {TestRun, OnlyOnceADay}

		public const string		AlarmTag = "Alarm";
		public const int			LevelNever = -2;			// AlarmLevel of group or entry
		public const int			LevelNotSet = -1;			//	AlarmLevel of entry only
		/// <summary>
		/// Alarm levels count days before an entry's date; MaxLevel also bounds how far back a
		/// stored last-check date may lie.
		/// </summary>
		public const int			MaxLevel = 31;
		public const int			MinDayCnt = 0;
		public const int			MaxDayCnt = MaxLevel;
		public const int			DaysFutureMax = MaxDayCnt;		// Grenzen für
		public const double		DaysPastMax = MaxDayCnt;		//  LastAlarmCheckDate

		private const string	LastAlarmCheckDateFn = "C1_AlarmingLastCheckDate.txt";

		private static DateTime _today;
		/// <summary>
		/// Set only by CheckAlarms; GetAlarmEntries called on its own sees whatever the last
		/// CheckAlarms left here, or MinValue.
		/// </summary>
		private static DateTime _lastCheckDate;

		public static bool DoOpenCalendarAfterPopup { get; set; }
		
		public static void CheckAlarms(bool pShowEmptyMsgToo, bool pOnlyOnceADay)
		{
			_today = DateTime.Now.Date;
			// _today is assigned first because ReadLastAlarmCheckDate uses it to clamp old dates.
			_lastCheckDate = ReadLastAlarmCheckDate();
			// A missing or unreadable file counts as checked yesterday, so no past entry qualifies
			// as missed (it would need a date strictly between yesterday and today) and the
			// once-a-day gate opens.
			if (_lastCheckDate == DateTime.MinValue) 
			{_lastCheckDate = _today - TimeSpan.FromDays(1);}

			bool alarmCheckWasYesterday = _lastCheckDate < _today;
			// In once-a-day mode a stored date of today or later ends the call, so later automatic
			// starts on the same day show nothing.
			if (pOnlyOnceADay && !alarmCheckWasYesterday)
			{ return; }

			bool doShowBtnOpenCal = Global.CallMode == Global.CallModeEn.AutoStart 
					&& !Global.CalendarOptions.AtComputerStart_DoStartCalendar;

			List<AlarmEntry> alarmEntries = GetAlarmEntries(CalendarStarter.CalEntryData);
			ReminderPopup popup = null;
			if (alarmEntries.Count > 0)
			{
				// Sorting by date matters because the popup starts a new day heading whenever a
				// row's date differs from the previous row's.
				alarmEntries.Sort();
				popup = new ReminderPopup(alarmEntries, doShowBtnOpenCal);
				popup.ShowDialog();

				// Erinnerung von Einträgen abschalten, wenn ::DontAlarmAnymore == true 
				foreach (AlarmEntry ae in alarmEntries)
				{
					if (ae.DontAlarmAnymore) 
					{
						ae.Entry.AlarmLevel = LevelNever;
						CalendarStarter.CalEntryData.DataChanged = true;
					}
				}
				// DataChanged may already be true from earlier edits; the file is then written as
				// well.
				if (CalendarStarter.CalEntryData.DataChanged) 
				{ CalendarStarter.CalEntryData.WriteToEntryFile(); }
			}
			else if (pShowEmptyMsgToo)
			{ 
				popup = new ReminderPopup(null, doShowBtnOpenCal);
				popup.ShowDialog();
			}
			// Only updated when a popup was shown; otherwise the property keeps its previous
			// value.
			if (popup!=null) {DoOpenCalendarAfterPopup = popup.DoOpenCalendar;}
			// Stored even when nothing was due, so the once-a-day gate stays closed for the rest
			// of today.
			WriteLastAlarmCheckDate(_today);
		}

		public static List<AlarmEntry> GetAlarmEntries(CalEntryData pCalEntryData)
		{
			List<AlarmEntry> alarmEntries = new List<AlarmEntry>();

			DateTime nowDt = DateTime.Now;
			DateTime nowDate = nowDt.Date;
			pCalEntryData.LateLoadForAlarming();

			foreach (Group g in pCalEntryData.Groups)
			{
				foreach (Entry e in g.Entries)
				{
					int actAlarmLevel;
					// In public groups the group file's level applies to every entry, and
					// per-entry levels are ignored.
					if (!g.IsPublic)
					{ actAlarmLevel = ActualAlarmLevel(e); }
					else
					{ actAlarmLevel = g.PublGrFiInfo.AlarmLevel; }

					if (actAlarmLevel == LevelNever) { continue; }
					// Built with _today so a birthday resolves to its occurrence near today rather
					// than the stored birth date.
					AlarmEntry ae = new AlarmEntry(e, _today);
					DateTime aDate = ae.Date.Date;
					DateTime firstAlarmDt = aDate - new TimeSpan(actAlarmLevel, 0, 0, 0);
					// Catches entries whose date fell between the last check and today. Example:
					// last check on the 5th, today the 9th, entry on the 7th; it is listed
					// although its date has passed.
					if (_lastCheckDate > DateTime.MinValue 
							&& _lastCheckDate < _today
					    && _lastCheckDate < aDate && aDate < _today)
					{ alarmEntries.Add(ae); }
					// Upcoming window. Example: level 3, entry on the 10th gives firstAlarmDt on
					// the 7th, so it is listed from the 7th to the 10th.
					if (aDate >= nowDate && firstAlarmDt <= nowDate)
					{ alarmEntries.Add(ae); }
				}
			}
			return alarmEntries;
		}

		/// <summary>
		/// An entry's own level wins; LevelNotSet defers to its group's level, and a null entry
		/// counts as LevelNever.
		/// </summary>
		public static int ActualAlarmLevel(Entry e)
		{
			if (e == null) { return LevelNever; }
			if (e.AlarmLevel != LevelNotSet)
			{ return e.AlarmLevel; }
			else
			{ return e.Group.AlarmLevel; }
		}

		public static string AlarmLevelString(int pAlarmLevel)
		{
			if (pAlarmLevel == LevelNever) { return TG.get("Reminding_lbl_DoNotRemind"); }
			// Level 1 takes the singular day text. Level 3 joins the first-time, "3", plural-days
			// and before texts with spaces.
			string s = pAlarmLevel == 1 ? TG.get("Gen_Day") : TG.get("Gen_Days");
			string sLvl = TG.get("Gen_FirstTime") + " " + pAlarmLevel.ToString()
										+ " " + s + " " + TG.get("Gen_Before");
			return sLvl;
		}

		public static string AlarmLevelOORString()
		{ return TG.get("Gen_ValueOutOfRange") + " (" + MinDayCnt + " ... "+ MaxLevel + ") !"; }

		///	<summary>
		///	Schreibt das angegebene Datum in die LastAlarmCheckDate-Datei.
		///	</summary>
		public static bool WriteLastAlarmCheckDate(DateTime pDate)
		{
			string path = Path.Combine(Global.ApplDir, LastAlarmCheckDateFn);
			// The reader trims every line, so the surrounding newlines and spaces are ignored;
			// both sides use the current culture's date format.
			string lns = "\n  " + pDate.ToString("d") + "\n";
			Util.Result res = Util.WriteToTextFile(path, 
				Util.FileWriteMode.Overwrite, System.Text.Encoding.Unicode, lns);
			return res == Util.Result.Ok;
		}

		/// <summary>
		/// Any exception is caught and ignored, so the caller gets no sign whether the task was
		/// registered.
		/// </summary>
		public static void CreateScheduledTasksEntry(bool pIsEnabled)
		{
			try
			{
				TaskScheduler.TaskScheduler scheduler = new TaskScheduler.TaskScheduler();
				scheduler.Connect(null, null, null, null);
				ITaskDefinition task = scheduler.NewTask(0);

				task.RegistrationInfo.Author = "K1";
				task.RegistrationInfo.Description = TG.get("Reminding_Calendar1Reminder");
				task.Settings.Enabled = pIsEnabled;
				task.Settings.DisallowStartIfOnBatteries = false;

				// Task-Start (nächsten Tag um 3 Uhr, tgl. wiederholen)
				IDailyTrigger trigger = (IDailyTrigger)task.Triggers.Create
																(_TASK_TRIGGER_TYPE2.TASK_TRIGGER_DAILY);
				DateTime tomorrow = DateTime.Now.Date.AddDays(1.0);
				// Builds the local ISO 8601 form yyyy-MM-ddT03:00:00 for tomorrow; the daily
				// trigger then repeats at 03:00.
				trigger.StartBoundary = tomorrow.Year.ToString ("0000") 
														 + "-" + tomorrow.Month.ToString ("00") 
														 + "-" + tomorrow.Day.ToString ("00") 
														 + "T03:00:00";
				trigger.Enabled = pIsEnabled;

				// Action: Calendar1 mit CL-Parameter zu Reminder-Popup-Aufruf starten
				IExecAction exec = (IExecAction)task.Actions.Create 
																(_TASK_ACTION_TYPE.TASK_ACTION_EXEC);
				exec.Id = TG.get("Reminding_Calendar1Reminder");
				Assembly asbly = Assembly.GetExecutingAssembly();
				// The task runs the file of the executing assembly, so it starts this same
				// program.
				FileInfo fi = new System.IO.FileInfo(asbly.Location);
				exec.Path = fi.FullName;
				exec.Arguments = "Autostart";

				// Task im Wurzelordner registrieren (anlegen oder aktualisieren),
				// interaktiver Logon-Kontext
				ITaskFolder rootFolder = scheduler.GetFolder("\\");
				// TASK_CREATE_OR_UPDATE combines create and update, so an existing task with the
				// same name is replaced.
				rootFolder.RegisterTaskDefinition
					(TG.get("Reminding_Calendar1Reminder"),	task, 
					(int)_TASK_CREATION.TASK_CREATE_OR_UPDATE, null, null, _TASK_LOGON_TYPE.TASK_LOGON_INTERACTIVE_TOKEN, "");
			}
			catch (Exception)
			{ }
		}

		///	<summary>
		///	Lesen des Datums aus Text-Datei "LastAlarmcheckdate". Liegt das Datum
		///	mehr als DaysPastMax Tage in der Vergangenheit, wird das Datum vor
		///	DaysPastMax Tagen geliefert; fehlt die Datei oder ist sie unlesbar, MinValue.
		///	</summary>
		private static DateTime ReadLastAlarmCheckDate()
		{
			DateTime outDt = DateTime.MinValue;
			string path = Path.Combine(Global.ApplDir, LastAlarmCheckDateFn);
			if (File.Exists(path))
			{ 
				try
				{
					string[] lns = File.ReadAllLines(path, System.Text.Encoding.Unicode);
					// Each non-empty line is parsed in turn, so the last one decides; if that one
					// does not parse, TryParse leaves MinValue.
					foreach (string x in lns)
					{
						string s = x.Trim();
						if (!string.IsNullOrEmpty(s))
						{ 
							bool success = DateTime.TryParse(s, out outDt);
							if (success)
							{
								// Zu weit zurückliegendes Datum begrenzen
								if ((_today - outDt).TotalDays > DaysPastMax)
								{ outDt = _today.AddDays(-DaysPastMax); }
							}
						}
					}
				}
				catch (Exception) { outDt = DateTime.MinValue; }
			}
			return outDt;
		}

		///	<summary>
		///	Eine Datenzeile über einen anstehenden Eintrag.
		///	</summary>
		public class AlarmEntry : IComparable<AlarmEntry>
		{
			private Entry			_entry;
			private DateTime	_today; 
			
			/// <summary>
			/// Appointments use the stored date, which may carry a time of day; other kinds use the
			/// birthday occurrence near _today.
			/// </summary>
			public DateTime		Date {get{
				if (_entry.Group.Kind == Group.Kinds.Termin)
				{ return _entry.Date; }
				else
				{return Util.BirthdayNearToday(_entry.Date, _today);}
			}}
			public string			Text1 {get{
				StringBuilder sb = new StringBuilder();
				sb.Append(_entry.CalRowStr);
				return sb.ToString();
			}}
			public string			Text2 {get{
				return "(" + CountryFileData.LangGroupSC + ". " 
									 + _entry.Group.Name + ")"; 
			}}
			public bool				IsBirthday {get{
				return _entry.Group.Kind == Group.Kinds.Birthday;
			}}
			public Entry			Entry {get{return _entry;}}
			public bool				DontAlarmAnymore {get; set;}

			public AlarmEntry(Entry e, DateTime today)
			{
				_entry = e; _today = today; 
				DontAlarmAnymore = false;
			}

			/// <summary>
			/// Compares Date only. List.Sort is not stable, so rows with equal dates may come out
			/// in any order.
			/// </summary>
			public int CompareTo(AlarmEntry pOther)
			{
				if (this.Date > pOther.Date) {return 1;}
				else if (this.Date == pOther.Date) {return 0;}
				else {return -1;}
			}
		}

		public class AlarmingSetup
		{
			public StartModeEn StartMode {get; set;}

			public AlarmingSetup(){}
		}
	}
}
