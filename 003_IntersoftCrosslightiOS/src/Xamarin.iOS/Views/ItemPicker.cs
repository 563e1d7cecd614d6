/*
 * Provides a form picker that shows a bound item list in a lazily built UIPickerView. The Picker
 * getter creates the view on first access. Initialize then attaches the item template binding, and
 * InitializeSource installs a data model built from the binding description and the form cell's
 * view model. Both steps act only once the picker exists. GetDefaultPickerHeight reads the
 * installed model, so that model must be in place before it is called.
 */
using Intersoft.Crosslight;
using Foundation;
using UIKit;
using Intersoft.Crosslight.iOS.Views;
using Intersoft.Crosslight.ViewModels;
using Intersoft.Crosslight.Forms;
using CoreGraphics;


namespace Intersoft.Crosslight.iOS
{
    public class ItemPicker : PickerBase<UIPickerView>
    {
        private UIPickerView _picker;
        private FormViewCell _formCell;
        private ItemBindingDescription _bindingDescription;

        /// <summary>
        /// The form cell supplies both the property and the table view passed to the base class;
        /// the cell is kept for its view model, which InitializeSource uses.
        /// </summary>
        public ItemPicker(FormViewCell formCell, ItemBindingDescription bindingDescription, bool isModal) : base(formCell.Property, formCell.ViewController.TableView, isModal)
        {
            _formCell = formCell;
            _bindingDescription = bindingDescription;
        }

        #region Overrides of PickerBase<UIPickerView>

        public override UIPickerView Picker
        {
            get
            {
                // Created on first access with an empty frame, and cached in _picker so later
                // reads and the other methods share the same view.
                if (_picker == null)
                {
                    _picker = new UIPickerView(CGRect.Empty);
                    _picker.ShowSelectionIndicator = true;
                }

                return _picker;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

           // If Picker has not been read yet, _picker is still null and the template binding is
           // skipped.
           if (_picker != null && _bindingDescription != null)
            {
                _picker.SetPropertyValue(BindableProperties.ItemTemplateBindingProperty, _bindingDescription);
            }
        }

        /// <summary>
        /// In portrait, the height depends on the model's component count: 6 or more components
        /// gives 216, and 1 component gives 162. Landscape always gives 160. It reads _picker.Model
        /// directly, so the picker must exist and InitializeSource must have run first.
        /// </summary>
        protected override float GetDefaultPickerHeight(bool isPortrait)
        {
            if (isPortrait)
            {
                if (_picker.Model.GetComponentCount(_picker) >= 6)
                    return 216f;
                else
                    return 162f;
            }
            else
                return 160F;
        }

        #endregion

        internal void InitializeSource()
        {
            if (_picker != null)
            {
                // The IsOS7 flag from the base class chooses between the standard picker source
                // and the custom one. Both receive the same picker, binding description and view
                // model.
                if (IsOS7)
                {
                    _picker.Model = new UIPickerViewSource(_picker, _bindingDescription, _formCell.ViewModel);
                }
                else
                {
                    _picker.Model = new UICustomPickerViewSource(_picker, _bindingDescription, _formCell.ViewModel);
                }
            }
        }
    }
}
