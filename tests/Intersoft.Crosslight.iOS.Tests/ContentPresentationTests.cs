/*
 * Checks content presenters: dialogs through the dialog presenter, an overlay modal registered by
 * name, and view transitions. Start launches the host and returns the root StartViewModel. Dialog
 * fetches the dialog presenter and sets its owner before Show or Dismiss is called on it. The
 * tests find presenter views by tag, 100 for the overlay and 101 for the content container, and
 * Descendants walks the whole view tree. ChoiceViewController turns on tap-to-dismiss.
 * OverlayViewController registers under "Overlay" with a 400 by 200 preferred size and an entry
 * transition read from a static property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    public class ChoiceViewModel : Intersoft.Crosslight.ViewModels.ViewModelBase { }

    // A dialog content that lets a tap on the overlay dismiss it.
    public class ChoiceViewController : UIViewController<ChoiceViewModel>
    {
        /// <summary>
        /// With DismissOnTap set, the overlay gets a tap recognizer. The DetailViewModel dialog has
        /// none, which the dismiss test checks.
        /// </summary>
        public ChoiceViewController() { this.ConfigurePresenter(settings => settings.DismissOnTap = true); }
    }

    [RegisterNavigation("Overlay")]
    public class OverlayViewController : UIViewController<DetailViewModel>
    {
        public OverlayViewController()
        {
            this.RegisterPresenter<OverlayModalPresenter>(settings => { settings.PreferredContentSize = new CGSize(400, 200); settings.EntryTransition = EntryTransition; });
        }

        /// <summary>
        /// Static, so it is shared by all instances. The transition test sets it before presenting
        /// and resets it to null afterwards.
        /// </summary>
        public static IViewTransition EntryTransition { get; set; }
    }

    public class ContentPresentationTests
    {
        static StartViewModel Start()
        {
            TestHost.Launch();
            return (StartViewModel)ServiceProvider.GetService<IApplicationService>().GetContext().RootViewModel;
        }

        static UINavigationController Navigation { get { return (UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController; } }

        /// <summary>
        /// Lists each child followed by its own descendants, recursively, so every view below the
        /// given one appears once.
        /// </summary>
        static IEnumerable<UIView> Descendants(UIView view) { return view.Subviews.SelectMany(o => new[] { o }.Concat(Descendants(o))); }

        static IDialogPresenter Dialog(StartViewModel owner)
        {
            var presenter = ServiceProvider.GetService<IPresenterService>().GetPresenter<IDialogPresenter>();
            // The owner decides which view model the dialog is shown from or dismissed for, so it
            // is set before each Show or Dismiss.
            presenter.SetOwner(owner);
            return presenter;
        }

        [Fact]
        public void DialogShowsTitleAndButtonsAndHandsTheTappedButtonToTheCallback()
        {
            var start = Start();
            DialogResult result = null;

            Dialog(start).Show<DetailViewModel>(new DialogOptions { Title = "Pick" }, r => result = r);
            MainThread.Drain();
            var presented = (UINavigationController)Navigation.PresentedViewController;
            var detail = ((DetailViewController)presented.TopViewController).ViewModel;
            // Single throws unless exactly one view carries tag 101.
            var container = Descendants(UIApplication.SharedApplication.KeyWindow).Single(o => o.Tag == 101);
            Assert.Contains(Descendants(container), o => o is UILabel && ((UILabel)o).Text == "Pick");
            var buttons = Descendants(container).OfType<UIButton>().ToList();
            Assert.Equal(new[] { "Cancel", "OK" }, buttons.Select(o => o.CurrentTitle));

            // Index 1 is "OK", which maps to DialogButton.Positive in the result checked below.
            buttons[1].SendActionForControlEvents(UIControlEvent.TouchUpInside);
            MainThread.Drain();

            Assert.Null(Navigation.PresentedViewController);
            Assert.Equal(DialogButton.Positive, result.Button);
            Assert.False(result.IsDismissed);
            Assert.Same(detail, result.ViewModel);
        }

        [Fact]
        public void DialogClosesAsDismissedOnAnOverlayTapOrFromItsViewModel()
        {
            var start = Start();
            var results = new List<DialogResult>();

            Dialog(start).Show<ChoiceViewModel>(new DialogOptions(), results.Add);
            MainThread.Drain();
            var overlay = Descendants(UIApplication.SharedApplication.KeyWindow).Single(o => o.Tag == 100);
            // Moving the overlay's recognizer to Ended acts as a tap on the overlay.
            overlay.GestureRecognizers[0].State = UIGestureRecognizerState.Ended;
            MainThread.Drain();

            Dialog(start).Show<DetailViewModel>(new DialogOptions(), results.Add);
            MainThread.Drain();
            // The ?? covers a view whose GestureRecognizers is null, so the check still reads as
            // empty.
            Assert.Empty(Descendants(UIApplication.SharedApplication.KeyWindow).Single(o => o.Tag == 100).GestureRecognizers ?? new UIGestureRecognizer[0]);
            var detail = ((UINavigationController)Navigation.PresentedViewController).TopViewController;
            var presenter = ServiceProvider.GetService<IPresenterService>().GetPresenter<IDialogPresenter>();
            // Owning the presenter with the dialog's own view model lets Dismiss close that dialog
            // from inside it.
            presenter.SetOwner(((DetailViewController)detail).ViewModel);
            presenter.Dismiss();
            MainThread.Drain();

            Assert.Null(Navigation.PresentedViewController);
            // An overlay tap reports Neutral and a dismiss from the view model reports button
            // value 0. Both are flagged as dismissed.
            Assert.Equal(new[] { DialogButton.Neutral, (DialogButton)0 }, results.Select(o => o.Button));
            Assert.True(results.All(o => o.IsDismissed));
        }

        [Fact]
        public void OverlayContentIsCentredWithinItsMarginsByRegisteredName()
        {
            var start = Start();

            start.NavigationService.Navigate(new NavigationTarget(typeof(DetailViewModel), "Overlay", new NavigationParameter(NavigationMode.Modal)));
            MainThread.Drain();

            var presented = Assert.IsType<OverlayViewController>(Navigation.PresentedViewController);
            var container = presented.PresentationController.ContainerView;
            // The preferred 400 width is narrowed to 280 with 20 on each side. The 200 height is
            // kept, and y 184 places it with equal space above and below.
            Assert.Equal(new CGRect(20, 184, 280, 200), container.Subviews.Single(o => o.Tag == 101).Frame);
            Assert.Equal(1, container.Subviews.Single(o => o.Tag == 100).Alpha);

            // A dismissal that did not complete leaves the container in place. Only closing
            // through the navigation service removes it.
            presented.PresentationController.DismissalTransitionDidEnd(false);
            Assert.NotNull(container.Superview);
            presented.ViewModel.NavigationService.Close();
            Assert.Null(container.Superview);
        }

        [Theory]
        [InlineData(typeof(FadeTransition))]
        [InlineData(typeof(ScaleTransition))]
        [InlineData(typeof(SlideFromLeftTransition))]
        [InlineData(typeof(SlideFromRightTransition))]
        [InlineData(typeof(SlideFromTopTransition))]
        [InlineData(typeof(SlideFromBottomTransition))]
        [InlineData(typeof(ZoomTransition))]
        public void TransitionsBringThePushedAndPresentedViewsToTheirFinalPlace(Type transitionType)
        {
            var start = Start();
            var startView = Navigation.TopViewController.View;
            // Each theory case installs one transition on the navigation controller, used for both
            // the push and the modal below.
            Navigation.SetTransition((IViewTransition)Activator.CreateInstance(transitionType));

            start.NavigationService.Navigate<DetailViewModel>();
            MainThread.Drain();
            var pushed = DetailViewController.Last.View;
            Assert.Same(DetailViewController.Last, Navigation.TopViewController);
            // Whatever the transition, the pushed view ends fully opaque at origin (0, 0) with an
            // identity transform, and the start view is removed from the hierarchy.
            Assert.Equal(new[] { 1.0, 0, 0 }, new[] { (double)pushed.Alpha, pushed.Frame.X, pushed.Frame.Y });
            Assert.True(pushed.Transform.IsIdentity);
            Assert.Null(startView.Superview);

            OverlayViewController.EntryTransition = (IViewTransition)Activator.CreateInstance(transitionType);
            DetailViewController.Last.ViewModel.NavigationService.Navigate(new NavigationTarget(typeof(DetailViewModel), "Overlay", new NavigationParameter(NavigationMode.Modal)));
            MainThread.Drain();
            OverlayViewController.EntryTransition = null;
            var content = Navigation.PresentedViewController.PresentationController.ContainerView.ViewWithTag(101);
            // The modal content also ends at its centred frame, fully opaque and untransformed,
            // for every transition.
            Assert.Equal(new CGRect(20, 184, 280, 200), content.Frame);
            Assert.Equal(1, content.Alpha);
            Assert.True(content.Transform.IsIdentity);
        }
    }
}
