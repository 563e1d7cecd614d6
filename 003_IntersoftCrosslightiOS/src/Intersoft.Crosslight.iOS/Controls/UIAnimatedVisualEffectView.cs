/*
 * Hosts subviews either inside a UIVisualEffectView or inside a plain view, and switches between
 * the two when EffectEnabled changes. SetEffectEnabled moves every subview of the inactive
 * container into the active one, then attaches only the active container to this view. Nothing
 * moves until WillMoveToSuperview sets hasSetup, so a value set earlier is applied at that point.
 * A background colour given to this view goes to the effect view while this view stays clear, and
 * the Frame setter keeps both inner views the same size as this view.
 */
using CoreGraphics;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// UIView which support animate effect
    /// </summary>
    public class UIAnimatedVisualEffectView : UIView
    {
        /// <summary>
        /// effectEnabled starts true, so the effect view is the one attached on first setup unless
        /// changed before then.
        /// </summary>
        private bool hasSetup, effectEnabled = true;
        /// <summary>
        /// Remembers the last colour assigned so it can be put back on the effect view each time
        /// the view moves to a superview.
        /// </summary>
        private UIColor originalBackgroundColor = UIColor.Clear;
        UIVisualEffectView visualEffectView;
        UIView fixedView;

        internal UIAnimatedVisualEffectView(UIVisualEffect effect)
        {
            // This runs before visualEffectView is created, so the setter skips the effect view
            // and only records Clear as the remembered colour.
            BackgroundColor = UIColor.Clear;
            visualEffectView = new UIVisualEffectView(effect);
            fixedView = new UIView();
        }

        /// <summary>
        /// Gets the UIVisualEffectView container
        /// </summary>
        /// <value>The UIVisualEffectView</value>
        public UIVisualEffectView VisualEffectView
        {
            get { return visualEffectView; }
        }

        public bool EffectEnabled
        {
            get { return effectEnabled; }
            set
            {
                // Assigning the current value does nothing, so subviews are not moved again.
                if (effectEnabled != value)
                {
                    effectEnabled = value;
                    SetEffectEnabled(value);
                }
            }
        }

        /// <summary>
        /// Gets the content container view.
        /// </summary>
        /// <value>The content container</value>
        public UIView ContentView
        {
            get
            {
                // Subviews added here stay in this container while the effect is on; turning the
                // effect off moves them into the plain view.
                return visualEffectView.ContentView;
            }
        }

        public override CGRect Frame
        {
            get { return base.Frame; }
            set
            {
                base.Frame = value;

                // Both inner views are given the new size at origin 0,0, e.g. a frame of (10, 20,
                // 300, 200) gives inner frames of (0, 0, 300, 200).
                if (visualEffectView != null)
                    visualEffectView.Frame = new CGRect(0, 0, value.Width, value.Height);

                if (fixedView != null)
                    fixedView.Frame = new CGRect(0, 0, value.Width, value.Height);
            }
        }

        public override UIColor BackgroundColor
        {
            get
            {
                return base.BackgroundColor;
            }
            set
            {
                // This view itself always stays clear so that only the effect view shows the
                // colour.
                base.BackgroundColor = UIColor.Clear;

                if (visualEffectView != null)
                    visualEffectView.BackgroundColor = value;
                originalBackgroundColor = value;
            }
        }

        private void SetEffectEnabled(bool value)
        {
            // Before the first move to a superview, the new value is only stored in effectEnabled;
            // WillMoveToSuperview applies it later.
            if (!hasSetup)
                return;

            if (visualEffectView.Superview == null)
                visualEffectView.RemoveFromSuperview();

            if (fixedView.Superview == null)
                fixedView.RemoveFromSuperview();

            // Move items between `visualEffectView.contentView` and `fixedView`.
            UIView containerForAddedSubViews = visualEffectView.ContentView;
            UIView containerForRemovedSubViews = fixedView;

            // Enabling the effect moves subviews from the plain view into the effect view's
            // content view; disabling moves them the other way.
            if (value)
            {
                containerForAddedSubViews = fixedView;
                containerForRemovedSubViews = visualEffectView.ContentView;
            }

            // Move subviews from one container to another.
            foreach (var subview in containerForAddedSubViews.Subviews)
            {
                subview.RemoveFromSuperview();
                containerForRemovedSubViews.AddSubview(subview);
            }

            // Only one container is attached at a time: the effect view when enabled, the plain
            // view when disabled.
            if (value)
            {
                fixedView.RemoveFromSuperview();
                AddSubview(visualEffectView);
            }
            else
            {
                visualEffectView.RemoveFromSuperview();
                AddSubview(fixedView);
            }
        }

        public override void WillMoveToSuperview(UIView newsuper)
        {
            // This runs on every move, so the remembered colour and the current effect state are
            // applied again each time.
            base.WillMoveToSuperview(newsuper);

            if (!hasSetup)
                hasSetup = true;

            ((UIView)visualEffectView).BackgroundColor = this.originalBackgroundColor;

            // self.effectEnabled might have been set before we could setup. Do it now!
            SetEffectEnabled(EffectEnabled);
        }
    }
}
