/*
 * A dialog that builds a reminder (AlarmJob) from a text and a fire time picked in one of three
 * ways: before a timed calendar entry, at a date and time, or in a span from now. Three
 * constructors prefill the fields: one from free text, one from an Entry, one from an existing
 * AlarmJob. Each loads the global BasicSetup from XML if it is still null and takes the default
 * times from it. Radio buttons and their text boxes keep each other in sync through click and
 * focus handlers. GetMaskData reads the chosen mode, parses and checks the time, and stores the
 * new job in _alarmJob; an error text it sets is left in _errorStr.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;
using System.Threading;

using Calendar1.Entities;
using Calendar1.Utilities;
using PrivoVan;

namespace Calendar1.Dialogs
{
 public partial class NewAlarmJobDlg : Window
 {
  /// <summary>
  /// Stays null until GetMaskData succeeds, except in the edit constructor, which sets it to the
  /// passed job.
  /// </summary>
  AlarmJob _alarmJob;

  /// <summary>
  /// Both are captured once per dialog, so "today" and "tomorrow" in the time boxes mean relative
  /// to when the dialog opened.
  /// </summary>
  DateTime _now=DateTime.Now;
  DateTime _today=DateTime.Now.Date;

  bool _doDeleteReminder;
  Entry _entry;
  AlarmJob.RingToneEn _ringToneAtStart;

  AlarmJob.TimeChooseModeEn _timeChooseMode;

  TimePicker _timePicker=null;
  string _errorStr;

  //------ public properties

  public AlarmJob AlarmJob { get { return _alarmJob; } }
  public bool DoDeleteReminder { get { return _doDeleteReminder; } }
  public string ErrorText { get; set; }

  /// <summary>
  /// Free-text reminder: there is no entry, so the Before row and its radio button are hidden.
  /// </summary>
  public NewAlarmJobDlg(string pAlarmText)
  {
   InitializeComponent();
   SetTbxwidths();

   grdRemind.RowDefinitions[0].Height=new GridLength(0);
   rbnRemindBefore.Visibility=Visibility.Collapsed;

   _errorStr=string.Empty;
   _entry=null;
   _doDeleteReminder=false;
   _alarmJob=null;

   if (Data.Global.BasicSetup==null)
   {
    Data.Global.BasicSetup=Data.BasicSetup.LoadFromXML();
   }

   tbxText.Text=pAlarmText;
   DateTime seldDateTime=_today+Data.Global.BasicSetup.RemindAt;
   // The body runs at most once, because after it seldDateTime equals _now, so a past default time
   // becomes the current time.
   while (seldDateTime<_now)
   {
    seldDateTime=_now;
   }
   tbxRemindAt.Text=DateTimeString(seldDateTime);
   // This overwrites the sample text that SetTbxwidths put into the box for measuring.
   tbxRemindIn.Text=Data.Global.BasicSetup.RemindIn.ToString("T");

   tbxText.Focus();
   tbxText.SelectAll();
   SetRbns();

   /// Sets the design of this call, can stuff be saved to calendar
   btnSave.Foreground=(Brush)FindResource("DimmedBlack");
   btnSave.ToolTip=FindResource("Msg_NotAvailableInCalendar1_Free");


  }
  public NewAlarmJobDlg() : this(TG.get("AlarmJobNew_DefaultMessage")) { }

  /// <summary>
  /// Reminder about a calendar entry; Before is offered only when the entry has a time that is
  /// still in the future.
  /// </summary>
  public NewAlarmJobDlg(Entry pEn)
  {
   InitializeComponent();

   /// Sets the design of this call, can stuff be saved to calendar
   btnSave.Foreground=(Brush)FindResource("DimmedBlack");
   btnSave.ToolTip=FindResource("Msg_NotAvailableInCalendar1_Free");
   SetTbxwidths();

   DateTime now=DateTime.Now;

   _errorStr=string.Empty;
   _entry=pEn;

   _doDeleteReminder=false;

   if (_entry.HasTime) /// entry mit Zeit
   {
    tbxText.Text=_entry.Name+" ("+_entry.TimeStr+")";

    TimeSpan remindBefore=new TimeSpan(0,15,0);

    /// Zeit bis Veranstaltung kleiner als die vorgeschlagene Vorankündigungszeit von 15 min
    TimeSpan timeSpan=_entry.Date-now;
    if (timeSpan.TotalSeconds>0)
    {
     // Seconds are dropped, so the remaining time in whole minutes is compared with the 15-minute
     // default. For example, 9 min 40 s left proposes 9 minutes.
     timeSpan=new TimeSpan(timeSpan.Days,timeSpan.Hours,timeSpan.Minutes,0);
     if (timeSpan<remindBefore) remindBefore=timeSpan;

     tbxRemindBefore.Text=remindBefore.ToString("g");
     rbnRemindBefore.IsChecked=true;
    }
    else
    {
     // An entry in the past can't be reminded of in advance, so Before is hidden and At is chosen
     // instead.
     grdRemind.RowDefinitions[0].Height=new GridLength(0);
     rbnRemindBefore.Visibility=Visibility.Collapsed;
     rbnRemindAt.IsChecked=true;
    }

    DateTime seldDateTime=_entry.Date;
    // A past entry time is pushed to 15 minutes from now, so the proposed At time is never already
    // over.
    if (seldDateTime<now) seldDateTime=now+TimeSpan.FromMinutes(15);

    tbxRemindAt.Text=DateTimeString(seldDateTime);

    grdRemind.RowDefinitions[2].Height=new GridLength(0);
   }
   else /// entry ohne Zeit; nicht möglich
   {
    tbxText.Text=_entry.Name;

    grdRemind.RowDefinitions[0].Height=new GridLength(0);
    rbnRemindBefore.Visibility=Visibility.Collapsed;

    // Untimed entries default to noon of their day; if that has passed, the next full hour is
    // used, e.g. 14:37 gives 15:00.
    DateTime dt=pEn.Date+new TimeSpan(12,0,0);
    if (dt<now)
    {
     dt=now+new TimeSpan(1,0,0);
     dt=new DateTime(dt.Year,dt.Month,dt.Day,dt.Hour,0,0);
    }
    tbxRemindAt.Text=DateTimeString(dt);
   }

   if (Data.Global.BasicSetup==null)
   {
    Data.Global.BasicSetup=Data.BasicSetup.LoadFromXML();
   }

   tbxRemindIn.Text=PrivoVan.Util.HourMinuteStr(Data.Global.BasicSetup.RemindIn);

   SetRbns();
   // This runs after the branches above and checks At only when Before was not checked there.
   if (rbnRemindBefore.IsChecked!=true) rbnRemindAt.IsChecked=true;

   tbxText.Focus();
   tbxText.SelectAll();
  }

  /// <summary>
  /// Edit mode: only the text is taken from the job; the times come from the setup defaults, not
  /// from the job.
  /// </summary>
  public NewAlarmJobDlg(AlarmJob pAlarmJob)
  {
   InitializeComponent();
   SetTbxwidths();

   tblHeadLine.Text=TG.get("AlarmJobNew_EditTODRem");

   _alarmJob=pAlarmJob;
   grdRemind.RowDefinitions[0].Height=new GridLength(0);
   rbnRemindBefore.Visibility=Visibility.Collapsed;
   _errorStr=string.Empty;
   _entry=null;
   _doDeleteReminder=false;

   tbxText.Text=pAlarmJob.Text;

   if (Data.Global.BasicSetup==null)
   {
    Data.Global.BasicSetup=Data.BasicSetup.LoadFromXML();
   }
   DateTime dt=_today+Data.Global.BasicSetup.RemindAt;
   // Moves forward in whole hours until strictly after now, e.g. default 09:00 at 11:20 gives
   // 12:00.
   while (dt<=_now)
   {
    dt=dt.AddHours(1);
   }
   tbxRemindAt.Text=DateTimeString(dt);
   tbxRemindIn.Text=Data.Global.BasicSetup.RemindIn.ToString("T");

   SetRbns();

   tbxText.Focus();
   tbxText.SelectAll();
  }

  public void SetText(string pText)
  {
    tbxText.Text=pText;
  }

  private void btnTimePicker_Click(object sender,RoutedEventArgs e)
  {
   // The popup is created once and reused; the button toggles it open or closed.
   if (_timePicker==null)
   {
    _timePicker=new TimePicker();
    _timePicker.PlacementTarget=btnTimePicker;
    _timePicker.Placement=PlacementMode.Right;
    // Moves the popup up by half its maximum height plus 40 so it sits beside the button and is
    // not hung below it.
    _timePicker.VerticalOffset=-1*((_timePicker.MaxHeight/2)+40);
    _timePicker.HorizontalOffset=10;
    _timePicker.IsOpen=false;
    _timePicker.Closed+=_timePopup_Closed;
   }
   if (_timePicker.IsOpen==false)
   {
    _timePicker.IsOpen=true;
    _timePicker.ScrollToMiddle();
   }
   else
   {
    _timePicker.IsOpen=false;
   }
  }

  /// <summary>
  /// A picked time replaces the time part of tbxRemindAt and keeps its first (date) word; it also
  /// switches to At mode.
  /// </summary>
  void _timePopup_Closed(object sender,EventArgs e)
  {
   if (string.IsNullOrEmpty(_timePicker.SelectedTimeOfDayStr)==false)
   {
    rbnRemindAt.IsChecked=true;
    tbxRemindAt.Text=AppendTime(tbxRemindAt.Text,_timePicker.SelectedTimeOfDayStr);
   }
  }

  //------ events

  void btnOk_Click(object sender,RoutedEventArgs e)
  {
   System.Diagnostics.Process.Start(TG.get("Gen_ApplUrlFullVersion"));
  }

  private void rbnClickEH(object sender,RoutedEventArgs e)
  {
   // Focusing the matching text box also fires its GotFocus handler, which checks this radio
   // button again.
   RadioButton rbn=sender as RadioButton;
   if (rbn==null) return;
   if (rbn==rbnRemindBefore)
   {
    tbxRemindBefore.Focus(); tbxRemindBefore.SelectAll();
   }
   else if (rbn==rbnRemindAt)
   {
    tbxRemindAt.Focus(); tbxRemindAt.SelectAll();
   }
   else if (rbn==rbnRemindIn)
   {
    tbxRemindIn.Focus(); tbxRemindIn.SelectAll();
   }
  }

  private void tbxRemindBefore_GotFocus(object sender,RoutedEventArgs e)
  {
   rbnRemindBefore.IsChecked=true;
  }
  private void tbxRemindAt_GotFocus(object sender,RoutedEventArgs e)
  {
   rbnRemindAt.IsChecked=true;
  }
  private void tbxRemindIn_GotFocus(object sender,RoutedEventArgs e)
  {
   rbnRemindIn.IsChecked=true;
  }

  private void btnPlayTone_Click(object sender,RoutedEventArgs e)
  {
   PlayRingTone(GetRingToneFromRbns());
  }


  private void btnCancel_Click(object sender,RoutedEventArgs e)
  {
   Close();
  }

  private void Window_Closed(object sender,EventArgs e)
  {

  }

  //------ private methods


  private bool GetMaskData()
  {
   // Returns false either with _errorStr set, or after DTFromTbx has already shown a warning; on
   // success _alarmJob and _timeChooseMode are both set.
   string alarmText=null;
   DateTime fireDT=DateTime.MinValue;
   DateTime now=PrivoVan.Util.NowSec();

   _errorStr=string.Empty;

   if (string.IsNullOrEmpty(tbxText.Text)==false) alarmText=tbxText.Text;
   else
   {
    _errorStr=TG.get("AlarmJobNew_MsgEnterText");
    tbxText.Focus();
    return false;
   }
   if (rbnRemindAt.IsChecked.Value==true)
   {
    fireDT=DTFromTbx(tbxRemindAt);
    // DTFromTbx gives MinValue for unparsable or empty text; in that case _errorStr stays empty.
    if (fireDT==DateTime.MinValue) return false;

    if (_entry==null) // onyl for explicit TO_DO reminders
    {
     // A past time for a free reminder moves to the next day, e.g. at 18:00 both 17:00 (asked
     // first, under 12 h) and 05:00 (silent, 13 h) become tomorrow.
     if (fireDT<now)
     {
      if ((now-fireDT).TotalHours<12)
      {
       if (MsgBoxes.Question(TG.get("AlarmJobNew_QstRemTomorrow"))!=MessageBoxResult.Yes)
       {
        tbxRemindAt.SelectAll();
        tbxRemindAt.Focus();
        return false;
       }
      }
      fireDT=fireDT+TimeSpan.FromDays(1);
     }
    }
    else // rem. about an entry
    {
     // A time after a timed entry's start is taken as it is, without the past check below.
     if (_entry.HasTime && fireDT>_entry.Date)
     {
      /// go on regardless
     }
     else if (fireDT<now)
     {
      _errorStr=TG.get("AlarmJobNew_MsgTimeOver");
      tbxRemindAt.SelectAll();
      tbxRemindAt.Focus();
      return false;
     }
    }
   }
   else if (rbnRemindIn.IsChecked.Value==true)
   {
    TimeSpan tsp=ParseTimeSpan(tbxRemindIn.Text);
    if (tsp==TimeSpan.MinValue)
    {
     _errorStr=TG.get("AlarmJobNew_MsgTimeInvalid");
     tbxRemindIn.SelectAll();
     tbxRemindIn.Focus();
     return false;
    }
    fireDT=now+tsp;
    if (Data.Global.OSisXP) fireDT=fireDT.DTMinute();
   }
   else if (rbnRemindBefore.IsChecked.Value==true)
   {
    TimeSpan tsp=ParseTimeSpan(tbxRemindBefore.Text);
    if (tsp==TimeSpan.MinValue)
    {
     _errorStr=TG.get("AlarmJobNew_MsgTimeInvalid");
     tbxRemindBefore.SelectAll();
     tbxRemindBefore.Focus();
     return false;
    }
    // Counts back from the entry's start, e.g. entry at 14:00 with "0:15" gives 13:45.
    fireDT=_entry.Date.DTMinute()-tsp;
    if (fireDT<now)
    {
     _errorStr=TG.get("AlarmJobNew_MsgTimeOver");
     tbxRemindBefore.SelectAll();
     tbxRemindBefore.Focus();
     return false;
    }
   }

   // MinValue marks a job with no timed entry behind it.
   DateTime entryDT=(_entry!=null && _entry.HasTime==true ? _entry.Date : DateTime.MinValue);

   _alarmJob=new AlarmJob(alarmText,entryDT,fireDT);
   _alarmJob.EntryId=new Entry.IDStruct(_entry);

   _alarmJob.RingTone=GetRingToneFromRbns();

   // The mode goes into the dialog field, not into the AlarmJob.
   if (rbnRemindBefore.IsChecked.Value==true)
   {
    _timeChooseMode=AlarmJob.TimeChooseModeEn.Before;
   }
   else if (rbnRemindAt.IsChecked.Value==true)
   {
    _timeChooseMode=AlarmJob.TimeChooseModeEn.At;
   }
   else if (rbnRemindIn.IsChecked.Value==true)
   {
    _timeChooseMode=AlarmJob.TimeChooseModeEn.In;
   }
   else
   {
    _timeChooseMode=AlarmJob.TimeChooseModeEn.Undef;
   }
   return true;
  }

  private AlarmJob.RingToneEn GetRingToneFromRbns()
  {
   if (rbnToneWindowsShort.IsChecked.Value==true) return AlarmJob.RingToneEn.WindowsShort;
   else if (rbnToneWindowsLong.IsChecked.Value==true) return AlarmJob.RingToneEn.WindowsLong;
   else return AlarmJob.RingToneEn.AlarmClock;
  }

  private DateTime GetTime(string pStr)
  {
   return DateTime.MinValue;
  }


  private void SetMaskData()
  {

  }


  /// <summary>
  /// Splits on colon, dot and space and reads up to three numbers as hours, minutes and seconds;
  /// words after the third are ignored. A non-numeric one among the first three gives MinValue.
  /// Empty text gives a zero span. Values are not range-checked, e.g. "0:90" gives 1 h 30 min.
  /// </summary>
  private TimeSpan ParseTimeSpan(string pStr)
  {
   TimeSpan timeSpan=TimeSpan.MinValue;
   int hour=0;
   int min=0;
   int sec=0;

   string s=pStr;
   char[] delimiterChars={ ':','.',' ' };

   string[] strArr=s.Split(delimiterChars,StringSplitOptions.RemoveEmptyEntries);

   if (strArr.Length>0)
   {
    bool ok=Int32.TryParse(strArr[0],out hour);
    if (ok==false) return timeSpan;
   }
   if (strArr.Length>1)
   {
    bool ok=Int32.TryParse(strArr[1],out min);
    if (ok==false) return timeSpan;
   }
   if (strArr.Length>2)
   {
    bool ok=Int32.TryParse(strArr[2],out sec);
    if (ok==false) return timeSpan;
   }

   timeSpan=new TimeSpan(hour,min,sec);

   if (s.ToLower().Contains("pm") || s.ToLower().Contains("p.m.") )
   {
    if (timeSpan.Hours<12)
    {
     timeSpan=timeSpan.Add(TimeSpan.FromHours(12));
    }
   }

   return timeSpan;
  }
  /// <summary>
  /// The short Windows sound is the default tone.
  /// </summary>
  private void SetRbns()
  {
   rbnToneWindowsShort.IsChecked=true;
  }

  /// <summary>
  /// A leading "+" or "-" sets pOffsetKind to 1 or -1, and every such sign in the string is removed
  /// before parsing.
  /// </summary>
  private TimeSpan ParseTime(string pStr,out int pOffsetKind)
  {
   pOffsetKind=0;
   string locStr=pStr.Trim();
   if (locStr.StartsWith("+"))
   {
    pOffsetKind=+1;
    locStr=locStr.Replace("+","");
   }
   else if (locStr.StartsWith("-"))
   {
    pOffsetKind=-1;
    locStr=locStr.Replace("-","");
   }

   return ParseTimeSpan(locStr);

  }

  private string DateTimeString(DateTime pDT)
  {
   // Produces text DTFromTbx can read back, e.g. the day after _today at 7:05 becomes the Tomorrow
   // label plus the hour-minute string.
   string te=pDT.Date==_today ? TG.get("Gen_Today") : (pDT.Date-_today==TimeSpan.FromDays(1) ? TG.get("Gen_Tomorrow") : pDT.ToShortDateString());
   return te+" "+PrivoVan.Util.HourMinuteStr(pDT.TimeOfDay);
  }

  public DateTime DTFromTbx(TextBox pTbx)
  {
   string errorMsg=string.Empty;
   DateTime dt=DateTime.MinValue;
   // A single word is read as a time today; a Today or Tomorrow label (case-insensitive) becomes
   // that day's short date. Dots in the time become colons, so "Tomorrow 7.15" gives 07:15
   // tomorrow. Words beyond the second are ignored.
   string[] dtStrs=pTbx.Text.Split(new char[] { ' ',',' },StringSplitOptions.RemoveEmptyEntries);
   if (dtStrs.Length==1)
   {
    string locStr=dtStrs[0];
    dtStrs=new string[2];
    dtStrs[0]=TG.get("Gen_Today");
    dtStrs[1]=locStr;
   }
   if (dtStrs.Length>=2)
   {
    string ds;
    if (dtStrs[0].Trim().ToLower()==TG.get("Gen_Today").ToLower())
    {
     ds=_today.ToShortDateString();
    }
    else if (dtStrs[0].Trim().ToLower()==TG.get("Gen_Tomorrow").ToLower())
    {
     ds=(_today +TimeSpan.FromDays(1)).ToShortDateString();
    }
    else
    {
     ds=dtStrs[0];
    }

    string ts=dtStrs[1].Replace(".",":");
    bool ok=DateTime.TryParse(ds+" "+ts,out dt);

    if (ok==false)
    {
     errorMsg=TG.get("AlarmJobNew_MsgDateTineInvalid");
    }

   }

   // Only a failed parse warns; too few words return MinValue silently.
   if (string.IsNullOrEmpty(errorMsg)==false)
   {
    MsgBoxes.Warning(errorMsg);
    pTbx.SelectAll();
    pTbx.Focus();
    return dt;
   }

   return dt;
  }

  /// <summary>
  /// Keeps the first word as the date and replaces the rest with the time; empty text falls back to
  /// today's label.
  /// </summary>
  private string AppendTime(string pDateStr,TimeSpan pTsp)
  {
   string s;
   string[] dtStrs=pDateStr.Split(new char[] { ' ' },StringSplitOptions.RemoveEmptyEntries);

   if (dtStrs.Length==0) s=TG.get("Gen_Today")+" "+PrivoVan.Util.HourMinuteStr(pTsp);
   else s=dtStrs[0]+" "+PrivoVan.Util.HourMinuteStr(pTsp);
   return s;
  }

  private string AppendTime(string pDateStr,string pTimeOfDayStr)
  {
   string s;
   string[] dtStrs=pDateStr.Split(new char[] { ' ' },StringSplitOptions.RemoveEmptyEntries);

   // This overload takes its today label from CountryFileData, the other one from TG.
   if (dtStrs.Length==0) s=Data.CountryFileData.LangToday+" "+pTimeOfDayStr;
   else s=dtStrs[0]+" "+pTimeOfDayStr;
   return s;
  }

  /// <summary>
  /// Fixes each box to the measured width of a sample plus one extra character; Before shares the
  /// width of In. It must run before the constructors fill tbxRemindIn.
  /// </summary>
  void SetTbxwidths()
  {
   tbxRemindAt.MinWidth=PrivoVan.Util.GetTextWidth("11.12.2013 22:22X",tbxRemindAt);
   tbxRemindAt.MaxWidth=tbxRemindAt.MinWidth;

   tbxRemindIn.Text="00:30:00";
   tbxRemindIn.MinWidth=PrivoVan.Util.GetTextWidth(tbxRemindIn.Text+"X",tbxRemindAt);
   tbxRemindIn.MaxWidth=tbxRemindIn.MinWidth;

   tbxRemindBefore.MinWidth=tbxRemindBefore.MaxWidth=tbxRemindIn.MinWidth;
  }


  private static void PlayRingTone(AlarmJob.RingToneEn pRingTone)
  {

   switch (pRingTone)
   {
    case AlarmJob.RingToneEn.WindowsShort:
     System.Media.SystemSounds.Asterisk.Play();
     break;
    case AlarmJob.RingToneEn.WindowsLong:
     System.Media.SystemSounds.Asterisk.Play();
     // Four plays 300 ms apart; Thread.Sleep blocks the calling thread for about 0.9 s.
     for (int i=0;i<3;i++)
     {
      Thread.Sleep(300);
      System.Media.SystemSounds.Asterisk.Play();
     }
     break;
    case AlarmJob.RingToneEn.AlarmClock:
     try
     {
      // Reads the WAV from the application resources; any failure is shown in an info box instead
      // of being thrown.
      StreamResourceInfo streamInfo=Application.GetResourceStream(new Uri("../Images/alter_wecker.wav",UriKind.Relative));
      System.Media.SoundPlayer player=new SoundPlayer(streamInfo.Stream);
      player.Play();
     }
     catch (Exception e)
     {
      MsgBoxes.Info(e.Message,TG.get("AlarmJobNew_MsgSondProb"));
     }
     break;
    default:
     break;
   }
  }
 }
}
