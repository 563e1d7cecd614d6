/*
 * Translates bound values into UITableView behavior: items go to the source's list view model,
 * selection becomes native row selection or checkmarks, and edit or batch flags become editing
 * mode or update blocks. Multiple selection is delegated to one IMultipleSelectionObserver per
 * table, kept in an attached property; SetValue creates it on first use and Detach releases it.
 * Every branch of SetValue runs its platform work first and base.SetValue last, so reads of stored
 * property values inside a branch happen before that call runs.
 */
using Foundation;
using System.Collections;
using System.Collections.Specialized;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
	/// <summary>
	/// Provides a binding adapter for <see cref="UITableView"/> objects.
	/// </summary>
	public partial class UITableViewBindingAdapter : ControlBindingAdapterBase<UITableView>
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="UITableViewBindingAdapter" /> class.
		/// </summary>
		public UITableViewBindingAdapter()
        {
            AddSupportedProperty(BindableProperties.IsEditingProperty, false, false, UpdateSourceTrigger.Default);
			AddSupportedProperty(BindableProperties.IsBatchUpdatingProperty, false, false, UpdateSourceTrigger.Default);
            AddSupportedProperty(BindableProperties.EditItemCommandProperty, false, false, UpdateSourceTrigger.Default);
            AddSupportedProperty(BindableProperties.EditActionCommandProperty, false, false, UpdateSourceTrigger.Default);
            AddSupportedProperty(BindableProperties.AddItemCommandProperty, false, false, UpdateSourceTrigger.Default);
            AddSupportedProperty(BindableProperties.DeleteItemCommandProperty, false, false, UpdateSourceTrigger.Default);
            AddSupportedProperty(BindableProperties.ReorderItemCommandProperty, false, false, UpdateSourceTrigger.Default);
            AddSupportedProperty(BindableProperties.RefreshCommandProperty, false, false, UpdateSourceTrigger.Default);
            AddSupportedProperty(BindableProperties.ItemsSourceProperty, false, false, UpdateSourceTrigger.Default);
            AddSupportedProperty(BindableProperties.DisplayMemberPathProperty, false, false, UpdateSourceTrigger.Default);
            AddSupportedProperty(BindableProperties.DetailMemberPathProperty, false, false, UpdateSourceTrigger.Default);
            AddSupportedProperty(BindableProperties.DetailNavigationTargetProperty, false, false, UpdateSourceTrigger.Default);
            AddSupportedProperty(BindableProperties.ImageMemberPathProperty, false, false, UpdateSourceTrigger.Default);
            AddSupportedProperty(BindableProperties.ItemTemplateBindingProperty, false, false, UpdateSourceTrigger.Default);
			AddSupportedProperty(BindableProperties.SelectedCommandProperty, false, false, UpdateSourceTrigger.Default);
            AddSupportedProperty(BindableProperties.SelectedItemProperty, false, true, UpdateSourceTrigger.Default);
			AddSupportedProperty(BindableProperties.SelectedItemsProperty, false, true, UpdateSourceTrigger.Default);
        }

		/// <summary>
		/// Attached per table view, so each table keeps its own multiple-selection observer between
		/// SetValue and Detach calls.
		/// </summary>
		internal static readonly BindableProperty MultipleSelectionObserverProperty = BindableProperty.Register("MultipleSelectionObserver", typeof(IMultipleSelectionObserver));

		/// <summary>
		/// Attaches the binding adapter to the specified object.
		/// </summary>
		/// <param name="obj">The object to attach to.</param>
		/// <param name="context">The binding context.</param>
		public override void Attach(UITableView obj, BindingContext context)
		{
			base.Attach(obj, context);
		}

		/// <summary>
		/// Sets the value of the specified property on the object.
		/// </summary>
		/// <param name="obj">The object to treat.</param>
		/// <param name="property">The bindable property to apply the setting.</param>
		/// <param name="value">The value to set.</param>
		public override void SetValue(UITableView obj, BindableProperty property, object value)
		{
			if (property == BindableProperties.ItemsSourceProperty)
			{
				// ItemsSource has an effect here only when the table's source exposes a view model
				// that is an IListViewModel; any other source leaves the table untouched apart
				// from base.SetValue.
				if (obj.Source != null && obj.Source is ISupportViewModel)
				{
					var viewModel = ((ISupportViewModel)obj.Source).ViewModel as IListViewModel;
					if (viewModel != null)
						viewModel.Items = value as IEnumerable;
				}
            }
			else if (property == BindableProperties.SelectedItemsProperty)
			{
				// The first SelectedItems value creates the observer, which subscribes to the
				// collection; later values move the existing observer's subscription instead of
				// creating a second one.
				var observer = obj.GetPropertyValue<IMultipleSelectionObserver>(MultipleSelectionObserverProperty);
				if (observer == null)
				{
					observer = new ObservableOrderedSelectionObserver(obj, value as INotifyCollectionChanged);
					obj.SetPropertyValue(MultipleSelectionObserverProperty, observer);
				}
				else
					observer.OnSelectedItemsChanged(value as INotifyCollectionChanged);
			}
			else if (property == BindableProperties.SelectedItemProperty)
			{
				// SelectedItem is only mirrored when the table sits in an ITableViewController,
				// and the interaction mode decides how: a checkmark, a native selection, or a
				// selection plus a RowSelected call.
				var viewController = obj.GetViewController() as ITableViewController;
				if (viewController != null)
				{
					if (viewController.InteractionMode == TableViewInteraction.ChoiceInput)
					{
                        // Only single-choice input is handled here; in multiple-choice mode the
                        // checkmarks follow SelectedItems through the observer.
                        if (viewController.ChoiceInputMode != ChoiceInputMode.Single)
                            return;
						
						// Read before base.SetValue at the end of this method runs, so any value
						// that call stores is not yet visible here. That lets the checkmark move
						// from one row to the other.
						var oldValue = obj.GetPropertyValue(BindableProperties.SelectedItemProperty);
                        var accessor = obj.Source as IListAccessor;
						if (oldValue != null && accessor != null)
						{
                            var indexPath = IndexPathHelper.FromIndexPath(accessor.GetItemIndex(oldValue));
                            // CellAt yields no cell for rows that are not on screen, so only
                            // visible rows get their accessory changed.
                            var currentCell = obj.CellAt(indexPath);
							if (currentCell != null && currentCell.Accessory == UITableViewCellAccessory.Checkmark) // unmark the old item at first
								currentCell.Accessory = UITableViewCellAccessory.None;
						}

						if (value != null && accessor != null)
						{
							var indexPath = IndexPathHelper.FromIndexPath(accessor.GetItemIndex(value));
							var currentCell = obj.CellAt(indexPath);
							if (currentCell != null && currentCell.Accessory == UITableViewCellAccessory.None)
								currentCell.Accessory = UITableViewCellAccessory.Checkmark;
						}
					}
					else if (viewController.InteractionMode == TableViewInteraction.Navigation)
					{
						var accessor = obj.Source as IListAccessor;
                        // While the controller is editing, row selection belongs to the edit
                        // session, so the bound item is not reflected.
                        if (accessor == null || ((UIViewController)viewController).Editing) 
							return; // not applicable in the situations above
						
						var indexPath = IndexPathHelper.FromIndexPath(accessor.GetItemIndex(value));
                        var currentCell = obj.CellAt(indexPath);
						if (currentCell != null && !currentCell.Selected) // highlight at first
						{
                            // Selects without animation or scrolling. Inside a master-detail
                            // parent it also calls RowSelected, because SelectRow does not raise
                            // that callback and the detail side would otherwise not follow.
                            obj.SelectRow(indexPath, false, UITableViewScrollPosition.None);
							if (obj.GetViewController().GetParentViewController(typeof(IMasterDetailViewController)) != null)
								obj.Source.RowSelected(obj, indexPath);
						}
					}
					else if (viewController.InteractionMode == TableViewInteraction.Single)
					{
						var accessor = obj.Source as IListAccessor;
						if (accessor == null || ((UIViewController)viewController).Editing)
							return; // not applicable in the situations above

						// A null item clears whatever row is selected, animated; a non-null item
						// selects its row only if it is visible and not already selected.
						if (value != null)
						{
                            var indexPath = IndexPathHelper.FromIndexPath(accessor.GetItemIndex(value));
                            var currentCell = obj.CellAt(indexPath);
							if (currentCell != null && !currentCell.Selected) // highlight at first
								obj.SelectRow(indexPath, true, UITableViewScrollPosition.None);
						}
						else if (obj.IndexPathForSelectedRow != null)
							obj.DeselectRow(obj.IndexPathForSelectedRow, true);
					}
				}
			}
            else if (property == BindableProperties.IsEditingProperty)
            {
				// Non-bool values are ignored, and SetEditing is only called, animated, when the
				// requested state differs from the controller's.
				if (!(value is bool))
					return;

                var controller = obj.GetViewController() as UITableViewController;
                bool isEditing = (bool) value;
				if (controller != null && controller.Editing != isEditing)
					controller.SetEditing(isEditing, true);
            }
			else if (property == BindableProperties.IsBatchUpdatingProperty)
			{
				// Compares the requested flag with the value stored on the table. Example: true
				// while stored false calls BeginUpdates, false while stored true calls
				// EndBatchUpdates, and an equal value does nothing.
				var shouldStartBatch = (bool)value;
				var isBatchUpdating = obj.GetPropertyValue<bool>(BindableProperties.IsBatchUpdatingProperty);
				if (shouldStartBatch == isBatchUpdating)
					return;

				if (shouldStartBatch)
					obj.BeginUpdates();
				else
					obj.EndBatchUpdates();
            }
			
			// Runs for every property, including the ones already handled above.
			base.SetValue(obj, property, value);
        }
		
		/// <summary>
		/// Detaches the binding adapter from the specified object.
		/// </summary>
		/// <param name="obj">The object to detach from.</param>
		/// <param name="context">The binding context detached.</param>
		public override void Detach(UITableView obj, BindingContext context)
		{
			var property = context.Property;
			// Passing null drops the observer's subscription to the current collection. Clearing
			// the attached value makes the next SelectedItems binding build a new observer.
			if (property == BindableProperties.SelectedItemsProperty)
			{
 				var observer = obj.GetPropertyValue<IMultipleSelectionObserver>(MultipleSelectionObserverProperty);
				if (observer != null)
					observer.OnSelectedItemsChanged(null);

				obj.SetPropertyValue(MultipleSelectionObserverProperty, null);
			}

			base.Detach(obj, context);
		}

    }
}
