// Stand-in for Resco.Location of the Resco toolkit (from RouteSample's calls) and for its map services:
// geocoding from a street table, a computed route, a blank static map. No network.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Resco.Location.Services.GeoRoute;

namespace Resco
{
    // The services complete later, on the UI thread.
    public abstract class AsyncService
    {
        protected static void Complete(Action raise) => Deployment.Current.Dispatcher.BeginInvoke(raise);
    }
}

namespace Resco.Location
{
    public class Address
    {
        public string Street { get; set; }
        public string StreetNumber { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
    }

    public class GeoPoint
    {
        public GeoPoint(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
        public double Latitude { get; }
        public double Longitude { get; }
    }
}

namespace Resco.Location.GPS
{
    public class GeoPosition : GeoPoint
    {
        public GeoPosition(DateTime time, double latitude, double longitude) : base(latitude, longitude) { }
        public bool IsValid => Math.Abs(Latitude) <= 90 && Math.Abs(Longitude) <= 180;
    }
}

namespace Resco.Location.Services
{
    public enum eServiceProvider { Google, BingMaps }

    public class ServiceSettings
    {
        public static ServiceSettings Instance { get; } = new ServiceSettings();
        public eServiceProvider DefaultProvider { get; set; }
        public string GoogleApiKey { get; set; }
        public string BingApiKey { get; set; }
    }

    public class ServiceRequestException : Exception
    {
        public ServiceRequestException(string message) : base(message) { }
    }
}

namespace Resco.Location.Services.GeoCode
{
    public class GetLocationCompletedEventArgs : EventArgs
    {
        public GeoPoint Location { get; set; }
    }

    public class GeoCode : AsyncService
    {
        // The street table: city, street, first house number, its lat, lon, last number, its lat, lon
        static readonly string[] Streets =
        {
            "New York City;Broadway;1;40.7055;-74.0134;1800;40.7685;-73.9820",
            "New York City;Wall St.;1;40.7071;-74.0116;130;40.7041;-74.0060",
            "New York City;Penn Plaza;1;40.7512;-73.9930;11;40.7524;-73.9960"
        };

        public event EventHandler<GetLocationCompletedEventArgs> GetLocationCompleted;

        // The number's place on its street's line; none when the table lacks them.
        public void GetLocationAsync(Address address, object userState)
        {
            // userState and address.Country are not read here, and an address not on the
            // three-street table completes with a null Location instead of being looked up by the
            // Google or Bing geocoding service.
            GeoPoint found = null;
            double n, t;
            foreach (string row in Streets)
            {
                string[] f = row.Split(';');
                if (f[0] == address.City && f[1] == address.Street && double.TryParse(address.StreetNumber, out n)
                    && (t = (n - P(f[2])) / (P(f[5]) - P(f[2]))) >= 0 && t <= 1)
                    found = new GeoPoint(At(f[3], f[6], t), At(f[4], f[7], t));
            }
            Complete(() => GetLocationCompleted?.Invoke(this, new GetLocationCompletedEventArgs { Location = found }));
        }

        static double P(string s) => double.Parse(s, CultureInfo.InvariantCulture);
        static double At(string a, string b, double t) => P(a) + t * (P(b) - P(a));
    }
}

namespace Resco.Location.Services.GeoRoute
{
    public enum eTravelModes { Driving, Walking, Bicycling }
    public enum eUnitSystems { Metric, Imperial }
    public enum eWayType { None }

    public class GeoRouteOptions
    {
        public eTravelModes TravelMode { get; set; }
        public eUnitSystems Units { get; set; }
        public eWayType AvoidWayType { get; set; }
        public bool RequirePathPoints { get; set; }
    }

    public class Distance
    {
        public double Value { get; set; }
        public string Unit { get; set; }
        public override string ToString() => Value.ToString("0.00") + " " + Unit;
    }

    public class RouteSummary
    {
        public Distance Distance { get; set; }
        public TimeSpan Duration { get; set; }
    }

    public class ItineraryItem
    {
        public string Instructions { get; set; }
        public RouteSummary Summary { get; set; }
    }

    public class GeoRouteLeg
    {
        public List<ItineraryItem> ItineraryItems { get; } = new List<ItineraryItem>();
        public RouteSummary Summary { get; set; }
    }

    public class GeoRouteResult
    {
        public List<GeoRouteLeg> RouteLegs { get; } = new List<GeoRouteLeg>();
    }

    public class GetRouteCompletedEventArgs : EventArgs
    {
        public GeoRouteResult Route { get; set; }
    }

    public class GeoRoute : AsyncService
    {
        static readonly double[] Speeds = { 25, 5, 15 }; // km/h by eTravelModes

        public eServiceProvider ServiceProvider { get; set; }
        public GeoRouteOptions Options { get; } = new GeoRouteOptions();

        public event EventHandler<GetRouteCompletedEventArgs> GetRouteCompleted;

        // One leg on the street grid: north or south first, then east or west (no waypoints).
        public void GetRouteAsync(GeoPoint a, GeoPoint b, object userState, params GeoPoint[] waypoints)
        {
            // userState, ServiceProvider and the AvoidWayType and RequirePathPoints options are
            // not read here; the route is computed from a and b alone, while the real service asks
            // the chosen Google or Bing provider.
            if (a == null || b == null)
                throw new ServiceRequestException("A route point has no location.");
            var corners = new[] { a, new GeoPoint(b.Latitude, a.Longitude), b };
            bool north = b.Latitude > a.Latitude, east = b.Longitude > a.Longitude;
            var leg = new GeoRouteLeg();
            double total = 0;
            string how = "Head ";
            for (int i = 1; i < 3; i++)
            {
                double km = Km(corners[i - 1], corners[i]);
                if (km == 0)
                    continue;
                total += km;
                leg.ItineraryItems.Add(new ItineraryItem { Instructions = how + (i == 1 ? (north ? "north" : "south") : (east ? "east" : "west")), Summary = Summary(km) });
                how = north == east ? "Turn right and head " : "Turn left and head ";
            }
            leg.ItineraryItems.Add(new ItineraryItem { Instructions = "Arrive at destination", Summary = Summary(0) });
            leg.Summary = Summary(total);
            var route = new GeoRouteResult();
            route.RouteLegs.Add(leg);
            Complete(() => GetRouteCompleted?.Invoke(this, new GetRouteCompletedEventArgs { Route = route }));
        }

        RouteSummary Summary(double km) => new RouteSummary
        {
            Distance = Options.Units == eUnitSystems.Metric ? new Distance { Value = km, Unit = "km" } : new Distance { Value = km / 1.609344, Unit = "mi" },
            Duration = TimeSpan.FromSeconds(Math.Round(km / Speeds[(int)Options.TravelMode] * 3600))
        };

        // haversine
        static double Km(GeoPoint a, GeoPoint b)
        {
            double r = Math.PI / 180;
            double h = Math.Pow(Math.Sin((b.Latitude - a.Latitude) * r / 2), 2)
                + Math.Cos(a.Latitude * r) * Math.Cos(b.Latitude * r) * Math.Pow(Math.Sin((b.Longitude - a.Longitude) * r / 2), 2);
            return 12742 * Math.Asin(Math.Sqrt(h));
        }
    }
}

namespace Resco.Location.Services.Map
{
    public enum eMapType { streets }
    public enum eImgFormat { png }

    // The stand-in map is blank: markers and path are not drawn.
    public class GeoMapMarkers
    {
        public enum eGoogleMarkerSize { normal }

        public GeoMapMarkers(Color color, eGoogleMarkerSize size, string label, GeoPoint[] points) { }
    }

    public class GeoMapOptions
    {
        public eMapType MapType { get; set; }
        public eImgFormat Format { get; set; }
        public Size ImageSize { get; set; }
    }

    public class DownloadMapCompletedEventArgs : EventArgs
    {
        public WriteableBitmap Image { get; set; }
    }

    public class GeoMap : AsyncService
    {
        public GeoMap(GeoMapMarkers[] markers) { }

        public GeoMapOptions Options { get; } = new GeoMapOptions();

        public event EventHandler<DownloadMapCompletedEventArgs> DownloadMapCompleted;

        public void SetPath(GeoRouteResult route, Color color, Color fillColor, int weight) { }

        public void DownloadMapAsync(object userState)
        {
            var image = new WriteableBitmap((int)Options.ImageSize.Width, (int)Options.ImageSize.Height);
            Complete(() => DownloadMapCompleted?.Invoke(this, new DownloadMapCompletedEventArgs { Image = image }));
        }
    }
}
