// Tests of the auto-growing text cell (UIResizableTextViewCell) built from a nib in a list screen on the stand-in host.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using UIKit;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    public class GrowingNote
    {
        public string Text { get; set; }
    }

    public class GrowingNotesViewModel : ListViewModelBase<GrowingNote>
    {
        public GrowingNotesViewModel()
        {
            Items = new List<GrowingNote> { new GrowingNote { Text = "first" }, new GrowingNote { Text = "second" } };
        }
    }

    // The app's nib "GrowingNoteCell": a cell with its text view as an outlet.
    public class GrowingNoteCell : UIResizableTextViewCell
    {
        public GrowingNoteCell(IntPtr handle) : base(handle)
        {
            // Frame 300 by 34 at y 4 inside the content view; this is the view the base cell is
            // told to grow, through the TextView override.
            Note = new UITextView(new CGRect(10, 4, 300, 34));
            ContentView.AddSubview(Note);
        }

        public UITextView Note { get; private set; }

        /// <summary>
        /// The base cell measures and resizes whatever this returns, so it must be the same view
        /// the item binding targets by the name "Note".
        /// </summary>
        protected override UITextView TextView { get { return Note; } }
    }

    public class GrowingNotesBindingProvider : BindingProvider
    {
        public GrowingNotesBindingProvider()
        {
            var item = new ItemBindingDescription();
            item.ItemBindings.Add(new BindingContext("Note", BindableProperties.TextProperty, new BindingDescription("Text", BindingMode.TwoWay)));
            AddBinding("TableView", BindableProperties.ItemTemplateBindingProperty, item, true);
        }
    }

    [ImportBinding(typeof(GrowingNotesBindingProvider))]
    public class GrowingNotesViewController : UITableViewController<GrowingNotesViewModel>
    {
        public override TableViewCellStyle CellStyle { get { return TableViewCellStyle.Custom; } }
        public override UIViewTemplate CellTemplate { get { return new UIViewTemplate(UINib.FromName("GrowingNoteCell", null)); } }
    }

    public class ResizableTextCellTests
    {
        [Fact]
        public void TextCellRowGrowsWithItsText()
        {
            TestHost.Launch();
            var screen = new GrowingNotesViewController();
            ((UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController).PushViewController(screen, false);
            MainThread.Drain();
            Func<UITableViewCell> row = () => screen.TableView.CellAt(NSIndexPath.FromRowSection(0, 0));
            // The row starts 42 points tall; the wait loop below keys on that exact value.
            Assert.Equal(42, (double)row().Frame.Height);

            var note = ((GrowingNoteCell)row()).Note;
            note.BecomeFirstResponder();
            note.InsertText(string.Concat(System.Linq.Enumerable.Repeat(" and more", 15)));
            // The row may be resized after InsertText returns, so poll every 20 ms, draining the
            // main queue, for up to 5 s. On timeout the loop just ends and the height asserts
            // fail.
            for (var waited = 0; row().Frame.Height == 42 && waited < 5000; waited += 20)
            {
                System.Threading.Thread.Sleep(20);
                MainThread.Drain();
            }

            // The row keeps the same text view, so the cell was resized in place and the typed
            // text stays.
            Assert.Same(note, ((GrowingNoteCell)row()).Note);
            Assert.Equal(44, (double)note.ContentSize.Height);
            // Row height is the text view's content height plus 6: 44 + 6 = 50.
            Assert.Equal(44 + 6, (double)row().Frame.Height);
            note.ResignFirstResponder();
            // The two-way binding writes back once editing ends; the inserted text follows the
            // original "first".
            Assert.StartsWith("first and more", System.Linq.Enumerable.First(screen.ViewModel.Items).Text);
        }
    }
}
