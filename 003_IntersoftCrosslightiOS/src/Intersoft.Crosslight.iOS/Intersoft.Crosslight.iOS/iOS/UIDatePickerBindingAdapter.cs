/*
 * Exposes a UIDatePicker's date as the bindable Value property. For Value bindings, Attach and
 * Detach hook and unhook ValueChanged, which pushes the picker's date back to the source. GetValue
 * returns the NSDate as a local DateTime, and SetValue converts an incoming DateTime to UTC first.
 */
using System;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
	public class UIDatePickerBindingAdapter : ControlBindingAdapterBase<UIDatePicker> {
		public UIDatePickerBindingAdapter()
		{
			AddSupportedProperty (BindableProperties.ValueProperty, false, true);
		}
		
		public override void Attach (UIDatePicker obj, BindingContext context)
		{
            if (context.Property == BindableProperties.ValueProperty)
            {
                obj.ValueChanged += OnValueChanged;
            }
		}

		void OnValueChanged (object sender, EventArgs e)
		{
			UpdateSource (sender, BindableProperties.ValueProperty);
		}
		
		public override object GetValue (UIDatePicker obj, BindableProperty property)
		{
			if (property == BindableProperties.ValueProperty)
				return NSDateToDateTime (obj.Date).ToLocalTime ();
			
			return base.GetValue (obj, property);
		}
		
		public override void SetValue (UIDatePicker obj, BindableProperty property, object value)
		{
			if (property == BindableProperties.ValueProperty)
			{
				// A null or non-DateTime value leaves the picker's date unchanged before
				// base.SetValue runs.
				if (value != null && value is DateTime)
					obj.SetDate (((DateTime)value).ToUniversalTime ().ToNSDate (), false);
			}
			
			base.SetValue (obj, property, value);
		}
		
		public override void Detach (UIDatePicker obj, BindingContext context)
		{
			if (context.Property == BindableProperties.ValueProperty)
			{
				obj.ValueChanged -= OnValueChanged;
			}
		}
		

		/// <summary>
		/// Adds the NSDate's seconds to the reference instant built in the code; the result has
		/// Unspecified kind, which ToLocalTime in GetValue treats as UTC.
		/// </summary>
		public static DateTime NSDateToDateTime(NSDate date) {
			DateTime reference = new DateTime(2001, 1, 1, 0, 0, 0);
			return reference.AddSeconds(date.SecondsSinceReferenceDate);
		}

		/// <summary>
		/// Inverse of NSDateToDateTime: the DateTime's Kind is not consulted, and the raw
		/// difference in seconds is used.
		/// </summary>
		public static NSDate DateTimeToNSDate (DateTime date)
		{
			return NSDate.FromTimeIntervalSinceReferenceDate((date - new DateTime (2001, 1, 1, 0, 0, 0)).TotalSeconds);
		}
	}
}
