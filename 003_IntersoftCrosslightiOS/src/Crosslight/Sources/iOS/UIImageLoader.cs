/*
 * Resolves the image of a list item and formats the image views that show it. GetImage reads the
 * value at the item's image member path and hands it to GetImageFromSource, which decodes byte
 * arrays, loads bundle images by name, and for strings containing "://" starts LoadAsync while
 * returning the placeholder. pendingUrls records the last URL requested for each image view, so a
 * download that finishes after the view was given another image is dropped. FormatImageView
 * applies the corner radius and size from the image settings.
 */
using System;
using System.Runtime.CompilerServices;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// Gets the image of a list item from its image member: image bytes, a bundle image name, or a URL
    /// loaded through the image loader service; and formats the image views by the image settings.
    /// </summary>
    internal class UIImageLoader
    {
        private readonly ItemBindingDescription bindingDescription;
        private readonly BasicImageLoaderSettings loaderSettings;
        private readonly ImageSettings imageSettings;
        /// <summary>
        /// A ConditionalWeakTable keeps no image view alive just because a load was requested for
        /// it.
        /// </summary>
        private readonly ConditionalWeakTable<UIImageView, string> pendingUrls = new ConditionalWeakTable<UIImageView, string>();

        public UIImageLoader(ItemBindingDescription bindingDescription, BasicImageLoaderSettings loaderSettings, ImageSettings imageSettings)
        {
            // A missing description is replaced so that SetImageMemberPath and GetImage can use it
            // without a null check.
            this.bindingDescription = bindingDescription ?? new ItemBindingDescription();
            this.loaderSettings = loaderSettings;
            this.imageSettings = imageSettings;
        }

        public void SetImageMemberPath(string imageMemberPath)
        {
            bindingDescription.ImageMemberPath = imageMemberPath;
        }

        public UIImage GetImage(UIImageView imageView, object item)
        {
            if (item == null || string.IsNullOrEmpty(bindingDescription.ImageMemberPath))
                return null;

            return GetImageFromSource(imageView, item.GetPropertyPathValue(bindingDescription.ImageMemberPath), null);
        }

        public UIImage GetImageFromSource(UIImageView imageView, object source, string placeholder)
        {
            // Removing the pending URL first means any earlier download for this view will not
            // overwrite the image chosen now.
            if (imageView != null)
                pendingUrls.Remove(imageView);
            if (source is byte[])
                return UIImage.LoadFromData(NSData.FromArray((byte[])source));

            var imageSource = source as string;

            if (string.IsNullOrEmpty(imageSource))
                return string.IsNullOrEmpty(placeholder) ? null : UIImage.FromBundle(placeholder);

            if (!imageSource.Contains("://"))
                return UIImage.FromBundle(imageSource);

            LoadAsync(imageView, imageSource, placeholder);

            return string.IsNullOrEmpty(placeholder) ? null : UIImage.FromBundle(placeholder);
        }

        public void FormatImageView(UIImageView imageView)
        {
            if (imageSettings == null || imageView == null)
                return;

            if (imageSettings.CornerRadius > 0)
            {
                imageView.Layer.CornerRadius = imageSettings.CornerRadius;
                // Without MasksToBounds the image would draw past the rounded corners.
                imageView.Layer.MasksToBounds = true;
            }

            if (!imageSettings.ImageSize.IsEmpty)
                imageView.Frame = new CoreGraphics.CGRect(imageView.Frame.Location, imageSettings.ImageSize);
        }

        private async void LoadAsync(UIImageView imageView, string url, string placeholder)
        {
            var loader = ServiceProvider.GetService<IImageLoaderService>();

            // With no loader service or no view nothing downloads, and the placeholder stays.
            if (loader == null || imageView == null)
                return;

            // The URL is recorded before awaiting so that a later request for the same view
            // replaces it.
            pendingUrls.AddOrUpdate(imageView, url);

            var data = await loader.LoadImageAsync(url, placeholder, null, null, loaderSettings as ImageLoaderSettings);

            if (data != null)
                imageView.InvokeOnMainThread(() =>
                {
                    string current;
                    // The image is set only if the view still waits for this same URL.
                    if (pendingUrls.TryGetValue(imageView, out current) && current == url)
                        imageView.Image = UIImage.LoadFromData(NSData.FromArray(data));
                });
        }
    }
}
