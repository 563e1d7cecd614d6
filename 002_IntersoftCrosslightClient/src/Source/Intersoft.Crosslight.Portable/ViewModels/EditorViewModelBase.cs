using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Intersoft.Crosslight.Input;

namespace Intersoft.Crosslight.ViewModels
{
	/// <summary>
	/// Represents a base view model for a set of UI elements related with editing an 
	/// entity of specific type.
	/// </summary>
	/// <typeparam name="T">The type of entity.</typeparam>
	public class EditorViewModelBase<T> : DetailViewModelBase<T>, IEditorViewModel, IDataChangeTracker, IDataValidation, IDataValidationErrorManager
		where T : class
	{
		string errorMessage;
		bool isCancelled;
		bool isDirty;
		bool isInitializing, isNewItem;
		bool isDismissHandled;

		#region Construction

		/// <summary>
		/// Initializes a new instance with the predefined save and cancel commands.
		/// </summary>
		public EditorViewModelBase()
		{
			SaveCommand = new DelegateCommand(ExecuteSave, CanExecuteSave);
			CancelCommand = new DelegateCommand(ExecuteCancel, CanExecuteCancel);
		}
		#endregion


		#region Events
		/// <summary>
		/// Occurs when underlying entity is changed.
		/// </summary>
		public event EventHandler<DataChangedEventArgs> DataChanged;
		#endregion

		#region Commands
		/// <summary>
		/// Gets or sets the command to invoke when the cancel operation needs to be executed.
		/// </summary>
		/// <value>The cancel command.</value>
		public DelegateCommand CancelCommand
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the command to invoke when the save operation needs to be executed.
		/// </summary>
		/// <value>The save command.</value>
		public DelegateCommand SaveCommand
		{
			get;
			set;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets a value indicating whether operation is cancelled either by a user press cancel
		/// or some logic in the code.
		/// </summary>
		/// <value><c>true</c> if is cancelled; otherwise, <c>false</c>.</value>
		public bool IsCancelled
		{
			get
			{
				return this.isCancelled;
			}
			set
			{
				if (this.isCancelled != value)
				{
					this.isCancelled = value;
					OnPropertyChanged("IsCancelled");
					if (isCancelled)
						IsDirty = false;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether is dirty.
		/// </summary>
		/// <value><c>true</c> if is dirty; otherwise, <c>false</c>.</value>
		public bool IsDirty
		{
			get
			{
				return this.isDirty;
			}
			set 
			{
				if (this.isDirty != value)
				{
					this.isDirty = value;
					OnPropertyChanged("IsDirty");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether is initializing.
		/// </summary>
		/// <value><c>true</c> if is initializing; otherwise, <c>false</c>.</value>
		public bool IsInitializing
		{
			get
			{
				return this.isInitializing;
			}
			set
			{
				if (this.isInitializing != value)
				{
					this.isInitializing = value;
					OnPropertyChanged("IsInitializing");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether associated data item is for a new entity.
		/// </summary>
		/// <value><c>true</c> the data item is new; otherwise, <c>false</c>.</value>
		public bool IsNewItem
		{
			get
			{
				return this.isNewItem;
			}
			set
			{
				if (this.isNewItem != value)
				{
					this.isNewItem = value;
					OnPropertyChanged("IsNewItem");
				}
			}
		}

		/// <summary>
		/// Gets whether data being edited has any errors.
		/// </summary>
		/// <value><c>true</c> if data has errors; otherwise, <c>false</c>.</value>
		public virtual bool HasErrors
		{
			get
			{
				return Item is IDataValidation &&
					((IDataValidation)Item).HasErrors;
			}
		}

		/// <summary>
		/// Gets or sets the error message associated with underlying data.
		/// </summary>
		/// <value>The error message.</value>
		public string ErrorMessage
		{
			get
			{
				return this.errorMessage;
			}
			set
			{
				if (this.errorMessage != value)
				{
					this.errorMessage = value;
					OnPropertyChanged("ErrorMessage");
				}
			}
		}

		/// <summary>
		/// Gets the type that describes the form metadata of the edited entity.
		/// </summary>
		/// <value>The form metadata type.</value>
		public virtual Type FormMetadataType
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether dismiss implementation is handled by UI layer.
		/// </summary>
		/// <remarks>
		/// By default its value is <c>false</c> and the view model closes the view through
		/// the navigation service. Set this to <c>true</c> if
		/// UI layer implements custom behavior.
		/// </remarks>
		/// <value><c>true</c> if dismiss is handled; otherwise, <c>false</c>.</value>
		public bool IsDismissHandled
		{
			get
			{
				return this.isDismissHandled;
			}
			set
			{
				if (this.isDismissHandled != value)
				{
					this.isDismissHandled = value;
					OnPropertyChanged("IsDismissHandled");
				}
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Determines whether cancel command can be executed or not.
		/// </summary>
		/// <param name="parameter">The associated command parameter.</param>
		/// <returns><c>true</c> if can be executed; otherwise, <c>false</c>.</returns>
		protected virtual bool CanExecuteCancel(object parameter)
		{
			return true;
		}

		/// <summary>
		/// Determines whether save command can be executed or not.
		/// </summary>
		/// <param name="parameter">The associated command parameter.</param>
		/// <returns><c>true</c> if can be executed; otherwise, <c>false</c>.</returns>
		protected virtual bool CanExecuteSave(object parameter)
		{
			return true;
		}

		void IDataValidationErrorManager.ClearErrors()
		{
			if (Item is IDataValidationErrorManager)
				((IDataValidationErrorManager)Item).ClearErrors();
		}

		void IDataChangeTracker.OnDataChanged(object item)
		{
			OnDataChanged((T)item);
		}

		/// <summary>
		/// Validates the data item, clearing its previous errors first when supported.
		/// </summary>
		public virtual void Validate()
		{
			if (Item != null && Item is IDataValidation)
			{
				var validation = Item as IDataValidation;

				if (Item is IDataValidationErrorManager)
					((IDataValidationErrorManager)Item).ClearErrors();

				validation.Validate();
			}
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="isDisposing">
		/// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
		/// </param>
		protected override void Dispose(bool isDisposing)
		{
			base.Dispose(isDisposing);

			if (isDisposing)
			{
				if (Item is INotifyPropertyChanged)
					((INotifyPropertyChanged)Item).PropertyChanged -= Item_PropertyChanged;

				if (Item is INotifyDataErrorInfo)
					((INotifyDataErrorInfo)Item).ErrorsChanged -= Item_ErrorsChanged;
			}
		}

		/// <summary>
		/// Invoked when Cancel command is executed.
		/// </summary>
		/// <param name="parameter">The optional parameter for command.</param>
		protected virtual void ExecuteCancel(object parameter)
		{
			if (!IsCancelled)
				IsCancelled = true;
			IsDirty = false;

			if (IsDismissHandled)
				return;

			NavigationService.Close(new NavigationResult(NavigationResultAction.Cancel));
		}

		/// <summary>
		/// Invoked when Save command is executed.
		/// </summary>
		/// <param name="parameter">The optional parameter for command.</param>
		protected virtual void ExecuteSave(object parameter)
		{
			if (HasErrors)
				return;

			IsDirty = false;

			if (IsDismissHandled)
				return;

			NavigationService.Close(new NavigationResult(NavigationResultAction.Done));
		}

		/// <summary>
		/// Invoked when underlying entity is changed.
		/// </summary>
		/// <param name="item">The entity.</param>
		protected virtual void OnDataChanged(T item)
		{
			if (DataChanged != null)
				DataChanged(this, new DataChangedEventArgs(item));

			EventAggregator.Default.Publish<DataChangedEvent<T>, T>(item);
		}

		/// <summary>
		/// Invoked when a data item is inserted (created) in the enclosing context of this view model.
		/// </summary>
		/// <param name="item">The newly inserted data item.</param>
		protected virtual void OnDataInserted(T item)
		{
			EventAggregator.Default.Publish<DataInsertedEvent<T>, IEnumerable<T>>(new T[] { item }.AsEnumerable());
		}

		/// <summary>
		/// Invoked when multiple data items are inserted (created) in the enclosing context of this view model.
		/// </summary>
		/// <param name="items">The newly inserted data items.</param>
		protected virtual void OnDataInserted(IEnumerable<T> items)
		{
			EventAggregator.Default.Publish<DataInsertedEvent<T>, IEnumerable<T>>(items);
		}

		/// <summary>
		/// Invoked when a data item is removed from the enclosing context of this view model.
		/// </summary>
		/// <param name="item">The removed data item.</param>
		protected virtual void OnDataRemoved(T item)
		{
			EventAggregator.Default.Publish<DataRemovedEvent<T>, IEnumerable<T>>(new T[] { item }.AsEnumerable());
		}

		/// <summary>
		/// Invoked when multiple data items are removed from the enclosing context of this view model.
		/// </summary>
		/// <param name="items">The removed data items.</param>
		protected virtual void OnDataRemoved(IEnumerable<T> items)
		{
			EventAggregator.Default.Publish<DataRemovedEvent<T>, IEnumerable<T>>(items);
		}

		/// <summary>
		/// Invoked when Item exposed by this view model has errors changed.
		/// </summary>
		/// <param name="e">The <see cref="System.ComponentModel.DataErrorsChangedEventArgs"/> instance containing the event data.</param>
		protected virtual void OnErrorsChanged(DataErrorsChangedEventArgs e)
		{
			if (Item is INotifyDataErrorInfo)
			{
				var notifyDataInfo = (INotifyDataErrorInfo)Item;

				if (notifyDataInfo.HasErrors)
					ErrorMessage = notifyDataInfo.GetErrors(null).OfType<ValidationResult>().FirstOrDefault().ErrorMessage;
				else
					ErrorMessage = null;
			}
		}

		/// <summary>
		/// Invoked when Item exposed by this view model is changed.
		/// </summary>
		/// <param name="oldItem">The old item.</param>
		/// <param name="newItem">The new item.</param>
		protected override void OnItemChanging(T oldItem, T newItem)
		{
			base.OnItemChanging(oldItem, newItem);

			if (oldItem is INotifyPropertyChanged)
				((INotifyPropertyChanged)oldItem).PropertyChanged -= Item_PropertyChanged;

			if (oldItem != null && oldItem is INotifyDataErrorInfo)
				((INotifyDataErrorInfo)oldItem).ErrorsChanged -= Item_ErrorsChanged;

			if (newItem != null)
			{
				if (newItem is INotifyPropertyChanged)
					((INotifyPropertyChanged)newItem).PropertyChanged += Item_PropertyChanged;
			}
			if (newItem != null && newItem is INotifyDataErrorInfo)
				((INotifyDataErrorInfo)newItem).ErrorsChanged += Item_ErrorsChanged;
		}

		/// <summary>
		/// Invoked when item's property is changed.
		/// </summary>
		/// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
		protected virtual void OnItemPropertyChanged(PropertyChangedEventArgs e)
		{
			// Changes made while the item is initializing do not mark
			// the editor as dirty.
			if (!IsInitializing)
				IsDirty = true;
		}

		void Item_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
		{
			OnErrorsChanged(e);
		}

		void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnItemPropertyChanged(e);
		}
		#endregion
	}
}
