/*
 * Lays out a dialog over an overlay. The dialog has an optional centred title above the presented
 * view and a bottom row of buttons with thin blurred separators. InitializeView builds the title
 * label and button containers once from DialogPresenterSettings. ContainerViewWillLayoutSubviews
 * then positions them inside the presented frame, and ContainerSizeOffset reports the extra height
 * they need, using the same 14-point title gap and 44-point row. A button press, or a finished tap
 * on the overlay, goes through DismissPresentedView, which closes the view model's navigation with
 * a DialogResult.
 */
using CoreGraphics;
using Intersoft.Crosslight;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UIKit;

namespace Intersoft.Crosslight.iOS {
    public class DialogPresentationController : OverlayPresentationController {
        UIVisualEffectView buttonSeparatorView;
        UILabel titleLabel;
        /// <summary>
        /// Holds one container view per enabled button, always in Neutral, Negative, Positive
        /// order; layout places them left to right in this order.
        /// </summary>
        readonly List<UIView> buttons = new List<UIView>();

        public DialogPresentationController(UIViewController presentedViewController, UIViewController presentingViewController, IContentPresenter contentPresenter) : base(presentedViewController, presentingViewController, contentPresenter) { }

        /// <summary>
        /// The as-cast gives null when Settings is any other type, and the members below use the
        /// result without a check.
        /// </summary>
        DialogPresenterSettings DialogPresenterSettings {
            get {
                return Settings as DialogPresenterSettings;
            }
        }

        /// <summary>
        /// Extra height is the title's bottom edge plus a 14-point gap, plus 44 when a button row
        /// is shown; width stays 0. Example: a 20-point title at y 24 gives 58, and with buttons
        /// 102. Before the first layout pass the label's top is still 0, so the title adds only its
        /// height plus 14.
        /// </summary>
        public override CGSize ContainerSizeOffset {
            get {
                nfloat width = 0f, height = 0f;

                if (titleLabel != null) {
                    height += titleLabel.Frame.Top + titleLabel.Frame.Height + 14f;
                }

                if (buttons.Count > 0 && !DialogPresenterSettings.DialogOptions.HideButtons) {
                    height += 44f;
                }

                return new CGSize(width, height);
            }
        }

        protected override void InitializeView() {
            base.InitializeView();

            // The label is created only for a non-empty title; SizeToFit fixes the height that
            // layout keeps while stretching the width.
            if (!String.IsNullOrEmpty(DialogPresenterSettings.DialogOptions.Title)) {
                titleLabel = new UILabel();
                titleLabel.Text = DialogPresenterSettings.DialogOptions.Title;
                titleLabel.Font = DialogPresenterSettings.TitleFont;
                titleLabel.TextColor = DialogPresenterSettings.TitleColor;
                titleLabel.TextAlignment = UITextAlignment.Center;
                titleLabel.SizeToFit();
                AddSubView(titleLabel);
            }

            // The flags are checked in a fixed order, so a Positive button always ends up
            // rightmost whatever order the flags were combined in.
            if (!DialogPresenterSettings.DialogOptions.HideButtons) {
                if ((DialogPresenterSettings.DialogOptions.Buttons & DialogButton.Neutral) == DialogButton.Neutral) {
                    buttons.Add(CreateButton(DialogButton.Neutral));
                }

                if ((DialogPresenterSettings.DialogOptions.Buttons & DialogButton.Negative) == DialogButton.Negative) {
                    buttons.Add(CreateButton(DialogButton.Negative));
                }

                if ((DialogPresenterSettings.DialogOptions.Buttons & DialogButton.Positive) == DialogButton.Positive) {
                    buttons.Add(CreateButton(DialogButton.Positive));
                }

                // The horizontal line above the row exists only if at least one flag matched;
                // without content blur a solid SeparatorColor replaces the hidden white inner
                // line.
                if (buttons.Count > 0) {
                    buttonSeparatorView = new UIVisualEffectView(UIVibrancyEffect.FromBlurEffect(UIBlurEffect.FromStyle(DialogPresenterSettings.SeparatorBlurStyle)));
                    buttonSeparatorView.ContentView.AddSubview(CreateSeparatorInnerView(UIViewAutoresizing.FlexibleWidth));

                    if (!DialogPresenterSettings.ContentBlurEnabled) {
                        buttonSeparatorView.BackgroundColor = DialogPresenterSettings.SeparatorColor;
                    }

                    AddSubView(buttonSeparatorView);
                }

                // Buttons are added after the separator, so they sit above it in the view stack.
                foreach (UIView button in buttons) {
                    AddSubView(button);
                }
            }
        }

        protected override void OnOverlayViewTapped(UIGestureRecognizer gesture) {
            base.OnOverlayViewTapped(gesture);

            // Only a completed tap dismisses. It reports Neutral with isDismissed true, which
            // tells it apart from pressing the Neutral button (isDismissed false).
            if (gesture.State == UIGestureRecognizerState.Ended) {
                DismissPresentedView(DialogButton.Neutral, true);
            }
        }

        /// <summary>
        /// The 100x44 container holds a system button that fills it and resizes with it. The 100
        /// width only matters until layout reassigns each container's frame. The TouchUpInside
        /// handler captures which DialogButton it stands for.
        /// </summary>
        protected virtual UIView CreateButton(DialogButton button) {
            UIView buttonContainerView = new UIView(new CGRect(0, 0, 100, 44));

            var buttonImpl = new UIButton(UIButtonType.System);
            UIButton dialogButton = buttonImpl;

            dialogButton.Frame = buttonContainerView.Frame;

            dialogButton.HorizontalAlignment = UIControlContentHorizontalAlignment.Center;
            dialogButton.VerticalAlignment = UIControlContentVerticalAlignment.Center;
            dialogButton.AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight;

            dialogButton.TouchUpInside += (sender, e) => DismissPresentedView(button, false);

            if (button == DialogButton.Negative) {
                dialogButton.SetTitle(DialogPresenterSettings.DialogOptions.NegativeButtonText, UIControlState.Normal);
                dialogButton.Font = DialogPresenterSettings.NegativeButtonFont;
                ApplyButtonAttributes(dialogButton, DialogPresenterSettings.DialogOptions.NegativeButtonStyle);
            }
            else if (button == DialogButton.Neutral) {
                dialogButton.SetTitle(DialogPresenterSettings.DialogOptions.NeutralButtonText, UIControlState.Normal);
                dialogButton.Font = DialogPresenterSettings.NeutralButtonFont;
                ApplyButtonAttributes(dialogButton, DialogPresenterSettings.DialogOptions.NeutralButtonStyle);
            }
            else if (button == DialogButton.Positive) {
                dialogButton.SetTitle(DialogPresenterSettings.DialogOptions.PositiveButtonText, UIControlState.Normal);
                dialogButton.Font = DialogPresenterSettings.PositiveButtonFont;
                ApplyButtonAttributes(dialogButton, DialogPresenterSettings.DialogOptions.PositiveButtonStyle);
            }

            buttonContainerView.AddSubview(dialogButton);

            // Positive is the last button added, so it gets no trailing line. Every other button
            // gets a 1-point vertical line at its container's right edge. FlexibleLeftMargin keeps
            // the line on that edge when layout widens the container.
            if (button != DialogButton.Positive) {
                UIVisualEffectView separatorView = new UIVisualEffectView(UIVibrancyEffect.FromBlurEffect(UIBlurEffect.FromStyle(DialogPresenterSettings.SeparatorBlurStyle)));
                separatorView.ContentView.AddSubview(CreateSeparatorInnerView(UIViewAutoresizing.None, new CGRect(0, 0, 1, buttonContainerView.Frame.Height)));
                separatorView.Frame = new CGRect(buttonContainerView.Frame.Width, 1f, 1f, buttonContainerView.Frame.Height);
                separatorView.AutoresizingMask = UIViewAutoresizing.FlexibleLeftMargin;

                if (!DialogPresenterSettings.ContentBlurEnabled) {
                    separatorView.BackgroundColor = DialogPresenterSettings.SeparatorColor;
                }

                buttonContainerView.AddSubview(separatorView);
            }

            return buttonContainerView;
        }

        /// <summary>
        /// A navigation controller is unwrapped to its root view controller. That controller must
        /// implement ISupportViewModel, and its view model must be INavigable, or the member
        /// accesses throw NullReferenceException. Close receives a DialogResult carrying the
        /// button, the dismissal flag and the view model.
        /// </summary>
        public virtual void DismissPresentedView(DialogButton button, bool isDismissed) {
            var presentedViewController = PresentedViewController;

            if (presentedViewController is UINavigationController) {
                var navigationController = presentedViewController as UINavigationController;
                presentedViewController = navigationController.ViewControllers[0];
            }

            var supportViewModel = presentedViewController as ISupportViewModel;
            var viewModel = supportViewModel.ViewModel;

            INavigable navigable = viewModel as INavigable;
            navigable.NavigationService.Close(new NavigationResult(new DialogResult() {
                IsDismissed = isDismissed,
                Button = button,
                ViewModel = viewModel
            }));
        }

        /// <summary>
        /// Example: a 300x200 frame with three buttons gives 100-wide buttons at x 0, 100 and 200,
        /// with y 156. A 20-point title gives a title offset of 58, so the presented view gets
        /// height 200 - 58 - 44 = 98.
        /// </summary>
        public override void ContainerViewWillLayoutSubviews() {
            base.ContainerViewWillLayoutSubviews();

            nfloat titleTopOffset = 0f, y = 0f;

            if (titleLabel != null) {
                titleLabel.Frame = new CGRect(x: 0f, y: 24f, width: DialogContainerView.Bounds.Width, height: titleLabel.Frame.Height);
                titleTopOffset = titleLabel.Frame.Top + titleLabel.Frame.Height + 14f;
            }

            CGRect frame = FrameOfPresentedViewInContainerView;

            if (!DialogPresenterSettings.DialogOptions.HideButtons && buttons.Count > 0) {
                // Buttons share the width equally and sit flush with the bottom edge, keeping the
                // 44-point height set in CreateButton.
                nfloat width = frame.Width / buttons.Count, x = 0f;

                foreach (UIView button in buttons) {
                    button.Frame = new CGRect(x, frame.Height - button.Frame.Height, width, button.Frame.Height);
                    x += button.Frame.Width;
                }

                // The row height is read from the first button; every button is 44 points tall, so
                // any of them would do.
                y = buttons[0].Frame.Height;
            }

            if (buttonSeparatorView != null) {
                // The line sits exactly at the top of the button row.
                buttonSeparatorView.Frame = new CGRect(0f, frame.Height - y, frame.Width, 1f);
            }

            DialogContainerView.Frame = frame;
            PresentedView.Frame = new CGRect(x: 0f, y: titleTopOffset, width: frame.Width,
                                                   height: frame.Height - titleTopOffset - y);
        }

        /// <summary>
        /// With no frame given, the line starts as 1x1 and stretches in width. It is visible only
        /// when content blur is enabled, where it shows through the vibrancy effect.
        /// </summary>
        UIView CreateSeparatorInnerView(UIViewAutoresizing resizingMask, CGRect? frame = null) {
            if (!frame.HasValue) {
                frame = new CGRect(0, 0, 1, 1);
            }

            return new UIView(frame.Value) {
                AutoresizingMask = UIViewAutoresizing.FlexibleWidth,
                BackgroundColor = UIColor.White,
                Hidden = !DialogPresenterSettings.ContentBlurEnabled
            };
        }

        /// <summary>
        /// Empty colours leave the system defaults. The foreground colour sets both title colour
        /// and tint, so a template image matches the text. The 8-point right inset spaces the image
        /// from the title.
        /// </summary>
        void ApplyButtonAttributes(UIButton button, DialogButtonStyle style) {
            button.ImageView.ContentMode = UIViewContentMode.Center;
            button.ImageEdgeInsets = new UIEdgeInsets(0, 0, 0, 8f);

            if (!style.ForegroundColor.IsEmpty) {
                button.SetTitleColor(style.ForegroundColor.ToUIColor(), UIControlState.Normal);
                button.TintColor = style.ForegroundColor.ToUIColor();
            }

            if (!style.BackgroundColor.IsEmpty) {
                button.BackgroundColor = style.BackgroundColor.ToUIColor();
            }

            if (!String.IsNullOrEmpty(style.Image)) {
                button.SetImage(UIImage.FromBundle(style.Image), UIControlState.Normal);
            }
        }
    }
}
