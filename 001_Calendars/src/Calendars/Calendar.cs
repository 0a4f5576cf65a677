/*
 * Defines calendar events and a list-based calendar that a Resco calendar control can query as its
 * data source. Each event keeps its own selection state and swaps its display brush between two
 * application resource brushes, raising change notifications so bound views redraw. The calendar
 * answers the control through ICalendarDataSource by reporting one event's time span or every
 * event overlapping a time range. A new calendar is filled with sample events, and more can be
 * added later around a given date.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Resco.Controls;

namespace Calendars
{
	/// <summary>
	/// A named event with a start and end time that can be shown as selected or not; raises
	/// PropertyChanged when its selection changes.
	/// </summary>
	public class CalendarEvent : INotifyPropertyChanged
	{
		public string Name { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }

		public override string ToString()
		{
			return Name;
		}
		/// <summary>
		/// Inclusive overlap test: events that only touch the range at an endpoint still count,
		/// e.g. an event 10:00–10:30 against a range 10:30–11:00 gives EndDate &lt; start false and
		/// end &lt; StartDate false, so it intersects.
		/// </summary>
		public bool Intersect(DateTime start, DateTime end)
		{
			return !(this.EndDate < start || end < this.StartDate);
		}

		//selection support
		//(this sample only supports one selected item at time, multiple selection can be implemented too)
		public CalendarEvent()
		{
			// New events start unselected, so they begin with the standard brush.
			DisplayBrush = stdBrush;
		}
		public bool IsSelected
		{
			get
			{
				return isSelected;
			}
			set
			{
				// Notifications are raised only on an actual change, and DisplayBrush is set
				// before them so listeners reading it see the new brush.
				if (isSelected != value)
				{
					isSelected = value;
					DisplayBrush = (isSelected ? selBrush : stdBrush);
					OnPropertyChanged("IsSelected");
					OnPropertyChanged("DisplayBrush");
				}
			}
		}
		public Brush DisplayBrush { get; private set; }

		private bool isSelected;
		/// <summary>
		/// Both brushes are static and read from Application.Current.Resources the first time the
		/// type is used, so the application and its resources must exist before any event is
		/// created.
		/// </summary>
		private static Brush stdBrush = (Brush)(Application.Current.Resources["PhoneChromeBrush"]);
		private static Brush selBrush = (Brush)(Application.Current.Resources["PhoneAccentBrush"]);

		/// <summary>
		/// Raised when a CalendarEvent property value changes
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises this object's PropertyChanged event.
		/// </summary>
		/// <param name="propertyName">Name of the property used to notify listeners.</param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Copying the delegate first keeps it from becoming null between the check and the
			// call if a handler is removed in between.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	/// <summary>
	/// The control calls the two explicit interface methods to place each element and to fetch the
	/// elements in view; the list itself holds all events.
	/// </summary>
	public class Calendar : List<CalendarEvent>, ICalendarDataSource
	{
		void ICalendarDataSource.GetElementRange(Object element, out DateTime start, out DateTime end)
		{
			// The cast throws InvalidCastException for any element that is not a CalendarEvent.
			CalendarEvent ci = (CalendarEvent)element;
			start = ci.StartDate;
			end = ci.EndDate;
		}

		System.Collections.IEnumerable ICalendarDataSource.GetRange(DateTime start, DateTime end)
		{
			// Builds a new list on every call, so the caller gets only the events overlapping the
			// range and later changes to the calendar do not alter it.
			var list = new List<CalendarEvent>();
			foreach (var ev in this)
			{
				if (ev.Intersect(start, end))
					list.Add(ev);
			}
			return list;
		}

		private void make_test_data()
		{
			//create simple calendar
			DateTime dt = DateTime.Now;
			// Truncates the current time to the whole hour, so all sample events start on the
			// hour, e.g. 14:37:12 becomes 14:00:00.
			DateTime d = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0);

			//this is a regular duration event
			var calendarEvent = new CalendarEvent();
			calendarEvent.Name = "Evt1";
			calendarEvent.StartDate = d.AddHours(0);
			calendarEvent.EndDate = d.AddHours(0.5);
			this.Add(calendarEvent);

			calendarEvent = new CalendarEvent();
			calendarEvent.Name = "Evt2";
			calendarEvent.StartDate = d.AddHours(1);
			calendarEvent.EndDate = d.AddHours(1.5);
			this.Add(calendarEvent);

			//this event is longer than one day
			calendarEvent = new CalendarEvent();
			calendarEvent.Name = "Evt3";
			calendarEvent.StartDate = d.AddHours(10);
			// Ends 40.5 hours after the base hour, so this event runs past the next day.
			calendarEvent.EndDate = d.AddHours(40.5);
			this.Add(calendarEvent);

			d = d.AddDays(7); //on next week

			calendarEvent = new CalendarEvent();
			calendarEvent.Name = "Evt4";
			calendarEvent.StartDate = d.AddHours(4);
			calendarEvent.EndDate = d.AddHours(4.5);
			this.Add(calendarEvent);

			calendarEvent = new CalendarEvent();
			calendarEvent.Name = "Evt5";
			calendarEvent.StartDate = d.AddHours(5);
			calendarEvent.EndDate = d.AddHours(6.5);
			this.Add(calendarEvent);

			d = d.AddDays(7); //on next week

			calendarEvent = new CalendarEvent();
			calendarEvent.Name = "Evt6";
			calendarEvent.StartDate = d.AddHours(0);
			calendarEvent.EndDate = d.AddHours(0.5);
			this.Add(calendarEvent);

			calendarEvent = new CalendarEvent();
			calendarEvent.Name = "Evt7";
			calendarEvent.StartDate = d.AddHours(1);
			calendarEvent.EndDate = d.AddHours(1.5);
			this.Add(calendarEvent);

			d = d.AddDays(7); //on next week

			calendarEvent = new CalendarEvent();
			// From here on each event is half an hour long at the base hour and the base moves
			// forward one week after it, giving weekly events further out.
			calendarEvent.Name = "8";
			calendarEvent.StartDate = d.AddHours(0);
			calendarEvent.EndDate = d.AddHours(0.5);
			this.Add(calendarEvent);
			d = d.AddDays(7); //on next week

			calendarEvent = new CalendarEvent();
			calendarEvent.Name = "9"; calendarEvent.StartDate = d.AddHours(0); calendarEvent.EndDate = d.AddHours(0.5);
			this.Add(calendarEvent); d = d.AddDays(7); //on next week

			calendarEvent = new CalendarEvent();
			calendarEvent.Name = "10"; calendarEvent.StartDate = d.AddHours(0); calendarEvent.EndDate = d.AddHours(0.5);
			this.Add(calendarEvent); d = d.AddDays(7); //on next week

			calendarEvent = new CalendarEvent();
			calendarEvent.Name = "11"; calendarEvent.StartDate = d.AddHours(0); calendarEvent.EndDate = d.AddHours(0.5);
			this.Add(calendarEvent); d = d.AddDays(7); //on next week

			calendarEvent = new CalendarEvent();
			calendarEvent.Name = "12"; calendarEvent.StartDate = d.AddHours(0); calendarEvent.EndDate = d.AddHours(0.5);
			this.Add(calendarEvent); d = d.AddDays(7); //on next week

			calendarEvent = new CalendarEvent();
			calendarEvent.Name = "13"; calendarEvent.StartDate = d.AddHours(0); calendarEvent.EndDate = d.AddHours(0.5);
			this.Add(calendarEvent); d = d.AddDays(7); //on next week

			calendarEvent = new CalendarEvent();
			calendarEvent.Name = "14"; calendarEvent.StartDate = d.AddHours(0); calendarEvent.EndDate = d.AddHours(0.5);
			this.Add(calendarEvent); d = d.AddDays(7); //on next week

			calendarEvent = new CalendarEvent();
			calendarEvent.Name = "15"; calendarEvent.StartDate = d.AddHours(0); calendarEvent.EndDate = d.AddHours(0.5);
			this.Add(calendarEvent); d = d.AddDays(7); //on next week

			calendarEvent = new CalendarEvent();
			calendarEvent.Name = "16"; calendarEvent.StartDate = d.AddHours(0); calendarEvent.EndDate = d.AddHours(0.5);
			this.Add(calendarEvent); 
		}

		public Calendar()
		{
			make_test_data();
		}

		public void AddRandomEvents(DateTime dt)
		{
			// The seed comes from the current millisecond, so calls in different milliseconds
			// usually produce different offsets.
			var random = new Random(DateTime.Now.Millisecond);
			// The millisecond string prefixes each new event's name.
			string index = System.DateTime.Now.Millisecond.ToString();
			// Random.Next is non-negative, so the offset is 0 to 1399 minutes after dt; e.g. dt at
			// midnight with an offset of 90 gives 01:30.
			DateTime d = dt.AddMinutes(random.Next() % 1400);

			// Steps back one day, so the batch is two one-hour events on the day before dt (at d
			// and three hours later), then one on dt's day and one on the day after, all at the
			// same time of day.
			d = d.AddDays(-1);

			var calendarEvent = new CalendarEvent();
			calendarEvent.Name = index + "A";
			calendarEvent.StartDate = d;
			calendarEvent.EndDate = d.AddHours(1);
			this.Add(calendarEvent);

			var calendarEvent1 = new CalendarEvent();
			calendarEvent1.Name = index + "AA";
			calendarEvent1.StartDate = d.AddHours(3);
			calendarEvent1.EndDate = d.AddHours(4);
			this.Add(calendarEvent1);

			d = d.AddDays(1);

			calendarEvent = new CalendarEvent();
			calendarEvent.Name = index + "B";
			calendarEvent.StartDate = d;
			calendarEvent.EndDate = d.AddHours(1);
			this.Add(calendarEvent);

			d = d.AddDays(1);

			calendarEvent = new CalendarEvent();
			calendarEvent.Name = index + "C";
			calendarEvent.StartDate = d;
			calendarEvent.EndDate = d.AddHours(1);
			this.Add(calendarEvent);
		}
	}
}
