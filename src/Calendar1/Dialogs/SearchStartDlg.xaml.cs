/*
 * A modal search prompt that collects a search text and two options. It closes in one of three
 * ways: a normal search, a group search by Ctrl+Enter, or a cancel. Closing only hides the window,
 * so the caller can read SearchText, the options, DoSearch and SearchForGroup afterwards and show
 * the same instance again. The title text and the group button visibility are bound to properties
 * of the window itself.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using PrivoVan;
using C1 = Calendar1;
using Data = Calendar1.Data;
using C1Wdw = Calendar1.Windows;
using Dlgs = Calendar1.Dialogs;


namespace Calendar1.Dialogs
{
    public partial class SearchStartDlg : Window
    {
        /// <summary>
        /// Static, but replaced by a new command in every constructor call, so it always belongs to
        /// the latest dialog instance.
        /// </summary>
        private static System.Windows.Input.RoutedUICommand _searchGroupsCmd;

        Calendar1.Handler.Searcher.SearchRange _searchRange;

        public string HeadLine
        {
            get
            {
                // The title depends on the range passed to the constructor, one group or all
                // groups.
                return _searchRange == Calendar1.Handler.Searcher.SearchRange.Group ? Utilities.TG.get("SeaStaDlg_TitelOneGroup") : Utilities.TG.get("SeaStaDlg_TitelAllGroups");
            }
        }
        public string SearchText { get; set; }
        public bool OptionCaseSensitive { get; set; }
        public bool OptionCommentsToo { get; set; }
        /// <summary>
        /// Stays false unless one of the two search actions ran. The caller should test it before
        /// using SearchText.
        /// </summary>
        public bool DoSearch { get; private set; }
        public bool SearchForGroup { get; private set; }

        public Visibility GroupBtnVisibility
        {
            get
            {
                // The group search button is shown only when searching all groups.
                return _searchRange == Calendar1.Handler.Searcher.SearchRange.All ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public static RoutedUICommand SearchGroupsCmd
        {
            get { return _searchGroupsCmd; }
        }

        public SearchStartDlg(Calendar1.Handler.Searcher.SearchRange pSearchRange)
        {
            _searchGroupsCmd = new RoutedUICommand(Utilities.TG.get("Gen_Group"), "SearchGroup", typeof(SearchStartDlg));
            _searchGroupsCmd.InputGestures.Add(new KeyGesture(Key.Enter, ModifierKeys.Control));
            // Binds Ctrl+Enter to the group search, so the command works from the keyboard without
            // the button.
            this.CommandBindings.Add(new CommandBinding(_searchGroupsCmd, HandleSearchGroupsCmd));

            _searchRange = pSearchRange;
            // The range is set before InitializeComponent so that the bindings to HeadLine and
            // GroupBtnVisibility already see it.
            InitializeComponent();

            cbxOptCaseSens.IsChecked = false;
            cbxOptCommentsToo.IsChecked = false;

            DoSearch = false;
            // Makes the window its own binding source for HeadLine, GroupBtnVisibility and
            // SearchText.
            this.DataContext = this;
        }


        private void btnSearchEntry_Click(object sender, RoutedEventArgs e)
        {
            this.SearchText = tbxSearchText.Text;
            // The check boxes are set to false in the constructor, so IsChecked holds a value
            // here.
            this.OptionCaseSensitive = cbxOptCaseSens.IsChecked.Value;
            this.OptionCommentsToo = cbxOptCommentsToo.IsChecked.Value;

            SearchForGroup = false;

            DoSearch = true;
            // Hides instead of closing so the results stay readable on this instance.
            Hide();
        }


        private void HandleSearchGroupsCmd(object pSender, ExecutedRoutedEventArgs pEvArgs)
        {
            this.SearchText = tbxSearchText.Text;
            this.OptionCaseSensitive = cbxOptCaseSens.IsChecked.Value;
            this.OptionCommentsToo = cbxOptCommentsToo.IsChecked.Value;

            SearchForGroup = true;

            DoSearch = true;
            Hide();
        }


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DoSearch = false;
            Hide();
        }


        private void Window_Activated(object sender, EventArgs e)
        {
            // Runs on every activation, so when the dialog is shown again the previous text is
            // selected and typing replaces it.
            tbxSearchText.SelectAll();
            tbxSearchText.Focus();
        }


        private void Window_Closing(object sender, CancelEventArgs e)
        {
            DoSearch = false;
            Hide();
            // Cancelling the close turns the title-bar close into the same thing as Cancel and
            // keeps the instance usable.
            e.Cancel = true;
        }

    }
}
