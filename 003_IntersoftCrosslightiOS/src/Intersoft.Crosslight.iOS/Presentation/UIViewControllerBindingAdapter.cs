/*
 * Binding adapter for UIViewController's Title. A null value is dropped, so the controller keeps
 * its current title.
 */
using UIKit;

namespace Intersoft.Crosslight.iOS
{
	public class UIViewControllerBindingAdapter : BindingAdapterBase<UIViewController>
	{
		public UIViewControllerBindingAdapter ()
		{
			AddSupportedProperty (UIProperties.TitleProperty, true, true);
		}

		public override void SetValue (UIViewController obj, BindableProperty property, object value)
		{
			if (property == UIProperties.TitleProperty && value == null)
				return;

			base.SetValue (obj, property, value);
		}
	}
}
