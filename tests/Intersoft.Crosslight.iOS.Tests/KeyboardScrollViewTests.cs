// Tests of keyboard avoidance on the stand-in host: a chat screen hosting a UIKeyboardScrollView over its message list
// and a message input; the keyboard the input raises insets the list and the inset is restored when it hides.
using CoreGraphics;
using Foundation;
using UIKit;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    public class KeyboardChatScreen : UIViewController
    {
        /// <summary>
        /// Everything is built in ViewDidLoad, so these are null until the view loads.
        /// </summary>
        public UIKeyboardScrollView Keyboard { get; private set; }
        public UIScrollView Messages { get; private set; }
        public UIMessageInputView Input { get; private set; }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            Keyboard = new UIKeyboardScrollView(View.Bounds);
            // The content is 1000 points tall, more than the view, so there is room to scroll to
            // the bottom.
            Messages = new UIScrollView(Keyboard.Bounds) { ContentSize = new CGSize(View.Bounds.Width, 1000) };
            Keyboard.AddSubview(Messages);
            View.AddSubview(Keyboard);
            Input = new UIMessageInputView();
            // Called after Messages has been added inside Keyboard and Keyboard has been added to
            // the view.
            Keyboard.Initialize(Messages, Input);
        }
    }

    public class KeyboardScrollViewTests
    {
        [Fact]
        public void MessageInputKeyboardInsetsTheMessagesAndScrollsThemToTheBottomUntilItHides()
        {
            TestHost.Launch();
            var screen = new KeyboardChatScreen();
            ((UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController).PushViewController(screen, false);
            MainThread.Drain();
            var messages = screen.Messages;
            // Before the keyboard shows, the list is expected to have a 44-point bottom inset.
            Assert.Equal(44, (double)messages.ContentInset.Bottom);

            screen.Keyboard.ShowKeyboard();
            // Polls every 10 ms for up to 5 seconds until the list leaves offset zero, because the
            // scroll is not expected to be finished when ShowKeyboard returns.
            for (var waited = 0; messages.ContentOffset.Y == 0 && waited < 5000; waited += 10)
            {
                System.Threading.Thread.Sleep(10);
                MainThread.Drain();
            }
            Assert.Equal(UIKeyboard.Height, messages.ContentInset.Bottom);
            // The offset puts the end of the content just above the keyboard: with a 568-point
            // height and a 216-point keyboard, 1000 − (568 − 216) = 648.
            Assert.Equal(1000 - (messages.Bounds.Height - UIKeyboard.Height), messages.ContentOffset.Y);

            screen.Keyboard.HideKeyboard();
            Assert.False(screen.Input.TextView.IsFirstResponder);
            // The inset must be back to 44 as soon as HideKeyboard returns, with no polling.
            Assert.Equal(44, (double)messages.ContentInset.Bottom);
            screen.Keyboard.RemoveFromSuperview();
        }
    }
}
