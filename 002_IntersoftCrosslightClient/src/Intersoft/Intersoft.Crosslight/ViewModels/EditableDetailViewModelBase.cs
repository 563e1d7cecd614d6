using System.Windows;
using Intersoft.Crosslight.Input;

namespace Intersoft.Crosslight.ViewModels
{
    /// <summary>
    /// Provides a view model that supports editing.
    /// </summary>
    /// <typeparam name="T">The type of the view model entity.</typeparam>
    public class EditableDetailViewModelBase<T> : DetailViewModelBase<T>
        where T : class
    {
        /// <summary>
        /// Initializes a new instance of the EditableDetailViewModelBase{T} class.
        /// </summary>
        public EditableDetailViewModelBase()
        {
            AddCommand = new DelegateCommand(ExecuteAdd, CanExecuteAdd);
            EditCommand = new DelegateCommand(ExecuteEdit, CanExecuteEdit);
            DeleteCommand = new DelegateCommand(ExecuteDelete, CanExecuteDelete);
        }

        /// <summary>
        /// Gets or sets the AddCommand.
        /// </summary>
        /// <value>The AddCommand.</value>
        public DelegateCommand AddCommand { get; set; }
        /// <summary>
        /// Gets or sets the DeleteCommand.
        /// </summary>
        /// <value>The DeleteCommand.</value>
        public DelegateCommand DeleteCommand { get; set; }
        /// <summary>
        /// Gets or sets the EditCommand.
        /// </summary>
        /// <value>The EditCommand.</value>
        public DelegateCommand EditCommand { get; set; }
        /// <summary>
        /// Determines whether the add operation can be executed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        protected virtual bool CanExecuteAdd(object sender)
        {
            return true;
        }
        /// <summary>
        /// Determines whether the delete operation can be executed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        protected virtual bool CanExecuteDelete(object sender)
        {
            return true;
        }
        /// <summary>
        /// Determines whether the edit operation can be executed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        protected virtual bool CanExecuteEdit(object sender)
        {
            return true;
        }
        /// <summary>
        /// Executes the add operation.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        protected virtual void ExecuteAdd(object parameter)
        {
        }
        /// <summary>
        /// Execute the delete operation.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        protected virtual void ExecuteDelete(object parameter)
        {
        }
        /// <summary>
        /// Executes the edit operation.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        protected virtual void ExecuteEdit(object parameter)
        {
        }
    }
}
