/*
 * Moves image data between bound properties and a UIImageView. The Image property carries raw
 * bytes and is read back as PNG. ImageSource takes either a bundle resource name or a URL that the
 * image loader service fetches asynchronously, and the placeholder is shown whenever either value
 * is null. A private loader delegate stores the running loader context on the view and clears it
 * on completion, so a later null ImageSource can cancel the pending load through that context's
 * token.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

using UIKit;
using Foundation;

namespace Intersoft.Crosslight.iOS
{
	public class UIImageViewBindingAdapter : ControlBindingAdapterBase<UIImageView>
	{
		/// <summary>
		/// Created on the first URL load and then reused for every later URL load made through this
		/// adapter instance.
		/// </summary>
		private InternalImageLoaderDelegate internalDelegate;

		public UIImageViewBindingAdapter()
		{
			AddSupportedProperty(BindableProperties.ImageProperty);
			AddSupportedProperty(BindableProperties.ImageSourceProperty);
			AddSupportedProperty(BindableProperties.ImagePlaceholderProperty);
			AddSupportedProperty(BindableProperties.ImageLoaderContextProperty);
			AddSupportedProperty(BindableProperties.ImageLoaderSettingsProperty);
		}

		public override object GetValue(UIImageView obj, BindableProperty property)
		{
			if (property == BindableProperties.ImageProperty)
			{
				// With no image this falls through to base.GetValue. Otherwise the image is
				// re-encoded as PNG, so the bytes returned can differ from the bytes that were
				// set.
				if (obj.Image != null)
				{
					byte[] bytes = null;
					using (NSData data = obj.Image.AsPNG())
					{
						bytes = new byte[data.Length];
						// Copies the native NSData buffer into a managed array sized from
						// data.Length, before the using block disposes the data.
						System.Runtime.InteropServices.Marshal.Copy(data.Bytes, bytes, 0, bytes.Length);
					}
					return bytes;
				}
			}

			return base.GetValue(obj, property);
		}

		/// <summary>
		/// The method is async void, so callers cannot await it and it returns at the first await.
		/// For URL sources both the image and base.SetValue are applied only after the download
		/// finishes. Any exception is logged rather than thrown.
		/// </summary>
		public override async void SetValue(UIImageView obj, BindableProperty property, object value)
		{
			try
			{
				if (property == BindableProperties.ImageProperty)
				{
					if (value == null)
					{
						string placeholder = obj.GetPropertyValue<string>(BindableProperties.ImagePlaceholderProperty);

						if (!string.IsNullOrEmpty(placeholder))
							obj.Image = UIImage.FromBundle(placeholder);
						else
							obj.Image = null;
					}
					else
					{
						// The value must be a byte array; any other type throws an
						// InvalidCastException, which the outer catch logs.
						obj.Image = UIImage.LoadFromData(NSData.FromArray((byte[])value));
					}
				}
				else if (property == BindableProperties.ImageSourceProperty)
				{
					if (value == null)
					{
						IImageLoaderContext context = obj.GetPropertyValue<IImageLoaderContext>(BindableProperties.ImageLoaderContextProperty);

						// A context is stored only while a load is running, so a null source
						// cancels that pending download before the placeholder is shown.
						if (context != null && context.CancellationToken != null)
							ServiceProvider.GetService<IImageLoaderService>().CancelLoad(context.CancellationToken);

						string placeholder = obj.GetPropertyValue<string>(BindableProperties.ImagePlaceholderProperty);
						if (!string.IsNullOrEmpty(placeholder))
							obj.Image = UIImage.FromBundle(placeholder);
						else
							obj.Image = null;
					}
					else
					{
						string imageSource = value.ToString();
						ImageLoaderSettings settings = obj.GetPropertyValue<ImageLoaderSettings>(BindableProperties.ImageLoaderSettingsProperty);

						if (imageSource.Contains("://"))
						{
							if (internalDelegate == null) internalDelegate = new InternalImageLoaderDelegate();
							try
							{
								// The view is passed as user data so the delegate can find it
								// again through context.UserData.
								byte[] imageData = await ServiceProvider.GetService<IImageLoaderService>().LoadImageAsync(
										 imageSource, null, obj, internalDelegate, settings, null);

								if (imageData != null) obj.Image = UIImage.LoadFromData(NSData.FromArray(imageData));
							}
							catch (Exception ex)
							{
								Logger.Error(this, "Image cannot be loaded", ex);
							}
						}
						else
						{
							UIImage image = UIImage.FromBundle(imageSource);
							if (image != null) 
							{
								obj.Image = image;
							}
							else
							{
								// A missing bundle image leaves the current image unchanged.
								Logger.Debug(this, "Invalid image {0}", imageSource);
							}
						}
					}
				}

				base.SetValue(obj, property, value);
			}
			catch (Exception ex)
			{
				Logger.Error(this, "Exception while loading the image", ex);
			}
		}

		/// <summary>
		/// Tracks the loader context on the target view across a load's lifetime.
		/// </summary>
		private class InternalImageLoaderDelegate : ImageLoaderDelegate
		{
			public override void Initializing(IImageLoaderContext context)
			{
				UIImageView imageView = context.UserData as UIImageView;
				if (imageView != null) imageView.SetPropertyValue(BindableProperties.ImageLoaderContextProperty, context);

				base.Initializing(context);
			}

			public override void Completed(IImageLoaderContext context, byte[] resultData)
			{
				UIImageView imageView = context.UserData as UIImageView;
				// Updates only views for which GetViewController returns non-null. When there are
				// no result bytes it falls back to the cached native image, then clears the stored
				// context so no load counts as pending.
				if (imageView != null && imageView.GetViewController() != null)
				{
					if (resultData != null)
						imageView.Image = UIImage.LoadFromData(NSData.FromArray(resultData));
					else if (context.Cache != null && context.Cache.NativeObject != null)
						imageView.Image = (UIImage)context.Cache.NativeObject;

                    imageView.SetPropertyValue(BindableProperties.ImageLoaderContextProperty, null);
				}
			}
		}
	}
}
