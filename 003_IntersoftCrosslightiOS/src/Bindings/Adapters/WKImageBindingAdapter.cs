/*
 * Applies image values to WatchKit interface objects. Byte arrays and bundle resource names are
 * set directly, while names containing "://" are loaded asynchronously through the image loader
 * service. Every path ends in SetImage, which takes image settings from the adapter or else from
 * the object's table settings, reshapes the image when the size or corner radius call for it, and
 * assigns the result. The object's loader context property is shared state: the nested delegate
 * stores it when a load starts and clears it on completion, and SetValue reads it to cancel a
 * pending load.
 */
using System;
using System.Runtime.CompilerServices;
using CoreGraphics;
using Foundation;
using UIKit;
using WatchKit;

namespace Intersoft.Crosslight.iOS.Watch
{
    class WKImageAdapter
    {
        /// <summary>
        /// Created on the first remote load and reused for later loads through this adapter.
        /// </summary>
        private ImageLoaderDelegate imageLoaderDelegate;
        /// <summary>
        /// When null, SetImage falls back to the cell image settings of the object's table
        /// settings.
        /// </summary>
        private ImageSettings imageSettings;

        internal WKImageAdapter()
        { }

        internal WKImageAdapter(ImageSettings settings)
        {
            this.imageSettings = settings;
        }

        /// <summary>
        /// Uses the bundled image named by the object's placeholder property; with no name the
        /// image is cleared by passing null.
        /// </summary>
        private void SetPlaceholderImage(WKInterfaceObject obj)
        {
            string placeholder = obj.GetPropertyValue<string>(BindableProperties.ImagePlaceholderProperty);

            if (!string.IsNullOrEmpty(placeholder))
                SetImage(obj, UIImage.FromBundle(placeholder));
            else
                SetImage(obj, null);
        }

        /// <summary>
        /// Being async void, a failed remote load is caught and logged here rather than surfaced to
        /// the caller; properties other than the two image properties are ignored.
        /// </summary>
        internal async void SetValue(WKInterfaceObject obj, BindableProperty property, object value)
        {
            if (property == BindableProperties.ImageProperty)
            {
                // A non-null value must be a byte array; null shows the placeholder instead.
                if (value != null)
                    SetImage(obj, UIImage.LoadFromData(NSData.FromArray((byte[])value)));
                else
                    SetPlaceholderImage(obj);
            }
            else if (property == BindableProperties.ImageSourceProperty)
            {
                if (value == null)
                {
                    IImageLoaderContext context = obj.GetPropertyValue<IImageLoaderContext>(BindableProperties.ImageLoaderContextProperty);

                    // Cancels any load still pending for this object before showing the
                    // placeholder.
                    if (context != null && ((IResourceLoaderContext)context).CancellationToken != null)
                        ServiceProvider.GetService<IImageLoaderService>().CancelLoad(((IResourceLoaderContext)context).CancellationToken);

                    SetPlaceholderImage(obj);
                }
                else
                {
                    var resourceName = value.ToString();
                    var imageLoaderSettings = obj.GetPropertyValue<ImageLoaderSettings>(BindableProperties.ImageLoaderSettingsProperty);
                    IImageLoaderContext previousContext = obj.GetPropertyValue<IImageLoaderContext>(BindableProperties.ImageLoaderContextProperty);

                    if (previousContext != null && ((IResourceLoaderContext)previousContext).CancellationToken != null)
                        ServiceProvider.GetService<IImageLoaderService>().CancelLoad(((IResourceLoaderContext)previousContext).CancellationToken);

                    if (resourceName.Contains("://"))
                    {
                        if (this.imageLoaderDelegate == null)
                            this.imageLoaderDelegate = new LoaderDelegate(this);

                        try
                        {
                            // The placeholder stays visible while the load is awaited.
                            SetPlaceholderImage(obj);

                            // The object is passed as user data, which LoaderDelegate reads back
                            // in Initializing and Completed; a non-null buffer returned here is
                            // also applied directly.
                            var buffer = await ServiceProvider.GetService<IImageLoaderService>().LoadImageAsync(resourceName, null, obj, imageLoaderDelegate, imageLoaderSettings, null);

                            if (buffer != null)
                                SetImage(obj, UIImage.LoadFromData(NSData.FromArray(buffer)));
                        }
                        catch (Exception e)
                        {
                            Logger.Error(this, "Image cannot be loaded", e);
                        }
                    }
                    else
                    {
                        UIImage image = UIImage.FromBundle(resourceName);

                        if (image != null)
                            SetImage(obj, image);
                        else
                            Logger.Debug(this, "Invalid image {0}", resourceName);
                    }
                }
            }
        }

        /// <summary>
        /// Clips to a rounded rectangle of the given radius, so a radius of zero only redraws at
        /// the new size; a scale of 0 uses the device's screen scale.
        /// </summary>
        internal UIImage MakeCircle(UIImage image, CGSize imageSize, float radius)
        {
            UIGraphics.BeginImageContextWithOptions(imageSize, false, 0f);
            CGPoint point = CGPoint.Empty;
            CGSize size = imageSize;

            var rect = new CGRect(point, size);

            UIBezierPath circle = UIBezierPath.FromRoundedRect(rect, radius);

            circle.AddClip();
            image.Draw(rect);

            var circularImage = UIGraphics.GetImageFromCurrentImageContext();

            UIGraphics.EndImageContext();

            return circularImage;
        }

        internal void SetImage(WKInterfaceObject obj, UIImage image)
        {
            var imageSettings = this.imageSettings;

            if (imageSettings == null)
            {
                var tableSettings = obj.GetPropertyValue<WKTableViewSettings>(WKProperties.TableSettingsProperty);

                if (tableSettings != null)
                    imageSettings = tableSettings.CellImageSettings;
            }

            // For example, an ImageSize of 40x40 with radius 20 turns a 100x100 image into a 40x40
            // circle, while an empty ImageSize and zero radius leave it untouched.
            if (image != null && imageSettings != null)
            {
                var requestedSize = image.Size;

                if (!imageSettings.ImageSize.IsEmpty)
                    requestedSize = imageSettings.ImageSize;

                // Redraws only when the requested size differs from the image's own size or a
                // corner radius is set.
                if ((!requestedSize.IsEmpty && requestedSize.Equals(image.Size) == false) || imageSettings.CornerRadius != 0)
                    image = MakeCircle(image, requestedSize, imageSettings.CornerRadius);
            }

            // Interface objects that are neither buttons nor images receive nothing.
            if (obj is WKInterfaceButton)
            {
                ((WKInterfaceButton)obj).SetBackgroundImage(image);
            }
            else if (obj is WKInterfaceImage)
            {
                ((WKInterfaceImage)obj).SetImage(image);
            }
        }

        private class LoaderDelegate : ImageLoaderDelegate
        {
            private WKImageAdapter loader;

            internal LoaderDelegate(WKImageAdapter loader)
            {
                this.loader = loader;
            }

            public override void Initializing(IImageLoaderContext context)
            {
                base.Initializing(context);

                // Here UserData is used without a null check, unlike in Completed.
                var obj = context.UserData as WKInterfaceObject;

                obj.SetPropertyValue(BindableProperties.ImageLoaderContextProperty, context);
            }

            public override void Completed(IImageLoaderContext context, byte[] resultData)
            {
                var obj = context.UserData as WKInterfaceObject;

                // If the concerned object doesn't exist anymore, then quit...
                if (obj == null)
                    return;

                // Fresh result data takes precedence; otherwise a cached native image is used when
                // one exists.
                if (resultData != null)
                    loader.SetImage(obj, UIImage.LoadFromData(NSData.FromArray(resultData)));
                else if (context.Cache != null && context.Cache.NativeObject != null)
                    loader.SetImage(obj, (UIImage)context.Cache.NativeObject);

                // Clearing the context means a later SetValue finds no load to cancel.
                obj.SetPropertyValue(BindableProperties.ImageLoaderContextProperty, null);
            }
        }
    }
}
