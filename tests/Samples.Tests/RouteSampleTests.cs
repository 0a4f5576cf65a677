/*
 * Runs the RouteSample app, whose first page lists Starbucks addresses; tapping one opens
 * DirectionsPage with route steps from GeoRoute. The steps list is stored in
 * PhoneApplicationService.State under "Directions" and restored after Home. Other tests cover an
 * address that cannot be resolved, and a theory checks that the step distances add up to the leg's
 * distance in both unit systems.
 */
using System.Linq;
using System.Windows.Controls;
using Microsoft.Phone.Shell;
using Resco.Location;
using Resco.Location.Services.GeoRoute;
using RouteSample;
using Xunit;

namespace Samples.Tests
{
    public class RouteSampleTests
    {
        static PhoneHost Directions(string company)
        {
            var phone = PhoneHost.Start(() => new App());
            phone.Tap(company);
            return phone;
        }

        /// <summary>
        /// Flattens each step into "instructions distance duration", which makes a whole route
        /// comparable as one string array.
        /// </summary>
        static string[] Steps(PhoneHost phone) => phone.Find<ListBox>("directionsList").ItemsSource
            .Cast<DirectionsPage.Model>().Select(m => m.Instructions + " " + m.Distance + " " + m.Duration).ToArray();

        [Fact]
        public void CompaniesShowStreetNumberAndCity()
        {
            string screen = PhoneHost.Start(() => new App()).Screen();
            // Each company is shown as its name, then the house number, street and city on
            // separate lines, for example "Starbucks Broadway\n1372\nBroadway\nNew York City".
            foreach (var c in new[] { "Penn Plaza\n1\nPenn Plaza", "Wall St.\n100\nWall St.", "Broadway\n1372\nBroadway" })
                Assert.Contains("Starbucks " + c + "\nNew York City", screen);
        }

        [Fact]
        public void DirectionsToTheTappedCompany()
        {
            var phone = Directions("Starbucks Broadway");
            // Opening directions shows exactly one message, the notice about the Google service
            // limitation.
            Assert.StartsWith("Google service has a limitation", Assert.Single(phone.Messages));
            Assert.Equal(new[] { "Head north 0.66 km 00:01:35", "Turn left and head west 0.36 km 00:00:52", "Arrive at destination 0.00 km 00:00:00" }, Steps(phone));
            Assert.Contains("image 480x800", phone.Screen());
            phone.Back();
            phone.Tap("Starbucks Wall St.");
            // Only the first two steps of the second route are compared.
            Assert.Equal(new[] { "Head south 4.75 km 00:11:25", "Turn right and head west 1.86 km 00:04:28" }, Steps(phone).Take(2));
        }

        [Fact]
        public void StartAndBackKeepsTheSteps()
        {
            var phone = Directions("Starbucks Penn Plaza");
            var steps = phone.Find<ListBox>("directionsList").ItemsSource;
            string screen = phone.Screen();
            phone.Home();
            // After Home, the same list instance is both in the service state and bound to the
            // list, and the message count staying at one shows that no second notice was raised.
            Assert.Same(steps, PhoneApplicationService.Current.State["Directions"]);
            Assert.Same(steps, phone.Find<ListBox>("directionsList").ItemsSource);
            Assert.Equal(screen, phone.Screen());
            Assert.Single(phone.Messages);
        }

        [Fact]
        public void UnresolvedAddressIsReported()
        {
            var phone = PhoneHost.Start(() => new App());
            // Setting the street of the first address to "Nowhere" before tapping makes address
            // resolution fail.
            phone.Find<ListBox>("companyList").ItemsSource.Cast<Address>().First().Street = "Nowhere";
            phone.Tap("Starbucks Penn Plaza");
            Assert.StartsWith("Address was not resolved.", phone.Messages.Last());
        }

        [Theory]
        [InlineData(eUnitSystems.Metric, 1.0)]
        [InlineData(eUnitSystems.Imperial, 1.609344)]
        public void StepDistancesAddUpToTheLeg(eUnitSystems units, double kmPerUnit)
        {
            var phone = PhoneHost.Start(() => new App());
            var route = new GeoRoute();
            route.Options.Units = units;
            GeoRouteResult result = null;
            route.GetRouteAsync(new GeoPoint(40.7476, -73.9852), new GeoPoint(40.7046, -74.0068), null);
            // The handler is attached after the request, and the test relies on the completion
            // being delivered only during phone.Wait.
            route.GetRouteCompleted += (s, e) => result = e.Route;
            phone.Wait(0);
            var leg = Assert.Single(result.RouteLegs);
            // The step sums must match the leg to 9 decimals, while the total is checked to 1
            // decimal.
            Assert.Equal(leg.Summary.Distance.Value, leg.ItineraryItems.Sum(i => i.Summary.Distance.Value), 9);
            Assert.Equal(6.6, leg.Summary.Distance.Value * kmPerUnit, 1);
        }
    }
}
