/*
 * Shows a bound collection of marker objects on an MKMapView as point annotations, and draws
 * driving or walking routes as polyline overlays. SetMarkers hands the collection to the Markers
 * setter, which attaches each item and then follows collection and property change events. Each
 * annotation, polyline and callout button is kept in a dictionary that points back to its source
 * object or Route, so later callbacks can find that object again. GetDirection fills the route
 * dictionaries and overlays, and OverlayRenderer and SetSelectedRoute read them to style the
 * selected route.
 */
namespace Intersoft.Crosslight.UI.iOS {
	using System;
	using System.Linq;
	using System.Collections;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Collections.ObjectModel;
	using System.Windows.Input;

	using UIKit;
	using MapKit;
	using Foundation;
	using CoreLocation;

	using Intersoft.Crosslight;
	using Intersoft.Crosslight.Mobile;
	using Intersoft.Crosslight.iOS;
	using Intersoft.Crosslight.UI.Core;

	public class MapDelegate : MKMapViewDelegate {
	    /// <summary>
	    /// Base reuse id for annotation views; markers with an icon use this id plus "Image", so a
	    /// pin view and a plain image view are never dequeued in place of each other.
	    /// </summary>
	    private const string Reuseidentifier = "annotation";
		private MKMapView mapView;
		/// <summary>
		/// Maps each detail disclosure button made in GetViewForAnnotation to its marker object, so
		/// OnButtonClick can tell which marker was tapped.
		/// </summary>
		private Dictionary<UIView, object> accessoryObjects;
	    /// <summary>
	    /// Backing field for Annotations; it maps each annotation on the map to the object it was
	    /// built from.
	    /// </summary>
	    private Dictionary<MKPointAnnotation, object> annotationObjects;
        /// <summary>
        /// Maps each route polyline to the Route built from it; OverlayRenderer uses it to tell
        /// whether a polyline belongs to SelectedRoute.
        /// </summary>
        private Dictionary<MKPolyline, Route> polylineObjects;
        /// <summary>
        /// Routes whose polylines are currently added as overlays, kept so they can be removed or
        /// added again.
        /// </summary>
        private List<MKRoute> polylines;
	    private MarkerBindingDescription bdesc;
	    private Route selectedRoute;
	    private bool showAllRoutes;
	    private IEnumerable<object> markers;
	    private bool setTargetRect;

        public MapDelegate(MKMapView mapView) {
			this.mapView = mapView;
            accessoryObjects = new Dictionary<UIView, object>();
        }

	    private Dictionary<MKPointAnnotation, object> Annotations {
	        get {
                if (annotationObjects == null)
                    annotationObjects = new Dictionary<MKPointAnnotation, object>();

                return annotationObjects;
	        }
	    }

	    private Dictionary<MKPolyline, Route> Polylines {
	        get {
                if (polylineObjects == null)
                    polylineObjects = new Dictionary<MKPolyline, Route>();

                return polylineObjects;
	        }
        }

	    private List<MKRoute> OverlayList {
	        get {
	            if (polylines == null)
	                polylines = new List<MKRoute>();

	            return polylines;
	        }
	        set {
	            polylines = value;
	        }
	    }

	    private MKMapView MapView {
	        get {
	            return mapView;
	        }
	        set {
	            mapView = value;
	        }
	    }

	    /// <summary>
	    /// Read from the map view on first use and cached; while the result is null it is read
	    /// again on each access.
	    /// </summary>
	    private MarkerBindingDescription BindingDescription {
	        get {
	            if (MapView != null && bdesc == null)
	                bdesc = MapView.GetPropertyValue<MarkerBindingDescription>(MapProperties.MarkerBindingDescriptionProperty);
                    
	            return bdesc;
	        }
	    }

	    private IEnumerable<object> Markers {
	        get {
	            return markers;
	        }
	        set {
	            // This is a reference comparison, so assigning the same collection instance again
	            // does not rebuild the annotations.
	            if (markers != value) {
	                var oldObject = markers;

	                // Old items are detached before the handler is unhooked, and new items are
	                // attached before it is hooked, so every item in the collection gets exactly
	                // one annotation.
	                if (oldObject != null) {
	                    foreach (object item in oldObject)
                            DetachMarker(item);

	                    var inpc = oldObject as INotifyCollectionChanged;

	                    if (inpc != null)
	                        inpc.CollectionChanged -= OnMarkersCollectionChanged;
	                }

	                markers = value;

	                if (markers != null) {
                        foreach (object item in markers)
                            AttachMarker(item);

	                    var newObject = markers as INotifyCollectionChanged;

	                    if (newObject != null)
	                        newObject.CollectionChanged += OnMarkersCollectionChanged;
	                }
	            }
	        }
	    }

	    private Route SelectedRoute {
	        get {
	            return selectedRoute;
	        }
	        set {
	            selectedRoute = value;
	        }
	    }

        internal Boolean ShowAllRoutes {
	        get {
	            return showAllRoutes;
	        }
	        set {
	            showAllRoutes = value;
	        }
	    }

	    internal Boolean SetTargetRect {
	        get {
	            return setTargetRect;
	        }
	        set {
	            setTargetRect = value;
	        }
	    }

	    /// <summary>
	    /// The annotation is registered in Annotations before it goes on the map, because
	    /// GetViewForAnnotation reads Annotations[annotation] and needs the entry to be there.
	    /// </summary>
	    private void AttachMarker(object obj) {
	        var mpa = new MKPointAnnotation {
	            Title = GetTitle(obj),
	            Subtitle = GetDetail(obj)
	        };

	        mpa.SetCoordinate(GetPosition(obj));

	        Annotations.Add(mpa, obj);

	        MapView.AddAnnotation(mpa);

	        // Subscribing here lets later edits to the title, detail or position move or relabel
	        // this annotation through OnMarkerPropertyChanged.
	        var inpc = obj as INotifyPropertyChanged;

	        if (inpc != null)
	            inpc.PropertyChanged += OnMarkerPropertyChanged;
	    }

	    private void DetachMarker(object obj) {
	        // Accepts either an annotation itself or a source object. For a source object it takes
	        // the first entry whose value is that same instance, so if an object was added twice,
	        // one call removes only one of its annotations.
	        var mpa = obj as MKPointAnnotation ?? Annotations.FirstOrDefault(p => p.Value == obj).Key;

	        if (mpa != null) {
	            Annotations.Remove(mpa);

	            MapView.RemoveAnnotation(mpa);
	        }
	    }

	    /// <summary>
	    /// Only the collection handler is removed. Markers is cleared through the field rather than
	    /// the setter, so no DetachMarker runs here.
	    /// </summary>
	    protected override void Dispose(Boolean disposing) {
	        if (disposing) {
	            var c = Markers as INotifyCollectionChanged;

                if (c != null)
                    c.CollectionChanged -= OnMarkersCollectionChanged;	            
	        }

	        markers = null;

	        base.Dispose(disposing);
	    }

	    /// <summary>
	    /// Takes no action unless value is a DirectionsMetadata. Otherwise it asks MapKit for
	    /// directions between the origin and destination coordinates and handles the reply in the
	    /// callback below.
	    /// </summary>
	    public void GetDirection(Object value) {
            MKDirectionsHandler handler = null;

	        var directionMetadata = value as DirectionsMetadata;

	        if (directionMetadata != null) {
	            var metadata = directionMetadata;

                var origin = new CLLocationCoordinate2D(metadata.Origin.Location.Coordinate.Latitude, metadata.Origin.Location.Coordinate.Longitude);
                var placemarkOrigin = new MKPlacemark(origin, null);

                var destination = new CLLocationCoordinate2D(metadata.Destination.Location.Coordinate.Latitude, metadata.Destination.Location.Coordinate.Longitude);
                var placemarkFinish = new MKPlacemark(destination, null);

                var mapItemOrigin = new MKMapItem(placemarkOrigin);
                var mapItemFinish = new MKMapItem(placemarkFinish);

                var directionsRequest = new MKDirectionsRequest();
                        
                directionsRequest.Source = mapItemOrigin;
                directionsRequest.Destination = mapItemFinish;
                directionsRequest.RequestsAlternateRoutes = metadata.IncludeAlternativeRoutes;

                switch (metadata.TravelMode) {
                    case TravelMode.Driving:
                        directionsRequest.TransportType = MKDirectionsTransportType.Automobile;
                        break;
                    case TravelMode.Walking:
                        directionsRequest.TransportType = MKDirectionsTransportType.Walking;
                        break;
                    // Transit and Bicycling both map to Any. A TravelMode not listed leaves
                    // TransportType at the request's default.
                    case TravelMode.Transit:
                        directionsRequest.TransportType = MKDirectionsTransportType.Any;
                        break;
                    case TravelMode.Bicycling:
                        directionsRequest.TransportType = MKDirectionsTransportType.Any;
                        break;
                }
                        
                var directions = new MKDirections(directionsRequest);
                        
                if (handler == null)
                    handler = delegate (MKDirectionsResponse response, NSError error) {
                        var list = new ObservableCollection<Route>();

                        if (error != null)
                            return;

                        // Old overlays and polyline entries are cleared before new ones are built,
                        // so Polylines holds only the polylines from this response.
                        foreach (MKRoute oldRoute in OverlayList)
                            MapView.RemoveOverlay(oldRoute.Polyline);

                        OverlayList.Clear();
                        Polylines.Clear();

                        foreach (MKRoute route in response.Routes) {
                            var summaryRoute = new Route {
                                Summary = route.Name
                            };

                            summaryRoute.Distance = route.Distance;
                            // ExpectedTravelTime is in seconds; 90 becomes a TimeSpan of 1.5
                            // minutes.
                            summaryRoute.Duration = TimeSpan.FromSeconds(route.ExpectedTravelTime);

                            var steps = new List<Step>();

                            foreach (var step in route.Steps) {
                                var r = new Step();

                                r.Instructions = step.Instructions;
                                r.Distance = step.Distance;

                                // Maps each step's transport type back to TravelMode; Any becomes
                                // Transit. Any other type leaves the Step's default.
                                if (step.TransportType == MKDirectionsTransportType.Automobile)
                                    r.TravelMode = TravelMode.Driving;
                                else if (step.TransportType == MKDirectionsTransportType.Walking)
                                    r.TravelMode = TravelMode.Walking;
                                else if (step.TransportType == MKDirectionsTransportType.Any)
                                    r.TravelMode = TravelMode.Transit;

                                steps.Add(r);
                            }

                            summaryRoute.Steps = steps;

                            list.Add(summaryRoute);

                            Polylines.Add(route.Polyline, summaryRoute);
                        }

                        // Every returned route is published. The first one, or null for an empty
                        // response, becomes the selected route.
                        MapView.SetPropertyValue(MapProperties.RoutesProperty, list);
                        MapView.SetPropertyValue(MapProperties.SelectedRouteProperty, list.FirstOrDefault());

                        var includeAlternativesRoutes = metadata.IncludeAlternativeRoutes;

                        // Without alternatives, the loop returns after adding the first route.
                        // Example: for 3 routes, Routes lists 3 but only route 1 is drawn and kept
                        // in OverlayList.
                        foreach (MKRoute route in response.Routes) {
                            OverlayList.Add(route);

                            MapView.AddOverlay(route.Polyline);

                            if (!includeAlternativesRoutes)
                                return;
                        }
                    };

                directions.CalculateDirections(handler);
            }
	    }

	    /// <summary>
	    /// Builds the callout view for a marker annotation. The user-location annotation returns
	    /// null so MapKit draws its own view, and annotations of other types also get null.
	    /// </summary>
	    public override MKAnnotationView GetViewForAnnotation(MKMapView mapView, IMKAnnotation annotation) {
	        MKAnnotationView avw = null;

	        if (annotation is MKUserLocation)
	            return null;

	        var mapAnnotation = annotation as MKPointAnnotation;

	        if (mapAnnotation != null) {
                // Throws KeyNotFoundException for an annotation that AttachMarker did not
                // register.
                var obj = Annotations[mapAnnotation];
                var markerIcon = GetMarkerIcon(obj);

	            var reuseId = markerIcon == null ? Reuseidentifier : Reuseidentifier + "Image";

	            avw = mapView.DequeueReusableAnnotation(reuseId);

	            if (avw == null) {
	                if (markerIcon == null)
	                    avw = new MKPinAnnotationView(annotation, reuseId);
	                else
	                    avw = new MKAnnotationView(annotation, reuseId);
	            }
	            else
	                avw.Annotation = annotation;

	            var pinAnnotation = avw as MKPinAnnotationView;

	            if (pinAnnotation != null) {
	                pinAnnotation.AnimatesDrop = true;

	                var color = GetColor(obj);

	                if (color != null) {
	                    // Only Red, Green and Purple change the pin. A null color, or any other
	                    // value, leaves PinColor as it was.
	                    switch (color.GetValueOrDefault()) {
	                        case MarkerColors.Red:
	                            pinAnnotation.PinColor = MKPinAnnotationColor.Red;
	                            break;
	                        case MarkerColors.Green:
	                            pinAnnotation.PinColor = MKPinAnnotationColor.Green;
	                            break;
	                        case MarkerColors.Purple:
	                            pinAnnotation.PinColor = MKPinAnnotationColor.Purple;
	                            break;
	                    }
	                }
                }
                else {
                    if (markerIcon != null)
                        avw.Image = markerIcon;
                }

                // Cleared first so a reused view does not show the previous marker's image when
                // this marker has none.
                avw.LeftCalloutAccessoryView = null;

                var img = GetImage(obj);

	            if (img != null) {
	                var i = new UIImageView(img) {
	                    Frame = new CoreGraphics.CGRect(0, 0, 44, 44)
	                };

	                avw.LeftCalloutAccessoryView = i;
	            }

	            // A disclosure button is shown when either a navigation target or a navigate
	            // command is bound; OnButtonClick picks between them.
	            var t = MapView.GetPropertyValue(MapProperties.MarkerNavigationTargetProperty) ?? MapView.GetPropertyValue(MapProperties.MarkerNavigateCommandProperty);

	            if (t != null) {
	                var button = UIButton.FromType(UIButtonType.DetailDisclosure);

	                button.TouchUpInside += OnButtonClick;

	                button.Frame = new CoreGraphics.CGRect(0, 0, 44, 44);

	                avw.RightCalloutAccessoryView = button;

	                // Each view request makes a new button, so the Add never meets a duplicate
	                // key.
	                if (obj != null)
	                    accessoryObjects.Add(button, obj);
	            }

	            avw.CanShowCallout = true;
	        }

	        return avw;
	    }

	    /// <summary>
	    /// A bound navigation target takes priority: the marker object becomes its parameter data,
	    /// and navigation runs through the view model of the map's controller. The command is tried
	    /// only when no navigation target is bound, and it runs only if CanExecute allows it.
	    /// </summary>
	    private void OnButtonClick(object sender, EventArgs e) {
	        var button = sender as UIButton;

	        var navigationTarget = MapView.GetPropertyValue(MapProperties.MarkerNavigationTargetProperty) as NavigationTarget;

	        if (navigationTarget != null) {
	            // If the controller does not implement ISupportViewModel, or its view model is not
	            // INavigable, nothing happens.
	            var uiviewController = mapView.GetViewController();
                ISupportViewModel supportViewModel = uiviewController as ISupportViewModel;
	            
                if (supportViewModel != null) {
	                var nav = supportViewModel.ViewModel as INavigable;

	                if (nav != null) {
	                    var obj = accessoryObjects[button];

	                    navigationTarget.Parameter.Data = obj;

	                    nav.NavigationService.Navigate(navigationTarget);

                        return;
	                }
	            }
	        }
            else {
                var command = MapView.GetPropertyValue(MapProperties.MarkerNavigateCommandProperty) as ICommand;

                if (command != null) {
                    var commandArgs = new MarkerNavigateCommandArgs(accessoryObjects[button]);

                    if (command.CanExecute(commandArgs))
                        command.Execute(commandArgs);
                }
            }
	    }

	    /// <summary>
	    /// Updates only the field whose binding path matches the changed property name. Color and
	    /// images are read only when a view is built, so changes to them are not shown here.
	    /// </summary>
	    private void OnMarkerPropertyChanged(object sender, PropertyChangedEventArgs e) {
	        var d = BindingDescription;

	        if (d != null) {
                var mpa = sender as MKPointAnnotation ?? Annotations.FirstOrDefault(p => p.Value == sender).Key;

                if (mpa != null) {
                    if (e.PropertyName == d.DisplayMemberPath)
                        mpa.Title = GetTitle(sender);
                    else if (e.PropertyName == d.DetailMemberPath)
                        mpa.Subtitle = GetDetail(sender);
                    else if (e.PropertyName == d.PositionMemberPath)
                        mpa.SetCoordinate(GetPosition(sender));
                }
            }
	    }

	    /// <summary>
	    /// Old items are handled before new ones, so a Replace swaps annotations. A Reset event
	    /// carries neither list, so it changes nothing here.
	    /// </summary>
	    private void OnMarkersCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e) {
	        if (e.OldItems != null) {
	            foreach (object item in e.OldItems)
	                DetachMarker(item);
	        }

	        if (e.NewItems != null) {
	            foreach (object item in e.NewItems)
	                AttachMarker(item);
	        }
	    }

	    /// <summary>
	    /// Route polylines are drawn blue at width 5 when their Route is the same instance as
	    /// SelectedRoute, and gray at width 3 otherwise; other overlay types get no renderer.
	    /// </summary>
	    public override MKOverlayRenderer OverlayRenderer(MKMapView mapView, IMKOverlay overlay) {
	        var polyline = overlay as MKPolyline;

	        if (polyline != null) {
	            var route = (MKPolyline)overlay;

	            var map = SelectedRoute;

	            UIColor color;
	            float width;

	            // Reads Polylines by key, so the polyline must come from the latest GetDirection
	            // response.
	            if (Polylines[route] == map) {
	                color = UIColor.Blue;
	                width = 5;
	            }
	            else {
	                color = UIColor.Gray;
	                width = 3;
	            }

	            var routeRenderer = new MKPolylineRenderer(route) {
	                StrokeColor = color, LineWidth = width
	            };

	            return routeRenderer;
	        }

	        return null;
	    }

	    public void SetMarkers(IEnumerable<object> markers) {
            Markers = markers;
	    }

	    /// <summary>
	    /// A value that is not a Route clears the selection. Every overlay on the map is removed
	    /// and the route polylines are added again, so OverlayRenderer runs once more and picks the
	    /// new colors.
	    /// </summary>
	    public void SetSelectedRoute(Object value) {
	        var s = value as Route;

            SelectedRoute = s;

	        if (OverlayList.Count != 0) {
                MapView.RemoveOverlays(mapView.Overlays);

                foreach (MKRoute route in OverlayList)
	                MapView.AddOverlay(route.Polyline);
	        }
	    }

	    /// <summary>
	    /// Returns null until a marker collection has been set. Otherwise it returns bounds over
	    /// the coordinates of the current annotations, which may be an empty list.
	    /// </summary>
	    internal MapRectBounds GetRecommendedMapRect() {
            if (Markers != null) {
                var markerCollection = new List<LocationCoordinate>();

                if (annotationObjects != null) {
                    foreach (var key in annotationObjects.Keys) {
                        var coordinate = key.Coordinate;

                        var item = new LocationCoordinate(coordinate.Latitude, coordinate.Longitude);

                        markerCollection.Add(item);
                    }
                }

                return MapRectBounds.Create(markerCollection);
            }

	        return null;
	    }

	    private MarkerColors? GetColor(object obj) {
	        var d = BindingDescription;

	        if (d != null) {
	            var path = d.MarkerColorMemberPath;

	            if (!String.IsNullOrEmpty(path)) {
	                var v = obj.GetPropertyPathValue(path);

	                // Values that are not a MarkerColors give null through the as cast.
	                if (v != null)
	                    return v as MarkerColors?;
	            }
	        }

	        return null;
	    }

        private String GetDetail(Object obj) {
            String nullable = null;

            var d = BindingDescription;

            if (d != null) {
                var path = d.DetailMemberPath;

                if (!String.IsNullOrEmpty(path)) {
                    var v = obj.GetPropertyPathValue(path);

                    if (v != null)
                        nullable = v.ToString();
                }
            }

            return nullable;
        }

        private UIImage GetImage(Object obj) {
            var d = BindingDescription;

            if (d != null) {
                var path = d.ImageMemberPath;

                if (!String.IsNullOrEmpty(path)) {
                    var v = obj.GetPropertyPathValue(path);

                    // A non-empty byte array is decoded as image data, and a non-empty string is
                    // loaded as an image file path. Anything else gives null.
                    if (v is Byte[] && ((Byte[])v).Length > 0) {
                        var data = NSData.FromArray((Byte[])v);

                        return UIImage.LoadFromData(data);
                    }
                    else if (v is String) {
                        var r = v.ToString();

                        if (!String.IsNullOrEmpty(r))
                            return UIImage.FromFile(r);
                    }
                }
            }

            return null;
        }

        private UIImage GetMarkerIcon(Object obj) {
            var d = BindingDescription;

            if (d != null) {
                var path = d.MarkerImageMemberPath;

                if (!String.IsNullOrEmpty(path)) {
                    var v = obj.GetPropertyPathValue(path);

                    // Reads the marker icon the same way GetImage reads the callout image, but
                    // from MarkerImageMemberPath.
                    if (v is Byte[] && ((Byte[])v).Length > 0) {
                        var data = NSData.FromArray((Byte[])v);

                        return UIImage.LoadFromData(data);
                    }
                    else if (v is String) {
                        var f = v.ToString();

                        if (!String.IsNullOrEmpty(f))
                            return UIImage.FromFile(f);
                    }
                }
            }

            return null;
        }

	    /// <summary>
	    /// Returns latitude 0 and longitude 0 when there is no binding, no path, or a value that is
	    /// neither a Location nor a LocationCoordinate. A Location supplies its Coordinate.
	    /// </summary>
	    private CLLocationCoordinate2D GetPosition(Object obj) {
	        var c = new CLLocationCoordinate2D();

	        var bd = BindingDescription;

	        if (bd != null) {
	            var path = bd.PositionMemberPath;

	            if (!String.IsNullOrEmpty(path)) {
	                var position = obj.GetPropertyPathValue(path);

	                LocationCoordinate p = null;

	                if (position is Location) {
	                    var location = position as Location;
	                    p = location.Coordinate;
	                }
	                else
	                    p = position as LocationCoordinate;

	                if (p != null) {
	                    c.Latitude = p.Latitude;
	                    c.Longitude = p.Longitude;
	                }
	            }
	        }

	        return c;
	    }

	    private String GetTitle(Object obj) {
            String title = null;

            // A null marker gets a null title. Without a binding description the object's ToString
            // is used. With a description, a missing path or a null value gives null.
            if (obj == null)
                return title;

	        var bd = BindingDescription;

            if (bd != null) {
                var path = bd.DisplayMemberPath;

                if (!String.IsNullOrEmpty(path)) {
                    var o = obj.GetPropertyPathValue(path);

                    if (o != null)
                        return o.ToString();
                }
            }
	        else
                return obj.ToString();

	        return title;
	    }
	}
}
