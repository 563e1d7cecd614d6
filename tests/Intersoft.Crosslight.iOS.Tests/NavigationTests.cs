using System;
using System.Linq;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    public class DetailViewModel : ViewModelBase
    {
        public NavigatedParameter Parameter { get; private set; }
        public override void Navigated(NavigatedParameter parameter) { Parameter = parameter; base.Navigated(parameter); }
    }

    public class DetailViewController : UIViewController<DetailViewModel> { }

    [RegisterNavigation("Compact")]
    public class CompactDetailViewController : UIViewController<DetailViewModel> { }

    public class NavigationTests
    {
        static StartViewModel Start()
        {
            TestHost.Launch();
            return (StartViewModel)ServiceProvider.GetService<IApplicationService>().GetContext().RootViewModel;
        }

        static UINavigationController Navigation { get { return (UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController; } }

        [Fact]
        public void PushByTypeShowsTheTargetAndHandsItTheSender()
        {
            var start = Start();

            Assert.True(start.NavigationService.Navigate<DetailViewModel>(new NavigationParameter("data")));
            MainThread.Drain();

            var detail = Assert.IsType<DetailViewController>(Navigation.TopViewController);
            Assert.Same(start, detail.ViewModel.Parameter.Sender);
            Assert.Equal("data", detail.ViewModel.Parameter.Data);
        }

        [Fact]
        public void ModalCloseHandsItsResultToTheCallback()
        {
            var start = Start();
            NavigationResult result = null;

            start.NavigationService.Navigate<DetailViewModel>(new NavigationParameter(NavigationMode.Modal), r => result = r);
            MainThread.Drain();
            var detail = Assert.IsType<DetailViewController>(Navigation.PresentedViewController);

            detail.ViewModel.NavigationService.Close(new NavigationResult("x"));
            MainThread.Drain();

            Assert.Null(Navigation.PresentedViewController);
            Assert.Equal("x", result.Data);
        }
    }
}
