namespace Intersoft.Crosslight.UI.Core
{
    /// <summary>
    /// Says which part of the map shows: a rectangle (by default the markers' bounds), fitted with padding when
    /// <see cref="ZoomLevel"/> is -1, else centred with a span of <see cref="ZoomLevel"/> degrees.
    /// </summary>
    public class CameraSettings
    {
        public CameraSettings()
        {
            ZoomLevel = -1;
        }

        public MapRectBounds Rect { get; set; }

        public float Padding { get; set; }

        public double ZoomLevel { get; set; }
    }
}
