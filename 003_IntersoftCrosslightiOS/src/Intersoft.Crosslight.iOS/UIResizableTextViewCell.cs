/*
 * Hosts a text view in a table cell and grows the row's height to fit the text while the user
 * edits. AwakeFromNib hooks the text view's Started, Ended and Changed events, and each of them
 * calls AutoDetectHeightChange. That method animates the text view's frame to its content height,
 * stores the floored content height in the table source's offscreen cell keyed by the data context
 * item, and schedules one delayed table refresh. GetHeight then uses that cached height once,
 * adding a margin and enforcing a minimum. The static flags inTableUpdates and requestPending are
 * shared by every instance, so at most one refresh is queued at a time across all such cells.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using UIKit;
using CoreGraphics;
using Intersoft.Crosslight.Forms;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// Provides a <see cref="UITableViewCell"/> with a <see cref="UITextView"/> which height is dynamically calculated as the text in the <see cref="UITextView"/> changes.
    /// </summary>
    public class UIResizableTextViewCell : UITableViewCell, ISupportDynamicHeight
    {
        /// <summary>
        /// Resolved when editing starts; the tableView property and AutoDetectHeightChange read it.
        /// </summary>
        private UITableViewController tableViewController;
        
        /// <summary>
        /// Both flags are static, so they are shared across all cells of this type.
        /// </summary>
        private static bool inTableUpdates;
        private static bool requestPending;

        /// <summary>
        /// Keyed by data context item. GetHeight reads and removes an entry, so each cached height
        /// is used only once.
        /// </summary>
        private Dictionary<object, float> cachedHeights = new Dictionary<object, float>();

        /// <summary>
        /// Holds the accessory the cell had before editing; it stays null until the first Started
        /// event.
        /// </summary>
        private UITableViewCellAccessory? currentAccessory = null;

        #region Constructors

        /// <summary>
        /// Creates a new <see cref="UIResizableTextViewCell"/>.
        /// </summary>
        public UIResizableTextViewCell(IntPtr handle)
            : base(handle)
        {
            
        }
        #endregion

        private Dictionary<object, float> cachedContentHeights
        {
            get { return cachedHeights; }
        }

        private UITableView tableView
        {
            get { return tableViewController.TableView; }
        }

        #region ISupportDynamicHeight (default) members

        protected virtual UITextView TextView
        {
            get
            {
                // The base getter throws, so every subclass must override it.
                throw new Exception("EditText is required to be implemented.");
            }
        }

        protected virtual float MinHeight
        {
            get
            {
                // Lower bound that GetHeight enforces on the returned height.
                return 42;
            }
        }

        protected virtual float TextViewMargin
        {
            get
            {
                // Extra space that GetHeight adds only when the content height exceeds 40.
                return 6;
            }
        }

        protected virtual UITableViewCellAccessory ResponderAccessory {
            get {
                return UITableViewCellAccessory.None;
            }
        }
        
        public override void AwakeFromNib()
        {
            // Turning off ScrollsToTop on the text view leaves the status-bar tap to the table,
            // since UIKit scrolls only when a single scroll view has it enabled.
            if (TextView != null)
                TextView.ScrollsToTop = false;

            base.AwakeFromNib();

            // The first check's result is passed as forceSizeChange to a second check 25 ms later,
            // so a resize detected now is applied once more even if the frame already matches by
            // then.
            TextView.Started += delegate(object sender, EventArgs e) {
                var uiTableViewController = tableViewController;
                if (uiTableViewController == null)
                    tableViewController = this.GetViewController() as UITableViewController;

                if (!currentAccessory.HasValue)
                    currentAccessory = Accessory;

                // Nothing happens when ResponderAccessory equals the original accessory.
                if (currentAccessory != ResponderAccessory) {
                    Accessory = ResponderAccessory;

                    bool autoResize = AutoDetectHeightChange(this.GetPropertyValue(BindableProperties.DataContextProperty));
                    this.RunOnUIThread(25, delegate { AutoDetectHeightChange(this.GetPropertyValue(BindableProperties.DataContextProperty), forceSizeChange: autoResize); });
                }
            };

            TextView.Ended += delegate(object sender, EventArgs e) {
                // Restores the accessory saved in Started; the recheck 20 ms later is skipped
                // while a table update is open.
                if (currentAccessory != Accessory) {
                    Accessory = currentAccessory.Value;

                    this.RunOnUIThread(20, () => { if (!inTableUpdates) AutoDetectHeightChange(this.GetPropertyValue(BindableProperties.DataContextProperty)); });
                }
            };

            TextView.Changed += delegate(object sender, EventArgs e) {
                AutoDetectHeightChange(this.GetPropertyValue(BindableProperties.DataContextProperty));
            };
        }

        /// <summary>
        /// The needed height is the content height plus the top and bottom insets. For example, a
        /// content height of 60 with insets of 8 and 8 gives 76; against a frame height of 60 the
        /// method returns true. The comparison is exact float equality.
        /// </summary>
        private bool IsEditTextSizeChanged(ref float currentHeight)
        {
            var contentSize = TextView.ContentSize;
            if (contentSize != null)
                currentHeight = (float)(contentSize.Height + TextView.TextContainerInset.Top + TextView.TextContainerInset.Bottom);

            return !(currentHeight.Equals((float)TextView.Frame.Height));
        }

        /// <summary>
        /// The guard stops nested BeginUpdates calls; EndTableUpdates closes the pair.
        /// </summary>
        private void BeginTableUpdates()
        {
            if (inTableUpdates)
                return;

            tableView.BeginUpdates();
            inTableUpdates = true;
        }

        private void EndTableUpdates()
        {
            if (!inTableUpdates)
                return;

            tableView.EndUpdates();
            inTableUpdates = false;
        }

        /// <summary>
        /// With changeFrameOnly, only the frame is animated and nothing is cached or refreshed. The
        /// cached value is the floored raw content height read before the animation, without
        /// insets: for example, 57.6 becomes 57.
        /// </summary>
        private bool AutoDetectHeightChange(object item, bool changeFrameOnly = false, bool forceSizeChange = false)
        {
            nfloat contentHeight = TextView.ContentSize.Height;

            float textViewMinHeight = 0;

            if (IsEditTextSizeChanged(ref textViewMinHeight) || forceSizeChange)
            {
                UIView.Animate(0.3, delegate {
                    var frame = TextView.Frame;
                    TextView.Frame = new CGRect(frame.Left, frame.Top, frame.Width, (nfloat)textViewMinHeight);
                });

                if (changeFrameOnly)
                    return true;

                // The height is stored in the offscreen cell's dictionary rather than this cell's,
                // so GetHeight called on the offscreen cell finds it.
                var tableSource = tableViewController.TableView.Source as DynamicHeightTableSource;
                var resizableCell = tableSource.OffscreenCell as UIResizableTextViewCell;

                if (!resizableCell.cachedContentHeights.ContainsKey(item))
                    resizableCell.cachedContentHeights.Add(item, (float)System.Math.Floor(contentHeight));
                else
                    resizableCell.cachedContentHeights[item] = (float)System.Math.Floor(contentHeight);

                if (!requestPending)
                {
                    // After 30 ms on the UI thread, the row cache is invalidated, and an empty
                    // BeginUpdates/EndUpdates pair makes UITableView requery row heights and
                    // animate the change.
                    Task.Delay(30).ContinueWith(task => this.RunOnUIThread(1, () =>
                    {
                        if (tableSource != null)
                        {
                            tableSource.InvalidateRowCache();

                            BeginTableUpdates();
                            EndTableUpdates();
                        }

                        requestPending = false;
                    }));
                }
                // Any call during the pending window only updates the cache, and the queued
                // refresh picks that value up.
                requestPending = true;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sizes the text view to its content height and scrolls it back to the top. Typing is
        /// blocked while the table is in editing mode or a search display is active.
        /// </summary>
        public void WillDisplay(ITableViewController viewController, object item)
        {
            var uiTableViewController = viewController as UITableViewController;

            var editText = TextView;
            editText.LayoutIfNeeded();

            editText.Frame = new CGRect(editText.Frame.Left, editText.Frame.Top, editText.Frame.Width, editText.ContentSize.Height);
            editText.ContentOffset = new CGPoint(0, 0);

            if (uiTableViewController.Editing
                || (uiTableViewController.SearchDisplayController != null && uiTableViewController.SearchDisplayController.Active))
                editText.UserInteractionEnabled = false;
            else
                editText.UserInteractionEnabled = true;
        }

        /// <summary>
        /// Without a cached entry, a content height of 100 returns 106, while 30 gets no margin and
        /// returns max(42, 30) = 42. A cached entry replaces the measured height once and is then
        /// removed.
        /// </summary>
        public float GetHeight(ITableViewController viewController, object item)
        {
            WillDisplay(viewController, item);

            nfloat height = TextView.ContentSize.Height;

            if (cachedContentHeights.ContainsKey(item))
            {
                height = cachedContentHeights[item];
                cachedContentHeights.Remove(item);
            }

            if (height > 40)
                height += TextViewMargin;

            return Math.Max(MinHeight, (float)height);
        }
        #endregion
    }

}
