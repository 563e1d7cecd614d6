/*
 * Feeds a UIPickerView with a single component of rows taken from an IEnumerable. The items are
 * read from the view model at ItemsMemberPath when that path is set, and otherwise from the
 * picker's ItemsSource property. The source subscribes to the collection's CollectionChanged and
 * to the view model's PropertyChanged, so changes inside the collection, or a replaced items
 * property, reload the picker; Dispose removes both handlers. Row titles come from
 * DisplayMemberPath. Picking a row writes SelectedItem, and also writes SelectedValue through
 * ValueMemberPath, but only when SelectedValue is bound. UICustomPickerViewSource draws each row
 * as a view with an optional bundled image plus a label, and caches those views per row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UIKit;
using Foundation;
using Intersoft.Crosslight;
using Intersoft.Crosslight.ViewModels;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections;

namespace Intersoft.Crosslight.iOS
{
    public class UIPickerViewSource : UIPickerViewModel
    {
        UIPickerView _pickerView;

        private IViewModel _viewModel;
        private INotifyCollectionChanged _notifyCollectionChanged;
        private ItemBindingDescription _bindingDescription;
        private IEnumerable _items;

        /// <summary>
        /// bindingDescription and viewModel are dereferenced here, so neither may be null.
        /// </summary>
        public UIPickerViewSource(UIPickerView pickerView, ItemBindingDescription bindingDescription, IViewModel viewModel)
        {
            _pickerView = pickerView;
            _viewModel = viewModel;

            _bindingDescription = bindingDescription;

            IEnumerable newSource = null;

            if (!string.IsNullOrEmpty(bindingDescription.ItemsMemberPath))
            {
                newSource = viewModel.GetPropertyPathValue<IEnumerable>(bindingDescription.ItemsMemberPath);
            }
            else
            {
                newSource = pickerView.GetPropertyValue<IEnumerable>(BindableProperties.ItemsSourceProperty);
            }

            if (newSource is INotifyCollectionChanged)
                _notifyCollectionChanged = newSource as INotifyCollectionChanged;

            if (_notifyCollectionChanged != null)
               _notifyCollectionChanged.CollectionChanged += OnCollectionChanged;

            _items = newSource;
            
            // The view model is watched even when the items came from ItemsSource, so a later
            // change at ItemsMemberPath can still swap the items.
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        public IEnumerable Items
        {
            get
            {
                return _items;
            }
        }

        /// <summary>
        /// Only IList and ICollection report a size; any other sequence counts as 0 rows.
        /// </summary>
        public virtual int Count
        {
            get
            {
                if (_items is IList)
                    return ((IList)_items).Count;

                if (_items is ICollection)
                    return ((ICollection)_items).Count;

                return 0;
            }
        }

        /// <summary>
        /// An IList is indexed directly. Other sequences are enumerated up to the position, and
        /// ElementAtOrDefault returns null when the position is past the end.
        /// </summary>
        public object this[int position]
        {
            get
            {
                IList list = _items as IList;

                if (list != null)
                {
                    return ((IList)_items)[position];
                }

                if (_items != null)
                {
                    var items = _items.OfType<object>();

                    if (items != null)
                        return items.ElementAtOrDefault(position);
                }

                return null;
            }
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _pickerView.ReloadAllComponents();
        }

        void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name is compared with the whole ItemsMemberPath, so only a path naming
            // a property directly on the view model, such as "Items", triggers a swap.
            if (e.PropertyName == _bindingDescription.ItemsMemberPath)
            {
                OnItemsChanged(_items, _viewModel.GetPropertyPathValue<IEnumerable>(_bindingDescription.ItemsMemberPath));
            }
        }

        /// <summary>
        /// The handler is removed from the old collection before it is added to the new one, so
        /// edits to a replaced collection no longer reload the picker.
        /// </summary>
        void OnItemsChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            if (oldItems != null)
            {
                INotifyCollectionChanged notifyCollectionChanged = oldItems as INotifyCollectionChanged;

                if (notifyCollectionChanged != null)
                    notifyCollectionChanged.CollectionChanged -= OnCollectionChanged;
            }

            if (newItems is INotifyCollectionChanged)
                ((INotifyCollectionChanged)newItems).CollectionChanged += OnCollectionChanged;

            _notifyCollectionChanged = newItems as INotifyCollectionChanged;
            _items = newItems;

            _pickerView.ReloadAllComponents();
        }

        /// <summary>
        /// These layout metrics are virtual so subclasses can resize rows; LayoutSubviews in
        /// UICustomPickerViewSource reads them.
        /// </summary>
        public virtual float ItemWidth { get { return 200f; } }
        public virtual float ItemHeight { get { return 40f; } }
        public virtual float ItemMargin { get { return 10f; } }

        public override nint GetComponentCount(UIPickerView picker)
        {
            return 1;
        }

        public override nint GetRowsInComponent(UIPickerView picker, nint component)
        {
            return Count;
        }

        public override string GetTitle(UIPickerView picker, nint row, nint component)
        {
            return this [(int)row].GetPropertyPathValue<string>(_bindingDescription.DisplayMemberPath);
        }

        public override nfloat GetRowHeight(UIPickerView picker, nint component)
        {
            // This is a literal 40, not ItemHeight, so overriding ItemHeight does not change the
            // row height reported to the picker.
            return 40;
        }

        public override void Selected(UIPickerView picker, nint row, nint component)
        {
            object value = null;

            // A binding context exists only when SelectedValue is bound; otherwise the value path
            // is never read.
            var context = picker.GetBindingContext(BindableProperties.SelectedValueProperty);

            if (context != null)
            {
                value = this[(int)row].GetPropertyPathValue(_bindingDescription.ValueMemberPath);
                picker.SetPropertyValue(BindableProperties.SelectedValueProperty, value);
            }

            picker.SetPropertyValue(BindableProperties.SelectedItemProperty, this[(int)row]);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_notifyCollectionChanged != null)
                {
                    this._notifyCollectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnCollectionChanged);
                }
                if (_viewModel != null)
                    _viewModel.PropertyChanged -= new PropertyChangedEventHandler(OnViewModelPropertyChanged);
            }

            base.Dispose(disposing);
        }
    }

    public class UICustomPickerViewSource : UIPickerViewSource
    {
        /// <summary>
        /// These are separate copies of the picker and description, because the base class keeps
        /// its own fields private.
        /// </summary>
        UIPickerView _pickerView;
        ItemBindingDescription _bindingDescription;

        public UICustomPickerViewSource(UIPickerView pickerView, ItemBindingDescription bindingDescription, IViewModel viewModel)
            : base(pickerView, bindingDescription, viewModel)
        {
            _pickerView = pickerView;
            _bindingDescription = bindingDescription;
        }

        /// <summary>
        /// The cache of row views is indexed by row number and may contain null gaps.
        /// </summary>
        List<UIView> views;

        public override nint GetRowsInComponent(UIPickerView picker, nint component)
        {
            // The picker asks for the row count when it reloads, so clearing the cache here makes
            // rows rebuild from the current items after a data change.
            views = null;
            return base.GetRowsInComponent(picker, component);
        }

        /// <summary>
        /// The recycled view argument is ignored; rows come from the cache or are newly built.
        /// </summary>
        public override UIView GetView(UIPickerView picker, nint row, nint component, UIView view)
        {
            int nrow = (int)row;

            if (views == null)
            {
                views = new List<UIView>();
            }

            if (views.Count <= nrow || views[nrow] == null)
            {
                UIView v = new UIView();

                v.BackgroundColor = UIColor.Clear;

                UIImageView imageView = null;

                if (!string.IsNullOrEmpty(_bindingDescription.ImageMemberPath))
                {
                    imageView = new UIImageView();
                    imageView.Image = UIImage.FromBundle(this[nrow].GetPropertyPathValue<string>(_bindingDescription.ImageMemberPath));
                    // Tags 1 and 2 are how LayoutSubviews finds the image and the label again.
                    imageView.Tag = 1;
                }
                
                UILabel label = new UILabel();
                label.Text = this[nrow].GetPropertyPathValue<string>(_bindingDescription.DisplayMemberPath);
                label.Font = UIFont.SystemFontOfSize(17);
                label.BackgroundColor = UIColor.Clear;
                label.TextColor = UIColor.Black;
                label.Tag = 2;

                if (imageView != null)
                {
                    v.AddSubview(imageView);
                }

                v.AddSubview(label);

                // Pads the cache with nulls so that rows requested out of order can be stored at
                // their own index. For example, asking for row 5 first on an empty list adds six
                // nulls, then fills index 5.
                while (views.Count <= nrow)
                    views.Add(null);
                views[nrow] = v;
            }

            LayoutSubviews(views[nrow]);

            return views[nrow];
        }

        /// <summary>
        /// Example with a margin of 10, a height of 40 and a 24×24 image: the image is framed at
        /// (10, 8, 24, 24) and labelXValue becomes 34. A label 20 high then sits at x 44, y 10,
        /// with width 200 − 34 = 166.
        /// </summary>
        private void LayoutSubviews(UIView view)
        {
            var imageView = view.ViewWithTag(1) as UIImageView;
            var label = view.ViewWithTag(2) as UILabel;

            nfloat labelXValue = 0;

            if (imageView != null)
            {
                imageView.Frame = new CoreGraphics.CGRect(ItemMargin, (ItemHeight - imageView.IntrinsicContentSize.Height) / 2,
                    imageView.IntrinsicContentSize.Width, imageView.IntrinsicContentSize.Height);

                // Bounds were just set from the frame, so this equals the image's intrinsic width.
                labelXValue = imageView.Bounds.Width + ItemMargin;
            }

            label.Frame = new CoreGraphics.CGRect(ItemMargin + labelXValue, (ItemHeight - label.IntrinsicContentSize.Height) / 2,
                ItemWidth - labelXValue, label.IntrinsicContentSize.Height);

            // The row view is as wide as the picker minus both margins, at the same fixed height
            // of 40 as GetRowHeight.
            view.Frame = new CoreGraphics.CGRect(0, 0, this._pickerView.Bounds.Width - (ItemMargin * 2), 40);
        }
    }
}
