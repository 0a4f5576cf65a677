/*
 * Shows a week or day calendar of sample events, keeping at most one event shown as selected. The
 * data source is attached on navigation, and the "Mode" query value decides day or week view. The
 * add button adds random events around the date in view, or only attaches the data source again if
 * it was removed; the other button detaches it.
 */
using System.Collections.Generic;
using System;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Resco.Controls;

namespace Calendars
{
	public partial class WeekCalendarPage : PhoneApplicationPage
	{
		private Calendar m_calendar;
		public WeekCalendarPage()
		{
			m_calendar = new Calendar();
			InitializeComponent();
			this.weekCalendar.SelectionChanged += new EventHandler(weekCalendar_SelectionChanged);
			this.weekCalendar.DateChanged += new EventHandler(weekCalendar_DateChanged);
		}

		private void weekCalendar_DateChanged(object sender, EventArgs e)
		{
			weekCalendar.Date.ToString();
		}

		private CalendarEvent m_selEvent = null;
		/// <summary>
		/// Clears the old event's selection before marking the new one, so only one event is shown
		/// as selected; a null selection just clears the old one.
		/// </summary>
		private void weekCalendar_SelectionChanged(object sender, EventArgs e)
		{
			var ev = (CalendarEvent)this.weekCalendar.SelectedItem;

			if (m_selEvent != null)
				m_selEvent.IsSelected = false;

			m_selEvent = ev;
			if (m_selEvent != null)
				m_selEvent.IsSelected = true;
		}

		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			base.OnNavigatedTo(e);

			weekCalendar.DataSource = m_calendar;
			string val = "";
			IDictionary<string, string> newValues = this.NavigationContext.QueryString;
			if (newValues.TryGetValue("Mode", out val))
			{
				// Any value other than "Day" switches to week view; with no "Mode" key the view is
				// left as it is.
				weekCalendar.IsDayCalendar = val == "Day";
			}
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			if (sender == BtnAdd)
			{
				// When the data source has been removed, this press only attaches it again and
				// adds nothing.
				if (weekCalendar.DataSource == null)
				{
					weekCalendar.DataSource = m_calendar;
					return;
				}
					
				m_calendar.AddRandomEvents(weekCalendar.Date);
				// Makes the control fetch events again so the new ones appear.
				weekCalendar.UpdateDataSourceEvents();
			}
			else 
			{
				weekCalendar.DataSource = null;
			}
		}
	}
}
