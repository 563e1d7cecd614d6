using System;
using System.Windows;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Intersoft.Crosslight.Input;

namespace Intersoft.Crosslight.ViewModels
{
    /// <summary>
    /// Provides a viewmodel for entity browsing.
    /// </summary>
    /// <typeparam name="T">The type of the viewmodel items.</typeparam>
    public abstract class ListViewModelBase<T> : ViewModelBase<T>, IListViewModel<T>, IGroupedSource, IFilteredSource
        where T : class
    {
        private bool enableAsyncFilter;
        private IEnumerable filterItems;
        private IEnumerable groupItems;
        private bool isPopulatingCollection;
        private IEnumerable<T> items;
        private IList<T> selectableItems;
        private IList<T> selectedItems;
        private ICollection<T> sourceItems;
        private T selectedItem = default(T);
        private DelegateCommand refreshCommand;
        private DelegateCommand selectCommand;

        public ListViewModelBase()
        {
            Initialize();
        }
        public ListViewModelBase(IViewModel owner)
            : base(owner)
        {
            Initialize();
        }

        /// <summary>
        /// Gets or sets the collection of viewmodel items.
        /// </summary>
        public virtual IEnumerable<T> Items
        {
            get { return selectableItems; }
            set
            {
                if (items != value)
                {
                    if (isPopulatingCollection)
                        return;
                    isPopulatingCollection = true;

                    if (selectableItems != null && selectableItems is INotifyCollectionChanged)
                        ((INotifyCollectionChanged)selectableItems).CollectionChanged -= new NotifyCollectionChangedEventHandler(Items_CollectionChanged);

                    items = value;

                    selectableItems = items.ToObservable<T>();

                    if (selectableItems is INotifyCollectionChanged)
                        ((INotifyCollectionChanged)selectableItems).CollectionChanged += new NotifyCollectionChangedEventHandler(Items_CollectionChanged);

                    OnPropertyChanged("Items");
                    OnItemsChanged(items);

                    isPopulatingCollection = false;
                }
            }
        }
        /// <summary>
        /// Gets or sets the RefreshCommand.
        /// </summary>
        public DelegateCommand RefreshCommand
        {
            get { return refreshCommand; }
            set { refreshCommand = value; }
        }
        /// <summary>
        /// Gets or sets the SelectedCommand.
        /// </summary>
        public DelegateCommand SelectedCommand
        {
            get { return selectCommand; }
            set { selectCommand = value; }
        }
        /// <summary>
        /// Gets or sets the SelectedItem.
        /// </summary>
        public virtual T SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (selectedItem != value)
                {
                    OnSelectedItemChanging(selectedItem, value);
                    selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                    OnSelectedItemChanged(selectedItem);
                }
            }
        }
        /// <summary>
        /// Gets or sets the SelectedItems.
        /// </summary>
        public virtual IList<T> SelectedItems
        {
            get { return selectedItems; }
            set
            {
                if (selectedItems != value)
                {
                    if (selectedItems != null && selectedItems is INotifyCollectionChanged)
                        ((INotifyCollectionChanged)selectedItems).CollectionChanged -= new NotifyCollectionChangedEventHandler(SelectedItems_CollectionChanged);

                    selectedItems = value;
                    OnPropertyChanged("SelectedItems");

                    if (selectedItems != null && selectedItems is INotifyCollectionChanged)
                        ((INotifyCollectionChanged)selectedItems).CollectionChanged += new NotifyCollectionChangedEventHandler(SelectedItems_CollectionChanged);
                }
            }
        }
        /// <summary>
        /// Gets or sets the SourceItems.
        /// </summary>
        public virtual ICollection<T> SourceItems
        {
            get { return sourceItems; }
            set
            {
                if (sourceItems != value)
                {
                    if (sourceItems != null && sourceItems is INotifyCollectionChanged)
                        ((INotifyCollectionChanged)sourceItems).CollectionChanged -= new NotifyCollectionChangedEventHandler(SourceItems_CollectionChanged);
                    sourceItems = value;

                    OnPropertyChanged("SourceItems");
                    OnSourceItemsChanged(sourceItems);

                    if (Items == null && sourceItems != null)
                        Items = sourceItems;

                    if (sourceItems != null && sourceItems is INotifyCollectionChanged)
                        ((INotifyCollectionChanged)sourceItems).CollectionChanged += new NotifyCollectionChangedEventHandler(SourceItems_CollectionChanged);
                }
            }
        }
        /// <summary>
        /// Gets the original items.
        /// </summary>
        protected IEnumerable<T> OriginalItems
        {
            get { return items; }
        }
        /// <summary>
        /// Determines whether the refresh operation can be executed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        protected virtual bool CanExecuteRefresh(object sender)
        {
            return true;
        }
        /// <summary>
        /// Determines whether the select operation can be executed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        protected virtual bool CanExecuteSelect(object sender)
        {
            return true;
        }
        /// <summary>
        /// Releases the collection handlers and references held by the viewmodel.
        /// </summary>
        /// <param name="isDisposing">true to release the managed resources.</param>
        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);

            if (isDisposing)
            {
                if (sourceItems != null && sourceItems is INotifyCollectionChanged)
                    ((INotifyCollectionChanged)sourceItems).CollectionChanged -= new NotifyCollectionChangedEventHandler(SourceItems_CollectionChanged);

                if (selectableItems != null && selectableItems is INotifyCollectionChanged)
                    ((INotifyCollectionChanged)selectableItems).CollectionChanged -= new NotifyCollectionChangedEventHandler(Items_CollectionChanged);

                if (selectedItems != null && selectedItems is INotifyCollectionChanged)
                    ((INotifyCollectionChanged)selectedItems).CollectionChanged -= new NotifyCollectionChangedEventHandler(SelectedItems_CollectionChanged);

                items = null;
                sourceItems = null;
                selectableItems = null;
            }
        }
        /// <summary>
        /// Executes the refresh operation.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        protected virtual void ExecuteRefresh(object parameter)
        {
        }
        /// <summary>
        /// Executes the select operation.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        protected virtual void ExecuteSelect(object parameter)
        {
        }
        /// <summary>
        /// Gets the type of a viewmodel's bindable member.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        protected override Type GetType(string propertyName)
        {
            switch (propertyName)
            {
                case "SelectedCommand":
                    return typeof(DelegateCommand);
                case "Items":
                    return typeof(IEnumerable<T>);
                case "SelectedItem":
                    return typeof(T);
                case "RefreshCommand":
                    return typeof(DelegateCommand);
                case "SelectedItems":
                    return typeof(IList<T>);
                default:
                    return base.GetType(propertyName);
            }
        }
        /// <summary>
        /// Returns the value of a property as a generic object, or an invalid value.
        /// </summary>
        /// <param name="propertyName">The name of the property</param>
        protected override object GetValue(string propertyName)
        {
            switch (propertyName)
            {
                case "SelectedCommand":
                    return SelectedCommand;
                case "Items":
                    return Items;
                case "SelectedItem":
                    return SelectedItem;
                case "RefreshCommand":
                    return RefreshCommand;
                case "SelectedItems":
                    return SelectedItems;
                default:
                    return base.GetValue(propertyName);
            }
        }
        /// <summary>
        /// Verifies whether a viewmodel has an accessor(getter or setter) for the specified property.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        protected override bool HasPropertyAccessor(string propertyName)
        {
            switch (propertyName)
            {
                case "SelectedCommand":
                    return true;
                case "Items":
                    return true;
                case "SelectedItem":
                    return true;
                case "RefreshCommand":
                    return true;
                case "SelectedItems":
                    return true;
                default:
                    return base.HasPropertyAccessor(propertyName);
            }
        }
        /// <summary>
        /// Occurs when the items collection is changed.
        /// </summary>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// Occurs when the value of <see cref="Items"/> has changed.
        /// </summary>
        protected virtual void OnItemsChanged(IEnumerable<T> items)
        {
        }
        /// <summary>
        /// Occurs after the <see cref="SelectedItem"/> has changed.
        /// </summary>
        protected virtual void OnSelectedItemChanged(T newItem)
        {
        }
        /// <summary>
        /// Occurs when the <see cref="SelectedItem"/> is removed.
        /// </summary>
        protected virtual void OnSelectedItemChanging(T oldItem, T newItem)
        {
        }
        /// <summary>
        /// Occurs when the SelectedItems collection has changed.
        /// </summary>
        /// <param name="e">The collection change data.</param>
        protected virtual void OnSelectedItemsCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// Occurs when the value of <see cref="SourceItems"/> has changed.
        /// </summary>
        protected virtual void OnSourceItemsChanged(ICollection<T> items)
        {
        }
        /// <summary>
        /// Sets the value of a property to a generic object, or an invalid value.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="value">The value of the property.</param>
        protected override void SetValue(string propertyName, object value)
        {
            switch (propertyName)
            {
                case "SelectedCommand":
                    SelectedCommand = (DelegateCommand)value;
                    break;
                case "Items":
                    Items = (IEnumerable<T>)value;
                    break;
                case "SelectedItem":
                    SelectedItem = (T)value;
                    break;
                case "RefreshCommand":
                    RefreshCommand = (DelegateCommand)value;
                    break;
                case "SelectedItems":
                    SelectedItems = (IList<T>)value;
                    break;
                default:
                    base.SetValue(propertyName, value);
                    break;
            }
        }
        /// <summary>
        /// Allows derived classes to update resources that are localized to the viewmodel.
        /// </summary>
        protected override void UpdateResources()
        {
            base.UpdateResources();

            if (SourceItems != null && SourceItems.ElementAtOrDefault(0) is ISupportLocalization)
            {
                if (SourceItems.Count > 0)
                    RefreshGroupView();
            }
        }

        private void Initialize()
        {
            RefreshCommand = new DelegateCommand(ExecuteRefresh, CanExecuteRefresh);
            SelectedCommand = new DelegateCommand(ExecuteSelect, CanExecuteSelect);
            SelectedItems = new ObservableCollection<T>();
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnCollectionChanged(e);
        }
        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnSelectedItemsCollectionChanged(e);
        }
        private void SourceItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (sourceItems == items)
                return;

            int itemIndex = default(int);

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (T newItem in e.NewItems)
                    {
                        itemIndex = items != null ? items.IndexOf(newItem) : -100;

                        if (itemIndex == -100)
                            selectableItems.Add(newItem);
                        else if (itemIndex >= selectableItems.Count)
                            selectableItems.Add(newItem);
                        else if (itemIndex > -1)
                            selectableItems.Insert(itemIndex, newItem);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (T oldItem in e.OldItems)
                        if (selectableItems != null)
                            if (selectableItems.Contains(oldItem))
                                selectableItems.Remove(oldItem);
                    break;
            }
        }

        #region IGroupedSource Members

        /// <summary>
        /// Gets or sets the items that are used to populate group items.
        /// </summary>
        public virtual IEnumerable GroupItems
        {
            get { return groupItems; }
            set
            {
                if (groupItems != value)
                {
                    groupItems = value;
                    OnPropertyChanged("GroupItems");
                }
            }
        }
        /// <summary>
        /// Refreshes the group items.
        /// </summary>
        public virtual void RefreshGroupItems()
        {
        }
        /// <summary>
        /// Refreshes the group items and applies the changes to views.
        /// </summary>
        public virtual void RefreshGroupView()
        {
            RefreshGroupItems();
            OnPropertyChanged("ReloadDataSource");
        }

        #endregion

        #region IFilteredSource Members

        /// <summary>
        /// Gets or sets a value that specifies whether async filtering should be enabled.
        /// </summary>
        public bool EnableAsyncFilter
        {
            get { return enableAsyncFilter; }
            set { enableAsyncFilter = value; }
        }
        /// <summary>
        /// Gets or sets the filtered items.
        /// </summary>
        public virtual IEnumerable FilterItems
        {
            get { return filterItems; }
            set
            {
                if (filterItems != value)
                {
                    filterItems = value;
                    OnPropertyChanged("FilterItems");
                }
            }
        }
        /// <summary>
        /// Filters items using the specified predicate.
        /// </summary>
        /// <param name="query">The search criteria.</param>
        /// <param name="scope">The scope that is to be used for filtering items.</param>
        public virtual void Filter(string query, string scope)
        {
        }

        #endregion

        #region IListViewModel Members

        object IListViewModel.SelectedItem
        {
            get
            {
                return SelectedItem;
            }
            set
            {
                SelectedItem = value as T;
            }
        }
        IList IListViewModel.SelectedItems
        {
            get
            {
                return SelectedItems as IList;
            }
            set
            {
                SelectedItems = value as IList<T>;
            }
        }
        ICollection IListViewModel.SourceItems
        {
            get
            {
                return SourceItems as IList;
            }
            set
            {
                SourceItems = value as ICollection<T>;
            }
        }
        IEnumerable IListViewModel.Items
        {
            get
            {
                return Items;
            }
            set
            {
                Items = value as IEnumerable<T>;
            }
        }

        #endregion
    }
}
