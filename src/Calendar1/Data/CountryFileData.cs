/*
 * Loads one country's text resource into process-wide static properties that the rest of the
 * program reads: country and state names, holiday descriptions, month and day names, and short
 * phrases for relative days and labels. ReadInCountryTextFile drives CountryFileParser. It
 * prepares the file named after the shortcut and then pulls each section in turn. For every phrase
 * the file lacks, it falls back to the program's own translated text from TG. OK (a non-empty
 * country name) shows success and ErrorText shows failure; only the next call resets them, so
 * callers check them right after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using Calendar1.Constants;
using Calendar1.Handler;
using Calendar1.Entities;
using Calendar1.Utilities;

namespace Calendar1.Data
{
    public static class CountryFileData
    {
        public static string CountryShortCut { get; set; }
        public static string CountryName { get; set; }
        public static bool HasStates { get; set; }
        public static string[] StateNames { get; set; }
        public static string[] StateShortCuts { get; set; }
        public static List<HolidayDescr> HolidayDescriptions { get; set; }
        public static string[] MonthNames { get; set; }
        public static string[] MonthShortNames { get; set; }
        public static string[] DayNames { get; set; }
        public static string[] DayShortNames { get; set; }
        public static string LangBeforeXDays { get; set; }
        public static string LangYesterday { get; set; }
        public static string LangToday { get; set; }
        public static string LangTomorrow { get; set; }
        public static string LangInXDays { get; set; }
        public static string LangDontForget { get; set; }
        public static string LangBirthdayOf { get; set; }
        public static string LangBeginSC { get; set; }
        public static string LangEndSC { get; set; }
        public static string LangGroupSC { get; set; }
        public static string LangCalendarWeekSC { get; set; }

        /// <summary>
        /// Null until ReadInCountryTextFile first runs, so HasError can only be read after that
        /// call; from then on it is empty on success or holds one message.
        /// </summary>
        public static string ErrorText { get; private set; }
        public static bool HasError { get { return ErrorText.Length > 0; } }
        /// <summary>
        /// False after a failed file load, which sets CountryName to null, and also when the file
        /// has no country name; this is the check that the loaded data can be used.
        /// </summary>
        public static bool OK { get { return CountryName != null && CountryName.Length > 0; } }


        public static void ReadInCountryTextFile(String pCountryShortcut)
        {
            ErrorText = String.Empty;
            CountryShortCut = pCountryShortcut;
            // Every "*" in the pattern is replaced by the shortcut, so each shortcut names its own
            // country file.
            String xFileName = Consts.CountryFileNamePattern.Replace("*", CountryShortCut);
            CountryFileParser.Prepare(xFileName);
            if (!CountryFileParser.IsReady)
            {
                // The message only names the fallback country; nothing here loads it, and all
                // other properties keep whatever an earlier call left in them.
                ErrorText = "Error loading resource country file [" + CountryShortCut + "]   Using ["
                    + Global.COUNTRY_SHORTNAMES[0] + "]";
                CountryName = null;
                return;
            }
            CountryName = CountryFileParser.GetCountryName();
            if (String.IsNullOrEmpty(CountryName))
            {
                // Returning here leaves states, holidays and texts from any earlier load
                // unchanged, while OK reports false.
                ErrorText = "Missing country name (#country) in [" + xFileName + "]";
                return;
            }
            StateNames = CountryFileParser.GetStateNames().ToArray();
            if (StateNames.Length > 0)
            {
                HasStates = true;
                StateShortCuts = CountryFileParser.GetStateShortCuts();
            }
            else            // nur ein Land ohne Bundesländer, wie Liechtenstein
            {
                HasStates = false;
                // Example: a file with no states and country name X gives StateNames {X}, and
                // StateShortCuts points to that same array, so callers that walk the states still
                // see the country once.
                StateNames = new string[1];
                StateNames[0] = CountryName;
                StateShortCuts = StateNames;
            }
            HolidayDescriptions = CountryFileParser.GetHolidayDescriptions();
            MonthNames = CountryFileParser.GetTexts("#MonthNames");
            MonthShortNames = CountryFileParser.GetTexts("#MonthShortNames");
            DayNames = CountryFileParser.GetTexts("#DayNames");
            DayShortNames = CountryFileParser.GetTexts("#DayShortNames");
            
            // Each phrase follows the same rule: the file's token wins, and only a null result
            // falls back to TG; a non-null value from the file, even an empty one, is kept.
            LangBeforeXDays = CountryFileParser.GetLanToken("#LangBeforeXDays");
            if (LangBeforeXDays == null) LangBeforeXDays = TG.get("Gen_XDaysAgo");

            LangYesterday = CountryFileParser.GetLanToken("#LangYesterday");
            if (LangYesterday == null) LangYesterday = TG.get("Gen_Yesterday");

            LangToday = CountryFileParser.GetLanToken("#LangToday");
            if (LangToday == null) LangToday = TG.get("Gen_Today");

            LangTomorrow = CountryFileParser.GetLanToken("#LangTomorrow");
            if (LangTomorrow == null) LangTomorrow = TG.get("Gen_Tomorrow");

            LangInXDays = CountryFileParser.GetLanToken("#LangInXDays");
            if (LangInXDays == null) LangInXDays = TG.get("Gen_InXdays");

            LangDontForget = CountryFileParser.GetLanToken("#LangDontForget");
            if (LangDontForget == null) LangDontForget = TG.get("Reminding_lbl_DontForget");

            // The token read here is #LangBirthday, which differs from the property name.
            LangBirthdayOf = CountryFileParser.GetLanToken("#LangBirthday");
            if (LangBirthdayOf == null) LangBirthdayOf = TG.get("Gen_BirthdayOf");

            LangBeginSC = CountryFileParser.GetLanToken("#LangBeginSC");
            if (LangBeginSC == null) LangBeginSC = TG.get("Gen_PrefixBeginOfPeriod");

            LangEndSC = CountryFileParser.GetLanToken("#LangEndSC");
            if (LangEndSC == null) LangEndSC = TG.get("Gen_PrefixEndOfPeriod");

            LangGroupSC = CountryFileParser.GetLanToken("#LangGroupSC");
            if (LangGroupSC == null) LangGroupSC = TG.get("Gen_GroupSC");
    
            LangCalendarWeekSC = CountryFileParser.GetLanToken("#LangCalendarWeekSC");
            if (LangCalendarWeekSC == null) LangCalendarWeekSC = TG.get("Gen_CalendarWeekSC");
        }

        #region Diagnostik
        /// <summary>
        /// Dumps the loaded country, its states (or a no-states note) and every holiday description
        /// to the console; it expects a completed load, since it walks HolidayDescriptions
        /// directly.
        /// </summary>
        public static void Write()
        {
            Console.WriteLine(@"  ---------------------------------------");
            Console.WriteLine(@"  Land: <" + CountryName + ">");
            Console.WriteLine(@"  ---------------------------------------");

            Console.WriteLine("  \nStates: ");
            if (HasStates)
            {
                foreach (String xS in StateNames)
                    Console.WriteLine(@"     " + xS);
            }
            else
                Console.WriteLine(@"  - No States -");

            Console.WriteLine("  \nHolidayDescryptions");
            foreach (HolidayDescr xD in HolidayDescriptions)
                Console.WriteLine(@"     " + xD.ToString());
        }
        #endregion
        private static Boolean IsCommentLine(String lt)     // "//" und "!" sind Kommentarzeilen
        {
            return (lt.StartsWith(@"//") || lt.StartsWith(@"!"));
        }
    }
}
