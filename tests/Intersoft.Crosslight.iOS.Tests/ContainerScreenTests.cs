/*
 * Checks drawer navigation. AppDrawerViewModel supplies menu, home and options view models, which
 * the drawer shows as its left, centre and right screens through the matching controllers.
 * ShowAsRoot launches the host, replaces the key window's root with the drawer and drains the main
 * thread. The tests open and close the drawer through the view model, the left bar button and
 * simulated pans. The Pan helper sets a velocity and steps the recognizer through Began, Changed
 * and Ended. StyledDrawerController returns one settings object whose width, scale animation,
 * shadow, blur, background image and status bar handling are then checked.
 */
using System;
using CoreGraphics;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    public class MenuViewModel : ViewModelBase { }
    public class HomeViewModel : ViewModelBase { }
    public class OptionsViewModel : ViewModelBase { }
    public class AppDrawerViewModel : DrawerViewModelBase
    {
        /// <summary>
        /// Argument order is left, centre, right, matching the controller types asserted in the
        /// first test.
        /// </summary>
        public AppDrawerViewModel() : base(new MenuViewModel(), new HomeViewModel(), new OptionsViewModel()) { }
    }
    public class MenuViewController : UIViewController<MenuViewModel> { }
    public class HomeViewController : UIViewController<HomeViewModel> { }
    public class OptionsViewController : UIViewController<OptionsViewModel> { }
    public class AppDrawerController : UIDrawerNavigationController<AppDrawerViewModel> { }
    public class StyledDrawerController : UIDrawerNavigationController<AppDrawerViewModel>
    {
        /// <summary>
        /// Built once per controller, so every read of DrawerSettings returns the same instance.
        /// </summary>
        readonly DrawerSettings settings = new DrawerSettings(StatusBarTransitionMode.Simple)
        {
            DrawerWidth = 260, DrawerAnimation = DrawerAnimationKind.Scale, ShadowColor = UIColor.Red,
            CenterBackgroundBlurEnabled = true, BackgroundImage = "drawer-bg.png", HideStatusBar = true
        };

        public override DrawerSettings DrawerSettings { get { return settings; } }
    }

    public class ContainerScreenTests
    {
        static UIWindow ShowAsRoot(UIViewController controller)
        {
            TestHost.Launch();
            var window = UIApplication.SharedApplication.KeyWindow;
            window.RootViewController = controller;
            MainThread.Drain();
            return window;
        }

        /// <summary>
        /// The drawer's offset shows as the X of the container around the centre view, so 0 means
        /// closed.
        /// </summary>
        static nfloat CenterX(AppDrawerController drawer) { return drawer.CenterViewController.View.Superview.Frame.X; }

        [Fact]
        public void DrawerOpensAndClosesByViewModelButtonAndPan()
        {
            var drawer = new AppDrawerController();
            ShowAsRoot(drawer);
            var vm = drawer.ViewModel;

            Assert.IsType<MenuViewController>(drawer.LeftViewController);
            Assert.IsType<OptionsViewController>(drawer.RightViewController);
            Assert.IsType<HomeViewController>(drawer.VisibleViewController);

            vm.Open(DrawerSide.Left);
            MainThread.Drain();
            // Opening the left side with default settings moves the centre container 280 points
            // right.
            Assert.Equal(280, (double)CenterX(drawer));
            Assert.True(drawer.IsLeftOpen);

            vm.Close();
            MainThread.Drain();
            Assert.Equal(0, (double)CenterX(drawer));

            var button = drawer.VisibleViewController.NavigationItem.LeftBarButtonItem;
            // Sends the button's action through the application as a tap would.
            UIApplication.SharedApplication.SendAction(button.Action, button.Target, button, null);
            MainThread.Drain();
            Assert.True(drawer.IsLeftOpen);
        }

        static UIPanGestureRecognizer Pan(UIViewController drawer, double dx, double velocityX, double velocityY)
        {
            // Takes the first pan recognizer on the drawer's view. If there is none, the cast
            // gives null and the next line throws.
            var pan = (UIPanGestureRecognizer)Array.Find(drawer.View.GestureRecognizers, g => g is UIPanGestureRecognizer);
            pan.Velocity = new CGPoint(velocityX, velocityY);
            pan.State = UIGestureRecognizerState.Began;
            // If the recognizer refuses to begin, the pan stops here with no translation and no
            // drain.
            if (pan.State != UIGestureRecognizerState.Began) return pan;
            pan.SetTranslation(new CGPoint(dx, 0), drawer.View);
            pan.State = UIGestureRecognizerState.Changed;
            pan.State = UIGestureRecognizerState.Ended;
            MainThread.Drain();
            return pan;
        }

        [Fact]
        public void DrawerPanOpensOnlyForHorizontalPansOnTheRootScreen()
        {
            var drawer = new AppDrawerController();
            ShowAsRoot(drawer);

            // Velocity 100 across against 150 down is mostly vertical, so the drawer stays closed.
            Pan(drawer, 200, 100, 150);
            Assert.False(drawer.IsOpen);

            // The same move with a small vertical velocity is horizontal and opens the left side.
            Pan(drawer, 200, 100, 10);
            Assert.True(drawer.IsLeftOpen);

            // From the open left side, a leftward pan closes it.
            Pan(drawer, -200, -100, 10);
            Assert.False(drawer.IsOpen);

            // From closed, a fast leftward pan of -800 opens the right side.
            Pan(drawer, -200, -800, 10);
            Assert.True(drawer.IsRightOpen);
            drawer.Close(false);
            MainThread.Drain();

            var field = new UITextField();
            drawer.VisibleViewController.View.AddSubview(field);
            field.BecomeFirstResponder();
            // While a text field in the visible screen is first responder, the pan does not open
            // the drawer.
            Pan(drawer, 200, 100, 10);
            Assert.False(drawer.IsOpen);
            field.ResignFirstResponder();

            // Once a second screen is pushed in the centre, the root screen is no longer showing
            // and pans are ignored.
            drawer.CenterViewController.PushViewController(new OptionsViewController(), false);
            MainThread.Drain();
            Pan(drawer, 200, 100, 10);
            Assert.False(drawer.IsOpen);
        }

        [Fact]
        public void DrawerSettingsShapeTheScreen()
        {
            var drawer = new StyledDrawerController();
            ShowAsRoot(drawer);
            var center = drawer.CenterViewController.View.Superview;

            // The background image view sits first, behind all other drawer views.
            Assert.IsType<UIImageView>(drawer.View.Subviews[0]);
            Assert.Contains(center.Subviews, v => v is UIBlurView);
            // The centre container gets a shadow of radius 4 offset 2 to the left, and a blur view
            // when CenterBackgroundBlurEnabled is set.
            Assert.Contains(center.Subviews, v => v.Layer.ShadowRadius == 4 && v.Layer.ShadowOffset.Width == -2);
            Assert.True(drawer.PrefersStatusBarHidden());
            Assert.Equal(UIColor.Clear, drawer.StatusBarView.BackgroundColor);

            drawer.ViewModel.Open(DrawerSide.Left);
            MainThread.Drain();
            Assert.Equal(UIColor.Black, drawer.StatusBarView.BackgroundColor);
            Assert.True(drawer.IsLeftOpen);
            // The scale animation shrinks the centre to 0.75, compared to three decimals.
            Assert.Equal(0.75, (double)center.Transform.xx, 3);
            // The left screen is one point wider than the 260 DrawerWidth.
            Assert.Equal(260, (double)drawer.LeftViewController.View.Frame.Width - 1);
        }
    }
}
