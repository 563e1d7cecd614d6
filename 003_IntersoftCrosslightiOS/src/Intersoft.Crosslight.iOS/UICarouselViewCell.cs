/*
 * Default carousel cell: an image view filling the cell plus a title label and a detail label
 * centred near its bottom edge. Binding code can look these views up by name through ValueForKey
 * under "ImageView", "TextLabel" and "DetailTextLabel". Only the handle constructor builds the
 * views, and on each layout pass the image takes the carousel's image content mode.
 */
using System;

using Foundation;
using UIKit;
using CoreGraphics;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// Represents the default cell that displays an item in a <see cref="UICarouselView"/>.
    /// </summary>
	public class UICarouselViewCell : UICollectionViewCell
    {
        UIImageView imageView;
        UILabel label;
        UILabel details;

        #region Construction

        public UICarouselViewCell()
        {
        }

        public UICarouselViewCell(IntPtr handle) : base(handle)
        {
            ConfigureView();
        }

        protected virtual void ConfigureView()
        {
            imageView = new UIImageView(new CGRect(0, 0, Bounds.Width, Bounds.Height));
            imageView.ContentMode = UIViewContentMode.ScaleAspectFill;            
            // Flexible width and height keep the image filling the cell when the cell is resized.
            imageView.AutoresizingMask = UIViewAutoresizing.FlexibleDimensions;
                
            // Frames use 30-point side margins; in a 320x400 cell the label sits at (30, 300, 260,
            // 30) and the details at (30, 320, 260, 30).
            label = new UILabel(new CGRect(30, Bounds.Height - 100, Bounds.Width - 60, 30));
            // A flexible top margin keeps the label at a fixed distance from the bottom edge as
            // the height changes.
            label.AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleTopMargin;
            label.TextAlignment = UITextAlignment.Center;
            label.Font = UIFont.SystemFontOfSize(14);

            details = new UILabel(new CGRect(30, Bounds.Height - 80, Bounds.Width - 60, 30));
            details.AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleTopMargin;
            details.TextAlignment = UITextAlignment.Center;
            details.Font = UIFont.SystemFontOfSize(12);
            details.TextColor = UIColor.DarkGray;

            ContentView.AddSubview(imageView);
            ContentView.AddSubview(label);
            ContentView.AddSubview(details);
        }

		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();

			// The parameterless constructor never calls ConfigureView, so imageView can be null
			// here.
			if (imageView != null) 
			{
                // Walks two levels up, from the cell to the collection view and then to its parent
                // carousel.
                var carousel = this.Superview.Superview as UICarouselView;

                imageView.ContentMode = carousel.ImageContentMode;
			}
		}

        #endregion

        public override NSObject ValueForKey(NSString key)
        {
            switch (key.ToString())
            {
                case "ImageView":
                    return imageView;

                case "TextLabel":
                    return label;

                case "DetailTextLabel":
                    return details;             
            }

            // Any other key falls back to the base key-value lookup.
            return base.ValueForKey(key);
        }
	}
}
