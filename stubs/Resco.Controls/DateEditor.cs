// Stand-in for the DateEditor and PhoneTextControl of the Resco.Controls toolkit, written from the
// Calendars sample's calls: the editor holds a date (Text), shown and typed in the current culture.
using System;
using System.Windows.Controls;

namespace Resco.Controls
{
    public class DateEditor : Control
    {
        public object Text { get; set; }

        protected override string ScreenText => string.Format("[{0:d}]", Text);

        // a typed date replaces the value; other text leaves it
        protected override bool OnTyped(string text)
        {
            DateTime date;
            if (DateTime.TryParse(text, out date))
                Text = date;
            return true;
        }
    }

    public class PhoneTextControl : Control
    {
        public string Text { get; set; }

        protected override string ScreenText => Text;
    }
}
