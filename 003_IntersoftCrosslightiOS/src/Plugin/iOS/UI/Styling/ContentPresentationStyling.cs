/*
 * Declares the settings a content presenter uses. They cover content size and margins with
 * separate landscape values, overlay and content backgrounds and blur, corner and shadow,
 * transition duration, entry and exit transitions, presentation style and edge position. Two small
 * interfaces expose those settings from a presentation controller and report whether a controller
 * is presented modally.
 */
using System;
using CoreGraphics;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public interface IContentPresenterSettings
    {
        CGSize PreferredContentSize { get; set; }
        CGSize PreferredContentSizeLandscape { get; set; }
        UIColor OverlayBackground { get; set; }
        UIColor ContentBackground { get; set; }
        CGRect ContentMargin { get; set; }
        CGRect ContentMarginLandscape { get; set; }
        bool ShowOverlay { get; set; }
        bool DismissOnTap { get; set; }
        bool OverlayBlurEnabled { get; set; }
        bool ContentBlurEnabled { get; set; }
        double TransitionDuration { get; set; }
        int ContentCornerRadius { get; set; }
        float ContentShadowRadius { get; set; }
        float ContentShadowOpacity { get; set; }
        UIBlurEffectStyle OverlayBlurStyle { get; set; }
        UIBlurEffectStyle ContentBlurStyle { get; set; }

        IViewTransition EntryTransition { get; set; }
        IViewTransition ExitTransition { get; set; }

        /// <summary>
        /// Appearance is keyed by view controller type; GetAppearance takes that type at runtime
        /// instead of as a type argument.
        /// </summary>
        void SetAppearance<TViewController>(object appearance)
            where TViewController : class, IViewContext;

        object GetAppearance(Type viewControllerType);

        ContentPresentationStyle PresentationStyle { get; set; }
        EdgePresentationPosition EdgePresentationPosition { get; set; }
    }

    public interface IPresentationController
    {
        IContentPresenterSettings Settings { get; }
    }

    public interface INavigableController
    {
        bool IsPresentedModally { get; }
    }

    public enum ContentPresentationStyle
    {
        FormSheet,
        FullScreen,
        Edge,
        /// <summary>
        /// Center is an alias with the same underlying value as FormSheet, so the two cannot be
        /// told apart at runtime.
        /// </summary>
        Center = FormSheet
    }
}
