/*
 * Shows a transient toast (title, message and optional bundle image) centred at a gravity position
 * inside an owner view. It can put a dimming overlay underneath and fades in and out with UIView
 * animations. Show sets Owner first because CreateToast and GetCenterPoint read Owner's bounds.
 * Show then builds the toast, positions it, and on iOS versions before 8 hand-rotates it when the
 * owner is a window. After the fade-in, Hide runs automatically when DisplayDuration is positive.
 * Hide fades out after that delay, detaches and disposes both views, and clears them so Show can
 * run again.
 */
#region Using Directives

using System;
using CoreGraphics;
using Foundation;
using Intersoft.Crosslight;
using UIKit;

#endregion

namespace Intersoft.Crosslight.iOS.Views
{
    public class UIToastView : NSObject
    {
        #region Private Fields

        /// <summary>
        /// Lazily created, shared by every toast that has no Settings of its own.
        /// </summary>
        private static ToastSettings defaultSettings;

        #endregion

        #region Constructors

        public UIToastView()
        {
        }

        public UIToastView(string message) : this()
        {
            this.Message = message;
        }

        public UIToastView(string message, string title) : this(message)
        {
            this.Title = title;
        }

        public UIToastView(string message, string title, string image) : this(message, title)
        {
            this.Image = image;
        }

        #endregion

        #region Public and Protected Static Properties

        /// <summary>
        /// Creates the shared settings on first access, so changes made here affect every toast
        /// that leaves Settings null.
        /// </summary>
        public static ToastSettings DefaultSettings
        {
            get
            {
                if (defaultSettings == null)
                    defaultSettings = new ToastSettings();

                return defaultSettings;
            }
        }

        /// <summary>
        /// A per-instance Settings object replaces the defaults entirely; values are not merged
        /// field by field.
        /// </summary>
        protected ToastSettings ResolvedSettings
        {
            get { return this.Settings != null ? this.Settings : DefaultSettings; }
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Non-null only between a successful Show and the end of Hide's fade-out; Show uses it as
        /// its "already showing" flag.
        /// </summary>
        protected UIView ToastView { get; set; }

        protected UIView OverlayView { get; set; }

        #endregion

        #region Public Properties

        /// <summary>
        /// When set, used as the toast's centre as-is, bypassing gravity, status bar and navigation
        /// bar offsets.
        /// </summary>
        public CGPoint? Position { get; set; }

        public UIView Owner { get; private set; }

        public string Message { get; set; }

        public string Title { get; set; }

        public string Image { get; set; }

        public ToastSettings Settings { get; set; }

        #endregion

        #region Methods

        public virtual void Show(UIView owner)
        {
            Guard.NotNull(owner, "owner cannot be null");

            // A second Show while a toast is still on screen is ignored rather than stacking
            // another toast.
            if (this.ToastView != null)
                return;

            // Must be assigned before CreateToast and GetCenterPoint, which size and place the
            // toast from Owner.Bounds.
            this.Owner = owner;

            if (this.ResolvedSettings.OverlayEnabled)
            {
                // The overlay covers the owner's whole bounds and stretches with it, and is added
                // before the toast so the toast ends up above it.
                this.OverlayView = new UIView(this.Owner.Bounds);
                this.OverlayView.BackgroundColor = this.ResolvedSettings.OverlayBackground.ToUIColor();
                this.OverlayView.Layer.Opacity = this.ResolvedSettings.OverlayOpacity;
                this.OverlayView.AutoresizingMask = UIViewAutoresizing.FlexibleDimensions;

                owner.AddSubview(this.OverlayView);
                owner.BringSubviewToFront(this.OverlayView);
            }

            this.ToastView = this.CreateToast();

            // CreateToast returns null when title, message and image are all null; the overlay
            // added above is then torn down so nothing is left on screen.
            if (this.ToastView == null)
            {
                if (this.OverlayView != null)
                {
                    this.OverlayView.RemoveFromSuperview();
                    this.OverlayView.Dispose();
                    this.OverlayView = null;
                }

                return;
            }

            this.ToastView.Center = this.GetCenterPoint(this.ToastView);
            // Starts fully transparent so the animation below can fade it in.
            this.ToastView.Alpha = 0f;

            // Gives the static view a back-reference to this toast; Hide clears it again.
            if (this.ToastView is UIStaticView)
                ((UIStaticView) this.ToastView).Owner = this;

            var rotation = 0f;
            UIInterfaceOrientation orientation = UIApplication.SharedApplication.StatusBarOrientation;

            // Maps the status bar orientation to degrees: landscape left is -90, landscape right
            // 90, upside down 180; portrait stays 0.
            if (orientation >= UIInterfaceOrientation.PortraitUpsideDown && orientation <= UIInterfaceOrientation.LandscapeLeft)
            {
                switch (orientation)
                {
                    case UIInterfaceOrientation.LandscapeLeft:
                        rotation = -90;
                        break;

                    case UIInterfaceOrientation.LandscapeRight:
                        rotation = 90;
                        break;

                    case UIInterfaceOrientation.PortraitUpsideDown:
                        rotation = 180;
                        break;
                }
            }

            // The manual rotation applies only when the owner is a UIWindow, the rotation is
            // non-zero, and IsOS8 returns false for the owner's view controller. In that case the
            // centre is recomputed for the rotated frame.
            if (!owner.GetViewController().IsOS8() && rotation != 0 && owner is UIWindow)
            {
                this.ToastView.Transform = CGAffineTransform.MakeRotation((nfloat)(rotation / 180 * Math.PI));
                this.ToastView.Center = this.GetCenterPointRotated(this.ToastView, rotation);
            }

            // Floors the origin to whole points so the labels are not drawn at fractional
            // positions, which would blur them; width and height are kept.
            this.ToastView.Frame = new CGRect(
                (nfloat)Math.Floor(this.ToastView.Frame.Left),
                (nfloat)Math.Floor(this.ToastView.Frame.Top),
                this.ToastView.Frame.Width,
                this.ToastView.Frame.Height);

            owner.AddSubview(this.ToastView);

            // Marks the scroll view as hosting a static view while the toast is attached; Hide
            // resets the flag.
            if (owner is UIScrollView)
                owner.SetPropertyValue(UIProperties.HasStaticViewProperty, true);

            UIView.Animate(this.ResolvedSettings.AnimationDuration, 0,
                           UIViewAnimationOptions.CurveEaseOut,
                           () =>
                           {
                               this.ToastView.Alpha = 1;
                           },
                           () =>
                           {
                               // Re-reads ToastView because the fade-in completes asynchronously
                               // and the toast may already have been removed.
                               UIView toastView = this.ToastView;

                               if (toastView != null)
                                   this.Owner.BringSubviewToFront(this.ToastView);

                               // A non-positive DisplayDuration leaves the toast on screen until
                               // Hide is called explicitly.
                               if (this.ResolvedSettings.DisplayDuration > 0)
                                   this.Hide();
                           });
        }

        /// <summary>
        /// Does nothing unless Show has completed. DisplayDuration is passed as the animation
        /// delay, so the toast stays fully visible that long and then fades over AnimationDuration.
        /// For example, DisplayDuration 2 and AnimationDuration 0.3 means removal about 2.3 s after
        /// the fade-in ends.
        /// </summary>
        public virtual void Hide()
        {
            if (this.Owner == null || this.ToastView == null)
                return;

            UIView.Animate(this.ResolvedSettings.AnimationDuration,
                           this.ResolvedSettings.DisplayDuration,
                           UIViewAnimationOptions.CurveEaseIn,
                           () =>
                           {
                               this.ToastView.Alpha = 0;

                               if (this.OverlayView != null)
                                   this.OverlayView.Alpha = 0;
                           },
                           () =>
                           {
                               // Views are detached from their superviews before being disposed.
                               // Both fields are nulled last so a later Show is not blocked by the
                               // guard on ToastView.
                               UIView toastView = this.ToastView;

                               if (toastView != null)
                                   toastView.RemoveFromSuperview();

                               var uiStaticView = this.ToastView as UIStaticView;

                               if (uiStaticView != null)
                                   uiStaticView.Owner = null;

                               if (this.OverlayView != null)
                                   this.OverlayView.RemoveFromSuperview();

                               if (this.Owner is UIScrollView)
                                   this.Owner.SetPropertyValue(UIProperties.HasStaticViewProperty, false);

                               if (this.OverlayView != null)
                                   this.OverlayView.Dispose();

                               if (this.ToastView != null)
                                   this.ToastView.Dispose();

                               this.OverlayView = null;
                               this.ToastView = null;
                           });
        }

        /// <summary>
        /// Returns a rounded wrapper view with the image on the left and the title above the
        /// message to its right, sized to fit its content. A missing part contributes zero size and
        /// offsets. Returns null only when Message, Title and Image are all null.
        /// </summary>
        protected virtual UIView CreateToast()
        {
            if (this.Message == null && this.Title == null && this.Image == null)
                return null;

            UILabel messageView = null;
            UILabel titleView = null;
            UIImageView imageView = null;

            var wrapperView = new UIStaticView();

            wrapperView.AutoresizingMask = UIViewAutoresizing.FlexibleBottomMargin | UIViewAutoresizing.FlexibleRightMargin |
                                           UIViewAutoresizing.FlexibleLeftMargin | UIViewAutoresizing.FlexibleTopMargin;

            // The shadow is black; only its opacity, offset and radius come from settings.
            wrapperView.Layer.CornerRadius = this.ResolvedSettings.CornerRadius;

            if (this.ResolvedSettings.ShadowEnabled)
            {
                wrapperView.Layer.ShadowColor = UIColor.Black.CGColor;
                wrapperView.Layer.ShadowOpacity = this.ResolvedSettings.ShadowOpacity;
                wrapperView.Layer.ShadowOffset = new CGSize(this.ResolvedSettings.ShadowOffsetX, this.ResolvedSettings.ShadowOffsetY);
                wrapperView.Layer.ShadowRadius = this.ResolvedSettings.ShadowRadius;
            }

            // Dark appearance uses a black background with white text; anything else uses white
            // with black text. The Opacity setting is applied to the background colour only, not
            // to the labels.
            if (this.ResolvedSettings.Appearance == ToastAppearance.Dark)
                wrapperView.BackgroundColor = UIColor.Black.ColorWithAlpha(this.ResolvedSettings.Opacity);
            else
                wrapperView.BackgroundColor = UIColor.White.ColorWithAlpha(this.ResolvedSettings.Opacity);

            if (!string.IsNullOrEmpty(this.Image))
            {
                // Image names are loaded from the app bundle, and the image is fitted into a fixed
                // ImageWidth by ImageHeight box at the top-left padding.
                imageView = new UIImageView(UIImage.FromBundle(this.Image));
                imageView.ContentMode = UIViewContentMode.ScaleAspectFit;
                imageView.Frame = new CGRect(this.ResolvedSettings.HorizontalPadding, this.ResolvedSettings.VerticalPadding,
                                             this.ResolvedSettings.ImageWidth, this.ResolvedSettings.ImageHeight);
            }

            double imageWidth, imageHeight, imageLeft;

            if (imageView != null)
            {
                imageWidth = imageView.Bounds.Size.Width;
                imageHeight = imageView.Bounds.Size.Height;
                imageLeft = this.ResolvedSettings.HorizontalPadding;
            }
            else
            {
                imageLeft = imageHeight = imageWidth = 0;
            }

            if (!string.IsNullOrEmpty(this.Title))
            {
                titleView = new UILabel();
                titleView.Lines = this.ResolvedSettings.MaxTitleLines;
                titleView.Font = UIFont.BoldSystemFontOfSize(this.ResolvedSettings.FontSize);
                titleView.TextAlignment = UITextAlignment.Left;
                titleView.LineBreakMode = UILineBreakMode.WordWrap;
                titleView.TextColor = this.ResolvedSettings.Appearance == ToastAppearance.Dark ? UIColor.White : UIColor.Black;
                titleView.BackgroundColor = UIColor.Clear;
                titleView.Alpha = 1.0f;
                titleView.Text = this.Title;

                // Text may take at most MaxWidth times the owner's width minus the image width.
                // For example, an owner 320 wide, MaxWidth 0.8 and a 32-wide image give 224
                // points. Height is capped at MaxHeight times the owner's height.
                CGSize maxSize = new CGSize(this.Owner.Bounds.Size.Width*this.ResolvedSettings.MaxWidth - imageWidth,
                                            this.Owner.Bounds.Size.Height*this.ResolvedSettings.MaxHeight);
                CGSize titleSize = titleView.GetStringSize(this.Title, titleView.Font, maxSize);

                // The origin is temporary; the frame is reset with the computed left and top once
                // the wrapper size is known.
                titleView.Frame = new CGRect(0, 0, titleSize.Width, titleSize.Height);
            }

            double titleWidth;
            double titleHeight;
            double titleLeft;
            double titleTop;

            if (titleView != null)
            {
                titleWidth = titleView.Bounds.Size.Width;
                titleHeight = titleView.Bounds.Size.Height;
                titleTop = this.ResolvedSettings.VerticalPadding;
                // Text starts after the image plus one more horizontal padding. With no image,
                // imageLeft and imageWidth are 0, so the text starts at a single padding.
                titleLeft = imageLeft + imageWidth + this.ResolvedSettings.HorizontalPadding;
            }
            else
            {
                titleTop = titleHeight = titleLeft = titleWidth = 0;
            }

            if (!string.IsNullOrEmpty(this.Message))
            {
                messageView = new UILabel();
                messageView.Lines = this.ResolvedSettings.MaxMessageLines;
                messageView.Font = UIFont.SystemFontOfSize(this.ResolvedSettings.FontSize);
                messageView.LineBreakMode = UILineBreakMode.WordWrap;
                messageView.TextColor = this.ResolvedSettings.Appearance == ToastAppearance.Dark ? UIColor.White : UIColor.Black;
                messageView.BackgroundColor = UIColor.Clear;
                messageView.Alpha = 1;
                messageView.Text = this.Message;

                CGSize maxSize = new CGSize(this.Owner.Bounds.Size.Width*this.ResolvedSettings.MaxWidth - imageWidth,
                                            this.Owner.Bounds.Size.Height*this.ResolvedSettings.MaxHeight);
                var expectedSize = messageView.GetStringSize(this.Message, messageView.Font, maxSize);

                messageView.Frame = new CGRect(0, 0, expectedSize.Width, expectedSize.Height);
            }

            double messageLeft;
            double messageTop;
            double messageWidth;
            double messageHeight;

            if (messageView != null)
            {
                messageWidth = messageView.Bounds.Size.Width;
                messageHeight = messageView.Bounds.Size.Height;

                messageLeft = imageLeft + imageWidth + this.ResolvedSettings.HorizontalPadding;
                // Without a title, titleTop and titleHeight are 0, so the message starts one
                // vertical padding from the top instead of below the title.
                messageTop = titleTop + titleHeight + this.ResolvedSettings.VerticalPadding;
            }
            else
            {
                messageTop = messageHeight = messageLeft = messageWidth = 0;
            }

            // Worked example with padding 10, a 32x32 image, a 100x20 title and a 150x40 message.
            // Title and message left are both 52, the title top is 10 and the message top is 40.
            // totalWidth = max(32+20, 52+150+10) = 212. totalHeight = max(40+40+10, 32+20) = 90.
            double textWidth = Math.Max(titleWidth, messageWidth);
            double textLeft = Math.Max(titleLeft, messageLeft);

            double totalWidth = Math.Max(imageWidth+(this.ResolvedSettings.HorizontalPadding*2),
                                         textLeft+textWidth+this.ResolvedSettings.HorizontalPadding);
            double totalHeight = Math.Max(messageTop+messageHeight+this.ResolvedSettings.VerticalPadding,
                                          imageHeight+(this.ResolvedSettings.VerticalPadding*2));

            wrapperView.Frame = new CGRect(0, 0, totalWidth, totalHeight);

            if (titleView != null)
            {
                titleView.Frame = new CGRect(titleLeft, titleTop, titleWidth, titleHeight);
                wrapperView.AddSubview(titleView);
            }

            if (messageView != null)
            {
                messageView.Frame = new CGRect(messageLeft, messageTop, messageWidth, messageHeight);
                wrapperView.AddSubview(messageView);
            }

            if (imageView != null)
                wrapperView.AddSubview(imageView);

            return wrapperView;
        }

        /// <summary>
        /// Returns the toast's centre in owner coordinates. Top gravity places the toast one
        /// vertical padding below the status bar and, when the key window's root is a navigation
        /// controller, below a 44-point bar. Bottom places it one padding above the bottom edge.
        /// Center uses the middle of the owner. Any other gravity yields the origin.
        /// </summary>
        protected CGPoint GetCenterPoint(UIView toast)
        {
            if (this.Position.HasValue)
                return this.Position.Value;

            CGRect bounds = this.Owner.Bounds;
            float width = (float)bounds.Size.Width;
            float height = (float)bounds.Size.Height;
            float top = 0;

            if (this.Owner == null || this.Owner is UIWindow)
            {
                // Only windows get these offsets, since a window's bounds extend under the status
                // bar and navigation bar.
                if (!UIApplication.SharedApplication.StatusBarHidden)
                    top += (float)UIApplication.SharedApplication.StatusBarFrame.Height;

                if (UIApplication.SharedApplication.KeyWindow != null && UIApplication.SharedApplication.KeyWindow.RootViewController is UINavigationController)
                    top += 44;
            }
            else if (this.Owner is UIScrollView)
            {
                var uiScrollView = this.Owner as UIScrollView;
                var viewController = this.Owner.GetViewController();

                // When IsOS7 returns true, the scroll view's top indicator inset is subtracted
                // from the usable height and half of it is added to the top offset.
                if (viewController.IsOS7())
                {
                    height -= (float)uiScrollView.ScrollIndicatorInsets.Top;
                    top += (float)(Math.Abs(uiScrollView.ScrollIndicatorInsets.Top)/2.0f);
                }
            }

            // Example: owner 320x480, status bar 20 and a navigation root give top 64. A toast 90
            // high with padding 10 is centred at (160, 45+10+64) = (160, 119).
            if (this.ResolvedSettings.Gravity == ToastGravity.Top)
                return new CGPoint(width/2, toast.Frame.Size.Height/2 + this.ResolvedSettings.VerticalPadding + top);

            if (this.ResolvedSettings.Gravity == ToastGravity.Center)
                return new CGPoint(width/2, height/2);

            if (this.ResolvedSettings.Gravity == ToastGravity.Bottom)
                return new CGPoint(width/2, height - toast.Frame.Size.Height/2 - this.ResolvedSettings.VerticalPadding);

            return CGPoint.Empty;
        }

        /// <summary>
        /// Computes the centre for a toast rotated by hand, in the window's unrotated coordinates,
        /// so the screen edge the user sees as "top" maps to a different axis. For ±90 the status
        /// bar's width stands in for its height. Rotations or gravities not handled here fall back
        /// to GetCenterPoint.
        /// </summary>
        protected internal CGPoint GetCenterPointRotated(UIView view, float rotation)
        {
            CGRect bounds = this.Owner.Bounds;

            var width = bounds.Size.Width;
            var height = this.Owner.Bounds.Size.Height;
            nfloat top = 0;

            if (this.Owner == null || this.Owner is UIWindow)
            {
                if (!UIApplication.SharedApplication.StatusBarHidden)
                {
                    if (rotation == 90 || rotation == -90)
                        top += UIApplication.SharedApplication.StatusBarFrame.Width;
                    else
                        top += UIApplication.SharedApplication.StatusBarFrame.Height;
                }

                if (UIApplication.SharedApplication.KeyWindow.RootViewController is UINavigationController)
                    top += 44;
            }

            if (rotation == 90)
            {
                if (this.ResolvedSettings.Gravity == ToastGravity.Center)
                    return new CGPoint(width/2 - this.ResolvedSettings.VerticalPadding, height/2);

                if (this.ResolvedSettings.Gravity == ToastGravity.Bottom)
                    return new CGPoint(view.Bounds.Height/2 + this.ResolvedSettings.VerticalPadding, height/2);

                // At 90 degrees the visual top is the window's right edge. For example, width 320,
                // toast height 90, padding 10 and top 64 give x = 320 - (45+10+64) = 201.
                if (this.ResolvedSettings.Gravity == ToastGravity.Top)
                    return new CGPoint(width - (view.Bounds.Height/2 + this.ResolvedSettings.VerticalPadding + top), height/2);
            }
            else if (rotation == -90)
            {
                if (this.ResolvedSettings.Gravity == ToastGravity.Center)
                    return new CGPoint(width/2 - this.ResolvedSettings.VerticalPadding, height/2);

                // At -90 degrees the visual top is the window's left edge, so the offset is
                // measured from x = 0.
                if (this.ResolvedSettings.Gravity == ToastGravity.Top)
                    return new CGPoint(view.Bounds.Height/2 + this.ResolvedSettings.VerticalPadding + top, height/2);

                if (this.ResolvedSettings.Gravity == ToastGravity.Bottom)
                    return new CGPoint(width - (view.Bounds.Height/2 + this.ResolvedSettings.VerticalPadding), height/2);
            }
            else if (rotation == 180)
            {
                if (this.ResolvedSettings.Gravity == ToastGravity.Center)
                    return new CGPoint(width/2 - this.ResolvedSettings.VerticalPadding, height/2);

                if (this.ResolvedSettings.Gravity == ToastGravity.Bottom)
                    return new CGPoint(width/2, view.Bounds.Height/2 + this.ResolvedSettings.VerticalPadding);

                // Upside down, the visual top is the window's bottom edge, so Top and Bottom swap
                // their y formulas.
                if (this.ResolvedSettings.Gravity == ToastGravity.Top)
                    return new CGPoint(width/2, height - view.Bounds.Height/2 - this.ResolvedSettings.VerticalPadding - top);
            }

            return GetCenterPoint(view);
        }

        #endregion

        #region Nested Types

        #region UIStaticView

        /// <summary>
        /// Wrapper view for toasts. AdjustFrame keeps it at a fixed Y relative to a content offset
        /// by moving it down by the offset.
        /// </summary>
        internal class UIStaticView : UIView, IStaticView
        {
            private CGPoint? InitialPosition { get; set; }

            internal UIToastView Owner { get; set; }

            /// <summary>
            /// The first call caches the current location. Later calls put the view at that cached
            /// location plus contentOffset.Y, so an offset of 100 moves a view that started at y 50
            /// to y 150. Does nothing while detached.
            /// </summary>
            public void AdjustFrame(CGPoint contentOffset)
            {
                if (this.Superview == null)
                    return;

                this.InitialPosition = this.InitialPosition ?? Frame.Location;

                Frame = new CGRect(this.InitialPosition.Value.X,
                                   this.InitialPosition.Value.Y + contentOffset.Y,
                                   Frame.Width,
                                   Frame.Height);
            }

            /// <summary>
            /// Replaces the cached base location that AdjustFrame offsets from.
            /// </summary>
            public void SetInitialPosition(CGPoint position)
            {
                this.InitialPosition = position;
            }
        }

        #endregion

        #endregion
    }
}
