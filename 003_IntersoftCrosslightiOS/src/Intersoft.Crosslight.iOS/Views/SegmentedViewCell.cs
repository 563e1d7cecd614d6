/*
 * Shows a selection property as a UISegmentedControl placed to the right of the cell's label.
 * CreateEditor gets the list of choices either by instantiating the attribute's list view-model
 * type or by reading a member path on the view model. It then binds the control's selected value
 * and passes it the items and the display and value member paths through bindable properties.
 */
namespace Intersoft.Crosslight.iOS
{
    using System;
    using System.Collections;
    using CoreGraphics;
    using Intersoft.Crosslight.Forms;
    using Intersoft.Crosslight.iOS.Views;
    using UIKit;

    /// <summary>
    /// Provides <see cref="UITableViewCell"/> behavior for segmented representations.
    /// </summary>
    public class SegmentedViewCell : FormViewCell
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SegmentedViewCell"/> class.
        /// </summary>
        /// <param name="controller">The <see cref="UITableViewController"/> that will contain the cell.</param>
        /// <param name="property">The <see cref="PropertyDefinition"/> that describes the property the cell represents.</param>
        public SegmentedViewCell(UITableViewController controller, PropertyDefinition property)
            : base(controller, property)
        {
        }

        /// <inheritdoc />
        protected override UIView CreateEditor()
        {
            UISegmentedControl segContro = new UISegmentedControl();
            IEnumerable source = null;

            // The first metric is used as the horizontal space the label takes, both for the
            // available width and for the control's x offset.
            float[] labelMetrics = this.MeasureLabel();
            CGRect bounds = this.ContentView.Bounds;
            // For a 320-point content view and a 100-point label, availableWidth is 216; the
            // control is then placed at x 104 with width 206.
            nfloat availableWidth = bounds.Width - labelMetrics[0] - 4;

            if (this.SelectionInputAttribute == null)
            {
                // The default attribute is stored on the cell, so later reads find it; with no
                // source configured, the items source stays null.
                this.SelectionInputAttribute = new SelectionInputAttribute();
            }

            if (this.SelectionInputAttribute.ListSourceType != null)
            {
                // ListSourceType takes precedence over ListSourceMemberPath and is created with
                // its parameterless constructor; a type that is not an IListViewModel leaves the
                // source null.
                IListViewModel listModel = Activator.CreateInstance(this.SelectionInputAttribute.ListSourceType) as IListViewModel;

                if (listModel != null)
                {
                    source = listModel.Items;
                }
            }
            else if (!String.IsNullOrEmpty(this.SelectionInputAttribute.ListSourceMemberPath))
            {
                source = this.ViewModel.GetPropertyPathValue<IEnumerable>(this.SelectionInputAttribute.ListSourceMemberPath);
            }

            this.ConfigureBinding(segContro, BindableProperties.SelectedValueProperty);
            segContro.SetPropertyValue(BindableProperties.ItemsSourceProperty, source);
            segContro.SetPropertyValue(BindableProperties.DisplayMemberPathProperty, this.SelectionInputAttribute.DisplayMemberPath);
            segContro.SetPropertyValue(BindableProperties.ValueMemberPathProperty, this.SelectionInputAttribute.ValueMemberPath);
            // The initialized flag is set only after the items source and both member paths have
            // been assigned.
            segContro.SetPropertyValue(BindableProperties.IsComponentInitializedProperty, true);

            segContro.AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight;

            if (!this.IsOS7)
            {
                segContro.ControlStyle = UISegmentedControlStyle.Bar;
            }

            // The control is vertically centred at its intrinsic height; a 44-point row with a
            // 29-point control gives y = 7.5.
            segContro.Frame = new CGRect(
                labelMetrics[0] + 4f,
                (this.ContentView.Bounds.Height - segContro.IntrinsicContentSize.Height) / 2,
                availableWidth - 10,
                segContro.IntrinsicContentSize.Height);

            return segContro;
        }
    }
}
