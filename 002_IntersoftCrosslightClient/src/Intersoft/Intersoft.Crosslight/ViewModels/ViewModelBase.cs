using System;
using System.ComponentModel;

namespace Intersoft.Crosslight.ViewModels
{
    /// <summary>
    /// Provides the base class of every viewmodel: property change notification, the navigation
    /// service of its view and string-keyed property access for the binding engine.
    /// </summary>
    public abstract class ViewModelBase : IViewModel, INavigable, IPropertyAccessor
    {
        private string title;
        private INavigationService navigationService;

        /// <summary>
        /// Initializes a new instance of the ViewModelBase class.
        /// </summary>
        protected ViewModelBase()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ViewModelBase class relative to the specified owner.
        /// </summary>
        protected ViewModelBase(IViewModel owner)
        {
            this.Owner = owner;
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the ViewModel that owns this ViewModel.
        /// </summary>
        public IViewModel Owner { get; private set; }

        /// <summary>
        /// Gets the context of the running application.
        /// </summary>
        public IApplicationContext Context
        {
            get
            {
                var applicationService = ServiceProvider.GetService<IApplicationService>();
                return applicationService != null ? applicationService.GetContext() : null;
            }
        }

        /// <summary>
        /// Gets or sets the title of the ViewModel.
        /// </summary>
        public virtual string Title
        {
            get { return title; }
            set
            {
                if (title != value)
                {
                    title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Gets the navigation service of the view that hosts this ViewModel, created on first use.
        /// </summary>
        public INavigationService NavigationService
        {
            get
            {
                if (navigationService == null)
                {
                    navigationService = ServiceProvider.GetService<INavigationService>(true);

                    if (navigationService != null)
                        navigationService.Initialize(this);
                }

                return navigationService;
            }
        }

        /// <summary>
        /// Called when the view of this ViewModel has been navigated to.
        /// </summary>
        public virtual void Navigated(NavigatedParameter parameter)
        {
            var applicationService = ServiceProvider.GetService<IApplicationService>();

            if (applicationService != null)
                applicationService.OnViewModelNavigated(this, parameter);
        }

        /// <summary>
        /// Determines whether the specified navigation target may be navigated to.
        /// </summary>
        public virtual bool ShouldNavigate(NavigationTarget target)
        {
            return true;
        }

        /// <summary>
        /// Releases the services held by this ViewModel.
        /// </summary>
        public virtual void DisposeServices()
        {
            navigationService = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

            var applicationService = ServiceProvider.GetService<IApplicationService>();

            if (applicationService != null)
                applicationService.OnViewModelDisposed(this);
        }

        /// <summary>
        /// Releases the resources used by the ViewModel.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
                DisposeServices();
        }

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;

            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Allows derived classes to update resources that are localized to the ViewModel.
        /// </summary>
        protected virtual void UpdateResources()
        {
        }

        #region IPropertyAccessor Members

        /// <summary>
        /// Returns the value of a bindable member, or null when the ViewModel has no accessor for it.
        /// </summary>
        protected virtual object GetValue(string propertyName)
        {
            return null;
        }

        /// <summary>
        /// Sets the value of a bindable member that the ViewModel has an accessor for.
        /// </summary>
        protected virtual void SetValue(string propertyName, object value)
        {
        }

        /// <summary>
        /// Verifies whether the ViewModel has an accessor for the specified member.
        /// </summary>
        protected virtual bool HasPropertyAccessor(string propertyName)
        {
            return false;
        }

        /// <summary>
        /// Gets the type of a bindable member that the ViewModel has an accessor for.
        /// </summary>
        protected virtual Type GetType(string propertyName)
        {
            return null;
        }

        object IPropertyAccessor.GetValue(string propertyName)
        {
            return GetValue(propertyName);
        }

        void IPropertyAccessor.SetValue(string propertyName, object value)
        {
            SetValue(propertyName, value);
        }

        bool IPropertyAccessor.HasPropertyAccessor(string propertyName)
        {
            return HasPropertyAccessor(propertyName);
        }

        Type IPropertyAccessor.GetType(string propertyName)
        {
            return GetType(propertyName);
        }

        #endregion
    }

    /// <summary>
    /// Provides the base class of a viewmodel that works on items of type T.
    /// </summary>
    public abstract class ViewModelBase<T> : ViewModelBase where T : class
    {
        protected ViewModelBase()
        {
        }

        protected ViewModelBase(IViewModel owner)
            : base(owner)
        {
        }
    }
}
