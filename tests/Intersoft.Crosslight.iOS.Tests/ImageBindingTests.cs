/*
 * Tests that Crosslight's iOS views show images from raw bytes, from a bundle file name, or from a
 * web address fetched by the image loader service, with its cache and a placeholder.
 * ImageViewController and ImageBindingProvider bind two image views to ImageViewModel. Badge and
 * BadgeMetadata describe a form with an image cell. The test fixture writes two PNGs into the app
 * bundle and starts an HttpListener on a free loopback port. Its background thread counts each
 * request and answers it with a 5×4 PNG, except that /slow.png is held until releaseSlow is set or
 * ten seconds pass. Dispose releases that request and closes the server so the thread ends.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CoreGraphics;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.Forms;
using Intersoft.Crosslight.iOS.Views;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    public class ImageViewModel : ViewModelBase
    {
        private byte[] photo;
        private string picture;

        public byte[] Photo { get { return photo; } set { photo = value; OnPropertyChanged("Photo"); } }
        public string Picture { get { return picture; } set { picture = value; OnPropertyChanged("Picture"); } }
    }

    [ImportBinding(typeof(ImageBindingProvider))]
    public class ImageViewController : UIViewController<ImageViewModel>
    {
        public UIImageView PhotoView { get; private set; }
        public UIImageView PictureView { get; private set; }

        protected override void InitializeView()
        {
            base.InitializeView();
            View.AddSubviews(PhotoView = new UIImageView(), PictureView = new UIImageView());
        }
    }

    public class ImageBindingProvider : BindingProvider
    {
        public ImageBindingProvider()
        {
            AddBinding("PhotoView", BindableProperties.ImageProperty, "Photo");
            // PictureView gets both a placeholder and a source. The tests expect the 1×1
            // placeholder.png whenever Picture is null or its image is still loading.
            AddBinding("PictureView", BindableProperties.ImagePlaceholderProperty, "placeholder.png", true);
            AddBinding("PictureView", BindableProperties.ImageSourceProperty, "Picture");
        }
    }

    // A form whose image is a web address.
    [FormMetadataType(typeof(BadgeMetadata))]
    public class Badge { public string Picture { get; set; } }

    public class BadgeMetadata
    {
        /// <summary>
        /// The nested PictureSection supplies the image field, and its placeholder is the same 1×1
        /// bundle image.
        /// </summary>
        [Section(Style = SectionLayoutStyle.ImageWithFields)] public static PictureSection Card;

        public class PictureSection { [Editor(EditorType.Image)] [Image(Placeholder = "placeholder.png")] public static string Picture; }
    }

    public class BadgeViewModel : EditorViewModelBase<Badge> { }

    public class BadgeViewController : UIFormViewController<BadgeViewModel>
    {
        public BadgeViewController(BadgeViewModel viewModel) : base(viewModel) { }
    }

    // Images from bytes, the app bundle and a web server on 127.0.0.1 (its "slow" image waits to be released).
    public class ImageBindingTests : IDisposable
    {
        private readonly HttpListener server = new HttpListener();
        /// <summary>
        /// slowRequested tells a test that the slow request has reached the server. releaseSlow
        /// lets the server answer it.
        /// </summary>
        private readonly ManualResetEventSlim slowRequested = new ManualResetEventSlim(), releaseSlow = new ManualResetEventSlim();
        private readonly string root;
        /// <summary>
        /// Written by the server thread with Interlocked and read by the test thread.
        /// </summary>
        private int requests;

        public ImageBindingTests()
        {
            Bundle("placeholder.png", 1, 1);
            Bundle("badge.png", 2, 2);

            // Port 0 lets the OS choose a free port. The probe is stopped so that HttpListener can
            // take the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            server.Prefixes.Add(root);
            server.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private static byte[] Png(int width, int height)
        {
            // Makes a blank image of the given size as PNG. Each use has a different size, so a
            // test can tell which image a view shows.
            return new UIImage(new CGSize(width, height)).AsPNG().ToArray();
        }

        private static void Bundle(string name, int width, int height)
        {
            // Written into the main bundle's resource folder, so a plain name such as badge.png
            // resolves to it.
            File.WriteAllBytes(Path.Combine(NSBundle.MainBundle.ResourcePath, name), Png(width, height));
        }

        private void Serve()
        {
            while (server.IsListening)
            {
                HttpListenerContext context;
                // Closing the server in Dispose makes GetContext throw, which ends the loop and
                // the thread.
                try { context = server.GetContext(); } catch (HttpListenerException) { return; }

                Interlocked.Increment(ref requests);
                if (context.Request.Url.AbsolutePath == "/slow.png")
                {
                    slowRequested.Set();
                    // The ten-second limit keeps a request that is never released from holding the
                    // thread forever.
                    releaseSlow.Wait(10000);
                }
                var body = Png(5, 4);
                // Write errors, such as a client that has already gone after a cancel, are ignored
                // so the loop keeps serving.
                try { context.Response.OutputStream.Write(body, 0, body.Length); context.Response.Close(); } catch (Exception) { }
            }
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls up to 500 times at 10 ms, about five seconds, then asserts once more so that a
            // timeout fails the test.
            for (var i = 0; i < 500 && !condition(); i++)
                Thread.Sleep(10);
            Assert.True(condition());
        }

        public void Dispose()
        {
            // Set before closing, so a Serve call blocked on the slow image stops waiting.
            releaseSlow.Set();
            server.Close();
        }

        [Fact]
        public void ImageViewShowsBytesABundleImageOrThePlaceholder()
        {
            var screen = ControlBindingTests.Show(new ImageViewController());

            // Sizes identify the source: 3×2 comes from the bytes, 2×2 from the bundle image and
            // 1×1 from the placeholder.
            screen.ViewModel.Photo = Png(3, 2);
            screen.ViewModel.Picture = "badge.png";
            Assert.Equal(new CGSize(3, 2), screen.PhotoView.Image.Size);
            Assert.Equal(new CGSize(2, 2), screen.PictureView.Image.Size);

            screen.ViewModel.Picture = null;
            Assert.Equal(new CGSize(1, 1), screen.PictureView.Image.Size);
        }

        [Fact]
        public void ImageViewLoadsAUrlOnceThroughTheLoaderAndItsCache()
        {
            var screen = ControlBindingTests.Show(new ImageViewController());
            // A fresh Guid in the path keeps this address out of anything other tests have cached.
            var url = root + "logo-" + Guid.NewGuid().ToString("N") + ".png";

            var loader = ServiceProvider.GetService<IImageLoaderService>();
            var cache = ServiceProvider.GetService<IResourceCacheService>();
            screen.ViewModel.Picture = url;
            WaitFor(() => screen.PictureView.Image != null && screen.PictureView.Image.Size == new CGSize(5, 4));
            WaitFor(() => cache.GetCachedItem(loader.GetImageLoaderCacheSession(), url) != null);

            // The second view loads the same address after the app is told it entered the
            // background.
            UIApplication.SharedApplication.Delegate.DidEnterBackground(UIApplication.SharedApplication);
            var second = ControlBindingTests.Show(new ImageViewController());
            second.ViewModel.Picture = url;
            WaitFor(() => second.PictureView.Image != null && second.PictureView.Image.Size == new CGSize(5, 4));
            // xUnit makes a new fixture per test, so this count covers only this test. A count of
            // 1 means the second image came from the cache, not the server.
            Assert.Equal(1, requests);
        }

        [Fact]
        public void FormImageCellShowsThePlaceholderUntilItsAddressIsLoaded()
        {
            TestHost.Launch();
            var badge = new BadgeViewController(new BadgeViewModel { Item = new Badge { Picture = root + "slow.png" } });
            ((UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController).PushViewController(badge, false);
            MainThread.Drain();
            // The image cell is the first sub-property of the first property in the first section,
            // and its image view carries tag 1.
            var picture = (UIImageView)((ImageCellPart)badge.Form.Sections[0].Properties[0].Properties[0].View).GetView().ViewWithTag(1);
            // slow.png is still blocked, so the image shown here can only be the placeholder.
            Assert.NotNull(picture.Image);

            releaseSlow.Set();
            WaitFor(() => picture.Image.Size == new CGSize(5, 4));
        }

        [Fact]
        public void ClearingTheSourceCancelsTheLoadAndShowsThePlaceholder()
        {
            var screen = ControlBindingTests.Show(new ImageViewController());
            var canceled = new ManualResetEventSlim();
            var loads = ServiceProvider.GetService<IImageLoaderService>();

            screen.ViewModel.Picture = root + "slow.png";
            // Waits until the request is at the server, so clearing Picture interrupts a load that
            // is in flight.
            Assert.True(slowRequested.Wait(5000));
            screen.ViewModel.Picture = null;
            releaseSlow.Set();

            Assert.Equal(new CGSize(1, 1), screen.PictureView.Image.Size);
            // A zero delay cancels the token at once, so this direct call must return null and
            // invoke the delegate's cancel callback.
            var data = loads.LoadImageAsync(root + "slow.png", null, null, new ImageLoaderDelegate(null, null, null, null, null, (c, r) => canceled.Set()),
                new ImageLoaderSettings { ForceLoad = true }, new CancellationTokenSource(0)).Result;
            Assert.Null(data);
            Assert.True(canceled.IsSet);
            // By now the released slow response has had time to arrive, yet the cleared view must
            // still show the placeholder.
            Thread.Sleep(200);
            Assert.Equal(new CGSize(1, 1), screen.PictureView.Image.Size);
        }
    }
}
