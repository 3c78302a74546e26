/*
 * Prepares the calendar for a run and then opens it. GetSetupAndEntryData fixes every data file
 * path under the local application data folder and stops early when the program has expired. It
 * creates the folder on a first run, then loads the basic setup, language, entries, country texts,
 * holidays, options, colours, user setup, group list, alarms and stickers into Global.
 * CreateCalendarWdw must come after it, because the main window is built from the entry data and
 * user setup that the first call loaded. The static flags and entry data are shared with the rest
 * of the program, and a small date file decides whether this is the day's first start.
 */
using System;
using System.Text;
using System.Windows;
using System.IO;

using Calendar1.Constants;
using Calendar1.Data;
using Calendar1.Windows;
using Calendar1.Handler;
using Calendar1.Utilities;
using PrivoVan;

namespace Calendar1
{
   public class CalendarStarter
   {
      /// <summary>
      /// Outcome of GetSetupAndEntryData, from which the caller decides whether to go on; Expired
      /// is returned before the application folder is created.
      /// </summary>
      public enum Result
      {
         Ok,
         Warning,
         Error,
         Expired,
         Undef
      }
      /// <summary>
      /// Set when the application folder can't be created, or copied from the entry data when its
      /// file can't be read; the other error returns leave it as it is.
      /// </summary>
      public string ErrorText { get; private set; }
      /// <summary>
      /// True when the application folder did not exist at start, which marks the very first run;
      /// it later selects the welcome dialog and the task registration.
      /// </summary>
      public static bool IsFirstK1StartEver { get; private set; }
      /// <summary>
      /// Set by CreateCalendarWdw: true when the saved last-start date lies before today.
      /// </summary>
      public static bool IsFirstK1StartOfDay { get; private set; }

      /// <summary>
      /// Filled by GetSetupAndEntryData and handed to the main window; it is null until then.
      /// </summary>
      static CalEntryData _calEntryData;
      public static CalEntryData CalEntryData { get { return _calEntryData; } }

      /// <summary>
      /// Holds one short date, written by WriteLastK1StartDate and read back by
      /// ReadLastK1StartDate.
      /// </summary>
      const string LastK1StartDateFn = "C1_LastRunDate.txt";

      public Result GetSetupAndEntryData()
      {
         bool ok;
         // All paths are fixed first, because the window table and the date file below combine
         // Global.ApplDir with their file names.
         string appDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
         Global.ApplDir = Path.Combine(appDataFolderPath, Consts.ApplName);
         Global.EntryFilePath =                 Path.Combine(Global.ApplDir, "C1-Entries.txt");
         Global.UserSetupFilePath =             Path.Combine(Global.ApplDir, "C1_StartupSettings.xml");
         Global.BasicSetupFilePath =            Path.Combine(Global.ApplDir, "C1_BasicSetup.xml");
         Global.CalendarOptionsFilePath =       Path.Combine(Global.ApplDir, "C1_Options.xml");
         Global.ColorSetupFilePath =            Path.Combine(Global.ApplDir, "C1_CalendarColors.xml");
         Global.PublicGroupFileInfosFilePath =  Path.Combine(Global.ApplDir, "C1_PublicGroupList.xml");

         // The expiry check comes before the first-run test, so an expired program never creates
         // its folder.
         bool expired = ExpirationChecker.IsExpired();
         if (expired)
            return Result.Expired;


         // This must be read before CreateDir makes the folder exist; any later run finds the
         // folder and reads false.
         IsFirstK1StartEver = !Directory.Exists(Global.ApplDir);
         if (IsFirstK1StartEver)
         {
            ok = CreateDir(Global.ApplDir);
            if (!ok)
               return Result.Error;
         }

         // The basic setup is loaded first because the language, country shortcut, state index and
         // detail level used below all come from it.
         Global.BasicSetup = BasicSetup.LoadFromXML();
         // The texts merged at start are replaced by those of the saved language.
         SetLanguage(Global.BasicSetup.Language);

         // If the entry file can't be read, the start ends here with that object's message copied
         // into ErrorText, and nothing after this point is loaded.
         _calEntryData = new CalEntryData();
         if (!_calEntryData.GetPrivateEntryFile(Global.EntryFilePath))
         {
            ErrorText = _calEntryData.ErrorText;
            return Result.Error;
         }

         // If the chosen country file can't be read, the first entry of COUNTRY_SHORTNAMES is
         // stored as the country and saved to XML, so the next start uses it as well.
         CountryFileData.ReadInCountryTextFile(Global.BasicSetup.CountryShortcut);
         if (CountryFileData.HasError || !CountryFileData.OK)
         {
            MsgBoxes.Warning(CountryFileData.ErrorText);
            Global.BasicSetup.CountryShortcut = Global.COUNTRY_SHORTNAMES[0];       // gewaehlte Datei nicht gefunden, fallback zu Default Datei
            Global.BasicSetup.SaveToXML();

            CountryFileData.ReadInCountryTextFile(Global.BasicSetup.CountryShortcut);
         }

         AbsoluteHolidayFileHandler.UpdateAbsoluteHolidayFilesCurAndNextYear();

         // get holiday descriptions of year to display
         bool hdsSet = false;
         // A problem text is shown as a warning even when the descriptions were set; only a false
         // result stops the start with Error, and ErrorText is not filled for it.
         hdsSet = HdsOfYears.SetHolidayDescriptions(pStateIdx: Global.BasicSetup.StateIndex, pDetailLevel: Global.BasicSetup.DetailLevel); // mystate or all detaillevel
         if (!string.IsNullOrEmpty(HdsOfYears.ErrorText))
            MsgBoxes.Warning(TG.get("Prob_In_CountryFile", Global.BasicSetup.CountryShortcut, HdsOfYears.ErrorText));
         if (!hdsSet)
            return Result.Error;

         Global.CalendarOptions = CalendarOptions.LoadFromXML();

         Global.ColorSetup = ColorSetup.LoadFromXML();

         Global.CalUserStartSetup = CalUserSetup.LoadFromXML();

         Global.PublicGroupFileInfos = PublicGroupFileInfos.LoadFromXMLFile();

         Global.AlarmJobs = AlarmJobs.LoadFromXMLFile();

         Global.StickerSetup = StickerSetup.LoadFromXML();

         Global.WindowDataTable = new WindowDataTable();
         // A missing list or a colour index outside the colour tables makes the initialized setup
         // replace the loaded one; only the Warning branch also tells the user.
         Result retVal = CheckUserSetup(Global.CalUserStartSetup);
         if (retVal == Result.Warning)
         {
            MsgBoxes.Warning(TG.get("Wrong user setup - use intialized one"));
            Global.CalUserStartSetup = CalUserSetup.GetInitialized();
         }
         else if (retVal == Result.Error)
         {
            Global.CalUserStartSetup = CalUserSetup.GetInitialized();
         }

         Consts.Setup();

         if (IsFirstK1StartEver)
         {
            // This runs only on the first run. The welcome dialog is modal, so the task entry is
            // made after the user closes it.
            WelcomeK1FreeWdw welcomeWindow = new WelcomeK1FreeWdw();
            welcomeWindow.ShowDialog();
            // The daily AUTOSTART task of the default options, as the options dialog registers it.
            Reminding.CreateScheduledTasksEntry(Global.CalendarOptions.AtComputerStart_DoStartCalendar || Global.CalendarOptions.AtComputerStart_DoRemind);
         }

         Global.WorkingInternetConnection = true;

         // In alarm-clock popup mode neither the entries nor the appointments from
         // LoadOutlookEntries are loaded, and the method still returns Ok.
         if (Global.RunMode != Global.RunModeEn.AlarmClockPopup)
         {
            _calEntryData.LoadEntries();
            // Outlook's appointments are loaded at start when the Outlook import dialog asked for it.
            Entities.Group olGroup = Global.BasicSetup.OL_LoadAtProgramStart ? _calEntryData.LoadOutlookEntries() : null;
            // A null group from LoadOutlookEntries is treated the same as the load option being
            // off.
            if (olGroup != null)
               _calEntryData.SetOutlookGroup(olGroup);
         }


         return Result.Ok;
      }

      public void CreateCalendarWdw()
      {
         // Needs GetSetupAndEntryData to have run first, since it passes the static entry data and
         // Global.CalUserStartSetup.
         CalendarWdw c1Wdw = new CalendarWdw(_calEntryData, Global.CalUserStartSetup);

         Application.Current.MainWindow = c1Wdw;

         // This is read before the rewrite below; reading after it would always give today, and so
         // always false.
         IsFirstK1StartOfDay = ReadLastK1StartDate() < DateTime.Now.Date;

         // Written on every start (also the first one, which has no file yet), so the next day's
         // first start finds an earlier date.
         WriteLastK1StartDate();

         c1Wdw.Show();
      }

      /// <summary>
      /// Sets Global.Lang to the language code pLanguage ("en", "de") and merges its dictionaries
      /// when it is not the current language.
      /// </summary>
      public static void SetLanguage(string pLanguage)
      {
         // Enum.Parse ignores case, so "DE" and "de" map to the same member; a name that is not a
         // Langs member throws ArgumentException, which is not caught here.
         Langs lang = (Langs)Enum.Parse(typeof(Langs), pLanguage, true);
         // Returning early avoids merging again the dictionaries of the language already in use.
         if (lang == Global.Lang)
            return;
         Global.Lang = lang;
         App.SetLanguageDictionary();
      }

      /// <summary>
      /// Returns false and fills ErrorText instead of throwing; CreateDirectory does nothing for a
      /// folder that already exists.
      /// </summary>
      private bool CreateDir(string pPath)
      {
         bool ok = true;
         try
         {
            Directory.CreateDirectory(pPath);
         }
         catch (Exception ex)
         {
            ok = false;
            ErrorText = "Error creating Applikation Directory [" + pPath + "]\n" +
                        "----------------------------------\n" + ex.Message;
         }
         return ok;
      }

      /// <summary>
      /// Returns Error on the first null list or out-of-range colour index. For example, with four
      /// foreground colours an index of 4 or -1 fails while 0 to 3 pass. IsBold, ShowCollision and
      /// ColumnWidths are checked only for null.
      /// </summary>
      private Result CheckUserSetup(Calendar1.Data.CalUserSetup pSetup)
      {
         if (pSetup == null)
            return Result.Error;

         if (pSetup.FgColorIdxs == null)
            return Result.Error;
         foreach (int idx in pSetup.FgColorIdxs)
         {
            if (idx < 0 || idx >= Consts.GroupFgColors.Length)
               return Result.Error;
         }
         if (pSetup.BgColorIdxs == null)
            return Result.Error;
         foreach (int idx in pSetup.BgColorIdxs)
         {
            if (idx < 0 || idx >= Consts.GroupBgScbs.Length)
               return Result.Error;
         }

         if (pSetup.IsBold == null)
            return Result.Error;
         if (pSetup.ShowCollision == null)
            return Result.Error;
         if (pSetup.ColumnWidths == null)
            return Result.Error;

         return Result.Ok;
      }

      /// <summary>
      /// Formats the date with the current culture's short date pattern "d", which the reader
      /// parses back with that same culture; the reader's trimming skips the spaces and line breaks
      /// around it. Returns true only when the write reports Ok.
      /// </summary>
      public static bool WriteLastK1StartDate()
      {
         string filename = Path.Combine(Global.ApplDir, LastK1StartDateFn);

         string dateStr = "\n  " + DateTime.Now.Date.ToString("d") + "\n";
         Util.Result res = Util.WriteToTextFile(filename, Util.FileWriteMode.Overwrite, Encoding.Unicode, dateStr);

         return res == Util.Result.Ok;
      }
      /// <summary>
      /// Falls back to today, so a missing file or one with only blank lines does not flag the
      /// day's first start. The first non-blank line that parses wins. A failed TryParse leaves
      /// DateTime.MinValue in lastDate, so a file with no readable date does flag it. Read errors
      /// are swallowed, and lastDate keeps whatever it held at that point.
      /// </summary>
      static DateTime ReadLastK1StartDate()
      {
         DateTime today = DateTime.Now.Date;
         DateTime lastDate = today;

         string filename = Path.Combine(Global.ApplDir, LastK1StartDateFn);

         if (File.Exists(filename))
         {
            try
            {
               string[] lines = File.ReadAllLines(filename, Encoding.Unicode);
               foreach (string line in lines)
               {
                  string trimLine = line.Trim();
                  if (string.IsNullOrEmpty(trimLine))
                     continue;

                  bool res = DateTime.TryParse(trimLine, out lastDate);

                  if (res == true)
                     break;
               }
            }
            catch (Exception)
            {
            }
         }
         return lastDate;
      }
      /// <summary>
      /// Copies the entry file and three setup files from pSourceDir into the application folder,
      /// and the group list and sticker window only when they exist. File.Copy does not overwrite,
      /// so an existing target throws. The first exception stops the remaining copies, keeps the
      /// ones already made, and shows a warning instead of rethrowing.
      /// </summary>
      private bool Copy_K1Free_SetupAndData(string pSourceDir)
      {
         bool ok = true;
         try
         {
            File.Copy(Path.Combine(pSourceDir, "C1-Entries.txt"), Global.EntryFilePath);
            File.Copy(Path.Combine(pSourceDir, "C1_StartupSettings.xml"), Global.UserSetupFilePath);
            File.Copy(Path.Combine(pSourceDir, "C1_BasicSetup.xml"), Global.BasicSetupFilePath);
            File.Copy(Path.Combine(pSourceDir, "C1_CalendarColors.xml"), Global.ColorSetupFilePath);

            if (File.Exists(Path.Combine(pSourceDir, "C1_PublicGroupList.xml")))
               File.Copy(Path.Combine(pSourceDir, "C1_PublicGroupList.xml"), Global.PublicGroupFileInfosFilePath);

            string stickerWindowPath = Path.Combine(pSourceDir, "C1_StickerWindow.xml");
            if (File.Exists(stickerWindowPath))
               File.Copy(stickerWindowPath, Path.Combine(Global.ApplDir, "C1_StickerWindow.xml"));

            ok = true;
         }
         catch (Exception ex)
         {
            ok = false;
            MsgBoxes.Warning(TG.get("Msg_ErrorCopyDataFromFreeVersion") + "\n" + "------" + "\n" + ex.Message);
         }
         return ok;
      }
   }
}
