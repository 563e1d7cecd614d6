/*
 * Builds a split-screen controller from a master view model: a master controller looked up from
 * TMasterViewModel and a detail navigation stack that later screens are pushed into. ViewDidLoad
 * runs a fixed pipeline: view model, child controllers, imported bindings, subclass bindings, view
 * setup, pending property sets and the editing hook, then binding registration. ViewDidAppear
 * triggers the initial selection. SetDetailViewController replaces the detail stack's content with
 * an optional fade and disposes the controllers it removes. Binding, named child views and view
 * model lifetime are all released in a single guarded Dispose pass.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

using Foundation;
using UIKit;
using CoreGraphics;
using CoreAnimation;

namespace Intersoft.Crosslight.iOS
{
	public class UIMasterDetailViewController<TMasterViewModel> :
		UISplitViewController, IMasterDetailViewController, INavigationContext, IViewContext, ISupportViewModel,
		IViewNotification, IViewModelInitializer, IServiceAccessor, IContainerViewController
		where TMasterViewModel : class, IViewModel
    {
        #region Protected Properties

        /// <summary>
        /// Acts as the guard in Dispose: cleanup runs only while this is false, and it is set to
        /// true after the first disposing call.
        /// </summary>
        protected bool LoadedFromNib
        {
            get;
            set;
        }

        protected internal bool IsDisposing
        {
            get;
            set;
        }

        #endregion;

        #region Private Fields

        /// <summary>
        /// Holds the view model given by the constructor or by IViewModelInitializer.SetViewModel.
        /// It is handed to the master controller when that controller is created.
        /// </summary>
        internal TMasterViewModel viewModel = null;

        private List<BindingContext> bindings;
        /// <summary>
        /// Holds binding definitions that carry no Binding. ProcessPropertySets applies them once
        /// as plain property assignments.
        /// </summary>
        private List<BindingDefinition> pendingSetBindings;
        /// <summary>
        /// Named child objects from RegisterViewIdentifier, served by ValueForKey before key-value
        /// coding lookup.
        /// </summary>
        private Dictionary<string, NSObject> children = null;

        /// <summary>
        /// The selection detail controller created while the master list is editing. It is kept so
        /// that repeated edit toggles reuse it until it is disposed.
        /// </summary>
        private UIViewController detailController;

        #endregion

        #region Constructors

        public UIMasterDetailViewController() :
            base()
        {
        }

        public UIMasterDetailViewController(IntPtr handle) :
            base(handle)
        {
        }

        public UIMasterDetailViewController(TMasterViewModel masterViewModel) :
            this()
        {
            this.viewModel = masterViewModel;
        }

        public UIMasterDetailViewController(string nibName, NSBundle bundle)
            : base(nibName, bundle)
        {
        }

        #endregion

        #region Events

        public event EventHandler<DismissViewEventArgs> ViewDismissed;

        #endregion

        #region Public IMasterDetailViewController Members

        /// <summary>
        /// Read through the master controller's ISupportViewModel rather than from the viewModel
        /// field. It is therefore null before InitializeViewControllers runs, or when the master
        /// controller's view model is not a TMasterViewModel.
        /// </summary>
        public TMasterViewModel MasterViewModel
        {
            get
            {
                if (MasterViewController == null)
                    return null;

                var supportViewModel = MasterViewController as ISupportViewModel;
                if (supportViewModel == null)
                    return null;

                return supportViewModel.ViewModel as TMasterViewModel;
            }
        }

        public bool IsActive
        {
            get;
            internal set;
        }

        #endregion

        #region IMasterDetailViewController Implementation

        bool IMasterDetailViewController.CloseDetailOnBackNavigation
        {
            get { return false; }
        }

        public Type MasterViewControllerType
        {
            get;
            protected set;
        }

        public Type DetailViewControllerType
        {
            get;
            protected set;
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

        #endregion

        #region Internal Properties

        /// <summary>
        /// Created lazily. Dispose sets it to null, so access after disposal starts a new empty
        /// list.
        /// </summary>
        internal List<BindingContext> Bindings
        {
            get
            {
                if (bindings == null)
                    bindings = new List<BindingContext>();

                return bindings;
            }
        }

        internal List<BindingDefinition> PendingSetBindings
        {
            get
            {
                if (pendingSetBindings == null)
                    pendingSetBindings = new List<BindingDefinition>();

                return pendingSetBindings;
            }
        }

        #endregion

        #region Protected Virtual and Abstract Methods

        #region Overloadable

        protected virtual bool EnsureNavigationContext
        {
            get { return true; }
        }

        protected virtual Type SelectionDetailType
        {
            get { return null; }
        }

        public virtual string MasterButtonDisplayMemberPath
        {
            get { return null; }
        }

        /// <summary>
        /// Sender is filled in only when there are subscribers. With no handler, the result is left
        /// unchanged.
        /// </summary>
        protected virtual void OnViewDismissed(NavigationResult result)
        {
            if (ViewDismissed != null)
            {
                result.Sender = MasterViewModel;
                ViewDismissed(this, new DismissViewEventArgs(result));
            }
        }

        protected virtual void InitializeViewModel()
        {
        }

        protected virtual void InitializeViewControllers()
        {
            UIViewController masterViewController = null;
            // The detail side starts as an empty navigation stack. SetDetailViewController later
            // fills it and expects to find it at ViewControllers[1].
            UIViewController detailViewController = new UINavigationController();

            var masterControllerType = ApplicationManager.FindViewContextType(
                new NavigationTarget(typeof(TMasterViewModel)), typeof(IMasterDetailViewController), true);

            #region METHOD IMPLEMENTATION

            if (masterControllerType != null)
            {
                masterViewController = this.CreateViewController(masterControllerType, viewModel);
            }

            if (masterViewController == null)
                throw new Exception("The view context for the specified MasterViewModel could not be found");

            if (detailViewController == null)
                throw new Exception("The view context for the specified DetailViewModel could not be found");

            MasterViewControllerType = masterControllerType;
            MasterViewController = masterViewController;

            if (masterViewController is UITableViewController)
            {
                // Because master view and detail view share the same navigation controller
                // we should stop the view controller to clear its selection
                (masterViewController as UITableViewController).ClearsSelectionOnViewWillAppear = false;
            }

            if (EnsureNavigationContext)
            {
                // Only the master is wrapped here; the detail stack is already a
                // UINavigationController.
                masterViewController = new UINavigationController(masterViewController);                
            }

            ViewControllers = new UIViewController[] { masterViewController, detailViewController };

            Delegate = new MasterDetailDelegate();

            #endregion
        }

        protected virtual void InitializeBindings()
        {
        }

        protected virtual void OnViewInitialized()
        {
            // ProcessPropertySets runs here, after InitializeView, so that views built there can
            // be found by name.
            ProcessPropertySets();

            var masterContext = MasterViewController as IViewContext;
            // The master controller must implement ISupportViewModel. If it is null, the member
            // access throws; if it is of another type, the cast throws.
            var editableViewModel = ((ISupportViewModel)masterContext).ViewModel as IEditableListViewModel;
            if (editableViewModel != null)
            {
                ((System.ComponentModel.INotifyPropertyChanged)editableViewModel).PropertyChanged += (sender, e) =>
                {
                    // Reacts only when a subclass provides SelectionDetailType. Without one,
                    // editing changes leave the detail side alone.
                    if (e.PropertyName == "IsEditing" && SelectionDetailType != null)
                    {
                        if (editableViewModel.IsEditing)
                        {
                            if (detailController == null)
                                detailController = this.CreateViewController(SelectionDetailType, editableViewModel);

                            // Passes autoDispose false, so the controllers currently in the detail
                            // stack are not disposed and the cached controller stays reusable.
                            SetDetailViewController(detailController, true, false);
                        }
                        else
                        {
                            // Disposal is queued on the UI thread instead of running inside the
                            // property-changed callback. The field is cleared so the next edit
                            // session creates a new controller.
                            View.RunOnUIThread(0, () =>
                            {
                                if (detailController != null)
                                {
                                    detailController.Dispose();
                                    detailController = null;
                                }
                            });
                        }
                    }
                };
            }
        }

        protected virtual void OnViewCreated()
        {
        }

        protected virtual void OnViewDisposed()
        {
            if (viewModel != null)
            {
                viewModel.Dispose();
                viewModel = null;
            }
        }

        protected virtual void InitializeView()
        {
        }

        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// The overloads without a BindingDescription use MasterViewModel as it is at call time.
        /// That may be null before the master controller exists, in which case RegisterBindings
        /// fills it in later.
        /// </summary>
        public void AddBinding(UIView targetView, BindableProperty property, BindingDescription binding)
        {
            Bindings.Add(new BindingContext(targetView, property, binding));
        }

        public void AddBinding(UIView targetView, BindableProperty property, string path)
        {
            Bindings.Add(new BindingContext(targetView, property,
                new BindingDescription(path, MasterViewModel)));
        }

        public void AddBinding(UIView targetView, BindableProperty property, string path, BindingMode mode)
        {
            Bindings.Add(new BindingContext(targetView, property,
                new BindingDescription(path, MasterViewModel, mode)));
        }

        public void AddBinding(string targetViewName, BindableProperty property, BindingDescription binding)
        {
            Bindings.Add(new BindingContext(targetViewName, property, binding));
        }

        public void AddBinding(string targetViewName, BindableProperty property, string path)
        {
            Bindings.Add(new BindingContext(targetViewName, property,
                new BindingDescription(path, MasterViewModel)));
        }

        public void AddBinding(string targetViewName, BindableProperty property, string path, BindingMode mode)
        {
            Bindings.Add(new BindingContext(targetViewName, property,
                new BindingDescription(path, MasterViewModel, mode)));
        }

        public void RegisterViewIdentifier(string id, NSObject view)
        {
            if (children == null)
                children = new Dictionary<string, NSObject>();

            // Dictionary.Add throws if the same id is registered twice.
            children.Add(id, view);
        }

        public virtual void SetInitialSelection(NSIndexPath index = null, bool isProgrammatic = false)
        {
            if (index == null)
                index = NSIndexPath.FromRowSection(0, 0);

            var masterViewModel = MasterViewModel as IListViewModel;
            // Runs only once the list has items and nothing is selected yet, so an existing
            // selection is never overwritten.
            if(masterViewModel != null && masterViewModel.Items != null)
            {
                #region METHOD IMPLEMENTATION

                if(masterViewModel.SelectedItem == null)
                {
                    var tableController = this.MasterViewController as ITableViewController;
                    if(tableController != null)
                    {
                        var listAccessor = tableController.TableSource as IListAccessor;
                        var navigable = masterViewModel as INavigable;

                        masterViewModel.SelectedItem = listAccessor.GetItemAt(IndexPathHelper.FromNSIndexPath(index));

                        var item = masterViewModel.SelectedItem as NavigationItem;
                        if(item != null && item.Target != null)
                        {
                            // The target is cloned before Parameter is set, so the
                            // NavigationItem's own target is not mutated by each selection.
                            var target = item.Target.Clone();
                            target.Parameter = new NavigationParameter(masterViewModel.SelectedItem);

                            if(navigable != null)
                            {
                                navigable.NavigationService.Navigate(target);
                                return;
                            }
                        }
                    }
                }

                #endregion

            }            
        }

        public virtual bool IsDetailViewControllerOfType(Type detailViewControllerType)
        {
            // Any type is reported as matching here. The typed subclass overrides this with an
            // exact comparison.
            return true;
        }

        public virtual bool IsMasterViewControllerOfType(Type masterViewControllerType)
        {
            return MasterViewControllerType == masterViewControllerType;
        }

        public virtual void SetDetailViewController(UIViewController targetViewController, bool isAnimated)
        {
            SetDetailViewController(targetViewController, isAnimated, true);
        }

        /// <summary>
        /// Sets the UIViewController that should be used as the split view controller's detail view controller.
        /// </summary>
        /// <param name="targetViewController"></param>
        /// <param name="isAnimated"></param>
        /// <param name="autoDisposeViewController"> Indicates whether the view controller should be disposed automatically. Default value is true.</param>        
        public virtual void SetDetailViewController(UIViewController targetViewController, bool isAnimated, bool autoDisposeViewController)
        {
            // Works only if the second split child is a UINavigationController. Otherwise the call
            // has no effect, and DetailViewController is not updated either.
            var controller = ViewControllers[1] as UINavigationController;
            if (controller != null)
            {
                // The old stack is captured before it is replaced, so exactly the removed
                // controllers can be disposed afterwards.
                var disposeControllers = controller.ViewControllers;

                var detailViewController = targetViewController as IMasterDetailViewNotification;

                var animationKeys = controller.View.Layer.AnimationKeys;

                if (isAnimated)
                {
                    // The fade is added under the key "Transition" only when no such animation is
                    // already pending. This keeps fast successive swaps from stacking animations.
                    if (animationKeys == null || animationKeys.Contains("Transition") == false)
                    {
                        var transition = new CATransition()
                        {
                            Duration = 0.3,
                            TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.EaseIn),
                            Type = CAAnimation.TransitionFade
                        };

                        controller.View.Layer.AddAnimation(transition, "Transition");
                    }
                }
                else
                {
                    // A non-animated swap removes any fade still pending from an earlier animated
                    // call, so the change shows immediately.
                    if (animationKeys != null && animationKeys.Contains("Transition") == true)
                    {
                        controller.View.Layer.RemoveAnimation("Transition");
                    }
                }

                // We can set it to be display directly because the actual transition animation is added explicitly if needed before
                controller.SetViewControllers(new UIViewController[] { targetViewController }, false);

                // Notify the delegates of the master and detail view manually (always manually)
                // because the SetViewController method of the UINavigationController doesn't do it for us!
                if (detailViewController != null)
                {
                    MasterDetailDelegate master = Delegate as MasterDetailDelegate;
                    // When the split delegate reports the master as shown, the detail is told it
                    // will show. Otherwise it is told the master will hide, along with the
                    // delegate's popover controller.
                    if (master != null)
                        if (master.Shown)
                            detailViewController.WillShowMasterViewController(master.DisplayModeButtonItem);
                        else
                            detailViewController.WillHideMasterViewController(master.DisplayModeButtonItem, master.PopoverController);
                }

                // Do controller clean-up...
                if (disposeControllers != null && autoDisposeViewController == true)
                {
                    foreach (UIViewController viewController in disposeControllers)
                    {
                        // Make sure we dispose of all controllers (including overloaded methods providing own implementation)
                        // of the Dispose method, i.e.; SubDetailViewController!
                        viewController.Dispose();
                    }
                }

                DetailViewController = targetViewController;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Only the first ImportBindingAttribute found, inherited ones included, is used. Its
        /// BindingType is instantiated with a parameterless constructor.
        /// </summary>
        private void ImportFromBindingProvider()
        {
            var importBinding = GetType()
                .GetCustomAttributes(typeof(ImportBindingAttribute), true);

            if (importBinding.Length > 0)
            {
                var attr = importBinding.ElementAt(0) as ImportBindingAttribute;
                var provider = Activator.CreateInstance(attr.BindingType) as IBindingProvider;

                foreach (BindingDefinition definition in provider.GetBindings())
                {
                    // Definitions without a Binding become pending property sets. Named targets
                    // are preferred over direct view targets. Targets that are neither named nor a
                    // UIView are ignored.
                    if (definition.Binding == null)
                    {
                        PendingSetBindings.Add(definition);
                    }
                    else if (!string.IsNullOrEmpty(definition.TargetName))
                    {
                        AddBinding(definition.TargetName, definition.Property, definition.Binding);
                    }
                    else if (definition.Target != null && definition.Target is UIView)
                    {
                        AddBinding(((UIView)definition.Target), definition.Property, definition.Binding);
                    }
                }
            }
        }

        private void ProcessPropertySets()
        {
            foreach (var pendingSet in PendingSetBindings)
            {
                // Views are found by name through IViewService. Names that resolve to nothing are
                // skipped silently.
                var target = this.FindName<UIView>(pendingSet.TargetName);
                if (target == null)
                    continue;

                target.SetPropertyValue(pendingSet.Property, pendingSet.Source);
            }
        }

        private void RegisterBindings()
        {
            foreach (var binding in Bindings)
            {
                // Bindings with no explicit source fall back to MasterViewModel at registration
                // time, after the master controller has been built.
                var bindingSource = binding.Binding.Source;
                if (bindingSource == null)
                {
                    binding.Binding.Source = MasterViewModel;
                }

                BindingManager.Register(this, binding);
            }

            // The controller itself is registered after its individual bindings. Dispose reverses
            // this with BindingManager.Unregister.
            BindingManager.Register(this);
        }

        #endregion
        #region INSObjectSetProtocol Members

        public override NSObject ValueForKey(NSString key)
        {
            if (children != null)
            {
                if (children.ContainsKey(key.ToString()))
                {
                    return children[key.ToString()];
                }
            }

            return base.ValueForKey(key);
        }

        /// <summary>
        /// Returns null for unknown keys instead of letting key-value coding raise its
        /// undefined-key exception.
        /// </summary>
        public override NSObject ValueForUndefinedKey(NSString key)
        {
            return null;
        }

        #endregion

        #region ViewController Life Cycle

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            InitializeViewModel();
            // Child controllers must exist before bindings are imported, because MasterViewModel
            // and named views come from them.
            InitializeViewControllers();

            // Based on initialized viewControllers we can create the bindings...
            ImportFromBindingProvider();
            InitializeBindings();

            InitializeView();
            OnViewInitialized();

            RegisterBindings();

            OnViewCreated();
        }

        public override void ViewDidAppear(bool animated)
        {
            base.ViewDidAppear(animated);

            // Runs on every appearance. Both implementations act only while nothing is selected,
            // so later appearances leave an existing selection alone.
            SetInitialSelection();
        }

        /// <summary>
        /// Synchronizes the selection in the master and detail view controllers.
        /// </summary>
        /// <param name="animated">if set to <c>true</c> the synchronization takes place animated.</param>
        public void SynchronizeSelection(bool animated)
        {
            // Looks up the detail form's current item in the master list, then selects that row
            // without animation. Scrolling only brings it into view, animated as requested.
            var masterController = this.MasterViewController as ITableViewController;
            var detailController = this.DetailViewController;

            var detailFormController = detailController as IFormViewController;
            if (masterController != null)
            {
                if (detailFormController != null && detailFormController.CurrentItem != null)
                {
                    var listAccessor = masterController.TableView.Source as IListAccessor;
                    if (listAccessor != null)
                    {
                        var indexPath = listAccessor.GetItemIndex(detailFormController.CurrentItem);
                        if (indexPath != null)
                        {
                            // Select row and scroll to it if it is not visible...
                            masterController.TableView.SelectRow(IndexPathHelper.FromIndexPath(indexPath), false, UITableViewScrollPosition.None);
                            masterController.TableView.ScrollToNearestSelected(UITableViewScrollPosition.None, animated);
                        }
                    }
                }
            }
        }

        public override bool ShouldAutorotate()
        {
            if (MasterViewController != null)
            {
                // Rotation is refused while the master is in editing mode. Otherwise the base
                // decision applies.
                if (MasterViewController.Editing == true)
                {
                    return false;
                }
            }

            return base.ShouldAutorotate();
        }

        #endregion

        #region Releasing Resources

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Cleanup runs once, on the first disposing call while the flag is false.
                // OnViewDisposed, which disposes the view models, runs last in this pass.
                if (!LoadedFromNib)
                {
                    BindingManager.Unregister(this);
                    bindings = null;

                    if (children != null)
                    {
                        children.Clear();
                        children = null;
                    }

                    OnViewDisposed();
                }

                LoadedFromNib = true;
            }

            base.Dispose(disposing);
        }

        public override void DidReceiveMemoryWarning()
        {
            base.DidReceiveMemoryWarning();
        }

        #endregion

        void IViewModelInitializer.SetViewModel(IViewModel viewModel)
        {
            // A view model that is not a TMasterViewModel sets the field to null rather than
            // throwing.
            this.viewModel = viewModel as TMasterViewModel;
        }

        void IViewContext.OnViewDismissed(NavigationResult result)
        {
            // The dismissal is reported first, and the controller then disposes itself. Handlers
            // of ViewDismissed therefore run while it is still intact.
            OnViewDismissed(result);
            Dispose();
        }

        #region INavigationContext Implementation

        public virtual void DetermineNavigationMode(NavigationParameter parameter)
        {
        }

        void INavigationContext.DetermineNavigationMode(NavigationParameter parameter)
        {
            // The transition is set up before the virtual hook, so overrides of
            // DetermineNavigationMode see it already in place.
            this.InitializeTransition(parameter);
            DetermineNavigationMode(parameter);
        }

        #endregion

        #region ISupportViewModel Implementation

        IViewModel ISupportViewModel.ViewModel
        {
            get { return MasterViewModel; }
        }

        #endregion

        #region IViewContext Members

        public object FindName(string name)
        {
            return ServiceProvider.GetService<IViewService>().FindName(this, name);
        }

        public T FindName<T>(string name) where T : class
        {
            return ServiceProvider.GetService<IViewService>().FindName<T>(this, name);
        }

        #endregion;

        #region IServiceAccessor Members

        public virtual TService GetService<TService>() where TService : class, IService
        {
            return ServiceProvider.GetService<TService>();
        }

        public virtual TService GetService<TService>(Boolean newInstance) where TService : class, IService
        {
            return ServiceProvider.GetService<TService>(newInstance);
        }

        #endregion
    }
}
