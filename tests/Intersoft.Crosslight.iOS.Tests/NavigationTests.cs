/*
 * Exercises the navigation service end to end on a launched test host. Each test starts from the
 * root StartViewModel, navigates by view model type, by registered name or by an explicit target,
 * and then inspects what was shown: the root navigation controller, the presented controller, the
 * split view or the popover. The small view model and controller types declared first are the
 * targets those navigations resolve to. The static DetailViewController.Last lets tests reach a
 * detail controller that never lands on the navigation stack. Tests share process-wide state such
 * as the key window and the device idiom, so a test that changes the idiom sets it back.
 */
using System;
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
    /// Target view model that keeps the NavigatedParameter it receives, so tests can check the
    /// sender and data a navigation handed over.
    /// </summary>
    public class DetailViewModel : ViewModelBase
    {
        public NavigatedParameter Parameter { get; private set; }
        public override void Navigated(NavigatedParameter parameter) { Parameter = parameter; base.Navigated(parameter); }
    }

    public class DetailViewController : UIViewController<DetailViewModel>
    {
        /// <summary>
        /// Every construction overwrites Last, so after a navigation it points to the controller
        /// just created, whether that controller was pushed, presented modally or shown in a
        /// popover.
        /// </summary>
        public DetailViewController() { Last = this; }

        public static DetailViewController Last { get; private set; }
    }

    public class MasterViewModel : ViewModelBase { }

    public class MasterViewController : UIViewController<MasterViewModel> { }

    /// <summary>
    /// Registered as a root view under the name "Split", so navigating to it replaces the window's
    /// root controller instead of pushing onto the start stack.
    /// </summary>
    [RegisterNavigation("Split", IsRootView = true)]
    public class SplitViewController : UIMasterDetailViewController<MasterViewModel> { }

    // A form whose scroll view makes room for the keyboard.
    [RegisterNavigation("Form")]
    public class FormViewController : UIViewController<DetailViewModel>
    {
        /// <summary>
        /// Returning true turns on keeping focused fields visible; the field added 500 points down
        /// is the one the keyboard test focuses.
        /// </summary>
        public override bool AutoScrollToVisible { get { return true; } }
        public override void LoadView() { View = new UIScrollView(UIScreen.MainScreen.Bounds); View.AddSubview(new UITextField(new CGRect(10, 500, 200, 30))); }
    }

    public class SceneViewModel : ViewModelBase { }

    /// <summary>
    /// Names the scene "OrderScene" in storyboard "Orders"; the factory test expects to get back an
    /// OrderSceneViewController, the class registered under that scene name.
    /// </summary>
    [Storyboard("Orders", "OrderScene")]
    public class StoryboardViewController : UIViewController<SceneViewModel> { }

    /// <summary>
    /// Names no storyboard; the factory test expects the storyboard named by the bundle's
    /// UIMainStoryboardFile key to be used instead.
    /// </summary>
    [Storyboard(null)]
    public class MainSceneViewController : UIViewController<SceneViewModel> { }

    [Register("OrderScene")]
    public class OrderSceneViewController : UIViewController<SceneViewModel>
    {
        /// <summary>
        /// The handle constructor is what lets this class be instantiated from a storyboard.
        /// </summary>
        public OrderSceneViewController(IntPtr handle) : base(handle) { }
    }

    public class NavigationTests
    {
        /// <summary>
        /// Launches the test host and returns its root view model, which is the sender every
        /// navigation in these tests starts from.
        /// </summary>
        static StartViewModel Start()
        {
            TestHost.Launch();
            return (StartViewModel)ServiceProvider.GetService<IApplicationService>().GetContext().RootViewModel;
        }

        /// <summary>
        /// The start screen sits in a navigation controller at the window root: pushes show up as
        /// its TopViewController and modals as its PresentedViewController.
        /// </summary>
        static UINavigationController Navigation { get { return (UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController; } }

        [Fact]
        public void PushByTypeShowsTheTargetAndHandsItTheSender()
        {
            var start = Start();

            // Navigate returns true when the target is resolved; the string becomes Parameter.Data
            // on the detail view model, and start becomes its Sender.
            Assert.True(start.NavigationService.Navigate<DetailViewModel>(new NavigationParameter("data")));
            MainThread.Drain();

            var detail = Assert.IsType<DetailViewController>(Navigation.TopViewController);
            Assert.Same(start, detail.ViewModel.Parameter.Sender);
            Assert.Equal("data", detail.ViewModel.Parameter.Data);
        }

        [Fact]
        public void ModalCloseHandsItsResultToTheCallback()
        {
            var start = Start();
            NavigationResult result = null;

            // The callback receives the NavigationResult that the presented detail later passes to
            // Close on its own navigation service.
            start.NavigationService.Navigate<DetailViewModel>(new NavigationParameter(NavigationMode.Modal), r => result = r);
            MainThread.Drain();
            var detail = Assert.IsType<DetailViewController>(Navigation.PresentedViewController);

            detail.ViewModel.NavigationService.Close(new NavigationResult("x"));
            MainThread.Drain();

            // Closing dismisses the modal, so nothing remains presented on the root.
            Assert.Null(Navigation.PresentedViewController);
            Assert.Equal("x", result.Data);
        }

        [Fact]
        public void ModalPresentationTakesItsStylesAndReportsItsDismissal()
        {
            var start = Start();
            // The platform-neutral styles are expected to map onto the UIKit styles of the same
            // names on the presented controller.
            var parameter = new NavigationParameter(NavigationMode.Modal) { ModalTransitionStyle = ModalTransitionStyle.CrossDissolve, ModalPresentationStyle = ModalPresentationStyle.FormSheet };

            start.NavigationService.Navigate<DetailViewModel>(parameter);
            var detail = (DetailViewController)Navigation.PresentedViewController;
            Assert.Equal(UIModalTransitionStyle.CrossDissolve, detail.ModalTransitionStyle);
            Assert.Equal(UIModalPresentationStyle.FormSheet, detail.ModalPresentationStyle);
            NavigationResult dismissed = null;
            // Subscribed before Close so the dismissal is captured; a Close with no result is
            // expected to report the Done action.
            detail.ViewDismissed += (sender, e) => dismissed = e.Result;

            detail.ViewModel.NavigationService.Close();
            Assert.Equal(NavigationResultAction.Done, dismissed.Action);
        }

        [Fact]
        public void ForwardNavigationFromTheMasterSetsTheSplitViewsDetail()
        {
            var start = Start();

            // The split controller takes over the window root, and the application context's root
            // view model becomes the master.
            start.NavigationService.Navigate(new NavigationTarget(typeof(MasterViewModel), "Split", new NavigationParameter { Animated = false }));
            MainThread.Drain();
            var split = Assert.IsType<SplitViewController>(UIApplication.SharedApplication.KeyWindow.RootViewController);
            Assert.IsType<MasterViewModel>(ServiceProvider.GetService<IApplicationService>().GetContext().RootViewModel);

            split.MasterViewModel.NavigationService.Navigate<DetailViewModel>();
            // The detail pane is the second child, a navigation controller whose top is the newly
            // created detail.
            Assert.IsType<DetailViewController>(((UINavigationController)split.ViewControllers[1]).TopViewController);
        }

        [Fact]
        public void PopoverOnATabletClosesFromItsViewModel()
        {
            // The idiom is device-wide state, so the finally block sets it back to Phone even when
            // an assertion fails.
            UIDevice.CurrentDevice.UserInterfaceIdiom = UIUserInterfaceIdiom.Pad;
            try
            {
                var start = Start();
                // A bar button is set as the navigation initiator before the PreferPopover
                // navigation; the two platform flags of 300 and 200 become the popover's content
                // size.
                Intersoft.Crosslight.iOS.Services.NavigationService.LastNavigationInitiator = new UIBarButtonItem(UIBarButtonSystemItem.Add);

                var parameter = new NavigationParameter { PreferPopover = true };
                parameter.AddPlatformFlag("PopoverContentWidth", 300f);
                parameter.AddPlatformFlag("PopoverContentHeight", 200f);
                start.NavigationService.Navigate<DetailViewModel>(parameter);
                var detail = DetailViewController.Last;
                var popover = PopoverManager.GetPopover(detail);
                Assert.Equal(new CGSize(300, 200), popover.PopoverContentSize);
                // The popover does not push anything, so the start controller stays on top.
                Assert.IsType<StartViewController>(Navigation.TopViewController);

                detail.ViewModel.NavigationService.Close();
                Assert.False(popover.PopoverVisible);
                // Closing from the view model hides the popover and drops the PopoverManager entry
                // for the detail.
                Assert.Null(PopoverManager.GetPopover(detail));
            }
            finally
            {
                UIDevice.CurrentDevice.UserInterfaceIdiom = UIUserInterfaceIdiom.Phone;
            }
        }

        [Fact]
        public void ControllerFactoryCreatesByTypeWithAViewModelOrFromAStoryboard()
        {
            Start();
            var viewModel = new SceneViewModel();

            var detail = new DetailViewModel();
            // Given a controller type and a view model, the extension creates that type and
            // assigns the given view model to it.
            var byType = (DetailViewController)Navigation.TopViewController.CreateViewController(typeof(DetailViewController), detail);
            Assert.Same(detail, byType.ViewModel);

            // Called with a null source; the Storyboard attribute leads to the Orders storyboard
            // and its OrderScene, and the given view model is attached.
            var scene = (OrderSceneViewController)UIViewControllerExtensions.CreateViewController(null, typeof(StoryboardViewController), viewModel);
            Assert.Equal("Orders", scene.Storyboard.Name);
            Assert.Same(viewModel, scene.ViewModel);

            // Writing the key into the running bundle's info dictionary supplies the storyboard
            // name used when the attribute names none.
            NSBundle.MainBundle.InfoDictionary[new NSString("UIMainStoryboardFile")] = new NSString("Main");
            var main = UIViewControllerExtensions.CreateViewController(null, typeof(MainSceneViewController), viewModel);
            Assert.Equal("Main", main.Storyboard.Name);
        }

        [Fact]
        public void NavigatingToNoTargetIsRefused()
        {
            var start = Start();
            // A null target is rejected with ArgumentNullException rather than by returning false.
            Assert.Throws<ArgumentNullException>(() => start.NavigationService.Navigate(null));
        }

        [Fact]
        public void CloseFromAResultsViewClosesItsSourceView()
        {
            var start = Start();
            start.NavigationService.Navigate<DetailViewModel>(new NavigationParameter { Animated = false });
            var source = DetailViewController.Last;
            var results = new DetailViewController();
            // Reading View forces this unpushed controller to load its view before the test works
            // with it.
            _ = results.View;

            // The results controller is never pushed; linking it to the pushed detail through
            // SourceViewControllerProperty makes its Close pop that source, which leaves the start
            // screen on top.
            results.SetPropertyValue(UIProperties.SourceViewControllerProperty, source);
            results.ViewModel.NavigationService.Close();

            Assert.IsType<StartViewController>(Navigation.TopViewController);
        }

        [Fact]
        public void KeyboardInsetsTheScrollingFormWhileAFieldIsFocused()
        {
            var start = Start();
            // Navigates by the registered name "Form", which resolves to FormViewController.
            start.NavigationService.Navigate<DetailViewModel>("Form");
            var form = (UIScrollView)Navigation.TopViewController.View;
            var field = (UITextField)form.Subviews.OfType<UITextField>().Single();

            field.BecomeFirstResponder();
            // While the field is first responder, the bottom inset equals the keyboard height; it
            // returns to 0 once focus is resigned.
            Assert.Equal(UIKeyboard.Height, form.ContentInset.Bottom);
            field.ResignFirstResponder();
            Assert.Equal(0, form.ContentInset.Bottom);
        }

        [Fact]
        public void ViewServiceRunsWorkOnTheUIThreadInTheBackgroundAndAfterADelay()
        {
            Start();
            var service = ServiceProvider.GetService<IViewService>();
            var ran = new System.Collections.Concurrent.ConcurrentQueue<string>();

            // Starts two tasks: one delayed by 50 ms, and one run at once that hops back to the UI
            // thread and records whether it is there.
            var later = (System.Threading.Tasks.Task)service.RunOnBackgroundThread(() => ran.Enqueue("delayed"), 50);
            var now = (System.Threading.Tasks.Task)service.RunOnBackgroundThread(() => service.RunOnUIThread(() => ran.Enqueue("ui " + service.IsRunningOnUIThread())), 0);
            // Polls every 10 ms for at most 5000 ms, draining main-thread work each time so the
            // UI-thread callback can run while the test thread waits.
            for (var waited = 0; !(later.IsCompleted && now.IsCompleted) && waited < 5000; waited += 10)
            {
                System.Threading.Thread.Sleep(10);
                MainThread.Drain();
            }

            // The two entries can arrive in either order, so they are sorted before comparing; "ui
            // True" shows the callback ran on the UI thread.
            Assert.Equal(new[] { "delayed", "ui True" }, System.Linq.Enumerable.OrderBy(ran, o => o));
        }
    }
}
