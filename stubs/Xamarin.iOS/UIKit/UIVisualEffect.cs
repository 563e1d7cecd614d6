// Stand-in for Apple's UIKit visual effects (UIVisualEffect, UIBlurEffect, UIVibrancyEffect, UIVisualEffectView):
// the effect view keeps its effect and hosts its content view; nothing is blurred.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    [Register("UIVisualEffect")]
    public class UIVisualEffect : NSObject
    {
    }

    [Register("UIBlurEffect")]
    public class UIBlurEffect : UIVisualEffect
    {
        private UIBlurEffect(UIBlurEffectStyle style) { Style = style; }

        public UIBlurEffectStyle Style { get; private set; }

        public static UIBlurEffect FromStyle(UIBlurEffectStyle style) { return new UIBlurEffect(style); }
    }

    [Register("UIVibrancyEffect")]
    public class UIVibrancyEffect : UIVisualEffect
    {
        private UIVibrancyEffect(UIBlurEffect blurEffect) { BlurEffect = blurEffect; }

        public UIBlurEffect BlurEffect { get; private set; }

        public static UIVibrancyEffect FromBlurEffect(UIBlurEffect blurEffect) { return new UIVibrancyEffect(blurEffect); }
    }

    [Register("UIVisualEffectView")]
    public class UIVisualEffectView : UIView
    {
        private readonly UIView contentView = new UIView { AutoresizingMask = UIViewAutoresizing.FlexibleDimensions };

        public UIVisualEffectView(UIVisualEffect effect) { Effect = effect; base.AddSubview(contentView); }
        public UIVisualEffectView(IntPtr handle) : base(handle) { base.AddSubview(contentView); }

        public virtual UIVisualEffect Effect { get; set; }
        public virtual UIView ContentView { get { return contentView; } }

        /// <summary>
        /// Here the content view is resized only when Frame is set. In UIKit the content view keeps
        /// filling the effect view however its size changes.
        /// </summary>
        public override CGRect Frame { get { return base.Frame; } set { base.Frame = value; contentView.Frame = new CGRect(CGPoint.Empty, value.Size); } }
    }
}
