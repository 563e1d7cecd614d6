/*
 * Wraps the outcome of a placemark lookup as either a Placemark or an Exception, each supplied
 * through its own constructor and read-only afterwards. The other property stays null, so callers
 * tell the cases apart by testing Error or Placemark.
 */
using System;

namespace Intersoft.Crosslight.Mobile
{

        public class PlacemarkResult
        {
                /// <summary>
                /// A null placemark passed here leaves both properties null.
                /// </summary>
                public PlacemarkResult(Placemark placemark)
                {
                        Placemark = placemark;
                }

                public PlacemarkResult(Exception error)
                {
                        Error = error;
                }

                private Placemark placemark;
                public Placemark Placemark
                {
                        get
                        {
                                return this.placemark;
                        }
                        private set
                        {
                                this.placemark = value;
                        }
                }

                private Exception error;
                public Exception Error
                {
                        get
                        {
                                return this.error;
                        }
                        private set
                        {
                                this.error = value;
                        }
                }
        }
}
