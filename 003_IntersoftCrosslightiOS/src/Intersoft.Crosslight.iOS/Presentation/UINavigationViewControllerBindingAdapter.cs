/*
 * Binding adapter for UINavigationController that adds nothing to its base adapter.
 */
using UIKit;

namespace Intersoft.Crosslight.iOS
{
	public class UINavigationViewControllerBindingAdapter : BindingAdapterBase<UINavigationController>
	{
		public UINavigationViewControllerBindingAdapter ()
		{
		}
	}
}
