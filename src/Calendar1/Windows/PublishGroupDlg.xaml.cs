/*
 * Asks where a named group should be published, offering a default text file in the public group
 * directory and a save-file dialog for choosing another path. The Publish button is shown dimmed
 * with a tooltip. Clicking it opens the address stored under a text key instead of publishing.
 */
using System.Windows;

using Calendar1.Constants;
using Calendar1.Utilities;

namespace Calendar1.Windows
{
    /// <summary>
    /// Interaktionslogik für PublishGroupDlg.xaml
    /// </summary>
    public partial class PublishGroupDlg : Window
    {
        string _groupName;
        /// <summary>
        /// Confirmed and SelectedPath start as false and empty in the constructor.
        /// </summary>
        public bool Confirmed;

        public string SelectedPath { get; private set; }
        /// <summary>
        /// These read the check boxes each time they are read, so they reflect the state at that
        /// moment.
        /// </summary>
        public bool DeletePrivateGroup { get { return cbxDeletePrivateGroup.IsChecked.Value; } }
        public bool WriteAccessForAll { get { return cbxWriteAccessForAll.IsChecked.Value; } }

        public PublishGroupDlg(string pGroupName)
        {
            InitializeComponent();
            _groupName = pGroupName;
            tblLabel.Text = TG.get("PuGr_Path", _groupName);

            cbxWriteAccessForAll.IsChecked = false;
            cbxDeletePrivateGroup.IsChecked = false;
            Confirmed = false;
            // For example, the group "Team" gives Team.txt inside DefaultPublicFileDirectory.
            tbxPublishPath.Text = System.IO.Path.Combine(Calendar1.Data.Global.PublicGroupFileInfos.DefaultPublicFileDirectory, _groupName + ".txt");
            SelectedPath = string.Empty;

            btnPublish.Foreground = (System.Windows.Media.Brush)FindResource("DimmedBlack");
            btnPublish.ToolTip = TG.get("Msg_NotAvailableInCalendar1_Free");
        }
        private void btncancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void btnFileDlg_Click(object sender, RoutedEventArgs e)
        {
            var sfDlg = new Microsoft.Win32.SaveFileDialog();
            sfDlg.InitialDirectory = Calendar1.Data.Global.PublicGroupFileInfos.DefaultPublicFileDirectory;
            sfDlg.DefaultExt = ".txt";
            sfDlg.FileName = _groupName;
            var DlgResult = sfDlg.ShowDialog();
            // Only a true result copies the chosen file name; a cancelled dialog gives false and
            // leaves the text as it was.
            if (DlgResult != false && DlgResult == true)
                tbxPublishPath.Text = sfDlg.FileName;
        }
        private void btnPublish_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start hands the text to the shell, which opens it with the default handler.
            System.Diagnostics.Process.Start(TG.get("Gen_ApplUrlFullVersion"));
        }
    }
}
