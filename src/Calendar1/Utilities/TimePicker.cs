/*
 * Popup that lists the current day's times in 15-minute steps in a ListBox; the caller reads the
 * chosen time as a short-time string. The constructor builds one styled item per step and marks
 * the first time later than now. ScrollToMiddle scrolls so that noon sits near the middle of the
 * visible rows. A click closes the popup, and the selection handler swaps item backgrounds so the
 * selection highlight stays visible.
 */
using Calendar1.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Linq;

namespace Calendar1.Utilities
{
    public class TimePicker : Popup
    {

        /// <summary>
        /// Example: on a 1080-pixel primary screen the parameterless constructor sets MaxHeight to
        /// 432.
        /// </summary>
        const int HeightProzScreen = 40; // maximale Höhe in Prozent der Bildschirmhöhe

        const int IntervalMinutes = 15;
        ListBox _lbxTimes;
        /// <summary>
        /// _timesOfDay and _lbis run in parallel, so index i in both is the same time;
        /// ScrollToMiddle relies on this.
        /// </summary>
        List<DateTime> _timesOfDay;

        List<ListBoxItem> _lbis;

        /// <summary>
        /// Background of the selected item's TextBlock before the selection cleared it, restored
        /// when the item is deselected.
        /// </summary>
        Brush _lastSelItemsBg;




        public string SelectedTimeOfDayStr
        {
            get
            {
                // Returns the Tag, the short-format time without the display's trailing space, or
                // an empty string when nothing is selected.
                if (_lbxTimes.SelectedItem == null)
                    return string.Empty;
                return (_lbxTimes.SelectedItem as ListBoxItem).Tag as string;
            }
        }


        /*
         * Fg =  Foreground
         * Bg =  Background
         */

        SolidColorBrush Fg30 = new SolidColorBrush(Color.FromRgb(0x60, 0x60, 0x60));
        SolidColorBrush FgNoon = System.Windows.Media.Brushes.Yellow;
        SolidColorBrush FgNext = System.Windows.Media.Brushes.Blue;


        SolidColorBrush Bg00 = new SolidColorBrush(Color.FromRgb(0xc0, 0xc0, 0xc0));

        /// <summary>
        /// Midnight of the day the picker is created; every listed time belongs to this day.
        /// </summary>
        DateTime _now = DateTime.Now.Date;

        public TimePicker(double pMaxHeight)
        {
            this.BeginInit();

            _lbxTimes = new ListBox();
            _lbxTimes.BeginInit();

            // times of day
            _timesOfDay = new List<DateTime>();
            _lbis = new List<ListBoxItem>();

            _lastSelItemsBg = null;

            DateTime dt = _now;

            DateTime dtNow = DateTime.Now;
            bool nextTimeOfDayFound = false;
            bool selectNow = false;
            // Starting at midnight and adding 15 minutes until the day changes gives 96 items,
            // 00:00 to 23:45. Only the first time after now gets selectNow: at 10:07 that is the
            // 10:15 item, and after 23:45 no item is marked.
            while (dt.Day == _now.Day)
            {
                if (!nextTimeOfDayFound)
                {
                    if (dt > dtNow)
                    {
                        nextTimeOfDayFound = true;
                        selectNow = true;
                    }
                }
                else
                    selectNow = false;

                ListBoxItem lbi = DateTimeToLbi(dt, selectNow);

                _lbis.Add(lbi);
                _timesOfDay.Add(dt);
                dt = dt.AddMinutes(IntervalMinutes);
            }


            _lbxTimes.ItemsSource = _lbis;

            this.Child = _lbxTimes;
            this.MaxHeight = pMaxHeight;

            // ControlBrushKey is the brush WPF uses for the selection of an unfocused ListBox.
            // Mapping it to the highlight colour keeps the selection coloured when focus moves
            // away.
            this.Resources.Add(SystemColors.ControlBrushKey,
                 new SolidColorBrush(SystemColors.HighlightColor));

            this.MouseLeftButtonUp += new MouseButtonEventHandler(TimePicker_MouseLeftButtonUp);

            _lbxTimes.SelectionChanged += new SelectionChangedEventHandler(_lbxTimes_SelectionChanged);




            _lbxTimes.EndInit();
            this.EndInit();
        }



        public TimePicker()
            : this(SystemParameters.PrimaryScreenHeight * HeightProzScreen / 100)
        { }


        /// <summary>
        /// mittags scrollen
        /// </summary>
        public void ScrollToMiddle()
        {
            // Noon is index 48. The first item's measured height gives the row height, and half
            // the visible row count is added so scrolling that row into view leaves noon near the
            // middle. Example: MaxHeight 400 with rows 16 high gives 25 rows and target 48 + 12 =
            // 60, clamped to the last index.
            DateTime dt = new DateTime(_now.Year, _now.Month, _now.Day, 12, 0, 0);

            int idx = _timesOfDay.IndexOf(dt);

            if (idx > -1)
            {
                ListBoxItem lbi = _lbxTimes.Items[0] as ListBoxItem;
                lbi.Measure(new Size(1000, 1000));
                if (lbi != null)
                {
                    double h, n;
                    n = lbi.DesiredSize.Height;
                    if (n > 0)
                    {
                        h = this.MaxHeight / n;
                        idx += (int)h / 2;
                        if (idx >= _lbxTimes.Items.Count)
                            idx = _lbxTimes.Items.Count - 1;
                    }
                }
                _lbxTimes.ScrollIntoView(_lbis[idx]);
            }
        }

        void TimePicker_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.IsOpen = false;
        }

        void lbxTimes_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// A selected TextBlock's own background would cover the selection colour, so it becomes
        /// transparent while selected. The saved brush is restored on deselection, so full-hour
        /// rows get their grey back.
        /// </summary>
        void _lbxTimes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0)
            {
                TextBlock tb = (e.RemovedItems[0] as ListBoxItem).Content as TextBlock;
                tb.Background = _lastSelItemsBg;
            }

            if (e.AddedItems.Count > 0)
            {
                TextBlock tb = (e.AddedItems[0] as ListBoxItem).Content as TextBlock;
                _lastSelItemsBg = tb.Background;
                if (_lastSelItemsBg != null)
                    tb.Background = Brushes.Transparent;
            }
        }

        /// <summary>
        /// The next time and every :00 and :30 are bold. Foreground is blue for the next time,
        /// otherwise yellow at noon, dark grey at :30, and black elsewhere; full hours get the grey
        /// background.
        /// </summary>
        ListBoxItem DateTimeToLbi(DateTime pTimeOfDay, bool pIsNextTimeOfDay)
        {
            ListBoxItem lbi = new ListBoxItem();



            var tb = new TextBlock();

            tb.Text = pTimeOfDay.ToString("t") + " ";
            tb.FontSize = 10;
            tb.FontWeight = pIsNextTimeOfDay || (pTimeOfDay.Minute % 30 == 0) ? FontWeights.Bold : FontWeights.Normal;
            tb.Foreground = pIsNextTimeOfDay ? FgNext :
                            ((pTimeOfDay.Hour == 12 && pTimeOfDay.Minute == 0) ? FgNoon : ((pTimeOfDay.Minute == 30) ? Fg30 : Brushes.Black));

            tb.Background = (pTimeOfDay.Minute == 0) ? Bg00 : Brushes.Transparent;

            lbi.Tag = pTimeOfDay.ToString("t");
            lbi.Content = tb;

            return lbi;
        }



    }
}
