/*
 * Edits a calendar color setup on a working copy, while a second copy keeps the opening state for
 * comparison. Three combo boxes are filled with colored samples built from ColorSetup's color
 * tables. User changes are read back into the working copy by GetMaskFields. Six design radio
 * buttons write preset index triples and push them to the controls through SetMaskFields. The
 * _eventsByProgram flag keeps handlers from reading controls back while code is filling them.
 * After closing, the caller reads WorkSetup and the result flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using Calendar1.Data;
using Calendar1.Utilities;


namespace Calendar1.Windows {
  /// <summary>
  /// Interaction logic for ColorSetupDlg.xaml
  /// </summary>

  public partial class ColorSetupDlg  {

    /// <summary>
    /// _csOrig is the comparison base that decides whether Save is enabled. _csWork receives every
    /// edit.
    /// </summary>
    ColorSetup  _csOrig;
    ColorSetup  _csWork;
    List<ComboBoxItem>  _monthHeaderTblList;  //  Just for View
    /// <summary>
    /// While true, the selection and click handlers return at once, so values written by code are
    /// not read back mid-update.
    /// </summary>
    bool  _eventsByProgram;



    /// <summary>
    /// Given the handlers below, exactly one of the three flags ends up true. Each button sets its
    /// own flag, and any other close sets CancelDone in Window_Closing.
    /// </summary>
    public bool UseSetupDone { get; private set; }
    public bool UseAndSaveSetupDone { get; private set; }
    public bool CancelDone { get; private set; }

    public ColorSetup WorkSetup {
      get { return _csWork; }
      }

    public ColorSetup OrigSetup {
      get { return _csOrig; }
      }



    public ColorSetupDlg (ColorSetup pColorSetup) 
    {
      InitializeComponent ();


      // Clone is called twice, so edits to _csWork are measured against a separate _csOrig.
      _csOrig = pColorSetup.Clone ();
      _csWork = pColorSetup.Clone ();



      _monthHeaderTblList = new List<ComboBoxItem> ();
      ComboBoxItem  cbi;
      int  i = 0;
      foreach (Color  c in ColorSetup.MonthHeaderColors) {
        cbi = new ComboBoxItem ();
        // The prefix increment numbers the labels from 1, so the first month header sample gets
        // the letter text plus "1".
        cbi.Content = new ColorTbl (c, Colors.Yellow, TG.get ("CsuDlg_LetterMonthHeader") + ++i, false);
        _monthHeaderTblList.Add (cbi);
        }
      this.cboMonthHeader.ItemsSource = _monthHeaderTblList;



      List<ComboBoxItem> sweList = new List<ComboBoxItem> ();
      i = 0;
      foreach (Color c in ColorSetup.SundayColors) {
        cbi = new ComboBoxItem ();
        // SundayFgColors is indexed in step with SundayColors, so it needs at least as many
        // entries.
        cbi.Content = new ColorTbl (c, ColorSetup.SundayFgColors[i], TG.get ("CsuDlg_LetterSunday") + (i + 1), false);
        sweList.Add (cbi);
        ++i;
        }
      this.cboSundayColors.ItemsSource = sweList;




      List<ComboBoxItem> tdyList = new List<ComboBoxItem> ();
      i = 0;
      foreach (Color c in ColorSetup.TodayColors) {
        cbi = new ComboBoxItem ();
        // Passing true makes today's samples use the gradient background in ColorTbl.
        cbi.Content = new ColorTbl (c, Colors.Black, TG.get ("CsuDlg_LetterToday") + ++i, true);
        tdyList.Add (cbi);
        }
      this.cboTodayColors.ItemsSource = tdyList;




      this._eventsByProgram = true;
      // SetMaskFields fills the controls, then SetDesignRbns checks the matching preset. Checking
      // a design radio fires its Checked handler, which writes that design's indices again and
      // calls SetMaskFields.
      SetMaskFields ();
      SetDesignRbns ();


      UseAndSaveSetupDone = UseSetupDone = CancelDone = false;


      }



    private void btnCancel_Click (object sender, RoutedEventArgs e) {
      CancelDone = true;
      Close ();
      }



    private void btnUseSetup_Click (object sender, RoutedEventArgs e) {
      UseSetupDone = true;
      Close ();
      }



    private void btnSave_Click (object sender, RoutedEventArgs e) {
      UseAndSaveSetupDone = true;
      Close ();
      }



    private void Window_Closing (object sender, CancelEventArgs e) {
      if (!UseSetupDone && !UseAndSaveSetupDone) {
        CancelDone = true;
        }
      }



    /// <summary>
    /// Shared by all three combo boxes. It reads every control into _csWork, not just the sender,
    /// and then updates the radios and Save.
    /// </summary>
    private void cbo_SelectionChanged (object sender, SelectionChangedEventArgs e) {
      if (this._eventsByProgram) {
        return;
        }

      GetMaskFields ();
      SetDesignRbns ();
      this.btnSave.IsEnabled = !this._csWork.Equals (this._csOrig);
      }



    private void cbxOrRbn_Click (object sender, RoutedEventArgs e) {
      if (this._eventsByProgram) {
        return;
        }

      GetMaskFields ();
      SetDesignRbns ();
      this.btnSave.IsEnabled = !this._csWork.Equals (this._csOrig);
      }



    /// <summary>
    /// Index 0 is the month header color, 1 the Sunday color and 2 today's color. Every design
    /// forces MarkSaturdays to true and leaves MonthHeader3D as it was.
    /// </summary>
    private void rbnDesign1_Checked (object sender, RoutedEventArgs e) {
      this._csWork.MonthHeaderColorIdx = ColorSetup.Design1[0];
      this._csWork.SundayColorIdx = ColorSetup.Design1[1];
      this._csWork.TodayColorIdx = ColorSetup.Design1[2];
      this._csWork.MarkSaturdays = true;

      SetMaskFields ();
      }



    private void rbnDesign2_Checked (object sender, RoutedEventArgs e) {
      this._csWork.MonthHeaderColorIdx = ColorSetup.Design2[0];
      this._csWork.SundayColorIdx = ColorSetup.Design2[1];
      this._csWork.TodayColorIdx = ColorSetup.Design2[2];
      this._csWork.MarkSaturdays = true;

      SetMaskFields ();
      }



    private void rbnDesign3_Checked (object sender, RoutedEventArgs e) {
      this._csWork.MonthHeaderColorIdx = ColorSetup.Design3[0];
      this._csWork.SundayColorIdx = ColorSetup.Design3[1];
      this._csWork.TodayColorIdx = ColorSetup.Design3[2];
      this._csWork.MarkSaturdays = true;

      SetMaskFields ();
      }



    private void rbnDesign4_Checked (object sender, RoutedEventArgs e) {
      this._csWork.MonthHeaderColorIdx = ColorSetup.Design4[0];
      this._csWork.SundayColorIdx = ColorSetup.Design4[1];
      this._csWork.TodayColorIdx = ColorSetup.Design4[2];
      this._csWork.MarkSaturdays = true;

      SetMaskFields ();
      }



    private void rbnDesign5_Checked (object sender, RoutedEventArgs e) {
      this._csWork.MonthHeaderColorIdx = ColorSetup.Design5[0];
      this._csWork.SundayColorIdx = ColorSetup.Design5[1];
      this._csWork.TodayColorIdx = ColorSetup.Design5[2];
      this._csWork.MarkSaturdays = true;

      SetMaskFields ();

      }



    private void rbnDesign6_Checked (object sender, RoutedEventArgs e) {
      this._csWork.MonthHeaderColorIdx = ColorSetup.Design6[0];
      this._csWork.SundayColorIdx = ColorSetup.Design6[1];
      this._csWork.TodayColorIdx = ColorSetup.Design6[2];
      this._csWork.MarkSaturdays = true;

      SetMaskFields ();
      }



    /// <summary>
    /// All six radios are cleared first and the first matching design wins. When no design matches,
    /// all stay unchecked.
    /// </summary>
    void SetDesignRbns () {
      this.rbnDesign1.IsChecked = this.rbnDesign2.IsChecked = this.rbnDesign3.IsChecked = 
           this.rbnDesign4.IsChecked = this.rbnDesign5.IsChecked = this.rbnDesign6.IsChecked = false;

      if (this._csWork.IsDesign1 ()) {
        this.rbnDesign1.IsChecked = true;
        return;
        }

      if (this._csWork.IsDesign2 ()) {
        this.rbnDesign2.IsChecked = true;
        return;
        }

      if (this._csWork.IsDesign3 ()) {
        this.rbnDesign3.IsChecked = true;
        return;
        }

      if (this._csWork.IsDesign4 ()) {
        this.rbnDesign4.IsChecked = true;
        return;
        }

      if (this._csWork.IsDesign5 ()) {
        this.rbnDesign5.IsChecked = true;
        return;
        }

      if (this._csWork.IsDesign6 ()) {
        this.rbnDesign6.IsChecked = true;
        return;
        }
      }



    void SetMaskFields () {
      this._eventsByProgram = true;

      // An out-of-range index, such as -1 or a value equal to the table length, is reset to 0. The
      // combo then shows a valid entry, and the corrected value counts in the comparison with
      // _csOrig.
      if (this._csWork.MonthHeaderColorIdx < 0 || this._csWork.MonthHeaderColorIdx >= ColorSetup.MonthHeaderColors.Length) {
        this._csWork.MonthHeaderColorIdx = 0;
        }
      this.cboMonthHeader.SelectedIndex = this._csWork.MonthHeaderColorIdx;

      if (this._csWork.SundayColorIdx < 0 || this._csWork.SundayColorIdx >= ColorSetup.SundayColors.Length) {
        this._csWork.SundayColorIdx = 0;
        }
      this.cboSundayColors.SelectedIndex = this._csWork.SundayColorIdx;

      if (this._csWork.TodayColorIdx < 0 || this._csWork.TodayColorIdx >= ColorSetup.TodayColors.Length) {
        this._csWork.TodayColorIdx = 0;
        }
      this.cboTodayColors.SelectedIndex = this._csWork.TodayColorIdx;

      this.cbxMarkSaturday.IsChecked = this._csWork.MarkSaturdays;
      this.rbnMonthHeader3D.IsChecked = this._csWork.MonthHeader3D;
      this.rbnMonthHeaderPlain.IsChecked = !this._csWork.MonthHeader3D;
      // Also after a design was picked, Save is enabled while the setup differs from the saved one.
      this.btnSave.IsEnabled = !this._csWork.Equals (this._csOrig);

      // Cleared last, so the user's next change is handled again.
      this._eventsByProgram = false;
      }



    void GetMaskFields () {
      // A combo with no selection gives -1, which the next SetMaskFields call turns into 0.
      this._csWork.MonthHeaderColorIdx = this.cboMonthHeader.SelectedIndex;
      this._csWork.SundayColorIdx = this.cboSundayColors.SelectedIndex;
      this._csWork.TodayColorIdx = this.cboTodayColors.SelectedIndex;
      this._csWork.MarkSaturdays = this.cbxMarkSaturday.IsChecked.Value;
      this._csWork.MonthHeader3D = this.rbnMonthHeader3D.IsChecked.Value;
      }





    /// <summary>
    /// Builds one combo sample: bold centered text on a solid background, or on a horizontal
    /// gradient for today's colors.
    /// </summary>
    class ColorTbl : TextBlock {

      public ColorTbl (Color pBackgroundColor, Color pForegroundColor, string pText, bool pIsToday) {
        this.FontSize = 14;
        this.FontWeight = FontWeights.Bold;
        base.Foreground = Brushes.Yellow;

        this.MinWidth = 160;
        base.TextAlignment = TextAlignment.Center;

        base.Text = pText;


        if (!pIsToday) {

          base.Background = new SolidColorBrush (pBackgroundColor);
          }

        else {
          // The gradient runs left to right, from the color to white at the middle and back to the
          // color at the right edge.
          LinearGradientBrush  lgb = new LinearGradientBrush ();

          lgb.StartPoint = new Point (0.0, 0.0);
          lgb.EndPoint = new Point (1.0, 0.0);
          lgb.GradientStops.Add (new GradientStop (pBackgroundColor, 0.0));
          lgb.GradientStops.Add (new GradientStop (Colors.White, 0.5));
          lgb.GradientStops.Add (new GradientStop (pBackgroundColor, 1.0));

          base.Background = lgb;
          }

        // The final foreground comes from the parameter.
        base.Foreground = new SolidColorBrush (pForegroundColor);
        }
      }
    }
  }
