/*
 * Shows an informational message, bound through the window's own Message property, plays the
 * system asterisk sound and closes on OK.
 */
using System.Windows;
using System.Windows.Controls;

namespace PrivoVan.MsgBoxDialogs
{
  public partial class InfoMsgBox : Window
  {
    public string Message { get; set; }
    //
    //
    //-----------------------------------------------------------------------------------------
    public InfoMsgBox(string pMessage, string pTitle)
    {
        InitializeComponent();
        Title = pTitle;
        Message = pMessage;
        tblMessage.FontSize = 20;
        tblMessage.FontStyle = FontStyles.Italic;
        tblMessage.FontWeight = FontWeights.Normal;

        btnOk.FontSize = 16.0;
        btnOk.FontStyle = FontStyles.Normal;
        // Keeps the window within 90% of the primary screen height.
        MaxHeight = SystemParameters.PrimaryScreenHeight * 0.9;

        // Message has no change notification, so it is assigned before DataContext for the binding
        // to read it.
        DataContext = this;
        System.Media.SystemSounds.Asterisk.Play();
    }
    //
    //
    //---------------------------------------------------------------------------
    private void btnOk_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
  }
}
