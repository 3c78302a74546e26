/*
 * Shows a welcome window and inserts a TextBlock taken from resources into the scpMain panel; OK
 * closes it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calendar1.Windows
{
  public partial class WelcomeK1FreeWdw : Window
  {
    public WelcomeK1FreeWdw()
    {
      InitializeComponent();

      TextBlock tblNewUser  = FindResource("WelcomeDlg_TblNewUser") as TextBlock;
      // Inserting at index 1 requires scpMain to already hold at least one child; FindResource
      // throws if the key is not found.
      scpMain.Children.Insert(1, tblNewUser);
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
