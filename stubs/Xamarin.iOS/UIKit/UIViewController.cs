// Stand-in for Apple's UIKit view controller (UIViewController): it loads its view on first use, keeps its
// parent, children and presented controller, and runs its appearance lifecycle when shown, pushed, presented or
// dismissed.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    [Register("UIViewController")]
    public class UIViewController : UIResponder, IUIContentContainer
    {
        private readonly List<UIViewController> children = new List<UIViewController>();
        private UIView view;
        private UINavigationItem navigationItem;
        private string title;
        private bool? appearing;

        public UIViewController() { }
        public UIViewController(NSObjectFlag t) : base(t) { }
        public UIViewController(IntPtr handle) : base(handle) { }
        public UIViewController(NSCoder coder) : base(coder) { }
        public UIViewController(string nibName, NSBundle bundle) { }

        public bool IsViewLoaded { get { return view != null; } }
        public UIStoryboard Storyboard { get; internal set; }

        public virtual string Title
        {
            get { return title; }
            set { title = value; NavigationItem.Title = value; }
        }

        public virtual UIView View
        {
            get
            {
                if (view == null)
                {
                    LoadView();
                    if (view == null) view = new UIView();
                    view.ViewController = this;
                    ViewDidLoad();
                }
                return view;
            }
            set { view = value; if (value != null) value.ViewController = this; }
        }

        public virtual UINavigationItem NavigationItem { get { return navigationItem ?? (navigationItem = new UINavigationItem(title)); } }
        public virtual bool Editing { get; set; }
        public virtual UIBarButtonItem EditButtonItem
        {
            get
            {
                if (editButtonItem == null)
                {
                    editButtonItem = new UIBarButtonItem(UIBarButtonSystemItem.Edit);
                    editButtonItem.Clicked += (s, e) => SetEditing(!Editing, true);
                }
                return editButtonItem;
            }
        }

        private UIBarButtonItem editButtonItem;

        public virtual UIViewController ParentViewController { get; private set; }
        public virtual UIViewController PresentingViewController { get { return presenting ?? (ParentViewController != null ? ParentViewController.PresentingViewController : null); } }
        private UIViewController presenting;
        public virtual UIViewController PresentedViewController { get; private set; }
        public UIViewController[] ChildViewControllers { get { return children.ToArray(); } }
        public virtual UINavigationController NavigationController { get { return Ancestor<UINavigationController>(); } }
        public virtual UISplitViewController SplitViewController { get { return Ancestor<UISplitViewController>(); } }
        public virtual UISearchDisplayController SearchDisplayController { get; set; }
        public bool IsMovingToParentViewController { get; internal set; }
        public bool IsMovingFromParentViewController { get; internal set; }
        public bool IsBeingDismissed { get; internal set; }

        public virtual UIModalPresentationStyle ModalPresentationStyle { get; set; }
        public virtual UIModalTransitionStyle ModalTransitionStyle { get; set; }
        public virtual IUIViewControllerTransitioningDelegate TransitioningDelegate { get; set; }
        public virtual UIPresentationController PresentationController { get { return presentationController ?? (presentationController = new UIPresentationController(this, PresentingViewController)); } }
        internal UIPresentationController presentationController;

        public virtual CGSize PreferredContentSize { get; set; }
        public virtual UIRectEdge EdgesForExtendedLayout { get; set; } = UIRectEdge.All;

        public virtual UIInterfaceOrientation InterfaceOrientation { get { return UIApplication.SharedApplication.StatusBarOrientation; } }
        public virtual bool ShouldAutorotate() { return true; }
        public virtual void WillRotate(UIInterfaceOrientation toInterfaceOrientation, double duration) { foreach (var c in children) c.WillRotate(toInterfaceOrientation, duration); }
        public virtual void DidRotate(UIInterfaceOrientation fromInterfaceOrientation) { foreach (var c in children) c.DidRotate(fromInterfaceOrientation); }
        public virtual UIStatusBarStyle PreferredStatusBarStyle() { return UIStatusBarStyle.Default; }
        public virtual bool PrefersStatusBarHidden() { return false; }
        public virtual UIStatusBarAnimation PreferredStatusBarUpdateAnimation { get { return UIStatusBarAnimation.Fade; } }
        public virtual void SetNeedsStatusBarAppearanceUpdate() { }

        public virtual void LoadView() { view = new UIView { AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight }; }
        public virtual void ViewDidLoad() { }
        public virtual void ViewWillAppear(bool animated) { }
        public virtual void ViewDidAppear(bool animated) { }
        public virtual void ViewWillDisappear(bool animated) { }
        public virtual void ViewDidDisappear(bool animated) { }
        public virtual void ViewDidLayoutSubviews() { }
        public virtual void DidReceiveMemoryWarning() { foreach (var c in children) c.DidReceiveMemoryWarning(); }
        public virtual void SetEditing(bool editing, bool animated) { Editing = editing; }

        public virtual void PrepareForSegue(UIStoryboardSegue segue, NSObject sender) { }
        public virtual bool ShouldPerformSegue(string segueIdentifier, NSObject sender) { return true; }

        /// <summary>
        /// Adds a child; when this controller is shown, the child appears once the work under way is done, if its
        /// view was put in this controller's view by then (as a view entering the window makes it appear).
        /// </summary>
        public virtual void AddChildViewController(UIViewController childController)
        {
            if (!AddChild(childController) || !IsAppeared) return;
            BeginInvokeOnMainThread(() =>
            {
                if (childController.ParentViewController != this || !IsAppeared || childController.IsAppeared || childController.appearing != null || !childController.IsViewLoaded) return;
                for (var view = childController.View.Superview; view != null; view = view.Superview)
                    if (view == View)
                    {
                        childController.BeginAppearanceTransition(true, false);
                        childController.EndAppearanceTransition();
                        return;
                    }
            });
        }

        public virtual void Transition(UIViewController fromViewController, UIViewController toViewController, double duration, UIViewAnimationOptions options, Action animations, Action<bool> completionHandler)
        {
            var shown = IsAppeared;
            if (shown) { fromViewController.BeginAppearanceTransition(false, duration > 0); toViewController.BeginAppearanceTransition(true, duration > 0); }
            var container = fromViewController.View.Superview;
            if (container != null) container.AddSubview(toViewController.View);
            if (animations != null) animations();
            fromViewController.View.RemoveFromSuperview();
            if (shown) { fromViewController.EndAppearanceTransition(); toViewController.EndAppearanceTransition(); }
            if (completionHandler != null) completionHandler(true);
        }

        public virtual void RemoveFromParentViewController()
        {
            var parent = ParentViewController;
            if (parent == null) return;
            if (IsAppeared)
            {
                BeginAppearanceTransition(false, false);
                EndAppearanceTransition();
            }
            parent.children.Remove(this);
            ParentViewController = null;
            DidMoveToParentViewController(null);
        }

        internal bool AddChild(UIViewController childController)
        {
            if (childController.ParentViewController == this) return false;
            childController.RemoveFromParentViewController();
            children.Add(childController);
            childController.ParentViewController = this;
            return true;
        }

        public virtual void DidMoveToParentViewController(UIViewController parent) { }

        public virtual CGSize GetSizeForChildContentContainer(IUIContentContainer contentContainer, CGSize parentContainerSize) { return parentContainerSize; }
        public virtual IUIViewControllerTransitionCoordinator GetTransitionCoordinator() { return transitionCoordinator ?? (ParentViewController != null ? ParentViewController.GetTransitionCoordinator() : null); }
        internal UIViewControllerTransitionContext transitionCoordinator;

        public virtual void PresentViewController(UIViewController viewControllerToPresent, bool animated, Action completionHandler)
        {
            var presenter = this;
            while (presenter.ParentViewController != null) presenter = presenter.ParentViewController;
            if (presenter.PresentedViewController != null)
            {
                presenter.PresentedViewController.PresentViewController(viewControllerToPresent, animated, completionHandler);
                return;
            }

            var presented = viewControllerToPresent;
            presenter.PresentedViewController = presented;
            presented.presenting = presenter;
            var transitions = presented.TransitioningDelegate as UIViewControllerTransitioningDelegate;
            presented.presentationController = presented.ModalPresentationStyle == UIModalPresentationStyle.Custom && transitions != null
                ? transitions.GetPresentationControllerForPresentedViewController(presented, presenter, this) : null;
            var presentation = presented.presentationController ?? (presented.presentationController = new UIPresentationController(presented, presenter));
            var window = presenter.View.Window;
            presentation.ContainerView = new UIView(window != null ? window.Bounds : presenter.View.Bounds);
            if (window != null) window.AddSubview(presentation.ContainerView);
            var animator = transitions != null ? transitions.GetAnimationControllerForPresentedController(presented, presenter, this) : null;
            var context = new UIViewControllerTransitionContext(presenter, presented, presentation.ContainerView, animated, animator, presentation.ShouldRemovePresentersView, true);
            presentation.PresentationTransitionWillBegin();
            context.Run(() => { presented.View.Frame = presentation.FrameOfPresentedViewInContainerView; presentation.ContainerView.AddSubview(presented.View); }, () =>
            {
                presentation.ContainerViewWillLayoutSubviews();
                if (completionHandler != null) completionHandler();
            });
        }

        public virtual void DismissViewController(bool animated, Action completionHandler)
        {
            var presented = PresentedViewController;
            if (presented == null)
            {
                if (PresentingViewController != null)
                    PresentingViewController.DismissViewController(animated, completionHandler);
                else if (completionHandler != null)
                    completionHandler();
                return;
            }

            if (presented.PresentedViewController != null)
                presented.DismissViewController(false, null);
            var transitions = presented.TransitioningDelegate as UIViewControllerTransitioningDelegate;
            var animator = transitions != null ? transitions.GetAnimationControllerForDismissedController(presented) : null;
            var presentation = presented.PresentationController;
            var context = new UIViewControllerTransitionContext(presented, this, presentation.ContainerView, animated, animator, true, presentation.ShouldRemovePresentersView);
            presented.IsBeingDismissed = true;
            presentation.DismissalTransitionWillBegin();
            context.Run(() => presented.View.RemoveFromSuperview(), () =>
            {
                presentation.DismissalTransitionDidEnd(true);
                if (presentation.ContainerView != null) presentation.ContainerView.RemoveFromSuperview();
                PresentedViewController = null;
                presented.presenting = null;
                presented.presentationController = null;
                presented.IsBeingDismissed = false;
                if (completionHandler != null) completionHandler();
            });
        }

        public virtual void PresentModalViewController(UIViewController modalViewController, bool animated) { PresentViewController(modalViewController, animated, null); }

        /// <summary>
        /// Starts the appearance (or disappearance) of the view: loads it and calls ViewWillAppear (ViewWillDisappear),
        /// then the controllers whose views show inside it. The host's window calls it when it shows a root controller.
        /// </summary>
        public void BeginAppearanceTransition(bool isAppearing, bool animated)
        {
            if (isAppearing) _ = View;
            if (appearing == isAppearing || (appearing == null && IsAppeared == isAppearing)) return;
            appearing = isAppearing;
            if (isAppearing) { WillAppear(); ViewWillAppear(animated); } else ViewWillDisappear(animated);
            foreach (var child in AppearingChildren) child.BeginAppearanceTransition(isAppearing, animated);
            this.animated = animated;
        }

        public void EndAppearanceTransition()
        {
            if (appearing == null) return;
            var isAppearing = appearing.Value;
            appearing = null;
            IsAppeared = isAppearing;
            if (isAppearing)
            {
                View.LayoutIfNeeded();
                ViewDidLayoutSubviews();
            }
            foreach (var child in AppearingChildren) child.EndAppearanceTransition();
            if (isAppearing) ViewDidAppear(animated); else ViewDidDisappear(animated);
        }

        private bool animated;

        internal bool IsAppeared { get; private set; }
        internal virtual void WillAppear() { }
        internal virtual IEnumerable<UIViewController> AppearingChildren { get { return children.ToArray(); } }

        internal T Ancestor<T>() where T : UIViewController
        {
            for (var c = ParentViewController; c != null; c = c.ParentViewController)
                if (c is T) return (T)c;
            return null;
        }
    }
}
