using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Input;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// Represents a view for displaying the input area for a message view.
    /// </summary>
    public class UIMessageInputView : UIView, IKeyboardResponder, IStaticView, ICloneable
    {
        /// <summary>
        /// The floor for GetPreferredHeight and the height used when the view is first placed. The
        /// frame constructor replaces it with the frame's height.
        /// </summary>
        private nfloat defaultHeight = 44;

        private bool isInitialized;
        private UITextView textView;
        private UILabel placeholderView;
        private UIBarButtonItem leftButton;
        private UIBarButtonItem rightButton;
        private string placeholder;
        private UIColor placeholderTextColor;
        private UIFont textViewFont;
        private UIColor textViewColor;
        private float maxInputHeightLandscape;
        private float maxInputHeightPortrait;
        private float textViewMarginVertical;
        private float textViewMarginHorizontal;
        private float textViewMarginButtonsVertical;
        private bool isActiveResponder;
        private bool isConfigured;
        private string sendCaption;
        private UIColor barTintColor;
        private Action<float> heightChanged;
        private Action viewConfigured;
        private Action internalSendAction;
        private CGPoint? lastFrameOrigin;

        /// <summary>
        /// Initializes a new instance of the <see cref="UIMessageInputView" /> class.
        /// </summary>
        public UIMessageInputView()
        {
            // Bounds is still empty here, so the frame has zero width and counts as empty.
            // WillMoveToSuperview then gives it the superview's width.
            Frame = new CGRect(0, 0, Bounds.Width, defaultHeight);
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIMessageInputView" /> class.
        /// </summary>
        /// <param name="ptr">A pointer to the native object.</param>
        public UIMessageInputView (IntPtr ptr)
			: base(ptr)
		{
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIMessageInputView" /> class.
        /// </summary>
        /// <param name="frame">The frame.</param>
        public UIMessageInputView (CGRect frame): base(frame)
        {
            this.defaultHeight = frame.Height;
            Initialize ();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIMessageInputView" /> class, decoding from the specified <see cref="NSCoder" />.
        /// </summary>
        /// <param name="coder">The coder.</param>
        [Export("initWithCoder:")]
        public UIMessageInputView (NSCoder coder) : base (coder) {
            Initialize ();
            // If the coder holds no text view, the one created by Initialize is kept.
            textView = coder.DecodeObject ("textView") as UITextView ?? textView;
            leftButton = coder.DecodeObject ("leftButton") as UIBarButtonItem;
            rightButton = coder.DecodeObject ("rightButton") as UIBarButtonItem;
        }

        /// <summary>
        /// Encodes to the specified <see cref="NSCoder" />.
        /// </summary>
        /// <param name="coder">The coder.</param>
        public override void EncodeTo (NSCoder coder)
        {
            base.EncodeTo(coder);
            
            if (textView != null)
                coder.Encode(textView, "textView");
            else
                Initialize();
            
            if (leftButton != null)
                coder.Encode(leftButton, "leftButton");
            
            if (rightButton != null)
                coder.Encode(rightButton, "rightButton");
        }

        /// <summary>
        /// Style settings and the bound command are copied explicitly. Buttons, text and handlers
        /// are not, so the copy configures itself afresh when placed.
        /// </summary>
        object ICloneable.Clone() {
            UIMessageInputView view = UIViewExtensions.Clone(this) as UIMessageInputView;
            view.Placeholder = Placeholder;
            view.PlaceholderTextColor = PlaceholderTextColor;
            view.TextViewFont = TextViewFont;
            view.TextViewColor = TextViewColor;
            view.MaxInputHeightLandscape = MaxInputHeightLandscape;
            view.MaxInputHeightPortrait = MaxInputHeightPortrait;
            view.TextViewMarginVertical = TextViewMarginVertical;
            view.TextViewMarginHorizontal = TextViewMarginHorizontal;
            view.TextViewMarginButtonsVertical = TextViewMarginButtonsVertical;
            view.SendCaption = SendCaption;
            view.BarTintColor = BarTintColor;
            
            ICommand command = this.GetPropertyValue<ICommand>(BindableProperties.CommandProperty);
            if (command != null)
                view.SetPropertyValue(BindableProperties.CommandProperty, command);
            
            return view;
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the placeholder.
        /// </summary>
        /// <value>The placeholder.</value>
        public string Placeholder {
            get {
                return placeholder;
            }
            set {
            	placeholder = value;
            }
        }

        /// <summary>
        /// Gets or sets the text color of the placeholder.
        /// </summary>
        /// <value>The text color of the placeholder.</value>
        public UIColor PlaceholderTextColor {
            get {
            	return placeholderTextColor;
            }
            set {
            	placeholderTextColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the color/style of the input text view text.
        /// </summary>
        /// <value>The font.</value>
        public UIFont TextViewFont {
            get {
            	return textViewFont;
            }
            set {
            	textViewFont = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of the message input text view text.
        /// </summary>
        /// <value>The color of the text view text.</value>
        public UIColor TextViewColor {
            get {
            	return textViewColor;
            }
            set {
            	this.textViewColor = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the input text view maximum height (in landscape orientation).
        /// </summary>
        /// <value>The maximum height of the text view.</value>
        public float MaxInputHeightLandscape
        {
            get {
            	return maxInputHeightLandscape;
            }
            set {
            	this.maxInputHeightLandscape = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the input text view maximum height (in portrait orientation).
        /// </summary>
        /// <value>The maximum height of the text view.</value>
        public float MaxInputHeightPortrait
        {
            get {
            	return maxInputHeightPortrait;
            }
            set {
            	this.maxInputHeightPortrait = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the message input text container's vertical margins.
        /// </summary>
        /// <value>The vertical margin of the text view.</value>
        public float TextViewMarginVertical
        {
            get {
            	return textViewMarginVertical;
            }
            set {
            	this.textViewMarginVertical = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the message input text container's horizontal margins.
        /// </summary>
        /// <value>The horizontal margin of the text view.</value>
        public float TextViewMarginHorizontal
        {
            get {
            	return textViewMarginHorizontal;
            }
            set {
            	textViewMarginHorizontal = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the message input text container's vertical margins on the left and right buttons.
        /// </summary>
        /// <value>The vertical margin of the text view buttons.</value>
        public float TextViewMarginButtonsVertical
        {
            get {
            	return textViewMarginButtonsVertical;
            }
            set {
            	textViewMarginButtonsVertical = value;
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether the message view is active as the first responder.
        /// </summary>
        /// <value><c>true</c> if is active responder; otherwise, <c>false</c>.</value>
        public bool IsActiveResponder
        {
            get {
                return isActiveResponder;
            }
            // ShouldChangeText adjusts scrolling only while this is true.
            set {
                isActiveResponder = value;
            }
        }

        /// <summary>
        /// Gets or sets the caption of the message input's send button.
        /// </summary>
        /// <value>The text caption of the send button.</value>
        public string SendCaption
        {
            get {
            	return sendCaption;
            }
            set {
            	sendCaption = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the color tint of the bar hosting the input.
        /// </summary>
        /// <value>The color of the tint.</value>
        public UIColor BarTintColor
        {
            get {
                return barTintColor;
            }
            set {
                barTintColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the action to invoke whenever the message input height is changed.
        /// </summary>
        /// <value>The action to invoke whenever the message input height is changed.</value>
        public Action<float> HeightChanged {
            get {
            	return heightChanged;
            }
            set {
            	heightChanged = value;
            }
        }

        /// <summary>
        /// Gets or sets the action to invoke whenever the message input user interface has been configured fully.
        /// </summary>
        /// <value>The action to invoke once the message input view has been configured fully.</value>
        public Action ViewConfigured {
            get {
                return viewConfigured;
            }
            set {
                viewConfigured = value;
            }
        }

        internal Action SendHandler
        {
            get
            {
                return this.internalSendAction;
            }
            set
            {
                this.internalSendAction = value;
            }
        }
        
        /// <summary>
        /// Gets the message input's left button.
        /// </summary>
        /// <value>The left button.</value>
        public UIBarButtonItem LeftButton
        {
            get {
                return leftButton;
            }
        }
        
        /// <summary>
        /// Gets the message input's right button.
        /// </summary>
        /// <value>The right button.</value>
        public UIBarButtonItem RightButton
        {
            get {
                return rightButton;
            }
        }

        /// <summary>
        /// Gets or sets the text view that is the message composition box.
        /// </summary>
        /// <value>The text view.</value>
        public UITextView TextView {
            get {
            	return textView;
            }
            set {
            	textView = value;
            }
        }

        private CGPoint? LastFrameOrigin
        {
            get
            {
                return lastFrameOrigin;
            }
            set
            {
                lastFrameOrigin = value;
            }
        }

        #endregion

        #region Protected Members

        /// <summary>
        /// Configures the visual controls of the message input narrower.
        /// </summary>
        protected virtual void ConfigureViews ()
        {
            // WillMoveToSuperview calls this on every move, so building subviews and attaching
            // handlers must happen once only.
            if (isConfigured)
                return;

            bool isOS8 = UIViewControllerExtensions.IsOS8(UIViewExtensions.GetViewController(this));
            var toolbar = new UIToolbar(new CGRect(0, 0, Bounds.Width, Bounds.Height)) {
                AutoresizingMask = UIViewAutoresizing.FlexibleDimensions
            };
            if (BarTintColor != null)
            {
                toolbar.Translucent = false;
                toolbar.BarTintColor = BarTintColor;
                toolbar.BackgroundColor = BarTintColor;
                // Layer opacity follows the tint's alpha, because Translucent is turned off.
                toolbar.Layer.Opacity = (float)BarTintColor.CGColor.Alpha;
            }

            nfloat leftButtonWidth = 0;
            nfloat rightButtonWidth = 0;

            if (leftButton != null)
            {
                UIBarButtonItem actualButton = GetActualButton(leftButton);
                // The handler is attached to the inner item, since taps land on the wrapped
                // toolbar. The left button's stored name is the command parameter.
                actualButton.Clicked += ((sender, e) =>
				{
					var command = this.GetPropertyValue<ICommand>(BindableProperties.CommandProperty);
					if (command != null)
						command.Execute(new object[] { leftButton.GetPropertyValue<string>(BindableProperties.NameProperty) });
				});
                
                ConfigureToolBarItem(leftButton);
                
                // The left button's slot is counted 5 points narrower than its custom view.
                leftButtonWidth = leftButton.CustomView.Bounds.Width - 5;
            }
            
            float toolbarLeft = 2;
            float rightButtonLeft = 0;
            float rightButtonTop = 0;

            // iPad and 3x screens shift the send button. The values are 4 or -6 horizontally on
            // iOS 8, plus 12 extra width, or 2 otherwise.
            if (UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Pad || UIScreen.MainScreen.Scale >= 3)
            {
                toolbarLeft += 4;

                if (isOS8)
                {
                    if (UIScreen.MainScreen.Scale == 3)
                        rightButtonLeft += 4;
                    else
                        rightButtonLeft -= 6;
                    rightButtonTop += 12;
                }
                else
                    rightButtonLeft += 2;
            }

            // Width is the caption's width at 17pt plus 8 on iOS 8 or 16 otherwise, plus
            // rightButtonTop. rightButtonLeft becomes the inner toolbar's x and toolbarLeft its y.
            // Example on iOS 8 at scale 3: caption width plus 8 plus 12, with x 4 and y 6.
            rightButton = CreateToolBarItem(
                new UIBarButtonItem { Title = SendCaption },
                GetTextWidth(SendCaption, UIFont.SystemFontOfSize(17)) + (isOS8 ? 8 : 16) + rightButtonTop,
                rightButtonLeft,
                toolbarLeft);
            
            // The command receives "Send" and the text before the text view is cleared, and the
            // internal send handler runs last, after the view has been reset.
            GetActualButton(rightButton).Clicked += ((sender, e) => {
                ICommand command = this.GetPropertyValue<ICommand>(BindableProperties.CommandProperty);
                if (command != null)
                    command.Execute(new object[] { "Send", textView.Text });

                // Setting Text from code does not raise Changed, so OnTextChanged is called
                // explicitly to shrink the height, update TextProperty, hide the placeholder and
                // disable the send button again.
                textView.Text = string.Empty;

                OnTextChanged(string.Empty);
                
                if (internalSendAction != null)
                    internalSendAction();
            });
            
            ConfigureToolBarItem(rightButton);
            rightButtonWidth = rightButton.CustomView.Bounds.Width;
            
            // On iOS 8 the send button reserves 5 extra points.
            if (isOS8)
                rightButtonWidth += 5;

            // Example: bounds 320x44, margins 8, left button 35 (30 after the -5) and right button
            // 50. The text view becomes x 38, y 8, width 224, height 28.
            textView.Frame = new CGRect(
                leftButtonWidth + (nfloat)TextViewMarginHorizontal,
                (nfloat)TextViewMarginVertical,
                Bounds.Width - (nfloat)(TextViewMarginHorizontal * 2) - leftButtonWidth - rightButtonWidth,
                Bounds.Height - (nfloat)(TextViewMarginVertical * 2));
            textView.ScrollsToTop = false;
            textView.AutoresizingMask = UIViewAutoresizing.FlexibleDimensions;
            textView.Font = TextViewFont;
            textView.BackgroundColor = UIColor.White;
            textView.TextColor = TextViewColor;
            // GetTextViewHeight adds these 5+5 insets to the used text height, so changing them
            // changes the preferred height.
            textView.TextContainerInset = new UIEdgeInsets(5, 0, 5, 0);
            textView.Layer.BorderColor = UIColor.LightGray.ColorWithAlpha(0.4f).CGColor;
            textView.Layer.BorderWidth = 1;
            textView.Layer.CornerRadius = (nfloat)5.0f;

            if (!string.IsNullOrEmpty(Placeholder))
            {
                placeholderView = new UILabel();
                placeholderView.BackgroundColor = UIColor.Clear;
                placeholderView.Text = Placeholder;
                placeholderView.Font = TextViewFont;
                placeholderView.TextColor = PlaceholderTextColor;
                placeholderView.AutoresizingMask = UIViewAutoresizing.FlexibleWidth;
                placeholderView.UserInteractionEnabled = false;
                // The label sits 6 points in from each side and 2 from the top and bottom of the
                // text view, and ignores touches so taps reach the text view.
                placeholderView.Frame = new CGRect(
                    textView.Frame.Left + 6,
                    textView.Frame.Top + 2,
                    textView.Frame.Width - 12,
                    textView.Frame.Height - 4);
            }

            textView.Changed += ((sender, e) => OnTextChanged(textView.Text));
            textView.Started += ((sender, e) => EnsureVisualState(textView.Text));
            
            // Changes are always allowed. The handler only keeps the caret in view, and only while
            // the view is laid out and the active responder.
            textView.ShouldChangeText = ((textView, range, text) => {
                if (!textView.Frame.IsEmpty && IsActiveResponder)
                {
                    // After a newline, iOS 8 resets the offset through SyncTextViewContentOffset.
                    // Older versions scroll the last line into view after a short delay.
                    if (text == "\n") {
                        if (UIViewControllerExtensions.IsOS8(UIViewExtensions.GetViewController(this)))
                            SyncTextViewContentOffset(textView);
                        else
                            textView.RunOnUIThread(10, () => textView.ScrollRectToVisible(new CGRect(textView.Bounds.Left, textView.ContentSize.Height - 20, textView.ContentSize.Width, textView.ContentSize.Height), true));

                        return true;
                    }

                    if (UIViewControllerExtensions.IsOS8(UIViewExtensions.GetViewController(this)))
                        SyncTextViewContentOffset(textView);
                }

                return true;
            });
            
            // The order sets the stacking: toolbar at the back, text view above it, then the
            // placeholder over the text view.
            AddSubview(toolbar);
            AddSubview(textView);
            if (placeholderView != null)
                AddSubview(placeholderView);
            
            // The flexible space pushes the send button to the right edge; the left button, when
            // set, goes first.
            var items = new List<UIBarButtonItem>() {
                new UIBarButtonItem(UIBarButtonSystemItem.FlexibleSpace),
                rightButton
            };
            
            if (leftButton != null)
                items.Insert(0, leftButton);
            toolbar.Items = items.ToArray();
            
            EnsureVisualState();
            
            // Auto Layout sizes the view from here on, which is why OnTextChanged edits a
            // constraint instead of the frame on iOS 8.
            TranslatesAutoresizingMaskIntoConstraints = false;
            
            if (ViewConfigured != null)
                ViewConfigured();
            
            // The flag is set only after ViewConfigured returns, so SetLeftButton is still
            // accepted during that callback, although the toolbar has already been filled.
            isConfigured = true;
        }
        
        /// <summary>
        /// Deferred so that ContentSize reflects the edit. The view scrolls back to the top only
        /// when the content exactly fills the bounds.
        /// </summary>
        private void SyncTextViewContentOffset(UITextView textView) {
            textView.RunOnUIThread(10, () => {
                var contentSize = textView.ContentSize;
                if (contentSize.Height == textView.Bounds.Height)
                    textView.SetContentOffset(new CGPoint(0, 0), true);
            });
        }
        
        /// <summary>
        /// Called when the message input's text changes.
        /// </summary>
        protected virtual void OnTextChanged(string newText)
        {
            // The height comes from the status bar orientation at the moment of the edit.
            var height = GetPreferredHeight(UIApplication.SharedApplication.StatusBarOrientation);

            // HeightChanged fires only when the computed height differs from the current bounds.
            if ((nfloat)height != Bounds.Height)
            {
                if (UIViewControllerExtensions.IsOS8(UIViewExtensions.GetViewController(this)))
                {
                    // On iOS 8 the height is driven through the first constraint, so that
                    // constraint must be the height one. When the view has no constraints, the
                    // height is left unchanged but HeightChanged still fires.
                    if (Constraints.Length > 0)
                        Constraints[0].Constant = (float)height;
                }
                else
                    Frame = new CGRect(Frame.Location, new CGSize(Frame.Width, (float)height));

                if (HeightChanged != null)
                    HeightChanged(height);
            }

            this.SetPropertyValue(BindableProperties.TextProperty, newText);
            EnsureVisualState(newText);
        }

        #endregion
        
        /// <summary>
        /// Internal message, do not use.
        /// </summary>
        public override void WillMoveToSuperview (UIView newsuper)
        {
            base.WillMoveToSuperview (newsuper);

            // Only an empty frame is replaced, so a frame set by the caller is kept.
            if (Frame.IsEmpty)
                Frame = new CGRect(0, 0, newsuper.Bounds.Width, defaultHeight);

            ConfigureViews();
        }

        /// <summary>
        /// Sets the input's left button given a command name and an image name.
        /// </summary>
        public void SetLeftButton(string commandName, string imageName, float width = 35f)
        {
            // After configuration the left button is already in the toolbar, so later calls are
            // ignored. Call this before the view is added to a superview.
            if (isConfigured)
                return;

            leftButton = CreateToolBarItem(new UIBarButtonItem { Image = UIImage.FromBundle(imageName) }, width, -20);

            leftButton.SetPropertyValue(BindableProperties.NameProperty, commandName);
        }

        /// <summary>
        /// Sets the input's left button given a command name and a button type.
        /// </summary>
        public void SetLeftButton(string commandName, UIBarButtonSystemItem buttonType, float width = 35f)
        {
            if (isConfigured)
                return;

            leftButton = CreateToolBarItem(new UIBarButtonItem(buttonType), width, -20);

            leftButton.SetPropertyValue(BindableProperties.NameProperty, commandName);
        }
        
        /// <summary>
        /// Defaults for a fresh view. The guard makes repeated calls from constructors and EncodeTo
        /// do nothing after the first.
        /// </summary>
        private void Initialize()
        {
            if (isInitialized)
                return;

            textView = new UITextView();
            TextViewColor = UIColor.Black;
            TextViewFont = UIFont.SystemFontOfSize(15f);
            MaxInputHeightLandscape = 68;
            MaxInputHeightPortrait = 168;
            TextViewMarginVertical = 8;
            TextViewMarginHorizontal = 8;
            TextViewMarginButtonsVertical = 7;
            PlaceholderTextColor = UIColor.FromRGB(199, 199, 205);
            SendCaption = "Send";
            
            isInitialized = true;
        }

        private float GetTextWidth(string str, UIFont font)
        {
            return (float)UIViewExtensions.GetStringSize(Superview, str, font).Width;
        }

        private UIBarButtonItem GetActualButton(UIBarButtonItem buttonItem)
        {
            // Only items built by CreateToolBarItem have this shape: a custom view whose first
            // subview is a UIToolbar holding the real item. Any other item throws here.
            return ((UIToolbar)buttonItem.CustomView.Subviews[0]).Items[0];
        }

        /// <summary>
        /// A null text means the current text view text. Empty text shows the placeholder and
        /// disables send.
        /// </summary>
        private void EnsureVisualState(string text = null)
        {
            if (text == null)
                text = textView.Text;

            if (placeholderView != null)
                placeholderView.Hidden = !string.IsNullOrEmpty(text);

            if (rightButton != null)
                GetActualButton(rightButton).Enabled = !string.IsNullOrEmpty(text);
        }
        
        /// <summary>
        /// Wraps the item in a toolbar 30 points high inside a clear custom view, so it can be
        /// offset by left and top. Disabled titles are drawn gray.
        /// </summary>
        private UIBarButtonItem CreateToolBarItem(UIBarButtonItem buttonItem, float width, float left = -20, float top = 0)
        {
            UIToolbar toolbar = new UIToolbar(new CGRect(left, top, width, 30));
            
            var customView = new UIView(new CGRect(0, 0, width, 30));
            
            buttonItem.SetTitleTextAttributes(new UITextAttributes() { TextColor = UIColor.Gray }, UIControlState.Disabled);
            
            toolbar.Items = new[] { buttonItem };
            
            customView.BackgroundColor = UIColor.Clear;
            customView.AutoresizingMask = UIViewAutoresizing.FlexibleHeight;
            customView.AddSubview(toolbar);
            
            return new UIBarButtonItem(customView);
        }
        
        private void ConfigureToolBarItem(UIBarButtonItem buttonItem)
        {
            var tbar = buttonItem.CustomView.Subviews[0] as UIToolbar;
            
            tbar.ClipsToBounds = true;
            tbar.Translucent = true;
            tbar.Layer.BorderWidth = 0;
            tbar.AutoresizingMask = UIViewAutoresizing.FlexibleTopMargin;
            // An empty background image removes the toolbar's own bar background, leaving only the
            // item visible.
            tbar.SetBackgroundImage(new UIImage(), UIToolbarPosition.Any, UIBarMetrics.Default);
            
            tbar.BackgroundColor = UIColor.Clear;
        }
        
        /// <summary>
        /// Sets the initial position.
        /// </summary>
        /// <param name="position">The position.</param>
        public void SetInitialPosition(CGPoint position)
        {
            LastFrameOrigin = new CGPoint(position.X, position.Y);
        }
        
        /// <summary>
        /// Adjusts the frame relative to the content offset passed.
        /// </summary>
        /// <param name="contentOffset">Content offset.</param>
        public void AdjustFrame(CGPoint contentOffset)
        {
            if (Superview == null)
                return;

            // The first call fixes the origin unless SetInitialPosition set it earlier.
            if (!LastFrameOrigin.HasValue)
                LastFrameOrigin = Frame.Location;

            // The position is absolute, not cumulative. With origin Y 500 and offset 120 the frame
            // moves to Y 620, and a later offset of 0 returns it to 500.
            Frame = new CGRect(LastFrameOrigin.Value.X, LastFrameOrigin.Value.Y + contentOffset.Y, Frame.Width, Frame.Height);
        }
        
        /// <summary>
        /// Gets the response view responsible for handling keyboard interactions for the view.
        /// </summary>
        /// <value>The view that is responding to keyboard interactions.</value>
        public UIResponder Responder {
            get {
                // Keyboard handling targets the text view, not this container.
                return TextView;
            }
        }

        /// <summary>
        /// Calculates the preferred height for input given an interface orientation.
        /// </summary>
        /// <returns>The preferred height.</returns>
        /// <param name="orientation">The interface orientation to obtain the preferred height for 
        /// the message input.</param>
        public float GetPreferredHeight(UIInterfaceOrientation orientation) {
            // Worked example: used rect 36 plus insets 5+5 gives 46, plus two vertical margins of
            // 8 gives 62. The ceiling is 62, the portrait cap 168 leaves it at 62, and it is above
            // the 44 floor, so 62 is returned. In landscape the same text is capped at 68.
            float height = 0;

            // Only Portrait uses the portrait cap; upside-down and both landscape orientations use
            // the landscape cap.
            if (orientation == UIInterfaceOrientation.Portrait) {
                height = MaxInputHeightPortrait;
            } else {
                height = MaxInputHeightLandscape;
            }
            
            var textHeight = GetTextViewHeight();
            
            textHeight += 2 * TextViewMarginVertical;
            textHeight = (float)Math.Ceiling(textHeight);
            textHeight = Math.Min(height, textHeight);
            
            // The result never drops below defaultHeight, even when the text is empty or the cap
            // is set lower.
            if (textHeight < defaultHeight)
                textHeight = (float)defaultHeight;
            
            return textHeight;
        }
        
        /// <summary>
        /// Refreshes the layout for the view.
        /// </summary>
        public void InvalidateLayout() {
            EnsureVisualState(textView.Text);
        }
        
        /// <summary>
        /// Used text height plus the container's top and bottom insets, without the outer margins.
        /// </summary>
        private float GetTextViewHeight()
        {
            var container = textView.TextContainer;
            var usedRect = textView.LayoutManager.GetUsedRectForTextContainer(container);
            var height = usedRect.Height + textView.TextContainerInset.Top + textView.TextContainerInset.Bottom;

            return (float)height;
        }
    }
}
