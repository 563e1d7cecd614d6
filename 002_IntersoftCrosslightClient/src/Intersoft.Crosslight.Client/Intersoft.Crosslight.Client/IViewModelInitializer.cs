/*
 * Receives the view model that an object should use.
 */
namespace Intersoft.Crosslight
{
    public interface IViewModelInitializer
    {
        void SetViewModel(IViewModel viewModel);
    }
}
