using System;
using System.ComponentModel;
using System.Drawing;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using CoreGraphics;

namespace Intersoft.Crosslight.iOS
{
	/// <summary>
	///     An adavanced, high-range UIButton for iOS. Can query button state just like UIButton, but optimally designed for single-key value sets.
	///     Supports rich content of title, subtitle and image. Supports proper iOS translucent view effects on newer's OS. Supports toggle mode
	///     with advanced state coloring between pressed untogged and pressed toggled states.
	/// </summary>
	/// <remarks>
	///     A set of effect, coloring, animation properties are offered alongside with the regular title text, subtitle text or image content
	///     by this version of the control. Usage of ButtonView outside contexts described in class members is not recommended as it may render
	///     the control unable to function properly.
	/// </remarks>
	/// <example>
	///	Assigning colors to default style :
	/// <code lang="CS">
	/// rButton.BackgroundColor = UIColor.Green;
	/// rButton.OverlayView.BackgroundColor = UIColor.Blue;
	/// rButton.SelectedOverlayView.BackgroundColor = UIColor.Red;
	/// rButton.TintColor= UIColor.Purple;
	/// rButton.TitleLabel.Text = "After clicked changes to red";
	/// rButton.TitleLabel.Font = UIFont.FromName("Arial", 10);
	/// rButton.TitleLabel.TextColor = UIColor.White;
	/// </code>
	/// Assigning colors to translucent view :
	/// <code lang="CS">
	/// rButton.BackgroundColor = UIColor.Magenta;
	/// rButton.OverlayView.BackgroundColor = UIColor.White().ColorWithAlpha(0.40f);
	/// rButton.SelectedOverlayView.BackgroundColor = UIColor.White().ColorWithAlpha(0.70f);
	/// rButton.TitleLabel.Text = "After clicked changes to red";
	/// rButton.TitleLabel.Font = UIFont.FromName("Arial", 10);
	/// rButton.TitleLabel.TextColor = UIColor.Orange;
	/// rButton.BorderWidth = 2;
	/// rButton.BorderColor = UIColor.Green;
	/// rButton.UseSolidBorder = true;
	/// </code>
	/// Image content :
	/// <code lang="CS">
	/// rButton.ButtonView.BackgroundColor = UIColor.Gray;
	/// rButton.Image = UIImage.FromFile("targetPlane.png");
	/// </code>
	/// Toggling mode :
	/// <code lang="CS">
	/// rButton.IsToggleMode = true;
	/// rButton.OverlayView.BackgroundColor = UIColor.Black;
	/// rButton.SelectedOverlayView.BackgroundColor = UIColor.White;
	/// rButton.ContentColorHighlighted = UIColor.FromRGB(0xFF, 0x7F, 0x00);
	/// rButton.BackgroundColorSelected = UIColor.Magenta;
	/// rButton.ContentColorSelected = UIColor.Black;
	/// </code>
	/// </example>
    [Register("UIRoundedButton")]
    [CategoryAttribute("Intersoft Crosslight")]
    [DisplayName("Rounded Button")]
    public class UIRoundedButton : UIControlBase
    {
        #region Fields

        private bool _touchInside;
        private bool _isToggled;

        private UIView _clearButtonView;
        private UIView _clearOverlayView;
        private UIView _clearSelectedOverlayView;

        private UILabel _clearTitleLabel;
        private UILabel _clearSubtitleLabel;

        private UIView _clearimageViewContainer;
        private UIImageView _clearImageView;
        private UIVisualEffectView _visualEffectView;

        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the UIRoundedButton class.
        /// </summary>
        public UIRoundedButton()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the UIRoundedButton class.
        /// </summary>
        /// <param name="handle">
        ///     A System.IntPtr that represents the handle to the class. The object
        ///     must be disposed by calling the Dispose() method when you are finished using it.
        /// </param>
        public UIRoundedButton(IntPtr handle)
            : base(handle)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Defines the translucency of the control. Switching translucency off also switches off the border;
        ///     border settings, however, is preserved by the control.
        /// </summary>
        /// <remarks>
        ///     When the visual style is set to translucent, ButtonView and BorderView will be references to a UIVisualEffectView,
        ///     OverlayView will be the default IUIVIsualEffectView's additional subview at index 1 and SelectedOverlayView will be
        ///     a separate view added to the control; and these views will have the effect applied on them.
        ///     Therefore you should set references to background and border colors of the control through respective views while
        ///     also paying attention to effects.
        /// </remarks>
        [Export("ButtonStyle")]
        [BrowsableAttribute(true)]
        public RoundedButtonStyle ButtonStyle
        {
            get
            {
                return GetValue("ButtonStyle", RoundedButtonStyle.Translucent);
            }

            set
            {
                SetValue("ButtonStyle", value, true, true);
            }
        }

        /// <summary>
        ///     Determines the content of the control; there can be title, title and subtitle, or image as the content.
        /// </summary>
        [BrowsableAttribute(true)]
        [Export("ContentStyle")]
        public RoundedButtonContentStyle ContentStyle
        {
            get
            {
                return GetValue("ContentStyle", RoundedButtonContentStyle.Image);
            }
            set
            {
                SetValue("ContentStyle", value, true, true);
            }
        }

        /// <summary>
        ///     Width of the border of the control.
        /// </summary>
        [Export("BorderWidth")]
        [BrowsableAttribute(true)]
        public int BorderWidth
        {
            get
            {
                return GetValue("BorderWidth", 1);
            }

            set
            {
                SetValue("BorderWidth", value, true, false);
            }
        }

        /// <summary>
        ///     UIColor of the border of the control. Can be affected by translucency setting.
        /// </summary>
        [Export("BorderColor")]
        [BrowsableAttribute(true)]
        public UIColor BorderColor
        {
            get
            {
                return GetValue("BorderColor", UIColor.White, o =>
                {
                    // An empty color, or white in translucent style, reads back as LightGray. So
                    // with the White default, a translucent button draws a LightGray border, while
                    // a default-style button draws white.
                    if (o.IsEmpty() || (ButtonStyle == RoundedButtonStyle.Translucent && o == UIColor.White))
                        return UIColor.LightGray;

                    return o;
                });
            }

            set
            {
                SetValue("BorderColor", value, true, false);
            }
        }

        /// <summary>
        ///     Determines the level of translucency.
        /// </summary>
        /// <remarks>
        ///     When attained with the .Light tag, visual style of the control remains readable with white color schemes.
        /// </remarks>
        [Export("VibrancyEffectStyle")]
        [BrowsableAttribute(true)]
        public UIBlurEffectStyle VibrancyEffectStyle
        {
            get
            {
                return GetValue("VibrancyEffectStyle", UIBlurEffectStyle.Dark);
            }

            set
            {
                SetValue("VibrancyEffectStyle", value, true, true);
            }
        }

        /// <summary>
        ///     Background color of the control.
        /// </summary>
        [Export("BackgroundColor")]
        [BrowsableAttribute(true)]
        public override UIColor BackgroundColor
        {
            get
            {
                return GetValue("BackgroundColor", UIColor.Clear);
            }

            set
            {
                SetValue("BackgroundColor", value, true, false);
            }
        }

        /// <summary>
        ///     Background color of the control when it's in the selected state.
        /// </summary>
        [Export("BackgroundColorSelected")]
        [BrowsableAttribute(true)]
        public UIColor BackgroundColorSelected
        {
            get
            {
                return GetValue("BackgroundColorSelected", UIColor.White);
            }

            set
            {
                SetValue("BackgroundColorSelected", value, false, false);
            }
        }

        /// <summary>
        ///     Foreground color of the content of the control. Both title and subtitle use the same content color property.
        /// </summary>
        [Export("ContentColor")]
        [BrowsableAttribute(true)]
        public UIColor ContentColor
        {
            get
            {
                return GetValue("ContentColor", UIColor.White, o =>
                {
                    // This follows the same rule as BorderColor: an empty color, or white in
                    // translucent style, becomes LightGray. Because the default is White,
                    // translucent buttons show LightGray content unless another color is set.
                    if (o.IsEmpty() || (ButtonStyle == RoundedButtonStyle.Translucent && o == UIColor.White))
                        return UIColor.LightGray;

                    return o;
                });
            }

            set
            {
                SetValue("ContentColor", value, true, false);
            }
        }

        /// <summary>
        ///     Foreground color of the content of the control. When applicable, both title and subtitle use the same content color property.
        ///     When not used, default color can be used (which is UIColor.Clear).
        /// </summary>
        [BrowsableAttribute(true)]
        [Export("ContentColorHighlighted")]
        public UIColor ContentColorHighlighted
        {
            get
            {
                return GetValue("ContentColorHighlighted", UIColor.Clear);
            }

            set
            {
                SetValue("ContentColorHighlighted", value, true, false);
            }
        }

        /// <summary>
        ///     Foreground color of the content of the control when it's in the selected state.
        /// </summary>
        [Export("ContentColorSelected")]
        [BrowsableAttribute(true)]
        public UIColor ContentColorSelected
        {
            get
            {
                return GetValue("ContentColorSelected", UIColor.Black);
            }

            set
            {
                SetValue("ContentColorSelected", value, false, false);
            }
        }

        /// <summary>
        ///     Determines if the control is switching between view states with selection events.
        /// </summary>
        [BrowsableAttribute(true)]
        [Export("IsToggleMode")]
        public bool IsToggleMode
        {
            get
            {
                return GetValue("IsToggleMode", false);
            }

            set
            {
                SetValue("IsToggleMode", value, true, true);
            }
        }

        /// <summary>
        ///     Gets or sets the title of the control.
        /// </summary>
        [Export("Title")]
        [BrowsableAttribute(true)]
        public string Title
        {
            get
            {
                return GetValue<string>("Title");
            }
            set
            {
                SetValue("Title", value, true, false);
            }
        }

        /// <summary>
        ///     Gets or sets the subtitle of the control. Applicable only in "Title And Subtitle" case.
        /// </summary>
        [Export("Subtitle")]
        [BrowsableAttribute(true)]
        public string Subtitle
        {
            get
            {
                return GetValue<string>("Subtitle");
            }
            set
            {
                SetValue("Subtitle", value, true, false);
            }
        }

        /// <summary>
        ///     Gets or sets the visual image of the control. Applicable only in "Image" case, other cases override the image parameter.
        /// </summary>
        [BrowsableAttribute(true)]
        [Export("Image")]
        public UIImage Image
        {
            get
            {
                return GetValue<UIImage>("Image");
            }
            set
            {
                SetValue("Image", value, true, false);
            }
        }

        /// <summary>
        ///     Gets or sets the font of the title in "Title Only" and "Title And Subtitle" styles. 
        /// </summary>
        [Export("TitleFont")]
        [BrowsableAttribute(true)]
        public UIFont TitleFont
        {
            get
            {
                return GetValue("TitleFont", UIFont.FromName(".HelveticaNeueInterface-Thin", 40));
            }
            set
            {
                SetValue("TitleFont", value, true, false);
            }
        }

        /// <summary>
        ///     Gets or sets the font of the subtitle in "Title And Subtitle" and "Image" styles. 
        /// </summary>
        [Export("SubtitleFont")]
        [BrowsableAttribute(true)]
        public UIFont SubtitleFont
        {
            get
            {
                return GetValue("SubtitleFont", UIFont.SystemFontOfSize(10));
            }
            set
            {
                SetValue("SubtitleFont", value, true, false);
            }
        }

        /// <summary>
        ///     Incremental or decremental margin space from top-left corner of the round item to top-left of the image.
        /// </summary>
        [BrowsableAttribute(true)]
        [Export("ImageMargin")]
        public int ImageMargin
        {
            get
            {
                return GetValue("ImageMargin", 8);
            }
            set
            {
                SetValue("ImageMargin", value, true, false);
            }
        }

        /// <summary>
        ///     Duration in seconds of the selection animations.
        /// </summary>
        [BrowsableAttribute(true)]
        [Export("AnimationDuration")]
        public float AnimationDuration
        {
            get
            {
                return GetValue("AnimationDuration", 0.5f);
            }
            set
            {
                SetValue("AnimationDuration", value, true, false);
            }
        }

        /// <summary>
        ///     Selected state of the control.
        /// </summary>
        /// <remarks>
        /// When selected, colors defined by BackgroundColorSelected and ContentColorSelected are used thoroughout the control. While colors of the
        /// Title and Subtitle properties are removed (colors become transparent), it doesn't affect colors of the labels themselves so when switched back,
        /// colors defined for these properties overtake the control's appearance once again.
        /// <para />
        /// When in a selected state, BackgroundColor, OverlayView and SelectedOverlayView colors change, and ContentColor becomes
        /// ContentColorSelected; while ContentColors of labels remain unchanged.
        /// </remarks>
        public override bool Selected
        {
            get
            {
                return _isToggled;
            }
            set
            {
                // Assigning the current value does nothing: there is no animation and no
                // PropertyChanged. The tracking methods flip this value, so each flip always
                // changes it.
                if (_isToggled != value)
                {
                    _isToggled = value;

                    if (_isToggled)
                        ChangeControlState(UIControlState.Selected);
                    else
                        ChangeControlState(UIControlState.Normal);

                    OnPropertyChanged("Selected");
                }
            }
        }

        /// <summary>
        ///     Gets the actual button item, either UIView or UIVisualEffectView depending on the translucency.
        /// </summary>
        /// <remarks>
        ///	This property is not compatible with designer usage and is only available in code-based usage.
        /// </remarks>
        public UIView ButtonView
        {
            get
            {
                if (ButtonStyle == RoundedButtonStyle.Default)
                    return _clearButtonView;

                return _visualEffectView;
            }
        }

        /// <summary>
        ///     Gets the actual border painted on the ButtonView, either UIView or UIVisualEffectView depending on the translucency.
        ///     Normally the border color determined from BorderColor is painted on Layer.BorderColor of the UIView object instance in
        ///	ButtonView property. However, in translucency, border needs to be painted on the UIView in ContentView.Subviews of the
        ///     UIVisualEffectView. BorderColor can change this layer's color.
        /// </summary>
        public UIView BorderView
        {
            get
            {
                if (ButtonStyle == RoundedButtonStyle.Default)
                    return _clearButtonView;

                // Translucent style relies on the order in which Initialize adds views to the
                // effect view's ContentView: index 0 is the border view and index 1 is the
                // overlay. Adding, removing or reordering those subviews changes what BorderView
                // and OverlayView return.
                return _visualEffectView.ContentView.Subviews[0];
            }
        }

        /// <summary>
        ///     Gets the actual overlay painted on both default and translucent styles.
        /// </summary>
        public UIView OverlayView
        {
            get
            {
                if (ButtonStyle == RoundedButtonStyle.Default)
                    return _clearOverlayView;

                return _visualEffectView.ContentView.Subviews[1];
            }
        }

        /// <summary>
        ///     Gets the actual superimposed overlay view.
        /// </summary>
        public UIView SelectedOverlayView
        {
            get
            {
                return _clearSelectedOverlayView;
            }
        }

        /// <summary>
        ///     Gets the label of the title.
        /// </summary>
        public UILabel TitleLabel
        {
            get
            {
                return _clearTitleLabel;
            }
        }

        /// <summary>
        ///     Gets the label of the subtitle.
        /// </summary>
        public UILabel SubtitleLabel
        {
            get
            {
                return _clearSubtitleLabel;
            }
        }

        /// <summary>
        ///     Gets the UIImageView of the UIImage.
        /// </summary>
        public UIView ImageViewContainer
        {
            get
            {
                return _clearimageViewContainer;
            }
        }

        /// <summary>
        ///     Gets image view instance that has access to UIImage.
        /// </summary>
        public UIImageView ImageView
        {
            get
            {
                return _clearImageView;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        ///     Returns default (zero) value for known types.
        /// </summary>
        /// <typeparam name="T">Type of the value to return.</typeparam>
        protected override object GetDefaultTypeValue<T>()
        {
            // The enum defaults match the getters of ButtonStyle and ContentStyle, so an unset
            // style reads as Translucent and Image rather than the enum's zero value.
            var value = base.GetDefaultTypeValue<T>();

            if (typeof(T) == typeof(RoundedButtonStyle))
                return RoundedButtonStyle.Translucent;

            if (typeof(T) == typeof(RoundedButtonContentStyle))
                return RoundedButtonContentStyle.Image;

            return value;
        }

        /// <summary>
        ///     Initialize variables and properties of this instance required before drawing of the object.
        /// </summary>
        protected override void Initialize()
        {
            // sanity check
            int subviewsCount = Subviews.Length;
            // Any existing subviews are removed so that repeated initialization, or views kept
            // from the designer, do not leave stale copies under the new ones.
            if (subviewsCount > 0)
            {
                // destroy previously created designer-exported views since they are preserved
                UIView[] viewsCollection = Subviews;
                foreach (UIView viewInstance in viewsCollection)
                    viewInstance.RemoveFromSuperview();
            }

            // create base views
            if (ButtonStyle == RoundedButtonStyle.Default)
            {
                _clearButtonView = new UIView()
                {
                    UserInteractionEnabled = false
                };

                _clearOverlayView = new UIView()
                {
                    UserInteractionEnabled = false,
                    BackgroundColor = UIColor.FromWhiteAlpha(0, 0.4f),
                    Alpha = 0
                };
            }
            else
            {
                // interactions are disabled
                _visualEffectView = new UIVisualEffectView(UIVibrancyEffect.FromBlurEffect(UIBlurEffect.FromStyle(VibrancyEffectStyle)))
                {
                    UserInteractionEnabled = false
                };

                // This must stay the first subview added, because BorderView reads
                // ContentView.Subviews[0].
                _visualEffectView.ContentView.AddSubview(new UIView()
                {
                    UserInteractionEnabled = false
                });

                // This must stay the second subview added, because OverlayView reads
                // ContentView.Subviews[1]. Starting at alpha 0 keeps it invisible until
                // ChangeControlState shows it on press.
                _visualEffectView.ContentView.AddSubview(new UIView()
                {
                    UserInteractionEnabled = false,
                    BackgroundColor = UIColor.White,
                    Alpha = 0
                });
            }

            if (IsToggleMode)
            {
                _clearSelectedOverlayView = new UIView()
                {
                    UserInteractionEnabled = false,
                    BackgroundColor = BackgroundColorSelected,
                    Alpha = 0
                };
            }

            // determine style for initialization components
            var initializeTitle = false;
            var initializeSubtitle = false;
            var initializeImage = false;

            // title only style
            if (ContentStyle == RoundedButtonContentStyle.Title)
            {
                initializeTitle = true;
            }
            // title and subtitle style
            else if (ContentStyle == RoundedButtonContentStyle.Subtitle)
            {
                initializeTitle = true;
                initializeSubtitle = true;
            }                // centered image style
            else if (ContentStyle == RoundedButtonContentStyle.Image)
            {
                // Image style also creates a subtitle label, shown below the circle by
                // LayoutSubviews only when Subtitle is non-empty. No title label exists in this
                // style, so TitleLabel stays null.
                initializeImage = true;
                initializeSubtitle = true;
            }

            // Add order sets z-order. ButtonView is at the bottom, the selected overlay sits above
            // it, and the content follows. In default style the overlay is added last, above the
            // content.
            AddSubview(ButtonView);
            if (IsToggleMode)
                AddSubview(SelectedOverlayView);

            // content cases
            if (initializeTitle)
            {
                _clearTitleLabel = new UILabel()
                {
                    UserInteractionEnabled = false
                };

                AddSubview(_clearTitleLabel);
            }

            if (initializeSubtitle)
            {
                _clearSubtitleLabel = new UILabel()
                {
                    UserInteractionEnabled = false
                };

                AddSubview(_clearSubtitleLabel);
            }                // visual-only style

            if (initializeImage)
            {
                _clearImageView = new UIImageView()
                {
                    UserInteractionEnabled = false
                };

                _clearImageView.ContentMode = UIViewContentMode.ScaleAspectFit;
                _clearImageView.BackgroundColor = UIColor.Clear;
                _clearimageViewContainer = new UIView()
                {
                    UserInteractionEnabled = false
                };

                AddSubview(_clearimageViewContainer);
            }

            // push above all other views
            if (ButtonStyle == RoundedButtonStyle.Default)
                AddSubview(OverlayView);

            // complete instance initialization
            IsInitialized = true;
		}

        /// <summary>
        ///     Initialize variables and properties of this instance required before drawing of the object,
        ///     only style and colors.
        /// </summary>
        /// <remarks>
        ///     No assumption is made in this method, it should cover all cases of color/style/design end.
        /// </remarks>
        protected override void InitializeView()
        {
            // sanity check
            if (!IsInitialized)
                return;

            // setup borders: styling, colors, width etc
            if (BorderWidth > 0)
            {
                BorderView.Layer.BorderColor = BorderColor.CGColor;
                BorderView.Layer.BorderWidth = (nfloat)BorderWidth;
            }

            if (ButtonStyle == RoundedButtonStyle.Default)
            {
                ButtonView.BackgroundColor = BackgroundColor;
            }
            else if (IsDesign)
            {
                ButtonView.Layer.BorderColor = BorderColor.CGColor;
                ButtonView.Layer.BorderWidth = (nfloat)BorderWidth;
            }

            // setup label styling
            if (TitleLabel != null)
            {
                TitleLabel.Text = Title;
                TitleLabel.Font = TitleFont;
                TitleLabel.TextAlignment = UITextAlignment.Center;
                TitleLabel.TextColor = ContentColor;
                TitleLabel.AdjustsFontSizeToFitWidth = true;
                // With the default 40 pt title font, text can shrink down to 4 pt to fit on one
                // line.
                TitleLabel.MinimumScaleFactor = 0.1f;
                TitleLabel.Lines = 1;
            }

            if (SubtitleLabel != null)
            {
                SubtitleLabel.Text = Subtitle;
                SubtitleLabel.Font = SubtitleFont;
                SubtitleLabel.TextAlignment = UITextAlignment.Center;
                SubtitleLabel.TextColor = ContentColor;
                SubtitleLabel.AdjustsFontSizeToFitWidth = true;
                SubtitleLabel.MinimumScaleFactor = 0.1f;
                SubtitleLabel.Lines = 1;

                if (ContentStyle == RoundedButtonContentStyle.Subtitle && String.IsNullOrEmpty(Subtitle))
                {
                    // hack for empty text
                    SubtitleLabel.Text = " ";
                }
            }

            // Without an Image the container keeps its previous mask and color.
            if (ImageViewContainer != null && Image != null)
            {
                ImageView.Image = Image;
                // The image view is never added as a subview. It only masks the container, so the
                // container's background color shows through the image's opaque pixels. This is
                // why ChangeContentColor tints the image by setting the container's
                // BackgroundColor.
                ImageViewContainer.MaskView = ImageView;
                ImageViewContainer.BackgroundColor = ContentColor;
            }
        }

        /// <summary>
        /// Determines if the receiving view should be tracking
        /// </summary>
        public override UIView HitTest(CGPoint point, UIEvent uievent)
        {
            var returnView = base.HitTest(point, uievent);
            // Any point inside the control returns the control itself, so its subviews never
            // become the hit view. They all have UserInteractionEnabled off as well.
            if (PointInside(point, uievent))
            {
                return this;
            }

            return returnView;
        }

        /// <summary>
        ///     Starts tracking for event.
        /// </summary>
        public override bool BeginTracking(UITouch uitouch, UIEvent uievent)
        {
            // Begin, Continue, End and Cancel tracking together keep Selected in step with the
            // finger. A press flips it, crossing the boundary flips it back, and release decides
            // the final state. _touchInside records which side of the boundary the last flip
            // happened on.
            _touchInside = true;

            // interaction happenings
            Selected = !Selected;

            return base.BeginTracking(uitouch, uievent);
        }

        /// <summary>
        ///     Continues tracking for event.
        /// </summary>
        public override bool ContinueTracking(UITouch uitouch, UIEvent uievent)
        {
            // while on the move within the boundaries of control's view, supress the selection state
            bool viewTouched = _touchInside;
            // A flip happens only when the touch moves in or out. Moving within the same side
            // leaves the state unchanged. For example, pressing inside selects, dragging out
            // deselects, and dragging back in selects again.
            if (viewTouched != TouchInside)
            {
                // reset the control into first state
                Selected = !Selected;
            }

            // toggle inside/outside status for the point
            _touchInside = TouchInside;

            return base.ContinueTracking(uitouch, uievent);
        }

        /// <summary>
        ///     Ends the current tracking touch for this button.
        /// </summary>
        public override void EndTracking(UITouch uitouch, UIEvent uievent)
        {
            // eject from highlight
            _touchInside = TouchInside;
            if (_touchInside)
            {
                // Outside toggle mode, a press is only a momentary highlight, so releasing inside
                // flips Selected back. In toggle mode the flip from BeginTracking is kept, which
                // toggles the state. If the release happens outside, ContinueTracking has already
                // reverted the state.
                if (!IsToggleMode)
                {
                    Selected = !Selected;
                }
            }

            // This resets the flag so the next tracking sequence starts from a known state.
            _touchInside = false;

            // preserve original design for any overrides
            base.EndTracking(uitouch, uievent);
        }

        /// <summary>
        ///     Cancels tracking entirely.
        /// </summary>
        public override void CancelTracking(UIEvent uievent)
        {
            // eject from highlight
            _touchInside = TouchInside;
            // A cancelled touch that is still inside reverts the press in both modes. When it is
            // outside, ContinueTracking has already reverted it.
            if (_touchInside)
            {
                Selected = !Selected;
            }

            // This resets the flag so the next tracking sequence starts from a known state.
            _touchInside = false;

            // preserve original design for any overrides
            base.CancelTracking(uievent);
        }

        /// <summary>
        ///     Handles color and state animations associated with control states Normal and Selected.
        /// </summary>
        protected virtual void ChangeControlState(UIControlState targetState, bool animated = true)
        {
            float duration = 0;
            if (animated)
                duration = AnimationDuration;

            // normal state
            if (targetState == UIControlState.Normal)
            {
                // halve the animation in toggle mode
                if (IsToggleMode)
                    duration /= 2f;

                // Only the return to Normal is animated. Entering Selected sets alpha and colors
                // immediately, so a press shows at once and the release fades. With the default
                // 0.5 s duration, toggle mode fades in 0.25 s.
                UIView.Animate(duration,
                   delegate
                   {
                       // Outside toggle mode the press is drawn by OverlayView. In toggle mode it
                       // is drawn by SelectedOverlayView, which exists only when IsToggleMode was
                       // true at Initialize.
                       if (!IsToggleMode)
                           OverlayView.Alpha = 0;
                       else
                           SelectedOverlayView.Alpha = 0;

                       ChangeContentColor(ContentColor);
                   });
            }            // selected state
            else if (targetState == UIControlState.Selected)
            {
                if (!IsToggleMode)
                {
                    OverlayView.Alpha = 1;

                    // When IsEmpty reports true for the highlighted color, the content keeps its
                    // current color while pressed.
                    if (!ContentColorHighlighted.IsEmpty())
                        ChangeContentColor(ContentColorHighlighted);
                }
                else
                {
                    SelectedOverlayView.Alpha = 1;
                    ChangeContentColor(ContentColorSelected);
                }
            }
        }

        /// <summary>
        ///     Searches for all subviews and restyles them to the rounded button layout.
        /// </summary>
        public override void LayoutSubviews()
        {
            base.LayoutSubviews();

            // sanity check
            if (!IsInitialized)
                return;

            // design time checks
            bool isToggleDesign = IsDesign;
            if (isToggleDesign)
            {
                // check status of the frame, it should default a 75x75 square if all zero
                var frame = Frame;
                // An empty frame becomes 75x75 in the designer so the control is visible. Its
                // corner radius is then ceil(75 / 2) = 38.
                if (frame.Size.IsEmpty)
                    Frame = new CGRect(Frame.Location, new CGSize(75, 75));
            }

            // sizes of respective elements
            nfloat subtitleHeight = 0;
            nfloat subtitleOffset = 0;

            // In Image style the space below the circle is reserved for the subtitle. This is its
            // fitted height plus a 6-point gap, or nothing when Subtitle is empty.
            if (ContentStyle == RoundedButtonContentStyle.Image)
            {
                if (String.IsNullOrEmpty(Subtitle))
                {
                    SubtitleLabel.Frame = CGRect.Empty;
                    SubtitleLabel.Hidden = true;
                }
                else
                {
                    SubtitleLabel.Hidden = false;
                    SubtitleLabel.SizeToFit();
                    subtitleHeight = SubtitleLabel.Bounds.Height;
                    subtitleOffset = 6;
                }
            }

            // For example, with bounds of 100x120 and a 12-point subtitle, the available height is
            // 120 - 12 - 6 = 102. The circle is min(100, 102) = 100 wide and is centered at (50,
            // 51).
            nfloat navailableHeight = Bounds.Height - subtitleHeight - subtitleOffset;

            // sizes of elements
            long size = Convert.ToInt64(Math.Min(Bounds.Width, navailableHeight));

            // layout buttonview
            ButtonView.Frame = new CGRect(0, 0, size, size);
            // Centering on the available height rather than the full height keeps the circle above
            // the subtitle area.
            ButtonView.Center = new CGPoint(Bounds.Width / 2, navailableHeight / 2);

            if (ButtonStyle == RoundedButtonStyle.Translucent)
            {
                // The border view sits inside the effect view, so it uses ButtonView's local
                // origin and not its frame in the control.
                BorderView.Frame = new CGRect(new CGPoint(0, 0), ButtonView.Bounds.Size);
            }

            // The overlay shares the border view's frame. In default style both are
            // _clearButtonView's own frame. In translucent style both are local to the effect
            // view.
            OverlayView.Frame = BorderView.Frame;

            // Half the side, rounded up, turns the square into a circle. For example, a side of
            // 100 gives a radius of 50. The border and overlay copy this value so their shapes
            // match.
            ButtonView.Layer.CornerRadius = Convert.ToInt64(Math.Ceiling(size / 2d));
            BorderView.Layer.CornerRadius = ButtonView.Layer.CornerRadius;
            OverlayView.Layer.CornerRadius = ButtonView.Layer.CornerRadius;

            if (IsToggleMode)
            {
                // The selected overlay is a direct subview of the control, so it takes
                // ButtonView's frame in the control's coordinates.
                SelectedOverlayView.Frame = ButtonView.Frame;
                SelectedOverlayView.Layer.CornerRadius = ButtonView.Layer.CornerRadius;
            }

            // laying out contents
            if (ContentStyle == RoundedButtonContentStyle.Title)
            {
                TitleLabel.Frame = ButtonView.Frame;
                TitleLabel.Center = ButtonView.Center;
            }            // title and subtitle style
            else if (ContentStyle == RoundedButtonContentStyle.Subtitle)
            {
                // The title takes the top part of the circle, starting 8 points down. For a
                // 100-point circle its height is 100 / 1.8 ≈ 55.6. The subtitle goes directly
                // below at its fitted height.
                TitleLabel.Frame = new CGRect(0, 8, ButtonView.Frame.Width, (nfloat)(ButtonView.Frame.Height / 1.8));
                SubtitleLabel.SizeToFit();
                SubtitleLabel.Frame = new CGRect(0, TitleLabel.Frame.Bottom, ButtonView.Frame.Width, SubtitleLabel.Frame.Height);
            }            // centered visual
            else if (ContentStyle == RoundedButtonContentStyle.Image)
            {
                // The image is inset by ImageMargin on every side. For example, a 100-point circle
                // with the default margin of 8 gives an 84x84 container offset by 8. A margin
                // above half the size gives a negative width and height.
                ImageViewContainer.Frame = new CGRect(ButtonView.Frame.Left + ImageMargin, ButtonView.Frame.Top + ImageMargin, ButtonView.Frame.Width - (ImageMargin * 2), ButtonView.Frame.Height - (ImageMargin * 2));
                // A mask view is laid out in its host's coordinate space, so it takes the
                // container's bounds rather than its frame.
                ImageView.Frame = ImageViewContainer.Bounds;
                // In Image style the subtitle sits below the circle, separated by subtitleOffset.
                SubtitleLabel.Frame = new CGRect(ButtonView.Frame.Left, ButtonView.Frame.Bottom + subtitleOffset, ButtonView.Frame.Width, SubtitleLabel.Frame.Height);
            }
        }

        /// <summary>
        ///     Changes content color for each element in the control.
        /// </summary>
        private void ChangeContentColor(UIColor toColor)
        {
            if (TitleLabel != null)
                TitleLabel.TextColor = toColor;

            // In Image style the subtitle sits outside the circle, so it keeps its color through
            // state changes.
            if (ContentStyle != RoundedButtonContentStyle.Image)
            {
                if (SubtitleLabel != null)
                    SubtitleLabel.TextColor = toColor;
            }

            // Setting the container's background tints the masked image, because the image view is
            // the container's mask.
            if (ImageViewContainer != null)
                ImageViewContainer.BackgroundColor = toColor;
        }

        #endregion Methods
    }
}
