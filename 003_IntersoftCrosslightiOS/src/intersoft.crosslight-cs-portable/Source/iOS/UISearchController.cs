/*
 * Wraps UIKit's search controller so that a view-model-driven results controller filters its items
 * as the user types. The parameterless constructor looks up the view-context type registered for
 * TViewModel, creates it as the results controller, and switches table controllers to filter mode.
 * Every constructor then makes the instance its own results updater and gives the results
 * controller a property pointing back to it. Each search update passes the search bar text and the
 * selected scope title to the IFilteredSource view model behind the results table source. When the
 * controller disappears, it raises ViewDismissed with a Back result unless it was closed from
 * navigation, then clears that back-link.
 */
#region Using Directives

using System;
using UIKit;
using Foundation;
using ObjCRuntime;

#endregion

namespace Intersoft.Crosslight.iOS
{
    public class UISearchController<TViewModel> : UISearchController, IViewContext, ISupportViewModel, IViewModelInitializer, IViewNotification, IUISearchResultsUpdating where TViewModel : class, IViewModel
    {
        #region Fields

        private IViewModel viewModel;
        private UIViewController sourceController;

        #endregion

        #region Constructors
        
        public UISearchController()
            : base(DispatchViewContext(typeof(TViewModel)))
        {
            HidesNavigationBarDuringPresentation = false;
            
            Initialize();
        }

        public UISearchController(IViewModel viewModel) {
            this.viewModel = viewModel;

            DimsBackgroundDuringPresentation = false;

            Initialize();
        }
                
        public UISearchController(IViewModel viewModel, UITableViewController viewController) : base(viewController) {
            this.sourceController = viewController;
            this.viewModel = viewModel;

            DimsBackgroundDuringPresentation = false;

            Initialize();
        }

        #endregion

        #region Private Methods/Initializers

        /// <summary>
        /// Runs before the base constructor, so it is static and can't use instance state; it
        /// creates the registered view context with its parameterless constructor and puts table
        /// controllers into filtered-item mode.
        /// </summary>
        private static UIViewController DispatchViewContext(System.Type viewModelType) {
            System.Type viewString = ApplicationManager.FindViewContextType(new NavigationTarget(viewModelType),
                            typeof(UISearchController<TViewModel>), false);

            // Throws when no view context is registered for the view model, so construction stops
            // here.
            if (viewString == null)
                throw new System.Exception("View context for '" + viewModelType + "' couldn't be found.");

            UIViewController viewController = Activator.CreateInstance(viewString) as UIViewController;

            var tableController = viewController as ITableViewController;

            if (tableController != null)
                tableController.TableSourceMode = TableSourceMode.FilterItems;

            // Lets the results view stretch with whatever space the search controller gives it.
            viewController.View.AutoresizingMask = UIViewAutoresizing.FlexibleHeight | UIViewAutoresizing.FlexibleWidth;
            
            return viewController;
        }

        /// <summary>
        /// Shared by all constructors; the back-link is set only when a results controller exists,
        /// which the constructor taking just a view model doesn't pass to the base.
        /// </summary>
        private void Initialize() {
            SearchResultsUpdater = this;
            if (SearchResultsController != null)
                SearchResultsController.SetPropertyValue(UIProperties.SourceViewControllerProperty, this);
        }

        #endregion

        #region IUISearchResultsUpdating implementation

        /// <summary>
        /// Each early return leaves the current filter as it is: no table results controller, a
        /// dismissal in progress, a source that isn't observable, or a view model that can't
        /// filter.
        /// </summary>
        public virtual void UpdateSearchResultsForSearchController(UISearchController searchController) {
            var controller = searchController.SearchResultsController as ITableViewController;

            if (controller == null)
                return;

            var source = controller.TableSource as ObservableTableSource;

            if (IsBeingDismissed)
                return;

            if (source == null)
                return;

            var filteredSource = source.ViewModel as IFilteredSource;

            if (filteredSource == null)
                return;

            string filtering = null;

            // With scope buttons, the selected title is the second filter argument; for example,
            // titles {"All","Name"} with index 1 give "Name". Without scope buttons it stays null.
            if (searchController.SearchBar.ScopeButtonTitles != null && searchController.SearchBar.ScopeButtonTitles.Length > 0)
                filtering = searchController.SearchBar.ScopeButtonTitles[searchController.SearchBar.SelectedScopeButtonIndex];

            filteredSource.Filter(searchController.SearchBar.Text, filtering);
        }

        #endregion

        #region Public Methods/IViewContext Implementation
        
        public override void ViewDidDisappear(bool animated) {
            base.ViewDidDisappear(animated);

            // Only a dismissal not flagged as closed from navigation is reported to listeners as
            // Back.
            if (ManagedPropertyBag.GetValue(this, UIProperties.IsClosedFromNavigationProperty.Name) == null)
                OnViewDismissed(new NavigationResult(NavigationResultAction.Back));

            // Removes the back-link once the controller is off screen.
            this.SetPropertyValue(UIProperties.SourceViewControllerProperty, null);
        }

        /// <summary>
        /// Does nothing without subscribers; otherwise it stamps the result with the current
        /// ViewModel as sender.
        /// </summary>
        protected void OnViewDismissed(NavigationResult result) {
            if (ViewDismissed != null) {
                result.Sender = ViewModel;
                ViewDismissed(this, new DismissViewEventArgs(result));
            }
        }
        
        void IViewContext.OnViewDismissed(NavigationResult result) {
            OnViewDismissed(result);
        }
        
        object IViewContext.FindName(string name) {
            throw new NotSupportedException();
        }
        
        T IViewContext.FindName<T>(string name) {
            throw new NotSupportedException();
        }

        #endregion

        #region IViewModelInitializer Implementation

        void IViewModelInitializer.SetViewModel(IViewModel viewModel) {
            // Keeps the value only if it is a TViewModel; any other view model leaves the field
            // null, so ViewModel falls back to the results controller.
            this.viewModel = viewModel as TViewModel;
        }

        #endregion

        #region Events

        public event EventHandler<DismissViewEventArgs> ViewDismissed;
        
        #endregion

        public IViewModel ViewModel {
            get {
                // Falls back to the results controller's view model when none was stored, as after
                // the parameterless constructor.
                return viewModel ?? ((IViewContext)SearchResultsController).ViewModel;
            }
        }
    }
}
