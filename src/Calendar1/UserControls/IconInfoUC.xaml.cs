/*
 * A WPF control that edits an IconInfo object. The constructor stores the object, formats its size
 * factor and margins into string properties, and makes the control its own DataContext so the XAML
 * can bind to them. CheckUserInput checks the text boxes in a fixed order: image path, size
 * factor, vertical margin, then horizontal margin. Each accepted value is written back into the
 * IconInfo, and the check stops at the first invalid box and puts focus on it. The browse button
 * opens a file dialog and stores the chosen file in both the IconInfo and the path box.
 */
namespace Calendar1.UserControls
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;

    using Microsoft.Win32;

    using Calendar1.Utilities;

    using Calendar1.Entities;

    /// <summary>
    /// UserControl for entering calendar card icon information.
    /// </summary>
    public partial class IconInfoUC : UserControl
    {
        IconInfo _theIconInfo;
        /// <summary>
        /// Holds a folder, not a file. It is set only after a file is picked in the dialog, and
        /// stays null until then, so the first dialog opens without it.
        /// </summary>
        string   _defaultImageFilePath;

        /// <summary>
        /// Property: Gets icon info.
        /// </summary>
        public IconInfo TheIconInfo
        {
            get { return _theIconInfo; }
        }

        /// <summary>
        /// Property: Gets/sets size factor string.
        /// </summary>
        public string SizeFactorStr { get; set; }

        /// <summary>
        /// Property: Gets/sets margin (horizontal) string.
        /// </summary>
        public string MarginHorStr { get; set; }

        /// <summary>
        /// Property: Gets/sets margin (vertical) string.
        /// </summary>
        public string MarginVerStr { get; set; }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pIconInfo"></param>
        public IconInfoUC(IconInfo pIconInfo) : base()
        {
            // The DataContext and the three strings are set before InitializeComponent, so the
            // values are already in place when the XAML bindings first read them.
            this.DataContext = this;

            _theIconInfo = pIconInfo;

            // The "0.0" format keeps one decimal. For example, 1.25 becomes "1.3", using the
            // current culture's decimal separator.
            SizeFactorStr = _theIconInfo.SizeFactor.ToString("0.0");
            MarginHorStr = string.Format("{0}", _theIconInfo.MarginHor);
            MarginVerStr = _theIconInfo.MarginVer.ToString();

            InitializeComponent();
        }


        /// <summary>
        /// Checks user input.
        /// </summary>
        /// <returns></returns>
        public bool CheckUserInput()
        {
            // When the icon is disabled, every check is skipped and the IconInfo is left as it is.
            if (!_theIconInfo.IsEnabled) { return true; }

            // Path
            string imageFilePath = tbxPath.Text;

            string msg = null;

            // An empty path is accepted without any check.
            if (!string.IsNullOrEmpty(imageFilePath))
            {
                // Existence is tested first, so ImageSourceOK only ever runs on a file that
                // exists.
                if (!File.Exists(imageFilePath))
                {
                    msg = TG.get("Print_msg_ImageFileNotExists", imageFilePath);
                }
                else if (!ImageSourceOK(imageFilePath))
                {
                    msg = TG.get("Print_msg_FileIsNoImage", imageFilePath);
                }

                if (!string.IsNullOrEmpty(msg))
                {
                    PrivoVan.MsgBoxes.Warning(msg);
                    tbxPath.SelectAll();
                    tbxPath.Focus();

                    return false; 
                }
            }

            // Size factor
            double sizeFactor = PrivoVan.Util.TextBoxToDouble(tbxSizeFactor, 1.0, 3.0);
            // The range 1.0–3.0 is passed to the helper, and any result above double.MinValue
            // counts as valid. On failure, the box gets back the last accepted value.
            if (sizeFactor > double.MinValue)
            {
                _theIconInfo.SizeFactor = sizeFactor;
            }
            else
            {
                tbxSizeFactor.Text = _theIconInfo.SizeFactor.ToString("0.0");
                tbxSizeFactor.SelectAll();
                tbxSizeFactor.Focus();
                return false;
            }

            // Margin vertical
            int value = PrivoVan.Util.TextBoxToInt(tbxMarginVer, 0, 30);
            // Margins may run from 0 to 30. Vertical is checked before horizontal, so if both are
            // invalid, focus goes to the vertical box.
            if (value > Int32.MinValue)
            { _theIconInfo.MarginVer = value; }
            else
            {
                tbxMarginVer.Text = _theIconInfo.MarginVer.ToString();
                tbxMarginVer.SelectAll();
                tbxMarginVer.Focus();
                return false;              
            }

            // Margin horizontal
            value = PrivoVan.Util.TextBoxToInt(tbxMarginHor, 0, 30);
            if (value > Int32.MinValue)
            { _theIconInfo.MarginHor = value; }
            else
            {
                tbxMarginHor.Text = _theIconInfo.MarginHor.ToString();
                tbxMarginHor.SelectAll();
                tbxMarginHor.Focus();
                return false;
            }

            return true;
        }


        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // Setting MinWidth and MaxWidth to the rendered width fixes each box's size, so typing
            // cannot make it grow or shrink. This runs each time focus enters the control.
            tbxSizeFactor.MinWidth = tbxSizeFactor.MaxWidth = tbxSizeFactor.ActualWidth;
            tbxMarginHor.MinWidth = tbxMarginHor.MaxWidth = tbxMarginHor.ActualWidth;
            tbxMarginVer.MinWidth = tbxMarginVer.MaxWidth = tbxMarginVer.ActualWidth;
        }
        

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            string imageFilePath = GetImageFilePathViaDlg();

            if (imageFilePath != null)
            {
                _theIconInfo.FilePath = imageFilePath;
                tbxPath.Text = imageFilePath;
                tbxPath.Focus();
            }
        }


        private string GetImageFilePathViaDlg()
        {
            string imageFilePath = null;

            OpenFileDialog openFileDialog = new OpenFileDialog();

            // The starting folder is the folder of the file currently in the path box if that file
            // exists, otherwise the last folder used if it still exists, otherwise the dialog's
            // default.
            if (File.Exists(tbxPath.Text))
            {
                openFileDialog.InitialDirectory = Path.GetDirectoryName(tbxPath.Text);
            }
            else if (Directory.Exists(_defaultImageFilePath))
            {
                openFileDialog.InitialDirectory = _defaultImageFilePath;                
            }

            openFileDialog.Multiselect = false;
            openFileDialog.Filter = TG.get("Print_lbl_FildDlgFilter");

            if (openFileDialog.ShowDialog() == true)
            {
                // Multiselect is off, so only the first name is taken.
                if (openFileDialog.FileNames.Length > 0)
                {
                    imageFilePath = openFileDialog.FileNames[0];
                    _defaultImageFilePath = Path.GetDirectoryName(imageFilePath);
                }
            }

            return imageFilePath;
        }


        /// <summary>
        /// Loads the file into a BitmapImage from an absolute URI. Any exception during setup,
        /// including a UriFormatException for a relative path, returns false.
        /// </summary>
        private bool ImageSourceOK(string pImagePath)
        {
            bool imageSourceOK = false;

            System.Windows.Media.Imaging.BitmapImage bi 
                = new System.Windows.Media.Imaging.BitmapImage();

            try
            {
                bi.BeginInit();
                bi.UriSource = new System.Uri(pImagePath, UriKind.Absolute);
                bi.EndInit();

                imageSourceOK = true;
            }
            catch (System.Exception)
            {
                imageSourceOK = false;
            }

            return imageSourceOK;
        }

    }
}
