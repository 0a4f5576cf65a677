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
            phone.Wait(700);
            Assert.Equal(1.0, ellipse.Opacity);
            phone.Tap("Custom");
            Assert.True(int.Parse(phone.Find<TextBlock>("CustomResult").Text) > 0);
        }
    }
}
