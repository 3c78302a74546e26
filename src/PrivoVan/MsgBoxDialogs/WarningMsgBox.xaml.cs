/*
 * A WPF warning dialog that shows Message with a single OK button that only closes it. It beeps
 * when constructed and binds to itself through DataContext.
 */
using System.Media;
using System.Windows;
using System.Windows.Controls;
using Calendar1.Data;
using System.Windows.Threading;

namespace PrivoVan.MsgBoxDialogs
{
   public partial class WarningMsgBox : Window
    {
        public string Message { set; get; }

        public WarningMsgBox(string pMessage, string pTitle)
        {
            this.InitializeComponent();
            this.Title = pTitle;
            this.Message = pMessage;
            this.tblMessage.FontSize = 14;
            this.tblMessage.FontStyle = FontStyles.Italic;
            this.tblMessage.FontWeight = FontWeights.Normal;
            this.btnOk.FontSize = 16;
            this.btnOk.FontStyle = FontStyles.Normal;
            // Caps the height at 90% of the primary screen height, for example 1080 gives 972
            // device-independent units.
            this.MaxHeight = SystemParameters.PrimaryScreenHeight * 0.9;
            this.DataContext = this;
            SystemSounds.Beep.Play();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

   }
}
