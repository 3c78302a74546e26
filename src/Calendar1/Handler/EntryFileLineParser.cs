/*
 * Turns single lines of a calendar entry file into Group and Entry objects, using static state
 * shared by all calls. Init runs first: it sets the comma-separated filter terms and clears Error
 * and TTInfoOccurred. After that, a failed parse returns null and leaves its message in Error, and
 * LineFilteredOut marks a line that the filter dropped. ParseEntryLine sends lines of birthday
 * groups to the birthday parser and all other lines to the appointment parser, which hands lines
 * shaped like TT-info lines to ParseTTInfoLine. A line may end with a "#*" control section holding
 * Alarm and TM values and with a "# " comment; both are cut off before the date and text are read.
 */
using System;
using System.Text;

using Calendar1.Constants;
using Calendar1.Entities;
using Calendar1.Data;
using Calendar1.Utilities;

namespace Calendar1.Handler {
   internal class EntryFileLineParser {

      /// <summary>
      /// The tag includes the space, so the "#*" and "#|" tags are never taken for a comment by
      /// GetComment.
      /// </summary>
      public const string CommentTag = "# ";
      public const string CtrlStrTag = "#*";
      public const string NewLineTag = "#|";
      public const string Link_ClickTT_Tag = "#Link.click-tt";
      public const string Link_MyTischtennis_Tag = "#Link.mytischtennis";
      public const string CommentSeparator = "§§";

      /// <summary>
      /// Upper bound for the age number that may follow a birth date; an accepted age is subtracted
      /// from the date's year.
      /// </summary>
      public const int MaxPlausibleAge = 1000;

      /// <summary>
      /// Null when no filter was given, which turns filtering off in both parsers; otherwise the
      /// filter terms, where a leading "!" marks a term that excludes lines.
      /// </summary>
      static string[] _filterStrs;
      static string _userGroupName;
      /// <summary>
      /// Message of the last failure. Init and ParseGroupLine clear it, but ParseEntryLine does
      /// not.
      /// </summary>
      public static string Error;
      public static bool TTInfoOccurred;
      /// <summary>
      /// Reset on every ParseEntryLine call, so a null result caused by the filter can be told
      /// apart from a null result caused by an error.
      /// </summary>
      public static bool LineFilteredOut;

      /// <summary>
      /// These two flags are set by ParseTerminLine on date, time or alarm errors, so that
      /// ParseEntryLine skips the birthday retry and keeps the real message.
      /// </summary>
      static bool _timeRangeParseError;
      static bool _controlTagParseError;


      /// <summary>
      /// Quotes are removed and the text is split on commas, dropping empty parts;
      /// "\"sport\",!abgesagt" becomes ["sport", "!abgesagt"].
      /// </summary>
      public static void Init(string pFilterStr, string pUserGroupName) {
          Error = string.Empty;
          TTInfoOccurred = false;
          _filterStrs = (!string.IsNullOrEmpty(pFilterStr))
                          ? pFilterStr.Replace("\"", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                          : null;
         _userGroupName = pUserGroupName;
      }

      public static void Init(string pFilterStr) {
          Init(pFilterStr, null);
      }

      /// <summary>
      /// Strips leading and trailing dashes and trims what is left to get the name, so "--- Verein
      /// ---" gives "Verein"; the result is always a group of kind Termin.
      /// </summary>
      public static Group ParseGroupLine(string pLine, bool IsPublic) {
         Error = string.Empty;
         int i = 0;
         // The first scan stops one character before the end and the second stops at index 0. For
         // an all-dash line such as "------", this gives i = 5 and j = 0, so j < i and the name
         // stays empty.
         for (; i < pLine.Length - 1
                 && pLine[i] == '-'; i++) ;
         int j = pLine.Length - 1;
         for (; j > 0
                 && pLine[j] == '-'; j--) ;
         string name = string.Empty;
         if (j >= i)
            name = pLine.Substring(i, j - i + 1).Trim();
         if (string.IsNullOrEmpty(name)) {
            Error = "Group headline without group name !";
            return null;
         }



         return (name != string.Empty)
                   ? new Group(name, Group.Kinds.Termin, IsPublic)
                   : null;
      }

      /// <summary>
      /// In a non-birthday group, a line rejected without a time-range or control-tag error is
      /// retried as a birthday line only to produce a better message; the birthday entry is thrown
      /// away and null is still returned.
      /// </summary>
      public static Entry ParseEntryLine(string pLine, Group pGroup) {
         Entry retVal;
         LineFilteredOut = false;

         if (pGroup.Kind == Group.Kinds.Birthday) {
            retVal = ParseBirthdayLine(pLine, pGroup);
         }
         else {  // normale  Terminzeile
            _timeRangeParseError = false;
            _controlTagParseError = false;
            retVal = ParseTerminLine(pLine, pGroup);
            if (retVal == null && !_timeRangeParseError && !_controlTagParseError) {
               Entry birthDayLine = ParseBirthdayLine(pLine, pGroup);
               if (birthDayLine != null)
                  Error = "Geburtstag in Termingruppe ? (Fehlt das \"" + Consts.BirthDayGroupSign + ":\" vor dem Gruppennamen?)";
            }
         }
         return (retVal);
      }

      /// <summary>
      /// Each branch tries one property in turn. GetPropertyValueOneOnly returns an empty string
      /// unless the line holds exactly one "name=value" pair whose name starts with the given
      /// prefix, so only the first matching branch applies and empty values are ignored.
      /// </summary>
      public static void ParseGroupPropertyLine(string pLine, Group pGroup) {
         string v;

         if ((v = GetPropertyValueOneOnly("Autor", pLine)) != String.Empty) {
            pGroup.Author = v;
            // The group counts as own when the author equals the current Windows login name.
            pGroup.IsOwn = (v == Environment.UserName);
         }
         else if ((v = GetPropertyValueOneOnly("Freigabe", pLine)) != String.Empty)
            pGroup.IsShared = (v == "1");
         else if ((v = GetPropertyValueOneOnly("Farbe", pLine)) != String.Empty) {
            int cIdx;

            var success = Int32.TryParse(v, out cIdx);
            // Color indices outside the Consts color arrays are ignored silently.
            if (success && cIdx >= 0 && cIdx < Consts.GroupFgColors.Length)
               pGroup.GroupFgColorIdx = cIdx;
         }
         else if ((v = GetPropertyValueOneOnly("HgFarbe", pLine)) != String.Empty) {
            int cIdx;
            var success = Int32.TryParse(v, out cIdx);
            if (success && cIdx >= 0 && cIdx < Consts.GroupBgColors.Length)
               pGroup.GroupBgColorIdx = cIdx;
         }
         else if ((v = GetPropertyValueOneOnly("Fett", pLine))!= String.Empty) {
            pGroup.IsBold = (v == "1");
         }
         else if ((v = GetPropertyValueOneOnly("A*larm", pLine))!= String.Empty) {
             int n;
             var success = Int32.TryParse(v, out n);
             if (success) {
                 pGroup.AlarmLevel = n;
             }
         }
         else if ((v = GetPropertyValueOneOnly("TM", pLine)) != String.Empty) {
             int i;
             var success = Int32.TryParse(v, out i);
             // Accepted range is 0 up to and including the NotSet value.
             if (success && i >= 0 && i <= (int)Consts.TM.NotSet)
                     pGroup.TextmarkerValue = (Consts.TM)i;
         }
      }

      /// <summary>
      /// Leading whitespace is allowed; a null line counts as no group line.
      /// </summary>
      public static bool IsGroupLine(string pLine) {
         return (pLine != null && pLine.Trim().StartsWith("---"));
      }

      #region Birthday Lines
      /// <summary>
      /// Here the filter is applied to the whole raw line, while appointment lines are filtered on
      /// their final text.
      /// </summary>
      static Entry ParseBirthdayLine(string pLine, Group pGroup) {
         if (_filterStrs != null && !MatchesFilter(pLine)) {
            LineFilteredOut = true;
            return null;
         }
         var bDate = DateTime.MinValue;
         var alarm = Reminding.LevelNotSet;
         var span = (int)Consts.TM.NotSet;
         #region Control Tag
         var controlStr = GetControlStr(pLine);
         if (!string.IsNullOrEmpty(controlStr)) {
            var i = pLine.IndexOf(CtrlStrTag);
            if (i >= 0)
               pLine = pLine.Substring(0, i).Trim();
            var toks = controlStr.Split(new[] { '=', ' ' }, StringSplitOptions.RemoveEmptyEntries);

            var v = GetPropertyValue("A*larm", toks);
            if (!string.IsNullOrEmpty(v)) {
                int n;
                var success = Int32.TryParse(v, out n);
                // An alarm value out of range sets Error and the flag, but the entry is still
                // built with the alarm unset.
                if (success && n >= Reminding.LevelNever && n <= Reminding.MaxLevel) {
                    alarm = n;
                } else {
                    Error = "Invalid count of days for a reminder (" + n + "). It has to be between 0 and " + Reminding.MaxLevel + ".";
                    _controlTagParseError = true;
                    alarm = Reminding.LevelNotSet;
                }
            }
            int tm;
            if (Int32.TryParse(GetPropertyValue("TM", toks), out tm) && tm >= 0 && tm <= (int)Consts.TM.NotSet)
               span = tm;
            
         }
         #endregion

         #region Comment
         var comment = GetComment(pLine);
         if (!string.IsNullOrEmpty(comment)) {
            var i = pLine.IndexOf(CommentTag);
            if (i >= 0)
               pLine = pLine.Substring(0, i).Trim();
         }
         #endregion

         #region Geburtsdatum
         // Takes the first token that DateTime.TryParse accepts in the current culture. If the
         // next token is an integer from 0 to MaxPlausibleAge, it is read as the age on that date:
         // "12.03.2020 30 Max" gives the birth date 12.03.1990. A date in the last position is
         // taken as it stands, and a date followed by any other token is rejected.
         var toks1 = pLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);   // erstes  DateTime  suchen
         var isDateOk = false;
         for (var i = 0; i < toks1.Length; i++) {
            var tok = toks1[i];
            isDateOk = DateTime.TryParse(tok, out bDate);
            if (isDateOk) {
               // The date and age tokens are removed from the line, so the text that remains
               // becomes the entry name.
               pLine = pLine.Replace(tok, "");
               if (i >= toks1.Length - 1)
                  break;
               int age;
               var tok2 = toks1[i + 1];
               var isAgeOk = false;
               if (int.TryParse(tok2, out age) && age >= 0 && age <= MaxPlausibleAge) {
                  isAgeOk = true;
                  bDate = bDate.AddYears(-age);
                  pLine = pLine.Replace(tok2, "");
               }
               if (isAgeOk)
                  break;
               Error = TG.get("Noee_msg_UnPlausibleAge");
               return null;
            }
         }
         if (!isDateOk) {
            Error = TG.get("Noee_msg_DateParseError");
            return null;
         }

         // Checked after the age is subtracted, so only the computed birth date has to lie in the
         // past.
         if (bDate.Date > DateTime.Now.Date) {
            Error = TG.get("Noee_msg_BirthdayInFuture");
            return null;
         }
         #endregion

         var e = new Entry(pGroup, bDate.Date, DateTime.MinValue, pLine.Trim(), comment, alarm, (Consts.TM)span);
         return (e);
      }
      #endregion

      #region Normal Entry Lines
      /// <summary>
      /// The expected form is a start date, an optional time, an optional end date with an optional
      /// time, and then text. "12.03.2024 10.00 - 14.03.2024 18.00 Urlaub" yields start "12.03.2024
      /// 10:00:01", end "14.03.2024 18:00:01" and text "Urlaub".
      /// </summary>
      static Entry ParseTerminLine(string pLine, Group pGroup) {
         if (IsTTInfoLine(pLine)) {
            TTInfoOccurred = true;
            return ParseTTInfoLine(pLine, pGroup);
         }
         var pStart = DateTime.MinValue;
         var pEnd = DateTime.MinValue;
         var alarm = Reminding.LevelNotSet;
         var span = (int)Consts.TM.NotSet;
         #region Control Tag
         var controlStr = GetControlStr(pLine);
         if (!string.IsNullOrEmpty(controlStr)) {
            var i = pLine.IndexOf(CtrlStrTag);
            if (i >= 0)
               pLine = pLine.Substring(0, i).Trim();
            var toks = controlStr.Split(new[] { '=', ' ' }, StringSplitOptions.RemoveEmptyEntries);

            var v = GetPropertyValue("A*larm", toks);
            if (!string.IsNullOrEmpty(v)) {
                int n;
                var success = Int32.TryParse(v, out n);
                if (success && n >= Reminding.LevelNever && n <= Reminding.MaxLevel) {
                    alarm = n;
                } else {
                    Error = "Ungültige  Anzahl Tage für Erinnerung (" + n + "). Diese muss zwischen 0 und " + Reminding.MaxLevel + " liegen.";
                    _controlTagParseError = true;
                    return null;
                }
            }
            int tm;
            if (Int32.TryParse(GetPropertyValue("TM", toks), out tm) && tm >= 0 && tm <= (int)Consts.TM.NotSet)
               span = tm;
         }
         #endregion Control Tag

         #region Comment
         var comment = GetComment(pLine);
         #endregion Comment

         #region Datum/Uhrzeit, TextMarker, Name
         // Everything from the first '#' on is dropped, which also removes the comment that was
         // read above.
         var i1 = pLine.IndexOf("#");
         if (i1 >= 0)
            pLine = pLine.Substring(0, i1).Trim();
         // '-' is a delimiter so that a dash between start and end becomes no token of its own.
         char[] DelimsChars = {' ', '-', '\t'};
         var toks1 = pLine.Split((DelimsChars), StringSplitOptions.RemoveEmptyEntries);
         var len = toks1.Length;
         if (!(len > 0))
            return null;
         var cnt = 0;
         var dateStr = ModDateStr(toks1[cnt]);
         if (cnt < len - 1) { // zeiten?
            var timeStr = ModTimeStr(toks1[cnt + 1]);
            if (timeStr != string.Empty) {
               cnt++;
               dateStr = dateStr + " " + timeStr;
            }
         }
         // A time, when present, is joined to the date before parsing; a missing time gives
         // midnight.
         var ok = DateTime.TryParse(dateStr, out pStart);
         if (!ok) {
            _timeRangeParseError = true;
            Error = TG.get("Noee_msg_DateTimeWrong");
            return null;
         }

         // cnt2 stores the position after the start, so tokens that only look like an end date but
         // fail to parse are counted as text again.
         var cnt2 = cnt;
         if (cnt < len - 1) {
            dateStr = ModDateStr(toks1[cnt + 1]);
            if (dateStr != string.Empty) {
               cnt++;
               if (cnt < len - 1) {
                  var timeStr = ModTimeStr(toks1[cnt + 1]);
                  if (timeStr != string.Empty) {
                     cnt++;
                     dateStr = dateStr + " " + timeStr;
                  }
               }
               ok = DateTime.TryParse(dateStr, out pEnd);
               if (ok && pEnd < pStart) {
                  _timeRangeParseError = true;
                  Error = "Endezeit muß  nach  Anfangszeit liegen !";
                  return null;
               }
            }
         }
         if (!ok)
            cnt = cnt2;

         // For each consumed token, IndexOf finds where it sits in pLine, giving the character
         // position just after the last date or time token. The text keeps its original spacing
         // and any '-' characters.
         string content = string.Empty;
         cnt++;
         if (cnt < toks1.Length) {
            var rest = toks1[cnt - 1];
            var n = 0;
            for (var k = 0; k < cnt - 1; k++)
               n = pLine.IndexOf(toks1[k], n) + toks1[k].Length;
            n = pLine.IndexOf(rest, n) + rest.Length;
            if (n >= 0)
               content = pLine.Substring(n).Trim();
         }
         // An empty text becomes the group name, and a leading "+" appends the rest to it;
         // "+Training" in group "Verein" gives "Verein Training".
         if (content == string.Empty)
            content = pGroup.Name;
         else if (content.StartsWith("+") && content.Length > 1)
            content = pGroup.Name + " " + content.Substring(1);

         // The filter checks the final text, after the group name has been filled in.
         if (_filterStrs != null && !MatchesFilter(content)) {
            LineFilteredOut = true;
            return null;
         }
         #endregion Datum/Uhrzeit, TextMarker, Name
         return new Entry(pGroup, pStart, pEnd, (content != string.Empty) ? content : pGroup.Name, comment, alarm, (Consts.TM)span);
      }

      #endregion

      #region Property-Methods

      /// <summary>
      /// Removes any "#*" and expects exactly one '=' in the line; the name match is a
      /// case-sensitive prefix test. "#* Farbe = \"3\"" returns "3".
      /// </summary>
      static string GetPropertyValueOneOnly(string pPropName, string pLine) {
         var retVal = String.Empty;
         var line = pLine.Replace(CtrlStrTag, "");
         var propToks = line.Split('=');

         if (propToks.Length != 2)
            return retVal;
         var idx = pPropName.IndexOf('*');
         var propName = idx > 0 ? pPropName.Substring(0, idx) : pPropName;
         if (!propToks[0].Trim().StartsWith(propName))
            return retVal;

         retVal = propToks[1].Replace("\"", "").Trim();
         return (retVal);
      }

      /// <summary>
      /// The tokens come from splitting the control string on '=' and spaces, so names and values
      /// are expected to alternate. The loop steps by two and stops at a name with no value after
      /// it. "Alarm=3 TM=1" gives [Alarm, 3, TM, 1], and "A*larm" returns "3". A missing name
      /// returns an empty string, which makes the TryParse calls fail.
      /// </summary>
      static string GetPropertyValue(string pPropName, string[] pCtrlToks) {
         var retVal = String.Empty;
         var idx = pPropName.IndexOf('*');
         var propName = idx > 0 ? pPropName.Substring(0, idx) : pPropName;
         for (var i = 0; i < pCtrlToks.Length; i += 2) {
            if (i >= pCtrlToks.Length - 1)
               break;
            if (pCtrlToks[i].StartsWith(propName)) {
               retVal = pCtrlToks[i + 1].Replace("\"", "").Trim();
               break;
            }
         }
         return (retVal);
      }
      #endregion Property-Methods

      #region TT-Info-Lines
      /// <summary>
      /// Recognized only by a digit first and a letter at index 4.
      /// </summary>
      static bool IsTTInfoLine(string pLine) {
         return (pLine.Length > 4 && char.IsDigit(pLine[0]) && char.IsLetter(pLine[4]));
      }
      /// <summary>
      /// Needs at least 8 space-separated tokens. Tokens 2 and 3 are the date and the time, where
      /// "19.30" becomes "19:30", and token 4 is skipped. From token 5 on, every token without ':'
      /// joins the text with a leading space. Team shortcuts are loaded once and replaced in the
      /// text, and the end stays MinValue.
      /// </summary>
      static Entry ParseTTInfoLine(string pLine, Group pGroup) {
         var toks = pLine.Split((new[] { ' ' }), StringSplitOptions.RemoveEmptyEntries);
         if (toks.Length < 8) {
            Error = "TT-Info-Zeile unvollständig";
            return null;
         }

         var pStart = DateTime.MinValue;
         var pEnd = DateTime.MinValue;
         var i = 2;
         var ok = DateTime.TryParse(toks[i] + " " + toks[i + 1].Replace(".", ":"), out pStart);
         if (!ok) {
            Error = "Fehler in Datum/Uhrzeit !";
            return null;
         }
         i += 3;
         var sb = new StringBuilder();
         while (i < toks.Length) {
            var tok = toks[i++];
            if (!tok.Contains(":"))
               sb.Append(" " + tok);
         }
         if (Global.TtTeamShortCuts == null)
            Global.LoadTtTeamShortCuts();
         if (Global.TtTeamShortCuts != null)
            foreach (var kvPair in Global.TtTeamShortCuts)
               sb.Replace(kvPair.Key, kvPair.Value);
         return new Entry(pGroup, pStart, pEnd, sb.ToString(), string.Empty);
      }
      #endregion TT-Info-Lines

      #region help

      /// <summary>
      /// True only for words made of digits and dots that have exactly two dots, such as
      /// "01.05.1990".
      /// </summary>
      static bool IsBirthDateWord(string word) {
         var cntDots = 0;
         foreach (var c in word) {
            if (c == '.')
               cntDots++;
            else if (!char.IsDigit(c))
               return false;
         }
         return (cntDots == 2);
      }

      /// <summary>
      /// Returns the trimmed text after the first "#*"; it returns an empty string when the tag is
      /// missing or nothing follows it.
      /// </summary>
      static string GetControlStr(string pLine) {
         var tagIdx = pLine.IndexOf(CtrlStrTag);
         return (tagIdx < 0 || tagIdx > pLine.Length - 3) ? string.Empty : pLine.Substring(tagIdx + 2).Trim();
      }

      /// <summary>
      /// The substring starts at the space of the tag, and the trim removes that space.
      /// </summary>
      static string GetComment(string pLine) {
         var commentIdx = pLine.IndexOf(CommentTag);
         if (commentIdx < 0)
            return string.Empty;
         var comment = string.Empty;
         if (commentIdx < pLine.Length - 1)
            comment = pLine.Substring(commentIdx + 1).Trim();
         return comment.Trim();
      }

      /// <summary>
      /// Returns s unchanged only if it splits on '.' into exactly three integer parts;
      /// "12.03.2024" passes, but "12.03." leaves two parts and fails. Ranges are left for
      /// DateTime.TryParse to check.
      /// </summary>
      static string ModDateStr(string s) {
         var dateToks = s.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
         var isNumeric = false;
         if (dateToks.Length == 3) {
            for (var i = 0; i < dateToks.Length; i++) {
               int n;
               if (!(isNumeric = Int32.TryParse(dateToks[i], out n)))
                  break;
            }
         }
         if (!isNumeric)
            return string.Empty;
         return (s);
      }

      /// <summary>
      /// Accepts digits with exactly one '.' or ':' that is not at either end. The separator
      /// becomes ':' and ":01" seconds are added, so "9.45" gives "9:45:01". An empty result tells
      /// the caller that the token is no time.
      /// </summary>
      static string ModTimeStr(string s) {
         var cntDots = 0;
         for (var i = 0; i < s.Length; i++)
            if (s[i] == '.' || s[i] == ':')
               cntDots++;
            else if (!char.IsDigit(s[i]))
               return string.Empty;
         if (cntDots != 1)
            return string.Empty;
         var r = s.Replace(".", ":");
         var i1 = r.IndexOf(':');
         if (i1 == 0 || i1 == s.Length - 1)
            return string.Empty;
         return (r + ":01");
      }

      /// <summary>
      /// The match is a case-insensitive substring test. Any "!" term found in the name rejects it;
      /// otherwise the name passes if a positive term matches or if every term is negative. With
      /// ["sport", "!abgesagt"], "Sport Training" passes and "Sport abgesagt" fails, and with
      /// ["!abgesagt"] alone, "Kino" passes.
      /// </summary>
      static bool MatchesFilter(string pName) {
         var AtLeastOneFilterMatches = false;
         var NoNegationFilterMatches = true;
         var lowerName = pName.ToLower();
         // Stays true only while no positive term has been seen.
         var atLeastOneFilterIsNeg = true;
         foreach (var fs in _filterStrs) {
            var f = fs.Trim().ToLower();
            if (!f.StartsWith("!")) {
               atLeastOneFilterIsNeg = false;
               if (lowerName.Contains(f))
                  AtLeastOneFilterMatches = true;
            }
            else if (lowerName.Contains(f.Substring(1))) {
               NoNegationFilterMatches = false;
               break;
            }
         }
         return (atLeastOneFilterIsNeg || AtLeastOneFilterMatches) ? NoNegationFilterMatches : false;
      }
      #endregion
   }
}
