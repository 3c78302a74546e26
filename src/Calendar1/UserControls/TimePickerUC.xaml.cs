/*
 * Shows the 96 quarter hours of a day in a list box and reports the chosen one as a TimeSpan. The
 * constructor builds _timeSpans and the list items together in the same loop, so each list index
 * maps to its time in _timeSpans.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PrivoVan;

namespace Calendar1.UserControls
{
    public partial class TimePickerUC : UserControl
    {
        List<TimeSpan> _timeSpans;
        List<ListBoxItem> _lbis;

        public TimeSpan SelectedTS                              // eine der 96 viertelstündlichen
        {
            get
            {
                // Example: index 37 is 37 x 15 = 555 minutes, which is 09:15; TimeSpan.MinValue
                // marks that nothing is selected.
                if (lbxTimes.SelectedIndex <= -1)               // wenn nichts ausgewählt ist, dann MinValue
                    return TimeSpan.MinValue;
                else
                    return _timeSpans[lbxTimes.SelectedIndex];
            }
        }

        public TimePickerUC()
        {
            InitializeComponent();

            // Liste im Format: {00:00:00  00:15:00  00:30:00 ... 23:45:00}
            TimeSpan ts0 = new TimeSpan(0, 0, 0);
            TimeSpan ts15 = new TimeSpan(0, 15, 0);
            _timeSpans = new List<TimeSpan>();
            _lbis = new List<ListBoxItem>();
            for (int i = 0; i < 96; i++)
            {
                _timeSpans.Add(ts0);
                _lbis.Add(TimeSpanToLbi(ts0));
                ts0 = ts0.Add(ts15);
            }
            lbxTimes.ItemsSource = _lbis;    
        }
        private void lbxTimes_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
        private ListBoxItem TimeSpanToLbi(TimeSpan pTs)
        {
            return new ListBoxItem { Content = Util.TimeSpanString(pTs)};
        }
    }
}
