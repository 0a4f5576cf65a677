/*
 * Code-behind for the app's main page, which only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace ProgressBar
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();
        }
    }
     
}
