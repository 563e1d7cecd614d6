using System;
using System.Linq;
using System.Windows.Input;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
	/// <summary>
	/// Provides a binding adapter for <see cref="UITextField"/> objects.
	/// </summary>
	public partial class UITextFieldBindingAdapter : ControlBindingAdapterBase<UITextField>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UITextFieldBindingAdapter" /> class.
		/// </summary>
		public UITextFieldBindingAdapter()
		{
			AddSupportedProperty(BindableProperties.TextProperty, true, true, UpdateSourceTrigger.LostFocus);
            AddSupportedProperty(BindableProperties.PlaceholderProperty, true, false, UpdateSourceTrigger.Default);
            AddSupportedProperty(BindableProperties.HideKeyboardOnReturnProperty, false, false, UpdateSourceTrigger.Default);
            AddSupportedProperty(BindableProperties.NextInputFocusProperty, false, false, UpdateSourceTrigger.Default);
            AddSupportedProperty(BindableProperties.CommandProperty, false, false, UpdateSourceTrigger.Default);
        }

		/// <summary>
		/// Attaches the binding adapter to the specified object.
		/// </summary>
		/// <param name="obj">The object to attach to.</param>
		/// <param name="context">The binding context.</param>
		public override void Attach(UITextField obj, BindingContext context)
		{
			var updateTrigger = context.Binding.UpdateSourceTrigger;
			if (context.Property == BindableProperties.TextProperty && updateTrigger == UpdateSourceTrigger.PropertyChanged)
				obj.AllEditingEvents += HandleAllEditingEvents;
			else if (context.Property == BindableProperties.TextProperty && (updateTrigger == UpdateSourceTrigger.Default || updateTrigger == UpdateSourceTrigger.LostFocus))
				obj.EditingDidEnd += HandleEditingDidEnd;
		}
		
		/// <summary>
		/// Sets the value of the specified property on the object.
		/// </summary>
		/// <param name="obj">The object to treat.</param>
		/// <param name="property">The bindable property to apply the setting.</param>
		/// <param name="value">The value to set.</param>
		public override void SetValue(UITextField obj, BindableProperty property, object value)
		{
			if (property == BindableProperties.HideKeyboardOnReturnProperty)
			{
				if ((bool)value)
					obj.ShouldReturn = (o) =>
					{
						o.ResignFirstResponder();
                        var nextInput = obj.GetPropertyValue<String>(BindableProperties.NextInputFocusProperty);
                        if(!string.IsNullOrEmpty(nextInput))
                        {
                            var nextTextField = obj.GetViewController().FindName<UIControl>(nextInput);
                            if(nextTextField != null)
                                nextTextField.BecomeFirstResponder();
                        }

                        var command = obj.GetPropertyValue<ICommand>(BindableProperties.CommandProperty);
                        var commandParameter = obj.GetPropertyValue(BindableProperties.CommandParameterProperty);
                        if (command != null && command.CanExecute(commandParameter))
                        {
                            CommandManager.LastCommandInitiator = obj;
                            command.Execute(commandParameter);
                            CommandManager.LastCommandInitiator = null;
                        }
						return true;
					};
				else
					obj.ShouldReturn = null;
			}

			base.SetValue(obj, property, value);
		}

		/// <summary>
		/// Detaches the binding adapter from the specified object.
		/// </summary>
		/// <param name="obj">The object to detach from.</param>
		/// <param name="context">The binding context detached.</param>
		public override void Detach(UITextField obj, BindingContext context)
		{
			if (context.Property == BindableProperties.TextProperty)
			{
				obj.AllEditingEvents -= HandleAllEditingEvents;
				obj.EditingDidEnd -= HandleEditingDidEnd;
			}
		}
		
		private static void HandleAllEditingEvents(object sender, EventArgs e)
		{
			UpdateSourceSafe(sender);
		}

		private static void HandleEditingDidEnd(object sender, EventArgs e)
		{
			UpdateSourceSafe(sender);
        }

		static void UpdateSourceSafe(object sender)
		{
			try
			{
				UpdateSource(sender, BindableProperties.TextProperty);
			}
			catch
			{
				var context = sender.GetBindingContext(BindableProperties.TextProperty);
				if (context != null)
				{
					if (context.Binding.UpdateSourceTrigger == UpdateSourceTrigger.PropertyChanged)
						return;

					var textField = sender as UITextField;
					var value = context.GetEffectiveValue();
					if (value != null)
						textField.Text = value.ToString();
					else
						textField.Text = null;
				}
			}
		}
	}
}
