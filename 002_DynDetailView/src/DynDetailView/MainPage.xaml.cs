/*
 * Code-behind for a Windows Phone page built from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace DynDetailView
{
  public partial class MainPage : PhoneApplicationPage
  {
    public MainPage()
    {
      // Loads the XAML markup, so the named elements exist before any code uses them.
      InitializeComponent();
    }
  }
}
