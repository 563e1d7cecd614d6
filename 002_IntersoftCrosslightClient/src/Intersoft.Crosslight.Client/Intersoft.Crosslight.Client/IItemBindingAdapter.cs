/*
 * Binds a view to a view model, a model and binding contexts; Attach returns a bool, and Detach
 * takes only the view.
 */
using System.Collections.Generic;

namespace Intersoft.Crosslight
{
    public interface IItemBindingAdapter
    {
        bool Attach(object view, IViewModel viewModel, object model, IEnumerable<BindingContext> bindingContexts);

        void Detach(object view);
    }
}
