/*
 * Builds a centred toast holding a spinning activity indicator and, for non-default styles, an
 * optional one-line message. The constructors set up ActivityToastSettings with centre gravity and
 * a display duration of -1, then store the style and message. Show and Hide share the static
 * current field so that only one activity toast is shown at a time: Show does nothing while
 * another is current. CreateToast reads the settings, Style and Message to size a box, add the
 * label and spinner, and start the spinner.
 */
using System;
using UIKit;
using CoreAnimation;
using CoreGraphics;

namespace Intersoft.Crosslight.iOS.Views
{
    public class UIActivityToastView : UIToastView
    {
        /// <summary>
        /// Shared by all instances; Show sets it and Hide clears it.
        /// </summary>
        internal static UIActivityToastView current = null;
        private ActivityStyle style;

        public UIActivityToastView()
        {
            ActivityToastSettings settings = new ActivityToastSettings();
            settings.Gravity = ToastGravity.Center;
            settings.DisplayDuration = -1.0;

            this.Settings = settings;
        }

        public UIActivityToastView(ActivityStyle style) 
            : this()
        {
            this.Style = style;
        }

        public UIActivityToastView(string message, ActivityStyle style)
            : this(style)
        {
            this.Message = message;
        }

        public ActivityStyle Style
        {
            get { return this.style; }
            // The style is only set from inside this class, here by the constructor.
            private set { this.style = value; }
        }

        public override void Show(UIKit.UIView owner)
        {
            // While another toast is current, this one is neither shown nor made current.
            if (UIActivityToastView.current != null)
                return;

            base.Show(owner);

            UIActivityToastView.current = this;
        }

        public override void Hide()
        {
            base.Hide();

            // Cleared unconditionally, so a later Show from any instance can go ahead.
            UIActivityToastView.current = null;
        }

        protected override UIView CreateToast()
        {
            ActivityToastSettings settings = this.Settings as ActivityToastSettings;
            UIView toastBox = new UIStaticView();
            toastBox.AutoresizingMask = UIViewAutoresizing.FlexibleLeftMargin | UIViewAutoresizing.FlexibleRightMargin | UIViewAutoresizing.FlexibleTopMargin | UIViewAutoresizing.FlexibleBottomMargin;

            CALayer toastBoxLayer = toastBox.Layer;

            toastBoxLayer.CornerRadius = (float)settings.CornerRadius;

            if (settings.ShadowEnabled)
            {
                toastBox.Layer.ShadowColor = UIColor.Black.CGColor;
                toastBox.Layer.ShadowOpacity = settings.ShadowOpacity;
                toastBox.Layer.ShadowOffset = new CGSize((float)settings.ShadowOffsetX, (float)settings.ShadowOffsetY);
                toastBox.Layer.ShadowRadius = (float)settings.ShadowRadius;
            }

            // Opacity becomes the alpha of the background colour, not of the whole view, so the
            // label, whose alpha is 1, stays fully opaque.
            if (settings.Appearance == ToastAppearance.Dark)
                toastBox.BackgroundColor = UIColor.Black.ColorWithAlpha((nfloat)settings.Opacity);
            else
                toastBox.BackgroundColor = UIColor.White.ColorWithAlpha((nfloat)settings.Opacity);

            UIActivityIndicatorView activityView = new UIActivityIndicatorView(UIActivityIndicatorViewStyle.WhiteLarge);
            // The spinner starts as WhiteLarge. Only Gray and Minimalist change it, mapping to the
            // smaller White and Gray indicator styles respectively.
            activityView.Tag = 2;

            if (this.Style == ActivityStyle.Gray)
                activityView.ActivityIndicatorViewStyle = UIActivityIndicatorViewStyle.White;
            else if (this.Style == ActivityStyle.Minimalist)
                activityView.ActivityIndicatorViewStyle = UIActivityIndicatorViewStyle.Gray;

            UILabel label = null;

            // The Default style uses a fixed box from the settings, 100 by 100 unless changed,
            // with the spinner at its centre (50, 50). It never shows Message.
            if (this.Style == ActivityStyle.Default)
            {
                activityView.Center = new CGPoint(settings.ActivityFrameWidth / 2f, settings.ActivityFrameHeight / 2f);

                toastBox.Frame = new CGRect(0, 0, settings.ActivityFrameWidth, settings.ActivityFrameHeight);
            }
            else
            {
                if (string.IsNullOrEmpty(Message))
                {
                    // Without a message, the box is the spinner's intrinsic size plus the padding
                    // on every side.
                    toastBox.Frame = new CGRect(0, 0, activityView.IntrinsicContentSize.Width + (nfloat)settings.HorizontalPadding * 2, activityView.IntrinsicContentSize.Height + (nfloat)settings.VerticalPadding * 2);

                    activityView.Center = new CGPoint(toastBox.Bounds.Width / 2, toastBox.Bounds.Height / 2);
                }
                else
                {
                    activityView.Frame = new CGRect(settings.HorizontalPadding, settings.VerticalPadding, activityView.IntrinsicContentSize.Width, activityView.IntrinsicContentSize.Height);

                    label = new UILabel();
                    label.Lines = 1;
                    label.Font = UIFont.SystemFontOfSize(settings.FontSize);
                    label.TextColor = settings.Appearance == ToastAppearance.Dark ? UIColor.White : UIColor.Black;
                    label.BackgroundColor = UIColor.Clear;
                    label.Alpha = 1.0f;

                    label.Text = Message;

                    // The label may use the owner's width times MaxWidth, less the spinner width,
                    // and the owner's height times MaxHeight.
                    CGSize maxSizeLabel = new CGSize(Owner.Bounds.Size.Width * (nfloat)settings.MaxWidth - activityView.Bounds.Width, Owner.Bounds.Size.Height * (nfloat)settings.MaxHeight);
                    CGSize expectedLabelSize = label.GetStringSize(Message, label.Font, maxSizeLabel);

                    // The label sits to the right of the spinner with one HorizontalPadding
                    // between them, and the box adds one more padding on the right. For example, a
                    // 40-wide spinner, padding 10 and a 100-wide label give a label at x 60 and a
                    // box 170 wide.
                    label.Frame = new CGRect(activityView.Bounds.Width + (nfloat)settings.HorizontalPadding * 2, (nfloat)settings.VerticalPadding, expectedLabelSize.Width, expectedLabelSize.Height);

                    toastBox.Frame = new CGRect(0, 0, label.Frame.Left + label.Frame.Width + (nfloat)settings.HorizontalPadding, label.Frame.Top + label.Frame.Height + (nfloat)settings.VerticalPadding);

                    toastBox.AddSubview(label);
                }

                if (this.Style == ActivityStyle.Minimalist)
                {
                    // Minimalist removes the box background and shadow set above, leaving only the
                    // spinner and the text. The label, if any, turns dark gray with a light offset
                    // shadow.
                    toastBox.BackgroundColor = UIColor.Clear;
                    toastBox.Layer.ShadowOpacity = 0.0f;
                    toastBox.Layer.ShadowColor = UIColor.Clear.CGColor;

                    if (label != null)
                    {
                        label.TextColor = UIColor.DarkGray;
                        label.ShadowColor = UIColor.White.ColorWithAlpha((nfloat)0.7f);
                        label.ShadowOffset = new CGSize(1, 1);
                    }
                }
            }

            // The spinner is added after the label, so it is the top subview.
            toastBox.AddSubview(activityView);

            activityView.StartAnimating();

            return toastBox;
        }
    }

    public class ActivityToastSettings : ToastSettings
    {
        private float _activityFrameWidth;
        private float _activityFrameHeight;

        /// <summary>
        /// Both constructors default the activity frame to 100 by 100, a size that only the Default
        /// style uses.
        /// </summary>
        public ActivityToastSettings()
        {
            this.ActivityFrameWidth = 100f;
            this.ActivityFrameHeight = 100f;
        }

        public ActivityToastSettings(object view)
            : base(view)
        {
            this.ActivityFrameWidth = 100f;
            this.ActivityFrameHeight = 100f;
        }

        public float ActivityFrameWidth
        {
            get { return this._activityFrameWidth; }
            set { this._activityFrameWidth = value; }
        }

        public float ActivityFrameHeight
        {
            get { return this._activityFrameHeight; }
            set { this._activityFrameHeight = value; }
        }
    }
}
