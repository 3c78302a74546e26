/*
 * Holds application-wide static state as public static members that any code may read or replace:
 * the start and run mode enums, the loaded setups, the file paths, the country list and the
 * shortcut map. LoadCountries builds Countries from the country files found for a fixed list of
 * short names. LoadTtTeamShortCuts fills the shortcut map from a text file.
 * GetSpecialPrivateEntryFilePath lets the user pick an entry file and stores it in BasicSetup, so
 * BasicSetup must be assigned before that call.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using Calendar1.Data;
using System.Windows.Media.Animation;
using System.IO;
using System.Text;
using Calendar1.Constants;
using Microsoft.Win32;
using System.Windows.Threading;

using Calendar1.Entities;
using Calendar1.Handler;
using Calendar1.Windows;
using Calendar1.Utilities;

namespace Calendar1.Data
{
    public class Global
    {
        public enum CallModeEn { Manually = 0, AutoStart = 1, Taskmanager = 2}
        public enum RunModeEn { Window = 0, ReminderCheckOnly = 1, AlarmClockPopup = 2, ShutDown = 3}

        public static Langs Lang = Langs.En;
        public static CallModeEn CallMode;
        public static RunModeEn RunMode = RunModeEn.Window;
        public static Country[] Countries;
        
        /// <summary>
        /// This is a relative name, so it is resolved against the process's current working
        /// directory.
        /// </summary>
        public static String FILENAME_TT_TEAM_SHORTCUTS = "TT-Abkuerzungen.txt";

        public static String[] COUNTRY_SHORTNAMES = new String[] { "BRA", "CAN", "CHN", "FRA", "GBR", "GER", "ITA", "JPN", "AUT", "POR", "RUS", "ESP", "SUI", "USA", "IND", "INA" };
        public static String[] LANGUAGES = new string[] { "en", "de" };

        public static string _lastSpecialPrivateEntryDirPath = String.Empty;

        /// <summary>
        /// Stays null until LoadTtTeamShortCuts finds the file, so TtTeamShortCuts returns null
        /// when the file is missing.
        /// </summary>
        private static Dictionary<String, String> _ttTeamShortCuts = null;

        #region properties

        /// <summary>
        /// Captured once when the class initializes; later reads give that date, not the current
        /// one, unless some code assigns it.
        /// </summary>
        public static DateTime Today = DateTime.Now.Date;
        public static bool ShowToday;

        public static CalendarOptions CalendarOptions = null;
        public static BasicSetup BasicSetup = null;
        public static ColorSetup ColorSetup = null;
        public static CalUserSetup CalUserStartSetup = null;
        public static PublicGroupFileInfos PublicGroupFileInfos = null;

        public static AlarmJobs AlarmJobs = null;
        public static StickerSetup StickerSetup = null;

        public static bool OSisXP = Environment.OSVersion.ToString().Contains("NT 5.1.");

        public static string ApplDir { get; set; }
        public static string PublicGroupDefaultDirectory { get; set; }
        public static string PublishGroupDefaultDirectory { get; set; }

        public static Dictionary<String, String> TtTeamShortCuts { get { return _ttTeamShortCuts; } }
        
        public static string ErrorText { get; set; }
        
        public static string EntryFilePath { get; set; }
        public static string UserSetupFilePath { get; set; }
        public static string CountrySetupFilePath { get; set; }
        public static string BasicSetupFilePath { get; set; }
        public static string CalendarOptionsFilePath { get; set; }
        public static string ColorSetupFilePath { get; set; }
        public static string PublicGroupFileInfosFilePath { get; set; }

        public static bool WorkingInternetConnection { get; set; }

        #endregion


        public static WindowDataTable WindowDataTable = null;

        public static void LoadTtTeamShortCuts()
        {
            if (!File.Exists(FILENAME_TT_TEAM_SHORTCUTS)) return;
            
            int count = 0;
            _ttTeamShortCuts = new Dictionary<string, string>();
            // The file is read as UTF-16 little-endian (Encoding.Unicode). A kept line looks like
            // "abc" = "Alpha Beta", which gives key abc and value Alpha Beta, since quotes are
            // stripped and both sides are trimmed.
            foreach (string line in File.ReadAllLines(FILENAME_TT_TEAM_SHORTCUTS, System.Text.Encoding.Unicode))
            {
                string ll = line.Trim();
                if(string.IsNullOrEmpty(ll)) continue;
                if(IsCommentLineTeamShortcuts(ll)) continue;
                if (ll.IndexOf('=') < 0) continue;
                string[] sa = ll.Split('=');
                // A line with a second '=' splits into three or more parts and is skipped, just
                // like blank lines, comment lines and lines without '='.
                if (sa.Length != 2) continue;

                string sFrom = sa[0].Replace("\"", "").Trim();
                string sTo = sa[1].Replace("\"", "").Trim();

                // Dictionary.Add throws ArgumentException on a key that was already added, so keys
                // must be unique within the file; keys compare case-sensitively.
                _ttTeamShortCuts.Add(sFrom, sTo);
                count++;
            }
        }

        private static bool IsCommentLineTeamShortcuts(string lt)
        {
            return lt.StartsWith("#") || lt.StartsWith("//") || lt.StartsWith("!");
        }

        public static bool LoadCountries()
        {
            List<Country> tempList = new List<Country>();
            foreach (String countryShortName in COUNTRY_SHORTNAMES)
            {
                String fileName = Consts.CountryFileNamePattern.Replace("*", countryShortName);
                // GetCountryName and GetStateNames take no file argument, so they read what
                // Prepare last loaded and must follow it.
                CountryFileParser.Prepare(fileName);
                if (CountryFileParser.IsReady)
                {
                    String countryName = CountryFileParser.GetCountryName();
                    Country country = new Country(countryName, fileName);
                    country.StateNames = CountryFileParser.GetStateNames();
                    
                    tempList.Add(country);
                }
            }
            // Sorting uses Country's own ordering. The array replaces Countries even when it is
            // empty, and the result reports whether at least one country loaded.
            tempList.Sort();

            Countries = tempList.ToArray();
            return (Countries.Length > 0);
        }

        public static bool GetSpecialPrivateEntryFilePath()
        {
            bool makeNew = false;

            string fileName = null;
            
            OpenFileDialog ofd = new OpenFileDialog();
            // The dialog opens in the folder of the currently stored entry file, or in its default
            // folder when none is set.
            string dirOfSelectedFile = !string.IsNullOrEmpty(BasicSetup.SpecialEntryFilePath)
                ? Path.GetDirectoryName(BasicSetup.SpecialEntryFilePath)
                : "";
            ofd.InitialDirectory = dirOfSelectedFile;
            ofd.Multiselect = false;
            ofd.Filter = "Calendar1-Files|*.txt";
            bool firstTime = true;
            bool? dlgResult = ofd.ShowDialog();
            if (dlgResult == true)
            {
                foreach (string name in ofd.FileNames)
                {
                    if (firstTime)
                    {
                        makeNew = true;
                        _lastSpecialPrivateEntryDirPath = Path.GetDirectoryName(name);
                        firstTime = false;
                    }
                    fileName = name;
                }
            }

            // Cancelling leaves fileName null, so nothing is saved and false is returned. A chosen
            // file is stored in BasicSetup and written to its XML at once.
            if (!string.IsNullOrEmpty(fileName))
            {
                BasicSetup.SpecialEntryFilePath = fileName;
                BasicSetup.SaveToXML();
                makeNew = true;
            }

            return makeNew;
        }
    }

}
