namespace Intersoft.Crosslight.ViewModels
{
    public abstract class DrawerViewModelBase : ViewModelBase, IDrawerViewModel
    {
        #region Private members

        private IViewModel leftViewModel;
        private IViewModel centerViewModel;
        private IViewModel rightViewModel;
        private DrawerSide? openedDrawer;
        private bool isNavigated;

        #endregion

        #region Constructor

        public DrawerViewModelBase()
        {
        }

        public DrawerViewModelBase(IViewModel leftViewModel, IViewModel centerViewModel)
        {
            this.leftViewModel = leftViewModel;
            this.centerViewModel = centerViewModel;
        }

        public DrawerViewModelBase(IViewModel leftViewModel, IViewModel centerViewModel, IViewModel rightViewModel)
            : this(leftViewModel, centerViewModel)
        {
            this.rightViewModel = rightViewModel;
        }

        #endregion

        #region IDrawerViewModel

        /// <summary>
        /// Gets or sets the right view model.
        /// </summary>
        /// <value>The right view model.</value>
        public virtual IViewModel RightViewModel
        {
            get { return this.rightViewModel; }
            set
            {
                if (this.rightViewModel != value)
                {
                    this.rightViewModel = value;
                    OnPropertyChanged("RightViewModel");
                }
            }
        }

        /// <summary>
        /// Gets the center view model.
        /// </summary>
        /// <value>The center view model.</value>
        public virtual IViewModel CenterViewModel
        {
            get { return this.centerViewModel; }
            set
            {
                if (this.centerViewModel != value)
                {
                    this.centerViewModel = value;
                    OnPropertyChanged("CenterViewModel");
                }
            }
        }

        /// <summary>
        /// Gets the left view model.
        /// </summary>
        /// <value>The left view model.</value>
        public virtual IViewModel LeftViewModel
        {
            get { return this.leftViewModel;  }
            set
            {
                if (this.leftViewModel != value)
                {
                    this.leftViewModel = value;
                    OnPropertyChanged("LeftViewModel");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is open.
        /// </summary>
        /// <value><c>true</c> if this instance is open; otherwise, <c>false</c>.</value>
        public virtual bool IsOpen
        {
            get { return this.openedDrawer.HasValue; }
        }

        /// <summary>
        /// Gets the opened drawer.
        /// </summary>
        /// <value>The opened drawer.</value>
        public virtual DrawerSide OpenedDrawer
        {
            get { return openedDrawer.HasValue ? openedDrawer.Value : DrawerSide.Left; }
        }

        protected virtual bool IsNavigated
        {
            get { return this.isNavigated; }
            private set
            {
                if (this.isNavigated != value)
                {
                    this.isNavigated = value;
                    OnPropertyChanged("IsNavigated");
                }
            }
        }
        
        public override void Navigated(NavigatedParameter parameter)
        {
            base.Navigated(parameter);
            IsNavigated = true;
        }

        /// <summary>
        /// Open the specified drawer side.
        /// </summary>
        /// <param name="side">The drawer side to open.</param>
        public virtual void Open(DrawerSide side)
        {
            openedDrawer = side;
            OnPropertyChanged("OpenedDrawer");
            OnPropertyChanged("IsOpen");
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public virtual void Close()
        {
            openedDrawer = null;
            OnPropertyChanged("OpenedDrawer");
            OnPropertyChanged("IsOpen");
        }

        #endregion
    }
}
