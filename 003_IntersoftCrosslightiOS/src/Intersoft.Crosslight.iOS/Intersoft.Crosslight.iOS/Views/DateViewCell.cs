/*
 * Form cell that edits a date, time or date-and-time property through a DatePicker; CreateEditor
 * returns null. CreatePicker reads the picker and range attributes and builds the picker with its
 * mode, limits and initial date. It then binds the picker's Value and keeps the picker for
 * resizing, display and disposal. If the cell leaves view while the picker is shown, the cell is
 * deselected and the picker is hidden. VisibilityChanged handles this when IsOS7 is false and
 * OnVisibilityChanged when it is true.
 */
using System;
using Foundation;
using UIKit;
using Intersoft.Crosslight.Forms;
using System.Globalization;

namespace Intersoft.Crosslight.iOS.Views
{
	public class DateViewCell : FormViewCell
	{
		private DatePicker picker;
		
		public DateViewCell (UIKit.UITableViewController controller, PropertyDefinition property)
			: base(controller, property)
		{
		}
		
		public override EditorControlType EditorControlType
		{
			get { return EditorControlType.PickerControl; }
		}
		
		public override void Deactivate ()
		{
			SetSelected (false, true);
			TableView.DeselectRow (IndexPathHelper.FromIndexPath (Property.GetVisibleIndexPath ()), true);
		}
		
		protected override UIView CreateEditor ()
		{
			return null;
		}

        public override void VisibilityChanged(bool isVisible)
        {
            base.VisibilityChanged(isVisible);
            // With IsOS7 true, the work is left to OnVisibilityChanged; otherwise the method acts
            // only when the cell turns invisible.
            if (this.IsOS7 || isVisible)
            {
                return;
            }

			if (Picker != null && Picker.IsShown)
			{
				Deactivate ();
				Picker.Hide(true, PickerHideInitiator.Programmatic);
			}
        }

		protected override void OnVisibilityChanged(bool isVisible)
		{
			base.OnVisibilityChanged(isVisible);

            // Mirror of VisibilityChanged: acts only when IsOS7 is true and the cell turns
            // invisible.
            if (!this.IsOS7 || isVisible)
            {
                return;
            }

            if (Picker != null && Picker.IsShown)
            {
                Deactivate();
                Picker.Hide(true, PickerHideInitiator.Programmatic);
            }
		}
		
		protected override IPicker CreatePicker ()
		{
			var pickerAttribute = GetAttribute<PickerAttribute> ();
			var rangeInput = GetAttribute<RangeInputAttribute> ();

			// MinValue and MaxValue mean "no limit" and are tested below before the picker's
			// bounds are set.
			DateTime minValue = DateTime.MinValue;
			DateTime maxValue = DateTime.MaxValue;
			
			bool isModal = false;
			string caption = string.Empty;
			
			DateInputMode inputMode = DateInputMode.DateAndTime;

			if (pickerAttribute != null)
			{
				isModal = (pickerAttribute.Style == PickerStyle.Modal);
                caption = GetString(pickerAttribute.Caption, pickerAttribute.CaptionKey);
			}
			
			if (rangeInput != null)
			{
				if (rangeInput.MinValue != null)
					minValue = DateTime.Parse(rangeInput.MinValue.ToString(), CultureInfo.InvariantCulture);
				if (rangeInput.MaxValue != null)
					maxValue = DateTime.Parse(rangeInput.MaxValue.ToString(), CultureInfo.InvariantCulture);
			}
			
			// Any editor type other than Date or Time keeps DateAndTime.
			if (Property.EditorType == EditorType.Date)
				inputMode = DateInputMode.Date;
			else if (Property.EditorType == EditorType.Time)
				inputMode = DateInputMode.Time;
			
			picker = new DatePicker (Property, ViewController.TableView, isModal);
			picker.Title = caption;
			
			// The mode is mapped by member name, so each DateInputMode name must exist in
			// UIDatePickerMode, or Enum.Parse throws.
			picker.Picker.Mode = (UIDatePickerMode)Enum.Parse (typeof (UIDatePickerMode), inputMode.ToString ());
			
			// Bounds and the initial date are converted to UTC before becoming NSDate values.
			if (minValue != DateTime.MinValue)
				picker.Picker.MinimumDate = minValue.ToUniversalTime ().ToNSDate ();
			
			if (maxValue != DateTime.MaxValue)
				picker.Picker.MaximumDate = maxValue.ToUniversalTime ().ToNSDate ();
			
			if (Property.InitialValue != null)
			{
				// A string initial value is parsed with the invariant culture; an initial value
				// that is neither a string nor a DateTime leaves the picker's own date.
				if (Property.InitialValue is string)
					picker.Picker.SetDate (DateTime.Parse (Property.InitialValue.ToString(), CultureInfo.InvariantCulture).ToUniversalTime ().ToNSDate (), false);
				else if (Property.InitialValue is DateTime)
					picker.Picker.SetDate (((DateTime)Property.InitialValue).ToUniversalTime ().ToNSDate (), false);
			}
			ConfigureBinding (picker.Picker, BindableProperties.ValueProperty);
			
			return picker;
		}
		
		public override void InvalidateSize (bool isInitializing)
		{
			// Reframes only after initialization, and only once the picker exists.
			if (!isInitializing)
			{
				if (picker != null)
				{
					// A modal or pad picker is not reframed when IsOS7 is false.
					if (picker.IsModal || picker.IsPad)
					{
                        if (IsOS7 == false)
                        {
                            return;
                        }
					}
					
					if (picker.IsShown && FormViewController.ActiveProperty != null)
					{
						picker.InvalidateFrame (true);
					}
				}
			}
		}
		
		public override void WillDisplay ()
		{
			if (picker != null)
			{
				if (picker.IsShown && FormViewController.ActiveProperty != null)
				{
					// When IsOS7 is false, redisplay selects the active property's cell again
					// while its picker is shown.
					if (IsOS7 == false)
					{
						var view = FormViewController.ActiveProperty.View as FormViewCell;
						view.SetSelected (true, false);
					}
				}
			}
		}
		
		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				if (picker != null)
				{
					picker.Dispose ();
					picker = null;
				}
			}
		}
	}
}
