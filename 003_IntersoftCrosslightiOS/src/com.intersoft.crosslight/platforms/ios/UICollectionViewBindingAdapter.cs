/*
 * Binding adapter for UICollectionView. It registers the bindable properties it supports and
 * handles some SetValue calls itself before the base adapter stores them. Selected items are
 * tracked by one observer per collection view, kept in an attached property: it is created on the
 * first set, reused on later sets, and released on Detach. An items-source write goes straight to
 * the source's list view model only when no attached binding exists. Editing toggles the owning
 * controller's editing mode with animation. A batch-updating write that does not change the value
 * stops before reaching the base.
 */
using System.Collections.Specialized;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public class UICollectionViewBindingAdapter : ControlBindingAdapterBase<UICollectionView>
    {
        /// <summary>
        /// Attached slot on each collection view that holds its selection observer between SetValue
        /// and Detach calls.
        /// </summary>
        internal static readonly BindableProperty MultipleSelectionObserverProperty = BindableProperty.Register(
            "MultipleSelectionObserver",
            typeof(IMultipleSelectionObserver));

        public UICollectionViewBindingAdapter()
        {
            this.AddSupportedProperty(BindableProperties.IsEditingProperty);
            this.AddSupportedProperty(BindableProperties.EditItemCommandProperty);
            this.AddSupportedProperty(BindableProperties.AddItemCommandProperty);
            this.AddSupportedProperty(BindableProperties.DeleteItemCommandProperty);
            this.AddSupportedProperty(BindableProperties.ReorderItemCommandProperty);

            this.AddSupportedProperty(BindableProperties.ItemsSourceProperty);
            this.AddSupportedProperty(BindableProperties.DisplayMemberPathProperty);
            this.AddSupportedProperty(BindableProperties.DetailMemberPathProperty);
            this.AddSupportedProperty(BindableProperties.DetailNavigationTargetProperty);
            this.AddSupportedProperty(BindableProperties.ImageMemberPathProperty);
            this.AddSupportedProperty(BindableProperties.ItemTemplateBindingProperty);
            this.AddSupportedProperty(BindableProperties.SelectedCommandProperty);
            this.AddSupportedProperty(BindableProperties.SelectedItemProperty, false, true);
            this.AddSupportedProperty(BindableProperties.SelectedItemsProperty, false, true);
        }

        public override void Attach(UICollectionView obj, BindingContext context)
        {
            base.Attach(obj, context);
        }

        public override void SetValue(UIKit.UICollectionView obj, BindableProperty property, object value)
        {
            if (property == BindableProperties.SelectedItemsProperty)
            {
                // An existing observer just receives the new collection, so repeated sets reuse
                // one observer per view.
                IMultipleSelectionObserver observer = obj.GetPropertyValue<IMultipleSelectionObserver>(MultipleSelectionObserverProperty);

                if (observer != null)
                    observer.OnSelectedItemsChanged(value as INotifyCollectionChanged);
                else
                {
                    // On the first set, a new observer is built for this view and collection and
                    // stored so later sets and Detach can find it.
                    observer = new ObservableOrderedSelectionObserver(obj, value as INotifyCollectionChanged);

                    obj.SetPropertyValue(MultipleSelectionObserverProperty, observer);
                }
            }
            else if (property == BindableProperties.ItemsSourceProperty)
            {
                BindingContext bindingContext = BindingManager.GetBindingContext(obj, property);

                // Do not break the data-binding, if exists.
                if ((bindingContext == null || bindingContext.BindingState != BindingState.Attached) && obj.Source is ISupportViewModel)
                {
                    // The value goes to the view model's Items, and a value that is not
                    // IEnumerable becomes null; in both cases the base still receives it.
                    IListViewModel viewModel = ((ISupportViewModel)obj.Source).ViewModel as IListViewModel;

                    if (viewModel != null)
                        viewModel.Items = value as System.Collections.IEnumerable;
                }
            }
            else if (property == BindableProperties.IsEditingProperty)
            {
                // A non-bool value skips the editing change but still reaches base.SetValue.
                if (value is bool)
                {
                    UICollectionViewController viewController = obj.GetViewController() as UICollectionViewController;

                    // Comparing first avoids an animated SetEditing call when the mode already
                    // matches.
                    if (viewController != null && viewController.Editing != (bool)value)
                        viewController.SetEditing((bool)value, true);
                }
            }
            else if (property == BindableProperties.IsBatchUpdatingProperty)
            {
                bool isBatchUpdating = (bool)value;

                // Example: the stored value is true and true is set again, so it returns before
                // base.SetValue; true to false goes on to the base.
                if (isBatchUpdating == obj.GetPropertyValue<bool>(BindableProperties.IsBatchUpdatingProperty))
                    return;
            }

            base.SetValue(obj, property, value);
        }

        public override void Detach(UIKit.UICollectionView obj, BindingContext context)
        {
            // Detach runs once for each bound property, so only a SelectedItems binding touches
            // the observer.
            BindableProperty property = context.Property;

            if (property == BindableProperties.SelectedItemsProperty)
            {
                IMultipleSelectionObserver observer = obj.GetPropertyValue<IMultipleSelectionObserver>(MultipleSelectionObserverProperty);

                // The observer is passed null and the slot is cleared, so a later SelectedItems
                // set builds a fresh observer.
                if (observer != null)
                    observer.OnSelectedItemsChanged(null);

                obj.SetPropertyValue(MultipleSelectionObserverProperty, null);
            }

            base.Detach(obj, context);
        }
    }
}
