/*
 * Collects print options for the calendar window and runs a preview followed by printing. The
 * settings object is static and is loaded from XML only on the first construction, so every later
 * dialog edits and saves that same instance. btnPreview_Click calls DoPrint. DoPrint validates the
 * margins and the four corner icon controls, rebuilds the calendar window for printing, and shows
 * the preview. It prints only if the preview requests it, then restores the normal calendar view.
 * The print button itself only opens a web address taken from a translation key.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Calendar1.Constants;
using Calendar1.Data;
using Calendar1.Entities;
using Calendar1.Handler;
using Calendar1.UserControls;
using Calendar1.Utilities;
using PrivoVan;

namespace Calendar1.Windows
{
    public partial class PrintCalendarDlg : Window
    {
        private string _errorStr;
        private CalendarWdw _calWdw;
        /// <summary>
        /// Static, so the settings outlive a closed dialog and are shared by all instances.
        /// </summary>
        private static PrintUserSettings _printUserSettings;
        private IconInfoUC _ucIconInfoTL;
        private IconInfoUC _ucIconInfoTR;
        private IconInfoUC _ucIconInfoBL;
        private IconInfoUC _ucIconInfoBR;


        public PrintUserSettings PrintUserSettings
        {
            get { return _printUserSettings; }
        }
        
        public static string MarginStr { get; set; }

        public PrintCalendarDlg(CalendarWdw pCalWdw)
        {
            if (_printUserSettings == null)
            {
                _printUserSettings = PrintUserSettings.LoadFromXML();
            }

            InitializeComponent();
            DataContext = this;

            _calWdw = pCalWdw;
            if (string.IsNullOrEmpty(MarginStr))
            {
                MarginStr = Printing.MRG_MM_DEFAULT.ToString();
            }
            // The print button is shown dimmed, and its tooltip says the function is not available
            // in this edition.
            btnPrint.Foreground = (Brush)FindResource("DimmedBlack");
            btnPrint.ToolTip = TG.get("Msg_NotAvailableInCalendar1_Free");

            _ucIconInfoTL = new IconInfoUC(_printUserSettings.IconTL);
            _ucIconInfoTR = new IconInfoUC(_printUserSettings.IconTR);
            _ucIconInfoBL = new IconInfoUC(_printUserSettings.IconBL);
            _ucIconInfoBR = new IconInfoUC(_printUserSettings.IconBR);
            // The corner controls are added in the order top-left, top-right, bottom-left,
            // bottom-right.
            scpIconInfos.Children.Add(_ucIconInfoTL);
            scpIconInfos.Children.Add(_ucIconInfoTR);
            scpIconInfos.Children.Add(_ucIconInfoBL);
            scpIconInfos.Children.Add(_ucIconInfoBR);
        }


        private void btnSaveSettings_Click(object sender, RoutedEventArgs e)
        {
            if (_printUserSettings.SaveToXML())
            {
                MsgBoxes.Info(TG.get("Print_msg_SettingsSavedOK"));
            }
            else
            {
                MsgBoxes.Warning(TG.get("Print_msg_SettingsSavedError"));
            }
        }

        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            bool printOk = DoPrint(true);

            if (printOk)
            {
                // The dialog closes only when printing returned true; after a validation failure
                // or a cancelled preview it stays open.
                Close();
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(TG.get("Gen_ApplUrlFullVersion"));
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Activated(object sender, EventArgs e)
        {

        }


        private bool DoPrint(bool pWithPreview)
        {
            bool ret = false;

            Thickness mgn = GetMargin();
            // GetMargin signals invalid input with a left value of -1 and leaves the message in
            // _errorStr; the margin text is selected so the user can retype it.
            if (mgn.Left < 0)
            {
                MsgBoxes.Warning(_errorStr);
                tbxMargin.SelectAll();
                tbxMargin.Focus();
                return false;
            }
            _printUserSettings.Margin = mgn;

            if (CheckUserInput() == false)
            {
                // The icon section is expanded so that the corner control with invalid input is
                // visible.
                expIconInfos.IsExpanded = true;
                return false;
            }

            // "Today" marking is switched off while the print window is built and switched back on
            // afterwards, whether or not anything was printed.
            Global.ShowToday = false;
            _calWdw.CreateCalendarPrintWdw(_printUserSettings);

            bool show = true;
            if (pWithPreview)
            {
                show = ShowPrintPreview(_calWdw, _printUserSettings);
            }

            if (show)
            {
                ret = Printing.PrintCalendarViaFixedDoc(_calWdw, _printUserSettings);
            }

            Global.ShowToday = true;
            // The normal view is rebuilt after printing: a refresh when group selectors are shown,
            // otherwise a full recreation of the calendar window.
            _calWdw.RebuiltMonthCalUCs = true;

            if (_printUserSettings.ShowGroupSelectors)
            {
                _calWdw.DoRefreshCalendar();
            }
            else
            {
                _calWdw.CreateCalendarWdw(null, null);
            }

            return ret;
        }

        private bool ShowPrintPreview(CalendarWdw pCalWdw, PrintUserSettings pPrintCalInfo)
        {
            Size size = new Size(1122.6, 793.8); // PageOrientaion.Landscape
            PrintViewUC vwUc = new PrintViewUC(pCalWdw, pPrintCalInfo, size);
            var ppvDlg = new PrintPreviewDlg(vwUc, pPrintCalInfo.Margin);
            ppvDlg.ShowDialog();
            // Returns the preview dialog's DoPrint flag; false means the caller prints nothing.
            return ppvDlg.DoPrint;
        }


        /// <summary>
        /// Parses up to four millimetre values separated by commas or spaces, in left, top, right,
        /// bottom order, and multiplies each by Printing.DOTS_PER_MM. Missing values are copied
        /// from others: top and right from left, bottom from top. So "10" gives 10 on every side,
        /// and "10 5" gives left 10, top 5, right 10, bottom 5. On error it returns Thickness(-1).
        /// </summary>
        private Thickness GetMargin()
        {
            Thickness mgn = new Thickness(-1);
            int[] mgns = new int[] {-1, -1, -1, -1};

            string[] mgnStrs = _printUserSettings.MarginStr.Split(new char[] { ',', ' '} );
            // More than four entries are rejected before any value is parsed.
            if (mgnStrs.Length > 4)
            {
                _errorStr = TG.get("Print_msg_MaxFourMargins");
                return mgn;
            }

            int i = 0;
            bool ok = true;
            foreach (string tmpStr in mgnStrs)
            {
                int nr = -1;
                ok = (int.TryParse(tmpStr, out nr));
                if (ok)
                {
                    // Each value must be an integer within MRG_MM_MIN to MRG_MM_MAX inclusive; the
                    // first failing value stops the loop.
                    ok = (nr >= Printing.MRG_MM_MIN);
                    if (ok)
                    {
                        ok = (nr <= Printing.MRG_MM_MAX);
                    }
                }
                if (ok == false)
                {
                    break;
                }
                mgns[i] = nr;
                i++;
            }

            if (ok == false)
            {
                _errorStr = TG.get("Print_msg_MarginLimits", Printing.MRG_MM_MIN.ToString(), Printing.MRG_MM_MAX.ToString());
                return mgn;
            }

            // The order matters because bottom is copied from top only after top has been filled;
            // for example, "10 5 8" gives bottom 5.
            if (mgns[1] < 0) { mgns[1] = mgns[0]; }
            if (mgns[2] < 0) { mgns[2] = mgns[0]; }
            if (mgns[3] < 0) { mgns[3] = mgns[1]; }
            mgn = new Thickness(mgns[0] * Printing.DOTS_PER_MM, mgns[1] * Printing.DOTS_PER_MM, mgns[2] * Printing.DOTS_PER_MM, mgns[3] * Printing.DOTS_PER_MM);
            return mgn;
        }


        private bool CheckUserInput()
        {
            // The && operator stops at the first corner control whose input fails its check.
            return _ucIconInfoTL.CheckUserInput() && _ucIconInfoTR.CheckUserInput() && _ucIconInfoBL.CheckUserInput() && _ucIconInfoBR.CheckUserInput();
        }

    }
}
