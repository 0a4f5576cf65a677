/*
 * Builds the main page and puts today's date into the date editor; the button handler only reads
 * the editor's value.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;

namespace Calendars
{
	public partial class MainPage : PhoneApplicationPage
	{
        public MainPage()
		{
			InitializeComponent();

            this.dateEditor.Text = DateTime.Today;
		}

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var obj = this.dateEditor.Text;
        }

    }
}
