/*
 * Wraps iOS Core Location to provide one-shot position fixes, radius checks, and forward and
 * reverse geocoding, and converts Core Location types into the cross-platform Mobile types.
 * GetCurrentLocation creates a fresh CLLocationManager and hands the caller's callback to the
 * private LocationDelegate. The delegate reports the first non-empty update or a failure, then
 * stops and disposes the manager. The geocoding methods create a CLGeocoder for each call and
 * deliver results asynchronously through the callback. CreatePlacemark and ConvertString turn a
 * forward-geocoded CLPlacemark into a Mobile.Placemark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreLocation;
using AddressBook;
using Foundation;

namespace Intersoft.Crosslight.iOS.MobileServices
{
    /// <summary>
    /// Represents the service that provides location info details about the hosting OS.
    /// </summary>
    public class LocationService : IOSMobileComponentServiceBase, Mobile.ILocationService
    {
        /// <summary>
        /// Keeps the manager from the most recent request referenced while updates are pending.
        /// Each GetCurrentLocation call replaces it, so the field only ever points at the latest
        /// request.
        /// </summary>
        private CLLocationManager currentLocationManager;

        /// <summary>
        /// When implemented, represents a value indicating whether the underlying service is supported in the current OS.
        /// </summary>
        public override bool IsSupported()
        {
            // Counts as supported whenever location services are switched on and the authorization
            // status is anything other than Denied, so NotDetermined and Restricted still return
            // true.
            return CLLocationManager.LocationServicesEnabled && CLLocationManager.Status != CLAuthorizationStatus.Denied;
        }

        /// <summary>
        /// Requests the GPS coordinates of the device in the background and returns the result. 
        /// </summary>
        /// <param name="desiredAccuracy">The desired accuracy in meters. If set to a negative value the default accuracy (best accuracy) is kept.</param>
        /// <param name="resultCallback">The request callback.</param>
        public void GetCurrentLocation(double desiredAccuracy, Action<Mobile.LocationResult> resultCallback)
        {
            currentLocationManager = new CLLocationManager();

            // A negative value skips the assignment, so the new manager keeps its initial
            // accuracy. For example, -1 keeps the default, 0 is applied as is, and 100 asks for
            // roughly 100 meters.
            if (desiredAccuracy >= 0)
            {
                currentLocationManager.DesiredAccuracy = desiredAccuracy;
            }

            // Stops the system from pausing updates on its own before a fix is delivered.
            currentLocationManager.PausesLocationUpdatesAutomatically = false;
            // The delegate must be attached before updates start, so that the first update reaches
            // the callback.
            currentLocationManager.Delegate = new LocationDelegate(resultCallback);
            currentLocationManager.StartUpdatingLocation();
        }

        /// <summary>
        /// Determines whether the specified target location is within the specified radius of the source location.
        /// </summary>
        /// <param name="sourcelocation">The source location.</param>
        /// <param name="targetLocation">The target location.</param>
        /// <param name="radius">The radius in meters.</param>
        public bool IsLocationInRange(Mobile.LocationCoordinate sourcelocation, Mobile.LocationCoordinate targetLocation, double radius)
        {
            // Builds a circular region of radius meters centred on the source point. The
            // identifier string only labels the region object, and the containment test on the
            // next line does the range check.
            var circularRegion = new CLCircularRegion(new CLLocationCoordinate2D(sourcelocation.Latitude, sourcelocation.Longitude), radius, "Default");

            return circularRegion.ContainsCoordinate(new CLLocationCoordinate2D(targetLocation.Latitude, targetLocation.Longitude));
        }

        /// <summary>
        /// Forward-geocodes the text produced by address.ToString() and reports only the first
        /// placemark returned. A null callback is skipped, but the geocoder is still disposed.
        /// </summary>
        public void GetPlacemark(Mobile.PlacemarkAddress address, Action<Mobile.PlacemarkResult> resultCallback)
        {
            CLGeocoder geoCoder = new CLGeocoder();

            geoCoder.GeocodeAddress(address.ToString(), (placemarks, error) =>
            {
                if (resultCallback != null)
                {
                    if (error != null)
                    {
                        resultCallback(new Mobile.PlacemarkResult(new Exception(error.LocalizedDescription)));
                    }
                    else
                    {
                        resultCallback(new Mobile.PlacemarkResult(CreatePlacemark(placemarks[0])));
                    }
                }

                // Disposing inside the completion handler releases the geocoder only after the
                // result has been handled.
                geoCoder.Dispose();
            });
        }

        /// <summary>
        /// Reverse-geocodes a location and always passes the callback a list. On success the list
        /// holds one result per returned placemark. On error it holds a single result that wraps
        /// the error description in an Exception.
        /// </summary>
        public void GetPlacemarks(Mobile.Location location, Action<IList<Mobile.PlacemarkResult>> resultCallback)
        {
            CLLocation loc = new CLLocation(location.Coordinate.Latitude, location.Coordinate.Longitude);
            CLGeocoder geoCoder = new CLGeocoder();

            geoCoder.ReverseGeocodeLocation(loc, (placemarks, error) =>
            {

                if (error == null)
                {
                    List<Mobile.PlacemarkResult> results = new List<Mobile.PlacemarkResult>();

                    foreach (var placemark in placemarks)
                    {
                        // Joins the house number and street name, for example "12" and "Main St"
                        // give "12 Main St". A null part concatenates as empty, leaving a leading
                        // or trailing space.
                        string street = placemark.SubThoroughfare + " " + placemark.Thoroughfare;
                        Mobile.PlacemarkAddress address = new Mobile.PlacemarkAddress(street, placemark.AdministrativeArea, placemark.PostalCode, placemark.Locality, placemark.Country);
                        // The placemark's location is the queried location, not a position
                        // reported by the geocoder.
                        Mobile.Placemark placemarkResult = new Mobile.Placemark(location, address, placemark.Name);
                        placemarkResult.AdministrativeArea = placemark.AdministrativeArea;
                        placemarkResult.CountryCode = placemark.IsoCountryCode;
                        placemarkResult.Locality = placemark.Locality;
                        // The region is centred on the queried coordinate with a radius of 0, and
                        // it is named after the placemark.
                        placemarkResult.Region = new Mobile.LocationRegion() { Center = location.Coordinate, Name = placemark.Name, Radius = 0 };
                        placemarkResult.SubAdministrativeArea = placemark.SubAdministrativeArea;
                        placemarkResult.SubLocality = placemark.SubLocality;
                        placemarkResult.SubThoroughfare = placemark.SubThoroughfare;
                        placemarkResult.Thoroughfare = placemark.Thoroughfare;

                        Mobile.PlacemarkResult result = new Mobile.PlacemarkResult(placemarkResult);
                        results.Add(result);
                    }

                    resultCallback(results);
                }
                else
                {
                    List<Mobile.PlacemarkResult> results = new List<Mobile.PlacemarkResult>();
                    results.Add(new Mobile.PlacemarkResult(new Exception(error.LocalizedDescription)));

                    resultCallback(results);
                }

            });
        }

        /// <summary>
        /// Builds the Mobile.Placemark from the CLPlacemark's own location, address dictionary and
        /// region. Unlike the reverse-geocoding path, it leaves CountryCode unset.
        /// </summary>
        private Mobile.Placemark CreatePlacemark(CLPlacemark placemark)
        {
            Mobile.Location location = new Mobile.Location
            {
                Altitude = placemark.Location.Altitude,
                Coordinate = new Mobile.LocationCoordinate(placemark.Location.Coordinate.Latitude, placemark.Location.Coordinate.Longitude),
                Course = placemark.Location.Course,
                HorizontalAccuracy = placemark.Location.HorizontalAccuracy,
                Speed = placemark.Location.Speed,
                Timestamp = placemark.Location.Timestamp.ToDateTime(),
                VerticalAccuracy = placemark.Location.VerticalAccuracy
            };

            // Reads each address part from the address dictionary by its address-book key. A
            // missing key yields null through ConvertString.
            Mobile.PlacemarkAddress address = new Mobile.PlacemarkAddress()
            {
                Street = ConvertString(placemark.AddressDictionary.ObjectForKey(ABPersonAddressKey.Street)),
                State = ConvertString(placemark.AddressDictionary.ObjectForKey(ABPersonAddressKey.State)),
                Zip = ConvertString(placemark.AddressDictionary.ObjectForKey(ABPersonAddressKey.Zip)),
                City = ConvertString(placemark.AddressDictionary.ObjectForKey(ABPersonAddressKey.City)),
                Country = ConvertString(placemark.AddressDictionary.ObjectForKey(ABPersonAddressKey.Country))
            };

            Mobile.Placemark result = new Mobile.Placemark(location, address, placemark.Name)
            {
                AdministrativeArea = placemark.AdministrativeArea,
                Locality = placemark.Locality,
                SubAdministrativeArea = placemark.SubAdministrativeArea,
                SubLocality = placemark.SubLocality,
                SubThoroughfare = placemark.SubThoroughfare,
                Thoroughfare = placemark.Thoroughfare,
            };

            result.Region = new Mobile.LocationRegion()
            {
                Center = new Mobile.LocationCoordinate(placemark.Region.Center.Latitude, placemark.Region.Center.Longitude),
                Name = placemark.Region.Identifier,
                Radius = placemark.Region.Radius

            };

            return result;
        }

        /// <summary>
        /// Returns the value's string form, or null when the dictionary had no entry.
        /// </summary>
        private string ConvertString(NSObject obj)
        {
            return obj != null ? obj.ToString() : null;
        }

        /// <summary>
        /// Holds the caller's callback for a single location request and tears down the manager
        /// after the first outcome.
        /// </summary>
        private class LocationDelegate : CLLocationManagerDelegate
        {
            Action<Mobile.LocationResult> resultCallback;

            public LocationDelegate(Action<Mobile.LocationResult> resultCallback)
            {
                this.resultCallback = resultCallback;
            }

            public override void LocationsUpdated(CLLocationManager manager, CLLocation[] locations)
            {
                // An empty batch is ignored, so the manager keeps running until a non-empty update
                // or a failure arrives.
                if (locations.Length == 0)
                {
                    return;
                }

                if (resultCallback != null)
                {
                    // Core Location orders the batch oldest to newest, so the last entry is the
                    // most recent fix.
                    CLLocation newLocation = locations.Last();

                    Mobile.Location location = new Mobile.Location()
                    {
                        Altitude = newLocation.Altitude,
                        Course = newLocation.Course,
                        HorizontalAccuracy = newLocation.HorizontalAccuracy,
                        Speed = newLocation.Speed,
                        Timestamp = newLocation.Timestamp.ToDateTime(),
                        VerticalAccuracy = newLocation.VerticalAccuracy
                    };

                    // The coordinate is copied only when it is valid. Otherwise the result's
                    // Coordinate keeps its default value.
                    if (newLocation.Coordinate.IsValid())
                    {
                        location.Coordinate = new Mobile.LocationCoordinate(newLocation.Coordinate.Latitude, newLocation.Coordinate.Longitude);
                    }

                    resultCallback(new Mobile.LocationResult(location));
                }


                // Stopping and disposing after the first delivered batch makes each request
                // produce one result. Clearing the callback prevents any later delegate call from
                // invoking it again.
                manager.StopUpdatingLocation();
                manager.Dispose();
                manager = null;
                resultCallback = null;
            }

            /// <summary>
            /// Wraps the localized error text in an Exception for the callback, then performs the
            /// same teardown as a successful update.
            /// </summary>
            public override void Failed(CLLocationManager manager, Foundation.NSError error)
            {
                if (resultCallback != null)
                {
                    resultCallback(new Mobile.LocationResult(new Exception(error.LocalizedDescription)));
                }

                manager.StopUpdatingLocation();
                manager.Dispose();
                manager = null;
                resultCallback = null;
            }
        }
    }
}
