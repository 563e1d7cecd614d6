/*
 * Hosts a UIKit visual effect view that always fills this container. Setting Frame resizes the
 * effect view to match, and views added to the container are placed in the effect's content view
 * so they draw over the effect. Both views are clear and resize with their parent.
 */
#region Using Directives


using UIKit;
using CoreGraphics;

#endregion

namespace Intersoft.Crosslight.iOS
{
    internal class UIEffectContainerView : UIView
    {
        #region Fields

        UIVisualEffectView effectView;

        #endregion
        
        #region Constructors

        internal UIEffectContainerView(UIVisualEffect visualEffect) {
            this.effectView = new UIVisualEffectView(visualEffect);

			effectView.AutoresizingMask = UIViewAutoresizing.FlexibleHeight | UIViewAutoresizing.FlexibleWidth;
            effectView.BackgroundColor = UIColor.Clear;

            BackgroundColor = UIColor.Clear;
            AutoresizingMask = UIViewAutoresizing.FlexibleHeight | UIViewAutoresizing.FlexibleWidth;

            AddSubview(effectView);
        }

        #endregion

        #region Public Properties/Methods

        public override CGRect Frame {
            get {
                return base.Frame;
            }
            set {
                base.Frame = value;

                if (effectView != null)
                    effectView.Frame = new CGRect(CGPoint.Empty, value.Size);
            }
        }
        
        public override void AddSubview(UIView view)
        {
            // The effect view is the only subview attached directly; checking for it first keeps
            // the constructor's call from being redirected into its own content view.
            if (view == effectView)
            {
                base.AddSubview(view);
                return;
            }

            effectView.ContentView.AddSubview(view);
        }

        #endregion
    }
}
