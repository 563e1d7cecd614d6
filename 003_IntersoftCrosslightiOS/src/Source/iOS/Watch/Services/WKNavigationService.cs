/*
 * Navigation for WatchKit interface controllers, behind the framework's navigation service
 * contract. Initialize binds the service to an owning view model and its interface controller.
 * Every Navigate overload funnels into Navigate(target, callback), which resolves the target
 * controller type, creates and notifies the target view model where one can be derived, then
 * pushes or presents the controller with a WKNavigationContext holding that view model and the
 * target. After a 1.2 second delay a low-priority queue clears IsNavigating and, for modal
 * navigation with a callback, subscribes to the presented view's dismissal to deliver its result.
 * Close pops or dismisses the owner controller, storing the result in LastResult before a modal
 * dismissal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Intersoft.Crosslight;
using WatchKit;
using CoreFoundation;
using Foundation;

namespace Intersoft.Crosslight.iOS.Watch.Services
{
    public class WKNavigationService : INavigationService, IService
    {
        private IViewModel ownerViewModel;
        private WKInterfaceController ownerController;
        /// <summary>
        /// Set only by Initialize; until then Navigate returns false without doing anything.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Navigate resets this to null after each successful navigation.
        /// </summary>
        public static object LastNavigationInitiator { get; set; }

        public IViewContext RootModalView { get; private set; }

        /// <summary>
        /// True from the push or present until the delayed dispatch in Navigate clears it.
        /// </summary>
        internal bool IsNavigating { get; set; }
        /// <summary>
        /// Written by Close just before a modal dismissal.
        /// </summary>
        internal NavigationResult LastResult { get; set; }

        void INavigationService.Initialize(IViewModel viewModel)
        {
            ownerViewModel = viewModel;
            ownerController = BindingManager.GetViewContext(ownerViewModel) as WKInterfaceController;
            initialized = true;
        }

        public bool Navigate<TViewModel>() where TViewModel : class, IViewModel
        {
            return Navigate(new NavigationTarget(typeof(TViewModel)));
        }

        public bool Navigate<TViewModel>(string targetName) where TViewModel : class,  IViewModel
        {
            return Navigate(new NavigationTarget(typeof(TViewModel), targetName));
        }

        public virtual bool Navigate<TViewModel>(NavigationParameter parameter) where TViewModel : class, IViewModel
        {
            NavigationTarget target = new NavigationTarget(typeof(TViewModel));
            target.Parameter = parameter;
            return Navigate(target);
        }

        public virtual bool Navigate<TViewModel>(NavigationParameter parameter, Action<NavigationResult> resultCallback) where TViewModel : class, IViewModel
        {
            NavigationTarget target = new NavigationTarget(typeof(TViewModel));
            target.Parameter = parameter;
            return Navigate(target, resultCallback);
        }

        public bool Navigate(NavigationTarget target)
        {
            return Navigate(target, null);
        }

        public bool Navigate(NavigationTarget target, Action<NavigationResult> resultCallback)
        {
            bool status = false;
            Type targetViewContext = null;
            INavigable selfNavigable = ownerViewModel as INavigable;

            INavigable targetNavigable = null;

            // A null target throws even when the service has not been initialized.
            if (target == null)
                throw new ArgumentNullException("target", "target cannot be null");

            if (!initialized)
                return false;
            
            // When no controller type matches the target, nothing happens and Navigate returns
            // false.
            targetViewContext = ApplicationManager.FindViewContextType(target, (Type)null, false);
            
            if (targetViewContext != null)
            {
                // The owning view model, if it implements INavigable, can veto the navigation.
                if ((selfNavigable != null) && (!selfNavigable.ShouldNavigate(target)))
                {
                    return false;
                }

                // The attribute marks a page-based set of controllers and forces modal mode, so
                // such targets always take the presentation branch.
                RegisterPageNavigationAttribute attr2 = targetViewContext.GetCustomAttribute<RegisterPageNavigationAttribute>(true);
                // Yields null when no base class carries a view model type argument, in which case
                // no target view model is created.
                var targetViewModelType = GetViewModelType(targetViewContext);

                if (attr2 != null)
                {
                    target.Parameter.NavigationMode = NavigationMode.Modal;
                }

                if (typeof(IViewModel).IsAssignableFrom(targetViewModelType))
                {
                    targetNavigable = Activator.CreateInstance(targetViewModelType) as INavigable;
                }

                // Page-based targets are notified per page in the loop below instead.
                if ((targetNavigable != null) && (attr2 == null))
                {
                    targetNavigable.Navigated(new NavigatedParameter
                    {
                        Data = target.Parameter.Data,
                        NavigationMode = target.Parameter.NavigationMode,
                        Sender = ownerViewModel
                    });
                }
                
                IsNavigating = true;

                // Forward mode pushes onto the owner's stack; every other mode presents modally.
                if (target.Parameter.NavigationMode == NavigationMode.Forward)
                {
                    ownerController.PushController(targetViewContext.Name, new WKNavigationContext(targetNavigable, target));
                }
                else
                {
                    List<WKNavigationContext> contexts = new List<WKNavigationContext>();

                    // The loop only runs for page-based targets; otherwise contexts stays empty.
                    for (int i = 0; attr2 != null && i < attr2.Controllers.Length; i++)
                    {
                        var type = GetViewModelType(attr2.Controllers[i]);
                        INavigable navigable2 = null;

                        if (typeof(IViewModel).IsAssignableFrom(type))
                        {
                            navigable2 = Activator.CreateInstance(type) as INavigable;
                        }

                        if (navigable2 != null)
                        {
                            var navigationData = target.Parameter.Data;

                            if (attr2.Parameters != null)
                            {
                                // Per-page data from the attribute replaces the caller's data,
                                // taken by the same index as the controller.
                                navigationData = attr2.Parameters[i];
                            }

                            navigable2.Navigated(new NavigatedParameter
                            {
                                Data = navigationData,
                                NavigationMode = target.Parameter.NavigationMode,
                                Sender = ownerViewModel
                            });
                        }

                        // A context is added even when no view model was created, keeping contexts
                        // aligned with attr2.Controllers by index.
                        contexts.Add(new WKNavigationContext(navigable2, target));
                    }

                    if (attr2 == null)
                    {
                        ownerController.PresentController(targetViewContext.Name, new WKNavigationContext(targetNavigable, target));
                    }
                    else
                    {
                        ownerController.PresentController(attr2.ControllerNames, contexts.ToArray());

                        // If the target is the third entry in Controllers, modalIndex is 2; if it
                        // is absent, IndexOf gives -1 and Max turns it into 0, so the first page's
                        // view model is used.
                        int modalIndex = Math.Max(0, Array.IndexOf(attr2.Controllers, targetViewContext));

                        if (modalIndex < contexts.Count)
                        {
                            // The result callback is then attached to the view model of the page
                            // matching the target, not the instance created earlier.
                            targetNavigable = contexts[modalIndex].ViewModel as INavigable;
                        }
                    }
                }
                
                status = true;

                WKNavigationService.LastNavigationInitiator = null;

                // The view context of the target view model is looked up through BindingManager
                // only once this 1.2 second delay has passed.
                DispatchQueue.GetGlobalQueue(DispatchQueuePriority.Low).DispatchAfter(new DispatchTime(DispatchTime.Now, TimeSpan.FromSeconds(1.2)), delegate
                {
                    IsNavigating = false;

                    if ((target.Parameter.NavigationMode == NavigationMode.Modal) && (resultCallback != null))
                    {
                        IViewContext modalViewContext = BindingManager.GetViewContext(targetNavigable as IViewModel);
                        IViewNotification notification = modalViewContext as IViewNotification;

                        if (notification != null)
                        {
                            EventHandler<DismissViewEventArgs> handler = null;

                            // The handler unsubscribes itself, so the callback receives at most
                            // one result per navigation.
                            handler = (o, e) =>
                            {
                                notification.ViewDismissed -= handler;
                                resultCallback(e.Result);
                            };

                            notification.ViewDismissed += handler;
                        }
                    }
                });
            }

            return status;
        }

        public void Close()
        {
            // A parameterless Close reports Completed.
            Close(new NavigationResult(NavigationResultAction.Completed));
        }

        public void Close(NavigationResult result)
        {
            // Without a bound controller, or one that does not implement INavigableController,
            // Close does nothing.
            if (ownerController == null)
            {
                return;
            }

            INavigableController parentController = ownerController as INavigableController;

            if (parentController == null)
            {
                return;
            }

            // Modal controllers are dismissed and hand their result through LastResult; pushed
            // ones are simply popped and the result is not stored.
            if (parentController.IsPresentedModally)
            {
                LastResult = result;

                ownerController.DismissController();
            }
            else
            {
                ownerController.PopController();
            }
        }

        /// <summary>
        /// Walks the base class chain, starting from the base class of the given type, and returns
        /// the first generic argument of the first generic base whose first argument is a view
        /// model type. For a controller deriving from Base&lt;MyViewModel&gt;, this returns
        /// MyViewModel; with no such base, it returns null.
        /// </summary>
        private Type GetViewModelType(Type type)
        {
            Type type2 = type.BaseType;

            while (type2 != null)
            {
                if (type2.IsGenericType)
                {
                    Type[] arguments = type2.GetGenericArguments();

                    if (arguments.Length > 0 && typeof(IViewModel).IsAssignableFrom(arguments[0]))
                    {
                        return arguments[0];
                    }
                }

                type2 = type2.BaseType;
            }

            return null;
        }
    }

    /// <summary>
    /// Derives from NSObject so it can be handed to WatchKit as the context object when pushing or
    /// presenting a controller.
    /// </summary>
    internal class WKNavigationContext : NSObject
    {
        internal WKNavigationContext(object viewModel, NavigationTarget target)
        {
            ViewModel = viewModel;
            Target = target;
        }

        internal object ViewModel { get; set; }
        internal NavigationTarget Target { get; set; }
    }
}
