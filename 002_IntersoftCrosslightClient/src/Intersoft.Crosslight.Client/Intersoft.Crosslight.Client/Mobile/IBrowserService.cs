/*
 * Mobile component service that navigates to a URL string.
 */
namespace Intersoft.Crosslight.Mobile
{
    public interface IBrowserService : IMobileComponentService
    {
        void Navigate(string url);
    }
}
