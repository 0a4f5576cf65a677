/*
 * Shows a month calendar bound to a sample event calendar and shows the date the user picks as
 * text.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using Resco.Controls;

namespace Calendars
{
	public partial class MonthCalendarPage : PhoneApplicationPage
	{
		public MonthCalendarPage()
		{
			InitializeComponent();
			this.DataContext = new Calendar();
		}
		private void DayChanged(object sender, EventArgs e)
		{
			var sd = m_calendar.SelectedDate;
			if (sd != null)
			{
				// Formats the date with the short date pattern ("d") of the current culture.
				m_selected.Text = m_calendar.SelectedDate.Value.ToString("d");
			}
		}
	}
}
