/*
 * Shows a WPF dialog that collects a name, a kind, a reminder setting and an insert position for a
 * new group, then inserts that group into the group list of the given CalEntryData. The
 * constructor fills the controls from the selected group. It also restores the window position
 * under the key "NewGroupDlg", which Window_Closing stores again. btnCreateGroup_Click builds the
 * prefixed name, stops on a duplicate through CheckDuplikateGroup, and validates the day count
 * through GetAlarmingData. It then maps the combo box index to a place in the full list, inserts
 * the group and closes. Callers read Group after closing, and cancel sets it to null.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PrivoVan;
using Calendar1.Entities;
using Calendar1.Constants;
using Calendar1.Utilities;
using Calendar1.Data;
using Calendar1.Handler;
using System.Windows;

namespace Calendar1.Windows
{
    /// <summary>
    /// Interaction logic for NewGroupDlg.xaml
    /// </summary>
    public partial class NewGroupDlg : Window
    {
        CalEntryData _calEntryData;
        /// <summary>
        /// The group selected by the caller, which may be null. It preselects the combo box entry
        /// and supplies the starting alarm level.
        /// </summary>
        Group _selGroup;
        Group.Kinds _groupKind;
        Group _group;
        string _groupNameWithPrefix;

        public Group Group
        {
            get { return _group; }
            set { _group = value; }
        }

        /// <summary>
        /// Holds the selected group's alarm level as text, or two spaces when there is none.
        /// Because DataContext is the window itself, bindings resolve against this property.
        /// </summary>
        public String TextCntDaysBefore { get; set; }

        public NewGroupDlg(
            CalEntryData pCalEntryData, 
            Group pSelGroup, 
            Group.Kinds pKind)
        {
            InitializeComponent();
            Global.WindowDataTable.SetWindowPosAndSize("NewGroupDlg", this);

            _calEntryData = pCalEntryData;
            _selGroup = pSelGroup;
            _groupKind = pKind;

            // With existing groups the position defaults to "after". The combo box is filled only
            // when a selected group exists; otherwise its index stays -1 and the new group goes to
            // position 0.
            if (_calEntryData.Groups.Count > 0)
            { // in Vorgaben
                rbnBefore.IsChecked = false;
                rbnAfter.IsChecked = true;
                if (_selGroup != null)
                {
                    // Only non-public groups are listed, so combo indexes differ from indexes in
                    // Groups; btnCreateGroup_Click maps them back.
                    cbxGroup.ItemsSource = _calEntryData.Groups
                                            .Where(g => g.IsPublic == false)
                                            .Select(g => g.NameWithPrefix);
                    cbxGroup.SelectedItem = _selGroup.NameWithPrefix;
                }
            }
            else
            { // no templates! (impossible)
                stpBeforeAfter.Visibility = Visibility.Collapsed;
                cbxGroup.Visibility = Visibility.Collapsed;
            }
            tbxGroupName.Text = String.Empty;

            // Any kind other than Termin or Birthday falls back to Termin.
            switch(_groupKind)
            {
                case Group.Kinds.Termin:
                    rbnKindTermin.IsChecked = true;
                    break;
                case Group.Kinds.Birthday:
                    rbnKindBirthday.IsChecked = true;
                     break;
                default:
                    rbnKindTermin.IsChecked = true;
                    break;
            }
            int cnt;
            // Any level of -1 or below counts as no alarm and is shown as Reminding.LevelNever in
            // the expander header.
            if (_selGroup != null && _selGroup.AlarmLevel > -1)
            {
                rbnDoAlarming.IsChecked = true;
                cnt = _selGroup.AlarmLevel;
                TextCntDaysBefore = cnt.ToString();
            }
            else
            {
                rbnNoAlarming.IsChecked = true;
                cnt = Reminding.LevelNever;
                TextCntDaysBefore = "  "; 
            }
            expAlarming.Header = TG.get("Gen_Reminder") 
                                + "   [" + Calendar1.Handler.Reminding.AlarmLevelString(cnt) + "]  ";

            // The label's minimum width is its measured text width plus a 10-unit margin.
            double width = PrivoVan.Util.GetTextWidth(tblGroupName.Text, tbxGroupName);
            tblGroupName.MinWidth = width + 10.0;

            this.DataContext = this;

            tbxGroupName.Focus();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Global.WindowDataTable.StoreWindowData("NewGroupDlg", this);
        }

        private void btnCreateGroup_Click(object sender, RoutedEventArgs e)
        {
            // The kind is read from the radio buttons at click time, so the user's choice
            // overrides the kind passed to the constructor.
            _groupKind = this.GpxToKind();
            String groupPureName = Group.GetPureName(tbxGroupName.Text);
            String groupSign = String.Empty;
            // Only birthday groups get a sign followed by a colon. It is taken from the typed
            // text, or defaults to Consts.BirthDayGroupSign. Termin groups get only the pure name.
            if (_groupKind == Group.Kinds.Birthday)
            {
                groupSign = Group.GetGroupSign(tbxGroupName.Text);
                if(groupSign == null)
                {
                    groupSign  = Calendar1.Constants.Consts.BirthDayGroupSign;
                }
                groupSign = groupSign + ":";
            }
            _groupNameWithPrefix = groupSign + groupPureName;

            // CheckDuplikateGroup returns true when the name is still free and false when it
            // already exists. It checks the name as it will be stored, with the sign the kind adds.
            if (CheckDuplikateGroup(_groupNameWithPrefix) == false)
            {
                tbxGroupName.SelectAll();
                tbxGroupName.Focus();
                return;
            }
           
            _group = new Group(_groupNameWithPrefix);
            // If the day count is invalid, return without closing so the user can correct the
            // input. Nothing has been inserted, so the group is dropped again: a dialog closed now
            // reports no group.
            if (GetAlarmingData() == false)
            { _group = null; return; }
 
            // The index is -1 when nothing is selected. The new group then goes to position 0.
            // The combo box lists only the non-public groups, so its index is taken to that group's
            // place in the full list. With "nach", the place is raised by one.
            int pos = cbxGroup.SelectedIndex; // can be -1, because cbx List below templates
            if (pos >= 0)
            {
                // Example: Groups are A (public), B, C (public), D, so the combo box lists B and
                // D. Index 1 selects D, which is at index 3 in Groups; with "after" checked the
                // group goes to 4.
                pos = _calEntryData.Groups.IndexOf(_calEntryData.Groups.Where(g => g.IsPublic == false).ElementAt(pos));
                if (rbnAfter.IsChecked.Value) ++pos;
            }
            else
            {
                pos = 0;
            }
            // Close raises Window_Closing, which saves the window position.
            _calEntryData.InsertGroup(pos, _group);
            this.Close();
        }

        private void btncancel_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the group tells the caller that nothing was created.
            _group = null;
            this.Close();
        }

        private void cbxGroup_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }

        private void rbnBefore_Click(object sender, RoutedEventArgs e)
        {
            cbxGroup_SelectionChanged(null, null);
        }

        private void expReminding_Expanded(object sender, RoutedEventArgs e)
        {
        }

        private void rbnDoReminding_Click(object sender, RoutedEventArgs e)
        {
            // When alarming is on, focus moves to the day count with its text selected, ready to
            // overwrite.
            if (rbnDoAlarming.IsChecked.Value)
            {
                tbxCntDaysBefore.SelectAll();
                tbxCntDaysBefore.Focus();
            }
        }

        private void rbnNoReminding_Click(object sender, RoutedEventArgs e)
        {
        }

        private void tbxCntDaysBefore_GotFocus(object sender, RoutedEventArgs e)
        {
            // Entering the day count turns alarming on, so a typed value is not ignored by
            // GetAlarmingData.
            rbnDoAlarming.IsChecked = true;
        }

        private void rbnKind_Click(object sender, RoutedEventArgs e)
        {
        }

        //----------------- helpers -----------------

        private bool CheckDuplikateGroup(String pCheckName)
        {
            bool dupl = true;
            // The name is normalised before it is compared with every group's NameWithPrefix,
            // public ones included. The comparison uses the default string equality, so it is
            // case-sensitive.
            string grpName = Group.GetNameWithPrefix(pCheckName);
            if (_calEntryData.Groups
                .Select(p => p.NameWithPrefix).Contains(grpName))
            {
                MsgBoxes.Warning(TG.get("Msg_WrnGroupAlreadyExists", grpName), TG.get("Gen_Hint"));
                dupl = false;
            }
            return dupl;
        }

        private bool GetAlarmingData()
        {
            bool success = true;
            if (rbnNoAlarming.IsChecked.Value)
            {
                this._group.AlarmLevel = Reminding.LevelNever;
                success = true;
            }
            else
            {
                // int.MinValue marks text that could not be parsed. Valid counts lie from
                // Reminding.MinDayCnt to Reminding.MaxLevel, inclusive.
                int cntDaysBefore = PrivoVan.Util.TextBoxToInt(tbxCntDaysBefore); 
                if (cntDaysBefore == int.MinValue 
                    || cntDaysBefore < Reminding.MinDayCnt || cntDaysBefore > Reminding.MaxLevel)
                {
                    ApplUtil.WarningMsgBox("Anzahl Tage muss zwischen 0 und " 
                        + Reminding.MaxLevel.ToString() 
                        + " liegen !", "Hinweis");
                    success = false;
                }
                else
                {
                    _group.AlarmLevel = cntDaysBefore;
                }
            }
            return success;
        }

        private Group.Kinds GpxToKind()
        {
            // Birthday is checked first; with neither button checked the kind is Termin.
            if (rbnKindBirthday.IsChecked.Value)
            { return Group.Kinds.Birthday; }
            if(rbnKindTermin.IsChecked.Value)
            { return Group.Kinds.Termin; }
            // default
            return Group.Kinds.Termin;
        }
    }
}
