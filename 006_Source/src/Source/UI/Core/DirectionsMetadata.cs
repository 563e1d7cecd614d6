using Intersoft.Crosslight.Mobile;

namespace Intersoft.Crosslight.UI.Core
{
    /// <summary>
    /// Asks the map for the routes from one place to another.
    /// </summary>
    public class DirectionsMetadata
    {
        public Placemark Origin { get; set; }

        public Placemark Destination { get; set; }

        public bool IncludeAlternativeRoutes { get; set; }

        public TravelMode TravelMode { get; set; }
    }

    /// <summary>
    /// How a route is travelled.
    /// </summary>
    public enum TravelMode
    {
        Driving,
        Walking,
        Transit,
        Bicycling
    }
}
