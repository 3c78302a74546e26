/*
 * A WPF yes/no dialog: the caller builds it, shows it and then reads Result. Result stays None
 * unless a button was clicked, for example when the window is closed from its title bar. Every
 * constructor chains into the five-argument one, which falls back to localized title and button
 * texts. When a position key is given, size and position are restored from Global.WindowDataTable
 * on construction and written back while closing. DataContext is the window itself, so the XAML
 * can bind QuestionText.
 */
using System.Media;
using System.Windows;
using System.Windows.Controls;
using Calendar1.Data;
using Calendar1.Utilities;
using System.Windows.Threading;

namespace PrivoVan.MsgBoxDialogs
{
    public partial class QuestionBox : Window
    {
        public string QuestionText { set; get; }

        private readonly string _savePositionAs;
        public MessageBoxResult Result;

        public QuestionBox(string pQuestionText, string pTitel, string pBtnPosText, string pBtnNegText, string pSavePositionAs)
        {
            this.InitializeComponent();
            _savePositionAs = pSavePositionAs;
            if (_savePositionAs != null)
            {
                // Restoring happens after InitializeComponent, so the stored values override the
                // XAML defaults.
                Global.WindowDataTable.SetWindowPosAndSize(_savePositionAs, this);
            }
            // A null or empty title falls back to the localized question text followed by dots.
            if (!string.IsNullOrEmpty(pTitel))
                this.Title = pTitel;
            else
                this.Title = TG.get("Gen_Question") + ". . . ";
            this.QuestionText = pQuestionText;
            this.tblQuestion.FontSize = 20;
            this.tblQuestion.FontStyle = FontStyles.Italic;
            this.tblQuestion.FontWeight = FontWeights.Normal;
            // Only null falls back to the localized text; an empty string is shown as an empty
            // button.
            this.btnYes.Content = (pBtnPosText != null) ? pBtnPosText : TG.get("Gen_Yes");
            this.btnNo.Content = (pBtnNegText != null) ? pBtnNegText : TG.get("Gen_No");
            this.btnYes.FontSize = this.btnNo.FontSize = 16;
            this.btnYes.FontStyle = this.btnNo.FontStyle = FontStyles.Normal;
            this.btnYes.FontWeight = this.btnNo.FontWeight = FontWeights.Normal;
            this.Result = MessageBoxResult.None;
            this.DataContext = this;
            SystemSounds.Beep.Play();
        }
        public QuestionBox(string pQuestionText, string pTitel, string pBtnPosText, string pBtnNegText):
            this(pQuestionText, pTitel, pBtnPosText,pBtnNegText, null)
        {
        }
        /// <summary>
        /// Passes the localized Yes/No texts explicitly, which yields the same buttons as passing
        /// null.
        /// </summary>
        public QuestionBox(string pQuestionText, string pTitel):
            this(pQuestionText, pTitel, TG.get("Gen_Yes"), TG.get("Gen_No"))
        {
        }
        public QuestionBox(string pQuestionText) : this(pQuestionText, null)
        {
        }

        /// <summary>
        /// Runs after the whole chain and overwrites both button labels, with no fallback for null.
        /// </summary>
        public QuestionBox(string pQuestionText, string pBtnText1, string pBtnText2):this(pQuestionText)
        {
            this.btnYes.Content = pBtnText1;
            this.btnNo.Content = pBtnText2;
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Yes;
            this.Close();
        }
        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.No;
            this.Close();
        }

        /// <summary>
        /// Storing only for a non-null key mirrors the restore in the constructor.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_savePositionAs != null)
            {
                Global.WindowDataTable.StoreWindowData(_savePositionAs, this);
            }
        }
    }
}
