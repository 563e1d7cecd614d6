/*
 * Checks a carousel bound to a gallery view model with three photos. The binding provider ties the
 * carousel's items, display text and two-way selection to the view model. It finds the carousel
 * through the identifier that GalleryViewController registers in InitializeView. The test pushes
 * the gallery, checks the page count and the first cell, drives selection from the view model and
 * then runs the slide show until it wraps. It ends by checking that corner and border settings
 * reach the layer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    public class Photo
    {
        public string Title { get; set; }
    }

    public class GalleryViewModel : ListViewModelBase<Photo>
    {
        public GalleryViewModel()
        {
            // Three items make index 2 the last page, so one slide show step from the selected
            // last item wraps to index 0.
            Items = new List<Photo> { new Photo { Title = "Dunes" }, new Photo { Title = "Reef" }, new Photo { Title = "Delta" } };
        }
    }

    public class GalleryBindingProvider : BindingProvider
    {
        public GalleryBindingProvider()
        {
            AddBinding("Carousel", BindableProperties.ItemsSourceProperty, "Items");
            AddBinding("Carousel", BindableProperties.DisplayMemberPathProperty, "Title", true);
            // Two-way mode carries page changes made by the slide show back into SelectedItem,
            // which is checked after the slide show stops.
            AddBinding("Carousel", BindableProperties.SelectedItemProperty, "SelectedItem", BindingMode.TwoWay);
        }
    }

    [ImportBinding(typeof(GalleryBindingProvider))]
    public class GalleryViewController : UIViewController<GalleryViewModel>
    {
        public UICarouselView Carousel { get; private set; }

        protected override void InitializeView()
        {
            base.InitializeView();
            Carousel = new UICarouselView(View.Bounds) { SlideShowInterval = 200, AutoresizingMask = UIViewAutoresizing.FlexibleDimensions };
            View.AddSubview(Carousel);
            // The identifier must match the "Carousel" name in GalleryBindingProvider's AddBinding
            // calls, or the bindings have no view to target.
            RegisterViewIdentifier("Carousel", Carousel);
        }
    }

    public class CarouselTests
    {
        [Fact]
        public void CarouselPagesTheItemsFollowsTheSelectionAndRunsTheSlideShow()
        {
            TestHost.Launch();
            var gallery = new GalleryViewController();
            ((UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController).PushViewController(gallery, false);
            // Binding and layout run on the main-thread queue, so cells and pages exist only after
            // this drain.
            MainThread.Drain();

            var carousel = gallery.Carousel;
            // Single throws unless the carousel holds exactly one page control, and likewise one
            // collection view below.
            var pages = carousel.Subviews.OfType<UIPageControl>().Single();
            var collection = carousel.Subviews.OfType<UICollectionView>().Single();
            Assert.Equal(3, (int)pages.Pages);
            var cell = (UICarouselViewCell)collection.CellForItem(NSIndexPath.FromRowSection(0, 0));
            // The cell's label is read through key-value coding with the "TextLabel" key.
            Assert.Equal("Dunes", ((UILabel)cell.ValueForKey(new NSString("TextLabel"))).Text);

            // Selecting the last of the three photos must move both the carousel and the page
            // control to index 2.
            gallery.ViewModel.SelectedItem = gallery.ViewModel.Items.Last();
            MainThread.Drain();
            Assert.Equal(2, carousel.SelectedIndex);
            Assert.Equal(2, (int)pages.CurrentPage);

            // The slide show flips on a timer thread: watch it wrap round to the first page, stop it, let a last tick
            // settle, then the view model's selection must be the page shown.
            carousel.EnableSlideShow = true;
            var wrapped = false;
            // Polls every 10 ms for up to 3000 ms and drains each time, so page changes that the
            // timer posts are applied. The loop stops as soon as index 0 is seen.
            for (var waited = 0; !wrapped && waited < 3000; waited += 10)
            {
                Thread.Sleep(10);
                MainThread.Drain();
                wrapped = carousel.SelectedIndex == 0;
            }
            carousel.EnableSlideShow = false;
            Thread.Sleep(300);
            MainThread.Drain();
            Assert.True(wrapped);
            Assert.Same(gallery.ViewModel.Items.ElementAt(carousel.SelectedIndex), gallery.ViewModel.SelectedItem);

            // Setting a corner radius also turns on MasksToBounds, so the rounded corners clip the
            // content.
            carousel.CornerRadius = 5;
            carousel.BorderWidth = 2;
            Assert.Equal(5, (double)carousel.Layer.CornerRadius);
            Assert.True(carousel.Layer.MasksToBounds);
            Assert.Equal(2, (double)carousel.Layer.BorderWidth);
        }
    }
}
