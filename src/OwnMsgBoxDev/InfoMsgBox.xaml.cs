/*
 * Shows a message in a window titled "Information", with the message set large, bold and italic.
 * The system asterisk sound plays on construction, and the OK button closes the window.
 */
using System;
using System.Media;
using System.Windows;
using System.Windows.Controls;

using Calendar1.Data;

namespace OwnMsgBoxDev
{
    /// <summary>
    /// Interaction logic for InfoMsgBox.xaml
    /// </summary>
    public partial class InfoMsgBox : Window
    {
        private const double FONT_SIZE_MSG = 20;
        public String Message {get; set;}
        public InfoMsgBox(String pMessage)
        {
            InitializeComponent();

            Title = "Information";
            Message = pMessage;

            tblMessage.FontSize = FONT_SIZE_MSG;
            tblMessage.FontStyle = FontStyles.Italic;
            tblMessage.FontWeight = FontWeights.Bold;

            btnOk.FontSize = 16;
            btnOk.FontStyle = FontStyles.Normal;


            // DataContext is set after Message is assigned, so bindings read the given message.
            this.DataContext = this;
            SystemSounds.Asterisk.Play();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
