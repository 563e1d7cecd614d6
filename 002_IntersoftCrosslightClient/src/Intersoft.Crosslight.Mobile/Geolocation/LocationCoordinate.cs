/*
 * Holds a latitude and longitude pair that is fixed by the constructor through private setters;
 * although the class derives from FrameworkModel, its setters raise no change notification.
 */
namespace Intersoft.Crosslight.Mobile
{
        public class LocationCoordinate : FrameworkModel
        {
                /// <summary>
                /// No range check is made, so any double, including NaN or values beyond the usual
                /// latitude and longitude bounds, is stored as given.
                /// </summary>
                public LocationCoordinate( double latitude, double longitude )
                {
                        Latitude = latitude;
                        Longitude = longitude;
                }

                private double latitude;
                public double Latitude
                {
                        get
                        {
                                return this.latitude;
                        }
                        // Private, so a coordinate cannot be moved from outside; callers wanting
                        // another point create a new instance.
                        private set
                        {
                                this.latitude = value;
                        }
                }

                private double longitude;
                public double Longitude
                {
                        get
                        {
                                return this.longitude;
                        }
                        private set
                        {
                                this.longitude = value;
                        }
                }
        }
}
