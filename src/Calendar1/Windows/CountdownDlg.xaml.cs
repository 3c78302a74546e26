/*
 * A window that shows the days left from ExpirationChecker, bound through a DataContext that
 * points at itself. The buy button opens BuyMailDlg modally and closes this window after a
 * purchase.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calendar1.Windows
{
 using Calendar1.Handler;

 public partial class CountdownDlg : Window
 {
  public string DaysLeftText
  {
   get
   {
    int days=ExpirationChecker.DaysLeft;
    // Zero and negative counts also take the singular "Tag".
    if(days<=1)
     return days+" Tag";
    else
     return days+" Tage";
   }
  }

  public CountdownDlg()
  {
   InitializeComponent();

   TextBlock ret=this.FindResource("CsuDlg_tbl_Body") as TextBlock;
   // Puts the body text from the resources second in stpMain.
   stpMain.Children.Insert(1,ret);

   this.DataContext=this;

  }

  private void btnBuy_Click(object sender,RoutedEventArgs e)
  {
   BuyMailDlg bmd=new BuyMailDlg();
   bmd.ShowDialog();

   if(bmd.Bought)
    this.Close();

  }

  private void btnDecideLater_Click(object sender,RoutedEventArgs e)
  {
  }
 }
}
