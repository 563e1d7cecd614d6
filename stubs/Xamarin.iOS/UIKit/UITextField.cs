// Stand-in for Apple's UIKit text inputs (UITextField, UITextView and their delegate callbacks): becoming and
// resigning first responder asks and tells the delegates and raises the editing events; InsertText is what the
// keyboard does ("\n" is the return key).
using System;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    /// <summary>
    /// InsertText on either input always appends to the end of Text and passes the change callback
    /// an empty range at the text's end, ignoring the cursor and any selection. UIKit inserts at
    /// the selection and replaces it. A text view also moves SelectedRange to the end after each
    /// insert.
    /// </summary>
    public delegate bool UITextFieldCondition(UITextField textField);
    public delegate bool UITextFieldChange(UITextField textField, NSRange range, string replacementString);
    public delegate bool UITextViewCondition(UITextView textView);
    public delegate bool UITextViewChange(UITextView textView, NSRange range, string text);

    public interface IUITextInputTraits
    {
        UIKeyboardType KeyboardType { get; set; }
        UIReturnKeyType ReturnKeyType { get; set; }
        UITextAutocorrectionType AutocorrectionType { get; set; }
        UITextAutocapitalizationType AutocapitalizationType { get; set; }
        bool SecureTextEntry { get; set; }
    }

    [Register("UITextField")]
    public class UITextField : UIControl, IUITextInputTraits
    {
        public UITextField() { }
        public UITextField(CGRect frame) : base(frame) { }
        public UITextField(NSObjectFlag t) : base(t) { }
        public UITextField(IntPtr handle) : base(handle) { }
        public UITextField(NSCoder coder) : base(coder) { }

        private string text = string.Empty;
        public virtual string Text { get { return text; } set { text = value ?? string.Empty; } }
        public virtual string Placeholder { get; set; }
        public virtual UIFont Font { get; set; } = UIFont.SystemFontOfSize(17);
        public virtual UIColor TextColor { get; set; } = UIColor.Black;
        public virtual UITextAlignment TextAlignment { get; set; }
        public virtual UITextFieldViewMode ClearButtonMode { get; set; }
        public virtual UIView InputView { get; set; }
        public virtual UIView InputAccessoryView { get; set; }
        public virtual bool AdjustsFontSizeToFitWidth { get; set; }
        public virtual bool Editing { get { return IsFirstResponder; } }
        public virtual UIKeyboardType KeyboardType { get; set; }
        public virtual UIReturnKeyType ReturnKeyType { get; set; }
        public virtual UITextAutocorrectionType AutocorrectionType { get; set; }
        public virtual UITextAutocapitalizationType AutocapitalizationType { get; set; }
        public virtual bool SecureTextEntry { get; set; }

        public UITextFieldCondition ShouldBeginEditing { get; set; }
        public UITextFieldCondition ShouldEndEditing { get; set; }
        public UITextFieldCondition ShouldReturn { get; set; }
        public UITextFieldChange ShouldChangeCharacters { get; set; }

        public event EventHandler Started;
        public event EventHandler Ended;

        public override bool CanBecomeFirstResponder { get { return Enabled; } }

        public override bool BecomeFirstResponder()
        {
            if (IsFirstResponder) return true;
            if (!CanBecomeFirstResponder || (ShouldBeginEditing != null && !ShouldBeginEditing(this))) return false;
            base.BecomeFirstResponder();
            UIKeyboard.Show();
            if (Started != null) Started(this, EventArgs.Empty);
            SendActionForControlEvents(UIControlEvent.EditingDidBegin);
            return true;
        }

        public override bool ResignFirstResponder()
        {
            if (!IsFirstResponder) return true;
            if (ShouldEndEditing != null && !ShouldEndEditing(this)) return false;
            base.ResignFirstResponder();
            UIKeyboard.Hide();
            if (Ended != null) Ended(this, EventArgs.Empty);
            SendActionForControlEvents(UIControlEvent.EditingDidEnd);
            return true;
        }

        public virtual void InsertText(string text)
        {
            if (text == "\n")
            {
                if (ShouldReturn == null || ShouldReturn(this))
                    SendActionForControlEvents(UIControlEvent.EditingDidEndOnExit);
                return;
            }
            var current = Text ?? string.Empty;
            if (ShouldChangeCharacters != null && !ShouldChangeCharacters(this, new NSRange(current.Length, 0), text)) return;
            Text = current + text;
            SendActionForControlEvents(UIControlEvent.EditingChanged);
        }
    }

    [Register("UITextView")]
    public class UITextView : UIScrollView, IUITextInputTraits
    {
        public UITextView() { }
        public UITextView(CGRect frame) : base(frame) { }
        public UITextView(NSObjectFlag t) : base(t) { }
        public UITextView(IntPtr handle) : base(handle) { }
        public UITextView(NSCoder coder) : base(coder) { }

        private string text = string.Empty;
        public virtual string Text { get { return text; } set { text = value ?? string.Empty; } }
        public virtual NSAttributedString AttributedText { get; set; }
        public virtual UIFont Font { get; set; } = UIFont.SystemFontOfSize(12);
        public virtual UIColor TextColor { get; set; } = UIColor.Black;
        public virtual UITextAlignment TextAlignment { get; set; }
        private NSRange selectedRange;
        private NSTextContainer textContainer;

        public virtual NSRange SelectedRange
        {
            get { return selectedRange; }
            set
            {
                var changed = value.Location != selectedRange.Location || value.Length != selectedRange.Length;
                selectedRange = value;
                if (changed && SelectionChanged != null) SelectionChanged(this, EventArgs.Empty);
            }
        }

        public virtual NSTextContainer TextContainer { get { return textContainer ?? (textContainer = new NSTextContainer(this)); } }
        public virtual NSLayoutManager LayoutManager { get { return TextContainer.LayoutManager; } }
        public virtual UIEdgeInsets TextContainerInset { get; set; }

        // The content grows with the text laid out in the text view's width (at least one line).
        public override CGSize ContentSize
        {
            get { var inset = TextContainerInset; return new CGSize(Frame.Width, TextSize.Measure((Text ?? string.Empty) + " ", Font, Frame.Width - inset.Left - inset.Right).Height + inset.Top + inset.Bottom); }
            set { base.ContentSize = value; }
        }
        public virtual bool Editable { get; set; } = true;
        public virtual UIView InputView { get; set; }
        public virtual UIView InputAccessoryView { get; set; }
        public virtual UIKeyboardType KeyboardType { get; set; }
        public virtual UIReturnKeyType ReturnKeyType { get; set; }
        public virtual UITextAutocorrectionType AutocorrectionType { get; set; }
        public virtual UITextAutocapitalizationType AutocapitalizationType { get; set; }
        public virtual bool SecureTextEntry { get; set; }

        public UITextViewCondition ShouldBeginEditing { get; set; }
        public UITextViewCondition ShouldEndEditing { get; set; }
        public UITextViewChange ShouldChangeText { get; set; }

        public event EventHandler Started;
        public event EventHandler Ended;
        public event EventHandler Changed;
        public event EventHandler SelectionChanged;

        // Scrolls so that the lines up to the end of the range are in view.
        public virtual void ScrollRangeToVisible(NSRange range)
        {
            var end = (int)Math.Min((long)(range.Location + range.Length), (Text ?? string.Empty).Length);
            var height = TextSize.Measure((Text ?? string.Empty).Substring(0, end) + " ", Font, Frame.Width - TextContainerInset.Left - TextContainerInset.Right).Height + TextContainerInset.Top;
            ScrollRectToVisible(new CGRect(0, height - Font.LineHeight, 1, Font.LineHeight), false);
        }

        public override bool CanBecomeFirstResponder { get { return true; } }

        public override bool BecomeFirstResponder()
        {
            if (IsFirstResponder) return true;
            if (!CanBecomeFirstResponder || (ShouldBeginEditing != null && !ShouldBeginEditing(this))) return false;
            base.BecomeFirstResponder();
            UIKeyboard.Show();
            if (Started != null) Started(this, EventArgs.Empty);
            return true;
        }

        public override bool ResignFirstResponder()
        {
            if (!IsFirstResponder) return true;
            if (ShouldEndEditing != null && !ShouldEndEditing(this)) return false;
            base.ResignFirstResponder();
            UIKeyboard.Hide();
            if (Ended != null) Ended(this, EventArgs.Empty);
            return true;
        }

        public virtual void InsertText(string text)
        {
            if (!Editable) return;
            var current = Text ?? string.Empty;
            if (ShouldChangeText != null && !ShouldChangeText(this, new NSRange(current.Length, 0), text)) return;
            Text = current + text;
            SelectedRange = new NSRange(Text.Length, 0);
            if (Changed != null) Changed(this, EventArgs.Empty);
        }

        public override CGSize SizeThatFits(CGSize size) { var text = TextSize.Measure(Text, Font, size.Width); return new CGSize(size.Width, text.Height + 16); }
    }
}
