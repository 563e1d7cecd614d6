// Stand-in for Apple's MapKit directions server (MKDirections, MKDirectionsRequest, MKRoute): it answers with the
// routes a caller registered that run from the request's source to its destination; replies arrive on the
// main-thread queue.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreLocation;
using Foundation;

namespace MapKit
{
    [Flags]
    public enum MKDirectionsTransportType : ulong
    {
        Automobile = 1, Walking = 2, Transit = 4, Any = 0x0FFFFFFF,
    }

    public class MKDirectionsRequest : NSObject
    {
        public MKMapItem Source { get; set; }
        public MKMapItem Destination { get; set; }
        public bool RequestsAlternateRoutes { get; set; }
        public MKDirectionsTransportType TransportType { get; set; } = MKDirectionsTransportType.Any;
    }

    public class MKRouteStep : NSObject
    {
        public string Instructions { get; set; }
        public double Distance { get; set; }
        public MKDirectionsTransportType TransportType { get; set; }
    }

    public class MKRoute : NSObject
    {
        public string Name { get; set; }
        public double Distance { get; set; }
        public double ExpectedTravelTime { get; set; }
        public MKDirectionsTransportType TransportType { get; set; }
        public MKPolyline Polyline { get; set; }
        public MKRouteStep[] Steps { get; set; } = new MKRouteStep[0];
    }

    public class MKDirectionsResponse : NSObject
    {
        public MKMapItem Source { get; internal set; }
        public MKMapItem Destination { get; internal set; }
        public MKRoute[] Routes { get; internal set; }
    }

    public delegate void MKDirectionsHandler(MKDirectionsResponse response, NSError error);

    public class MKDirections : NSObject
    {
        private const double Tolerance = 100;
        private readonly MKDirectionsRequest request;

        public MKDirections(MKDirectionsRequest request) { this.request = request; }

        /// <summary>
        /// The routes the directions server knows; a route runs from its polyline's first coordinate to its last.
        /// </summary>
        public static List<MKRoute> KnownRoutes { get; } = new List<MKRoute>();

        public void CalculateDirections(MKDirectionsHandler completionHandler)
        {
            var from = request.Source == null ? null : request.Source.Coordinate;
            var to = request.Destination == null ? null : request.Destination.Coordinate;
            // Routes come only from KnownRoutes, never from Apple's servers: a route counts when
            // its transport type overlaps the request's and its polyline's first and last
            // coordinates lie within Tolerance of the source and destination.
            var routes = from == null || to == null ? new MKRoute[0] : KnownRoutes.Where(r =>
                (r.TransportType & request.TransportType) != 0 && r.Polyline != null && r.Polyline.Coordinates.Length > 0 &&
                r.Polyline.Coordinates[0].DistanceTo(from.Value) <= Tolerance &&
                r.Polyline.Coordinates[r.Polyline.Coordinates.Length - 1].DistanceTo(to.Value) <= Tolerance).ToArray();
            if (!request.RequestsAlternateRoutes) routes = routes.Take(1).ToArray();

            MainThread.BeginInvoke(() =>
            {
                if (routes.Length == 0)
                    completionHandler(null, new NSError(new NSString("MKErrorDomain"), 5));
                else
                    completionHandler(new MKDirectionsResponse { Source = request.Source, Destination = request.Destination, Routes = routes }, null);
            });
        }
    }
}
