/*
 * Supplies the UIDatePicker that PickerBase shows. The picker is created lazily on first access
 * with an empty frame, and its time zone is set to its own calendar's time zone.
 */
using System;
using CoreGraphics;
using Intersoft.Crosslight;
using Intersoft.Crosslight.Forms;
using UIKit;

namespace Intersoft.Crosslight.iOS.Views
{
	public class DatePicker : PickerBase<UIDatePicker> {
		private UIDatePicker picker;

		public DatePicker (PropertyDefinition ownerProperty, UIView view, bool isModal)
			: base (ownerProperty, view, isModal)
		{
		}

		public override UIDatePicker Picker {
			get
			{
				if (picker == null)
				{
					picker = new UIDatePicker (CGRect.Empty);
					picker.TimeZone = picker.Calendar.TimeZone;
				}
					
				return picker;
			}
		}
	}
}
