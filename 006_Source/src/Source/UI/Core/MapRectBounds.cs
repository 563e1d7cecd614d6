using System.Collections.Generic;
using System.Linq;
using Intersoft.Crosslight.Mobile;

namespace Intersoft.Crosslight.UI.Core
{
    /// <summary>
    /// A rectangle of the map given by its north-east and south-west corners.
    /// </summary>
    public class MapRectBounds
    {
        public MapRectBounds(LocationCoordinate northEast, LocationCoordinate southWest)
        {
            NorthEast = northEast;
            SouthWest = southWest;
        }

        public LocationCoordinate NorthEast { get; private set; }

        public LocationCoordinate SouthWest { get; private set; }

        public LocationCoordinate Center
        {
            get { return new LocationCoordinate((NorthEast.Latitude + SouthWest.Latitude) / 2, (NorthEast.Longitude + SouthWest.Longitude) / 2); }
        }

        /// <summary>
        /// Creates the smallest rectangle holding the coordinates, or null when there are none.
        /// </summary>
        public static MapRectBounds Create(List<LocationCoordinate> coordinates)
        {
            if (coordinates == null || coordinates.Count == 0)
                return null;

            return new MapRectBounds(new LocationCoordinate(coordinates.Max(c => c.Latitude), coordinates.Max(c => c.Longitude)),
                new LocationCoordinate(coordinates.Min(c => c.Latitude), coordinates.Min(c => c.Longitude)));
        }
    }
}
