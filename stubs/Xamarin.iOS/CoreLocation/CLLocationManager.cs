// Stand-in for Apple's CoreLocation services (CLLocationManager, CLGeocoder): the device's position, its permission
// and the geocoding server answer from static state a caller sets; replies arrive on the main-thread queue.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace CoreLocation
{
    public enum CLAuthorizationStatus
    {
        NotDetermined, Restricted, Denied, AuthorizedAlways, AuthorizedWhenInUse,
    }

    public class CLLocationManagerDelegate : NSObject
    {
        public virtual void LocationsUpdated(CLLocationManager manager, CLLocation[] locations) { }
        public virtual void Failed(CLLocationManager manager, NSError error) { }
    }

    public class CLLocationManager : NSObject
    {
        internal const string ErrorDomain = "kCLErrorDomain";

        private bool updating;

        public static bool LocationServicesEnabled { get; set; } = true;
        public static CLAuthorizationStatus Status { get; set; }

        /// <summary>
        /// Where the device is; null while it has no fix.
        /// </summary>
        public static CLLocation CurrentLocation { get; set; }

        public double DesiredAccuracy { get; set; } = -1;
        public bool PausesLocationUpdatesAutomatically { get; set; } = true;
        public CLLocationManagerDelegate Delegate { get; set; }

        public void StartUpdatingLocation()
        {
            updating = true;
            MainThread.BeginInvoke(() =>
            {
                var d = Delegate;
                if (!updating || d == null) return;
                var location = CurrentLocation;
                if (!LocationServicesEnabled || Status == CLAuthorizationStatus.Denied || Status == CLAuthorizationStatus.Restricted)
                    d.Failed(this, new NSError(new NSString(ErrorDomain), 1));
                else if (location == null)
                    d.Failed(this, new NSError(new NSString(ErrorDomain), 0));
                else
                    d.LocationsUpdated(this, new[] { location });
            });
        }

        public void StopUpdatingLocation() { updating = false; }
    }

    public delegate void CLGeocodeCompletionHandler(CLPlacemark[] placemarks, NSError error);

    public class CLGeocoder : NSObject
    {
        /// <summary>
        /// The places the geocoding server knows.
        /// </summary>
        public static List<CLPlacemark> KnownPlacemarks { get; } = new List<CLPlacemark>();

        /// <summary>
        /// Answers the known placemarks named by the address, or whose address values all appear in it.
        /// </summary>
        public void GeocodeAddress(string addressString, CLGeocodeCompletionHandler completionHandler)
        {
            Reply(completionHandler, KnownPlacemarks.Where(p => p.Name == addressString || Matches(p, addressString)).ToArray());
        }

        /// <summary>
        /// Answers the known placemarks within a kilometre of the location, nearest first.
        /// </summary>
        public void ReverseGeocodeLocation(CLLocation location, CLGeocodeCompletionHandler completionHandler)
        {
            Reply(completionHandler, KnownPlacemarks.Where(p => p.Location != null && p.Location.DistanceFrom(location) <= 1000).OrderBy(p => p.Location.DistanceFrom(location)).ToArray());
        }

        private static bool Matches(CLPlacemark placemark, string address)
        {
            var values = placemark.AddressDictionary == null ? new NSObject[0] : placemark.AddressDictionary.Values;
            return values.Length > 0 && values.All(v => address.IndexOf(v.ToString(), StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private static void Reply(CLGeocodeCompletionHandler completionHandler, CLPlacemark[] placemarks)
        {
            MainThread.BeginInvoke(() =>
            {
                if (placemarks.Length == 0)
                    completionHandler(null, new NSError(new NSString(CLLocationManager.ErrorDomain), 8));
                else
                    completionHandler(placemarks, null);
            });
        }
    }
}
