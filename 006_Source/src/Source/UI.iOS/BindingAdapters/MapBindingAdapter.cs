/*
 * Connects an MKMapView to bindable map properties such as markers, camera settings, directions
 * metadata and the selected route, plus a command that creates a marker on long press. SetValue is
 * the entry point: each call first makes sure a MapDelegate is attached, then passes the value to
 * a handler chosen by property. The marker, camera-rectangle, directions and route handlers work
 * through the MapDelegate, so they do nothing when the view's delegate is of another type. The
 * camera and marker handlers share the delegate's SetTargetRect flag. When no rectangle is
 * available yet, the flag is set, and the next marker update reapplies the stored camera settings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using CoreGraphics;
using CoreLocation;
using Foundation;
using Intersoft.Crosslight.UI.Core;
using MapKit;
using ObjCRuntime;
using UIKit;

namespace Intersoft.Crosslight.UI.iOS
{
    public class MapBindingAdapter : BindingAdapterBase<MKMapView>
    {
        public MapBindingAdapter()
        {
            // Registers the properties this adapter accepts. Only four of them have a dedicated
            // handler in SetValue; all of them are also passed to the base.
            AddSupportedProperty(MapProperties.MarkersProperty);
            AddSupportedProperty(MapProperties.MarkerBindingDescriptionProperty);
            AddSupportedProperty(MapProperties.MarkerNavigationTargetProperty);
            AddSupportedProperty(MapProperties.MarkerNavigateCommandProperty);

            AddSupportedProperty(MapProperties.CreateMarkerCommandProperty);

            AddSupportedProperty(MapProperties.CameraSettingsProperty);

            AddSupportedProperty(MapProperties.DirectionsMetadataProperty);
            AddSupportedProperty(MapProperties.RoutesProperty);
            AddSupportedProperty(MapProperties.SelectedRouteProperty);
        }

        /// <summary>
        /// Runs only when the view has no delegate at all. The MapDelegate and the long-press
        /// recognizer are therefore added once, and never added if another delegate is already set.
        /// </summary>
        void InitializeMapDelegate(MKMapView view)
        {
            IMKMapViewDelegate mapDelegate = view.Delegate;

            if (mapDelegate == null)
            {
                var autoDelegate = new MapDelegate(view);
                view.Delegate = autoDelegate;

                var longPress = new UILongPressGestureRecognizer(OnLongPress);
                longPress.MinimumPressDuration = 0.5;
              
                view.AddGestureRecognizer(longPress);
            }
        }

        public void OnCameraSettingsChanged(MKMapView mapView, object value)
        {
            CameraSettings cameraSettings = value as CameraSettings;

            if (cameraSettings != null)
            {
                var mapDelegate = mapView.Delegate as MapDelegate;
                MapRectBounds rect = cameraSettings.Rect;

                // Settings without an explicit Rect fall back to the delegate's recommended
                // rectangle.
                if (rect == null && mapDelegate != null)
                {
                    rect = mapDelegate.GetRecommendedMapRect();
                }

                if (rect != null)
                {
                    var center = new CLLocationCoordinate2D(rect.Center.Latitude,
                        rect.Center.Longitude);

                    var max = new CLLocationCoordinate2D(rect.NorthEast.Latitude,
                        rect.NorthEast.Longitude);

                    var min = new CLLocationCoordinate2D(rect.SouthWest.Latitude,
                        rect.SouthWest.Longitude);

                    // Unioning two zero-size rectangles at the projected corners gives the box
                    // spanning both. For example, NE at (300,100) and SW at (100,400) gives origin
                    // (100,100) with size 200x300.
                    var maxPoint = MKMapPoint.FromCoordinate(max);
                    var minPoint = MKMapPoint.FromCoordinate(min);

                    var maxRect = new MKMapRect(maxPoint.X, maxPoint.Y, 0, 0);
                    var minRect = new MKMapRect(minPoint.X, minPoint.Y, 0, 0);

                    var union = MKMapRect.Union(maxRect, minRect);

                    float padding = cameraSettings.Padding;
                    double zoomLevel = cameraSettings.ZoomLevel;

                    // A zoom level of -1 fits the corner box with equal padding on all edges. Any
                    // other value is used as the span in degrees for both latitude and longitude
                    // around the center, so 0.05 gives a region 0.05° tall and wide.
                    if(zoomLevel == -1)
                    {
                        mapView.SetVisibleMapRect(union,
                                                  new UIEdgeInsets(padding, padding, padding, padding),
                                                  true);
                    }
                    else
                    {
                        mapView.SetRegion(new MKCoordinateRegion(center,
                                                                 new MKCoordinateSpan(zoomLevel, zoomLevel)),
                                                                 true);
                    }
                }
                else
                {
                    // With no rectangle available yet, the flag makes the next OnMarkerChanged
                    // retry this camera update.
                    if (mapDelegate != null)
                        mapDelegate.SetTargetRect = true;
                }
            }
        }

        void OnDirectionsMetadataChanged(MKMapView mapView, object value)
        {
            var mapDelegate = mapView.Delegate as MapDelegate;

            if (mapDelegate != null)
            {
                mapDelegate.GetDirection(value);
            }
        }

        void OnLongPress(object sender)
        {
            var gesture = sender as UILongPressGestureRecognizer;

            if (gesture != null)
            {
                // Only the Began state acts, so one hold creates a single marker even though later
                // states also fire the handler.
                if (gesture.State == UIGestureRecognizerState.Began)
                {

                    var mapView = gesture.View as MKMapView;

                    if (mapView != null)
                    {
                        var point = gesture.LocationInView(mapView);
                        // Turns the touch point in view coordinates into a latitude and longitude.
                        var coordinate = mapView.ConvertPoint(point, mapView);

                        var command = gesture.View.GetPropertyValue<ICommand>(MapProperties.CreateMarkerCommandProperty);

                        if (command != null)
                        {
                            var args = new CreateMarkerCommandArgs();

                            args.Position = new Mobile.LocationCoordinate(coordinate.Latitude, coordinate.Longitude);

                            if (command.CanExecute(args))
                                command.Execute(args);
                        }
                    }
                }
            }
        }

        void OnMarkerChanged(MKMapView mapView, object value)
        {
            var mapDelegate = mapView.Delegate as MapDelegate;

            if (mapDelegate != null)
            {
                // A value that is not an enumerable of objects reaches SetMarkers as null.
                var enumerable = value as IEnumerable<object>;

                mapDelegate.SetMarkers(enumerable);

                // The pending camera update is retried after SetMarkers has run, using the camera
                // settings currently stored on the view.
                if (mapDelegate.SetTargetRect)
                {
                    var cameraSettings = mapView.GetPropertyValue(MapProperties.CameraSettingsProperty);

                    OnCameraSettingsChanged(mapView, cameraSettings);
                }

                // The flag is cleared after every marker update, even when the retry above set it
                // again.
                mapDelegate.SetTargetRect = false;
            }
        }

        void OnSelectedRouteChanged(MKMapView mapView, object value)
        {
            // Only Route values are forwarded, so null or other types leave the current selection
            // untouched.
            var route = value as Route;

            if (route != null)
            {
                var mapDelegate = mapView.Delegate as MapDelegate;

                if (mapDelegate != null)
                {
                    mapDelegate.SetSelectedRoute(value);
                }
            }
        }

        public override void SetValue(MKMapView view, BindableProperty property, object value)
        {
            // The delegate is ensured before dispatch so the handlers find a MapDelegate from the
            // very first binding.
            InitializeMapDelegate(view);

            if (property == MapProperties.MarkersProperty)
            {
                OnMarkerChanged(view, value);
            }
            else if (property == MapProperties.CameraSettingsProperty)
            {
                OnCameraSettingsChanged(view, value);
            }
            else if (property == MapProperties.DirectionsMetadataProperty)
            {
                OnDirectionsMetadataChanged(view, value);
            }
            else if (property == MapProperties.SelectedRouteProperty)
            {
                OnSelectedRouteChanged(view, value);
            }

            // The base is called for every property, including those handled above.
            base.SetValue(view, property, value);
        }
    }
}
