/*
 * Help window that merges an English help resource dictionary, binds Ctrl+F to searching its flow
 * document reader, and sizes itself to 85% of the primary screen height at a fixed width-to-height
 * ratio. Closing only hides it, so the same instance can be shown again. If the dictionary fails
 * to load, a warning appears and the constructor returns before InitializeComponent, leaving the
 * window without its content.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;


namespace Calendar1.Windows
  {
  /// <summary>
  /// Interaction logic for HelpWdw.xaml
  /// </summary>
  public partial class HelpWdw : Window
    {
    #region const field
    private const double HEIGHT_PROZ = 85;
    private const double RATIO = 0.9222972972972973; // == 595 / 645;
    #endregion const field


    #region instance fields
    private string _errorText;
    #endregion instance fields


    #region constructor
    public HelpWdw()
      {
      bool retOK;
      retOK = this.MergeHelpResDict();
      if (retOK == false)
        {
        PrivoVan.MsgBoxes.Warning(this._errorText);
        return;
        }
      // The binding sits on this window, so a Find command raised inside it reaches
      // HandleFindExecuted.
      this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Find, this.HandleFindExecuted));
      // Ctrl+F searches the help text; the shared command gets the gesture only while it lacks it.
      if (!ApplicationCommands.Find.InputGestures.OfType<KeyGesture>().Any(g => g.Key == Key.F && g.Modifiers == ModifierKeys.Control))
        ApplicationCommands.Find.InputGestures.Add(new KeyGesture(Key.F, ModifierKeys.Control));

      this.InitializeComponent();
      
      this.Height = (SystemParameters.PrimaryScreenHeight * HEIGHT_PROZ) / 100;
      // On a 1080-pixel screen the height is 1080 * 85 / 100 = 918 and the width is 918 * RATIO,
      // about 846.7.
      this.Width = this.Height * RATIO;
      }
    #endregion constructor


    public bool MergeHelpResDict()
      {
      bool retVal = true;
      // Reset on every call so a message from an earlier failure is not reported again.
      this._errorText = null;

      // Add the help dictionary to the resource dictionary
      ResourceDictionary tmpResourceDict = new ResourceDictionary();
      string tmpSource = @"..\ResourcesLanguages\HelpC1Free_en.xaml";
      try
        {
        // Setting Source loads the file at once, so a missing or malformed file throws here and
        // nothing is merged.
        tmpResourceDict.Source = new Uri(tmpSource, UriKind.Relative);
        this.Resources.MergedDictionaries.Add(tmpResourceDict);
        }
      catch (Exception x)
        {
        this._errorText = x.Message;
        retVal = false;
        }
      return retVal;
      }


    #region Event Handling
    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
      {
      // Hiding explicitly is needed because a cancelled close leaves the window visible;
      // cancelling keeps the instance alive for reuse.
      this.Hide();
      e.Cancel = true;
      }


    private void HandleFindExecuted(object sender, ExecutedRoutedEventArgs e)
      {
      // Hands the search over to the reader's own find feature.
      this.flowDocReader.Find();
      }


    private void hplCalendar1_Click(object sender, RoutedEventArgs e)
      {
      Hyperlink link = sender as Hyperlink;
      try
        {
        // The clicked link's NavigateUri is not used; the target comes from the text lookup key
        // Gen_K1ApplUrl, and failures show a plain MessageBox.
        if (link != null) System.Diagnostics.Process.Start(Utilities.TG.get("Gen_K1ApplUrl"));
        }
      catch (Exception x)
        {
        MessageBox.Show("Ups <" + x.Message + ">");
        }
      }
    #endregion Event Handling
    }
  }
