/*
 * Holds the options a drawer navigation controller reads, as plain get/set properties with
 * defaults set in the constructor. The only property with side effects is StatusBarTransitionMode.
 * Its setter fills the left, center and right status-bar colors and content styles for the Simple
 * and TranslucentBlur modes. Because the constructor assigns that mode, those presets exist from
 * construction. Later writes to the individual color or style properties override them until the
 * mode is set again.
 */
using CoreGraphics;
using UIKit;
namespace Intersoft.Crosslight.iOS
{
	public class DrawerSettings
	{
		private StatusBarTransitionMode statusBarTransitionMode;
		private string backgroundImage;
		private bool backgroundLandscapeSupported;
		private bool centerBackgroundBlurEnabled;
		private bool shadowEnabled;
		private bool autoDetectChildStatusBarStyle;
		private bool internalOption;
		private bool hideStatusBar;
		private bool enableFadingAnimation;
		private float drawerWidth;
		private float shadowOpacity;
		private float shadowOffsetX;
		private float shadowOffsetY;
		private float shadowRadius;
		private float navigationBarCornerRadius;
		private float flickVelocity;
		private UIColor shadowColor;
		private UIColor navigationBarTintColor;
		private UIColor navigationBarColor;
		private UITextAttributes navigationBarTitleAttributes;
		private bool enablePanGesture;
		private bool disablePanGestureInChildViewController;
		private bool staysOpen;
		private bool autoSynchronizeSelection;
		private bool enableStatusBarTransition;
		private UIColor leftStatusBarColor;
		private UIColor centerStatusBarColor;
		private UIColor rightStatusBarColor;
		private StatusBarContentStyle leftStatusBarContentStyle;
		private StatusBarContentStyle centerStatusBarContentStyle;
		private StatusBarContentStyle rightStatusBarContentStyle;
		private DrawerAnimationKind drawerAnimation;
		private float slideParallaxVelocity;
		private float scaleVelocity;
		private bool internalSecondaryOption;
		/// <summary>
		/// Defaults to TranslucentBlur's sibling TranslucentBlack, a mode the setter has no preset
		/// for, so the six status-bar colors stay null and the content styles keep the enum's
		/// default value.
		/// </summary>
		public DrawerSettings() : this(Intersoft.Crosslight.iOS.StatusBarTransitionMode.TranslucentBlack)
		{
		}

		/// <summary>
		/// Properties not assigned here keep C# defaults: false for flags such as StaysOpen,
		/// HideStatusBar and AutoSynchronizeSelection, 0 for NavigationBarCornerRadius, and null
		/// for the navigation bar colors, title attributes and BackgroundImage.
		/// </summary>
		public DrawerSettings(StatusBarTransitionMode transitionMode)
		{
			DrawerWidth = 280f;
			ShadowEnabled = true;
			ShadowRadius = 4f;
			ShadowOffsetX = 2f;
			ShadowOffsetY = 0f;
			ShadowOpacity = 0.5f;
			ShadowColor = UIColor.Black;
			FlickVelocity = 500f;
			EnablePanGesture = true;
			EnableStatusBarTransition = true;
			// Assigned through the property rather than the field, so the preset colors and styles
			// for the chosen mode are applied here.
			StatusBarTransitionMode = transitionMode;
			DisablePanGestureInChildViewController = true;
			SlideParallaxVelocity = 0.25f;
			ScaleVelocity = 0.25f;
		}

		/// <summary>
		/// Setting the mode to Simple or TranslucentBlur overwrites any colors or styles assigned
		/// earlier; other modes leave them untouched.
		/// </summary>
		public StatusBarTransitionMode StatusBarTransitionMode
		{
			get { return statusBarTransitionMode; }
			set
			{
				statusBarTransitionMode = value;
				// Simple: black left and right bars with light content around a clear center with
				// dark content.
				if ((statusBarTransitionMode == Intersoft.Crosslight.iOS.StatusBarTransitionMode.Simple)) {
					LeftStatusBarColor = UIColor.Black;
					CenterStatusBarColor = UIColor.Clear;
					RightStatusBarColor = UIColor.Black;
					LeftStatusBarContentStyle = StatusBarContentStyle.Light;
					CenterStatusBarContentStyle = StatusBarContentStyle.Dark;
					RightStatusBarContentStyle = StatusBarContentStyle.Light;
				} else if ((statusBarTransitionMode == Intersoft.Crosslight.iOS.StatusBarTransitionMode.TranslucentBlur)) {
					// TranslucentBlur: the chained assignment makes all three bars clear, each
					// with dark content.
					LeftStatusBarColor = CenterStatusBarColor = RightStatusBarColor = UIColor.Clear;
					LeftStatusBarContentStyle = StatusBarContentStyle.Dark;
					CenterStatusBarContentStyle = StatusBarContentStyle.Dark;
					RightStatusBarContentStyle = StatusBarContentStyle.Dark;
				}
			}
		}

		public string BackgroundImage
		{
			get { return backgroundImage; }
			set { backgroundImage = value; }
		}

		public bool BackgroundLandscapeSupported
		{
			get { return backgroundLandscapeSupported; }
			set { backgroundLandscapeSupported = value; }
		}

		public bool CenterBackgroundBlurEnabled
		{
			get { return centerBackgroundBlurEnabled; }
			set { centerBackgroundBlurEnabled = value; }
		}

		public bool ShadowEnabled
		{
			get { return shadowEnabled; }
			set { shadowEnabled = value; }
		}

		public bool AutoDetectChildStatusBarStyle
		{
			get { return autoDetectChildStatusBarStyle; }
			set { autoDetectChildStatusBarStyle = value; }
		}

		internal bool InternalOption
		{
			get { return internalOption; }
			set { internalOption = value; }
		}

		public bool HideStatusBar
		{
			get { return hideStatusBar; }
			set { hideStatusBar = value; }
		}

		public bool EnableFadingAnimation
		{
			get { return enableFadingAnimation; }
			set { enableFadingAnimation = value; }
		}

		/// <summary>
		/// 280 by default; the value is stored as given, so any float, zero or negative included,
		/// is accepted.
		/// </summary>
		public float DrawerWidth
		{
			get { return drawerWidth; }
			set { drawerWidth = value; }
		}

		public float ShadowOpacity
		{
			get { return shadowOpacity; }
			set { shadowOpacity = value; }
		}

		public float ShadowOffsetX
		{
			get { return shadowOffsetX; }
			set { shadowOffsetX = value; }
		}

		public float ShadowOffsetY
		{
			get { return shadowOffsetY; }
			set { shadowOffsetY = value; }
		}

		public float ShadowRadius
		{
			get { return shadowRadius; }
			set { shadowRadius = value; }
		}

		public float NavigationBarCornerRadius
		{
			get { return navigationBarCornerRadius; }
			set { navigationBarCornerRadius = value; }
		}

		/// <summary>
		/// 500 by default, stored as given.
		/// </summary>
		public float FlickVelocity
		{
			get { return flickVelocity; }
			set { flickVelocity = value; }
		}

		public UIColor ShadowColor
		{
			get { return shadowColor; }
			set { shadowColor = value; }
		}

		public UIColor NavigationBarTintColor
		{
			get { return navigationBarTintColor; }
			set { navigationBarTintColor = value; }
		}

		public UIColor NavigationBarColor
		{
			get { return navigationBarColor; }
			set { navigationBarColor = value; }
		}

		public UITextAttributes NavigationBarTitleAttributes
		{
			get { return navigationBarTitleAttributes; }
			set { navigationBarTitleAttributes = value; }
		}

		public bool EnablePanGesture
		{
			get { return enablePanGesture; }
			set { enablePanGesture = value; }
		}

		/// <summary>
		/// True by default; DrawerPanGestureRecognizerDelegate reads it to refuse or cancel the pan
		/// while the center navigation controller shows anything past its first view controller.
		/// </summary>
		public bool DisablePanGestureInChildViewController
		{
			get { return disablePanGestureInChildViewController; }
			set { disablePanGestureInChildViewController = value; }
		}

		public bool StaysOpen
		{
			get { return staysOpen; }
			set { staysOpen = value; }
		}

		public bool AutoSynchronizeSelection
		{
			get { return autoSynchronizeSelection; }
			set { autoSynchronizeSelection = value; }
		}

		public bool EnableStatusBarTransition
		{
			get { return enableStatusBarTransition; }
			set { enableStatusBarTransition = value; }
		}

		/// <summary>
		/// Preset by the StatusBarTransitionMode setter for Simple and TranslucentBlur; a value set
		/// here lasts until the mode is assigned again.
		/// </summary>
		public UIColor LeftStatusBarColor
		{
			get { return leftStatusBarColor; }
			set { leftStatusBarColor = value; }
		}

		public UIColor CenterStatusBarColor
		{
			get { return centerStatusBarColor; }
			set { centerStatusBarColor = value; }
		}

		public UIColor RightStatusBarColor
		{
			get { return rightStatusBarColor; }
			set { rightStatusBarColor = value; }
		}

		/// <summary>
		/// Like the colors, the three content styles are preset by the mode setter and overwritten
		/// whenever the mode is set again.
		/// </summary>
		public StatusBarContentStyle LeftStatusBarContentStyle
		{
			get { return leftStatusBarContentStyle; }
			set { leftStatusBarContentStyle = value; }
		}

		public StatusBarContentStyle CenterStatusBarContentStyle
		{
			get { return centerStatusBarContentStyle; }
			set { centerStatusBarContentStyle = value; }
		}

		public StatusBarContentStyle RightStatusBarContentStyle
		{
			get { return rightStatusBarContentStyle; }
			set { rightStatusBarContentStyle = value; }
		}

		public DrawerAnimationKind DrawerAnimation
		{
			get { return drawerAnimation; }
			set { drawerAnimation = value; }
		}

		public float SlideParallaxVelocity
		{
			get { return slideParallaxVelocity; }
			set { slideParallaxVelocity = value; }
		}

		public float ScaleVelocity
		{
			get { return scaleVelocity; }
			set { scaleVelocity = value; }
		}

		internal bool InternalSecondaryOption
		{
			get { return internalSecondaryOption; }
			set { internalSecondaryOption = value; }
		}
	}
}
