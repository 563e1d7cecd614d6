/*
 * Makes a UIButton act as a bound item: a tap runs its bound command and, when IsChecked is bound
 * two-way, flips the button's selected state and writes it to the data context. Attach stores the
 * binding list on the view, which the tap handler reads back and Detach clears.
 */
namespace Intersoft.Crosslight.iOS
{
    using System.Linq;
    using System.Windows.Input;

    using Foundation;
    using UIKit;
    using System.Collections.Generic;

    public class UIButtonItemBindingAdapter : IItemBindingAdapter
    {
        public bool Attach(object view, IViewModel viewModel, object model, IEnumerable<BindingContext> bindingList)
        {
            var viewElement = view as UIButton;

            viewElement.SetPropertyValue(BindableProperties.DisableCommandAutoRequeryProperty, true);
            viewElement.TouchUpInside += HandleTouchUpInside;

            // One handler serves every button, so each button's bindings are kept on the view
            // itself.
            viewElement.SetPropertyValue("BindingList", bindingList);

            return true;
        }

        private void HandleTouchUpInside(object sender, System.EventArgs e)
        {
            var command = sender.GetPropertyValue<ICommand>(BindableProperties.CommandProperty);
            var parameter = sender.GetPropertyValue(BindableProperties.CommandParameterProperty);

            var button = sender as UIButton;
            var bindingList = button.GetPropertyValue("BindingList") as IEnumerable<BindingContext>;

            if (command != null && command.CanExecute(parameter))
            {
                // Set only while the command executes, so the command can see which view fired it.
                CommandManager.LastCommandInitiator = sender;
                command.Execute(parameter);
                CommandManager.LastCommandInitiator = null;
            }

            // Runs even when the command is null or cannot execute.
            var isCheckedBinding = bindingList.FirstOrDefault(o => o.Property == BindableProperties.IsCheckedProperty);
            if (isCheckedBinding != null && isCheckedBinding.Binding.Mode == BindingMode.TwoWay)
            {
                var viewModel = sender.GetPropertyValue(BindableProperties.DataContextProperty);

                // For example, Selected false becomes true, and true is written to the bound path.
                button.Selected = !button.Selected;
                viewModel.SetPropertyPathValue(isCheckedBinding.Binding.Path, button.Selected);
            }
        }

        public void Detach(object view)
        {
            var viewElement = view as UIButton;
            viewElement.TouchUpInside -= HandleTouchUpInside;

            ManagedPropertyBag.ClearValue(ManagedPropertyBag.GetCode(viewElement), "BindingList");
        }
    }
}
