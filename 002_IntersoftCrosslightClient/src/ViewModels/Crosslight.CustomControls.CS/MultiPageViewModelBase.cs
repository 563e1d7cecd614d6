namespace Intersoft.Crosslight.ViewModels
{
    /// <summary>
    /// Represents the view model corresponding to a multipage.
    /// </summary>
    public class MultiPageViewModelBase : ViewModelBase, IMultiPageViewModel
    {
        private NavigationItem[] itemsSource;
        private IViewModel _selectedViewModel;
        private int selectedIndex = -1;
        
        /// <summary>
        /// The view model that corresponding to the MultiPage.
        /// </summary>
        public IViewModel SelectedViewModel
        {
            get
            {
                return _selectedViewModel;
            }
            set
            {
                if (_selectedViewModel != value)
                {
                    _selectedViewModel = value;
                    OnPropertyChanged("SelectedViewModel");
                }
            }
        }
        
        /// <summary>
        /// The index of the selected view model.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                if (selectedIndex != value)
                {
                    OnSelectedIndexChanging(selectedIndex, value);
                    selectedIndex = value;
                    OnPropertyChanged("SelectedIndex");
                    OnSelectedIndexChanged(selectedIndex);
                }
            }
        }
        
        /// <summary>
        /// The collection of NavigationItems in this Page.
        /// </summary>
        public virtual NavigationItem[] Items
        {
            get
            {
                return this.itemsSource;
            }
            set
            {
                if (this.itemsSource != value)
                {
                    this.itemsSource = value;
                    OnPropertyChanged("Items");
                    
                    if (itemsSource != null && itemsSource.Length > 0)
                        SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Invoked when the Selected Index is about to change
        /// </summary>
        /// <param name="oldIndex">The old index</param>
        /// <param name="newIndex">The new index</param>
        protected virtual void OnSelectedIndexChanging(int oldIndex, int newIndex)
        {
        }
        
        /// <summary>
        /// Invoked when the Selected Index changes
        /// </summary>
        /// <param name="newIndex">The new index</param>
        protected virtual void OnSelectedIndexChanged(int newIndex)
        {
        }
    }
}
