using WatchKit;
using Foundation;

namespace Intersoft.Crosslight.iOS.Watch
{
	public class WKControlBindingAdapterBase<T> : BindingAdapterBase<T>, IUpdateableBindingAdapter
		where T : WKInterfaceObject
	{
		public WKControlBindingAdapterBase()
		{
			AddSupportedProperty(BindableProperties.OpacityProperty);
			AddSupportedProperty(BindableProperties.IsVisibleProperty);
		}

		/// <summary>
		/// Sets the specified value to the specified element property. If the value cannot be assigned to the property
		/// a casting occurs.
		/// </summary>
		/// <param name="obj">The element that will receive the new value.</param>
		/// <param name="property">The property that identifies the target property in the element.</param>
		/// <param name="value">The value that will be applied.</param>
		public override void SetValue(T obj, BindableProperty property, object value)
		{
			ServiceProvider.GetService<IViewService>().RunOnUIThreadIfNeeded(() =>
				{
					if (property == BindableProperties.OpacityProperty)
						obj.SetAlpha(System.Convert.ToSingle(value));
					else if (property == BindableProperties.IsVisibleProperty)
						obj.SetHidden(!(bool)value);
					else
						base.SetValue(obj, property, value);
				});
		}

		/// <summary>
		/// Returns the value applied to the element property. If the property is null, should return
		/// the current element reference.
		/// </summary>
		/// <param name="obj">The element that has the property.</param>
		/// <param name="property">The property that identifies the target property in the element.</param>
		/// <returns>The current value applied to the property.</returns>
		public override object GetValue(T obj, BindableProperty property)
		{
			return base.GetValue(obj, property);
		}

		public void UpdateSource(object obj, object value)
		{
			UpdateSource(obj, BindableProperties.ValueProperty, value);
		}

		#region UI Invoker

		void RunSetValue(T obj, BindableProperty property, object value)
		{
			base.SetValue(obj, property, value);
		}

		#endregion
	}
}
