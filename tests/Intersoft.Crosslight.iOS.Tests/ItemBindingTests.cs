/*
 * Checks two-way bindings inside a table row. TaskListViewController builds its rows from
 * TaskCell, and TaskListBindingProvider binds each row's DoneButton to the item's IsDone and its
 * NoteView to Note, both two-way. The view model starts with one item whose note is "call". The
 * test presses the button and types into the text view, then reads the results from that same item
 * object.
 */
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    /// <summary>
    /// Raises no change notifications; the test reads the values written back into the object
    /// directly.
    /// </summary>
    public class TodoItem
    {
        public string Note { get; set; }
        public bool IsDone { get; set; }
    }

    public class TaskListViewModel : ListViewModelBase<TodoItem>
    {
        public TaskListViewModel()
        {
            SourceItems = new List<TodoItem> { new TodoItem { Note = "call" } };
        }
    }

    // A row template with a check button and a note editor.
    public class TaskCell : UITableViewCell
    {
        /// <summary>
        /// Both constructors call Initialize, so the subviews exist however the cell is created.
        /// </summary>
        public TaskCell(System.IntPtr handle) : base(handle) { Initialize(); }
        public TaskCell() { Initialize(); }

        private void Initialize()
        {
            ContentView.AddSubviews(DoneButton = new UIButton(), NoteView = new UITextView());
        }

        public UIButton DoneButton { get; private set; }
        public UITextView NoteView { get; private set; }
    }

    [ImportBinding(typeof(TaskListBindingProvider))]
    public class TaskListViewController : UITableViewController<TaskListViewModel>
    {
        public override UIViewTemplate CellTemplate { get { return new UIViewTemplate(typeof(TaskCell)); } }
    }

    public class TaskListBindingProvider : BindingProvider
    {
        public TaskListBindingProvider()
        {
            var item = new ItemBindingDescription();
            item.ItemBindings.Add(new BindingContext("DoneButton", BindableProperties.IsCheckedProperty, new BindingDescription("IsDone", BindingMode.TwoWay)));
            item.ItemBindings.Add(new BindingContext("NoteView", BindableProperties.TextProperty, new BindingDescription("Note", BindingMode.TwoWay)));
            // The row bindings are attached to the table through ItemTemplateBindingProperty.
            AddBinding("TableView", BindableProperties.ItemTemplateBindingProperty, item, true);
        }
    }

    public class ItemBindingTests
    {
        [Fact]
        public void ItemAdaptersInARowWriteTheButtonsCheckAndTheNoteBackToTheItem()
        {
            var screen = ControlBindingTests.Show(new TaskListViewController());
            var task = screen.ViewModel.Items.First();
            var cell = (TaskCell)screen.TableView.CellAt(NSIndexPath.FromRowSection(0, 0));

            Assert.Equal("call", cell.NoteView.Text);
            // A touch-up on the button must both mark it selected and write true into IsDone.
            cell.DoneButton.SendActionForControlEvents(UIControlEvent.TouchUpInside);
            Assert.True(cell.DoneButton.Selected);
            Assert.True(task.IsDone);

            // The text view must be first responder before InsertText can edit it.
            cell.NoteView.BecomeFirstResponder();
            cell.NoteView.InsertText(" back");
            // A newline is expected to end editing and commit the text: "call" plus " back" gives
            // "call back".
            cell.NoteView.InsertText("\n");
            Assert.False(cell.NoteView.IsFirstResponder);
            Assert.Equal("call back", task.Note);
        }
    }
}
