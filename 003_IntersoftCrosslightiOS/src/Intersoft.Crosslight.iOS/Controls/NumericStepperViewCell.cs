/*
 * Builds the editor for a form table cell that edits a number with a UIStepper. CreateEditor sizes
 * a clear container to fill the space right of the measured label, then places the stepper flush
 * against its right edge with a right-aligned detail label filling the space before it. An
 * optional RangeInputAttribute sets the stepper limits, and a float initial value sets its
 * starting value. The label text and the stepper value are then bound through ConfigureBinding.
 * Dispose releases the stepper.
 */
using System;
using Intersoft.Crosslight.Forms;
using Intersoft.Crosslight.iOS.Views;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
	public class NumericStepperViewCell : FormViewCell
	{
        private UIStepper _stepper;

		public NumericStepperViewCell (UITableViewController controller, PropertyDefinition property) 
			: base (controller, property)
		{
		}

		protected override UIView CreateEditor()
		{
			var labelSize = MeasureLabel();

			var bounds = ContentView.Bounds;

			// The space left after the label and a 4-point gap, e.g. a 320-wide content view with
			// a 100-wide label gives 216, so the editor sits at x 104 and is 206 wide.
			var width = bounds.Width - (nfloat)labelSize[0] - 4;

            var rangeAttribute = GetAttribute<RangeInputAttribute>();

			var editor = new UIView();
			editor.Frame = new CoreGraphics.CGRect (
                (nfloat)(labelSize[0] + 4), 
                0, 
                width - 10, 
                ContentView.Bounds.Height);
			editor.BackgroundColor = UIColor.Clear;

			editor.AutoresizingMask = UIViewAutoresizing.FlexibleDimensions;

			_stepper = new UIStepper ();
            _stepper.AutoresizingMask = UIViewAutoresizing.FlexibleLeftMargin;
            _stepper.LayoutIfNeeded();

            // Right-aligns the stepper at its intrinsic width and centres it vertically, e.g. an
            // editor 206 wide with a 94-wide stepper puts it at x 112.
            _stepper.Frame = new CoreGraphics.CGRect(
                editor.Frame.Width - _stepper.IntrinsicContentSize.Width,
                (editor.Frame.Height - _stepper.Bounds.Height) / 2,
                _stepper.IntrinsicContentSize.Width,
                _stepper.Bounds.Height);

			var detailLabel = new UILabel();
			detailLabel.Font = DefaultDetailFont;
			detailLabel.TextColor = DefaultDetailColor;
            // The label runs from the editor's left edge to 8 points short of the stepper, so its
            // right-aligned text sits just beside it.
            detailLabel.Frame = new CoreGraphics.CGRect(0, 0, _stepper.Frame.Left - 8, editor.Frame.Height);
			detailLabel.AutoresizingMask = UIViewAutoresizing.FlexibleLeftMargin;
			detailLabel.TextAlignment = UITextAlignment.Right;

            if (rangeAttribute != null)
            {
                // Only boxed float or int limits are converted; any other type, such as double,
                // leaves the stepper's own limit in place.
                if (rangeAttribute.MinValue is float || rangeAttribute.MinValue is int)
                    _stepper.MinimumValue = System.Convert.ToDouble (rangeAttribute.MinValue);

                if (rangeAttribute.MaxValue is float || rangeAttribute.MaxValue is int)
                    _stepper.MaximumValue = System.Convert.ToDouble (rangeAttribute.MaxValue);
            }
				
            // Only a float initial value is applied; an int or other type leaves the stepper at
            // its default value.
            if (Property.InitialValue != null && Property.InitialValue is float)
                _stepper.Value = System.Convert.ToDouble (Property.InitialValue);
		
			// The label shows the property as text while the stepper edits its value; both are
			// bound to the same property.
			ConfigureBinding (detailLabel, BindableProperties.TextProperty);
			ConfigureBinding (_stepper, BindableProperties.ValueProperty);
			
			editor.AddSubview (detailLabel);
			editor.AddSubview (_stepper);

			return editor;
		}

		protected override void Dispose (bool disposing)
		{
			if(disposing) 
			{
				// Setting the field to null after disposing keeps a second Dispose call from
				// touching the released stepper.
				if (_stepper != null)
				{
					_stepper.Dispose ();
                    _stepper = null;
				}
			}
			
			base.Dispose (disposing);
		}
	}
}
