/*
 * Checks the single-selection list the forms layer opens for an editor property. It lists the
 * items of a view model collection, and tapping one writes that item into the editor's model and
 * returns to the editor.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.Forms;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    public class Meal
    {
        public Fruit Favorite { get; set; }
    }

    public class MealEditorViewModel : EditorViewModelBase<Meal>
    {
        public MealEditorViewModel()
        {
            Item = new Meal();
            // The collection the selection list reads through ListSourceMemberPath "Fruits".
            Fruits = new List<Fruit> { new Fruit("Apple"), new Fruit("Banana") };
        }

        public List<Fruit> Fruits { get; private set; }
    }

    public class MealViewController : UIViewController<MealEditorViewModel> { }

    public class SelectionListTests
    {
        [Fact]
        public void SelectionListReturnsTheChosenItemToTheEditor()
        {
            TestHost.Launch();
            var navigation = (UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController;
            var editor = new MealViewController();
            navigation.PushViewController(editor, false);
            MainThread.Drain();

            // Describes the editor property to fill: Favorite on the Meal item, of type Fruit.
            var property = new PropertyDefinition { PropertyName = "Favorite", PropertyType = typeof(Fruit) };
            // Points the list at the editor's Fruits and shows each fruit's Name. Single mode
            // means one tap picks an item and goes back.
            property.AddAttributes(new SelectionInputAttribute(SelectionMode.Single) { ListSourceMemberPath = "Fruits", DisplayMemberPath = "Name" });
            // The property definition travels as navigation data; the selection screen reads it to
            // know what to list and what to set.
            editor.ViewModel.NavigationService.Navigate<SelectionListViewModel>(new NavigationParameter { Data = property });
            MainThread.Drain();

            var selection = Assert.IsType<SelectionTableViewController>(navigation.TopViewController);
            // One row per fruit, in list order.
            Assert.Equal(new[] { "Apple", "Banana" }, selection.TableView.VisibleCells.Select(o => o.TextLabel.Text));
            selection.TableView.TapRow(NSIndexPath.FromRowSection(1, 0));
            MainThread.Drain();

            // The same Fruit instance the list showed, not a copy, ends up in Favorite.
            Assert.Same(editor.ViewModel.Fruits[1], editor.ViewModel.Item.Favorite);
            // The selection screen has been popped, so the editor is on top again.
            Assert.Same(editor, navigation.TopViewController);
        }
    }
}
