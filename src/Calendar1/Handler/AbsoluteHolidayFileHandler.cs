/*
 * Keeps per-year, per-country holiday files in the Countries folder under the application
 * directory up to date by fetching them from the application's web address. UpdateLocalFile
 * downloads a file to the temp folder and reads the "#Date" line of both copies through
 * GetModificationDate. It copies the download over the local file only when the download is newer.
 * A log file in the application directory records, for each holiday file name, the day of its last
 * completed check, so later starts skip the download until enough days have passed. The static
 * ErrorText is shared state: UpdateLocalFile resets it, and callers read it right after each call.
 */
using PrivoVan;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Calendar1.Data;
using Calendar1.Utilities;

namespace Calendar1.Handler
{

    public static class AbsoluteHolidayFileHandler
    {
        /// <summary>
        /// Default number of days between two web checks of the same holiday file, used by the
        /// start-up update.
        /// </summary>
        public const int MinCheckPeriodDays = 7;

        /// <summary>
        /// Set only when copying a downloaded file fails; every other outcome of UpdateLocalFile
        /// leaves it null.
        /// </summary>
        public static String ErrorText { get; set; }

        public static string HolidaysAbsoluteFilePattern = "Holidays_jjjj_ccc.txt";

        private const string SubFolder = "Countries";

        private const string DateTag = "#Date";

        /// <summary>
        /// Log with one line per holiday file name followed by the day of its last check; the two
        /// check-date methods below read and rewrite it.
        /// </summary>
        private const string LastNewAbsoluteHolFileCheckDateFn = "C1_LastNewAbsoluteHolFileCheckDates.txt";

        /// <summary>
        /// Vergleicht die aus dem Web geholte Feiertagsdatei mit der lokalen Datei im Unterverzeichnis Countries.
        /// Wenn die Datei aus dem Web neuer ist, ersetzt sie die lokale Datei.
        /// </summary>
        /// <param name="pMinDays"> >0: nur prüfen, wenn seit der letzten Prüfung mehr als pMinDays Tage vergangen sind</param>
        public static bool UpdateLocalFile(string pCountryShortcut, int pYear, int pMinDays)
        {

            // Returns true when the check is skipped because it ran recently, or when a newer file
            // was copied. Returns false when the download fails, the copy fails, or the web file
            // is not newer than the local one.
            bool okay = false;
            ErrorText = null;


            //Ursprungsdatei
            string absHolFileName = GetFileName(pCountryShortcut, pYear);

            DateTime lastNewAbsoluteHolFileCheckdate = DateTime.MinValue;

            if (pMinDays > 0)
            {

                lastNewAbsoluteHolFileCheckdate = GetLastNewAbsoluteHolfileCheckdate(pYear, pCountryShortcut);

                // With pMinDays 7 and a last check 5 days ago, TotalDays is 5 and the method
                // returns true without downloading. When no check was ever logged the date stays
                // MinValue, and the span exceeds any pMinDays.
                TimeSpan ts = (Global.Today - lastNewAbsoluteHolFileCheckdate);
                if (ts.TotalDays <= pMinDays)
                    return true;
            }
            // hier befindet sich die aktuellste Datei
            string inetAbsHolFilepath = TG.get("Gen_ApplUrl") + "/Countries/" + absHolFileName;


            // hierher kommt sie nach dem Laden aus dem Web



            string tempAbsHolFilepath = Path.Combine(Path.GetTempPath(), absHolFileName);   // --> Temporäre Datei




            // The download lands in the temp folder, so the local copy is replaced only after the
            // result is Ok and the dates have been compared.
            Util.InternetResult res = Util.DownLoadFilePlus(inetAbsHolFilepath, tempAbsHolFilepath);
            if (res == Util.InternetResult.Ok)
            {

                DateTime newLastModificationDate = GetModificationDate(tempAbsHolFilepath);

                // A downloaded file without a "#Date" line yields MinValue. Turning that into
                // MaxValue makes it count as newer than any local file, so it is always copied.
                if (newLastModificationDate.Date == DateTime.MinValue.Date)
                    newLastModificationDate = DateTime.MaxValue.Date;  // niedriges Datum wird überschrieben

                // With no local file this stays MinValue, so any dated download is copied.
                DateTime lastModificationDate = DateTime.MinValue.Date;

                string newAbsHolFolder = Path.Combine(Global.ApplDir, SubFolder);
                if (!Directory.Exists(newAbsHolFolder))
                    Directory.CreateDirectory(newAbsHolFolder);

                string newAbsHolFilepath = Path.Combine(newAbsHolFolder, absHolFileName);
                if (File.Exists(newAbsHolFilepath))
                    lastModificationDate = GetModificationDate(newAbsHolFilepath);

                // With equal dates the local file is kept and okay stays false without ErrorText,
                // so the caller shows no warning for an unchanged file.
                if (newLastModificationDate > lastModificationDate)
                {



                    try
                    {
                        // The last argument true lets the copy overwrite an existing local file.
                        File.Copy(tempAbsHolFilepath, newAbsHolFilepath, true);
                        okay = true;
                    }

                    catch (Exception)
                    {
                        ErrorText = string.Format("Copy to {0} failed.", newAbsHolFilepath);
                        okay = false;
                    }
                }
            }
            else
                okay = false;

            // if there are no new absolute holiday files, this has to be protocolled too; a failed
            // connection or copy is not, so the next start tries again
            if ((res == Util.InternetResult.Ok || res == Util.InternetResult.UrlNotFound) && ErrorText == null)
                WriteLastNewAbsoluteHolFileCheckDate(absHolFileName);

            return okay;
        }





        /// <summary>
        /// Bei Kalenderstart Feiertagsdateien des aktuellen Jahres und des nächsten Jahres zu holen
        /// </summary>
        public static void UpdateAbsoluteHolidayFilesCurAndNextYear()
        {
            // Each call resets ErrorText, so it is checked right after its own call, before the
            // next year's update overwrites it. Each year has its own file name and therefore its
            // own check date in the log.
            bool okay = UpdateLocalFile(Global.BasicSetup.CountryShortcut, Global.Today.Year, MinCheckPeriodDays);

            if (okay == false && ErrorText != null)
                Util.WarningMsgBox(ErrorText);

            okay = UpdateLocalFile(Global.BasicSetup.CountryShortcut, Global.Today.Year + 1, MinCheckPeriodDays);

            if (okay == false && ErrorText != null)
                Util.WarningMsgBox(ErrorText);
        }


        public static List<String> GetContent(string pCountryShortcut, int pYear)
        {

            return Util.GetTextFileLines(Path.Combine(Path.Combine(Global.ApplDir, SubFolder), GetFileName(pCountryShortcut, pYear)), Util.TextFileReadMode.ValidLinesOnly);
        }



        public static string GetFileName(string pCountryShortcut, int pYear)
        {
            // Example: with country "XX" and year 2030 the pattern gives "Holidays_2030_XX.txt";
            // this name is also the key in the check-date log.
            return HolidaysAbsoluteFilePattern.Replace("jjjj", pYear.ToString()).Replace("ccc", pCountryShortcut);
        }

        // Um zu protokollieren, wann zuletzt nach einer neuen Ausgabe der angegebenen Datei
        // im Web nachgeguckt wurde
        public static bool WriteLastNewAbsoluteHolFileCheckDate(string pFileName)
        {
            string filepath = Path.Combine(Global.ApplDir, LastNewAbsoluteHolFileCheckDateFn);

            // When lines is null, the rewritten log holds only the new entry.
            List<string> lines = Util.GetTextFileLines(filepath, Util.TextFileReadMode.AllLines);

            var sb = new StringBuilder();
            bool found = false;
            if (lines != null)
            {
                foreach (string line in lines)
                {
                    // Every line whose trimmed text starts with the file name is replaced by an
                    // entry dated today; all other lines are copied unchanged. Each entry is two
                    // spaces, the name, two spaces, and today's short date in the current culture.
                    if (!line.Trim().StartsWith(pFileName))
                        sb.AppendLine(line);
                    else
                    {
                        sb.AppendLine(string.Format("  {0}  {1}", pFileName, Global.Today.ToString("d")));
                        found = true;
                    }
                }
            }

            if (!found)
                sb.AppendLine(string.Format("  {0}  {1}", pFileName, Global.Today.ToString("d")));

            // The whole log is rewritten in Unicode encoding.
            Util.Result res = Util.WriteToTextFile(filepath, Util.FileWriteMode.Overwrite, Encoding.Unicode, sb.ToString());
            return (res == Util.Result.Ok);
        }

        /// <summary>
        /// Returns the logged date for this year's and country's file, or MinValue when no line
        /// matches. If several lines match, the last one wins, and a date that fails to parse sets
        /// MinValue because TryParse assigns the default on failure.
        /// </summary>
        private static DateTime GetLastNewAbsoluteHolfileCheckdate(int pYear, string pCountryShortcut)
        {
            DateTime lastCheckDate = DateTime.MinValue;

            string filepath = Path.Combine(Global.ApplDir, LastNewAbsoluteHolFileCheckDateFn);

            string holFileName = AbsoluteHolidayFileHandler.GetFileName(pCountryShortcut, pYear);


            List<string> lines = Util.GetTextFileLines(filepath, Util.TextFileReadMode.AllLines);
            if (lines != null)
            {
                foreach (string line in lines)
                {
                    string lin = line.Trim();
                    if (lin.StartsWith(holFileName))
                    {
                        // The text after the name was written with ToString("d") and is read back
                        // by TryParse in the current culture, so writing and reading need the same
                        // culture settings.
                        string lastChangeDateString = lin.Substring(holFileName.Length).Trim();
                        DateTime.TryParse(lastChangeDateString, out lastCheckDate);
                    }
                }
            }
            return lastCheckDate;
        }

        /// <summary>
        /// Takes the first trimmed line starting with "#Date" and parses the rest of that line with
        /// Util.ParseDateEuropean; a file without such a line gives MinValue.Date.
        /// </summary>
        static DateTime GetModificationDate(string pAbsHolFilepath)
        {
            DateTime retDateTime = DateTime.MinValue.Date;

            List<string> lines = Util.GetTextFileLines(pAbsHolFilepath, Util.TextFileReadMode.AllLines);

            foreach (string line in lines)
            {
                string l = line.Trim();
                if (l.StartsWith(DateTag))
                {
                    retDateTime = Util.ParseDateEuropean(l.Substring(DateTag.Length));
                    break;
                }
            }

            return retDateTime;

        }
    }
}
