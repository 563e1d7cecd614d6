/*
 * Carries out navigation for one view model on iOS. Initialize records the view model, its view
 * controller and that controller's navigation controller. Navigate then finds or creates the
 * target view controller and shows it in one of several ways: as a new window root, in a popover,
 * as master-detail or drawer content, pushed on the navigation stack, or presented modally. Close
 * reverses this by dismissing a presented controller, closing a popover or popping the stack. The
 * static LastNavigationInitiator is shared by every instance, supplies the popover anchor when no
 * command initiator exists, and is cleared by Navigate after a successful push, popover or modal
 * navigation.
 */
using System;
using System.Linq;
using System.Reflection;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS.Services
{
    public class NavigationService : INavigationService
    {
#region Private Fields

        /// <summary>
        /// The stack that forward navigations push onto. It is set by Initialize and, if that left
        /// it null, filled during Navigate from a drawer's center controller.
        /// </summary>
        private UINavigationController navigationController;
        /// <summary>
        /// Assigned in Navigate only when no navigation controller was found. Once it is set,
        /// forward navigations that no detail controller takes replace the drawer content instead
        /// of pushing.
        /// </summary>
        private IDrawerNavigationController drawerNavigationController;
        private IViewModel viewModel;
        private UIViewController viewController;
        /// <summary>
        /// Set only by Initialize. Navigate returns false while it is false, after its forward-mode
        /// container lookups have run.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Static, so every NavigationService sees the same value through LastNavigationInitiator.
        /// </summary>
        private static object previousNavigationInitiator;

#endregion

        /// <summary>
        /// Holds the bar button item or view that started a navigation. Navigate uses it as the
        /// popover anchor when CommandManager.LastCommandInitiator is null.
        /// </summary>
        public static object LastNavigationInitiator
        {
            get { return previousNavigationInitiator; }
            set { previousNavigationInitiator = value; }
        }

        /// <summary>
        /// Gets or sets the root modal view that spans multiple navigation stacks.
        /// </summary>
        public IViewContext RootModalView { get; private set; }

#region Public API

        void INavigationService.Initialize(IViewModel viewModel)
        {
            this.viewModel = viewModel;

            // The navigation controller is the view context itself if that is a
            // UINavigationController, and otherwise that controller's NavigationController. It
            // stays null for a controller outside any navigation stack or for a view context that
            // is not a UIViewController.
            this.viewController = BindingManager.GetViewContext(this.viewModel) as UIViewController;

            this.navigationController = FindNavigationController((IViewContext)this.viewController);

            this.initialized = true;
        }

        /// <summary>
        /// Pushes a new View Controller associated with the specified view model
        /// onto the navigation stack.
        /// </summary>
        /// <typeparam name="TViewModel">The type of the target view model to navigate.</typeparam>
        /// <returns>True, if the navigation was successful, otherwise false.</returns>
        public bool Navigate<TViewModel>() where TViewModel : class, IViewModel
        {
            return this.Navigate(new NavigationTarget(typeof(TViewModel)));
        }

        /// <summary>
        /// Pushes a new View Controller associated with the specified view model
        /// onto the navigation stack.
        /// </summary>
        /// <typeparam name="TViewModel">The type of the target view model to navigate.</typeparam>
        /// <param name="targetName">The name of the target to navigate to.</param>
        /// <returns>True, if the navigation was successful, otherwise false.</returns>
        public bool Navigate<TViewModel>(string targetName) where TViewModel : class, IViewModel
        {
            return this.Navigate(new NavigationTarget(typeof(TViewModel), targetName));
        }

        /// <summary>
        /// Pushes a new View Controller associated with the specified view model
        /// onto the navigation stack passing optional parameter.
        /// </summary>
        /// <typeparam name="TViewModel">The type of the target view model to navigate.</typeparam>
        /// <param name="parameter">Additional data that is needed by the target, e.g. fields to show.</param>
        /// <returns>True, if the navigation was successful, otherwise false.</returns>
        public virtual bool Navigate<TViewModel>(NavigationParameter parameter) where TViewModel : class, IViewModel
        {
            var target = new NavigationTarget(typeof(TViewModel));

            target.Parameter = parameter;
            return this.Navigate(target);
        }

        /// <summary>
        /// Pushes a new View Controller associated with the specified view model
        /// onto the navigation stack passing optional parameter.
        /// </summary>
        /// <param name="parameter">Additional data that is needed by the target, e.g. fields to show.</param>
        /// <param name="resultCallback">The method to execute in case the navigation target finishes asynchronously and returns a <see cref="NavigationResult"/>.</param>
        /// <typeparam name="TViewModel">The type of the target view model to navigate.</typeparam>
        /// <returns>True, if the navigation was successful, otherwise false.</returns>
        public virtual bool Navigate<TViewModel>(NavigationParameter parameter, Action<NavigationResult> resultCallback) where TViewModel : class, IViewModel
        {
            var target = new NavigationTarget(typeof(TViewModel));
            
            target.Parameter = parameter;
            return this.Navigate(target, resultCallback);
        }

        /// <summary>
        /// Navigates to a specific navigation target.
        /// </summary>
        /// <param name="target">The navigation target that contains all information to identitfy the target context and additional parameters.</param>
        /// <returns><c>true</c> if the navigation was successful, otherwise <c>false</c>.</returns>
        public bool Navigate(NavigationTarget target)
        {
            // Passes a null callback, so no result is reported when a modally presented target is
            // dismissed.
            return this.Navigate(target, null);
        }

        /// <summary>
        /// Navigates to a specific navigation target.
        /// </summary>
        /// <param name="target">The navigation target that contains all information to identitfy the target context and additional parameters.</param>
        /// <param name="resultCallback">The method to execute in case the navigation target finishes asynchronously and returns a <see cref="NavigationResult"/>.</param>
        /// <returns><c>true</c> if the navigation was successful, otherwise <c>false</c>.</returns>
        public bool Navigate(NavigationTarget target, Action<NavigationResult> resultCallback)
        {
            // These locals carry the forward-mode lookups into the later choice between detail,
            // drawer, stack and modal presentation.
            UIViewController viewContextController = null;
            IMasterDetailViewController masterDetailViewController = null;

            var navigableContext = this.viewModel as INavigable;
            INavigable navigableViewModel = null;

            bool rootViewControlled = false;
            bool isInDetailNavigation = false;

            if (target == null)
            {
                throw new ArgumentNullException("target", "target cannot be null");
            }

            // Forward mode resolves the containers around the current view. It looks for a
            // master-detail parent and, when Initialize found no navigation controller, a drawer
            // whose center controller then serves as the stack.
            if (target.Parameter.NavigationMode == NavigationMode.Forward)
            {
                viewContextController = BindingManager.GetViewContext(this.viewModel) as UIViewController;
                
                masterDetailViewController = viewContextController.GetParentViewController(typeof(IMasterDetailViewController)) as IMasterDetailViewController;

                // A controller that is the key window's root has no parent to search, so it is
                // used as the master-detail controller itself. The as-cast leaves null when it
                // does not implement the interface.
                if (viewContextController == UIApplication.SharedApplication.KeyWindow.RootViewController)
                {
                    masterDetailViewController = viewContextController as IMasterDetailViewController;
                }
                
                if (this.navigationController == null)
                {
                    this.drawerNavigationController = viewContextController.GetParentViewController(typeof(IDrawerNavigationController)) as IDrawerNavigationController;
                    
                    if (this.drawerNavigationController != null)
                    {
                        this.navigationController = this.drawerNavigationController.CenterViewController;
                    }
                }

                // isInDetailNavigation later lets the master-detail controller take targets of its
                // detail type, and it also suppresses the exception for a missing navigation
                // controller.
                if (masterDetailViewController != null)
                {
                    isInDetailNavigation = true;
                }
            }

            // This check follows the forward lookups, so those still run and may fill
            // navigationController and drawerNavigationController before false is returned.
            if (!this.initialized)
            {
                return false;
            }

            // first check if we need to look for a registered target of interface type UIViewController
            UIViewController targetController = null;

            // With ReuseExistingTarget, the first registered view context for the target that is
            // not active is reused. Active ones are skipped, and when none remains a new
            // controller is created below.
            if (target.Parameter.ReuseExistingTarget)
            {
                IViewContext[] viewContexts = BindingManager.GetViewContext(target);
                targetController = viewContexts.FirstOrDefault(o => !(o as UIViewController).IsActive()) as UIViewController;
            }

            if (targetController == null)
            {
                // The view context type is resolved from the target and instantiated with
                // Activator when it has no StoryboardAttribute, and from a storyboard otherwise.
                var targetType = ApplicationManager.FindViewContextType(target, (Type)null);

                // create an instance of the target type
                if (targetType != null)
                {
                    var storyboardAttribute = targetType.GetAttribute<StoryboardAttribute>();
                    if (storyboardAttribute == null)
                    {
                        targetController = Activator.CreateInstance(targetType) as UIViewController;
                    }
                    else
                    {
                        // The storyboard identifier defaults to the class name unless the
                        // attribute's Id is set. For example, a class OrderViewController with an
                        // empty Id and NibName "Main" is instantiated under the identifier
                        // OrderViewController from the Main storyboard, while an empty NibName
                        // uses the current navigation controller's storyboard.
                        var viewControllerName = targetType.Name;
                        if (!string.IsNullOrEmpty (storyboardAttribute.Id))
                            viewControllerName = storyboardAttribute.Id;

                        if (String.IsNullOrEmpty(storyboardAttribute.NibName))
                            targetController = this.navigationController.Storyboard.InstantiateViewController(viewControllerName);
                        else
                            targetController = UIStoryboard.FromName(storyboardAttribute.NibName, null).InstantiateViewController(viewControllerName);
                    }
                }
            }

            // When no type resolves or the instance is not a UIViewController, the method falls
            // through and returns false.
            if (targetController != null)
            {
                var navigationAttribute = targetController.GetType().GetAttribute<RegisterNavigationAttribute>();
                // A target registered as a root view replaces the root view controller of the
                // current view's window instead of joining any stack.
                if (navigationAttribute != null && navigationAttribute.IsRootView)
                {
                    var currentWindow = this.viewController.View.Window;

                    var appDelegate = (UIApplicationDelegate)UIApplication.SharedApplication.Delegate;
                    // IgnoreWillPresent is raised only for the duration of the root swap and
                    // lowered right after it.
                    appDelegate.IgnoreWillPresent = true;

                    // When animated, the root is assigned first and a 0.5 second cross-dissolve
                    // with ease-in runs on the window. Both of its blocks are empty.
                    if (target.Parameter.Animated)
                    {
                        currentWindow.RootViewController = targetController;
                        
                        UIView.Transition(currentWindow, 0.50, UIViewAnimationOptions.TransitionCrossDissolve | UIViewAnimationOptions.CurveEaseIn, 
                            () => {
                                // Do nothing.
                            }, 
                            () => 
                            {
                            });
                    }
                    else
                    {
                        currentWindow.RootViewController = targetController;
                    }

                    appDelegate.IgnoreWillPresent = false;
                    
                    rootViewControlled = true;
                }
                else if (this.navigationController == null && this.drawerNavigationController == null &&
                         !isInDetailNavigation && target.Parameter.NavigationMode == NavigationMode.Forward)
                {
                    // Only forward navigation needs a container. With no stack, no drawer and no
                    // master-detail parent it throws, while other modes go on to present the
                    // target modally from the current controller.
                    throw new InvalidOperationException("The navigation controller for this service cannot be located.");
                }

                if (target.Parameter.ConfigureTargetAction != null)
                {
                    // The configure action runs once with the target as its view context and is
                    // then cleared, so a later navigation with the same parameter does not run it
                    // again.
                    target.Parameter.ConfigureTargetAction((targetController as IViewContext));
                    target.Parameter.ConfigureTargetAction = null;
                }

                if (targetController is INavigationContext)
                {
                    ((INavigationContext)targetController).DetermineNavigationMode(target.Parameter);
                }

                // Captured before the style switches below can overwrite ModalPresentationStyle,
                // so that a target declaring a Custom presentation gets Custom back before a modal
                // presentation.
                bool presentedModally = targetController.ModalPresentationStyle == UIModalPresentationStyle.Custom;
                if (!rootViewControlled)
                {
                    // Default and DefaultPage both map to CoverVertical, and SlideAlong maps to
                    // PartialCurl. A value not listed leaves the controller's own transition style
                    // unchanged.
                    switch (target.Parameter.ModalTransitionStyle)
                    {
                        case ModalTransitionStyle.Default:
                        case ModalTransitionStyle.DefaultPage:
                            targetController.ModalTransitionStyle = UIModalTransitionStyle.CoverVertical;
                            break;
                        case ModalTransitionStyle.FlipHorizontal:
                            targetController.ModalTransitionStyle = UIModalTransitionStyle.FlipHorizontal;
                            break;
                        case ModalTransitionStyle.CrossDissolve:
                            targetController.ModalTransitionStyle = UIModalTransitionStyle.CrossDissolve;
                            break;
                        case ModalTransitionStyle.SlideAlong:
                            targetController.ModalTransitionStyle = UIModalTransitionStyle.PartialCurl;
                            break;
                    }
                    
                    switch (target.Parameter.ModalPresentationStyle)
                    {
                        // Default sets CurrentContext only when the navigation controller does not
                        // report IsOS8. Otherwise the controller keeps its own presentation style.
                        case ModalPresentationStyle.Default:
                            if (!this.navigationController.IsOS8())
                            {
                                targetController.ModalPresentationStyle = UIModalPresentationStyle.CurrentContext;
                            }
                            break;
                        case ModalPresentationStyle.FullScreen:
                            targetController.ModalPresentationStyle = UIModalPresentationStyle.FullScreen;
                            break;
                        case ModalPresentationStyle.FormSheet:
                            targetController.ModalPresentationStyle = UIModalPresentationStyle.FormSheet;
                            break;
                        case ModalPresentationStyle.PageSheet:
                            targetController.ModalPresentationStyle = UIModalPresentationStyle.PageSheet;
                            break;
                    }
                }

                // These later assignments win over the switch. Blur forces OverCurrentContext and
                // SlideAlong then forces FullScreen, so a blurred SlideAlong target ends up
                // FullScreen.
                if (targetController is ISupportVisualEffect)
                {
                    // Set the Visual Effect if it is supported.
                    if (((ISupportVisualEffect)targetController).EnableBlurEffect)
                    {
                        targetController.ModalPresentationStyle = UIModalPresentationStyle.OverCurrentContext;
                    }
                }

                if (target.Parameter.ModalTransitionStyle == ModalTransitionStyle.SlideAlong)
                {
                    targetController.ModalPresentationStyle = UIModalPresentationStyle.FullScreen;
                }

                // If the current view model is INavigable and ShouldNavigate returns false,
                // Navigate returns false with no push, popover or modal presentation.
                if (navigableContext != null && !navigableContext.ShouldNavigate(target))
                {
                    return false;
                }

                if (targetController is ISupportViewModel)
                {
                    navigableViewModel = ((ISupportViewModel)targetController).ViewModel as INavigable;
                }

                // The target's view model receives the parameter data, the navigation mode and the
                // current view model as sender before the target is pushed or presented.
                if (navigableViewModel != null)
                {
                    navigableViewModel.Navigated(new NavigatedParameter
                     {
                        Data = target.Parameter.Data, 
                        NavigationMode = target.Parameter.NavigationMode,
                        Sender = this.viewModel
                    });
                }

                if (rootViewControlled)
                {
                    // For a root swap the target's view model becomes the application's
                    // RootViewModel. It is null when that view model is not INavigable.
                    var context = ServiceProvider.GetService<IApplicationService>().GetContext();
                    context.RootViewModel = navigableViewModel as IViewModel;
                    return true;
                }

                var isPresentableInPopover = false;
                // Popovers are used only on pad devices when PreferPopover is set and the
                // navigation controller is not inside a split view controller. Every other case
                // goes through the forward or modal branch below.
                var device = ServiceProvider.GetService<IApplicationService>().GetContext().Device;

                // the phone device does not have enough space to show the navigational content in popover
                // only Pad devices can show the popover view
                if (device.Kind == DeviceKind.PadDevice && target.Parameter.PreferPopover && !this.navigationController.IsInSplitViewController())
                {
                    isPresentableInPopover = true;
                }

                if (isPresentableInPopover)
                {
                    // The popover anchor is the last command initiator, falling back to
                    // LastNavigationInitiator. With neither, nothing is shown, yet Navigate still
                    // returns true.
                    var command = CommandManager.LastCommandInitiator;
                    
                    if (command == null)
                    {
                        command = NavigationService.LastNavigationInitiator;
                    }
                    
                    if (command != null)
                    {
                        // The controller is flagged through ManagedPropertyBag as shown inside a
                        // popover.
                        ManagedPropertyBag.SetValue(targetController, "IsInPopover", true);
                        
                        var barButton = command as UIBarButtonItem;
                        var view = command as UIView;

                        // With EnsureNavigationContext, the target is wrapped in a new
                        // UINavigationController that becomes the popover content.
                        var popover = new UIPopoverController(target.Parameter.EnsureNavigationContext ? new UINavigationController(targetController) : targetController);

                        // The size is applied only when Flags has PopoverContentWidth, but
                        // PopoverContentHeight is read too, so both keys must be present. Each
                        // value must be a boxed float for the unboxing casts.
                        if (target.Parameter.Flags != null && target.Parameter.Flags.ContainsKey("PopoverContentWidth"))
                        {
                            popover.PopoverContentSize = new CGSize((float)target.Parameter.Flags["PopoverContentWidth"],
                                                                    (float)target.Parameter.Flags["PopoverContentHeight"]);
                        }
                        
                        // A bar button item anchors the popover to itself and a view anchors it to
                        // its own bounds. Any other initiator type presents nothing.
                        if (barButton != null)
                        {
                            popover.PresentFromBarButtonItem(barButton, UIPopoverArrowDirection.Any, true);
                        }
                        else if (view != null)
                        {
                            popover.PresentFromRect(view.Bounds, view, UIPopoverArrowDirection.Any, true);
                        }
                        
                        // On dismissal the target is notified only if it implements
                        // IPopoverNotification.
                        popover.DidDismiss += (sender, e) =>
                        {
                            if (targetController is IPopoverNotification)
                            {
                                ((IPopoverNotification)targetController).PopoverDismissed();
                            }
                        };
                        
                        // Registration lets Close find this popover by its controller, dismiss it
                        // and unregister it.
                        PopoverManager.Register(popover);
                    }
                }
                else
                {
                    // update the navigation target view controller
                    if (target.Parameter.NavigationMode == NavigationMode.Forward)
                    {
                        // Forward mode tries these destinations in order: a split view controller
                        // in a popover whose detail accepts the target type, then the
                        // master-detail parent found earlier, then the drawer, and last the
                        // navigation stack. Dialog targets skip both detail cases.
                        IMasterDetailViewController viewController = null;

                        // check if current view controller switch container is detail of master detail controller
                        if (this.navigationController != null)
                        {
                            viewController = this.navigationController.GetSplitViewControllerInPopover() as IMasterDetailViewController;
                        }

                        // check if the SplitViewController implements IMasterDetailViewController interface and its detaill requires targetType
                        if (viewController != null && viewController.IsDetailViewControllerOfType(targetController.GetType()) &&
                            target.Parameter.NavigationTargetKind != NavigationTargetKind.Dialog)
                        {
                            viewController.SetDetailViewController(targetController, false);
                        }
                        else if (isInDetailNavigation && masterDetailViewController.IsDetailViewControllerOfType(targetController.GetType()) &&
                                 target.Parameter.NavigationTargetKind != NavigationTargetKind.Dialog)
                        {
                            masterDetailViewController.SetDetailViewController(targetController, false);
                        }
                        else if (this.drawerNavigationController != null)
                        {
                            // The parameter data goes to the drawer along with the controller, so
                            // the drawer receives what the navigation carried.
                            this.drawerNavigationController.SetContentViewController(target.Parameter.Data, targetController, false);
                        }
                        else
                        {
                            // Appearance settings from the stack's presentation controller are
                            // applied before the push.
                            this.ApplyUniformAppearance(targetController, this.navigationController.GetPresentationController());

                            if (navigationAttribute != null && navigationAttribute.IsRootView)
                            {
                                // Push the new view controller, and wipe out all the previous entries in the stack.
                                this.navigationController.SetViewControllers (new [] { targetController }, target.Parameter.Animated);
                            }
                            else
                            {
                                // push the new view controller
                                this.navigationController.PushViewController(targetController, target.Parameter.Animated);
                            }
                        }
                    }
                    else
                    {
                        // Every non-forward mode presents the target modally. It presents from the
                        // current controller or, if that is already presenting something, from the
                        // presented controller, so the new view stacks on top.
                        var presentableController = targetController;

                        if (presentedModally)
                        {
                            // Restores the Custom style captured before the style switches,
                            // undoing whatever they assigned.
                            targetController.ModalPresentationStyle = UIModalPresentationStyle.Custom;
                        }

                        var curController = BindingManager.GetViewContext(this.viewModel) as UIViewController;
                        if (curController != null && curController.PresentedViewController != null)
                        {
                            curController = curController.PresentedViewController;
                        }

                        if (target.Parameter.EnsureNavigationContext)
                        {
                            // The wrapper copies the target's presentation style, transition style
                            // and transitioning delegate so the target's modal settings take
                            // effect. The target is recorded as RootModalView so that Close can
                            // report dismissal to it.
                            presentableController = new UINavigationController(targetController);
                            presentableController.ModalPresentationStyle = targetController.ModalPresentationStyle;
                            presentableController.ModalTransitionStyle = targetController.ModalTransitionStyle;
                            presentableController.TransitioningDelegate = targetController.TransitioningDelegate;
                            this.RootModalView = targetController as IViewContext;
                        }

                        if (resultCallback != null && targetController is IViewNotification)
                        {
                            // The callback is attached only when the target raises ViewDismissed.
                            // The handler removes itself on the first dismissal, so the callback
                            // runs once with that dismissal's result.
                            EventHandler<DismissViewEventArgs> dismissAction = null; 
                     
                            dismissAction = (sender, e) =>
                            {
                                ((IViewNotification)targetController).ViewDismissed -= dismissAction;
                                // the view has been dismissed and should call the 'NavigationResult' action that is associated with the 'Source' target
                                resultCallback(e.Result);
                            };

                            ((IViewNotification)targetController).ViewDismissed += dismissAction;
                        }

                        // No presentation controller is passed here, so the target's own
                        // presentation controller supplies the appearance.
                        this.ApplyUniformAppearance(targetController);

                        // Present the view modally instead.
                        curController.PresentViewController(presentableController, target.Parameter.Animated, null);
                    }
                }

                // Cleared so that an old initiator does not anchor a later popover.
                NavigationService.LastNavigationInitiator = null;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Closes a modal ViewController associated with the specified view model.
        /// </summary>
        public void Close()
        {
            // Closing without a result reports OK.
            this.Close(new NavigationResult(NavigationResultAction.OK));
        }

        /// <summary>
        /// Closes a modal ViewController associated with the specified view model.
        /// </summary>
        /// <param name="result">The result information that specify if the associated interaction was successfully or not.</param>
        public void Close(NavigationResult result)
        {
            var obj = BindingManager.GetViewContext(viewModel);
            UIViewController controller = obj as UIViewController;

            // The presenting controller is found from the original view context before any source
            // redirect. With no view context the method returns without doing anything.
            var view = FindPresentingController(obj);

            if (obj == null)
            {
                return;
            }

            // When the controller records a source view controller, that source is closed instead
            // of the controller itself.
            if (controller.GetPropertyValue(UIProperties.SourceViewControllerProperty) != null)
            {
                obj = controller.GetPropertyValue(UIProperties.SourceViewControllerProperty) as IViewContext;
                controller = obj as UIViewController;
            }

            // A presented controller is dismissed unless the result asks to stay modal. It is
            // first flagged as closed from navigation.
            if (view != null && !result.StaysModal)
            {
                ManagedPropertyBag.SetValue(controller, UIProperties.IsClosedFromNavigationProperty.Name, true);
                view.DismissViewController(true, () =>
                {
                    // After dismissal the presenting container's visible controller is inspected:
                    // a drawer's left controller or a navigation controller's top one. If that
                    // view model's service holds a RootModalView, the dismissal result goes to
                    // that view and the field is cleared afterwards.
                    NavigationService service = null;
                    IViewContext context = null;

                    if (view is IDrawerNavigationController)
                        context = ((IDrawerNavigationController)view).LeftViewController as IViewContext;
                    else if (view is UINavigationController)
                        context = (view as UINavigationController).TopViewController as IViewContext;

                    if (context != null)
                    {
                        service = (NavigationService)((INavigable)((ISupportViewModel)context).ViewModel).NavigationService;
                        if (service.RootModalView != null)
                        {
                            obj = service.RootModalView;
                        }
                    }

                    if (obj != null)
                    {
                        // Mark as dismissed
                        obj.OnViewDismissed(result);

                        if (service != null)
                        {
                            service.RootModalView = null;
                        }
                    }
                });
                return; 
            }
            
            // When the controller was not dismissed modally, its popover, if it is in one, is
            // dismissed and unregistered. Otherwise it is popped only when it is the visible
            // controller of its stack.
            if (controller.View.IsInPopover())
            {
                var popover = PopoverManager.GetPopover(controller);

                if (popover != null)
                {
                    popover.Dismiss(true);
                    PopoverManager.Unregister(popover);
                }
            }
            else
            {
                var targetView = FindNavigationController(obj);

                if (targetView != null)
                {
                    // CurrentViewController is the associated ViewController with the current ViewModel's context.
                    // Pop back to the previously set ViewController, as this ViewController will be deallocated.
                    if (targetView.VisibleViewController == obj)
                    {
                        targetView.PopViewController(true);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up a per-type appearance in the presentation controller's settings when that
        /// controller implements IPresentationController. A found appearance is assigned through
        /// reflection to the view controller's Appearance property, and a null one leaves the
        /// property untouched.
        /// </summary>
        private void ApplyUniformAppearance(UIViewController viewController, UIPresentationController presentationController = null)
        {
            if (presentationController == null)
            {
                presentationController = viewController.GetPresentationController();
            }
            
            if (presentationController is IPresentationController)
            {
                var uappearance = ((IPresentationController)presentationController).Settings.GetAppearance(viewController.GetType());
                if (uappearance != null)
                {
                    viewController.GetType().GetProperty("Appearance").SetValue(viewController, uappearance);
                }
            }
        }

#endregion

        /// <summary>
        /// Returns the controller that presented the given context, or null when the context is not
        /// a UIViewController or was not presented.
        /// </summary>
        private UIViewController FindPresentingController(IViewContext viewContext)
        {
            UIViewController iter = viewContext as UIViewController;

            if (iter != null)
            {
                UIViewController tmp = viewContext as UIViewController;
                if (tmp.PresentingViewController != null)
                {
                    return tmp.PresentingViewController;
                }
            }

            return null;
        }

        /// <summary>
        /// A navigation controller resolves to itself and any other view controller to the stack it
        /// belongs to, which may be null. A context that is not a view controller gives null.
        /// </summary>
        private UINavigationController FindNavigationController(IViewContext viewContext)
        {
            UINavigationController iter = viewContext as UINavigationController;

            while (iter != null)
            {
                return viewContext as UINavigationController;
            }

            if (viewContext is UIViewController)
            {
                return ((UIViewController)viewContext).NavigationController;
            }

            return null;
        }
    }
}
