/*
 * Measures a height for each row of a bound table view. It binds the row's item into one hidden
 * template cell, measures that cell and returns the result, unless a fixed RowHeight is set.
 * GetHeightForRow falls back to this measurement whenever RowHeight is -1. GetOffscreenCellHeight
 * can store results in a dictionary keyed by section and row, and EstimatedHeight also reads that
 * dictionary. Collection changes clear the stored heights. Status bar frame changes clear them
 * too, copy visible cell frames onto the hidden cell and reload the table. With
 * BufferRowHeightCalculation set, each reload measures every row up front.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;
using Foundation;
using UIKit;
using CoreFoundation;
using CoreGraphics;
using Intersoft.Crosslight;

namespace Intersoft.Crosslight.iOS
{
    public class DynamicHeightTableSource : ObservableTableSource
    {
        private NSObject orientationToken;
        /// <summary>
        /// -1 means measure each row; any other value is returned unchanged by GetHeightForRow for
        /// every row.
        /// </summary>
        private nfloat rowHeight = -1;
        private bool cacheRowHeight;
        private bool bufferRowHeightCalculation;


        /// <summary>
        /// Keys join section and row with an underscore; section 2, row 5 gives "2_5". Because keys
        /// are positional, they must be cleared whenever items shift.
        /// </summary>
        private Dictionary<string, nfloat> rowHeights = new Dictionary<string, nfloat>();
        /// <summary>
        /// A single cell is created lazily on first measurement and rebound for every row measured,
        /// so measurements never run concurrently on it.
        /// </summary>
        private UITableViewCell offscreenCell;

        public DynamicHeightTableSource() 
        {
            Initialize();
        }

        public DynamicHeightTableSource(UIViewController viewController, ItemBindingDescription bindingDescription, IViewModel viewModel) : 
            base(viewController, bindingDescription, viewModel)
        {
            Initialize();
        }

        public DynamicHeightTableSource(UIViewController viewController, ItemBindingDescription bindingDescription, IViewModel viewModel, UITableView specificTableView) :
            base(viewController, bindingDescription, viewModel, specificTableView)
        {
            Initialize();
        }

        public bool CacheRowHeight
        {
            get { return cacheRowHeight; }
            set { cacheRowHeight = value; }
        }

        public bool BufferRowHeightCalculation
        {
            get { return bufferRowHeightCalculation; }
            set { bufferRowHeightCalculation = value; }
        }

        public virtual nfloat RowHeight
        {
            get { return rowHeight; }
            set { rowHeight = value; }
        }

        public UITableViewCell OffscreenCell
        {
            get { return offscreenCell; }
            private set { offscreenCell = value; }
        }

        /// <summary>
        /// The base reload runs first, so NumberOfSections and RowsInSection already see the new
        /// items when rows are measured.
        /// </summary>
        protected override void ReloadTableView(UITableView tableView, IEnumerable items)
        {
            base.ReloadTableView(tableView, items);

            if (BufferRowHeightCalculation)
            {
                // Every row in every section is measured here, so the cost grows with the item
                // count. The results are only kept for later queries when CacheRowHeight is also
                // true.
                int sections = (int)NumberOfSections(tableView);

                for (int section = 0; section < sections; section++)
                {
                    int rows = (int)RowsInSection(tableView, section);

                    for (int row = 0; row < rows; row++)
                    {
                        // Calling this method buffers the calculation of cell heights
                        // when it is called during the handler of the Reloaded event.
                        GetOffscreenCellHeight(tableView, NSIndexPath.FromRowSection(row, section));
                    }
                }
            }
        }

        public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
        {
            UITableViewCell cell = base.GetCell(tableView, indexPath);

            ISupportDynamicHeight dynamicHeightCell = cell as ISupportDynamicHeight;

            if (dynamicHeightCell != null)
            {
                // Looks up the item at the same row and section so the cell can adapt its content
                // before it is shown.
                object item = GetItemAt(IndexPath.FromRowSection(indexPath.Row, indexPath.Section));
                dynamicHeightCell.WillDisplay(TableViewController, item);
            }

            return cell;
        }

        protected virtual UITableViewCell GetOffscreenCell(UITableView tableView)
        {
            // Returns null when the table's controller is not an ITableViewController or has no
            // CellTemplate.
            ITableViewController controller = tableView.GetViewController() as ITableViewController;

            if (controller != null && controller.CellTemplate != null)
            {
                return controller.CellTemplate.Instantiate<UITableViewCell>();
            }

            return null;
        }

        protected virtual void ConfigureOffscreenCell(UITableView tableView, NSIndexPath indexPath)
        {
            object item = GetItemAt(IndexPath.FromRowSection(indexPath.Row, indexPath.Section));
            PerformItemBinding(OffscreenCell, item);
        }

        protected virtual nfloat GetOffscreenCellHeight(UITableView tableView, NSIndexPath indexPath)
        {
            nfloat height = 0;

            // Created before the cache check, so even a cached lookup ensures the template cell
            // exists.
            if (offscreenCell == null)
                offscreenCell = GetOffscreenCell(tableView);

            // A cached row returns here, skipping both binding and layout.
            if (CacheRowHeight && this.rowHeights.ContainsKey(indexPath.Section + "_" + indexPath.Row))
            {
                return this.rowHeights[indexPath.Section + "_" + indexPath.Row];
            }

            // Binding must come before measuring, because the measured size depends on the bound
            // content.
            ConfigureOffscreenCell(tableView, indexPath);

            if (OffscreenCell is ISupportDynamicHeight)
            {
                var item = GetItemAt(IndexPath.FromRowSection(indexPath.Row, indexPath.Section));
                // Cells implementing ISupportDynamicHeight report their own height from the
                // controller and item.
                height = (float)((ISupportDynamicHeight)OffscreenCell).GetHeight(TableViewController, item);
            }
            else
            {
                var view = OffscreenCell.ContentView;


                // Otherwise Auto Layout shrinks the content view to its smallest size that
                // satisfies its constraints, and only the height of that size is used.
                height = view.SystemLayoutSizeFittingSize(UIView.UILayoutFittingCompressedSize).Height;
            }

            if (CacheRowHeight)
            {
                // Add cannot meet a duplicate key here, since with CacheRowHeight true an existing
                // key already returned above.
                this.rowHeights.Add(indexPath.Section + "_" + indexPath.Row, height);
            }

            return height;
        }

        public override nfloat EstimatedHeight(UITableView tableView, NSIndexPath indexPath)
        {
            // A stored height serves as the estimate only in per-row mode; otherwise the table's
            // own EstimatedRowHeight is returned.
            if (this.RowHeight == -1 && (CacheRowHeight && this.rowHeights.ContainsKey(indexPath.Section + "_" + indexPath.Row)))
            {
                return this.rowHeights[indexPath.Section + "_" + indexPath.Row];
            }

            return tableView.EstimatedRowHeight;
        }

        public override nfloat GetHeightForRow(UITableView tableView, NSIndexPath indexPath)
        {
            nfloat height = this.RowHeight;

            // With RowHeight set to 44, every row gets 44 and nothing is measured.
            if (height == -1)
            {
                height = GetOffscreenCellHeight(tableView, indexPath);
            }
         
            return height;             
        }

        /// <summary>
        /// With updateOffscreenCell, copies the first visible cell's frame and its content subview
        /// frames onto the hidden cell, so the next measurement uses the current layout width. The
        /// loop always reads index 0 and breaks after one pass, so it runs once, or not at all when
        /// no cells are visible. It relies on the hidden cell's content view having at least as
        /// many subviews, in the same order.
        /// </summary>
        public virtual void InvalidateRowCache(bool updateOffscreenCell = false)
        {
            if (updateOffscreenCell)
            {
                for (int index = TableView.VisibleCells.Length; index > 0; index--)
                {
                    var cell = TableView.VisibleCells[0];

                    if (cell != null)
                    {
                        OffscreenCell.Frame = cell.Frame;

                        for (int i = 0; i < cell.ContentView.Subviews.Length; i++)
                        {
                            OffscreenCell.ContentView.Subviews[i].Frame = cell.ContentView.Subviews[i].Frame;
                        }
                    }

                    break;
                }
            }

            // When caching is off nothing is stored, so there is nothing to clear.
            if (CacheRowHeight)
            {
                this.rowHeights.Clear();
            }
        }

        /// <summary>
        /// Reruns WillDisplay on each visible ISupportDynamicHeight cell with its current item, as
        /// GetCell does, without reloading. It reads the TableView property rather than the
        /// parameter.
        /// </summary>
        public virtual void UpdateVisibleCells(UITableView tableView)
        {
            UITableViewCell[] cells = TableView.VisibleCells;
            foreach (UITableViewCell cell in cells)
            {
                ISupportDynamicHeight dynamicHeightCell = cell as ISupportDynamicHeight;

                if (dynamicHeightCell != null)
                {
                    object item = GetItemAt(IndexPathHelper.FromNSIndexPath(TableView.IndexPathForCell(cell)));
                    dynamicHeightCell.WillDisplay(TableViewController, item);
                }
            }
        }

        protected override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // After any insertion, removal, move, replacement or reset, the positional keys no
            // longer match their items. The cache is therefore cleared before the base class
            // reacts to the change.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Reset:
                    InvalidateRowCache();
                    break;

                default:
                    break;
            }

            base.OnCollectionChanged(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the reference is dropped here; the cell itself is not disposed.
                UITableViewCell c = OffscreenCell;
                if (c != null)
                {
                    OffscreenCell = null;
                }

                rowHeights.Clear();
            }

            // Removing the observer outside the disposing check means the notification is also
            // unregistered on the non-disposing path.
            if (orientationToken != null)
                NSNotificationCenter.DefaultCenter.RemoveObserver(orientationToken);
            
            base.Dispose(disposing);
        }


        private void Initialize()
        {
            // A status bar frame change is treated as an orientation change. The token is kept so
            // Dispose can remove the observer.
            orientationToken = NSNotificationCenter.DefaultCenter.AddObserver(
                    UIApplication.DidChangeStatusBarFrameNotification, new Action<NSNotification>(OnDeviceOrientationChanging));
        }

        /// <summary>
        /// Rewrites constraints held by the cell so they target the content view instead of the
        /// cell. ToList copies the collection first, so removing constraints during the loop is
        /// allowed.
        /// </summary>
        private void MoveConstraintsToContentView(UITableViewCell cell)
        {
            var constraints = cell.Constraints.ToList();

            foreach (var constraint in constraints)
            {
                // Remove constraint from the cell.
                cell.RemoveConstraint(constraint);

                // It may be an item or a view.
                var firstItem = (constraint.FirstItem == cell) ? cell.ContentView : constraint.FirstItem as UIView;
                var secondItem = (constraint.SecondItem == cell) ? cell.ContentView : constraint.SecondItem as UIView;

                // Either one of the items is directly attached to the cell. We will copy
                // over autosizing constraints of the cell to the contentView, as well
                // as constraints between the contents of the cell and actual 'outside'
                // constraints.

                if (firstItem.Superview != cell || firstItem == cell.ContentView)
                {
                    // Constraints touching a direct subview of the cell other than the content
                    // view are removed and not recreated.
                    if (secondItem.Superview != cell || secondItem == cell.ContentView)
                    {
                        var newCell = NSLayoutConstraint.Create(firstItem, constraint.FirstAttribute, constraint.Relation, secondItem, constraint.SecondAttribute, constraint.Multiplier, constraint.Constant);
                        cell.ContentView.AddConstraint(newCell);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing until a row has been measured and the hidden cell exists. Otherwise it
        /// defers a cache reset, syncs the hidden cell's frames and reloads the table through
        /// RunOnUIThread.
        /// </summary>
        private void OnDeviceOrientationChanging(NSNotification notification)
        {
            Action action = null;

            if (OffscreenCell != null)
            {
                if (action == null)
                    action = () => { InvalidateRowCache(true); TableView.ReloadData(); };
                TableView.RunOnUIThread(10, action);
            }
        }
    }
}
