/*
 * Adapts a view model's item collection to a UIKit table view. The constructor reads the items
 * from the view model along ItemsMemberPath and subscribes to three sources: the collection's
 * CollectionChanged, the view model's PropertyChanged, and DataChanged when the view model
 * implements IDataChangeTracker. UIKit data source and delegate callbacks map each index path to
 * an item, through the view model's group items when grouping applies or through the flat list
 * otherwise. They fill cells from the binding description and route selection, edit, delete and
 * reorder gestures to commands read from the table view's bindable properties. Collection
 * notifications become row and section inserts, deletes and reloads run on the UI thread. Flags
 * such as SuspendUIUpdates, ignoreUpdateDataSource, insertedItems and itemToBeRefreshed coordinate
 * those updates with full reloads and restoring the selection.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Windows.Input;

using CoreGraphics;
using Foundation;
using UIKit;

#endregion

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// Represents the base implementation of a UITableViewSource that enables item data binding
    /// for an UITableView instance.
    /// </summary>
    public class ObservableTableSource : UITableViewSource, IListAccessor, ISupportViewModel
    {
        /// <summary>
        /// Maps a target view name to the two-way and Command bindings aimed at that name. It is
        /// built once in the constructor and handed to item binding adapters in
        /// AttachItemBindingAdapters. It stays null when no binding description was supplied.
        /// </summary>
        private Dictionary<string, List<BindingContext>> nameBindingsMapping;
        /// <summary>
        /// Views that an item binding adapter has accepted. Each is attached once, receives the
        /// current item as DataContext on every PerformItemBinding, and is detached with its type's
        /// adapter in Dispose.
        /// </summary>
        private List<UIView> cachedCustomViews = new List<UIView>();

        /// <summary>
        /// Set when Scrolled asks the view model for another page and cleared when IsDataLoading
        /// turns false. While set, Scrolled issues no further load request, so only one incremental
        /// load is pending at a time.
        /// </summary>
        private bool requestIncrementalLoading;
        /// <summary>
        /// Set by OnItemsChanged in grouped mode so that the next "GroupItems" property change both
        /// rebuilds the groups and reloads the table. It is cleared after that single use.
        /// </summary>
        private bool reloadGroupsOnRefresh;
        /// <summary>
        /// True from a row reload done while the table is off-window and not editing until a
        /// callback scheduled through RunOnUIThread clears it. While true, grouped reloads of an
        /// off-window table are skipped.
        /// </summary>
        private bool isReloadingRows;

        /// <summary>
        /// hasGroupsCache records whether the last RefreshGroupItems found non-null group items.
        /// isInSplitViewControllerCache is filled on the first read of IsInSplitViewController and
        /// reused afterwards.
        /// </summary>
        private bool? hasGroupsCache = null;
        private bool? isInSplitViewControllerCache = null;

        /// <summary>
        /// Heights measured in the constructor from registered reusable header and footer views.
        /// Each stays -1 when no such view is registered, and GetHeightForHeader/GetHeightForFooter
        /// return them only in grouped mode.
        /// </summary>
        private nfloat headerHeight = -1;
        private nfloat footerHeight = -1;

        private IViewModel viewModel;
        /// <summary>
        /// Both fields normally refer to the same items object. collectionChanged is null when the
        /// items do not raise change notifications, and collectionItems is what Count and flat
        /// GetItemAt read.
        /// </summary>
        private INotifyCollectionChanged collectionChanged;
        private IEnumerable collectionItems;

        /// <summary>
        /// Snapshot of the view model's group items, built lazily by GroupItems and rebuilt by
        /// RefreshGroupItems. While it is null, HasGroup is false and the table is shown as one
        /// flat section.
        /// </summary>
        private IList<IGroupItem> groupedItems;

        /// <summary>
        /// Items added while the table's IsBatchUpdating property is true. They are not inserted
        /// when added; EndBatchUpdates inserts them in one call and then empties this list.
        /// </summary>
        private List<object> insertedItemsCache = new List<object>();

        private UIViewController parentController;

        private ItemBindingDescription bindingDescription;

        /// <summary>
        /// Resolved on the first IsMasterViewController call that finds a split view controller,
        /// then reused.
        /// </summary>
        private IMasterDetailViewController masterDetailViewController;

        /// <summary>
        /// imageLoader serves the binding description's ImageMemberPath for built-in cell images
        /// and is also the one FormatImageView uses. subImageLoader works on a clone of the
        /// description, so per-binding member paths set on it leave imageLoader's configuration
        /// unchanged. Both are created on first use.
        /// </summary>
        private UIImageLoader imageLoader;
        private UIImageLoader subImageLoader;

        private UITableView specificTableView;

        /// <summary>
        /// Content height recorded when the last incremental load was requested. Scrolled ignores
        /// events while the content height is below this value.
        /// </summary>
        private nfloat lastContentOffset = 0;

        /// <summary>
        /// insertedItems is set by OnViewModelDataChanged in grouped mode, and the next full
        /// ReloadTableView consumes and clears it. replacedItems is a copy of the list taken when
        /// batch updating starts, used to find the rows of removed items.
        /// </summary>
        private object[] insertedItems;
        private object[] replacedItems;

        /// <summary>
        /// Item to reselect after a reload. While it is set, ReloadTableView does not capture and
        /// restore the selection itself. The "ReloadDataSource" handler reselects it and then
        /// clears it.
        /// </summary>
        private object itemToBeRefreshed;

        /// <summary>
        /// True while a collection change is being applied to the table. It blocks incremental
        /// loading in Scrolled and enables the label reset in PerformItemBinding.
        /// </summary>
        private bool ignoreUpdateDataSource;

        /// <summary>
        /// Initializes a new instance of the ObservableTableSource class.
        /// </summary>
        public ObservableTableSource()
        {
            // Grouping is enabled by default, but HasGroup also requires group items from the view
            // model, so a plain list source still shows one section.
            this.EnableGrouping = true;
            this.IsActive = true;
        }

        /// <summary>
        /// Initializes a new instance of the ObservableTableSource class.
        /// </summary>
        /// <param name="viewController">The View controller.</param>
        /// <param name="bindingDescription">The ItemBindingDescription instance to describe item binding settings.</param>
        /// <param name="viewModel">The ViewModel instance.</param>
        public ObservableTableSource(UIViewController viewController, ItemBindingDescription bindingDescription, IViewModel viewModel)
            : this(viewController, bindingDescription, viewModel, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ObservableTableSource class with the target UITableView instance.
        /// </summary>
        /// <param name="viewController"></param>
        /// <param name="bindingDescription"></param>
        /// <param name="viewModel">The ViewModel instance.</param>
        /// <param name="specificTableView"></param>
        public ObservableTableSource(UIViewController viewController, ItemBindingDescription bindingDescription, IViewModel viewModel, UITableView specificTableView)
            : this()
        {
            // An explicitly passed table view takes precedence over the controller's own table in
            // the TableView property.
            this.specificTableView = specificTableView;
            this.parentController = viewController;
            this.viewModel = viewModel;
            this.bindingDescription = bindingDescription;

            // Only two-way bindings and bindings to the Command property are indexed by name.
            // These lists are what AttachItemBindingAdapters passes to adapters; other bindings
            // are applied only as values in PerformItemBinding.
            if (this.bindingDescription != null)
            {
                nameBindingsMapping = new Dictionary<string, List<BindingContext>>();
                foreach (BindingContext bindingContext in bindingDescription.ItemBindings)
                {
                    if (bindingContext.Binding.Mode == BindingMode.TwoWay || bindingContext.Property == BindableProperties.CommandProperty)
                    {
                        List<BindingContext> bindings = null;
                        bool shouldAdd = false;

                        // Groups bindings by target name. For example, a TwoWay binding and a
                        // Command binding both targeting "Switch1" produce a single "Switch1"
                        // entry with a two-element list. The list is added to the dictionary only
                        // on its first occurrence.
                        if (nameBindingsMapping.ContainsKey(bindingContext.TargetName))
                        {
                            bindings = nameBindingsMapping[bindingContext.TargetName];
                        }

                        if (bindings == null)
                        {
                            bindings = new List<BindingContext>();
                            shouldAdd = true;
                        }

                        bindings.Add(bindingContext);

                        if (shouldAdd)
                        {
                            nameBindingsMapping.Add(bindingContext.TargetName, bindings);
                        }
                    }
                }
            }

            // Resolves the items along ItemsMemberPath on the view model. Only a collection
            // implementing INotifyCollectionChanged is subscribed to. Otherwise later changes
            // reach the table only when the items property itself changes or a reload is
            // requested.
            IEnumerable itemsSource = viewModel.GetPropertyPathValue<IEnumerable>(bindingDescription.ItemsMemberPath);

            if (itemsSource is INotifyCollectionChanged)
            {
                collectionChanged = itemsSource as INotifyCollectionChanged;
            }

            if (collectionChanged != null)
            {
                this.collectionChanged.CollectionChanged += OnCollectionChanged;
            }

            // Change-tracking view models report edits to single items here, which
            // OnViewModelDataChanged turns into a one-row reload or a pending grouped insert.
            if (this.viewModel is IDataChangeTracker)
            {
                ((IDataChangeTracker)this.viewModel).DataChanged += OnViewModelDataChanged;
            }

            this.collectionItems = itemsSource;

            // PropertyChanged drives several things: replacing the items collection, refreshing
            // groups, explicit reload requests, batch-update snapshots and the incremental-loading
            // indicator.
            this.viewModel.PropertyChanged += OnViewModelPropertyChanged;

            // Get the header height
            UITableViewHeaderFooterView header = TableView.DequeueReusableHeaderFooterView(new NSString("Header" + TableViewController.CellIdentifier));
            // The header is dequeued only to read its height and is then disposed. Without a
            // registered header, headerHeight keeps -1.
            if (header != null)
            {
                headerHeight = header.Bounds.Height;
                header.Dispose();
            }

            // Get the footer height
            UITableViewHeaderFooterView footer = TableView.DequeueReusableHeaderFooterView(new NSString("Footer" + TableViewController.CellIdentifier));
            // Without a registered footer the constructor ends here, and footerHeight keeps -1;
            // nothing follows this step.
            if (footer == null)
            {
                return;
            }
            footerHeight = footer.Bounds.Height;
            footer.Dispose();
        }

        /// <summary>
        /// Cleans up the unmanaged and managed resources used by this ObservableTableSource object.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Removes every handler the constructor or OnItemsChanged attached, so the collection
            // and view model stop calling into this source after disposal.
            if (disposing)
            {
                if (this.collectionChanged != null)
                {
                    this.collectionChanged.CollectionChanged -= OnCollectionChanged;
                }

                if (this.viewModel != null)
                {
                    if (this.viewModel is IDataChangeTracker)
                    {
                        ((IDataChangeTracker)this.viewModel).DataChanged -= OnViewModelDataChanged;
                    }

                    this.viewModel.PropertyChanged -= OnViewModelPropertyChanged;
                }

                // Each cached view is detached with the adapter registered for its exact runtime
                // type, the same lookup AttachItemBindingAdapters used when attaching it.
                if (this.cachedCustomViews.Count > 0)
                {
                    var bindingAdapters = ((ISupportItemBinding)this.parentController).ItemBindingAdapters;
                    foreach (UIView customView in this.cachedCustomViews)
                    {
                        bindingAdapters[customView.GetType()].Detach(customView);
                    }
                    this.cachedCustomViews.Clear();
                }

                if (this.nameBindingsMapping != null)
                {
                    this.nameBindingsMapping.Clear();
                }

                // After these references are cleared, Count reports 0 and flat-mode GetItemAt
                // returns null.
                this.collectionChanged = null;
                this.collectionItems = null;
                this.viewModel = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets or sets whether the UI-related updates should not be automatically asserted.
        /// </summary>
        public bool SuspendUIUpdates { get; set; }

        /// <summary>
        /// Gets the ViewModel instance.
        /// </summary>
        public virtual IViewModel ViewModel
        {
            get
            {
                return this.viewModel;
            }
        }

        /// <summary>
        /// Gets the View controller.
        /// </summary>
        public virtual UIViewController ViewController
        {
            get
            {
                return this.parentController;
            }
        }

        /// <summary>
        /// Null when the parent controller does not implement ITableViewController. GetCell and
        /// SectionIndexTitles test for that case.
        /// </summary>
        public virtual ITableViewController TableViewController
        {
            get
            {
                return this.parentController as ITableViewController;
            }
        }

        /// <summary>
        /// Gets the UITableView instance.
        /// </summary>
        protected UITableView TableView
        {
            get
            {
                // Resolution order: the table passed to the constructor, then the table of a
                // UITableViewController parent. Any other parent yields null.
                if (specificTableView != null)
                {
                    return specificTableView;
                }

                if (this.parentController is UITableViewController)
                {
                    return ((UITableViewController)parentController).TableView;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the grouped items.
        /// </summary>
        protected IList<IGroupItem> GroupItems
        {
            get
            {
                // Retries RefreshGroupItems on every read while groupedItems is null. This covers
                // a view model that is not IGroupedSource or whose GroupItems is null, and the
                // result then stays null.
                if (groupedItems == null)
                {
                    RefreshGroupItems();
                }

                return groupedItems;
            }
        }

        /// <summary>
        /// Gets whether the source supports grouping.
        /// </summary>
        protected bool HasGroup
        {
            get
            {
                // Both conditions are required. For example, with EnableGrouping false the view
                // model's groups are ignored and the flat collection is shown in one section.
                return GroupItems != null && EnableGrouping;
            }
        }

        /// <summary>
        /// Gets whether the View controller is inside a Split View controller.
        /// </summary>
        protected bool IsInSplitViewController
        {
            get
            {
                // Computed once and cached for the lifetime of this source, so later moves of the
                // controller into or out of a split view are not seen.
                if (!isInSplitViewControllerCache.HasValue)
                {
                    isInSplitViewControllerCache = ViewController.GetSplitViewControllerInPopover() != null;
                }

                return isInSplitViewControllerCache.Value;
            }
        }

        /// <summary>
        /// Gets the item at the specified position.
        /// </summary>
        /// <param name="position">The position.</param>
        public object this[int position]
        {
            // Converts a flat position with IndexPath.FromIndex and resolves it through GetItemAt,
            // so grouped and flat lookup rules both apply.
            get { return GetItemAt(IndexPath.FromIndex(position)); }
        }

        /// <summary>
        /// Gets or sets whether the target UITableView supports grouping.
        /// </summary>
        public virtual bool EnableGrouping { get; set; }

        /// <summary>
        /// Gets or sets whether the data binding is active.
        /// </summary>
        public virtual bool IsActive { get; set; }

        /// <summary>
        /// Gets the number of items.
        /// </summary>
        public virtual int Count
        {
            get
            {
                // Counts only IList or ICollection sources. Any other enumerable reports 0 rows
                // here, although GetItemAt can still enumerate it.
                if (collectionItems != null)
                {
                    if (collectionItems is IList)
                    {
                        return ((IList)collectionItems).Count;
                    }

                    if (collectionItems is ICollection)
                    {
                        return ((ICollection)collectionItems).Count;
                    }
                }

                return 0;
            }
        }

        #region UITableViewDataSource Methods

        /// <summary>
        /// Asks the previewing object for the number of sections in the previewed data.
        /// </summary>
        /// <param name="tableView"></param>
        /// <returns></returns>
        public override nint NumberOfSections(UITableView tableView)
        {
            // One section per group when grouped; otherwise everything is in a single section.
            return HasGroup ? GroupItems.Count : 1;
        }

        /// <summary>
        /// Asks the previewing object for the number of rows in the previewed data.
        /// </summary>
        /// <param name="tableview"></param>
        /// <param name="section"></param>
        /// <returns></returns>
        public override nint RowsInSection(UITableView tableview, nint section)
        {
            if (HasGroup)
            {
                // A null group entry produces an empty section. In flat mode the section argument
                // is ignored and the total Count is returned.
                IGroupItem group = GroupItems[(int)section];
                return group != null ? group.Items.Count : 0;
            }

            return Count;
        }

        /// <summary>
        /// Performs the item binding.
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="item"></param>
        public void PerformItemBinding(UITableViewCell cell, object item)
        {
            // Cells implementing IViewModelBinder bind themselves from the view model and item.
            // The binding description, including the DataContext update of cached custom views, is
            // then not applied.
            var cellNeedsBinding = cell as IViewModelBinder;
            if (cellNeedsBinding != null)
            {
                ((IViewModelBinder)cell).PerformBinding(viewModel, item);
            }
            else
            {
                // The cell receives the item as DataContext first. Then each item binding is
                // applied to the subview found by its target name, and "TextLabel" falls back to
                // the built-in text label when no subview carries that name.
                if (bindingDescription.ItemBindings.Count > 0)
                {
                    cell.SetPropertyValue(BindableProperties.DataContextProperty, item);

                    foreach (BindingContext bindingContext in bindingDescription.ItemBindings)
                    {
                        object customView = cell.FindName(bindingContext.TargetName);
                        if (customView == null && bindingContext.TargetName == "TextLabel")
                        {
                            customView = cell.TextLabel;
                        }

                        // A binding is skipped when its target view is missing or the row's item
                        // is null.
                        if (customView != null && item != null)
                        {
                            // Image bindings load through subImageLoader using the binding's
                            // effective value as the image source. A null result leaves the image
                            // view's current image in place and moves on to the next binding.
                            if (customView is UIImageView && bindingContext.Property == BindableProperties.ImageSourceProperty)
                            {
                                var imageView = customView as UIImageView;
                                UIImage image = GetImage(imageView, item, bindingContext);

                                if (image == null)
                                {
                                    continue;
                                }

                                imageView.Image = image;
                                this.FormatImageView(imageView);

                                continue;
                            }

                            // Picks the binding source. Item bindings read from the row's item; a
                            // ViewModelBindingContext reads from the view model, except that the
                            // path "{Item}" passes the row's item itself as the value. Example:
                            // "{Item}" yields the row object, while any other path is evaluated
                            // against the view model.
                            object bindingSource = item;
                            object value = null;

                            if (bindingContext is ViewModelBindingContext)
                            {
                                bindingSource = this.viewModel;

                                if (bindingContext.Binding.Path == "{Item}")
                                {
                                    value = item;
                                }
                            }

                            if (value == null)
                            {
                                value = bindingContext.GetEffectiveValue(bindingSource);
                            }

                            // The adapter is attached before the value is set.
                            // AttachItemBindingAdapters attaches each view only once, so later
                            // rows reuse the attachment.
                            AttachItemBindingAdapters(customView, bindingContext, bindingSource);

                            customView.SetPropertyValue(bindingContext.Property, value);

                            // When a StyleAttributes binding yields null while a collection change
                            // is being applied or a grouped insert is pending, the built-in text
                            // or detail label is set to black. Its text is then cleared and
                            // assigned again.
                            if (bindingContext.Property == BindableProperties.StyleAttributesProperty
                                && value == null && (ignoreUpdateDataSource || this.insertedItems != null) && customView is UILabel
                                && (customView == cell.TextLabel || customView == cell.DetailTextLabel))
                            {
                                var label = customView as UILabel;
                                string text = label.Text;
                                label.TextColor = UIColor.Black;
                                label.Text = string.Empty;
                                label.Text = text;
                            }
                        }
                    }

                    // Every cached custom view receives this item as DataContext, not only those
                    // belonging to this cell.
                    if (cachedCustomViews.Count > 0)
                    {
                        foreach (var customView in this.cachedCustomViews)
                        {
                            var dataContextProperty = BindableProperties.DataContextProperty;
                            customView.SetPropertyValue(dataContextProperty, item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks the previewing object for the cell to be shown at the specified index.
        /// </summary>
        /// <param name="tableView"></param>
        /// <param name="indexPath"></param>
        /// <returns></returns>
        public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
        {
            // Returns null when the parent controller is not an ITableViewController.
            if (TableViewController != null)
            {
                TableViewCellStyle style = TableViewController.CellStyle;
                var convertedIndexPath = IndexPathHelper.FromNSIndexPath(indexPath);
                object itemToShow = GetItemAt(convertedIndexPath);
                // The reuse identifier comes from the CellTemplateSelector when one is set, else
                // from the controller's CellIdentifier.
                UITableViewCell cell = tableView.DequeueReusableCell(GetCellIdentifier(convertedIndexPath, itemToShow));

                bool hasTextLabel = false;
                bool hasDetailTextLabel = false;
                bool hasImageLabel = false;

                if (cell == null)
                {
                    // Built-in styles create an XLTableViewCell when nothing could be dequeued.
                    // The styles "RightDetail" and "LeftDetail" are renamed to UIKit's Value1 and
                    // Value2 before Enum.Parse; other style names are parsed unchanged as
                    // UITableViewCellStyle members.
                    if (style != TableViewCellStyle.Custom)
                    {
                        string cellStyle = style.ToString();
                        if (cellStyle == "RightDetail")
                        {
                            cellStyle = "Value1";
                        }
                        else if (cellStyle == "LeftDetail")
                        {
                            cellStyle = "Value2";
                        }

                        var tableViewCellStyle = (UITableViewCellStyle)Enum.Parse(typeof(UITableViewCellStyle), cellStyle);
                        cell = new XLTableViewCell((UITableViewController)parentController, tableViewCellStyle,
                            TableViewController.CellIdentifier);
                    }
                    else
                    {
                        // Custom cells fall back to the controller's default identifier. If that
                        // also yields no cell, an exception is thrown instead of returning null.
                        cell = tableView.DequeueReusableCell(TableViewController.CellIdentifier);
                        if (cell == null)
                        {
                            throw new Exception("CustomCellType must derive from UITableViewCell.");
                        }
                    }
                }

                // Chooses which built-in parts to fill. Default gets text and image, LeftDetail
                // text and detail, RightDetail and Subtitle all three. Custom gets only the image,
                // and only when the cell has an image view and an ImageMemberPath is set.
                if (style == TableViewCellStyle.Default)
                {
                    hasTextLabel = true;
                    hasImageLabel = true;
                }
                else if (style == TableViewCellStyle.LeftDetail)
                {
                    hasTextLabel = true;
                    hasDetailTextLabel = true;
                }
                else if (style == TableViewCellStyle.RightDetail || style == TableViewCellStyle.Subtitle)
                {
                    hasTextLabel = true;
                    hasDetailTextLabel = true;
                    hasImageLabel = true;
                }
                else if (style == TableViewCellStyle.Custom)
                {
                    if (cell.ImageView != null && !string.IsNullOrEmpty(bindingDescription.ImageMemberPath))
                    {
                        hasImageLabel = true;
                    }
                }

                // Text comes from DisplayMemberPath when set, otherwise from the item's ToString.
                if (hasTextLabel && !string.IsNullOrEmpty(bindingDescription.DisplayMemberPath))
                {
                    cell.TextLabel.Text = itemToShow.GetPropertyPathValue<string>(bindingDescription.DisplayMemberPath);
                }
                else if (hasTextLabel)
                {
                    cell.TextLabel.Text = itemToShow.ToString();
                }

                if (hasDetailTextLabel && cell.DetailTextLabel != null && !string.IsNullOrEmpty(bindingDescription.DetailMemberPath))
                {
                    cell.DetailTextLabel.Text = itemToShow.GetPropertyPathValue<string>(bindingDescription.DetailMemberPath);
                }

                // The image is assigned and formatted only when the loader returns one, so a
                // reused cell keeps its previous image when nothing is returned.
                if (hasImageLabel && !string.IsNullOrEmpty(bindingDescription.ImageMemberPath))
                {
                    var cellImage = GetImage(cell.ImageView, itemToShow);

                    if (cellImage != null)
                    {
                        cell.ImageView.Image = cellImage;
                        FormatImageView(cell.ImageView);
                    }
                }

                // Item bindings run after the built-in parts are filled, so a binding targeting
                // TextLabel or the image view overwrites those values.
                PerformItemBinding(cell, itemToShow);

                // In choice input the checkmark reflects SelectedItem, compared by reference or
                // Equals, in single mode, or membership in SelectedItems in multiple mode. In
                // multiple mode with no SelectedItems list, the accessory is left as the reused
                // cell had it.
                if (TableViewController.InteractionMode == TableViewInteraction.ChoiceInput)
                {
                    if (TableViewController.ChoiceInputMode == ChoiceInputMode.Single)
                    {
                        object selectedItem = tableView.GetPropertyValue(BindableProperties.SelectedItemProperty);

                        if (selectedItem != null && (selectedItem == itemToShow || selectedItem.Equals(itemToShow)))
                        {
                            cell.Accessory = UITableViewCellAccessory.Checkmark;
                        }
                        else
                        {
                            cell.Accessory = UITableViewCellAccessory.None;
                        }
                    }
                    else
                    {
                        var selectedItems = tableView.GetPropertyValue<IList>(BindableProperties.SelectedItemsProperty);

                        if (selectedItems != null)
                        {
                            if (selectedItems.Contains(itemToShow))
                            {
                                cell.Accessory = UITableViewCellAccessory.Checkmark;
                            }
                            else
                            {
                                cell.Accessory = UITableViewCellAccessory.None;
                            }
                        }
                    }
                }
                else if (TableViewController.InteractionMode == TableViewInteraction.Navigation)
                {
                    // In navigation mode with Auto visibility, the accessory is shown unless this
                    // controller is the master of a split view or its parent is a drawer
                    // navigation controller. With Never, neither the accessory nor the tint is
                    // applied.
                    DisclosureIndicatorVisibility indicatorVisibility = TableViewController.Appearance.DisclosureIndicatorVisibility;
                    if (indicatorVisibility != DisclosureIndicatorVisibility.Never)
                    {
                        bool shouldApply = indicatorVisibility == DisclosureIndicatorVisibility.Always;

                        if (indicatorVisibility == DisclosureIndicatorVisibility.Auto)
                        {
                            shouldApply = !IsMasterViewController() && !(TableViewController.ParentViewController is IDrawerNavigationController);
                        }

                        if (shouldApply)
                        {
                            cell.Accessory = TableViewController.Appearance.CellAccessory;
                        }

                        if (TableViewController.Appearance.CellTintColor != null)
                        {
                            cell.TintColor = TableViewController.Appearance.CellTintColor;
                        }
                    }
                }
                else if (TableViewController.InteractionMode == TableViewInteraction.None)
                {
                    // Clears any accessory a reused cell may still carry.
                    cell.Accessory = UITableViewCellAccessory.None;
                }

                return cell;
            }

            return null;
        }
        #endregion

        #region UITableViewDelegate Methods

        /// <summary>
        /// Tells the delegate that the specified row is now selected.
        /// </summary>
        /// <param name="tableView"></param>
        /// <param name="indexPath"></param>
        public override void RowSelected(UITableView tableView, NSIndexPath indexPath)
        {
            // Multi-selection applies when the table allows multiple selection during editing, or
            // in choice input with Multiple mode. The item is toggled in SelectedItems, and an
            // ObservableCollection<object> is created and stored on the table when none exists.
            // For example, tapping an item already in the list removes it.
            var convertedIndexPath = IndexPathHelper.FromNSIndexPath(indexPath);
            object item = GetItemAt(convertedIndexPath);

            var shouldTriggerRowSelect = TableViewController.InteractionMode == TableViewInteraction.ChoiceInput;

            if ((tableView.Editing && tableView.AllowsMultipleSelectionDuringEditing)
                || (shouldTriggerRowSelect && TableViewController.ChoiceInputMode == ChoiceInputMode.Multiple))
            {
                var selectedItems = tableView.GetPropertyValue<IList>(BindableProperties.SelectedItemsProperty);

                if (selectedItems == null)
                {
                    selectedItems = new ObservableCollection<object>();
                    tableView.SetPropertyValue(BindableProperties.SelectedItemsProperty, selectedItems);
                }

                if (selectedItems != null && item != null)
                {
                    // While SuspendUIUpdates is true, OnCollectionChanged returns immediately. It
                    // is set only during editing but is reset to false after every toggle.
                    if (TableView.Editing)
                    {
                        SuspendUIUpdates = true;
                    }

                    if (!selectedItems.Contains(item))
                    {
                        selectedItems.Add(item);
                    }
                    else
                    {
                        selectedItems.Remove(item);
                    }

                    SuspendUIUpdates = false;
                }
            }

            // SelectedIndex receives the row within its section, not a flat index across sections.
            // The selected command, when present and CanExecute agrees, runs with the item itself.
            tableView.SetPropertyValue(BindableProperties.SelectedIndexProperty, indexPath.Row);
            tableView.SetPropertyValue(BindableProperties.SelectedItemProperty, item);

            var command = tableView.GetPropertyValue<ICommand>(BindableProperties.SelectedCommandProperty);

            if (command != null && command.CanExecute(item))
            {
                command.Execute(item);
            }

            // Choice-input rows are deselected right away so only the accessory shows the choice.
            // Navigation rows outside editing go on to PerformPrimaryAction.
            if (shouldTriggerRowSelect)
            {
                tableView.DeselectRow(indexPath, true);
            }
            else if (!this.parentController.Editing && TableViewController.InteractionMode == TableViewInteraction.Navigation)
            {
                PerformPrimaryAction(tableView, indexPath);
            }
        }

        /// <summary>
        /// Tells the delegate that the specified row is now deselected.
        /// </summary>
        /// <param name="tableView"></param>
        /// <param name="indexPath"></param>
        public override void RowDeselected(UITableView tableView, NSIndexPath indexPath)
        {
            // Rows above -1 are processed. Removal happens only in editing mode with multiple
            // selection enabled, and only when SelectedItems exists and contains the item.
            const int lastIndex = -1;

            int selectedItemIndex = indexPath.Row;

            if (selectedItemIndex > lastIndex)
            {
                object item = GetItemAt(IndexPathHelper.FromNSIndexPath(indexPath));

                if (!tableView.Editing || !tableView.AllowsMultipleSelectionDuringEditing)
                {
                    return;
                }

                var selectedItems = tableView.GetPropertyValue<IList>(BindableProperties.SelectedItemsProperty);

                if (selectedItems == null)
                {
                    return;
                }

                if (item == null)
                {
                    return;
                }

                if (selectedItems.Contains(item))
                {
                    selectedItems.Remove(item);
                }
            }
        }

        /// <summary>
        /// Returns the section indexes titles for a table view.
        /// </summary>
        /// <param name="tableView"></param>
        /// <returns></returns>
        public override string[] SectionIndexTitles(UITableView tableView)
        {
            var tableViewController = TableViewController;

            // The index is shown only when ShowSectionIndex is on and the table is grouped. Every
            // entry of the table's SectionIndexSource is cast to string; without that source, the
            // letters A–Z plus "#" are used.
            if (tableViewController != null && TableViewController.ShowSectionIndex)
            {
                if (HasGroup)
                {
                    var itemsSource = tableView.GetPropertyValue<IEnumerable>(BindableProperties.SectionIndexSourceProperty);
                    var sources = new List<string>();
                    if (itemsSource != null)
                    {
                        foreach (string item in itemsSource)
                        {
                            sources.Add(item);
                        }
                        return sources.ToArray();
                    }

                    return new string[]
                               {
                                "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T",
                                "U", "V", "W", "X", "Y", "Z", "#"
                               };
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the index path that corresponds to a table index entry.
        /// </summary>
        /// <param name="tableView"></param>
        /// <param name="title"></param>
        /// <param name="atIndex"></param>
        /// <returns></returns>
        public override nint SectionFor(UITableView tableView, string title, nint atIndex)
        {
            if (HasGroup)
            {
                // Finds the first group whose title starts with the index letter, ignoring case,
                // and "#" matches the first group whose title does not start with A–Z. Example:
                // the index title "c" jumps to a group titled "Cats". With no match, "#" goes to
                // the last section and a letter returns -1.
                IGroupItem groupItem = GroupItems.FirstOrDefault(o =>
                    {
                        if (title == "#")
                        {
                            return IsNumericIndex(o.Title);
                        }

                        return !string.IsNullOrEmpty(o.Title) && o.Title.Substring(0, 1).ToLowerInvariant() == title.ToLowerInvariant();
                    });

                if (groupItem != null)
                {
                    return GroupItems.IndexOf(groupItem);
                }

                if (title == "#")
                {
                    return GroupItems.Count - 1;
                }
            }

            return -1;
        }

        /// <summary>
        /// A title counts as numeric when its upper-cased first character is not one of the 26
        /// letters. Digits, punctuation and accented letters such as "É" therefore fall under "#",
        /// and null or empty titles do not.
        /// </summary>
        private bool IsNumericIndex(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            string firstChar = text.Substring(0, 1).ToUpperInvariant();

            var values = new[]
                             {
                                 "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T",
                                 "U", "V", "W", "X", "Y", "Z"
                             };

            return !values.Contains(firstChar);
        }

        /// <summary>
        /// Asks the delegate for the title to display in the specified section of the table view.
        /// </summary>
        /// <param name="tableView"></param>
        /// <param name="section"></param>
        /// <returns></returns>
        public override string TitleForHeader(UITableView tableView, nint section)
        {
            // Headers get a title only when ShowGroupHeader is on and the table is grouped; a null
            // group entry gets no title.
            if (TableViewController != null && TableViewController.ShowGroupHeader && HasGroup)
            {
                IGroupItem group = GroupItems[(int)section];

                if (group != null)
                {
                    return group.Title;
                }
            }

            return null;
        }

        /// <summary>
        /// Tells the delegate that the editing of the specified row is about to begin.
        /// </summary>
        /// <param name="tableView"></param>
        /// <param name="indexPath"></param>
        public override void WillBeginEditing(UITableView tableView, NSIndexPath indexPath)
        {
            // When a swipe starts with ToggleEditModeOnCellActions on, the controller enters
            // editing mode. IsShowingEditActions records this so DidEndEditing knows to leave it
            // again.
            if (TableViewController.Appearance.ToggleEditModeOnCellActions)
            {
                TableViewController.IsShowingEditActions = true;
                this.parentController.SetEditing(true, true);
            }
        }

        /// <summary>
        /// Tells the delegate that the editing of the specified row has ended.
        /// </summary>
        /// <param name="tableView"></param>
        /// <param name="indexPath"></param>
        public override void DidEndEditing(UITableView tableView, NSIndexPath indexPath)
        {
            // The flag is cleared before editing mode is turned off. A swipe that did not set it
            // causes no editing change here.
            if (TableViewController.IsShowingEditActions)
            {
                TableViewController.IsShowingEditActions = false;
                if (TableViewController.Appearance.ToggleEditModeOnCellActions)
                {
                    this.parentController.SetEditing(false, true);
                }
            }
        }

        /// <summary>
        /// Asks the delegate for the set of UITableViewRowAction objects to display when the user swipes the row. 
        /// </summary>
        /// <param name="tableView">The UITableView instance.</param>
        /// <param name="indexPath">An NSIndexPath indicating the row that the user has swiped.</param>
        /// <returns>return value is an array of actions. If this method returns nil, the table view will fall back to using the UITableViewCellEditingStyleNone cell editing style.</returns>
        public override UITableViewRowAction[] EditActionsForRow(UITableView tableView, NSIndexPath indexPath)
        {
            // Returns null when no edit actions are configured, the row is -1, or no
            // EditActionCommand is bound. Otherwise each configured action is offered only if the
            // command's CanExecute approves an EditingParameter carrying that action's name as
            // CustomAction.
            if (TableViewController.EditActions.Count == 0 || indexPath.Row == -1)
            {
                return null;
            }

            var actions = new List<UITableViewRowAction>();

            ICommand editActionCommand = tableView.GetPropertyValue<ICommand>(BindableProperties.EditActionCommandProperty);

            object updatingItem = GetItemAt(IndexPathHelper.FromNSIndexPath(indexPath));

            if (editActionCommand != null)
            {
                foreach (UIEditAction editAction in TableViewController.EditActions)
                {
                    Action<UITableViewRowAction, NSIndexPath> handlerSender = null;

                    var editParameter = new EditingParameter
                    {
                        Item = updatingItem,
                        Action = EditAction.CustomAction,
                        RowIndex = indexPath.Row,
                        SectionIndex = indexPath.Section,
                        CustomAction = editAction.Name
                    };

                    if (editActionCommand.CanExecute(editParameter))
                    {
                        // Each offered action gets a handler that captures its own
                        // EditingParameter. When tapped, the command runs with that parameter, and
                        // if the command sets ShouldEndEditing the controller leaves editing mode.
                        editAction.Action = handlerSender ?? (handlerSender = (editActionSender, path) =>
                        {
                            editActionCommand.Execute(editParameter);

                            if (editParameter.ShouldEndEditing)
                            {
                                TableViewController.IsShowingEditActions = false;
                                this.parentController.SetEditing(false, true);
                            }
                        });

                        actions.Add(editAction.GetNativeObject());
                    }
                }

                // At least one offered action marks edit actions as showing. When the command
                // approves none, an empty array is returned rather than null.
                if (actions.Count > 0)
                {
                    TableViewController.IsShowingEditActions = true;
                    if (TableViewController.Appearance.ToggleEditModeOnCellActions)
                    {
                        this.parentController.SetEditing(true, true);
                    }
                }

                return actions.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Asks the delegate if the specified row can be edited.
        /// </summary>
        /// <param name="tableView"></param>
        /// <param name="indexPath"></param>
        /// <returns></returns>
        public override bool CanEditRow(UITableView tableView, NSIndexPath indexPath)
        {
            // Precedence: EditItemCommand decides alone when bound, judged with Action Update in
            // editing mode and Delete otherwise. Next, in editing mode, DeleteItemCommand's
            // CanExecute on the item decides. Last, the AllowEditing flag in EditingOptions.
            // Example: no commands bound and AllowEditing set gives true.
            var updateCommand = tableView.GetPropertyValue<ICommand>(BindableProperties.EditItemCommandProperty);
            var deleteCommand = tableView.GetPropertyValue<ICommand>(BindableProperties.DeleteItemCommandProperty);

            if (updateCommand != null)
            {
                object updatingItem = GetItemAt(IndexPathHelper.FromNSIndexPath(indexPath));

                var editParameter = new EditingParameter
                {
                    Item = updatingItem,
                    Action = EditAction.Delete,
                    RowIndex = indexPath.Row,
                    SectionIndex = indexPath.Section
                };

                if (TableView.Editing)
                {
                    editParameter.Action = EditAction.Update;
                }

                return updateCommand.CanExecute(editParameter);
            }

            if (TableView.Editing && deleteCommand != null)
            {
                object deletingItem = GetItemAt(IndexPathHelper.FromNSIndexPath(indexPath));
                return deleteCommand.CanExecute(deletingItem);
            }

            if ((TableViewController.EditingOptions & EditingOptions.AllowEditing) == EditingOptions.AllowEditing)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Informs the data source to commit the insertion or deletion for the specified item index.
        /// </summary>
        /// <param name="tableView"></param>
        /// <param name="editingStyle"></param>
        /// <param name="indexPath"></param>
        public override void CommitEditingStyle(UITableView tableView, UITableViewCellEditingStyle editingStyle, NSIndexPath indexPath)
        {
            var updateCommand = tableView.GetPropertyValue<ICommand>(BindableProperties.EditItemCommandProperty);

            object updatingItem = GetItemAt(IndexPathHelper.FromNSIndexPath(indexPath));

            var editParameter = new EditingParameter
                                    {
                                        Item = updatingItem,
                                        RowIndex = indexPath.Row,
                                        SectionIndex = indexPath.Section
                                    };

            // Insert runs EditItemCommand with Action Add, or else AddItemCommand with the item.
            // Neither call checks CanExecute first.
            if (editingStyle == UITableViewCellEditingStyle.Insert)
            {
                var addCommand = tableView.GetPropertyValue<ICommand>(BindableProperties.AddItemCommandProperty);

                editParameter.Action = EditAction.Add;
                if (updateCommand != null)
                {
                    updateCommand.Execute(editParameter);
                }
                else if (addCommand != null)
                {
                    addCommand.Execute(updatingItem);
                }
            }
            else if (editingStyle == UITableViewCellEditingStyle.Delete)
            {
                var deleteCommand = tableView.GetPropertyValue<ICommand>(BindableProperties.DeleteItemCommandProperty);

                editParameter.Action = EditAction.Delete;

                // In grouped mode, the deleted item's stored index path is refreshed inside the
                // groups before either command runs.
                if (HasGroup)
                {
                    EnumerableExtensions.UpdateIndexPath(GroupItems, updatingItem);
                }

                // Delete prefers EditItemCommand with Action Delete and falls back to
                // DeleteItemCommand with the item, each used only when its CanExecute agrees.
                if (updateCommand != null && updateCommand.CanExecute(editParameter))
                {
                    updateCommand.Execute(editParameter);
                }
                else if (deleteCommand != null && deleteCommand.CanExecute(updatingItem))
                {
                    deleteCommand.Execute(updatingItem);
                }
            }
        }

        public override bool CanMoveRow(UITableView tableView, NSIndexPath indexPath)
        {
            // Reordering needs the AllowReorder flag and a bound ReorderItemCommand whose
            // CanExecute accepts a Move parameter. That parameter has ProposedRowIndex -1 and
            // carries the row only, without the section.
            bool enabledReorgan = (TableViewController.EditingOptions & EditingOptions.AllowReorder) == EditingOptions.AllowReorder;

            if (enabledReorgan)
            {
                var reorderCommand = tableView.GetPropertyValue<ICommand>(BindableProperties.ReorderItemCommandProperty);

                if (reorderCommand != null)
                {
                    object reorderingItem = GetItemAt(IndexPathHelper.FromNSIndexPath(indexPath));

                    var reorgParameter = new ReorderParameter
                                             {
                                                 Item = reorderingItem,
                                                 RowIndex = indexPath.Row,
                                                 Action = ReorderAction.Move,
                                                 ProposedRowIndex = -1
                                             };

                    return reorderCommand.CanExecute(reorgParameter);
                }
            }

            return false;
        }

        /// <summary>
        /// The command's CanExecute may rewrite ProposedRowIndex. When it approves, that row in
        /// section 0 becomes the target. Example: proposed row 5, and CanExecute sets 3, gives row
        /// 3 in section 0. When it refuses, or no command is bound, UIKit's proposal is kept.
        /// </summary>
        public override NSIndexPath CustomizeMoveTarget(UITableView tableView, NSIndexPath sourceIndexPath, NSIndexPath proposedIndexPath)
        {
            var reorderCommand = tableView.GetPropertyValue<ICommand>(BindableProperties.ReorderItemCommandProperty);

            if (reorderCommand != null)
            {
                object reorderingItem = GetItemAt(IndexPathHelper.FromNSIndexPath(sourceIndexPath));

                var reorgParameter = new ReorderParameter
                {
                    Item = reorderingItem,
                    RowIndex = sourceIndexPath.Row,
                    Action = ReorderAction.Swap,
                    ProposedRowIndex = proposedIndexPath.Row
                };

                if (reorderCommand.CanExecute(reorgParameter))
                {
                    return NSIndexPath.FromRowSection(reorgParameter.ProposedRowIndex, 0);
                }
            }

            return proposedIndexPath;
        }

        /// <summary>
        /// The Reorder command runs with SuspendUIUpdates set. The collection change it causes is
        /// then not replayed as inserts and deletes on a table whose rows UIKit has already moved.
        /// </summary>
        public override void MoveRow(UITableView tableView, NSIndexPath sourceIndexPath, NSIndexPath destinationIndexPath)
        {
            var reorderCommand = tableView.GetPropertyValue<ICommand>(BindableProperties.ReorderItemCommandProperty);
            if (reorderCommand != null)
            {

                object reorderingItem = GetItemAt(IndexPathHelper.FromNSIndexPath(sourceIndexPath));

                var reorgParameter = new ReorderParameter
                                         {
                                             Item = reorderingItem,
                                             RowIndex = sourceIndexPath.Row,
                                             Action = ReorderAction.Reorder,
                                             ProposedRowIndex = destinationIndexPath.Row
                                         };

                SuspendUIUpdates = true;
                reorderCommand.Execute(reorgParameter);
                SuspendUIUpdates = false;
            }
        }
        #endregion

        #region UITableViewDelegate Methods

        /// <summary>
        /// Tells the delegate that a specified cell is about to be displayed.
        /// </summary>
        /// <param name="tableView"></param>
        /// <param name="cell"></param>
        /// <param name="indexPath"></param>
        public override void WillDisplay(UITableView tableView, UITableViewCell cell, NSIndexPath indexPath)
        {
            // Controller-level cell appearance is applied each time a cell is about to appear,
            // including reused cells.
            if (this.parentController is UITableViewController)
            {
                ((UITableViewController)this.parentController).ApplyTableCellAppearance(cell);
            }
        }

        /// <summary>
        /// Tells the delegate that the specified header is about to be displayed.
        /// </summary>
        /// <param name="tableView"></param>
        /// <param name="headerView"></param>
        /// <param name="section"></param>
        public override void WillDisplayHeaderView(UITableView tableView, UIView headerView, nint section)
        {
            // Only the header text colour is applied, and only to UITableViewHeaderFooterView
            // headers when a HeaderTextColor is set.
            if (TableViewController != null && TableViewController.Appearance != null)
            {
                TableViewAppearance appearance = TableViewController.Appearance;

                var header = headerView as UITableViewHeaderFooterView;
                if (header != null)
                {
                    if (header.TextLabel != null)
                    {
                        if (appearance.HeaderTextColor != null)
                        {
                            header.TextLabel.TextColor = appearance.HeaderTextColor;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tells the delegate that the accessory button of the row specified by the index path was tapped.
        /// </summary>
        /// <param name="tableView"></param>
        /// <param name="indexPath"></param>
        public override void AccessoryButtonTapped(UITableView tableView, NSIndexPath indexPath)
        {
            // Accessory taps go through PerformPrimaryAction in accessory mode, which tries the
            // table's Command before any navigation.
            PerformPrimaryAction(tableView, indexPath, true);
        }

        /// <summary>
        /// Asks the delegate for the height to use for a header in a specified section.
        /// </summary>
        /// <param name="tableView"></param>
        /// <param name="section"></param>
        /// <returns></returns>
        public override nfloat GetHeightForHeader(UITableView tableView, nint section)
        {
            // In flat mode -1 is returned, the same value headerHeight keeps when no header view
            // was registered.
            if (HasGroup)
            {
                return headerHeight;
            }

            return -1;
        }

        /// <summary>
        /// Asks the delegate for the height to use for the footer of a specified section.
        /// </summary>
        /// <param name="tableView"></param>
        /// <param name="section"></param>
        /// <returns></returns>
        public override nfloat GetHeightForFooter(UITableView tableView, nint section)
        {
            if (HasGroup)
            {
                return footerHeight;
            }

            return -1;
        }

        /// <summary>
        /// Asks the delegate for the header of the specified section as a view.
        /// </summary>
        /// <param name="tableView"></param>
        /// <param name="section"></param>
        /// <returns></returns>
        public override UIView GetViewForHeader(UITableView tableView, nint section)
        {
            // Header and footer views are produced only in grouped mode with a registered reusable
            // view; otherwise null.
            return GetReusableHeaderFooterView(tableView, "Header", (int)section);
        }

        /// <summary>
        /// Returns a view object to use as the footer of the given section.
        /// </summary>
        /// <param name="tableView"></param>
        /// <param name="section"></param>
        /// <returns></returns>
        public override UIView GetViewForFooter(UITableView tableView, nint section)
        {
            return GetReusableHeaderFooterView(tableView, "Footer", (int)section);
        }

        /// <summary>
        /// Invoked at the end of each Scrolled call that reaches past the content-size checks.
        /// </summary>
        public Action ScrolledAction { get; set; }

        public override void Scrolled(UIScrollView scrollView)
        {
            // Both early returns also skip ScrolledAction. After a reset that shrinks the content
            // below lastContentOffset, neither loading nor ScrolledAction happens until the
            // content grows back.
            CGSize contentSize = scrollView.ContentSize;

            if (contentSize.Height <= 0)
            {
                return;
            }

            if (contentSize.Height < lastContentOffset)
            {
                return;
            }

            var itemsSource = this.ViewModel as ISupportIncrementalLoading;

            // Loads more when the viewport's bottom is within 44 points of the content end.
            // Example: content 1000 high, bounds 600, offset 360 gives 960 > 956, so it loads. The
            // view model must support incremental loading with HasMoreItems, and no request or
            // collection update may be in progress.
            if (scrollView.ContentOffset.Y + scrollView.Bounds.Height > scrollView.ContentSize.Height - 44 &&
                this.ViewModel is ISupportIncrementalLoading && !requestIncrementalLoading && !ignoreUpdateDataSource)
            {
                if (itemsSource != null && itemsSource.EnableIncrementalLoading && itemsSource.HasMoreItems)
                {
                    // The flag is set before LoadDataIncremental, and the content height is
                    // remembered, so further scroll events cannot trigger a second request.
                    requestIncrementalLoading = true;
                    lastContentOffset = scrollView.ContentSize.Height;
                    itemsSource.LoadDataIncremental();
                }
            }

            if (ScrolledAction != null)
            {
                ScrolledAction();
            }
        }

        #endregion

        #region Public Methods

        public virtual UIImage GetImage(UIImageView imageView, object item)
        {
            if (imageLoader == null)
            {
                // The main loader is created on the first call from the binding description and
                // the table controller's image settings, and FormatImageView later reuses it.
                imageLoader = new UIImageLoader(bindingDescription, TableViewController.ImageLoaderSettings, TableViewController.CellImageSettings);
            }

            return imageLoader.GetImage(imageView, item);
        }

        public virtual UIImage GetImage(UIImageView imageView, object item, string imageMemberPath)
        {
            if (subImageLoader == null)
            {
                subImageLoader = new UIImageLoader(bindingDescription.Clone(), TableViewController.ImageLoaderSettings, TableViewController.CellImageSettings);
            }

            // The member path is set on the shared sub-loader on every call and remains in effect
            // until the next call changes it.
            subImageLoader.SetImageMemberPath(imageMemberPath);

            return subImageLoader.GetImage(imageView, item);
        }

        public virtual UIImage GetImage(UIImageView imageView, object item, BindingContext context)
        {
            if (subImageLoader == null)
            {
                subImageLoader = new UIImageLoader(bindingDescription.Clone(), TableViewController.ImageLoaderSettings, TableViewController.CellImageSettings);
            }

            // Loads the image straight from the binding's effective value on the item, bypassing
            // any member path set on the sub-loader.
            return subImageLoader.GetImageFromSource(imageView, context.GetEffectiveValue(item), null);
        }

        public virtual void FormatImageView(UIImageView imageView)
        {
            // Formatting uses the main loader only. Until GetImage(imageView, item) has created
            // it, this call does nothing.
            if (imageLoader != null)
            {
                imageLoader.FormatImageView(imageView);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Hook called by the private ReloadTableView before a full ReloadData when no grouped
        /// insert is pending, with the notifying collection as items. It does nothing here.
        /// </summary>
        protected virtual void ReloadTableView(UITableView tableView, IEnumerable items)
        {
        }

        #endregion

        #region Private Methods

        private string GetCellIdentifier(IndexPath indexPath, object item)
        {
            // The selector receives the index path and item, so different rows can use different
            // registered cells.
            if (TableViewController.CellTemplateSelector != null)
            {
                return TableViewController.CellTemplateSelector.SelectorCallback(indexPath, item);
            }

            return TableViewController.CellIdentifier;
        }

        /// <summary>
        /// Looks up the adapter by the view's exact runtime type and passes it the two-way and
        /// Command bindings for the target name, or null if there are none. A view whose Attach
        /// returns true is cached and never attached again; false leaves it to be tried on the next
        /// binding.
        /// </summary>
        private void AttachItemBindingAdapters(object customView, BindingContext bindingContext, object model)
        {
            var support = this.parentController as ISupportItemBinding;

            if (support != null)
            {
                if (!this.cachedCustomViews.Contains<object>(customView))
                {
                    var controllerBinding = this.parentController as ISupportItemBinding;

                    if (controllerBinding != null)
                    {
                        if (controllerBinding.ItemBindingAdapters.ContainsKey(customView.GetType()))
                        {
                            IItemBindingAdapter adapter = controllerBinding.ItemBindingAdapters[customView.GetType()];

                            List<BindingContext> bindings = null;

                            if (nameBindingsMapping.ContainsKey(bindingContext.TargetName))
                            {
                                bindings = nameBindingsMapping[bindingContext.TargetName];
                            }

                            if (adapter.Attach(customView, this.viewModel, model, bindings))
                            {
                                cachedCustomViews.Add(customView as UIView);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Order of precedence: on an accessory tap, the table's Command runs with
        /// CommandParameter, or with the item when that is null, and stops here if CanExecute
        /// agrees. Otherwise a navigation target comes from the item's NavigateMemberPath or from
        /// the table's DetailNavigationTarget. A NavigationItem's own command runs only when no
        /// target exists.
        /// </summary>
        private void PerformPrimaryAction(UITableView tableView, NSIndexPath indexPath, bool isAccessoryButton = false)
        {
            NavigationTarget navigation = null;
            object item = GetItemAt(IndexPathHelper.FromNSIndexPath(indexPath));
            bool shouldCloneNavigationTarget = false;

            if (isAccessoryButton)
            {
                ICommand command = tableView.GetPropertyValue<ICommand>(BindableProperties.CommandProperty);

                object commandParameter = tableView.GetPropertyValue(BindableProperties.CommandParameterProperty);

                if (command != null)
                {
                    if (commandParameter == null)
                    {
                        commandParameter = item;
                    }

                    if (command.CanExecute(commandParameter))
                    {
                        command.Execute(commandParameter);

                        return;
                    }
                }
            }

            if (!string.IsNullOrEmpty(bindingDescription.NavigateMemberPath))
            {
                navigation = item.GetPropertyPathValue<NavigationTarget>(bindingDescription.NavigateMemberPath);
            }

            if (navigation == null)
            {
                navigation = tableView.GetPropertyValue<NavigationTarget>(BindableProperties.DetailNavigationTargetProperty);
                // The table-wide target is shared across rows, so it is cloned before Data is
                // filled with this row's item.
                shouldCloneNavigationTarget = true;
            }

            if (navigation != null)
            {
                var sourceModel = this.viewModel as INavigable;

                if (shouldCloneNavigationTarget)
                {
                    navigation = navigation.Clone();
                }

                // Data supplied by the target itself is kept; the row's item is used only when
                // Data is null.
                if (navigation.Parameter.Data == null)
                {
                    navigation.Parameter.Data = item;
                }

                if (sourceModel != null)
                {
                    sourceModel.NavigationService.Navigate(navigation);
                }

                if (TableViewController.DeselectRowOnNavigate)
                {
                    tableView.DeselectRow(indexPath, true);
                }

                // In a popover belonging to a split view controller, the popover is dismissed once
                // navigation has been requested.
                if (this.parentController.View.IsInPopover())
                {
                    if (this.parentController.ParentViewController is UINavigationController)
                    {
                        var parentViewControllerAsSplitViewController = this.parentController.ParentViewController.GetPropertyValue(UIProperties.SplitViewControllerProperty) as UISplitViewController;

                        if (parentViewControllerAsSplitViewController != null)
                        {
                            var splitViewControllerDelegate = parentViewControllerAsSplitViewController.Delegate as SplitViewControllerDelegate;
                            if (splitViewControllerDelegate != null && splitViewControllerDelegate.PopoverController != null)
                            {
                                splitViewControllerDelegate.PopoverController.Dismiss(true);
                            }
                        }
                    }
                }
            }
            else if (item is NavigationItem)
            {
                var navItem = item as NavigationItem;

                // Runs the navigation item's command with the item without consulting CanExecute.
                if (navItem.Command != null)
                {
                    navItem.Command.Execute(item);
                }

                if (TableViewController.DeselectRowOnNavigate)
                {
                    tableView.DeselectRow(indexPath, true);
                }
            }
        }

        private UIView GetReusableHeaderFooterView(UITableView tableView, string reusableViewKind, int section)
        {
            if (HasGroup)
            {
                // The reuse identifier is the kind ("Header" or "Footer") followed by the cell
                // identifier. Null is returned when no such view is registered.
                UITableViewHeaderFooterView view = tableView.DequeueReusableHeaderFooterView(new NSString(reusableViewKind + TableViewController.CellIdentifier));

                if (view == null)
                {
                    return null;
                }

                // Footers receive the group title too, whenever ShowGroupHeader is on.
                string title = null;
                IGroupItem group = null;
                if (TableViewController != null && TableViewController.ShowGroupHeader && HasGroup)
                {
                    group = GroupItems[section];

                    if (group != null)
                    {
                        title = group.Title;
                    }
                }

                // The title goes to a label named "TextLabel", or to the view's only subview if
                // that is a UILabel.
                var textLabel = view.FindName<UILabel>("TextLabel");
                if (textLabel == null && view.Subviews.Count() == 1 && view.Subviews[0] is UILabel)
                {
                    textLabel = view.Subviews[0] as UILabel;
                }

                if (textLabel != null)
                {
                    textLabel.Text = title;
                }

                if (bindingDescription.GroupBindings.Count > 0)
                {
                    object customView;
                    // Group bindings follow the same rules as item bindings in PerformItemBinding,
                    // with the group object taking the place of the item, including "{Item}" for
                    // view-model bindings.
                    foreach (BindingContext bindingContext in bindingDescription.GroupBindings)
                    {
                        customView = view.FindName(bindingContext.TargetName);
                        if (customView == null && bindingContext.TargetName == "TextLabel")
                        {
                            customView = view.FindName<UILabel>("TextLabel");
                        }

                        if (customView != null)
                        {
                            object bindingSource = group;
                            object value = null;

                            if (bindingContext is ViewModelBindingContext)
                            {
                                bindingSource = this.viewModel;

                                if (bindingContext.Binding.Path == "{Item}")
                                {
                                    value = group;
                                }
                            }

                            if (value == null)
                            {
                                value = bindingContext.GetEffectiveValue(bindingSource);
                            }

                            AttachItemBindingAdapters(customView, bindingContext, bindingSource);

                            customView.SetPropertyValue(bindingContext.Property, value);
                        }
                    }
                }

                return view;
            }

            return null;
        }

        private bool IsMasterViewController()
        {
            // Only meaningful inside a split view. It asks the master-detail controller whether
            // this controller's runtime type is its master type.
            if (IsInSplitViewController)
            {
                masterDetailViewController = masterDetailViewController ??
                    ViewController.GetSplitViewControllerInPopover() as IMasterDetailViewController;

                if (masterDetailViewController != null)
                {
                    return masterDetailViewController.IsMasterViewControllerOfType(ViewController.GetType());
                }
            }

            return false;
        }

        /// <summary>
        /// Reloads everything when itemsToReload is null, otherwise just those rows. The selected
        /// item is captured first and reselected afterwards, except when binding is inactive,
        /// itemToBeRefreshed is pending, or the caller passed false.
        /// </summary>
        private void ReloadTableView(UITableView tableView, NSIndexPath[] itemsToReload = null, bool autoPersistSelectedRow = true, UITableViewRowAnimation animation = UITableViewRowAnimation.Fade)
        {
            Action completionHandler = null;

            var indexPathForSelectedRow = tableView.IndexPathForSelectedRow;
            object selectedItem = null;

            if (!IsActive || itemToBeRefreshed != null)
            {
                autoPersistSelectedRow = false;
            }

            if (indexPathForSelectedRow != null)
            {
                if (autoPersistSelectedRow)
                {
                    selectedItem = GetItemAt(IndexPathHelper.FromNSIndexPath(indexPathForSelectedRow));
                }
            }

            // Skips grouped reloads of an off-window table while an earlier row reload's clearing
            // callback is still pending.
            if (isReloadingRows && HasGroup && tableView.Window == null)
            {
                return;
            }

            if (itemsToReload == null)
            {
                // The virtual hook runs only for reloads not caused by a pending grouped insert.
                if (insertedItems == null)
                {
                    ReloadTableView(tableView, collectionChanged as IEnumerable);
                }

                tableView.ReloadData();

                // A pending grouped insert on an off-window table remembers its first item as
                // itemToBeRefreshed and reloads that row without animation. The pending insert is
                // cleared in every case, and selection restoring is skipped by returning.
                if (insertedItems != null)
                {
                    if (tableView.Window == null)
                    {
                        itemToBeRefreshed = insertedItems[0];

                        var indexPath = IndexPathHelper.FromIndexPath(GetItemIndex(itemToBeRefreshed));
                        ReloadTableView(tableView, new[] { indexPath }, true, UITableViewRowAnimation.None);
                    }

                    insertedItems = null;
                    return;
                }
            }
            else
            {
                tableView.ReloadRows(itemsToReload, animation);

                // Off-window row reloads outside editing set isReloadingRows until a callback
                // scheduled with RunOnUIThread(300, …) resets it.
                if (!tableView.Editing && tableView.Window == null)
                {
                    isReloadingRows = true;

                    tableView.RunOnUIThread(300, completionHandler ?? (completionHandler = () => isReloadingRows = false));
                }

                // In a split view controller, auto select the refreshed row.
                if (this.parentController.IsInSplitViewController() && itemsToReload.Length == 1 && TableViewController.InteractionMode == TableViewInteraction.Navigation)
                {
                    // Selection is applied only when the refreshed row's cell currently exists;
                    // CellAt gives null for rows not on screen.
                    var cell = tableView.CellAt(itemsToReload[0]);
                    if (cell != null)
                    {
                        tableView.SelectRow(itemsToReload[0], false, UITableViewScrollPosition.None);
                        cell.SetSelected(true, false);
                    }
                }
            }

            // Restores the previously selected item at its possibly new position and records it as
            // itemToBeRefreshed.
            if (selectedItem != null)
            {
                SelectRow(tableView, selectedItem);

                itemToBeRefreshed = selectedItem;
            }
        }

        private void SelectRow(UITableView tableView, object item, bool autoScroll = true)
        {
            var itemIndex = GetItemIndex(item);

            if (itemIndex != null)
            {
                // Selects without animation and then, when autoScroll is set, scrolls to the
                // nearest selected row with animation.
                tableView.SelectRow(IndexPathHelper.FromIndexPath(itemIndex), false, UITableViewScrollPosition.None);

                if (autoScroll)
                {
                    tableView.ScrollToNearestSelected(UITableViewScrollPosition.None, true);
                }
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the PropertyChanged of the ViewModel and executes data binding internally.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event's arguments.</param>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each property name is tested separately, so one notification can run several
            // branches. A new items collection is resubscribed and fully reloaded through
            // OnItemsChanged.
            if (e.PropertyName == bindingDescription.ItemsMemberPath)
            {
                var oldItems = collectionItems;
                IEnumerable newItems = viewModel.GetPropertyPathValue<IEnumerable>(bindingDescription.ItemsMemberPath);

                OnItemsChanged(oldItems, newItems);
            }

            if (HasGroup)
            {
                // "GroupItems" rebuilds the group snapshot, and also reloads the table right after
                // the items collection was replaced.
                if (e.PropertyName == "GroupItems")
                {
                    RefreshGroupItems(reloadGroupsOnRefresh);

                    reloadGroupsOnRefresh = false;
                }
            }

            // "ReloadDataSource" forces a full reload, then reselects any pending
            // itemToBeRefreshed and clears it.
            if (e.PropertyName == "ReloadDataSource" && IsActive)
            {
                ReloadTableView(TableView);

                if (this.itemToBeRefreshed != null)
                {
                    SelectRow(TableView, this.itemToBeRefreshed);
                }

                this.itemToBeRefreshed = null;
            }

            // At the start of a batch, the list's current order is copied into replacedItems so
            // later Remove notifications can be mapped to the rows the table still shows. This
            // happens only for IList collections.
            if (e.PropertyName == "IsBatchUpdating" && IsActive && collectionChanged != null && collectionChanged is IList)
            {
                bool isBatch = TableView.GetPropertyValue<bool>(BindableProperties.IsBatchUpdatingProperty);

                if (isBatch)
                {
                    replacedItems = new object[((IList)collectionChanged).Count];
                    ((IList)collectionChanged).CopyTo(replacedItems, 0);
                }
            }

            // Reacts only to loads started by Scrolled. The view model is known to support
            // incremental loading here, because that is the only case in which
            // requestIncrementalLoading is set.
            if (e.PropertyName == "IsDataLoading" && requestIncrementalLoading)
            {
                var itemsSource = ViewModel as ISupportIncrementalLoading;

                if (itemsSource.IsDataLoading)
                {
                    // The footer indicator is created once with full width and a height of 44 and
                    // reused by later loads.
                    if (TableViewController.LoadingIndicatorView == null)
                    {
                        TableViewController.LoadingIndicatorView =
                            new UIActivityIndicatorView(UIActivityIndicatorViewStyle.Gray)
                                {
                                    HidesWhenStopped = true,
                                    Frame = new CGRect(0, 0, TableView.Bounds.Width, 44),
                                    AutoresizingMask = UIViewAutoresizing.FlexibleWidth
                                };
                    }

                    if (TableViewController.LoadingIndicatorView is UIActivityIndicatorView)
                    {
                        ((UIActivityIndicatorView)TableViewController.LoadingIndicatorView).StartAnimating();
                    }

                    TableView.TableFooterView = TableViewController.LoadingIndicatorView;
                }
                else
                {
                    if (TableViewController.LoadingIndicatorView is UIActivityIndicatorView)
                    {
                        ((UIActivityIndicatorView)TableViewController.LoadingIndicatorView).StopAnimating();
                    }

                    // When loading ends, the indicator stops, the footer is removed, and the
                    // request flag is cleared so the next scroll can load again.
                    TableView.TableFooterView = null;

                    requestIncrementalLoading = false;
                }
            }
        }

        internal void EndBatchUpdates()
        {
            // Flat mode inserts the cached batch items at their current positions in section 0
            // with one InsertRows call. Grouped mode discards the cache without inserting
            // anything.
            if (!HasGroup)
            {
                var indexPaths = new List<int>();
                foreach (var item in insertedItemsCache)
                {
                    var indexPath = IndexPathHelper.FromIndexPath(GetItemIndex(item));
                    indexPaths.Add(indexPath.Row);
                }
                TableView.InsertRows(indexPaths.Select(i => NSIndexPath.FromRowSection(i, 0)).ToArray(), UITableViewRowAnimation.Automatic);
            }

            insertedItemsCache.Clear();
            replacedItems = null;
        }

        private void RefreshGroupItems(bool reloadData = false)
        {
            // The view model must implement IGroupedSource. Only IGroupItem elements are kept, and
            // a null GroupItems leaves the previous snapshot in place.
            var source = this.viewModel as IGroupedSource;

            if (source != null)
            {
                IEnumerable items = source.GroupItems;

                if (items != null)
                {
                    groupedItems = items.OfType<IGroupItem>().ToList();
                }

                if (reloadData)
                {
                    ReloadTableView(TableView, null, false);
                }

                hasGroupsCache = items != null;

                // After a successful refresh, every grouped item is stamped with its new position.
                if (hasGroupsCache.Value)
                {
                    UpdateIndexPath();
                }
            }
        }

        private void OnItemsChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            // Moves the CollectionChanged handler from the old to the new collection, so only the
            // current one is observed.
            if (oldItems != null && oldItems is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)oldItems).CollectionChanged -= OnCollectionChanged;
            }

            if (newItems != null && newItems is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)newItems).CollectionChanged += OnCollectionChanged;
            }

            collectionChanged = newItems as INotifyCollectionChanged;
            collectionItems = newItems;

            // The new collection is fully reloaded without restoring the selection. In grouped
            // mode the next "GroupItems" change is flagged to reload again after the groups are
            // rebuilt.
            ReloadTableView(TableView, null, false);

            if (HasGroup)
            {
                reloadGroupsOnRefresh = true;
            }
        }

        private void OnViewModelDataChanged(object sender, DataChangedEventArgs e)
        {
            IndexPath indexPath = GetItemIndex(e.Item);

            if (!IsActive)
            {
                return;
            }

            // In grouped mode the changed item is only recorded for the next full reload. In flat
            // mode its row is reloaded unless the item was repositioned, with the selection kept
            // outside editing and no animation inside a split view.
            if (EnableGrouping && HasGroup)
            {
                this.insertedItems = new object[] { e.Item };
            }
            else if (!e.IsRepositioned)
            {
                NSIndexPath pathToUpdate = IndexPathHelper.FromIndexPath(indexPath);

                ReloadTableView(TableView, new[] { pathToUpdate }, !this.parentController.Editing,
                    this.parentController.IsInSplitViewController() ? UITableViewRowAnimation.None : UITableViewRowAnimation.Fade);
            }
        }

        /// <summary>
        /// Handles the CollectionChanged event of the CollectionChanged of the collection and executes item binding internally.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event's arguments.</param>
        protected virtual void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Suspended updates and inactive binding both ignore the notification entirely, so the
            // table can fall out of step until a later reload.
            if (SuspendUIUpdates)
            {
                return;
            }

            if (!IsActive)
            {
                return;
            }

            ServiceProvider.GetService<IViewService>().RunOnUIThread(() =>
            {
                UITableView tableView = TableView;

                // Animation comes from the appearance settings. updateRowData is true during a
                // batch: adds are then only cached for EndBatchUpdates.
                UITableViewRowAnimation updateRowAnimation = TableViewController.Appearance.UpdateRowAnimation;

                bool updateRowData = tableView.GetPropertyValue<bool>(BindableProperties.IsBatchUpdatingProperty);

                ignoreUpdateDataSource = true;

                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    var indexPaths = new List<NSIndexPath>();

                    foreach (object item in e.NewItems)
                    {
                        // Positions are computed after the collection has changed, so they are the
                        // rows the new items now occupy.
                        IndexPath indexPath = GetItemIndex(item);

                        if (updateRowData)
                        {
                            insertedItemsCache.Add(item);
                        }

                        indexPaths.Add(IndexPathHelper.FromIndexPath(indexPath));
                    }

                    if (updateRowData == false)
                    {
                        tableView.BeginUpdates();

                        // In grouped mode, a new item at row 0 whose section now has exactly one
                        // row is treated as a new group, and its section is inserted as well.
                        // Example: adding the first item of group "Z" inserts section Z and row 0
                        // in it.
                        if (HasGroup)
                        {
                            foreach (NSIndexPath indexPath in indexPaths)
                            {
                                if (indexPath.Row == 0)
                                {
                                    if (tableView.Source.RowsInSection(tableView, indexPath.Section) == 1)
                                    {
                                        tableView.InsertSections(NSIndexSet.FromIndex(indexPath.Section), updateRowAnimation);
                                    }
                                }
                            }
                        }

                        tableView.InsertRows(indexPaths.ToArray(), updateRowAnimation);
                        tableView.EndUpdates();
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    // Reset reloads everything without restoring the selection.
                    ReloadTableView(tableView, null, false);
                }
                else if (e.Action == NotifyCollectionChangedAction.Move)
                {
                    // Grouped moves reload everything. Flat moves insert rows at the new positions
                    // and delete consecutive rows from OldStartingIndex in one update block.
                    // Example: moving one item from 2 to 5 inserts row 5 and deletes row 2.
                    if (HasGroup)
                    {
                        ReloadTableView(tableView, null, false);
                    }
                    else
                    {
                        var newIndexPaths = new List<NSIndexPath>();
                        var oldIndexPaths = new List<NSIndexPath>();

                        int oldMovedToIndex = e.OldStartingIndex;

                        foreach (object item in e.NewItems)
                        {
                            newIndexPaths.Add(IndexPathHelper.FromIndexPath(GetItemIndex(item)));
                        }

                        foreach (object item in e.OldItems)
                        {
                            oldIndexPaths.Add(NSIndexPath.FromRowSection(oldMovedToIndex, 0));
                            ++oldMovedToIndex;
                        }

                        tableView.BeginUpdates();
                        tableView.InsertRows(newIndexPaths.ToArray(), updateRowAnimation);
                        tableView.DeleteRows(oldIndexPaths.ToArray(), updateRowAnimation);
                        tableView.EndUpdates();
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    var removedItems = new List<NSIndexPath>();

                    // Grouped removals use the index path stamped on each item before the change.
                    // When that path reports IsLastItem, the whole section is deleted instead of
                    // the row; an item without a stored path triggers a full reload.
                    if (HasGroup)
                    {
                        foreach (object item in e.OldItems)
                        {
                            IndexPath indexPath = GroupItems.GetIndexPath(item);

                            if (indexPath != null)
                            {
                                NSIndexPath path = IndexPathHelper.FromIndexPath(indexPath);
                                if (indexPath.IsLastItem)
                                {
                                    tableView.DeleteSections(NSIndexSet.FromIndex(path.Section), updateRowAnimation);
                                }
                                else
                                {
                                    removedItems.Add(path);
                                }
                            }
                            else
                            {
                                ReloadTableView(tableView, null, false);
                            }
                        }
                    }
                    else
                    {
                        // Flat removals delete consecutive rows from OldStartingIndex. During a
                        // batch the start is found in the pre-batch snapshot, because rows added
                        // in the batch are not yet in the table. Example: snapshot [A,B,C], D
                        // inserted at 0, then B removed (old index 2) deletes row 1.
                        int startingIndex = e.OldStartingIndex;

                        if (updateRowData && replacedItems != null)
                        {
                            startingIndex = replacedItems.IndexOf(e.OldItems[0]);
                        }

                        foreach (object item in e.OldItems)
                        {
                            removedItems.Add(NSIndexPath.FromRowSection(startingIndex, 0));
                            ++startingIndex;
                        }
                    }

                    if (removedItems.Count > 0)
                    {
                        tableView.DeleteRows(removedItems.ToArray(), updateRowAnimation);
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Replace)
                {
                    // Replace reloads the rows now holding the new items, without restoring the
                    // selection.
                    var itemsToRefresh = new List<NSIndexPath>();

                    foreach (object item in e.NewItems)
                    {
                        itemsToRefresh.Add(IndexPathHelper.FromIndexPath(GetItemIndex(item)));
                    }

                    ReloadTableView(tableView, itemsToRefresh.ToArray(), false);
                }
                else
                {
                    // Any other action falls back to a full reload.
                    ReloadTableView(tableView, null, false);
                }

                ignoreUpdateDataSource = false;

            });

            // Restamps grouped index paths after each handled notification. This runs after
            // RunOnUIThread has been called for the table update.
            if (HasGroup)
            {
                UpdateIndexPath();
            }
        }

        /// <summary>
        /// Restamps just one item's stored index path within the groups, only in grouped mode and
        /// for a non-null item.
        /// </summary>
        private void UpdateIndexPath(object item)
        {
            if (HasGroup)
            {
                if (item != null)
                {
                    EnumerableExtensions.UpdateIndexPath(GroupItems, item);
                }
            }
        }

        /// <summary>
        /// Stores {row, section, group size} under "IndexPath" in each grouped item's property bag.
        /// Example: the second item of a three-item group in section 1 gets {1, 1, 3}.
        /// </summary>
        private void UpdateIndexPath()
        {
            if (HasGroup)
            {
                int section = 0;

                foreach (IGroupItem group in GroupItems)
                {
                    int row = 0;
                    foreach (object item in group.Items)
                    {
                        ManagedPropertyBag.SetValue(item, "IndexPath", new[] { row, section, group.Items.Count });
                        row++;
                    }

                    ++section;
                }
            }
        }

        /// <summary>
        /// Gets the item at the specified index path.
        /// </summary>
        /// <param name="indexPath">The index path.</param>
        public virtual object GetItemAt(IndexPath indexPath)
        {
            // In grouped mode a row beyond the group's count, or a null group, returns null.
            if (HasGroup)
            {
                var group = GroupItems[indexPath.Section];

                if (group != null && group.Items.Count > indexPath.Row)
                {
                    return group.Items[indexPath.Row];
                }
            }
            else if (collectionItems != null)
            {
                // Lists are indexed directly. Other enumerables are walked up to the row, giving
                // null past the end.
                if (collectionItems is IList)
                {
                    return ((IList)collectionItems)[indexPath.Row];
                }

                if (collectionItems is IEnumerable)
                {
                    IEnumerable<object> items = collectionItems.OfType<object>();

                    if (items != null)
                    {
                        return items.ElementAtOrDefault(indexPath.Row);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// When implemented by a class, gets the IndexPath of the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public virtual IndexPath GetItemIndex(object item)
        {
            // In grouped mode items are matched by reference, scanning section by section, and
            // null is returned when no match exists. In flat mode the list's IndexOf decides, and
            // its -1 for a missing item is passed on to IndexPath.FromIndex.
            if (HasGroup)
            {
                int section = 0;

                foreach (IGroupItem group in GroupItems)
                {
                    int row = 0;
                    foreach (object i in group.Items)
                    {
                        if (i == item)
                        {
                            return IndexPath.FromRowSection(row, section);
                        }

                        ++row;
                    }

                    ++section;
                }
            }
            else if (collectionItems != null)
            {
                return IndexPath.FromIndex(((IList)this.collectionItems).IndexOf(item));
            }

            return null;
        }

        /// <summary>
        /// Sets the items source of this data source.
        /// </summary>
        public virtual void SetItems(IEnumerable items)
        {
            // Takes the same path as a change of the items property: the handler moves to the new
            // collection and the table is fully reloaded.
            OnItemsChanged(collectionItems, items);
        }
        #endregion
    }
}
