using Intersoft.Crosslight.Mobile;

namespace Intersoft.Crosslight.UI.Core
{
    /// <summary>
    /// The argument of a map's create-marker command: where the map was long-pressed.
    /// </summary>
    public class CreateMarkerCommandArgs
    {
        public LocationCoordinate Position { get; set; }
    }

    /// <summary>
    /// The argument of a map's marker-navigate command: the item of the marker whose callout was tapped.
    /// </summary>
    public class MarkerNavigateCommandArgs
    {
        public MarkerNavigateCommandArgs(object marker)
        {
            Marker = marker;
        }

        public object Marker { get; private set; }
    }
}
