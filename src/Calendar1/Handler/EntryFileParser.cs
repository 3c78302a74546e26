/*
 * Turns text lines into Group and Entry objects. IsGroupLine detects "---" headlines,
 * ParseGroupLine takes the name between the dashes, and ParseGroupPropertyLine sets one property
 * from a "key=value" line. ParseEntryLine sends each entry line to the birthday or appointment
 * parser according to the group's kind. Both entry parsers cut off an optional "#*" control string
 * (reminder days, text marker) and a "# " comment before reading dates. Both then test the filter
 * given to Init.
 */
using PrivoVan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

using Calendar1.Entities;
using Calendar1.Data;
using Calendar1.Utilities;
using Calendar1.Constants;

namespace Calendar1.Handler
{
  /// <summary>
  /// Parses one line of an appointment or birthday file into an Entry. State is static and shared
  /// across calls, so Init must run before a file is read, and results are read back from Error,
  /// TTInfoOccurred and LineFilteredOut after each call.
  /// </summary>
  public static class EntryFileParser
  {
    /// <summary>
    /// The trailing space keeps comments apart from the "#*" and "#|" tags, which have no space
    /// after '#'.
    /// </summary>
    public const string CommentTag = "# ";
    public const string CtrlStrTag = "#*";
    public const string NewLineTag = "#|";
    public const string Link_ClickTT_Tag = "#Link.click-tt";
    public const string Link_MyTischtennis_Tag = "#Link.mytischtennis";
    public const string CommentSeparator = "§§";
    public const int MaxPlausibleAge = 1000;

    /// <summary>
    /// Filter terms from Init, with quotes removed and split on commas; null means no filtering. A
    /// term starting with '!' excludes matches.
    /// </summary>
    private static string[] _filterStrs;
    private static string _userGroupName;
    /// <summary>
    /// Set by ParseTerminLine when the line has a recognised but invalid time range or control
    /// value; it blocks the birthday retry in ParseEntryLine.
    /// </summary>
    private static bool _timeRangeParseError;
    private static bool _controlTagParseError;

    public static string Error;
    public static bool TTInfoOccurred;
    public static bool LineFilteredOut;

    public static void Init(string pFilterStr, string pUserGroupName)
    {
      Error = string.Empty;
      TTInfoOccurred = false;
      // For example, the filter "\"alpha\",!beta" becomes ["alpha", "!beta"].
      _filterStrs = !string.IsNullOrEmpty(pFilterStr) ?
         pFilterStr.Replace("\"", "").Split(new[] { ',' },StringSplitOptions.RemoveEmptyEntries) : null;
      _userGroupName = pUserGroupName;

    }
    public static void Init(string pFilterStr)
    {
      Init(pFilterStr, null);
    }

    /// <summary>
    /// Removes leading and trailing dashes, so "--- Work ---" gives "Work". A line of only dashes
    /// leaves i2 below i1 and is rejected. Every group built here is of kind Termin.
    /// </summary>
    public static Group ParseGroupLine(string pLine, bool IsPublic)
    {
      Error = string.Empty;

      int i1 = 0;
      for (; i1 < pLine.Length-1 && pLine[i1] == '-' ; i1++) ;
      int i2 = pLine.Length - 1;
      for (; i2 > 0 && pLine[i2] == '-'; i2--) ;

      string s1 = string.Empty;
      if (i2 >= i1)
      {
        s1 = pLine.Substring(i1, i2 - i1 + 1).Trim();
      }

      if (string.IsNullOrEmpty(s1))
      {
        Error = "Group headline without group name !";
        return null;
      }

      if (s1 != string.Empty)
      {
        return new Group(s1, Group.Kinds.Termin, IsPublic);
      }

      Error = "Group headline without group name !";
      return null;
    }

    public static Entry ParseEntryLine(string pLine, Group pGroup )
    {
      LineFilteredOut = false;

      Entry entry;

      // Other groups are tried as appointments first. If that fails for a reason other than a bad
      // time range or control value, the line is tried as a birthday only to set a more specific
      // error. The returned entry stays null.
      if(pGroup.Kind == Group.Kinds.Birthday )
      {
        entry = ParseBirthdayLine(pLine, pGroup);
      }
      else
      {
        _timeRangeParseError = false;
        _controlTagParseError = false;

        entry = ParseTerminLine(pLine, pGroup);

        if (entry == null && !_timeRangeParseError && !_controlTagParseError)
        {
          // kann in Termingruppe auch noch Geburtstag stehen ? 
          Entry entry2 = ParseBirthdayLine(pLine, pGroup);
          if (entry2 != null)
            Error = "Geburtstag in Termingruppe ? (Fehlt das \"" + Consts.BirthDayGroupSign + ":\" vor dem Gruppennamen?)";
         }
      }
      return entry;
    }

    /// <summary>
    /// Keys are tested in this order and the first match wins. A line must contain exactly one '='.
    /// Colour indices outside the tables and non-numeric values are ignored silently. IsOwn is true
    /// when the author equals the current Windows user name.
    /// </summary>
    public static void ParseGroupPropertyLine(string pLine, Group pGroup)
    {
      string s;

      if ((s = GetPropertyValueOneOnly("Autor", pLine)) != string.Empty)
      {
        pGroup.Author = s;
        pGroup.IsOwn = s == Environment.UserName;
      }
      
      else if ((s = GetPropertyValueOneOnly("Freigabe", pLine)) != string.Empty)
      {
        pGroup.IsShared = s == "1" ; 
      }
      else if ((s = GetPropertyValueOneOnly("Farbe", pLine)) != string.Empty)
      {
        int idx;
        bool ok = int.TryParse(s, out idx);
        if (ok && idx >= 0 && idx < Consts.GroupFgColors.Length)
        {
          pGroup.GroupFgColorIdx = idx;
        }
      }
      else if ((s = GetPropertyValueOneOnly("HgFarbe", pLine)) != string.Empty)
      {
        int idx;
        bool ok = int.TryParse(s, out idx);
        if (ok && idx >= 0 && idx < Consts.GroupBgColors.Length)
        {
          pGroup.GroupBgColorIdx = idx;
        }
      }
      else if ((s = GetPropertyValueOneOnly("Fett", pLine)) != string.Empty)
      {
        pGroup.IsBold = s == "1";
      }
      else if ((s = GetPropertyValueOneOnly("A*larm", pLine)) != string.Empty)
      {
        int v;
        bool ok = int.TryParse(s, out v);
        if (ok)
        {
          pGroup.AlarmLevel = v;
        }
      }
      else if ((s = GetPropertyValueOneOnly("TM", pLine)) != string.Empty)
      {
        int v;
        bool ok = int.TryParse(s, out v);
        // The text marker value may be any number from 0 up to and including Consts.TM.NotSet.
        if (ok && v >= 0 && v <= (int)Consts.TM.NotSet)
        {
          pGroup.TextmarkerValue = (Consts.TM)v;
        }
      }
    }

    public static bool IsGroupLine(string pLine)
    {
      return pLine != null && pLine.Trim().StartsWith("---");
    }


    // Geburtstagszeile anpassen auf:
    // Name1 Name2  8.6.1951 22 #*A=1 T=0  
    private static Entry ParseBirthdayLine(string pLine, Group pGroup)
    {
      if (_filterStrs != null && !MatchesFilter(pLine))
      {
        LineFilteredOut = true;
        return null;
      }

      DateTime dt1 = DateTime.MinValue;
      int alarmDays = Reminding.LevelNotSet;
      int tmColorNbr = (int)Consts.TM.NotSet;

      // ctrl string vorhanden ? " #* A=2 Z=0" 
      string s = GetControlStr(pLine);
      if (!string.IsNullOrEmpty(s))
      {
        int idx;
        idx = pLine.IndexOf(CtrlStrTag);
        if (idx >= 0)
          pLine = pLine.Substring(0, idx).Trim();
        string[] toks = s.Split(new[] { '=', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        s = GetPropertyValue("A*larm", toks);
        if (!string.IsNullOrEmpty(s))
        {
          int x;
          bool ok = int.TryParse(s, out x);
          // An invalid reminder value sets Error, but the birthday is still built with no reminder
          // level, unlike appointment lines, which stop.
          if (ok && x >= Reminding.LevelNever && x <= Reminding.MaxLevel)
            alarmDays = x;
          else
          {
            Error = "Invalid count of days for a reminder (" + x + "). It has to be between 0 and " + Reminding.MaxLevel + ".";
            _controlTagParseError = true;
            alarmDays = Reminding.LevelNotSet;
          }

        }
        int tm;
        if (int.TryParse(GetPropertyValue("TM", toks), out tm) && tm >= 0 && tm <= (int)Consts.TM.NotSet)
          tmColorNbr = tm;
      }

      // comment vorhanden ?
      string comment = GetComment(pLine);
      if (!string.IsNullOrEmpty(comment))
      {
        int i2 = pLine.IndexOf(CommentTag);
        if (i2 >= 0)
          pLine = pLine.Substring(0, i2).Trim();
      }

      string[] tokens = pLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

      DateTime dt = DateTime.MinValue;
      bool ok1 = false;
      for (int i1 = 0; i1 < tokens.Length; i1++)
      {
        s = tokens[i1];
        ok1 = DateTime.TryParse(s, out dt);
        if (ok1)
        {
          pLine = pLine.Replace(s, "");


          if (i1 >= tokens.Length - 1) break; // end of line

          // parse age after date ==> Name;dd.mm..yyyy;age
          int age;
          s = tokens[i1 + 1];
          bool ok2 = false;
          // An age of 0 to 1000 after the date moves the stored date back by that many years, e.g.
          // "08.06.2000 22" stores 08.06.1978. Any other token after the date makes the line fail
          // as implausible.
          if (int.TryParse(s, out age) && age >= 0 && age <= MaxPlausibleAge)
          {
            ok2 = true;
            dt = dt.AddYears(-age);
            pLine = pLine.Replace(s, "");
          }

          if (ok2)
            break;

          Error = TG.get("Noee_msg_UnPlausibleAge");
          return null;
        }
      }
      // parsable date found ?
      if (!ok1)
      {
        Error = TG.get("Noee_msg_DateParseError");
        return null;
      }

      // is birthday in future ?
      if (dt.Date > DateTime.Now.Date)
      {
        Error = TG.get("Noee_msg_BirthdayInFuture");
        return null;
      }
      return new Entry(pGroup,
          dt.Date, DateTime.MinValue,  // die 2.te DateTime wird nicht benutzt
          pLine.Trim(),
          comment,
          alarmDays,
          (Consts.TM)tmColorNbr); 
    }


    /// <summary>
    /// Layout: start date, optional time, optional end date with optional time, then display text.
    /// '-' also separates tokens, so "1.2.2024 10:00 - 2.2.2024 12.30 Trip" gives start 1.2.2024
    /// 10:00:01 and end 2.2.2024 12:30:01, as read by DateTime.TryParse. Lines whose fifth
    /// character is a letter after a leading digit take the separate TT path.
    /// </summary>
    private static Entry ParseTerminLine(string pLine, Group pGroup)
    {
      // TT info line ?
      if (IsTTInfoLine(pLine))
      {
        TTInfoOccurred = true;
        return ParseTTInfoLine(pLine, pGroup);
      }


      DateTime dt1 = DateTime.MinValue;
      DateTime dt2 = DateTime.MinValue;

      int alarmDays = Reminding.LevelNotSet;
      int tmColorNbr = (int)Consts.TM.NotSet;

      // ctrl string vorhanden ? " #* A=2 Z=0" 
      string s = GetControlStr(pLine);
      if (!string.IsNullOrEmpty(s))
      {
        int idx;
        idx = pLine.IndexOf(CtrlStrTag);
        if (idx >= 0)
          pLine = pLine.Substring(0, idx).Trim();
        string[] toks = s.Split(new[] { '=', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        s = GetPropertyValue("A*larm", toks);
        if (!string.IsNullOrEmpty(s))
        {
          int x;
          bool ok = int.TryParse(s, out x);
          if (ok && x >= Reminding.LevelNever && x <= Reminding.MaxLevel)
            alarmDays = x;
          else
          {
            Error = "Ungültige  Anzahl Tage für Erinnerung (" + x + "). Diese muss zwischen 0 und " + Reminding.MaxLevel + " liegen."; 
            _controlTagParseError = true;
            return null;
          }

        }
        int tm;
        if (int.TryParse(GetPropertyValue("TM", toks), out tm) && tm >= 0 && tm <= (int)Consts.TM.NotSet)
          tmColorNbr = tm;
      }

      // comment vorhanden ?
      string comment = GetComment(pLine);
      // Cutting at the first '#' drops the comment together with any later text in the line.
      int i = pLine.IndexOf("#");
      if (i >= 0)
        pLine = pLine.Substring(0, i).Trim();

      string dts;
      char[] seps = new[] { ' ', '-', '\t' };
      string[] toks1 = pLine.Split(seps, StringSplitOptions.RemoveEmptyEntries);
      int n = toks1.Length;
      if (n == 0)
        return null;
      int j = 0;
      dts = ModDateStr(toks1[j]);
      string t;
      if (j < n - 1)
      {
        t = ModTimeStr(toks1[j + 1]);
        if (t != string.Empty)
        {
          j++;
          dts = dts + " " + t;
        }
      }

      bool ok1 = DateTime.TryParse(dts, out dt1);
      if (!ok1)
      {
        _timeRangeParseError = true;
        Error = TG.get("Noee_msg_DateTimeWrong");
        return null;
      }

      // jj keeps the position after the start date and time, so a second date that fails to parse
      // becomes part of the display text instead.
      int jj = j;
      ok1 = false;
      if (j < n - 1)
      {

        dts = ModDateStr(toks1[j + 1]);
        if (dts != string.Empty)
        {
          j++;
          if (j < n - 1)
          {
            t = ModTimeStr(toks1[j + 1]);
            if (t != string.Empty)
            {
              j++;
              dts = dts + " " + t;
            }
          }
          ok1 = DateTime.TryParse(dts, out dt2);
          // check dates of range
          if (ok1 && dt2 < dt1)
          {
            _timeRangeParseError = true;
            Error = "Endezeit muß  nach  Anfangszeit liegen !";
            return null;
          }
 
        }
      }
      // bei der zweiten Datumsangabe kann auch nur ein Tag stehen,
      // sonst evtl. Suffix als Kommentar
      if (!ok1)
        j = jj;

      // suffix der Zeile,  wird für den Anzeigenamen des Termins verwendet
      string suffix = string.Empty;
      // j now points at the first token of the display text. toks1[j-1] is the last consumed date
      // or time, and the text is taken from after it, found by passing the tokens before it in turn.
      j++;
      if (j < toks1.Length)
      {
        string s2 = toks1[j - 1];
        int ix = 0;
        // For "1.2.2024 10:00 Trip", j is 2: the loop moves ix past "1.2.2024" to 8, then past
        // "10:00" to 14, and the text is "Trip". Searching in token order avoids matching an
        // earlier copy of the same text.
        for (int k = 0; k < j - 1; k++)
          ix = pLine.IndexOf(toks1[k], ix) + toks1[k].Length;
        ix = pLine.IndexOf(s2, ix) + s2.Length;
        if (ix >= 0)
          suffix = pLine.Substring(ix).Trim();
      }

      // Empty text uses the group name, and text starting with '+' is appended to it, e.g.
      // "+Meeting" in group "Work" gives "Work Meeting".
      if (suffix == string.Empty)
        suffix = pGroup.Name;
      else if (suffix.StartsWith("+") && suffix.Length > 1)
        suffix = pGroup.Name + " " + suffix.Substring(1);

      // check filter
      if (_filterStrs != null && !MatchesFilter(suffix))
      {
        LineFilteredOut = true;
        return null;
      }

      return new Entry(pGroup, dt1, dt2, (suffix != string.Empty ? suffix : pGroup.Name), comment,
         alarmDays,
         (Consts.TM)tmColorNbr);
    }
  
    /// <summary>
    /// Reads a group property line after removing "#*". The key is matched by its prefix up to '*',
    /// and quotes are stripped from the value. An empty result means the key was not found, so an
    /// empty value looks the same as an absent key.
    /// </summary>
    private static string GetPropertyValueOneOnly(string pPropName, string pLine)
    {
      string val = string.Empty;
      string s = pLine.Replace(CtrlStrTag, "");
      string[] t = s.Split(new[] { '=' });
      if (t.Length != 2)
        return val;
      int i1 = pPropName.IndexOf('*');
      string prop = i1 > 0 ? pPropName.Substring(0, i1) : pPropName;

      if (!t[0].Trim().StartsWith(prop))
        return val;
      return t[1].Replace("\"", "").Trim();
    }

    /// <summary>
    /// The tokens come from splitting on '=' and spaces and are read as key/value pairs: "A=2 TM=1"
    /// gives ["A","2","TM","1"]. The first key starting with the prefix wins. A trailing key
    /// without a value is ignored.
    /// </summary>
    private static string GetPropertyValue(string pPropName, string[] pCtrlToks)
    {
      string val = string.Empty;
      int i1 = pPropName.IndexOf('*');
      string prop = i1 > 0 ? pPropName.Substring(0, i1) : pPropName;
      for (int i = 0; i < pCtrlToks.Length; i += 2)
      {
        if (i >= pCtrlToks.Length - 1)
          break;
        if(pCtrlToks[i].StartsWith(prop))
        {
          val = pCtrlToks[i + 1].Replace("\"", "").Trim(); 
          break;
        }
      }
      return val;
    }

    /// <summary>
    /// Only the shape of the line is tested: a digit first and a letter at index 4.
    /// </summary>
    static bool IsTTInfoLine(string pLine)
    {
      return pLine.Length > 4 && Char.IsDigit(pLine[0]) && Char.IsLetter(pLine[4]);
    }

    /// <summary>
    /// Needs at least eight space-separated tokens. Token 2 is the date and token 3 the time with
    /// '.' turned into ':'. The tokens from index 5 on, except those containing ':', form the text
    /// after team shortcut replacement. The end time stays MinValue, and neither the filter nor
    /// control strings apply.
    /// </summary>
    private static Entry ParseTTInfoLine(string pLine, Group pGroup)
    {
      string[] sa = pLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
      if (sa.Length < 8)
      {
        Error = "TT-Info-Zeile unvollständig";
        return null;
      }
      DateTime dt1 = DateTime.MinValue;
      DateTime dt2 = DateTime.MinValue;

      int i = 2;
      bool ok = DateTime.TryParse(sa[i] + " " + sa[i + 1].Replace(".", ":"), out dt1);
      if (!ok)
      {
        Error = "Fehler in Datum/Uhrzeit !";
        return null;
      }
      i += 3;

      StringBuilder sb = new StringBuilder();
      while (i < sa.Length)
      {
        string s = sa[i++];
        // check for Uhrzeit
        if(s.Contains(":"))
          continue;
        sb.Append(" " + s);
      }

      if (Global.TtTeamShortCuts == null)
        Global.LoadTtTeamShortCuts();

      // check shortcuts in name
      if (Global.TtTeamShortCuts != null)
      {
        foreach (KeyValuePair<string, string> kv in Global.TtTeamShortCuts)
        {
          sb.Replace(kv.Key, kv.Value);
        }
      }
      return new Entry(pGroup, dt1, dt2, sb.ToString(),
          string.Empty);

    }

    //////////////  private helper  /////////////////////
    private static bool IsBirthDateWord(string word)
    {
      int ni = 0;
      foreach (char c in word)
      {
        if (c == '.')
          ni++;
        else if (!Char.IsDigit(c))
          return false;
      }
      return ni == 2;
    }


    /// <summary>
    /// Returns the trimmed text after the first "#*", or empty when nothing follows the tag.
    /// </summary>
    private static string GetControlStr(string pLine)
    {
      int i = pLine.IndexOf(CtrlStrTag);
      if (i < 0 || i > pLine.Length - 3)
        return string.Empty;

      return pLine.Substring(i + 2).Trim();
    }

    /// <summary>
    /// Returns the trimmed text after the first "# ", e.g. "10:00 Trip # bring map" gives "bring
    /// map"; empty when there is no such tag.
    /// </summary>
    private static string GetComment(string pLine)
    {
      int i = pLine.IndexOf(CommentTag);
      if (i < 0)
        return string.Empty;

      string comment = string.Empty;
      if (i < pLine.Length - 1)
        comment = pLine.Substring(i + 1).Trim();

      return comment.Trim();
    }


/// <summary>
/// Returns the token unchanged when it splits on '.' into exactly three integer parts, e.g.
/// "1.2.2024", and empty otherwise, e.g. for "1.2.". Value ranges are left to DateTime.TryParse.
/// </summary>
private static string ModDateStr(string s)
{
  string[] tokens = s.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
  bool ok = false;
  if (tokens.Length == 3)
  {
  for (int i = 0; i < tokens.Length; i++)
  {
    int x;
    if (!(ok = int.TryParse(tokens[i], out x)))
      break;
  }
  }
  if (!ok)
    return string.Empty;
  return s;
}

/// <summary>
/// Accepts digits with exactly one '.' or ':' that is not the first or last character. The
/// separator becomes ':' and one second is added, so "12.30" gives "12:30:01", while "1230" and
/// ".30" give empty.
/// </summary>
private static string ModTimeStr(string s)
{
 // check characters  (digits - dot - colon)
  int ndo = 0;
  int i;
  for (i = 0; i < s.Length; i++)
  {
    if (s[i] == '.' || s[i] == ':')
      ndo++;
    else if(!Char.IsDigit(s[i]) )
      return string.Empty;
  }
  if (ndo != 1)
    return string.Empty;
  string t = s.Replace(".", ":");
  int posi = t.IndexOf(':');
  if (posi  == 0 || posi == s.Length - 1)
    return string.Empty;

  return t + ":01";
}


 /// <summary>
 /// Case-insensitive substring test. A name passes when it contains at least one inclusion term, or
 /// when there are none, and contains no exclusion term. With "alpha,!beta", "Alpha" passes, "Alpha
 /// Beta" and "Gamma" fail.
 /// </summary>
 private static bool MatchesFilter(string pName)
{
  bool rc = false;
  bool filterResult = true;
  string pn = pName.ToLower();
  bool containsNoInclusionFilter = true;
  foreach (string str1 in _filterStrs)
  {
    string fs = str1.Trim().ToLower();
    if (!fs.StartsWith("!"))
    {
      containsNoInclusionFilter = false;
      if (pn.Contains(fs))
        rc = true;
    }
    else if (pn.Contains(fs.Substring(1)))
    {
      filterResult = false;
      break;
    }
  }
  // if there are only exclusion filters defined the rc is false
  if (containsNoInclusionFilter)
    rc = true;

  return rc && filterResult;
}

  }
}
