using System;
using System.ComponentModel;
using System.Linq;

using UIKit;

using CoreAnimation;
using CoreGraphics;
using Foundation;

using Intersoft.Crosslight.iOS;

namespace Intersoft.Crosslight.UI.iOS
{
	/// <summary>
	/// The parent class for a view controller which represent a master detail view.
	/// </summary>
	public abstract class UINestedMasterDetailViewController<TMasterViewModel, TDetailViewModel> : UIViewController<TMasterViewModel>, IMasterDetailViewController
		where TMasterViewModel : class, IViewModel
		where TDetailViewModel : class, IDetailViewModel
	{
		/// <summary>
		/// These are the side-by-side containers for the master and detail roots. They stay null
		/// until OnViewInitialized runs.
		/// </summary>
		private UIView masterView;
		private UIView detailView;

		private MasterDetailViewAppearance appearance;

		UIViewController masterViewController; 
		/// <summary>
		/// Gets or sets the root view controller of the master view.
		/// </summary>
		public UIViewController MasterViewController
		{
			get
			{
				return masterViewController;
			}
			protected set
			{
				masterViewController = value;
			}
		}

		UIViewController detailViewController;        
		/// <summary>
		/// Gets or sets the root view controller of the detail view.
		/// </summary>
		public UIViewController DetailViewController
		{
			get
			{
				return detailViewController;
			}
			protected set
			{
				detailViewController = value;
			}
		}

		/// <summary>
		/// Gets the underlying type of the <see cref="UIViewController"/> for the master view.
		/// </summary>
		public virtual Type MasterViewControllerType
		{
			// When EnsureNavigationContext is true, both roots were wrapped in navigation
			// controllers, so the type reported is that of the stack's bottom controller.
			// MasterViewController must already be set.
			get
			{
				// If the root is a navigation controller
				if (EnsureNavigationContext)
				{
					// We need to retrieve the underlying root view controller to get its type
					return ((UINavigationController)MasterViewController).ViewControllers[0].GetType();
				}

				// Otherwise return the type of the root view controller
				return MasterViewController.GetType();
			}
		}

		/// <summary>
		/// Gets the master view model.
		/// </summary>
		public TMasterViewModel MasterViewModel
		{
			get
			{
				var viewController = MasterViewController;

				// Only MasterViewController itself is inspected. A root that is not
				// ISupportViewModel, or whose view model is not TMasterViewModel, yields null.
				while (viewController != null)
				{
					var sup = viewController as ISupportViewModel;
					if (sup != null)
						return sup.ViewModel as TMasterViewModel;

					viewController = null;
				}

				return default(TMasterViewModel);
			}
		}

		/// <summary>
		/// Gets the underlying type of the <see cref="UIViewController"/> for the detail view.
		/// </summary>
		public virtual Type DetailViewControllerType
		{
			get
			{
				// If the root is a navigation controller
				if (EnsureNavigationContext)
				{
					// We need to retrieve the underlying root view controller to get its type
					return ((UINavigationController)DetailViewController).ViewControllers[0].GetType();
				}

				// Otherwise return the type of the root view controller
				return DetailViewController.GetType();
			}
		}

		/// <summary>
		/// Gets the display member path of the master button.
		/// </summary>
		/// <value>The display member path.</value>
		public virtual string MasterButtonDisplayMemberPath
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Gets the appearance of the master detail view.
		/// </summary>
		/// <value>The master detail view appearance.</value>
		public virtual MasterDetailViewAppearance Appearance
		{
			get 
			{
				if (appearance == null)
					appearance = new MasterDetailViewAppearance();
				
				return appearance;
			}
		}

		/// <summary>
		/// Returning true wraps both roots in navigation controllers during InitializeView. The
		/// type getters cast on this value, so it has to stay the same after initialization.
		/// </summary>
		protected virtual bool EnsureNavigationContext 
		{
			get
			{
				return false;
			}
		}

		public bool CloseDetailOnBackNavigation
		{
			get
			{
				return true;
			}
		}

		protected override void InitializeView()
		{
			var masterViewType = NavigationTargetExtensions.FindViewContextType(
				new NavigationTarget(typeof(TMasterViewModel)), typeof(IMasterDetailViewController), true);

			var detailViewType = NavigationTargetExtensions.FindViewContextType(
				new NavigationTarget(typeof(TDetailViewModel)), typeof(IMasterDetailViewController), true);
			
			// Get root view controller for the master view
			var masterViewController = Activator.CreateInstance(masterViewType) as UIViewController;

			// Do the same for the root view controller of the detail view
			var detailViewController = Activator.CreateInstance(detailViewType) as UIViewController;

			// Put the view controller in a navigation controller if it is required
			if (EnsureNavigationContext)
				masterViewController = new UINavigationController(masterViewController);

			if (EnsureNavigationContext)
				detailViewController = new UINavigationController(detailViewController);

			// A plain UINavigationController is not ISupportViewModel, so the master's Navigated
			// call happens only when the root is not wrapped. The detail view model is never
			// notified here.
			if (masterViewController is ISupportViewModel) {
				var sup = masterViewController as ISupportViewModel;
				var inav = sup.ViewModel as INavigable;
				if (inav != null) {
					inav.Navigated (new NavigatedParameter ());
				}
			}
		
			// Both roots are stored before base.InitializeView runs.
			MasterViewController = masterViewController;

			DetailViewController = detailViewController;

			base.InitializeView();
		}

		protected override void OnViewInitialized()
		{
			// The master panel has a fixed width and the detail panel takes the rest. For example,
			// a view 1024 wide with a 320 master puts the detail at x=320, 704 wide. Only the
			// detail panel resizes horizontally.
			masterView = new UIView(new CGRect(0f, 0f, Appearance.MasterPanelWidth, View.Bounds.Height));
			masterView.BackgroundColor = UIColor.Clear;
			masterView.AutoresizingMask = UIViewAutoresizing.FlexibleHeight;

			detailView = new UIView(new CGRect(masterView.Bounds.Width, 0f, View.Bounds.Width - masterView.Bounds.Width, View.Bounds.Height));
			detailView.BackgroundColor = UIColor.Clear;
			detailView.AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight;

			if (MasterViewController != null)
			{
				masterView.AddSubview(MasterViewController.View);
				MasterViewController.View.Frame = new CGRect(0f, 0f, masterView.Bounds.Width, masterView.Bounds.Height);
				MasterViewController.View.AutoresizingMask = UIViewAutoresizing.FlexibleHeight;

				AddChildViewController(MasterViewController);
			}

			if (DetailViewController != null)
			{
				detailView.AddSubview(DetailViewController.View);
				DetailViewController.View.Frame = new CGRect(0f, 0f, detailView.Bounds.Width, detailView.Bounds.Height);
				DetailViewController.View.AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight;

				AddChildViewController(DetailViewController);
			}

			View.BackgroundColor = UIColor.Clear;

			View.AddSubview(masterView);
			View.AddSubview(detailView);

			var separator = new CALayer();
			// This 1pt separator is on the master panel's last column. It is added after the
			// master root view, so it draws above it.
			separator.Frame = new CGRect(masterView.Bounds.Width - 1f, 0f, 1f, masterView.Bounds.Height);
			separator.BackgroundColor = Appearance.SeparatorColor.CGColor;

			masterView.Layer.AddSublayer(separator);

			// Inside a drawer, the top edge is left out of the extended layout.
			if (this.GetParentViewController(typeof(IDrawerNavigationController)) != null)
				EdgesForExtendedLayout = UIKit.UIRectEdge.Bottom | UIKit.UIRectEdge.Left | UIKit.UIRectEdge.Right;

			base.OnViewInitialized();
		}

		/// <summary>
		/// Determines whether the root view controller of the detail view is of the specified view controller type.
		/// </summary>
		/// <returns><c>true</c> if the root view controller of the detail view is of the specified view controller type; 
		/// otherwise, <c>false</c>.</returns>
		/// <param name="detailViewControllerType">The detail view controller type.</param>
		public virtual bool IsDetailViewControllerOfType(Type detailViewControllerType)
		{
			return DetailViewControllerType == detailViewControllerType;
		}

		/// <summary>
		/// Determines whether the root view controller of the master view is of the specified view controller type.
		/// </summary>
		/// <returns><c>true</c> if the root view controller of the master view is of the specified view controller type; 
		/// otherwise, <c>false</c>.</returns>
		/// <param name="masterViewControllerType">The master view controller type.</param>
		public virtual bool IsMasterViewControllerOfType(Type masterViewControllerType)
		{
			return MasterViewControllerType == masterViewControllerType;
		}

		/// <summary>
		/// Sets the detail view controller with the specified target view controller.
		/// </summary>
		/// <param name="targetViewController">The target view controller.</param>
		/// <param name="animated">if set to <c>true</c> animate.</param>
		public virtual void SetDetailViewController(UIViewController targetViewController, bool animated)
		{
			SetDetailViewController(targetViewController, animated, true);
		}

		/// <summary>
		/// Sets the detail view controller with the specified target view controller.
		/// </summary>
		/// <param name="targetViewController">The target view controller.</param>
		/// <param name="isAnimated">if set to <c>true</c> animate.</param>
		/// <param name="autoDisposeViewController">if set to <c>true</c> dispose the previous detail view controller.</param>
		public virtual void SetDetailViewController(UIViewController targetViewController, bool isAnimated, bool autoDisposeViewController)
		{
			var detailNavigationController = DetailViewController as UINavigationController;
			
			UIViewController[] controllersToDispose = null;
			
			if (detailNavigationController != null)
			{
				// With autoDispose set, every controller in the old stack is disposed, pushed ones
				// included.
				controllersToDispose = detailNavigationController.ViewControllers;

				var animations = detailNavigationController.View.Layer.AnimationKeys;

				if(isAnimated)
				{
					// The fade is added under the key "Transition" only when none is pending, so
					// rapid calls don't stack. A non-animated call removes a pending fade so the
					// swap is immediate.
					if(animations == null || !animations.Contains("Transition"))
					{
						// Setup the transition for the animation
						var animation = new CATransition();
						animation.Duration = 0.30;
						animation.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.EaseIn);
						animation.Type = CAAnimation.TransitionFade;

						detailNavigationController.View.Layer.AddAnimation(animation, "Transition");
					}
				}
				else
				{
					if(animations != null && animations.Contains("Transition"))
						detailNavigationController.View.Layer.RemoveAnimation("Transition");
				}

				// Set the target view controller as the root of the detail navigation controller
				detailNavigationController.SetViewControllers(new UIViewController[] { targetViewController }, false);
			}
			else
			{
				if(DetailViewController != null)
				{
					controllersToDispose = new UIViewController[] { DetailViewController };

					DetailViewController.View.RemoveFromSuperview();
					DetailViewController.RemoveFromParentViewController();
				}

				targetViewController.View.Frame = new CGRect(0f, 0f, detailView.Bounds.Width, detailView.Bounds.Height);
				targetViewController.View.AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight;
				AddChildViewController(targetViewController);

				if (isAnimated)
				{
					UIView.Transition(detailView, 0.30f, UIViewAnimationOptions.TransitionCrossDissolve, () => { detailView.AddSubview(targetViewController.View); }, null);
				}
				else
					detailView.AddSubview(targetViewController.View);

				 // DetailViewController changes only on this path. On the navigation path the
				 // wrapper stays the same and only its root changes.
				 DetailViewController = targetViewController;
			}
			
			// In any case, dispose the previous detail view controller
			if(controllersToDispose != null && autoDisposeViewController)
			{
				foreach (var viewController in controllersToDispose)
					viewController.Dispose();
			}
		}

		/// <summary>
		/// Synchronizes the selection between view controllers.
		/// </summary>
		/// <param name="animated">if set to <c>true</c> animate.</param>
		public virtual void SynchronizeSelection(bool animated)
		{
			SynchronizeSelection(animated, UITableViewScrollPosition.None);
		}

		/// <summary>
		/// Synchronizes the selection between view controllers.
		/// </summary>
		/// <param name="animated">if set to <c>true</c> animated.</param>
		/// <param name="scrollPosition">Scroll position.</param>
		public virtual void SynchronizeSelection(bool animated, UITableViewScrollPosition scrollPosition)
		{
			var mastertableController = MasterViewController as ITableViewController;
			var detailFormController = DetailViewController as IFormViewController;
			
			if(mastertableController == null || detailFormController == null || detailFormController.CurrentItem == null)
				return;

			var accessor = mastertableController.TableView.Source as IListAccessor;
				
			if(accessor == null)
				return;

			IndexPath index = accessor.GetItemIndex(detailFormController.CurrentItem);
				
			if(index == null)
				return;

			// The row is selected without scrolling. Scrolling then follows with the caller's
			// position and animation flag.
			mastertableController.TableView.SelectRow(IndexPathHelper.FromIndexPath(index), false, UITableViewScrollPosition.None);
			
			mastertableController.TableView.ScrollToNearestSelected(scrollPosition, animated);
		}

		public virtual void SetInitialSelection(NSIndexPath index = null, bool isProgrammatic = false)
		{ 
			// The index defaults to row 0 of section 0.
			if (index == null)
				index = NSIndexPath.FromRowSection(0, 0);

			var ricvm = MasterViewModel;
			if (ricvm == null)
				return;

			var vm = ricvm as IListViewModel;
			if (vm == null)
				return;

			// While Items is null, one non-programmatic call subscribes for the Items change. The
			// retry it schedules passes isProgrammatic so it doesn't subscribe again.
			if (vm.Items == null)
			{
				if (!isProgrammatic)
					((INotifyPropertyChanged)vm).PropertyChanged += OnListViewPropertyChanged;

				return;
			}

			var vc = MasterViewController as ITableViewController;
			if (vc == null)
				return;

			var tableSource = vc.TableSource as IListAccessor;
			var vmnav = vm as INavigable;
			// The table view must carry a DetailNavigationTarget, and its type must be assignable
			// to TDetailViewModel or nothing happens.
			var detailTarget = ObjectExtensions.GetPropertyValue<NavigationTarget>(vc.TableView, BindableProperties.DetailNavigationTargetProperty);

			if (!typeof(TDetailViewModel).IsAssignableFrom(detailTarget.Type))
				return;

			// With no selection, the item at index is selected and nothing is navigated. An
			// existing selection is navigated to as detail data.
			if (tableSource != null && vm.SelectedItem == null)
			{
				vm.SelectedItem = tableSource.GetItemAt(IndexPathHelper.FromNSIndexPath(index));
				return;
			}

			if (vmnav != null && vm.SelectedItem != null)
				vmnav.NavigationService.Navigate<TDetailViewModel>(new NavigationParameter { Data = vm.SelectedItem });
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			View.RunOnUIThread(10, delegate 
			{
				SetInitialSelection(null);
			});
		}
	
		void OnListViewPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Items")
			{
				((INotifyPropertyChanged)sender).PropertyChanged -= OnListViewPropertyChanged;

				View.RunOnUIThread (10, delegate {
					SetInitialSelection(null, true);
				});
			}
		}
	}		
	
}
