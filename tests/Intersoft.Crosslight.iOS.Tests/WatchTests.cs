/*
 * Runs the framework's watch side through a small watch app. Its start controller,
 * WatchHomeController, binds WatchHomeViewModel to a label, a button, an image, a switch, a slider
 * and a table, matched by outlet name. StartWatch reloads the root controllers by name, which
 * starts the app service. Dispose ends the watch app and launches the UIKit test app again, and
 * xUnit calls it after each test. The tests follow values from view model to interface objects and
 * back through UpdateSource and InvokeCommand. They also cover table rows and their selection,
 * push, modal and page navigation, and image loading through a recording IImageLoaderService. Png
 * makes tiny PNG headers whose size the image code reads back.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Foundation;
using WatchKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.Drawing;
using Intersoft.Crosslight.Input;
using Intersoft.Crosslight.iOS.Watch;
using Intersoft.Crosslight.iOS.Watch.Services;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    // The test watch app: its start controller (the storyboard's initial controller) shows WatchHomeViewModel with a
    // label, a button, an image, a switch, a slider and a table bound through WatchHomeBindingProvider.
    public class WatchItem
    {
        public string Name { get; set; }
        public string Note { get; set; }
    }

    /// <summary>
    /// Its Items fill the table through the path Child.Items, and row selection sets its
    /// SelectedItem.
    /// </summary>
    public class WatchListViewModel : ListViewModelBase<WatchItem> { }

    public class WatchHomeViewModel : ViewModelBase
    {
        private string greeting = "Hello";
        private bool isOn = true;

        public string Greeting { get { return greeting; } set { greeting = value; OnPropertyChanged("Greeting"); } }
        /// <summary>
        /// Carried to the label as attributed text. The test finds the strikethrough as a string
        /// attribute and the colour as TextColor.
        /// </summary>
        public StyleAttributes GreetingStyle { get; set; } = new StyleAttributes { Strikethrough = true, ForegroundColor = Color.FromHex("#FF0000") };
        public DelegateCommand SayCommand { get; set; }
        private string sayParameter = "hi";
        public string SayParameter { get { return sayParameter; } set { sayParameter = value; OnPropertyChanged("SayParameter"); } }
        private string pictureUrl;
        public string PictureUrl { get { return pictureUrl; } set { pictureUrl = value; OnPropertyChanged("PictureUrl"); } }
        /// <summary>
        /// A 40 by 30 PNG header, so the bound image reports width 40.
        /// </summary>
        public byte[] Picture { get; set; } = WatchTests.Png(40, 30);
        public bool IsOn { get { return isOn; } set { isOn = value; OnPropertyChanged("IsOn"); } }
        public float Level { get; set; } = 0.25f;
        public double PictureOpacity { get; set; } = 0.5;
        /// <summary>
        /// False by default, so the slider bound to it starts hidden.
        /// </summary>
        public bool IsSliderShown { get; set; }
        /// <summary>
        /// Getter-only with an initializer: each home view model owns one list view model with two
        /// items for the table.
        /// </summary>
        public WatchListViewModel Child { get; } = new WatchListViewModel
        {
            Items = new List<WatchItem> { new WatchItem { Name = "One", Note = "first" }, new WatchItem { Name = "Two", Note = "second" } }
        };
        public DelegateCommand OpenCommand { get; set; }
        public List<object> Said { get; } = new List<object>();

        public WatchHomeViewModel()
        {
            // CanExecute is false for a null parameter. Clearing SayParameter therefore disables
            // the button, and a later InvokeCommand adds nothing.
            SayCommand = new DelegateCommand(p => Said.Add(p), p => p != null);
            // Row selection passes the selected item as the parameter, so it lands in Said.
            OpenCommand = new DelegateCommand(p => Said.Add(p));
        }
    }

    public class WatchHomeBindingProvider : BindingProvider
    {
        public WatchHomeBindingProvider()
        {
            AddBinding("GreetingLabel", BindableProperties.TextProperty, "Greeting");
            AddBinding("GreetingLabel", BindableProperties.StyleAttributesProperty, "GreetingStyle");
            // The button's title shares the Greeting path with the label, so one change updates
            // both.
            AddBinding("SayButton", BindableProperties.TextProperty, "Greeting");
            AddBinding("SayButton", BindableProperties.CommandParameterProperty, "SayParameter");
            AddBinding("SayButton", BindableProperties.CommandProperty, "SayCommand");
            // A URL set here goes through the registered IImageLoaderService, and the loaded bytes
            // become the button's background image.
            AddBinding("SayButton", BindableProperties.ImageSourceProperty, "PictureUrl");
            AddBinding("PictureImage", BindableProperties.ImageProperty, "Picture");
            AddBinding("PictureImage", BindableProperties.OpacityProperty, "PictureOpacity");
            AddBinding("OnSwitch", BindableProperties.ValueProperty, "IsOn", BindingMode.TwoWay);
            AddBinding("LevelSlider", BindableProperties.ValueProperty, "Level", BindingMode.TwoWay);
            // Visibility follows IsSliderShown; enabledness follows IsOn, so turning the switch
            // off disables the slider.
            AddBinding("LevelSlider", BindableProperties.IsVisibleProperty, "IsSliderShown");
            AddBinding("LevelSlider", BindableProperties.IsEnabledProperty, "IsOn");
            // A path through the child view model. Adding to that collection appends a row without
            // a reload.
            AddBinding("ItemsTable", BindableProperties.ItemsSourceProperty, "Child.Items");
            // Each row's text label shows Name and its detail label shows Note.
            AddBinding("ItemsTable", BindableProperties.DisplayMemberPathProperty, "Name", true);
            AddBinding("ItemsTable", BindableProperties.DetailMemberPathProperty, "Note", true);
            // Runs OpenCommand with the selected item. One test clears this so that a detail
            // navigation target takes over.
            AddBinding("ItemsTable", BindableProperties.SelectedCommandProperty, "OpenCommand");
        }
    }

    /// <summary>
    /// These outlet property names are the identifiers the binding provider uses.
    /// </summary>
    [ImportBinding(typeof(WatchHomeBindingProvider))]
    public class WatchHomeController : WatchStartInterfaceController<WatchHomeViewModel>
    {
        public WatchHomeController(IntPtr handle) : base(handle) { }

        [Outlet] internal WKInterfaceLabel GreetingLabel { get; set; }
        [Outlet] internal WKInterfaceButton SayButton { get; set; }
        [Outlet] internal WKInterfaceImage PictureImage { get; set; }
        [Outlet] internal WKInterfaceSwitch OnSwitch { get; set; }
        [Outlet] internal WKInterfaceSlider LevelSlider { get; set; }
        [Outlet] internal WKInterfaceTable ItemsTable { get; set; }
    }

    public class WatchDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so a test can see every detail view model that navigation creates, pages
        /// included. StartWatch and the navigation test clear it; tests in this assembly run one at
        /// a time.
        /// </summary>
        public static List<WatchDetailViewModel> Created { get; } = new List<WatchDetailViewModel>();

        public NavigatedParameter Parameter { get; private set; }

        public WatchDetailViewModel() { Created.Add(this); }

        /// <summary>
        /// Keeps the parameter so tests can read its Sender and Data.
        /// </summary>
        public override void Navigated(NavigatedParameter parameter) { base.Navigated(parameter); Parameter = parameter; }
    }

    /// <summary>
    /// Derives from the detail view model, so its instances also land in Created.
    /// </summary>
    public class WatchOtherPageViewModel : WatchDetailViewModel { }

    public class WatchDetailBindingProvider : BindingProvider
    {
        public WatchDetailBindingProvider() { AddBinding("TitleLabel", BindableProperties.TextProperty, "Title"); }
    }

    [ImportBinding(typeof(WatchDetailBindingProvider))]
    public class WatchDetailController : WatchInterfaceController<WatchDetailViewModel>
    {
        public WatchDetailController(IntPtr handle) : base(handle) { }

        [Outlet] internal WKInterfaceLabel TitleLabel { get; set; }
    }

    public class WatchOtherPageController : WatchInterfaceController<WatchOtherPageViewModel>
    {
        public WatchOtherPageController(IntPtr handle) : base(handle) { }
    }

    public class WatchPagesViewModel : ViewModelBase { }

    /// <summary>
    /// Page navigation to this controller shows the two listed controllers as pages. Each gets the
    /// matching object as its navigation data, and the first page becomes current.
    /// </summary>
    [RegisterPageNavigation(new[] { typeof(WatchDetailController), typeof(WatchOtherPageController) }, new object[] { "first page", "second page" })]
    public class WatchPagesController : WatchInterfaceController<WatchPagesViewModel>
    {
        public WatchPagesController(IntPtr handle) : base(handle) { }
    }

    public class WatchTests : IDisposable
    {
        /// <summary>
        /// Starts the watch app as the watch's host does: the start controller by its name, woken and activated.
        /// </summary>
        private static WatchHomeController StartWatch()
        {
            // Cleared first, so Created holds only view models made during this test.
            WatchDetailViewModel.Created.Clear();
            // Replacing the root controllers by storyboard name starts the watch app, and the new
            // controller is then current.
            WKInterfaceController.ReloadRootControllers(new[] { "WatchHomeController" }, null);
            return (WatchHomeController)WKInterfaceController.Current;
        }

        // The watch app ends, and a UIKit app is launched again for the registrations (services, default adapter) it replaced.
        public void Dispose()
        {
            // An empty name list ends the watch app.
            WKInterfaceController.ReloadRootControllers(new string[0], null);
            // Brings back the UIKit registrations the watch start replaced, so later tests get
            // them.
            TestHost.Launch();
        }

        /// <summary>
        /// Writes the PNG signature and the IHDR chunk header, then the width and height big-endian
        /// into the two low bytes of their 4-byte fields. For example, 40 stores 0 and 40, and 300
        /// stores 1 and 44. Other bytes stay zero, so sizes above 65535 do not fit; the tests read
        /// back only the size.
        /// </summary>
        internal static byte[] Png(int width, int height)
        {
            var png = new byte[33];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(png, 0);
            png[18] = (byte)(width >> 8); png[19] = (byte)width;
            png[22] = (byte)(height >> 8); png[23] = (byte)height;
            return png;
        }

        [Fact]
        public void WatchStartRunsTheInitializersAndStartsTheApp()
        {
            var home = StartWatch();

            var service = (RecordingAppService)ServiceProvider.GetService<IApplicationService>();
            var context = service.GetContext();
            // Starting the watch app runs the service's start and then its activate, in that
            // order.
            Assert.Equal(new[] { "Start", "Activate" }, service.Calls);
            Assert.Same(home.ViewModel, context.RootViewModel);
            Assert.Equal(DeviceKind.Watch, context.Device.Kind);
            Assert.Equal("42mm", context.Device.Model);
            // Each view model on the watch navigates through the watch navigation service.
            Assert.IsType<WKNavigationService>(home.ViewModel.NavigationService);
        }

        [Fact]
        public void WatchBindingsCarryValuesToTheInterfaceObjectsAndBack()
        {
            var home = StartWatch();
            var viewModel = home.ViewModel;

            Assert.Equal("Hello", home.GreetingLabel.AttributedText.Value);
            NSRange range;
            // The strikethrough must be present at index 0 of the label's attributed text.
            Assert.NotNull(home.GreetingLabel.AttributedText.GetAttribute(UIKit.UIStringAttributeKey.StrikethroughStyle, 0, out range));
            Assert.NotNull(home.GreetingLabel.TextColor);
            viewModel.Greeting = "Bye";
            Assert.Equal("Bye", home.GreetingLabel.Text);
            Assert.Equal("Bye", home.SayButton.Title);

            // InvokeCommand acts as a tap on the button and passes SayParameter, "hi".
            home.InvokeCommand(home.SayButton);
            Assert.Equal(new object[] { "hi" }, viewModel.Said);
            // A null parameter fails CanExecute. The button turns disabled, and a forced invoke is
            // ignored.
            viewModel.SayParameter = null;
            Assert.False(home.SayButton.Enabled);
            home.InvokeCommand(home.SayButton);
            Assert.Single(viewModel.Said);

            Assert.Equal(40, (int)home.PictureImage.Image.Size.Width);
            // The view model's opacity of 0.5 becomes the image's alpha.
            Assert.Equal(0.5f, (float)home.PictureImage.Alpha);
            Assert.True(home.LevelSlider.Hidden);

            Assert.Equal(true, home.OnSwitch.GetPropertyValue(BindableProperties.ValueProperty));
            Assert.True(home.OnSwitch.On);
            Assert.Equal((0.25f, true), (home.LevelSlider.Value, home.LevelSlider.Enabled));
            // UpdateSource plays a user's change of the control's value and writes through the
            // two-way binding. IsOn turning false also disables the slider bound to it.
            home.UpdateSource(home.OnSwitch, false);
            Assert.False(viewModel.IsOn);
            Assert.False(home.LevelSlider.Enabled);
            home.UpdateSource(home.LevelSlider, 0.75f);
            Assert.Equal(0.75f, viewModel.Level);

            // The watch app ends: the controller's bindings and table source are disposed.
            WKInterfaceController.ReloadRootControllers(new string[0], null);
            // After the reload, a later change no longer reaches the label.
            viewModel.Greeting = "Gone";
            Assert.Equal("Bye", home.GreetingLabel.Text);
            Assert.Null(home.ItemsTable.GetPropertyValue(WKProperties.TableSourceProperty));
        }

        [Fact]
        public void WatchTableShowsTheBoundItemsAndRunsTheRowSelection()
        {
            var home = StartWatch();
            var table = home.ItemsTable;
            var child = home.ViewModel.Child;
            var items = (ICollection<WatchItem>)child.Items;

            // One row per item in Child.Items.
            Assert.Equal(2, (int)table.NumberOfRows);
            var row = (WKTableRowController)table.GetRowController(1);
            Assert.Equal("Two", row.TextLabel.Text);
            Assert.Equal("second", row.DetailTextLabel.Text);
            // Adding to the bound collection appends a third row at once.
            items.Add(new WatchItem { Name = "Three" });
            Assert.Equal("Three", ((WKTableRowController)table.GetRowController(2)).TextLabel.Text);

            // DidSelectRow plays a tap on row 1. The child's SelectedItem becomes that item, and
            // OpenCommand receives it.
            home.DidSelectRow(table, 1);
            Assert.Same(row.TextLabel.Text, child.SelectedItem.Name);
            Assert.Equal(new object[] { child.SelectedItem }, home.ViewModel.Said);

            // With the selected command cleared, a detail navigation target makes selection push
            // the detail screen, with the tapped item as data.
            table.SetPropertyValue(BindableProperties.SelectedCommandProperty, null);
            table.SetPropertyValue(BindableProperties.DetailNavigationTargetProperty, new NavigationTarget(typeof(WatchDetailViewModel)));
            home.DidSelectRow(table, 0);
            var detail = Assert.IsType<WatchDetailController>(WKInterfaceController.Current);
            Assert.Equal("One", ((WatchItem)detail.ViewModel.Parameter.Data).Name);
        }

        [Fact]
        public void WatchNavigationPushesPresentsAndDismissesWithAResult()
        {
            var home = StartWatch();
            var navigation = home.ViewModel.NavigationService;

            // A plain Navigate pushes, and the pushed view model's Sender is the home view model.
            Assert.True(navigation.Navigate<WatchDetailViewModel>());
            var pushed = Assert.IsType<WatchDetailController>(WKInterfaceController.Current);
            Assert.Same(home.ViewModel, pushed.ViewModel.Parameter.Sender);
            pushed.ViewModel.NavigationService.Close();
            Assert.Same(home, WKInterfaceController.Current);

            Thread.Sleep(1300);
            NavigationResult result = null;
            // Modal mode presents the controller, and the callback receives the result when it
            // closes.
            Assert.True(navigation.Navigate<WatchDetailViewModel>(new NavigationParameter(NavigationMode.Modal, "data"), r => result = r));
            var presented = Assert.IsType<WatchDetailController>(WKInterfaceController.Current);
            Assert.True(presented.IsPresentedModally);
            presented.ViewModel.Title = "Modal";
            // Bindings on the presented controller are live while it is shown.
            Assert.Equal("Modal", presented.TitleLabel.Text);

            Thread.Sleep(1300);
            // Closing with a Done result dismisses the controller and hands that result to the
            // callback, with the presented view model as Sender.
            presented.ViewModel.NavigationService.Close(new NavigationResult(NavigationResultAction.Done));
            Assert.Same(home, WKInterfaceController.Current);
            Assert.Equal(NavigationResultAction.Done, result.Action);
            Assert.Same(presented.ViewModel, result.Sender);
            presented.ViewModel.Title = "Gone";
            // Once dismissed, the controller's bindings no longer update its label.
            Assert.Equal("Modal", presented.TitleLabel.Text);

            Thread.Sleep(1300);
            WatchDetailViewModel.Created.Clear();
            // Page navigation creates both page view models at once, in the attribute's order,
            // each with its page object as Data.
            Assert.True(navigation.Navigate<WatchPagesViewModel>());
            Assert.Equal(new[] { typeof(WatchDetailViewModel), typeof(WatchOtherPageViewModel) }, WatchDetailViewModel.Created.ConvertAll(v => v.GetType()));
            Assert.Equal(new object[] { "first page", "second page" }, WatchDetailViewModel.Created.ConvertAll(v => v.Parameter.Data));
            // The first page is the one shown.
            Assert.Same(WatchDetailViewModel.Created[0], ((WatchDetailController)WKInterfaceController.Current).ViewModel);
        }

        /// <summary>
        /// Records each URL it is asked for and answers every load with a 12 by 12 PNG header. Its
        /// other members do nothing, and it has no cache session.
        /// </summary>
        private class UrlImageLoader : IImageLoaderService
        {
            public List<string> Urls { get; } = new List<string>();

            public void Configure(ImageLoaderGlobalSettings settings) { }
            public void CancelLoad(CancellationTokenSource cancellationToken) { }
            public IResourceCacheSession GetImageLoaderCacheSession() { return null; }
            public void OnStateChanged(IApplicationService service, ApplicationState oldState, ApplicationState newState) { }

            public Task<byte[]> LoadImageAsync(string url, string placeHolderImage, object userData = null, IImageLoaderDelegate loaderDelegate = null,
                ImageLoaderSettings loaderSettings = null, CancellationTokenSource cancellationToken = null)
            {
                Urls.Add(url);
                // Returns an already completed task, which lets the test check the button right
                // after setting the URL.
                return Task.FromResult(Png(12, 12));
            }
        }

        [Fact]
        public void WatchImagesLoadFromUrlsAndKeepTheirOwnSettings()
        {
            var loader = new UrlImageLoader();
            var home = StartWatch();
            // Added after StartWatch, since the watch start replaces service registrations.
            ServiceProvider.AddService<IImageLoaderService>(loader);

            home.ViewModel.PictureUrl = "http://127.0.0.1/picture.png";
            Assert.Equal(new[] { "http://127.0.0.1/picture.png" }, loader.Urls);
            // The button's background is the loader's 12-wide image, not the 40-wide Picture.
            Assert.Equal(12, (int)home.SayButton.BackgroundImage.Size.Width);

            var settings = new WKTableViewSettings();
            settings.CellImageSettings.ImageSize = new CoreGraphics.CGSize(20, 20);
            var rowImage = new WKInterfaceImage();
            // With table settings attached, the image is sized by CellImageSettings.
            rowImage.SetPropertyValue(WKProperties.TableSettingsProperty, settings);
            rowImage.SetPropertyValue(BindableProperties.ImageProperty, Png(40, 30));
            // 20 wide, even though the data is 40 by 30.
            Assert.Equal(20, (int)rowImage.Image.Size.Width);
            home.PictureImage.SetPropertyValue(BindableProperties.ImageProperty, Png(40, 30));
            // The home image has no such settings, so it keeps the PNG's own width of 40.
            Assert.Equal(40, (int)home.PictureImage.Image.Size.Width);
        }
    }
}
