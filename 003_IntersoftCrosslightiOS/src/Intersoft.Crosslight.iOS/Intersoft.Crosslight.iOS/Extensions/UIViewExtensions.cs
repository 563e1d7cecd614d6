using System;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// Provides extensions for the UIView class.
    /// </summary>
    public static class UIViewExtensions
    {
        #region Public Static Methods

        /// <summary>
        /// Gets the view controller which current view belongs to.
        /// </summary>
        /// <param name="view">The current view.</param>
        /// <returns>The instance of the UIViewController of the <see cref="UIView"/>.</returns>
        public static UIViewController GetViewController(this UIView view)
        {
            UIResponder responder;
            for (responder = view.NextResponder; responder != null; responder = responder.NextResponder)
            {
                var viewController = responder as UIViewController;
                if (viewController != null)
                    break;
            }

            return responder as UIViewController;
        }

        /// <summary>
        /// Gets the first responder from the specified view.
        /// </summary>
        /// <param name="view">The specified view.</param>
        /// <returns>An instance of subclass of UIView which represents the view plus its subviews that has the focus.</returns>
        public static UIView GetFirstResponder(this UIView view)
        {
            if (view.IsFirstResponder)
                return view;

            foreach (UIView subView in view.Subviews)
            {
                UIView responder = subView.GetFirstResponder();
                if (responder != null)
                    return responder;
            }

            return null;
        }

        /// <summary>
        /// Gets the view that contains the specified view, given its type.
        /// </summary>
        /// <typeparam name="T">The type of the parent.</typeparam>
        /// <param name="view">The specified view</param>
        /// <returns>If found, the instance of the parent view assigned with given type; otherwise null.</returns>
        public static T GetSuperview<T>(this UIView view)
            where T : class
        {
            for (UIView source = view.Superview; source != null; source = source.Superview)
            {
                if (typeof(T).IsAssignableFrom(source.GetType()))
                    return source as T;
            }

            return default(T);
        }

        /// <summary>
        /// Identifies whether the view is currently in Popover mode.
        /// </summary>
        /// <param name="view">The specified view.</param>
        /// <returns>True if the view is in Popover; otherwise false.</returns>
        public static bool IsInPopover(this UIView view)
        {
            if (ServiceProvider.GetService<IApplicationService>().GetContext().Device.Kind == DeviceKind.Phone)
                return false;

            for (UIView source = view.Superview; source != null; source = source.Superview)
            {
                if (source.ToString().Contains("UIPopoverView"))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Runs the specified action on UI thread asynchronously after a certain delay.
        /// </summary>
        /// <param name="delay">A delay in milliseconds</param>
        /// <param name="action">Callback to run on the main UI.</param>
        public static void RunOnUIThread(this UIView view, int delay, Action action)
        {
            var service = ServiceProvider.GetService<IViewService>();

            service.RunOnBackgroundThread(() =>
            {
                service.RunOnUIThread(action);
            }, delay);
        }

        /// <summary>
        /// Loads a content from a xib file.
        /// </summary>
        /// <param name="name">The file name (without extension).</param>
        /// <returns>If successful, the view contained in the xib file; otherwise null.</returns>
        public static UIView LoadFromNib(this UIView view, string name)
        {
            UINib nib = UINib.FromName(name, null);
            if (nib != null)
            {
                var objs = nib.Instantiate(view, null);
                if (objs != null)
                    return objs[0] as UIView;
            }

            return null;
        }

        /// <summary>
        /// Returns a non-shallow copy of the view.
        /// </summary>
        /// <param name="view">The view to be copied.</param>
        /// <returns>Returns a copy of the view.</returns>
        public static UIView Clone(this UIView view)
        {
            NSData data = NSKeyedArchiver.ArchivedDataWithRootObject(view);

            return NSKeyedUnarchiver.UnarchiveObject(data) as UIView;
        }

        /// <summary>
        /// Adjust the position of the static views when the scroll view scrolled. Please take note that this will not scroll the static view along with the scroll view contents.
        /// </summary>
        public static void AdjustStaticViews(this UIScrollView scrollView)
        {
            foreach (UIView view in scrollView.Subviews)
            {
                var staticView = view as IStaticView;
                if (staticView != null)
                {
                    staticView.AdjustFrame(scrollView.ContentOffset);
                    scrollView.BringSubviewToFront(view);
                }
            }
        }

        /// <summary>
        /// Refreshes the table header view by reassign a new table header view with original frame. This is needed when the TableViewCell of a header view has a non-autolayout feature but the parent view is autolayout-enabled.
        /// </summary>
        public static void RefreshTableHeaderView(this UITableView tableView)
        {
            var headerView = tableView.TableHeaderView;
            tableView.TableHeaderView = headerView;
        }

        /// <summary>
        /// Returns the size of the string in the view with constrains given.
        /// </summary>
        public static CoreGraphics.CGSize GetStringSize(this UIView view, string text, UIFont font, CoreGraphics.CGSize constrainedSize)
        {
            var nsString = new NSString(text);
            var bounds = nsString.GetBoundingRect(constrainedSize, NSStringDrawingOptions.UsesFontLeading | NSStringDrawingOptions.UsesLineFragmentOrigin, new UIStringAttributes() { Font = font }, null);

            return new CoreGraphics.CGSize(bounds.Width, bounds.Height);
        }

        /// <summary>
        /// Returns the size of the string in the view.
        /// </summary>
        public static CoreGraphics.CGSize GetStringSize(this UIView view, string text, UIFont font)
        {
            return GetStringSize(view, text, font, new CoreGraphics.CGSize(nfloat.MaxValue, nfloat.MaxValue));
        }

        #endregion

        #region Internal Methods

        internal static void EndBatchUpdates(this UITableView tableView)
        {
            var oTableSource = tableView.Source as ObservableTableSource;
            if (oTableSource != null)
                oTableSource.EndBatchUpdates();

            tableView.EndUpdates();
        }

        #endregion
    }
}
