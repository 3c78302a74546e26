using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.ComponentModel;

using Calendar1.Constants;
using Calendar1.Utilities;
using Calendar1.Data;
using Calendar1.Handler;

using PrivoVan;

namespace Calendar1.Entities
{
  /// <summary>
  /// Parameters for opening a public group file.
  /// The filter parameter is only used from URL-sources
  /// </summary>
  public class PublicGroupFileInfo : INotifyPropertyChanged
  {
    /// <summary>
    /// Arguments for RemoveLock: AnyFile removes a lock file even if this instance did not create
    /// it.
    /// </summary>
    public const bool AnyFile = true;
    public const bool OwnFileOnly = false;

    public event PropertyChangedEventHandler PropertyChanged;

    //---------------------------------------------------------------------------------
    //1 Properties
    //---------------------------------------------------------------------------------

    public string Path { get; set; }

    public string Url { get; set; }

    public bool IsInternetFile
    { get { return !String.IsNullOrEmpty(Url); } }

    public bool IsOwn { get; set; }

    public string Filter { get; set; }

    public string GroupNameByUser { get; set; }

    public string GroupNameDisplayed { get; set; }

    public string PureName
    { get { return GetPureName();  } }

    public bool HasfileError { get; set; }

    public bool HasContentError { get; set; }

    public enum StatusE { Deaktiviert= 0, Aktiv= 1, Fehler= 2 }

    StatusE _status;
    /// <summary>
    /// The setter raises the change for DsplStatus, not Status, because the grid binds to the
    /// display text.
    /// </summary>
    public StatusE Status
    {
      get { return _status; } 
      set
      {
        _status = value;
        PropChanged("DsplStatus");
      }
    }

    bool _isLocked;

    public Consts.TM TextmarkerValue { get; set; }

    /// <summary>
    /// Marked entries are identified by name and date only. Two entries sharing both count as one,
    /// because struct equality compares the fields.
    /// </summary>
    public struct EntryId
    {
      public string Name;
      public DateTime DateTime;

      public EntryId(Entry pEntry)
      {
        Name = pEntry.Name;
        DateTime = pEntry.Date;
      }
    }

    /// <summary>
    /// Runs in parallel with _textmarkerValues: index i in one list belongs to index i in the
    /// other.
    /// </summary>
    List<EntryId> _markedEntries;

    public List<EntryId> MarkedEntries
    {
      get { return _markedEntries; }
    }

    List<Consts.TM> _textmarkerValues;

    public List<Consts.TM> TextmarkerValues
    {
      get { return _textmarkerValues; }
    }

    //---------------------------------------------- DsplPathUrl  -------------------------------------------------

    public string DsplPathUrl
    {
      get
      {
        // Path is never null after the first two constructors. The parameterless one leaves it
        // null, so this throws until Path is set.
        if(Path.Length > 0)
          return Util.RemoveExt(Path);
        return Util.RemoveExt(Url);
      }
    }

    //---------------------------------------- DsplStatus  ---------------------------------------------

    public string DsplStatus
    {
      get
      {
        string txt = String.Empty;
        switch (_status)
        {
          case StatusE.Deaktiviert:
            txt = TG.get("OEGR_StatusDisabled");
            break;
          case StatusE.Aktiv:
            txt = TG.get("OEGR_StatusEnabled");
            break;
          case StatusE.Fehler:
            txt = TG.get("OEGR_StatusError");
            break;
        }
        return txt;
      }
    } // DsplStatus

    // -------------------------------------  DsplFilter  -------------------------------------------

    public string DsplFilter
    {
      get
      {
        if (String.IsNullOrEmpty(Filter))
          return "---";
        return Filter;
      }
    }


    string _errorText;
    public string ErrorText
    {
      get
      {
        return _errorText;
      }
    }

    //----------------------------------  AlarmLevel  ------------------------------------
    //-1 : n.a
    // 0 : no
    // 1 : yellow
    // 2 : red
    public int AlarmLevel { get; set; }

    //---------------------------------------------------------------------------------
    //1 .ctor()  
    //---------------------------------------------------------------------------------

    public PublicGroupFileInfo(string pUrl, string pFilter, bool pIsUrl)
    {
      Path = String.Empty;
      Url = pUrl;

      Filter = pFilter;
      HasfileError = HasContentError = false;
      Status = StatusE.Aktiv;
      GroupNameByUser = String.Empty;
      GroupNameDisplayed = String.Empty;
      IsOwn = false;
      AlarmLevel = Reminding.LevelNever;
      _isLocked = false;
      TextmarkerValue = Consts.TM.ExplDeleted;
      _markedEntries = new List<EntryId>();
      _textmarkerValues = new List<Consts.TM>();
    }

    //---------------------------------------------------------------------------------
    //1 .ctor() > Called from PublicGroupFilesParser only !
    //---------------------------------------------------------------------------------

    public PublicGroupFileInfo(string pPath)
    {
      Path = pPath;
      Url = String.Empty;
      Filter = String.Empty;
      GroupNameByUser = String.Empty;
      GroupNameDisplayed = String.Empty;
      HasfileError = HasContentError = false;
      Status = StatusE.Aktiv;
      IsOwn = false;
      AlarmLevel = Reminding.LevelNever;
      _isLocked = false;
      _markedEntries = new List<EntryId>();
      _textmarkerValues = new List<Consts.TM>();
    }

    //---------------------------------------------------------------------------------
    //1  .ctor() 
    //---------------------------------------------------------------------------------

    public PublicGroupFileInfo()
    {
      _isLocked = false;
      IsOwn = false;
      GroupNameByUser = String.Empty;
      GroupNameDisplayed = String.Empty;
      AlarmLevel = Reminding.LevelNever;
      _markedEntries = new List<EntryId>();
      _textmarkerValues = new List<Consts.TM>();
    }

    //---------------------------------------------------------------------------------
    //1  SetStatus() 
    //---------------------------------------------------------------------------------

    public void SetStatus(StatusE pStatus)
    {
      // Status already raises DsplStatus, so the grid gets the change twice.
      Status = pStatus;

      // Update the underlying datagrid
      PropChanged("DsplStatus"); 
    }

    //---------------------------------------------------------------------------------
    //1  SetFilter() 
    //---------------------------------------------------------------------------------

    public void SetFilter(string pFilter)
    {
      Filter = pFilter;

      // Update the underlying datagrid
      PropChanged("DsplFilter");
    }

    //------------------------------------------------------------------------------------
    //1 AddMarkedEntry() 
    //------------------------------------------------------------------------------------

    public void AddMarkedEntry(Entry pEntry, Consts.TM pTextmarkerValue)
    {
      EntryId eId= new EntryId(pEntry);

      int pos;
      // An existing entry keeps its place and only its marker is replaced, which keeps both lists
      // aligned.
      if((pos= _markedEntries.IndexOf(eId)) >= 0)
      {
        _textmarkerValues[pos] = pTextmarkerValue;
      }
      else
      {
        _markedEntries.Add(eId);
        _textmarkerValues.Add(pTextmarkerValue);
      }

      PropChanged("MarkedEntries");
      PropChanged("TextmarkerValues");
    }

    //------------------------------------------------------------------------------------
    //1 ClearMarkedEntries() 
    //------------------------------------------------------------------------------------

    public void ClearMarkedEntries()
    {
      // Both lists are cleared together so their indexes stay paired. No change notification is
      // raised here.
      _markedEntries.Clear();
      _textmarkerValues.Clear();
    }

    //------------------------------------------------------------------------------------
    //1 GetTextmarkerValue() 
    //------------------------------------------------------------------------------------
    
    public Consts.TM GetTextmarkerValue(Entry pEntry)
    {
      EntryId eId= new EntryId(pEntry);

      int pos= _markedEntries.IndexOf(eId);
      // The count check guards against the lists going out of step.
      if(pos >= 0 && pos < _textmarkerValues.Count)
        return _textmarkerValues[pos];
      return Consts.TM.NotSet;
    }
      
    //------------------------------------------------------------------------------------
    //1 CheckData() Called from keyhandler (F2) !
    //------------------------------------------------------------------------------------

    public void CheckData()
    {
      // The entries and their parallel textmarker values are cleared together, so their indexes
      // stay paired.
      if(_markedEntries != null)
        _markedEntries.Clear();
      if(_textmarkerValues != null)
        _textmarkerValues.Clear();
    }

    //------------------------------------------------------------------------------------
    //1 ToString()
    //------------------------------------------------------------------------------------
    public override string ToString()
    {
      // Throws if GroupNameByUser or GroupNameDisplayed is null; the constructors set both to
      // empty.
      return "  " + DsplPathUrl.PadRight(20) + 
                   "  GrNameByUser:  " + GroupNameByUser.PadRight(10) + 
                   "  GrNameAsDispl: " + GroupNameDisplayed.PadRight(15);
    }

    /// ---------------------------------------------------------------------------------
    /// 1  WriteGroupLockFile()
    /// ---------------------------------------------------------------------------------

    public bool WriteGroupLockFile()
    {
      _errorText = null;
      bool success = true;
      // Lock files exist only beside local files; URL sources always return false.
      if (IsInternetFile)
        return false;

      string path = Path + ".LOCKED";

      // An existing lock file by anyone blocks this instance and sets ErrorText to "LOCKED". The
      // file is created only if it does not exist yet, so of two users locking at the same moment
      // the second one gets "LOCKED" too.
      if (File.Exists(path))
      {
        _errorText = "LOCKED";
        return false;
      }

      try
      {
        using (StreamWriter sw = new StreamWriter(new FileStream(path, FileMode.CreateNew), Encoding.Unicode))
        {
          sw.Write("\n  Locked by " + Environment.MachineName + @"\" + Environment.UserName + "\n");
          // Set inside the using, so a write failure after the file is opened still marks this
          // instance as the lock holder.
          _isLocked = true;
          sw.Close();
          success = true;
        }
      }
      catch (Exception x)
      {
        _errorText = File.Exists(path) ? "LOCKED" : x.Message;
        success = false;
      }
      return success;
    }


    /// ---------------------------------------------------------------------------------
    /// 1  RemoveLock()
    /// ---------------------------------------------------------------------------------

    public void RemoveLock(bool pAnyFile)
    {
      // OwnFileOnly removes only a lock this instance wrote. AnyFile also clears a lock left by
      // other users. Either way this instance no longer holds a lock afterwards.
      if (!pAnyFile && !_isLocked)
        return;
      _isLocked = false;

      string path = Path + ".LOCKED";
      if (!File.Exists(path))
        return;
      try
      {
        File.Delete(path);
      }
      catch (Exception) { }
    }


    //1 --------------------------------  privates  ------------------------------

    private bool GroupContainsFilter(string pFilter)
    {
      return true;
    }

    //--------------------------------  PropChanged  -------------------------------------------

    private void PropChanged(string propertyName)
    {
      if(PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    private string GetPureName()
    {
      // The part before the first '*', e.g. "Team*2" gives "Team". A leading '*' or no '*' returns
      // the whole name.
      int pos= GroupNameDisplayed.IndexOf("*");
      if(pos <= 0)
        return GroupNameDisplayed;
      return GroupNameDisplayed.Substring(0, pos);
    }


  } // class PublicGroupFileInfo
}
