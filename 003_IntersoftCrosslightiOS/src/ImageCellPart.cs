/*
 * A form cell that shows an image bound to a view-model property and hands taps to an image picker
 * delegate. GetView builds the cell's view on first call and caches it: an optional frame image,
 * an image view tagged 1 and, if the cell is editable, either a caption label or a button tagged
 * 2. Later calls find these subviews by tag, so the tags must stay in step with GetView. Setting
 * ImageSource writes byte arrays back to the model, refreshes the image view and retitles the
 * button. GetResolvedImage turns null, byte arrays, bundle names or remote addresses into an
 * image.
 */
using System;
using System.Threading.Tasks;
using Foundation;
using Intersoft.Crosslight.Forms;
using UIKit;
using CoreGraphics;

namespace Intersoft.Crosslight.iOS.Views
{
	public class ImageCellPart : CompositeCellBase
	{
		/// <summary>
		/// Filled lazily by Delegate and reused by every later Activate call.
		/// </summary>
		private ImagePickerDelegate pickerDelegate;

		public ImageCellPart (IComponentView owner, PropertyDefinition property)
			: base (owner, property)
		{
		}

		private UIView mainView;

		private UIView View
		{
			get { return mainView; }
			set { mainView = value; }
		}

		public IViewModel ViewModel
		{
			get { return Owner.ViewModel; }
		}

		public object ImageSource
		{
			get
			{
				if (Owner.ViewModel.Item != null)
				{
					object value = Owner.ViewModel.Item.GetPropertyPathValue<object> (ValueBinding);

					// An empty string counts as no image, so GetResolvedImage shows the
					// placeholder instead of looking up a bundle image with an empty name.
					if (value is string && String.IsNullOrEmpty (value.ToString ()))
						value = null;

					return value;
				}
				else
					return null;
			}

			set
			{
				// GetView builds the view if it does not exist yet, so the image view tagged 1 is
				// always looked up in the cached view.
				var imgView = GetView ().ViewWithTag (1) as UIImageView;

				if (imgView != null)
				{
					this.SetImageSourceToModel (value);					
					imgView.Image = this.GetResolvedImage (value);
				}

				this.SynchronizeCaption (value);
			}
		}

		void SetImageSourceToModel (object value)
		{
			Type type = Owner.ViewModel.Item.GetType ().GetNestedPropertyType (this.ValueBinding.Path);

			// Only a byte[] property is written back; string properties that hold bundle names or
			// addresses are left unchanged.
			if (type == typeof (byte[]))
			{				
				Owner.ViewModel.Item.SetPropertyPathValue<object> (ValueBinding, value);				
			}
		}

		public virtual UIImage GetResolvedImage (object imageSource)
		{
			UIImage img = null;
			var imgAttr = Property.GetAttribute<ImageAttribute> ();

			// Checked in this order: null gives the placeholder, a byte array is decoded, and a
			// string is resolved below.
			if (imageSource == null)
			{
				if (imgAttr != null && !String.IsNullOrEmpty (imgAttr.Placeholder))
					img = UIImage.FromBundle (imgAttr.Placeholder);
			}
			else if (imageSource is byte[])
			{
				img = UIImage.LoadFromData (NSData.FromArray ((byte[])imageSource));
			}
			else if (imageSource is string)
			{
				Func<Task<byte[]>> loadImage = null;							
				string source = imageSource.ToString();

				// A source containing "://" is loaded in the background; img stays null here, so
				// the placeholder below is shown until the load finishes.
				if (source.Contains ("://"))
				{
					loadImage = async () =>
					{						
						return await GetService<IImageLoaderService> ().LoadImageAsync (source, imgAttr.Placeholder);
					};

					Task<byte[]> imageLoader = Task.Run<byte[]> (loadImage);					

					// The image comes when it is loaded; the placeholder is shown until then.
					imageLoader.ContinueWith (t =>
					{
						if (t.IsFaulted)
							Logger.Error (this, "Image cannot be loaded.", t.Exception);
						else if (t.Result != null)
							UIApplication.SharedApplication.InvokeOnMainThread (() =>
							{
								// The continuation runs later, so it finds the image view by tag
								// again, and it runs on the main thread because UIKit views must
								// be changed there.
								var imgView = GetView ().ViewWithTag (1) as UIImageView;

								if (imgView != null)
									imgView.Image = UIImage.LoadFromData (NSData.FromArray (t.Result));
							});
					});
				}
				else if (!String.IsNullOrEmpty (source))
					img = UIImage.FromBundle (source);

				// This also covers a bundle name for which FromBundle returns null.
				if (img == null)
				{
					if (imgAttr != null && !String.IsNullOrEmpty (imgAttr.Placeholder))
						img = UIImage.FromBundle (imgAttr.Placeholder);
				}
			}

			return img;
		}

		public virtual string GetString (string value, string resourceKey)
		{
			// A non-empty resource key wins over the literal caption.
			return String.IsNullOrEmpty (resourceKey) ? value : GetResourceString (resourceKey);
		}

		protected string GetResourceString (string key)
		{
			var viewModel = ViewModel as ISupportLocalization;

			// Without localization support the key itself is shown as the text.
			return viewModel != null ? viewModel.Resources.GetString (key) : key;
		}

		public override UIView GetView ()
		{
			if (this.View != null)
				return this.View;

			// The cell is 60 by 60 unless the attribute gives a positive width or height.
			var px = 60f;
			var py = 60f;
			var padding = 0f;
			var shadowHeight = 0f;
			var imgWidth = 0f;
			var imgHeight = 0f;
			var cont = !(ImageSource == null);
			var isNotReadonly = true;
			var isStatic = false;
			var isOS7 = Owner.GetViewController ().IsOS7 ();

			var v = new UIView ();
			// View is cached before the image is resolved, so a finished remote load and
			// SynchronizeCaption use this view and do not build a new one.
			this.View = v;

			UIImage img = this.GetResolvedImage (ImageSource);

			var imgAttr = Property.GetAttribute<ImageAttribute> ();
			var attrCntrl = Property.GetAttribute<EditableAttribute> ();

			if (attrCntrl != null)
			{
				if (!attrCntrl.AllowEdit)
					isNotReadonly = false;
			}

			if (imgAttr != null)
			{
				if (imgAttr.Width > 0)
					px = imgAttr.Width;
				if (imgAttr.Height > 0)
					py = imgAttr.Height;
				if (imgAttr.FramePadding > 0)
					padding = imgAttr.FramePadding;
				if (imgAttr.FrameShadowHeight > 0)
					shadowHeight = imgAttr.FrameShadowHeight;

				//Init frame when presented with user defined settings
				if (!String.IsNullOrEmpty (imgAttr.Frame) && !imgAttr.UseCircleMask)
				{
					var frame = new UIImageView (UIImage.FromBundle (imgAttr.Frame).Scale (new CGSize ((float)px, (float)py)));
					v.AddSubview (frame);
					isStatic = true;
				}
			}

			// Example: px 100, padding 5 and shadow 4 give an image area of 90 by 86.
			imgWidth = px - (padding * 2.0f);
			imgHeight = py - (padding * 2.0f) - shadowHeight;

			if (img != null)
				img = img.Scale (new CGSize ((float)imgWidth, (float)imgHeight));

			var imgView = new UIImageView (new CGRect ((float)padding, (float)padding, (float)imgWidth, (float)imgHeight));
			imgView.Image = img;
			imgView.Tag = 1; //To access image from outside

			if (imgAttr != null && imgAttr.UseCircleMask)
			{
				// A corner radius of half the width makes the image round when the width equals
				// the height.
				imgView.Layer.CornerRadius = (nfloat)Math.Abs (imgView.Bounds.Width / 2);
				imgView.Layer.BorderWidth = 0.5f;
				imgView.Layer.BorderColor = UIColor.LightGray.ColorWithAlpha (0.5f).CGColor;
				imgView.Layer.MasksToBounds = true;
			}

			v.AddSubview (imgView);

			//Gesture recognizer for the image
			var gesture = new UITapGestureRecognizer (() =>
			{
				Activate ();
			});

			if (isNotReadonly)
			{
				if (!isOS7)
				{
					if (cont)
					{
						// The label sits over the bottom 20 points of the image area, above the
						// padding and the shadow.
						UILabel CaptionLabel = new UILabel (new CGRect (padding, py - 20f - padding - (shadowHeight), imgWidth, 20));
						CaptionLabel.Text = GetString (imgAttr.EditCaption, imgAttr.EditCaptionKey);
						CaptionLabel.TextAlignment = UITextAlignment.Center;
						CaptionLabel.BackgroundColor = UIColor.Black.ColorWithAlpha (0.6f);
						CaptionLabel.TextColor = UIColor.White;
						CaptionLabel.ShadowColor = UIColor.Black;
						CaptionLabel.ShadowOffset = new CGSize (1, 1);
						CaptionLabel.Font = UIFont.BoldSystemFontOfSize (14);
						v.AddSubview (CaptionLabel);
					}
				}
				else
				{
					// Edit/Add caption for images
					UIButton btn = new UIButton (UIButtonType.RoundedRect);
					btn.Tag = 2;
					// The button sits below the image, so py grows by 20 further down and the
					// container frame includes it.
					btn.Frame = new CGRect (padding + 2, py - 8 + (isStatic ? 4 : 0), imgWidth, 20);
					btn.Font = UIFont.SystemFontOfSize (14);
					btn.HorizontalAlignment = UIControlContentHorizontalAlignment.Center;
					btn.TouchUpInside += (sender, e) => { Activate (); };
					v.AddSubview (btn);
					// This must come after the button is added, because SynchronizeCaption finds
					// the button by tag 2.
					this.SynchronizeCaption (ImageSource);
					py += 20;
				}
			}

			v.Frame = new CGRect (0, 0, (float)px, (float)py);
			v.BackgroundColor = UIColor.Clear;
			v.AddGestureRecognizer (gesture);

			return this.View;
		}

		void SynchronizeCaption (object newValue)
		{
			// Without a button (read-only cells, or the label layout) there is no caption to
			// update.
			var btn = this.View.ViewWithTag (2) as UIButton;

			if (btn != null)
			{
				var imgAttr = Property.GetAttribute<ImageAttribute> ();

				if (imgAttr == null)
					return;

				// A present value gets the edit caption and a missing one gets the add caption.
				if (newValue != null)
					btn.SetTitle (this.GetString (imgAttr.EditCaption, imgAttr.EditCaptionKey), UIControlState.Normal);
				else
					btn.SetTitle (this.GetString (imgAttr.AddCaption, imgAttr.AddCaptionKey), UIControlState.Normal);
			}
		}

		public ImagePickerDelegate Delegate
		{
			get
			{
				if (this.pickerDelegate == null)
				{
					// A delegate registered on the view controller is preferred; otherwise a new
					// one is created once and kept.
					ImagePickerDelegate imagePickerDelegate = Owner.ViewController.FindComponentDelegate<ImagePickerDelegate> ();

					if (imagePickerDelegate == null)					
						imagePickerDelegate = new ImagePickerDelegate ();					

					this.pickerDelegate = imagePickerDelegate;
				}

				return this.pickerDelegate;
			}
		}

		public override void Activate ()
		{
			Delegate.Activate (this, Property);
		}
	}
}
