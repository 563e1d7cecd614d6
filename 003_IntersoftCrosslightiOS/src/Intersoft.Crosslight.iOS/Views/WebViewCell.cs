namespace Intersoft.Crosslight.iOS
{
    using Intersoft.Crosslight.Forms;
    using Intersoft.Crosslight.iOS.Views;
    using UIKit;

    /// <summary>
    /// Provides <see cref="UITableViewCell"/> behavior for web content representations.
    /// </summary>
    public class WebViewCell : FormViewCell
    {
        UIWebView webView;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebViewCell"/> class.
        /// </summary>
        /// <param name="controller">The <see cref="UITableViewController"/> that will contain the cell.</param>
        /// <param name="property">The <see cref="PropertyDefinition"/> that describes the property the cell represents.</param>
        public WebViewCell(UITableViewController controller, PropertyDefinition property)
            : base(controller, property)
        {
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.webView != null)
                {
                    // Nulling the field after disposing makes a repeated Dispose call skip the web
                    // view. The base class is disposed last.
                    this.webView.Dispose();
                    this.webView = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
