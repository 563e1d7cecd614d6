// Stand-in for Apple's UIKit search controllers (UISearchDisplayController with its delegate, UISearchController
// with its results updater): a change of the search bar's text or scope asks the delegate (or updater) and
// reloads the results table.
using System;
using Foundation;

namespace UIKit
{
    public class UISearchDisplayDelegate : NSObject
    {
        public virtual bool ShouldReloadForSearchString(UISearchDisplayController controller, string forSearchString) { return true; }
        public virtual bool ShouldReloadForSearchScope(UISearchDisplayController controller, nint forSearchOption) { return true; }
        public virtual void WillBeginSearch(UISearchDisplayController controller) { }
        public virtual void WillEndSearch(UISearchDisplayController controller) { }
        public virtual void DidEndSearch(UISearchDisplayController controller) { }
    }

    public class UISearchDisplayController : NSObject
    {
        private readonly UIViewController contentsController;
        private UITableView searchResultsTableView;

        public UISearchDisplayController(UISearchBar searchBar, UIViewController viewController)
        {
            SearchBar = searchBar;
            contentsController = viewController;
            viewController.SearchDisplayController = this;
            searchBar.TextChanged += (sender, e) => SearchChanged(Delegate == null || Delegate.ShouldReloadForSearchString(this, searchBar.Text));
            searchBar.SelectedScopeButtonIndexChanged += (sender, e) => SearchChanged(Delegate == null || Delegate.ShouldReloadForSearchScope(this, searchBar.SelectedScopeButtonIndex));
            searchBar.OnEditingStarted += (sender, e) => SetActive(true, true);
            searchBar.CancelButtonClicked += (sender, e) => SetActive(false, true);
        }

        public UISearchBar SearchBar { get; private set; }
        public UISearchDisplayDelegate Delegate { get; set; }
        public bool Active { get; private set; }
        public UITableView SearchResultsTableView { get { return searchResultsTableView ?? (searchResultsTableView = new UITableView(contentsController.View.Bounds, UITableViewStyle.Plain)); } }

        public UITableViewSource SearchResultsSource
        {
            get { return SearchResultsTableView.Source; }
            set { SearchResultsTableView.Source = value; }
        }

        /// <summary>
        /// The animated flag is ignored: the results table is added to or removed from the contents
        /// controller's view at once.
        /// </summary>
        public void SetActive(bool visible, bool animated)
        {
            if (Active == visible) return;
            if (visible)
            {
                if (Delegate != null) Delegate.WillBeginSearch(this);
                Active = true;
                contentsController.View.AddSubview(SearchResultsTableView);
            }
            else
            {
                if (Delegate != null) Delegate.WillEndSearch(this);
                Active = false;
                SearchResultsTableView.RemoveFromSuperview();
                if (Delegate != null) Delegate.DidEndSearch(this);
            }
        }

        private void SearchChanged(bool reload)
        {
            if (reload && Active) SearchResultsTableView.ReloadData();
        }
    }

    public interface IUISearchResultsUpdating
    {
        void UpdateSearchResultsForSearchController(UISearchController searchController);
    }

    [Register("UISearchController")]
    public class UISearchController : UIViewController
    {
        public UISearchController() : this((UIViewController)null) { }

        public UISearchController(UIViewController searchResultsController)
        {
            SearchResultsController = searchResultsController;
            SearchBar = new UISearchBar();
            // Only text and scope changes ask the updater here; UIKit also asks when the search
            // bar becomes first responder.
            SearchBar.TextChanged += (sender, e) => UpdateResults();
            SearchBar.SelectedScopeButtonIndexChanged += (sender, e) => UpdateResults();
        }

        public UIViewController SearchResultsController { get; private set; }
        public UISearchBar SearchBar { get; private set; }
        public IUISearchResultsUpdating SearchResultsUpdater { get; set; }
        public bool HidesNavigationBarDuringPresentation { get; set; } = true;
        public bool DimsBackgroundDuringPresentation { get; set; } = true;

        private void UpdateResults()
        {
            if (SearchResultsUpdater != null) SearchResultsUpdater.UpdateSearchResultsForSearchController(this);
        }
    }
}
