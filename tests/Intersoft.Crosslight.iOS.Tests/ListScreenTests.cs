/*
 * Tests the table-view controllers against several fruit view models. They cover rows that follow
 * an ObservableCollection, single and multiple choice, editing commands, custom and typed cells,
 * incremental loading, navigation, search, header outlets and grouped sections. Each test pushes a
 * new controller onto the host's navigation controller through Show. It then drives the table with
 * taps, swipes, drags and scrolls, and checks both the cells and the view model. Expected row
 * texts rely on the fixed starting data: Apple ("red", with a 3×2 image) and Banana ("yellow").
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    public class Fruit
    {
        public Fruit(string name, string detail = null) { Name = name; Detail = detail; }
        public string Name { get; set; }
        public string Detail { get; set; }
        public byte[] Image { get; set; }
        public NavigationTarget Target { get; set; }
        /// <summary>
        /// Log entries such as "Delete Apple" concatenate a Fruit, which prints its Name here.
        /// </summary>
        public override string ToString() { return Name; }
    }

    public class FruitListViewModel : EditableListViewModelBase<Fruit>
    {
        public FruitListViewModel()
        {
            // Items must be an ObservableCollection, because the List property and several tests
            // cast Items back to one.
            SourceItems = new ObservableCollection<Fruit> { new Fruit("Apple", "red") { Image = new UIImage(new CoreGraphics.CGSize(3, 2)).AsPNG().ToArray() }, new Fruit("Banana", "yellow") };
        }

        /// <summary>
        /// Records each editing command in order, so a test can compare the whole sequence.
        /// </summary>
        public List<string> Changes { get; } = new List<string>();

        private ObservableCollection<Fruit> List { get { return (ObservableCollection<Fruit>)Items; } }

        /// <summary>
        /// Cherry is always inserted at the top, whatever the parameter; the parameter only appears
        /// in the log, as in "Add Banana".
        /// </summary>
        protected override void ExecuteAdd(object parameter) { Changes.Add("Add " + parameter); List.Insert(0, new Fruit("Cherry")); }
        protected override void ExecuteDelete(object parameter) { Changes.Add("Delete " + parameter); List.Remove((Fruit)parameter); }

        protected override void ExecuteReorder(object parameter)
        {
            var reorder = (ReorderParameter)parameter;
            // Logs entries such as "Reorder Cherry 0>1" before moving the item from RowIndex to
            // ProposedRowIndex.
            Changes.Add("Reorder " + reorder.Item + " " + reorder.RowIndex + ">" + reorder.ProposedRowIndex);
            List.Move(reorder.RowIndex, reorder.ProposedRowIndex);
        }

        protected override void ExecuteEditAction(object parameter)
        {
            var edit = (EditingParameter)parameter;
            Changes.Add(edit.CustomAction + " " + edit.Item);
            // Setting ShouldEndEditing is what ends edit mode after a custom action.
            edit.ShouldEndEditing = true;
        }
    }

    public class FruitGroup : IGroupItem
    {
        public FruitGroup(string title, IList items) { Title = title; Items = items; }
        public string Title { get; private set; }
        public IList Items { get; private set; }
    }

    public class Basket : List<Fruit> { }

    // Fruits of one basket in sections by their first letter.
    public class BasketViewModel : GroupListViewModelBase<Basket, Fruit>
    {
        public BasketViewModel()
        {
            // The basket's fruits supply Items, which RefreshGroupItems splits into sections.
            Group = new Basket { new Fruit("Apple"), new Fruit("Avocado"), new Fruit("Banana") };
        }

        public override void RefreshGroupItems()
        {
            // Groups by first letter: Apple and Avocado go under "A", Banana under "B".
            GroupItems = Items.GroupBy(o => o.Name.Substring(0, 1)).Select(o => new FruitGroup(o.Key, o.ToList())).ToList();
        }

        /// <summary>
        /// Groups are rebuilt both when Items is replaced and when the collection changes, so an
        /// added Cherry gets a "C" section.
        /// </summary>
        protected override void OnItemsChanged(IEnumerable<Fruit> items) { RefreshGroupItems(); }
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e) { RefreshGroupItems(); }
    }

    [ImportBinding(typeof(FruitBindingProvider))]
    public class BasketTableViewController : UITableViewController<BasketViewModel>
    {
        public override bool ShowGroupHeader { get { return true; } }
        public override bool ShowSectionIndex { get { return true; } }
    }

    public class FruitBindingProvider : BindingProvider
    {
        public FruitBindingProvider()
        {
            // The member paths name Fruit properties, so each row shows Name, Detail and Image.
            AddBinding("TableView", BindableProperties.ItemsSourceProperty, "Items");
            AddBinding("TableView", BindableProperties.DisplayMemberPathProperty, "Name", true);
            AddBinding("TableView", BindableProperties.DetailMemberPathProperty, "Detail", true);
            AddBinding("TableView", BindableProperties.ImageMemberPathProperty, "Image", true);
        }
    }

    public class SelectionBindingProvider : FruitBindingProvider
    {
        public SelectionBindingProvider()
        {
            // Two-way, so a selection made in the table reaches the view model, and a change in
            // the view model moves the marks in the table.
            AddBinding("TableView", BindableProperties.SelectedItemProperty, "SelectedItem", BindingMode.TwoWay);
            AddBinding("TableView", BindableProperties.SelectedItemsProperty, "SelectedItems", BindingMode.TwoWay);
        }
    }

    public class EditingBindingProvider : FruitBindingProvider
    {
        public EditingBindingProvider()
        {
            AddBinding("TableView", BindableProperties.IsEditingProperty, "IsEditing", BindingMode.TwoWay);
            // Table edits run the view-model commands, which reach the Execute overrides of
            // FruitListViewModel.
            AddBinding("TableView", BindableProperties.AddItemCommandProperty, "AddCommand");
            AddBinding("TableView", BindableProperties.DeleteItemCommandProperty, "DeleteCommand");
            AddBinding("TableView", BindableProperties.ReorderItemCommandProperty, "ReorderCommand");
            AddBinding("TableView", BindableProperties.EditActionCommandProperty, "EditActionCommand");
        }
    }

    [ImportBinding(typeof(EditingBindingProvider))]
    public class EditingTableViewController : UITableViewController<FruitListViewModel>
    {
        public override EditingOptions EditingOptions { get { return EditingOptions.AllowEditing | EditingOptions.AllowReorder; } }
    }

    // A custom cell whose height grows with its item's name.
    public class NoteCell : UITableViewCell, ISupportDynamicHeight
    {
        public NoteCell() { ContentView.AddSubview(NameLabel = new UILabel()); }
        public UILabel NameLabel { get; private set; }
        public void WillDisplay(ITableViewController viewController, object item) { }
        /// <summary>
        /// 10 points per character: Apple is 50, Banana 60 and Pear 40.
        /// </summary>
        public float GetHeight(ITableViewController viewController, object item) { return 10 * ((Fruit)item).Name.Length; }
    }

    public class BadgeCell : NoteCell { }

    public class NoteBindingProvider : BindingProvider
    {
        public NoteBindingProvider()
        {
            var template = new ItemBindingDescription();
            template.ItemBindings.Add(new BindingContext("NameLabel", BindableProperties.TextProperty, new BindingDescription("Name")));
            AddBinding("TableView", BindableProperties.ItemsSourceProperty, "Items");
            AddBinding("TableView", BindableProperties.ItemTemplateBindingProperty, template, true);
        }
    }

    [ImportBinding(typeof(NoteBindingProvider))]
    public class NoteTableViewController : UITableViewController<FruitListViewModel>
    {
        public NoteTableViewController()
        {
            CellTemplateSelector = new UIViewTemplateSelector(
                new Dictionary<string, UIViewTemplate> { { "Note", new UIViewTemplate(typeof(NoteCell)) }, { "Badge", new UIViewTemplate(typeof(BadgeCell)) } },
                (indexPath, item) => indexPath.Row == 0 ? "Note" : "Badge");
        }

        public override TableViewCellStyle CellStyle { get { return TableViewCellStyle.Custom; } }
        public override UIViewTemplate CellTemplate { get { return CellTemplateSelector.CellTemplates["Note"]; } }
    }

    // A list that loads ten more fruits each time the end is reached.
    public class PagedFruitViewModel : FruitListViewModel, ISupportIncrementalLoading
    {
        public PagedFruitViewModel() { EnableIncrementalLoading = true; }

        public bool IsDataLoading { get; set; }
        public bool EnableIncrementalLoading { get; set; }
        /// <summary>
        /// More items exist while fewer than 30 are loaded: 2 at the start, 12 after one batch, 22
        /// after two.
        /// </summary>
        public bool HasMoreItems { get { return Items.Count() < 30; } }
        public int Loads { get; private set; }

        /// <summary>
        /// Only counts the request and flags loading; items arrive when the test calls
        /// FinishLoading, as a finished fetch would deliver them.
        /// </summary>
        public void LoadDataIncremental()
        {
            Loads++;
            IsDataLoading = true;
            OnPropertyChanged("IsDataLoading");
        }

        public void FinishLoading()
        {
            // Adds "Fig 0" to "Fig 9" and then clears the loading flag.
            for (var i = 0; i < 10; i++)
                ((ObservableCollection<Fruit>)Items).Add(new Fruit("Fig " + i));
            IsDataLoading = false;
            OnPropertyChanged("IsDataLoading");
        }
    }

    [ImportBinding(typeof(FruitBindingProvider))]
    public class PagedTableViewController : UITableViewController<PagedFruitViewModel> { }

    public class FruitDetailViewModel : ViewModelBase
    {
        public object Data { get; private set; }
        /// <summary>
        /// Keeps the navigation data, which here is the tapped fruit.
        /// </summary>
        public override void Navigated(NavigatedParameter parameter) { base.Navigated(parameter); Data = parameter.Data; }
    }

    public class FruitDetailViewController : UIViewController<FruitDetailViewModel> { }

    public class NavigationBindingProvider : FruitBindingProvider
    {
        public NavigationBindingProvider()
        {
            AddBinding("TableView", BindableProperties.DetailNavigationTargetProperty, new NavigationTarget(typeof(FruitDetailViewModel)), true);
        }
    }

    [ImportBinding(typeof(NavigationBindingProvider))]
    public class NavigationTableViewController : UITableViewController<FruitListViewModel>
    {
        public override TableViewInteraction InteractionMode { get { return TableViewInteraction.Navigation; } }
    }

    // Fruits filtered by the start of their name, and by their colour unless the scope is "All".
    public class SearchFruitViewModel : FruitListViewModel
    {
        public override void Filter(string query, string scope)
        {
            // The query must start the name and is case-sensitive. A null or "All" scope skips the
            // colour check, so "A" with scope "red" leaves only Apple.
            FilterItems = Items.Where(o => o.Name.StartsWith(query) && (scope == null || scope == "All" || o.Detail == scope)).ToList();
        }
    }

    [ImportBinding(typeof(FruitBindingProvider))]
    public class SearchResultsViewController : UITableViewController<SearchFruitViewModel> { }

    public class FruitSearchController : UISearchController<SearchFruitViewModel> { }

    public class SearchingViewModel : SearchFruitViewModel
    {
        /// <summary>
        /// Avocado is "green", so the query "A" finds two fruits, but only one of them under the
        /// "red" scope.
        /// </summary>
        public SearchingViewModel() { ((ObservableCollection<Fruit>)Items).Add(new Fruit("Avocado", "green")); }
    }

    [ImportBinding(typeof(FruitBindingProvider))]
    public class SearchingTableViewController : UITableViewController<SearchingViewModel>
    {
        public override bool AllowSearching { get { return true; } }
        /// <summary>
        /// Scope button index 1 is "red".
        /// </summary>
        public override string[] SearchScopes { get { return new[] { "All", "red" }; } }
    }

    public class TypedFruitCell : UITableViewCell<FruitListViewModel, Fruit>
    {
        public TypedFruitCell() { }
        public TypedFruitCell(UITableViewCellStyle style, NSString reuseIdentifier) : base(style, reuseIdentifier) { }
    }

    [ImportBinding(typeof(FruitBindingProvider))]
    public class TypedCellTableViewController : UITableViewController<FruitListViewModel>
    {
        public override TableViewCellStyle CellStyle { get { return TableViewCellStyle.Custom; } }
        public override UIViewTemplate CellTemplate { get { return new UIViewTemplate(typeof(TypedFruitCell)); } }
    }

    public class TallHeaderView : UITableViewHeaderFooterView
    {
        /// <summary>
        /// The 30-point frame height is the value the header-height test reads back.
        /// </summary>
        public TallHeaderView(NSString reuseIdentifier) : base(reuseIdentifier) { Frame = new CoreGraphics.CGRect(0, 0, 320, 30); }
    }

    public class FruitHeaderView : UIView
    {
        public FruitHeaderView() { CountLabel = new UILabel(); Divider = new UIView(); }
        /// <summary>
        /// Only CountLabel carries [Outlet]; the test expects FindName to find it and not Divider.
        /// </summary>
        [Outlet] private UILabel CountLabel { get; set; }
        private UIView Divider { get; set; }
    }

    [ImportBinding(typeof(FruitBindingProvider))]
    public class HeaderTableViewController : UITableViewController<FruitListViewModel>
    {
        public override UIViewTemplate HeaderViewTemplate { get { return new UIViewTemplate(typeof(FruitHeaderView)); } }
    }

    [ImportBinding(typeof(FruitBindingProvider))]
    public class FruitTableViewController : UITableViewController<FruitListViewModel>
    {
        public override TableViewCellStyle CellStyle { get { return TableViewCellStyle.Subtitle; } }
    }

    [ImportBinding(typeof(SelectionBindingProvider))]
    public class ChoiceTableViewController : UITableViewController<FruitListViewModel>
    {
        /// <summary>
        /// Public fields let a test change the mode in an object initializer before Show; the
        /// overrides below read them.
        /// </summary>
        public TableViewInteraction Interaction = TableViewInteraction.ChoiceInput;
        public ChoiceInputMode Choice = ChoiceInputMode.Single;
        public EditingOptions Editing = EditingOptions.AllowEditing | EditingOptions.AllowMultipleSelection;

        public override TableViewInteraction InteractionMode { get { return Interaction; } }
        public override ChoiceInputMode ChoiceInputMode { get { return Choice; } }
        public override EditingOptions EditingOptions { get { return Editing; } }
    }

    public class ListScreenTests
    {
        /// <summary>
        /// Generic so the caller gets back the concrete controller type.
        /// </summary>
        private static TScreen Show<TScreen>(TScreen screen) where TScreen : UIViewController
        {
            TestHost.Launch();
            var navigation = (UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController;
            navigation.PushViewController(screen, false);
            MainThread.Drain();
            return screen;
        }

        [Fact]
        public void RowsShowTheItemsAndFollowTheCollection()
        {
            var screen = Show(new FruitTableViewController());
            var table = screen.TableView;
            var items = (ObservableCollection<Fruit>)screen.ViewModel.Items;
            Assert.Equal(new[] { "Apple", "Banana" }, table.VisibleCells.Select(o => o.TextLabel.Text));
            Assert.Equal("yellow", table.VisibleCells[1].DetailTextLabel.Text);

            Assert.Equal(new CoreGraphics.CGSize(3, 2), table.VisibleCells[0].ImageView.Image.Size);

            // Starting from [Apple, Banana]: the add gives [Apple, Banana, Cherry], the removal
            // [Banana, Cherry], the replacement [Blueberry, Cherry] and the move [Cherry,
            // Blueberry].
            items.Add(new Fruit("Cherry"));
            items.RemoveAt(0);
            items[0] = new Fruit("Blueberry");
            items.Move(0, 1);
            MainThread.Drain();
            Assert.Equal(new[] { "Cherry", "Blueberry" }, table.VisibleCells.Select(o => o.TextLabel.Text));

            // Fruit does not notify changes, so the new name reaches the row only through
            // OnDataChanged.
            items[0].Name = "Sour cherry";
            ((IDataChangeTracker)screen.ViewModel).OnDataChanged(items[0]);
            Assert.Equal("Sour cherry", table.VisibleCells[0].TextLabel.Text);

            items.Clear();
            Assert.Empty(table.VisibleCells);
        }
    
        private static void Tap(UITableView table, int row, int section = 0) { table.TapRow(NSIndexPath.FromRowSection(row, section)); }

        private static UITableViewCellAccessory[] Marks(UITableView table) { return table.VisibleCells.Select(o => o.Accessory).ToArray(); }

        [Fact]
        public void SingleChoiceMarksTheSelectedItemBothWays()
        {
            var screen = Show(new ChoiceTableViewController());
            var table = screen.TableView;
            var items = screen.ViewModel.Items.ToList();

            Tap(table, 1);
            Assert.Same(items[1], screen.ViewModel.SelectedItem);
            Assert.Equal(new[] { UITableViewCellAccessory.None, UITableViewCellAccessory.Checkmark }, Marks(table));
            // In choice mode the checkmark shows the choice and the row itself is not left
            // selected.
            Assert.Null(table.IndexPathForSelectedRow);

            screen.ViewModel.SelectedItem = items[0];
            Assert.Equal(new[] { UITableViewCellAccessory.Checkmark, UITableViewCellAccessory.None }, Marks(table));
        }

        [Fact]
        public void MultipleChoiceTogglesSelectedItemsBothWays()
        {
            var screen = Show(new ChoiceTableViewController { Choice = ChoiceInputMode.Multiple });
            var table = screen.TableView;
            var items = screen.ViewModel.Items.ToList();

            Tap(table, 0);
            Tap(table, 1);
            // The second tap on row 0 clears it again, leaving only Banana.
            Tap(table, 0);
            Assert.Equal(new[] { items[1] }, screen.ViewModel.SelectedItems);
            Assert.Equal(new[] { UITableViewCellAccessory.None, UITableViewCellAccessory.Checkmark }, Marks(table));

            screen.ViewModel.SelectedItems.Add(items[0]);
            Assert.Equal(new[] { UITableViewCellAccessory.Checkmark, UITableViewCellAccessory.Checkmark }, Marks(table));
        }

        [Fact]
        public void RowsSelectedWhileEditingFillSelectedItemsBothWays()
        {
            var screen = Show(new ChoiceTableViewController { Interaction = TableViewInteraction.Standard });
            var table = screen.TableView;
            var items = screen.ViewModel.Items.ToList();

            Tap(table, 0);
            Assert.Same(items[0], screen.ViewModel.SelectedItem);
            // Outside edit mode a tap sets SelectedItem only.
            Assert.Empty(screen.ViewModel.SelectedItems);

            screen.SetEditing(true, false);
            Tap(table, 1);
            Assert.Equal(new[] { items[1] }, screen.ViewModel.SelectedItems);
            screen.ViewModel.SelectedItems.Add(items[0]);
            // Adding to SelectedItems selects the matching row, so two rows are selected.
            Assert.Equal(2, table.IndexPathsForSelectedRows.Length);
            Tap(table, 1);
            Assert.Equal(new[] { items[0] }, screen.ViewModel.SelectedItems);

            screen.SetEditing(false, false);
            // Leaving edit mode empties SelectedItems.
            Assert.Empty(screen.ViewModel.SelectedItems);
        }

        [Fact]
        public void EditingChangesReachTheEditableListViewModel()
        {
            var screen = Show(new EditingTableViewController());
            var table = screen.TableView;
            var model = screen.ViewModel;
            var edit = screen.NavigationItem.RightBarButtonItem;

            // Sends the Edit button's action, as a tap on the button would.
            UIApplication.SharedApplication.SendAction(edit.Action, edit.Target, edit, null);
            Assert.True(model.IsEditing);
            Assert.True(table.Editing);
            model.ToggleEditModeCommand.Execute(null);
            Assert.False(screen.Editing);

            // Trace: the delete removes Apple, giving [Banana]; the insert on row 0 logs "Add
            // Banana" and gives [Cherry, Banana]; the drag from 0 to 1 gives [Banana, Cherry].
            var delete = table.SwipeRow(NSIndexPath.FromRowSection(0, 0));
            table.TapRowAction(delete.Single(), NSIndexPath.FromRowSection(0, 0));
            table.Source.CommitEditingStyle(table, UITableViewCellEditingStyle.Insert, NSIndexPath.FromRowSection(0, 0));
            table.DragRow(NSIndexPath.FromRowSection(0, 0), NSIndexPath.FromRowSection(1, 0));
            Assert.Equal(new[] { "Banana", "Cherry" }, table.VisibleCells.Select(o => o.TextLabel.Text));

            screen.EditActions.Add(new UIEditAction("Flag"));
            screen.Appearance.ToggleEditModeOnCellActions = true;
            // With ToggleEditModeOnCellActions on, the swipe enters edit mode; Single requires
            // that Flag is the only action offered.
            var actions = table.SwipeRow(NSIndexPath.FromRowSection(1, 0));
            Assert.True(screen.Editing);
            table.TapRowAction(actions.Single(), NSIndexPath.FromRowSection(1, 0));
            // ExecuteEditAction set ShouldEndEditing, so edit mode ends after the tap.
            Assert.False(screen.Editing);
            Assert.Equal(new[] { "Delete Apple", "Add Banana", "Reorder Cherry 0>1", "Flag Cherry" }, model.Changes);
        }

        [Fact]
        public void CustomCellsComeFromTheTemplateSelectorWithTheirOwnHeights()
        {
            var screen = Show(new NoteTableViewController());
            var table = screen.TableView;
            var cells = table.VisibleCells;
            Assert.IsType<NoteCell>(cells[0]);
            Assert.IsType<BadgeCell>(cells[1]);
            Assert.Equal(new[] { "Apple", "Banana" }, cells.Select(o => ((NoteCell)o).NameLabel.Text));
            Assert.Equal(new nfloat[] { 50, 60 }, cells.Select(o => o.Frame.Height));

            var source = (DynamicHeightTableSource)table.Source;
            screen.ViewModel.Items.First().Name = "Pear";
            // Heights are cached: after the rename the source still returns 50 until
            // InvalidateRowCache, then 40 for "Pear".
            Assert.Equal(50, (double)source.GetHeightForRow(table, NSIndexPath.FromRowSection(0, 0)));
            source.InvalidateRowCache();
            Assert.Equal(40, (double)source.GetHeightForRow(table, NSIndexPath.FromRowSection(0, 0)));
        }

        [Fact]
        public void TypedCellsGetTheirItemAndViewModel()
        {
            var screen = Show(new TypedCellTableViewController());
            var cell = Assert.IsType<TypedFruitCell>(screen.TableView.VisibleCells[1]);
            Assert.Same(screen.ViewModel.Items.ElementAt(1), cell.Item);
            Assert.Same(screen.ViewModel, cell.ViewModel);
        }

        [Fact]
        public void ReachingTheEndLoadsMoreItemsOnce()
        {
            var screen = Show(new PagedTableViewController());
            var table = screen.TableView;
            // A 60-point table shows only a few rows, so scrolling can reach the end.
            table.Frame = new CoreGraphics.CGRect(0, 0, 320, 60);
            var model = screen.ViewModel;
            // The first batch brings the list to 12 items.
            model.FinishLoading();

            table.SetContentOffset(new CoreGraphics.CGPoint(0, table.ContentSize.Height - 60), true);
            // The second scroll to the end must not start another load while IsDataLoading is
            // still true; the footer shows a spinner meanwhile.
            table.SetContentOffset(new CoreGraphics.CGPoint(0, table.ContentSize.Height - 50), true);
            Assert.Equal(1, model.Loads);
            Assert.IsType<UIActivityIndicatorView>(table.TableFooterView);

            model.FinishLoading();
            Assert.Null(table.TableFooterView);
            // After the second batch the 22 items all have cells and the spinner footer is gone.
            Assert.Equal(22, table.VisibleCells.Length);
            table.SetContentOffset(new CoreGraphics.CGPoint(0, table.ContentSize.Height - 60), true);
            // Loading has finished and 22 < 30, so reaching the end loads again.
            Assert.Equal(2, model.Loads);
        }

        [Fact]
        public void TappedRowNavigatesToItsTargetWithTheItem()
        {
            var screen = Show(new NavigationTableViewController());
            Tap(screen.TableView, 1);
            MainThread.Drain();

            var detail = Assert.IsType<FruitDetailViewController>(screen.NavigationController.TopViewController);
            Assert.Same(screen.ViewModel.Items.ElementAt(1), detail.ViewModel.Data);
            // Navigation interaction gives rows a disclosure indicator.
            Assert.Equal(UITableViewCellAccessory.DisclosureIndicator, screen.TableView.VisibleCells[0].Accessory);
        }

        [Fact]
        public void SearchControllerFiltersIntoTheResultsScreen()
        {
            TestHost.Launch();
            var search = new FruitSearchController();
            var results = Assert.IsType<SearchResultsViewController>(search.SearchResultsController);
            Assert.Same(results.ViewModel, search.ViewModel);
            // Reading View makes the results screen load its view before searching.
            _ = results.View;

            search.SearchBar.BecomeFirstResponder();
            search.SearchBar.InsertText("B");
            // "B" matches only Banana.
            Assert.Equal(new[] { "Banana" }, results.TableView.VisibleCells.Select(o => o.TextLabel.Text));

            var model = new SearchFruitViewModel();
            // Constructed with a view model, the search controller uses that same instance.
            Assert.Same(model, new UISearchController<SearchFruitViewModel>(model).ViewModel);
        }

        [Fact]
        public void SearchDisplayFiltersByQueryAndScope()
        {
            var screen = Show(new SearchingTableViewController());
            var searchBar = screen.SearchBar;
            var results = screen.SearchDisplayController.SearchResultsTableView;
            Assert.Same(searchBar, screen.TableView.TableHeaderView);

            searchBar.BecomeFirstResponder();
            searchBar.InsertText("A");
            // "A" matches Apple and Avocado; scope index 1 ("red") then leaves Apple.
            Assert.Equal(new[] { "Apple", "Avocado" }, results.VisibleCells.Select(o => o.TextLabel.Text));
            searchBar.SelectedScopeButtonIndex = 1;
            Assert.Equal(new[] { "Apple" }, results.VisibleCells.Select(o => o.TextLabel.Text));

            // Once the scope titles are removed, the reload is expected to drop the colour filter
            // and list both "A" fruits again.
            searchBar.ScopeButtonTitles = null;
            Assert.True(screen.SearchDisplayController.Delegate.ShouldReloadForSearchScope(screen.SearchDisplayController, 0));
            Assert.Equal(new[] { "Apple", "Avocado" }, results.VisibleCells.Select(o => o.TextLabel.Text));
        }

        [Fact]
        public void OnlyOutletsOfTheHeaderViewAreRegisteredByName()
        {
            var screen = Show(new HeaderTableViewController());
            Assert.IsType<UILabel>(screen.FindName("CountLabel"));
            Assert.Null(screen.FindName("Divider"));
        }

        [Fact]
        public void DisposingASearchingScreenLeavesTheResultsTableAlone()
        {
            var screen = Show(new SearchingTableViewController());
            var results = screen.SearchDisplayController.SearchResultsTableView;
            screen.Dispose();
            // Disposing the searching screen must leave the results table's 44-point row height in
            // place.
            Assert.Equal(44, (double)results.RowHeight);
        }

        [Fact]
        public void TableSourceOnATableOfItsOwnUsesThatTable()
        {
            var screen = Show(new BasketTableViewController());
            var table = new UITableView();
            table.RegisterClassForHeaderFooterViewReuse(typeof(TallHeaderView), "HeaderTableCell");
            // The source is handed its own table, which has TallHeaderView registered; the
            // 30-point height shows that the source used that table's header.
            var source = new ObservableTableSource(screen, new ItemBindingDescription { ItemsMemberPath = "Items" }, screen.ViewModel, table);
            Assert.Equal(30, (double)source.GetHeightForHeader(table, 0));
        }

        [Fact]
        public void GroupsMakeSectionsWithHeadersAndAnIndex()
        {
            var screen = Show(new BasketTableViewController());
            var table = screen.TableView;
            var source = table.Source;
            Assert.Equal(2, (int)source.NumberOfSections(table));
            Assert.Equal(new[] { "A", "B" }, table.Subviews.OfType<UITableViewHeaderFooterView>().Select(o => o.TextLabel.Text));
            // 27 index titles are expected; "b" at 1 and "#" at 26 both map to section 1, the "B"
            // section.
            Assert.Equal(27, source.SectionIndexTitles(table).Length);
            Assert.Equal(1, (int)source.SectionFor(table, "b", 1));
            Assert.Equal(1, (int)source.SectionFor(table, "#", 26));

            ((ObservableCollection<Fruit>)screen.ViewModel.Items).Add(new Fruit("Cherry"));
            MainThread.Drain();
            Assert.Equal(new[] { "A", "B", "C" }, table.Subviews.OfType<UITableViewHeaderFooterView>().Select(o => o.TextLabel.Text));
            Assert.Equal("Cherry", table.CellAt(NSIndexPath.FromRowSection(0, 2)).TextLabel.Text);
        }
    }
}
