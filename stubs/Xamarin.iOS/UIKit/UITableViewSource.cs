// Stand-in for Apple's UIKit table view data source and delegate, joined as Xamarin's UITableViewSource: the
// table view asks it for its content and tells it what happens. It is also the table's scroll view delegate.
using System;
using Foundation;

namespace UIKit
{
    public class UITableViewSource : UIScrollViewDelegate
    {
        public UITableViewSource() { }
        public UITableViewSource(IntPtr handle) : base(handle) { }

        public virtual nint NumberOfSections(UITableView tableView) { return 1; }
        /// <summary>
        /// Xamarin declares RowsInSection and GetCell abstract, so each source must supply them;
        /// this stub lets a source leave them out and then gives no rows and null cells.
        /// </summary>
        public virtual nint RowsInSection(UITableView tableview, nint section) { return 0; }
        public virtual UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath) { return null; }
        public virtual string TitleForHeader(UITableView tableView, nint section) { return null; }
        public virtual string TitleForFooter(UITableView tableView, nint section) { return null; }
        public virtual UIView GetViewForHeader(UITableView tableView, nint section) { return null; }
        public virtual UIView GetViewForFooter(UITableView tableView, nint section) { return null; }
        public virtual nfloat GetHeightForHeader(UITableView tableView, nint section) { return UITableView.AutomaticDimension; }
        public virtual nfloat GetHeightForFooter(UITableView tableView, nint section) { return UITableView.AutomaticDimension; }
        public virtual nfloat GetHeightForRow(UITableView tableView, NSIndexPath indexPath) { return tableView.RowHeight; }
        public virtual nfloat EstimatedHeight(UITableView tableView, NSIndexPath indexPath) { return tableView.EstimatedRowHeight; }
        public virtual string[] SectionIndexTitles(UITableView tableView) { return null; }
        public virtual nint SectionFor(UITableView tableView, string title, nint atIndex) { return atIndex; }

        public virtual void WillDisplay(UITableView tableView, UITableViewCell cell, NSIndexPath indexPath) { }
        public virtual void WillDisplayHeaderView(UITableView tableView, UIView headerView, nint section) { }
        public virtual void RowSelected(UITableView tableView, NSIndexPath indexPath) { }
        public virtual void RowDeselected(UITableView tableView, NSIndexPath indexPath) { }
        public virtual void AccessoryButtonTapped(UITableView tableView, NSIndexPath indexPath) { }

        public virtual bool CanEditRow(UITableView tableView, NSIndexPath indexPath) { return true; }
        public virtual void WillBeginEditing(UITableView tableView, NSIndexPath indexPath) { }
        public virtual void DidEndEditing(UITableView tableView, NSIndexPath indexPath) { }
        public virtual UITableViewRowAction[] EditActionsForRow(UITableView tableView, NSIndexPath indexPath) { return null; }
        public virtual void CommitEditingStyle(UITableView tableView, UITableViewCellEditingStyle editingStyle, NSIndexPath indexPath) { }
        public virtual bool CanMoveRow(UITableView tableView, NSIndexPath indexPath) { return false; }
        public virtual NSIndexPath CustomizeMoveTarget(UITableView tableView, NSIndexPath sourceIndexPath, NSIndexPath proposedIndexPath) { return proposedIndexPath; }
        public virtual void MoveRow(UITableView tableView, NSIndexPath sourceIndexPath, NSIndexPath destinationIndexPath) { }
    }
}
