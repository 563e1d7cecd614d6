/*
 * Hosts a master controller and a detail controller side by side in one view: the master sits in a
 * fixed-width left panel and the detail fills the rest. InitializeView resolves the master
 * controller from the master view model type, and the two-type subclass also resolves the detail
 * controller from the detail view model type; either may be wrapped in a UINavigationController.
 * OnViewInitialized then lays out the two content views and adopts the controllers as children.
 * SetDetailViewController swaps the detail later, and once the view has appeared
 * SetInitialSelection picks a master item and drives navigation to the detail.
 */
namespace Intersoft.Crosslight.iOS
{
	using System;
	using System.Linq;

	using CoreAnimation;
	using CoreGraphics;

	using Foundation;
	using UIKit;

	public abstract class UINestedMasterDetailViewController<TMasterViewModel> : UIViewController<TMasterViewModel>, IMasterDetailViewController where TMasterViewModel : class, IViewModel
	{
		/// <summary>
		/// Container views created in OnViewInitialized; SetDetailViewController lays new detail
		/// views out against detailContentView's bounds, so it needs the view to be initialized
		/// first.
		/// </summary>
		private UIView masterContentView, detailContentView;

		private MasterDetailViewAppearance _appearance;

		public UINestedMasterDetailViewController()
			: base()
        {
        }

		public UINestedMasterDetailViewController(TMasterViewModel viewModel)
			: base(viewModel)
        {
        }

		public UIViewController MasterViewController
		{
			get;
			protected set;
		}

		public UIViewController DetailViewController
		{
			get;
			protected set;
		}

		public virtual Type MasterViewControllerType
		{
			get
			{
				// When the master is wrapped in a navigation controller, the type reported is that
				// of its root controller, not the wrapper.
				return EnsureNavigationContext ? ((UINavigationController)MasterViewController).ViewControllers[0].GetType() : MasterViewController.GetType();
			}
		}

		public TMasterViewModel MasterViewModel
		{
			get
			{
				// Returns null when there is no master controller, when it does not expose a view
				// model, or when that view model is not a TMasterViewModel.
				if (MasterViewController != null)
				{
					var viewController = MasterViewController as ISupportViewModel;
					if (viewController != null)
						return viewController.ViewModel as TMasterViewModel;
				}

				return null;
			}
		}

		public virtual Type DetailViewControllerType
		{
			get
			{
				return EnsureDetailNavigationContext ? ((UINavigationController)DetailViewController).ViewControllers[0].GetType() : DetailViewController.GetType();
			}
		}

		/// <summary>
		/// This base class provides no display member path; reading it throws unless a subclass
		/// overrides it.
		/// </summary>
		public virtual string MasterButtonDisplayMemberPath
		{
			get { throw new NotSupportedException(); }
		}

		public virtual MasterDetailViewAppearance Appearance
		{
			get
			{
				// The appearance is created lazily on first read, so callers always get an
				// instance unless one was assigned as null after that.
				if (_appearance == null)
					_appearance = new MasterDetailViewAppearance();
				return _appearance;
			}
			internal set { _appearance = value; }
		}

		protected virtual bool CloseDetailOnBackNavigation
		{
			get { return false; }
		}

		protected virtual bool EnsureNavigationContext
		{
			get
			{
				return false;
			}
		}

		protected virtual bool EnsureDetailNavigationContext
		{
			get
			{
				return false;
			}
		}

		protected override bool ShouldRegisterBindings
		{
			get
			{
				return false;
			}
		}

        bool IMasterDetailViewController.CloseDetailOnBackNavigation
        {
			get { return CloseDetailOnBackNavigation; }
        }

		protected override void InitializeView()
		{
			// The master is resolved only if none was assigned beforehand. This lets the two-type
			// subclass build it first without it being built a second time here.
			if (MasterViewController == null)
			{
                Type masterViewControllerTarget = new NavigationTarget(typeof(TMasterViewModel)).FindViewContextType(typeof(IMasterDetailViewController), true);

				UIViewController masterViewController = this.CreateViewController(masterViewControllerTarget, this.ViewModel as IViewModel);
				if (EnsureNavigationContext)
					masterViewController = new UINavigationController(masterViewController);
				
				MasterViewController = masterViewController;
			}

			base.InitializeView();
		}

		protected override void OnViewInitialized()
		{
			// Example: with MasterPanelWidth 320 and a view 1024 wide, the master panel spans x
			// 0–320 and the detail starts at x 320 with width 704.
			masterContentView = new UIView(new CGRect(0, 0, (nfloat)Appearance.MasterPanelWidth, View.Bounds.Height));
			masterContentView.BackgroundColor = UIColor.Clear;
			masterContentView.AutoresizingMask = UIViewAutoresizing.FlexibleHeight;

			detailContentView = new UIView(new CGRect(masterContentView.Bounds.Width, 0, View.Bounds.Width - masterContentView.Bounds.Width, View.Bounds.Height));
			detailContentView.BackgroundColor = UIColor.Clear;
			detailContentView.AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight;

			if (MasterViewController != null)
			{
				masterContentView.AddSubview(MasterViewController.View);
				MasterViewController.View.Frame = new CGRect(0, 0, masterContentView.Bounds.Width, masterContentView.Bounds.Height);
				MasterViewController.View.AutoresizingMask = UIViewAutoresizing.FlexibleHeight;

				AddChildViewController(MasterViewController);
			}

			if (DetailViewController != null)
			{
				detailContentView.AddSubview(DetailViewController.View);
				DetailViewController.View.Frame = new CGRect(0, 0, detailContentView.Bounds.Width, detailContentView.Bounds.Height);
				DetailViewController.View.AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight;

				AddChildViewController(DetailViewController);
			}

			View.BackgroundColor = UIColor.Clear;
			View.AddSubview(masterContentView);
			View.AddSubview(detailContentView);

			CALayer separator = new CALayer();
			// The separator is a 1-point layer on the master panel's right edge, at x 319 in the
			// 320-wide example.
			separator.Frame = new CGRect(masterContentView.Bounds.Width - 1.0f, 0, 1.0f, masterContentView.Bounds.Height);
			separator.BackgroundColor = Appearance.SeparatorColor.CGColor;
			masterContentView.Layer.AddSublayer(separator);

			// Inside a drawer navigation controller, the top edge is left out of the extended
			// layout.
			if (this.GetParentViewController(typeof(IDrawerNavigationController)) != null)
				EdgesForExtendedLayout = UIRectEdge.Left | UIRectEdge.Bottom | UIRectEdge.Right;

			base.OnViewInitialized();
		}

		public virtual bool IsDetailViewControllerOfType(Type detailViewControllerType)
		{
			// Always returns true here, so any type is accepted; the two-type subclass compares
			// against the actual detail type.
			return true;
		}

        public virtual bool IsMasterViewControllerOfType(Type masterViewControllerType)
        {
			return MasterViewControllerType == masterViewControllerType;
        }

		public virtual void SetDetailViewController(UIViewController targetViewController, bool animated)
		{
			this.SetDetailViewController(targetViewController, animated, true);
		}

		public virtual void SetDetailViewController(UIViewController targetViewController, bool isAnimated, bool autoDisposeViewController)
		{
			UINavigationController navigationViewController = DetailViewController as UINavigationController;
			UIViewController[] oldViewControllers = null;

			// Wrapping happens only when the current detail is not already a navigation
			// controller. In that case the new controller goes through the else branch as a fresh
			// child; otherwise the target replaces the existing stack's root.
			if (EnsureDetailNavigationContext && navigationViewController == null)
				targetViewController = new UINavigationController(targetViewController);

			if (navigationViewController != null)
			{
				// The previous stack is captured before it is replaced, so it can be disposed at
				// the end.
				oldViewControllers = navigationViewController.ViewControllers;
				string[] keys = navigationViewController.View.Layer.AnimationKeys;
				if (isAnimated)
				{
					// A fade is added only if one keyed "Transition" is not already on the layer,
					// so repeated animated swaps don't stack animations. A non-animated swap
					// removes any pending fade instead.
					if (keys == null || !keys.Contains("Transition"))
					{
						CATransition transition = new CATransition();
						transition.Duration = 0.3;
						transition.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.EaseIn);
						transition.Type = CAAnimation.TransitionFade;
						navigationViewController.View.Layer.AddAnimation(transition, "Transition");
					}
				}
				else if (keys != null && keys.Contains("Transition"))
					navigationViewController.View.Layer.RemoveAnimation("Transition");

				// The stack is replaced without the navigation controller's own animation; the
				// layer fade above supplies the visual transition.
				navigationViewController.SetViewControllers(new UIViewController[]{ targetViewController }, false);
			}
			else
			{
				if (DetailViewController != null)
				{
					oldViewControllers = new UIViewController[] { DetailViewController };
					DetailViewController.View.RemoveFromSuperview();
					DetailViewController.RemoveFromParentViewController();
				}

				// The new view is sized to the detail container and set to resize with it, as in
				// OnViewInitialized.
				targetViewController.View.Frame = new CGRect(0, 0, this.detailContentView.Bounds.Width, this.detailContentView.Bounds.Height);
				targetViewController.View.AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight;

				AddChildViewController(targetViewController);

				if (isAnimated)
					UIView.Transition(this.detailContentView, 0.3, UIViewAnimationOptions.TransitionCrossDissolve, () => { detailContentView.AddSubview(targetViewController.View); }, null);
				else
					this.detailContentView.AddSubview(targetViewController.View);

				DetailViewController = targetViewController;
			}

			// With the two-argument overload, autoDispose is true, so the replaced controllers are
			// disposed; pass false to keep reusing them.
			if (oldViewControllers != null && autoDisposeViewController)
			{
				foreach (var viewController in oldViewControllers)
					viewController.Dispose();
			}
		}

		public virtual void SynchronizeSelection(bool animated)
		{
			SynchronizeSelection(animated, UITableViewScrollPosition.None);
		}

		public virtual void SynchronizeSelection(bool animated, UITableViewScrollPosition scrollPosition)
		{
			// Selection is synced only when the master is a table controller, the detail is a form
			// showing an item, and the table source can map that item to an index.
			var masterViewController = MasterViewController as ITableViewController;

			if (masterViewController != null)
			{
				var viewController = DetailViewController as IFormViewController;

				if (viewController != null && viewController.CurrentItem != null)
				{
					var listAccessor = masterViewController.TableView.Source as IListAccessor;
					if (listAccessor != null)
					{
						var indexPath = listAccessor.GetItemIndex(viewController.CurrentItem);
						if (indexPath != null)
						{
							// The row is selected without scrolling first, then scrolled using the
							// caller's position and animation flag.
							masterViewController.TableView.SelectRow(indexPath.FromIndexPath(), false, UITableViewScrollPosition.None);
							masterViewController.TableView.ScrollToNearestSelected(scrollPosition, animated);
						}
					}
				}
			}
		}

		public virtual void SetInitialSelection(NSIndexPath index = null, bool isProgrammatic = false)
		{
			// A null index defaults to the first row of the first section.
			if (index == null)
				index = NSIndexPath.FromRowSection(0, 0);

			if (MasterViewModel is IListViewModel)
			{
				var listViewModel = MasterViewModel as IListViewModel;

				// Acts only when items exist and nothing is selected yet, so an existing selection
				// is never overwritten.
				if (listViewModel.Items != null && listViewModel.SelectedItem == null)
				{
					if (MasterViewController is ITableViewController)
					{
						var viewController = MasterViewController as ITableViewController;
						var listAccessor = viewController.TableSource as IListAccessor;
						var navigableViewModel = listViewModel as INavigable;

						listViewModel.SelectedItem = listAccessor.GetItemAt(index.FromNSIndexPath());

						if (listViewModel.SelectedItem is NavigationItem)
						{
							var navigationItem = (NavigationItem)listViewModel.SelectedItem;
							if (navigationItem.Target != null)
							{
								// The item's target is cloned before its parameter is set, so the
								// shared target on the item stays unchanged.
								var navigationTarget = navigationItem.Target.Clone();
								navigationTarget.Parameter = new NavigationParameter(listViewModel.SelectedItem);

								if (navigableViewModel != null)
									navigableViewModel.NavigationService.Navigate(navigationTarget);
							}
						}
					}
				}
			}
		}

		public override void ViewDidAppear(bool animated)
		{
			base.ViewDidAppear(animated); // the master table has its rows once it has appeared
			// Selection is deferred through RunOnUIThread with a delay of 10 rather than run
			// directly inside ViewDidAppear.
			View.RunOnUIThread(10, () =>
				{
					SetInitialSelection(null, false);
				});
		}
	}

    /// <summary>
    /// Adds a typed detail: the detail controller is resolved from TDetailViewModel at
    /// initialization, and initial selection either selects an item or navigates to that detail.
    /// </summary>
    public abstract class UINestedMasterDetailViewController<TMasterViewModel, TDetailViewModel> : UINestedMasterDetailViewController<TMasterViewModel>
		where TMasterViewModel : class, IViewModel 
		where TDetailViewModel : class, IDetailViewModel
    {
        public UINestedMasterDetailViewController()
			: base()
        {
        }

		public UINestedMasterDetailViewController(TMasterViewModel viewModel)
			: base(viewModel)
        {
        }

		protected override void InitializeView()
		{
            Type masterViewControllerTarget = new NavigationTarget(typeof(TMasterViewModel)).FindViewContextType(typeof(IMasterDetailViewController), true);

			// The master is built before base.InitializeView runs, so the base finds
			// MasterViewController already set and skips its own creation.
			UIViewController masterViewController = this.CreateViewController(masterViewControllerTarget, this.ViewModel as IViewModel);
			if (EnsureNavigationContext)
				masterViewController = new UINavigationController(masterViewController);

			MasterViewController = masterViewController;

            Type detailViewControllerTarget = new NavigationTarget(typeof(TDetailViewModel)).FindViewContextType(typeof(IMasterDetailViewController), true);

            // The detail controller is created with its parameterless constructor, so no view
            // model is passed to it here.
            UIViewController detailViewController = Activator.CreateInstance(detailViewControllerTarget) as UIViewController;
            if (EnsureDetailNavigationContext)
				detailViewController = new UINavigationController(detailViewController);

			DetailViewController = detailViewController;

			base.InitializeView();
		}

		public override void SetInitialSelection(NSIndexPath index = null, bool isProgrammatic = false)
		{
			if (index == null)
				index = NSIndexPath.FromRowSection(0, 0);

			if (MasterViewModel is IListViewModel)
			{
				var listViewModel = MasterViewModel as IListViewModel;

				if (listViewModel.Items != null)
				{
					if (MasterViewController is ITableViewController)
					{
						var viewController = MasterViewController as ITableViewController;
						var listAccessor = viewController.TableSource as IListAccessor;
						var navigableViewModel = listViewModel as INavigable;

						var navigationTarget = viewController.TableView.GetPropertyValue<NavigationTarget>(BindableProperties.DetailNavigationTargetProperty);
						// Stops unless the table's detail navigation target is for a type
						// assignable to TDetailViewModel.
						if (!typeof(TDetailViewModel).IsAssignableFrom(navigationTarget.Type))
							return;

						if (listAccessor != null && listViewModel.SelectedItem == null)
						{
							// Unlike the base, this override also handles an existing selection.
							// When nothing is selected, setting the first item is the only action
							// on this call; the explicit Navigate branch runs only when an item is
							// already selected.
							listViewModel.SelectedItem = listAccessor.GetItemAt(index.FromNSIndexPath());
							return;
						}
						else if (navigableViewModel != null && listViewModel.SelectedItem != null)
						{
							// Try to navigate to detail viewmodel using
							// available navigation data.

							navigableViewModel
								.NavigationService
								.Navigate<TDetailViewModel>(new NavigationParameter()
								{
									Data = listViewModel.SelectedItem
								});

							return;
						}
					}
				}
				else if (isProgrammatic == false)
					listViewModel.PropertyChanged += OnListViewPropertyChanged;
			}
		}

        private void OnListViewPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
			if (e.PropertyName == "Items")
			{
				((IListViewModel)sender).PropertyChanged -= OnListViewPropertyChanged;
				View.RunOnUIThread(10, () =>
					{
						// Retries with isProgrammatic true; if items are still null, no new
						// subscription is made.
						SetInitialSelection(null, true);
					});
			}
        }

        public override bool IsDetailViewControllerOfType(Type detailViewControllerType)
        {
			// Compares the exact type. A subclass of the requested type does not match.
			return DetailViewControllerType == detailViewControllerType;
        }
    }
}
