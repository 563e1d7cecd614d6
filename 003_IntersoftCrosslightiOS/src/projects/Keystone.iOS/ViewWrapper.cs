/*
 * A table cell hosts the given view inside its content view and answers the form's component
 * calls. Its height comes from the property definition, visibility and enabled state map to Hidden
 * and UserInteractionEnabled, and services come from the shared ServiceProvider. The remaining
 * calls do nothing.
 */
namespace Intersoft.Crosslight.iOS
{
	using UIKit;
	using Intersoft.Crosslight.Forms;

	/// <summary>
	/// A form cell that hosts a view loaded from a library (nib) as the editor of a property.
	/// </summary>
	public class ViewWrapper : UITableViewCell, IComponentView
	{
		private readonly UITableViewController controller;

		public ViewWrapper(UITableViewController controller, PropertyDefinition property, UIView view)
			: base(UITableViewCellStyle.Default, property.PropertyName)
		{
			this.controller = controller;
			this.Property = property;

			if (view != null)
				ContentView.AddSubview(view);
		}

		public PropertyDefinition Property { get; private set; }

		public void Activate() { }

		public void Deactivate() { }

		public void WillDisplay() { }

		public void ValueChanged(object value) { }

		public IViewContext GetViewContext()
		{
			// This gives null when the controller is not an IViewContext.
			return controller as IViewContext;
		}

		public float GetHeight()
		{
			return Property.Height;
		}

		public void InvalidateSize(bool isInitializing) { }

		public void VisibilityChanged(bool isVisible)
		{
			Hidden = !isVisible;
		}

		public void EnabledChanged(bool isEnabled)
		{
			UserInteractionEnabled = isEnabled;
		}

		public TService GetService<TService>() where TService : class, IService
		{
			return ServiceProvider.GetService<TService>();
		}

		public TService GetService<TService>(bool newInstance) where TService : class, IService
		{
			return ServiceProvider.GetService<TService>(newInstance);
		}
	}
}
