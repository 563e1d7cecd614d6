/*
 * Keeps a UISegmentedControl's segments in step with a bound ItemsSource and moves the selection
 * both ways. SetValue rebuilds the segments when ItemsSource or the initialized flag arrives, and
 * otherwise selects a segment by SelectedIndex directly or by SelectedValue through IndexOfValue.
 * A tap reaches OnValueChanged, which writes both the index and the tapped item's value back to
 * the source. Item values are read through ValueMemberPath when it is set, and are the items
 * themselves otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
	/// <summary>
	/// Shows the items of ItemsSource as segments and binds the selected segment to SelectedIndex or SelectedValue.
	/// </summary>
	public class UISegmentedControlBindingAdapter : ControlBindingAdapterBase<UISegmentedControl>
	{
		public UISegmentedControlBindingAdapter ()
		{
			AddSupportedProperty (BindableProperties.SelectedIndexProperty, false, true);
			AddSupportedProperty (BindableProperties.SelectedValueProperty, false, true);
		}

		public override void SetValue (UISegmentedControl obj, BindableProperty property, object value)
		{
			base.SetValue (obj, property, value);

			// LoadSegments does nothing until the component is initialized, so an ItemsSource
			// bound earlier is only shown once IsComponentInitialized is set.
			if (property == BindableProperties.IsComponentInitializedProperty || property == BindableProperties.ItemsSourceProperty)
				LoadSegments (obj);
			else if (property == BindableProperties.SelectedIndexProperty && value != null)
				obj.SelectedSegment = Convert.ToInt32 (value);
			else if (property == BindableProperties.SelectedValueProperty)
				obj.SelectedSegment = IndexOfValue (obj, value);
		}

		public override void Attach (UISegmentedControl obj, BindingContext context)
		{
			if (context.Property == BindableProperties.SelectedIndexProperty || context.Property == BindableProperties.SelectedValueProperty)
				obj.ValueChanged += OnValueChanged;

			base.Attach (obj, context);
		}

		public override void Detach (UISegmentedControl obj, BindingContext context)
		{
			if (context.Property == BindableProperties.SelectedIndexProperty || context.Property == BindableProperties.SelectedValueProperty)
				obj.ValueChanged -= OnValueChanged;

			base.Detach (obj, context);
		}

		private void OnValueChanged (object sender, EventArgs e)
		{
			var control = (UISegmentedControl)sender;
			// ElementAtOrDefault gives null when SelectedSegment is -1 or past the items, so
			// SelectedValue is then pushed as null.
			var item = GetItems (control).ElementAtOrDefault ((int)control.SelectedSegment);

			UpdateSource (control, BindableProperties.SelectedIndexProperty, (int)control.SelectedSegment);
			UpdateSource (control, BindableProperties.SelectedValueProperty, GetItemValue (control, item));
		}

		private void LoadSegments (UISegmentedControl obj)
		{
			if (!obj.GetPropertyValue<bool> (BindableProperties.IsComponentInitializedProperty))
				return;

			var displayPath = obj.GetPropertyValue<string> (BindableProperties.DisplayMemberPathProperty);

			// Old segments are removed first so that a rebuild does not append to them.
			obj.RemoveAllSegments ();

			var index = 0;
			foreach (var item in GetItems (obj))
				obj.InsertSegment (Convert.ToString (string.IsNullOrEmpty (displayPath) ? item : item.GetPropertyPathValue (displayPath)), index++, false);

			var selectedValue = obj.GetPropertyValue (BindableProperties.SelectedValueProperty);
			var selectedIndex = obj.GetPropertyValue (BindableProperties.SelectedIndexProperty);
			// SelectedIndex wins only when SelectedValue is null: value null and index 2 selects
			// segment 2, while a value of "B" selects the position whose item value equals "B".
			obj.SelectedSegment = selectedValue == null && selectedIndex != null ? Convert.ToInt32 (selectedIndex) : IndexOfValue (obj, selectedValue);
		}

		private static IEnumerable<object> GetItems (UISegmentedControl obj)
		{
			// A null ItemsSource counts as an empty list, so callers can enumerate without a null
			// check.
			return (obj.GetPropertyValue<IEnumerable> (BindableProperties.ItemsSourceProperty) ?? new object[0]).Cast<object> ();
		}

		private static object GetItemValue (UISegmentedControl obj, object item)
		{
			var valuePath = obj.GetPropertyValue<string> (BindableProperties.ValueMemberPathProperty);
			return item == null || string.IsNullOrEmpty (valuePath) ? item : item.GetPropertyPathValue (valuePath);
		}

		private static int IndexOfValue (UISegmentedControl obj, object value)
		{
			var index = 0;
			foreach (var item in GetItems (obj))
			{
				if (Equals (GetItemValue (obj, item), value))
					return index;
				index++;
			}
			return -1;
		}
	}
}
