/*
 * Builds a UISlider editor placed to the right of the cell's label and sized to the remaining
 * width. It takes its minimum and maximum from RangeInputAttribute and its starting value from the
 * property's initial value, then binds the slider's Value to the property. The slider is kept in a
 * field so Dispose can release it.
 */
namespace Intersoft.Crosslight.iOS
{
    using System;
    using CoreGraphics;
    using Intersoft.Crosslight.Forms;
    using Intersoft.Crosslight.iOS.Views;
    using UIKit;

    /// <summary>
    /// Provides <see cref="UITableViewCell"/> behavior for numeric range input representations.
    /// </summary>
    public class SliderViewCell : FormViewCell
    {
        UISlider slider;

        /// <summary>
        /// Initializes a new instance of the <see cref="SliderViewCell"/> class.
        /// </summary>
        /// <param name="controller">The <see cref="UITableViewController"/> that will contain the cell.</param>
        /// <param name="property">The <see cref="PropertyDefinition"/> that describes the property the cell represents.</param>
        public SliderViewCell(UITableViewController controller, PropertyDefinition property)
            : base(controller, property)
        {
        }

        /// <inheritdoc />
        protected override UIView CreateEditor()
        {
            float[] labelMetrics = this.MeasureLabel();
            CGRect bounds = this.ContentView.Bounds;
            // The available width is the content width minus the label width minus a 4-point gap.
            // For example, a 320-point content width and a 100-point label give 216.
            nfloat availableWidth = bounds.Width - labelMetrics[0] - 4;

            RangeInputAttribute attribute = this.GetAttribute<RangeInputAttribute>();

            this.slider = new UISlider
            {
                AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight
            };

            // With the numbers above, the slider starts at x = 104 and is 206 wide, 10 less than
            // the available width. It is centred vertically using the slider's own default height.
            this.slider.Frame = new CGRect(
                labelMetrics[0] + 4f,
                (this.ContentView.Bounds.Height - this.slider.Bounds.Height) / 2,
                availableWidth - 10,
                this.slider.Bounds.Height);

            if (attribute != null)
            {
                // Only float or int bounds are applied. A bound of any other type, such as double,
                // leaves the slider's default for that end.
                if (attribute.MinValue is float || attribute.MinValue is int)
                {
                    this.slider.MinValue = Convert.ToSingle(attribute.MinValue);
                }

                if (attribute.MaxValue is float || attribute.MaxValue is int)
                {
                    this.slider.MaxValue = Convert.ToSingle(attribute.MaxValue);
                }
            }

            // Only a boxed float initial value is applied, so an int or double initial value
            // leaves the slider at its default.
            if (this.Property.InitialValue != null && this.Property.InitialValue is float)
            {
                this.slider.Value = (float)this.Property.InitialValue;
            }

            this.ConfigureBinding(this.slider, BindableProperties.ValueProperty);

            return this.slider;
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.slider != null)
                {
                    this.slider.Dispose();
                    this.slider = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
