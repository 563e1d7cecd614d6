/*
 * Hosts a table view bound to a view model of type TViewModel and manages its whole life cycle.
 * ViewDidLoad runs a fixed sequence: make sure the view model exists, try root navigation, collect
 * bindings from attributes and InitializeBindings, build the view (table, optional custom root,
 * blur, search bar), register named views and apply appearance, register bindings, and finally
 * choose and attach a table source. The view model's PropertyChanged events drive the refresh
 * control and the empty-list watermark. Editing mode saves the selected row and restores it
 * afterwards. ViewWillDisappear decides whether the controller is leaving for good and sets
 * IsDisposing, and ViewDidDisappear then carries out that disposal.
 */
namespace Intersoft.Crosslight.iOS
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Reflection;
	using System.Windows.Input;

	using CoreGraphics;
	using Foundation;
	using UIKit;

	public class UITableViewController<TViewModel> 
		: UITableViewController, ITableViewController, INavigationContext, IViewContext, ISupportViewModel, IViewNotification, IViewModelInitializer, IServiceAccessor, ISupportItemBinding, ISupportVisualEffect
		where TViewModel : class, IViewModel
	{
		#region Fields

		/// <summary>
		/// Backing field for ViewModel. It is set by the view-model constructor or SetViewModel, or
		/// created lazily by EnsureViewModel, and OnViewDismissed clears it once the controller is
		/// disposed.
		/// </summary>
		private TViewModel viewModel;
		/// <summary>
		/// Binding contexts collected during ViewDidLoad and handed to BindingManager in
		/// RegisterBindings. Created lazily through BindingContexts, and reset to null by Dispose.
		/// </summary>
		private List<BindingContext> bindingContexts;
		/// <summary>
		/// One-off property assignments (target name, property, value) that ProcessPropertySets
		/// applies once and does not track afterwards.
		/// </summary>
		private List<BindingDefinition> bindingDefinitions;
		/// <summary>
		/// Adapters keyed by view type. RegisterItemBindingAdapter replaces an existing entry for
		/// the same type instead of adding a duplicate.
		/// </summary>
		private Dictionary<Type, IItemBindingAdapter> itemBindingAdapters;
		/// <summary>
		/// Maps a name to a view. ValueForKey checks this map before falling back to the base
		/// key-value lookup.
		/// </summary>
		private Dictionary<string, NSObject> registeredViews;
		private UISearchBar searchBar;
		private UISearchDisplayController searchController;
		private UITableView tableView;
		/// <summary>
		/// Source for the search results table. FilteredTableSource builds it on first access when
		/// searching is allowed.
		/// </summary>
		private UITableViewSource filteredTableSource;
		/// <summary>
		/// Set at the end of Dispose(true). It stops the ViewModel getter from recreating a model,
		/// makes ViewDidLoad do nothing, and makes a second Dispose return early.
		/// </summary>
		private bool disposed;
		/// <summary>
		/// Becomes true after the first ViewWillAppear, so the search bar is scrolled out of sight
		/// only once.
		/// </summary>
		private bool searchHidden;
		private object data;
		/// <summary>
		/// Selection captured when editing begins, so SetEditing can restore the row, or a nearby
		/// valid row, when editing ends.
		/// </summary>
		private NSIndexPath selectedIndexPathBeforeEditing;
		/// <summary>
		/// Row that ViewWillAppear deselected. It is kept so that a cancelled interactive
		/// transition can select it again; ViewDidAppear clears it.
		/// </summary>
		private NSIndexPath selectedIndexPath;
		private object selectedItemBeforeEditing;
		private TableViewAppearance appearance;
		private TableSourceMode tableSourceMode;
		/// <summary>
		/// Last toolbar request (hidden, animated) made by a caller rather than replayed
		/// internally. ViewWillAppear applies it again each time the view appears.
		/// </summary>
		private Tuple<bool, bool> toolbarHiddenChangedEventArgs;
		private UIView watermarkView;
		/// <summary>
		/// Master-detail parent, looked up lazily in ViewWillDisappear and used by
		/// FlagAutoCloseDetail and ViewDidDisappear.
		/// </summary>
		private IMasterDetailViewController master;
		/// <summary>
		/// Set by FlagAutoCloseDetail when the master asks for it. ViewDidDisappear then puts a
		/// fresh detail controller in place.
		/// </summary>
		private bool closeDetailOnBackNavigation;
		private List<UIEditAction> editActions;
		/// <summary>
		/// Header height constraint created by OnViewCreated, kept so WillRotate can recompute the
		/// header height.
		/// </summary>
		private NSLayoutConstraint headerViewHeightConstraint;
		/// <summary>
		/// Navigation bar hidden state, recorded once in ViewDidAppear. It stays null until then,
		/// and while null the bar-restoring branches are skipped.
		/// </summary>
		private bool? navigationBarHiddenInitially;
		/// <summary>
		/// Toolbar visibility as it was before this controller first changed it. ViewWillDisappear
		/// restores it when the controller stays in place.
		/// </summary>
		private bool? toolbarHiddenOriginal;
		/// <summary>
		/// Default custom-cell template that instantiates XLTableViewCell. CellTemplate returns it
		/// only for TableViewCellStyle.Custom.
		/// </summary>
		private readonly UIViewTemplate cellViewTemplate = new UIViewTemplate(typeof(XLTableViewCell));

		#endregion

		#region Constructors

		public UITableViewController ()
			: base ()
		{
		}
		
		public UITableViewController (IntPtr handle)
			: base (handle)
		{
		}
		
		/// <summary>
		/// Marks the controller as nib-loaded so that InitializeView keeps the nib's table instead
		/// of creating a new one.
		/// </summary>
		public UITableViewController (string nibName, NSBundle bundle)
			: base (nibName, bundle)
		{
			LoadedFromNib = true;
		}
		
		public UITableViewController (TViewModel viewModel)
			: this ()
		{
			// The supplied model is used as is. initializeEvents: true subscribes to its
			// PropertyChanged; if it is null, EnsureViewModel creates one and subscribes anyway.
			this.viewModel = viewModel;
			EnsureViewModel (initializeEvents: true);
		}
		
		#endregion

		#region Events

		public event EventHandler<DismissViewEventArgs> ViewDismissed;

		#endregion

		#region Public Properties

		protected bool LoadedFromNib { get; set; }

		protected internal bool IsDisposing { get; set; }

		/// <summary>
		/// Reading ViewModel creates the model on demand through CreateViewModel, but only before
		/// disposal. After disposal it returns whatever the field holds, which is null once
		/// OnViewDismissed has run.
		/// </summary>
		public TViewModel ViewModel
		{
			get
			{
				if (!disposed)
					EnsureViewModel ();
				return viewModel;
			}
		}

		public virtual bool EnableBlurEffect
		{
			get { return false; }
		}

		public virtual UIBlurEffectStyle BlurEffectStyle
		{
			get { return UIBlurEffectStyle.Light; }
		}

		/// <summary>
		/// Created empty on first access, so callers can add actions without checking for null.
		/// </summary>
		public virtual List<UIEditAction> EditActions
		{
			get
			{
				if (editActions == null)
					editActions = new List<UIEditAction>();
				return editActions;
			}
		}

		public virtual UITableViewStyle TableViewStyle
		{
			get { return UITableViewStyle.Plain; }
		}

		public virtual bool ShowSectionIndex
		{
			get { return false; }
		}
		
		public virtual bool ShowGroupHeader
		{
			get { return false; }
		}

		/// <summary>
		/// Only the explicit ITableViewController implementation can write this, so it reflects
		/// what the table source reports.
		/// </summary>
		public virtual bool IsShowingEditActions { get; private set; }

		public virtual TableViewCellStyle CellStyle
		{
			get { return TableViewCellStyle.Default; }
		}

		public virtual ImageSettings CellImageSettings
		{
			get { return null; }
		}

		public virtual BasicImageLoaderSettings ImageLoaderSettings
		{
			get { return null; }
		}

		/// <summary>
		/// Reuse identifier for cells. It is also the base for section view identifiers, e.g. the
		/// default gives "HeaderTableCell" and "FooterTableCell".
		/// </summary>
		public virtual string CellIdentifier
		{
			get { return "TableCell"; }
		}

		public UIViewTemplateSelector CellTemplateSelector { get; set; }

		public virtual TableViewInteraction InteractionMode
		{
			get { return TableViewInteraction.Standard; }
		}
		
		public virtual ChoiceInputMode ChoiceInputMode
		{
			get { return ChoiceInputMode.Single; }
		}

		public virtual EditingOptions EditingOptions
		{
			get { return EditingOptions.Default; }
		}

		public virtual bool DeselectRowOnNavigate
		{
			get { return false; }
		}

		public virtual UIView LoadingIndicatorView { get; set; }

		public virtual UITableViewSource TableSource { get; set; }

		/// <summary>
		/// When searching is off, returns whatever was assigned, possibly null. Otherwise it builds
		/// the source once and caches it. The item binding is cloned so the main table's descriptor
		/// keeps its path while the clone reads "FilterItems", and the source type follows the main
		/// TableSource (dynamic-height or observable). It is bound to the search results table,
		/// starts with grouping off and IsActive false.
		/// </summary>
		public virtual UITableViewSource FilteredTableSource
		{
			get
			{
				if (!this.AllowSearching)
					return this.filteredTableSource;
				if (filteredTableSource != null)
					return filteredTableSource;
				ItemBindingDescription descriptor = this.GetItemBinding();
				UITableView filteredTableView = this.SearchDisplayController.SearchResultsTableView;
				ObservableTableSource tableSource = null;
				if (descriptor != null)
					descriptor = descriptor.Clone();
				descriptor.ItemsMemberPath = "FilterItems";
				if (this.TableSource is DynamicHeightTableSource)
					tableSource = new DynamicHeightTableSource(this, descriptor, this.ViewModel, filteredTableView);
				else
					tableSource = new ObservableTableSource(this, descriptor, this.ViewModel, filteredTableView);
				tableSource.EnableGrouping = false;
				tableSource.IsActive = false;
				// On iOS 8 the results table self-sizes: RowHeight -1 is the value of
				// UITableView.AutomaticDimension, and 44 serves as the estimate.
				if (this.IsOS8())
				{
					filteredTableView.EstimatedRowHeight = 44;
					filteredTableView.RowHeight = -1;
				}
				this.filteredTableSource = tableSource;
				return this.filteredTableSource;
			}
			// Dispose sets this to null through this setter. The next read then rebuilds the
			// source if searching is still allowed.
			set
			{
				if (this.filteredTableSource != value)
					this.filteredTableSource = value;
			}
		}

		public virtual UIViewTemplate SectionHeaderTemplate
		{
			get { return null; }
		}

		public virtual UIViewTemplate SectionFooterTemplate
		{
			get { return null; }
		}

		public virtual UIViewTemplate HeaderViewTemplate
		{
			get { return null; }
		}

		public virtual UIViewTemplate FooterViewTemplate
		{
			get { return null; }
		}

		/// <summary>
		/// Returns the built-in template only for the Custom cell style. Other styles return null
		/// and use the table source's own cells.
		/// </summary>
		public virtual UIViewTemplate CellTemplate
		{
			get
			{
				if (this.CellStyle == TableViewCellStyle.Custom)
					return cellViewTemplate;
				return null;
			}
		}

		public virtual bool AllowSearching
		{
			get { return false; }
		}

		public virtual bool UseCustomRootView
		{
			get { return false; }
		}

		public virtual bool HideSearchBarInitially
		{
			get { return false; }
		}

		public virtual string[] SearchScopes
		{
			get { return null; }
		}

		public virtual bool EnableAsyncSearching
		{
			// True only when the view model implements IFilteredSource and turns on async
			// filtering.
			get { return ViewModel is IFilteredSource && ((IFilteredSource)ViewModel).EnableAsyncFilter; }
		}

		public virtual UISearchBar SearchBar 
		{
			get { return searchBar; }
		}

		public virtual TableViewAppearance Appearance
		{
			get
			{
				if (appearance == null)
					appearance = new TableViewAppearance();
				return appearance;
			}
			internal set { appearance = value; }
		}

		/// <summary>
		/// When searching is allowed, returns the controller InitializeView stored, which is null
		/// before the view loads. Otherwise it defers to the base property.
		/// </summary>
		public override UISearchDisplayController SearchDisplayController
		{
			get
			{
				if (AllowSearching)
					return searchController;
				return base.SearchDisplayController;
			}
		}

		public virtual string TitleMemberPath
		{
			get { return null; }
		}

		public virtual bool EnableTableHeaderAutoHeight
		{
			get { return false; }
		}

		/// <summary>
		/// A table assigned through the setter wins. Until one is assigned, the getter returns the
		/// base controller's own table.
		/// </summary>
		public override UITableView TableView
		{
			get { return tableView ?? base.TableView; }
			set
			{
				base.TableView = value;
				tableView = value;
			}
		}

		/// <summary>
		/// Created on first access. InitializeBindings fills it with the button and text view
		/// adapters.
		/// </summary>
		public Dictionary<Type, IItemBindingAdapter> ItemBindingAdapters
		{
			get
			{
				if (itemBindingAdapters == null)
					itemBindingAdapters = new Dictionary<Type, IItemBindingAdapter>();
				return itemBindingAdapters;
			}
		}

		protected virtual string EmptyCellText
		{
			get { return null; }
		}

		#endregion

		#region Internal Members

		/// <summary>
		/// Created lazily. Because Dispose sets the field to null, reading it after disposal gives
		/// a new, empty list.
		/// </summary>
		internal List<BindingContext> BindingContexts
		{
			get
			{
				if (bindingContexts == null)
					bindingContexts = new List<BindingContext>();
				return bindingContexts;
			}
		}

		internal List<BindingDefinition> BindingDefinitions
		{
			get
			{
				if (bindingDefinitions == null)
					bindingDefinitions = new List<BindingDefinition>();
				return bindingDefinitions;
			}
		}

		/// <summary>
		/// Read by GetItemBinding: in FilterItems mode every item binding is pointed at
		/// "FilterItems".
		/// </summary>
		TableSourceMode ITableViewController.TableSourceMode
		{
			get { return tableSourceMode; }
			set { tableSourceMode = value; }
		}

		/// <summary>
		/// A different custom view replaces the stored watermark. With no argument, the current
		/// watermark is added to the view again.
		/// </summary>
		public virtual void ShowWatermarkView(UIView customView = null)
		{
			if (customView != null && watermarkView != customView)
				this.watermarkView = customView;
			this.View.AddSubview(watermarkView);
		}

		/// <summary>
		/// Creates the gray, centered, multi-line label once: width is the view width minus 40 (320
		/// gives 280), height 80, then SizeToFit shrinks it around the text. Later calls only
		/// change the text.
		/// </summary>
		public virtual void ShowWatermarkView(string text)
		{
			if (this.watermarkView == null)
			{
				this.watermarkView = new UILabel() 
				{ 
					Frame = new CGRect(0, 0, this.View.Bounds.Width - 40, 80), 
					Lines = 0, 
					TextAlignment = UITextAlignment.Center, 
					TextColor = UIColor.Gray
				};
			}

			if (this.watermarkView is UILabel)
			{
				UILabel label = this.watermarkView as UILabel;
				label.Text = text;
				label.SizeToFit();
			}

			// Centers on the view, moved up by half the top content inset; for example, center Y
			// 300 with inset 64 gives 268.
			this.watermarkView.Center = new CGPoint(this.View.Center.X, this.View.Center.Y - this.TableView.ContentInset.Top / 2);
			ShowWatermarkView();
		}

		/// <summary>
		/// Removes the watermark and forgets it, so the next text call builds a new label.
		/// </summary>
		public virtual void HideWatermarkView()
		{
			if (this.watermarkView != null)
			{
				this.watermarkView.RemoveFromSuperview();
				this.watermarkView = null;
			}
		}

		/// <summary>
		/// Raises ViewDismissed with the view model as sender. If the controller is already
		/// disposed, it also drops its reference to the view model.
		/// </summary>
		protected virtual void OnViewDismissed(NavigationResult result)
		{
			if (ViewDismissed != null)
			{
				result.Sender = this.ViewModel;
				ViewDismissed(this, new DismissViewEventArgs(result));
			}

			if (disposed)
				viewModel = null;
		}

		/// <summary>
		/// Raises the dismissal first, while the view model is still reachable, and only then
		/// disposes the controller.
		/// </summary>
		void IViewContext.OnViewDismissed(NavigationResult result)
		{
			OnViewDismissed(result);
			Dispose();
		}

		/// <summary>
		/// The as-cast gives null for a model of another type. EnsureViewModel then creates a fresh
		/// model through CreateViewModel and subscribes to it.
		/// </summary>
		void IViewModelInitializer.SetViewModel(IViewModel viewModel)
		{
			this.viewModel = viewModel as TViewModel;
			EnsureViewModel (initializeEvents: true);
		}

		/// <summary>
		/// Activator.CreateInstance needs TViewModel to have a public parameterless constructor.
		/// Override this to build the model another way.
		/// </summary>
		protected virtual TViewModel CreateViewModel()
		{
			return Activator.CreateInstance(typeof(TViewModel)) as TViewModel;
		}

		protected virtual UIView GetCustomRootView()
		{
			return null;
		}

		protected virtual void InitializeViewModel()
		{
		}

		/// <summary>
		/// Adds a title binding when TitleMemberPath is set, and registers the default button and
		/// text view adapters. An override that does not call base loses both.
		/// </summary>
		protected virtual void InitializeBindings()
		{
			if (!string.IsNullOrEmpty(TitleMemberPath))
				this.AddBinding(this.SetBinding(UIProperties.TitleProperty, new BindingDescription(TitleMemberPath)));
			this.RegisterItemBindingAdapter<UIButton, UIButtonItemBindingAdapter>();
			this.RegisterItemBindingAdapter<UITextView, UITextViewItemBindingAdapter>();
		}

		/// <summary>
		/// Runs last in ViewDidLoad, after bindings are registered, so bound table properties such
		/// as the refresh command and item template can already be read.
		/// </summary>
		protected virtual void OnViewCreated()
		{
			// With a template selector, the first entry in its dictionary is used as the sample
			// cell for measuring row height.
			var cellTemplate = CellTemplate;
			UIViewTemplateSelector cellTemplateSelector = CellTemplateSelector;
			if (cellTemplateSelector != null)
			{
				int templateCount = CellTemplateSelector.CellTemplates.Count;
				if (templateCount > 0)
					cellTemplate = CellTemplateSelector.CellTemplates.First().Value;
			}

			this.ConfigureViewTemplates(this.TableView);

			if (this.InteractionMode == TableViewInteraction.None)
				this.TableView.AllowsSelection = false;

			// The Edit button is added only when AllowEditing is set and no right bar button is
			// already present.
			if (((this.EditingOptions & EditingOptions.AllowEditing) == EditingOptions.AllowEditing)
			    && this.NavigationItem.RightBarButtonItem == null)
				this.NavigationItem.RightBarButtonItem = this.EditButtonItem;

			// A source is chosen only if a subclass has not assigned one. For a custom template, a
			// sample cell is created: if it uses auto layout or ISupportDynamicHeight, rows
			// self-size from its content height and cache their heights; otherwise every row takes
			// its content view height.
			if (this.TableSource == null)
			{
				if (CellStyle == TableViewCellStyle.Custom && cellTemplate != null)
				{
					UITableViewCell cell = cellTemplate.Instantiate<UITableViewCell>();
					if ((HasAutoLayout(cell) || cell is ISupportDynamicHeight))
					{
						TableView.EstimatedRowHeight = cell.ContentView.Bounds.Height;
						TableView.RowHeight = UITableView.AutomaticDimension;

						TableSource = new DynamicHeightTableSource(this, GetItemBinding(), this.ViewModel)
						{ 
							CacheRowHeight = true
						};
					}
					else
					{
						TableView.RowHeight = cell.ContentView.Bounds.Height;
					}
				}

				// Fallback for every case not handled above: a plain observable source over the
				// item binding.
				if (this.TableSource == null)
					this.TableSource = new ObservableTableSource(this, GetItemBinding(), this.ViewModel);
			}

			// The pull-to-refresh control is wired only when the model enables refresh and the
			// table has a bound refresh command. An existing RefreshControl is reused. The command
			// runs when refreshing starts, and OnViewModelPropertyChanged ends the refresh.
			var supportRefresh = ViewModel as ISupportRefresh;
			if (supportRefresh != null && supportRefresh.EnableRefresh)
			{
				var command = this.TableView.GetPropertyValue<ICommand>(BindableProperties.RefreshCommandProperty);
				if (command != null)
				{
					if (this.RefreshControl == null)
						this.RefreshControl = new UIRefreshControl(); 
					RefreshControl.ValueChanged += (sender, e) => 
					{
						if (RefreshControl.Refreshing)
							command.Execute(null);
					};
				}
			}

			// For an auto-layout header, the header width is pinned to the view and given a
			// temporary height equal to the view height. After layout its real height is measured
			// by GetIntrinsicSize and written into the constraint, and RefreshTableHeaderView
			// applies the result. The constraint is kept for WillRotate.
			if (TableView.TableHeaderView != null && EnableTableHeaderAutoHeight && HasAutoLayout(TableView.TableHeaderView))
			{
				var widthConstraint = NSLayoutConstraint.Create(TableView.TableHeaderView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Width, 1f, 0f);
				var heightConstraint = NSLayoutConstraint.Create(TableView.TableHeaderView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.Height, 1f, this.View.Bounds.Size.Height);
				this.View.AddConstraint(widthConstraint);
				this.View.AddConstraint(heightConstraint);
				TableView.TableHeaderView.SetNeedsLayout();
				TableView.TableHeaderView.LayoutIfNeeded();

				var height = this.GetIntrinsicSize(TableView.TableHeaderView).Height;
				heightConstraint.Constant = height;
				TableView.TableHeaderView.SetNeedsLayout();
				TableView.TableHeaderView.LayoutIfNeeded();
				TableView.RefreshTableHeaderView();
				headerViewHeightConstraint = heightConstraint;
			}

			// Attached last, so the table first queries the source only after templates, row
			// heights and the header are all set.
			TableView.Source = TableSource;
		}

		/// <summary>
		/// Registers cell and section reuse for a table. A template's Type takes precedence over
		/// its Nib. The selector's keys become cell identifiers; without a selector, CellIdentifier
		/// is used. This runs for both the main table and the search results table.
		/// </summary>
		private void ConfigureViewTemplates(UITableView tableView)
		{
			UIViewTemplate sectionHeaderTemplate = this.SectionHeaderTemplate;
			UIViewTemplate sectionFooterTemplate = this.SectionFooterTemplate;
			UIViewTemplateSelector cellTemplateSelector = this.CellTemplateSelector;
			if (cellTemplateSelector != null)
			{
				foreach (var pair in this.CellTemplateSelector.CellTemplates)
				{
					UIViewTemplate cellTemplate = pair.Value;
					if (cellTemplate.Type != null)
						tableView.RegisterClassForCellReuse(cellTemplate.Type, new NSString(pair.Key));
					else if (cellTemplate.Nib != null)
						tableView.RegisterNibForCellReuse(cellTemplate.Nib, new NSString(pair.Key));
				}
			}
			else
			{
				var cellTemplate = this.CellTemplate;
				if (cellTemplate != null)
				{
					if (cellTemplate.Type != null)
						tableView.RegisterClassForCellReuse(cellTemplate.Type, new NSString(this.CellIdentifier));
					else if (cellTemplate.Nib != null)
						tableView.RegisterNibForCellReuse(cellTemplate.Nib, new NSString(this.CellIdentifier));
				}
			}

			if (sectionHeaderTemplate != null)
			{
				if (sectionHeaderTemplate.Type != null)
					tableView.RegisterClassForHeaderFooterViewReuse(sectionHeaderTemplate.Type, new NSString("Header" + this.CellIdentifier));
				else if (sectionHeaderTemplate.Nib != null)
					tableView.RegisterNibForHeaderFooterViewReuse(sectionHeaderTemplate.Nib, new NSString("Header" + this.CellIdentifier));
			}

			if (sectionFooterTemplate != null)
			{
				if (sectionFooterTemplate.Type != null)
					tableView.RegisterClassForHeaderFooterViewReuse(sectionFooterTemplate.Type, new NSString("Footer" + this.CellIdentifier));
				else if (sectionFooterTemplate.Nib != null)
					tableView.RegisterNibForHeaderFooterViewReuse(sectionFooterTemplate.Nib, new NSString("Footer" + this.CellIdentifier));
			}
		}

		/// <summary>
		/// Height is the largest bottom edge (Top + height) among direct subviews, skipping image
		/// views. For example, a label at top 10, height 20 and a button at top 40, height 30 give
		/// 70. Width is always the controller view's width.
		/// </summary>
		private CGSize GetIntrinsicSize(UIView view)
		{
			float height = 0f;
			foreach (var subview in view.Subviews)
			{
				if (!(subview is UIImageView))
					height = Math.Max(height, (float)(subview.Frame.Top + subview.Bounds.Height));
			}
			return new CGSize(this.View.Bounds.Width, (nfloat)height);
		}

		/// <summary>
		/// Walks the subview tree depth first and returns true at the first descendant that has
		/// constraints. Constraints on the view passed in are not counted.
		/// </summary>
		private bool HasAutoLayout(UIView view)
		{
			foreach (var subView in view.Subviews)
			{
				if (subView.Constraints.Count() > 0)
					return true;
				var subViewHasConstraints = this.HasAutoLayout(subView);
				if (subViewHasConstraints)
					return true;
			}
			return false;
		}

		/// <summary>
		/// A background image takes precedence over color and blur: it fills an aspect-fill
		/// container, with a blur layer on top when blur is on. Without an image, the color (or
		/// clear) is applied, and blur replaces the background view with a clear table.
		/// </summary>
		protected virtual void ApplyAppearance()
		{
			var appearance = this.Appearance;
			if (appearance != null)
			{
				if (!string.IsNullOrEmpty(this.Appearance.BackgroundImage))
				{
					var backgroundView = new UIView(this.View.Frame);
					var backgroundImageView = new UIImageView(this.View.Frame);
					backgroundImageView.Image = UIImage.FromBundle(this.Appearance.BackgroundImage);
					backgroundImageView.ContentMode = UIViewContentMode.ScaleAspectFill;
					backgroundImageView.AutoresizingMask = UIViewAutoresizing.FlexibleDimensions;
					backgroundView.AutoresizingMask = UIViewAutoresizing.FlexibleDimensions;
					backgroundView.AddSubview(backgroundImageView);
					if (this.Appearance.BackgroundBlurEnabled)
						backgroundView.AddSubview(this.CreateBlurView());
					TableView.BackgroundColor = UIColor.Clear;
					TableView.BackgroundView = backgroundView;
				}
				else if (this.Appearance.BackgroundColor != null || this.Appearance.BackgroundBlurEnabled)
				{
					TableView.BackgroundColor = this.Appearance.BackgroundColor ?? UIColor.Clear;
					if (this.Appearance.BackgroundBlurEnabled)
					{
						var backgroundView = new UIView(this.View.Frame);
						backgroundView.AddSubview(this.CreateBlurView());
						TableView.Opaque = false;
						TableView.BackgroundColor = UIColor.Clear;
						TableView.BackgroundView = backgroundView;
					}
				}

				TableView.SeparatorStyle = this.Appearance.ShowSeparator ? UITableViewCellSeparatorStyle.SingleLine : UITableViewCellSeparatorStyle.None;
				if (this.Appearance.TintColor != null)
					TableView.TintColor = this.Appearance.TintColor;

				if (this.Appearance.SeparatorEffect != null)
					TableView.SeparatorEffect = this.Appearance.SeparatorEffect;
				else if (this.Appearance.SeparatorColor != null)
					TableView.SeparatorColor = this.Appearance.SeparatorColor;

				if (this.Appearance.SeparatorInset.HasValue)
					TableView.SeparatorInset = this.Appearance.SeparatorInset.Value;

				if (this.Appearance.SectionIndexColor != null)
					TableView.SectionIndexColor = this.Appearance.SectionIndexColor;

				if (this.Appearance.SectionIndexBackgroundColor != null)
					TableView.SectionIndexBackgroundColor = this.Appearance.SectionIndexBackgroundColor;

				if (this.Appearance.SectionIndexTrackingBackgroundColor != null)
					TableView.SectionIndexTrackingBackgroundColor = this.Appearance.SectionIndexTrackingBackgroundColor;

				if (this.Appearance.ContentInset.HasValue)
					TableView.ContentInset = this.Appearance.ContentInset.Value;
				
				// An empty one-point footer stops the table from drawing separator lines below the
				// last row. It is added only when no footer exists.
				if (this.Appearance.HideSeparatorOnEmptyCell && TableView.TableFooterView == null)
					TableView.TableFooterView = new UIView(new CGRect(0, 0, 0, 1));

				if (this.Appearance.HideScrollIndicator)
					TableView.ShowsVerticalScrollIndicator = false;

				UIViewTemplate headerViewTemplate = this.HeaderViewTemplate;
				UIViewTemplate footerViewTemplate = this.FooterViewTemplate;

				// A header template is instantiated and its outlets are registered by name so
				// bindings can reach them. A header loaded by nib name is not registered.
				if (headerViewTemplate != null)
				{
					TableView.TableHeaderView = headerViewTemplate.Instantiate<UIView>();
					this.AutoRegisterViewIdentifier(TableView.TableHeaderView);
				}
				else if (!string.IsNullOrEmpty (this.Appearance.HeaderViewNibName))
					TableView.TableHeaderView = TableView.LoadFromNib(this.Appearance.HeaderViewNibName);

				if (footerViewTemplate != null)
				{
					TableView.TableFooterView = footerViewTemplate.Instantiate<UIView>();
					this.AutoRegisterViewIdentifier(TableView.TableFooterView);
				}
				else if (!string.IsNullOrEmpty (this.Appearance.FooterViewNibName))
					TableView.TableFooterView = TableView.LoadFromNib(this.Appearance.FooterViewNibName);
			}
		}

		/// <summary>
		/// A tint compared with == to white or clear gives the light style, black gives the dark
		/// style, any other color becomes the blur tint, and null falls back to light.
		/// </summary>
		private UIView CreateBlurView()
		{
			var blurView = new UIBlurView(this.View.Frame);
			var tintColor = this.Appearance.BackgroundBlurTintColor;
			if (tintColor != null)
			{
				if (tintColor == UIColor.White || tintColor == UIColor.Clear)
					blurView.BlurBackgroundStyle = BlurBackgroundStyle.Light;
				else if (tintColor == UIColor.Black)
					blurView.BlurBackgroundStyle = BlurBackgroundStyle.Dark;
				else
					blurView.BlurTintColor = tintColor;
			}
			else
				blurView.BlurBackgroundStyle = BlurBackgroundStyle.Light;
			blurView.AutoresizingMask = UIViewAutoresizing.FlexibleDimensions;
			return blurView;
		}

		/// <summary>
		/// Starts from the table's item template binding, or a new one. It takes the items path
		/// from the ItemsSource binding, fills any empty display, detail and image paths from table
		/// properties, defaults the items path to "Items", and forces "FilterItems" in filter mode.
		/// Returns null when there is no table. The object read from the table is changed in place,
		/// so FilteredTableSource clones it first.
		/// </summary>
		protected virtual ItemBindingDescription GetItemBinding()
		{
			var tableView = this.TableView;
			if (tableView != null)
			{
				BindingContext itemsBindingContext = tableView.GetBindingContext(BindableProperties.ItemsSourceProperty);
				ItemBindingDescription itemBinding = tableView.GetPropertyValue<ItemBindingDescription>(BindableProperties.ItemTemplateBindingProperty);

				if (itemBinding == null)
					itemBinding = new ItemBindingDescription();

				if (itemsBindingContext != null)
					itemBinding.ItemsMemberPath = itemsBindingContext.Binding.Path;

				if (string.IsNullOrEmpty(itemBinding.DisplayMemberPath))
					itemBinding.DisplayMemberPath = tableView.GetPropertyValue<string>(BindableProperties.DisplayMemberPathProperty);

				if (string.IsNullOrEmpty(itemBinding.DetailMemberPath))
					itemBinding.DetailMemberPath = tableView.GetPropertyValue<string>(BindableProperties.DetailMemberPathProperty);

				if (string.IsNullOrEmpty(itemBinding.ImageMemberPath))
					itemBinding.ImageMemberPath = tableView.GetPropertyValue<string>(BindableProperties.ImageMemberPathProperty);

				if (string.IsNullOrEmpty(itemBinding.ItemsMemberPath))
					itemBinding.ItemsMemberPath = "Items";

				if (this.tableSourceMode == TableSourceMode.FilterItems)
					itemBinding.ItemsMemberPath = "FilterItems";

				return itemBinding;
			}
			return null;
		}

		protected virtual void OnViewDisposed()
		{
		}

		/// <summary>
		/// Creates a table the size of the view bounds with TableViewStyle unless loaded from a
		/// nib. A custom root view, or a clear flexible one, becomes View with the table filling
		/// it; outlets are registered only for root types derived from UIView. Without a custom
		/// root, blur wraps the existing view in a visual-effect view.
		/// </summary>
		protected virtual void InitializeView()
		{
			if (!this.LoadedFromNib)
				TableView = new UITableView(View.Bounds, TableViewStyle);

			if (UseCustomRootView)
			{
				var customView = GetCustomRootView() ?? new UIView(this.View.Frame) { BackgroundColor = UIColor.Clear, AutoresizingMask = UIViewAutoresizing.FlexibleDimensions };
				if (customView.GetType() != typeof(UIView))
					AutoRegisterViewIdentifier(customView);
				customView.AddSubview(TableView);
				TableView.Frame = customView.Frame;
				TableView.AutoresizingMask = UIViewAutoresizing.FlexibleDimensions;
				View = customView;
			}
			else
			{
				if (EnableBlurEffect)
				{
					var visualEffectView = new UIVisualEffectView(UIBlurEffect.FromStyle(this.BlurEffectStyle));
					visualEffectView.Frame = this.View.Frame;
					visualEffectView.AutoresizingMask = UIViewAutoresizing.FlexibleDimensions;
					visualEffectView.AddSubview(this.View);
					this.View.BackgroundColor = UIColor.Clear;
					this.View.AutoresizingMask = UIViewAutoresizing.FlexibleDimensions;
					this.View = visualEffectView;

					// Under a navigation controller, content is kept from extending under the
					// bars.
					if (this.ParentViewController is UINavigationController)
						this.EdgesForExtendedLayout = UIRectEdge.None;
				}
			}

			// The search bar is created once, as wide as the view and as tall as its intrinsic
			// height. It becomes the table header only when no header is already set.
			if (this.AllowSearching)
			{
				if (searchBar == null)
				{
					this.searchBar = new UISearchBar();
					this.searchBar.Frame = new CGRect(0, 0, this.View.Bounds.Width, this.searchBar.IntrinsicContentSize.Height);
					if (this.SearchScopes != null)
						this.searchBar.ScopeButtonTitles = this.SearchScopes;

					if (TableView.TableHeaderView == null)
						TableView.TableHeaderView = this.searchBar;
				}

				// An existing search display controller is reused; otherwise a new one is created
				// with this controller as its contents controller.
				this.searchController = this.SearchDisplayController;

				// Initializing search display controller
				if (this.searchController == null)
					this.searchController = new UISearchDisplayController(this.searchBar, this);

				// The results table gets the same reuse registrations, so cell identifiers resolve
				// there as well.
				this.ConfigureViewTemplates(this.searchController.SearchResultsTableView);

				this.searchBar.Delegate = new SearchBarDelegate();
				this.searchController.Delegate = new TableSearchDisplayDelegate(this);
			}
		}

		/// <summary>
		/// Registers the table under the name "TableView" and applies appearance (which may set
		/// header and footer), then applies the direct property sets. All of this runs before
		/// RegisterBindings.
		/// </summary>
		protected virtual void OnViewInitialized()
		{
			var autoRegisterIdentifier = "TableView";
			var autoRegisterView = TableView;
			RegisterViewIdentifier (autoRegisterIdentifier, autoRegisterView);
			ApplyAppearance();
			this.ProcessPropertySets();
		}

		/// <summary>
		/// Uses Dictionary.Add, so registering the same id twice throws ArgumentException.
		/// </summary>
		public void RegisterViewIdentifier (string id, NSObject view)
		{
			if (registeredViews == null)
				registeredViews = new Dictionary<string, NSObject>();
			registeredViews.Add(id, view);
		}

		/// <summary>
		/// Only contexts present when RegisterBindings runs in ViewDidLoad are registered with
		/// BindingManager by this controller. The string-path overloads bind to ViewModel right
		/// away; the others get the view model as source later if theirs is null.
		/// </summary>
		public void AddBinding(BindingContext bindingContext)
		{
			this.BindingContexts.Add(bindingContext);
		}

		public void AddBinding(NSObject targetView, BindableProperty property, BindingDescription binding)
		{
			this.BindingContexts.Add(new BindingContext(targetView, property, binding));
		}

		public void AddBinding(NSObject targetView, BindableProperty property, string path)
		{
			this.BindingContexts.Add(new BindingContext(targetView, property, new BindingDescription(path, this.ViewModel)));
		}

		public void AddBinding(NSObject targetView, BindableProperty property, string path, BindingMode mode)
		{
			this.BindingContexts.Add(new BindingContext(targetView, property, new BindingDescription(path, this.ViewModel, mode)));
		}

		public void AddBinding(string targetViewName, BindableProperty property, BindingDescription binding)
		{
			this.BindingContexts.Add(new BindingContext(targetViewName, property, binding));
		}

		/// <summary>
		/// Stored as a definition rather than a binding. ProcessPropertySets assigns the value
		/// once, by name.
		/// </summary>
		public void AddDirectBinding(string targetViewName, BindableProperty property, object value)
		{
			this.BindingDefinitions.Add(new BindingDefinition
			{
				Property = property,
				TargetName = targetViewName,
				Source = value
			});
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
		/// A caller's request, so it is remembered and replayed by ViewWillAppear.
		/// </summary>
		public void SetToolbarHidden(bool hidden, bool animated)
		{
			this.SetToolbarHidden(hidden, animated, false);
		}

		/// <summary>
		/// A KeyValuePair default has a null Key, which tells a match from no match. An existing
		/// adapter for TView is replaced by a new instance created through the adapter's
		/// parameterless constructor.
		/// </summary>
		public void RegisterItemBindingAdapter<TView, TAdapter>()
			where TView : class
			where TAdapter : class, IItemBindingAdapter
		{
			var match = this.ItemBindingAdapters.FirstOrDefault(o => o.Key == typeof(TView));
			if (match.Key != null)
				this.ItemBindingAdapters.Remove(match.Key);
			this.ItemBindingAdapters.Add(typeof(TView), Activator.CreateInstance<TAdapter>());
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Reflects over the non-public instance properties declared directly on the view's runtime
		/// type. Each property of a UIView type that carries [Outlet] is registered under its
		/// property name; outlets declared on base types are not visited.
		/// </summary>
		private void AutoRegisterViewIdentifier(UIView view)
		{ 
			var properties = view.GetType().GetProperties(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			foreach (var childProperty in properties)
			{
				if (typeof(UIView).IsAssignableFrom(childProperty.PropertyType) 
				    && childProperty.DeclaringType != typeof(UIView)
				    && childProperty.GetCustomAttributes(typeof(OutletAttribute), inherit: false).Length > 0)
				{
					this.RegisterViewIdentifier(childProperty.Name, childProperty.GetValue(view, null) as NSObject);
				}
			}
		}

		/// <summary>
		/// Records the navigation controller's original toolbar state before the first change.
		/// Internal replays and restores pass programmatic true, so they do not overwrite the
		/// caller's remembered request.
		/// </summary>
		private void SetToolbarHidden(bool hidden, bool animated, bool programmatic)
		{
			if (this.NavigationController != null)
			{
				if (!toolbarHiddenOriginal.HasValue)
					toolbarHiddenOriginal = this.NavigationController.ToolbarHidden;
				this.NavigationController.SetToolbarHidden(hidden, animated);
			}
			if (!programmatic)
				toolbarHiddenChangedEventArgs = new Tuple<bool, bool>(hidden, animated);
		}

		/// <summary>
		/// For each ImportBinding attribute, inherited ones included, creates the provider and
		/// reads its definitions. A definition without a Binding becomes a direct property set;
		/// with a Binding it is added by target name, otherwise by target view. A definition with
		/// neither target is dropped.
		/// </summary>
		private void ImportFromBindingProvider()
		{
			var attributes = this.GetType().GetCustomAttributes(typeof(ImportBindingAttribute), inherit: true);
			if (attributes != null)
			{
				int length = attributes.Length;
				for (int i = 0; i < length; i++)
				{
					ImportBindingAttribute importAttribute = attributes.ElementAt(i) as ImportBindingAttribute;

					var provider = Activator.CreateInstance(importAttribute.BindingType) as IBindingProvider;
					var bindings = provider.GetBindings();
					foreach (BindingDefinition binding in bindings)
					{
						if (binding.Binding == null)
							this.BindingDefinitions.Add(binding);
						else
						{
							if (!string.IsNullOrEmpty (binding.TargetName))
								AddBinding (binding.TargetName, binding.Property, binding.Binding);
							else if (binding.Target != null && binding.Target is UIView)
								AddBinding((UIView)binding.Target, binding.Property, binding.Binding);
						}
					}
				}
			}
		}

		/// <summary>
		/// Each target is resolved by name through IViewService. Names that resolve to nothing are
		/// skipped silently.
		/// </summary>
		private void ProcessPropertySets()
		{
			foreach (var propertySet in this.BindingDefinitions)
			{
				UIView view = this.FindName<UIView>(propertySet.TargetName);
				if (view != null)
					view.SetPropertyValue(propertySet.Property, propertySet.Source);
			}
		}

		/// <summary>
		/// Contexts without a source receive the view model. Each context is registered, then the
		/// controller itself is registered with BindingManager.
		/// </summary>
		private void RegisterBindings()
		{
			foreach (BindingContext bindingContext in this.BindingContexts)
			{
				if (bindingContext.Binding.Source == null)
					bindingContext.Binding.Source = this.ViewModel;
				BindingManager.Register(this, bindingContext);
			}
			BindingManager.Register(this);
		}

		/// <summary>
		/// Subscribes only when asked to, or when it has just created the model. The ViewModel
		/// getter calls it without the flag, so reading the property repeatedly never adds another
		/// handler.
		/// </summary>
		private void EnsureViewModel(bool initializeEvents = false)
		{
			if (viewModel == null)
			{
				viewModel = CreateViewModel();
				initializeEvents = true;
			}

			if (initializeEvents)
				((INotifyPropertyChanged)viewModel).PropertyChanged += ViewModel_PropertyChanged;
		}

		/// <summary>
		/// Runs the overridable handler, then the Resources hook, then
		/// CheckForViewMethodInvocation, in that order for every change.
		/// </summary>
		private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.OnViewModelPropertyChanged(e);

			if (e.PropertyName == "Resources")
				OnViewModelResourcesChanged();

			this.CheckForViewMethodInvocation(e);
		}

		/// <summary>
		/// Fits a saved selection to the current data. It returns null when there are no sections
		/// and the path unchanged when it still exists. If the row is past the end, it moves to the
		/// last row of that section (section 0, row 5 with 3 rows gives row 2); if the section is
		/// past the end, it moves to the last row of the last section. An empty section gives row
		/// -1.
		/// </summary>
		private NSIndexPath GetValidSelection(UITableView tableView, NSIndexPath selection)
		{
			UITableViewSource tableSource = tableView.Source;
			nint selectionRow = selection.Row;
			nint selectionSection = selection.Section;
			if (tableSource.NumberOfSections(tableView) == 0)
				return null;

			nint lastSection;
			nint lastRow;

			if (tableSource.NumberOfSections(tableView) > selectionSection)
			{
				if (tableSource.RowsInSection(tableView, selectionSection) > selectionRow)
					return selection;
				lastSection = selectionSection;
				lastRow = tableSource.RowsInSection(tableView, (nint)((int)lastSection)) - 1;
			}
			else
			{
				lastSection = tableSource.NumberOfSections(tableView) - 1;
				lastRow = tableSource.RowsInSection(tableView, (nint)((int)lastSection)) - 1;
			}

			return NSIndexPath.FromRowSection(lastRow, lastSection);
		}

		/// <summary>
		/// Registered names answer key-value lookups before the base implementation does.
		/// </summary>
		public override NSObject ValueForKey(NSString key)
		{
			if (registeredViews != null && registeredViews.ContainsKey(key.ToString()))
				return registeredViews[key.ToString()];
			return base.ValueForKey(key);
		}

		/// <summary>
		/// Returns null instead of letting the base class raise NSUndefinedKeyException for unknown
		/// keys.
		/// </summary>
		public override NSObject ValueForUndefinedKey(NSString key)
		{
			return null;
		}
		#endregion

		#region UIViewController

		/// <summary>
		/// When header auto-height is active, the header height is measured again and applied
		/// through the stored constraint, deferred through RunOnUIThread with a delay argument of
		/// 10.
		/// </summary>
		public override void WillRotate(UIInterfaceOrientation toInterfaceOrientation, double duration)
		{
			base.WillRotate(toInterfaceOrientation, duration);

			if (EnableTableHeaderAutoHeight)
			{
				if (this.headerViewHeightConstraint != null)
				{
					Action action = () =>
					{
						var height = GetIntrinsicSize(TableView.TableHeaderView).Height;
						headerViewHeightConstraint.Constant = height;

						TableView.TableHeaderView.SetNeedsUpdateConstraints();
						TableView.TableHeaderView.SetNeedsLayout();
						TableView.TableHeaderView.UpdateConstraintsIfNeeded();
						TableView.TableHeaderView.LayoutIfNeeded();
						TableView.RefreshTableHeaderView();
					};
					View.RunOnUIThread(10, action);
				}
			}
		}

		/// <summary>
		/// The order matters: the model must exist before bindings capture it, named views are
		/// registered before bindings resolve their targets, and the table source is chosen last.
		/// After disposal nothing runs, not even base.ViewDidLoad.
		/// </summary>
		public override void ViewDidLoad()
		{
			if (!this.disposed)
			{
				base.ViewDidLoad();
				EnsureViewModel ();
				EnsureRootNavigation ();
				InitializeViewModel();
				ImportFromBindingProvider();
				InitializeBindings();
				InitializeView();
				OnViewInitialized();
				RegisterBindings();
				OnViewCreated();
			}
		}

		/// <summary>
		/// When the app delegate is the framework's UIApplicationDelegate and has not navigated
		/// yet, and this controller's view model type equals the application context's root view
		/// model type, it asks the delegate to perform root navigation with this controller.
		/// </summary>
		void EnsureRootNavigation ()
		{
			var applicationDelegate = UIApplication.SharedApplication.Delegate as UIApplicationDelegate;
			if (applicationDelegate != null)
			{
				IApplicationService app = this.GetService<IApplicationService>();
				if (app != null)
				{
					if (this.viewModel != null && !applicationDelegate.PerformedNavigation)
					{
						if (app.GetContext().RootViewModelType == this.viewModel.GetType())
							applicationDelegate.PerformRootNavigation(this);
					}
				}
			}
		}

		public override void SetEditing(bool editing, bool animated)
		{
			if (editing)
			{
				// Captured on every call with editing true, even when already editing, because
				// this runs before the unchanged-state return.
				selectedIndexPathBeforeEditing = TableView.IndexPathForSelectedRow;
				if (selectedIndexPathBeforeEditing != null)
					selectedItemBeforeEditing = ((IListAccessor)TableView.Source).GetItemAt(selectedIndexPathBeforeEditing.FromNSIndexPath());
			}

			if (editing == this.Editing)
				return;

			if (editing)
			{
				if ((EditingOptions & EditingOptions.AllowMultipleSelection) == EditingOptions.AllowMultipleSelection)
					TableView.AllowsMultipleSelectionDuringEditing = true;
			}
			else
				TableView.AllowsMultipleSelectionDuringEditing = false;

			base.SetEditing(editing, animated);
			TableView.SetPropertyValue(BindableProperties.IsEditingProperty, editing);

			// After editing, the saved selection is fitted to the data and selected again, with a
			// delay of 300 when animated and 0 otherwise. RowSelected fires again when the item at
			// that row changed. Inside a split view controller it always fires and runs without
			// the animation delay.
			if (!editing)
			{ 
				if (selectedIndexPathBeforeEditing != null)
				{
					NSIndexPath validSelection = this.GetValidSelection(TableView, selectedIndexPathBeforeEditing);
					if (validSelection != null && validSelection.Row >= 0 && validSelection.Section >= 0)
					{
						object selectedItem = ((IListAccessor)TableView.Source).GetItemAt(validSelection.FromNSIndexPath());
						if (selectedItem != null)
						{
							bool invokeRowSelected = false;
							if (this.IsInSplitViewController())
							{
								invokeRowSelected = true;
								animated = false;
							}
							Action action = () =>
							{
								TableView.SelectRow(validSelection, false, UITableViewScrollPosition.None);

								if (selectedItemBeforeEditing != selectedItem || invokeRowSelected)
									TableView.Source.RowSelected(TableView, validSelection);

								selectedIndexPathBeforeEditing = null;
								selectedItemBeforeEditing = null;
							};
							TableView.RunOnUIThread(animated ? 300 : 0, action);
						}
					}
				}
			}

			// Bound selected items are cleared when editing ends, with the observable source's
			// SuspendUIUpdates held on for the duration of the Clear.
			if (!editing)
			{
				IList selectedItems = TableView.GetPropertyValue<IList>(BindableProperties.SelectedItemsProperty);
				if (selectedItems != null && selectedItems.Count > 0)
				{ 
					if (this.TableSource is ObservableTableSource)
						((ObservableTableSource)this.TableSource).SuspendUIUpdates = true;
					selectedItems.Clear();
					if (this.TableSource is ObservableTableSource)
						((ObservableTableSource)this.TableSource).SuspendUIUpdates = false;
				}
			}

			// Dynamic-height rows may change size when editing toggles, so cached heights are
			// dropped. The empty BeginUpdates/EndUpdates pair makes the table recompute row
			// heights.
			if (this.TableSource is DynamicHeightTableSource)
			{
				var tableSource = this.TableSource as DynamicHeightTableSource;
				tableSource.InvalidateRowCache(true);
				Action action = () => tableSource.UpdateVisibleCells(this.TableView);
				UIView.Animate(0.3, action);
				TableView.BeginUpdates();
				TableView.EndUpdates();
			}

			// While editing, a translucent overlay tagged 1 fades in over the search bar and the
			// bar stops taking touches. Ending editing finds the overlay by that tag, fades it out
			// and removes it.
			if (this.AllowSearching)
			{
				if (editing)
				{
					var overlayView = new UIView(this.SearchBar.Bounds);
					overlayView.BackgroundColor = UIColor.LightGray.ColorWithAlpha(0.3f);
					overlayView.AutoresizingMask = UIViewAutoresizing.FlexibleWidth;
					overlayView.Tag = 1;
					overlayView.Alpha = 0;
					this.SearchBar.AddSubview(overlayView);

					UIView.Animate(0.3, () => overlayView.Alpha = 1);
				}
				else
				{
					UIView.Animate(0.3, () => 
						{ 
							this.SearchBar.ViewWithTag(1).Alpha = 0; 
						}, 
						() => 
						{ 
							this.SearchBar.ViewWithTag(1).RemoveFromSuperview(); 
						});
				}

				this.SearchBar.UserInteractionEnabled = !editing;
			}
		}

		/// <summary>
		/// When IsDataLoading changes to false, an active refresh control is stopped. When Items
		/// changes, an empty list shows EmptyCellText as a watermark, if text is set, and a
		/// non-empty list hides it.
		/// </summary>
		protected virtual void OnViewModelPropertyChanged(PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsDataLoading")
			{
				var supportRefresh = ViewModel as ISupportRefresh;
				if (supportRefresh != null)
				{
					var refreshControl = this.RefreshControl;
					if (refreshControl != null && refreshControl.Refreshing)
					{
						var supportRefresh2 = ViewModel as ISupportRefresh;
						if (!supportRefresh2.IsDataLoading)
							RefreshControl.EndRefreshing();
					}
				}
			}
			else if (e.PropertyName == "Items")
			{
				var listViewModel = ViewModel as IListViewModel;
				if (listViewModel != null)
				{
					if (!listViewModel.Items.Cast<object>().Any())
					{
						if (!string.IsNullOrEmpty(EmptyCellText))
							this.ShowWatermarkView(EmptyCellText);
					}
					else
						this.HideWatermarkView();
				}
			}
		}

		protected virtual void OnViewModelResourcesChanged()
		{
		}

		/// <summary>
		/// Forwards navigation data to the view model only if it implements INavigable; otherwise
		/// the call does nothing.
		/// </summary>
		public void InvokeNavigated (IViewModel sender, object data, NavigationMode navigationMode)
		{
			INavigable navigable = ViewModel as INavigable;

			if (navigable != null)
			{
				navigable.Navigated (new NavigatedParameter
				                     {
					Data = data,
					NavigationMode = navigationMode,
					Sender = sender
				});
			}
		}

		/// <summary>
		/// Releases the sources and the search controller, detaches the table source, unregisters
		/// bindings, clears the name and adapter registries, unsubscribes and disposes the view
		/// model, and then calls OnViewDisposed. The disposed flag is set last, so a second call
		/// returns at once.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposed)
				return;

			if (disposing)
			{
				if (TableSource != null)
					TableSource.Dispose();

				if (filteredTableSource != null)
					filteredTableSource.Dispose();

				if (this.SearchDisplayController != null)
					this.SearchDisplayController.Dispose();

				if (TableSource != null)
					TableView.Source = null;

				FilteredTableSource = null;

				BindingManager.Unregister(this);

				bindingContexts = null;

				if (registeredViews != null)
				{
					registeredViews.Clear();
					registeredViews = null;
				}

				if (viewModel != null)
				{
					((INotifyPropertyChanged)viewModel).PropertyChanged -= ViewModel_PropertyChanged;
					viewModel.Dispose();
				}

				if (itemBindingAdapters != null)
				{
					itemBindingAdapters.Clear();
					itemBindingAdapters = null;
				}

				OnViewDisposed ();

				disposed = true;
			}

			base.Dispose (disposing);
		}

		public override void DidReceiveMemoryWarning()
		{
			base.DidReceiveMemoryWarning();
		}

		/// <summary>
		/// If search is active, reloads the results and keeps the navigation bar hidden. Otherwise
		/// the bar is shown again, but only if ViewDidAppear recorded that it started out visible.
		/// </summary>
		public override void ViewWillAppear(bool animated)
		{
			base.ViewWillAppear(animated);

			if (this.NavigationController != null)
			{
				if (this.AllowSearching)
				{
					if (this.SearchDisplayController.Active)
					{
						this.SearchDisplayController.SearchResultsTableView.ReloadData();
						this.NavigationController.SetNavigationBarHidden(true, true);
					}
					else
					{
						if (this.navigationBarHiddenInitially != null &&
						    !navigationBarHiddenInitially.Value)
							this.NavigationController.SetNavigationBarHidden(false, true);
					}
				}
			}

			// On iOS 7 the selected row is deselected with animation but remembered. If an
			// interactive transition is then cancelled (the user backs out of the swipe), the row
			// is selected again.
			if (this.IsOS7() && ClearsSelectionOnViewWillAppear)
			{
				var selectedIndexPathImmediate = TableView.IndexPathForSelectedRow;
				if (selectedIndexPathImmediate != null)
				{
					selectedIndexPath = selectedIndexPathImmediate;
					TableView.DeselectRow(selectedIndexPath, true);
				}

				if (animated)
				{
					var animationCoordinator = this.GetTransitionCoordinator();
					if (animationCoordinator != null && animationCoordinator.InitiallyInteractive && animationCoordinator.IsAnimated)
						animationCoordinator.NotifyWhenInteractionEndsUsingBlock(context =>
							{
								if (context.IsCancelled)
								{
									if (selectedIndexPath != null)
									{
										TableView.SelectRow(selectedIndexPath, true, UITableViewScrollPosition.None);
										selectedIndexPath = null;
									}
								}
							});
				}
			}

			// Hides the search bar once by scrolling by its height. On iOS 7 or later a nonzero
			// offset is increased instead, e.g. -64 plus 44 gives -20.
			if (this.AllowSearching && this.HideSearchBarInitially && !this.searchHidden)
			{
				if (this.IsOS7OrHigher())
				{
					if (TableView.ContentOffset.Y == 0)
						TableView.SetContentOffset(new CGPoint(0f, this.SearchBar.Frame.Height), false);
					else
						TableView.SetContentOffset(new CGPoint(0f, TableView.ContentOffset.Y + this.SearchBar.Frame.Height), false);
				}
				else
					TableView.SetContentOffset(new CGPoint(0f, this.SearchBar.Frame.Height), false);
			}

			// This local shadows the master field, so the field itself is left unchanged here.
			var master = this.GetParentViewController(typeof(IMasterDetailViewController)) as IMasterDetailViewController;

			// Inside a master-detail parent, the disclosure indicator is hidden unless the detail
			// navigation target navigates forward.
			if (master != null && Appearance.DisclosureIndicatorVisibility == DisclosureIndicatorVisibility.Default)
			{
				var detailNavigationTarget = TableView.GetPropertyValue(BindableProperties.DetailNavigationTargetProperty) as NavigationTarget;
				if (detailNavigationTarget == null || detailNavigationTarget.Parameter.NavigationTargetKind != NavigationTargetKind.Forward)
					Appearance.DisclosureIndicatorVisibility = DisclosureIndicatorVisibility.Never;
			}

			// Replays the caller's last toolbar request as programmatic, so the remembered request
			// is kept.
			if (toolbarHiddenChangedEventArgs != null)
				this.SetToolbarHidden(toolbarHiddenChangedEventArgs.Item1, toolbarHiddenChangedEventArgs.Item2, programmatic: true);

			searchHidden = true;
		}

		/// <summary>
		/// Records the navigation bar state only on the first appearance and then drops the
		/// remembered deselected row.
		/// </summary>
		public override void ViewDidAppear(bool animated)
		{
			base.ViewDidAppear(animated);

			if (this.NavigationController != null)
			{
				if (this.navigationBarHiddenInitially == null)
					this.navigationBarHiddenInitially = this.NavigationController.NavigationBar.Hidden;
			}

			if (this.ClearsSelectionOnViewWillAppear)
				selectedIndexPath = null;
		}

		/// <summary>
		/// Decides whether the controller is leaving for good. When nested in another table
		/// controller, it is leaving when that parent is no longer on the navigation stack. A
		/// dismissed navigation parent counts as being dismissed. Inside a tab bar controller it is
		/// never treated as leaving.
		/// </summary>
		public override void ViewWillDisappear(bool animated)
		{
			base.ViewWillDisappear(animated);

			bool isMovingFromParentViewController = this.IsMovingFromParentViewController;
			bool beingDismissed = this.IsBeingDismissed;

			if (this.ParentViewController is UITableViewController && this.NavigationController != null)
				isMovingFromParentViewController = !this.NavigationController.ViewControllers.Contains(this.ParentViewController);

			if (master == null)
				master = this.GetParentViewController(typeof(IMasterDetailViewController)) as IMasterDetailViewController;
			
			if (!this.IsBeingDismissed && this.ParentViewController is UINavigationController)
				beingDismissed = this.ParentViewController.IsBeingDismissed;

			if (this.GetParentViewController (typeof(UITabBarController)) != null) 
			{
				isMovingFromParentViewController = false;
				beingDismissed = false;
			}

			if (isMovingFromParentViewController || beingDismissed)
			{
				bool processingAnimation = false;
				// An interactive animated transition defers the decision to
				// ViewWillDisappearAfterTransition and skips it if the user cancels.
				if (this.IsOS7() && animated)
				{
					var animationCoordinator = this.GetTransitionCoordinator();
					if (animationCoordinator != null && animationCoordinator.InitiallyInteractive && animationCoordinator.IsAnimated)
					{
						processingAnimation = true;
						animationCoordinator.NotifyWhenInteractionEndsUsingBlock(context =>
							{
								if (!context.IsCancelled)
									this.ViewWillDisappearAfterTransition(animated);
							});
					}
				}

				// Disposal is flagged only for a non-root model, with no pending interactive
				// transition and no presented controller.
				if (!IsRootViewModel() && !processingAnimation && this.PresentedViewController == null)
					IsDisposing = true;
			}
			else
			{
				// Staying in place: the initially visible navigation bar and the original toolbar
				// state are restored.
				if (this.NavigationController != null && navigationBarHiddenInitially != null && !navigationBarHiddenInitially.Value)
					this.NavigationController.SetNavigationBarHidden(false, true);

				if (toolbarHiddenOriginal != null)
					this.SetToolbarHidden(this.toolbarHiddenOriginal.Value, false, true);
			}

			if (IsDisposing)
				FlagAutoCloseDetail();
		}

		/// <summary>
		/// Sets closeDetailOnBackNavigation only when a master exists and asks for it. A flag that
		/// is already set is never cleared here.
		/// </summary>
		void FlagAutoCloseDetail ()
		{
			if (master != null)
			{
				if (master.CloseDetailOnBackNavigation)
					closeDetailOnBackNavigation = true;
			}
		}

		/// <summary>
		/// True when this view model is the application's root model or any of a drawer root's
		/// left, center or right models, compared by reference. A null root gives false.
		/// </summary>
		bool IsRootViewModel ()
		{
			var rootViewModel = this.GetService<IApplicationService>().GetContext().RootViewModel;

			if (rootViewModel == null)
				return false;

			if (rootViewModel == this.ViewModel)
				return true;

			var drawer = rootViewModel as IDrawerViewModel;
			if (drawer != null)
			{
				if (drawer.LeftViewModel == this.ViewModel)
					return true;

				if (drawer.CenterViewModel == this.ViewModel)
					return true;

				if (drawer.RightViewModel == this.ViewModel)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Called only when an interactive transition finishes without being cancelled. It applies
		/// the same disposal flagging that the non-interactive path does.
		/// </summary>
		protected virtual void ViewWillDisappearAfterTransition(bool animated)
		{
			if (!IsRootViewModel())
			{
				IsDisposing = true;
				FlagAutoCloseDetail();
			}
		}

		/// <summary>
		/// Carries out the disposal flagged earlier. It optionally installs a new detail controller
		/// created from the master's detail type, disposes the child controllers, then calls
		/// Dispose(), which runs this class's Dispose(bool) override because it is virtual.
		/// </summary>
		public override void ViewDidDisappear(bool animated)
		{
			base.ViewDidDisappear(animated);

			if (IsDisposing)
			{
				if (closeDetailOnBackNavigation)
				{
					var viewController = Activator.CreateInstance(master.DetailViewControllerType) as UIViewController;
					master.SetDetailViewController(viewController, true);
				}

				foreach (var childViewController in this.ChildViewControllers)
					childViewController.Dispose();

				base.Dispose();

				IsDisposing = false;
			}
		}

		/// <summary>
		/// Gives the destination's INavigable model the data that ShouldPerformSegue approved, with
		/// this model as sender, then clears the data so the next segue does not reuse it.
		/// </summary>
		public override void PrepareForSegue(UIStoryboardSegue segue, NSObject sender)
		{
			if (segue != null)
			{
				UIViewController controller = segue.SourceViewController;
				UIViewController destinationViewController = segue.DestinationViewController;

				if (controller is ISupportViewModel && destinationViewController is ISupportViewModel)
				{
					INavigable navigable = ((ISupportViewModel)destinationViewController).ViewModel as INavigable;
					if (navigable != null)
					{
						navigable.Navigated(new NavigatedParameter
						{
							Data = data,
							Sender = ((ISupportViewModel)controller).ViewModel
						});
						data = null;
					}
				}
			}

			base.PrepareForSegue(segue, sender);
		}

		/// <summary>
		/// Lets an INavigable view model veto a segue. The target comes from the table's
		/// DetailNavigationTarget, or a new one, and takes the segue id and the tapped cell's item.
		/// The object read from the table is changed in place. Approved data is kept for
		/// PrepareForSegue. View models that are not INavigable use the base behaviour.
		/// </summary>
		public override bool ShouldPerformSegue(string segueIdentifier, NSObject sender)
		{
			var navigable = ViewModel as INavigable;
			if (navigable != null)
			{
				NavigationTarget navigationTarget = TableView.GetPropertyValue<NavigationTarget>(BindableProperties.DetailNavigationTargetProperty);
				if (navigationTarget == null)
					navigationTarget = new NavigationTarget();

				navigationTarget.NavigationIdentifier = segueIdentifier;

				var cell = sender as UITableViewCell;
				if (cell != null)
				{
					NSIndexPath indexPath = TableView.IndexPathForCell(cell);
					if (TableSource is ObservableTableSource)
						navigationTarget.Parameter.Data = ((ObservableTableSource)TableSource).GetItemAt(indexPath.FromNSIndexPath());
				}

				if (navigable.ShouldNavigate(navigationTarget))
				{
					data = navigationTarget.Parameter.Data;
					return true;
				}
				return false;
			}
			return base.ShouldPerformSegue(segueIdentifier, sender);
		}

		#endregion

		#region ITableViewController

		/// <summary>
		/// Written by the table source as swipe edit actions open and close, and read back through
		/// IsShowingEditActions.
		/// </summary>
		bool ITableViewController.IsShowingEditActions
		{
			get { return IsShowingEditActions; }
			set { IsShowingEditActions = value;	 }
		}

		#endregion ITableViewController

		#region INavigationContext

		public virtual void DetermineNavigationMode(NavigationParameter parameter)
		{
		}

		/// <summary>
		/// InitializeTransition runs before the overridable hook, so subclasses see the transition
		/// already set up.
		/// </summary>
		void INavigationContext.DetermineNavigationMode(NavigationParameter parameter)
		{
			this.InitializeTransition(parameter);
			this.DetermineNavigationMode(parameter);
		}

		IViewModel ISupportViewModel.ViewModel
		{
			get { return this.ViewModel; }
		}

		#endregion INavigationContext

		#region IViewContext

		/// <summary>
		/// Both overloads resolve names through the IViewService from ServiceProvider, passing this
		/// controller as the context.
		/// </summary>
		public object FindName(string name)
		{
			return ServiceProvider.GetService<IViewService>().FindName(this, name);
		}

		public T FindName<T>(string name) where T : class
		{
			return ServiceProvider.GetService<IViewService>().FindName<T>(this, name);
		}

		#endregion IViewContext

		#region IServiceProvider

		/// <summary>
		/// Looks services up in the global ServiceProvider. Override these to supply services per
		/// controller.
		/// </summary>
		public virtual TService GetService<TService>() where TService : class, IService
		{
			return ServiceProvider.GetService<TService>();
		}

		public virtual TService GetService<TService>(bool newInstance) where TService : class, IService
		{
			return ServiceProvider.GetService<TService>(newInstance);
		}

		#endregion IServiceProvider
	}
}
