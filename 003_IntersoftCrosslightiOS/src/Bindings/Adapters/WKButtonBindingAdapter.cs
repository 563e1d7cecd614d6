/*
 * Binds a WatchKit button's title, background color, image and command to bindable properties.
 * SetValue branches on the property. A new command is unregistered and registered with
 * CommandManager, and the button's enabled state is recomputed from CanExecute with the current
 * command parameter. Changing the parameter re-evaluates CanExecute. CommandManager's views for a
 * command are refreshed through OnCommandCanExecuteChanged, and OnClick executes the command only
 * when CanExecute allows it. Image properties go to a WKImageAdapter created on first use, and
 * Detach unregisters the command for a Command binding.
 */
using System;
using System.Collections;
using System.Windows.Input;
using CoreGraphics;
using Foundation;
using UIKit;
using WatchKit;

namespace Intersoft.Crosslight.iOS.Watch
{
    public class WKButtonBindingAdapter : WKControlBindingAdapterBase<WKInterfaceButton>, ICommandBindingAdapter
    {
        /// <summary>
        /// Created on the first Image or ImageSource value and then reused for later image updates
        /// on any button bound through this adapter.
        /// </summary>
        private WKImageAdapter imageAdapter;

        public WKButtonBindingAdapter()
        {
            AddSupportedProperty(BindableProperties.TextProperty);
            AddSupportedProperty(BindableProperties.CommandProperty);
            AddSupportedProperty(BindableProperties.CommandParameterProperty);
            AddSupportedProperty(BindableProperties.StyleAttributesProperty);
            AddSupportedProperty(BindableProperties.ImageProperty);
            AddSupportedProperty(BindableProperties.ImageSourceProperty);
            AddSupportedProperty(BindableProperties.ImageLoaderContextProperty);
            AddSupportedProperty(BindableProperties.ImageLoaderSettingsProperty);
        }

        /// <summary>
        /// Walks every view CommandManager holds for the command; a view that is not a
        /// WKInterfaceButton becomes null and is ignored by OnViewCanExecuteChanged.
        /// </summary>
        void ICommandBindingAdapter.OnCommandCanExecuteChanged(ICommand command)
        {
            IEnumerable views = CommandManager.GetViews(command);

            foreach (var v in views)
            {
                WKInterfaceButton view = v as WKInterfaceButton;

                ((ICommandBindingAdapter)this).OnViewCanExecuteChanged(command, view);
            }
        }

        void ICommandBindingAdapter.OnViewCanExecuteChanged(ICommand command, object view)
        {
            WKInterfaceButton button = view as WKInterfaceButton;

            // Runs at most once because of the break, acting as a null guard for non-button views.
            for (; button != null;)
            {
                object commandParameter = button.GetPropertyValue(BindableProperties.CommandParameterProperty);

                // A null command leaves the button enabled rather than disabled.
                if (command != null)
                    button.SetEnabled(command.CanExecute(commandParameter));
                else
                    button.SetEnabled(true);

                break;
            }
        }

        public override void SetValue(WKInterfaceButton obj, BindableProperty property, object value)
        {
            // When auto-requery is disabled, a Command value skips registration and enabled-state
            // updates and only reaches base.SetValue below.
            bool disableAutoRequery = obj.GetPropertyValue<bool>(BindableProperties.DisableCommandAutoRequeryProperty);

            if (!disableAutoRequery && property == BindableProperties.CommandProperty)
            {
                // The old command is read before base.SetValue runs, so it can still be
                // unregistered here.
                ICommand oldCommand = obj.GetPropertyValue<ICommand>(property);

                // Assigning the same instance returns early, skipping base.SetValue as well.
                if (ReferenceEquals(oldCommand, value))
                    return;

                if (oldCommand != null)
                    CommandManager.UnregisterCommand(oldCommand, obj);

                // Registration lets CommandManager.GetViews return this button for the command;
                // the enabled state is then set at once, and a null command enables the button.
                if (value != null)
                    CommandManager.RegisterCommand((ICommand)value, obj);

                ((ICommandBindingAdapter)this).OnViewCanExecuteChanged((ICommand)value, obj);
            }
            else if (property == BindableProperties.TextProperty)
            {
                // A null title becomes an empty string so ToString cannot fail.
                if (value == null)
                    value = string.Empty;

                obj.SetTitle(value.ToString());
            }
            else if (property == BindableProperties.StyleAttributesProperty)
            {
                StyleAttributes style = value as StyleAttributes;

                // A null or non-StyleAttributes value leaves the background untouched, while an
                // empty BackgroundColor resets it to clear.
                if (style != null)
                {
                    if (!style.BackgroundColor.IsEmpty)
                    {
                        obj.SetBackgroundColor(UIColor.FromRGBA(style.BackgroundColor.R, style.BackgroundColor.G, style.BackgroundColor.B, style.BackgroundColor.A));
                    }
                    else
                    {
                        obj.SetBackgroundColor(UIColor.Clear);
                    }
                }
            }
            else if (property == BindableProperties.ImageProperty || property == BindableProperties.ImageSourceProperty)
            {
                if (imageAdapter == null)
                    imageAdapter = new WKImageAdapter();

                imageAdapter.SetValue(obj, property, value);
            }

            // Every property except the early-return case is also passed to the base adapter,
            // including those handled above.
            base.SetValue(obj, property, value);

            // Placed after base.SetValue so the parameter read back in OnViewCanExecuteChanged
            // reflects the value just set.
            if (property == BindableProperties.CommandParameterProperty && !disableAutoRequery)
            {
                ICommand command = obj.GetPropertyValue<ICommand>(BindableProperties.CommandProperty);

                if (command != null)
                {
                    ((ICommandBindingAdapter)this).OnViewCanExecuteChanged(command, obj);
                }
            }
        }

        /// <summary>
        /// For a Command binding, the current command is unregistered so CommandManager no longer
        /// lists this button among its views.
        /// </summary>
        public override void Detach(WKInterfaceButton obj, BindingContext context)
        {
            if (context.Property == BindableProperties.CommandProperty)
            {
                ICommand command = obj.GetPropertyValue<ICommand>(BindableProperties.CommandProperty);

                if (command != null)
                    CommandManager.UnregisterCommand(command, obj);
            }

            base.Detach(obj, context);
        }

        internal void OnClick(object sender, EventArgs e)
        {
            ICommand command = sender.GetPropertyValue<ICommand>(BindableProperties.CommandProperty);

            // Single-pass loop used as a null guard: a button with no command does nothing when
            // clicked.
            for (; command != null;)
            {
                object commandParameter = sender.GetPropertyValue(BindableProperties.CommandParameterProperty);

                if (command.CanExecute(commandParameter))
                {
                    // The clicked button is exposed as LastCommandInitiator only for the duration
                    // of Execute.
                    CommandManager.LastCommandInitiator = sender;

                    command.Execute(commandParameter);

                    CommandManager.LastCommandInitiator = null;
                }

                break;
            }
        }
    }
}
