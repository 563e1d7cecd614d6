/*
 * Hosts a UIKit collection view whose title and contents are bound to a view model of type
 * TViewModel, which is created on demand when none is supplied. ViewDidLoad runs setup in a fixed
 * order: it ensures the view model, runs the model hook, imports binding definitions from an
 * ImportBinding provider, adds default bindings, builds the view, applies property settings by
 * name, registers bindings with BindingManager, and finally registers cell templates and attaches
 * the collection source. Segue handling carries the tapped item's data from ShouldPerformSegue to
 * PrepareForSegue through a stored field. Popping or dismissing the controller marks it for
 * disposal, which happens in ViewDidDisappear and tears down sources, bindings and the view model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using CoreFoundation;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS {
  public class UICollectionViewController<TViewModel> : UIKit.UICollectionViewController, ICollectionViewController, IChildController, INavigationContext, IViewContext, ISupportViewModel, IViewNotification, IViewModelInitializer, IServiceAccessor, ISupportItemBinding where TViewModel : class, IViewModel {
    /// <summary>
    /// Navigation bar visibility captured on the first ViewDidAppear; it stays null until then, and
    /// is later used to show the bar again if it was visible at that point.
    /// </summary>
    private bool? navigationBarHidden = null;
    /// <summary>
    /// Item data chosen in ShouldPerformSegue, handed to the destination in PrepareForSegue and
    /// then cleared.
    /// </summary>
    private object navigationData = null;
    private TViewModel viewModel = null;
    private List<BindingContext> bindings = null;
    private List<BindingDefinition> propertySettings = null;
    /// <summary>
    /// Names registered through RegisterViewIdentifier, which ValueForKey answers before the normal
    /// key-value lookup.
    /// </summary>
    private Dictionary<string, NSObject> objectNames = null;
    private UISearchBar searchBar = null;
    private UISearchDisplayController searchDisplayController = null;
    private UICollectionViewSource filteredCollectionSource = null;
    private UICollectionViewLayout collectionViewLayout = null;
    private Dictionary<Type, IItemBindingAdapter> itemBindingAdapters = null;

    public event EventHandler<DismissViewEventArgs> ViewDismissed;

    /// <summary>
    /// Set at the end of Dispose so the ViewModel getter stops creating a fresh view model for a
    /// torn-down controller.
    /// </summary>
    private Boolean hasCompleted = false;
    protected Boolean LoadedFromNib { get; set; }
    protected internal Boolean IsDisposing { get; set; }

    /// <summary>
    /// Before disposal, reading this creates and subscribes a view model if none exists; after
    /// Dispose it returns null, because viewModel was cleared and hasCompleted is set.
    /// </summary>
    public TViewModel ViewModel {
      get {
        if (this.hasCompleted == false) {
          this.EnsureViewModel();
        }
        return this.viewModel;
      }
    }

    private bool createdFromStoryboard = false;
    /// <summary>
    /// When this child-controller flag is set, ViewDidLoad returns right after the base call and
    /// skips all binding and view setup.
    /// </summary>
    bool IChildController.IsCreating {      
      get {
        return this.isCreating;
      }
      set {
        this.isCreating = value;
      }
    }
    private bool isCreating {
      get {
        return createdFromStoryboard;
      }
      set {
        createdFromStoryboard = value;
      }
    }

    public virtual Boolean ShowSectionHeader {
      get {
        return false;
      }
    }

    public virtual Boolean EnterEditModeOnLongPress {
      get {
        return false;
      }
    }

    public virtual String CellIdentifier {
      get {
        return "CollectionCell";
      }
    }
    
    public virtual CollectionViewInteraction InteractionMode {
      get {
        return CollectionViewInteraction.Standard;
      }
    }

    public virtual EditingOptions EditingOptions {
      get {
        return iOS.EditingOptions.Default;
      }
    }

    /// <summary>
    /// Left null unless a subclass or caller supplies one; OnViewCreated then builds an
    /// ObservableCollectionSource from GetItemBinding.
    /// </summary>
    public virtual UICollectionViewSource CollectionSource {
      get;
      set;
    }

    /// <summary>
    /// Built once on first read while IsSearchable is true and then cached; otherwise the stored
    /// value, which may be null, is returned.
    /// </summary>
    public virtual UICollectionViewSource FilteredCollectionSource {
      get {
        if (this.IsSearchable == true) {
          if (this.filteredCollectionSource == null) {
            // Perform a clone to prevent the alteration of the member path of the original description.
            ItemBindingDescription bindingDescription = this.GetItemBinding().Clone();
            bindingDescription.ItemsMemberPath = "FilterItems";

            ObservableCollectionSource collectionSource = new ObservableCollectionSource(this, bindingDescription, this.ViewModel);
            collectionSource.EnableGrouping = false;
            collectionSource.IsActive = false;
            
            this.filteredCollectionSource = collectionSource;            
          }          
        }
        return this.filteredCollectionSource;
      }
      set {
        if (this.filteredCollectionSource != value) {
          this.filteredCollectionSource = value;
        }
      }
    }

    /// <summary>
    /// Created lazily as a flow layout; InitializeView uses it only when the controller was not
    /// loaded from a nib.
    /// </summary>
    public virtual UICollectionViewLayout ViewLayout {
      get {
        if (this.collectionViewLayout == null) {
          this.collectionViewLayout = new UICollectionViewFlowLayout();
        }
        return this.collectionViewLayout;
      }
    }

    public virtual UIViewTemplate SectionHeaderTemplate {
      get {
        return null;
      }
    }

    public virtual UIViewTemplate SectionFooterTemplate {
      get {
        return null;
      }
    }

    public virtual UIViewTemplate CellTemplate {
      get {
        return null;
      }
    }

    public virtual ImageSettings CellImageSettings {
      get {
        return null;
      }
    }

    public virtual BasicImageLoaderSettings ImageLoaderSettings {
      get {
        return null;
      }
    }

    public virtual String TitleMemberPath {
      get {
        return null;
      }
    }

    public virtual Boolean FitItemSizeToSuperview {
      get {
        return false;
      }
    }

    /// <summary>
    /// A zero dimension means "match the cell bounds" in ViewDidLayoutSubviews, so the default
    /// empty size yields square items.
    /// </summary>
    public virtual CGSize PreferredItemSize {
      get {
        return CGSize.Empty;
      }
    }

    internal Boolean IsSearchable {
      get {
        return false;
      }
    }

    internal Boolean HasKeyboard {
      get {
        return false;
      }
    }

    internal String[] ScopeTitles {
      get { 
        return null; 
      }
    }

    internal UISearchBar SearchBar {
      get {
        return this.searchBar;
      }
    }

    /// <summary>
    /// Returns the controller built in InitializeView when IsSearchable is true, otherwise the
    /// inherited UIKit value.
    /// </summary>
    public override UISearchDisplayController SearchDisplayController {
      get {
        if (this.IsSearchable == true) {
          return this.searchDisplayController;
        }
        return base.SearchDisplayController;
      }
    }

    /// <summary>
    /// Created lazily; RegisterItemBindingAdapter keeps at most one adapter per view type.
    /// </summary>
    public Dictionary<Type, IItemBindingAdapter> ItemBindingAdapters {
      get { 
        if (this.itemBindingAdapters == null) {
          this.itemBindingAdapters = new Dictionary<Type, IItemBindingAdapter>();
        }
        return this.itemBindingAdapters;
      }
    }

    internal List<BindingContext> Bindings {
      get {
        if (this.bindings == null) {
          this.bindings = new List<BindingContext>();
        }
        return this.bindings;
      }
    }

    internal List<BindingDefinition> PropertySettings {
      get {
        if (this.propertySettings == null) {
          this.propertySettings = new List<BindingDefinition>();
        }
        return this.propertySettings;
      }
    }

    #region Protected Methods

    /// <summary>
    /// The view model is set as the result's sender only when a handler is attached, so an
    /// unobserved dismissal leaves the result untouched.
    /// </summary>
    protected virtual void OnViewDismissed(NavigationResult result) {
      if (ViewDismissed != null) {
        result.Sender = this.ViewModel;
      }

      if (ViewDismissed != null) {
        this.ViewDismissed(this, new DismissViewEventArgs(result));
      }
    }

    /// <summary>
    /// Raises ViewDismissed before disposing, so handlers still see a live view model through
    /// result.Sender.
    /// </summary>
    void IViewContext.OnViewDismissed(NavigationResult result) {
      this.OnViewDismissed(result);

      this.Dispose();
    }

    #endregion

    #region Constructors

    public UICollectionViewController() : base() {
    }

    public UICollectionViewController(IntPtr handle) : base(handle) { 
    }

    /// <summary>
    /// Marks the controller as nib-loaded, so InitializeView keeps the collection view from the nib
    /// instead of creating a new one.
    /// </summary>
    public UICollectionViewController(string nibName, NSBundle bundle) : base(nibName, bundle) {
      this.LoadedFromNib = true;
    }

    /// <summary>
    /// The supplied view model is subscribed to at once; passing null falls back to
    /// CreateViewModel, and that model is subscribed instead.
    /// </summary>
    public UICollectionViewController(TViewModel viewModel) : this() {
      this.viewModel = viewModel;
      this.EnsureViewModel(true);
    }

    public UICollectionViewController(string nibName, NSBundle bundle, TViewModel viewModel) : this(nibName, bundle) {
      this.viewModel = viewModel;
      this.EnsureViewModel(true);
    }

    #endregion

    #region ViewModel Initialization

    /// <summary>
    /// The as-cast yields null for a model of another type, in which case EnsureViewModel creates a
    /// default TViewModel.
    /// </summary>
    void IViewModelInitializer.SetViewModel(IViewModel viewModel) {
      this.viewModel = viewModel as TViewModel;
      this.EnsureViewModel(true);
    }

    /// <summary>
    /// Requires TViewModel to have a public parameterless constructor, or Activator throws.
    /// </summary>
    protected virtual TViewModel CreateViewModel() {
      return Activator.CreateInstance(typeof(TViewModel)) as TViewModel;
    }

    #endregion

    #region Initialization

    protected virtual void InitializeViewModel() {
    }

    /// <summary>
    /// An override should call base to keep both the title binding and the UIButton adapter
    /// registration.
    /// </summary>
    protected virtual void InitializeBindings() {
      // Set a default, it can be overridden in the corresponding descendant.
      if (String.IsNullOrEmpty(this.TitleMemberPath) == false) {
        this.AddBinding(ObjectExtensions.SetBinding(this, UIProperties.TitleProperty, new BindingDescription(this.TitleMemberPath)));
      }

      this.RegisterItemBindingAdapter<UIButton, UIButtonItemBindingAdapter>();
    }

    /// <summary>
    /// Runs last in ViewDidLoad, after bindings are registered. For each template a Type takes
    /// precedence over a Nib, and headers and footers reuse CellIdentifier as their reuse
    /// identifier.
    /// </summary>
    protected virtual void OnViewCreated() {
      if (this.CellTemplate != null) {
        if (this.CellTemplate.Type != null) {
          this.CollectionView.RegisterClassForCell(this.CellTemplate.Type, new NSString(this.CellIdentifier));
        }
        else if (this.CellTemplate.Nib != null) {
          this.CollectionView.RegisterNibForCell(this.CellTemplate.Nib, new NSString(this.CellIdentifier));
        }
      }

      if (this.SectionHeaderTemplate != null) {
        if (this.SectionHeaderTemplate.Type != null) {
          this.CollectionView.RegisterClassForSupplementaryView(this.SectionHeaderTemplate.Type, UICollectionElementKindSection.Header, new NSString(this.CellIdentifier));
        }
        else if (this.SectionHeaderTemplate.Nib != null) {
          this.CollectionView.RegisterNibForSupplementaryView(this.SectionHeaderTemplate.Nib, UICollectionElementKindSection.Header, new NSString(this.CellIdentifier));
        }
      }

      if (this.SectionFooterTemplate != null) {
        if (this.SectionFooterTemplate.Type != null) {
          this.CollectionView.RegisterClassForSupplementaryView(this.SectionFooterTemplate.Type, UICollectionElementKindSection.Footer, new NSString(this.CellIdentifier));
        }
        else if (this.SectionFooterTemplate.Nib != null) {
          this.CollectionView.RegisterNibForSupplementaryView(this.SectionFooterTemplate.Nib, UICollectionElementKindSection.Footer, new NSString(this.CellIdentifier));
        }
      }

      if (this.InteractionMode == CollectionViewInteraction.None) {
        this.CollectionView.AllowsSelection = false;
      }
      
      // An existing right bar button is left in place; the edit button only fills an empty slot.
      if ((this.EditingOptions & iOS.EditingOptions.AllowEditing) == iOS.EditingOptions.AllowEditing) {
        if (this.NavigationItem.RightBarButtonItem == null) {
          this.NavigationItem.RightBarButtonItem = this.EditButtonItem;
        }
      }

      // A source supplied beforehand is kept; otherwise one is built from the item binding and the
      // current view model.
      if (this.CollectionSource == null) {
        this.CollectionSource = new ObservableCollectionSource(this, this.GetItemBinding(), this.ViewModel);
      }

      if (this.IsSearchable == true) {
        if (this.HasKeyboard == true) {
          this.CollectionView.SetContentOffset(new CGPoint(0, this.SearchBar.Frame.Height), false);
        }
      }

      // The source is attached only after the cell and supplementary classes are registered, so
      // the first data request can dequeue them.
      this.CollectionView.Source = this.CollectionSource;
    }

    /// <summary>
    /// Merges the ItemsSource binding and the item template settings found on the collection view
    /// into one description. Member paths already set on the template take priority over the
    /// separate display, detail and image properties.
    /// </summary>
    protected virtual ItemBindingDescription GetItemBinding() {
      UICollectionView collectionView = this.CollectionView;

      // If an attached property is used to provide the source, 
      // the presence of that property needs to be checked first. 
      BindingContext propertyContext = collectionView.GetBindingContext(BindableProperties.ItemsSourceProperty);

      ItemBindingDescription description = collectionView.GetPropertyValue<ItemBindingDescription>(BindableProperties.ItemTemplateBindingProperty);

      if (description == null) {
        description = new ItemBindingDescription();
      }

      if (propertyContext != null) {
        description.ItemsMemberPath = propertyContext.Binding.Path;

        // Only the last path segment is kept: a binding path of "Data.Catalog.Products" becomes
        // "Products".
        if (description.ItemsMemberPath.Contains(".")) {
          description.ItemsMemberPath = description.ItemsMemberPath.Substring(
            description.ItemsMemberPath.LastIndexOf(".") + 1
          );
        }
      }

      if (String.IsNullOrEmpty(description.DisplayMemberPath)) {
        description.DisplayMemberPath = collectionView.GetPropertyValue<String>(BindableProperties.DisplayMemberPathProperty);
      }

      if (String.IsNullOrEmpty(description.DetailMemberPath)) {
        description.DetailMemberPath = collectionView.GetPropertyValue<String>(BindableProperties.DetailMemberPathProperty);
      }

      if (String.IsNullOrEmpty(description.ImageMemberPath)) {
        description.ImageMemberPath = collectionView.GetPropertyValue<String>(BindableProperties.ImageMemberPathProperty);
      }

      // With neither a binding path nor a template path, items are read from the "Items" member.
      if (String.IsNullOrEmpty(description.ItemsMemberPath)) {
        description.ItemsMemberPath = "Items";
      }
      
      return description;
    }

    protected virtual void OnViewDisposed() {
    }

    /// <summary>
    /// Runs before OnViewInitialized, so the collection view exists before it is registered under a
    /// name and named property settings are applied.
    /// </summary>
    protected virtual void InitializeView() {
      if (this.LoadedFromNib == false) {
        this.CollectionView = new UICollectionView(this.View.Bounds, this.ViewLayout);
      }

      if (this.IsSearchable == true) {
        if (this.searchBar == null) {
          this.searchBar = new UISearchBar();
          // The search bar spans the view's full width at its intrinsic height.
          this.searchBar.Frame = new CGRect(0.0f, 0.0f, this.View.Bounds.Width, this.searchBar.IntrinsicContentSize.Height);

          this.searchBar.ScopeButtonTitles = this.ScopeTitles;

          this.View.AddSubview(this.searchBar);
        }

        if (this.searchDisplayController == null) {
          this.searchDisplayController = new UISearchDisplayController(this.searchBar, this);
        }
      }
    }

    protected virtual void OnViewInitialized() {
      this.RegisterViewIdentifier("CollectionView", this.CollectionView);
      
      this.ProcessPropertySets();
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException on a duplicate id, so each name can be registered
    /// only once per controller; ViewDidLoad already uses "CollectionView".
    /// </summary>
    public void RegisterViewIdentifier(string id, NSObject view) {
      if (this.objectNames == null) {
        this.objectNames = new Dictionary<string, NSObject>();
      }
      this.objectNames.Add(id, view);
    }

    public void AddBinding(BindingContext bindingContext) {
      this.Bindings.Add(bindingContext);
    }

    public void AddBinding(NSObject targetView, BindableProperty property, BindingDescription binding) {
      this.Bindings.Add(
        new BindingContext(targetView, property, binding)
      );
    }

    /// <summary>
    /// The string-path overloads bind against the current ViewModel and create it if needed. The
    /// BindingDescription overloads keep the source they carry, and RegisterBindings fills in the
    /// view model when that source is null.
    /// </summary>
    public void AddBinding(NSObject targetView, BindableProperty property, string path) {
      this.Bindings.Add(
        new BindingContext(targetView, property, new BindingDescription(path, this.ViewModel))
      );
    }

    public void AddBinding(NSObject targetView, BindableProperty property, string path, BindingMode mode) {
      this.Bindings.Add(
        new BindingContext(targetView, property, new BindingDescription(path, this.ViewModel, mode))
      );
    }

    public void AddBinding(string targetViewName, BindableProperty property, BindingDescription binding) {
      this.Bindings.Add(
        new BindingContext(targetViewName, property, binding)
      );
    }

    public void AddBinding(string targetViewName, BindableProperty property, string path) {
      this.Bindings.Add(
        new BindingContext(targetViewName, property, new BindingDescription(path, this.ViewModel))
      );
    }

    public void AddBinding(string targetViewName, BindableProperty property, string path, BindingMode mode) {
      this.Bindings.Add(
        new BindingContext(targetViewName, property, new BindingDescription(path, this.ViewModel, mode))
      );
    }

    /// <summary>
    /// Replaces any adapter already registered for TView, so the last registration wins.
    /// FirstOrDefault returns a default pair with a null Key when the type is absent, and TAdapter
    /// needs a public parameterless constructor.
    /// </summary>
    public void RegisterItemBindingAdapter<TView, TAdapter>() where TView : class where TAdapter : class, IItemBindingAdapter {
      var item = this.ItemBindingAdapters.FirstOrDefault(o => o.Key == typeof(TView));
      if (item.Key != null) {
        this.ItemBindingAdapters.Remove(item.Key);
      }
      this.ItemBindingAdapters.Add(typeof(TView), Activator.CreateInstance<TAdapter>());
    }
   
    #endregion

    #region Private Methods

    /// <summary>
    /// Uses only the first ImportBindingAttribute found, including inherited ones. Definitions
    /// without a Binding are plain values kept for ProcessPropertySets. The rest become bindings,
    /// targeted by name or by view when no name is given; a definition with neither is dropped.
    /// </summary>
    private void ImportFromBindingProvider() {
      object[] attributes = this.GetType().GetCustomAttributes(typeof(ImportBindingAttribute), true);
      if (attributes.Length > 0) {
        ImportBindingAttribute importAttribute =
          attributes.ElementAt(0) as ImportBindingAttribute;

        // The provider type needs a parameterless constructor and must implement IBindingProvider;
        // otherwise the as-cast leaves provider null.
        IBindingProvider provider = Activator.CreateInstance(importAttribute.BindingType) as IBindingProvider;
        IEnumerable bindingDefinitions = provider.GetBindings();

        foreach (BindingDefinition definition in bindingDefinitions) {
          if (definition.Binding == null) {
            this.PropertySettings.Add(definition);
          }
          else {
            if (String.IsNullOrEmpty(definition.TargetName) == false) {              
              this.AddBinding(definition.TargetName, definition.Property, definition.Binding);
            }
            else if (definition.Target != null && definition.Target is UIView) {
              this.AddBinding(definition.Target as UIView, definition.Property, definition.Binding);
            }
          }
        }
      }
    }

    /// <summary>
    /// Applies each stored value to the view found under its target name, and silently skips names
    /// that resolve to nothing.
    /// </summary>
    private void ProcessPropertySets() {
      foreach (BindingDefinition definition in this.PropertySettings) {
        UIView target = this.FindName<UIView>(definition.TargetName);
        if (target == null) {
          continue;
        }
        target.SetPropertyValue(definition.Property, definition.Source);
      }
    }

    /// <summary>
    /// Bindings without a source are pointed at the view model before they are registered. The
    /// controller itself is registered after all of its individual bindings.
    /// </summary>
    private void RegisterBindings() {
      foreach (var bindingContext in this.Bindings) {
        if (bindingContext.Binding.Source == null) {
          bindingContext.Binding.Source = this.ViewModel;
        }

        BindingManager.Register(this, bindingContext);
      }
      BindingManager.Register(this);
    }
        
    /// <summary>
    /// Subscribes to PropertyChanged when the model is newly created, or when the caller asks, as
    /// the constructors and SetViewModel do after assigning a model.
    /// </summary>
    private void EnsureViewModel(Boolean initializeEvents = false) {
      if (this.viewModel == null) {
        this.viewModel = this.CreateViewModel();        
        initializeEvents = true;
      }

      if (initializeEvents) {
        this.viewModel.PropertyChanged += this.ViewModel_PropertyChanged;
      }
    }

    /// <summary>
    /// Every change reaches OnViewModelPropertyChanged first; a change named "Resources" also calls
    /// OnViewModelResourcesChanged.
    /// </summary>
    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
      this.OnViewModelPropertyChanged(e);

      if (e.PropertyName == "Resources") {
        this.OnViewModelResourcesChanged();
      }
    }

    protected virtual void OnViewModelResourcesChanged() {
    }
    
    #endregion

    #region Overrides

    /// <summary>
    /// Registered names take priority over normal key-value lookup, so key-value coding can reach
    /// the collection view through the key "CollectionView".
    /// </summary>
    public override NSObject ValueForKey(NSString key) {      
      if (this.objectNames != null) {
        if (this.objectNames.ContainsKey(key.ToString())) {
          return this.objectNames[key.ToString()];
        }
      }
      return base.ValueForKey(key);
    }

    /// <summary>
    /// Returning null replaces NSObject's default behaviour, which raises an exception for an
    /// unknown key.
    /// </summary>
    public override NSObject ValueForUndefinedKey(NSString key) {
      return null;
    }

    public override void ViewDidLoad() {
      base.ViewDidLoad();

      // Returning here leaves the view model unbuilt in this pass; the ViewModel getter still
      // creates it on first read.
      if (this.isCreating == true) {
        return;
      }

      this.EnsureViewModel();

      this.InitializeViewModel();
      this.ImportFromBindingProvider();
      this.InitializeBindings();
      this.InitializeView();

      this.OnViewInitialized();
      
      this.RegisterBindings();      

      this.OnViewCreated();
    }
        
    public override void SetEditing(bool editing, bool animated) {
      base.SetEditing(editing, animated);

      // Copies the editing state onto the collection view's bindable IsEditing property.
      this.CollectionView.SetPropertyValue(BindableProperties.IsEditingProperty, editing);

      if (this.IsSearchable == true) {
        // While editing, a translucent overlay tagged 1 covers the search bar and input to the bar
        // is disabled. Leaving edit mode fades the overlay out, removes it once the fade ends, and
        // re-enables input.
        int BLUR_VIEW_TAG = 1;

        // Add a blurring view.
        if (editing == true) {
          UIView blurView = new UIView(this.SearchBar.Bounds);
          blurView.BackgroundColor = UIColor.LightGray.ColorWithAlpha(0.3f);
          blurView.AutoresizingMask = UIViewAutoresizing.FlexibleWidth;
          blurView.Tag = BLUR_VIEW_TAG;
          blurView.Alpha = 0.0f;
          this.SearchBar.AddSubview(blurView);
          this.SearchBar.UserInteractionEnabled = false;
          UIView.Animate(0.3, () => {
            blurView.Alpha = 1.0f;
          });
        }
        else {
          UIView.Animate(0.3, () => {
            this.SearchBar.ViewWithTag(BLUR_VIEW_TAG).Alpha = 0.0f;
          }, () => {
            this.SearchBar.ViewWithTag(BLUR_VIEW_TAG).RemoveFromSuperview();
          });
          this.SearchBar.UserInteractionEnabled = true;
        }
      }

      // Leaving edit mode clears a list view model's selection and reloads only if something was
      // selected. For example, three selected items are cleared and the grid is redrawn, while an
      // empty selection causes no reload.
      if (editing == false) {
        if (this.ViewModel is IListViewModel) {
          IListViewModel listViewModel = this.ViewModel as IListViewModel;
          if (listViewModel.SelectedItems != null) {
            if (listViewModel.SelectedItems.Count > 0) {
              listViewModel.SelectedItems.Clear();

              this.CollectionView.ReloadData();
            }
          }
        }
      }
    }

    protected virtual void OnViewModelPropertyChanged(PropertyChangedEventArgs e) {
    }

    /// <summary>
    /// The collection source is detached from the collection view before it is disposed, and the
    /// view model is unsubscribed before it is disposed. hasCompleted is set last, so a later
    /// ViewModel read returns null instead of creating a new model.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (this.FilteredCollectionSource != null) {
          this.FilteredCollectionSource.Dispose();
        }

        if (this.SearchDisplayController != null) {
          this.SearchDisplayController.Dispose();
        }

        if (this.CollectionSource != null) {
          this.CollectionView.Source = null;
          this.CollectionView.RemoveFromSuperview();
          this.CollectionSource.Dispose();
        }

        this.FilteredCollectionSource = null;

        BindingManager.Unregister(this);

        this.bindings = null;

        if (this.objectNames != null) {
          this.objectNames.Clear();
          this.objectNames = null;
        }

        if (this.viewModel != null) {
          this.ViewModel.PropertyChanged -= this.ViewModel_PropertyChanged;
          this.viewModel.Dispose();
          this.viewModel = null;        
        }

        this.OnViewDisposed();

        this.hasCompleted = true;
      }

      base.Dispose(disposing);
    }

    public override void DidReceiveMemoryWarning() {
      base.DidReceiveMemoryWarning();
    }
        
    public override void ViewWillAppear(bool animated) {
      base.ViewWillAppear(animated);
      
      // Acts only inside a navigation controller with search enabled. An active search hides the
      // navigation bar and reloads its results table; otherwise a bar that was visible at first
      // appearance is shown again.
      if (this.NavigationController != null) {
        if (this.IsSearchable == true) {
          if (this.SearchDisplayController.Active == true) {        
            this.SearchDisplayController.SearchResultsTableView.ReloadData();
            this.NavigationController.SetNavigationBarHidden(true, true);
          }        
          else if (this.navigationBarHidden != null) {          
            if (this.navigationBarHidden.Value == false) {            
              this.NavigationController.SetNavigationBarHidden(false, true);
            }          
          }
        }
      }
    }

    public override void ViewDidAppear(bool animated) {
      base.ViewDidAppear(animated);
      
      if (this.NavigationController != null) {        
        // Records the bar's visibility on the first appearance only; later appearances keep that
        // original value.
        if (this.navigationBarHidden == null) {
          this.navigationBarHidden = this.NavigationController.NavigationBar.Hidden;
        }        
      }
    }

    public override void ViewDidLayoutSubviews() {
      base.ViewDidLayoutSubviews();

      // Adjust the collection view.
      nfloat offset = 0;
      // Content is inset only when the direct parent is a tab bar controller. The inset adds the
      // height of a visible navigation bar and the thickness of the status bar, using the frame's
      // width in landscape. A 44-point bar and a 20-point status bar give an offset of 64.
      UITabBarController tabBarController = this.ParentViewController as UITabBarController;
      if (tabBarController != null) {
        UIApplication app = UIApplication.SharedApplication;
        
        if (this.NavigationController != null && this.NavigationController.NavigationBar.Hidden == false) {
          offset += this.NavigationController.NavigationBar.Bounds.Height;
        }

        if (app.StatusBarHidden == false) {
          if (app.StatusBarOrientation == UIInterfaceOrientation.Portrait || app.StatusBarOrientation == UIInterfaceOrientation.PortraitUpsideDown) {
            offset += UIApplication.SharedApplication.StatusBarFrame.Height;
          }
          else {
            offset += UIApplication.SharedApplication.StatusBarFrame.Width;
          }
        }
      }

      if (offset > 0) {
        // Comparing with the current top inset keeps repeated layout passes from resetting the
        // scroll position each time.
        if (offset != this.CollectionView.ContentInset.Top) {
          this.CollectionView.SetContentOffset(new CGPoint(0, 0 - offset), false);
          this.CollectionView.ContentInset = new UIEdgeInsets(offset, 0, 0, 0);
        }
      }

      // Resizes the collection view to its superview and sizes items to fill it. The layout must
      // be a flow layout, because the as-cast gives null otherwise.
      if (this.FitItemSizeToSuperview == true) {
        this.CollectionView.Frame = this.CollectionView.Superview.Bounds;

        CGRect cellBounds = this.CollectionView.Bounds;

        UICollectionViewFlowLayout flowLayout = this.CollectionView.CollectionViewLayout as UICollectionViewFlowLayout;
        // On a horizontal scroll the item takes the full height and, with no preferred width, the
        // same width: 320x200 bounds give 200x200 items. On a vertical scroll the item takes the
        // full width and its height defaults to that width: 320x480 gives 320x320.
        if (flowLayout.ScrollDirection == UICollectionViewScrollDirection.Horizontal) {
          flowLayout.ItemSize = new CGSize(this.PreferredItemSize.Width == 0 ? cellBounds.Height : this.PreferredItemSize.Width, cellBounds.Height);
        }
        else {
          flowLayout.ItemSize = new CGSize(cellBounds.Width, this.PreferredItemSize.Height == 0 ? cellBounds.Width : this.PreferredItemSize.Height);
        }

        // Invalidating the layout makes the flow layout apply the new item size on the next layout
        // pass.
        flowLayout.InvalidateLayout();
      }
    }
    
    public override void ViewWillDisappear(bool animated) {      
      base.ViewWillDisappear(animated);

      // A pop or a dismissal marks the controller for disposal in ViewDidDisappear and skips the
      // bar restore. Pushing another controller on top instead shows the bar again if it was
      // visible at first appearance.
      if (this.IsMovingFromParentViewController == true ||
        this.IsBeingDismissed == true) {
        this.IsDisposing = true;        
        return;
      }

      if (this.NavigationController != null) {
        if (this.navigationBarHidden != null) {
          if (this.navigationBarHidden.Value == false) {
            this.NavigationController.SetNavigationBarHidden(false, true);
          }
        }
      }
    }

    public override void ViewDidDisappear(bool animated) {
      base.ViewDidDisappear(animated);

      // Disposal is deferred to this point, so it happens only after the view has left the screen.
      if (this.IsDisposing == true) {
        this.Dispose();
        this.IsDisposing = false;
      }
    }

    public override void PrepareForSegue(UIStoryboardSegue segue, NSObject sender) {
      // Hands the data stored by ShouldPerformSegue to the destination's view model, but only when
      // both ends expose view models and the destination is INavigable. The field is then cleared
      // so the data does not carry into a later segue.
      if (segue != null) {
        if (segue.SourceViewController is ISupportViewModel && segue.DestinationViewController is ISupportViewModel) {          
          INavigable target = 
            (segue.DestinationViewController as ISupportViewModel).ViewModel as INavigable;

          if (target != null) {
            NavigatedParameter parameter = new NavigatedParameter();
            parameter.Data = this.navigationData;
            parameter.Sender = (segue.SourceViewController as ISupportViewModel).ViewModel;
            target.Navigated( parameter );

            this.navigationData = null;
          }
        }
      }
      
      base.PrepareForSegue(segue, sender);
    }

    public override bool ShouldPerformSegue(string segueIdentifier, NSObject sender) {
      // For an INavigable view model, the segue runs only when ShouldNavigate agrees. The target
      // comes from the collection view's DetailNavigationTarget property, or is a new one, and
      // gets the segue identifier. When the sender is a cell, its item is fetched by index path
      // through IListAccessor and kept in navigationData for PrepareForSegue.
      INavigable navigable = this.ViewModel as INavigable;
      if (navigable != null) {
        NavigationTarget target =
          this.CollectionView.GetPropertyValue<NavigationTarget>(BindableProperties.DetailNavigationTargetProperty);

        if (target == null) {
          target = new NavigationTarget();
        }
        target.NavigationIdentifier = segueIdentifier;

        UICollectionViewCell cell = sender as UICollectionViewCell;
        if (cell != null) {
          NSIndexPath indexPath = this.CollectionView.IndexPathForCell(cell);

          if (this.CollectionSource is IListAccessor) {
            target.Parameter.Data = (this.CollectionSource as IListAccessor).GetItemAt(IndexPathHelper.FromNSIndexPath(indexPath));
          }
        }

        if (navigable.ShouldNavigate(target) == true) {
          this.navigationData = target.Parameter.Data;
          return true;
        }
        return false;
      }
      return base.ShouldPerformSegue(segueIdentifier, sender);
    }
    #endregion

    #region ISupportNavigation

    public virtual void DetermineNavigationMode(NavigationParameter parameter) {
    }

    /// <summary>
    /// Prepares the transition from the parameter before the overridable DetermineNavigationMode
    /// hook runs.
    /// </summary>
    void INavigationContext.DetermineNavigationMode(NavigationParameter parameter) {
      this.InitializeTransition(parameter);
      this.DetermineNavigationMode(parameter);
    }

    IViewModel ISupportViewModel.ViewModel {
      get { 
        return this.ViewModel;
      }
    }
    #endregion

    #region IViewService

    /// <summary>
    /// Name lookups are delegated to the IViewService from ServiceProvider, passing this
    /// controller.
    /// </summary>
    public Object FindName(string name) {
      return ServiceProvider.GetService<IViewService>().FindName(this, name);
    }

    public T FindName<T>(string name) where T : class {
      return ServiceProvider.GetService<IViewService>().FindName<T>(this, name);
    }

    #endregion

    #region IServiceAccessor
    /// <summary>
    /// Both overloads pass straight through to ServiceProvider; subclasses can override them to
    /// supply other services.
    /// </summary>
    public virtual TService GetService<TService>() where TService : class, IService {
      return ServiceProvider.GetService<TService>();
    }

    public virtual TService GetService<TService>(bool newInstance) where TService : class, IService {
      return ServiceProvider.GetService<TService>(newInstance);
    }
    #endregion
  }
}
