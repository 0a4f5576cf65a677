/*
 * Lists a fixed set of three named addresses and opens the directions page for whichever one the
 * user selects. The chosen address is passed through App.SelectedAddress rather than in the
 * navigation URI.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

using Resco;
using Resco.Location;

namespace RouteSample
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// An Address with an added display name for companyList; DirectionsPage treats it only as
        /// an Address.
        /// </summary>
        public class Model : Address
        {
            public string CompanyName { get; set; }
        }

        public App MainApp
        {
            get { return (App)Application.Current; }
        }

        List<Model> _Companies = new List<Model>()
        {
            new Model { CompanyName = "Starbucks Penn Plaza", City = "New York City", Street = "Penn Plaza", StreetNumber = "1", Country = "United States" },
            new Model { CompanyName = "Starbucks Wall St.", City = "New York City", Street = "Wall St.", StreetNumber = "100", Country = "United States" },
            new Model { CompanyName = "Starbucks Broadway", City = "New York City", Street = "Broadway", StreetNumber = "1372", Country = "United States" }
        };

        // Constructor
        public MainPage()
        {
            InitializeComponent();
            companyList.ItemsSource = _Companies;
        }

		/// <summary>
		/// SelectedAddress must be set before Navigate, so that DirectionsPage.OnNavigatedTo can
		/// read it.
		/// </summary>
		void ShowDirections(Resco.Location.Address addr)
		{
            MainApp.SelectedAddress = addr;
            NavigationService.Navigate(new Uri("/DirectionsPage.xaml", UriKind.Relative));
		}

        void companyList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
			// SelectedItem is null when the selection is cleared; the items are Model instances,
			// so the cast to Address succeeds.
			object selAddr = companyList.SelectedItem;
			if (selAddr != null)
				ShowDirections((Resco.Location.Address)selAddr);
        }
    }
}
