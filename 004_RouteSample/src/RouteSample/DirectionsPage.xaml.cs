/*
 * Shows driving directions to the address chosen on the main page. On load it geocodes the
 * address, requests a route from a fixed start position to the result, turns each itinerary step
 * into a list row, and then downloads a static map with both endpoints and the route path. Each
 * stage runs asynchronously and hands off through a completion event, and list and image updates
 * go through the Dispatcher. The address and the built rows are saved to the phone's page state on
 * leaving and restored on return, so a repeat visit for the same address skips new requests.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

using Resco;
using Resco.Location;
using Resco.Location.Services;
using Resco.Location.Services.GeoCode;
using Resco.Location.Services.GeoRoute;
using Resco.Location.Services.Map;
using Resco.Location.GPS;

namespace RouteSample
{
    public partial class DirectionsPage : PhoneApplicationPage
    {
        /// <summary>
        /// One row of directionsList: either a route step, or a placeholder where only Instructions
        /// is set.
        /// </summary>
        public class Model
        {
            public string Distance { get; set; }
            public string Duration { get; set; }
            public string Instructions { get; set; }

            public Model()
            {
            }

            /// <summary>
            /// The properties start out null, and C# string concatenation treats null as empty, so
            /// each field ends up holding only the step's own text.
            /// </summary>
            public Model(ItineraryItem step)
            {
                this.Distance = this.Distance + step.Summary.Distance.ToString();
                this.Duration = this.Duration + step.Summary.Duration.ToString();
                this.Instructions += step.Instructions;
            }
        }

        string _LimitationWarning;	// some Location services use static image and some map info can be shown only after attribution of data provider is met
        Address _Address;
        /// <summary>
        /// Rows currently bound to the list; null means directions must be fetched again for
        /// _Address.
        /// </summary>
        IEnumerable _Items;
        /// <summary>
        /// Endpoints and route of the last request, kept so UpdateMap can place markers and draw
        /// the path after the list has been filled.
        /// </summary>
        GeoPoint _StartPos = null;
        GeoPoint _EndPos = null;
        GeoRouteResult _DirectionResult = null;

        public DirectionsPage()
        {
            // The provider is forced to Google, so only the first key check below can set the
            // warning; the Bing check takes effect only if this assignment changes.
            Resco.Location.Services.ServiceSettings srv = Resco.Location.Services.ServiceSettings.Instance;
            srv.DefaultProvider = Resco.Location.Services.eServiceProvider.Google;
            if (srv.DefaultProvider == Resco.Location.Services.eServiceProvider.Google && string.IsNullOrEmpty(srv.GoogleApiKey))
            {
                _LimitationWarning = 
@"Google service has a limitation on using static maps.

Note that static maps may only be displayed within browser content; use of static maps outside of the browser is not allowed. Google Maps API Premier users are waived of this requirement.
See http://code.google.com/apis/maps/documentation/staticmaps/

Use of the Google Static Maps API is subject to a query limit of 1000 unique (different) image requests per viewer per day. Since this restriction is a quota per viewer, most developers should not need to worry about exceeding their quota. However, note that we enforce an additional request rate limit to prevent abuse of the service. Requests of identical images, in general, do not count towards this limit beyond the original request.
";

            }
            if (srv.DefaultProvider == Resco.Location.Services.eServiceProvider.BingMaps && string.IsNullOrEmpty(srv.BingApiKey))
            {
                _LimitationWarning = 
@"Bing API key is not defined.
Location service method will throw an exception!

To get the Bing API key, go to: http://msdn.microsoft.com/en-us/library/ff428642.aspx";
            }

            
            InitializeComponent();
            // Loaded fires after OnNavigatedTo, so _Address already holds the restored or newly
            // selected address when ResolveAddress runs.
            Loaded += new RoutedEventHandler(DirectionsPage_Loaded);
        }

        void DirectionsPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(_LimitationWarning))
            {
                MessageBox.Show(_LimitationWarning);
            }
            ResolveAddress(_Address);
        }

        App MainApp
        {
            get { return (App)Application.Current; }
        }

        /// <summary>
        /// Keeps the address and rows in the application service state so they survive deactivation
        /// and the next OnNavigatedTo can reuse them.
        /// </summary>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // Save persistent page state
            System.Collections.Generic.IDictionary<string, object> state = PhoneApplicationService.Current.State;
            state["Address"] = _Address;
            state["Directions"] = _Items;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Restore if page state persists
            System.Collections.Generic.IDictionary<string, object> state = PhoneApplicationService.Current.State;
            object oRestorePoint;

            // The type checks skip entries that are missing, null or of another type, leaving the
            // fields unchanged.
            if (state.TryGetValue("Address", out oRestorePoint) && oRestorePoint != null && oRestorePoint is Resco.Location.Address)
            {
                _Address = (Resco.Location.Address)oRestorePoint;
            }
            if (state.TryGetValue("Directions", out oRestorePoint) && oRestorePoint != null && oRestorePoint is IEnumerable)
            {
                directionsList.ItemsSource = _Items = (IEnumerable)oRestorePoint;
            }

            // A main-page selection that is a different object from the restored address replaces
            // it and clears the rows, which forces ResolveAddress to fetch again; the same object
            // keeps the restored rows.
            Address selAddr = MainApp.SelectedAddress;
            if (selAddr != null && !object.ReferenceEquals(selAddr, _Address))
            {
                _Address = selAddr;
                _Items = null;
            }
        }

        /// <summary>
        /// Returns at once when the address is the one already shown and rows exist; otherwise it
        /// starts geocoding and shows a single "Loading..." row until routing finishes.
        /// </summary>
        void ResolveAddress(Resco.Location.Address addr)
        {
            // show direction page with existing items
            if (object.ReferenceEquals(_Address, addr) && _Items != null)
                return;

            _Address = addr;

            GeoCode geoCode = new GeoCode();
            geoCode.GetLocationAsync(addr, null);
            geoCode.GetLocationCompleted += new EventHandler<GetLocationCompletedEventArgs>(geoCode_Completed);

            directionsList.ItemsSource = new Model[] { new Model { Instructions = "Loading..." } };
        }

        void geoCode_Completed(object sender, GetLocationCompletedEventArgs e)
        {
            // direction source position
            GeoPosition start = null;
            // start is always null at this point, so the condition always holds and every route
            // begins at the fixed coordinates below.
            if (start == null || !start.IsValid)
            {
                start = new GeoPosition(DateTime.Now, 40.747555282429325, -73.98521777031985);
            }
            try
            {
                // A ServiceRequestException from starting the route request is shown through the
                // Dispatcher, because MessageBox must run on the UI thread.
                GetDirections(start, e.Location);
            }
            catch (Resco.Location.Services.ServiceRequestException exc)
            {
                Dispatcher.BeginInvoke(
                    delegate() { MessageBox.Show("Address was not resolved.\n\n" + exc.Message); }
                );
            }
        }

        /// <summary>
        /// Records the endpoints for the map, then requests a metric driving route with no avoided
        /// way types, no waypoints and path points included.
        /// </summary>
        void GetDirections(GeoPoint src, GeoPoint dst)
        {
            _StartPos = src;
            _EndPos = dst;
            GeoRoute routeRequest = new GeoRoute();
            routeRequest.ServiceProvider = ServiceSettings.Instance.DefaultProvider;
            routeRequest.Options.TravelMode = eTravelModes.Driving;
            routeRequest.Options.Units = eUnitSystems.Metric;
            routeRequest.Options.AvoidWayType = eWayType.None;
            routeRequest.Options.RequirePathPoints = true;
            routeRequest.GetRouteAsync(src, dst, null, new GeoPoint[] { });
            routeRequest.GetRouteCompleted += new EventHandler<GetRouteCompletedEventArgs>(routeRequest_Completed);
        }

        /// <summary>
        /// Flattens every leg's itinerary steps, in order, into rows; with a null Route nothing
        /// changes and the "Loading..." row stays. Any exception raised while reading the result
        /// becomes a message on the UI thread.
        /// </summary>
        void routeRequest_Completed(object sender, GetRouteCompletedEventArgs e)
        {
            try
            {
                _DirectionResult = e.Route;
                if (_DirectionResult != null)
                {
                    List<Model> items = new List<Model>();

                    foreach (GeoRouteLeg leg in _DirectionResult.RouteLegs)
                    {
                        foreach (ItineraryItem step in leg.ItineraryItems)
                        {
                            Model item = new Model(step);
                            items.Add(item);
                        }
                    }

                    Dispatcher.BeginInvoke(new Action<IEnumerable>(SetItemsList), items);
                }
            }
            catch (Exception exc)
            {
                Dispatcher.BeginInvoke(
                    delegate() { MessageBox.Show("Cannot get directions:\r\n" + exc.Message); }
                );
            }
        }

        /// <summary>
        /// Runs on the UI thread through the Dispatcher; it binds the rows first and then requests
        /// the map, so the map always follows a filled list.
        /// </summary>
        void SetItemsList(IEnumerable items)
        {
            _Items = items;
            directionsList.ItemsSource = _Items;
            UpdateMap();
        }

        /// <summary>
        /// Builds a PNG street map at the page's current render size, with marker A at the start,
        /// marker B at the end and the route path. It does nothing when no route has arrived.
        /// </summary>
        void UpdateMap()
        {
            if (_DirectionResult == null)
                return;

            GeoMap gms = new GeoMap(new GeoMapMarkers[]
            {
                new GeoMapMarkers(Color.FromArgb(0, 255, 0, 0), GeoMapMarkers.eGoogleMarkerSize.normal, "A", new GeoPoint[] { _StartPos }),
                new GeoMapMarkers(Color.FromArgb(0, 0, 0, 255), GeoMapMarkers.eGoogleMarkerSize.normal, "B", new GeoPoint[] { _EndPos })
            });
            gms.Options.MapType = eMapType.streets;
            gms.Options.Format = eImgFormat.png;
            gms.Options.ImageSize = RenderSize;
            gms.SetPath(_DirectionResult, Color.FromArgb(0, 255, 0, 0), default(Color), 2);

            gms.DownloadMapAsync(null);
            gms.DownloadMapCompleted += (sender, e) => 
                Dispatcher.BeginInvoke(new Action<DownloadMapCompletedEventArgs>(SetMapImage), e);
        }

        /// <summary>
        /// Any failure while assigning the downloaded image is swallowed, so the map area keeps
        /// whatever it showed before.
        /// </summary>
        void SetMapImage(DownloadMapCompletedEventArgs map)
        {
            try
            {
                mapImage.Source = map.Image;
            }
            catch
            {
            }
        }
    }
}
