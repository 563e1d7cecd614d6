/*
 * Opens the system Maps app at a placemark, at the current location, or with directions between
 * two placemarks. Navigate turns an integer zoom scale into a coordinate span using a fixed-size
 * Mercator pixel space: it converts the center to pixels, expands by the screen size times a power
 * of two, and converts the edges back to degrees. Placemarks are wrapped in XLPlacemark, and
 * Navigate also builds an address dictionary from the non-empty address fields.
 */
using System;
using System.Collections.Generic;

using AddressBook;
using CoreLocation;
using Foundation;
using MapKit;
using UIKit;
using Intersoft.Crosslight.Mobile;

namespace Intersoft.Crosslight.iOS.MobileServices
{
    public class MapService : IOSMobileComponentServiceBase, IMapService
    {
		// Offset of the world map center in points/pixels
		private const double MapOffsetInPoints = 268435456;
		// Radius of the world map in points/pixels
		private const double MapRadiusInPoints = 85445659.44705395;

        public override bool IsSupported()
        {
            return true;
        }

		/// <summary>
		/// Maps is centered on the placemark, and its span is derived from zoomScale by
		/// GetCoordinateSpan.
		/// </summary>
		public void Navigate(Placemark placemark, int zoomScale)
		{
			XLPlacemark xlMark = new XLPlacemark(placemark, CreateAddressDictionary(placemark.Address));
			MKMapItem item = new MKMapItem(xlMark) {
				Name = placemark.Name
			};

			MKLaunchOptions options = new MKLaunchOptions();
			CLLocationCoordinate2D destinationCenter = new CLLocationCoordinate2D(placemark.Location.Coordinate.Latitude, placemark.Location.Coordinate.Longitude);
			options.MapCenter = destinationCenter;
			options.MapSpan = GetCoordinateSpan(placemark.Location.Coordinate, zoomScale);

			MKMapItem.OpenMaps(new MKMapItem[] { item }, options);
		}

		public void NavigateToCurrentLocation()
		{
			MKMapItem.OpenMaps(new MKMapItem[] { MKMapItem.MapItemForCurrentLocation() }, null);
		}

        public void ShowDirections(Placemark from, Placemark destination, MapDirectionMode directionMode)
        {
			MKLaunchOptions options = new MKLaunchOptions();
            
			XLPlacemark xlSMark = new XLPlacemark(from, null);
            MKMapItem fromMark = new MKMapItem(xlSMark) {
                Name = from.Name
            };

			XLPlacemark xlDMark = new XLPlacemark(destination, null);
            MKMapItem destinationMark = new MKMapItem(xlDMark) {
                Name = destination.Name
            };

            // Any mode other than Driving becomes walking directions.
            if (directionMode == MapDirectionMode.Driving)
                options.DirectionsMode = MKDirectionsMode.Driving;
            else
                options.DirectionsMode = MKDirectionsMode.Walking;

            MKMapItem.OpenMaps(new MKMapItem[] { fromMark, destinationMark }, options);
        }

		/// <summary>
		/// Returns null for a null address. Keys and values are appended in step so that
		/// FromObjectsAndKeys pairs them by index, and if every field is empty the dictionary is
		/// empty.
		/// </summary>
		private NSDictionary CreateAddressDictionary(PlacemarkAddress address)
		{
			if (address == null) return null;

			List<NSObject> keys = new List<NSObject>();
			List<NSObject> values = new List<NSObject>();

			if (!string.IsNullOrEmpty(address.Street))
			{
				keys.Add(ABPersonAddressKey.Street);
				values.Add(new NSString(address.Street));
			}
			if (!string.IsNullOrEmpty(address.State))
			{
				keys.Add(ABPersonAddressKey.State);
				values.Add(new NSString(address.State));
			}
			if (!string.IsNullOrEmpty(address.Zip))
			{
				keys.Add(ABPersonAddressKey.Zip);
				values.Add(new NSString(address.Zip));
			}
			if (!string.IsNullOrEmpty(address.City))
			{
				keys.Add(ABPersonAddressKey.City);
				values.Add(new NSString(address.City));
			}
			if (!string.IsNullOrEmpty(address.Country))
			{
				keys.Add(ABPersonAddressKey.Country);
				values.Add(new NSString(address.Country));
			}

			return NSDictionary.FromObjectsAndKeys(values.ToArray(), keys.ToArray());
		}

		private double LongitudeToPixelSpaceX(double longitude)
		{
			// Longitude 0 maps to the offset; each degree adds the radius times pi/180.
			return Math.Round(MapOffsetInPoints + MapRadiusInPoints * longitude * Math.PI / 180.0);
		}

		private double LatitudeToPixelSpaceY(double latitude)
		{
			// The Mercator projection puts northern latitudes at smaller Y; latitude 0 gives
			// exactly the offset.
			return Math.Round(MapOffsetInPoints - MapRadiusInPoints * Math.Log((1.0 + Math.Sin(latitude * Math.PI / 180.0)) / (1.0 - Math.Sin(latitude * Math.PI / 180.0))) / 2.0);
		}

		private double PixelSpaceXToLongitude(double pixelX)
		{
			double longitude = ((Math.Round(pixelX) - MapOffsetInPoints) / MapRadiusInPoints) * 180.0 / Math.PI;
			return longitude;
		}

		private double PixelSpaceYToLatitude(double pixelY)
		{
			return (Math.PI / 2.0 - 2.0 * Math.Atan(Math.Exp((Math.Round(pixelY) - MapOffsetInPoints) / MapRadiusInPoints))) * 180.0 / Math.PI;
		}

		private MKCoordinateSpan GetCoordinateSpan(LocationCoordinate centerCoordinate, int zoomLevel) 
		{
			// The exponent is 2^(20 - zoomLevel), so a zoom of 20 makes the visible map exactly
			// one screen in pixel space, and each step lower doubles it. For example, 15 gives 32.
			int targetZoomLevel = 20 - zoomLevel;

			// Convert center coordinate to pixel space
			double centerPixelX = LongitudeToPixelSpaceX(centerCoordinate.Longitude);
			double centerPixelY = LatitudeToPixelSpaceY(centerCoordinate.Latitude);

			// Determine the scale value from the zoom level
			double zoomExponent = Math.Pow(2.0, targetZoomLevel);

			// Screen bounds are in points, so the span depends on the device's screen size in
			// points.
			CoreGraphics.CGSize screenSize = UIScreen.MainScreen.Bounds.Size;

			double mapSizeInPixelsWidth = screenSize.Width * zoomExponent;
			double mapSizeInPixelsHeight = screenSize.Height * zoomExponent;
            
            // Use the zoom level to compute the distance from the center
            // of the map view to its edge in pixels.
			double halfMapWidthInPixels = mapSizeInPixelsWidth / 2.0;
			double halfMapHeightInPixels = mapSizeInPixelsHeight / 2.0;

			// Find the pixels representing the upper-left and 
			// lower-right corners of the zoom area.
			double leftEdgePixel = centerPixelX - halfMapWidthInPixels;
			double rightEdgePixel = centerPixelX + halfMapWidthInPixels;
			double topEdgePixel = centerPixelY - halfMapHeightInPixels;
			double bottomEdgePixel = centerPixelY + halfMapHeightInPixels;

			// Convert the pixel coordinates back to geographic coordinates
			double minLatitude = PixelSpaceXToLongitude(leftEdgePixel);
			// Both edges pass through the X-to-longitude conversion, so this difference is the
			// longitude span despite the variable names. A 320-point-wide screen at zoom 20 gives
			// about 0.00021 degrees.
			double maxLatitude = PixelSpaceXToLongitude(rightEdgePixel);

			double longitudeDelta = maxLatitude - minLatitude;

			double minLongitude = PixelSpaceYToLatitude(topEdgePixel);
			double maxLongitude = PixelSpaceYToLatitude(bottomEdgePixel);

			// The top edge has the smaller Y and therefore the larger latitude, so the raw
			// difference is negative and is negated to give a positive span.
			double latitudeDelta = -1.0 * (maxLongitude - minLongitude);

			return new MKCoordinateSpan(latitudeDelta, longitudeDelta);
		}
    }
}
