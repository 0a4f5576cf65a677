/*
 * Lets the user toggle days on and off in a month calendar and shows a summary of the chosen days.
 * The page's data source is a list of dates in which each date is an element with no length. Each
 * day change toggles that date, rewrites the summary and tells the calendar to query its data
 * again.
 */
using Microsoft.Phone.Controls;
using Resco.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

namespace Calendars
{
	public class MyCalendar : ICalendarDataSource
	{
		#region ICalendarDataSource Members
		void ICalendarDataSource.GetElementRange(Object element, out DateTime start, out DateTime end)
		{
			// A date has no length, so its start and end are the same moment.
			start = end = (DateTime)element;
		}

		System.Collections.IEnumerable ICalendarDataSource.GetRange(DateTime start, DateTime end)
		{
			var list = new List<object>();
			// Both ends are inclusive, so a date equal to start or end is returned.
			foreach (DateTime dt in this.m_list)
			{
				if (start <= dt && dt <= end)
					list.Add(dt);
			}
			return list;
		}
		#endregion

		private List<DateTime> m_list = new List<DateTime>();
		public void AddOrRemove(DateTime dt)
		{
			foreach (var dtt in this.m_list)
			{
				// Uses exact DateTime equality, so the same day with a different time of day
				// counts as a different date.
				if (dtt == dt)
				{
					this.m_list.Remove(dtt);
					// Returning right after Remove stops the foreach before it moves on over the
					// changed list, which would throw.
					return;
				}
			}
			this.m_list.Add(dt);
		}

		public override string ToString()
		{
			// Starting at the extreme values lets the first date become both the minimum and the
			// maximum; with no dates they stay unused, since the empty case returns first.
			DateTime dtMin = DateTime.MaxValue;
			DateTime dtMax = DateTime.MinValue;
			foreach (var dtt in this.m_list)
			{
				if (dtMin > dtt)
					dtMin = dtt;
				if (dtMax < dtt)
					dtMax = dtt;
			}

			if (this.m_list.Count == 0)
				return "Nothing; click some day(s)";
				
			if (this.m_list.Count == 1)
				return dtMin.ToString("d");

			// E.g. three chosen days gives "3 days; " followed by the earliest and latest dates in
			// the short date format.
			return string.Format("{0} days; {1:d} - {2:d}", this.m_list.Count, dtMin, dtMax);
		}
	}
	public partial class MonthCalendarPage1 : PhoneApplicationPage
	{
		/// <summary>
		/// Static, so every instance of this page shares the same chosen days and they remain after
		/// leaving the page.
		/// </summary>
		private static MyCalendar DataSource = new MyCalendar();
		public ICalendarDataSource MyCalendar { get { return DataSource; } }
		public MonthCalendarPage1()
		{	
			this.DataContext = this;

			InitializeComponent();

			this.m_selected.Text = DataSource.ToString();
		}
		private void DayChanged(object sender, EventArgs e)
		{
			var sd = m_calendar.SelectedDate;
			if (sd != null)
			{
				DateTime dt = sd.Value;

				DataSource.AddOrRemove(dt);

				this.m_selected.Text = DataSource.ToString();

				// Makes the calendar fetch its elements again so the toggled day appears or
				// disappears.
				this.m_calendar.UpdateDataSourceEvents();
			}
		}
	}
}
