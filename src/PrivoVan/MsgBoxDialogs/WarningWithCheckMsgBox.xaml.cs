/*
 * Warning window with an OK button and an option check box, whose texts bind to the window's own
 * properties; the caller reads IsChecked once the window has closed.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace PrivoVan.MsgBoxDialogs
{
    // Zeigt eine Nachricht mit einer "Ok"-Schaltfläche 
    // und einem Kontrollkästchen mit dem im Konstruktor übergebenen Text.

    public partial class WarningWithCheckMsgBox : Window
    {
        public String Message {get; set;}
        public String CheckBoxText { get; set; }
        public Boolean IsChecked { get; set; }

        public WarningWithCheckMsgBox(String pMessage, String pTitle, String pCheckText, Boolean pOptionIsChecked)       // ohne Übersetzung
        {
            InitializeComponent();
            Title = pTitle;
            Message = pMessage;
            CheckBoxText = "  " + pCheckText;
            cbxOption.IsChecked = pOptionIsChecked;
            tblMessage.FontSize = 14;
            tblMessage.FontStyle = FontStyles.Italic;
            tblMessage.FontWeight = FontWeights.Normal;            
            btnOk.FontSize = 16;
            btnOk.FontStyle = FontStyles.Normal;
            
            this.DataContext = this;
            // The beep sounds when the window is created, not when it is shown.
            System.Media.SystemSounds.Beep.Play();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is copied only on OK; if the window is closed any other way it stays
            // false, even when pOptionIsChecked was true.
            IsChecked = cbxOption.IsChecked.Value;
            this.Close();
        }
    }
}
