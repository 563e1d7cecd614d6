/*
 * Drives the reporting service end to end: a report screen is pushed for a report view model,
 * whose bytes are loaded over HTTP, saved to a file and shown in a web view, or whose load error
 * is shown as a toast. Each test instance starts its own HttpListener and Dispose closes it. A
 * report is launched through the service with the root view model as owner, then the main thread
 * is pumped until the screen shows a result.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Foundation;
using UIKit;
using Intersoft.Crosslight.Services.Reporting;
using Intersoft.Crosslight.Services.Reporting.iOS;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.UI.Tests
{
    public class InvoiceReportViewModel : ViewModelBase, IReportViewModel
    {
        public string ReportTitle { get { return "Invoice"; } }
        /// <summary>
        /// Set from the navigation data, which is the ReportNavigationParameter given to
        /// LaunchReport.
        /// </summary>
        public ReportNavigationParameter ReportNavigationParameter { get; private set; }
        public byte[] ReportBytes { get; set; }
        /// <summary>
        /// Names the file the loaded bytes are written to in the tmp folder.
        /// </summary>
        public string GetReportFileName() { return "invoice.pdf"; }

        public override void Navigated(NavigatedParameter parameter)
        {
            base.Navigated(parameter);
            ReportNavigationParameter = (ReportNavigationParameter)parameter.Data;
        }
    }

    public class InvoiceReportViewController : UIReportViewController<InvoiceReportViewModel>
    {
        /// <summary>
        /// Exposes the base class's web view so tests can read the request it loaded.
        /// </summary>
        public UIWebView ReportView { get { return WebView; } }
    }

    // Report screens load their report from a report server, here one on a free loopback port, and keep it in the tmp
    // folder of the container the host gives the app.
    public class ReportingTests : IDisposable
    {
        /// <summary>
        /// Four bytes served as the body of /invoice and compared with what the screen loads and
        /// saves.
        /// </summary>
        private static readonly byte[] Pdf = { 0x25, 0x50, 0x44, 0x46 };
        private readonly HttpListener server = new HttpListener();
        private readonly string url;

        public ReportingTests()
        {
            // The port is chosen first so the listener prefix and every report URL share it.
            var port = FreePort();
            url = "http://127.0.0.1:" + port + "/";
            server.Prefixes.Add(url);
            server.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            server.Close();
        }

        /// <summary>
        /// Answers requests until the listener closes, when GetContextAsync fails and the loop
        /// ends. Only /invoice gets the bytes; every other path gets 404, and each response is
        /// closed so the client sees it complete.
        /// </summary>
        private async Task Serve()
        {
            while (server.IsListening)
            {
                HttpListenerContext context;
                try { context = await server.GetContextAsync(); }
                catch (Exception) { return; }

                if (context.Request.Url.AbsolutePath == "/invoice")
                    context.Response.OutputStream.Write(Pdf, 0, Pdf.Length);
                else
                    context.Response.StatusCode = 404;
                context.Response.Close();
            }
        }

        /// <summary>
        /// Binding to port 0 lets the system pick an unused loopback port, which is read and then
        /// released for the HttpListener.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private InvoiceReportViewController LaunchReport(string path)
        {
            TestApp.Launch();
            var home = TestApp.Service.GetContext().RootViewModel;
            var reporting = ServiceProvider.GetService<IReportingService>();

            reporting.SetOwner(home);
            reporting.LaunchReport(typeof(InvoiceReportViewModel), new ReportNavigationParameter { ReportUrl = url + path, UseActivityOverlay = true });
            // The drain lets the pushed report controller become the top of the navigation stack.
            MainThread.Drain();

            return Assert.IsType<InvoiceReportViewController>(((UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController).TopViewController);
        }

        private static void DrainUntil(Func<bool> condition)
        {
            // Tries up to 500 rounds of 10 ms, about five seconds, pumping the main thread each
            // round so loading can finish.
            for (var i = 0; i < 500 && !condition(); i++)
            {
                Task.Delay(10).Wait();
                MainThread.Drain();
            }
        }

        private static bool Shows(UIView view, string text)
        {
            // Depth-first check for any UILabel with exactly this text.
            return (view is UILabel && ((UILabel)view).Text == text) || view.Subviews.Any(o => Shows(o, text));
        }

        [Fact]
        public void LaunchingAReportShowsItsLoadedBytesInTheWebView()
        {
            var screen = LaunchReport("invoice");
            // The title comes from ReportTitle.
            Assert.Equal("Invoice", screen.Title);

            DrainUntil(() => screen.ReportView.Request != null);

            // The bytes end up in the view model, in HOME/tmp/invoice.pdf, and in the web view
            // through that file's URL; the web view is the controller's whole view.
            var file = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "tmp", "invoice.pdf");
            Assert.Equal(Pdf, screen.ViewModel.ReportBytes);
            Assert.Equal(Pdf, File.ReadAllBytes(file));
            Assert.Equal(NSUrl.FromFilename(file).AbsoluteString, screen.ReportView.Request.Url.AbsoluteString);
            Assert.Same(screen.ReportView, screen.View);
        }

        [Fact]
        public void AFailedLoadShowsTheErrorToast()
        {
            var screen = LaunchReport("missing");

            // The 404 reaches the user as a label with this message, and neither the web view nor
            // the view model gets any data.
            DrainUntil(() => Shows(UIApplication.SharedApplication.KeyWindow, "Response status code does not indicate success: 404 (Not Found)."));

            Assert.True(Shows(UIApplication.SharedApplication.KeyWindow, "Response status code does not indicate success: 404 (Not Found)."));
            Assert.Null(screen.ReportView.Request);
            Assert.Null(screen.ViewModel.ReportBytes);
        }

        [Fact]
        public void OnlyAReportViewModelCanBeLaunched()
        {
            // A bare service is enough, because the type check throws before any navigation.
            var reporting = new ReportingService();

            var error = Assert.Throws<Exception>(() => reporting.LaunchReport(typeof(HomeViewModel), new ReportNavigationParameter()));
            Assert.Equal("targetViewModelType must implement IReportViewModel interface.", error.Message);
        }
    }
}
