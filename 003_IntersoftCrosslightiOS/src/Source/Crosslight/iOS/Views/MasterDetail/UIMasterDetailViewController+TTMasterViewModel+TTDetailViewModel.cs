/*
 * Hosts a master list and a detail screen side by side, each driven by its own typed view model.
 * Both child controllers are found from the view model types, built, wrapped and installed when
 * the base class calls InitializeViewControllers during ViewDidLoad. Once the view has appeared,
 * SetInitialSelection selects the first row and navigates the detail side to TDetailViewModel. If
 * the list has no items yet, it waits for the master view model's Items change and then tries
 * again. The detail view model passed to the constructor is disposed together with the view.
 */
using System;

using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public class UIMasterDetailViewController<TMasterViewModel, TDetailViewModel> :
        UIMasterDetailViewController<TMasterViewModel>
        where TMasterViewModel : class, IViewModel
        where TDetailViewModel : class, IDetailViewModel
    {
        #region Private Fields

        /// <summary>
        /// Set only by the two-view-model constructor; it becomes the detail controller's view
        /// model and is disposed in OnViewDisposed.
        /// </summary>
        private TDetailViewModel detailViewModel = null;

        #endregion

        #region Constructors

        public UIMasterDetailViewController() :
            base()
        {
        }

        public UIMasterDetailViewController(IntPtr handle) :
            base(handle)
        {
        }

        public UIMasterDetailViewController(TMasterViewModel masterViewModel) :
            base(masterViewModel)
        {
        }

        public UIMasterDetailViewController(TMasterViewModel masterViewModel, TDetailViewModel detailViewModel)
            : base(masterViewModel)
        {
            this.detailViewModel = detailViewModel;
        }

        public UIMasterDetailViewController(string nibName, NSBundle bundle)
            : base(nibName, bundle)
        {
        }

        #endregion

        #region Protected Virtual and Abstract Methods

        #region Overloadable

        protected override void InitializeViewControllers()
        {
            UIViewController masterViewController = null;
            UIViewController detailViewController = null;

            // The master lookup requires a type that fits IMasterDetailViewController, passing
            // true. The detail lookup has no such constraint and passes false.
            var masterControllerType = ApplicationManager.FindViewContextType(
                new NavigationTarget(typeof(TMasterViewModel)), typeof(IMasterDetailViewController), true);
            var detailControllerType = ApplicationManager.FindViewContextType(
                new NavigationTarget(typeof(TDetailViewModel)), (Type)null, false);

            #region METHOD IMPLEMENTATION

            if (masterControllerType != null)
            {
                masterViewController = this.CreateViewController(masterControllerType, viewModel);
            }

            if (detailControllerType != null)
            {
                detailViewController = this.CreateViewController(detailControllerType, detailViewModel);
            }

            // Both checks run after both creations, so a missing detail controller fails just as
            // hard as a missing master.
            if (masterViewController == null)
                throw new Exception("The view context for the specified MasterViewModel could not be found");

            if (detailViewController == null)
                throw new Exception("The view context for the specified DetailViewModel could not be found");

            // The types and controllers are stored before any navigation wrapping.
            // MasterViewController and DetailViewController therefore point to the content
            // controllers, not to their UINavigationController wrappers.
            MasterViewControllerType = masterControllerType;
            MasterViewController = masterViewController;

            DetailViewControllerType = detailControllerType;
            DetailViewController = detailViewController;

            if (masterViewController is UITableViewController)
            {
                // Because master view and detail view share the same navigation controller
                // we should stop the view controller to clear its selection
                (masterViewController as UITableViewController).ClearsSelectionOnViewWillAppear = false;
            }

            if (EnsureNavigationContext)
            {
                masterViewController = new UINavigationController(masterViewController);
                detailViewController = new UINavigationController(detailViewController);
            }

            ViewControllers = new UIViewController[] { masterViewController, detailViewController };

            // A fresh delegate is created on each call. SetDetailViewController in the base class
            // reads its Shown state and button item.
            Delegate = new MasterDetailDelegate();

            #endregion
        }

        protected override void OnViewDisposed()
        {
            // Base runs first and disposes the master view model. The detail view model is
            // released after it and the field is cleared, so later disposals skip it.
            base.OnViewDisposed();

            if (detailViewModel != null)
            {
                detailViewModel.Dispose();
                detailViewModel = null;
            }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Unlike the base version, this does not follow a NavigationItem's target. It always
        /// navigates to TDetailViewModel with the selected item as Data, and only when nothing is
        /// selected yet.
        /// </summary>
        public override void SetInitialSelection(Foundation.NSIndexPath index = null, bool isProgrammatic = false)
        {
            // With no index given, the first row of the first section is used.
            if (index == null)
                index = NSIndexPath.FromRowSection(0, 0);

            var masterViewModel = MasterViewModel as IListViewModel;
            if (masterViewModel != null)
            {
                if (masterViewModel.Items != null)
                {
                    #region METHOD IMPLEMENTATION

                    if (masterViewModel.SelectedItem == null)
                    {
                        var tableController = this.MasterViewController as ITableViewController;
                        if (tableController != null)
                        {
                            var listAccessor = tableController.TableSource as IListAccessor;

                            // Without a list accessor SelectedItem stays null, and the null check
                            // below then skips navigation.
                            if (listAccessor != null)
                                masterViewModel.SelectedItem = listAccessor.GetItemAt(IndexPathHelper.FromNSIndexPath(index));

                            var navigable = masterViewModel as INavigable;
                            if (navigable != null && masterViewModel.SelectedItem != null)
                            {
                                navigable.NavigationService.Navigate<TDetailViewModel>(new NavigationParameter()
                                {
                                    Data = masterViewModel.SelectedItem
                                });
                            }
                        }
                    }

                    #endregion
                }
                else if(isProgrammatic == false)
                {
                    // Hack for list view synchronization since MonoTouch doesn't
                    // notify when all rows have been updated
                    ((System.ComponentModel.INotifyPropertyChanged)masterViewModel).PropertyChanged += 
                        OnListViewPropertyChanged;
                }
            }     
        }

        /// <summary>
        /// This handler removes itself on the first "Items" change, so at most one retry is
        /// scheduled per subscription. The retry passes isProgrammatic: true, so if Items is still
        /// null it does not subscribe again. This prevents an endless subscribe and retry loop.
        /// </summary>
        private void OnListViewPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Hack for list view synchronization since MonoTouch doesn't
            // notify when all rows have been updated
            if (e.PropertyName == "Items")
            {
                ((System.ComponentModel.INotifyPropertyChanged)sender)
                    .PropertyChanged -= OnListViewPropertyChanged;

                // It seems MonoTouch executes this call BEFORE the ListView binder call
                // procesed property changes. This leads to UIInternalInconsistency exceptions
                // thrown, because the UITableView in the list view binder is actually bound
                // to the data source before the binder call...
                // We need to wait until any pending processes have finished to set the initial
                // selection...
                this.View.RunOnUIThread(10, () => 
                    {
                        // Selection is deferred through RunOnUIThread so the list binder can first
                        // apply the new items to the table.
                        this.SetInitialSelection(isProgrammatic: true);
                    });
            }
        }

        /// <summary>
        /// Matches exactly the detail controller type stored by InitializeViewControllers. A
        /// subclass or a null argument does not match unless that stored type is itself null.
        /// </summary>
        public override bool IsDetailViewControllerOfType(Type detailViewControllerType)
        {
            return DetailViewControllerType == detailViewControllerType;
        }

        public override bool IsMasterViewControllerOfType(Type masterViewControllerType)
        {
            return MasterViewControllerType == masterViewControllerType;
        }

        #endregion
    }
}
