/*
 * Provides a generic UIKit view controller that owns a view model of type TViewModel and ties it
 * to the controller's lifecycle. ViewDidLoad runs a fixed pipeline: it ensures the view model
 * exists, imports and declares bindings, lets subclasses build the view, applies optional
 * behaviours (content sizing, keyboard avoidance, tap-to-dismiss, blur), then registers every
 * collected binding with BindingManager. ViewWillDisappear decides whether the controller is
 * really leaving. ViewDidDisappear then tears it down, either fully through Dispose or only its
 * bindings through DisposeInternal. The navigation toolbar's hidden state is restored on disappear
 * and reapplied on appear, and static views can be pinned over a scrolling root view.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Reflection;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// The view model is created lazily through CreateViewModel unless one is passed in or injected
    /// through IViewModelInitializer. Subclasses customise behaviour by overriding the virtual flag
    /// properties and the Initialize/On hooks, which ViewDidLoad calls in a fixed order.
    /// </summary>
    public class UIViewController<TViewModel>: UIViewController, ISupportVisualEffect, INavigationContext, IViewContext, ISupportViewModel, IViewNotification, IViewModelInitializer, IServiceAccessor where TViewModel : class, IViewModel
    {
        #region Properties

        /// <summary>
        /// Filled by a constructor, by SetViewModel or lazily by EnsureViewModel. It is set back to
        /// null only by OnViewDismissed once the controller is disposed.
        /// </summary>
        private TViewModel viewModel = null;

        /// <summary>
        /// Created on first access through BindingContexts and set back to null by DisposeInternal.
        /// Its null state is what lets DisposeInternal return early, so the rest of the teardown
        /// runs only while this list exists.
        /// </summary>
        private List<BindingContext> bindings;

        /// <summary>
        /// Holds imported definitions that carry no Binding. ProcessPropertySets applies them once
        /// as plain property values, by target name, instead of registering them as live bindings.
        /// </summary>
        private List<BindingDefinition> undefinedTargetBindings;

        private bool disposed = false;

        /// <summary>
        /// Captures the navigation controller's ToolbarHidden value the first time this controller
        /// changes the toolbar. ViewWillDisappear puts it back so the next controller sees the
        /// toolbar as it was.
        /// </summary>
        private bool? toolbarDisplayed = null;

        private NSObject keyboardWillHideNotificationObserver;

        private NSObject keyboardWillShowNotificationObserver;

        /// <summary>
        /// Holds the (hidden, animated) pair from the last public SetToolbarHidden call.
        /// ViewWillAppear reapplies it each time the controller comes back on screen.
        /// </summary>
        private Tuple<bool, bool> toolbarDisplayedPreference;

        /// <summary>
        /// Set when OnViewScrolled is attached to the scroll view. It also marks that staticViews
        /// exists, and OnViewDisposed uses it to detach the handler.
        /// </summary>
        private bool subscribeToScrollChanges = false;

        private Dictionary<string, NSObject> viewIdentifiers;
        /// <summary>
        /// Maps each pinned view to its position relative to the visible top of the scroll view.
        /// </summary>
        private Dictionary<UIView, CGPoint> staticViews;

        private EventHandler<DismissViewEventArgs> viewDismissed;

        private bool loadedFromNib = false;
		protected bool LoadedFromNib { get { return this.loadedFromNib; } set { this.loadedFromNib = value; } }

		private bool isDisposing = false;
        /// <summary>
        /// Set in ViewWillDisappear, or in the interactive-transition callback, when the controller
        /// is leaving for good. ViewDidDisappear reads it to run teardown and then clears it.
        /// </summary>
        protected internal bool IsDisposing { get { return this.isDisposing; } set { this.isDisposing = value; } }

        private bool disposedViewOnce = false;
        /// <summary>
        /// Records that the bindings were torn down without disposing the controller because
        /// AutoDispose was false. DidReceiveMemoryWarning uses it to finish the disposal later.
        /// </summary>
        private bool DisposedViewOnce
        {
            get
            {
                return this.disposedViewOnce;
            }
            set
            {
                this.disposedViewOnce = value;
            }
        }

        #endregion

        #region Constructors

        public UIViewController()
        {
        }

        public UIViewController(IntPtr handle)
            : base(handle)
        {
        }

        /// <summary>
        /// Passing true subscribes to PropertyChanged on the supplied view model. A null argument
        /// makes EnsureViewModel create one instead.
        /// </summary>
        public UIViewController(TViewModel viewModel)
            : this()
        {
            this.viewModel = viewModel;
            this.EnsureViewModel(true);
        }

        /// <summary>
        /// The flag is set after base construction, so it is already true when the nib-based
        /// overload below assigns the view model.
        /// </summary>
        public UIViewController(string nibName, NSBundle bundle)
            : base(nibName, bundle)
        {
            LoadedFromNib = true;
        }

        public UIViewController(string nibName, NSBundle bundle, TViewModel viewModel)
            : this(nibName, bundle)
        {
            this.viewModel = viewModel;
            this.EnsureViewModel(true);
        }

        #endregion

        #region Events

        public event EventHandler<DismissViewEventArgs> ViewDismissed
        {
            add { this.viewDismissed += value; }
            remove { this.viewDismissed -= value; }
        }

        #endregion

        #region Interface Implementations

        /// <summary>
        /// Before disposal, each read creates the view model if it is missing. After Dispose it
        /// returns the field as is, which may be null once OnViewDismissed has cleared it.
        /// </summary>
        public TViewModel ViewModel
        {
            get
            {
                if (!this.disposed)
                    this.EnsureViewModel();

                return this.viewModel;
            }
        }

        public bool IsActive { get; internal set; }

        #endregion

        #region Virtual Properties

        public virtual bool AutoFitContentSize { get { return false; } }

        public virtual string TitleMemberPath { get { return null; } }

        /// <summary>
        /// Read in ViewDidDisappear: true disposes the whole controller, while false tears down
        /// only the bindings and observers so the controller can be reused.
        /// </summary>
        public virtual bool AutoDispose { get; set; } = true;

        /// <summary>
        /// Read both when the keyboard observers are added and when they are removed in
        /// DisposeInternal. An override should therefore return the same value for the controller's
        /// whole life.
        /// </summary>
        public virtual bool AutoScrollToVisible { get { return false; } }

        public virtual bool HideKeyboardOnTap { get { return false; } }

        protected virtual bool ShouldRegisterBindings { get { return true; } }

        public virtual bool EnableBlurEffect { get { return false; } }

        public virtual UIBlurEffectStyle BlurEffectStyle { get { return UIBlurEffectStyle.Light; } }

        #endregion

        #region Private Properties
        internal List<BindingContext> BindingContexts
        {
            get
            {
                if (this.bindings == null)
                    this.bindings = new List<BindingContext>();

                return this.bindings;
            }
        }

        internal List<BindingDefinition> UndefinedTargetBindings
        {
            get
            {
                if (this.undefinedTargetBindings == null)
                    this.undefinedTargetBindings = new List<BindingDefinition>();

                return this.undefinedTargetBindings;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Does nothing unless the root view is a UIScrollView. The first call attaches
        /// OnViewScrolled and creates the map. Dictionary.Add throws if the same view is added
        /// twice.
        /// </summary>
        public void AddStaticView(UIView view, CGPoint position)
        {
            if (!(this.View is UIScrollView))
                return;

            if (!this.subscribeToScrollChanges)
            {
                ((UIScrollView)this.View).Scrolled += this.OnViewScrolled;

                this.staticViews = new Dictionary<UIView, CGPoint>();

                this.subscribeToScrollChanges = true;
            }

            this.staticViews.Add(view, position);
        }

        /// <summary>
        /// Identifiers added here are what ValueForKey returns for matching KVC keys. Adding the
        /// same id twice throws from Dictionary.Add.
        /// </summary>
        public void RegisterViewIdentifier(string id, NSObject view)
        {
            if (this.viewIdentifiers == null)
                this.viewIdentifiers = new Dictionary<string, NSObject>();

            this.viewIdentifiers.Add(id, view);
        }

        /// <summary>
        /// Subscribers see the view model as result.Sender. When the controller is already
        /// disposed, the field is cleared afterwards, and the ViewModel getter will not recreate
        /// it.
        /// </summary>
        protected void OnViewDismissed(NavigationResult result)
        {
            if (this.viewDismissed != null)
            {
                result.Sender = this.ViewModel;

                this.viewDismissed(this, new DismissViewEventArgs(result));
            }

            if (this.disposed)
                this.viewModel = null;
        }

        void IViewContext.OnViewDismissed(NavigationResult result)
        {
            this.OnViewDismissed(result);
        }

        /// <summary>
        /// A view model that is not a TViewModel yields null from the cast. EnsureViewModel then
        /// creates a fresh one with CreateViewModel and subscribes to it.
        /// </summary>
        void IViewModelInitializer.SetViewModel(IViewModel viewModel)
        {
            this.viewModel = viewModel as TViewModel;

            this.EnsureViewModel(true);
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Activator needs a public parameterless constructor on TViewModel. Without one, it throws
        /// MissingMethodException.
        /// </summary>
        protected virtual TViewModel CreateViewModel()
        {
            return Activator.CreateInstance(typeof(TViewModel)) as TViewModel;
        }

        protected virtual void InitializeViewModel()
        {
        }

        /// <summary>
        /// The title binding is added only when TitleMemberPath returns a non-empty path. Its
        /// source is filled with the view model later, in RegisterBindings.
        /// </summary>
        protected virtual void InitializeBindings()
        {
            if (!String.IsNullOrEmpty(this.TitleMemberPath))
                this.AddBinding(this.SetBinding(
                    UIProperties.TitleProperty, new BindingDescription(this.TitleMemberPath)));
        }

        /// <summary>
        /// Called last in ViewDidLoad, after bindings are registered. Child controllers flagged as
        /// creating by AddChildViewController are unflagged and only then receive their
        /// ViewDidLoad.
        /// </summary>
        protected virtual void OnViewCreated()
        {
            var controllers = this.ChildViewControllers;
            foreach (var item in controllers)
            {
                if (item is IChildController)
                {
                    ((IChildController)item).IsCreating = false;

                    item.ViewDidLoad();
                }
            }
        }

        /// <summary>
        /// Unsubscribes from and disposes the view model, detaches the scroll handler, and disposes
        /// child controllers that implement IChildController. It is reached through
        /// DisposeInternal.
        /// </summary>
        protected virtual void OnViewDisposed()
        {
            if (this.viewModel != null)
            {
                this.viewModel.PropertyChanged -= this.ViewModel_PropertyChanged;
                this.viewModel.Dispose();
            }

            if (this.subscribeToScrollChanges)
            {
                ((UIScrollView)this.View).Scrolled -= this.OnViewScrolled;
            }

            var controllers = this.ChildViewControllers;
            foreach (var item in controllers)
            {
                if (item is IChildController)
                    item.Dispose();
            }
        }

        protected virtual void InitializeView()
        {
        }

        /// <summary>
        /// Runs after InitializeView, so the named views looked up by ProcessPropertySets and the
        /// subviews measured by AutoSizeToFitContent already exist.
        /// </summary>
        protected virtual void OnViewInitialized()
        {
            this.ProcessPropertySets();

            if (this.AutoFitContentSize)
                this.AutoSizeToFitContent(this.View as UIScrollView);

            if (this.AutoScrollToVisible)
            {
                // Keyboard popping up notifications
                this.keyboardWillHideNotificationObserver =
                    NSNotificationCenter.DefaultCenter.AddObserver(UIKeyboard.WillHideNotification, OnKeyboardNotification);
                // Both notifications share one handler, which tells show from hide by the
                // notification name.
                this.keyboardWillShowNotificationObserver =
                    NSNotificationCenter.DefaultCenter.AddObserver(UIKeyboard.WillShowNotification, OnKeyboardNotification);
            }

            if (this.HideKeyboardOnTap)
                this.View.AddGestureRecognizer(new UITapGestureRecognizer((o) =>
                {
                    // The keyboard is dismissed unless the recognizer's view is itself a
                    // UITextField.
                    bool textFieldTapped = typeof(UITextField).IsAssignableFrom(o.View.GetType());

                    if (!textFieldTapped)
                    {
                        var responder = this.View.GetFirstResponder();

                        if (responder != null)
                            responder.ResignFirstResponder();
                    }
                }));

            // After this swap, this.View is the effect view rather than the original view. Any
            // later check in this class for View being a UIScrollView tests the effect view.
            if (this.EnableBlurEffect)
            {
                var blurEffectView = new UIVisualEffectView(UIBlurEffect.FromStyle(this.BlurEffectStyle));

                blurEffectView.Frame = this.View.Frame;
                blurEffectView.AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight;

                blurEffectView.AddSubview(this.View);

                this.View.BackgroundColor = UIColor.Clear;

                this.View = blurEffectView;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Bindings collected by the AddBinding overloads are registered with BindingManager only
        /// in RegisterBindings. Bindings added after ViewDidLoad are therefore not registered by
        /// this class.
        /// </summary>
        public void AddBinding(BindingContext bindingContext)
        {
            this.BindingContexts.Add(bindingContext);
        }

        public void AddBinding(UIView targetView, BindableProperty property, BindingDescription binding)
        {
            this.BindingContexts.Add(new BindingContext(targetView, property, binding));
        }

        public void AddBinding(UIView targetView, BindableProperty property, string path)
        {
            // Reading ViewModel here creates the view model if it does not exist yet.
            this.BindingContexts.Add(new BindingContext(targetView, property, new BindingDescription(path, this.ViewModel)));
        }

        public void AddBinding(UIView targetView, BindableProperty property, string path, BindingMode mode)
        {
            this.BindingContexts.Add(new BindingContext(targetView, property, new BindingDescription(path, this.ViewModel, mode)));
        }

        /// <summary>
        /// The target is named instead of referenced. Resolving the name to a view is left to
        /// BindingContext and BindingManager.
        /// </summary>
        public void AddBinding(string targetViewName, BindableProperty property, BindingDescription binding)
        {
            this.BindingContexts.Add(new BindingContext(targetViewName, property, binding));
        }

        public void AddBinding(string targetViewName, BindableProperty property, string path)
        {
            this.BindingContexts.Add(new BindingContext(targetViewName, property, new BindingDescription(path, this.ViewModel)));
        }

        public void AddBinding(string targetViewName, BindableProperty property, string path, BindingMode mode)
        {
            this.BindingContexts.Add(new BindingContext(targetViewName, property, new BindingDescription(path, this.ViewModel, mode)));
        }

        /// <summary>
        /// The public overload counts as a user preference and is stored for ViewWillAppear to
        /// reapply.
        /// </summary>
        public void SetToolbarHidden(bool hidden, bool animated)
        {
            this.SetToolbarHidden(hidden, animated, false);
        }

        /// <summary>
        /// The programmatic calls from the appear and disappear overrides change the toolbar
        /// without overwriting the stored preference. Without a navigation controller, only the
        /// preference is recorded.
        /// </summary>
        private void SetToolbarHidden(bool hidden, bool animated, bool programmatic)
        {
            if (this.NavigationController != null)
            {
                // Only the first change captures the state, so repeated calls keep the value from
                // before this controller touched the toolbar.
                if (!this.toolbarDisplayed.HasValue)
                    this.toolbarDisplayed = this.NavigationController.ToolbarHidden;

                this.NavigationController.SetToolbarHidden(hidden, animated);
            }

            if (!programmatic)
                this.toolbarDisplayedPreference = new Tuple<bool, bool>(hidden, animated);
        }

        #endregion

        /// <summary>
        /// Uses only the first ImportBindingAttribute, including inherited ones, and instantiates
        /// its provider type by reflection. A definition with a Binding but neither a TargetName
        /// nor a UIView Target is dropped. The local variable bindings holds the provider's list,
        /// not the field.
        /// </summary>
        private void ImportFromBindingProvider()
        {
            var bindingImports = this.GetType().GetCustomAttributes(typeof(ImportBindingAttribute), true);
            if (bindingImports.Any())
            {
                var bindingImporter = bindingImports.ElementAt(0) as ImportBindingAttribute;
                var bindingProvider = Activator.CreateInstance(bindingImporter.BindingType) as IBindingProvider;
                var bindings = bindingProvider.GetBindings();

                foreach (BindingDefinition binding in bindings)
                {
                    if (binding.Binding == null)
                    {
                        this.UndefinedTargetBindings.Add(binding);
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(binding.TargetName))
                            this.AddBinding(binding.TargetName, binding.Property, binding.Binding);
                        else if (binding.Target != null && binding.Target is UIView)
                            this.AddBinding((UIView)binding.Target, binding.Property, binding.Binding);
                    }
                }
            }
        }

        /// <summary>
        /// Each undefined-target definition sets its Source value on the named view. Names that
        /// FindName cannot resolve are skipped.
        /// </summary>
        private void ProcessPropertySets()
        {
            foreach (var item in this.UndefinedTargetBindings)
            {
                var target = this.FindName<UIView>(item.TargetName);
                if (target == null)
                    continue;

                target.SetPropertyValue(item.Property, item.Source);
            }
        }

        /// <summary>
        /// Contexts without a source get the view model, so bindings declared before the view model
        /// existed still bind to it. Each context is registered, then the controller itself.
        /// </summary>
        private void RegisterBindings()
        {
            if (!this.ShouldRegisterBindings)
                return;

            foreach (var context in this.BindingContexts)
            {
                if (context.Binding.Source == null)
                    context.Binding.Source = this.ViewModel;

                Logger.Debug(this, "Registering binding context {0}", context.Property.Name);

                BindingManager.Register(this, context);
            }

            Logger.Debug(this, "Start BindingManager.Register");
            BindingManager.Register(this);

            Logger.Debug(this, "End BindingManager.Register");
        }

        /// <summary>
        /// Events are hooked only when the view model is created here or when a caller passes true.
        /// This keeps ViewDidLoad's plain call from subscribing a constructor-supplied view model a
        /// second time.
        /// </summary>
        private void EnsureViewModel(bool initializeEvents = false)
        {
            if (this.viewModel == null)
            {
                this.viewModel = this.CreateViewModel();

                initializeEvents = true;
            }

            if (initializeEvents)
                this.viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        /// <summary>
        /// The subclass hook runs first. A change to Resources also triggers
        /// OnViewModelResourcesChanged before CheckForViewMethodInvocation runs.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnViewModelPropertyChanged(e);

            if (e.PropertyName == "Resources")
                OnViewModelResourcesChanged();

            this.CheckForViewMethodInvocation(e);
        }

        /// <summary>
        /// Keeps pinned views fixed on screen by adding the scroll offset to their stored Y. For
        /// example, position (10, 20) with ContentOffset.Y 300 gives frame Y 320, which is 20
        /// points below the visible top.
        /// </summary>
        private void OnViewScrolled(object sender, EventArgs e)
        {
            UIScrollView scrollView = View as UIScrollView;
            foreach (var item in this.staticViews)
            {
                item.Key.Frame = new CGRect(item.Value.X, item.Value.Y + scrollView.ContentOffset.Y, item.Key.Frame.Width, item.Key.Frame.Height);
            }
        }

        protected virtual void OnViewModelPropertyChanged(PropertyChangedEventArgs e)
        {
        }

        protected virtual void OnViewModelResourcesChanged()
        {
        }

        /// <summary>
        /// Notifications that arrive before the view is loaded are ignored. The inset change is
        /// wrapped in an animation that uses the keyboard's own duration and curve, so the view
        /// moves with the keyboard.
        /// </summary>
        private void OnKeyboardNotification(NSNotification notification)
        {
            if (IsViewLoaded)
            {
                bool showKeyboard = notification.Name == UIKeyboard.WillShowNotification;

                // Start the animation
                string animation = "AnimateForKeyboard";
                UIView.BeginAnimations (animation);
                UIView.SetAnimationBeginsFromCurrentState (true);
                UIView.SetAnimationDuration (UIKeyboard.AnimationDurationFromNotification(notification));
                UIView.SetAnimationCurve ((UIViewAnimationCurve)UIKeyboard.AnimationCurveFromNotification(notification));

                // In landscape, the keyboard frame's width is passed as the height, as the
                // interface orientation check decides.
                bool isLandscape = this.InterfaceOrientation == UIInterfaceOrientation.LandscapeLeft
                                   || this.InterfaceOrientation == UIInterfaceOrientation.LandscapeRight;
                var keyBoardFrame = UIKeyboard.FrameEndFromNotification (notification);

                if (showKeyboard)
                    this.OnKeyboardChanged (showKeyboard, (float)(isLandscape ? keyBoardFrame.Width : keyBoardFrame.Height));
                else
                {
                    // Hiding reads the begin frame, the keyboard's size before it leaves.
                    // OnKeyboardChanged ignores the height when visible is false.
                    keyBoardFrame = UIKeyboard.FrameBeginFromNotification (notification);
                    this.OnKeyboardChanged (showKeyboard, (float)(isLandscape ? keyBoardFrame.Width : keyBoardFrame.Height));
                }

                UIView.CommitAnimations ();
            }
        }

        /// <summary>
        /// Sets the bottom content and indicator insets to the keyboard height, or to 0 when it
        /// hides, keeping the other insets. For example, a 216-point keyboard makes the bottom
        /// inset 216. The first responder is then scrolled into view.
        /// </summary>
        protected virtual void OnKeyboardChanged(bool visible, float height)
        {
            if (!(this.View is UIScrollView))
                return;

            var scrollView = (UIScrollView)this.View;

            if (!visible)
                height = 0;

            scrollView.ContentInset = new UIEdgeInsets(scrollView.ContentInset.Top, scrollView.ContentInset.Left,
                height, scrollView.ContentInset.Right);
            scrollView.ScrollIndicatorInsets = new UIEdgeInsets(scrollView.ScrollIndicatorInsets.Top, scrollView.ScrollIndicatorInsets.Left,
                height, scrollView.ScrollIndicatorInsets.Right);

            if (visible)
            {
                var responder = this.View.GetFirstResponder();

                if (responder != null)
                    scrollView.ScrollRectToVisible(this.AdjustFrameHeight(responder.Frame), true);
            }
        }

        /// <summary>
        /// CGRect is a struct, so only this copy grows. For example, a 30-point field is scrolled
        /// to as 34 points tall.
        /// </summary>
        private CGRect AdjustFrameHeight(CGRect frame)
        {
            // Making the height bigger so that the whole field is always visible.
            frame.Height += 4;

            return frame;
        }

        /// <summary>
        /// Sets the content height to the lowest bottom edge among the subviews, skipping
        /// UIImageView instances. For example, subviews ending at 100 and 250 give 250. With no
        /// counted subviews, the height is 0. The width is taken from View.Bounds.
        /// </summary>
        private void AutoSizeToFitContent(UIScrollView scrollView)
        {
            float contentHeight = 0f;

            if (scrollView == null)
                return;

            foreach (UIView view in scrollView.Subviews)
            {
                if (view is UIImageView)
                    continue;

                contentHeight = (float)Math.Max(contentHeight, (view.Frame.Top + view.Bounds.Height));
            }

            scrollView.ContentSize = new CGSize(this.View.Bounds.Width, contentHeight);
        }

        /// <summary>
        /// KVC lookups check the registered view identifiers before falling back to the base
        /// implementation.
        /// </summary>
        public override NSObject ValueForKey(NSString key)
        {
            if (this.viewIdentifiers != null && this.viewIdentifiers.ContainsKey(key.ToString()))
                return this.viewIdentifiers[key.ToString()];

            return base.ValueForKey(key);
        }

        public override NSObject ValueForUndefinedKey(NSString key)
        {
            // Do nothing here, because we do not want KVC to crash for non existing key mapping.
            return null;
        }

		/// <summary>
		/// Children added here are flagged as creating until OnViewCreated clears the flag and
		/// calls their ViewDidLoad.
		/// </summary>
		public override void AddChildViewController(UIViewController childController)
        {
			base.AddChildViewController (childController);

            if (childController is IChildController)
                ((IChildController)childController).IsCreating = true;
        }

        /// <summary>
        /// Layout passes are forwarded explicitly to IChildController children after the base
        /// layout.
        /// </summary>
        public override void ViewDidLayoutSubviews()
        {
            base.ViewDidLayoutSubviews();

            var controllers = this.ChildViewControllers;
            foreach (var item in controllers)
            {
                if (item is IChildController)
                    item.ViewDidLayoutSubviews();
            }
        }

        /// <summary>
        /// The order matters. The view model must exist before bindings read it. Imported bindings
        /// come before InitializeBindings. Views must be built before OnViewInitialized resolves
        /// names, and RegisterBindings runs after all bindings are collected.
        /// </summary>
        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            this.EnsureViewModel();

            this.InitializeViewModel();

            this.ImportFromBindingProvider();
            this.InitializeBindings();

            this.InitializeView();

            this.OnViewInitialized();

            this.RegisterBindings();

            this.OnViewCreated();
        }

        /// <summary>
        /// Treats the controller as leaving when it is popped or dismissed. This includes the case
        /// where its parent is a table view controller no longer on the navigation stack, or where
        /// its navigation controller is being dismissed.
        /// </summary>
        public override void ViewWillDisappear(bool animated)
        {
            base.ViewWillDisappear(animated);

            var IsGoingBackInNavigationController = this.IsMovingFromParentViewController;
            var isBeingDismissed = this.IsBeingDismissed;
            var isInteractiveTransition = false;

            if (this.ParentViewController is UITableViewController && this.NavigationController != null)
                IsGoingBackInNavigationController = !this.NavigationController.ViewControllers.Contains(ParentViewController);

            if (!this.IsBeingDismissed && this.ParentViewController is UINavigationController)
                isBeingDismissed = this.ParentViewController.IsBeingDismissed;

            if (IsGoingBackInNavigationController || isBeingDismissed)
            {
                // During an interactive, animated pop, disposal waits until the interaction ends.
                // It is marked only if the gesture was not cancelled, so swiping back and then
                // aborting keeps the controller alive.
                if (this.IsOS7() && animated)
                {
                    var coordinator = this.GetTransitionCoordinator();

                    if (coordinator != null && coordinator.InitiallyInteractive && coordinator.IsAnimated)
                    {
                        isInteractiveTransition = true;

                        coordinator.NotifyWhenInteractionEndsUsingBlock((context) =>
                        {
                            if (!context.IsCancelled)
                                this.IsDisposing = true;
                        });
                    }
                }

                // Root view models, including a drawer's left, center and right view models, are
                // never marked. Neither is a controller that still has another controller
                // presented over it.
                if (!this.IsRootViewModel() && !isInteractiveTransition && this.PresentedViewController == null)
                    this.IsDisposing = true;
            }

            if (this.toolbarDisplayed.HasValue)
                this.SetToolbarHidden(this.toolbarDisplayed.Value, false, true);
        }

        /// <summary>
        /// The toolbar preference is reapplied without recording it again.
        /// </summary>
        public override void ViewWillAppear(bool animated)
        {
            base.ViewWillAppear(animated);
            if (this.toolbarDisplayedPreference != null)
                SetToolbarHidden(this.toolbarDisplayedPreference.Item1, this.toolbarDisplayedPreference.Item2, true);
        }

        /// <summary>
        /// The dismissed event is raised here only for partial-curl modals that were not closed
        /// through navigation. It reports a Back result.
        /// </summary>
        public override void ViewDidDisappear(bool animated)
        {
            base.ViewDidDisappear(animated);

            if (this.IsDisposing)
            {
				var closedFromNavigationProperty = ManagedPropertyBag.GetValue(this, UIProperties.IsClosedFromNavigationProperty.Name);

                if (closedFromNavigationProperty == null)
                {
                    if (this.ModalTransitionStyle == UIModalTransitionStyle.PartialCurl)
                    {
                        this.OnViewDismissed(new NavigationResult(NavigationResultAction.Back));
                    }
                }
				// With AutoDispose off, only bindings and observers are released. DisposedViewOnce
				// then lets a later memory warning dispose the controller.
				if (this.AutoDispose)
					this.Dispose ();
				else
				{
					this.DisposeInternal ();
					this.DisposedViewOnce = true;
				}

                this.IsDisposing = false;
            }
        }

        /// <summary>
        /// Marking disposed stops the ViewModel getters from recreating the view model after
        /// teardown.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DisposeInternal();
                this.disposed = true;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The loop body always returns on its first pass. It compares by reference against the
        /// application's root view model and, for a drawer root, against its left, center and right
        /// view models.
        /// </summary>
        bool IsRootViewModel()
        {
            var rootViewModel = GetService<IApplicationService>().GetContext().RootViewModel;
            while (true)
            {
                if (rootViewModel == this.ViewModel)
                    return true;
                var drawerViewModel = rootViewModel as IDrawerViewModel;
                if (drawerViewModel != null)
                {
                    if (drawerViewModel.LeftViewModel == this.ViewModel || drawerViewModel.CenterViewModel == this.ViewModel
                       || drawerViewModel.RightViewModel == this.ViewModel)
                        return true;
                }
 
                return false;
            }
        }

        /// <summary>
        /// Clearing bindings makes a second call a no-op, for example Dispose after
        /// ViewDidDisappear has already run this. The observers are removed only when
        /// AutoScrollToVisible is true, the same condition under which they were added.
        /// </summary>
        void DisposeInternal()
        {
            if (this.bindings == null)
                return;

            BindingManager.Unregister(this);

            this.bindings = null;

            if (this.viewIdentifiers != null)
            {
                this.viewIdentifiers.Clear();
                this.viewIdentifiers = null;
            }

            if (this.AutoScrollToVisible)
            {
                if (this.keyboardWillHideNotificationObserver != null)
                    NSNotificationCenter.DefaultCenter.RemoveObserver(this.keyboardWillHideNotificationObserver);

                if (this.keyboardWillShowNotificationObserver != null)
                    NSNotificationCenter.DefaultCenter.RemoveObserver(this.keyboardWillShowNotificationObserver);
            }

            this.OnViewDisposed();
        }

        public override void DidReceiveMemoryWarning()
        {
            base.DidReceiveMemoryWarning();

            // Release any cached data, images, etc that aren't in use.
            if (this.IsViewLoaded && this.View.Window == null)
            {
                // Only a controller whose bindings were already released with AutoDispose off, and
                // whose view is off screen, is disposed here along with its view.
                if (this.DisposedViewOnce)
                {
                    this.View.Dispose();
                    this.Dispose(true);
                }
            }
        }

        public virtual void DetermineNavigationMode(NavigationParameter parameter)
        { 

        }

        /// <summary>
        /// InitializeTransition runs before the overridable DetermineNavigationMode hook.
        /// </summary>
        void INavigationContext.DetermineNavigationMode(NavigationParameter parameter)
        {
            this.InitializeTransition(parameter);

            DetermineNavigationMode(parameter);
        }

        #region Explicit Implementation

        /// <summary>
        /// Behaves like the typed ViewModel property: it creates the view model lazily until the
        /// controller is disposed.
        /// </summary>
        IViewModel ISupportViewModel.ViewModel
        {
            get
            {
                if (!this.disposed)
                    this.EnsureViewModel();

                return this.viewModel as IViewModel;
            }
        }

        #region IServiceAccessor members

        /// <summary>
        /// Finds the appropriate view ui element by name.
        /// </summary>
        /// <returns>The ui element.</returns>
        /// <param name="name">Name to search for.</param>
        public object FindName(string name)
        {
            return ServiceProvider.GetService<IViewService>().FindName(this, name);
        }

        /// <summary>
        ///  Finds the appropriate view ui element by name, cast to the provided type.
        /// </summary>
        /// <returns>The ui element.</returns>
        /// <param name="name">Name to search for.</param>
        /// <typeparam name="T">type to cast ui element to.</typeparam>
        public T FindName<T>(string name) where T : class
        {
            // ProcessPropertySets resolves undefined-target bindings through this lookup.
            return ServiceProvider.GetService<IViewService>().FindName<T>(this, name);
        }

        /// <summary>
        /// Finds the appropriate service declared in the service provider.
        /// </summary>
        /// <returns>The service.</returns>
        public virtual TService GetService<TService>() where TService : class, IService
        {
            // Virtual so subclasses can supply services differently. IsRootViewModel obtains the
            // application service through this method.
            return ServiceProvider.GetService<TService>();
        }

        /// <summary>
        /// Finds the appropriate service declared in the service provider with the option to retrieve a new instance.
        /// </summary>
        /// <returns>The service.</returns>
        public virtual TService GetService<TService>(bool newInstance) where TService : class, IService
        {
            return ServiceProvider.GetService<TService>(newInstance);
        }
        #endregion
        #endregion
    }
}
