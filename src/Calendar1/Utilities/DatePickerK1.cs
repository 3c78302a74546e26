/*
 * A popup that shows a DatePicker already opened on the given start month. The first date the user
 * picks is stored in SelectedDate and closes the popup; DateTime.MinValue means no date was
 * chosen.
 */
using System;
using System.Windows.Controls;
using Calendar1.Windows;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Calendar1.Utilities
{
	class DatePickerK1 : Popup
	{
		private DatePicker _dp;
		private DateTime _now = DateTime.Now;
		public DateTime SelectedDate { get; set; }

		public DatePickerK1(DateTime pStartDate)
		{
			SelectedDate = DateTime.MinValue;
			_dp = new DatePicker();
			_dp.DisplayDate = pStartDate;
			_dp.IsEnabled = true;
			_dp.IsDropDownOpen = true;
			_dp.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(dp_SelectedDateChanged);
			_dp.IsTodayHighlighted = true;
			this.Child = _dp;
		}
		private void dp_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
		{
			// A cleared selection gives DateTime.MinValue. The picker is then hidden and disabled
			// before the popup closes.
			SelectedDate = _dp.SelectedDate.HasValue ? _dp.SelectedDate.Value : DateTime.MinValue;
			_dp.Visibility = System.Windows.Visibility.Hidden;
			_dp.IsEnabled = false;
			IsOpen = false;
		}
	}
}
