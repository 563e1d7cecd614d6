/*
 * Keeps a toolbar view docked at the bottom of a content view and lets a second copy of it ride
 * above the keyboard as the input accessory, while the scroll view's bottom inset and offset
 * follow the keyboard and the device orientation. Initialize or AttachTo places the inactive view,
 * sets the insets, links the two responders and registers seven notification observers. The
 * keyboard handlers share the didShowKeyboard, keyboardHeight, isRotating and ignoreHidingToolbar
 * flags. They swap the alpha of the two views, then call UpdateScrollViewInsets and the scroll
 * helpers. RemoveFromSuperview or Dispose removes the observers.
 */
using System;
using Foundation;
using Intersoft.Crosslight.iOS;
using UIKit;
using CoreGraphics;

namespace Intersoft.Crosslight.iOS
{
	public class UIKeyboardScrollView : UIView
	{
		#region Fields

		/// <summary>
		/// isInitialized stops Initialize from attaching twice and lets RemoveFromSuperview skip
		/// cleanup for a view never attached; isDisposing is checked by deferred callbacks;
		/// isScrollingToBottom blocks a new scroll while one animates.
		/// </summary>
		bool isInitialized, didShowKeyboard, isDisposing, isScrollingToBottom;
		/// <summary>
		/// isRotating is true between the status-bar orientation change and the device orientation
		/// change, and the keyboard handlers bail out while it is set; ignoreHidingToolbar records
		/// that the last hide was a keyboard switch.
		/// </summary>
		bool isRotating, ignoreHidingToolbar;
		/// <summary>
		/// keyboardHeight is the keyboard height in the key window's root view coordinates and
		/// becomes the bottom inset while the keyboard is up; lastVerticalScrollContentOffset is
		/// only read and written by SyncScrollPosition and carries over between its calls.
		/// </summary>
		nfloat keyboardHeight = 0, lastVerticalScrollContentOffset = 0;
		/// <summary>
		/// Tokens returned by AddObserver, kept so the same observers can be removed later.
		/// </summary>
		NSObject orientationDidBeginNotification;
		NSObject orientationDidChangeNotification;
		NSObject keyboardWillHideNotification;
		NSObject keyboardWillShowNotification;
		NSObject didChangeFrameNotification;
		NSObject keyboardDidShowNotification;
		NSObject keyboardDidHideNotification;
		/// <summary>
		/// Shown above the keyboard as the input accessory, while inactiveView sits in the content
		/// view when the keyboard is down.
		/// </summary>
		UIView activeView;
		UIView inactiveView;
		UIView contentView;
		UIScrollView scrollView;
		/// <summary>
		/// Called once by AttachTo with the inactive view's responder, so it must be set before
		/// attaching.
		/// </summary>
		Action<UIResponder> initializeResponder;
		UIScrollViewKeyboardDismissMode keyboardDismissMode;
		bool autoScrollContentToBottom;
		/// <summary>
		/// Null until UpdateInputViewFrameIfOrientationChanged first runs; that first call only
		/// records the orientation and never resizes.
		/// </summary>
		UIInterfaceOrientation? lastOrientation = null;

		#endregion

		#region Constructors

		public UIKeyboardScrollView ()
		{
			// Only copied to the scroll view in AttachTo, so a different mode must be set before
			// attaching.
			KeyboardDismissMode = UIScrollViewKeyboardDismissMode.Interactive;
			BackgroundColor = UIColor.White;
			AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight;
			AutoScrollContentToBottom = true;
		}
		
		public UIKeyboardScrollView (CGRect frame) : this ()
		{
			this.Frame = frame;
		}

		public UIKeyboardScrollView (UIView toolbarView) : this ()
		{
			InactiveView = toolbarView;
			// The ICloneable clone is preferred; otherwise the view's own Clone call supplies the
			// copy. The original stays docked in the content view while the copy becomes the
			// accessory.
			ActiveView = toolbarView is ICloneable ? (toolbarView as ICloneable).Clone () as UIView : toolbarView.Clone ();
		}

		public UIKeyboardScrollView (UIView inactiveToolbarView, UIView activeToolbarView) : this ()
		{
			this.InactiveView = inactiveToolbarView;
			this.ActiveView = activeToolbarView;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The view that is active as an input accessory
		/// </summary>
		/// <value>The active view.</value>
		public UIView ActiveView {
			get {
				return activeView;
			}
			// Set only by the constructors and Initialize, so swapping views after attaching
			// leaves the accessory wiring pointing at the old ones.
			private set {
				activeView = value;
			}
		}
		/// <summary>
		/// The view that is inactive at input accessory
		/// </summary>
		/// <value>The inactive view.</value>
		public UIView InactiveView {
			get {
				return inactiveView;
			}
			private set {
				inactiveView = value;
			}
		}

		public UIView ContentView {
			get {
				return contentView;
			}
			private set {
				contentView = value;
			}
		}

		public UIScrollView ScrollView {
			get {
				return scrollView;
			}
			private set {
				scrollView = value;
			}
		}

		public Action<UIResponder> InitializeResponder {
			get {
				return initializeResponder;
			}
			set {
				initializeResponder = value;
			}
		}

		/// <summary>
		/// Gets or sets the keyboard dismiss mode when keyboard is visible
		/// on ios 7.0+
		/// </summary>
		public UIScrollViewKeyboardDismissMode KeyboardDismissMode {
			get {
				return keyboardDismissMode;
			}
			set {
				keyboardDismissMode = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating if scrollview scrolls
		/// to bottom when keyboard is visible.
		/// </summary>
		public bool AutoScrollContentToBottom {
			get {
				return autoScrollContentToBottom;
			}
			set {
				autoScrollContentToBottom = value;
			}
		}

		/// <summary>
		/// Reports the scroll view's window once one is attached, so the window checks in the
		/// keyboard handlers follow the scroll view rather than this view.
		/// </summary>
		public override UIWindow Window {
			get {
				if (ScrollView != null)
					return ScrollView.Window;
				return base.Window;
			}
		}

		bool IsScrollViewTable {
			get {
				return ScrollView is UITableView;
			}
		}

		/// <summary>
		/// True only when the toolbar was docked directly inside the scroll view; Initialize passes
		/// this view as the content view, which makes it false there.
		/// </summary>
		bool IsContentViewSameAsScrollView {
			get {
				return ContentView == ScrollView;
			}
		}

		UIView FirstResponder {
			get {
				// Null when ActiveView is not an IKeyboardResponder or its responder is not a
				// UIView; FirstResponderInToolbar follows the same rule for InactiveView.
				var responder = ActiveView as IKeyboardResponder;
				if (responder != null)
					return responder.Responder as UIView;
				return null;
			}
		}

		UIView FirstResponderInToolbar {
			get {
				var responder = InactiveView as IKeyboardResponder;
				if (responder != null)
					return responder.Responder as UIView;
				return null;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Initialize the specified scrollView and toolbarView.
		/// </summary>
		/// <param name="scrollView">Scroll view.</param>
		/// <param name="toolbarView">Toolbar view.</param>
		public void Initialize (UIScrollView scrollView, UIView toolbarView)
		{
			// Makes the active copy the same way as the single-toolbar constructor.
			Initialize (scrollView, toolbarView, toolbarView is ICloneable ? (toolbarView as ICloneable).Clone () as UIView : toolbarView.Clone ());
		}

		/// <summary>
		/// Initialize the specified scrollView and toolbarView.
		/// </summary>
		/// <param name="scrollView">Scroll view.</param>
		/// <param name="inactiveToolbarView">inactive toolbar view.</param>
		/// <param name="activeToolbarView">active toolbar view.</param>
		public void Initialize (UIScrollView scrollView, UIView inactiveToolbarView, UIView activeToolbarView)
		{
			// Only the first call attaches, and later calls ignore their view arguments; if the
			// last hide was a keyboard switch, a later call reopens the keyboard instead.
			if (!isInitialized) {
				InactiveView = inactiveToolbarView;
				ActiveView = activeToolbarView;
				AttachTo (this, scrollView);
			} else if (ignoreHidingToolbar)
				ShowKeyboard ();
			// Set after attaching, so exceptions from AttachTo leave the view uninitialized.
			isInitialized = true;
		}

		/// <summary>
		/// Attachs to the specified contentView and scrollView.
		/// </summary>
		/// <param name="contentView">Content view.</param>
		/// <param name="scrollView">Scroll view.</param>
		public void AttachTo (UIView contentView, UIScrollView scrollView)
		{
			// Lets a caller pass only a scroll view as the content view.
			if (scrollView == null && contentView is UIScrollView)
				scrollView = contentView as UIScrollView;
			ContentView = contentView;
			ScrollView = scrollView;

			// Scroll tracking is needed only when the toolbar lives inside a non-table scroll
			// view, where it would otherwise scroll away with the content.
			if (!IsScrollViewTable && IsContentViewSameAsScrollView) {
				ScrollView.Scrolled += OnScrollViewScrolled;
			}
			ScrollView.KeyboardDismissMode = KeyboardDismissMode;

			// Docks the toolbar at the bottom at full width; with content bounds 320x480 and a
			// 44-high toolbar the frame becomes (0, 436, 320, 44). The flexible top margin keeps
			// it at the bottom on resize.
			InactiveView.Frame = new CGRect (0, contentView.Bounds.Height - InactiveView.Bounds.Height,
				contentView.Bounds.Width, InactiveView.Bounds.Height);
			InactiveView.AutoresizingMask = UIViewAutoresizing.FlexibleTopMargin | UIViewAutoresizing.FlexibleWidth;

			// A bottom inset equal to the toolbar height keeps the last rows from hiding behind
			// it; the content inset's left and right are reset to 0, while the indicator insets
			// keep theirs.
			ScrollView.ContentInset = new UIEdgeInsets (ScrollView.ContentInset.Top, 0, InactiveView.Bounds.Height, 0);
			ScrollView.ScrollIndicatorInsets = new UIEdgeInsets (ScrollView.ScrollIndicatorInsets.Top,
				ScrollView.ScrollIndicatorInsets.Left, InactiveView.Bounds.Height, ScrollView.ScrollIndicatorInsets.Right);

			// The active view is expected to be a keyboard responder as well, since its Responder
			// is read without a check.
			if (InactiveView is IKeyboardResponder) {
				var inactiveResponder = InactiveView as IKeyboardResponder;
				var activeResponder = ActiveView as IKeyboardResponder;
				var responder = inactiveResponder.Responder as UIView;
				if (responder is UITextField) {
					var textField = responder as UITextField;
					// Tapping the docked field brings up the keyboard with the active copy above
					// it.
					textField.InputAccessoryView = ActiveView;
				} else if (responder is UITextView) {
					var textView = responder as UITextView;
					var activeTextView = (activeResponder.Responder as UITextView);
					// The docked text view's caret is hidden. Once the keyboard is up, editing
					// moves to the active copy, its selection is mirrored there, and the copy's
					// text is written back when editing ends.
					textView.TintColor = UIColor.Clear;
					textView.InputAccessoryView = ActiveView;
					textView.Started += (sender, e) => {
						if(didShowKeyboard) {
							FocusActiveResponder ();
						}
					};
					textView.SelectionChanged += (sender, e) => {
						activeTextView.SelectedRange = textView.SelectedRange;
					};
					activeTextView.Ended += (sender, e) => {
						textView.Text = activeTextView.Text;
					};
				}
				// Sending clears the active copy's text, which assumes the active view is also a
				// UIMessageInputView.
				if (InactiveView is UIMessageInputView) {
					(InactiveView as UIMessageInputView).SendHandler = () => {
						(ActiveView as UIMessageInputView).TextView.Text = string.Empty;
					};
				}
				activeResponder.IsActiveResponder = true;
				if (InitializeResponder != null)
					InitializeResponder (inactiveResponder.Responder);
			}
			contentView.AddSubview (InactiveView);
			// Each call adds a new set of observers and overwrites the stored tokens, so AttachTo
			// is meant to run once per view.
			orientationDidBeginNotification = NSNotificationCenter.DefaultCenter.AddObserver (
				UIApplication.WillChangeStatusBarOrientationNotification, OnDeviceOrientationChanging);
			orientationDidChangeNotification = NSNotificationCenter.DefaultCenter.AddObserver (
				UIDevice.OrientationDidChangeNotification, OnDeviceOrientationChanged);
			keyboardWillHideNotification = NSNotificationCenter.DefaultCenter.AddObserver (
				UIKeyboard.WillHideNotification, OnKeyboardWillHide);
			keyboardWillShowNotification = NSNotificationCenter.DefaultCenter.AddObserver (
				UIKeyboard.WillShowNotification, OnKeyboardWillShow);
			didChangeFrameNotification = NSNotificationCenter.DefaultCenter.AddObserver (
				UIKeyboard.WillChangeFrameNotification, OnKeyboardWillChangeFrame);
			keyboardDidShowNotification = NSNotificationCenter.DefaultCenter.AddObserver (
				UIKeyboard.DidShowNotification, OnKeyboardDidShow);
			keyboardDidHideNotification = NSNotificationCenter.DefaultCenter.AddObserver (
				UIKeyboard.DidHideNotification, OnKeyboardDidHide);
		}

		/// <summary>
		/// Focuses the active responder.
		/// </summary>
		public void FocusActiveResponder ()
		{
			// Moves focus into the accessory copy; nothing happens when the active view has no
			// responder.
			if (FirstResponder != null)
				FirstResponder.BecomeFirstResponder ();
		}

		/// <summary>
		/// Shows the keyboard.
		/// </summary>
		public void ShowKeyboard ()
		{
			// Focusing the docked responder raises the keyboard with the active view as its
			// accessory.
			if (FirstResponderInToolbar != null)
				FirstResponderInToolbar.BecomeFirstResponder ();
		}
		
		/// <summary>
		/// Hides the keyboard.
		/// </summary>
		public void HideKeyboard ()
		{
			// Both responders are resigned because either one may hold focus at that moment.
			if (FirstResponderInToolbar != null) {
				FirstResponderInToolbar.ResignFirstResponder ();
			}
			if (FirstResponder != null)
				FirstResponder.ResignFirstResponder ();
		}

		/// <summary>
		/// Scrolls to the bottom of scrollview
		/// </summary>
		/// <param name="animated">If set to <c>true</c> the scrolling is animated.</param>
		public void ScrollToBottom (bool animated)
		{
			if (ScrollView != null) {
				var tempContentSize = ScrollView.ContentSize;
				var height = tempContentSize.Height;
				// Visible height excludes the bottom inset: with content 1000 high, bounds 500 and
				// inset 44, the visible height is 456 and the offset becomes 544. Content that
				// already fits is not scrolled, and the top inset is not taken into account.
				var scrollViewHeight = ScrollView.Bounds.Height - ScrollView.ContentInset.Bottom;
				var distanceVertical = height - scrollViewHeight;
				if (distanceVertical > 0) {
					var scrollPoint = new CGPoint (ScrollView.ContentOffset.X, distanceVertical);
					ScrollView.SetContentOffset (scrollPoint, animated);
				}
			}
		}

		public void ScrollToBottomAutoLayout (bool animated)
		{
			if (ScrollView is UITableView) {
				var tableView = ScrollView as UITableView;
				// Table scrolling goes through the data source; with no sections this is -1, which
				// yields 0 rows and no scroll.
				var section = tableView.Source.NumberOfSections (tableView) - 1;
				// Rows are counted inside the deferred callback, so rows added just before the
				// call are included, and a disposed view is skipped.
				this.RunOnUIThread (10, () => {
					if(!isDisposing) {
						var rows = section < 0 ? 0 : tableView.Source.RowsInSection (tableView, section);
						if (rows > 0) {
							NSIndexPath path = NSIndexPath.FromRowSection (rows - 1, section);
							tableView.ScrollToRow (path, UITableViewScrollPosition.Bottom, true);
						}
					}
				});
				return;
			}
			ScrollToBottom (animated);
		}

		#endregion

		#region Overrides

		public override void RemoveFromSuperview ()
		{
			base.RemoveFromSuperview ();
			// A view that was never attached registered no observers, so there is nothing to undo.
			if (!isInitialized)
				return;
			if (!IsScrollViewTable && IsContentViewSameAsScrollView)
				ScrollView.Scrolled -= OnScrollViewScrolled;
			NSNotificationCenter.DefaultCenter.RemoveObserver (orientationDidBeginNotification);
			NSNotificationCenter.DefaultCenter.RemoveObserver (orientationDidChangeNotification);
			NSNotificationCenter.DefaultCenter.RemoveObserver (keyboardWillHideNotification);
			NSNotificationCenter.DefaultCenter.RemoveObserver (keyboardWillShowNotification);
			NSNotificationCenter.DefaultCenter.RemoveObserver (didChangeFrameNotification);
			NSNotificationCenter.DefaultCenter.RemoveObserver (keyboardDidShowNotification);
			NSNotificationCenter.DefaultCenter.RemoveObserver (keyboardDidHideNotification);
		}

		/// <summary>
		/// Releases all resource used by the <see cref="Intersoft.Crosslight.iOS.UIKeyboardScrollView"/> object.
		/// </summary>
		/// <param name="disposing">If set to <c>true</c> disposing.</param>
		/// <remarks>Call <see cref="View.Dispose()"/> when you are finished using the
		/// <see cref="UIKeyboardScrollView"/>. The <see cref="Dispose()"/> method leaves the
		/// <see cref="UIKeyboardScrollView"/> in an unusable state. <see cref="Dispose()"/> will need
		/// to be called on all child objects that have been created when finished using those objects.</remarks>
		protected override void Dispose (bool disposing)
		{
			// The stored tokens are non-null only after AttachTo has run.
			if (disposing && orientationDidBeginNotification != null) {
				NSNotificationCenter.DefaultCenter.RemoveObserver (orientationDidBeginNotification);
				NSNotificationCenter.DefaultCenter.RemoveObserver (orientationDidChangeNotification);
				NSNotificationCenter.DefaultCenter.RemoveObserver (keyboardWillHideNotification);
				NSNotificationCenter.DefaultCenter.RemoveObserver (keyboardWillShowNotification);
				NSNotificationCenter.DefaultCenter.RemoveObserver (didChangeFrameNotification);
				NSNotificationCenter.DefaultCenter.RemoveObserver (keyboardDidShowNotification);
				NSNotificationCenter.DefaultCenter.RemoveObserver (keyboardDidHideNotification);
			}
			base.Dispose (disposing);
			// Set after base disposal so callbacks queued through RunOnUIThread skip their work.
			isDisposing = true;
		}

		#endregion
		
		#region Event Handling/Delegates

		void OnScrollViewScrolled (object sender, EventArgs e)
		{
			ScrollView.AdjustStaticViews ();
		}

		void ScrollToBottomInSyncWithKeyboardDismiss (bool animated)
		{
			var offset = ScrollView.ContentOffset;
			// Acts only when the offset is already past the last full page; with content 1000 and
			// bounds 500, an offset of 520 moves to 564 for a 44-high toolbar.
			if (offset.Y > ScrollView.ContentSize.Height - ScrollView.Bounds.Height) {
				var newOffset = new CGPoint (ScrollView.ContentOffset.X,
				                            ScrollView.ContentOffset.Y + InactiveView.Bounds.Height);
				ScrollView.SetContentOffset (newOffset, true);
			}
		}

		bool IsKeyboardSizeEqualsInputViewSize (CGRect keyboardFrame, CGRect inputViewBounds)
		{
			// Notification frames are in screen coordinates and are converted into the key
			// window's root view. A match means only the accessory is on screen.
			UIWindow keyboardWindow = UIApplication.SharedApplication.KeyWindow;
			UIView keyboard = keyboardWindow.RootViewController.View;
			CGSize keyboardSize = keyboard.ConvertRectFromView (keyboardFrame, null).Size;
			if (keyboardSize.Equals (inputViewBounds.Size))
				return true;
			return false;
		}

		bool IsKeyboardFrameChangeEqualsKeyboardHeight (CGRect beginFrame, CGRect endFrame)
		{
			UIWindow keyboardWindow = UIApplication.SharedApplication.KeyWindow;
			UIView keyboard = keyboardWindow.RootViewController.View;
			CGRect beginBounds = keyboard.ConvertRectFromView (beginFrame, null),
			endBounds = keyboard.ConvertRectFromView (endFrame, null);
			// True when the keyboard moved by exactly its own height, i.e. it slid fully in or
			// out; begin y 568, end y 352 and height 216 give 216.
			if (Math.Abs (endBounds.Location.Y - beginBounds.Location.Y) != endBounds.Size.Height)
				return false;
			return true;
		}

		bool IsKeyboardFullyHidden (CGRect keyboardFrame)
		{
			UIWindow keyboardWindow = UIApplication.SharedApplication.KeyWindow;
			UIView keyboard = keyboardWindow.RootViewController.View;
			CGRect keyboardBounds = keyboard.ConvertRectFromView (keyboardFrame, null);
			// The local keyboardHeight hides the field of the same name and holds the frame's top
			// y.
			nfloat frameHeight,
				keyboardHeight = frameHeight = keyboardBounds.Location.Y;
			
			// With a root height of 568 and a 44-high toolbar, a top of 568 counts as hidden
			// everywhere and a top of 524 counts only on iOS 8.
			if (this.GetViewController ().IsOS8 ()) // on iOS 8, InputView is added to the height
			    keyboardHeight += InactiveView.Bounds.Height;
			if (keyboard.Bounds.Size.Height == frameHeight ||
				keyboard.Bounds.Size.Height == keyboardHeight)
				return true;
			return false;
		}

		bool IsKeyboardFullyShown (CGRect keyboardFrame)
		{
			UIWindow keyboardWindow = UIApplication.SharedApplication.KeyWindow;
			UIView keyboard = keyboardWindow.RootViewController.View;
			CGRect keyboardBounds = keyboard.ConvertRectFromView (keyboardFrame, null);
			// Fully shown means the keyboard's bottom meets the root view's bottom: 568 - 216 must
			// equal a top of 352.
			if (keyboard.Bounds.Size.Height - keyboardBounds.Size.Height
			    != keyboardBounds.Location.Y)
				return false;
			return true;
		}

		bool IsKeyboardFrameChangeEqualsInputViewHeight (CGRect beginFrame, CGRect endFrame, CGRect inputViewBounds)
		{
			UIWindow keyboardWindow = UIApplication.SharedApplication.KeyWindow;
			UIView keyboard = keyboardWindow.RootViewController.View;
			CGPoint beginLocation = keyboard.ConvertRectFromView (endFrame, null).Location,
			endLocation = keyboard.ConvertRectFromView (beginFrame, null).Location;
			// The difference is symmetric, so it measures how far the frame moved; a move equal to
			// the accessory height means only the accessory slid.
			if (Math.Abs (beginLocation.Y - endLocation.Y) != inputViewBounds.Size.Height)
				return false;
			return true;
		}

		void UpdateInputViewFrame (UIInterfaceOrientation orientation, bool updateActiveView, bool forceReload)
		{
			UIWindow keyboardWindow = UIApplication.SharedApplication.KeyWindow;
			UIView keyboard = keyboardWindow.RootViewController.View;
			IKeyboardResponder inactiveResponder = InactiveView as IKeyboardResponder;
			// The preferred height for the orientation comes from the responder when there is one;
			// with updateActiveView false the inactive view is instead matched to the active
			// view's height.
			nfloat newPreferedHeight = inactiveResponder != null ? (nfloat)inactiveResponder.GetPreferredHeight (orientation) : InactiveView.Bounds.Height;
			if (!updateActiveView)
				newPreferedHeight = ActiveView.Bounds.Height;
			// The toolbar is placed against this view's Frame, not the content view bounds, and
			// nothing changes when the height already matches.
			if (InactiveView.Bounds.Height != newPreferedHeight) {
				InactiveView.Frame = new CGRect (
					Frame.X,
					Frame.Height - newPreferedHeight,
					Frame.Width,
					newPreferedHeight
				);
				if (updateActiveView)
					ActiveView.Frame = new CGRect(ActiveView.Frame.Location, new CGSize(ActiveView.Bounds.Width, newPreferedHeight));
				// Requires both responders to exist: the docked one is focused and reloaded so the
				// accessory takes its new size, then focus returns to the active copy.
				if (forceReload) {
					FirstResponderInToolbar.BecomeFirstResponder ();
					FirstResponderInToolbar.ReloadInputViews ();
					FirstResponder.BecomeFirstResponder ();
				}
			}
		}

		void UpdateInputViewFrameIfOrientationChanged (UIInterfaceOrientation orientation)
		{
			if (lastOrientation.HasValue) {
				var oldOrientation = lastOrientation.Value;
				var newOrientation = orientation;
				if (oldOrientation != newOrientation) {
					UpdateInputViewFrame (orientation, false, didShowKeyboard);
				}
			}
			// With no keyboard up, an empty frame resets the bottom insets to the toolbar height.
			if (!didShowKeyboard) {
				UpdateScrollViewInsets (CGRect.Empty);
			}
			lastOrientation = orientation;
		}

		void UpdateScrollViewInsets (CGRect keyboardFrame)
		{
			UIWindow keyboardWindow = UIApplication.SharedApplication.KeyWindow;
			UIView keyboard = keyboardWindow.RootViewController.View;
			nfloat keyboardTop = 0;
			// A later rule overrides an earlier one. A missing or hidden keyboard gives the active
			// view height. A shown keyboard gives keyboardHeight, e.g. 260 from OnKeyboardDidShow.
			// A partly visible keyboard gives 0, which falls back to the active view height.
			if (keyboardFrame == CGRect.Empty ||
				IsKeyboardFullyHidden (keyboardFrame))
				keyboardTop = (ActiveView.Bounds.Height);
			if ((didShowKeyboard && keyboardFrame.IsEmpty) || 
				(!keyboardFrame.IsEmpty && IsKeyboardFullyShown (keyboardFrame)))
				keyboardTop = this.keyboardHeight;
			if (keyboardTop == 0)
				keyboardTop = ActiveView.Bounds.Height;
			var contentInsets = ScrollView.ContentInset;
			ScrollView.ContentInset = new UIEdgeInsets (contentInsets.Top, contentInsets.Left,
                                                      	keyboardTop, contentInsets.Right);
			var scrollIndicatorInsets = ScrollView.ScrollIndicatorInsets;
			ScrollView.ScrollIndicatorInsets = new UIEdgeInsets (scrollIndicatorInsets.Top, scrollIndicatorInsets.Left,
			                                                    keyboardTop, scrollIndicatorInsets.Right);

		}

		void ScrollToBottomWithOptions (UIViewAnimationOptions options, double duration, CGRect keyboardFrame, Action completionBlock)
        {
			// The flag is raised inside the animation block and cleared in its completion, so
			// calls made mid-animation are dropped.
			if (isScrollingToBottom)
				return;

            // With content 1000, bounds 568 and a keyboard 260 high, the visible height is 308 and
            // the target offset is 692; content shorter than the visible area is not scrolled.
            nfloat contentHeight = ScrollView.ContentSize.Height,
                visibleHeight = ScrollView.Bounds.Height - keyboardFrame.Height,
				distanceVertical = contentHeight - visibleHeight;

			if (distanceVertical < 0)
				return;
			
			var scrollPoint = new CGPoint (ScrollView.ContentOffset.X, distanceVertical);
			UIView.Animate (duration, 0,
            	options, () => {
					isScrollingToBottom = true;
					ScrollView.ContentOffset = scrollPoint;
				}, () => {
					if (completionBlock != null) {
						completionBlock ();
					}
					isScrollingToBottom = false;
				});
        }

        void SyncScrollPosition (UIInterfaceOrientation orientation)
        {
            var bounds = ScrollView.Bounds;
            // newHeight subtracts this view's width from the scroll view height. With a 568-high
            // scroll view and a 320-wide view it is 248.
            nfloat height = bounds.Height,
				newHeight = height - Bounds.Width;
			var bottomOffset = ScrollView.ContentSize.Height - (height - keyboardHeight);
            if (didShowKeyboard) {
                // With the keyboard up, an offset past the bottom grows by the keyboard height;
                // otherwise a fixed amount is added in portrait and subtracted in other
                // orientations.
                if (lastVerticalScrollContentOffset > ScrollView.ContentSize.Height - height) {
                    lastVerticalScrollContentOffset += keyboardHeight;
                } else if (orientation == UIInterfaceOrientation.Portrait) {
                    lastVerticalScrollContentOffset += 42;
                } else {
                    lastVerticalScrollContentOffset -= 42;
                }
            }
            else {
                bottomOffset = ScrollView.ContentSize.Height - newHeight;
                // With the keyboard down and the numbers above, an offset of 100 becomes 348, then
                // 360 in portrait.
                lastVerticalScrollContentOffset = ScrollView.ContentOffset.Y + newHeight;                
                if (orientation == UIInterfaceOrientation.Portrait) {
                    lastVerticalScrollContentOffset += 12;
                } else {
                    lastVerticalScrollContentOffset -= 12;
                }
            }
			// The offset is only clamped from above, to content height minus the visible height;
			// with content 1000 the limit in the keyboard-down case is 752.
			if (lastVerticalScrollContentOffset > bottomOffset) {
				lastVerticalScrollContentOffset = bottomOffset;
			}
            ScrollView.ContentOffset = new CGPoint(ScrollView.ContentOffset.X, lastVerticalScrollContentOffset);
        }

		#endregion

		#region Keyboard Events/Delegates

		void OnKeyboardWillHide (NSNotification notification)
		{
			OnKeyboardWillHide (notification, false);
		}

		void OnKeyboardWillHide (NSNotification notification, bool calledFromChangeFrame)
		{
			CGRect keyboardFrame = UIKeyboard.FrameEndFromNotification (notification);
			CGRect previousKeyboardFrame = UIKeyboard.FrameBeginFromNotification (notification);
			var window = Window;
			if (window == null)
				return;
			if(UIApplication.SharedApplication.KeyWindow != window)
				return;
			
			// Cleared before any early return, so even an ignored hide marks the keyboard as not
			// shown.
			didShowKeyboard = false;
			CGRect inputViewBounds = ActiveView.Bounds;
			bool willSwitch = false;
			bool isos8NotIOS = this.GetViewController ().IsOS8 ();
			InactiveView.Alpha = 1;
			// A frame that is only accessory-sized skips these checks. An end frame just off the
			// left or top edge is treated as a switch. Before iOS 8, anything other than a full
			// slide from a fully shown position is ignored.
			if (!IsKeyboardSizeEqualsInputViewSize (keyboardFrame, inputViewBounds)) {
				//transition fix with hardware keyboard dismissing in iOS7
				if (keyboardFrame.X == 0 - keyboardFrame.Width ||
				    keyboardFrame.Y == 0 - keyboardFrame.Height) {
					willSwitch = true;
				} else if (!isos8NotIOS) {
					if (!IsKeyboardFrameChangeEqualsKeyboardHeight (previousKeyboardFrame, keyboardFrame))
						return;
					else if (!IsKeyboardFullyShown (previousKeyboardFrame))
						return;
				}
			}
			//Removing input accessory view if keyboard hides
			if (IsKeyboardFrameChangeEqualsInputViewHeight (previousKeyboardFrame, keyboardFrame, inputViewBounds) ||
			    (isos8NotIOS && IsKeyboardFullyHidden (keyboardFrame))) {
				ActiveView.Alpha = 0.0f;
			}
			// From a frame change, the shown state is recomputed from the end frame, so
			// OnKeyboardWillSwitch sees the updated value; a real hide resigns the active
			// responder instead.
			if (calledFromChangeFrame)
				didShowKeyboard = IsKeyboardFullyShown(keyboardFrame);
			if (!calledFromChangeFrame && !didShowKeyboard) {
				if (FirstResponder != null && FirstResponder.IsFirstResponder) {
					FirstResponder.ResignFirstResponder ();
				}
			}
			ignoreHidingToolbar = willSwitch;
			if (FirstResponderInToolbar is UITextView) {
				var textView = FirstResponderInToolbar as UITextView;
				// The docked text view takes the text typed into the active copy and relays out
				// for it.
				textView.Text = (FirstResponder as UITextView).Text;
				(InactiveView as IKeyboardResponder).InvalidateLayout ();
			}
			
			// Keeps the docked toolbar at the same height as the accessory, flush with this view's
			// bottom.
			if (ActiveView.Bounds.Height != InactiveView.Bounds.Height) {
				InactiveView.Frame = new CGRect (InactiveView.Frame.Left, Bounds.Height - ActiveView.Bounds.Height,
				                                 InactiveView.Frame.Width, ActiveView.Bounds.Height);
			}
		}

		void OnKeyboardDidShow (NSNotification notification)
		{
			var window = Window;
			if (window == null)
				return;
			CGRect keyboardFrame = UIKeyboard.FrameEndFromNotification (notification);
			var keyboard = window.RootViewController.View;
			CGRect keyboardBounds = keyboard.ConvertRectFromView (keyboardFrame, null);
			// The height is converted into root view coordinates so that it can be used directly
			// as an inset.
			keyboardHeight = keyboardBounds.Height;
			InactiveView.Alpha = 0;
			ActiveView.Alpha = 1;
			// With didShowKeyboard set, the empty frame makes UpdateScrollViewInsets use
			// keyboardHeight.
			UpdateScrollViewInsets (CGRect.Empty);
		}

		void OnKeyboardDidHide (NSNotification notification)
		{
			var window = Window;
			if (window == null)
				return;
			CGRect keyboardFrame = UIKeyboard.FrameEndFromNotification (notification);
			var keyboard = window.RootViewController.View;
			CGRect keyboardBounds = keyboard.ConvertRectFromView (keyboardFrame, null);
			CGRect fixedKeyboardFrame = CGRect.Empty;
			// The rebuilt frame sits just below the root view's bottom edge.
			// UpdateScrollViewInsets then sees it as fully hidden and applies the active view
			// height, for example 44.
			fixedKeyboardFrame.Location = new CGPoint (0, keyboard.Bounds.Size.Height);
			fixedKeyboardFrame.Size = keyboardBounds.Size;
			var convertedKeyboardFrame = window.ConvertRectFromView (fixedKeyboardFrame, keyboard);
			if (FirstResponderInToolbar is UITextView) {
				(FirstResponderInToolbar as UITextView).SelectedRange = new NSRange () { Location = 0 };
			}
			
			UpdateScrollViewInsets (convertedKeyboardFrame);
			didShowKeyboard = false;
		}

		void OnKeyboardWillShow (NSNotification notification)
		{
			var window = Window;
			if (window == null)
				return;
			// The content view's first responder is compared with the docked responder further
			// down to decide whether to scroll.
			var temp = ContentView.GetFirstResponder () as UITextView;
			CGRect keyboardFrame = UIKeyboard.FrameEndFromNotification (notification),
				prevKeyboardFrame = UIKeyboard.FrameBeginFromNotification (notification);
			double animationDuration = UIKeyboard.AnimationDurationFromNotification (notification);
			var curve = (UIViewAnimationCurve)(long)(ulong)UIKeyboard.AnimationCurveFromNotification (notification);
			CGRect inputViewBounds = InactiveView.Bounds;
			var keyboard = window.RootViewController.View;
			CGRect adjustedKeyboardFrame = keyboard.ConvertRectFromView (keyboardFrame, null);
			// Flag and height are stored before the guards, so rotation and accessory-only events
			// still update them.
			didShowKeyboard = true;
			keyboardHeight = adjustedKeyboardFrame.Height;
			
			// The rest runs only for a full slide from hidden to fully shown, not for
			// accessory-only frames or during rotation.
			if (isRotating)
				return;
			if (IsKeyboardSizeEqualsInputViewSize (keyboardFrame, inputViewBounds))
				return;
			if (IsKeyboardSizeEqualsInputViewSize (prevKeyboardFrame, inputViewBounds))
				return;
			if (!IsKeyboardFrameChangeEqualsKeyboardHeight (prevKeyboardFrame, keyboardFrame))
				return;
			if (!IsKeyboardFullyShown (keyboardFrame))
				return;
			if (IsKeyboardFullyShown (prevKeyboardFrame))
				return;
			// Unless this show follows a switch, the accessory is briefly hidden and revealed
			// again through a deferred call.
			if (!ignoreHidingToolbar) {
				ActiveView.Alpha = 1;
				ActiveView.Hidden = true;
				this.RunOnUIThread (100, () => {
					ActiveView.Hidden = false;
				});
			}
			ignoreHidingToolbar = false;
			// The insets and scrolling apply only when the docked text view triggered the
			// keyboard. The deferred step then moves the caret location into the active copy and
			// scrolls it into view.
			if (temp == FirstResponderInToolbar) {
				UpdateScrollViewInsets (keyboardFrame);
				if (AutoScrollContentToBottom)
					ScrollToBottomWithOptions (
						GetAnimationOptionsForCurve (curve), animationDuration, adjustedKeyboardFrame, null);
				this.RunOnUIThread (10, () => {
					var activeTextView = FirstResponder as UITextView;
					if (activeTextView != null) {
						activeTextView.SelectedRange = new NSRange () { Location = temp.SelectedRange.Location };
						activeTextView.ScrollRangeToVisible (activeTextView.SelectedRange);
					}
				});
			}
		}

		UIViewAnimationOptions GetAnimationOptionsForCurve (UIViewAnimationCurve curve)
		{
			// Shifting the curve 16 bits gives the matching curve option: EaseOut (2) becomes
			// 0x20000, and BeginFromCurrentState (4) is added.
			return (UIViewAnimationOptions)
                ((int)curve << 16 | // convert animation curve to animation options
                 (int)UIViewAnimationOptions.BeginFromCurrentState);
		}

		void OnKeyboardWillChangeFrame (NSNotification notification)
		{
			CGRect newValue = UIKeyboard.FrameEndFromNotification (notification),
				oldValue = UIKeyboard.FrameBeginFromNotification (notification);
			// Height changes of exactly this size in either direction are ignored.
			if (oldValue.Height - newValue.Height == 29)
				return;
			if (newValue.Height - oldValue.Height == 29)
				return;
			// The hide logic must run first because it recomputes didShowKeyboard, which the
			// switch handling then reads.
			OnKeyboardWillHide (notification, true);
			OnKeyboardWillSwitch (notification);
		}

		void OnKeyboardWillSwitch (NSNotification notification)
		{
			CGRect keyboardFrame = UIKeyboard.FrameEndFromNotification (notification),
				previousKeyboardFrame = UIKeyboard.FrameBeginFromNotification (notification);
			var window = Window;
			if (window == null)
				return;
			if(UIApplication.SharedApplication.KeyWindow != window)
				return;
			CGRect inputViewBounds = ActiveView.Bounds;
			// Goes on only for frame changes that are not accessory-only, not during rotation and
			// not a full slide in or out, and only while the keyboard stays visible.
			if (IsKeyboardSizeEqualsInputViewSize (keyboardFrame, inputViewBounds))
				return;
			if (IsKeyboardSizeEqualsInputViewSize (previousKeyboardFrame, inputViewBounds))
				return;
			if (isRotating)
				return;
			if (IsKeyboardFrameChangeEqualsKeyboardHeight (previousKeyboardFrame, keyboardFrame))
				return;
			if (IsKeyboardFullyHidden (keyboardFrame) || !didShowKeyboard)
				return;
			UpdateScrollViewInsets (keyboardFrame);
			this.RunOnUIThread (10, () => {
				// didShowKeyboard is read again when the deferred callback runs and may have
				// changed since.
				if (!isDisposing && AutoScrollContentToBottom && didShowKeyboard) {
					ScrollToBottom (true);
				} else if (!didShowKeyboard) {
					ScrollToBottomInSyncWithKeyboardDismiss (true);
				}
			});
		}

		#endregion

		#region Device Events/Delegates

		void OnDeviceOrientationChanging (NSNotification notification)
		{
			// The orientation arrives as a number; its string form is parsed by Enum.Parse, which
			// accepts numeric strings.
			var orientationInfo = notification.UserInfo.ValueForKey (UIApplication.StatusBarOrientationUserInfoKey);
			var inputAccessoryView = InactiveView as IStaticView;
			var didAttachToContentView = IsContentViewSameAsScrollView;
			
			var newOrientation = (UIInterfaceOrientation)Enum.Parse (typeof (UIInterfaceOrientation),
			                                                         orientationInfo.ToString ());

			// A toolbar inside the scroll view is repositioned to the scroll view's bottom for the
			// current offset.
			if (didAttachToContentView && inputAccessoryView != null) {
				inputAccessoryView.SetInitialPosition(new CGPoint(InactiveView.Frame.Left,
				                                                  ScrollView.Bounds.Height - InactiveView.Bounds.Height));
				inputAccessoryView.AdjustFrame(ScrollView.ContentOffset);
			}
			UpdateInputViewFrame (newOrientation, true, false);
			SyncScrollPosition (newOrientation);
			// Set last, so the keyboard notifications raised by the rotation are ignored until
			// OnDeviceOrientationChanged clears it.
			isRotating = true;
		}

		void OnDeviceOrientationChanged (NSNotification notification)
		{
			// Device orientation notifications that were not preceded by a status bar orientation
			// change are ignored.
			if (!isRotating)
				return;
			UIInterfaceOrientation newOrientation = UIApplication.SharedApplication.StatusBarOrientation;
			UpdateInputViewFrameIfOrientationChanged (newOrientation);
			// With the keyboard up, focus goes back to the accessory and the offset is realigned;
			// otherwise the docked toolbar is made visible again.
			if (didShowKeyboard) {
				FocusActiveResponder ();
				SyncScrollPosition (newOrientation);
			} else {
				InactiveView.Alpha = 1;
			}
			isRotating = false;
		}

		#endregion
	}
}
