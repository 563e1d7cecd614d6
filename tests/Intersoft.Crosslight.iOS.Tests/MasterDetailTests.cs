/*
 * Builds a small contacts screen from list and detail view models, a binding provider and table
 * controllers, then drives it through taps, the master popover, rotation and cell creation.
 * Selecting a table row updates the list view model's selected item. Through the navigation-target
 * binding, that selection then navigates to a detail view model, which takes the tapped item as
 * its Item. Much of this work is queued on the main thread, so each test drains that queue, or
 * polls with a timeout for the nested screen, before it checks controllers and view models.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    public class Person
    {
        public string Name { get; set; }
    }

    public class PersonListViewModel : ListViewModelBase<Person>
    {
        public PersonListViewModel()
        {
            // Two items, so a tap on row 1 can move the selection away from the first item, which
            // the screens select on their own.
            Items = new List<Person> { new Person { Name = "Ann" }, new Person { Name = "Bob" } };
            // The master button on the detail shows this title, read through the display member
            // path the screen sets.
            Title = "Contacts";
        }
    }

    public class PersonViewModel : DetailViewModelBase<Person>
    {
        public override void Navigated(NavigatedParameter parameter)
        {
            base.Navigated(parameter);
            // The navigation data is the selected list item; data of any other type leaves Item
            // null.
            Item = parameter.Data as Person;
        }
    }
    public class ContactListBindingProvider : BindingProvider
    {
        public ContactListBindingProvider()
        {
            // Points the table's detail navigation at the detail view model, so a selection
            // navigates there with the selected item as data.
            AddBinding("TableView", BindableProperties.DetailNavigationTargetProperty, new NavigationTarget(typeof(PersonViewModel)), true);
            // Keeps the table's selection and the list view model's SelectedItem in step, which
            // the tests read after a tap.
            AddBinding("TableView", BindableProperties.SelectedItemProperty, "SelectedItem");
        }
    }

    [ImportBinding(typeof(ContactListBindingProvider))]
    public class ContactListViewController : UITableViewController<PersonListViewModel>
    {
        /// <summary>
        /// In navigation mode a row tap leads to the detail view, as the tap tests below expect.
        /// </summary>
        public override TableViewInteraction InteractionMode { get { return TableViewInteraction.Navigation; } }
    }
    public class ContactViewController : UIDetailViewController<PersonViewModel> { }

    public class ContactsScreen : UIMasterDetailViewController<PersonListViewModel, PersonViewModel>
    {
        public ContactsScreen(PersonListViewModel viewModel) : base(viewModel) { }
        /// <summary>
        /// Names the master view model property that the detail's master button shows; the first
        /// test shows the button follows later changes to it.
        /// </summary>
        public override string MasterButtonDisplayMemberPath { get { return "Title"; } }
    }

    public class PersonCell : UITableViewCell<PersonListViewModel, Person>
    {
        public PersonCell() { }
        public PersonCell(UITableViewCellStyle style, NSString reuseIdentifier) : base(style, reuseIdentifier) { }
    }

    public class ContactCardsViewController : UITableViewController<PersonListViewModel>
    {
        public override TableViewCellStyle CellStyle { get { return TableViewCellStyle.Custom; } }
        /// <summary>
        /// With the custom style, rows are built from this template, which is why the cell test can
        /// cast a row to the typed cell.
        /// </summary>
        public override UIViewTemplate CellTemplate { get { return new UIViewTemplate(typeof(PersonCell)); } }
    }

    /// <summary>
    /// Takes no view model in its constructor; the nested test shows that its own ViewModel also
    /// serves as the master view model.
    /// </summary>
    public class NestedContactsScreen : UINestedMasterDetailViewController<PersonListViewModel, PersonViewModel> { }

    public class MasterDetailTests
    {
        // Runs the main-thread work queued now and after short delays, as the run loop would.
        static void Settle()
        {
            System.Threading.Thread.Sleep(100);
            MainThread.Drain();
        }

        // Work the screens start after a delay runs on a background thread: wait for its result, draining the main queue.
        static void WaitFor(System.Func<bool> condition)
        {
            // Checks the condition before each 20 ms pause, so a condition that is already true
            // costs nothing. After about 5000 ms (250 rounds) it gives up silently and leaves the
            // failure to the assertions that follow.
            for (var waited = 0; !condition() && waited < 5000; waited += 20)
            {
                System.Threading.Thread.Sleep(20);
                MainThread.Drain();
            }
        }

        static void Tap(UITableViewController controller, int row)
        {
            var indexPath = NSIndexPath.FromRowSection(row, 0);
            // SelectRow alone does not notify the table's delegate or source, so the source's
            // RowSelected is called by hand to take the same path as a user tap. The drain then
            // runs any work queued by it.
            controller.TableView.SelectRow(indexPath, false, UITableViewScrollPosition.None);
            controller.TableView.Source.RowSelected(controller.TableView, indexPath);
            MainThread.Drain();
        }

        [Fact]
        public void SelectingInTheMasterShowsTheDetailBesideIt()
        {
            TestHost.Launch();
            var master = new PersonListViewModel();
            var screen = new ContactsScreen(master);
            // The screen goes in as the window's root, and the drain runs its queued loading work.
            // After that, the first item is already selected and shown in the detail.
            UIApplication.SharedApplication.KeyWindow.RootViewController = screen;
            MainThread.Drain();

            Assert.Same(master, screen.MasterViewModel);
            var list = (ContactListViewController)screen.MasterViewController;
            var detail = (ContactViewController)screen.DetailViewController;
            Assert.Same(master.Items.First(), master.SelectedItem);
            Assert.Same(master.SelectedItem, detail.ViewModel.Item);

            Tap(list, 1);
            // A tap replaces the detail controller, so it is read again from the screen. The new
            // one sits on top of the navigation controller in the screen's second slot.
            detail = (ContactViewController)screen.DetailViewController;
            Assert.Equal("Bob", detail.ViewModel.Item.Name);
            Assert.Same(detail, ((UINavigationController)screen.ViewControllers[1]).TopViewController);

            var masterButton = detail.NavigationItem.LeftBarButtonItem;
            Assert.Equal("Contacts", masterButton.Title);
            // Changing the title after the button exists updates the button, so the title is bound
            // rather than copied once.
            master.Title = "People";
            Assert.Equal("People", masterButton.Title);
        }

        [Fact]
        public void SplitViewMasterButtonShowsTheMasterInAPopoverThatStaysWhileEditing()
        {
            TestHost.Launch();
            var screen = new ContactsScreen(new PersonListViewModel());
            UIApplication.SharedApplication.KeyWindow.RootViewController = screen;
            MainThread.Drain();
            var detail = screen.DetailViewController;
            var masterButton = detail.NavigationItem.LeftBarButtonItem;

            // Fires the master button as a tap would. The popover counts as shown when the
            // master's navigation view has a superview that is in a window.
            UIApplication.SharedApplication.SendAction(masterButton.Action, masterButton.Target, masterButton, null);
            var popover = screen.MasterViewController.NavigationController.View.Superview;
            Assert.NotNull(popover.Window);

            screen.MasterViewController.Editing = true;
            // The popover controller is reachable only through a non-public property on the
            // screen's delegate, so it is read by reflection.
            var popoverController = (UIPopoverController)screen.Delegate.GetType().GetProperty("PopoverController", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen.Delegate);
            // While the master is editing, a user dismissal is refused and the popover stays; once
            // editing ends, the same dismissal closes it.
            popoverController.DismissByUser();
            Assert.True(popoverController.PopoverVisible);
            screen.MasterViewController.Editing = false;
            popoverController.DismissByUser();
            Assert.False(popoverController.PopoverVisible);

            // After turning to landscape, the master button is taken off the detail.
            screen.WillRotate(UIInterfaceOrientation.LandscapeLeft, 0);
            Assert.Null(detail.NavigationItem.LeftBarButtonItem);
        }
    
        [Fact]
        public void NestedMasterDetailShowsBothPanelsAndSwapsTheDetail()
        {
            TestHost.Launch();
            var screen = new NestedContactsScreen();
            var navigation = (UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController;
            navigation.PushViewController(screen, false);
            // The nested screen does its first selection and detail loading after a delay, off the
            // main thread. The test therefore polls until both a selected item and a detail
            // controller exist.
            WaitFor(() => screen.MasterViewModel.SelectedItem != null && screen.DetailViewController != null);

            var list = (ContactListViewController)screen.MasterViewController;
            // The detail controller can be there before its view model has its item, so the wait
            // also covers the view model and the item.
            WaitFor(() => screen.DetailViewController is ContactViewController shownFirst && shownFirst.ViewModel != null && shownFirst.ViewModel.Item != null);
            var first = (ContactViewController)screen.DetailViewController;
            // The master panel is 320 points wide and the detail panel starts at x = 320, so the
            // two sit side by side.
            Assert.Equal(320, (double)list.View.Superview.Frame.Width);
            Assert.Equal(320, (double)first.View.Superview.Frame.X);
            Assert.Same(screen.ViewModel, screen.MasterViewModel);
            Assert.Equal("Ann", screen.MasterViewModel.SelectedItem.Name);
            Assert.Equal("Ann", first.ViewModel.Item.Name);

            Tap(list, 1);
            // A tap swaps in a new detail controller instead of reusing the first, and the new one
            // keeps the same place beside the master.
            WaitFor(() => screen.DetailViewController != first);
            var shown = (ContactViewController)screen.DetailViewController;
            Assert.NotSame(first, shown);
            Assert.Equal("Bob", shown.ViewModel.Item.Name);
            Assert.Equal(320, (double)shown.View.Superview.Frame.X);
        }
    
        [Fact]
        public void TypedCellsFromTheCellTemplateGetTheirItems()
        {
            TestHost.Launch();
            var cards = new ContactCardsViewController();
            ((UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController).PushViewController(cards, false);
            // Pushing the controller and draining lets the table build its rows before a cell is
            // read.
            MainThread.Drain();

            var cell = (PersonCell)cards.TableView.CellAt(NSIndexPath.FromRowSection(1, 0));
            Assert.Equal("Bob", cell.Item.Name);
            Assert.Same(cards.ViewModel, cell.ViewModel);
            // An unknown key gives null instead of raising the usual undefined-key exception.
            Assert.Null(cell.ValueForUndefinedKey(new NSString("Missing")));
        }
    }
}
