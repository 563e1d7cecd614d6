/*
 * Binds an MKMapView to a view model of places and checks markers, callout navigation, long-press
 * creation, camera settings and driving directions. The binding provider turns each Place into a
 * marker by Name, Country and Position, sends callout taps to PlaceViewModel, and binds the
 * create-marker command, camera and directions to view-model properties. Directions come from
 * MKDirections.KnownRoutes, a static list that one test fills and Dispose empties so later tests
 * see no routes. Tests whose result appears through the main thread call MainThread.Drain before
 * asserting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CoreGraphics;
using CoreLocation;
using Foundation;
using MapKit;
using UIKit;
using Intersoft.Crosslight.Input;
using Intersoft.Crosslight.iOS;
using Intersoft.Crosslight.Mobile;
using Intersoft.Crosslight.UI.Core;
using Intersoft.Crosslight.UI.iOS;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.UI.Tests
{
    /// <summary>
    /// A Place is both the data behind a marker and the object handed to the detail screen when its
    /// callout is tapped.
    /// </summary>
    public class Place
    {
        public string Name { get; set; }
        public string Country { get; set; }
        public LocationCoordinate Position { get; set; }
    }

    public class PlacesViewModel : ViewModelBase
    {
        public PlacesViewModel()
        {
            // Starts with one marker, Cairo at latitude 30, longitude 31.
            Places = new ObservableCollection<Place> { new Place { Name = "Cairo", Country = "Egypt", Position = new LocationCoordinate(30, 31) } };
            // The command argument carries the map position of the long press; the new place is
            // always named "New" and has no Country.
            AddPlaceCommand = new DelegateCommand(o => Places.Add(new Place { Name = "New", Position = ((CreateMarkerCommandArgs)o).Position }));
        }

        public ObservableCollection<Place> Places { get; private set; }
        public DelegateCommand AddPlaceCommand { get; private set; }
        public CameraSettings Camera { get; set; }
        public DirectionsMetadata Directions { get; set; }
    }

    public class PlaceViewModel : ViewModelBase
    {
        public object Place { get; private set; }

        /// <summary>
        /// Keeps the navigation data, which the callout test expects to be the tapped Place itself.
        /// </summary>
        public override void Navigated(NavigatedParameter parameter)
        {
            base.Navigated(parameter);
            Place = parameter.Data;
        }
    }

    public class PlaceViewController : UIViewController<PlaceViewModel> { }

    [ImportBinding(typeof(PlacesBindingProvider))]
    public class PlacesViewController : UIViewController<PlacesViewModel>
    {
        public MKMapView Map { get; private set; }

        protected override void InitializeView()
        {
            base.InitializeView();

            // The map fills the controller's view and resizes with it.
            Map = new MKMapView { Frame = View.Bounds, AutoresizingMask = UIViewAutoresizing.FlexibleDimensions };
            View.AddSubview(Map);
        }
    }

    public class PlacesBindingProvider : BindingProvider
    {
        public PlacesBindingProvider()
        {
            AddBinding("Map", MapProperties.MarkerBindingDescriptionProperty, new MarkerBindingDescription { DisplayMemberPath = "Name", DetailMemberPath = "Country", PositionMemberPath = "Position" }, true);
            // With this target set, tapping a marker callout navigates to PlaceViewModel; clearing
            // the property hands the tap to MarkerNavigateCommand instead.
            AddBinding("Map", MapProperties.MarkerNavigationTargetProperty, new NavigationTarget(typeof(PlaceViewModel)), true);
            AddBinding("Map", MapProperties.MarkersProperty, "Places");
            AddBinding("Map", MapProperties.CreateMarkerCommandProperty, "AddPlaceCommand");
            AddBinding("Map", MapProperties.CameraSettingsProperty, "Camera");
            AddBinding("Map", MapProperties.DirectionsMetadataProperty, "Directions");
        }
    }

    public class MapTests : IDisposable
    {
        /// <summary>
        /// KnownRoutes is static, so it is emptied after every test.
        /// </summary>
        public void Dispose()
        {
            MKDirections.KnownRoutes.Clear();
        }

        private static PlacesViewController ShowPlaces()
        {
            TestApp.Launch();
            return Assert.IsType<PlacesViewController>(TestApp.Show<PlacesViewModel>());
        }

        private static MKPointAnnotation Marker(MKMapView map, string title)
        {
            // Single throws unless exactly one point annotation has the title, so this also
            // catches duplicate markers.
            return map.Annotations.OfType<MKPointAnnotation>().Single(o => o.Title == title);
        }

        [Fact]
        public void MarkersFollowTheBoundCollection()
        {
            var screen = ShowPlaces();
            var places = screen.ViewModel.Places;

            var cairo = Marker(screen.Map, "Cairo");
            Assert.Equal("Egypt", cairo.Subtitle);
            Assert.Equal(30, cairo.Coordinate.Latitude);
            Assert.Equal(31, cairo.Coordinate.Longitude);

            // Adding Giza and removing Cairo must leave exactly one annotation, so the map follows
            // both adds and removals on the collection.
            places.Add(new Place { Name = "Giza", Position = new LocationCoordinate(29.9, 31.1) });
            places.RemoveAt(0);

            Assert.Equal(new[] { "Giza" }, screen.Map.Annotations.Select(o => o.Title));
            Assert.Equal(29.9, Marker(screen.Map, "Giza").Coordinate.Latitude);
        }

        [Fact]
        public void TheCalloutNavigatesWithTheTappedMarker()
        {
            var screen = ShowPlaces();
            screen.ViewModel.Places.Add(new Place { Name = "Giza", Position = new LocationCoordinate(29.9, 31.1) });
            // The callout is the right accessory button of the annotation's view.
            var callout = (UIButton)screen.Map.ViewForAnnotation(Marker(screen.Map, "Giza")).RightCalloutAccessoryView;

            callout.SendActionForControlEvents(UIControlEvent.TouchUpInside);
            MainThread.Drain();

            var top = ((UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController).TopViewController;
            // The pushed PlaceViewController receives the Place object, Places[1], rather than the
            // annotation.
            Assert.Same(screen.ViewModel.Places[1], Assert.IsType<PlaceViewController>(top).ViewModel.Place);
        }

        [Fact]
        public void WithoutATargetTheCalloutRunsTheMarkerNavigateCommandWithTheTappedMarker()
        {
            var screen = ShowPlaces();
            var args = new List<MarkerNavigateCommandArgs>();
            // With the navigation target cleared, the callout runs the navigate command with no
            // drain needed, and its args carry the Place behind the tapped marker.
            screen.Map.SetPropertyValue(MapProperties.MarkerNavigationTargetProperty, null);
            screen.Map.SetPropertyValue(MapProperties.MarkerNavigateCommandProperty, new DelegateCommand(o => args.Add((MarkerNavigateCommandArgs)o)));
            screen.ViewModel.Places.Add(new Place { Name = "Giza", Position = new LocationCoordinate(29.9, 31.1) });

            ((UIButton)screen.Map.ViewForAnnotation(Marker(screen.Map, "Giza")).RightCalloutAccessoryView).SendActionForControlEvents(UIControlEvent.TouchUpInside);

            Assert.Same(screen.ViewModel.Places[1], Assert.Single(args).Marker);
        }

        [Fact]
        public void ALongPressCreatesAMarkerWhereThePressIs()
        {
            var screen = ShowPlaces();
            var map = screen.Map;
            // The region centred on (10, 20) with a 4-degree span covers latitudes 8 to 12. A
            // point half way across and a quarter of the way down, converted to window
            // coordinates, falls at latitude 11 and longitude 20.
            map.SetRegion(new MKCoordinateRegion(new CLLocationCoordinate2D(10, 20), new MKCoordinateSpan(4, 4)), false);
            var press = map.GestureRecognizers.OfType<UILongPressGestureRecognizer>().Single();

            press.Location = map.ConvertPointToView(new CGPoint(map.Bounds.Width / 2, map.Bounds.Height / 4), null);
            // Moving the recognizer to Began runs the create-marker command, which adds the place
            // named "New".
            press.State = UIGestureRecognizerState.Began;

            var marker = Marker(map, "New");
            Assert.Equal(11, marker.Coordinate.Latitude, 6);
            Assert.Equal(20, marker.Coordinate.Longitude, 6);
        }

        [Fact]
        public void CameraSettingsFitTheRectOrCentreItWithTheZoomSpan()
        {
            var screen = ShowPlaces();
            // The rect runs from (10, 10) to (0, 0), so its centre is (5, 5).
            var bounds = new MapRectBounds(new LocationCoordinate(10, 10), new LocationCoordinate(0, 0));

            // With Padding 5 the region is centred on longitude 5 with a 10-degree longitude span;
            // the latitude span is checked only to one decimal place.
            screen.Map.SetPropertyValue(MapProperties.CameraSettingsProperty, new CameraSettings { Rect = bounds, Padding = 5 });
            Assert.Equal(5, screen.Map.Region.Center.Longitude, 6);
            Assert.Equal(10, screen.Map.Region.Span.LongitudeDelta, 6);
            Assert.Equal(10, screen.Map.Region.Span.LatitudeDelta, 1);

            // With a ZoomLevel the region is centred on the rect and the zoom level becomes the
            // latitude span, 0.1.
            screen.Map.SetPropertyValue(MapProperties.CameraSettingsProperty, new CameraSettings { Rect = bounds, ZoomLevel = 0.1 });
            Assert.Equal(5, screen.Map.Region.Center.Latitude);
            Assert.Equal(0.1, screen.Map.Region.Span.LatitudeDelta);

            // Without a Rect the region centres on (30, 31), where the Cairo marker sits.
            screen.Map.SetPropertyValue(MapProperties.CameraSettingsProperty, new CameraSettings { ZoomLevel = 2 });
            Assert.Equal(30, screen.Map.Region.Center.Latitude);
            Assert.Equal(31, screen.Map.Region.Center.Longitude);
        }

        [Fact]
        public void DirectionsGiveRoutesAndTheSelectedRouteIsDrawnBlue()
        {
            // Two routes between the same end points, 12000 and 15000 long, added in that order.
            MKDirections.KnownRoutes.Add(Route("Corniche", 12000, new CLLocationCoordinate2D(30, 31), new CLLocationCoordinate2D(30.05, 31.2)));
            MKDirections.KnownRoutes.Add(Route("Ring Road", 15000, new CLLocationCoordinate2D(30, 31), new CLLocationCoordinate2D(29.95, 31.1), new CLLocationCoordinate2D(30.05, 31.2)));
            var screen = ShowPlaces();
            var map = screen.Map;

            // A factory, so each assignment below sets a new metadata object.
            Func<DirectionsMetadata> directions = () => new DirectionsMetadata
            {
                Origin = new Placemark(new Location { Coordinate = new LocationCoordinate(30, 31) }, null, "Home"),
                Destination = new Placemark(new Location { Coordinate = new LocationCoordinate(30.05, 31.2) }, null, "Office"),
                IncludeAlternativeRoutes = true,
                TravelMode = TravelMode.Driving
            };
            map.SetPropertyValue(MapProperties.DirectionsMetadataProperty, directions());
            MainThread.Drain();

            // Routes keep the MKRoute order, take their summaries from the route names, and carry
            // each step's instruction with Driving mapped from Automobile; the first route is
            // selected and drawn blue, the other gray.
            var routes = map.GetPropertyValue<IEnumerable<Route>>(MapProperties.RoutesProperty).ToList();
            Assert.Equal(new[] { "Corniche", "Ring Road" }, routes.Select(o => o.Summary));
            Assert.Equal("Head north", routes[0].Steps[0].Instructions);
            Assert.Equal(TravelMode.Driving, routes[0].Steps[0].TravelMode);
            Assert.Same(routes[0], map.GetPropertyValue(MapProperties.SelectedRouteProperty));
            Assert.Equal(new[] { UIColor.Blue, UIColor.Gray }, map.Overlays.Select(o => ((MKPolylineRenderer)map.RendererForOverlay(o)).StrokeColor));

            map.SetPropertyValue(MapProperties.SelectedRouteProperty, routes[1]);

            // Selecting the second route swaps the colours, and the selected line is 5 wide
            // against 3 for the other.
            Assert.Equal(new[] { UIColor.Gray, UIColor.Blue }, map.Overlays.Select(o => ((MKPolylineRenderer)map.RendererForOverlay(o)).StrokeColor));
            Assert.Equal(new nfloat[] { 3, 5 }, map.Overlays.Select(o => ((MKPolylineRenderer)map.RendererForOverlay(o)).LineWidth));

            // Asking again for the same directions replaces the overlays instead of adding two
            // more.
            map.SetPropertyValue(MapProperties.DirectionsMetadataProperty, directions());
            MainThread.Drain();
            Assert.Equal(2, map.Overlays.Length);
        }

        private static MKRoute Route(string name, double distance, params CLLocationCoordinate2D[] points)
        {
            // Travel time is distance / 10, so 12000 gives 1200, and each route has one "Head
            // north" step covering the whole distance.
            return new MKRoute
            {
                Name = name,
                Distance = distance,
                ExpectedTravelTime = distance / 10,
                TransportType = MKDirectionsTransportType.Automobile,
                Polyline = MKPolyline.FromCoordinates(points),
                Steps = new[] { new MKRouteStep { Instructions = "Head north", Distance = distance, TransportType = MKDirectionsTransportType.Automobile } }
            };
        }
    }
}
