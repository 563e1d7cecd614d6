// Stand-in for Apple's UIKit display views (UILabel, UIImageView, UIProgressView, UIActivityIndicatorView):
// they keep what they show.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    [Register("UILabel")]
    public class UILabel : UIView
    {
        public UILabel() { }
        public UILabel(CGRect frame) : base(frame) { }
        public UILabel(NSObjectFlag t) : base(t) { }
        public UILabel(IntPtr handle) : base(handle) { }
        public UILabel(NSCoder coder) : base(coder) { }

        private NSAttributedString attributedText;

        public virtual string Text { get { return attributedText != null ? attributedText.Value : null; } set { attributedText = value == null ? null : new NSAttributedString(value); } }
        public virtual NSAttributedString AttributedText { get { return attributedText; } set { attributedText = value; } }
        public virtual UIFont Font { get; set; } = UIFont.SystemFontOfSize(17);
        public virtual UIColor TextColor { get; set; } = UIColor.Black;
        public virtual UIColor ShadowColor { get; set; }
        public virtual CGSize ShadowOffset { get; set; }
        public virtual UITextAlignment TextAlignment { get; set; }
        public virtual UILineBreakMode LineBreakMode { get; set; } = UILineBreakMode.TailTruncation;
        public virtual nint Lines { get; set; } = 1;
        public virtual bool Enabled { get; set; } = true;
        public virtual bool Highlighted { get; set; }
        public virtual bool AdjustsFontSizeToFitWidth { get; set; }
        public virtual nfloat MinimumScaleFactor { get; set; }
        public virtual nfloat PreferredMaxLayoutWidth { get; set; }

        public override CGSize SizeThatFits(CGSize size) { return TextSize.Measure(Text, Font, Lines == 1 ? nfloat.MaxValue : size.Width); }
        public override CGSize IntrinsicContentSize { get { return SizeThatFits(new CGSize(PreferredMaxLayoutWidth > 0 ? PreferredMaxLayoutWidth : nfloat.MaxValue, nfloat.MaxValue)); } }
    }

    [Register("UIImageView")]
    public class UIImageView : UIView
    {
        public UIImageView() { UserInteractionEnabled = false; }
        public UIImageView(CGRect frame) : base(frame) { UserInteractionEnabled = false; }
        public UIImageView(UIImage image) : this() { Image = image; if (image != null) Frame = new CGRect(CGPoint.Empty, image.Size); }
        public UIImageView(IntPtr handle) : base(handle) { }
        public UIImageView(NSCoder coder) : base(coder) { }

        public virtual UIImage Image { get; set; }
        public virtual bool Highlighted { get; set; }
        public virtual bool IsAnimating { get; private set; }

        /// <summary>
        /// Only flips IsAnimating and shows no frames, since this stub has no AnimationImages,
        /// unlike UIKit, which cycles through those images.
        /// </summary>
        public virtual void StartAnimating() { IsAnimating = true; }
        public virtual void StopAnimating() { IsAnimating = false; }
        public override CGSize SizeThatFits(CGSize size) { return Image != null ? Image.Size : base.SizeThatFits(size); }
    }

    [Register("UIProgressView")]
    public class UIProgressView : UIView
    {
        private float progress;

        public UIProgressView() { }
        public UIProgressView(CGRect frame) : base(frame) { }
        public UIProgressView(UIProgressViewStyle style) { Style = style; }
        public UIProgressView(IntPtr handle) : base(handle) { }

        public virtual UIProgressViewStyle Style { get; set; }
        public virtual float Progress { get { return progress; } set { progress = Math.Max(0, Math.Min(1, value)); } }

        public virtual void SetProgress(float progress, bool animated) { Progress = progress; }
    }

    [Register("UIActivityIndicatorView")]
    public class UIActivityIndicatorView : UIView
    {
        public UIActivityIndicatorView() { }
        public UIActivityIndicatorView(CGRect frame) : base(frame) { }
        public UIActivityIndicatorView(UIActivityIndicatorViewStyle style) { ActivityIndicatorViewStyle = style; }
        public UIActivityIndicatorView(IntPtr handle) : base(handle) { }

        public virtual UIActivityIndicatorViewStyle ActivityIndicatorViewStyle { get; set; }
        public virtual UIColor Color { get; set; }
        public virtual bool HidesWhenStopped { get; set; } = true;
        public virtual bool IsAnimating { get; private set; }

        public virtual void StartAnimating() { IsAnimating = true; if (HidesWhenStopped) Hidden = false; }
        public virtual void StopAnimating() { IsAnimating = false; if (HidesWhenStopped) Hidden = true; }
    }

    // Text measurement without a renderer: an average glyph width of half the point size, lines of 1.2 times it.
    internal static class TextSize
    {
        public static CGSize Measure(string text, UIFont font, nfloat width)
        {
            if (string.IsNullOrEmpty(text)) return CGSize.Empty;
            var size = font != null ? font.PointSize : 17;
            nfloat lineWidth = 0, maxWidth = 0;
            var lines = 1;
            foreach (var ch in text)
            {
                if (ch == '\n' || lineWidth + size / 2 > width) { lines++; maxWidth = (nfloat)Math.Max((double)maxWidth, (double)lineWidth); lineWidth = 0; if (ch == '\n') continue; }
                lineWidth += size / 2;
            }
            return new CGSize((nfloat)Math.Ceiling((double)Math.Max((double)maxWidth, (double)lineWidth)), (nfloat)Math.Ceiling(lines * size * 1.2));
        }
    }
}
