using System;
using System.ComponentModel;
using System.Reflection;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// Extension helpers shared by the iOS views for version checks, walking the controller
    /// hierarchy, creating controllers for view models, and wiring presenters and navigation
    /// transitions.
    /// </summary>
    public static class UIViewControllerExtensions
    {
        #region Public Static Methods

        /// <summary>
        /// Indicates whether the iOS version of the device is of the OS 7.
        /// </summary>
        /// <param name="viewController">The current view controller.</param>
        /// <returns>True if the iOS version of the device is higher than or equals to 7; otherwise false.</returns>
        public static bool IsOS7(this UIViewController viewController)
        {
            return UIDevice.CurrentDevice.CheckSystemVersion(7, 0);
        }

        /// <summary>
        /// Indicates whether the iOS version of the device is of the OS 8.
        /// </summary>
        /// <param name="viewController">The current view controller.</param>
        /// <returns>True if the iOS version of the device is higher than or equals to 8; otherwise false.</returns>
        public static bool IsOS8(this UIViewController viewController)
        {
            return UIDevice.CurrentDevice.CheckSystemVersion(8, 0);
        }

        /// <summary>
        /// Indicates whether the iOS version of the device is of the OS 7 or or OS 8.
        /// </summary>
        /// <param name="viewController">The current view controller.</param>
        /// <returns>True if the iOS version of the device is higher than or equals to 7; otherwise false.</returns>
        public static bool IsOS7OrHigher(this UIViewController viewController)
        {
            // True for any version at or above 7.0.
            return IsOS7(viewController) || IsOS8(viewController);
        }

        /// <summary>
        /// Indicates whether the view is the active one being displayed on the device.
        /// </summary>
        /// <param name="viewController">The current view controller.</param>
        public static bool IsActive(this UIViewController viewController)
        {
            // IsViewLoaded is checked first because reading View would force the view to load.
            return viewController.IsViewLoaded && viewController.View.Window != null;
        }

        /// <summary>
        /// Returns a value if the current view controller is contained in a split view controller.
        /// </summary>
        /// <param name="viewController">The current view controller.</param>
        /// <returns>True if the current view controller is contained within a split view controller; otherwise false.</returns>
        public static bool IsInSplitViewController(this UIViewController viewController)
        {
            return viewController.GetSplitViewController() != null;
        }

        /// <summary>
        /// Gets the split view controller that contains the specified controller.
        /// </summary>
        /// <param name="viewController">The current view controller.</param>
        /// <returns>The instance of the split view controller that contains the specified controller.</returns>
        public static UISplitViewController GetSplitViewController(this UIViewController viewController)
        {
            UIViewController parent = viewController.ParentViewController;

            while (parent != null)
            {
                var splitViewController = parent as UISplitViewController;
                if (splitViewController != null)
                    return splitViewController;

                parent = parent.ParentViewController;
            }

            // Fallback when no ancestor is a split view. A controller that is presented or
            // detached still resolves to the split view that is the key window's root.
            if (UIApplication.SharedApplication.KeyWindow.RootViewController is UISplitViewController)
                return UIApplication.SharedApplication.KeyWindow.RootViewController as UISplitViewController;

            return null;
        }

        /// <summary>
        /// Gets the split view controller that contains the specified controller that is going to be displayed on popover.
        /// </summary>
        /// <param name="viewController">The current view controller.</param>
        /// <returns>The instance of the split view controller that contains the specified controller.</returns>
        public static UISplitViewController GetSplitViewControllerInPopover(this UIViewController viewController)
        {
            UISplitViewController splitViewController = viewController.GetSplitViewController();

            //for content page
            if (splitViewController != null)
                return splitViewController;

            //for navigation page
            if (viewController.GetType() == typeof(UINavigationController))
                splitViewController = ObjectExtensions.GetPropertyValue(viewController as UINavigationController, UIProperties.SplitViewControllerProperty) as UISplitViewController;

            // The parent is consulted only when the controller itself yielded nothing.
            if (splitViewController == null && viewController.ParentViewController != null)
            {
                if (viewController.ParentViewController.GetType() == typeof(UINavigationController))
                    splitViewController = ObjectExtensions.GetPropertyValue(viewController.ParentViewController as UINavigationController, UIProperties.SplitViewControllerProperty) as UISplitViewController;
            }

            return splitViewController;
        }

        /// <summary>
        /// Gets the parent view controller that is sub-kind of one of the specified types.
        /// </summary>
        /// <param name="viewController">The current view controller.</param>
        /// <param name="parentViewControllerType">The type to look for and confirms the original view controller is part of.</param>
        public static UIViewController GetParentViewController(this UIViewController viewController, Type parentViewControllerType)
        {
            UIViewController parent = viewController.ParentViewController;

            while (parent != null)
            {
                // The search starts at the parent and never returns the controller itself.
                // IsAssignableFrom also matches subclasses and implemented interfaces. Returns
                // null when no ancestor matches.
                if (parentViewControllerType.IsAssignableFrom(parent.GetType()))
                    return parent;

                parent = parent.ParentViewController;
            }

            return null;
        }

        /// <summary>
        /// Confirms that the specified view controller is responsible for the root changing of the UIWindow.
        /// </summary>
        /// <param name="viewController">The current view controller.</param>
        /// <returns>True if the specified view controller is the root view of the UIWindow; otherwise false.</returns>
        public static bool IsRootControllerChanging(this UIViewController viewController)
        {
            ISupportViewModel viewModelViewController = viewController as ISupportViewModel;
            if (viewModelViewController != null)
            {
                IViewModel viewModel = viewModelViewController.ViewModel;
                // Compares the exact runtime type of the view model with the root view model type,
                // and only for view models that are INavigable.
                Type rootViewModelType = ServiceProvider.GetService<IApplicationService>().GetContext().RootViewModelType;
                var app = UIApplication.SharedApplication;

                if (viewModel is INavigable)
                {
                    if (rootViewModelType == viewModel.GetType())
                        return ((UIApplicationDelegate)UIApplication.SharedApplication.Delegate).IgnoreWillPresent;
                }
            }

            return false;
        }

        /// <summary>
        /// Confirms that the parent navigation controller of the specified view controller is responsible for the root changing of the UIWindow.
        /// </summary>
        /// <param name="viewController">The current view controller.</param>
        /// <returns>True if the specified view controller is the root view of the UIWindow; otherwise false.</returns>
        public static bool IsParentRootControllerChanging(this UIViewController viewController)
        {
            if (viewController.ParentViewController == null)
                return false;

            // Only the immediate parent is checked, not the whole chain.
            return viewController.ParentViewController.IsRootControllerChanging();
        }

        /// <summary>
        /// Expects ViewMethodArgs to hold an object array whose item 0 is the method name and item
        /// 1 is the argument array. The name must be unique on the controller type, because
        /// GetMethod by name alone throws AmbiguousMatchException for overloads.
        /// </summary>
        internal static void CheckForViewMethodInvocation(this UIViewController viewController, PropertyChangedEventArgs e)
        {
            const string propertyName = "ViewMethodArgs";

            if (e.PropertyName == propertyName)
            {
                IViewModel viewModel = (viewController as ISupportViewModel).ViewModel;

                if (viewModel != null)
                {
                    PropertyInfo property = viewModel.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
                    object[] invocationArgs = property.GetValue(viewModel) as object[];
                    string viewMethodName = invocationArgs[0].ToString();
                    object[] viewMethodArgs = invocationArgs[1] as object[];
                    MethodInfo method = viewController.GetType().GetMethod(viewMethodName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
                    // Only the argument count is matched, not the types. An argument of the wrong
                    // type still reaches Invoke, which then throws ArgumentException.
                    if (method != null &&
                        method.GetParameters().Length == viewMethodArgs.Length)
                        method.Invoke(viewController, viewMethodArgs);
                }
            }
        }

        /// <summary>
        /// Registers and sets the current controller's presenter.
        /// </summary>
        /// <typeparam name="TPresenter">The type of the presenter to be registered.</typeparam>
        /// <param name="configureSettingsCallback">The callback to be invoked during the configuring of the presenter.</param>
        public static void RegisterPresenter<TPresenter>(this UIViewController viewController, Action<IContentPresenterSettings> configureSettingsCallback = null) where TPresenter : class, IContentPresenter
        {
            // An explicit callback always wins. Without one, the callback stored earlier by
            // ConfigurePresenter on a plain ContentPresentationControllerDelegate carries over, so
            // configuring before registering keeps the settings.
            if (viewController.TransitioningDelegate is ContentPresentationControllerDelegate && configureSettingsCallback == null)
                configureSettingsCallback = (viewController.TransitioningDelegate as ContentPresentationControllerDelegate).BeforePresented;

            // Always replaces the current transitioning delegate.
            viewController.TransitioningDelegate = new OverlayContentPresentationControllerDelegate(typeof(TPresenter)) { BeforePresented = configureSettingsCallback };
        }

        /// <summary>
        /// Configures an existing presenter of the view controller.
        /// </summary>
        /// <param name="configureSettingsCallback">The callback to be invoked during the configuring of the presenter.</param>
        public static void ConfigurePresenter(this UIViewController viewController, Action<IContentPresenterSettings> configureSettingsCallback)
        {
            if (viewController.TransitioningDelegate is OverlayContentPresentationControllerDelegate)
                (viewController.TransitioningDelegate as OverlayContentPresentationControllerDelegate).BeforePresented = configureSettingsCallback;
            else if (viewController.TransitioningDelegate == null)
            {
                // A placeholder delegate that only holds the callback, so a later
                // RegisterPresenter can pick it up. Any other existing delegate is left untouched
                // and the callback is dropped.
                viewController.TransitioningDelegate = new ContentPresentationControllerDelegate
                {
                    BeforePresented = configureSettingsCallback
                };
            }
        }

        /// <summary>
        /// Sets the transition animation to be used when navigating between this and another view controller.
        /// </summary>
        /// <param name="transition">The transition animation to be used during the navigation.</param>
        public static void SetTransition(this UINavigationController controller, IViewTransition transition)
        {
            // Replaces any existing navigation delegate.
            controller.Delegate = new NavigationContentPresentationControllerDelegate(transition);
        }

        /// <summary>
        /// Sets the view controller to have a transparent background.
        /// </summary>
        public static void TransitionToTransparent(this UINavigationController controller, bool isTransparent = true)
        {
            var transitionCoordinator = controller.GetTransitionCoordinator();
            // During an animated push or pop the bar change rides along with the transition, so it
            // stays in step with an interactive swipe.
            if (transitionCoordinator != null && transitionCoordinator.IsAnimated)
            {
                transitionCoordinator.AnimateAlongsideTransition(delegate (IUIViewControllerTransitionCoordinatorContext context)
                {
                    if (isTransparent)
                    {
                        //Background Transparent
                        controller.NavigationBar.Translucent = true;
                        // An empty image removes the bar's background and its hairline shadow.
                        // Passing null later restores the system default images.
                        controller.NavigationBar.SetBackgroundImage(new UIImage(), UIBarMetrics.Default);
                        controller.NavigationBar.ShadowImage = new UIImage();
                        controller.NavigationBar.BackgroundColor = UIColor.Clear;
                    }
                    else
                    {
                        // When an interactive transition is cancelled the bar is left transparent,
                        // because the previous screen is coming back.
                        if (!context.IsCancelled)
                        {
                            controller.NavigationBar.Translucent = false;
                            controller.NavigationBar.SetBackgroundImage(null, UIBarMetrics.Default);
                            controller.NavigationBar.ShadowImage = null;
                        }
                    }
                }, EmptyAction);

                if (!isTransparent)
                {
                    // On a cancelled interactive transition, reapply the transparent background
                    // and shadow so the returning screen still shows a transparent bar.
                    transitionCoordinator.NotifyWhenInteractionEndsUsingBlock(delegate (IUIViewControllerTransitionCoordinatorContext context)
                    {
                        if (context.IsCancelled)
                        {
                            controller.NavigationBar.Translucent = true;
                            controller.NavigationBar.SetBackgroundImage(new UIImage(), UIBarMetrics.Default);
                            controller.NavigationBar.ShadowImage = new UIImage();
                        }
                    });
                }
            }
            else
            {
                // With no animated coordinator, for example outside a push or pop, the change gets
                // its own short 0.3-second animation.
                var duration = 0.3;
                UIView.Animate(duration, delegate
                {
                    if (isTransparent)
                    {
                        //Background Transparent
                        controller.NavigationBar.Translucent = true;
                        controller.NavigationBar.SetBackgroundImage(new UIImage(), UIBarMetrics.Default);
                        controller.NavigationBar.ShadowImage = new UIImage();
                        controller.NavigationBar.BackgroundColor = UIColor.Clear;
                    }
                    else
                    {
                        controller.NavigationBar.Translucent = false;
                        controller.NavigationBar.SetBackgroundImage(null, UIBarMetrics.Default);
                        controller.NavigationBar.ShadowImage = null;
                    }
                });
            }
        }

        /// <summary>
        /// Initializes the transition settings for transparent transitions.
        /// </summary>
        public static void InitializeTransparentTransition(this UINavigationController controller)
        {
            // The transparent settings are applied and then reversed. The bar ends up opaque with
            // its default background and shadow images, but BackgroundColor stays Clear because
            // the second half never resets it.
            controller.NavigationBar.Translucent = true;
            controller.NavigationBar.SetBackgroundImage(new UIImage(), UIBarMetrics.Default);
            controller.NavigationBar.ShadowImage = new UIImage();
            controller.NavigationBar.BackgroundColor = UIColor.Clear;
            controller.NavigationBar.Translucent = false;
            controller.NavigationBar.SetBackgroundImage(null, UIBarMetrics.Default);
            controller.NavigationBar.ShadowImage = null;
        }

        /// <summary>
        /// Sets the transition animation to be used when navigating between this and another view controller.
        /// </summary>
        /// <typeparam name="TTransition">The type of transition to be used during the navigation.</typeparam>
        /// <param name="configureCallback">The callback to use to configure the transition instance to be used during navigation.</param>
        public static void SetTransition<TTransition>(this UINavigationController controller, Action<TTransition> configureCallback = null) where TTransition : class, IViewTransition
        {
            // TTransition needs a public parameterless constructor, or Activator throws. The
            // callback configures the instance before it is attached.
            TTransition transition = Activator.CreateInstance(typeof(TTransition)) as TTransition;
            if (configureCallback != null)
                configureCallback(transition);

            controller.Delegate = new NavigationContentPresentationControllerDelegate(transition);
        }

        #endregion

        #region Methods

        public static UIViewController CreateViewController(this UIViewController viewController, Type viewControllerType, IViewModel viewModel)
        {
            if (viewControllerType != null)
            {
                // The storyboard identifier defaults to the type name and is overridden by a
                // non-empty Id. With no NibName, the main storyboard named in Info.plist is used
                // when there is no source controller, otherwise the source controller's
                // storyboard.
                var attribute = viewControllerType.GetAttribute<StoryboardAttribute>();
                if (attribute != null)
                {
                    string identifier = viewControllerType.Name;
                    if (!String.IsNullOrEmpty(attribute.Id))
                        identifier = attribute.Id;

                    UIViewController instance;
                    if (String.IsNullOrEmpty(attribute.NibName))
                    {
                        if (viewController == null)
                            instance = UIStoryboard.FromName(Foundation.NSBundle.MainBundle.ObjectForInfoDictionary("UIMainStoryboardFile").ToString(), null)
                                               .InstantiateViewController(identifier);
                        else
                            instance = viewController.Storyboard
                                               .InstantiateViewController(identifier);
                    }
                    else
                        instance = UIStoryboard.FromName(attribute.NibName, null)
                                               .InstantiateViewController(identifier);

                    if (instance is IViewModelInitializer && viewModel != null)
                        (instance as IViewModelInitializer).SetViewModel(viewModel);

                    return instance;
                }

                // Tries the constructor that takes the view model first. Any exception, including
                // one thrown inside that constructor, falls back to the parameterless constructor,
                // and the view model is then handed over through IViewModelInitializer even when
                // it is null.
                try
                {
                    return Activator.CreateInstance(viewControllerType, viewModel) as UIViewController;
                }
                catch
                {
                    var unknownViewPage = Activator.CreateInstance(viewControllerType) as UIViewController;

                    if (unknownViewPage is IViewModelInitializer)
                        (unknownViewPage as IViewModelInitializer).SetViewModel(viewModel);

                    return unknownViewPage;
                }
            }
            else
            {
                // The message reads the view model's type, so the view model must not be null when
                // the controller type is missing.
                throw new InvalidOperationException("Unable to find the view context for type '" + viewModel.GetType().ToString() + "'.");
            }
        }

        internal static void InitializeTransition(this UIViewController viewController, NavigationParameter parameter)
        {
            // Only overlay presenters are prepared here. The presenter is initialized before
            // BeforePresented runs, so the callback adjusts settings that already reflect the
            // navigation parameter.
            if (viewController.TransitioningDelegate is OverlayContentPresentationControllerDelegate)
            {
                (viewController.TransitioningDelegate as OverlayContentPresentationControllerDelegate).ContentPresenter.Initialize(parameter);

                if ((viewController.TransitioningDelegate as OverlayContentPresentationControllerDelegate).BeforePresented != null)
                    (viewController.TransitioningDelegate as OverlayContentPresentationControllerDelegate).BeforePresented((viewController.TransitioningDelegate as OverlayContentPresentationControllerDelegate).ContentPresenter.Settings);

                // Custom style makes UIKit ask the transitioning delegate for the presentation, so
                // the overlay presenter actually takes effect.
                viewController.ModalPresentationStyle = UIModalPresentationStyle.Custom;
            }
        }

        internal static UIPresentationController GetPresentationController(this UIViewController viewController)
        {
            // PresentationController exists only from iOS 8, so earlier versions get null.
            return viewController.IsOS8() ? viewController.PresentationController : null;
        }

        /// <summary>
        /// No-op completion passed to AnimateAlongsideTransition.
        /// </summary>
        private static void EmptyAction(IUIViewControllerTransitionCoordinatorContext context)
        {
        }

        #endregion
    }
}
