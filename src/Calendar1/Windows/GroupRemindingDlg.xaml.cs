using System;
using System.Windows;
using System.Windows.Controls;

using Calendar1.Entities;
using Calendar1.Handler;
using Calendar1.Utilities;
using PrivoVan;

namespace Calendar1.Windows
{
    /// <summary>
    /// Sets the reminder of a group: no reminder, or a reminder the given number of days before
    /// each entry. Entries with a reminder of their own keep it unless UpdateAllEntries is chosen.
    /// </summary>
    public partial class GroupRemindingDlg : Window
    {
        private Group _group;

        /// <summary>
        /// Set when the dialog closed with OK; the group's AlarmLevel then holds the choice.
        /// </summary>
        public bool Saved { get; private set; }

        /// <summary>
        /// The entries of the group are to follow the group's reminder again.
        /// </summary>
        public bool UpdateAllEntries { get; private set; }

        public GroupRemindingDlg(Group pGroup)
        {
            InitializeComponent();
            _group = pGroup;
            Saved = false;
            UpdateAllEntries = false;

            Title = TG.get("Cmd_GroupAlarming");
            tblHeadLine.Text = _group.Name;
            rbnNoAlarming.Content = TG.get("Reminding_lbl_DoNotRemind");
            rbnDoAlarming.Content = TG.get("Gen_Reminder");
            tblCntDaysSglPlu.Text = TG.get("Reminding_lbl_DaysBefore");
            cbxUpdateAllEntries.Content = TG.get("GroupRem_cbx_UpdateAllEntries");
            btnCancel.Content = TG.get("Gen_Cancel");
            // The entries of a public group are not written from here, so only the group's level
            // can change.
            if (_group.IsPublic) cbxUpdateAllEntries.Visibility = Visibility.Collapsed;

            // Levels from 0 are days before the entry; LevelNever (and anything below 0) means no
            // reminder. A public group reminds with the level of its file info (see Reminding).
            int level = _group.IsPublic && _group.PublGrFiInfo != null ? _group.PublGrFiInfo.AlarmLevel : _group.AlarmLevel;
            if (level >= 0)
            {
                rbnDoAlarming.IsChecked = true;
                tbxCntDaysBefore.Text = level.ToString();
            }
            else
            {
                rbnNoAlarming.IsChecked = true;
            }
        }

        private void tbxCntDaysBefore_GotFocus(object sender, RoutedEventArgs e)
        {
            rbnDoAlarming.IsChecked = true;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            int level = Reminding.LevelNever;
            if (rbnDoAlarming.IsChecked == true)
            {
                // TextBoxToInt has told the user and kept the dialog open if the days are no
                // number in 0..31.
                level = Util.TextBoxToInt(tbxCntDaysBefore, Reminding.MinDayCnt, Reminding.MaxLevel);
                if (level == int.MinValue) return;
            }
            _group.AlarmLevel = level;
            UpdateAllEntries = cbxUpdateAllEntries.IsChecked == true;
            Saved = true;
            Close();
        }
    }
}
