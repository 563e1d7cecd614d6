// Stand-in for Apple's UIKit web view (UIWebView). It renders nothing and runs no script: it loads the page's
// HTML (a file URL or a given string; other URLs load nothing) on the main-thread queue, as a load finishes after
// the call, raises LoadStarted and LoadFinished (LoadError when a file is missing), and answers "document.title"
// from the page's <title>.
using System;
using System.IO;
using System.Text.RegularExpressions;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    [Register("UIWebView")]
    public class UIWebView : UIView
    {
        private string html = string.Empty;

        public UIWebView() { }
        public UIWebView(CGRect frame) : base(frame) { }
        public UIWebView(IntPtr handle) : base(handle) { }

        public virtual NSUrlRequest Request { get; private set; }
        public virtual bool ScalesPageToFit { get; set; }
        public virtual bool IsLoading { get; private set; }
        public virtual UIScrollView ScrollView { get; } = new UIScrollView();

        public event EventHandler LoadStarted;
        public event EventHandler LoadFinished;
        public event EventHandler<NSErrorEventArgs> LoadError;

        public virtual void LoadRequest(NSUrlRequest r)
        {
            Request = r;
            MainThread.BeginInvoke(() => LoadRequested(r));
        }

        private void LoadRequested(NSUrlRequest r)
        {
            var url = r != null && r.Url != null ? r.Url : null;
            if (url != null && url.Scheme == "file" && !File.Exists(url.Path))
            {
                Load(null);
                if (LoadError != null) LoadError(this, new NSErrorEventArgs(new NSError(new NSString("NSURLErrorDomain"), -1100)));
                return;
            }
            Load(url != null && url.Scheme == "file" ? File.ReadAllText(url.Path) : string.Empty);
        }

        public virtual void LoadHtmlString(string s, NSUrl baseUrl)
        {
            Request = baseUrl != null ? new NSUrlRequest(baseUrl) : null;
            MainThread.BeginInvoke(() => Load(s ?? string.Empty));
        }

        private void Load(string page)
        {
            IsLoading = true;
            if (LoadStarted != null) LoadStarted(this, EventArgs.Empty);
            html = page ?? string.Empty;
            IsLoading = false;
            if (page != null && LoadFinished != null) LoadFinished(this, EventArgs.Empty);
        }

        public virtual string EvaluateJavascript(string script)
        {
            if (script.Trim().TrimEnd(';') != "document.title") return string.Empty;
            var match = Regex.Match(html, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return match.Success ? System.Net.WebUtility.HtmlDecode(match.Groups[1].Value.Trim()) : string.Empty;
        }

    }

    public class NSErrorEventArgs : EventArgs
    {
        public NSErrorEventArgs(NSError error) { Error = error; }

        public NSError Error { get; private set; }
    }
}
