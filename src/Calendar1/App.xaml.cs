/*
 * Runs the WPF startup sequence and chooses one of three paths from the first command-line
 * argument: a normal window start, an autostart that checks reminders and may exit, or a
 * short-term reminder popup that always exits. Each path reads setup and entry data through the
 * shared CalendarStarter. The outcome, Ok, Expired or another result, decides whether the calendar
 * window is built or the process ends. Language dictionaries are merged before any of this,
 * because every Utilities.TG.get text is looked up in the application resources. On session end,
 * changed entry data is written back.
 */
using System;
using System.IO;
using System.Windows;

using PrivoVan;
using Utl = Calendar1.Utilities;
using Constants = Calendar1.Constants;

using C1 = Calendar1;
using Calendar1.Windows;



namespace Calendar1
{
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Kept for the whole run because OnStartup may call GetSetupAndEntryData up to three times
        /// and then build the window from it.
        /// </summary>
        private CalendarStarter _calStarter;
        /// <summary>
        /// Holds the message of the last dictionary load that failed in SetLanguageDictionary, or
        /// null if none failed.
        /// </summary>
        private static string _errorText;

        public static string ErrorText
        {
            get { return _errorText; }
        }



        protected override void OnStartup(StartupEventArgs e)
        {
            // With explicit shutdown, closing the ThankYouWdw or a reminder popup does not end the
            // application before the calendar window exists, so every exit below goes through
            // Environment.Exit.
            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            // Must come first, since the reminder, error and dialog texts below are resolved
            // through these dictionaries.
            SetLanguageDictionary();


            string[] args = System.Environment.GetCommandLineArgs();
            _calStarter = new CalendarStarter();
            // Undef marks that setup has not been read yet, so the data is read later only on the
            // paths that skipped it.
            CalendarStarter.Result resCalStart = CalendarStarter.Result.Undef;

            // Element 0 of GetCommandLineArgs is the program path, so a length of 1 means no
            // arguments were given.
            if (args.Length == 1)
            {
                Data.Global.RunMode = Data.Global.RunModeEn.Window;
                Data.Global.CallMode = Data.Global.CallModeEn.Manually;
            }
            else
            {
                // Upper-casing and trimming makes the keyword match regardless of case and
                // surrounding spaces.
                string commandLine1 = args[1].ToUpper().Trim();
                if (commandLine1 == "AUTOSTART")
                {
                    // Reads also Entry-Backup File at Autostart if necessary and write ActStarter xml !!
                    Data.Global.CallMode = Data.Global.CallModeEn.AutoStart;
                    resCalStart = _calStarter.GetSetupAndEntryData();   // For Reminding

                    // The start option wins over the reminder option; with neither set, the mode
                    // is ShutDown.
                    if (Data.Global.CalendarOptions.AtComputerStart_DoStartCalendar)
                    {
                        Data.Global.RunMode = Data.Global.RunModeEn.Window;
                    }
                    else if (Data.Global.CalendarOptions.AtComputerStart_DoRemind)
                    {
                        Data.Global.RunMode = Data.Global.RunModeEn.ReminderCheckOnly;
                    }
                    else
                    {
                        Data.Global.RunMode = Data.Global.RunModeEn.ShutDown;
                    }

                    // Cleared before the check so a value left from earlier cannot keep the
                    // process alive.
                    Handler.Reminding.DoOpenCalendarAfterPopup = false;
                    // Reminders are checked only when the setup loaded fine, so a failed read
                    // never shows popups built on missing data.
                    if (Data.Global.CalendarOptions.AtComputerStart_DoRemind && resCalStart == CalendarStarter.Result.Ok)
                    {
                        Handler.Reminding.CheckAlarms(Data.Global.CalendarOptions.Reminding_ShowEmptyMsgToo, Data.Global.CalendarOptions.Reminding_OnlyOnceADay);
                        Handler.AlarmJobHandling.ShowMissedReminders();
                    }
                    // The process ends here unless the options ask for the calendar or the flag
                    // was set during the reminder check; in the other case the mode becomes
                    // Window.
                    if (!Data.Global.CalendarOptions.AtComputerStart_DoStartCalendar && !Handler.Reminding.DoOpenCalendarAfterPopup)
                    {
                        Environment.Exit(0);
                    }
                    else
                    {
                        Data.Global.RunMode = Data.Global.RunModeEn.Window;
                    }
                }
                else if(commandLine1 == "SHORTTERMREMINDER")
                {
                    Data.Global.RunMode = Data.Global.RunModeEn.AlarmClockPopup;
                    Data.Global.CallMode = Data.Global.CallModeEn.Taskmanager;
                    resCalStart = _calStarter.GetSetupAndEntryData();
                    // Element 2 is the alarm job ID. Without it, only a warning is shown, and the
                    // process exits either way.
                    if (args.Length > 2)
                    {
                        string commandLine2 = args[2].ToUpper().Trim();
                        Handler.AlarmJobHandling.DoAlarmJob(commandLine2);
                    }
                    else
                    {
                        MsgBoxes.Warning("Wrong program call - missing arg 2 for ShortTermReminder.");
                    }
                    Environment.Exit(0);
                }
                else
                {
                    Data.Global.RunMode = Data.Global.RunModeEn.Window;
                }

            }

            // Only the plain window start reaches this point with data not yet read.
            if (resCalStart == CalendarStarter.Result.Undef)
            {
                resCalStart = _calStarter.GetSetupAndEntryData();
            }
            

            if (resCalStart == CalendarStarter.Result.Ok)
            {
                _calStarter.CreateCalendarWdw();
            }
            else if (resCalStart == CalendarStarter.Result.Expired)
            {
                // The dialog is shown only in window mode, so a background run never blocks on it.
                if (Data.Global.RunMode == Data.Global.RunModeEn.Window)
                {
                    ThankYouWdw thankYouWdw = new ThankYouWdw();
                    thankYouWdw.ShowDialog();
                    // After a key file is imported, the data is read again and the window is built
                    // only if that second read returns Ok.
                    if (thankYouWdw.KeyFileImported)
                    {
                        resCalStart = _calStarter.GetSetupAndEntryData();
                        if (resCalStart == CalendarStarter.Result.Ok)
                        {
                            _calStarter.CreateCalendarWdw();
                        }
                    }
                }
            }
            else
            {
                // Any result other than Ok or Expired is treated as a startup error, and its text
                // is shown with a translated abort note.
                MsgBoxes.Error(_calStarter.ErrorText + Utilities.TG.get("Program aborted"),
                           Utilities.TG.get("Error at calendar1 startup"));
            }


            // Every failed start ends the process here, including an Expired result the user did
            // not resolve, because explicit shutdown mode would otherwise keep it running with no
            // window.
            if (resCalStart != CalendarStarter.Result.Ok || Data.Global.RunMode == Data.Global.RunModeEn.ReminderCheckOnly)
            {
                Environment.Exit(0);
            }
        }


        protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
        {
            // Entries are written only when marked changed, which saves a file write when the
            // Windows session ends without edits.
            if (CalendarStarter.CalEntryData.DataChanged)
            {
                CalendarStarter.CalEntryData.WriteToEntryFile();
            }
            base.OnSessionEnding(e);
        }


        /// <summary>
        /// Merges two dictionaries for the current language: a main one and a "_free" one. Any
        /// language other than De or En falls back to German. The result is false if either Source
        /// assignment throws. Each dictionary is added even after a failure, and then adds no keys.
        /// Later merged dictionaries take precedence in WPF, so "_free" keys override equal keys
        /// from the main file. Every call appends two more dictionaries and does not replace
        /// earlier ones.
        /// </summary>
        public static bool SetLanguageDictionary()
        {
            bool resultIsOk = true;
            _errorText = null;

            ResourceDictionary dict = new ResourceDictionary();
           
            try
            {
                string languageFileName;
                switch (Data.Global.Lang)
                {
                    case Data.Langs.De:
                        languageFileName = @"..\ResourcesLanguages\Lan_de.xaml";
                        break;
                    case Data.Langs.En:
                        languageFileName = @"..\ResourcesLanguages\Lan_en.xaml";
                        break;
                    default:
                        languageFileName = @"..\ResourcesLanguages\Lan_de.xaml";
                        break;
                }

                dict.Source = new Uri(languageFileName, UriKind.Relative);
            }
            catch (Exception ex)
            {
                // If both loads fail, the second message overwrites this one.
                _errorText = ex.Message;
                resultIsOk = false;
            }

            Application.Current.Resources.MergedDictionaries.Add(dict);

      
            ResourceDictionary dict_free = new ResourceDictionary();

            try
            {
                string languageFileName;
                switch (Data.Global.Lang)
                {
                    case Data.Langs.De:
                        languageFileName = @"..\ResourcesLanguages\Lan_de_free.xaml";
                        break;
                    case Data.Langs.En:
                        languageFileName = @"..\ResourcesLanguages\Lan_en_free.xaml";
                        break;
                    default:
                        languageFileName = @"..\ResourcesLanguages\Lan_de_free.xaml";
                        break;
                }

                dict_free.Source = new Uri(languageFileName, UriKind.Relative);
            }
            catch (Exception ex)
            {
                _errorText = ex.Message;
                resultIsOk = false;
            }

            Application.Current.Resources.MergedDictionaries.Add(dict_free);

            return resultIsOk;
        }
    }
}
