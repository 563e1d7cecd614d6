/*
 * Navigation participant that exposes its navigation service, a navigated callback and a bool
 * ShouldNavigate check.
 */
namespace Intersoft.Crosslight
{
    public interface INavigable
    {
        INavigationService NavigationService { get; }

        void Navigated(NavigatedParameter parameter);

        bool ShouldNavigate(NavigationTarget target);
    }
}
