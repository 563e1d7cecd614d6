/*
 * Keeps a WatchKit table in step with a list held by a view model and turns row taps into a
 * command or a navigation. The constructor subscribes to the view model's property changes. A
 * change to the items property (ItemsMemberPath, or "Items" when unset) or to "ReloadDataSource"
 * calls ReloadTableView. That method snapshots the list, subscribes to its collection changes and
 * rebuilds every row, and any later collection change rebuilds the whole table again. RowSelected
 * looks up tapped indices in that snapshot, and Dispose detaches both subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Dynamic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Foundation;
using Intersoft.Crosslight;
using Intersoft.Crosslight.Input;
using WatchKit;
using BindingExpression = Intersoft.Crosslight.BindingDescription;
using BindingMode = Intersoft.Crosslight.BindingMode;

namespace Intersoft.Crosslight.iOS.Watch
{
    [KeepAlive]
    public class WKTableSelectionSettings
    {
        public string SelectedStateImage { get; set; }

        public string NormalStateImage { get; set; }

        public StyleAttributes SelectedStyle { get; set; }
    }
}

namespace Intersoft.Crosslight.iOS.Watch
{
    /// <summary>
    /// Fills a watch table with one row per item of the view model's items (again as they change), and runs the
    /// selection command or the owner's detail navigation when a row is selected.
    /// </summary>
    public class WKObservableTableSource : IDisposable
    {
        private readonly WKInterfaceTable table;
        private readonly ItemBindingDescription binding;
        /// <summary>
        /// Snapshot of the items taken at the last reload; RowSelected looks up indices here, not
        /// in the live collection.
        /// </summary>
        private List<object> items = new List<object>();
        /// <summary>
        /// The collection currently subscribed for changes, kept so its handler can be detached
        /// before another is attached.
        /// </summary>
        private INotifyCollectionChanged observedItems;

        /// <summary>
        /// The table stays empty until ReloadTableView is first called; the constructor only
        /// subscribes to the view model.
        /// </summary>
        public WKObservableTableSource(WKInterfaceTable table, ItemBindingDescription binding, IViewModel viewModel)
        {
            this.table = table;
            this.binding = binding;
            ViewModel = viewModel;

            var notify = viewModel as INotifyPropertyChanged;
            if (notify != null)
                notify.PropertyChanged += OnViewModelPropertyChanged;
        }

        public IViewModel ViewModel { get; private set; }

        public void ReloadTableView(object sender)
        {
            // A missing view model or a value that is not enumerable gives an empty table.
            var source = ViewModel == null ? null : ViewModel.GetPropertyPathValue(binding.ItemsMemberPath ?? "Items") as IEnumerable;
            items = source == null ? new List<object>() : source.Cast<object>().ToList();
            // Re-subscribing on each reload follows the list when the view model swaps in a new
            // instance; a non-observable source leaves nothing observed.
            ObserveItems(source as INotifyCollectionChanged);

            // The row type passed is the name of WKTableRowController, which must match the row
            // type identifier set for the table.
            table.SetNumberOfRows(items.Count, nameof(WKTableRowController));

            for (var i = 0; i < items.Count; i++)
            {
                var row = table.GetRowController(i);
                // An unset DisplayMemberPath or DetailMemberPath leaves that label untouched.
                SetRowText(row, "TextLabel", binding.DisplayMemberPath, items[i]);
                SetRowText(row, "DetailTextLabel", binding.DetailMemberPath, items[i]);
            }
        }

        public void RowSelected(int rowIndex)
        {
            // Ignores indices outside the last snapshot, for example a tap on row 3 when the list
            // last held 2 items.
            if (rowIndex < 0 || rowIndex >= items.Count)
                return;

            var item = items[rowIndex];
            var list = ViewModel as IListViewModel;

            // Selection is recorded first, so it is already set when the command runs or
            // navigation starts.
            if (list != null)
                list.SelectedItem = item;

            var command = table.GetPropertyValue<System.Windows.Input.ICommand>(BindableProperties.SelectedCommandProperty);
            var target = table.GetPropertyValue<NavigationTarget>(BindableProperties.DetailNavigationTargetProperty);
            var owner = table.GetPropertyValue<WKInterfaceController>(WKProperties.OwnerProperty) as ISupportViewModel;
            // Navigation uses the owning interface controller's view model when the owner supports
            // one, otherwise this source's view model; either must implement INavigable.
            var navigable = (owner != null ? owner.ViewModel : ViewModel) as INavigable;

            // A command that can execute the item wins; navigation is the fallback, and with
            // neither only the selection is set.
            if (command != null && command.CanExecute(item))
                command.Execute(item);
            else if (target != null && navigable != null)
            {
                // Cloning leaves the target bound on the table unchanged while the parameter is
                // set per item.
                var navigationTarget = target.Clone();
                navigationTarget.Parameter = new NavigationParameter(item);
                navigable.NavigationService.Navigate(navigationTarget);
            }
        }

        public void Dispose()
        {
            // After disposal ViewModel is null, so a later ReloadTableView fills an empty table.
            var notify = ViewModel as INotifyPropertyChanged;
            if (notify != null)
                notify.PropertyChanged -= OnViewModelPropertyChanged;

            ObserveItems(null);
            ViewModel = null;
        }

        private void ObserveItems(INotifyCollectionChanged source)
        {
            // Detaching first keeps one handler per collection; otherwise reloading the same list
            // twice would rebuild the table twice per change.
            if (observedItems != null)
                observedItems.CollectionChanged -= OnItemsCollectionChanged;

            observedItems = source;

            if (observedItems != null)
                observedItems.CollectionChanged += OnItemsCollectionChanged;
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ReloadTableView(sender);
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // "ReloadDataSource" lets the view model force a rebuild without replacing its list.
            if (e.PropertyName == (binding.ItemsMemberPath ?? "Items") || e.PropertyName == "ReloadDataSource")
                ReloadTableView(sender);
        }

        private static void SetRowText(NSObject row, string labelName, string path, object item)
        {
            // Labels are found by property name on the row controller, so a row type lacking that
            // property leaves the row blank there.
            var property = row == null || string.IsNullOrEmpty(path) ? null : row.GetType().GetProperty(labelName);
            var label = property == null ? null : property.GetValue(row) as WKInterfaceLabel;

            if (label != null)
                label.SetText(Convert.ToString(item.GetPropertyPathValue(path)));
        }
    }
}
