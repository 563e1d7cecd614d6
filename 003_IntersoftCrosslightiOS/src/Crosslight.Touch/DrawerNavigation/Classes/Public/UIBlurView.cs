/*
 * Gives a view a blurred backdrop by inserting the layer of a private UIToolbar at the bottom of
 * its own layer stack and keeping that toolbar sized to the view's bounds. While blur is enabled,
 * BackgroundColor is redirected to the toolbar's bar tint. IsBlurEnabled adds or removes the
 * toolbar layer without recreating it.
 */
using System;
using System.Linq;
using Foundation;
using CoreAnimation;
using CoreGraphics;
using UIKit;
namespace Intersoft.Crosslight.iOS
{
	[global::Foundation.RegisterAttribute("UIBlurView")]
	public class UIBlurView : UIView
	{
		private UIToolbar toolbar;
		private UIColor blurTintColor;
		private CALayer blurLayer;
		private BlurBackgroundStyle blurBackgroundStyle;
		public UIBlurView() : this(CGRect.Empty)
		{
		}

		private bool isBlurEnabled = true;
		public UIBlurView(global::Foundation.NSCoder coder) : base(coder)
		{
			Initialize(CGRect.Empty);
		}

		public UIBlurView(global::System.IntPtr handle) : base(handle)
		{
			Initialize(CGRect.Empty);
		}

		public UIBlurView(global::Foundation.NSObjectFlag t) : base(t)
		{
			Initialize(CGRect.Empty);
		}

		public UIBlurView(CGRect frame) : base(frame)
		{
			Initialize(frame);
		}

		private void Initialize(CGRect frame)
		{
			this.toolbar = new UIToolbar(frame);
			this.blurLayer = this.toolbar.Layer;
			ClipsToBounds = true;
			// Index 0 puts the blur beneath every other sublayer, so subviews draw over it.
			Layer.InsertSublayer(this.blurLayer, 0);
		}

		public BlurBackgroundStyle BlurBackgroundStyle
		{
			get { return this.blurBackgroundStyle; }
			set
			{
				if ((this.toolbar != null)) {
					// The enum's default value maps to UIBarStyle.Default; every other value maps
					// to Black.
					this.toolbar.BarStyle = value == default(BlurBackgroundStyle) ? UIBarStyle.Default : UIBarStyle.Black;
				}
				
				this.blurBackgroundStyle = value;
			}
		}

		public bool IsBlurEnabled
		{
			get { return this.isBlurEnabled; }
			set
			{
				this.isBlurEnabled = value;
				if ((this.isBlurEnabled)) {
					if (Layer.Sublayers == null || !Layer.Sublayers.Contains(this.blurLayer)) {
						Layer.InsertSublayer(this.blurLayer, 0);
					}
					
				} else {
					if (Layer.Sublayers != null && Layer.Sublayers.Contains(this.blurLayer)) {
						this.blurLayer.RemoveFromSuperLayer();
					}
					
				}
				
			}
		}

		public UIColor BlurTintColor
		{
			get { return this.blurTintColor; }
			set
			{
				this.blurTintColor = value;
				if ((this.toolbar != null)) {
					// Assigning Clear when no bar tint was ever set returns early, leaving the bar
					// tint null and the style field unchanged.
					if (((value == UIColor.Clear) && (this.toolbar.BarTintColor == null))) {
						return;
					}
					
					this.toolbar.BarTintColor = value;
				}
				
				// Sets the field directly, so the toolbar's bar style is not touched.
				this.blurBackgroundStyle = Intersoft.Crosslight.iOS.BlurBackgroundStyle.TintColor;
			}
		}

		public override UIColor BackgroundColor
		{
			get { return base.BackgroundColor; }
			set
			{
				if (this.IsBlurEnabled) {
					this.BlurTintColor = value;
					return;
				}
				
				base.BackgroundColor = value;
			}
		}

		public override void LayoutSubviews()
		{
			base.LayoutSubviews();
			// Keeps the toolbar, and so the blur layer, matching the view's size on every layout
			// pass.
			this.toolbar.Frame = Bounds;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing) {
				if ((this.toolbar != null)) {
					this.toolbar.Dispose();
				}
				
				this.toolbar = null;
			}
			
			this.blurLayer = null;
		}
	}
}
