/*
 * Fills the about box with the executing assembly's version, the last write time of its file, an
 * expiration status text and a website link taken from the translation table. The mail and website
 * links are opened through the shell.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;

using Calendar1.Utilities;
using Calendar1.Handler;
using Calendar1.Data;

namespace Calendar1.Windows
{
    /// <summary>
    /// Interaktionslogik für AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();

            Assembly ass = Assembly.GetExecutingAssembly();
            FileInfo fi = new FileInfo(ass.Location);

            tblVersion.Text  += ass.GetName().Version.ToString();
            runStatus.Text = ExpirationChecker.StatusText;             

            // "g" is the culture's short date plus short time pattern.
            tblDate.Text += fi.LastWriteTime.ToString("g");

            // new Uri throws UriFormatException if the translated text is not an absolute URI, and
            // the window then fails to construct.
            Uri uri = new Uri(TG.get("NavigateUri"));
            hplCalendar1.NavigateUri = uri;
        }


        private void Hyperlink_eMail_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;

            try
            {
                // Process.Start hands the mailto: address to the default mail handler; any failure
                // appears in a message box.
                if (link != null) Process.Start("mailto:" + TG.get("Dlg_About_emailAddres"));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ups <" + ex.Message + ">");
            }
        }

        private void Hyperlink_Website_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;

            try
            {
                if (link != null) Process.Start(link.NavigateUri.ToString());
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ups <" + ex.Message + ">");
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
