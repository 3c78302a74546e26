/*
 * Lets the user pick one public event group from a downloaded content list and returns its URL and
 * filter text to the caller. The constructor downloads and parses the list through
 * LoadKal1ContentFile. That method feeds each line in order to GetFullPath, which keeps the path
 * built so far in _fullPath, so lines cannot be parsed out of order. Groups whose URL is already
 * in Global.PublicGroupFileInfos.Paths are shown dimmed. The load button is enabled only after a
 * user key or mouse press has set _userAction, and btnLoad_Click turns the selected item's path
 * into Url and Filter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Calendar1.Constants;
using Calendar1.Data;
using Calendar1.Utilities;
using PrivoVan;

namespace Calendar1.Windows
{
    public partial class LoadFromK1deDlg : Window
    {
        private List<ListBoxItem> _lbis;
        /// <summary>
        /// Full path built from the previous list line, used by GetFullPath as the base for the
        /// next indented line; LoadKal1ContentFile resets it before parsing.
        /// </summary>
        private string _fullPath;
        private string _firstCategory;
        /// <summary>
        /// Stays false while the constructor changes the selection, so those changes do not enable
        /// the load button; only preview key or mouse events set it.
        /// </summary>
        private bool _userAction;

        public string Url { get; private set; }
        public string Filter { get; private set; }
        public string CategoryString { get; set; }
        public Visibility CategoryVisibility { get; set; }
        public Visibility FilterVisibility { get; set; }
        public bool Error { get; private set; }
        public string ErrorText { get; private set; }

        public LoadFromK1deDlg(string pFirstCategory)
        {
            InitializeComponent();

            this.MaxHeight = SystemParameters.PrimaryScreenHeight * 90 / 100;
            Url = string.Empty;
            Filter = string.Empty;
            expFilter.IsExpanded = false;

            _firstCategory = pFirstCategory;
            CategoryString = _firstCategory;     // Titelanzeige
            
            CategoryVisibility = !string.IsNullOrEmpty(_firstCategory) ? Visibility.Visible : Visibility.Collapsed;
            FilterVisibility = (!string.IsNullOrEmpty(_firstCategory) && _firstCategory.ToLower().Contains(TG.get("LFRK1_TT_FilterHolidays"))) ? Visibility.Collapsed : Visibility.Visible;

            if (LoadKal1ContentFile())
            {
                lbxGroupPaths.ItemsSource = _lbis;
                List<string> paths = Global.PublicGroupFileInfos.Paths;
                bool first = false;
                foreach (ListBoxItem lbi in lbxGroupPaths.Items)
                {
                    var path = (string)lbi.Tag;
                    if (string.IsNullOrEmpty(path))
                    {
                        lbi.IsEnabled = false;
                    }
                    // A group whose full URL is not yet among the loaded paths is shown bold and
                    // black, and the first such group is selected; a group already present is
                    // shown gray and italic.
                    if (!paths.Contains(Consts.ApplPublicEventsRootUrl + path.ReplaceUmlaute()))
                    {
                        lbi.FontWeight = FontWeights.Bold;
                        lbi.Foreground = Brushes.Black;
                        lbi.FontStyle = FontStyles.Normal;
                        if (!first)
                        {
                            lbxGroupPaths.SelectedItem = lbi;
                            first = true;
                        }
                    }
                    else
                    {
                        lbi.FontWeight = FontWeights.Normal;
                        lbi.Foreground = Brushes.Gray;
                        lbi.FontStyle = FontStyles.Italic;
                    }
                }

                btnLoad.IsEnabled = lbxGroupPaths.SelectedIndex >= 0;
                Error = false;
            }
            else
            {
                Error = true;
            }

            // The selection is cleared and the load button disabled, so the user has to pick an
            // entry before loading.
            lbxGroupPaths.SelectedIndex = -1;
            btnLoad.IsEnabled = false;
            _userAction = false;
            DataContext = this;
        }


        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            Filter = tbxFilter.Text;

            ListBoxItem lbi = (ListBoxItem)lbxGroupPaths.SelectedItem;
            // Tag holds the full path built by GetFullPath, not the shortened display text.
            string name = ((string)(lbi.Tag)).ReplaceUmlaute();

            // A path without an extension gets ".txt", so "/A/C" becomes the root URL plus
            // "/A/C.txt"; a path that already has an extension is kept as it is.
            if (Path.GetExtension(name) == string.Empty)
            {
                name = name + ".txt";
            }
            
            Url = Consts.ApplPublicEventsRootUrl + name;

            DialogResult = true;
            Close();
        }


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void expFilter_Expanded(object sender, RoutedEventArgs e)
        {

        }


        private void lbxGroupPaths_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_userAction)
            {
                btnLoad.IsEnabled = true;
            }

        }

        private void lbxGroupPaths_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBox lb = sender as ListBox;

            // Separator entries have a null Tag, so double-clicking one does nothing.
            if ((lb != null) && (lb.SelectedItem != null) && ((ListBoxItem)lb.SelectedItem).Tag != null)
            {
                btnLoad_Click(null, null);
            }
        }

        private void lbxGroupPaths_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void lbxGroupPaths_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void lbxGroupPaths_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            _userAction = true;
        }

        private void lbxGroupPaths_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _userAction = true;
        }


        private bool LoadKal1ContentFile()
        {
            bool ok = false;
            string content = string.Empty;

            content = Util.DownLoadStringPlus(Consts.ContentUrl);
            // When the download reports a changed proxy, its server and port are stored in the
            // basic setup for later use.
            if (Util.ProxyChanged)
            {
                Global.BasicSetup.StoreProxyData(Util.ProxyServer, Util.ProxyPortNr);
            }

            ok = !string.IsNullOrEmpty(content);
            // With a category, only paths starting with "/category/" are listed; for example,
            // category A gives the prefix "/A/".
            string categoryPrefix = !string.IsNullOrEmpty(_firstCategory) ? "/" + _firstCategory + "/" : string.Empty;

            if (ok)
            {
                StringReader reader = new StringReader(content);
                _lbis = new List<ListBoxItem>();
                _fullPath = string.Empty;

                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (IsCommentLine(line))
                    {
                        continue;
                    }

                    // GetFullPath runs for every non-comment line, including lines filtered out
                    // below, because later indented lines build on the _fullPath it updates.
                    string fullPath = GetFullPath(line);
                    if (!string.IsNullOrEmpty(categoryPrefix) && !string.IsNullOrEmpty(fullPath) && !fullPath.StartsWith(categoryPrefix))
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(fullPath))
                    {
                        ListBoxItem lbi = new ListBoxItem();
                        string text;
                        // With a category, the prefix is dropped from the shown text. A full line
                        // "/A/C" shows "C", and an indented line loses as many leading characters
                        // as the prefix is long, so "   C" with prefix "/A/" also shows "C".
                        if (categoryPrefix.Length > 0)
                        {
                            if (line.StartsWith("/"))
                            {
                                text = line.Replace(categoryPrefix, "");
                            }
                            else
                            {
                                text = line.Substring(categoryPrefix.Length);
                            }
                        }
                        else
                        {
                            text = line;
                        }
                        lbi.Content = text;
                        lbi.Tag = fullPath;
                        _lbis.Add(lbi);
                    }
                    else if (string.IsNullOrEmpty(line.Trim()) && _lbis.Count > 0 && _lbis.Last().Tag != null)
                    {
                        ListBoxItem separator = new ListBoxItem();
                        separator.Content = line;
                        separator.Tag = null;
                        _lbis.Add(separator);
                    }
                }
            }
            else
            {
                // The message combines the downloader's error text with a hint that there is
                // probably no internet connection.
                ErrorText = Util.ErrorText + "\n\nVermutlich besteht keine Internetverbindung.";
            }

            return ok;
        }

        private bool IsCommentLine(string pLine)
        {
            string line = pLine.Trim();
            return line.StartsWith("#") || line.StartsWith("//");
        }

        /// <summary>
        /// Leading spaces say how many characters of the previous full path to keep, split at the
        /// line's last space. After "/A/B", the line "   C" (three spaces) keeps "/A/" and gives
        /// "/A/C", while a line with no space replaces the whole path. Blank lines return an empty
        /// string. If the kept length exceeds the previous path, Substring throws and null is
        /// returned, which the caller treats like an empty path.
        /// </summary>
        private string GetFullPath(string pPathEnd)
        {
            string pathEnd = pPathEnd.TrimEnd();
            if (pathEnd.Trim().Length == 0)
            {
                return string.Empty;
            }

            // The first real line seeds _fullPath so that later lines have a base to cut from.
            if (string.IsNullOrEmpty(_fullPath))
            {
                _fullPath = pathEnd;
            }

            int pos = pathEnd.LastIndexOf(' ') + 1;
            try
            {
                if (pos > 0)
                {
                    _fullPath = _fullPath.Substring(0, pos) + pathEnd.Substring(pos);
                }
                else
                {
                    _fullPath = pathEnd;
                }
            }
            catch (Exception)
            {
                return null;
            }

            return _fullPath;
        }

    }
}
