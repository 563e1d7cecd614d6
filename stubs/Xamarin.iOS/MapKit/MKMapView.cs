// Stand-in for Apple's MapKit map view and its annotations and overlays (MKMapView, MKMapViewDelegate, MKPointAnnotation,
// MKAnnotationView, MKPolyline, MKOverlayRenderer): the map draws nothing, but it keeps its region, annotations and
// overlays and asks its delegate for their views and renderers as they are added.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using CoreLocation;
using Foundation;
using UIKit;

namespace MapKit
{
    public interface IMKAnnotation
    {
        CLLocationCoordinate2D Coordinate { get; }
        string Title { get; }
        string Subtitle { get; }
    }

    public interface IMKOverlay
    {
        MKMapRect BoundingMapRect { get; }
    }

    public interface IMKMapViewDelegate
    {
    }

    public class MKMapViewDelegate : NSObject, IMKMapViewDelegate
    {
        public virtual MKAnnotationView GetViewForAnnotation(MKMapView mapView, IMKAnnotation annotation) { return null; }
        public virtual MKOverlayRenderer OverlayRenderer(MKMapView mapView, IMKOverlay overlay) { return null; }
    }

    public class MKPointAnnotation : NSObject, IMKAnnotation
    {
        public CLLocationCoordinate2D Coordinate { get; private set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }

        public void SetCoordinate(CLLocationCoordinate2D value) { Coordinate = value; }
    }

    public class MKUserLocation : NSObject, IMKAnnotation
    {
        public CLLocationCoordinate2D Coordinate { get { var l = CLLocationManager.CurrentLocation; return l == null ? new CLLocationCoordinate2D() : l.Coordinate; } }
        public string Title { get; set; }
        public string Subtitle { get; set; }
    }

    public enum MKPinAnnotationColor
    {
        Red, Green, Purple,
    }

    public class MKAnnotationView : UIView
    {
        public MKAnnotationView(IMKAnnotation annotation, string reuseIdentifier) { Annotation = annotation; ReuseIdentifier = reuseIdentifier; }

        public virtual IMKAnnotation Annotation { get; set; }
        public string ReuseIdentifier { get; private set; }
        public virtual UIImage Image { get; set; }
        public virtual UIView LeftCalloutAccessoryView { get; set; }
        public virtual UIView RightCalloutAccessoryView { get; set; }
        public virtual bool CanShowCallout { get; set; }
    }

    public class MKPinAnnotationView : MKAnnotationView
    {
        public MKPinAnnotationView(IMKAnnotation annotation, string reuseIdentifier) : base(annotation, reuseIdentifier) { }

        public virtual bool AnimatesDrop { get; set; }
        public virtual MKPinAnnotationColor PinColor { get; set; }
    }

    public class MKPolyline : NSObject, IMKOverlay
    {
        private MKPolyline(CLLocationCoordinate2D[] coordinates) { Coordinates = coordinates; }

        internal CLLocationCoordinate2D[] Coordinates { get; private set; }
        public MKMapPoint[] Points { get { return Coordinates.Select(MKMapPoint.FromCoordinate).ToArray(); } }
        public MKMapRect BoundingMapRect { get { return Points.Select(p => new MKMapRect(p.X, p.Y, 0, 0)).Aggregate(MKMapRect.Union); } }

        public static MKPolyline FromCoordinates(CLLocationCoordinate2D[] coords) { return new MKPolyline(coords); }
    }

    public class MKOverlayRenderer : NSObject
    {
        public MKOverlayRenderer(IMKOverlay overlay) { Overlay = overlay; }

        public IMKOverlay Overlay { get; private set; }
    }

    public class MKPolylineRenderer : MKOverlayRenderer
    {
        public MKPolylineRenderer(MKPolyline polyline) : base(polyline) { }

        public UIColor StrokeColor { get; set; }
        public nfloat LineWidth { get; set; }
    }

    public class MKMapView : UIView
    {
        private readonly List<IMKAnnotation> annotations = new List<IMKAnnotation>();
        private readonly Dictionary<IMKAnnotation, MKAnnotationView> annotationViews = new Dictionary<IMKAnnotation, MKAnnotationView>();
        private readonly List<MKAnnotationView> reusable = new List<MKAnnotationView>();
        private readonly List<IMKOverlay> overlays = new List<IMKOverlay>();
        private readonly Dictionary<IMKOverlay, MKOverlayRenderer> renderers = new Dictionary<IMKOverlay, MKOverlayRenderer>();

        public virtual IMKMapViewDelegate Delegate { get; set; }
        public virtual MKCoordinateRegion Region { get; set; } = new MKCoordinateRegion(new CLLocationCoordinate2D(0, 0), new MKCoordinateSpan(180, 360));
        public virtual IMKAnnotation[] Annotations { get { return annotations.ToArray(); } }
        public virtual IMKOverlay[] Overlays { get { return overlays.ToArray(); } }

        /// <summary>
        /// The region is stored exactly as given and animation is ignored; Apple's map view adjusts
        /// the region to fit the view's aspect ratio.
        /// </summary>
        public virtual void SetRegion(MKCoordinateRegion region, bool animated) { Region = region; }

        /// <summary>
        /// Shows the map rectangle; the padding is not kept.
        /// </summary>
        public virtual void SetVisibleMapRect(MKMapRect mapRect, UIEdgeInsets edgePadding, bool animate)
        {
            var topLeft = new MKMapPoint(mapRect.X, mapRect.Y).ToCoordinate();
            var bottomRight = new MKMapPoint(mapRect.X + mapRect.Width, mapRect.Y + mapRect.Height).ToCoordinate();
            var center = new MKMapPoint(mapRect.X + mapRect.Width / 2, mapRect.Y + mapRect.Height / 2).ToCoordinate();
            Region = new MKCoordinateRegion(center, new MKCoordinateSpan(topLeft.Latitude - bottomRight.Latitude, bottomRight.Longitude - topLeft.Longitude));
        }

        /// <summary>
        /// The coordinate under a point of the map's own bounds.
        /// </summary>
        public virtual CLLocationCoordinate2D ConvertPoint(CGPoint point, UIView toPointOfView)
        {
            // toPointOfView is ignored, and latitude is spread linearly over the span rather than
            // by Mercator as in MapKit; e.g. on a 400-high view, y 400 gives fy 1, so the center
            // latitude minus half the latitude span.
            var size = Bounds.Size;
            var region = Region;
            double fx = size.Width > 0 ? (double)(point.X / size.Width) : 0.5, fy = size.Height > 0 ? (double)(point.Y / size.Height) : 0.5;
            return new CLLocationCoordinate2D(region.Center.Latitude + region.Span.LatitudeDelta * (0.5 - fy), region.Center.Longitude + region.Span.LongitudeDelta * (fx - 0.5));
        }

        public virtual void AddAnnotation(IMKAnnotation annotation)
        {
            annotations.Add(annotation);
            var d = Delegate as MKMapViewDelegate;
            // Only a delegate deriving from MKMapViewDelegate is asked here; MapKit also asks a
            // delegate that only implements the interface's methods.
            var view = d != null ? d.GetViewForAnnotation(this, annotation) : null;
            if (view != null)
            {
                reusable.Remove(view);
                view.Annotation = annotation;
                annotationViews[annotation] = view;
            }
        }

        public virtual void RemoveAnnotation(IMKAnnotation annotation)
        {
            annotations.Remove(annotation);
            MKAnnotationView view;
            if (annotationViews.TryGetValue(annotation, out view))
            {
                annotationViews.Remove(annotation);
                if (view.ReuseIdentifier != null) reusable.Add(view);
            }
        }

        public virtual MKAnnotationView ViewForAnnotation(IMKAnnotation annotation) { MKAnnotationView view; return annotationViews.TryGetValue(annotation, out view) ? view : null; }

        /// <summary>
        /// The view stays in the pool until AddAnnotation gets it back from the delegate, so a
        /// second dequeue before then returns the same view; MapKit's queue hands each view out
        /// once.
        /// </summary>
        public virtual MKAnnotationView DequeueReusableAnnotation(string withViewIdentifier) { return reusable.FirstOrDefault(v => v.ReuseIdentifier == withViewIdentifier); }

        public virtual void AddOverlay(IMKOverlay overlay)
        {
            overlays.Add(overlay);
            var d = Delegate as MKMapViewDelegate;
            var renderer = d != null ? d.OverlayRenderer(this, overlay) : null;
            if (renderer != null) renderers[overlay] = renderer;
        }

        public virtual void RemoveOverlay(IMKOverlay overlay) { RemoveOverlays(new[] { overlay }); }

        public virtual void RemoveOverlays(IMKOverlay[] overlays)
        {
            foreach (var overlay in overlays)
            {
                this.overlays.Remove(overlay);
                renderers.Remove(overlay);
            }
        }

        public virtual MKOverlayRenderer RendererForOverlay(IMKOverlay overlay) { MKOverlayRenderer r; return renderers.TryGetValue(overlay, out r) ? r : null; }
    }
}
