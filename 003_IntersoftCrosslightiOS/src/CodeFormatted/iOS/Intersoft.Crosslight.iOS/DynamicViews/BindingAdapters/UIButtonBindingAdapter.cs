/*
 * Binds a UIButton's title, selected or checked state, and command, on top of the shared control
 * properties. When DisableCommandAutoRequery is false, setting Command registers the button with
 * CommandManager and recomputes Enabled. A later CommandParameter change also recomputes it. A
 * TouchUpInside handler is attached for the Command binding. It can dismiss the keyboard, then
 * executes the command, then toggles the checked state back to a two-way IsChecked binding. Detach
 * undoes the event hook and the registration.
 */
using System;

using Intersoft.Crosslight.Drawing;

using UIKit;
using Foundation;


namespace Intersoft.Crosslight.iOS
{
    public class UIButtonBindingAdapter : ControlBindingAdapterBase<UIButton>, ICommandBindingAdapter
    {
        public UIButtonBindingAdapter()
        {
            this.AddSupportedProperty(BindableProperties.TextProperty);
            this.AddSupportedProperty(BindableProperties.CommandProperty);
            this.AddSupportedProperty(BindableProperties.CommandParameterProperty);
            // Checked and selected both support two-way binding but drive the same
            // UIButton.Selected flag.
            this.AddSupportedProperty(BindableProperties.IsCheckedProperty, supportTwoWayBinding: true);
            this.AddSupportedProperty(BindableProperties.IsSelectedProperty, supportTwoWayBinding: true);
        }

        void ICommandBindingAdapter.OnCommandCanExecuteChanged(System.Windows.Input.ICommand command)
        {
            var views = CommandManager.GetViews(command);

            foreach (var item in views)
            {
                var view = item as UIButton;
                (this as ICommandBindingAdapter).OnViewCanExecuteChanged(command, view);
            }
        }

        void ICommandBindingAdapter.OnViewCanExecuteChanged(System.Windows.Input.ICommand command, object view)
        {
            var button = view as UIButton;

            if (button != null)
            {
                var commandParameter = button.GetPropertyValue(BindableProperties.CommandParameterProperty);

                if (command != null)
                    button.Enabled = command.CanExecute(commandParameter);
                else
                    button.Enabled = true;
            }
        }

        public override void Attach(UIButton obj, BindingContext context)
        {
            if (context.Property == BindableProperties.CommandProperty)
            {
                obj.TouchUpInside += OnClick;
            }
        }

        public override void SetValue(UIButton obj, BindableProperty property, object value)
        {
            // The flag is read once and governs both the Command branch and the parameter refresh
            // after base.SetValue. When it is true, the button is never registered with
            // CommandManager and Enabled is left alone.
            var disableCommandAutoRequery = obj.GetPropertyValue<bool>(BindableProperties.DisableCommandAutoRequeryProperty);
            if (property == BindableProperties.CommandProperty)
            {
                if (!disableCommandAutoRequery)
                {
                    var currentValue = obj.GetPropertyValue<System.Windows.Input.ICommand>(property);

                    // This is a reference comparison: re-setting the same command skips
                    // unregistering, re-registering and the Enabled refresh.
                    if (currentValue != value)
                    {
                        if (currentValue != null)
                            CommandManager.UnregisterCommand(currentValue, obj);

                        if (value != null)
                            CommandManager.RegisterCommand((System.Windows.Input.ICommand)value, obj);

                        (this as ICommandBindingAdapter).OnViewCanExecuteChanged((System.Windows.Input.ICommand)value, obj);
                    }
                }
            }
            else if (property == BindableProperties.TextProperty)
            {
                // A null title becomes an empty string, and the title is set only for the Normal
                // control state.
                if (value == null)
                    value = String.Empty;

                obj.SetTitle(value.ToString(), UIControlState.Normal);
            }
            else if (property == BindableProperties.IsSelectedProperty || property == BindableProperties.IsCheckedProperty)
            {
                // Both IsSelected and IsChecked write Selected, so whichever was set last wins,
                // and non-boolean values are ignored.
                if (value is bool)
                    obj.Selected = (bool)value;
            }

            base.SetValue(obj, property, value);

            // This refresh runs after base.SetValue, so CanExecute is re-evaluated once the base
            // has handled the new parameter. It is skipped while no command is bound.
            if (property == BindableProperties.CommandParameterProperty && !disableCommandAutoRequery)
            {
                var command = obj.GetPropertyValue<System.Windows.Input.ICommand>(BindableProperties.CommandProperty);

                if (command != null)
                    (this as ICommandBindingAdapter).OnViewCanExecuteChanged(command, obj);
            }
        }

        public override void Detach(UIButton obj, BindingContext context)
        {
            if (context.Property == BindableProperties.CommandProperty)
            {
                obj.TouchUpInside -= OnClick;

                // Unregistering on detach keeps CommandManager from refreshing a button whose
                // command binding is gone.
                var currentValue = obj.GetPropertyValue<System.Windows.Input.ICommand>(BindableProperties.CommandProperty);

                if (currentValue != null)
                    CommandManager.UnregisterCommand(currentValue, obj);
            }

            base.Detach(obj, context);
        }

        private static void OnClick(object sender, EventArgs e)
        {
            // With HideKeyboardOnReturn set, the first responder in the button's view controller
            // resigns before the command runs.
            var autoHideKeyboard = sender.GetPropertyValue<bool>(BindableProperties.HideKeyboardOnReturnProperty);

            if (autoHideKeyboard)
            {
                var viewController = (sender as UIView).GetViewController();

                if (viewController != null)
                {
                    var resp = viewController.View.GetFirstResponder();

                    if (resp != null)
                        resp.ResignFirstResponder();
                }
            }

            var button = sender as UIButton;

            var command = sender.GetPropertyValue<System.Windows.Input.ICommand>(BindableProperties.CommandProperty);
            var commandParameter = sender.GetPropertyValue(BindableProperties.CommandParameterProperty);

            // Selected is captured before Execute, so the toggle below works from the state at the
            // moment of the tap.
            var selected = button.Selected;

            if (command != null && command.CanExecute(commandParameter))
            {
                // LastCommandInitiator points at this button only for the duration of Execute.
                CommandManager.LastCommandInitiator = sender;
                command.Execute(commandParameter);
                CommandManager.LastCommandInitiator = null;
            }

            var context = BindingManager.GetBindingContext(sender, BindableProperties.IsCheckedProperty);

            // The toggle happens only for a two-way IsChecked binding, and it runs even when no
            // command is bound or CanExecute returned false.
            if (context != null && context.Binding.Mode == BindingMode.TwoWay)
            {
                // Example: if the button was unselected at the tap, it becomes selected, and true
                // is pushed to the IsChecked source, replacing any Selected change the command
                // made.
                button.Selected = !selected;
                BindingAdapterBase<UIButton>.UpdateSource(button, BindableProperties.IsCheckedProperty, button.Selected);
            }
        }
    }
}
