/*
 * Tests two kinds of form row. A list editor shows a collection in a nested table that grows as
 * the collection does. A combo row opens the related item's own form and shows that form's edit
 * when it closes. ResizingListOrder and ResizingListCustomer name their metadata classes through
 * FormMetadataType. In those classes, static fields grouped in section classes declare the rows,
 * and their attributes pick the editors. Show pushes an order form and keeps it in controller;
 * Cell reads a row view from that form, and Find searches a view tree.
 */
using System.Collections.ObjectModel;
using INotifyPropertyChanged = System.ComponentModel.INotifyPropertyChanged;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;
using PropertyChangedEventHandler = System.ComponentModel.PropertyChangedEventHandler;
using System.Linq;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.Forms;
using Intersoft.Crosslight.iOS.Views;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    // A form with a list of lines shown in a resizing table inside its row, and a related customer edited by its own form.
    [FormMetadataType(typeof(ResizingListOrderMetadata))]
    public class ResizingListOrder : INotifyPropertyChanged
    {
        private ResizingListCustomer customer;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Starts with two lines, so the table shows 2 rows until the test adds a third. Additions
        /// reach the table through the collection's own change events, since the property is
        /// get-only and raises no PropertyChanged.
        /// </summary>
        public ObservableCollection<string> Lines { get; } = new ObservableCollection<string> { "Tea", "Rice" };
        /// <summary>
        /// Raising Customer lets bindings on Customer.Name follow a newly assigned customer. Edits
        /// to the customer's own Name come through its own event.
        /// </summary>
        public ResizingListCustomer Customer { get { return customer; } set { customer = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Customer")); } }
    }

    [FormMetadataType(typeof(ResizingListCustomerMetadata))]
    public class ResizingListCustomer : INotifyPropertyChanged
    {
        private string name;
        public event PropertyChangedEventHandler PropertyChanged;
        public string Name { get { return name; } set { name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name")); } }
        public override string ToString() { return Name; }
    }

    public class ResizingListOrderMetadata
    {
        /// <summary>
        /// The static fields are never assigned; only their names, types and attributes describe
        /// the form.
        /// </summary>
        [Section("Order")] public static OrderSection Order;

        public class OrderSection
        {
            [Editor(EditorType.ListView)] public static ObservableCollection<string> Lines;
            /// <summary>
            /// The row displays Customer.Name in its detail label, and selecting it navigates to
            /// ResizingListCustomerViewModel's screen. The test expects that screen to edit the
            /// same customer instance.
            /// </summary>
            [Editor(EditorType.Combo)] [Binding(Path = "Customer.Name")] [NavigateAction(typeof(ResizingListCustomerViewModel))] public static ResizingListCustomer Customer;
        }
    }

    public class ResizingListCustomerMetadata
    {
        [Section("Customer")] public static CustomerSection Customer;

        /// <summary>
        /// Name has no editor attribute, yet the test finds a UITextField in its row.
        /// </summary>
        public class CustomerSection { public static string Name; }
    }

    public class ResizingListOrderViewModel : EditorViewModelBase<ResizingListOrder> { }

    public class ResizingListOrderViewController : UIFormViewController<ResizingListOrderViewModel>
    {
        public ResizingListOrderViewController(ResizingListOrderViewModel viewModel) : base(viewModel) { }
    }

    public class ResizingListCustomerViewModel : EditorViewModelBase<ResizingListCustomer>
    {
        /// <summary>
        /// Item is taken from the navigation data before base.Navigated runs. The cast throws if
        /// the data is not a ResizingListCustomer.
        /// </summary>
        public override void Navigated(NavigatedParameter parameter) { Item = (ResizingListCustomer)parameter.Data; base.Navigated(parameter); }
    }

    public class ResizingListCustomerViewController : UIFormViewController<ResizingListCustomerViewModel> { }

    public class FormListTests
    {
        /// <summary>
        /// The form most recently pushed by Show. Cell reads from it, so Show must run first.
        /// </summary>
        private ResizingListOrderViewController controller;

        /// <summary>
        /// The key window's root must be a UINavigationController, or the cast throws.
        /// </summary>
        private static UINavigationController Navigation { get { return (UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController; } }

        private void Show(ResizingListOrder item)
        {
            TestHost.Launch();
            controller = new ResizingListOrderViewController(new ResizingListOrderViewModel { Item = item });
            Navigation.PushViewController(controller, false);
            MainThread.Drain();
        }

        /// <summary>
        /// Looks up the form property by name and casts its view to FormViewCell.
        /// </summary>
        private FormViewCell Cell(string property) { return (FormViewCell)controller.Form.GetProperty(property).View; }

        private static T Find<T>(UIView view) where T : UIView
        {
            // Depth-first search: it returns the view itself when it is a T, otherwise the first
            // match found among its subviews in order, or null. Select is lazy, so the search
            // stops at the first match.
            return view as T ?? view.Subviews.Select(Find<T>).FirstOrDefault(o => o != null);
        }

        [Fact]
        public void ListRowShowsTheItemsInItsTableAndResizesToThem()
        {
            var item = new ResizingListOrder();
            Show(item);
            var cell = Assert.IsType<ListViewCell>(Cell("Lines"));
            var table = Find<UITableView>(cell);
            // The table must belong to a child view controller whose type name starts with
            // "UIResizingTableViewController", so the check is by name only.
            Assert.Contains(controller.ChildViewControllers, o => o.GetType().Name.StartsWith("UIResizingTableViewController") && ((UITableViewController)o).TableView == table);
            var height = cell.GetHeight();

            Assert.Equal(2, (int)table.Source.RowsInSection(table, 0));
            // Row 1 is the second entry, "Rice".
            Assert.Equal("Rice", table.Source.GetCell(table, NSIndexPath.FromRowSection(1, 0)).TextLabel.Text);

            item.Lines.Add("Salt");
            // the resizing table resizes after a short delay on the main thread
            var deadline = System.DateTime.UtcNow.AddSeconds(10);
            while (table.Frame.Height != 3 * 44 && System.DateTime.UtcNow < deadline) { MainThread.Drain(); System.Threading.Thread.Sleep(5); }

            Assert.Equal(3, (int)table.Source.RowsInSection(table, 0));
            Assert.Equal(3 * 44, (double)table.Frame.Height);
            // The cell reports a taller height once its inner table has grown.
            Assert.True(cell.GetHeight() > height);
        }

        [Fact]
        public void ComboRowOpensTheEditorOfTheRelatedItemAndTakesItsResult()
        {
            var customer = new ResizingListCustomer { Name = "Ann" };
            var item = new ResizingListOrder { Customer = customer };
            Show(item);
            var table = controller.TableView;

            // Calling RowSelected with the combo cell's index path stands for a tap on that row.
            table.Source.RowSelected(table, table.IndexPathForCell(Cell("Customer")));
            MainThread.Drain();
            var editor = Assert.IsType<ResizingListCustomerViewController>(Navigation.TopViewController);
            Assert.Same(customer, editor.ViewModel.Item);

            // The field must become first responder before the insert. The inserted "e" is
            // appended to "Ann", giving "Anne".
            var name = Find<UITextField>((UIView)editor.Form.GetProperty("Name").View);
            name.BecomeFirstResponder();
            name.InsertText("e");
            // Pressing Done in the editor is expected to pop it and put the edited name on both
            // the customer and the order form's combo row.
            UIApplication.SharedApplication.SendAction(editor.DoneButtonItem.Action, editor.DoneButtonItem.Target, editor.DoneButtonItem, null);
            MainThread.Drain();

            Assert.Same(controller, Navigation.TopViewController);
            Assert.Equal("Anne", item.Customer.Name);
            Assert.Equal("Anne", Cell("Customer").DetailTextLabel.Text);
        }
    }
}
