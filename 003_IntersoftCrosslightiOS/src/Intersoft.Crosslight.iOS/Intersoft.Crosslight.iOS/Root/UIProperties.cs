/*
 * Declares shared bindable property keys, each registered once by name and value type, that iOS
 * views and controllers can attach: a title, two boolean flags and two view-controller references.
 */
using UIKit;
using Intersoft.Crosslight;

namespace Intersoft.Crosslight.iOS
{
	public static class UIProperties
	{
		public static readonly BindableProperty TitleProperty = BindableProperty.Register ("Title", typeof (string));
		public static readonly BindableProperty HasStaticViewProperty = BindableProperty.Register ("HasStaticView", typeof (bool));
		public static readonly BindableProperty SplitViewControllerProperty = BindableProperty.Register ("SplitViewController", typeof (UIViewController));
		public static readonly BindableProperty IsClosedFromNavigationProperty = BindableProperty.Register ("IsClosedFromNavigation", typeof (bool));
		public static readonly BindableProperty SourceViewControllerProperty = BindableProperty.Register ("SourceViewController", typeof (UIViewController));
	}
}
