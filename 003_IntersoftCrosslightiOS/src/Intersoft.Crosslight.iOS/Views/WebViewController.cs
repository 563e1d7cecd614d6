/*
 * Loads the view model's Url into a web view that fills and resizes with the controller's view.
 * The navigation title shows a loading placeholder until a load finishes, and then shows the
 * page's document.title. The web view is released in OnViewDisposed.
 */
namespace Intersoft.Crosslight.iOS
{
    using Foundation;
    using UIKit;

    /// <summary>
    /// Provides modal <see cref="UIViewController" /> behavior for <see cref="WebViewModel" /> instances.
    /// </summary>
    public class WebViewController : UIViewController<WebViewModel>
    {
        UIWebView webView;

        /// <inheritdoc />
        protected override void OnViewInitialized()
        {
            base.OnViewInitialized();

            this.webView = new UIWebView
            {
                Frame = this.View.Bounds,
                AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight,
                ScalesPageToFit = true
            };

            // When a load finishes, the placeholder title is replaced by the page's
            // document.title, read by running JavaScript in the page.
            this.webView.LoadFinished += (sender, e) =>
            {
                if (this.NavigationItem != null)
                {
                    this.NavigationItem.Title = this.webView.EvaluateJavascript("document.title");
                }
            };

            this.webView.LoadRequest(new NSUrlRequest(NSUrl.FromString(this.ViewModel.Url)));

            if (this.NavigationItem != null)
            {
                this.NavigationItem.Title = "Loading...";
            }

            this.View.AddSubview(this.webView);
        }

        /// <inheritdoc />
        protected override void OnViewDisposed()
        {
            base.OnViewDisposed();

            // The null check and the reset let dispose run more than once without touching a
            // released view.
            if (this.webView != null)
            {
                this.webView.Dispose();
                this.webView = null;
            }
        }
    }
}
