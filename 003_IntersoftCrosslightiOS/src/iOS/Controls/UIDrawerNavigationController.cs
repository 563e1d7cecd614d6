/*
 * Hosts a side-drawer layout in which a center UINavigationController slides sideways to reveal
 * optional left and right drawer controllers, each built from the drawer view model's
 * LeftViewModel, CenterViewModel and RightViewModel. InitializeView runs InitializeSettings and
 * InitializeViewControllers before the base setup. OnViewInitialized then wraps the controllers in
 * container views and adds shadows, an optional status-bar overlay, a background image and the pan
 * gesture. No open flag is stored: open state is read from the center container's Frame.X, which
 * Open, Close, OnDragMenu and SetLocation move. View-model property changes, the list buttons and
 * taps on the center all route into Open, Close and ToggleDrawer, which keep the status bar,
 * drawer alpha and parallax offsets in step with that offset.
 */
using System;
using System.ComponentModel;
using UIKit;
using System.Collections.Generic;
using CoreGraphics;
using Intersoft.Crosslight;
using Intersoft.Crosslight.iOS;
using Foundation;
using CoreAnimation;

namespace Intersoft.Crosslight.iOS
{
	public class UIDrawerNavigationController<TDrawerViewModel> : UIViewController<TDrawerViewModel>, IDrawerNavigationController
		where TDrawerViewModel : class, IDrawerViewModel 
	{
		#region Fields

		/// <summary>
		/// Root of the center content. InitializeViewControllers sets it when a CenterViewModel
		/// yields a controller; otherwise the first SetContentViewController call creates it empty.
		/// </summary>
		UINavigationController centerViewController;
		UIViewController leftViewController;
		UIViewController rightViewController;
		UIBarButtonItem leftButtonItem;
		UIBarButtonItem rightButtonItem;
		/// <summary>
		/// Containers for the drawer and center controller views. Only center moves, and its
		/// Frame.X decides IsLeftOpen and IsRightOpen; rightView exists only when a right
		/// controller was present at view initialization.
		/// </summary>
		UIView leftView;
		UIView center;
		UIView rightView;
		/// <summary>
		/// Created only on iOS 7 or later when status bar transitions are enabled and the status
		/// bar is showing; the status bar routines skip their work while it is null.
		/// </summary>
		UIView statusBarView;
		/// <summary>
		/// Cached settings; InitializeSettings may replace the lazily created default with a
		/// subclass-supplied instance.
		/// </summary>
		DrawerSettings settings;
		/// <summary>
		/// Added to the center controller's view when a drawer finishes opening and removed on
		/// close, so a tap on the exposed center closes the drawer.
		/// </summary>
		UITapGestureRecognizer centerTapRecognizer;
		/// <summary>
		/// Set at the end of OnViewInitialized; until then, view model property changes are ignored
		/// because the containers they would move do not exist yet.
		/// </summary>
		bool isViewLoaded;
		/// <summary>
		/// True when the last pan ended in a flick; it shortens the following Open or Close
		/// animation and is reset in their completion handlers.
		/// </summary>
		bool openedWithGesture;
		/// <summary>
		/// Center X at the moment a pan began; every later translation in the same pan is added to
		/// this value rather than to the current frame.
		/// </summary>
		nfloat dragX;
		/// <summary>
		/// Navigation item from the last content change, used to detect a repeat selection of the
		/// same menu entry.
		/// </summary>
		NavigationItem lastNavItem;
		/// <summary>
		/// Style chosen while dragging by AnimateStatusBar; cleared when the pan ends so
		/// PreferredStatusBarStyle falls back to the computed open or closed style.
		/// </summary>
		UIStatusBarStyle? statusBarStyle;
		/// <summary>
		/// Status bar styles of presented child controllers, keyed by the hash code of the
		/// presenting chain's parent, so each is queried through reflection once.
		/// </summary>
		readonly Dictionary<int, UIStatusBarStyle> preferredStatusBarStyleChildren = new Dictionary<int, UIStatusBarStyle>();

		#endregion

		#region Public Instance Constructors

		public UIDrawerNavigationController()
		{

		}
		
		public UIDrawerNavigationController (IntPtr handle) : base (handle)
		{

		}

		public UIDrawerNavigationController (TDrawerViewModel viewModel) : base (viewModel)
		{

		}
		#endregion

		#region Public Instance Properties
		/// <summary>
		/// Top controller of the center navigation stack, or null before the center navigation
		/// controller exists.
		/// </summary>
		public UIViewController VisibleViewController
		{
			get {
				if (centerViewController == null)
				{
					return null;
				}
				
				return centerViewController.VisibleViewController;
			}
		}
		
		public UIViewController LeftViewController
		{
			get
			{
				return this.leftViewController;
			}
		}
		
		public UIViewController RightViewController
		{
			get
			{
				return this.rightViewController;
			}
		}
		
		public UINavigationController CenterViewController
		{
			get
			{
				return this.centerViewController;
			}
		}
		
		/// <summary>
		/// Created on first read with a three-line icon and Tag 1. Tag 1 marks the built-in button,
		/// which SynchronizeListButtons treats differently from a custom one.
		/// </summary>
		public UIBarButtonItem LeftButtonItem
		{
			get
			{
				if (this.leftButtonItem == null)
				{
					this.leftButtonItem = new UIBarButtonItem();
					this.leftButtonItem.Image = CreateListImage();
					this.leftButtonItem.Tag = 1;
					this.leftButtonItem.Clicked += LeftButton_Clicked;
				}
				
				return this.leftButtonItem;
			}
			
			// A custom button is hooked to toggle the left drawer only if a left controller exists
			// at the time of assignment.
			set
			{
				this.leftButtonItem = value;
				
				if (this.leftButtonItem != null && HasLeftViewController)
				{
					this.leftButtonItem.Clicked += LeftButton_Clicked;
				}
			}
		}
		
		/// <summary>
		/// Mirror of LeftButtonItem for the right drawer; the default item also gets Tag 1 and
		/// toggles the right side.
		/// </summary>
		public UIBarButtonItem RightButtonItem
		{
			get
			{
				if (this.rightButtonItem == null)
				{
					this.rightButtonItem = new UIBarButtonItem();
					this.rightButtonItem.Image = CreateListImage();
					this.rightButtonItem.Tag = 1;
					this.rightButtonItem.Clicked += RightButton_Clicked;
				}
				
				return this.rightButtonItem;
			}

			set
			{
				this.rightButtonItem = value;
				
				if (this.rightButtonItem != null && HasRightViewController)
				{
					this.rightButtonItem.Clicked += RightButton_Clicked;
				}
			}
		}

		/// <summary>
		/// Lazily creates a default instance flagged InternalOption, which lets InitializeSettings
		/// tell it apart from settings returned by an override.
		/// </summary>
		public virtual DrawerSettings DrawerSettings
		{
			get
			{
				if (this.settings == null)
				{
					this.settings = new DrawerSettings();
					this.settings.InternalOption = true;
				}
				
				return this.settings;
			}
		}

		public virtual UIView StatusBarView
		{
			get
			{
				return this.statusBarView;
			}
		}
		
		public bool HasRightViewController
		{
			get
			{
				return RightViewController != null;
			}
		}
		
		public bool HasLeftViewController
		{
			get
			{
				return LeftViewController != null;
			}
		}
		
		/// <summary>
		/// Derived from the center container's position on every read, so it changes during
		/// animations and drags as the frame moves.
		/// </summary>
		public bool IsOpen
		{
			get
			{
				return IsLeftOpen || IsRightOpen;
			}
		}
		
		public bool IsLeftOpen
		{
			get
			{
				return CheckIsOpen(DrawerSide.Left);
			}
		}
		
		public bool IsRightOpen
		{
			get
			{
				return CheckIsOpen(DrawerSide.Right);
			}
		}
		#endregion

		#region Public Instance Methods

		/// <summary>
		/// Only stores the reference; the animated flag is not used and no view is added or removed
		/// here.
		/// </summary>
		public virtual void SetLeftViewController(UIViewController viewController, bool animated)
		{
			this.leftViewController = viewController;
		}
		
		public virtual void SetRightViewController(UIViewController viewController, bool animated)
		{
			this.rightViewController = viewController;
		}
		
		/// <summary>
		/// Entry point for menu selections. If the new controller's view model has the same type as
		/// the visible one and the source is the same NavigationItem as last time, the content is
		/// kept and the drawer only closes, unless StaysOpen is set.
		/// </summary>
		public virtual void SetContentViewController(object source, UIViewController viewController, bool animated)
		{
			var sourceVm = GetViewModel(viewController);
			var visibleVm = GetViewModel(VisibleViewController);
			
			var navItemSource = source as NavigationItem;
			NavigationItem navItem = navItemSource;
			if ((sourceVm != null) && (visibleVm != null) && (sourceVm.GetType() == visibleVm.GetType()))
			{
				bool check = false;
				// A different NavigationItem, or a source that is not a NavigationItem, falls
				// through and replaces the content even when the view model types match.
				if (navItem != null && navItem == lastNavItem)
				{
					check = true;
				}
				
				if (check)
				{
					if (!settings.StaysOpen)
					{
						Close();
					}
					return;
				}
			}
			
			SetContentViewController(viewController, animated);
			
			if (navItem != null)
			{
				// The menu item's title is copied only when the new controller shows neither a
				// title nor a custom title view.
				if (string.IsNullOrEmpty(viewController.NavigationItem.Title))
				{
					if (viewController.NavigationItem.TitleView == null)
					{
						viewController.NavigationItem.Title = navItem.Title;
					}
				}
				
				this.lastNavItem = navItem;
			}
		}
		
		/// <summary>
		/// Replaces the whole center stack with a single root controller, then disposes the
		/// controllers it replaced.
		/// </summary>
		public virtual void SetContentViewController(UIViewController viewController, bool animated)
		{
			if (this.centerViewController == null)
			{
				this.centerViewController = new UINavigationController();
			}
			
			// The old stack is copied before SetViewControllers so the replaced controllers can
			// still be disposed after the navigation controller drops them.
			UIViewController[] oldViewControllers = null;
			int i;
			
			var oldView = CenterViewController;
			
			if (oldView.ViewControllers != null)
			{
				oldViewControllers = new UIViewController[oldView.ViewControllers.Length];
				oldView.ViewControllers.CopyTo(oldViewControllers, 0);
			}
			
			oldView.SetToolbarHidden(true, false);
			oldView.SetViewControllers(new UIViewController[] {viewController}, animated);
			
			// The list buttons have to be placed on the new root's navigation item, and the left
			// menu selection has to follow the new content.
			SynchronizeListButtons();
			SynchronizeSelection();
			
			if (!settings.StaysOpen)
			{
				Close();
			}
			
			
			// Disposal comes last, after the new controller is installed and the close animation
			// has started.
			for (i = 0; i < oldViewControllers.Length; i++)
			{
				UIViewController oldController = oldViewControllers[i];
				
				oldController.Dispose();
			}
		}
		#endregion

		#region Protected Instance Methods

		/// <summary>
		/// Settings and child controllers must exist before the base view setup, which leads into
		/// OnViewInitialized, where both are read.
		/// </summary>
		protected override void InitializeView()
		{
			InitializeSettings();
			InitializeViewControllers();
			
			base.InitializeView();
		}

		/// <summary>
		/// The drawer cannot build its children without a view model, so a missing one stops
		/// initialization here.
		/// </summary>
		protected override void InitializeViewModel()
		{
			base.InitializeViewModel();
			
			if (this.ViewModel == null)
			{
				throw new InvalidOperationException("ViewModel cannot be null.");
			}
		}
		
		/// <summary>
		/// AutoDispose is turned on so the controller releases itself, and the children in Dispose,
		/// when it goes away.
		/// </summary>
		protected virtual void InitializeSettings()
		{
			this.AutoDispose = true;
			// Null is possible only if a subclass overrides DrawerSettings to return null. An
			// override returning its own instance (InternalOption false) is adopted in place of
			// the lazy default.
			if (DrawerSettings == null)
			{
				this.settings = new DrawerSettings();
			}
			else if (!DrawerSettings.InternalOption)
			{
				this.settings = DrawerSettings;
			}
			
			// Before iOS 7 the navigation bar top corners are rounded with a fixed radius of 4;
			// MakeRoundCornerMask and CreateShadowView read this value.
			if (!this.IsOS7())
			{
				this.settings.NavigationBarCornerRadius = 4;
			}
		}
		
		/// <summary>
		/// Each non-null child view model is mapped to a view controller through
		/// CreateViewController. The center one is wrapped in a new navigation controller, and a
		/// null result leaves the center unset.
		/// </summary>
		protected virtual void InitializeViewControllers()
		{
			TDrawerViewModel viewModel = ViewModel;
			
			if (viewModel.LeftViewModel != null)
			{
				this.leftViewController = this.CreateViewController(ViewModel.LeftViewModel);
			}
			
			if (viewModel.CenterViewModel != null)
			{
				UIViewController centerViewController = this.CreateViewController(ViewModel.CenterViewModel);
				
				if (centerViewController != null)
				{
					this.centerViewController = new UINavigationController(centerViewController);
				}
			}
			
			if (viewModel.RightViewModel != null)
			{
				this.rightViewController = this.CreateViewController(ViewModel.RightViewModel);
			}
		}
		
		/// <summary>
		/// Drawer state is driven from the view model by property name, but only after the view
		/// hierarchy exists.
		/// </summary>
		protected override void OnViewModelPropertyChanged(PropertyChangedEventArgs e)
		{
			base.OnViewModelPropertyChanged(e);
			
			if (!this.isViewLoaded)
			{
				return;
			}
			
			// A change of OpenedDrawer only opens, and only while the view model reports open;
			// closing is left to the IsOpen branch.
			if (e.PropertyName == "OpenedDrawer")
			{
				if (ViewModel.IsOpen)
				{						
					this.Open(ViewModel.OpenedDrawer);
				}
			}
			else if (e.PropertyName == "IsOpen")
			{
				if (ViewModel.IsOpen)
				{						
					this.Open(ViewModel.OpenedDrawer);
				}
				else
				{
					Close();
				}
			}
			else if (e.PropertyName == "IsNavigated")
			{
				if (ViewModel.LeftViewModel != null)
				{
					RaiseNavigated(ViewModel.LeftViewModel);
				}
				
				if (ViewModel.CenterViewModel != null)
				{
					RaiseNavigated(ViewModel.CenterViewModel);
				}
				
				if (ViewModel.RightViewModel != null)
				{
					RaiseNavigated(ViewModel.RightViewModel);
				}
			}
		}
		
		/// <summary>
		/// Builds the container hierarchy. The subview order is rightView, leftView, center, then
		/// status bar, so the center covers both drawers and the status overlay sits above
		/// everything; the background goes beneath at index 0.
		/// </summary>
		protected override void OnViewInitialized()
		{
			base.OnViewInitialized();
			
			// Drawers are one point wider than DrawerWidth. With DrawerWidth 260 on a 320-wide
			// view, leftView spans 0 to 261 and rightView starts at 60.
			this.leftView = new UIView(new CGRect(0, 0, settings.DrawerWidth + 1, View.Bounds.Height));
			this.center = new UIView(new CGRect(0, 0, View.Bounds.Width, View.Bounds.Height));
			
			if (HasRightViewController)
			{
				this.rightView = new UIView(new CGRect(View.Bounds.Width - settings.DrawerWidth, 0, settings.DrawerWidth + 1, View.Bounds.Height))
				{
					BackgroundColor = UIColor.Clear,
					AutoresizingMask = UIViewAutoresizing.FlexibleLeftMargin,
				};
			}

			this.leftView.BackgroundColor = UIColor.Clear;
			this.leftView.AutoresizingMask = UIViewAutoresizing.FlexibleWidth |
				UIViewAutoresizing.FlexibleHeight;

			this.center.BackgroundColor = UIColor.Clear;
			this.center.AutoresizingMask = UIViewAutoresizing.FlexibleWidth |
				UIViewAutoresizing.FlexibleHeight;
			
			if (this.rightView != null)
			{
				if (RightViewController != null)
				{
					this.rightView.AddSubview(RightViewController.View);
					// Drawer containers start hidden; EnsureVisibleDrawer reveals the side about
					// to open and hides the other.
					this.rightView.Hidden = true;
					
					RightViewController.View.Frame = new CGRect(0, 0, settings.DrawerWidth + 1, View.Bounds.Height);
		
					AddChildViewController(RightViewController);
				}
					
				View.AddSubview(this.rightView);
			}
			
			if (LeftViewController != null)
			{
				this.leftView.AddSubview(LeftViewController.View);
				this.leftView.Hidden = true;
				LeftViewController.View.Frame = this.leftView.Frame;
				LeftViewController.View.AutoresizingMask = UIViewAutoresizing.FlexibleHeight;
				AddChildViewController(LeftViewController);
			}
			
			if (CenterViewController != null)
			{
				this.center.AddSubview(CenterViewController.View);
				AddChildViewController(CenterViewController);
				
				// Shadow views are inserted under the center controller's view inside the center
				// container, one per existing drawer side, so the shadow shows along the edge that
				// slides away.
				if (settings.ShadowEnabled)
				{
					if (LeftViewController != null)
					{
						var shadow = CreateShadowView(DrawerSide.Left);
						this.center.InsertSubviewBelow(shadow, CenterViewController.View);
					}
						
					if (HasRightViewController)
					{				
						var shadow = CreateShadowView(DrawerSide.Right);
						this.center.InsertSubviewBelow(shadow, CenterViewController.View);
					}
				}

				// Pre-iOS 7 systems get rounded navigation bar corners; on iOS 7 or later an
				// optional blur is placed behind the center content instead.
				if (!this.IsOS7())
				{
					MakeRoundCornerMask();
				}
				else if (settings.CenterBackgroundBlurEnabled)
				{
					this.center.InsertSubviewBelow(CreateBlurView(), CenterViewController.View);
				}
				
				if (settings.NavigationBarTintColor != null && CenterViewController != null)
				{
					CenterViewController.NavigationBar.TintColor = settings.NavigationBarTintColor;
				}
				
				if (settings.NavigationBarColor != null && CenterViewController != null)
				{
					CenterViewController.NavigationBar.BarTintColor = settings.NavigationBarColor;
				}
				
				if (settings.NavigationBarTitleAttributes != null && CenterViewController != null)
				{
					UITextAttributes textAttributes = settings.NavigationBarTitleAttributes;
					// Maps the settings' text attributes, including the shadow color and offset,
					// onto the navigation bar's title attributes.
					CenterViewController.NavigationBar.TitleTextAttributes = new UIStringAttributes()
					{
						ForegroundColor = textAttributes.TextColor,
						Font = textAttributes.Font,
						Shadow = new NSShadow()
						{
							ShadowColor = textAttributes.TextShadowColor,
							ShadowOffset = new CGSize(textAttributes.TextShadowOffset.Horizontal, textAttributes.TextShadowOffset.Vertical)
						}
					};
				}
			}
			
			View.AddSubview(this.leftView);
			View.AddSubview(this.center);
			
			//create status bar
			if (this.IsOS7() && settings.EnableStatusBarTransition && !UIApplication.SharedApplication.StatusBarHidden)
			{
				var frame = UIApplication.SharedApplication.StatusBarFrame;
				var orientation = UIApplication.SharedApplication.StatusBarOrientation;
				
				//this must be an old ios7 bug, ignore for iOS 8
				if (!this.IsOS8())
				{
					//weird but it returns portrait when landscape
					if (orientation == UIInterfaceOrientation.LandscapeLeft || orientation == UIInterfaceOrientation.LandscapeRight)
					{
						// On iOS 7 (not 8) in landscape the reported frame has width and height
						// swapped, so they are swapped back to get a bar across the top.
						frame = new CGRect(0, 0, frame.Height, frame.Width);
					}
				}
				
				if (settings.StatusBarTransitionMode == StatusBarTransitionMode.TranslucentBlur)
				{					
					if (this.IsOS8())
					{
						var effectStyle = UIBlurEffectStyle.Light;
						
						// A clear left color with dark content style selects a dark blur; every
						// other combination uses the light blur.
						if (this.settings.LeftStatusBarColor == UIColor.Clear && this.settings.LeftStatusBarContentStyle == StatusBarContentStyle.Dark)
						{
							effectStyle = UIBlurEffectStyle.Dark;
						}
						
						this.statusBarView = new UIVisualEffectView(UIBlurEffect.FromStyle(effectStyle))
						{
							Frame = frame,
						};
					}
					else
					{
						var view = new UIBlurView(frame);
						view.IsBlurEnabled = settings.StatusBarTransitionMode == StatusBarTransitionMode.TranslucentBlur;
						
						if (this.settings.LeftStatusBarColor == UIColor.Clear && this.settings.LeftStatusBarContentStyle == StatusBarContentStyle.Dark)
						{
							view.BlurBackgroundStyle = BlurBackgroundStyle.Dark;
						}
						
						this.statusBarView = view;
					}
				}
				else
				{
					this.statusBarView = new UIView(frame);
				}
					
				statusBarView.AutoresizingMask = UIViewAutoresizing.FlexibleWidth;
				View.AddSubview(this.statusBarView);
				// Applies the closed-state color and zero alpha straight away, because the drawer
				// starts closed.
				SynchronizeStatusBar();
			}
			
			if (!String.IsNullOrEmpty(settings.BackgroundImage))
			{
				View.BackgroundColor = UIColor.Clear;
				// Index 0 places the image behind the drawers and the center, visible through
				// their clear backgrounds.
				View.InsertSubview(this.CreateBackgroundView(), 0);
			}
			
			if (settings.EnablePanGesture)
			{
				// The recognizer reports pans on the whole view to OnDragMenu;
				// ShouldBeginPanGesture can veto them through IDrawerNavigationController.
				View.AddGestureRecognizer(new DrawerPanGestureRecognizer(View, this.OnDragMenu));
			}
			
			SynchronizeListButtons();
			
			// Created here but attached only while a drawer is open (see Open and Close).
			centerTapRecognizer = new UITapGestureRecognizer(() =>
			                                                 {
				Close();
			});
			
			// Set last so property-change handling cannot reach the containers before they are
			// complete.
			this.isViewLoaded = true;
		}
		
		protected override void OnViewCreated()
		{
			base.OnViewCreated();
			
			// A view model that is already open at creation is opened through a deferred
			// RunOnUIThread call rather than inline.
			if (ViewModel.IsOpen)
			{
				View.RunOnUIThread(1, () =>
				{
					Open(ViewModel.OpenedDrawer);
				});
			}
		}
		
		protected override void OnViewDisposed()
		{
			base.OnViewDisposed();
			
			// Unhooks the toggle handlers attached by the button getters and setters.
			if (LeftButtonItem != null)
			{
				LeftButtonItem.Clicked -= LeftButton_Clicked;
			}
			
			if (RightButtonItem != null)
			{
				RightButtonItem.Clicked -= RightButton_Clicked;
			}
		}
		
		/// <summary>
		/// Style changes triggered by the drawer fade instead of switching abruptly.
		/// </summary>
		public override UIStatusBarAnimation PreferredStatusBarUpdateAnimation
		{
			get
			{
				return UIStatusBarAnimation.Fade;
			}
		}
		
		/// <summary>
		/// While a presented controller is on screen and not being dismissed, its own style is used
		/// when its type declares PreferredStatusBarStyle. Otherwise, with status bar transitions
		/// on iOS 7 or later, the drag-time style or the open or closed style applies.
		/// </summary>
		public override UIStatusBarStyle PreferredStatusBarStyle()
		{
			if (this.DrawerSettings.AutoDetectChildStatusBarStyle)
			{	
				var visibleVc = VisibleViewController;
				
				if (visibleVc != null)
				{
					var presentingVc = VisibleViewController.PresentingViewController;
					
					if (presentingVc != null)
					{
						var dismissing = VisibleViewController.IsBeingDismissed;
						
						var parent = VisibleViewController.ParentViewController;
						
						// For a presented navigation controller, the dismissal state and cache key
						// come from that navigation controller; a parentless presented controller
						// is its own key.
						if (parent != null && parent is UINavigationController)
						{
							dismissing = parent.IsBeingDismissed;
						}
						else if (parent == null) 
						{
							parent = VisibleViewController;
						}
						
						if (!dismissing)
						{
							if (this.preferredStatusBarStyleChildren.ContainsKey(parent.GetHashCode()))
							{
								return this.preferredStatusBarStyleChildren[parent.GetHashCode()];
							}
							else if (VisibleViewController.GetType().GetMethod("PreferredStatusBarStyle", System.Reflection.BindingFlags.Public |
								System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly) != null)
							{
								var style = VisibleViewController.PreferredStatusBarStyle();
								this.preferredStatusBarStyleChildren.Add(parent.GetHashCode(), style);
								return style;
							}
						}
					}
				}
			}
			
			if (this.IsOS7() && settings.EnableStatusBarTransition)
			{
				if (statusBarStyle.HasValue)
				{
					return statusBarStyle.Value;
				}
				else
				{
					// With no drag in progress the style follows position: open left uses the left
					// content style, open right the right one, closed the center one.
					return GetStatusBarStyle(IsOpen, IsLeftOpen ? DrawerSide.Left : DrawerSide.Right);
				}
			}
						
			return UIStatusBarStyle.Default;
		}
		
		public override bool PrefersStatusBarHidden()
		{
			return this.DrawerSettings.HideStatusBar;
		}
		
		/// <summary>
		/// Selects the first row of a table-based left menu whose NavigationItem target type equals
		/// the visible view model's type, without animation or scrolling. It runs after content
		/// changes and on every layout pass.
		/// </summary>
		void SynchronizeSelection()
		{
			if (!this.settings.AutoSynchronizeSelection)
			{
				return;
			}
			
			if (LeftViewController != null)
			{
				if (CenterViewController != null)
				{
					if (LeftViewController is ISupportViewModel)
					{
						if (LeftViewController is UITableViewController && VisibleViewController is ISupportViewModel)
						{
							var tableVC = LeftViewController as UITableViewController;
							var listVM = GetViewModel(LeftViewController) as IListViewModel;
							var visibleVM = GetViewModel(VisibleViewController);
							
							if (listVM != null)
							{
								foreach (var item in listVM.Items)
								{
									var navItem = item as NavigationItem;
									
									if (navItem != null && navItem.Target != null && navItem.Target.Type == visibleVM.GetType())
									{
										var indexPath = IndexPathHelper.FromIndexPath(listVM.Items.GetIndexPath(navItem));
										tableVC.TableView.SelectRow(indexPath, false, UITableViewScrollPosition.None);
										break;
									}
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Open state comes from the center's X, or from originalX when one is passed (OnDragMenu
		/// passes the X at pan start). The -1 default means the current frame is read.
		/// </summary>
		bool CheckIsOpen(DrawerSide side, float originalX = -1)
		{
			if (this.center == null)
			{
				return false;
			}
			
			if (originalX == -1)
			{
				originalX = (float)(center.Frame.X);
			}
			
			if (side == DrawerSide.Left)
			{
				// Left counts as open once the center has moved right by at least DrawerWidth.
				return originalX >= settings.DrawerWidth;
			}
			else if (HasRightViewController)
			{
				// With width 320, DrawerWidth 260 and rightView width 261, the test is X - 118 <=
				// -257, so any X at or below -139 counts as right-open, including the resting
				// -260.
				return (originalX - ((View.Bounds.Width - this.rightView.Bounds.Width) * 2)) <= 3 - settings.DrawerWidth;
			}

			return false;
		}
		
		void RaiseNavigated(IViewModel viewModel)
		{
			if (viewModel is INavigable)
			{			
				((INavigable)viewModel).Navigated(new NavigatedParameter());
			}
		}
		
		/// <summary>
		/// A dark content style means dark drawer colors, so it maps to LightContent (light text);
		/// any other style gives Default.
		/// </summary>
		UIStatusBarStyle GetStatusBarStyle(bool isOpen, DrawerSide side)
		{
			if (isOpen)
			{
				if (side == DrawerSide.Left)
				{
					if (this.settings.LeftStatusBarContentStyle == StatusBarContentStyle.Dark)
					{
						return UIStatusBarStyle.LightContent;
					}
					else
					{
						return UIStatusBarStyle.Default;
					}
				}
				else
				{
					if (this.settings.RightStatusBarContentStyle == StatusBarContentStyle.Dark)
					{
						return UIStatusBarStyle.LightContent;
					}
					else
					{
						return UIStatusBarStyle.Default;
					}
				}
			}
			else
			{
				if (this.settings.CenterStatusBarContentStyle == StatusBarContentStyle.Dark)
				{
					return UIStatusBarStyle.LightContent;
				}
				else
				{
					return UIStatusBarStyle.Default;
				}
			}
		}
		
		bool IDrawerNavigationController.ShouldBeginPanGesture(UIGestureRecognizer panGestureRecognizer, UIGestureRecognizer otherRecognizer)
		{
			return ShouldBeginPanGesture(panGestureRecognizer, otherRecognizer);
		}
		
		/// <summary>
		/// Default allows every pan; subclasses can override to reject pans that should go to
		/// another recognizer.
		/// </summary>
		protected virtual bool ShouldBeginPanGesture(UIGestureRecognizer panGestureRecognizer, UIGestureRecognizer otherRecognizer)
		{
			return true;
		}
		
		public override void ViewWillAppear (bool animated)
		{		
			base.ViewWillAppear(animated);	
		}
		
		/// <summary>
		/// Keeps the menu selection matching the visible content after layout changes.
		/// </summary>
		public override void ViewDidLayoutSubviews()
		{
			base.ViewDidLayoutSubviews();
			SynchronizeSelection();
		}
		
		public override void ViewWillDisappear(bool animated)
		{			
			base.ViewWillDisappear(animated);	
			
			if (this.IsDisposing)
			{
				return;
			}
			
			// When the app's root controller is being swapped, automatic disposal is turned off
			// and the controller is marked as disposing, so later disappear calls return early.
			if (this.IsRootControllerChanging())
			{
				this.AutoDispose = false;
				IsDisposing = true;
			}
		}

		/// <summary>
		/// Before iOS 7 the corner mask is cleared for the rotation and rebuilt in DidRotate at the
		/// new navigation bar bounds.
		/// </summary>
		public override void WillRotate (UIInterfaceOrientation toInterfaceOrientation, double duration)
		{
			base.WillRotate (toInterfaceOrientation, duration);
			
			if (!this.IsOS7())
			{
				ClearMask();
			}
			
			View.RunOnUIThread(100, () =>
			{
				if (settings.DrawerAnimation == DrawerAnimationKind.SlideParallax && IsOpen)
				{
					// Only X matters here: SetLocation forces Y to 0 and takes the size from the
					// current center frame, re-seating an open parallax drawer after the bounds
					// change.
					var frame = new CGRect(IsLeftOpen ? settings.DrawerWidth : -settings.DrawerWidth, 0, 0, 0);
					SetLocation(frame);
				}
			});
		}

		public override void DidRotate (UIInterfaceOrientation fromInterfaceOrientation)
		{
			base.DidRotate (fromInterfaceOrientation);
			
			if (!this.IsOS7())
			{
				MakeRoundCornerMask();
			}
		}
		
		/// <summary>
		/// On explicit disposal, both drawer controllers and every controller in the center stack
		/// are disposed before the base cleanup.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				if (this.HasLeftViewController)
				{
					this.LeftViewController.Dispose();
				}
				
				if (this.HasRightViewController)
				{
					this.RightViewController.Dispose();
				}
				
				if (this.CenterViewController != null)
				{
					UIViewController[] oldViews = this.CenterViewController.ViewControllers;
					
					foreach (var view in oldViews)
					{
						view.Dispose();
					}
				}
			}
			
			base.Dispose (disposing);
		}
		#endregion

		#region Public Instance Methods

		/// <summary>
		/// Used by the list buttons: when closed it opens the given side as a user action, and when
		/// either side is open it closes, whichever side was requested.
		/// </summary>
		public void ToggleDrawer(DrawerSide side)
		{
			if (!IsOpen)
			{
				Open(side, true, true);
			}
			else
			{
				Close();
			}
		}
		
		/// <summary>
		/// Programmatic open; it is not treated as user-initiated, so the parallax pre-positioning
		/// in the private overload is skipped.
		/// </summary>
		public void Open(DrawerSide side, bool animated = true)
		{
			Open(side, false, animated);
		}
		
		/// <summary>
		/// Only one drawer container is visible at a time; the left case returns early when no
		/// right container exists.
		/// </summary>
		void EnsureVisibleDrawer(DrawerSide side)
		{
			switch (side) {
				case DrawerSide.Left:
					if (this.leftView != null)
					{
						this.leftView.Hidden = false;
					}
					
					if (this.rightView == null)
					{
						return;
					}
					
					this.rightView.Hidden = true;
					
					break;
				default:
					if (this.leftView != null)
					{
						this.leftView.Hidden = true;
					}
					
					if (this.rightView == null)
					{
						return;
					}
					
					this.rightView.Hidden = false;
					
					break;
			}
			

		}
		
		/// <summary>
		/// Slides the center to +DrawerWidth (left) or -DrawerWidth (right) and syncs the status
		/// bar and drawer content inside the animation. An already open drawer is ignored unless
		/// forceOpen is set, which the pan handler passes to settle a partial drag.
		/// </summary>
		void Open(DrawerSide side, bool isUserInitiated, bool animated, bool forceOpen = false)
		{
			var newPosition = View.Bounds;

			var animationDuration = 0.3f;
			
			if (IsOpen && !forceOpen)
			{				
				return;
			}
			
			// After a flick the gesture already supplied momentum, so the open animation shortens
			// from 0.3 to 0.2 seconds.
			if (openedWithGesture)
			{
				animationDuration = 0.2f;
			}
			
			EnsureVisibleDrawer(side);
			
			if (isUserInitiated && animated)
			{
				// For a user-initiated animated open of a closed drawer at its resting frame, the
				// drawer content is first moved to its offset start (ratio 0), so the animation
				// block can slide it from there to its final place.
				if (settings.DrawerAnimation == DrawerAnimationKind.SlideParallax || settings.DrawerAnimation == DrawerAnimationKind.Scale)
				{
					if (!CheckIsOpen(side))
					{
						//slide animation
						if (side == DrawerSide.Left)
						{
							var frame = leftView.Frame;
				
							if (frame.X == 0)
							{
								AnimateDrawerContent(side, newPosition);
							}
						}
						else if (side == DrawerSide.Right)
						{
							var frame = rightView.Frame;
				
							if (frame.X == View.Bounds.Width - settings.DrawerWidth)
							{
								AnimateDrawerContent(side, newPosition);
							}
						}
					}
				}
			}
			
			// Both the center and the drawer content move inside one animation block, so the
			// parallax and fade follow the same ease-out curve.
			UIView.Animate(animationDuration, 0, UIViewAnimationOptions.CurveEaseOut,
			() =>
			{
				switch (side)
				{
					case DrawerSide.Left:
						newPosition.X = settings.DrawerWidth;
						break;
					default:
						newPosition.X = (float)(-settings.DrawerWidth);
						break;
				}

				SetLocation(newPosition);
				SynchronizeStatusBar();
				AnimateDrawerContent(side, newPosition);
			},
			() =>
			{
				// While open, the visible content stops taking touches and the tap recognizer
				// takes over, so a tap anywhere on the center closes the drawer.
				if (VisibleViewController != null)
				{
					VisibleViewController.View.UserInteractionEnabled = false;
					(CenterViewController as UIViewController).View.AddGestureRecognizer(centerTapRecognizer);
				}
				
				// The status bar style is refreshed once the drawer has settled.
				if (this.IsOS7() && settings.EnableStatusBarTransition)
				{
					SetNeedsStatusBarAppearanceUpdate();
				}
				
				this.openedWithGesture = false;
			});
		}
		
		/// <summary>
		/// Returns the center to X 0. The duration is 0.2 seconds, 0.1 after a flick, and 0 when
		/// not animated.
		/// </summary>
		public void Close(bool animated = true)
		{
			float animationDuration = 0.2f;
			var newFrame = View.Bounds;
			DrawerSide side = DrawerSide.Left;
			
			if (this.openedWithGesture)
			{
				animationDuration = 0.1f;
			}
			
			// The side is read before the animation changes the frame, so AnimateDrawerContent can
			// fade and slide the drawer that was actually open.
			if (IsRightOpen)
			{
				side = DrawerSide.Right;
			}
			
			UIView.Animate(animated ? animationDuration : 0, 0, UIViewAnimationOptions.CurveEaseIn,
			() =>
			{
				newFrame.X = 0;
				SetLocation(newFrame);
				SynchronizeStatusBar();
				AnimateDrawerContent(side, newFrame);
			},
			() =>
			{
				if (VisibleViewController != null)
				{
					VisibleViewController.View.UserInteractionEnabled = true;
					(CenterViewController as UIViewController).View.RemoveGestureRecognizer(centerTapRecognizer);
				}
				
				// Both containers are hidden after closing, and EnsureVisibleDrawer shows one
				// again on the next open.
				if (this.leftView != null)
				{
					this.leftView.Hidden = true;
				}
				
				if (this.rightView != null)
				{
					this.rightView.Hidden = true;
				}
				
				this.openedWithGesture = false;
			});
		}
		
		IViewModel GetViewModel(UIViewController viewController)
		{
			if (viewController is ISupportViewModel)
			{					
				return ((ISupportViewModel)viewController).ViewModel;
			}
			
			return null;
		}
		
		/// <summary>
		/// Sets the drawer's alpha and parallax offset from how far the center has moved, as a
		/// ratio of X to DrawerWidth: 0 when closed, 1 when fully open, and negated for the right
		/// side.
		/// </summary>
		void AnimateDrawerContent(DrawerSide openedDrawer, CGRect frame)
		{
			float frameRatio = 0.0f;
			
			UIView drawerView;
			switch (openedDrawer)
			{
				case DrawerSide.Left:
					drawerView = this.leftView;
					// Example: DrawerWidth 260 and center X 130 give a ratio of 0.5, so with
					// fading enabled the drawer alpha is 0.5.
					frameRatio = (float)frame.X / settings.DrawerWidth;
					break;
				default:
					drawerView = this.rightView;
					frameRatio = Math.Abs(((float)frame.X / settings.DrawerWidth));
					break;
			}
			
			//fading animation
			if (settings.EnableFadingAnimation)
			{
				if (drawerView != null)
				{
					drawerView.Alpha = frameRatio;
				}
			}
			
			//sliding animation
			if (settings.DrawerAnimation == DrawerAnimationKind.SlideParallax || settings.DrawerAnimation == DrawerAnimationKind.Scale)
			{
				// The left drawer starts DrawerWidth times SlideParallaxVelocity to the left and
				// moves to 0 as the ratio grows. With 260 and 0.5, vh is -130, so X is -130 at
				// ratio 0, -65 at 0.5 and 0 at 1.
				float vh = 0 - settings.DrawerWidth * settings.SlideParallaxVelocity;
				float newRatio = vh - frameRatio * vh;
				CGRect drawerFrame = drawerView.Frame;
				
				if (openedDrawer == DrawerSide.Right)
				{
					// The right drawer comes in from the right. With width 320, DrawerWidth 260
					// and velocity 0.5, X is 130 + 60 = 190 at ratio 0 and settles at 60 at ratio
					// 1.
					vh = settings.DrawerWidth * settings.SlideParallaxVelocity;
					newRatio = (1 - frameRatio) * vh + ((float)View.Bounds.Width - settings.DrawerWidth);
				}
				
				drawerView.Frame = new CGRect(newRatio, drawerFrame.Top, drawerFrame.Width, drawerFrame.Height);
			}
		}
		
		/// <summary>
		/// Drag-time counterpart of SynchronizeStatusBar: the overlay alpha follows the open ratio,
		/// and the chosen style switches between closed and open.
		/// </summary>
		void AnimateStatusBar(DrawerSide openedDrawer, CGRect frame)
		{
			if (this.IsOS7())
			{
				if (!settings.EnableStatusBarTransition)
				{
					return;
				}
				
				if (this.statusBarView != null)
				{					
					float frameRatio = 0.0f;
					
					if (openedDrawer == DrawerSide.Left)
					{
						if (settings.StatusBarTransitionMode != StatusBarTransitionMode.TranslucentBlur)
						{
							this.statusBarView.BackgroundColor = settings.LeftStatusBarColor;
						}
						frameRatio = (float)frame.X / settings.DrawerWidth;
					}
					else
					{
						if (settings.StatusBarTransitionMode != StatusBarTransitionMode.TranslucentBlur)
						{
							this.statusBarView.BackgroundColor = settings.RightStatusBarColor;
						}
						frameRatio = Math.Abs(((float)frame.X / settings.DrawerWidth));
					}
					
					// The style changes only below 0.3 or above 0.6; between them the previous
					// choice is kept, so small movements near the middle do not flip it back and
					// forth. The open case passes DrawerSide.Left to GetStatusBarStyle.
					if (frameRatio < 0.3)
					{
						this.statusBarStyle = GetStatusBarStyle(false, DrawerSide.Left);
					}
					else if (frameRatio > 0.6)
					{
						this.statusBarStyle = GetStatusBarStyle(true, DrawerSide.Left);
					}
					
					this.statusBarView.Alpha = frameRatio;
					SetNeedsStatusBarAppearanceUpdate();
				}
			}
		}
		
		/// <summary>
		/// Snaps the overlay to the current state: the drawer's color and alpha 1 when open, the
		/// center color and alpha 0 when closed. Blur mode keeps its own background, and
		/// updateAlpha false changes colors only.
		/// </summary>
		void SynchronizeStatusBar(bool updateAlpha = true)
		{
			if (this.IsOS7())
			{
				if (settings.EnableStatusBarTransition && this.statusBarView != null)
				{					
					if (IsOpen)
					{
						if (settings.StatusBarTransitionMode != StatusBarTransitionMode.TranslucentBlur)
						{
							if (IsLeftOpen)
							{
								this.statusBarView.BackgroundColor = settings.LeftStatusBarColor;
							}
							else
							{
								this.statusBarView.BackgroundColor = settings.RightStatusBarColor;
							}
						}
						
						if (updateAlpha)
						{
							this.statusBarView.Alpha = 1;
						}
					}
					else
					{
						if (settings.StatusBarTransitionMode != StatusBarTransitionMode.TranslucentBlur)
						{
							this.statusBarView.BackgroundColor = settings.CenterStatusBarColor;
						}
						
						if (updateAlpha)
						{
							this.statusBarView.Alpha = 0;
						}
					}
				}
			}
			
			// A style update is requested on every call, including older systems and setups
			// without an overlay.
			SetNeedsStatusBarAppearanceUpdate();
		}

		/// <summary>
		/// Tracks a horizontal pan. Began records the start X, Changed moves the center within the
		/// allowed range, and Ended decides between opening and closing.
		/// </summary>
		void OnDragMenu(UIPanGestureRecognizer panGesture)
		{
			var newFrame = this.center.Frame;
			
			CGPoint translate = panGesture.TranslationInView(this.View);
			
			nfloat translatedX = translate.X;
			
			
			if (panGesture.State == UIGestureRecognizerState.Began)
			{
				this.dragX = newFrame.X;
				return;
			}
			
			if (panGesture.State == UIGestureRecognizerState.Changed)
			{
				DrawerSide newOpenedDrawer = DrawerSide.Left;
				bool isRightOpen = CheckIsOpen(DrawerSide.Right, (float)this.dragX);
				// The new X is the start X plus the total translation. Starting at 0 and panning
				// 100 points right gives X 100.
				newFrame.X = translatedX + this.dragX;
				
				// A negative position targets the right drawer when the finger moves left or the
				// right drawer was open at the start, but only if a right controller exists;
				// otherwise the left side is used and clamped.
				if (newFrame.X < 0)
				{
					if (translatedX < 0 || isRightOpen)
					{
						if (HasRightViewController)
						{
							newOpenedDrawer = DrawerSide.Right;
						}
					}
				}
				
 				// Left drags are clamped to 0..DrawerWidth and right drags to -DrawerWidth..0, so
 				// the center cannot pass the fully open position or cross to the other side.
 				if (newOpenedDrawer == DrawerSide.Left)
				{
					if (newFrame.X < 0)
					{
						newFrame.X = 0;
					}
					else if (newFrame.X > settings.DrawerWidth)
					{
						newFrame.X = settings.DrawerWidth;
					}
				}
				else
				{
					if (newFrame.X < -settings.DrawerWidth)
					{
						newFrame.X = (float)(-settings.DrawerWidth);
					}
					else if (newFrame.X > 0)
					{
						newFrame.X = 0;
					}
				}
				
				// Nothing moves when the clamped position equals the start X or the target side
				// has no controller, so a missing drawer cannot be revealed.
				if (this.dragX != newFrame.X)
				{
					if (newOpenedDrawer == DrawerSide.Left && !HasLeftViewController)
					{
						return;
					}
						
					if (newOpenedDrawer == DrawerSide.Right && !HasRightViewController)
					{
						return;
					}
					
					EnsureVisibleDrawer(newOpenedDrawer);
					SetLocation(newFrame);
					AnimateStatusBar(newOpenedDrawer, newFrame);
					AnimateDrawerContent(newOpenedDrawer, newFrame);
				}
			}
			else if (panGesture.State == UIGestureRecognizerState.Ended)
			{
				var velocity = panGesture.VelocityInView(this.View);
				nfloat newOrigin = translatedX + this.dragX;
				// A flick is a horizontal speed above FlickVelocity. moveLeft is set for positive
				// (rightward) speed and moveRight for negative; with FlickVelocity 500, a speed of
				// 800 sets moveLeft.
				bool moveLeft = Math.Abs((float)velocity.X) > settings.FlickVelocity && velocity.X > 0;
				bool moveRight = Math.Abs((float)velocity.X) > settings.FlickVelocity && velocity.X < 0;
				bool opened = false;
				
				bool isLeftOpen = CheckIsOpen(DrawerSide.Left, (float)this.dragX);
				bool isRightOpen = CheckIsOpen(DrawerSide.Right, (float)this.dragX);
				bool isAnyOpen = isLeftOpen || isRightOpen;
				
				bool forceOpen = false;
				
 				DrawerSide side = DrawerSide.Left;
				
				// When a drawer was open at the start, a rightward flick keeps or opens the left
				// drawer, and a leftward flick closes the left drawer or re-opens the right one.
				// Without a flick, a drawer stays open past half of DrawerWidth.
				if (isAnyOpen)
				{
					if (moveLeft)
					{
						if (HasLeftViewController && !isRightOpen)
						{
							opened = true;
 							side = DrawerSide.Left;
						}
					}
					else if (moveRight)
					{
						if (HasLeftViewController && !isRightOpen)
						{
							opened = false;
 							side = DrawerSide.Left;
						}
						else if (isRightOpen)
						{
							opened = true;
 							side = DrawerSide.Right;
						}
					}
					else 
					{
						if (newOrigin > settings.DrawerWidth / 2)
						{
							opened = true;
 							side = DrawerSide.Left;
						}
						else if (HasRightViewController && newOrigin < -settings.DrawerWidth / 2)
						{
							opened = true;
 							side = DrawerSide.Right;
						}
					}
					
					// forceOpen is set for a left drawer dragged beyond DrawerWidth. In that case
					// neither Open nor Close runs below.
					if (opened && side == DrawerSide.Left)
					{
						if (newOrigin > settings.DrawerWidth)
						{
							forceOpen = true;
						}
					}
				}
				else if ((moveLeft && velocity.X > 0) || (newOrigin > this.dragX && newOrigin > settings.DrawerWidth / 2))
				{
					opened = true;
 					side = DrawerSide.Left;
				}
				else if (moveRight || (newOrigin < this.dragX && newOrigin < -settings.DrawerWidth / 2))
				{
					if (HasRightViewController)
					{
						opened = true;
 						side = DrawerSide.Right;
					}
				}
				
				// Reset before Open or Close so they pick the shorter durations after a flick and
				// return to the position-based status bar style.
				this.openedWithGesture = moveLeft || moveRight;
				this.statusBarStyle = null;
				
				if (!forceOpen)
				{
					if (opened)
					{
						Open(side, true, true, true);
					}
					else
					{
						Close();
					}
				}
			}
		}
		
		/// <summary>
		/// Moves the center container to frame.X with Y forced to 0 and the size kept. In Scale
		/// mode it also shrinks the center in proportion to how far it has moved.
		/// </summary>
		void SetLocation(CGRect frame)
		{
			DrawerSide side = DrawerSide.Left;
			
			switch (side)
			{
				case DrawerSide.Left:
					frame.Y = 0;
					break;
				
				default:					
					frame.Y = 0;
					break;
			}

			// Unchanged positions return before any transform is applied, which avoids repeated
			// scaling for the same location.
			var fromFrame = this.center.Frame;

			if (fromFrame.Location == frame.Location)
			{
				return;
			}
			
			// The side is taken from the current open state; when neither side is open, a move to
			// the left or an already negative X means the right side.
			if (IsLeftOpen)
			{
				side = DrawerSide.Left;
			}
			else if (IsRightOpen)
			{
				side = DrawerSide.Right;
			}
			else 
			{
				if (frame.X < this.center.Frame.X || this.center.Frame.X < 0)
				{
					side = DrawerSide.Right;
				}
			}
			
			frame.Size = this.center.Frame.Size;
			
			// Positioning goes through Center with a centered anchor so the scale transform below
			// shrinks around the middle of the view.
			this.center.Layer.AnchorPoint = new CGPoint(0.5f, 0.5f);
			this.center.Center = new CGPoint(frame.Left + frame.Width/2, frame.Top + frame.Height/2);
			
			if (settings.DrawerAnimation == DrawerAnimationKind.Scale)
			{
				// Scale factor v = 1 - |X / DrawerWidth| * ScaleVelocity. With X 130, DrawerWidth
				// 260 and ScaleVelocity 0.2, v is 0.9, so a 320x568 view becomes 288x511.2 with y
				// 28.4.
				float scale = (float)Math.Abs((double)(frame.X / (float)settings.DrawerWidth));
				var v = 1 - scale * settings.ScaleVelocity;
				var transform = CGAffineTransform.MakeScale((float)v, (float)v);
				this.center.Transform = transform;
				
				if (side == DrawerSide.Left)
				{
					// For the left side, X steps back by any rightward overshoot of the
					// transformed frame and is clamped at 0; the height is centered vertically.
					var diff = this.center.Frame.X - frame.X;
					
					if (diff < 0)
					{
						diff = 0;
					}
					
					var x = this.center.Frame.X - diff;
					var w = (float)v * View.Bounds.Width;
					var h = (float)v * View.Bounds.Height;
					var y = (View.Bounds.Height - h) / 2;
				
					if (x < 0)
					{
						x = 0;
					}
					
					if (y < 0)
					{
						y = 0;
					}
					
					this.center.Frame = new CGRect(x, y, w, h);
				}
				else
				{
					// For the right side, X cannot go below -DrawerWidth + ScaleVelocity *
					// DrawerWidth (for 260 and 0.2, -208), so the scaled center stays partly on
					// screen.
					var v2 = 0 - settings.DrawerWidth;
					var v3 = v2 + settings.ScaleVelocity * settings.DrawerWidth;
					var delta = (float)Math.Abs((double)(this.center.Frame.X - frame.X));
					var x = this.center.Frame.X + delta;
					var w = (float)v * View.Bounds.Width;
					var h = (float)v * View.Bounds.Height;
					var y = (View.Bounds.Height - h) / 2;
					
					if (x < v3)
					{
						x = v3;
					}
					
					if (y < 0)
					{
						y = 0;
					}
					
					this.center.Frame = new CGRect(x, y, w, h);
				}
			}
		}
		
		/// <summary>
		/// Installs the list buttons on the visible controller's navigation item. The default
		/// buttons (Tag 1) appear only when the matching drawer exists, while custom buttons (any
		/// other tag) are installed either way.
		/// </summary>
		void SynchronizeListButtons()
		{
			var viewController = VisibleViewController;
			
			if (viewController != null)
			{
				if ((LeftViewController != null && LeftButtonItem != null) || LeftButtonItem.Tag != 1)
				{
					VisibleViewController.NavigationItem.LeftBarButtonItem = LeftButtonItem;
				}
				
				if ((this.HasRightViewController && RightButtonItem != null) || RightButtonItem.Tag != 1)
				{
					VisibleViewController.NavigationItem.RightBarButtonItem = RightButtonItem;
				}
			}
		}
		
		/// <summary>
		/// Draws three 2-point horizontal strokes from x 4 to 28 at y 8, 16 and 24 in a 32x32
		/// context, which gives the default list icon.
		/// </summary>
		UIImage CreateListImage()
		{
			UIImage image = null;
			
			UIGraphics.BeginImageContext(new CGSize(32, 32));
			using (CGContext context = UIGraphics.GetCurrentContext())
			{
				context.SetLineWidth(2);
				context.MoveTo(4, 8);
				context.AddLineToPoint(28, 8);
				context.StrokePath();
				context.MoveTo(4, 16);
				context.AddLineToPoint(28, 16);
				context.StrokePath();
				context.MoveTo(4, 24);
				context.AddLineToPoint(28, 24);
				context.StrokePath();
				image = UIGraphics.GetImageFromCurrentImageContext();
			}
			
			return image;
		}
		
		/// <summary>
		/// Masks the navigation bar layer so only its top-left and top-right corners are rounded,
		/// by NavigationBarCornerRadius. The mask is sized to the current bounds, which is why
		/// rotation rebuilds it.
		/// </summary>
		void MakeRoundCornerMask()
		{
			if (CenterViewController != null)
			{
				var navigationBar = CenterViewController.NavigationBar;
				
				var maskLayer = navigationBar.Layer;
				var maskRect = UIBezierPath.FromRoundedRect(navigationBar.Bounds, UIRectCorner.TopLeft | UIRectCorner.TopRight, new CGSize(settings.NavigationBarCornerRadius, settings.NavigationBarCornerRadius)).CGPath;
				var maskRoundedRect = new CAShapeLayer();
				maskRoundedRect.Frame = maskLayer.Bounds;
				maskRoundedRect.Path = maskRect;
				maskLayer.Mask = maskRoundedRect;
			}
		}
		
		void ClearMask()
		{
			if (CenterViewController != null)
			{
				CenterViewController.NavigationBar.Layer.Mask = null;
			}
		}
		
		/// <summary>
		/// Builds a white view matching the center content frame whose layer casts the configured
		/// shadow. It sits below the center content, so only the shadow shows past the edges.
		/// </summary>
		protected virtual UIView CreateShadowView(DrawerSide side)
		{
			var shadowView = new UIView(CenterViewController.View.Frame)
				{
					BackgroundColor = UIColor.White,
					AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight,
				};
				
				var layer = shadowView.Layer;
				
				layer.CornerRadius = (float)settings.NavigationBarCornerRadius;
				
				// The horizontal offset is negated for the left side, so the shadow falls toward
				// the drawer being revealed on that side.
				layer.ShadowOffset = new CGSize(side == DrawerSide.Left ? -settings.ShadowOffsetX : settings.ShadowOffsetX, settings.ShadowOffsetY);
				layer.ShadowColor = settings.ShadowColor.CGColor;
				layer.ShadowOpacity = settings.ShadowOpacity;
				layer.ShadowRadius = (float)settings.ShadowRadius;
				
				// Rasterizing caches the shadow as a bitmap, so it is not recomputed on every
				// frame while the center slides.
				layer.ShouldRasterize = true;
				
				return shadowView;
		}
		
		/// <summary>
		/// Blur placed behind the center content on iOS 7 or later when CenterBackgroundBlurEnabled
		/// is set; it resizes with the center container.
		/// </summary>
		protected virtual UIView CreateBlurView()
		{
			var view = new UIBlurView(CenterViewController.View.Frame) { AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight };
			return view;
		}
		
		/// <summary>
		/// The background image is loaded from the app bundle by the name in settings and scaled to
		/// fill the whole view.
		/// </summary>
		protected virtual UIView CreateBackgroundView()
		{
			var view = new UIImageView(View.Frame)
			{
				Image = UIImage.FromBundle(settings.BackgroundImage),
				ContentMode = UIViewContentMode.ScaleAspectFill,
				AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight
			};
			
			return view;
		}
		
		/// <summary>
		/// Looks up the view type registered for the view model's type through ApplicationManager,
		/// then builds it with the view model through the two-argument CreateViewController.
		/// </summary>
		UIViewController CreateViewController(IViewModel viewModel)
		{
			var viewContextType = ApplicationManager.FindViewContextType(new NavigationTarget(viewModel.GetType()), (Type)null, false);			
			return this.CreateViewController(viewContextType, viewModel);
		}
		
		#endregion

		#region Private Event Handlers

		/// <summary>
		/// Both buttons go through ToggleDrawer, so a button closes whichever drawer is open rather
		/// than switching sides.
		/// </summary>
		void LeftButton_Clicked(object sender, EventArgs e)
		{
			this.ToggleDrawer(DrawerSide.Left);
		}
		
		void RightButton_Clicked(object sender, EventArgs e)
		{
			this.ToggleDrawer(DrawerSide.Right);
		}
		
		#endregion
	}
}
