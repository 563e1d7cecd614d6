/*
 * Determines the navigation mode from a given navigation parameter.
 */
namespace Intersoft.Crosslight
{
    public interface INavigationContext
    {
        void DetermineNavigationMode(NavigationParameter parameter);
    }
}
