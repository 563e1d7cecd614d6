/*
 * Holds the look and timing of overlay presentations: overlay and content colours, blur, corner
 * radius, margins for portrait and landscape, shadow, transitions and a per-view-controller
 * appearance object. The constructor sets a visible overlay, blurred content, a 6-point corner
 * radius and a 0.3 s transition. Setting EntryTransition also replaces ExitTransition, so a
 * different exit transition must be set afterwards. SetAppearance registers one appearance object
 * per view-controller type, and GetAppearance returns the one whose type is assignable from the
 * requested type, or null.
 */
using System;
using System.Linq;
using CoreGraphics;
using UIKit;
using System.Collections.Generic;

namespace Intersoft.Crosslight.iOS
{
    public class OverlayPresenterSettings : IContentPresenterSettings
    {
        private Dictionary<Type, object> appearance;

        public OverlayPresenterSettings()
        {
            ShowOverlay = true;
            // Black at 40% alpha over the presenting content, with the content itself in white at
            // 50% alpha.
            OverlayBackground = UIColor.FromWhiteAlpha(0.0f, 0.4f);
            ContentBackground = UIColor.FromWhiteAlpha(1.0f, 0.5f);
            ContentBlurEnabled = true;
            ContentBlurStyle = UIBlurEffectStyle.ExtraLight;
            ContentCornerRadius = 6;
            TransitionDuration = 0.3;
            ContentMargin = new CGRect(20, 20, 20, 20);
            // Landscape uses 80 instead of 20 for the first and third values; the other two stay
            // 20.
            ContentMarginLandscape = new CGRect(80, 20, 80, 20);

            ContentShadowOpacity = 0.3f;
        }

        public CGSize PreferredContentSize { get; set; }
        public CGSize PreferredContentSizeLandscape { get; set; }
        public UIColor OverlayBackground { get; set; }
        public UIColor ContentBackground { get; set; }
        public CGRect ContentMargin { get; set; }
        public CGRect ContentMarginLandscape { get; set; }
        public int ContentCornerRadius { get; set; }

        public bool ShowOverlay { get; set; }
        public bool DismissOnTap { get; set; }
        public bool OverlayBlurEnabled { get; set; }
        public bool ContentBlurEnabled { get; set; }

        public double TransitionDuration { get; set; }
        public float ContentShadowRadius { get; set; }
        public float ContentShadowOpacity { get; set; }

        public UIBlurEffectStyle OverlayBlurStyle { get; set; }
        public UIBlurEffectStyle ContentBlurStyle { get; set; }

        private IViewTransition entryTransition;
        public IViewTransition EntryTransition
        {
            get
            {
                return entryTransition;
            }
            set
            {
                entryTransition = value;
                // Overwrites ExitTransition on every set, e.g. assigning A then setting
                // ExitTransition to B gives exit B, but assigning A again resets exit to A.
                ExitTransition = value;
            }
        }
        public IViewTransition ExitTransition { get; set; }

        public ContentPresentationStyle PresentationStyle { get; set; }
        public EdgePresentationPosition EdgePresentationPosition { get; set; }

        public void SetAppearance<TViewController>(object appearance) 
            where TViewController : class, IViewContext
        {
            // The dictionary is created on first registration, so GetAppearance must allow for it
            // being null.
            if (this.appearance == null)
                this.appearance = new Dictionary<Type, object>();

            // Dictionary.Add throws ArgumentException when the same type is registered twice.
            this.appearance.Add(typeof(TViewController), appearance);
        }

        public object GetAppearance(Type viewControllerType)
        {
            // With nothing registered this is null and the method returns null. A type registered
            // for a base class also matches its subclasses, and when several registered types
            // match, the first one in dictionary order wins.
            var type = appearance?.Keys
                .FirstOrDefault(o => o.IsAssignableFrom(viewControllerType));

            if (type != null)
                return appearance[type];

            return null;
        }
    }
}
