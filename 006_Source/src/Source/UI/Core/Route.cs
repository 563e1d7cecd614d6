using System;
using System.Collections.Generic;

namespace Intersoft.Crosslight.UI.Core
{
    /// <summary>
    /// A route the map found for a <see cref="DirectionsMetadata"/>, with its steps.
    /// </summary>
    public class Route
    {
        public string Summary { get; set; }

        public double Distance { get; set; }

        public TimeSpan Duration { get; set; }

        public List<Step> Steps { get; set; }
    }

    /// <summary>
    /// One instruction of a <see cref="Route"/>.
    /// </summary>
    public class Step
    {
        public string Instructions { get; set; }

        public double Distance { get; set; }

        public TravelMode TravelMode { get; set; }
    }
}
