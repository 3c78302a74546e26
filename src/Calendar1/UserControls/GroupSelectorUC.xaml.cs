using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Calendar1.Constants;
using Calendar1.Entities;
using Calendar1.Utilities;
using Calendar1.Windows;

namespace Calendar1.UserControls
{
    /// <summary>
    /// The toggle of one group in the window's group panel. Toggling shows or hides the group's
    /// entries, a double-click opens the group, the colour button opens GroupColorSelectDlg and
    /// the context menu carries the group commands, which the window runs for this selector.
    /// </summary>
    public partial class GroupSelectorUC : UserControl, INotifyPropertyChanged
    {
        #region Fields
        private Group _group;
        private int _groupSelIdx;
        private SolidColorBrush _groupFgColor;
        private SolidColorBrush _groupBgColor;
        private bool _isBold;
        private bool _showCollision;
        #endregion

        #region Properties
        public Group Group { get { return _group; } }

        /// <summary>
        /// Index of the group in the window's group list, also kept in Tag.
        /// </summary>
        public int GroupSelIdx { get { return _groupSelIdx; } }

        /// <summary>
        /// Setting it by code does not inform the window.
        /// </summary>
        public bool IsChecked
        {
            get { return cbxGroup.IsChecked == true; }
            set { cbxGroup.IsChecked = value; }
        }

        public GroupAcDeactivatedEH GroupActivatedInform { get; set; }
        public GroupAcDeactivatedEH GroupDeActivatedInform { get; set; }
        public GroupAcDeactivatedEH GroupDoubleClickInform { get; set; }
        public GroupColorSelectEH GroupFgColorSelectInform { get; set; }
        public GroupColorSelectEH GroupBgColorSelectInform { get; set; }
        public GroupColorSelectEH GroupIsBoldChangedInform { get; set; }
        public GroupColorSelectEH GroupShowCollisionChangedInform { get; set; }

        public SolidColorBrush GroupFgColor
        {
            get { return _groupFgColor; }
            set
            {
                _groupFgColor = value;
                PropChanged("GroupFgColor");
            }
        }

        public SolidColorBrush GroupBgColor
        {
            get { return _groupBgColor; }
            set
            {
                _groupBgColor = value;
                PropChanged("GroupBgColor");
                PropChanged("GroupPresentationColor");
            }
        }

        public bool IsBold
        {
            get { return _isBold; }
            set
            {
                _isBold = value;
                tblGroupName.FontWeight = _isBold ? FontWeights.Bold : FontWeights.Normal;
            }
        }

        /// <summary>
        /// A group that shows collisions is framed in the collision colour.
        /// </summary>
        public bool ShowCollision
        {
            get { return _showCollision; }
            set
            {
                _showCollision = value;
                brdGroup.BorderBrush = _showCollision ? Consts.CollisionScb : Brushes.Transparent;
            }
        }

        public Consts.TM GroupTextmarkerValue
        {
            get { return _group.TextmarkerValue; }
            set
            {
                _group.TextmarkerValue = value;
                PropChanged("GroupTextmarkerColor");
                PropChanged("GroupPresentationColor");
            }
        }

        public SolidColorBrush GroupTextmarkerColor { get { return Consts.TextmarkerColors[(int)GroupTextmarkerValue]; } }

        /// <summary>
        /// The background of the group's name: its text marker if it has one, else its period
        /// colour.
        /// </summary>
        public SolidColorBrush GroupPresentationColor
        {
            get
            {
                Consts.TM tm = GroupTextmarkerValue;
                return (tm == Consts.TM.NotSet || tm == Consts.TM.ExplDeleted) ? _groupBgColor : GroupTextmarkerColor;
            }
        }
        #endregion

        public GroupSelectorUC(Group pGroup, int pGroupSelIdx,
                               GroupAcDeactivatedEH pGroupActivated, GroupAcDeactivatedEH pGroupDeActivated,
                               GroupAcDeactivatedEH pGroupDoubleClick,
                               GroupColorSelectEH pFgColorSelected, GroupColorSelectEH pBgColorSelected,
                               GroupColorSelectEH pIsBoldChanged, GroupColorSelectEH pShowCollisionChanged)
        {
            _group = pGroup;
            _groupSelIdx = pGroupSelIdx;
            _groupFgColor = Consts.GroupFgColors[pGroup.GroupFgColorIdx];
            _groupBgColor = Consts.GroupBgScbs[pGroup.GroupBgColorIdx];
            GroupActivatedInform = pGroupActivated;
            GroupDeActivatedInform = pGroupDeActivated;
            GroupDoubleClickInform = pGroupDoubleClick;
            GroupFgColorSelectInform = pFgColorSelected;
            GroupBgColorSelectInform = pBgColorSelected;
            GroupIsBoldChangedInform = pIsBoldChanged;
            GroupShowCollisionChangedInform = pShowCollisionChanged;
            // The window's group commands read the group from e.Source and Tag.
            Tag = pGroupSelIdx;
            DataContext = this;

            InitializeComponent();

            IsChecked = pGroup.IsSelected;
            IsBold = pGroup.IsBold;
            ShowCollision = pGroup.ShowCollision;
            mniTM0.Header = TG.get("Cmd_UnHighlightText");
            foreach (object item in ctmGroup.Items)
            {
                MenuItem mi = item as MenuItem;
                if (mi == null) continue;
                // The commands go to this selector, not to the element that has the focus.
                mi.CommandTarget = this;
                string kind = mi.Tag as string;
                if ((kind == "Private" && pGroup.IsPublic) || (kind == "Public" && !pGroup.IsPublic)
                    || (kind == "Writable" && !pGroup.IsWritable))
                    mi.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shows the group if it is hidden, so a change made to it can be seen.
        /// </summary>
        public void ActivateGroup()
        {
            if (IsChecked) return;
            IsChecked = true;
            if (GroupActivatedInform != null) GroupActivatedInform(_groupSelIdx);
        }

        private void cbxGroup_Click(object sender, RoutedEventArgs e)
        {
            GroupAcDeactivatedEH inform = IsChecked ? GroupActivatedInform : GroupDeActivatedInform;
            if (inform != null) inform(_groupSelIdx);
        }

        private void cbxGroup_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (GroupDoubleClickInform != null) GroupDoubleClickInform(_groupSelIdx);
        }

        /// <summary>
        /// The colour dialog opens above the selector and closes when it loses the focus.
        /// </summary>
        private void btnColors_Click(object sender, RoutedEventArgs e)
        {
            Point topLeft = PointToScreen(new Point(0, 0));
            PresentationSource source = PresentationSource.FromVisual(this);
            if (source != null) topLeft = source.CompositionTarget.TransformFromDevice.Transform(topLeft);
            GroupColorSelectDlg dlg = new GroupColorSelectDlg(topLeft, _group.IsBold, _group.ShowCollision, this);
            dlg.Owner = Window.GetWindow(this);
            dlg.Show();
        }

        public void PropChanged(string pPropertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(pPropertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
