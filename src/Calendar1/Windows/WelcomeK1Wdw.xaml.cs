/*
 * A welcome window that inserts one of two hint texts, chosen by whether setup and data were
 * copied from another edition, and closes on the start button.
 */
using System.Windows;
using System.Windows.Controls;

using C1Wdw = Calendar1.Windows;

namespace Calendar1.Windows
{
    public partial class WelcomeK1Wdw : Window
    {
        public WelcomeK1Wdw(bool pSetupAndDataCopiedFromK1free)
        {
            InitializeComponent();

            string hintTblName = pSetupAndDataCopiedFromK1free ?  "WelcomeDlg_TblK1UpgraderFormFree" : "WelcomeDlg_TblNewUser";
            TextBlock tblHint= this.FindResource(hintTblName) as TextBlock;
            // The hint goes in at child position 1, right after the first element of scpMain.
            this.scpMain.Children.Insert(1, tblHint);

            this.btnStart.Content = this.FindResource("WelcomeDlg_TblStartBtn") as TextBlock;
        }
        
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
   }
}
