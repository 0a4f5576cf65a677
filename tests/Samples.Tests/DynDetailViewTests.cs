/*
 * Exercises the detail view page of the DynDetailView sample through PhoneHost. Each test gets its
 * own data object and opens the page from the main page, then edits, taps and reads the screen
 * dump. The tests check both what is shown and what is written back to the data object.
 */
using System;
using System.Reflection;
using DynDetailView;
using Microsoft.Phone.Shell;
using Resco.Controls;
using Xunit;

namespace Samples.Tests
{
    public class DynDetailViewTests
    {
        private DynDetailViewPage.DataObject _data = new DynDetailViewPage.DataObject();
        private PhoneHost _phone;

        // the page's dataObject is static: each test starts from a new one
        public DynDetailViewTests()
        {
            // xUnit builds a new instance for every test, so this runs before each one. The static
            // field is replaced before the app starts, so values written by one test cannot show
            // up in the next.
            typeof(DynDetailViewPage).GetField("dataObject", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, _data);
            _phone = PhoneHost.Start(() => new App());
            _phone.Tap("detail view page");
        }

        [Fact]
        public void ShowsVisibleItemsWithValuesThenCheckBoxes()
        {
            string screen = _phone.Screen();
            // Screen() ends its lines with AppendLine, so carriage returns are dropped before
            // comparing. The expected text fixes the order of the shown items and the values they
            // show.
            Assert.Contains("DetailItemDateTime: " + DateTime.Today.ToString("yyyy-MM-dd") + "\nDetailItemNumeric: 1\nDetailItemTextBox: text1\nDetailItemCheckBox: [x]\n"
                + "DetailItemLink: Link1 <...>\nDetailItemComboBox: test 5\nDetailItemPasswordBox: *******\nwhich items are visible?", screen.Replace("\r", ""));
            Assert.DoesNotContain("text2", screen);
            Assert.True(screen.IndexOf("add/remove items") < screen.IndexOf("are items enabled?"));
        }

        [Fact]
        public void EditsAreConvertedAndWrittenBack()
        {
            _phone.Type("date1", "2026-12-24");
            _phone.Type("numeric1", "2.5");
            // The unreadable number and date typed after the valid ones must leave 2.5 and the 24
            // December date in place.
            _phone.Type("numeric1", "abc");
            _phone.Type("date1", "soon");
            _phone.Type("textbox1", "hello");
            _phone.Tap("checkbox1");
            _phone.Tap("Combo1");
            _phone.Tap("test 3");
            _phone.Tap("Combo2");
            _phone.Tap("Combo2");
            _phone.Tap("test 4");
            _phone.Type("pwd1", "secret");
            Assert.Equal(new DateTime(2026, 12, 24), _data.Date1);
            Assert.Equal(2.5, _data.Numeric1);
            Assert.Equal("hello", _data.Text1);
            Assert.False(_data.Bool1);
            Assert.Equal("test 3", _data.SelString1);
            Assert.Equal("test 4", _data.SelString2);
            Assert.Equal("secret", _data.Pwd1);
            _phone.Back();
            _phone.Tap("detail view page");
            Assert.Contains("DetailItemNumeric: 2.5", _phone.Screen());
            Assert.Contains("DetailItemComboBox: test 3\n", _phone.Screen().Replace("\r", ""));
        }

        [Fact]
        public void VisibilityCheckBoxesHideAndShow()
        {
            _phone.Tap("Date1");
            _phone.Tap("Date2");
            Assert.DoesNotContain("DetailItemDateTime", _phone.Screen());
            Assert.Contains(_data.Date2.ToString("yyyy-MM-dd"), _phone.Screen());
        }

        [Fact]
        public void RemovedItemsGoBackBesideTheirTwin()
        {
            var view = _phone.Find<DetailView>("detailView1");
            // n = 2 takes the second visible element showing Date1, in screen order. Removing and
            // then adding an item puts it back at its old index: 0 for date1, 1 for date2.
            _phone.Tap("Date1", 2);
            Assert.Null(_phone.Find<DetailItem>("date1"));
            _phone.Tap("Date1", 2);
            Assert.Equal("date1", ((DetailItem)view.Children[0]).Name);
            _phone.Tap("Date2", 2);
            _phone.Tap("Date2", 2);
            Assert.Equal("date2", ((DetailItem)view.Children[1]).Name);
            Assert.Equal(_data.Date2, _phone.Find<DetailItem>("date2").Value);
            _phone.Tap("Numeric1", 2);
            _phone.Tap("Numeric2", 2);
            // With numeric1 and numeric2 both removed, numeric1 comes back at index 2, after date1
            // and date2.
            _phone.Tap("Numeric1", 2);
            Assert.Equal("numeric1", ((DetailItem)view.Children[2]).Name);
        }

        [Fact]
        public void DisabledItemsRefuseEdits()
        {
            _phone.Tap("IsEnabled (All items)");
            // While the items are disabled, typing and tapping must leave the data object as it
            // was.
            _phone.Type("textbox1", "nope");
            _phone.Tap("checkbox1");
            Assert.Equal("text1", _data.Text1);
            Assert.True(_data.Bool1);
            _phone.Tap("IsEnabled (All items)");
            _phone.Type("textbox1", "yes");
            Assert.Equal("yes", _data.Text1);
        }
    }
}
