/*
 * Reads a country description text and extracts sections introduced by tag lines: the country
 * name, the state list, the holiday table and language texts. The text is fetched from the
 * application's web address or, failing that, from an embedded resource. Prepare loads the lines
 * into static state that every getter shares, so it must succeed before the other calls.
 * GetStateNames fills the state shortcut table that GetTexts and GetLanToken use to pick
 * state-specific tags. Each getter rescans all lines from the start, skips comment and blank
 * lines, and leaves line number, field index and error text in static fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using PrivoVan;
using Calendar1.Entities;
using Calendar1.Utilities;
using Calendar1.Data;

namespace Calendar1.Handler
{
    public static class CountryFileParser
    {
        /// <summary>
        /// The Tokens in the country description.
        /// </summary>
        public const string COUNTRY_NAME_TAG = "#Country";
        public const string STATE_NAMES_TAG = "#States";
        public const string HOLIDAY_DESCR_TAG = "#Holidays";
        public const string MONTH_NAMES_TAG = "#MonthNames";
        public const string MONTH_SHORTNAMES_TAG = "#MonthShortNames";
        public const string DAY_NAMES_TAG = "#DayNames";
        public const string DAY_SHORTNAMES_TAG = "#DayShortNames";
        public const string Lang_BeforeXDays_TAG = "#LangBeforeXDays";
        public const string Lang_InXDays_TAG = "#LangInXDays";
        public const string Lang_Yesterday_TAG = "#LangYesterday";
        public const string Lang_Today_TAG = "#LangToday";
        public const string Lang_Tomorrow_TAG = "#LangTomorrow";
        public const string Lang_DontForget_TAG = "#LangDontForget";
        public const string Lang_BirthdayOf_TAG = "#LangBirthday";
        public const string Lang_BeginSC_TAG = "#LangBeginSC";
        public const string Lang_EndSC_TAG = "#LangEndSC";
        public const string Lang_GroupSC_TAG = "#LangGroupSC";
        public const string Lang_CalendarWeekSC_TAG = "#LangCalendarWeekSC";

        /// <summary>
        /// Path of the loaded text; GetCountryName compares it with its argument to decide whether
        /// Prepare must run again.
        /// </summary>
        private static string _filePath = null;

        /// <summary>
        /// Lines of the loaded text; null until Prepare finds content.
        /// </summary>
        private static string[] _lines = null;

        /// <summary>
        /// State shortcuts in file order, filled by GetStateNames. Global.BasicSetup.StateIndex
        /// indexes this array when GetTexts and GetLanToken test a state-specific tag.
        /// </summary>
        private static string[] _stateShortcuts;

        /// <summary>
        /// Names of HolidayDescr.ModusEn as given by Enum.GetNames. ParseHolidDescr compares
        /// upper-cased tokens against them to find where a holiday name ends.
        /// </summary>
        private static List<string> _modiLis;

        /// <summary>
        /// Position of the line last visited in the current scan, counting comment lines. For
        /// downloaded text, empty lines were removed by the split and are not counted.
        /// </summary>
        private static int _lineNbr;
        /// <summary>
        /// Token index that ParseHolidDescr is examining; after a failure it points at the
        /// offending field.
        /// </summary>
        private static int _fieldIdx;

        /// <summary>
        /// Collects error messages for HasError and ErrorText. It is created by Prepare or
        /// PrepareOld, so those properties need one of them to have run.
        /// </summary>
        private static StringBuilder _errorSb;
        /// <summary>
        /// Reason for the last ParseHolidDescr failure; GetHolidayDescriptions copies it into
        /// _errorSb.
        /// </summary>
        private static string _errorDetail;

        public static bool IsReady
        {
            get { return _lines != null && _lines.Length > 0; }
        }

        public static int LineNbr
        {
            get { return _lineNbr; }

        }

        public static int FieldIdx
        {
            get { return _fieldIdx; }
        }

        public static string ErrorText
        {
            get { return _errorSb.ToString(); }
        }

        public static bool HasError
        {
            get { return _errorSb.Length > 0; }
        }

        public static bool Prepare(string pFilePath)
        {
            _filePath = pFilePath;
            _errorSb = new StringBuilder();
            _lines = null;
            // The file is looked up under a Countries folder below the URL from the Gen_ApplUrl
            // text.
            string url = string.Format("{0}/Countries/{1}", TG.get("Gen_ApplUrl"), pFilePath);
            string content = Util.DownLoadStringPlus(url);
            if (!string.IsNullOrEmpty(content))
            {
               // Splitting on both CR and LF and dropping empty entries turns CRLF endings into
               // single lines without blank entries between them.
               _lines = content.Split(new[] { '\n', '\r', }, StringSplitOptions.RemoveEmptyEntries);
            }

            if (_lines == null || _lines.Length == 0)
            {
                // The embedded resource is used when the download returned nothing or only line
                // breaks.
                _lines = Util.GetTextResource("Resources/" + pFilePath);
            }

            if (_lines == null)
            {
                // Only a null resource result is recorded as an error. An empty array makes
                // Prepare return false with no error text.
                _errorSb.Append(Util.ErrorText);
            }

            // get all modi, eg. "Easter" ==> [ "EASTER", "ADVENT", etc]
            _modiLis = Enum.GetNames(typeof(HolidayDescr.ModusEn)).ToList();

            return _lines != null && _lines.Length > 0;
        }
        public static bool PrepareOld(string pFilePath)
        {
            _filePath = pFilePath;
            _lines = Util.GetTextResource("Resources/" + pFilePath);
            _errorSb = new StringBuilder();
            if (_lines == null)
            {
                _errorSb.Append(Util.ErrorText);
            }
            // get all modi, eg. "Easter" ==> [ "EASTER", "ADVENT", etc]
            _modiLis = Enum.GetNames(typeof(HolidayDescr.ModusEn)).ToList();

            return _lines != null && _lines.Length > 0;
        }

        public static string GetCountryName(string pFilePath)
        {
            // Loading happens again only for a different path or when nothing is loaded; if
            // Prepare fails, null is returned.
            if ((_filePath != pFilePath || !IsReady) && !Prepare(pFilePath))
                return null;

            string country = null;
            bool countryFound = false;
            foreach(string s1 in _lines )
            {
                string s = s1.Trim();
                if (IsCommentLine(s) || string.IsNullOrEmpty(s))
                    continue;

                // The first non-comment line after the #Country line is the name. The tag must
                // stand alone, because the trimmed line is compared exactly.
                if (!countryFound)
                    countryFound = s == COUNTRY_NAME_TAG;
                else
                {
                    country = s;
                    break;
                }
            }

            return country;
        }

        public static string GetCountryName()
        {
            if (IsReady)
                return GetCountryName(_filePath);

            return null;
        }

        public static List<string> GetStateNames()
        {
            if (!IsReady)
               return null;

            List<string> names = new List<string>();
            List<string> shorts = new List<string>();
            bool statesFound = false;
            _lineNbr = 0;
            // Section lines have the form "SHORT Name words // comment", e.g. "NW
            // Nordrhein-Westfalen // x" gives shortcut "NW" and name "Nordrhein-Westfalen". Lines
            // with only one token are skipped.
            foreach (string s1 in _lines)
            {
                _lineNbr++;
                string s = s1.Trim();
                if (IsCommentLine(s) || string.IsNullOrEmpty(s))
                    continue;

                if (!statesFound)
                    statesFound = s == STATE_NAMES_TAG;
                else
                {
                    // Any following tag line ends the state section.
                    if (s.StartsWith("#"))
                        break;

                    string[] tokens = s.Split(new[] { ' ' },StringSplitOptions.RemoveEmptyEntries);
                    if (tokens.Length > 1)
                    {
                        shorts.Add(tokens[0]);

                        // separate delimiters could be in name, eg. "Nordrhein-Westfalen  // comment"
                        // ==> combine all tokens with white spaces
                        int i = 1;
                        StringBuilder sb = new StringBuilder();
                        for(; i < tokens.Length; i++)
                        {
                          if (tokens[i].StartsWith("//"))
                            break;

                          sb.Append(" " + tokens[i]);
                        }
                        names.Add(sb.ToString().Trim());
                    }
                }

            }

            // store shortcuts 
            _stateShortcuts = shorts.ToArray(); ;

            return names;
        }

        public static string[] GetStateShortCuts()
        {
            return _stateShortcuts;
        }

        /// <summary>
        /// Returns one HolidayDescr per valid line of the #Holidays section. A bad line is logged
        /// with its line number and skipped, so the list can be partial while HasError is true. The
        /// result is null when nothing is loaded.
        /// </summary>
        public static List<HolidayDescr> GetHolidayDescriptions()
        {
            if (!IsReady)
                return null;

            List<HolidayDescr> holids = new List<HolidayDescr>();

            bool holidaysFound = false;
            _lineNbr = 0;
            // Clearing drops any message left by Prepare, so ErrorText afterwards describes only
            // this holiday scan.
            _errorSb.Clear();
            string currentHoliday = string.Empty;

                foreach (string s1 in _lines)
            {
                _lineNbr++;
                string s = s1.Trim();
                if (IsCommentLine(s) || string.IsNullOrEmpty(s))
                    continue;

                // A line ending in '>' starts a split line. Its '>' characters become spaces and
                // it is prefixed to the next non-comment line, so "Long Name>" followed by "rest"
                // parses as "Long Name rest". The joining happens before the tag check.
                if (s.EndsWith(">"))    // >>>>>
                {
                    currentHoliday = s.Replace(">", " ");
                    continue;
                }
                else if (currentHoliday.Length > 0)
                {
                    s = currentHoliday + s;
                    currentHoliday = string.Empty;
                }


                if (!holidaysFound)
                    holidaysFound = s == HOLIDAY_DESCR_TAG;
                else
                {
                    // The next tag line closes the section; an empty section is reported as an
                    // error.
                    if (s.StartsWith("#"))
                    {
                        if (holids.Count == 0)
                            _errorSb.Append("No holiday description found");
                        break;
                    }

                    HolidayDescr hd = ParseHolidDescr(s);
                    if (hd != null)
                        holids.Add(hd);
                    else
                    {
                        // The file header is written once, before the first line error.
                        if (_errorSb.Length == 0)
                            _errorSb.AppendLine("  Country file [" + _filePath + "]:");
                        _errorSb.AppendLine("  Error in line [" + _lineNbr.ToString() + "]: " + _errorDetail);
                    }
                }

            }

            return holids;

        }

        /// <summary>
        /// Field order is: name words, modus, day or offset, month, free level, priority, then an
        /// optional shortcut and an optional info token. The name is every token before the first
        /// one that matches a modus name case-insensitively. On failure it returns null and leaves
        /// the reason in _errorDetail.
        /// </summary>
        private static HolidayDescr ParseHolidDescr(string pL)
        {
            _errorDetail = string.Empty;
            bool ok = false;

            // split to words 
            string[] toks = pL.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

            // identify the modus and take the name words before
            // name can have several spaces between words
            _fieldIdx = 0;
            StringBuilder sb = new StringBuilder();
            while (_fieldIdx != toks.Length && !_modiLis.Contains(toks[_fieldIdx].ToUpper()))
            {
                sb.Append(toks[_fieldIdx]);
                sb.Append(" ");
                _fieldIdx++;
            }
            if (_fieldIdx == toks.Length)
            {
                _errorDetail = string.Format("Missing 'Modus' field in holiday description line {0}! {1}", _lineNbr,AllowedModiStr());
                return null;
            }
            // At least five tokens are needed from the modus on: modus, day or offset, month, free
            // level and priority. The expression adds one to that count before testing it against
            // six.
            if (toks.Length - _fieldIdx + 1 < 6)  // from 'modi'-field
            {
                _errorDetail = string.Format("Number of fields({0}) in line {1} is too small", toks.Length - _fieldIdx + 1, _lineNbr) ;
                return null;
            }

            string name = sb.ToString().Trim();
            // Underscores allow a name to be written as a single token, e.g. "Day_One" becomes
            // "Day One".
            name = name.Replace("_", " "); // replace underscrore by space


            HolidayDescr.ModusEn modus;
            // The token has already matched a modus name; here it is converted to the enum value.
            ok = Enum.TryParse<HolidayDescr.ModusEn>(toks[_fieldIdx].ToUpper(), out modus);
            if (!ok)
            {
                _errorDetail = name + ": Wrong Modus, " + AllowedModiStr();
                return null;
            }


            _fieldIdx++;
            int dayOrOffs;
            ok = int.TryParse(toks[_fieldIdx], out dayOrOffs);
            if (!ok)
            {
               _errorDetail = name +  ":  field is not a number.";
               return null;
            }

            _fieldIdx++;
            int mm;
            // A month token starting with '-' means no month and is stored as -1; any other month
            // must be 1 to 12.
            if (toks[_fieldIdx].StartsWith("-"))
                mm = -1;
            else
            {
                ok = int.TryParse(toks[_fieldIdx], out mm);
                if (!ok || mm < 1 || mm > 12)
                {
                    _errorDetail = name + ": Wrong month number !";
                    return null;
                }
            }
            _fieldIdx++;
            HolidayFreeLevelEn FreeLevel;
            // F, H and W choose full, half or work day. Any other token means not free, and no
            // error is raised.
            switch (toks[_fieldIdx].ToUpper())
            {
                case "F":
                    FreeLevel = HolidayFreeLevelEn.Full;
                    break;
                case "H":
                    FreeLevel = HolidayFreeLevelEn.Half;
                    break;
                case "W":
                    FreeLevel = HolidayFreeLevelEn.WorkDay;
                    break;
                default:
                    FreeLevel = HolidayFreeLevelEn.No;
                    break;
            }

            _fieldIdx++;
            int pr;
            ok = int.TryParse(toks[_fieldIdx], out pr);
            if (!ok || pr < 1 || pr > 3)
            {
                _errorDetail = name + ": Priority must be between 1 and 3 !";
                return null;
            }
            // Priorities 1 to 3 map to enum values 0 to 2, e.g. 2 becomes (HolidayPriorityEn)1.
            HolidayPriorityEn priority = (HolidayPriorityEn)(pr - 1);

            // The shortcut and info are single optional tokens. Tokens after the info token are
            // ignored.
            string shorty = string.Empty;
            _fieldIdx++;
            if (_fieldIdx < toks.Length)
                shorty = toks[_fieldIdx];

            string info = null;
            _fieldIdx++;
            if (_fieldIdx < toks.Length)
                info = toks[_fieldIdx];


            return new HolidayDescr(name, modus, dayOrOffs, mm, FreeLevel, priority, shorty, info);
        }

        /// <summary>
        /// Builds the hint shown in modus errors, e.g. "Allowed modi: [ A | B]", listing the names
        /// in enum order.
        /// </summary>
        private static string AllowedModiStr()
        {
          StringBuilder sb = new StringBuilder("Allowed modi: [ ");
          foreach(string mod in _modiLis)
          {
            sb.Append(mod);
            if (mod != _modiLis.Last())
              sb.Append(" | ");
          }
          sb.Append("]");
          return sb.ToString();
        }
        /// <summary>
        /// Returns the non-comment lines after the tag, up to the next line starting with '#'. A
        /// tag line with extra text, e.g. "#DayNames NW", counts only when that text equals the
        /// selected state's shortcut. A bare tag line always counts. Tags match by prefix, and an
        /// array is returned even when the tag is absent.
        /// </summary>
        public static string[] GetTexts(string pTagName)
        {
            if (!IsReady)
                return null;

            List<string> texts = new List<string>();

            bool tagFound = false;
            _lineNbr = 0;
            foreach (string s1 in _lines)
            {
                _lineNbr++;
                string s = s1.Trim();
                if (IsCommentLine(s) || string.IsNullOrEmpty(s))
                    continue;

                if (!tagFound)
                {
                    tagFound = s.StartsWith(pTagName);
                    // one string supplied also
                    if (tagFound && s.Length > pTagName.Length)
                    {
                        tagFound = false;
                        string shortCut = s.Substring(pTagName.Length).Trim();
                        // A state index outside the shortcut table means no state-specific tag
                        // line can match.
                        if (Global.BasicSetup.StateIndex >= 0 && Global.BasicSetup.StateIndex < _stateShortcuts.Length)
                        {
                            tagFound = (shortCut == _stateShortcuts[Global.BasicSetup.StateIndex]);
                        }
                    }
                }
                else
                {
                    if (s.StartsWith("#"))
                        break;

                    texts.Add(s);
                }

            }

            return texts.ToArray();
        }

        /// <summary>
        /// Uses the same tag selection as GetTexts but returns only the first non-comment line
        /// after the tag, even when it starts with '#'. It returns null when no tag matches.
        /// </summary>
        public static string GetLanToken(string pTagName)
        {
            if (!IsReady)
                return null;

            string text = null;

            bool tagFound = false;
            _lineNbr = 0;
            foreach (string s1 in _lines)
            {
                _lineNbr++;
                string s = s1.Trim();
                if (IsCommentLine(s) || string.IsNullOrEmpty(s))
                    continue;

                if (!tagFound)
                {
                    tagFound = s.StartsWith(pTagName);
                    // one string supplied also
                    if (tagFound && s.Length > pTagName.Length)
                    {
                        tagFound = false;
                        string shortCut = s.Substring(pTagName.Length).Trim();
                        if (Global.BasicSetup.StateIndex >=0 && Global.BasicSetup.StateIndex < _stateShortcuts.Length)
                        {
                            tagFound = (shortCut == _stateShortcuts[Global.BasicSetup.StateIndex]);
                        }
                    }
                }
                else
                {
                    text = s;
                    break;
                }

            }

            return text;
        }

        #region Private Helpers
        /// <summary>
        /// A line is a comment if it starts with // or !, or is empty
        /// </summary>
        /// <param name="lt">Current line.</param>
        /// <returns>True if comment.</returns>
        private static bool IsCommentLine(String lt)
        {
            return lt.StartsWith("//") || lt.StartsWith("!") || string.IsNullOrEmpty(lt);
        }
        #endregion

    }
}
