/*
 * Checks that a segmented bar controller builds one segment per navigation item of its multi-page
 * view model, puts the control in the navigation bar's title view, and swaps the shown child
 * screen when a segment is chosen. The test drives the selection both ways. A segment change from
 * the control updates SelectedIndex and SelectedViewModel, and setting SelectedIndex on the view
 * model moves the control and the screen back.
 */
using System.Linq;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    public class InboxViewModel : ViewModelBase { }
    public class ArchiveViewModel : ViewModelBase { }
    public class InboxViewController : UIViewController<InboxViewModel> { }
    public class ArchiveViewController : UIViewController<ArchiveViewModel> { }

    public class MailPagesViewModel : MultiPageViewModelBase
    {
        public MailPagesViewModel()
        {
            // Each item's title becomes a segment title, and its target view model type picks the
            // screen. The array order sets the segment index, so Inbox is 0 and Archive is 1.
            Items = new[]
            {
                new NavigationItem { Title = "Inbox", Target = new NavigationTarget(typeof(InboxViewModel)) },
                new NavigationItem { Title = "Archive", Target = new NavigationTarget(typeof(ArchiveViewModel)) }
            };
        }
    }

    /// <summary>
    /// Everything is inherited; the class only ties the base controller to MailPagesViewModel.
    /// </summary>
    public class MailPagesController : UISegmentedBarController<MailPagesViewModel> { }

    public class SegmentedBarTests
    {
        [Fact]
        public void ChoosingASegmentShowsItsScreenAndSetsTheSelectedIndex()
        {
            TestHost.Launch();
            var navigation = (UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController;
            var pages = new MailPagesController();
            navigation.PushViewController(pages, false);
            MainThread.Drain();

            var segments = pages.SegmentedControl;
            Assert.Same(segments, pages.NavigationItem.TitleView);
            Assert.Equal(2, (int)segments.NumberOfSegments);
            Assert.Equal("Archive", segments.TitleAt(1));
            // The first segment's screen is shown before any choice is made.
            Assert.IsType<InboxViewController>(pages.ActiveViewController);
            // The active child's view sits directly inside the controller's own view.
            Assert.Same(pages.View, pages.ActiveViewController.View.Superview);

            segments.SelectedSegment = 1;
            // Setting SelectedSegment in code raises no event, so ValueChanged is sent by hand, as
            // a user's tap would send it.
            segments.SendActionForControlEvents(UIControlEvent.ValueChanged);
            MainThread.Drain();

            var archive = Assert.IsType<ArchiveViewController>(pages.ActiveViewController);
            Assert.Same(pages.View, archive.View.Superview);
            // The Inbox controller stays a child, but its view is taken out of the hierarchy.
            Assert.Null(pages.ChildViewControllers.OfType<InboxViewController>().Single().View.Superview);
            Assert.Equal(1, pages.ViewModel.SelectedIndex);
            // The chosen screen's own view model is what the multi-page view model reports as
            // selected.
            Assert.Same(archive.ViewModel, pages.ViewModel.SelectedViewModel);

            // Changing the index from the view model side must move both the control and the shown
            // screen back.
            pages.ViewModel.SelectedIndex = 0;
            MainThread.Drain();
            Assert.IsType<InboxViewController>(pages.ActiveViewController);
            Assert.Equal(0, (int)segments.SelectedSegment);
        }
    }
}
