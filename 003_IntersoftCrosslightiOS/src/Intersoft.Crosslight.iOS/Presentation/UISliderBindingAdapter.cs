using System;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
	/// <summary>
	/// Two-way binding of UISlider's Value: while bound, each ValueChanged event pushes the
	/// slider's new value to the source. Detach removes that handler.
	/// </summary>
	public class UISliderBindingAdapter : ControlBindingAdapterBase<UISlider>
	{
		public UISliderBindingAdapter ()
		{
			AddSupportedProperty (BindableProperties.ValueProperty, true, true);
		}

		public override void Attach (UISlider obj, BindingContext context)
		{
			if (context.Property == BindableProperties.ValueProperty)
				obj.ValueChanged += OnValueChanged;

			base.Attach (obj, context);
		}

		private void OnValueChanged (object sender, EventArgs e) 
		{
			UpdateSource (sender, BindableProperties.ValueProperty);
		}

		public override void Detach (UISlider obj, BindingContext context)
		{
			if (context.Property == BindableProperties.ValueProperty)
				obj.ValueChanged -= OnValueChanged;

			base.Detach (obj, context);
		}
	}
}
