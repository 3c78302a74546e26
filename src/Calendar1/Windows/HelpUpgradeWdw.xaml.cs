/*
 * Shows the upgrade help text from a resource dictionary that is loaded and merged before the XAML
 * content is built. Ctrl+F searches the flow document reader. Closing only hides the window, so
 * the same instance can be shown again. If the dictionary cannot be loaded, a warning appears and
 * the constructor stops before InitializeComponent.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using PrivoVan;


namespace Calendar1.Windows {
  /// <summary>
  /// Interaction logic for HelpUpgradeWdw.xaml
  /// </summary>

  public partial class HelpUpgradeWdw {

    /// <summary>
    /// Percent of the primary screen width, so 50 on a 1920-pixel screen gives a width of 960.
    /// </summary>
    private const double WIDTH_PROZ = 50;

    string  _errorText;


    public HelpUpgradeWdw () {


      //  Hilfeausroll

      bool  done = MergeHelpResDict ();
      if (!done) {
        MsgBoxes.Warning (_errorText);
        return;
        }


      //  Start

      this.CommandBindings.Add (new CommandBinding (ApplicationCommands.Find, HandleFindExecuted));
      // Ctrl+F searches the upgrade text; the shared command gets the gesture only while it lacks it.
      if (!ApplicationCommands.Find.InputGestures.OfType<KeyGesture> ().Any (g => g.Key == Key.F && g.Modifiers == ModifierKeys.Control))
        ApplicationCommands.Find.InputGestures.Add (new KeyGesture (Key.F, ModifierKeys.Control));


      // The help dictionary is merged before this call, so its keys are already present when the
      // XAML content is created.
      InitializeComponent ();


      this.Width = SystemParameters.PrimaryScreenWidth * WIDTH_PROZ / 100.0;
      }



    /// <summary>
    /// Setting Source loads the dictionary, so a missing or invalid file surfaces here as an
    /// exception. Its message is kept in _errorText and false is returned.
    /// </summary>
    public bool MergeHelpResDict () {
      bool  rc = true;
      _errorText = null;

      ResourceDictionary  rd = new ResourceDictionary ();

      string url = @"..\ResourcesLanguages\HelpC1FreeUpgrad_en.xaml";

      try {
        rd.Source = new Uri (url, UriKind.Relative);
        this.Resources.MergedDictionaries.Add (rd);
        }
      catch  (Exception ex) {
        _errorText = ex.Message;
        rc = false;
        }

      return  rc;
      }



    /// <summary>
    /// Cancelling the close and hiding keeps the window and its loaded document for the next time
    /// it is shown.
    /// </summary>
    private void Window_Closing (object sender, CancelEventArgs e) {
      this.Hide ();
      e.Cancel = true;
      }



    private void HandleFindExecuted (object sender, ExecutedRoutedEventArgs e) {
      flowDocReader.Find ();
      }




    /// <summary>
    /// Opens the address held in the "Gen_K1ApplUrl" text. Any failure is shown in a message box
    /// instead of being thrown.
    /// </summary>
    private void hplCalendar1_Click (object sender, RoutedEventArgs e) {
      Hyperlink hpl = sender as Hyperlink;

      try {
        if (hpl != null) {
          System.Diagnostics.Process.Start (Calendar1.Utilities.TG.get ("Gen_K1ApplUrl"));
          }
        }
      catch  (Exception exc) {
        System.Windows.MessageBox.Show ("Ups <" + exc.Message + ">");
        }
      }



    private void Window_Activated (object sender, EventArgs e) {
      // On every activation, the height is locked to the current rendered height by setting both
      // limits to it.
      this.MaxHeight = this.MinHeight = this.ActualHeight;
      }

    }
  }
