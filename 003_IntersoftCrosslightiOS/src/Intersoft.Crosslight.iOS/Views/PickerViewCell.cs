/*
 * Builds a form cell that edits its property through an item picker rather than an inline editor
 * view. CreateEditor returns no view, and CreatePicker assembles an ItemPicker from the property's
 * picker, selection-input and binding attributes, then binds the picker's selected value or
 * selected item. The itemPicker field is shared by the sizing, display and disposal overrides, and
 * each of them acts only once the picker exists. When the cell leaves view, VisibilityChanged
 * hides a shown picker if IsOS7 is false, and OnVisibilityChanged does so if IsOS7 is true, so
 * only one of the two paths acts on a given system.
 */
namespace Intersoft.Crosslight.iOS
{
    using System;
    using CoreGraphics;
    using Intersoft.Crosslight.Forms;
    using Intersoft.Crosslight.iOS.Views;
    using UIKit;

    /// <summary>
    /// Provides <see cref="UITableViewCell"/> behavior for item picker representations.
    /// </summary>
    public class PickerViewCell : FormViewCell
    {
        /// <summary>
        /// Stays null until CreatePicker runs and is set back to null in Dispose, which is why the
        /// other overrides check it before use.
        /// </summary>
        ItemPicker itemPicker;

        /// <summary>
        /// Initializes a new instance of the <see cref="PickerViewCell"/> class.
        /// </summary>
        /// <param name="controller">The <see cref="UITableViewController"/> that will contain the cell.</param>
        /// <param name="property">The <see cref="PropertyDefinition"/> that describes the property the cell represents.</param>
        public PickerViewCell(UITableViewController controller, PropertyDefinition property)
            : base(controller, property)
        {
        }

        /// <inheritdoc />
        public override EditorControlType EditorControlType
        {
            get { return EditorControlType.PickerControl; }
        }

        /// <inheritdoc />
        public override void Deactivate()
        {
            // Clears both the cell's own selected state and the table's row selection, both
            // animated. The row is found from the property's visible index path.
            this.SetSelected(false, true);
            this.TableView.DeselectRow(IndexPathHelper.FromIndexPath(this.Property.GetVisibleIndexPath()), true);
        }

        /// <inheritdoc />
        protected override UIView CreateEditor()
        {
            // A null editor means the cell has no inline input view, so all input goes through the
            // picker built in CreatePicker.
            return null;
        }

        /// <inheritdoc />
        protected override IPicker CreatePicker()
        {
            PickerAttribute pickerAttribute = this.GetAttribute<PickerAttribute>();
            SelectedItemBindingAttribute itemBinding = this.GetAttribute<SelectedItemBindingAttribute>();
            SelectedValueBindingAttribute valueBinding = this.GetAttribute<SelectedValueBindingAttribute>();

            // These defaults apply when no PickerAttribute is present: a non-modal picker with an
            // empty title.
            bool isModal = false;
            string title = String.Empty;

            ItemBindingDescription bindingDescription = new ItemBindingDescription();

            if (pickerAttribute != null)
            {
                // Only the Modal style gives a modal picker, and every other style gives a
                // non-modal one.
                isModal = pickerAttribute.Style == PickerStyle.Modal;
                title = this.GetString(pickerAttribute.Caption, pickerAttribute.CaptionKey);
            }

            // The member paths are read from SelectionInputAttribute without a null check, so this
            // method needs that attribute on the property.
            bindingDescription.ItemsMemberPath = this.SelectionInputAttribute.ListSourceMemberPath;
            bindingDescription.DisplayMemberPath = this.SelectionInputAttribute.DisplayMemberPath;
            bindingDescription.ImageMemberPath = this.SelectionInputAttribute.ImageMemberPath;
            bindingDescription.ValueMemberPath = this.SelectionInputAttribute.ValueMemberPath;

            this.itemPicker = new ItemPicker(this, bindingDescription, isModal);
            this.itemPicker.Title = title;

            if (this.SelectionInputAttribute.ListSourceType != null)
            {
                // The list source type is created through its parameterless constructor, and its
                // Items are set directly as the picker's items source.
                IListViewModel listModel = Activator.CreateInstance(this.SelectionInputAttribute.ListSourceType) as IListViewModel;

                this.itemPicker.Picker.SetPropertyValue(BindableProperties.ItemsSourceProperty, listModel.Items);
            }

            if (itemBinding == null)
            {
                // Without an explicit selected-item binding, the selected item binds to the cell's
                // own property by its name.
                itemBinding = new SelectedItemBindingAttribute() { Path = this.Property.PropertyName };
            }

            // The picker is initialized and its source is set up before the bindings below are
            // configured.
            if (this.itemPicker.Picker != null)
            {
                ((IPicker)this.itemPicker).Initialize();
                this.itemPicker.InitializeSource();
            }

            // A selected-value binding takes precedence. Otherwise SelectedItem is bound only when
            // a list source member path or a list source type exists. For example, a property with
            // neither and no value binding ends up with no selection binding at all.
            if (valueBinding != null)
            {
                this.ConfigureBinding(this.itemPicker.Picker, BindableProperties.SelectedValueProperty, valueBinding);
            }
            else if (!String.IsNullOrEmpty(this.SelectionInputAttribute.ListSourceMemberPath) ||
                    this.SelectionInputAttribute.ListSourceType != null)
            {
                this.ConfigureBinding(this.itemPicker.Picker, BindableProperties.SelectedItemProperty, itemBinding);
            }

            return this.itemPicker;
        }

        /// <inheritdoc />
        public override void VisibilityChanged(bool isVisible)
        {
            base.VisibilityChanged(isVisible);

            // With IsOS7 true, hiding on visibility loss is handled in OnVisibilityChanged
            // instead.
            if (this.IsOS7)
            {
                return;
            }

            // The row selection is cleared first, then the picker is hidden with a programmatic
            // initiator.
            if (this.Picker != null && this.Picker.IsShown && !isVisible)
            {
                this.Deactivate();

                // Should be hiding the picker ...
                this.Picker.Hide(true, PickerHideInitiator.Programmatic);
            }
        }

        /// <inheritdoc />
        protected override void OnVisibilityChanged(bool isVisible)
        {
            base.OnVisibilityChanged(isVisible);

            if (this.IsOS7)
            {
                if (this.Picker != null && this.Picker.IsShown && !isVisible)
                {
                    this.Deactivate();

                    // Should be hiding the picker ...
                    this.Picker.Hide(true, PickerHideInitiator.Programmatic);
                }
            }
        }

        /// <inheritdoc />
        public override void InvalidateSize(bool isInitializing)
        {
            // Size changes during initialization are ignored. Only a shown non-modal picker that
            // is not on a pad is re-laid out, and only while a form property is active.
            if (!isInitializing && this.itemPicker != null)
            {
                if (!this.itemPicker.IsModal && !this.itemPicker.IsPad && this.itemPicker.IsShown)
                {
                    if (FormViewController.ActiveProperty != null)
                    {
                        this.itemPicker.InvalidateFrame(true);
                    }
                }
            }
        }

        /// <inheritdoc />
        public override void WillDisplay()
        {
            if (this.itemPicker != null && this.itemPicker.IsShown)
            {
                if (FormViewController.ActiveProperty != null)
                {
                    if (this.IsOS7)
                    {
                        return;
                    }

                    FormViewCell cell = FormViewController.ActiveProperty.View as FormViewCell;
                    cell.SetSelected(true, false);

                    // The current row of component 0 is saved, the picker jumps to row 0, and
                    // after a 100 ms delay the saved row is selected again on the UI thread. For
                    // example, row 3 goes to 0 and then back to 3.
                    nint pickerRow = this.itemPicker.Picker.SelectedRowInComponent(0);

                    this.itemPicker.Picker.Select(0, 0, false);

                    // We need to run this on the background thread with a delay in order for the picker to synchronize with the selection,
                    // otherwise it will ignore any attempts at selection ...
                    this.GetService<IViewService>().RunOnBackgroundThread(() =>
                    {
                        this.GetService<IViewService>().RunOnUIThread(() =>
                        {
                            this.itemPicker.Picker.Select(pickerRow, 0, false);
                        });
                    }, 100);
                }
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // The picker is released only on explicit disposal, not from the finalizer path.
            if (disposing)
            {
                if (this.itemPicker != null)
                {
                    this.itemPicker.Dispose();
                    this.itemPicker = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
