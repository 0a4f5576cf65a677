/*
 * Shows the shared customer list and acts on the selected row. New and more open the detail page
 * with a query string. Call and email hand the customer's phone number or email address to the
 * phone's tasks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Navigation;
using Microsoft.Phone.Tasks;


namespace ListDetail
{
    public partial class CustomersPage : PhoneApplicationPage
    {
        // Constructor
        public CustomersPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Binds only once. On return from the detail page the same collection stays bound, so
            // its own change notifications show customers that were added or removed.
            if (MainListBox.DataSource == null)
                MainListBox.DataSource = Customers.Instance.Items;
        }

        private void btnNew_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/DetailsPage.xaml?newItem=true", UriKind.Relative));
        }

        private void btnCall_Click(object sender, RoutedEventArgs e)
        {
            // SelectedIndex indexes Items directly, which holds because Items is the list's data
            // source. A value of -1 means nothing is selected.
            if (MainListBox.SelectedIndex >= 0)
            {
                Customer customer = Customers.Instance.Items[MainListBox.SelectedIndex];
                Microsoft.Phone.Tasks.PhoneCallTask phoneCallTask = new Microsoft.Phone.Tasks.PhoneCallTask();

                phoneCallTask.PhoneNumber = customer.Telephone1;
                phoneCallTask.DisplayName = customer.Name;

                phoneCallTask.Show();
            }
        }

        private void btnEmail_Click(object sender, RoutedEventArgs e)
        {
            if (MainListBox.SelectedIndex >= 0)
            {
                Customer customer = Customers.Instance.Items[MainListBox.SelectedIndex];
                EmailComposeTask emailComposeTask = new EmailComposeTask();
                emailComposeTask.To = customer.EMailAddress1;
                emailComposeTask.Body = "\n\n---Sent from Contoso Sample App";
                emailComposeTask.Show();
            }
        }

        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            if (MainListBox.SelectedIndex >= 0)
                NavigationService.Navigate(new Uri("/DetailsPage.xaml?selectedItem=" + MainListBox.SelectedIndex, UriKind.Relative));
        }
    }
}
