/*
 * Runs the ProgressBar sample: checking Custom starts a worker and makes the ellipse blink,
 * unchecking it shows the worker's count, and the page lifecycle starts and stops both. The tests
 * also check that XAML loading applies names, shared resources and attached properties, and that
 * Back closes the app from the first page. The assembly attribute turns off parallel test runs for
 * the whole test assembly, because these classes share Application.Current, static fields and
 * isolated storage.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Microsoft.Phone.Shell;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Samples.Tests
{
    public class ProgressBarTests
    {
        [Fact]
        public void CustomRunShowsIterationsAndBlinks()
        {
            var phone = PhoneHost.Start(() => new ProgressBar.App());
            phone.Tap("progress page");
            phone.Tap("Custom");
            var ellipse = phone.Find<Ellipse>("m_ellipse");
            // After 700 ms of blinking, the opacity is expected to be back at 1.0.
            phone.Wait(700);
            Assert.Equal(1.0, ellipse.Opacity);
            phone.Tap("Custom");
            // Tapping Custom a second time ends the run and shows a count above zero in
            // CustomResult.
            Assert.True(int.Parse(phone.Find<TextBlock>("CustomResult").Text) > 0);
        }

        [Fact]
        public void CustomBlinksWhileCheckedWhateverOtherBoxesAreCheckedAndStopsWhenThePageCloses()
        {
            var phone = PhoneHost.Start(() => new ProgressBar.App());
            phone.Tap("progress page");
            var ellipse = phone.Find<Ellipse>("m_ellipse");
            phone.Tap("Custom");
            // Checking None does not stop the blink; only the second Custom tap unchecks it and
            // freezes the opacity.
            phone.Tap("None");
            phone.Tap("Custom");
            double opacity = ellipse.Opacity;
            phone.Wait(700);
            Assert.Equal(opacity, ellipse.Opacity);
            phone.Tap("Custom");
            phone.Wait(700);
            Assert.NotEqual(opacity, ellipse.Opacity);
            phone.Home(); // the worker and the blink run again on return
            // The worker's private static _count is read through reflection to show that it keeps
            // counting after the app returns from Home.
            var count = typeof(ProgressBar.Worker).GetField("_count", BindingFlags.NonPublic | BindingFlags.Static);
            object counted = count.GetValue(null);
            opacity = ellipse.Opacity;
            phone.Wait(700);
            Assert.NotEqual(counted, count.GetValue(null));
            Assert.NotEqual(opacity, ellipse.Opacity);
            phone.Back();
            opacity = ellipse.Opacity;
            // Back closes the progress page, and from then on the opacity no longer changes.
            phone.Wait(700);
            Assert.Equal(opacity, ellipse.Opacity);
        }

        [Fact]
        public void XamlLoadsNamesResourcesAndAttachedPropertiesAndBackClosesOnTheFirstPage()
        {
            var phone = PhoneHost.Start(() => new ProgressBar.App());
            var title = phone.Find<TextBlock>("PageTitle");
            Assert.Equal("main page", title.Text);
            Assert.Same(Application.Current.Resources["PhoneTextTitle1Style"], title.Style);
            // Grid.Row and SystemTray.IsVisible show that attached properties set in XAML were
            // applied.
            Assert.Equal(1, Grid.GetRow(phone.Find<Grid>("ContentPanel")));
            Assert.True(SystemTray.GetIsVisible(phone.Page));
            phone.Tap("progress page");
            Assert.Same(Application.Current.Resources["PhoneAccentBrush"], phone.Find<Ellipse>("m_ellipse").Fill);
            phone.Back();
            Assert.Equal("main page", phone.Find<TextBlock>("PageTitle").Text);
            Assert.False(phone.IsClosed);
            phone.Back();
            Assert.True(phone.IsClosed);
        }
    }
}
