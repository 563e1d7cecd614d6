/*
 * Binds a UIBarButtonItem's title and command. Setting Command moves the item's registration in
 * CommandManager from the old command to the new one, then sets Enabled from CanExecute with the
 * bound parameter. CommandManager can later call OnCommandCanExecuteChanged, which refreshes every
 * view registered for that command. Attach hooks Clicked only for the Command binding, and Detach
 * unhooks it and unregisters the item. The click handler runs the command only when CanExecute
 * allows it.
 */
using System;

using Intersoft.Crosslight.Drawing;

using UIKit;
using Foundation;

namespace Intersoft.Crosslight.iOS
{
    public class UIBarButtonItemBindingAdapter : BindingAdapterBase<UIBarButtonItem>, ICommandBindingAdapter
    {
        public UIBarButtonItemBindingAdapter()
        {
            // Title is bound with native support, while the command and its parameter go through
            // the adapter only.
            this.AddSupportedProperty(BindableProperties.TextProperty, isNative: true);
            this.AddSupportedProperty(BindableProperties.CommandProperty);
            this.AddSupportedProperty(BindableProperties.CommandParameterProperty);
        }

        void ICommandBindingAdapter.OnCommandCanExecuteChanged(System.Windows.Input.ICommand command)
        {
            var views = CommandManager.GetViews(command);

            foreach (var item in views)
            {
                // Views registered for the command that are not bar button items become null here,
                // and OnViewCanExecuteChanged skips them.
                var view = item as UIBarButtonItem;
                (this as ICommandBindingAdapter).OnViewCanExecuteChanged(command, view);
            }
        }

        void ICommandBindingAdapter.OnViewCanExecuteChanged(System.Windows.Input.ICommand command, object view)
        {
            var barButtonItem = view as UIBarButtonItem;

            if (barButtonItem != null)
            {
                var commandParameter = barButtonItem.GetPropertyValue(BindableProperties.CommandParameterProperty);

                // With no command bound, the item stays enabled rather than being greyed out.
                if (command != null)
                    barButtonItem.Enabled = command.CanExecute(commandParameter);
                else
                    barButtonItem.Enabled = true;
            }
        }

        public override void Attach(UIBarButtonItem obj, BindingContext context)
        {
            // The click handler is attached only for the Command binding, so binding just Text or
            // CommandParameter never executes anything.
            if (context.Property == BindableProperties.CommandProperty)
                obj.Clicked += OnClick;
        }

        public override void SetValue(UIBarButtonItem obj, BindableProperty property, object value)
        {
            if (property == BindableProperties.CommandProperty)
            {
                // The previously stored command is read before base.SetValue runs, so the old
                // registration can be removed before the new command is registered.
                var currentValue = obj.GetPropertyValue<System.Windows.Input.ICommand>(property);

                if (currentValue != null)
                    CommandManager.UnregisterCommand(currentValue, obj);

                if (value != null)
                    CommandManager.RegisterCommand((System.Windows.Input.ICommand)value, obj);

                (this as ICommandBindingAdapter).OnViewCanExecuteChanged((System.Windows.Input.ICommand)value, obj);
            }
            else if (property == BindableProperties.TextProperty)
            {
                // A null title is shown as an empty string instead of being passed to UIKit.
                if (value != null)
                    obj.Title = value.ToString();
                else
                    obj.Title = String.Empty;
            }

            base.SetValue(obj, property, value);
        }

        public override void Detach(UIBarButtonItem obj, BindingContext context)
        {
            if (context.Property == BindableProperties.CommandProperty)
            {
                obj.Clicked -= OnClick;

                // The registration is removed here too, so a detached item no longer appears in
                // CommandManager.GetViews for the command.
                var currentValue = obj.GetPropertyValue<System.Windows.Input.ICommand>(BindableProperties.CommandProperty);

                if (currentValue != null)
                    CommandManager.UnregisterCommand(currentValue, obj);
            }

            base.Detach(obj, context);
        }

        private static void OnClick(object sender, EventArgs e)
        {
            var barButtonItem = sender as UIBarButtonItem;

            var command = sender.GetPropertyValue<System.Windows.Input.ICommand>(BindableProperties.CommandProperty);
            var commandParameter = sender.GetPropertyValue(BindableProperties.CommandParameterProperty);

            // CanExecute is checked again at click time, so a stale Enabled state cannot run a
            // command that currently refuses the parameter.
            if (command != null && command.CanExecute(commandParameter))
            {
                var bindingContext = BindingManager.GetBindingContext(sender, BindableProperties.CommandProperty);

                var vc = bindingContext.ViewContext as UIViewController;

                if (vc != null)
                {
                    // Any active first responder in the binding's view controller resigns before
                    // the command runs, so text input in that view ends first.
                    var resp = vc.View.GetFirstResponder();

                    if (resp != null)
                        resp.ResignFirstResponder();
                }

                // LastCommandInitiator names this item only while Execute runs, and is cleared
                // afterwards.
                CommandManager.LastCommandInitiator = barButtonItem;
                command.Execute(commandParameter);
                CommandManager.LastCommandInitiator = null;
            }
        }
    }
}
