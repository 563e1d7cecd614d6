/*
 * Holds one device location fix as settable values: the coordinate, altitude, course, speed, both
 * accuracies and the timestamp.
 */
using System;

namespace Intersoft.Crosslight.Mobile
{
    /// <summary>
    /// Represents a location reported by the device.
    /// </summary>
    public class Location
    {
        public LocationCoordinate Coordinate { get; set; }

        public double Altitude { get; set; }

        public double Course { get; set; }

        public double HorizontalAccuracy { get; set; }

        public double VerticalAccuracy { get; set; }

        public double Speed { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
