using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Windows.Controls;

using Microsoft.Win32;

using Calendar1.Constants;
using Calendar1.Windows;

using PrivoVan;
using Calendar1.Data;

using Util = PrivoVan.Util;
using Calendar1.Utilities;

namespace Calendar1.Handler
{
  /// <summary>
  /// Weekly check for a newer release against the online version list, plus marking the installed
  /// version in a downloaded copy of that list.
  /// </summary>
  class NewVersionChecker
  {
    /// <summary>
    /// Filled only by GetVersions; null until it has run.
    /// </summary>
    public static Version RunningVersion
    {
      get { return _localVersion; }
    }

    /// <summary>
    /// Kept in Global.ApplDir. The first non-empty line holds the last check date, and an optional
    /// second line holds a version the user refused.
    /// </summary>
    private const string LastNewVersionCheckFn = "K1_LastNewVersionCheck.txt";
    private const int CHECK_INTERVAL = 7;

    /// <summary>
    /// Loaded as a side effect of ReadLastNewVersionCheckDate. While it is set, DoCheck reports
    /// only versions above it.
    /// </summary>
    static private Version _refusedVersion;

    //----------------------------------  Class NewVersionChecker  ---------------------------
    //-----------------------------------------------------------------------------------------

    #region ----------  Properties

    //----------------------------------  CurrentVersion  --------------------------------------

    static public Version CurrentVersion
    {
      // The newest version from the downloaded list, or null if the download or the parse failed.
      get { return _currentVersion; }
    }

    //----------------------------------  K1VersionShowFn  -------------------------------------

    static public String K1VersionShowFn
    {
      // Points into the temp folder once GetVersions has run; null before that.
      get { return _k1VersionTempFn; }
    }

    static string _k1VersionTempFn = null;

    //----------------------------------  Error  -----------------------------------------------

    static public string Error { get; set; }

    #endregion Properties


    //----------------------------------  GetVersions  ------------------------------------

    static public bool GetVersions(bool pWriteVersionShowFile)
    {
      FileInfo                       fi;
      Assembly                       asm;

      // The running version comes from the executing assembly's metadata, so it follows the
      // build's AssemblyVersion.
      asm       = Assembly.GetExecutingAssembly();
      fi = new FileInfo(asm.Location); // wird nicht benötigt -  ist aber lehrreich

      _localVersion= asm.GetName().Version;

      _k1VersionTempFn= Path.Combine(Path.GetTempPath(), "Versionen.html");  // -> Path.GetTempPath()

      // A failed download clears _currentVersion so that callers comparing versions see "unknown"
      // and not a stale value.
      Util.InternetResult res = Util.DownLoadFilePlus(Consts.VersionsUrl, _k1VersionTempFn);
      if (res != Util.InternetResult.Ok)
      {
        Error  = "Url [" + Consts.VersionsUrl + "] nicht gefunden !";
        _currentVersion= null;
        return false;
      }


      // A null text switches off the row highlighting and the file rewrite in
      // GetVersionFromK1VersionFile.
      string runningV= (pWriteVersionShowFile) ? RunningVersion.ToString() : null;

      _currentVersion= GetVersionFromK1VersionFile(_k1VersionTempFn, runningV);// > _currentVersion <-

      // Also false when the list downloaded but held no version that could be parsed.
      return _currentVersion != null;
    }


    static private Version _localVersion = null, _currentVersion= null;

    //----------------------------------  RunningIsCurrent  ------------------------------------

    static public bool RunningIsCurrent()
    {
      // This lazy load runs without the show-file rewrite. If the download fails, the result stays
      // false, so an unknown online version never counts as current.
      if( _localVersion == null)
        GetVersions(false);
      return _currentVersion != null && _localVersion != null && _localVersion.CompareTo(_currentVersion) >= 0;                                  
    }

    //----------------------------------  GetVersionFromK1VersionFile  --------------------------

    static public Version GetVersionFromK1VersionFile(string pPath, string pRunningVersionText)
    {
      // Scans a downloaded HTML version table line by line. The first data cell of the first row
      // after a header line is taken as the current version. When pRunningVersionText is given,
      // each row's <tr> gets a colour and title, and the file is rewritten.
      string                         line;
      string[]                       lines= null;

      bool endingFound= false;
      bool runningFound= false;
      bool versionsExhausted;
      bool displayRunningVersion= !String.IsNullOrEmpty(pRunningVersionText);
      bool firstLine = false;
      int lineNo = 0;
      string dsplVers = null;
      string currentVersionText= null;
      bool mustCheckTable = false;
      bool firstVersion = true;
      // Guard against huge or malformed files; at most 1000 lines are read.
      int maxLines= 1000;

      Encoding encoding;
      try
      {
        encoding = Util.GetEncoding(pPath);
        if (encoding == null)
        {
          NewVersionChecker.Error = "Unbekannte Kodierung der Datei [" + pPath + "]";
          return null;
        }
        lines= File.ReadAllLines(pPath, encoding);
      }
      catch (Exception x)
      {
        NewVersionChecker.Error = x.Message;
        return null;
      }

      // An empty or null file skips the loop, and the method returns null.
      versionsExhausted= lines == null || lines.Length == 0;

      // Without display mode the loop stops as soon as the first version is found. With display
      // mode every row is visited so that each one can be coloured.
      while(!versionsExhausted && (displayRunningVersion || !endingFound))
      {
        if (maxLines-- <= 0)
          break;
        line = lines[lineNo].Trim();
        if (!mustCheckTable)
        {
          // Rows before the first header line are ignored, so any text above the table cannot be
          // mistaken for a version.
          if (line.StartsWith("<th"))
            mustCheckTable = true;
        }
        else
        {
          if (line.StartsWith("<tr"))
            firstLine = true;
          else if (line.StartsWith("<td"))
          {
            if (firstLine)
            {
              firstLine = false;
              int first= line.IndexOf('>') + 1, last= line.LastIndexOf('<'), count= last - first;
              dsplVers =line.Substring(first, count).Trim();

              if (firstVersion)
              {
                firstVersion = false;
                endingFound = true;
                currentVersionText = dsplVers;
              }
              if (dsplVers == pRunningVersionText)                      // runningFound
              {
                runningFound = true;
                // Assumes the opening <tr> sits alone on the line just before the first <td>.
                // Otherwise Replace finds nothing and the row keeps its plain look.
                lines[lineNo - 1] = lines[lineNo - 1].Trim().Replace("<tr>",
                                     "<tr title=\"Installierte Version\" style=\" background-color:#C8FFC8\">");
              }
              else if (!runningFound)
              {
                // Rows above the installed one are newer releases and are marked as missing.
                lines[lineNo - 1] = lines[lineNo - 1].Trim().Replace("<tr>",
                                     "<tr title=\"FEHLT\" style=\" background-color:#FFF0F0\">");
              }
              else
              {
                // Rows below the installed one are older releases and are marked as present.
                lines[lineNo - 1] = lines[lineNo - 1].Trim().Replace("<tr>",
                                     "<tr title=\"Vorhanden\" style=\" background-color:#F0FFF0\">");
              }
            }
          }
        }
        lineNo++;
        versionsExhausted = (lineNo >= lines.Length);
      }

      Version vsn = null;
      // TryParse leaves vsn null when the cell text is not a valid version.
      if (endingFound) 
        Version.TryParse(currentVersionText, out vsn);
        
      if (displayRunningVersion)
      {
        // The file is rewritten only when the installed version appears in the list.
        if (runningFound)
        {
          StringBuilder sbContent= new StringBuilder();
          int tableCount = 0;
          foreach(string txt in lines)
          {
            // Keeps everything up to the second table end, then only table, body and html closing
            // lines, so the later content is cut while the HTML stays closed.
            bool isTableEndLine = txt.Contains("/table");
            if(isTableEndLine)
              tableCount++;
            if (tableCount < 2)
              sbContent.AppendLine(txt);
            else if(isTableEndLine || txt.Contains("/body") || txt.Contains("/html"))
              sbContent.AppendLine(txt);
          }
          // Rewritten as UTF-16, whatever encoding the download used.
          Util.WriteToTextFile(pPath, Util.FileWriteMode.Overwrite, Encoding.Unicode, sbContent.ToString());
        }
      }
      return vsn;
    }

    //----------------------------------  DeleteVersionShowFile  -------------------------------

    static public void DeleteVersionShowFile()
    {
      try
      {
        // Exceptions are swallowed, so calling this before GetVersions or twice has no effect.
        File.Delete(_k1VersionTempFn);
      }
      catch (Exception) {}
    }

    //----------------------------------  DoCheck  ---------------------------------------------

    static public bool DoCheck()
    {
      // True only once per CHECK_INTERVAL days, and only when the online version is newer than the
      // running one and than any refused version.
      bool         newVersionExists;
      DateTime     stdDate, lastCheckDate;

      stdDate = DateTime.Now.Date;
      lastCheckDate = ReadLastNewVersionCheckDate();
      // The first run only records today's date, so no check happens until 7 days later.
      if (lastCheckDate == DateTime.MinValue)
      {
        WriteLastNewVersionCheckDate(DateTime.Now.Date);
        return false;
      }

      if ((stdDate - lastCheckDate).TotalDays < CHECK_INTERVAL)
        return false;

      // The date is stored even when the download fails, so a failure delays the next attempt by a
      // full interval.
      newVersionExists = GetVersions(false);
      WriteLastNewVersionCheckDate(stdDate);

      // Comparison needs _currentVersion to be non-null, which a true result from GetVersions
      // guarantees.
      if (newVersionExists && _currentVersion.CompareTo(_localVersion) > 0)
      {
        if (_refusedVersion != null)
          return _currentVersion.CompareTo(_refusedVersion) > 0;
        else
          return true;
      }
      return false;
    }

    //----------------------------------  ReadLastNewVersionCheckDate  -------------------------

    private static DateTime ReadLastNewVersionCheckDate()
    {
      // Clearing the refused version first means that a missing file or a missing second line
      // yields "none refused".
      DateTime dt= DateTime.MinValue;
      _refusedVersion = null;

      string path= Path.Combine(Global.ApplDir, LastNewVersionCheckFn);
      bool isDate = false;
      if (File.Exists(path))
      {
        try
        {
          string[] txts= File.ReadAllLines(path, Encoding.Unicode);;
          foreach (string txt in txts)
          {
            string line= txt.Trim();
            if (!String.IsNullOrEmpty(line))
            {
              // The first line that parses as a date fixes dt. Every later non-empty line is tried
              // as the refused version, and the last one wins.
              if (!isDate)
                isDate = DateTime.TryParse(line, out dt);
              else 
                Version.TryParse(line, out _refusedVersion);
            }
          }
        }
        catch (Exception)
        {
          // A read error is treated like a missing file, which makes DoCheck restart the interval.
          dt = DateTime.MinValue; 
        }
      }
      return dt;
    }



    //----------------------------------  WriteLastNewVersionCheckDate  ------------------------

    public static bool WriteLastNewVersionCheckDate(DateTime pDate)
    {
      string path= Path.Combine(Global.ApplDir, LastNewVersionCheckFn);
      // Keeps the refused version currently in memory, so this must run after
      // ReadLastNewVersionCheckDate to keep it. The "d" format is culture-dependent and is read
      // back with the same culture's TryParse.
      string text= "\n  " + pDate.ToString("d") + (_refusedVersion != null ? "\n  " + _refusedVersion.ToString() : "") + "\n"; 
      Util.Result res = Util.WriteToTextFile(path, Util.FileWriteMode.Overwrite, Encoding.Unicode, text);
      return res == Util.Result.Ok;
    }

    //----------------------------------  WriteRefusedVersionCheckDate  ------------------------

    public static bool WriteRefusedVersionCheckDate(DateTime pDate, Version pRefusedVersion)
    {
      string path= Path.Combine(Global.ApplDir, LastNewVersionCheckFn);
      // Same layout as WriteLastNewVersionCheckDate, but it stores the given version as refused.
      string text= "\n  " + pDate.ToString("d") + (pRefusedVersion != null ? "\n  " + pRefusedVersion.ToString() : "") + "\n"; 
      Util.Result res = Util.WriteToTextFile(path, Util.FileWriteMode.Overwrite, Encoding.Unicode, text);
      return res == Util.Result.Ok;
    }


  } // class NewVersionChecker

} // namespace Calendar1.Handler
