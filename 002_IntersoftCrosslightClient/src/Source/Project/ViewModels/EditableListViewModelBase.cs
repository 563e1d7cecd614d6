using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Intersoft.Crosslight.Input;

namespace Intersoft.Crosslight.ViewModels
{
    /// <summary>
    /// Use this class directly to create an EditableListViewModelBase relative to the specified type. Or use it as a base class to create a new EditableListViewModelBase type.
    /// </summary>
    public class EditableListViewModelBase<T> : ListViewModelBase<T>, IEditableListViewModel<T>, IDataChangeTracker
        where T : class
    {
        /// <summary>
        /// Initializes a new instance of the EditableListViewModelBase{T} class.
        /// </summary>
        public EditableListViewModelBase()
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the EditableListViewModelBase{T} class relative to the specified owner.
        /// </summary>
        /// <param name="owner">The ViewModel that owns the current ViewModel being initialized.</param>
        public EditableListViewModelBase(IViewModel owner)
            : base(owner)
        {
            Initialize();
        }

        /// <summary>
        /// Occurs when an item is added, removed, replaced or moved.
        /// </summary>
        public event EventHandler<DataChangedEventArgs> DataChanged;

        // Properties

        private bool isBatchUpdating;
        
        /// <summary>
        /// Gets a value indicating whether the current ViewModel is performing batch updates of item changes.
        /// </summary>
        public bool IsBatchUpdating
        {
            get { return isBatchUpdating; }
            set
            {
                if (isBatchUpdating != value)
                {
                    isBatchUpdating = value;
                    OnPropertyChanged("IsBatchUpdating");
                }
            }
        }

        private bool isEditing;

        /// <summary>
        /// Gets a value that indicates whether the current ViewModel is in edit mode.
        /// </summary>
        public bool IsEditing
        {
            get { return isEditing; }
            set
            {
                if (isEditing != value)
                {
                    isEditing = value;
                    OnPropertyChanged("IsEditing");
                }
            }
        }

        private DelegateCommand addCommand;

        /// <summary>
        /// Gets or sets the command that is invoked when the AddCommand is needs to be executed.
        /// </summary>
        public DelegateCommand AddCommand
        {
            get { return addCommand; }
            set { addCommand = value; }
        }

        private DelegateCommand deleteCommand;

        /// <summary>
        /// Gets or sets the command that is invoked when the DeleteCommand is needs to be executed.
        /// </summary>
        public DelegateCommand DeleteCommand
        {
            get { return deleteCommand; }
            set { deleteCommand = value; }
        }

        private DelegateCommand editActionCommand;

        /// <summary>
        /// Gets or sets the command that is invoked when the EditActionCommand is needs to be executed.
        /// </summary>
        public DelegateCommand EditActionCommand
        {
            get { return editActionCommand; }
            set { editActionCommand = value; }
        }

        private DelegateCommand editCommand;

        /// <summary>
        /// Gets or sets the command that is invoked when the EditCommand is needs to be executed.
        /// </summary>
        public DelegateCommand EditCommand
        {
            get { return editCommand; }
            set { editCommand = value; }
        }

        private DelegateCommand reorderCommand;

        /// <summary>
        /// Gets or sets the command that is invoked when the ReorderCommand is needs to be executed.
        /// </summary>
        public DelegateCommand ReorderCommand
        {
            get { return reorderCommand; }
            set { reorderCommand = value; }
        }

        private DelegateCommand toggleEditModeCommand;

        /// <summary>
        /// Gets or sets the command that is invoked when the ToggleEditModeCommand is needs to be executed.
        /// </summary>
        public DelegateCommand ToggleEditModeCommand
        {
            get { return toggleEditModeCommand; }
            set { toggleEditModeCommand = value; }
        }

        // Methods
        /// <summary>
        /// Retrieves the item that neighbours the specified item in the items collection.
        /// </summary>
        /// <param name="item">The item in relation to which, the neighbouring item will be retrieved.</param>
        /// <returns>The item neighbouring the specified item; or null if there is none.</returns>
        public virtual T GetNextValidItem(T item)
        {
            if (GroupItems != null)
            {
                IndexPath indexPath = GroupItems.GetIndexPath(item);
                IGroupItem groupItem = GroupItems.OfType<IGroupItem>().ElementAt(indexPath.Section);

                if (((ICollection)groupItem.Items).Count > indexPath.Row + 1)
                    return GroupItems.OfType<IList>().ElementAt(indexPath.Section)[indexPath.Row + 1] as T;

                if (((ICollection)groupItem.Items).Count > 1)
                    return ((IEnumerable)groupItem.Items).OfType<T>().ElementAt(indexPath.Row - 1);

                if (indexPath.Section > 0)
                {
                    IGroupItem previousGroupItem = GroupItems.OfType<IGroupItem>().ElementAt(indexPath.Section - 1);
                    return ((IEnumerable)previousGroupItem.Items).OfType<T>().LastOrDefault();
                }

                if (GroupItems.OfType<IGroupItem>().Count() > indexPath.Section + 1)
                {
                    IGroupItem nextGroupItem = GroupItems.OfType<IGroupItem>().ElementAt(indexPath.Section + 1);
                    return ((IEnumerable)nextGroupItem.Items).OfType<T>().FirstOrDefault();
                }
            }
            else if (Items != null && Items.Count() > 0)
            {
                int index = Items.IndexOf(item);
                if (index > 0)
                    return Items.OfType<T>().ElementAt(index - 1);
                if (index == 0 && Items.Count() > 1)
                    return Items.OfType<T>().ElementAt(1);
            }

            return null;
        }

        void IDataChangeTracker.OnDataChanged(object item)
        {
            OnDataChanged((T)item);
        }

        /// <summary>
        /// Determines the current ViewModel can execute the add command.
        /// </summary>
        /// <param name="parameter">The parameter being passed for the determination.</param>
        /// <returns>True if the current ViewModel can execute the add command; Otherwise false.</returns>
        protected virtual bool CanExecuteAdd(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Determines the current ViewModel can execute the delete command.
        /// </summary>
        /// <param name="parameter">The parameter being passed for the determination.</param>
        /// <returns>True if the current ViewModel can execute the delete command; Otherwise false.</returns>
        protected virtual bool CanExecuteDelete(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Determines the current ViewModel can execute the edit command.
        /// </summary>
        /// <param name="parameter">The parameter being passed for the determination.</param>
        /// <returns>True if the current ViewModel can execute the edit command; Otherwise false.</returns>
        protected virtual bool CanExecuteEdit(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Determines the current ViewModel can execute the edit action command.
        /// </summary>
        /// <param name="parameter">The parameter being passed for the determination.</param>
        /// <returns>True if the current ViewModel can execute the edit action command; Otherwise false.</returns>
        protected virtual bool CanExecuteEditAction(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Determines the current ViewModel can execute the reorder command.
        /// </summary>
        /// <param name="parameter">The parameter being passed for the determination.</param>
        /// <returns>True if the current ViewModel can execute the reorder command; Otherwise false.</returns>
        protected virtual bool CanExecuteReorder(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Determines the current ViewModel can execute the toggle edit mode command.
        /// </summary>
        /// <param name="parameter">The parameter being passed for the determination.</param>
        /// <returns>True if the current ViewModel can execute the toggle edit mode command; Otherwise false.</returns>
        protected virtual bool CanExecuteToggleEditMode(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Releases the resources used by the current ViewModel.
        /// </summary>
        /// <param name="isDisposing">True to release the event subscriptions; otherwise false.</param>
        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                EventAggregator.Default.Unsubscribe<DataInsertedEvent<T>, IEnumerable<T>>(_OnDataInserted);
                EventAggregator.Default.Unsubscribe<DataChangedEvent<T>, T>(_OnDataChanged);
                EventAggregator.Default.Unsubscribe<DataRemovedEvent<T>, IEnumerable<T>>(_OnDataRemoved);
            }

            base.Dispose(isDisposing);
        }

        /// <summary>
        /// Executes the logic for the add command.
        /// </summary>
        /// <param name="parameter">The parameter being passed for the logic.</param>
        protected virtual void ExecuteAdd(object parameter)
        {
        }

        /// <summary>
        /// Executes the logic for the delete command.
        /// </summary>
        /// <param name="parameter">The parameter being passed for the logic.</param>
        protected virtual void ExecuteDelete(object parameter)
        {
        }

        /// <summary>
        /// Executes the logic for the edit command.
        /// </summary>
        /// <param name="parameter">The parameter being passed for the logic.</param>
        protected virtual void ExecuteEdit(object parameter)
        {
        }

        /// <summary>
        /// Executes the logic for the edit action command.
        /// </summary>
        /// <param name="parameter">The parameter being passed for the logic.</param>
        protected virtual void ExecuteEditAction(object parameter)
        {
        }

        /// <summary>
        /// Executes the logic for the reorder command.
        /// </summary>
        /// <param name="parameter">The parameter being passed for the logic.</param>
        protected virtual void ExecuteReorder(object parameter)
        {
        }

        /// <summary>
        /// Executes the logic for the toggle edit mode command.
        /// </summary>
        /// <param name="parameter">The parameter being passed for the logic.</param>
        protected virtual void ExecuteToggleEditMode(object parameter)
        {
            IsEditing = !IsEditing;
        }

        /// <summary>
        /// Gets an object relative to the specified property name.
        /// </summary>
        /// <param name="propertyName">The name of the property to retrieve.</param>
        /// <returns>The object relative to the specified property name.</returns>
        protected override Type GetType(string propertyName)
        {
            switch (propertyName)
            {
                case "IsBatchUpdating":
                case "IsEditing":
                    return typeof(bool);
                case "AddCommand":
                case "DeleteCommand":
                case "EditActionCommand":
                case "EditCommand":
                case "ReorderCommand":
                case "ToggleEditModeCommand":
                    return typeof(DelegateCommand);
                default:
                    return base.GetType(propertyName);
            }
        }

        /// <summary>
        /// Gets a value relative to the specified property name.
        /// </summary>
        /// <param name="propertyName">The name of the property to retrieve.</param>
        /// <returns>The value of the property specified.</returns>
        protected override object GetValue(string propertyName)
        {
            switch (propertyName)
            {
                case "IsBatchUpdating":
                    return IsBatchUpdating;
                case "IsEditing":
                    return IsEditing;
                case "AddCommand":
                    return AddCommand;
                case "DeleteCommand":
                    return DeleteCommand;
                case "EditActionCommand":
                    return EditActionCommand;
                case "EditCommand":
                    return EditCommand;
                case "ReorderCommand":
                    return ReorderCommand;
                case "ToggleEditModeCommand":
                    return ToggleEditModeCommand;
                default:
                    return base.GetValue(propertyName);
            }
        }

        /// <summary>
        /// Determines whether the property specified is accessible.
        /// </summary>
        /// <param name="propertyName">The name of the property to retrieve.</param>
        /// <returns>True if the property specified is accessible; Otherwise false.</returns>
        protected override bool HasPropertyAccessor(string propertyName)
        {
            switch (propertyName)
            {
                case "IsBatchUpdating":
                case "IsEditing":
                case "AddCommand":
                case "DeleteCommand":
                case "EditActionCommand":
                case "EditCommand":
                case "ReorderCommand":
                case "ToggleEditModeCommand":
                    return true;
                default:
                    return base.HasPropertyAccessor(propertyName);
            }
        }

        /// <summary>
        /// Invokes when the current ViewModel's DataChanged gets called.
        /// </summary>
        /// <param name="item">The item being changed.</param>
        protected virtual void OnDataChanged(T item)
        {
            int oldIndex = -1;

            bool isChanged = false;

            if (GroupItems == null)
            {
                if (OriginalItems != null)
                    oldIndex = OriginalItems.IndexOf(item);

                int newIndex = -1;

                if (Items != null)
                    newIndex = Items.IndexOf(item);

                if (oldIndex != newIndex)
                {
                    if (oldIndex > -1 && newIndex > -1)
                        isChanged = true;
                }
            }

            if (DataChanged != null)
                DataChanged(this, new DataChangedEventArgs(item, isChanged));

            if (GroupItems != null)
            {
                IndexPath oldIndexPath = GroupItems.GetIndexPath(item);
                int oldGroupCount = GroupItems.OfType<IGroupItem>().Count();

                RefreshGroupItems();

                IndexPath indexPath = GroupItems.GetIndexPath(item);
                int itemGroupCount = GroupItems.OfType<IGroupItem>().Count();

                if (oldIndexPath == null || indexPath == null)
                    return;

                if (oldIndexPath.Row != indexPath.Row || oldIndexPath.Section != indexPath.Section || oldGroupCount != itemGroupCount)
                {
                    OnPropertyChanged("ReloadDataSource");
                }
                else if (oldGroupCount == 1 && itemGroupCount == 1 && ((ICollection)GroupItems.OfType<IGroupItem>().First().Items).Count == 1)
                {
                    OnPropertyChanged("ReloadDataSource");
                }
            }
            else if (isChanged)
            {
                var items = Items.ToObservable();

                items.Remove(item);

                items.Insert(oldIndex, item);
            }
        }

        /// <summary>
        /// Invokes when the current ViewModel's DataInserted gets called.
        /// </summary>
        /// <param name="item">The item being inserted.</param>
        protected virtual void OnDataInserted(T item)
        {
            OnDataInserted(new[] { item });
        }

        /// <summary>
        /// Invokes when the current ViewModel's DataInserted gets called.
        /// </summary>
        /// <param name="items">The collection of items being inserted.</param>
        protected virtual void OnDataInserted(IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                SourceItems.Add(item);
            }
        }

        /// <summary>
        /// Invokes when the current ViewModel's DataRemoved gets called.
        /// </summary>
        /// <param name="item">The item being removed.</param>
        protected virtual void OnDataRemoved(T item)
        {
            OnDataRemoved(new[] { item });
        }

        /// <summary>
        /// Invokes when the current ViewModel's DataRemoved gets called.
        /// </summary>
        /// <param name="items">The collection of items being removed.</param>
        protected virtual void OnDataRemoved(IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                SourceItems.Remove(item);
            }
        }

        /// <summary>
        /// Sets the value of the specified property name.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="value">The value to be set to the specified property.</param>
        protected override void SetValue(string propertyName, object value)
        {
            switch (propertyName)
            {
                case "IsBatchUpdating":
                    IsBatchUpdating = (bool)value;
                    break;
                case "IsEditing":
                    IsEditing = (bool)value;
                    break;
                case "AddCommand":
                    AddCommand = (DelegateCommand)value;
                    break;
                case "DeleteCommand":
                    DeleteCommand = (DelegateCommand)value;
                    break;
                case "EditActionCommand":
                    EditActionCommand = (DelegateCommand)value;
                    break;
                case "EditCommand":
                    EditCommand = (DelegateCommand)value;
                    break;
                case "ReorderCommand":
                    ReorderCommand = (DelegateCommand)value;
                    break;
                case "ToggleEditModeCommand":
                    ToggleEditModeCommand = (DelegateCommand)value;
                    break;
                default:
                    base.SetValue(propertyName, value);
                    break;
            }
        }

        /// <summary>
        /// Private method that listens to the item changed delegation from the event aggregator and invokes the virtual method OnDataChanged.
        /// </summary>
        private void _OnDataChanged(T item)
        {
            OnDataChanged(item);
        }


        /// <summary>
        /// Private method that listens to the item inserted delegation from the event aggregator and invokes the virtual method OnDataInserted.
        /// </summary>
        private void _OnDataInserted(IEnumerable<T> items)
        {
            OnDataInserted(items);
        }

        /// <summary>
        /// Private method that listens to the item removed delegation from the event aggregator and invokes the virtual method OnDataRemoved.
        /// </summary>
        private void _OnDataRemoved(IEnumerable<T> items)
        {
            OnDataRemoved(items);
        }

        /// <summary>
        /// Private method to initialize the commands and event subscriptions.
        /// </summary>
        private void Initialize()
        {
            AddCommand = new DelegateCommand(ExecuteAdd, CanExecuteAdd);
            ReorderCommand = new DelegateCommand(ExecuteReorder, CanExecuteReorder);
            ToggleEditModeCommand = new DelegateCommand(ExecuteToggleEditMode, CanExecuteToggleEditMode);
            EditActionCommand = new DelegateCommand(ExecuteEditAction, CanExecuteEditAction);

            EventAggregator.Default.Subscribe<DataChangedEvent<T>, T>(_OnDataChanged);
            EventAggregator.Default.Subscribe<DataInsertedEvent<T>, IEnumerable<T>>(_OnDataInserted);
            EventAggregator.Default.Subscribe<DataRemovedEvent<T>, IEnumerable<T>>(_OnDataRemoved);

            EditCommand = new DelegateCommand(ExecuteEdit, CanExecuteEdit);
            DeleteCommand = new DelegateCommand(ExecuteDelete, CanExecuteDelete);
        }
    }
}
