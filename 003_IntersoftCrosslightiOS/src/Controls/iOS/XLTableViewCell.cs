/*
 * A table view cell that routes every subview through its AddSubview override. Once the owning
 * controller is known and is an ITableViewController, views go into a lazily created visual effect
 * view when the controller's appearance has a content effect, and are added directly otherwise.
 * Views added before the controller is known are remembered, and MovedToSuperview resolves the
 * controller from the view hierarchy and replays them.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using Intersoft.Crosslight;
using UIKit;

#endregion

namespace Intersoft.Crosslight.iOS
{
    public class XLTableViewCell : UITableViewCell
    {
        #region Private Fields

        private UIAnimatedVisualEffectView _visualEffectViewContent;
        private UITableViewController _viewController;
        private UIView _contentView;
        /// <summary>
        /// Views held back until the owning controller can be resolved; a view is recorded at most
        /// once.
        /// </summary>
        private readonly List<UIView> _pendingContentViews = new List<UIView>();

        #endregion

        #region Constructors

        public XLTableViewCell(IntPtr handle)
            : base(handle)
        {
        }

        public XLTableViewCell(NSObjectFlag t)
            : base(t)
        {
        }

        public XLTableViewCell(UITableViewCellStyle style, NSString reuseIdentifier)
            : base(style, reuseIdentifier)
        {
        }

        public XLTableViewCell(UITableViewController controller, UITableViewCellStyle style, string reuseIdentifier)
            : this(style, reuseIdentifier)
        {
            this._viewController = controller;
        }

        public XLTableViewCell(CGRect frame)
            : base(frame)
        {
        }

        /// <summary>
        /// A null reuse identifier is passed on as a null NSString rather than wrapped.
        /// </summary>
        public XLTableViewCell(UITableViewCellStyle style, string reuseIdentifier)
            : this(style, reuseIdentifier != null ? new NSString(reuseIdentifier) : null)
        {
        }

        public XLTableViewCell()
            : base()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns null for any key the cell doesn't define, instead of letting the base key-value
        /// lookup raise its undefined-key exception.
        /// </summary>
        public override NSObject ValueForUndefinedKey(NSString key)
        {
            return null;
        }

        #endregion

        #region Private and Internal Properties

        private ITableViewController TableViewController
        {
            get { return this._viewController as ITableViewController; }
        }

        #endregion

        #region Public Methods

        public override void AddSubview(UIView view)
        {
            if (view == null)
                return;

            ITableViewController tableViewController = TableViewController;

            if (tableViewController != null)
            {
                UIVisualEffect contentEffect = tableViewController.Appearance.ContentEffect;

                if (contentEffect != null)
                {
                    // The effect view is created on the first subview and reused afterwards. Its
                    // frame is taken from the cell's frame at that moment, at y 0.
                    if (this._visualEffectViewContent == null)
                    {
                        this._visualEffectViewContent = new UIAnimatedVisualEffectView(TableViewController.Appearance.ContentEffect);
                        this._visualEffectViewContent.Frame = new CGRect(Frame.Left, 0, Frame.Width, Frame.Height);

                        base.AddSubview(this._visualEffectViewContent);
                    }

                    this._visualEffectViewContent.AddSubview(view);

                    return;
                }

                base.AddSubview(view);

                return;
            }

            // No controller that implements ITableViewController is known yet, so the view is only
            // recorded, not added; MovedToSuperview adds it later.
            this._contentView = view;

            if (!this._pendingContentViews.Contains(view))
                this._pendingContentViews.Add(view);
        }

        public override void MovedToSuperview()
        {
            // A controller passed to the constructor takes precedence; otherwise it is looked up
            // once the cell joins a hierarchy.
            if (this._viewController == null)
                this._viewController = this.GetViewController() as UITableViewController;

            base.MovedToSuperview();

            // The replay runs only if at least one view was deferred. It iterates over a snapshot,
            // so AddSubview can update the pending list during the loop.
            if (this._contentView != null)
            {
                foreach (UIView pendingView in this._pendingContentViews.ToArray())
                    AddSubview(pendingView);
            }
        }

        #endregion
    }
}
