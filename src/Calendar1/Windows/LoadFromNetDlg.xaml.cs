/*
 * Modal dialog that asks for a URL and an optional filter. Url starts with the default and
 * changes, together with Filter, only when Load is pressed, which also sets DialogResult to true.
 * Cancel closes without a result, so ShowDialog returns false and Filter stays empty.
 */
using System.IO;
using System.Windows;

namespace Calendar1.Windows {
   public partial class LoadFromNetDlg : Window {
      #region properties
      public string Url { get; private set; }
       public string Filter { get; private set; }
      #endregion properties

      #region ctor
      public LoadFromNetDlg(string pDefaultUrl) {
         InitializeComponent();
         Url = pDefaultUrl;
         tbxUrl.Text = Url;
         Filter = string.Empty;
         expFilter.IsExpanded = false;
         tbxUrl.SelectAll();
         tbxUrl.Focus();
      }
      #endregion ctor

      #region event handler
      void btnLoad_Click(object sender, RoutedEventArgs e) {
         Url = tbxUrl.Text;
         // A URL without an extension gets ".txt" appended, so ".../kalender" becomes
         // ".../kalender.txt".
         if (Path.GetExtension(Url) == string.Empty)
            Url += ".txt";
         Filter = tbxFilter.Text;
         DialogResult = true;
         Close();
      }

      void btnCancel_Click(object sender, RoutedEventArgs e) {
         Close();
      }

       private void expFilter_Expanded(object sender, RoutedEventArgs e)
       {

       }
      #endregion event handler

   }

}
