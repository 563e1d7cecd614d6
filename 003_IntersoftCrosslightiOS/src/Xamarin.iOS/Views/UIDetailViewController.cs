/*
 * Acts as the base for detail screens in a master-detail layout. After the view is created, if the
 * view model exposes no current item, it hides every existing subview and shows a centred grey
 * placeholder message instead. When the master pane hides or shows, it adds or removes the pane's
 * bar button in a private list of left buttons, then copies that list onto the navigation item.
 * Any left buttons set on the navigation item by other means are replaced on each sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using UIKit;
using Intersoft.Crosslight.ViewModels;
using Intersoft.Crosslight;
using CoreGraphics;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// Base detail view controller
    /// </summary>
    public class UIDetailViewController<TViewModel> : UIViewController<TViewModel>, IMasterDetailViewNotification
        where TViewModel : class, IViewModel
    {
        public UIDetailViewController()
            : base()
        {
        }

        public UIDetailViewController(nint handle)
            : base(handle)
        {
        }

        public UIDetailViewController(TViewModel viewModel)
            : base(viewModel)
        {
        }

        public UIDetailViewController(string nibName, NSBundle bundle)
            : base(nibName, bundle)
        {
        }

        /// <summary>
        /// Override to change the placeholder text. Returning null or an empty string suppresses
        /// the placeholder entirely.
        /// </summary>
        public virtual string NoItemMessage
        {
            get { return "No items selected."; }
        }

        List<UIBarButtonItem> _leftButtons;

        /// <summary>
        /// Returns a fresh array copy of the list, or null when no buttons are held.
        /// </summary>
        UIBarButtonItem[] LeftBarButtonItems
        {
            get { return _leftButtons != null ? _leftButtons.ToArray() : null; }
        }

        /// <summary>
        /// Null and duplicate buttons are ignored. isLeftMost inserts at index 0, so with [X]
        /// already held, adding B as leftmost gives [B, X].
        /// </summary>
        private void AddLeftButton(UIBarButtonItem button, bool isLeftMost = false)
        {
            if (button == null)
                return;

            if (_leftButtons == null)
                _leftButtons = new List<UIBarButtonItem>();

            if (_leftButtons.Contains(button))
                return;

            if (isLeftMost)
                _leftButtons.Insert(0, button);
            else
                _leftButtons.Add(button);
        }

        private void RemoveLeftButton(UIBarButtonItem button)
        {
            if (_leftButtons != null)
            {
                if (_leftButtons.Contains(button))
                    _leftButtons.Remove(button);

                // The list is reset to null once empty, so LeftBarButtonItems yields null and the
                // next sync clears the left item.
                if (_leftButtons != null && _leftButtons.Count == 0)
                    _leftButtons = null;
            }
        }

        /// <summary>
        /// A null list clears the left button. Otherwise the whole list replaces the navigation
        /// item's left buttons. Neither case is animated.
        /// </summary>
        private void SynchronizeLeftButtons()
        {
            if (LeftBarButtonItems == null)
            {
                NavigationItem.SetLeftBarButtonItem(null, false);
            }
            else
            {
                NavigationItem.SetLeftBarButtonItems(LeftBarButtonItems, false);
            }
        }

        /// <summary>
        /// Gets the displaying item.
        /// </summary>
        /// <value>The current item.</value>
        public object CurrentItem
        {
            get 
            {
                // Only view models implementing IDetailViewModel can supply an item; any other
                // view model counts as having none.
                if (this.ViewModel is IDetailViewModel)
                    return ((IDetailViewModel)this.ViewModel).Item;

                return null;
            }
        }

        protected override void OnViewCreated()
        {
            base.OnViewCreated();

            // The placeholder appears only when there is no item and the message is non-empty.
            if (CurrentItem == null && !string.IsNullOrEmpty(NoItemMessage))
            {
                // The label covers the full view bounds and resizes with them. Lines = 0 lets long
                // messages wrap, and the text stays centred.
                UILabel label = new UILabel(this.View.Bounds);

                label.Center = new CGPoint(View.Bounds.Width / 2, View.Bounds.Height / 2);
                label.AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight;
                label.TextAlignment = UITextAlignment.Center;
                label.ContentMode = UIViewContentMode.Center;
                label.BackgroundColor = UIColor.Clear;
                label.TextColor = UIColor.Gray;
                label.ShadowColor = UIColor.White.ColorWithAlpha(0.6f);
                label.ShadowOffset = new CGSize(1f, 1f);
                label.Lines = 0;
                label.Text = NoItemMessage;

                // Existing subviews are hidden before the label is added, so the label ends up as
                // the only visible content.
                foreach (var subview in View.Subviews)
                    subview.Hidden = true;

                View.AddSubview(label);
            }
        }

        #region IMasterDetailViewNotification implementation

        /// <summary>
        /// The master pane's button goes leftmost, ahead of any other held buttons.
        /// </summary>
        public virtual void WillHideMasterViewController(UIBarButtonItem barButtonItem, UIPopoverController popoverController)
        {
            AddLeftButton(barButtonItem, true);
            SynchronizeLeftButtons();
        }

        /// <summary>
        /// Removing the button held as the only one empties the list, which clears the navigation
        /// item's left button.
        /// </summary>
        public virtual void WillShowMasterViewController(UIBarButtonItem barButtonItem)
        {
            RemoveLeftButton(barButtonItem);
            SynchronizeLeftButtons();
        }

        #endregion
    }
}
