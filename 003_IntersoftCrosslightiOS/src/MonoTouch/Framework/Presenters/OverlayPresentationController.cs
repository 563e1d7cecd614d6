using System;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// Represents a class that acts as the custom presentation controller
    /// to render an overlay and view container.
    /// </summary>
    public class OverlayPresentationController : UIPresentationController, IPresentationController
    {
        #region Properties

        /// <summary>
        /// Gets the settings to customize the presentation.
        /// </summary>
        /// <value>The settings.</value>
        /// <returns>The settings.</returns>
        public IContentPresenterSettings Settings
        {
            get { return ContentPresenter.Settings; }
        }

        /// <summary>
        /// Gets the dialog container view.
        /// </summary>
        private UIView dialogContainerView;
        /// <summary>
        /// Gets the dialog container view.
        /// </summary>
        /// <value>The dialog container view.</value>
        public UIView DialogContainerView
        {
            get { return this.dialogContainerView; }
        }

        /// <summary>
        /// Gets the associated instance of content presenter.
        /// </summary>
        private IContentPresenter dialogPresenter;
        /// <summary>
        /// Gets the associated instance of content presenter.
        /// </summary>
        /// <value>The content presenter.</value>
        public IContentPresenter ContentPresenter
        {
            get { return this.dialogPresenter; }
            private set { this.dialogPresenter = value; }
        }

        public override UIModalPresentationStyle PresentationStyle
        {
            get { return UIModalPresentationStyle.OverFullScreen; }
        }

        public override bool ShouldPresentInFullscreen
        {
            get { return true; }
        }

        /// <summary>
        /// Gets or sets the container size offset.
        /// </summary>
        private CGSize containerSizeOffset;
        /// <summary>
        /// Gets or sets the container size offset.
        /// </summary>
        /// <value>The container size offset.</value>
        /// <returns>The container size offset.</returns>
        public virtual CGSize ContainerSizeOffset
        {
            get { return this.containerSizeOffset; }
            set { this.containerSizeOffset = value; }
        }

        public override CGRect FrameOfPresentedViewInContainerView
        {
            get
            {
                CGRect containerViewBounds = ContainerView.Bounds;

                UIInterfaceOrientation orientation = PresentingViewController.InterfaceOrientation;
                bool isPortrait = orientation == UIInterfaceOrientation.Portrait
                    || orientation == UIInterfaceOrientation.PortraitUpsideDown;

                if (Settings.PresentationStyle == ContentPresentationStyle.FullScreen)
                    return ContainerView.Bounds;

                // Get the preferred size
                CGSize presentedViewContentSize = GetSizeForChildContentContainer(PresentedViewController, containerViewBounds.Size);

                // Set default size
                nfloat width = presentedViewContentSize.Width;
                nfloat height = presentedViewContentSize.Height;

                // Set maximum height and width constraints
                nfloat maxHeight = containerViewBounds.Height - Settings.ContentMargin.Top * 2;
                nfloat maxWidth = containerViewBounds.Width - Settings.ContentMargin.Left * 2;

                if (!isPortrait)
                {
                    maxHeight = containerViewBounds.Height - Settings.ContentMarginLandscape.Top * 2;
                    maxWidth = containerViewBounds.Width - Settings.ContentMarginLandscape.Left * 2;
                }

                // Get size from the presenter settings if provided.

                if (!Settings.PreferredContentSize.IsEmpty)
                {
                    width = Settings.PreferredContentSize.Width;
                    height = Settings.PreferredContentSize.Height;

                    if (!isPortrait && !Settings.PreferredContentSizeLandscape.IsEmpty)
                    {
                        width = Settings.PreferredContentSizeLandscape.Width;
                        height = Settings.PreferredContentSizeLandscape.Height;
                    }
                }

                width += ContainerSizeOffset.Width;
                height += ContainerSizeOffset.Height;

                if (height > maxHeight)
                    height = maxHeight;

                if (width > maxWidth)
                    width = maxWidth;

                if (Settings.PresentationStyle == ContentPresentationStyle.Edge)
                {
                    if (Settings.EdgePresentationPosition == EdgePresentationPosition.Left)
                        return new CGRect(0, 0, width, containerViewBounds.Height);
                    if (Settings.EdgePresentationPosition == EdgePresentationPosition.Top)
                        return new CGRect(0, 0, containerViewBounds.Width, height);
                    if (Settings.EdgePresentationPosition == EdgePresentationPosition.Right)
                        return new CGRect(containerViewBounds.Width - width, 0, width, containerViewBounds.Height);
                    if (Settings.EdgePresentationPosition == EdgePresentationPosition.Bottom)
                        return new CGRect(0, containerViewBounds.Height - height, containerViewBounds.Width, height);
                }

                return new CGRect(
                  (containerViewBounds.Width - width) / 2,
                  (containerViewBounds.Height - height) / 2,
                  width,
                  height);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Gets the view used for the overlay.
        /// </summary>
        private UIView overlayView;
        /// <summary>
        /// Stores the tap gesture recognizer to handle interactions.
        /// </summary>
        private UITapGestureRecognizer overlayTapGestureRecognizer;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="OverlayPresentationController"/> class.
        /// </summary>
        /// <param name="presentedViewController">Presented view controller.</param>
        /// <param name="presentingViewController">Presenting view controller.</param>
        /// <param name="contentPresenter">Instance of associated content presenter.</param>
        public OverlayPresentationController(UIViewController presentedViewController, UIViewController presentingViewController, IContentPresenter contentPresenter)
          : base(presentedViewController, presentingViewController)
        {
            ContentPresenter = contentPresenter;

            InitializeView();
        }

        public override void PresentationTransitionWillBegin()
        {
            base.PresentationTransitionWillBegin();

            if (overlayView != null)
            {
                overlayView.Frame = ContainerView.Bounds;
                overlayView.Alpha = 0;
                ContainerView.InsertSubview(overlayView, 0);
            }

            ContainerView.InsertSubview(dialogContainerView, 1);

            SetAlphaOnTransitionBegin(1);
        }

        public override void DismissalTransitionWillBegin()
        {
            base.DismissalTransitionWillBegin();

            SetAlphaOnTransitionBegin(0);
        }

        public override UIModalPresentationStyle AdaptivePresentationStyle()
        {
            return UIModalPresentationStyle.OverFullScreen;
        }

        public override CGSize GetSizeForChildContentContainer(IUIContentContainer contentContainer, CGSize parentContainerSize)
        {
            CGSize preferredContentSize = CGSize.Empty;

            CGSize containerPreferredContentSize = contentContainer.PreferredContentSize;

            if (!containerPreferredContentSize.IsEmpty)
                preferredContentSize = contentContainer.PreferredContentSize;

            if (preferredContentSize.IsEmpty)
            {
                UIViewController childViewController = contentContainer as UIViewController;

                // Handle when the root controller is a UINavigationController
                if (contentContainer is UINavigationController)
                {
                    childViewController = ((UINavigationController)contentContainer).TopViewController;
                }

                preferredContentSize = GetActualContentSize(childViewController.View);
            }

            return preferredContentSize;
        }

        public override void ContainerViewWillLayoutSubviews()
        {
            base.ContainerViewWillLayoutSubviews();

            if (overlayView != null)
                overlayView.Frame = ContainerView.Bounds;

            dialogContainerView.Frame = FrameOfPresentedViewInContainerView;
            PresentedView.Frame = new CGRect(0, 0, dialogContainerView.Bounds.Width, dialogContainerView.Bounds.Height);
        }

        public override void DismissalTransitionDidEnd(bool completed)
        {
            base.DismissalTransitionDidEnd(completed);

            if (completed)
                ContainerView.RemoveFromSuperview();
        }

        /// <summary>
        /// Gets the actual size of the content by computing the size from its subviews.
        /// </summary>
        /// <returns>The actual content size.</returns>
        /// <param name="containerView">Container view.</param>
        protected virtual CGSize GetActualContentSize(UIView containerView)
        {
            float width = 0f;
            float height = 0f;

            if (containerView != null)
            {
                foreach (var subView in containerView.Subviews)
                {
                    // measure height
                    height = Math.Max(height, (float)subView.Frame.Bottom);

                    // measure width
                    width = Math.Max(width, (float)subView.Frame.Right);
                }

                if (height > 0)
                    height = height + 14;

                if (width > 0)
                    width = width + 14;
            }

            return new CGSize(width, height);
        }

        /// <summary>
        /// Initializes the overlay and dialog container view.
        /// </summary>
        protected virtual void InitializeView()
        {
            // Initialize overlay view if setting is overlay is shown.

            if (Settings.ShowOverlay)
            {
                if (!Settings.OverlayBlurEnabled)
                {
                    overlayView = new UIView();
                    overlayView.BackgroundColor = Settings.OverlayBackground;
                }
                else
                {
                    overlayView = new UIVisualEffectView(UIBlurEffect.FromStyle(Settings.OverlayBlurStyle));
                }

                // Set tags for tests
                overlayView.Tag = 100;

                // Hidden on appear
                overlayView.Alpha = 0;
            }

            // Initialize container dialog view

            if (!Settings.ContentBlurEnabled)
            {
                dialogContainerView = new UIView();
            }
            else
            {
                dialogContainerView = new UIAnimatedVisualEffectView(UIBlurEffect.FromStyle(Settings.ContentBlurStyle));
            }

            if (Settings.ShowOverlay || !Settings.ContentBlurEnabled)
            {
                dialogContainerView.BackgroundColor = Settings.ContentBackground;
            }

            if (Settings.PresentationStyle == ContentPresentationStyle.Center &&
                Settings.ContentCornerRadius > 0)
            {
                dialogContainerView.Layer.CornerRadius = Settings.ContentCornerRadius;
                dialogContainerView.Layer.MasksToBounds = true;
            }

            if (Settings.ContentShadowRadius > 0)
            {
                dialogContainerView.Layer.ShadowColor = UIColor.Black.CGColor;
                dialogContainerView.Layer.ShadowRadius = Settings.ContentShadowRadius;
                dialogContainerView.Layer.ShadowOpacity = Settings.ContentShadowOpacity;
            }

            // Set tags for tests
            dialogContainerView.Tag = 101;

            // Set default state
            dialogContainerView.Hidden = true;

            // Handle tap gestures if necessary

            if (overlayView != null)
            {
                if (Settings.DismissOnTap)
                {
                    // Get tap gesture
                    overlayTapGestureRecognizer = new UITapGestureRecognizer(OnOverlayViewTapped);
                    overlayView.AddGestureRecognizer(overlayTapGestureRecognizer);
                }
            }
        }

        /// <summary>
        /// Adds subviews to the dialog container view.
        /// </summary>
        /// <param name="view">The child view.</param>
        protected void AddSubView(UIView view)
        {
            if (DialogContainerView is UIAnimatedVisualEffectView)
                ((UIAnimatedVisualEffectView)DialogContainerView).ContentView.AddSubview(view);
            else
                DialogContainerView.AddSubview(view);
        }

        /// <summary>
        /// Called when an overlay view is tapped.
        /// </summary>
        /// <param name="gesture">Gesture.</param>
        protected virtual void OnOverlayViewTapped(UIGestureRecognizer gesture) { }

        private void SetAlphaOnTransitionBegin(float alpha)
        {
            IUIViewControllerTransitionCoordinator transitionCoordinator = PresentedViewController.GetTransitionCoordinator();
            if (transitionCoordinator != null)
            {
                transitionCoordinator.AnimateAlongsideTransition(
                    (IUIViewControllerTransitionCoordinatorContext context) =>
                    {
                        if (overlayView != null)
                            overlayView.Alpha = alpha;
                    },
                  null);
            }
            else
            {
                if (overlayView != null)
                    overlayView.Alpha = alpha;
            }
        }
    }
}
