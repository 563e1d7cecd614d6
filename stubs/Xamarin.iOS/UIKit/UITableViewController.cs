// Stand-in for Apple's UIKit table view controller (UITableViewController): its view is a table view, which it
// reloads when it first appears and puts in or out of editing with itself.
using System;
using Foundation;

namespace UIKit
{
    [Register("UITableViewController")]
    public class UITableViewController : UIViewController
    {
        private readonly UITableViewStyle style;
        private UITableView tableView;

        public UITableViewController() { }
        public UITableViewController(IntPtr handle) : base(handle) { }
        public UITableViewController(string nibName, NSBundle bundle) : base(nibName, bundle) { }
        public UITableViewController(UITableViewStyle withStyle) { style = withStyle; }

        public virtual UITableView TableView
        {
            get { if (tableView == null) _ = View; return tableView; }
            set { tableView = value; View = value; }
        }

        public virtual bool ClearsSelectionOnViewWillAppear { get; set; } = true;

        public virtual UIRefreshControl RefreshControl
        {
            get { return refreshControl; }
            set { if (refreshControl != null) refreshControl.RemoveFromSuperview(); refreshControl = value; if (value != null) TableView.AddSubview(value); }
        }

        private UIRefreshControl refreshControl;

        public override void LoadView() { TableView = new UITableView(UIScreen.MainScreen.Bounds, style); }

        public override void ViewWillAppear(bool animated)
        {
            base.ViewWillAppear(animated);
            if (TableView == null) return;
            if (!TableView.Loaded) TableView.ReloadData();
            else if (ClearsSelectionOnViewWillAppear) foreach (var indexPath in TableView.IndexPathsForSelectedRows ?? new NSIndexPath[0]) TableView.DeselectRow(indexPath, animated);
        }

        public override void SetEditing(bool editing, bool animated)
        {
            base.SetEditing(editing, animated);
            if (TableView != null) TableView.SetEditing(editing, animated);
        }
    }
}
