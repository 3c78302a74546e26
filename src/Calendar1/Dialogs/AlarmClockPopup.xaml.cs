/*
 * Shows an alarm message in a window and plays the chosen ring tone while the window is being
 * built. The user can dismiss it, or open NewAlarmJobDlg seeded with the current alarm job and
 * check the new job in through AlarmJobHandling. The popup closes only if that check-in succeeds.
 */
using System;
using System.Windows;

namespace Calendar1.Dialogs
{
  using System.Windows.Controls;
  using System.Windows.Resources;

  using PrivoVan;

  using Entities;
  using Handler;

  public partial class AlarmClockPopup : Window
  {
    AlarmJob _alarmJob;
    public string Message { get; set; }
    //
    //
    //---------------------------------------------------------------------------
    public AlarmClockPopup(string pMessage, string pTitle, 
                           AlarmJob.RingToneEn pRingTone, AlarmJob pAlarmJob)
    {
        InitializeComponent();
        Title         = pTitle;
        Message       = pMessage;
        _alarmJob     = pAlarmJob;

        // Raises the minimum width so the title fits: the measured width of the title plus a small
        // margin string is scaled by 1.3, and applied only when it exceeds the current MinWidth.
        double aMinWidth = Util.GetTextWidth(pTitle+"X ", this) *1.3;
        if (aMinWidth > this.MinWidth)
            this.MinWidth = aMinWidth;

        tblMessage.FontSize   = 20.0;
        tblMessage.FontStyle  = FontStyles.Italic;
        tblMessage.FontWeight = FontWeights.Normal;

        btnOk.FontSize   = 16.0;
        btnOk.FontStyle  = FontStyles.Normal;

        // Message is a plain auto-property with no change notification, so it must be set before
        // DataContext is assigned for the binding to pick it up.
        DataContext = this;
        // The tone starts during construction, before the window is shown.
        AlarmJobHandling.PlayRingTone(pRingTone);
    }
    //
    //
    //---------------------------------------------------------------------------
    private void btnOk_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
    //
    //
    //---------------------------------------------------------------------------
    private void btnNewAlarmJob_Click(object sender, RoutedEventArgs e)
    {
        NewAlarmJobDlg aAlarmJobDlg = new NewAlarmJobDlg(_alarmJob);
        aAlarmJobDlg.ShowDialog();
        // If the dialog leaves AlarmJob null, nothing happens and the popup stays open.
        if (aAlarmJobDlg.AlarmJob != null)
        {
            // On a failed check-in the popup stays open and shows the handler's ErrorText.
            bool ok = AlarmJobHandling.CheckInReminder(aAlarmJobDlg.AlarmJob);
            if (ok)
            {
                this.Close();
            }
            else 
            {
                MsgBoxes.Error( AlarmJobHandling.ErrorText);
            }
        }
    }
    //
    //
    //---------------------------------------------------------------------------
    private void RingRing()
    {
        // Plays a WAV from an application resource; any failure, such as a missing resource, is
        // shown in an info box instead of being thrown.
        try
        {
            StreamResourceInfo streamInfo
              = Application.GetResourceStream(new Uri("../Images/alter_wecker.wav", UriKind.Relative));
            System.Media.SoundPlayer player = new System.Media.SoundPlayer(streamInfo.Stream);
            player.Play();
        }
        catch (Exception ex)
        {
            MsgBoxes.Info(ex.Message, "SoundProblem");
        }
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
    }
  }
}
