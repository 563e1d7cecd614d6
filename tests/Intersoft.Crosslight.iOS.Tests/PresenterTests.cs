/*
 * Checks the iOS presenters obtained from the presenter service: message alerts, toasts, action
 * sheets and activity indicators. Each test launches the host and shows something through a
 * presenter. It then finds the resulting view among the key window's subviews or an owner's
 * subviews. Finally it dismisses the view to check that the callback fires and the view leaves its
 * superview. SetOwner decides where the next presentation appears: in a given view, in a view
 * model's screen view, or from a bar button item; without an owner, the key window is used.
 */
using System;
using System.Linq;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.iOS.Views;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    public class PresenterTests
    {
        static StartViewModel Start()
        {
            TestHost.Launch();
            return (StartViewModel)ServiceProvider.GetService<IApplicationService>().GetContext().RootViewModel;
        }

        /// <summary>
        /// Resolves the presenter registered for interface T.
        /// </summary>
        static T Presenter<T>() where T : class, IPresenter { return ServiceProvider.GetService<IPresenterService>().GetPresenter<T>(); }

        static UIWindow Window { get { return UIApplication.SharedApplication.KeyWindow; } }

        /// <summary>
        /// The start screen's view, where presenters draw when the start view model is their owner.
        /// </summary>
        static UIView StartView(StartViewModel start) { return ((UINavigationController)Window.RootViewController).TopViewController.View; }

        [Fact]
        public void MessageShowsAnAlertAndHandsTheChosenButtonToTheCallback()
        {
            Start();
            var chosen = -1;

            Presenter<IMessagePresenter>().Show("Saved?", "Order", new[] { "Yes", "No" }, i => chosen = i);
            var alert = Window.Subviews.OfType<UIAlertView>().Single();
            // The second argument to Show becomes the alert title and the first becomes its
            // message.
            Assert.Equal(new[] { "Order", "Saved?", "Yes", "No" }, new[] { alert.Title, alert.Message, alert.ButtonTitle(0), alert.ButtonTitle(1) });

            alert.DismissWithClickedButtonIndex(1, true);
            // Clicking button 1 passes index 1 to the callback and removes the alert from the
            // window.
            Assert.Equal(1, chosen);
            Assert.DoesNotContain(alert, Window.Subviews);
        }

        [Fact]
        public void ToastShowsOnTheOwnersViewAtItsGravityAndGoesAfterItsDuration()
        {
            var start = Start();
            var view = StartView(start);

            // Settings built with the view model place the toast on that screen's view; the
            // 0.05-second duration lets it expire within the sleep below.
            Presenter<IToastPresenter>().Show("Saved", null, null, new ToastSettings(start) { DisplayDuration = 0.05, Gravity = ToastGravity.Bottom });
            var toast = view.Subviews.Last();
            // Bottom gravity centres the toast 10 points above the bottom edge; for a 568-high
            // view and a 40-high toast, Y = 568 - 20 - 10 = 538.
            Assert.Equal(view.Bounds.Height - toast.Frame.Height / 2 - 10, toast.Center.Y, 0);
            Assert.Equal(1, toast.Alpha, 3);

            // Sleeps well past the duration, then drains main-thread work so the removal can run.
            System.Threading.Thread.Sleep(200);
            MainThread.Drain();
            Assert.Null(toast.Superview);
        }

        [Fact]
        public void ToastOwnerComesFromThePresenterOrTheKeyWindow()
        {
            var start = Start();
            var owner = new UIView(new CoreGraphics.CGRect(0, 0, 200, 100));
            var presenter = Presenter<IToastPresenter>();

            presenter.SetOwner(owner);
            presenter.Show("One", null, null, new ToastSettings { Gravity = ToastGravity.Center });
            // Centre gravity on a 200 by 100 owner puts the toast's centre at (100, 50).
            Assert.Equal(new CoreGraphics.CGPoint(100, 50), owner.Subviews.Single().Center);

            var before = Window.Subviews.Length;
            // The owner set above serves one Show only: this second toast goes to the key window,
            // and the owner still holds a single subview.
            presenter.Show("Two", null, null, new ToastSettings { Gravity = ToastGravity.Center });
            Assert.Equal(before + 1, Window.Subviews.Length);
            Assert.Single(owner.Subviews);
        }

        [Fact]
        public void TopToastSitsBelowTheStatusAndNavigationBars()
        {
            Start();
            var presenter = Presenter<IToastPresenter>();

            presenter.Show("Top", null, null, new ToastSettings { Gravity = ToastGravity.Top });
            var toast = Window.Subviews.Last();
            // Status bar height (0 when hidden) plus a 44-point navigation bar; the toast's top is
            // expected 10 points below that.
            var bars = (UIApplication.SharedApplication.StatusBarHidden ? 0 : UIApplication.SharedApplication.StatusBarFrame.Height) + 44;
            Assert.Equal(bars + 10, toast.Frame.Top, 0);
        }

        [Fact]
        public void ActionSheetFromABarButtonHandsTheChosenIndexAndDismisses()
        {
            Start();
            var chosen = -2;
            var presenter = Presenter<IActionPresenter>();

            presenter.SetOwner(new UIBarButtonItem(UIBarButtonSystemItem.Action));
            // Index 2 is passed as the cancel index and becomes the sheet's CancelButtonIndex.
            presenter.Show("Share", new[] { "Mail", "Message", "Cancel" }, -1, 2, i => chosen = i);
            var sheet = Window.Subviews.OfType<UIActionSheet>().Single();
            Assert.Equal(2, (int)sheet.CancelButtonIndex);
            sheet.DismissWithClickedButtonIndex(1, true);
            Assert.Equal(1, chosen);

            presenter.SetOwner(new UIBarButtonItem(UIBarButtonSystemItem.Action));
            // The overload without indexes; dismissing through the presenter removes the sheet and
            // reports -1 to the callback.
            presenter.Show("Share", new[] { "Mail" }, i => chosen = i);
            sheet = Window.Subviews.OfType<UIActionSheet>().Single();
            presenter.Dismiss();
            Assert.Null(sheet.Superview);
            Assert.Equal(-1, chosen);
        }

        [Fact]
        public void ActionSheetFromTheViewModelShowsInItsView()
        {
            var start = Start();
            var presenter = Presenter<IActionPresenter>();

            // With a view model as owner, the sheet appears in that screen's view rather than in
            // the window.
            presenter.SetOwner(start);
            presenter.Show("Sort", new[] { "Name", "Date" }, i => { });
            Assert.Single(StartView(start).Subviews.OfType<UIActionSheet>());
        }

        [Fact]
        public void ActivityShowsOneAtATimeWithItsStyleAndHides()
        {
            var start = Start();
            var view = StartView(start);
            var presenter = Presenter<IActivityPresenter>();

            presenter.SetOwner(start);
            presenter.Show("Loading", ActivityStyle.Gray);
            var box = view.Subviews.Last();
            var spinner = box.Subviews.OfType<UIActivityIndicatorView>().Single();
            Assert.True(spinner.IsAnimating);
            // The test expects a Gray request to yield a White spinner.
            Assert.Equal(UIActivityIndicatorViewStyle.White, spinner.ActivityIndicatorViewStyle);
            var label = box.Subviews.OfType<UILabel>().Single();
            Assert.Equal("Loading", label.Text);

            var count = Window.Subviews.Length;
            // A second Show adds nothing to the window, so only one activity view is up at a time.
            Presenter<IActivityPresenter>().Show("Again");
            Assert.Equal(count, Window.Subviews.Length);

            presenter.Hide();
            Assert.Null(box.Superview);
        }

        [Fact]
        public void ActivityToastWithAnOverlayCoversItsOwner()
        {
            Start();
            var owner = new UIView(new CoreGraphics.CGRect(0, 0, 300, 300));
            // Overlay on, centre gravity, a 300 by 300 owner and a duration of -1; the test hides
            // it explicitly.
            var toast = new UIActivityToastView { Settings = new ActivityToastSettings(owner) { OverlayEnabled = true, Gravity = ToastGravity.Center, DisplayDuration = -1 } };
            toast.Show(owner);
            Assert.Equal(owner.Bounds, owner.Subviews[0].Frame);
            // The overlay fills the owner at index 0, and the 100 by 100 box sits above it,
            // centred at (100, 100).
            Assert.Equal(new CoreGraphics.CGRect(100, 100, 100, 100), owner.Subviews[1].Frame);
            toast.Hide();
            // Hide removes both the overlay and the box.
            Assert.Empty(owner.Subviews);

            toast = new UIActivityToastView("Wait", ActivityStyle.Minimalist) { Settings = new ActivityToastSettings { HorizontalPadding = 20, VerticalPadding = 5, DisplayDuration = -1 } };
            toast.Show(owner);
            // Minimalist style with padding of 20 horizontal and 5 vertical puts the spinner at
            // (20, 5) inside the box.
            Assert.Equal(new CoreGraphics.CGPoint(20, 5), owner.Subviews[0].Subviews.OfType<UIActivityIndicatorView>().Single().Frame.Location);
            toast.Hide();
        }
    }
}
