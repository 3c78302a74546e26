/*
 * Shows a modal prompt for one line of text. The constructor fills in the header, label and
 * default text. The confirm handler accepts the text only when no check delegate was given or the
 * delegate returns true. On acceptance, InputText and Confirmed are set before DialogResult
 * becomes true; on rejection, the text is selected again so the user can retype it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Calendar1.Data;

namespace Calendar1.Utilities
{
    /// <summary>
    /// Interaction logic for StringInputDlg.xaml
    /// </summary>
    public partial class StringInputDlg : Window
    {
        /************* properties */
        public String InputText { get; private set; }
        /// <summary>
        /// Stays false unless the confirm button passed the check, so a cancelled or closed dialog
        /// reads as unconfirmed.
        /// </summary>
        public Boolean Confirmed { get; private set; }
        // falls der Benutzer einen Text eingegeben hat, der nicht akzeptiert wird,
        // wird das im Label angezeigt:
        public String ToolTipText { get; private set; }

        private CheckActionEH _checkAction;

        /******************** ctor */
        public StringInputDlg(String pTitel, String pLabel, String pDefaultText )
            : this( pTitel, pLabel, pDefaultText, null ) { }

        public StringInputDlg(String pTitel, String pLabel, String pDefaultText, CheckActionEH pCheckActionEH)
            : this(pTitel, pLabel, pDefaultText, pCheckActionEH, String.Empty) { }
        public StringInputDlg(String pTitel, String pLabel, String pDefaultText, CheckActionEH pCheckActionEH, String pToolTipText)
        {
            InitializeComponent();

            tblHeader.Text = pTitel;
            tblLabel.Text = pLabel;

            tbxInputText.Text = pDefaultText;
            Confirmed = false;
            // Focus plus SelectAll lets the first keystroke replace the default text.
            tbxInputText.Focus();
            tbxInputText.SelectAll();

            _checkAction = pCheckActionEH;
            // ToolTipText stays null when no tip is given; otherwise the tooltip is kept up for
            // 3600000 ms, one hour.
            if (!String.IsNullOrEmpty(pToolTipText))
            {
                System.Windows.Controls.ToolTipService.SetShowDuration(tbxInputText, 3600000);
                ToolTipText = pToolTipText;
            }

            this.DataContext = this;
        }

        /***************************************** events */

        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            if  ( _checkAction == null || _checkAction( tbxInputText.Text ) )
            {
                InputText = tbxInputText.Text;
                Confirmed = true;
                this.DialogResult = true;
                Close();
            }
            else
            {
                tbxInputText.SelectAll();
                tbxInputText.Focus();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

    }
}
