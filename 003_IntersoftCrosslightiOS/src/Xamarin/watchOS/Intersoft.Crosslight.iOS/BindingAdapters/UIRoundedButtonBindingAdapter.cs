/*
 * Binds a UIRoundedButton's title, selected state and command to view-model properties. SetValue
 * pushes values into the button, and for Command it registers the button with CommandManager so
 * that OnCommandCanExecuteChanged can find it later and refresh Enabled through
 * OnViewCanExecuteChanged. Attach and Detach are paired per property: Attach hooks TouchUpInside
 * to OnClick for commands and PropertyChanged for selection, and Detach removes those handlers and
 * the command registration. OnClick reads the command and its parameter from the sender at tap
 * time and runs the command only when CanExecute allows it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Input;
using Intersoft.Crosslight;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// ICommandBindingAdapter is implemented explicitly, so its can-execute methods are reached
    /// only through that interface, as the casts of this below show.
    /// </summary>
    public class UIRoundedButtonBindingAdapter : ControlBindingAdapterBase<UIRoundedButton>, ICommandBindingAdapter
    {
        /// <summary>
        /// Declares the four properties this adapter handles itself; GetValue and SetValue pass
        /// anything else on to the base adapter.
        /// </summary>
        public UIRoundedButtonBindingAdapter()
            : base()
        {
            AddSupportedProperty(BindableProperties.TextProperty);

            AddSupportedProperty(BindableProperties.CommandProperty);
            AddSupportedProperty(BindableProperties.CommandParameterProperty);

            AddSupportedProperty(BindableProperties.IsSelectedProperty);
        }

        void ICommandBindingAdapter.OnCommandCanExecuteChanged(ICommand command)
        {
            // CommandManager returns the views registered for this command, which SetValue
            // registers, and each of them is refreshed in turn.
            IEnumerable views = CommandManager.GetViews(command);

            foreach (var item in views)
            {
                // An item that is not a UIRoundedButton becomes null here, and
                // OnViewCanExecuteChanged ignores it.
                UIRoundedButton view = item as UIRoundedButton;
                (this as ICommandBindingAdapter).OnViewCanExecuteChanged(command, view);
            }

        }

        void ICommandBindingAdapter.OnViewCanExecuteChanged(ICommand command, object view)
        {
            UIRoundedButton uiBarButtonItem = view as UIRoundedButton;

            if (uiBarButtonItem != null)
            {
                // CanExecute is asked about the bound CommandParameter, so a command that depends
                // on its parameter enables the button only for parameters it accepts.
                object parameter = uiBarButtonItem.GetPropertyValue(BindableProperties.CommandParameterProperty);

                if (command != null)
                {
                    // For example, if CanExecute(parameter) returns false, Enabled becomes false.
                    uiBarButtonItem.Enabled = command.CanExecute(parameter);
                }
                else
                {
                    // With no command bound, the button stays enabled rather than locked.
                    uiBarButtonItem.Enabled = true;
                }
            }
        }

        public override void Attach(UIRoundedButton obj, BindingContext context)
        {
            BindableProperty property = context.Property;

            // Taps go to the static OnClick, which reads the command from the button itself at tap
            // time.
            if (property == BindableProperties.CommandProperty)
            {
                obj.TouchUpInside += OnClick;
            }
            else if (context.Property == BindableProperties.IsSelectedProperty)
            {
                // Listening to the button's own PropertyChanged lets a Selected change flow back
                // to the source, which makes IsSelected two-way.
                obj.PropertyChanged += OnPropertyChanged;
            }
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Selected changes are pushed back; the adapter ignores other notifications from
            // the button.
            if (e.PropertyName == "Selected")
            {
                UpdateSource(sender, BindableProperties.IsSelectedProperty);
            }
        }

        public override object GetValue(UIRoundedButton obj, BindableProperty property)
        {
            BindableProperty item = property;

            if (item == BindableProperties.TextProperty)
            {
                return obj.Title;
            }
            if (property == BindableProperties.IsSelectedProperty)
            {
                return obj.Selected;
            }
            else
            {
                return base.GetValue(obj, property);
            }
        }

        public override void SetValue(UIRoundedButton obj, BindableProperty property, object value)
        {
            // When DisableCommandAutoRequeryProperty is true, held here in autoRequery, the button
            // is not registered with CommandManager and CommandParameter changes do not recompute
            // Enabled.
            bool autoRequery = obj.GetPropertyValue<bool>(BindableProperties.DisableCommandAutoRequeryProperty);

            if (property == BindableProperties.CommandProperty && !autoRequery)
            {
                // The previous command is compared with the incoming value, so setting the same
                // command again does no register or unregister work.
                var oldCommand = obj.GetPropertyValue<ICommand>(property);

                if (oldCommand != value)
                {
                    if (oldCommand != null)
                    {
                        // Unregistering the old command keeps its can-execute notifications from
                        // reaching this button.
                        CommandManager.UnregisterCommand(oldCommand, obj);
                    }

                    if (value != null)
                    {
                        // Registration is what lets OnCommandCanExecuteChanged find this button
                        // later.
                        CommandManager.RegisterCommand((ICommand)value, obj);
                    }

                    (this as ICommandBindingAdapter).OnViewCanExecuteChanged((ICommand)value, obj);
                }
            }
            else if (property == BindableProperties.TextProperty)
            {
                // A null text becomes an empty title instead of failing on ToString.
                if (value == null)
                {
                    value = string.Empty;
                }

                obj.Title = value.ToString();
            }
            else if (property == BindableProperties.IsSelectedProperty && obj.IsToggleMode)
            {
                // Selection is applied only in toggle mode; for other buttons the value still
                // reaches base.SetValue, but Selected is left unchanged.
                obj.Selected = (bool)value;
            }

            // This runs for every property, including those handled above.
            base.SetValue(obj, property, value);

            // A new parameter can change what CanExecute returns, so Enabled is recomputed against
            // the current command.
            if (property == BindableProperties.CommandParameterProperty && !autoRequery)
            {
                ICommand command = obj.GetPropertyValue<ICommand>(BindableProperties.CommandProperty);

                if (command != null)
                {
                    (this as ICommandBindingAdapter).OnViewCanExecuteChanged(command, obj);
                }
            }
        }

        public override void Detach(UIRoundedButton obj, BindingContext context)
        {
            BindableProperty property = context.Property;

            if (property == BindableProperties.CommandProperty)
            {
                // OnClick is static, so this removes the same delegate that Attach added,
                // whichever adapter instance does it.
                obj.TouchUpInside -= OnClick;

                var button = obj.GetPropertyValue<ICommand>(BindableProperties.CommandProperty);
                if (button != null)
                {
                    // Drops the CommandManager registration made in SetValue, so the button is no
                    // longer refreshed for this command.
                    CommandManager.UnregisterCommand(button, obj);
                }
            }
            else if (context.Property == BindableProperties.IsSelectedProperty)
            {
                obj.PropertyChanged -= OnPropertyChanged;
            }

            base.Detach(obj, context);
        }

        /// <summary>
        /// Handles TouchUpInside for every bound button; all state comes from the sender, not from
        /// the adapter.
        /// </summary>
        private static void OnClick(object sender, EventArgs e)
        {
            // When HideKeyboardOnReturn is set on the button, the keyboard is dismissed before the
            // command runs.
            bool hideKeyboard = sender.GetPropertyValue<bool>(BindableProperties.HideKeyboardOnReturnProperty);

            if (hideKeyboard)
            {
                UIKit.UIViewController itemViewController = ((UIView)sender).GetViewController();

                // Walks from the button's view controller up through each ParentViewController and
                // resigns the first responder found in each controller's view.
                while (itemViewController != null)
                {
                    UIKit.UIView firstResponder = itemViewController.View.GetFirstResponder();
                    if (firstResponder != null)
                    {
                        firstResponder.ResignFirstResponder();
                    }

                    itemViewController = itemViewController.ParentViewController;
                }
            }

            ICommand command = sender.GetPropertyValue<ICommand>(BindableProperties.CommandProperty);
            object commandParameter = sender.GetPropertyValue(BindableProperties.CommandParameterProperty);

            UIRoundedButton button = sender as UIRoundedButton;
            // In toggle mode with no explicit parameter, the current Selected value is passed
            // instead; for example, a selected toggle executes with true.
            if (commandParameter == null && button.IsToggleMode)
            {
                commandParameter = button.Selected;
            }

            // CanExecute is checked again at tap time, independent of the Enabled state set
            // earlier.
            if (command != null && command.CanExecute(commandParameter))
            {
                // LastCommandInitiator exposes this button to code running inside Execute and is
                // cleared once Execute returns.
                CommandManager.LastCommandInitiator = sender;
                command.Execute(commandParameter);
                CommandManager.LastCommandInitiator = null;
            }
        }
    }
}
