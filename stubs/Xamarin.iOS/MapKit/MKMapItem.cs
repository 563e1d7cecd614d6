// Stand-in for Apple's MapKit places and the Maps app (MKPlacemark, MKMapItem, MKLaunchOptions): opening the Maps app
// records what it was asked to show.
using System;
using System.Collections.Generic;
using CoreLocation;
using Foundation;

namespace MapKit
{
    public class MKPlacemark : CLPlacemark, IMKAnnotation
    {
        public MKPlacemark(CLLocationCoordinate2D coordinate, NSDictionary addressDictionary) : base(new CLLocation(coordinate.Latitude, coordinate.Longitude), addressDictionary) { }

        public CLLocationCoordinate2D Coordinate { get { return Location.Coordinate; } }
        public virtual string Title { get { return Name; } }
        public virtual string Subtitle { get { return Locality; } }
        public virtual string CountryCode { get { return IsoCountryCode; } }
    }

    public enum MKDirectionsMode
    {
        Driving, Walking, Transit, Default,
    }

    public class MKLaunchOptions
    {
        public CLLocationCoordinate2D? MapCenter { get; set; }
        public MKCoordinateSpan? MapSpan { get; set; }
        public MKDirectionsMode? DirectionsMode { get; set; }
    }

    public class MKMapItem : NSObject
    {
        public MKMapItem(MKPlacemark placemark) { Placemark = placemark; }

        public MKPlacemark Placemark { get; private set; }
        public string Name { get; set; }
        public bool IsCurrentLocation { get; private set; }

        /// <summary>
        /// What the Maps app was opened with, oldest first.
        /// </summary>
        public static List<Tuple<MKMapItem[], MKLaunchOptions>> OpenedInMaps { get; } = new List<Tuple<MKMapItem[], MKLaunchOptions>>();

        public static MKMapItem MapItemForCurrentLocation()
        {
            var location = CLLocationManager.CurrentLocation;
            return new MKMapItem(location == null ? null : new MKPlacemark(location.Coordinate, null)) { IsCurrentLocation = true };
        }

        /// <summary>
        /// Returns true whatever it is given; MapKit would apply the launch options, while here
        /// they are only stored.
        /// </summary>
        public static bool OpenMaps(MKMapItem[] mapItems, MKLaunchOptions launchOptions)
        {
            OpenedInMaps.Add(Tuple.Create(mapItems, launchOptions));
            return true;
        }

        internal CLLocationCoordinate2D? Coordinate
        {
            get
            {
                if (Placemark != null) return Placemark.Coordinate;
                var location = CLLocationManager.CurrentLocation;
                return IsCurrentLocation && location != null ? location.Coordinate : (CLLocationCoordinate2D?)null;
            }
        }
    }
}
