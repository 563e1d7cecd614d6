/*
 * Checks collection screens over FruitListViewModel, whose items start as "Apple" and "Banana".
 * The binding provider binds the items and a cell template that puts each item's Title into the
 * cell's TextLabel. It also binds selected items two-way and sets a default detail target of
 * FruitDetailViewModel. Show launches the host, pushes the given screen and drains the main
 * thread. Texts reads the visible cells in reading order. The tests cover change tracking, tap
 * navigation with the item as data, selection while editing, the selection-count title, and
 * keeping the navigation bar state.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CoreGraphics;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    public class FruitCollectionCell : UICollectionViewCell
    {
        /// <summary>
        /// The label is created and added in the constructor so the template's TextLabel binding
        /// has a target as soon as the cell exists.
        /// </summary>
        public FruitCollectionCell(CGRect frame) : base(frame) { ContentView.AddSubview(TextLabel = new UILabel()); }
        public UILabel TextLabel { get; private set; }
    }

    public class FruitCollectionBindingProvider : BindingProvider
    {
        public FruitCollectionBindingProvider()
        {
            var template = new ItemBindingDescription { DisplayMemberPath = "Name", NavigateMemberPath = "Target" };
            // Group bindings apply to each cell: here the "TextLabel" view's Text follows the
            // item's Title.
            template.GroupBindings.Add(new BindingContext("TextLabel", BindableProperties.TextProperty, new BindingDescription("Title")));
            AddBinding("CollectionView", BindableProperties.ItemsSourceProperty, "Items");
            AddBinding("CollectionView", BindableProperties.ItemTemplateBindingProperty, template, true);
            AddBinding("CollectionView", BindableProperties.SelectedItemsProperty, "SelectedItems", BindingMode.TwoWay);
            // Item 0 in the tap test reaches FruitDetailViewController even though only item 1's
            // Target is set, so this default target serves there.
            AddBinding("CollectionView", BindableProperties.DetailNavigationTargetProperty, new NavigationTarget(typeof(FruitDetailViewModel)), true);
        }
    }

    [ImportBinding(typeof(FruitCollectionBindingProvider))]
    public class FruitCollectionViewController : UICollectionViewController<FruitListViewModel>
    {
        /// <summary>
        /// Navigation mode makes a tap navigate outside editing, while the editing options let taps
        /// in edit mode add to a multiple selection.
        /// </summary>
        public override CollectionViewInteraction InteractionMode { get { return CollectionViewInteraction.Navigation; } }
        public override EditingOptions EditingOptions { get { return EditingOptions.AllowEditing | EditingOptions.AllowMultipleSelection; } }
        /// <summary>
        /// Each read returns a new template naming the cell type to create.
        /// </summary>
        public override UIViewTemplate CellTemplate { get { return new UIViewTemplate(typeof(FruitCollectionCell)); } }
    }

    public class FruitSelectionViewController : UISelectionDetailViewController<FruitListViewModel>
    {
        public FruitSelectionViewController(FruitListViewModel viewModel) : base(viewModel)
        {
            TitleText = "Fruits";
            // "{0}" takes the selection count, so two selected fruits give "2 fruits". TitleText
            // is shown when nothing is selected.
            TitleSingleSelectionText = "{0} fruit";
            TitleMultipleSelectionText = "{0} fruits";
            NoSelectionStatusText = "No fruit selected.";
        }

        public override UIViewTemplate CellTemplate { get { return new UIViewTemplate(typeof(FruitCollectionCell)); } }
    }

    public class CollectionScreenTests
    {
        private static UINavigationController Navigation { get { return (UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController; } }

        private static TScreen Show<TScreen>(TScreen screen) where TScreen : UIViewController
        {
            TestHost.Launch();
            Navigation.PushViewController(screen, false);
            MainThread.Drain();
            return screen;
        }

        private static string[] Texts(UICollectionView view)
        {
            // Only cells currently among the subviews are read. Ordering by Y and then X gives
            // row-by-row reading order, independent of subview order.
            return view.Subviews.OfType<FruitCollectionCell>().OrderBy(o => o.Frame.Y).ThenBy(o => o.Frame.X).Select(o => o.TextLabel.Text).ToArray();
        }

        [Fact]
        public void CellsShowTheItemsAndFollowTheCollection()
        {
            var screen = Show(new FruitCollectionViewController());
            var view = screen.CollectionView;
            var items = (ObservableCollection<Fruit>)screen.ViewModel.Items;
            // An ObservableCollection as Items yields an ObservableCollectionSource, which applies
            // collection changes to the cells.
            Assert.IsType<ObservableCollectionSource>(view.Source);
            Assert.Equal(new[] { "Apple", "Banana" }, Texts(view));

            items.Add(new Fruit("Cherry"));
            items[0] = new Fruit("Apricot");
            items.RemoveAt(1);
            // Trace: [Apple, Banana] → add → [Apple, Banana, Cherry] → replace 0 → [Apricot,
            // Banana, Cherry] → remove 1 → [Apricot, Cherry].
            Assert.Equal(new[] { "Apricot", "Cherry" }, Texts(view));
        }

        [Fact]
        public void TappedItemNavigatesWithTheItemAsData()
        {
            var screen = Show(new FruitCollectionViewController());
            var items = (ObservableCollection<Fruit>)screen.ViewModel.Items;
            items[1].Target = new NavigationTarget(typeof(FruitDetailViewModel));

            screen.CollectionView.TapItem(NSIndexPath.FromItemSection(0, 0));
            MainThread.Drain();
            // The detail view model's Data is the tapped item itself, not a copy.
            Assert.Same(items[0], ((FruitDetailViewController)Navigation.TopViewController).ViewModel.Data);

            // Pops back to the collection so the second tap starts from the same screen.
            Navigation.PopViewController(false);
            MainThread.Drain();
            screen.CollectionView.TapItem(NSIndexPath.FromItemSection(1, 0));
            MainThread.Drain();
            Assert.Same(items[1], ((FruitDetailViewController)Navigation.TopViewController).ViewModel.Data);
        }

        [Fact]
        public void ItemsTappedWhileEditingFillSelectedItems()
        {
            var screen = Show(new FruitCollectionViewController());
            var items = screen.ViewModel.Items.ToList();
            // No drain is needed here: the editing change and the selecting tap take effect at
            // once.
            screen.SetEditing(true, false);
            screen.CollectionView.TapItem(NSIndexPath.FromItemSection(1, 0));
            Assert.Equal(new[] { items[1] }, screen.ViewModel.SelectedItems);

            screen.SetEditing(false, false);
            // Leaving edit mode clears the selection.
            Assert.Empty(screen.ViewModel.SelectedItems);
        }

        [Fact]
        public void SelectionStatusScreenCountsTheSelectedItems()
        {
            // The model is created here so the test can change SelectedItems directly and watch
            // the title follow.
            var model = new FruitListViewModel();
            var screen = Show(new FruitSelectionViewController(model));
            Assert.Equal("Fruits", screen.NavigationItem.Title);
            // With nothing selected the status label is fully visible; any selection fades it to
            // alpha 0.
            Assert.Equal(1, (double)screen.StatusTextLabel.Alpha);

            model.SelectedItems.Add(model.Items.First());
            model.SelectedItems.Add(model.Items.Last());
            Assert.Equal("2 fruits", screen.NavigationItem.Title);
            Assert.Equal(0, (double)screen.StatusTextLabel.Alpha);
        }

        [Fact]
        public void NavigationBarStateIsKeptFromWhenTheScreenFirstAppeared()
        {
            TestHost.Launch();
            Navigation.SetNavigationBarHidden(true, false);
            Navigation.PushViewController(new FruitCollectionViewController(), false);
            MainThread.Drain();
            Navigation.PushViewController(new UIViewController(), false);
            MainThread.Drain();
            // The bar was hidden before the collection screen first appeared. It stays hidden
            // after another screen is pushed over it.
            Assert.True(Navigation.NavigationBar.Hidden);
        }
    }
}
