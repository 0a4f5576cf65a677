/*
 * Drives the ListDetail sample through a PhoneHost by tapping, typing and answering message boxes
 * as a user would, and checks the customer list, the template selector, detail editing and
 * persistence. The constructor and Dispose both delete customers.xml from isolated storage and
 * clear the private static Customers field, so every test starts from the bundled customers. The
 * assertions rely on those customers coming in the order Contoso, Fabrikam, Northwind Traders
 * International, Litware.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using ListDetail;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Xunit;

namespace Samples.Tests
{
    // each test starts from the bundled customers and leaves isolated storage as it found it
    public class ListDetailTests : IDisposable
    {
        public ListDetailTests()
        {
            // The constructor also cleans up, so a file or cached instance left by a test that
            // failed to dispose cannot leak into this one.
            Dispose();
        }

        public void Dispose()
        {
            Store().DeleteFile("customers.xml");
            NewRun();
        }

        // the app starts anew: it reads the customers again
        private static void NewRun()
        {
            // Clearing the static field through reflection makes the next Customers.Instance
            // access load again, from customers.xml when it exists and otherwise from the bundled
            // data; this depends on the field being named InstanceField.
            typeof(Customers).GetField("InstanceField", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        private static IsolatedStorageFile Store() => IsolatedStorageFile.GetUserStoreForApplication();

        /// <summary>
        /// The default link opens the plain list, and the template selector test passes its own
        /// link text.
        /// </summary>
        private static PhoneHost OpenList(string link = "customers")
        {
            var phone = PhoneHost.Start(() => new App());
            phone.Tap(link);
            return phone;
        }

        [Fact]
        public void CustomersCallEmailMore()
        {
            // With no customer selected, Call, Email and More start no task and stay on
            // CustomersPage.
            var phone = OpenList();
            phone.Tap("Call");
            phone.Tap("Email");
            phone.Tap("More");
            Assert.Null(phone.LastTask);
            Assert.IsType<CustomersPage>(phone.Page);
            phone.Tap("Fabrikam");
            phone.Tap("Call");
            var call = (PhoneCallTask)phone.LastTask;
            Assert.Equal("Fabrikam 206-555-0102", call.DisplayName + " " + call.PhoneNumber);
            phone.Tap("Email");
            Assert.Equal("sales@fabrikam.com", ((EmailComposeTask)phone.LastTask).To);
            phone.Tap("More");
            Assert.Contains("Name: Fabrikam", phone.Screen());
        }

        [Fact]
        public void TemplateSelectorPicksLongNormalAndSelected()
        {
            var phone = OpenList("customers with template selector");
            Assert.Equal("Contoso", phone.Find<TextBlock>("name").Text);
            Assert.Equal("Northwind Traders International", phone.Find<TextBlock>("longName").Text);
            phone.Tap("Northwind Traders International");
            // Once selected, the long-named item no longer uses the longName template.
            Assert.Null(phone.Find<TextBlock>("longName"));
            phone.Tap("Call");
            Assert.Equal("503-555-0103", ((PhoneCallTask)phone.LastTask).PhoneNumber);
        }

        [Fact]
        public void DetailsEditSaveNewDeleteAndWarnings()
        {
            var phone = OpenList();
            // The collection is captured before editing so that the later assertions check the
            // same list the pages changed.
            var items = Customers.Instance.Items;
            phone.Tap("Fabrikam");
            phone.Tap("More");
            phone.Back();
            Assert.Empty(phone.Messages);
            phone.Tap("More");
            // The value "12ab" is rejected: the field keeps its old number and the first
            // "Validation Failed" message is shown.
            phone.Type("phone", "12ab");
            Assert.Equal("206-555-0102", phone.Find<Resco.Controls.DetailItem>("phone").Value);
            phone.Type("phone", "555 0199");
            phone.Type("name", "Fabrikam Inc");
            // Cancel answers the save warning raised by Back, which keeps the details page open so
            // that save can still be tapped.
            phone.Answers.Enqueue(MessageBoxResult.Cancel);
            phone.Back();
            phone.Tap("save");
            Assert.Equal("Fabrikam Inc 555 0199", items[1].Name + " " + items[1].Telephone1);
            Assert.Contains("Fabrikam Inc", phone.Screen());
            phone.Tap("new");
            phone.Tap("save");
            phone.Tap("Litware");
            phone.Tap("More");
            // The first delete is answered with Cancel; the second is asked again and, as the
            // final list shows, removes Litware.
            phone.Answers.Enqueue(MessageBoxResult.Cancel);
            phone.Tap("delete");
            phone.Tap("delete");
            Assert.Equal(new[] { "Validation Failed: Illegal phone number", "Save Warning: The customer was modified. Ignore Changes?",
                "Delete: Delete customer 'Litware'?", "Delete: Delete customer 'Litware'?" }, phone.Messages);
            Assert.Equal("Contoso, Fabrikam Inc, Northwind Traders International, New Customer", string.Join(", ", items.Select(c => c.Name)));
        }

        [Fact]
        public void ChangesAreKeptAcrossRuns()
        {
            OpenList().Quit();
            // Starting and quitting without changes writes no file.
            Assert.False(Store().FileExists("customers.xml"));
            var phone = OpenList();
            phone.Tap("Contoso");
            phone.Tap("More");
            phone.Type("name", "Contoso Ltd");
            phone.Tap("save");
            // Going to Home is what writes customers.xml.
            phone.Home();
            Assert.True(Store().FileExists("customers.xml"));
            NewRun();
            Assert.Contains("Contoso Ltd", OpenList().Screen());
        }

        [Fact]
        public void CopyAndAssignLeaveIsSelectedAlone()
        {
            var a = new Customer { Name = "A", Telephone1 = "1", Credit = 2, IsActive = true, IsSelected = true };
            // The copy constructor copies every field except IsSelected, and Assign likewise
            // leaves the target's IsSelected alone.
            var b = new Customer(a);
            Assert.Equal("A 1 2 True False", string.Join(" ", b.Name, b.Telephone1, b.Credit, b.IsActive, b.IsSelected));
            b.Name = "B";
            a.Assign(b);
            Assert.Equal("B True", a.Name + " " + a.IsSelected);
        }
    }
}
