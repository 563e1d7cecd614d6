/*
 * Adapts a Mobile.Placemark into a MapKit placemark positioned at the placemark's coordinate. Its
 * overrides read address and annotation properties from the wrapped object on every access, not
 * from the address dictionary passed to the base. Title shows Name and Subtitle shows
 * AdministrativeArea.
 */
using CoreLocation;
using MapKit;
using Foundation;

namespace Intersoft.Crosslight.iOS.MobileServices
{
    public class XLPlacemark : MKPlacemark
    {
        Mobile.Placemark placemark;

        /// <summary>
        /// The base needs a coordinate, so placemark.Location and its Coordinate must be set before
        /// construction.
        /// </summary>
        public XLPlacemark(Mobile.Placemark placemark, NSDictionary addressDictionary): base(new CLLocationCoordinate2D(placemark.Location.Coordinate.Latitude, placemark.Location.Coordinate.Longitude), addressDictionary)
        {
            this.placemark = placemark;
        }

        public override string AdministrativeArea
        {
            get
            {
                return placemark.AdministrativeArea;
            }
        }
        public override string Title
        {
            get
            {
                return placemark.Name;
            }
        }
        public override string Subtitle
        {
            get
            {
                return placemark.AdministrativeArea;
            }
        }
        public override string Name
        {
            get
            {
                return placemark.Name;
            }
        }
        public override string Country
        {
            get
            {
                // Country and PostalCode come from the nested Address, using its Country and Zip
                // values. The other overrides read fields on the placemark itself.
                return placemark.Address.Country;
            }
        }
        public override string CountryCode
        {
            get
            {
                return placemark.CountryCode;
            }
        }
        public override string PostalCode
        {
            get
            {
                return placemark.Address.Zip;
            }
        }
        public override string SubAdministrativeArea
        {
            get
            {
                return placemark.SubAdministrativeArea;
            }
        }
        public override string Locality
        {
            get
            {
                return placemark.Locality;
            }
        }
        public override string SubLocality
        {
            get
            {
                return placemark.SubLocality;
            }
        }
        public override string Thoroughfare
        {
            get
            {
                return placemark.Thoroughfare;
            }
        }
        public override string SubThoroughfare
        {
            get
            {
                return placemark.SubThoroughfare;
            }
        }

        public override CLRegion Region
        {
            get
            {
                // Builds a new circular region from the stored centre, radius and name on each
                // access, and returns null when the placemark has no region.
                return placemark.Region != null ?  new CLCircularRegion(new CLLocationCoordinate2D(placemark.Region.Center.Latitude, placemark.Region.Center.Longitude), placemark.Region.Radius, placemark.Region.Name) : null;
            }
        }
    }
}
