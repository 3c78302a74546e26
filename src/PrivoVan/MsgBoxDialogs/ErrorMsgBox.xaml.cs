/*
 * Shows an error in a window: the constructor sets the title and Message, styles the message text
 * and OK button, and limits height to 90% of the primary screen. It makes the window its own
 * DataContext so bindings resolve against it, and plays the system Hand sound. OK closes the
 * window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using System.Media;

namespace PrivoVan.MsgBoxDialogs
{
    public partial class ErrorMsgBox : Window
    {

        public ErrorMsgBox(string pMessage, string pTitle)
        {
            InitializeComponent();

            this.Title = pTitle;

            this.Message = pMessage;

            tblMessage.FontSize = 20;
            tblMessage.FontStyle = FontStyles.Italic;
            tblMessage.FontWeight = FontWeights.Normal;

            btnOk.FontSize = 16;
            btnOk.FontStyle = FontStyles.Normal;


            this.MaxHeight = SystemParameters.PrimaryScreenHeight * 0.9;



            this.DataContext = this;

            SystemSounds.Hand.Play();
        }

        public string Message { get; set; }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


    }
}
