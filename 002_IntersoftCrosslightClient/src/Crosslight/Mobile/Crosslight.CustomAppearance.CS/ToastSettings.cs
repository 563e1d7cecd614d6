using Intersoft.Crosslight.Drawing;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// Represents settings for the toast message, like margins reepcetively from top, right, bottom and left, corner radius, decorating colors etc.
    /// </summary>
    public class ToastSettings
    {
        /// <summary>
        /// Initializes a new instance of the ToastSettings class.
        /// </summary>
        public ToastSettings()
        {
            MaxWidth = 0.8f;
            MaxHeight = 0.8f;
            HorizontalPadding = VerticalPadding = 10.0f;
            HorizontalMargin = VerticalMargin = 10.0f;
            CornerRadius = 6.0f;
            MaxTitleLines = 0;
            MaxMessageLines = 0;
            Opacity = 0.8f;
            FontSize = 16;
            ShadowOpacity = 0.8f;
            ShadowRadius = 4.0f;
            ShadowOffsetX = 4.0f;
            ShadowOffsetY = 4.0f;
            ShadowEnabled = true;
            AnimationDuration = 0.2;
            OverlayEnabled = false;
            OverlayBackground = Colors.Black;
            OverlayOpacity = 0.5f;
            DisplayDuration = 3.5;
            Gravity = ToastGravity.Bottom;

            ImageWidth = 80;
            ImageHeight = 80;
        }

        /// <summary>
        /// Initializes a new instance of the ToastSettings class.
        /// </summary>
        /// <param name="view"></param>
        public ToastSettings(object view) : this()
        {
            Owner = view;
        }

        /// <summary>
        /// Represents the maximum width of the toast view. The value must be in the range of 10% to 100% of the total screen width.
        /// </summary>
        public float MaxWidth { get; set; }

        /// <summary>
        /// Represents the maximum height of the toast view. The value must be in the range of 10% to 100% of the total screen height.
        /// </summary>
        public float MaxHeight { get; set; }

        /// <summary>
        /// Represents the horizontal padding inside toast view. The value must be in the range of 0 to 50.
        /// </summary>
        public float HorizontalPadding { get; set; }

        /// <summary>
        /// Represents the vertical padding inside toast view. The value must be in the range of 0 to 50.
        /// </summary>
        public float VerticalPadding { get; set; }

        /// <summary>
        /// Represents the horizontal margin of the toast view which is the distance with its owner. The value must be in the range of 0 to 50.
        /// </summary>
        public float HorizontalMargin { get; set; }

        /// <summary>
        /// Represents the vertical margin of the toast view which is the distance with its owner. The value must be in the range of 0 to 50.
        /// </summary>
        public float VerticalMargin { get; set; }

        /// <summary>
        /// Represents the corner radius of the toast view . The value must be in the range of 0 to 20.
        /// </summary>
        public float CornerRadius { get; set; }

        /// <summary>
        /// Represents the opacity of the toast view. The obacity value range is 0 to 1.
        /// </summary>
        public float Opacity { get; set; }

        /// <summary>
        /// Represents the fonts size in toast view.For android,the font size will not be less than 12.
        /// </summary>
        public float FontSize { get; set; }

        /// <summary>
        /// Represents the maximum line number of title displayed info.If the title line number is larger than this value,the title info will be cut off.
        /// </summary>
        public int MaxTitleLines { get; set; }

        /// <summary>
        /// Represents the maximum line number of message displayed info.If the message line number is larger than this value,the message info will be cut off.
        /// </summary>
        public int MaxMessageLines { get; set; }

        /// <summary>
        /// Represents the duration for the toast fade in and out animation. The default value is 0.2 seconds.
        /// </summary>
        public double AnimationDuration { get; set; }

        /// <summary>
        /// Represents the overall apearance of the toast view.
        /// </summary>
        public ToastAppearance Appearance { get; set; }

        /// <summary>
        /// A value indicating whether an overlay of toast view is used. The overlay is a rectangle covering controls on the page and works as a mask.
        /// The default value is false.
        /// </summary>
        public bool OverlayEnabled { get; set; }

        /// <summary>
        /// Represents the color of the overlay used to mask controls on a page.
        /// The default value is black.
        /// </summary>
        public Color OverlayBackground { get; set; }

        /// <summary>
        /// Represents the opacity of the overlay used to mask controls on a page.
        /// The obacity value range is 0 to 1.
        /// </summary>
        public float OverlayOpacity { get; set; }

        /// <summary>
        /// Represents the opacity of the shadow of toast view. The obacity value range is 0 to 1.
        /// </summary>
        public float ShadowOpacity { get; set; }

        /// <summary>
        /// Represents the radius of the shadow of toast view.
        /// </summary>
        public float ShadowRadius { get; set; }

        /// <summary>
        /// Represents the shadow's offset on the form axis x of the toast view.
        /// </summary>
        public float ShadowOffsetX { get; set; }

        /// <summary>
        /// Represents the shadow's offset on the form axis y of the toast view.
        /// </summary>
        public float ShadowOffsetY { get; set; }

        /// <summary>
        /// A value indicating whether shadow of the toast view is enabled. 
        /// </summary>
        public bool ShadowEnabled { get; set; }

        /// <summary>
        /// Represents the duration of how long the toast would be displayed on the page.
        /// </summary>
        public double DisplayDuration { get; set; }

        /// <summary>
        /// Represents the position of the toast view.
        /// </summary>
        public ToastGravity Gravity { get; set; }

        /// <summary>
        /// Represents the width of the image view.
        /// </summary>
        public float ImageWidth { get; set; }

        /// <summary>
        /// Represents the height of the image view.
        /// </summary>
        public float ImageHeight { get; set; }

        /// <summary>
        /// Represents the owner of the toast view, maybe a view model or a page as you like.
        /// </summary>
        public object Owner { get; set; }
    }
}
