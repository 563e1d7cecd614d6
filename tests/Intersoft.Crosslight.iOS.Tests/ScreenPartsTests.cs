/*
 * Exercises three ready-made screen parts, each pushed onto the app's navigation stack: the detail
 * screen's empty-state label, the web screen's URL loading and page title, and the message input
 * bar. ChatViewController registers its UIMessageInputView under the identifier "Input".
 * ChatBindingProvider binds that identifier to the chat view model's command and draft text. Push
 * gives each test a freshly launched app with its screen loaded. Tap fires a bar button item's
 * action directly, without touch events.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CoreGraphics;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.Input;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    /// <summary>
    /// Records what the message input sends, so the test can check each parameter array in order.
    /// </summary>
    public class ChatViewModel : ViewModelBase
    {
        public List<object[]> Sent { get; } = new List<object[]>();
        public string Draft { get; set; }
        /// <summary>
        /// A new command is built on each get. Its action casts the parameter to object[] and adds
        /// it to Sent, so each send or button tap adds one entry.
        /// </summary>
        public DelegateCommand MessageCommand { get { return new DelegateCommand(o => Sent.Add((object[])o)); } }
    }

    public class ChatBindingProvider : BindingProvider
    {
        public ChatBindingProvider()
        {
            // The input view runs this one command for both its buttons. The first element of the
            // parameter tells them apart: "Send" plus the text, or the left button's title alone.
            AddBinding("Input", BindableProperties.CommandProperty, "MessageCommand");
            // Two-way, so typing fills Draft before Send is tapped.
            AddBinding("Input", BindableProperties.TextProperty, "Draft", BindingMode.TwoWay);
        }
    }

    [ImportBinding(typeof(ChatBindingProvider))]
    public class ChatViewController : UIViewController<ChatViewModel>
    {
        public UIMessageInputView Input { get; private set; }

        protected override void InitializeView()
        {
            base.InitializeView();
            Input = new UIMessageInputView();
            // This title, "Attach", is the parameter the command gets when the left button is
            // tapped.
            Input.SetLeftButton("Attach", UIBarButtonSystemItem.Camera);
            View.AddSubview(Input);
            // Registering the view under "Input" is what lets the binding provider's identifier
            // find this control.
            RegisterViewIdentifier("Input", Input);
        }
    }

    public class ScreenPartsTests
    {
        /// <summary>
        /// Launches a fresh app and pushes the controller without animation. It then drains queued
        /// main-thread work, so the view is loaded and bound before the caller looks at it.
        /// </summary>
        static UIViewController Push(UIViewController controller)
        {
            TestHost.Launch();
            ((UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController).PushViewController(controller, false);
            MainThread.Drain();
            return controller;
        }

        static void Tap(UIBarButtonItem item)
        {
            // The input view's bar items hold a toolbar in their custom view. That toolbar's first
            // item carries the real target and action.
            var button = ((UIToolbar)item.CustomView.Subviews[0]).Items[0];
            // Sends the action as a tap would, with the item as sender and no event.
            UIApplication.SharedApplication.SendAction(button.Action, button.Target, button, null);
        }

        [Fact]
        public void DetailScreenWithoutAnItemSaysSo()
        {
            var detail = (ContactViewController)Push(new ContactViewController());

            // Single() fails the test if the screen has no label or more than one.
            var label = detail.View.Subviews.OfType<UILabel>().Single();
            Assert.Equal("No items selected.", label.Text);
            Assert.False(label.Hidden);
        }

        [Fact]
        public void WebScreenLoadsTheUrlAndTakesThePageTitle()
        {
            var page = Path.Combine(Path.GetTempPath(), "crosslight-web-test.html");
            // The page title uses the &amp; entity, so the check below proves the title is read
            // decoded.
            File.WriteAllText(page, "<html><head><title>Terms &amp; Conditions</title></head><body></body></html>");
            TestHost.Launch();
            var navigation = (UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController;
            var start = (StartViewController)navigation.TopViewController;
            // With animation off, the web controller is on top as soon as Navigate returns.
            start.ViewModel.NavigationService.Navigate<WebViewModel>(new NavigationParameter("file://" + page) { Animated = false });
            var web = Assert.IsType<WebViewController>(navigation.TopViewController);

            var webView = web.View.Subviews.OfType<UIWebView>().Single();
            Assert.Equal(page, webView.Request.Url.Path);
            // The title reads "Loading..." until the page has loaded. Draining the main thread
            // lets the load finish, and the page's own title then replaces it.
            Assert.Equal("Loading...", web.NavigationItem.Title);
            MainThread.Drain();
            Assert.Equal("Terms & Conditions", web.NavigationItem.Title);
        }

        [Fact]
        public void MessageInputSendsTheTextRunsTheLeftButtonAndGrowsWithTheText()
        {
            var chat = (ChatViewController)Push(new ChatViewController());
            var input = chat.Input;
            // The same toolbar item Tap would use, read here for its Enabled state.
            var send = ((UIToolbar)input.RightButton.CustomView.Subviews[0]).Items[0];
            Assert.Equal(44, (double)input.Frame.Height);
            // Send stays disabled while the text is empty.
            Assert.False(send.Enabled);

            input.TextView.BecomeFirstResponder();
            input.TextView.InsertText("hi");
            Assert.True(send.Enabled);
            Assert.Equal("hi", chat.ViewModel.Draft);

            Tap(input.RightButton);
            // Sending passes "Send" and the current text, then clears the text view and disables
            // Send again.
            Assert.Equal(new object[] { "Send", "hi" }, chat.ViewModel.Sent.Single());
            Assert.Equal(string.Empty, input.TextView.Text);
            Assert.False(send.Enabled);

            Tap(input.LeftButton);
            Assert.Equal(new object[] { "Attach" }, chat.ViewModel.Sent.Last());

            var heights = new List<float>();
            // Collects every height the input reports as its text grows, so the last entry is the
            // newest height.
            input.HeightChanged = heights.Add;
            input.TextView.InsertText("1\n2\n3");
            // Three lines are enough to grow the bar past its one-line height of 44.
            Assert.True(heights.Last() > 44);
            input.TextView.InsertText(string.Concat(Enumerable.Repeat("\nmore", 20)));
            Assert.Equal(168, heights.Last());
        }
    }
}
