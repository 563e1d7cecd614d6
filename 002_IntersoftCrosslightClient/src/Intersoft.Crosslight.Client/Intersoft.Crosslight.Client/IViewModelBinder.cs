/*
 * Binds a model into a view model. The typed interface adds a strongly typed PerformBinding, so
 * implementers supply both overloads.
 */
namespace Intersoft.Crosslight
{
    public interface IViewModelBinder
    {
        void PerformBinding(IViewModel viewModel, object model);
    }

    public interface IViewModelBinder<TViewModel, TModel> : IViewModelBinder where TViewModel : class, IViewModel where TModel : class
    {
        void PerformBinding(TViewModel viewModel, TModel model);
    }
}
