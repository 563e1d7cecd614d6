/*
 * Finds named elements, either untyped or as T, and receives the dismissal result.
 */
namespace Intersoft.Crosslight
{
    public interface IViewContext : ISupportViewModel
    {
        object FindName(string name);

        T FindName<T>(string name) where T : class;

        void OnViewDismissed(NavigationResult result);
    }
}
