/*
 * Window that offers buying, key-file import or closing. It puts the "ThankYou_TBL_Body" text
 * block from its resources in second place in scpMain. Three hidden commands on Ctrl+Alt+Shift
 * with Q, W and N call ExpirationChecker to create the key file, delete it, or delete the
 * test-period expiration files. KeyFileImported tells the caller whether the window closed after a
 * successful import.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Calendar1.Handler;
using Calendar1.Utilities;

namespace Calendar1.Windows {
   /// <summary>
   /// Interaction logic for ThankYouWdw.xaml
   /// </summary>
   public partial class ThankYouWdw : Window {

      #region properties

      /// <summary>
      /// These static properties are replaced in every constructor call, so they refer to the
      /// commands of the window created last.
      /// </summary>
      public static RoutedUICommand SaveMoneyCmd1 { get; private set; }                   // Create Keyfile
      public static RoutedUICommand SaveMoneyCmd2 { get; private set; }                   // Delete Keyfile
      public static RoutedUICommand SaveMoneyCmd3 { get; private set; }                   // Delete all testperiodexp-files

      public bool KeyFileImported { get; private set; }                               // true /wenn dlg-Close bei erfolgreichem  Keyfile-Import
      #endregion properties

      #region ctor
      public ThankYouWdw() {
         InitializeComponent();

         TextBlock bodyTbl = FindResource("ThankYou_TBL_Body") as TextBlock;
         // Index 1 places the body text after the first child of the panel.
         scpMain.Children.Insert(1, bodyTbl);

         // Each command is bound to this window only, so its gesture works only while the window
         // has focus.
         SaveMoneyCmd1 = new RoutedUICommand("TheTrick1", "TheTrick1", typeof(ThankYouWdw));
         SaveMoneyCmd1.InputGestures.Add(new KeyGesture(Key.Q, ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift));    // Create Keyfile
         CommandBindings.Add(new CommandBinding(SaveMoneyCmd1, HandleCreateKeyFileCmdExecuted));

         SaveMoneyCmd2 = new RoutedUICommand("TheTrick2", "TheTrick2", typeof(ThankYouWdw));
         SaveMoneyCmd2.InputGestures.Add(new KeyGesture(Key.W, ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift));    // Delete Keyfile
         CommandBindings.Add(new CommandBinding(SaveMoneyCmd2, HandleDeleteKeyFileCmdExecuted));

         SaveMoneyCmd3 = new RoutedUICommand("TheTrick3", "TheTrick3", typeof(ThankYouWdw));
         SaveMoneyCmd3.InputGestures.Add(new KeyGesture(Key.N, ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift));    // Delete all testperiodexp-files
         CommandBindings.Add(new CommandBinding(SaveMoneyCmd3, HandleDeleteTestperiodexpFilesCmdExecuted));

         KeyFileImported = false;
      }
      #endregion ctor

      #region event handler
      /// <summary>
      /// The window stays open unless BuyMailDlg reports a purchase.
      /// </summary>
      void btnBuy_Click(object sender, RoutedEventArgs e) {
         
         var dlg = new BuyMailDlg();
         dlg.ShowDialog();
         if (dlg.Bought)
            Close();
      }

      void btnByeBye_Click(object sender, RoutedEventArgs e) {
         Close();
      }

      void btnDecideLater_Click(object sender, RoutedEventArgs e) {
      }

      void HandleCreateKeyFileCmdExecuted(object sender, ExecutedRoutedEventArgs e) {
         ExpirationChecker.CreateKeyFile();

      }

      void HandleDeleteKeyFileCmdExecuted(object sender, ExecutedRoutedEventArgs e) {
         ExpirationChecker.DeleteKeyFile();
      }

      void HandleDeleteTestperiodexpFilesCmdExecuted(object sender, ExecutedRoutedEventArgs e) {
         ExpirationChecker.DeleteTestperiodExpirationFiles();
      }

      /// <summary>
      /// If the import fails, the window stays open and KeyFileImported stays false.
      /// </summary>
      void btnImportKeyFile_Click(object sender, RoutedEventArgs e) {
         KeyFileImported = ExpirationChecker.ImportKeyFile();
         if (KeyFileImported)
            Close();
      }
      #endregion event handler

   }
}
