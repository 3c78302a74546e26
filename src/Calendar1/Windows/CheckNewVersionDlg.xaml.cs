/*
 * Dialog that shows the running and current version strings through data binding to itself, with
 * buttons to open the download page or a details target, or to cancel. After the dialog closes,
 * callers can read DownloadStarted to learn whether the load button or the website link was
 * chosen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;


namespace Calendar1.Windows
  {
  /// <summary>
  /// Interaction logic for CheckNewVersionDlg.xaml
  /// </summary>
  public partial class CheckNewVersionDlg : Window
    {
    #region Properties
    public string RunningVersionText { get; set; }

    public string CurrentVersionText { get; set; }

    public bool CurVersionFound { get; set; }

    public bool VersionIsCurrent { get; set; }
    
    public bool DownloadStarted { get; set; }
    
    public string Error { get; set; }
    #endregion properties


    #region Constructor
    public CheckNewVersionDlg(Version pRunningVersion, Version pCurrentVersion)
      {
      this.InitializeComponent();

      // A null version throws here; otherwise ToString gives the dotted form with as many
      // components as the Version has, for example 1.2.3.
      this.RunningVersionText = pRunningVersion.ToString();
      this.CurrentVersionText = pCurrentVersion.ToString();

      this.DownloadStarted = false;
      // Assigned after the version texts are set, so the first binding pass already sees them.
      DataContext = this;
      }
    #endregion Constructor


    #region Event Handling

    private void btnLoad_Click(object sender, RoutedEventArgs e)
      {
      // The flag is set and the window closed before the launch, so DownloadStarted stays true
      // even when Process.Start fails and only a warning appears.
      this.DownloadStarted = true;
      this.Close();
      try
        {
        System.Diagnostics.Process.Start(Constants.Consts.ApplUrl);
        }
      catch (Exception x) { PrivoVan.MsgBoxes.Warning("Ups <" + x.Message + ">"); }
      }


    private void btnCancel_Click(object sender, RoutedEventArgs e)
      {
      this.Close();
      }
    
    
    private void btnDetails_Click(object sender, RoutedEventArgs e)
      {
      // This launch has no try/catch, so a failing start propagates out of the handler.
      System.Diagnostics.Process.Start(Handler.NewVersionChecker.K1VersionShowFn);
      }


    private void Hyperlink_Website_Click(object sender, RoutedEventArgs e)
      {
      Hyperlink link = sender as Hyperlink;
      this.DownloadStarted = true;
      this.Close();
      try
        {
        // A sender that is not a Hyperlink skips the launch, but by then DownloadStarted is
        // already true and the window is closed.
        if (link != null) System.Diagnostics.Process.Start(link.NavigateUri.ToString());
        }
      catch (Exception x) { PrivoVan.MsgBoxes.Warning("Ups <" + x.Message + ">"); }
      }


    private void Window_Closed(object sender, EventArgs e)
      {
      }

    #endregion Event Handling
    }
  }
