// Stand-in for Apple's CoreLocation values (CLLocationCoordinate2D, CLLocation, CLRegion, CLCircularRegion, CLPlacemark).
using System;
using AddressBook;
using Foundation;

namespace CoreLocation
{
    public struct CLLocationCoordinate2D
    {
        public double Latitude;
        public double Longitude;

        public CLLocationCoordinate2D(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }

        public bool IsValid() { return Latitude >= -90 && Latitude <= 90 && Longitude >= -180 && Longitude <= 180; }

        /// <summary>
        /// Great-circle distance in metres.
        /// </summary>
        internal double DistanceTo(CLLocationCoordinate2D other)
        {
            const double R = 6371000, rad = Math.PI / 180;
            var dLat = (other.Latitude - Latitude) * rad;
            var dLon = (other.Longitude - Longitude) * rad;
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(Latitude * rad) * Math.Cos(other.Latitude * rad) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * R * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }
    }

    public class CLLocation : NSObject
    {
        public CLLocation(double latitude, double longitude) { Coordinate = new CLLocationCoordinate2D(latitude, longitude); }

        public CLLocationCoordinate2D Coordinate { get; private set; }
        /// <summary>
        /// These values can be set on this stub, while a Core Location CLLocation is immutable; the
        /// defaults here (course, speed and vertical accuracy -1, altitude and horizontal accuracy
        /// 0, timestamp now) match what Core Location gives a location made from a latitude and
        /// longitude alone.
        /// </summary>
        public double Altitude { get; set; }
        public double Course { get; set; } = -1;
        public double Speed { get; set; } = -1;
        public double HorizontalAccuracy { get; set; }
        public double VerticalAccuracy { get; set; } = -1;
        public NSDate Timestamp { get; set; } = NSDate.Now;

        public double DistanceFrom(CLLocation location) { return Coordinate.DistanceTo(location.Coordinate); }
    }

    public class CLRegion : NSObject
    {
        public CLRegion(CLLocationCoordinate2D center, double radius, string identifier) { Center = center; Radius = radius; Identifier = identifier; }

        public CLLocationCoordinate2D Center { get; private set; }
        public double Radius { get; private set; }
        public string Identifier { get; private set; }

        public bool ContainsCoordinate(CLLocationCoordinate2D coordinate) { return Center.DistanceTo(coordinate) <= Radius; }
    }

    public class CLCircularRegion : CLRegion
    {
        public CLCircularRegion(CLLocationCoordinate2D center, double radius, string identifier) : base(center, radius, identifier) { }
    }

    /// <summary>
    /// A place with its address; the stand-in's geocoder answers with the placemarks a caller registered.
    /// </summary>
    public class CLPlacemark : NSObject
    {
        private CLRegion region;

        public CLPlacemark(CLLocation location, NSDictionary addressDictionary)
        {
            Location = location;
            AddressDictionary = addressDictionary;
            if (addressDictionary == null) return;
            Thoroughfare = Value(addressDictionary, ABPersonAddressKey.Street);
            Locality = Value(addressDictionary, ABPersonAddressKey.City);
            AdministrativeArea = Value(addressDictionary, ABPersonAddressKey.State);
            PostalCode = Value(addressDictionary, ABPersonAddressKey.Zip);
            Country = Value(addressDictionary, ABPersonAddressKey.Country);
        }

        /// <summary>
        /// Every placemark property can be set on this stub, whereas the properties of a Core
        /// Location placemark are read-only.
        /// </summary>
        public virtual CLLocation Location { get; set; }
        public virtual NSDictionary AddressDictionary { get; set; }
        public virtual string Name { get; set; }
        public virtual string Thoroughfare { get; set; }
        public virtual string SubThoroughfare { get; set; }
        public virtual string Locality { get; set; }
        public virtual string SubLocality { get; set; }
        public virtual string AdministrativeArea { get; set; }
        public virtual string SubAdministrativeArea { get; set; }
        public virtual string PostalCode { get; set; }
        public virtual string Country { get; set; }
        public virtual string IsoCountryCode { get; set; }
        public virtual CLRegion Region { get { return region ?? (Location == null ? null : new CLCircularRegion(Location.Coordinate, 0, Name)); } set { region = value; } }

        private static string Value(NSDictionary dictionary, NSString key) { var value = dictionary[key]; return value == null ? null : value.ToString(); }
    }
}
