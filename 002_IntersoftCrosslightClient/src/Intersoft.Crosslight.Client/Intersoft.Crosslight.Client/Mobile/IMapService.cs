/*
 * Map navigation to a placemark at an int zoom scale or to the current location, or directions
 * between two placemarks.
 */
namespace Intersoft.Crosslight.Mobile
{
    public interface IMapService : IMobileComponentService
    {
        void Navigate(Placemark placemark, int zoomScale);

        void NavigateToCurrentLocation();

        void ShowDirections(Placemark from, Placemark destination, MapDirectionMode directionMode);
    }
}
