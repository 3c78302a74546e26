/*
 * Shows the stored alarm jobs in a list sorted by time and lets the user add, edit or delete them.
 * The list holds view-model copies of Global.AlarmJobs that FillList rebuilds. A one-second timer
 * reloads the jobs from their XML file and refills the list, so changes made elsewhere appear. Any
 * selection change stops that timer, so the refill, which clears the selection, does not wipe the
 * user's choice; each FillList restarts it. Delete and edit run through the Delete and Open
 * command bindings, whose availability follows the count in _selReminders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Calendar1.Entities;
using Calendar1.Utilities;

using Calendar1.Data;
using System.Windows.Threading;
using Calendar1.Handler;
using PrivoVan;


namespace Calendar1.Dialogs
{
    public partial class ManageAlarmJobsDlg : Window
    {
        private List<ShortTermReminderVM> _itemslist;
        private CollectionView _cvw;
        /// <summary>
        /// Holds the AlarmJob objects behind the selected rows, kept in step with the ListView
        /// selection; both commands act on this list.
        /// </summary>
        private List<AlarmJob> _selReminders;
        private DispatcherTimer _timer;

        public ManageAlarmJobsDlg()
        {
            // The command texts and the Delete key gesture are set on the shared
            // ApplicationCommands instances, so they apply to every window using these commands.
            // The Delete gesture is added only while that shared list lacks it.
            ApplicationCommands.Delete.Text = TG.get("Gen_Delete");
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, DeleteFromListCmdH, DeleteFromListCanExec));
            if (!ApplicationCommands.Delete.InputGestures.OfType<KeyGesture>().Any(g => g.Key == Key.Delete && g.Modifiers == ModifierKeys.None))
                ApplicationCommands.Delete.InputGestures.Add(new KeyGesture(Key.Delete));

            ApplicationCommands.Open.Text = TG.get("Gen_Edit");
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Open,
                                                    EditReminderCmdH,
                                                    EditReminderCanExec));

            InitializeComponent();

            MaxHeight = SystemParameters.PrimaryScreenHeight * 90 / 100;

            _selReminders = new List<AlarmJob>();
            _itemslist = new List<ShortTermReminderVM>();
            lvwReminders.ItemsSource = _itemslist;
            // The default view is kept so FillList can call Refresh; a plain List raises no change
            // notifications, so without it the ListView would not see the rebuilt contents.
            _cvw = (CollectionView)CollectionViewSource.GetDefaultView(_itemslist);

            Global.AlarmJobs = AlarmJobs.LoadFromXMLFile();

            // The timer must exist before FillList, which reads it and starts it; InitNStartTime
            // only creates it.
            InitNStartTime();

            FillList();
        }

        
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            if (_timer != null && _timer.IsEnabled)
            {
                _timer.Stop();
            }

            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Closing by the title bar or Alt+F4 stops the refresh too; a running timer would keep
            // the closed window alive and reload the file every second.
            _timer.Stop();
        }
   

        private void lvwReminders_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach(ShortTermReminderVM rvm in e.AddedItems)
            {
                // The Contains check keeps a job from being listed twice if its row is reported
                // again.
                if (!_selReminders.Contains(rvm.Origin)) _selReminders.Add(rvm.Origin);
            }
            foreach (ShortTermReminderVM rvm in e.RemovedItems)
            {
                _selReminders.Remove(rvm.Origin);
            }

            EnableDisableButtons();

            // FillList setting SelectedIndex to -1 also lands here and stops the timer, but
            // FillList starts it again right afterwards.
            _timer.Stop();
        }



        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            NewAlarmJobDlg dlg = new NewAlarmJobDlg();
            dlg.ShowDialog();
    
            // AlarmJob stays null when the dialog is cancelled. The list is not refilled here, so
            // the new job shows up only at a later refill.
            if (dlg.AlarmJob != null)
            {
                bool isOk = AlarmJobHandling.CheckInReminder(dlg.AlarmJob);
                if (!isOk)
                {
                    MsgBoxes.Error(AlarmJobHandling.ErrorText);
                }
            }
        }


        private void lvwReminders_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_selReminders.Count == 1)
            {
                // Edits only when exactly one row is selected; the handler ignores its sender and
                // arguments, so nulls are passed.
                EditReminderCmdH(null, null);
            }

            return;
        }


        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            FillList();

            return;
        }


        #region Context-Menu

        private void DeleteFromListCmdH(object sender, ExecutedRoutedEventArgs e)
        {
            int count = _selReminders.Count;

            string txt = TG.get("AlarmJobAll_QstReallyDeleteReminders", 
                count > 1 ? TG.get("Gen_PluralApdx") : "");

            MessageBoxResult res = MsgBoxes.Question(txt);
            // Only an explicit No keeps the jobs; any other result removes all selected jobs and
            // saves the file.
            if (res != MessageBoxResult.No)
            {
                foreach (AlarmJob r in _selReminders)
                {
                    Global.AlarmJobs.Remove(r);
                }
                Global.AlarmJobs.SaveToXMLFile();
            }

            FillList();
        }


        private void DeleteFromListCanExec(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this._selReminders != null &&  this._selReminders.Count > 0;
        }


        private void EditReminderCmdH(object sender, ExecutedRoutedEventArgs e)
        {
            if (_selReminders.Count < 1) return;

            NewAlarmJobDlg dlg = new NewAlarmJobDlg(_selReminders[0]);
            dlg.ShowDialog();
            if (dlg.AlarmJob != null)
            {
                // The original is removed before the edited copy is checked in. If CheckInReminder
                // fails, the original stays removed and the save below writes the list without it.
                Global.AlarmJobs.Remove(_selReminders[0]);
                bool isOk = AlarmJobHandling.CheckInReminder(dlg.AlarmJob);
                if (!isOk)
                {
                    MsgBoxes.Error(AlarmJobHandling.ErrorText);
                }
                FillList();
                Global.AlarmJobs.SaveToXMLFile();
            }

            FillList();
        }


        private void EditReminderCanExec(object sender, CanExecuteRoutedEventArgs e)
        {
            // Editing needs exactly one selected job, while deleting needs at least one.
            e.CanExecute = _selReminders != null &&  _selReminders.Count == 1;
        }

        #endregion


        private void FillList()
        {
            // Rebuilds all rows from Global.AlarmJobs on every call and sorts them by RemindDT
            // through ShortTermReminderVM.CompareTo.
            _itemslist.Clear();

            foreach(AlarmJob rem in Global.AlarmJobs.Reminders)
            {
                _itemslist.Add(new ShortTermReminderVM(rem));
            }

            _itemslist.Sort();

            _cvw.Refresh();

            lvwReminders.SelectedIndex = -1;

            _selReminders.Clear();
            EnableDisableButtons();

            // Restarts the refresh that a selection change stopped.
            if (!_timer.IsEnabled)
            {
                _timer.Start();
            }
        }

        private void EnableDisableButtons()
        {
        }


        #region inner classes

        /// <summary>
        /// Display row for one AlarmJob. Its strings are computed once here, so the relative labels
        /// and the remaining time change only when FillList builds new rows.
        /// </summary>
        private class ShortTermReminderVM : IComparable
        {

            public DateTime RemindDT;

            public ShortTermReminderVM(AlarmJob pRem)
            {
                DateTime now = Util.NowSec();

                // Only calendar dates are compared. At 23:50, a job at 00:10 the next day gets the
                // Tomorrow text while its rest time shows 20 minutes. Jobs outside yesterday to
                // tomorrow show the short date.
                double diffInDays = (pRem.RemindDT.Date - now.Date).TotalDays;
                if (diffInDays == -1) RemindDateStr = CountryFileData.LangYesterday;
                else if (diffInDays == 0) RemindDateStr = CountryFileData.LangToday;
                else if (diffInDays == 1) RemindDateStr = CountryFileData.LangTomorrow;
                else                      RemindDateStr = pRem.RemindDT.ToShortDateString();

                RemindTimeStr = pRem.RemindDT.ToString("T");

                ReminderText = pRem.Text;

                // This span is negative for jobs that are already past.
                ReminderRestTimeStr = Util.TimeSpanString(pRem.RemindDT - now);

                Origin = pRem;
                RemindDT = pRem.RemindDT; // only for sorting 
            }


            public string RemindDateStr { get; set; }
            public string RemindTimeStr { get; set; }
            public string ReminderText { get; set; }
            public string ReminderRestTimeStr { get; set; }

            public AlarmJob Origin;


            public int CompareTo(object obj)
            {
                ShortTermReminderVM other = obj as ShortTermReminderVM;
                // Any object that is not a row compares as equal.
                if (other == null) return 0;

                return RemindDT.CompareTo(other.RemindDT);
            }
        }
        #endregion


        #region Timer

        private void InitNStartTime()
        {
            _timer = new DispatcherTimer();
            // Each tick reloads the whole XML file and rebuilds the list on the UI thread, once
            // per second.
            _timer.Interval = TimeSpan.FromMilliseconds(1000);
            _timer.Tick += new EventHandler(timer_Tick);
        }


        void timer_Tick(object sender, EventArgs e)
        {
             Global.AlarmJobs = AlarmJobs.LoadFromXMLFile();

            FillList();
        }

        #endregion

        private void GridViewColumnHeader_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Marking the tunnelling PreviewMouseMove as handled keeps MouseMove from reaching the
            // column headers and their child elements.
            e.Handled = true;
        }
    }
}
