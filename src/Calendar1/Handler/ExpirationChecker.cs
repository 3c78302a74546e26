using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Microsoft.Win32;
using System.Windows;
using System.Diagnostics;             // Process

using Calendar1.Constants;
using Calendar1.Windows;

using PrivoVan;
using Calendar1.Data;
using Calendar1.Utilities;

namespace Calendar1.Handler
{
  /// <summary>
  /// Decides between freeware, paid key, trial days left and expired. The trial end date is stored
  /// in three files in different folders, and the earliest readable one counts.
  /// </summary>
  public static class ExpirationChecker
  {
    #region Properties

    //---------------------------------  ExpireStatus  ----------------------------------------

    static public ExpirationStatus ExpireStatus
    { get; private set; }

    //---------------------------------  DaysLeft  --------------------------------------------

    static public int DaysLeft
    { get; private set; }

    //----------------------------------  StatusText  -------------------------------------------

    public static string StatusText
    {
      // FirstStart and Testing share one text that shows DaysLeft.
      get
      {
        switch (ExpireStatus)
        {
          case ExpirationStatus.FirstStart:
          case ExpirationStatus.Testing:
            return TG.get("Test version remaining day", DaysLeft.ToString());
          case ExpirationStatus.Payed:
            return TG.get("Unlimited full version");
          case ExpirationStatus.Expired:
            return TG.get("testing time expired");
          case ExpirationStatus.Freeware:
            return TG.get("StatustextFreeware");
          default:
            return String.Empty;
        }
      }
    }


    #endregion Properties


    //------------------------------------  IsExpired  -------------------------------------------

    public static bool IsExpired()
    {
      // Recomputes the status and rewrites any missing date files on every call.
      ExpireStatus = GetExpireStatus();
      return ExpireStatus == ExpirationStatus.Expired;
    }
    
    //------------------------------------  ImportKeyFile  ---------------------------------------

    public static bool ImportKeyFile()
    { 
      bool           success= false;
      OpenFileDialog dialog  = new OpenFileDialog();

      dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      dialog.Multiselect         = false;
      dialog.Filter              = "Kalender1-Key-Datei | Calendar1_Key.txt";

      // The chosen file is copied over any existing key file and then validated. An invalid copy
      // is deleted again, so a bad import leaves no key file behind.
      if (dialog.ShowDialog() == true && !String.IsNullOrEmpty(dialog.FileName))
      {
        try
        {
          string filePath= Path.Combine(Global.ApplDir, "Calendar1_Key.txt");
          File.Copy(dialog.FileName, filePath , true );
          success= ValidKeyexists();
          if (success)
          {
            MsgBoxes.Info("Glückwunsch !!!\nDie Key-Datei wurde efolgreich importiert. \n" +
                                    Consts.ApplName + " läuft ab sofort als zeitlich unbegrenzte Vollversion.");
            ExpireStatus = ExpirationStatus.Payed;
            // The source file is removed only after a successful import, and the trial files are
            // deleted at the same time.
            File.Delete(dialog.FileName);
            DeleteTestperiodExpirationFiles();
          }
          else
          {
            File.Delete(Path.Combine(Global.ApplDir, "Calendar1_Key.txt"));
          }
        }

        catch (Exception x)
        {
          MsgBoxes.Error(x.Message);
        }
      }
      return success;
    }

    //----------------------------------  GetExpireStatus  ----------------------------------------

    static private ExpirationStatus GetExpireStatus()
    {
      // Stays at Int32.MinValue for Freeware, Payed and Expired; only the trial branches set it.
      DaysLeft = Int32.MinValue;

      if (Consts.IsFreeware)
        return ExpirationStatus.Freeware;

      if (ValidKeyexists())
        return ExpirationStatus.Payed;

      ExpirationStatus status= ExpirationStatus.Testing;

      _firstDateDirs = new string[FCNT];
      for (int i = 0; i < FCNT; i++)
      {
        if (i ==0)
          _firstDateDirs[i] = Environment.GetFolderPath(Environment.SpecialFolder.AdminTools);
        else if (i == 1)
          _firstDateDirs[i] = Environment.GetFolderPath(Environment.SpecialFolder.Cookies);
        else if (i == 2)
          _firstDateDirs[i] = Environment.GetFolderPath(Environment.SpecialFolder.Windows) + "\\Microsoft.NET\\Framework";
        // Each index pairs one folder with one file name and one row of KEY. Index 2 also gets
        // padding and a copied timestamp.
        _expDatePaths[i] = Path.Combine(_firstDateDirs[i], _firstStartFns[i]);
      }

      int idx=0;
      foreach(string path in _expDatePaths)
      {
        _expDates[idx] = GetExpirationDate(path, idx);
        idx++;
      }

      // The earliest date wins. A missing file reports DateTime.MaxValue and so never wins while
      // another file exists.
      DateTime expDate = _expDates.Min(p => p.Date).Date;
      // All three files missing counts as a first start, with a fresh 333-day trial from today.
      if (expDate == DateTime.MaxValue.Date)      // -> no file found
      {
        expDate = DateTime.Now.Date.AddDays(DAYS_ALIVE);
        DaysLeft = DAYS_ALIVE;
        status = ExpirationStatus.FirstStart;
      }
      else if (expDate <= DateTime.Now.Date  || expDate > DateTime.Now.Date + new TimeSpan(DAYS_ALIVE, 0, 0, 0, 0))
      {
        status = ExpirationStatus.Expired;
      }
      else
      {
        // The end date minus today in whole days, e.g. an end date 10 days ahead gives 10.
        DaysLeft = (int)(expDate - DateTime.Now.Date).TotalDays;
      }

      // Missing or unreadable files are rewritten with the chosen end date, so every file ends up
      // holding the same date.
      for (int i = 0; i < FCNT; i++)
        if (_expDates[i] == DateTime.MinValue.Date || _expDates[i] == DateTime.MaxValue.Date)
          TryWriteExpFile(_expDatePaths[i], expDate, i);

      return status;
    }

    //----------------------------------  GetExpirationDate  -----------------------------------

    private static DateTime GetExpirationDate(string pExpPath, int pKeyNo)
    {
      // Stays MinValue when no line decodes; the caller treats that as unreadable and rewrites the
      // file.
      DateTime       dt= DateTime.MinValue;

      // MaxValue marks "file absent", which is different from MinValue for "present but
      // unreadable".
      if (!File.Exists(pExpPath))
        return DateTime.MaxValue.Date;

      try
      {
        string[] lines= File.ReadAllLines(pExpPath, Encoding.Unicode);
        foreach (string txt in lines)
        {
          string line= txt.Trim();
          if (line == String.Empty)
            continue;

          bool ok = DecodeDate(line, pKeyNo, out dt);
          if (ok)
            break;

        } // foreach(string line ...
      }
      catch (Exception) {}
      return dt.Date;
    }


    //----------------------------------  TryWriteExpFile  -------------------------------------------

    private static void TryWriteExpFile(string pPath, DateTime pDate, int pKeyNo)
    {
      string        txt;

      // The file holds one number per date, built with KEY row pKeyNo, so it must be decoded with
      // the same key number.
      txt = EncodeDate(pDate, pKeyNo);
      try
      {
        // Write errors are ignored; the status for this run is already decided.
        using (StreamWriter sw = new StreamWriter(pPath, false, Encoding.Unicode)) 
        {
          sw.WriteLine("  " + txt);
          if (pKeyNo == 2)
          {
            // Index 2 gets 11 lines of 1024 spaces after the number.
            for (int j = 0; j < 11; j++)
              sw.WriteLine(SPACES_1024);
          }
        }

        if (pKeyNo == 2)
        {
          // Index 2 is always the path set in GetExpireStatus, so this only works after that has
          // run.
          FileInfo fi= new FileInfo(_expDatePaths[2]);
          ManipulateCreDate(fi);
        }
      }
      catch (Exception)
      {
        return;
      }
    }

    //----------------------------------  ManipulateCreDate  -------------------------------------

    static private void ManipulateCreDate(FileSystemInfo fsi)
    {
      try
      {
        string[] files = Directory.GetFiles(_firstDateDirs[2], "*.dll");
        List<FileInfo> fis= new List<FileInfo>();
        foreach (string fn in files)
          fis.Add(new FileInfo(fn));

        // Copies the oldest LastWriteTime of the DLLs in that folder onto the file. An empty
        // folder makes Min throw, which is swallowed, and the times stay unchanged.
        DateTime dt   = fis.Min(f => f.LastWriteTime);
        fsi.CreationTime = fsi.LastWriteTime = fsi.LastAccessTime = dt;
      }
      catch (Exception) {}
    }

    //----------------------------------  EncodeDate  -----------------------------------------

    private static string EncodeDate(DateTime pDt, int pKeyNo)
    {
      long           lo;
      byte[]         bts, tmp;

      // Adds a fixed tick offset, then reorders the 8 bytes using row pKeyNo of KEY. DecodeDate
      // applies the inverse order and subtracts the same offset.
      lo = pDt.Date.Ticks; 
      lo += new DateTime(60, 11, 10).Ticks;
      bts = Util.LongToBytes(lo);

      tmp = new byte[8];
      for (int i = 0; i < 8; i++)
        tmp[i] = bts[KEY[pKeyNo, i]];

      return Util.BytesToLong(tmp).ToString();
    }


    //----------------------------------  DecodeDate  ------------------------------------------

    private static bool DecodeDate(string pLine, int pKeyNo, out DateTime pDt)
    {
      bool           decodingSuccess= false;
      long           lo;  
      bool           ok;
      byte[]         bts, tmp;


      pDt = DateTime.MinValue.Date;

      ok = long.TryParse(pLine, out lo);
      if (!ok)
        return decodingSuccess;

      bts = Util.LongToBytes(lo);

      tmp= new byte[8];
      // Inverse of EncodeDate: byte i goes back to position KEY[pKeyNo, i].
      for(int i= 0; i < 8; i++)
        tmp[KEY[pKeyNo, i]] = bts[i];
        
      lo = Util.BytesToLong(tmp);
      
      // A number that yields ticks outside the DateTime range throws here; the catch in
      // GetExpirationDate handles it.
      lo += -new DateTime(60, 11, 10).Ticks;
      pDt = new DateTime(lo);

      return decodingSuccess;
    }


    //------------------------------------  ValidKeyexists  ------------------------------------

    static private bool ValidKeyexists()
    {
      bool            validLine= false;
      string[]        lines;
      string          line;  

      string path= Path.Combine(Global.ApplDir, "Calendar1_Key.txt");

      if (!File.Exists(path))
        return false;

      // The expected key comes from Coding.CreateKey. A key file is valid only if one "key =
      // value" line holds exactly that value.
      string key= Coding.CreateKey();

      try
      {
        lines= File.ReadAllLines(path, Util.GetEncoding(path));
        line = string.Empty;
        foreach (string txt in lines)
        {
          line = txt.Trim();
          // Blank lines, comments and lines not starting with "key" (in any case) are skipped.
          if (line == string.Empty || line.StartsWith("#") ||
               line.StartsWith("//") || !line.ToLower().StartsWith("key"))
            continue;

          int pos= line.IndexOf('=');
          // The '=' must not be first and needs at least two characters after it.
          if (pos > 0 && pos < line.Length-2)
          {
            string keytext= line.Substring(pos+1).Trim();
            if (keytext.Equals(key))
              validLine = true;
          }
          if (validLine)
            break;
        } // foreach
        // The warning shows only in interactive mode; other run modes fail silently.
        if(!validLine && Global.RunMode == Global.RunModeEn.Window)
          ApplUtil.WarningMsgBox("Die vorhandene Keydatei enthält keinen gültigen Schlüssel.", "Hinweis");
      }

      catch (Exception) {}
      return validLine;
    }


    //----------------------------------  CreateKeyFile  --------

    public static void CreateKeyFile()
    {
      // The old file is removed first; StreamWriter with append false would overwrite it anyway.
      DeleteKeyFile();

      string key= Coding.CreateKey();
      string text = "\n   Key = " + key + "\n";

      string path= Path.Combine(Global.ApplDir, "Calendar1_Key.txt");
      try
      {
        using(StreamWriter sw = new StreamWriter(path, false, Encoding.Unicode))
        {
          sw.Write(text);
          sw.Close();
        }
      }
      catch (Exception x)
      {
        MessageBox.Show(x.Message);
      }
    }


    //-------------------------------------- DeleteKeyFile  -----

    public static void DeleteKeyFile()
    {
      string path= Path.Combine(Global.ApplDir, "Calendar1_Key.txt");
      try
      {
        File.Delete(path);
      }
      catch (Exception) {}
    }


    //---------------------------------------------------------------------------------------------

    //------------------------------------  DeleteTestperiodExpirationFiles  --

    public static void DeleteTestperiodExpirationFiles()
    {
      // Needs _expDatePaths filled by an earlier GetExpireStatus; otherwise the entries are null
      // and each delete fails silently.
      for (int i = 0; i < _expDatePaths.Length; i++)
      {
        try
        {
          File.Delete(_expDatePaths[i]);
        }
        catch (Exception) {}
      }
    }


    const int DAYS_ALIVE = 333;
    public static int DaysLeftToStartCountdown = 14;
    const string SPACES_1024 = "                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                ";
    const int FCNT= 3;

    /// <summary>
    /// One row per date file, each row a permutation of the byte positions 0 to 7, so decoding can
    /// invert it.
    /// </summary>
    static private byte[,] KEY = new byte[,]  {{0x7,0x5,0x0,0x6,0x1,0x4,0x2,0x3},
                                               {0x4,0x0,0x1,0x5,0x2,0x3,0x7,0x6},
                                               {0x2,0x0,0x1,0x6,0x3,0x4,0x5,0x7}};

    static private string[] _firstStartFns = { "menu.ini", "SLFU574.txt", "sbs_stfbstr114.dll" }; 


    static private string[]      _firstDateDirs;
    static private string[]      _expDatePaths= new string[FCNT];
    static private DateTime[]    _expDates    = new DateTime[FCNT];

    public enum ExpirationStatus { FirstStart = 0, Testing = 1, Expired= 2, Hacked= 3, Payed=4, Freeware= 5 }
  } // ExpirationChecker
}
