// Stand-in for the calendar part of the Resco.Controls toolkit (ICalendarDataSource, MonthCalendar,
// WeekCalendar), written from the Calendars sample's calls. On the phone shell a month shows as rows of
// day numbers (a day with elements marked *), a week as its days, each with its elements and their times.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Resco.Controls
{
    public interface ICalendarDataSource
    {
        void GetElementRange(object element, out DateTime start, out DateTime end);
        IEnumerable GetRange(DateTime start, DateTime end);
    }

    // What both calendars share: the data source, previous/next and the selection event.
    public abstract class CalendarBase : UserControl
    {
        private ICalendarDataSource m_dataSource;

        protected CalendarBase()
        {
            UpdateDataSourceEvents();
        }

        public event EventHandler SelectionChanged;

        public ICalendarDataSource DataSource
        {
            get { return m_dataSource; }
            set
            {
                m_dataSource = value;
                UpdateDataSourceEvents();
            }
        }

        // Asks the data source again and shows the range anew.
        public void UpdateDataSourceEvents()
        {
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = Title });
            foreach (int step in new[] { -1, 1 })
            {
                var button = new Button { Content = step < 0 ? "previous" : "next" };
                button.Click += (s, e) => { Move(step); UpdateDataSourceEvents(); };
                panel.Children.Add(button);
            }
            Fill(panel.Children);
            Content = panel;
        }

        protected abstract string Title { get; }
        protected abstract void Move(int step);
        protected abstract void Fill(UIElementCollection children);

        protected void OnSelectionChanged() => SelectionChanged?.Invoke(this, EventArgs.Empty);

        protected static DateTime WeekStart(DateTime d) => d.AddDays(-(((int)d.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7));

        // The elements of the data source in the days from first on, once for each day an element covers.
        protected List<(DateTime Day, object Item, DateTime Start, DateTime End)> Elements(DateTime first, int days)
        {
            var list = new List<(DateTime, object, DateTime, DateTime)>();
            if (m_dataSource == null)
                return list;
            foreach (object item in m_dataSource.GetRange(first, first.AddDays(days).AddTicks(-1)))
            {
                DateTime start, end;
                m_dataSource.GetElementRange(item, out start, out end);
                for (DateTime d = start.Date; d <= end.Date; d = d.AddDays(1))
                    list.Add((d, item, start, end));
            }
            return list;
        }
    }

    public class MonthCalendar : CalendarBase
    {
        private DateTime m_month = DateTime.Today.AddDays(1 - DateTime.Today.Day);

        public DateTime? SelectedDate { get; private set; }

        protected override string Title => m_month.ToString("y");

        protected override void Move(int step) => m_month = m_month.AddMonths(step);

        // A row a week, the weekday names first; a day's cell is named by its number, so a tap finds it.
        protected override void Fill(UIElementCollection children)
        {
            DateTime next = m_month.AddMonths(1), first = WeekStart(m_month);
            var marked = Elements(m_month, (next - m_month).Days).Select(t => t.Day).ToList();
            var names = new Row();
            for (int i = 0; i < 7; i++)
                names.Children.Add(new Border { Tag = first.AddDays(i).ToString("ddd").PadLeft(3) + " " });
            children.Add(names);
            Row row = null;
            for (DateTime d = first; d < next; d = d.AddDays(1))
            {
                if (row == null || row.Children.Count == 7)
                    children.Add(row = new Row());
                var cell = new Border { Tag = "    " };
                if (d >= m_month)
                {
                    DateTime day = d;
                    cell.Name = d.Day.ToString();
                    cell.Tag = cell.Name.PadLeft(3) + (marked.Contains(d) ? "*" : " ");
                    cell.MouseLeftButtonUp += (s, e) => { SelectedDate = day; OnSelectionChanged(); };
                }
                row.Children.Add(cell);
            }
        }
    }

    public class WeekCalendar : CalendarBase
    {
        private bool m_isDayCalendar;

        public event EventHandler DateChanged;

        public DateTime Date { get; private set; } = DateTime.Today;
        public object SelectedItem { get; private set; }

        public bool IsDayCalendar
        {
            get { return m_isDayCalendar; }
            set
            {
                m_isDayCalendar = value;
                UpdateDataSourceEvents();
            }
        }

        private int Days => m_isDayCalendar ? 1 : 7;

        protected override string Title => null;

        protected override void Move(int step)
        {
            Date = Date.AddDays(step * Days);
            DateChanged?.Invoke(this, EventArgs.Empty);
        }

        // Each day, then its elements; an element's background follows its DisplayBrush.
        protected override void Fill(UIElementCollection children)
        {
            DateTime first = m_isDayCalendar ? Date : WeekStart(Date);
            var elements = Elements(first, Days);
            for (DateTime day = first; day < first.AddDays(Days); day = day.AddDays(1))
            {
                children.Add(new TextBlock { Text = day.ToString("D") });
                foreach (var t in elements.Where(t => t.Day == day))
                {
                    var item = new EventItem { Name = t.Item.ToString(), DataContext = t.Item, Tag = t.Start.ToString("HH:mm-") + t.End.ToString("HH:mm") };
                    item.SetBinding(Border.BackgroundProperty, new Binding("DisplayBrush"));
                    item.MouseLeftButtonUp += (s, e) => { SelectedItem = item.DataContext; OnSelectionChanged(); };
                    children.Add(item);
                }
            }
        }
    }

    // a line of cells, each showing its Tag
    internal class Row : StackPanel
    {
        protected override string ScreenText => string.Concat(Children.Select(c => ((FrameworkElement)c).Tag)).TrimEnd();
    }

    internal class EventItem : Border
    {
        protected override string ScreenText => Name + " " + Tag + " " + Background;
    }
}
