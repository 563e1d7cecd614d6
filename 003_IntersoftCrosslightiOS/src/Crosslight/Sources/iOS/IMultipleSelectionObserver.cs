/*
 * Keeps the per-row selection marks of a table or collection view in step with a bound
 * selected-items collection. The constructor subscribes to the collection's CollectionChanged
 * event. Each change is routed by view type: Reset reloads the view, while Add and Remove mark or
 * unmark the visible cells of the changed items, found through the source's IListAccessor. When
 * the bound collection is replaced, OnSelectedItemsChanged moves the subscription to it.
 * UITableViewBindingAdapter creates one instance per table and stores it in an attached property.
 */
using System.Collections.Specialized;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
	/// <summary>
	/// Provides the interface that observes the specific UI controls and a collection of items for iOS platform.
	/// </summary>
    public interface IMultipleSelectionObserver
    {
		/// <summary>
		/// Updates the selected items list.
		/// </summary>
		/// <param name="selectedItems"></param>
        void OnSelectedItemsChanged(INotifyCollectionChanged selectedItems);
    }

	/// <summary>
	/// Provides the observer that observes the tableview, collectionview and a collection of items for iOS platform.
	/// </summary>
	internal class ObservableOrderedSelectionObserver : IMultipleSelectionObserver
	{
		/// <summary>
		/// A null collection leaves the observer unsubscribed until OnSelectedItemsChanged is given
		/// one.
		/// </summary>
		internal ObservableOrderedSelectionObserver(UIView view, INotifyCollectionChanged items)
		{
			this.view = view;
			this.selectedItems = items;

			if (selectedItems != null)
				selectedItems.CollectionChanged += OnCollectionChanged;
		}

		/// <summary>
		/// Views that are neither a UITableView nor a UICollectionView are ignored.
		/// </summary>
		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			var tableView = view as UITableView;
			if (tableView != null)
				ProcessTableView(tableView, e);
			else if (view is UICollectionView)
				ProcessCollectionView(view as UICollectionView, e);
		}

		private void ProcessTableView(UITableView tableView, NotifyCollectionChangedEventArgs e)
		{
			// No row is touched while the table source reports SuspendUIUpdates, not even on
			// Reset.
			if ((tableView.Source as ObservableTableSource).SuspendUIUpdates)
				return;

			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Reset:
					if (tableView != null)
						tableView.ReloadData();
					break;

				case NotifyCollectionChangedAction.Add:
					if (tableView != null)
					{
                        var accessor = tableView.Source as IListAccessor;
						var controller = tableView.GetViewController() as ITableViewController;
                        // Marks are applied only for multi-select editing or multiple-choice
                        // input. In editing mode the row gets native selection; otherwise a cell
                        // without an accessory gets a checkmark.
                        if (accessor != null && controller != null && 
							((tableView.Editing && tableView.AllowsMultipleSelectionDuringEditing) || 
								(controller.InteractionMode == TableViewInteraction.ChoiceInput && controller.ChoiceInputMode == ChoiceInputMode.Multiple)))
                        {
							foreach (var item in e.NewItems)
							{
                                // The item's position comes from the source's accessor and is
                                // converted to a native index path; CellAt gives no cell for
                                // off-screen rows, which are skipped.
                                var indexPath = IndexPathHelper.FromIndexPath(accessor.GetItemIndex(item));
                                var currentCell = tableView.CellAt(indexPath);
								if (tableView.Editing)
								{
									if (currentCell != null)
										tableView.SelectRow(indexPath, true, UITableViewScrollPosition.None);
								}
								else if (currentCell != null && currentCell.Accessory == UITableViewCellAccessory.None)
									currentCell.Accessory = UITableViewCellAccessory.Checkmark;
							}
                        }
                    }
					break;

				// Mirrors Add under the same conditions: deselects the row while editing,
				// otherwise turns a checkmark back into no accessory.
				case NotifyCollectionChangedAction.Remove:
					if (e.Action == NotifyCollectionChangedAction.Remove && tableView != null)
					{
                        var accessor = tableView.Source as IListAccessor;
						var controller = tableView.GetViewController() as ITableViewController;
                        if (accessor != null && controller != null &&
							((tableView.Editing && tableView.AllowsMultipleSelectionDuringEditing) ||
                               (controller.InteractionMode == TableViewInteraction.ChoiceInput && controller.ChoiceInputMode == ChoiceInputMode.Multiple)))
                        {
							foreach (var item in e.OldItems)
							{
                                var indexPath = accessor.GetItemIndex(item);
                                var nativePath = IndexPathHelper.FromIndexPath(indexPath);
                                var currentCell = tableView.CellAt(nativePath);
								if (tableView.Editing)
								{
									if (currentCell != null)
										tableView.DeselectRow(nativePath, true);
								}
								else if (currentCell != null && currentCell.Accessory == UITableViewCellAccessory.Checkmark)
									currentCell.Accessory = UITableViewCellAccessory.None;
							}
                        }
                    }
					break;

			}
		}

		private void ProcessCollectionView(UICollectionView collectionView, NotifyCollectionChangedEventArgs e)
		{
			// While the view controller is editing, or the source suspends UI updates, only a
			// Reset has an effect, reloading the data; every other action returns here.
			var isEditing = collectionView.GetViewController().Editing;

			if (isEditing || (collectionView.Source as ObservableCollectionSource).SuspendUIUpdates)
			{
				if (e.Action == NotifyCollectionChangedAction.Reset && collectionView != null)
					collectionView.ReloadData();
				return;
			}

			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Reset:
					if (collectionView != null)
						collectionView.ReloadData();
					break;

				case NotifyCollectionChangedAction.Add:
					if (collectionView != null)
					{
                        var accessor = collectionView.Source as IListAccessor;
						var controller = collectionView.GetViewController() as ICollectionViewController;
                        // The mask test passes when the AllowMultipleSelection bit is set,
                        // whatever other editing options are combined with it.
                        if (accessor != null && controller != null && 
							controller.Editing && (controller.EditingOptions & EditingOptions.AllowMultipleSelection) == EditingOptions.AllowMultipleSelection)
						{
							foreach (var item in e.NewItems)
							{
								var indexPath = IndexPathHelper.FromIndexPath(accessor.GetItemIndex(item));
								var currentCell = collectionView.CellForItem(indexPath);
                                if (currentCell != null)
                                    currentCell.SetCheckmarkAccessory(true, isAnimated: true);
							}
                        }
                    }
					break;

				// Clears the checkmark accessory on each visible cell of a removed item, under the
				// same controller conditions as Add.
				case NotifyCollectionChangedAction.Remove:
					if (e.Action == NotifyCollectionChangedAction.Remove && collectionView != null)
					{
                        var accessor = collectionView.Source as IListAccessor;
						var controller = collectionView.GetViewController() as ICollectionViewController;
                        if (accessor != null && controller != null &&
							controller.Editing && (controller.EditingOptions & EditingOptions.AllowMultipleSelection) == EditingOptions.AllowMultipleSelection)
                        {
							foreach (var item in e.OldItems)
							{
								var indexPath = accessor.GetItemIndex(item);
								var currentCell = collectionView.CellForItem(IndexPathHelper.FromIndexPath(indexPath));
								if (currentCell != null)
								    currentCell.SetCheckmarkAccessory(false, isAnimated: true);
							}
                        }
                    }
					break;

			}
		}

		/// <summary>
		/// Unsubscribes from the collection currently stored on the view under
		/// SelectedItemsProperty, then subscribes to the new one. A null argument only
		/// unsubscribes, which is how Detach stops notifications. From the adapter's SetValue this
		/// runs before base.SetValue, so the stored value is still the previous collection.
		/// </summary>
		public void OnSelectedItemsChanged(INotifyCollectionChanged selectedItems)
		{
			var observable = this.view.GetPropertyValue<INotifyCollectionChanged>(BindableProperties.SelectedItemsProperty);
			if (observable != null)
				observable.CollectionChanged -= OnCollectionChanged;

			if (selectedItems != null)
				selectedItems.CollectionChanged += OnCollectionChanged;
		}

		/// <summary>
		/// The table or collection view whose cells are marked; its source and view controller are
		/// looked up again on every change.
		/// </summary>
		private UIView view;
		private INotifyCollectionChanged selectedItems;
    }
}
