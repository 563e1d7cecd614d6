// Stand-in for Apple's MapKit geometry (MKCoordinateSpan, MKCoordinateRegion, MKMapPoint, MKMapRect): map points
// are on a Web-Mercator world of 2^28 points a side, as Apple's are.
using System;
using CoreLocation;

namespace MapKit
{
    public struct MKCoordinateSpan
    {
        public double LatitudeDelta;
        public double LongitudeDelta;

        public MKCoordinateSpan(double latitudeDelta, double longitudeDelta) { LatitudeDelta = latitudeDelta; LongitudeDelta = longitudeDelta; }
    }

    public struct MKCoordinateRegion
    {
        public CLLocationCoordinate2D Center;
        public MKCoordinateSpan Span;

        public MKCoordinateRegion(CLLocationCoordinate2D center, MKCoordinateSpan span) { Center = center; Span = span; }
    }

    public struct MKMapPoint
    {
        internal const double WorldSize = 268435456;

        public double X;
        public double Y;

        public MKMapPoint(double x, double y) { X = x; Y = y; }

        public static MKMapPoint FromCoordinate(CLLocationCoordinate2D coordinate)
        {
            var lat = coordinate.Latitude * Math.PI / 180;
            return new MKMapPoint((coordinate.Longitude + 180) / 360 * WorldSize, (1 - Math.Log(Math.Tan(lat) + 1 / Math.Cos(lat)) / Math.PI) / 2 * WorldSize);
        }

        public CLLocationCoordinate2D ToCoordinate()
        {
            return new CLLocationCoordinate2D(Math.Atan(Math.Sinh(Math.PI * (1 - 2 * Y / WorldSize))) * 180 / Math.PI, X / WorldSize * 360 - 180);
        }
    }

    public struct MKMapRect
    {
        public double X, Y, Width, Height;

        public MKMapRect(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }

        public static MKMapRect Union(MKMapRect a, MKMapRect b)
        {
            double x = Math.Min(a.X, b.X), y = Math.Min(a.Y, b.Y);
            return new MKMapRect(x, y, Math.Max(a.X + a.Width, b.X + b.Width) - x, Math.Max(a.Y + a.Height, b.Y + b.Height) - y);
        }
    }
}
