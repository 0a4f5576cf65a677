/*
 * Drives the Calendars sample like a user through PhoneHost. Each test starts a new app, usually
 * taps a link on its first page, then taps and types by shown text and checks either the Screen()
 * text dump or controls found by name. In that dump a day number followed by '*' is a marked day.
 * Dates come from DateTime.Today and the current culture's formats, so the expected strings follow
 * the machine's clock and culture.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using Calendars;
using Microsoft.Phone.Shell;
using Resco.Controls;
using Xunit;

namespace Samples.Tests
{
    public class CalendarsTests
    {
        /// <summary>
        /// With a null link the app stays on its first page. A link that is not shown makes Tap
        /// throw ArgumentException, which fails the test.
        /// </summary>
        private static PhoneHost Start(string link)
        {
            var phone = PhoneHost.Start(() => new App());
            if (link != null)
                phone.Tap(link);
            return phone;
        }

        /// <summary>
        /// Find looks through the current page, hidden elements included, and gives null where
        /// there is no m_selected, so this line then throws.
        /// </summary>
        private static string Text(PhoneHost phone) => phone.Find<PhoneTextControl>("m_selected").Text;

        [Fact]
        public void DateEditorTakesOnlyADate()
        {
            var phone = Start(null);
            var editor = phone.Find<DateEditor>("dateEditor");
            Assert.Equal(DateTime.Today, editor.Text);
            var date = new DateTime(2026, 2, 28);
            phone.Type("dateEditor", date.ToString("d"));
            phone.Type("dateEditor", "no date");
            phone.Tap("Read value");
            Assert.Equal(date, editor.Text);
            Assert.Contains("[" + date.ToString("d") + "]", phone.Screen());
        }

        [Fact]
        public void MonthMarksEachDayOfAnEventAndShowsTheTappedDay()
        {
            var phone = Start("month");
            phone.Tap(DateTime.Today.Day.ToString());
            Assert.Equal(DateTime.Today.ToString("d"), Text(phone));
            // Evt1 today, Evt3 from 10 to 40.5 hours after this hour
            DateTime hour = DateTime.Today.AddHours(DateTime.Now.Hour);
            // Walks each date from today to the day holding the moment 40.5 hours after the
            // current hour. For example, at 20:00 on the 30th of a 30-day month the end is 12:30
            // on the 2nd, so the 30th, 1st and 2nd are checked, and next is tapped on the 1st to
            // show the new month.
            for (DateTime d = DateTime.Today; d <= hour.AddHours(40.5).Date; d = d.AddDays(1))
            {
                if (d.Day == 1 && d != DateTime.Today)
                    phone.Tap("next");
                Assert.Matches(@"\b" + d.Day + @"\*", phone.Screen());
            }
        }

        [Fact]
        public void DaysAreAddedRemovedMarkedAndKept()
        {
            var phone = Start("days");
            Assert.Equal("Nothing; click some day(s)", Text(phone));
            // Gives the date of day n in the current month: with today the 15th, n = 3 gives
            // AddDays(-12), the 3rd.
            Func<int, string> day = n => DateTime.Today.AddDays(n - DateTime.Today.Day).ToString("d");
            phone.Tap("3");
            Assert.Equal(day(3), Text(phone));
            phone.Tap("5");
            phone.Tap("7");
            Assert.Equal("3 days; " + day(3) + " - " + day(7), Text(phone));
            phone.Tap("5");
            phone.Back();
            phone.Tap("days");
            Assert.Equal("2 days; " + day(3) + " - " + day(7), Text(phone));
            // Requires exactly two starred days in the whole dump, with 3 before 7.
            Assert.Matches(@"^[^*]*\b3\*[^*]*\b7\*[^*]*$", phone.Screen());
        }

        [Fact]
        public void WeekSelectsAddsClearsAndMoves()
        {
            var phone = Start("week");
            // CalendarEvent keeps the theme's brushes of the first App: compare colours
            Func<string, string> brush = name => phone.Find<Border>(name).Background.ToString();
            phone.Tap("Evt1");
            Assert.Equal("#FF1BA1E2", brush("Evt1"));
            phone.Tap("Add");
            // B of the four is on the shown date
            string b = Regex.Match(phone.Screen(), @"\d+B(?= )").Value;
            phone.Tap(b);
            Assert.Equal("#FF1F1F1F", brush("Evt1"));
            Assert.Equal("#FF1BA1E2", brush(b));
            phone.Tap("Clear");
            Assert.Null(phone.Find<Border>("Evt1"));
            phone.Tap("Add");
            Assert.Contains("Evt1", phone.Screen());
            phone.Tap("next");
            phone.Tap("next");
            Assert.DoesNotContain("Evt1", phone.Screen());
            Assert.Contains("Evt6", phone.Screen());
            phone.Tap("previous");
            phone.Tap("previous");
            Assert.Contains("Evt1", phone.Screen());
        }

        [Fact]
        public void DayModeShowsOneDayAtATime()
        {
            var phone = Start("day");
            string today = DateTime.Today.ToString("D"), next = DateTime.Today.AddDays(1).ToString("D");
            Assert.Contains(today, phone.Screen());
            Assert.Contains("Evt1", phone.Screen());
            Assert.DoesNotContain(next, phone.Screen());
            phone.Tap("next");
            Assert.Contains(next, phone.Screen());
            Assert.DoesNotContain("Evt1", phone.Screen());
        }

        [Fact]
        public void CalendarRangeIncludesEventsTouchingItsEnds()
        {
            PhoneHost.Start(() => new App());
            var calendar = new Calendar();
            var evt = calendar[0];
            Func<DateTime, DateTime, bool> has = (a, z) => ((ICalendarDataSource)calendar).GetRange(a, z).Cast<object>().Contains(evt);
            // Both ends are inclusive: a range that ends exactly at the event's start, or starts
            // exactly at its end, holds the event, and moving that end one tick away drops it.
            Assert.True(has(evt.EndDate, evt.EndDate.AddDays(1)));
            Assert.True(has(evt.StartDate.AddDays(-1), evt.StartDate));
            Assert.False(has(evt.EndDate.AddTicks(1), evt.EndDate.AddDays(1)));
            Assert.False(has(evt.StartDate.AddDays(-1), evt.StartDate.AddTicks(-1)));
        }
    }
}
