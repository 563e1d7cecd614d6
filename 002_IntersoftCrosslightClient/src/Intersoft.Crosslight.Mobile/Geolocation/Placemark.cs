/*
 * Pairs a location and its address under a name, with finer address parts and a region that can be
 * set afterwards.
 */
namespace Intersoft.Crosslight.Mobile
{
    /// <summary>
    /// Represents a named location with its address.
    /// </summary>
    public class Placemark
    {
        /// <summary>
        /// Name, Location and Address can be set only here, since their setters are private; the
        /// other parts stay at their defaults until assigned.
        /// </summary>
        public Placemark(Location location, PlacemarkAddress address, string name)
        {
            this.Location = location;
            this.Address = address;
            this.Name = name;
        }

        public string Name { get; private set; }

        public Location Location { get; private set; }

        public PlacemarkAddress Address { get; private set; }

        public string AdministrativeArea { get; set; }

        public string SubAdministrativeArea { get; set; }

        public string Locality { get; set; }

        public string SubLocality { get; set; }

        public string Thoroughfare { get; set; }

        public string SubThoroughfare { get; set; }

        public string CountryCode { get; set; }

        public LocationRegion Region { get; set; }
    }
}
