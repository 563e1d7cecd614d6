/*
 * Connects a view model's item collection to a UICollectionView and keeps the view in step with
 * it. The constructor reads the items through the binding description's ItemsMemberPath and
 * subscribes to the collection's CollectionChanged, the view model's PropertyChanged and, when
 * offered, its DataChanged event; Dispose removes these subscriptions again. When grouping is
 * enabled and the view model supplies group items, each group becomes a section; otherwise
 * everything is shown as one section. GetCell and GetViewForSupplementaryElement fill named
 * subviews and apply item or group bindings, attaching item binding adapters to views that are
 * tracked until disposal. Selection, long-press editing, navigation and incremental loading on
 * scroll are routed through the view controller, the collection view's bindable properties and the
 * view model.
 */
namespace Intersoft.Crosslight.iOS
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows.Input;

    using CoreGraphics;
    using Foundation;
    using ObjCRuntime;
    using UIKit;

    using Intersoft.Crosslight.UI.iOS;

    /// <summary>
    /// Represents a UICollectionViewSource class that can be bound to an UICollectionView control.
    /// </summary>
    public class ObservableCollectionSource : UICollectionViewSource, IListAccessor, ISupportViewModel
    {
        #region Fields

        private IViewModel viewModel;
        private INotifyCollectionChanged collection;
        /// <summary>
        /// The enumerable read from the view model. It serves counts and lookups whenever grouping
        /// is not available, and it is replaced by OnItemsChanged.
        /// </summary>
        private IEnumerable itemsSource;
        /// <summary>
        /// Snapshot list of the view model's group items. It stays null until RefreshGroupItems
        /// finds an IGroupedSource whose GroupItems is not null.
        /// </summary>
        private IList<IGroupItem> groupItems;
        private UIViewController viewController;
        private ItemBindingDescription bindingDescription;
        /// <summary>
        /// Set by OnItemsChanged when grouping is available. The next "GroupItems" property change
        /// then refreshes with a full reload and clears this flag.
        /// </summary>
        private bool refreshPending;
        /// <summary>
        /// Set by Scrolled when an incremental load starts, and cleared when IsDataLoading turns
        /// false. It keeps further scroll events from asking for more data while a load is running.
        /// </summary>
        private bool loadingMoreData;
        /// <summary>
        /// Created on the first GetImage call with the settings in effect at that moment. Later
        /// changes to ImageLoaderSettings or ImageSettings do not reach the existing loader.
        /// </summary>
        private UIImageLoader imageLoader;
        /// <summary>
        /// Explicitly supplied view. When null, CollectionView falls back to the controller's own
        /// collection view.
        /// </summary>
        private UICollectionView collectionView;
        /// <summary>
        /// Views already attached to an item binding adapter. A view is added at most once, and
        /// Dispose detaches each one before clearing the list.
        /// </summary>
        private List<UIView> dataContexts = new List<UIView>();
        /// <summary>
        /// Target name mapped to the two-way or command bindings aimed at it, gathered from both
        /// item and group bindings. It is handed to adapters on attach and stays null when no
        /// binding description was given.
        /// </summary>
        private Dictionary<string, List<BindingContext>> bindingDictionary;
        private bool suspendUIUpdates;
        private bool enableGrouping;
        private string cellIdentifier;
        private BasicImageLoaderSettings imageLoaderSettings;
        private ImageSettings imageSettings;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Intersoft.Crosslight.iOS.ObservableCollectionSource"/> class.
        /// </summary>
        public ObservableCollectionSource()
        {
            // Grouping and reaction to collection changes are both on by default.
            this.EnableGrouping = true;
            this.IsActive = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Intersoft.Crosslight.iOS.ObservableCollectionSource"/> class.
        /// </summary>
        /// <param name="viewController">A view controller context.</param>
        /// <param name="bindingDescription">A binding description to be used to perform binding.</param>
        /// <param name="viewModel">A viewModel containing the data.</param>
        public ObservableCollectionSource(UIViewController viewController, ItemBindingDescription bindingDescription, IViewModel viewModel)
            : this()
        {
            this.viewController = viewController;
            this.viewModel = viewModel;
            this.bindingDescription = bindingDescription;

            if (this.bindingDescription != null)
            {
                // Builds the per-target lookup that AttachItemBindingAdapters passes to adapters.
                this.bindingDictionary = new Dictionary<string, List<BindingContext>>();

                List<BindingContext> bindings = new List<BindingContext>(this.bindingDescription.ItemBindings);
                bindings.AddRange(this.bindingDescription.GroupBindings);

                foreach (BindingContext context in bindings)
                {
                    // Only bindings that push values back (two-way) or that carry a command are
                    // kept; one-way bindings are set directly in GetCell and need no adapter.
                    if (context.Binding.Mode != BindingMode.TwoWay &&
                    context.Property != BindableProperties.CommandProperty)
                    {
                        continue;
                    }

                    // Despite its name, hasBeenFound marks a newly created list that must still be
                    // registered; an existing list is appended to in place. For example, two
                    // command bindings aimed at "Button1" give one entry holding both contexts.
                    List<BindingContext> contextList = null;
                    bool hasBeenFound = false;

                    if (this.bindingDictionary.ContainsKey(context.TargetName))
                    {
                        contextList = this.bindingDictionary[context.TargetName];
                    }

                    if (contextList == null)
                    {
                        contextList = new List<BindingContext>();
                        hasBeenFound = true;
                    }

                    contextList.Add(context);

                    if (hasBeenFound)
                    {
                        this.bindingDictionary.Add(context.TargetName, contextList);
                    }
                }
            }

            // The items are resolved from the view model through the ItemsMemberPath property
            // path.
            var items = viewModel.GetPropertyPathValue<IEnumerable>(bindingDescription.ItemsMemberPath);

            // Only a notifying collection is subscribed. A plain enumerable is shown as it is, and
            // later updates reach the view only through an items property change or SetItems.
            if (items is INotifyCollectionChanged)
            {
                collection = items as INotifyCollectionChanged;
            }

            if (this.collection != null)
            {
                this.collection.CollectionChanged += OnCollectionChanged;
            }

            // A DataChanged event from the view model leads to a full reload while IsActive is
            // set.
            if (this.viewModel is IDataChangeTracker)
            {
                ((IDataChangeTracker)this.viewModel).DataChanged += OnViewModelDataChanged;
            }

            this.itemsSource = items;

            // Property changes are watched for an items swap, "GroupItems", "ReloadDataSource" and
            // "IsDataLoading".
            viewModel.PropertyChanged += this.OnViewModelPropertyChanged;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Intersoft.Crosslight.iOS.ObservableCollectionSource"/> class.
        /// </summary>
        /// <param name="viewController">A view controller context.</param>
        /// <param name="collectionView">A collectionview to bound.</param>
        /// <param name="bindingDescription">A binding description to be used to perform binding.</param>
        /// <param name="viewModel">A viewModel containing the data.</param>
        public ObservableCollectionSource(UIViewController viewController, UICollectionView collectionView, ItemBindingDescription bindingDescription, IViewModel viewModel)
            : this(viewController, bindingDescription, viewModel)
        {
            // An explicitly passed collection view takes precedence over the controller's own in
            // CollectionView.
            this.collectionView = collectionView;
        }

        #endregion

        #region Disposer

        protected override void Dispose(bool disposing)
        {
            // Managed cleanup happens only on an explicit dispose: handlers are unsubscribed first
            // so that no event reaches a half-cleared instance.
            if (disposing)
            {
                if (this.collection != null)
                {
                    this.collection.CollectionChanged -= OnCollectionChanged;
                }

                if (this.viewModel is IDataChangeTracker)
                {
                    ((IDataChangeTracker)this.viewModel).DataChanged -= OnViewModelDataChanged;
                }

                if (this.viewModel != null)
                {
                    viewModel.PropertyChanged -= this.OnViewModelPropertyChanged;
                }

                if (this.dataContexts.Count > 0)
                {
                    // Views are only ever tracked when the controller implements
                    // ISupportItemBinding and has an adapter for the view's type, so each view is
                    // detached through the adapter found under its runtime type.
                    var adapters = ((ISupportItemBinding)viewController).ItemBindingAdapters;

                    foreach (UIView view in this.dataContexts)
                    {
                        adapters[view.GetType()].Detach(view);
                    }

                    this.dataContexts.Clear();
                }

                if (this.bindingDictionary != null)
                {
                    this.bindingDictionary.Clear();
                }

                // Dropping the references leaves Count at 0, and later grouping lookups find no
                // IGroupedSource.
                this.collection = null;
                this.itemsSource = null;
                this.viewModel = null;
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets whether the UI update operations shall be suspended.
        /// </summary>
        public bool SuspendUIUpdates
        {
            // Read only by OnCollectionChanged. While it is true, collection changes are dropped
            // without touching the view, so the view lags the data until something reloads it.
            get
            {
                return this.suspendUIUpdates;
            }
            set
            {
                this.suspendUIUpdates = value;
            }
        }

        /// <summary>
        /// Gets the viewModel containing the data.
        /// </summary>
        public virtual IViewModel ViewModel
        {
            get
            {
                return this.viewModel;
            }
        }

        /// <summary>
        /// Gets the view controller context.
        /// </summary>
        public virtual UIViewController ViewController
        {
            get
            {
                return this.viewController;
            }
        }

        internal ItemBindingDescription BindingDescription
        {
            get
            {
                return this.bindingDescription;
            }
        }

        /// <summary>
        /// Null when the controller does not implement ICollectionViewController. Callers then fall
        /// back to this source's own CellIdentifier and image settings, or skip editing and
        /// navigation behaviour.
        /// </summary>
        private ICollectionViewController ExtendedViewController
        {
            get
            {
                return this.viewController as ICollectionViewController;
            }
        }

        private IList<IGroupItem> GroupItems
        {
            get
            {
                // Lazy load. If the view model is not an IGroupedSource or yields null group
                // items, the field stays null and the refresh is retried on every access.
                if (this.groupItems == null)
                {
                    RefreshGroupItems();
                }

                return this.groupItems;
            }
        }

        private bool GroupingAvailable
        {
            get
            {
                // GroupItems is evaluated first, so this check can itself trigger the lazy
                // refresh.
                return (this.GroupItems != null) && this.EnableGrouping;
            }
        }

        /// <summary>
        /// Gets the item at specified position.
        /// </summary>
        /// <param name="position">The position of the item to be retrieved.</param>
        /// <returns>An object representing the item at the specified position in the
        /// data collection.</returns>
        public object this[int position]
        {
            // Wraps the flat position with IndexPath.FromIndex and defers to GetItemAt.
            get { return this.GetItemAt(IndexPath.FromIndex(position)); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the data grouping shall be enabled.
        /// </summary>
        public virtual bool EnableGrouping
        {
            get
            {
                return this.enableGrouping;
            }
            set
            {
                this.enableGrouping = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the observable collection source reponses to the collection changed event.
        /// </summary>
        public virtual bool IsActive { get; set; }

        /// <summary>
        /// Gets the number of data items available.
        /// </summary>
        public virtual int Count
        {
            get
            {
                if (this.itemsSource != null)
                {
                    // Only IList and ICollection report a count. Any other enumerable counts as 0,
                    // so in ungrouped mode it shows no items.
                    if (this.itemsSource is IList)
                    {
                        return ((IList)this.itemsSource).Count;
                    }
                    else if (this.itemsSource is ICollection)
                    {
                        return ((ICollection)this.itemsSource).Count;
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// Gets the collectionView to bind.
        /// </summary>
        public UICollectionView CollectionView
        {
            get
            {
                // Prefers the explicitly supplied view, then the one owned by a
                // UICollectionViewController, otherwise null.
                if (this.collectionView != null)
                {
                    return this.collectionView;
                }
                else if (this.viewController is UICollectionViewController)
                {
                    UICollectionViewController collectionViewController = this.viewController as UICollectionViewController;
                    return collectionViewController.CollectionView;
                }

                return null;
            }
        }
        /// <summary>
        /// Gets or sets the string value that specifies the cell identifier for the
        /// items in the underlying collection view control.
        /// </summary>
        public string CellIdentifier
        {
            get
            {
                return this.cellIdentifier;
            }
            set
            {
                this.cellIdentifier = value;
            }
        }

        /// <summary>
        /// Gets or sets the BasicImageLoaderSettings that is used to perform the
        /// image loading operations.
        /// </summary>
        public BasicImageLoaderSettings ImageLoaderSettings
        {
            get
            {
                return this.imageLoaderSettings;
            }
            set
            {
                this.imageLoaderSettings = value;
            }
        }

        /// <summary>
        /// Gets or sets the ImageSettings that is used to configure image load operation.
        /// </summary>
        public ImageSettings ImageSettings
        {
            get
            {
                return this.imageSettings;
            }
            set
            {
                this.imageSettings = value;
            }
        }
        #endregion
        #region Overrides

        /// <summary>
        /// GetNumberOfSections() for current CollectionViewSource
        /// </summary>
        public override nint NumberOfSections(UICollectionView view)
        {
            // One section per group snapshot entry; without grouping, all items sit in a single
            // section.
            if (this.GroupingAvailable)
            {
                return this.GroupItems.Count;
            }

            return 1;
        }

        /// <summary>
        /// GetItemsCount() for current CollectionViewSource
        /// </summary>
        public override nint GetItemsCount(UICollectionView collectionView, nint section)
        {
            if (this.GroupingAvailable)
            {
                // The section number indexes the group snapshot directly, and a null group entry
                // reports an empty section.
                IGroupItem groupItem = this.GroupItems[(int)section];
                if (groupItem != null)
                {
                    return groupItem.Items.Count;
                }

                return 0;
            }

            // Ungrouped mode uses the flat Count, so a non-collection enumerable shows zero items.
            return this.Count;
        }

        /// <summary>
        /// Gets the collection view cell to display.
        /// </summary>
        public override UICollectionViewCell GetCell(UICollectionView collectionView, NSIndexPath indexPath)
        {
            // Get the cell.
            string identifier = (this.ExtendedViewController == null) ? this.CellIdentifier : this.ExtendedViewController.CellIdentifier;
            // The reuse identifier comes from the ICollectionViewController when the controller is
            // one, otherwise from CellIdentifier. UIKit needs a cell class registered under that
            // identifier for dequeuing to succeed.
            UICollectionViewCell cell = collectionView.DequeueReusableCell(new NSString(identifier), indexPath) as UICollectionViewCell;

            // Without either a collection-view controller or a reachable collection view, no cell
            // is configured and null is returned.
            if (this.ExtendedViewController != null || this.CollectionView != null)
            {
                object item = GetItemAt(IndexPathHelper.FromNSIndexPath(indexPath));

                bool hasText = false;
                bool hasDetailText = false;
                bool hasImage = false;

                // A predefined template is recognised by the subview names "TextLabel",
                // "DetailTextLabel" and "ImageView". Each is filled only when the view exists and
                // the matching member path is set.
                if (cell.FindName("TextLabel") != null)
                {
                    hasText = true;
                }

                if (cell.FindName("DetailTextLabel") != null)
                {
                    hasDetailText = true;
                }

                if (cell.FindName("ImageView") != null)
                {
                    hasImage = true;
                }

                // Setup the cell with predefined cell template.
                if (hasText && !string.IsNullOrEmpty(bindingDescription.DisplayMemberPath))
                {
                    cell.FindName<UILabel>("TextLabel").Text = item.GetPropertyPathValue<string>(bindingDescription.DisplayMemberPath);
                }

                if (hasDetailText && !string.IsNullOrEmpty(bindingDescription.DetailMemberPath))
                {
                    cell.FindName<UILabel>("DetailTextLabel").Text = item.GetPropertyPathValue<string>(bindingDescription.DetailMemberPath);
                }

                if (hasImage && !string.IsNullOrEmpty(bindingDescription.ImageMemberPath))
                {
                    UIImageView imageView = cell.FindName<UIImageView>("ImageView");
                    // When GetImage returns null, the image view keeps whatever image it already
                    // had and is not formatted.
                    UIImage image = this.GetImage(imageView, item);

                    if (image != null)
                    {
                        imageView.Image = image;
                        FormatImageView(imageView);
                    }
                }

                // Custom item bindings: each context names a subview of the cell that receives a
                // value from the item or from the view model.
                if (this.bindingDescription.ItemBindings.Count > 0)
                {
                    foreach (BindingContext context in this.bindingDescription.ItemBindings)
                    {
                        object customView = cell.FindName(context.TargetName);

                        // When the untyped lookup finds nothing, a second, typed lookup is tried,
                        // but only for "TextLabel".
                        if (customView == null && context.TargetName == "TextLabel")
                        {
                            customView = cell.FindName<UILabel>("TextLabel");
                        }

                        if (customView != null)
                        {
                            // By default the binding reads from the item. A
                            // ViewModelBindingContext reads from the view model instead, and the
                            // path "{Item}" passes the item itself as the value. For example, a
                            // command binding on a button can take its command from the view model
                            // while "{Item}" hands the button the row's object.
                            object dataContext = item;
                            object itemObject = null;
                            
                            if (context is ViewModelBindingContext)
                            {
                                dataContext = this.viewModel;

                                if (context.Binding.Path == "{Item}")
                                {
                                    itemObject = item;
                                }
                            }

                            if (itemObject == null)
                            {
                                itemObject = context.GetEffectiveValue(dataContext);
                            }

                            // Adapters are attached before the value is set, and each view is
                            // attached only once, by AttachItemBindingAdapters.
                            AttachItemBindingAdapters(customView, context, dataContext);
                            customView.SetPropertyValue(context.Property, itemObject);
                        }
                    }

                    // Because cells are reused, views attached for an earlier item are re-pointed
                    // here. Every tracked view inside this cell receives the current item as its
                    // DataContext.
                    if (this.dataContexts.Count > 0)
                    {
                        foreach (UIView view in this.dataContexts)
                        {
                            if (view.IsDescendantOfView(cell))
                            {
                                view.SetPropertyValue(BindableProperties.DataContextProperty, item);
                            }
                        }
                    }
                }

                // Runs last so that overrides see a fully bound cell.
                PrepareCellForDisplay(cell, collectionView, indexPath);

                return cell;
            }

            return null;
        }

        /// <summary>
        /// Recomputed on every dequeue, so a reused cell never keeps a checkmark from another item.
        /// The checkmark is shown without animation only when the collection view's SelectedItems
        /// contains this cell's item.
        /// </summary>
        protected virtual void PrepareCellForDisplay(UICollectionViewCell cell, UICollectionView collectionView, NSIndexPath indexPath)
        {
            object value = GetItemAt(IndexPathHelper.FromNSIndexPath(indexPath));
            IList items = collectionView.GetPropertyValue<IList>(BindableProperties.SelectedItemsProperty);

            if (items != null && items.Contains (value)) {
                cell.SetCheckmarkAccessory (true, false);
            } else {
                cell.SetCheckmarkAccessory (false, false);
            }
        }

        /// <summary>
        /// GetViewForSupplementaryElement() for current CollectionViewSource
        /// </summary>
        public override UICollectionReusableView GetViewForSupplementaryElement(UICollectionView collectionView, NSString elementKind, NSIndexPath indexPath)
        {
            string headerText = null;
            IGroupItem groupItem = null;

            // Create a reference to the ExtendedViewController.
            ICollectionViewController controller = ExtendedViewController;

            // Header text and group data come only when the controller shows section headers and
            // grouping is available. Otherwise headerText and groupItem stay null, and group
            // bindings read from a null data context.
            if (controller != null && this.ExtendedViewController.ShowSectionHeader && GroupingAvailable)
            {
                groupItem = this.GroupItems[indexPath.Section];

                if (groupItem != null)
                {
                    headerText = groupItem.Title;
                }
            }

            // Here the controller's identifier wins over CellIdentifier, the same precedence as in
            // GetCell, so supplementary views are dequeued under the cell identifier.
            string identifier = (this.ExtendedViewController != null) ? this.ExtendedViewController.CellIdentifier : this.CellIdentifier;
            var view = collectionView.DequeueReusableSupplementaryView(elementKind, new NSString(identifier), indexPath);
            
            if (view != null)
            {
                // Compared against UIKit's section header element kind string; footers are not
                // given header text.
                if (elementKind.ToString() == "UICollectionElementKindSectionHeader")
                {
                    UILabel label = view.FindName<UILabel>("TextLabel");

                    // A header without a named "TextLabel" still gets its text when its only
                    // subview is a UILabel.
                    if (label == null && view.Subviews.Count() == 1 && view.Subviews[0] is UILabel)
                    {
                        label = view.Subviews[0] as UILabel;
                    }

                    if (label != null)
                    {
                        label.Text = headerText;
                    }
                }

                if (this.bindingDescription.GroupBindings.Count > 0)
                {
                    foreach (BindingContext context in this.bindingDescription.GroupBindings)
                    {
                        object customView = view.FindName(context.TargetName);

                        if (customView == null && context.TargetName == "TextLabel")
                        {
                            customView = view.FindName<UILabel>("TextLabel");
                        }

                        if (customView != null)
                        {
                            // Group bindings mirror the item bindings in GetCell, with the group
                            // item as the data context and as the "{Item}" value.
                            object dataContext = groupItem;
                            object itemObject = null;
                            
                            if (context is ViewModelBindingContext)
                            {
                                dataContext = this.viewModel;

                                if (context.Binding.Path == "{Item}")
                                {
                                    itemObject = groupItem;
                                }
                            }

                            if (itemObject == null)
                            {
                                itemObject = context.GetEffectiveValue(dataContext);
                            }

                            AttachItemBindingAdapters(customView, context, dataContext);
                            customView.SetPropertyValue(context.Property, itemObject);
                        }
                    }
                }

                return view;
            }

            // Reached only when dequeuing returned null.
            return base.GetViewForSupplementaryElement(collectionView, elementKind, indexPath);
        }

        /// <summary>
        /// ItemHighlighted() for current CollectionViewSource
        /// </summary>
        public override void ItemHighlighted(UICollectionView collectionView, NSIndexPath indexPath)
        {
        }

        /// <summary>
        /// ItemUnhighlighted() for current CollectionViewSource
        /// </summary>
        public override void ItemUnhighlighted(UICollectionView collectionView, NSIndexPath indexPath)
        {
        }

        /// <summary>
        /// ItemSelected() for current CollectionViewSource
        /// </summary>
        public override void ItemSelected(UICollectionView collectionView, NSIndexPath indexPath)
        {
            // The selected item is resolved with the same section and row lookup that GetCell
            // uses.
            object item = GetItemAt(IndexPathHelper.FromNSIndexPath(indexPath));

            UICollectionViewCell cell = collectionView.CellForItem (indexPath);
            // Only the row is stored as SelectedIndex, so in grouped mode it is relative to its
            // section.
            collectionView.SetPropertyValue(BindableProperties.SelectedIndexProperty, indexPath.Row);
            collectionView.SetPropertyValue(BindableProperties.SelectedItemProperty, item);

            // The collection view's SelectedCommand runs with the item, when one is set and
            // CanExecute allows it.
            ICommand selectedCommand = collectionView.GetPropertyValue<ICommand>(BindableProperties.SelectedCommandProperty);
                        
            if (selectedCommand != null && selectedCommand.CanExecute(item))
            {
                selectedCommand.Execute(item);
            }

            if (this.viewController.Editing)
            {
                // In editing mode with multiple selection allowed, a tap toggles the item in
                // SelectedItems instead of navigating.
                if (this.ExtendedViewController != null && (this.ExtendedViewController.EditingOptions & EditingOptions.AllowMultipleSelection) == EditingOptions.AllowMultipleSelection)
                {
                    // Update the underlying selected items collection.
                    IList selectedItems = collectionView.GetPropertyValue<IList> (BindableProperties.SelectedItemsProperty);

                    // When no SelectedItems list is bound yet, a new ObservableCollection is
                    // created and stored on the collection view, so the toggle below always has a
                    // list.
                    if (selectedItems == null) {
                        selectedItems = new ObservableCollection<object>();
                        collectionView.SetPropertyValue(BindableProperties.SelectedItemsProperty, selectedItems);
                    }

                    if (selectedItems != null && item != null) {
                        // Toggle rule: an absent item is added and gains an animated checkmark,
                        // and a present item is removed and loses it. PrepareCellForDisplay reads
                        // the same list when cells are reused.
                        if (!selectedItems.Contains (item)) {
                            selectedItems.Add (item);
                            cell.SetCheckmarkAccessory(true, true);
                        } else {
                            selectedItems.Remove (item);
                            cell.SetCheckmarkAccessory (false, true);
                        }
                    }
                }
            }
            else if (this.ExtendedViewController != null)
            {
                // Outside editing mode, selection navigates only when the controller's interaction
                // mode is Navigation.
                if (this.ExtendedViewController.InteractionMode == CollectionViewInteraction.Navigation)
                {
                    this.PerformNavigation(collectionView, cell, null, item);
                }
            }
        }

        /// <summary>
        /// Picks a navigation target in order: the item's own NavigateMemberPath value, then the
        /// collection view's DetailNavigationTarget, then customTarget.
        /// </summary>
        protected virtual void PerformNavigation(UICollectionView collectionView, UICollectionViewCell cell, NavigationTarget customTarget, object item)
        {
            NavigationTarget target = null;
            bool mustClone = false;

            if (!string.IsNullOrEmpty(this.bindingDescription.NavigateMemberPath))
            {
                target = item.GetPropertyPathValue<NavigationTarget>(this.bindingDescription.NavigateMemberPath);
            }

            // Targets taken from the collection view or from the caller are shared among all
            // items, so they are marked for cloning and the shared instance is never given an
            // item.
            if (target == null)
            {
                target = collectionView.GetPropertyValue<NavigationTarget>(BindableProperties.DetailNavigationTargetProperty);
                mustClone = true;
            }

            if (target == null && customTarget != null)
            {
                target = customTarget;
                mustClone = true;
            }

            if (target != null)
            {
                INavigable navigable = this.viewModel as INavigable;

                // A cloned target always carries the tapped item. The item's own target receives
                // the item only when its Data is still null, so preset data is kept.
                if (mustClone)
                {
                    target = target.Clone();
                    target.Parameter.Data = item;
                }
                else if (target.Parameter.Data == null)
                    target.Parameter.Data = item;

                // Navigation happens only when the view model is INavigable. The cell is recorded
                // as LastNavigationInitiator before Navigate is called.
                if (navigable != null)
                {
                    Services.NavigationService.LastNavigationInitiator = cell;
                    navigable.NavigationService.Navigate(target);
                }
            }
        }

        /// <summary>
        /// ItemDeselected() for current CollectionViewSource
        /// </summary>
        public override void ItemDeselected(UICollectionView collectionView, NSIndexPath indexPath)
        {
            bool isEditing = this.viewController.Editing;
        }

        /// <summary>
        /// ShouldHighlightItem() for current CollectionViewSource
        /// </summary>
        public override bool ShouldHighlightItem(UICollectionView collectionView, NSIndexPath indexPath)
        {
            return true;
        }

        /// <summary>
        /// ShouldSelectItem() for current CollectionViewSource
        /// </summary>
        public override bool ShouldSelectItem(UICollectionView collectionView, NSIndexPath indexPath)
        {
            return true;
        }

        public override bool ShouldShowMenu(UICollectionView collectionView, NSIndexPath indexPath)
        {
            // With EnterEditModeOnLongPress set, the long press is used for editing instead of the
            // menu. Editing is turned on only when AllowEditing is among the editing options, and
            // the menu is suppressed either way.
            if (this.ExtendedViewController != null)
            {
                if (this.ExtendedViewController.EnterEditModeOnLongPress)
                {
                    if (this.ExtendedViewController.EditingOptions.HasFlag(EditingOptions.AllowEditing))
                    {
                        this.ViewController.SetEditing(true, true);
                    }

                    return false;
                }
            }

            return true;
        }

        public override bool CanPerformAction(UICollectionView collectionView, Selector action, NSIndexPath indexPath, NSObject sender)
        {
            // Every action is allowed, and PerformAction leaves handling to the base class.
            return true;
        }

        public override void PerformAction(UICollectionView collectionView, Selector action, NSIndexPath indexPath, NSObject sender)
        {
            base.PerformAction(collectionView, action, indexPath, sender);
        }

        public override void Scrolled(UIScrollView scrollView)
        {
            CGPoint offset = scrollView.ContentOffset;

            // Fires when the visible bottom edge comes within 44 points of the content's end. For
            // example, with a content height of 1000 and a bounds height of 600, it fires once
            // ContentOffset.Y exceeds 356.
            if (offset.Y + scrollView.Bounds.Height > scrollView.ContentSize.Height - 44)
            {
                // Each guard returns early: a load is already running, the view model cannot load
                // incrementally, incremental loading is off, or there is nothing more to load.
                if (this.loadingMoreData)
                {
                    return;
                }

                ISupportIncrementalLoading incremental = this.ViewModel as ISupportIncrementalLoading;
            
                if (incremental == null)
                {
                    return;
                }

                if (!incremental.EnableIncrementalLoading)
                {
                    return;
                }

                if (!incremental.HasMoreItems)
                {
                    return;
                }
                
                // The flag is set before the request, so scroll events during the call do not
                // start a second load. OnViewModelPropertyChanged clears it when IsDataLoading
                // turns false.
                this.loadingMoreData = true;
                incremental.LoadDataIncremental();
            }
        }
        #endregion

        public virtual UIImage GetImage(UIImageView imageView, object item)
        {
            // Settings on this source win over the controller's ImageLoaderSettings and
            // CellImageSettings. Either may end up null when neither is set.
            BasicImageLoaderSettings imageLoaderSettings = this.ImageLoaderSettings ?? (this.ExtendedViewController != null ? this.ExtendedViewController.ImageLoaderSettings : null);

            ImageSettings imageSettings = this.ImageSettings ?? (this.ExtendedViewController != null ? this.ExtendedViewController.CellImageSettings : null);

            // The loader is built once; all later cells reuse it with the settings captured here.
            if (imageLoader == null)
            {
                imageLoader = new UIImageLoader(bindingDescription, imageLoaderSettings, imageSettings);
            }

            return imageLoader.GetImage(imageView, item);
        }

        public virtual void FormatImageView(UIImageView imageView)
        {
            // Does nothing until GetImage has created the loader.
            if (this.imageLoader != null)
            {
                this.imageLoader.FormatImageView(imageView);
            }
        }

        private void ReloadData()
        {
            // Goes through the CollectionView property, so it uses the explicit view or the
            // controller's.
            CollectionView.ReloadData();
        }

        /// <summary>
        /// Attaches a view to the adapter registered for its exact runtime type, at most once per
        /// view. Only the two-way or command contexts for the binding's target name are passed, or
        /// null when there are none. The view is tracked for later DataContext updates and for
        /// detachment only when Attach reports success.
        /// </summary>
        private void AttachItemBindingAdapters(object customView, BindingContext bindingContext, object model)
        {
            ISupportItemBinding item = this.viewController as ISupportItemBinding;

            if (item != null)
            {
                ISupportItemBinding itemBinding = this.viewController as ISupportItemBinding;

                if (!this.dataContexts.Contains(customView) && itemBinding.ItemBindingAdapters.ContainsKey(customView.GetType()))
                {
                    IItemBindingAdapter itemBindingAdapter = itemBinding.ItemBindingAdapters[customView.GetType()];
                    List<BindingContext> contexts = null;

                    if (this.bindingDictionary.ContainsKey(bindingContext.TargetName))
                    {
                        contexts = this.bindingDictionary[bindingContext.TargetName];
                    }

                    if (itemBindingAdapter.Attach(customView, this.viewModel, model, contexts))
                    {
                        this.dataContexts.Add(customView as UIView);
                    }
                }
            }
        }

        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The bound items property was replaced, so the current value is read again and
            // subscriptions and the view are switched over through OnItemsChanged.
            if (e.PropertyName == bindingDescription.ItemsMemberPath) {
                // Create a new action to be invoked.
                Action onItemsChanged = delegate {
                    var actualItems = this.viewModel.GetPropertyPathValue<IEnumerable>(bindingDescription.ItemsMemberPath);
                    
                    // Invoke the OnItemsChanged method.
                    this.OnItemsChanged(this.itemsSource, actualItems);
                };

                onItemsChanged();
            }
            
            // A "GroupItems" change refreshes the snapshot. It reloads only when an items swap
            // left refreshPending set, and then clears the flag.
            if (this.GroupingAvailable)
            {
                if (e.PropertyName == "GroupItems")
                {
                    RefreshGroupItems(this.refreshPending);
                    this.refreshPending = false;
                }
            }

            // "ReloadDataSource" lets the view model ask for a full reload by name.
            if (e.PropertyName == "ReloadDataSource")
            {
                this.ReloadData();
            }

            // Only relevant while an incremental load started by Scrolled is running. The view
            // model is used as both ISupportIncrementalLoading and IServiceAccessor, and its
            // activity presenter shows a cell-style "Loading..." indicator until loading ends.
            if (e.PropertyName == "IsDataLoading" && this.loadingMoreData)
            {
                ISupportIncrementalLoading incremental = this.ViewModel as ISupportIncrementalLoading;
                IServiceAccessor serviceAccessor = this.ViewModel as IServiceAccessor;
                IActivityPresenter activityPresenter = serviceAccessor.GetService<IPresenterService>().GetPresenter<IActivityPresenter>();

                if (incremental.IsDataLoading)
                {
                    activityPresenter.Show("Loading...", ActivityStyle.Cell);
                }
                else
                {
                    activityPresenter.Hide();
                    // Clearing the flag allows the next near-bottom scroll to request more data.
                    this.loadingMoreData = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds the group snapshot from the view model, keeping only entries that are
        /// IGroupItem. A null GroupItems leaves the previous snapshot in place. After the optional
        /// reload, the stored per-item index paths are recomputed.
        /// </summary>
        public virtual void RefreshGroupItems(bool reloadData = false)
        {
            if (this.viewModel is IGroupedSource)
            {
                var items = ((IGroupedSource)this.viewModel).GroupItems;

                if (items != null)
                {
                    this.groupItems = items.OfType<IGroupItem>().ToList();
                }

                if (reloadData)
                {
                    this.ReloadData();
                }

                if (items != null)
                {
                    this.UpdateIndexPath();
                }
            }
        }

        protected virtual void OnItemsChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            // The old collection is unsubscribed before the new one is subscribed. When both are
            // the same instance, exactly one subscription therefore remains.
            if (oldItems is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)oldItems).CollectionChanged -= OnCollectionChanged;
            }
            
            if (newItems != null && newItems is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)newItems).CollectionChanged += OnCollectionChanged;
            }

            // Items that do not notify leave collection null, so Dispose has nothing to
            // unsubscribe from them.
            this.collection = newItems as INotifyCollectionChanged;
            this.itemsSource = newItems;

            // The view is reloaded at once with the new items, while a grouped view also gets a
            // second reload when the matching "GroupItems" change arrives.
            this.ReloadData();
            
            if (this.GroupingAvailable)
            {
                this.refreshPending = true;
            }
        }

        #region Event handlers
        private void OnViewModelDataChanged(object sender, DataChangedEventArgs e)
        {
            // An inactive source ignores data changes, just as it ignores collection changes.
            if (!IsActive)
            {
                return;
            }

            this.ReloadData();
        }

        /// <summary>
        /// Handles the CollectionChanged event of the observable source.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">A NotifyCollectionChangedEventArgs containing the event data.</param>
        protected virtual void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UICollectionView collectionView = this.CollectionView;

            // Suspension is checked before IsActive, and both drop the event without queuing it.
            if (this.SuspendUIUpdates)
                return;

            if (!this.IsActive)
            {
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                var indexPaths = new List<NSIndexPath>();

                // Inserted positions are looked up in the current data through GetItemIndex rather
                // than taken from NewStartingIndex, so in grouped mode each new item gets its
                // section and row from the group snapshot.
                foreach (object newItem in e.NewItems)
                {
                    indexPaths.Add (IndexPathHelper.FromIndexPath (GetItemIndex (newItem)));
                }

                collectionView.InsertItems (indexPaths.ToArray());
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                // Replacing in grouped mode reloads everything. Ungrouped, only the positions
                // where the new items now sit are reloaded.
                if (this.GroupingAvailable)
                {
                    collectionView.ReloadData ();
                }
                else
                {
                    var replaceIndexPaths = new List<NSIndexPath>();
                    var deleteIndexPaths = new List<NSIndexPath>();
                    
                    int position = e.OldStartingIndex;

                    foreach (object newItem in e.NewItems)
                    {
                        replaceIndexPaths.Add(IndexPathHelper.FromIndexPath(GetItemIndex(newItem)));
                    }

                    foreach (object oldItem in e.OldItems)
                    {
                        deleteIndexPaths.Add(NSIndexPath.FromRowSection(position, 0));
                        position++;
                    }

                    collectionView.ReloadItems(replaceIndexPaths.ToArray());
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                var deleteIndexPaths = new List<NSIndexPath>();

                // Each removed item's position comes from the group snapshot. An item that
                // IndexPath marks as IsLastItem removes its whole section instead of a row, and an
                // item that cannot be found forces a full reload.
                if (this.GroupingAvailable)
                {
                    foreach (object oldItem in e.OldItems)
                    {
                        IndexPath currentIndexPath = this.GroupItems.GetIndexPath(oldItem);
                        
                        if (currentIndexPath != null)
                        {
                            NSIndexPath nsIndexPath = IndexPathHelper.FromIndexPath(currentIndexPath);
                            
                            if (!currentIndexPath.IsLastItem)
                            {
                                deleteIndexPaths.Add(nsIndexPath);
                            }
                            else 
                            {
                                collectionView.DeleteSections(NSIndexSet.FromIndex (nsIndexPath.Section));
                            }
                        }
                        else
                        {
                            collectionView.ReloadData ();
                        }
                    }
                }
                else
                {
                    // Ungrouped removals are consecutive rows in section 0 starting at
                    // OldStartingIndex. For example, an OldStartingIndex of 3 with two old items
                    // deletes rows 3 and 4.
                    int position = e.OldStartingIndex;

                    foreach (object oldItem in e.OldItems)
                    {
                        deleteIndexPaths.Add(NSIndexPath.FromRowSection(position, 0));
                        position++;
                    }
                }

                if (deleteIndexPaths.Count > 0)
                {
                    collectionView.DeleteItems(deleteIndexPaths.ToArray());
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                // Moves and resets, along with any other action, fall back to a full reload.
                collectionView.ReloadData();
            }
            else
            {
                collectionView.ReloadData();
            }

            // After any handled change in grouped mode, the stored index paths are recomputed so
            // they match the new layout.
            if (this.GroupingAvailable)
            {
                this.UpdateIndexPath();
            }
        }

        private void UpdateIndexPath(object item)
        {
            if (this.GroupingAvailable)
            {
                // Refreshes the stored position of a single non-null item through the group
                // snapshot, and only while grouping is available.
                if (item != null)
                {
                    this.GroupItems.UpdateIndexPath(item);
                }
            }
        }

        private void UpdateIndexPath()
        {
            if (this.GroupingAvailable)
            {
                int section = 0;
                foreach (IGroupItem group in this.GroupItems)
                {
                    int position = 0;
                    foreach (object value in group.Items)
                    {
                        // Stores the row, section and group size under the "IndexPath" key in
                        // ManagedPropertyBag for each item. For example, the second item of the
                        // second group, which holds 3 items, gets {1, 1, 3}.
                        ManagedPropertyBag.SetValue(value, "IndexPath", new int[] { position, section, group.Items.Count });
                        position++;
                    }
                    
                    section++;
                }
            }
        }
        #endregion
        #region IListAccessor Members

        /// <summary>
        /// Gets the item at specified position.
        /// </summary>
        /// <param name="indexPath">The position of the item to be retrieved.</param>
        /// <returns>An object representing the item at the specified position in the
        /// data collection.</returns>
        public virtual object GetItemAt(IndexPath indexPath)
        {
            if (this.GroupingAvailable)
            {
                // The section indexes the snapshot directly. A row past the end of its group, or a
                // null group, falls through and returns null.
                IGroupItem groupItem = this.GroupItems[indexPath.Section];
                
                if (groupItem != null && groupItem.Items.Count > indexPath.Row)
                {
                    return groupItem.Items[indexPath.Row];
                }
            }
            else
            {
                if (this.itemsSource != null)
                {
                    if (this.itemsSource is IList)
                    {
                        // An IList is indexed directly, so an out-of-range row throws as IList
                        // does. Any other enumerable is walked, and ElementAtOrDefault gives null
                        // past its end.
                        return ((IList)itemsSource)[indexPath.Row];
                    }
                    else if (this.itemsSource != null)
                    {
                        System.Collections.Generic.IEnumerable<object> items = this.itemsSource.OfType<object>();
                        
                        if (items != null)
                        {
                            return items.ElementAtOrDefault(indexPath.Row);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the position of given item.
        /// </summary>
        /// <param name="item">The item to get position of.</param>
        /// <returns>An IndexPath object that represents the position of the specified item in
        /// the underlying data source.</returns>
        public virtual IndexPath GetItemIndex(object item)
        {
            // Linear search by reference equality across all groups. An equal but distinct object
            // is not found, and null is returned when nothing matches.
            if (this.GroupingAvailable)
            {
                int section = 0;
                foreach (IGroupItem group in this.GroupItems)
                {
                    int position = 0;
                    foreach (object value in group.Items)
                    {
                        if (value == item)
                        {
                            return IndexPath.FromRowSection (position, section);
                        }

                        position++;
                    }
                    section++;
                }
            }
            else
            {
                if (this.itemsSource != null)
                {
                    // Ungrouped lookup treats the items as an IList; IndexOf returns -1 for an
                    // absent item, which is passed to IndexPath.FromIndex as it is.
                    return IndexPath.FromIndex(((IList)this.itemsSource).IndexOf(item));
                }
            }

            return null;
        }
        #endregion

        #region IDataSource Members

        /// <summary>
        /// Sets the items for current instance.
        /// </summary>
        /// <param name="items">A list of items to be set.</param>
        public virtual void SetItems(IEnumerable items)
        {
            // Takes the same path as a view model items property change: subscriptions are moved,
            // the items are replaced and the view is reloaded.
            this.OnItemsChanged(this.itemsSource, items);
        }
        #endregion
    }
}
