using System;

namespace Intersoft.Crosslight.Mobile
{
    /// <summary>
    /// Represents a result of a location request.
    /// </summary>
    public class LocationResult
    {
        private Location location;
        private Exception error;

        /// <summary>
        /// Initializes a new instance of LocationResult class.
        /// </summary>
        /// <param name="location">The location requested from device.</param>
        public LocationResult(Location location)
        {
            Location = location;
        }

        /// <summary>
        /// Initializes a new instance of LocationResult class.
        /// </summary>
        /// <param name="error">The <see cref="System.Exception"/> instance indicating a problem while trying to retrieve a location from device.</param>
        public LocationResult(Exception error)
        {
            Error = error;
        }

        /// <summary>
        /// Represents a requested location from a device.
        /// </summary>
        public Location Location {
            get { return location; }
            private set { location = value; }
        }

        /// <summary>
        /// An <see cref="System.Exception"/> instance indicating a problem while trying to retrieve a location from device.
        /// </summary>
        public Exception Error {
            get { return error; }
            private set { error = value; }
        }
    }
}
