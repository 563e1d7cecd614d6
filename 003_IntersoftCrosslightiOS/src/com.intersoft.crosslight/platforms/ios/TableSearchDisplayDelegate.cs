/*
 * Drives a table view controller's search display. Each change of search text or scope calls the
 * view model's Filter with the text and the selected scope title, and sets the filtered table
 * source as the results source. It returns true, so UIKit reloads the results, only when async
 * searching is off. WillBeginSearch and WillEndSearch bracket a search session: they hide the
 * navigation bar and later restore it, toggle the source's IsActive flag, and clear the results
 * source. The _hideAndRestoreMasterViewController flag carries state from begin to end.
 */
using System;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public class TableSearchDisplayDelegate : UISearchDisplayDelegate
    {
        /// <summary>
        /// The table view controller whose filtered source and navigation bar this delegate
        /// manages; the members below assume it also implements ITableViewController.
        /// </summary>
        private UITableViewController controller;
        /// <summary>
        /// Set in WillBeginSearch only when this delegate hid a visible navigation bar, so
        /// WillEndSearch shows the bar again only in that case; it is cleared at the end of every
        /// search.
        /// </summary>
        private bool _hideAndRestoreMasterViewController;

        public TableSearchDisplayDelegate(UITableViewController controller)
        {
            this.controller = controller;
        }

        private ITableViewController iController
        {
            get
            {
                return controller as ITableViewController;
            }
        }

        /// <summary>
        /// Null when the filtered source is not an ObservableTableSource, and then both
        /// ShouldReload methods return false without filtering.
        /// </summary>
        private ObservableTableSource source
        {
            get
            {
                return this.iController.FilteredTableSource as ObservableTableSource;
            }
        }

        public override bool ShouldReloadForSearchString(UISearchDisplayController controller, string forSearchString)
        {
            ObservableTableSource tableSource = this.source;

            if (tableSource != null && tableSource.ViewModel is IFilteredSource)
            {
                IFilteredSource filteredModel = (IFilteredSource)(tableSource.ViewModel);

                string searchOption = null;

                // Example: scope titles ["All", "Name"] with index 1 selected filter with option
                // "Name"; with no scope titles the option stays null.
                if (controller.SearchBar.ScopeButtonTitles != null && controller.SearchBar.ScopeButtonTitles.Length > 0)
                    searchOption = controller.SearchBar.ScopeButtonTitles[controller.SearchBar.SelectedScopeButtonIndex];

                filteredModel.Filter(forSearchString, searchOption);

                // The results source is assigned lazily on the first query of a session;
                // WillEndSearch clears it so the next session assigns it again.
                if (controller.SearchResultsSource == null)
                    controller.SearchResultsSource = this.source;

                // With async searching on, false is returned so UIKit does not reload right away.
                if (!this.iController.EnableAsyncSearching)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Same flow as ShouldReloadForSearchString, but the scope index comes from the argument
        /// and the text from the search bar, because here the scope changed and the text did not.
        /// </summary>
        public override bool ShouldReloadForSearchScope(UISearchDisplayController controller, nint forSearchOption)
        {
            ObservableTableSource tableSource = this.source;

            if (tableSource != null && tableSource.ViewModel is IFilteredSource)
            {
                IFilteredSource filteredModel = (IFilteredSource)(tableSource.ViewModel);

                string searchOption = null;

                if (controller.SearchBar.ScopeButtonTitles != null && controller.SearchBar.ScopeButtonTitles.Length > 0)
                    searchOption = controller.SearchBar.ScopeButtonTitles[forSearchOption];

                filteredModel.Filter(controller.SearchBar.Text, searchOption);

                if (controller.SearchResultsSource == null)
                    controller.SearchResultsSource = this.source;

                if (!this.iController.EnableAsyncSearching)
                    return true;
            }

            return false;
        }

        public override void WillBeginSearch(UISearchDisplayController controller)
        {
            // The navigation bar is hidden only when IsOS7 returns false and the bar is currently
            // visible.
            if (!this.controller.IsOS7())
            {
                if (this.controller.NavigationController != null && !this.controller.NavigationController.NavigationBar.Hidden)
                {
                    this._hideAndRestoreMasterViewController = true;
                    this.controller.NavigationController.SetNavigationBarHidden(true, true);
                }
            }

            // Copies the main table's detail navigation target onto the results table, so a
            // selected result uses the same target.
            controller.SearchResultsTableView.SetPropertyValue(BindableProperties.DetailNavigationTargetProperty, 
                                                               this.controller.TableView.GetPropertyValue(BindableProperties.DetailNavigationTargetProperty));
            this.source.IsActive = true;
        }

        public override void DidEndSearch(UISearchDisplayController controller)
        {
        }

        public override void WillEndSearch(UISearchDisplayController controller)
        {
            if (!this.controller.IsOS7())
            {
                if (this.controller.NavigationController != null)
                {
                    if (this._hideAndRestoreMasterViewController)
                        this.controller.NavigationController.SetNavigationBarHidden(false, true);
                }
            }

            // If the navigation controller sits in a split view shown in a popover, its
            // master-detail controller re-synchronizes selection after the search.
            IMasterDetailViewController masterDetail = this.controller.NavigationController.GetSplitViewControllerInPopover() as IMasterDetailViewController;

            if (masterDetail != null)
                masterDetail.SynchronizeSelection(false);

            // Only a DynamicHeightTableSource triggers a reload of the main table here.
            if (this.source is DynamicHeightTableSource)
                this.iController.TableView.ReloadData();

            this._hideAndRestoreMasterViewController = false;
            this.source.IsActive = false;

            controller.SearchResultsSource = null;
        }
    }
}
