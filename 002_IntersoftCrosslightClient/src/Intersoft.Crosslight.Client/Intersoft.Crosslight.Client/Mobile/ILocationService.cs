/*
 * Location lookups that return through callbacks: the current position at a desired accuracy, a
 * placemark from an address, and placemarks for a location. A separate in-range check by radius
 * runs synchronously.
 */
using System;
using System.Collections.Generic;

namespace Intersoft.Crosslight.Mobile
{
    public interface ILocationService : IMobileComponentService
    {
        void GetCurrentLocation(double desiredAccuracy, Action<LocationResult> resultCallback);

        void GetPlacemark(PlacemarkAddress address, Action<PlacemarkResult> resultCallback);

        void GetPlacemarks(Location location, Action<IList<PlacemarkResult>> resultCallback);

        bool IsLocationInRange(LocationCoordinate sourcelocation, LocationCoordinate targetLocation, double radius);
    }
}
