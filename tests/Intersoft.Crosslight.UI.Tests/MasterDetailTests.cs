/*
 * Shows a contacts list inside a nested master-detail container and checks that the first contact
 * gets selected and that the detail pane can be replaced. The list screen and the container share
 * one ContactsViewModel, and the binding provider's two-way SelectedItem binding and detail
 * navigation target connect the table to ContactViewModel.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation;
using UIKit;
using Intersoft.Crosslight.iOS;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.UI.Tests
{
    public class Contact
    {
        public string Name { get; set; }
    }

    public class ContactsViewModel : ListViewModelBase<Contact>
    {
        public ContactsViewModel()
        {
            // Two contacts, so the initial selection should land on the first, Ann.
            SourceItems = new List<Contact> { new Contact { Name = "Ann" }, new Contact { Name = "Bob" } };
        }
    }

    public class ContactViewModel : DetailViewModelBase<Contact> { }

    // The container shows the contacts list as its master and a contact as its detail.
    public class ContactsMasterDetailViewController : UINestedMasterDetailViewController<ContactsViewModel, ContactViewModel> { }

    [RegisterNavigation(DeviceKind.Tablet)]
    // On a tablet the container stands for the list; the list screen is its master.
    [ImportBinding(typeof(ContactsBindingProvider))]
    public class ContactsViewController : UITableViewController<ContactsViewModel> { }

    public class ContactViewController : UIViewController<ContactViewModel> { }

    public class ContactsBindingProvider : BindingProvider
    {
        public ContactsBindingProvider()
        {
            var itemBinding = new ItemBindingDescription { DisplayMemberPath = "Name" };
            AddBinding("TableView", BindableProperties.ItemsSourceProperty, "Items");
            AddBinding("TableView", BindableProperties.ItemTemplateBindingProperty, itemBinding, true);
            // Two-way, so a selection made in the table is written back to the view model's
            // SelectedItem, which the test waits on.
            AddBinding("TableView", BindableProperties.SelectedItemProperty, "SelectedItem", BindingMode.TwoWay);
            AddBinding("TableView", BindableProperties.DetailNavigationTargetProperty, new NavigationTarget(typeof(ContactViewModel)), true);
        }
    }

    public class MasterDetailTests
    {
        [Fact]
        public void TheFirstItemIsSelectedAndTheDetailSwaps()
        {
            TestApp.Launch();
            // Showing the list view model yields the container, with the list screen as master and
            // a ContactViewController as detail.
            var container = Assert.IsType<ContactsMasterDetailViewController>(TestApp.Show<ContactsViewModel>());
            var master = Assert.IsType<ContactsViewController>(container.MasterViewController);
            var firstDetail = Assert.IsType<ContactViewController>(container.DetailViewController);

            // The initial selection runs 10 ms after the container's view loads.
            for (var i = 0; i < 100 && container.ViewModel.SelectedItem == null; i++)
                System.Threading.Thread.Sleep(10);

            // The wait above gives up after 100 tries, about one second; after it the master must
            // share the container's view model and Ann must be selected.
            Assert.Same(container.ViewModel, master.ViewModel);
            Assert.Equal("Ann", ((Contact)container.ViewModel.SelectedItem).Name);

            var detail = new ContactViewController();
            // Replacing the detail makes the new controller a child of the container, detaches the
            // first detail and puts the new view alone in the container's second subview, the
            // detail pane.
            container.SetDetailViewController(detail, false);

            Assert.Same(detail, container.DetailViewController);
            Assert.Same(container, detail.ParentViewController);
            Assert.Null(firstDetail.ParentViewController);
            Assert.Same(detail.View, Assert.Single(container.View.Subviews[1].Subviews));
            Assert.True(container.IsDetailViewControllerOfType(typeof(ContactViewController)));
        }
    }
}
