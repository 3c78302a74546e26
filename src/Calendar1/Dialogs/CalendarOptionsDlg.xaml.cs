/*
 * Shows the calendar options for editing. The dialog is its own data context, and its read-only
 * properties forward to the options object passed by the caller. Save copies the control states
 * back into that object, resets the last alarm check date and writes the options to XML. Cancel
 * closes without copying anything.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

using Calendar1.Data;
using Calendar1.Handler;

namespace Calendar1.Dialogs
{
    /// <summary>
    /// Interaktionslogik für CalendarOptionsDlg.xaml
    /// </summary>
    public partial class CalendarOptionsDlg : Window
    {
        CalendarOptions _calendarOptions;
        /// <summary>
        /// These are read-only and forward to _calendarOptions, so bindings on this dialog show the
        /// stored values; edits reach the options only through GetMaskData.
        /// </summary>
        public bool AtComputerStart_DoStartCalendar { get { return _calendarOptions.AtComputerStart_DoStartCalendar; } }
        public bool AtComputerStart_DoRemind { get { return _calendarOptions.AtComputerStart_DoRemind; } }
        public bool AtProgramStart_DoRemind { get { return _calendarOptions.AtProgramStart_DoRemind; } }
        public bool Reminding_OnlyOnceADay { get { return _calendarOptions.Reminding_OnlyOnceADay; } }
        public bool Reminding_ShowEmptyMsgToo { get { return _calendarOptions.Reminding_ShowEmptyMsgToo; } }
        public bool TimeRange_Flexible { get { return _calendarOptions.TimeRange_Flexible; } }
        public bool TimeRange_Fix { get { return _calendarOptions.TimeRange_Fix; } }

        public CalendarOptionsDlg(CalendarOptions pCalSettings)
        {
            InitializeComponent();
            _calendarOptions = pCalSettings;
            // Save stays disabled until OptionClick runs, so a dialog with no option clicked can
            // only be cancelled.
            btnSave.IsEnabled = false;
            DataContext = this;
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            Reminding.WriteLastAlarmCheckDate(Global.Today.AddDays(-1));        // reset, so every run is reminding
            GetMaskData();
            _calendarOptions.SaveToXML();
            Close();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OptionClick(object sender, RoutedEventArgs e)
        {
            btnSave.IsEnabled = true;
        }
        /// <summary>
        /// IsChecked.Value needs each control to hold true or false. Both radio buttons are read,
        /// so the fixed and flexible flags always come from the same pair.
        /// </summary>
        private void GetMaskData()
        {
            _calendarOptions.AtComputerStart_DoStartCalendar = cbxAtCompStartDoStartCalendar.IsChecked.Value;
            _calendarOptions.AtComputerStart_DoRemind = cbxAtCompStartDoAlarming.IsChecked.Value;
            _calendarOptions.AtProgramStart_DoRemind = cbxAtProgramStartDoAlarming.IsChecked.Value;

            _calendarOptions.AtProgramStart_DoRemind = cbxAtProgramStartDoAlarming.IsChecked.Value;
            _calendarOptions.Reminding_OnlyOnceADay = cbxRemindingOnlyOnceADay.IsChecked.Value;
            _calendarOptions.Reminding_ShowEmptyMsgToo = cbxRemindingShowEmptyMsgToo.IsChecked.Value;

            _calendarOptions.TimeRange_Fix = rbnTimeRange_Fix.IsChecked.Value;
            _calendarOptions.TimeRange_Flexible = rbnTimeRange_Flexible.IsChecked.Value;
        }
    }
}
