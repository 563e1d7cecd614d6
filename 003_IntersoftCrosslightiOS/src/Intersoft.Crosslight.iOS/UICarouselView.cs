/*
 * Hosts a horizontally paged carousel made of a UICollectionView and an optional UIPageControl,
 * and adds a binding adapter that lists the bindable properties the carousel accepts. The inner
 * views are built on the first layout pass outside design mode, because their sizes come from the
 * view's bounds. A selection assigned before that pass is stored and flagged, then replayed once
 * the collection view exists. An optional slide show uses a System.Timers.Timer that marshals each
 * tick to the UI thread and advances the selection, wrapping to the first item. Moving into or out
 * of a window re-registers or tears down the orientation observer, the tap recognizer and the
 * timer.
 */
using System;
using System.ComponentModel;

using CoreGraphics;

using Foundation;
using UIKit;
using System.Timers;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// Represents a UICarouselView which can be used to layout the items inside a carousel-style.
    /// </summary>
	[Register ("UICarouselView")]
    [DisplayName("Carousel View")]
    [Category("Intersoft Crosslight")]
	public class UICarouselView : UIViewBase
    {
        /// <summary>
        /// Set to true only at the end of ConfigureView. It stops LayoutSubviews from configuring
        /// twice, makes selection changes defer until the inner views exist, and lets MovedToWindow
        /// re-register handlers only after configuration.
        /// </summary>
        bool loaded = false;
        bool slideShow = false;
        /// <summary>
        /// Slide show interval in milliseconds, passed straight to the Timer constructor; the
        /// default of 3500 flips pages every 3.5 seconds.
        /// </summary>
        int flipInterval = 3500;
        /// <summary>
        /// Zero-based row in section 0 of the collection view.
        /// </summary>
        int selectedIndex = 0;
        object selectedItem;

        UICollectionView collectionView;
        UIPageControl pageControl;
        /// <summary>
        /// Token returned by AddObserver, kept so MovedToWindow can remove the same registration.
        /// </summary>
        NSObject orientationObserver;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why OnTimerTick
        /// hops to the UI thread before touching views.
        /// </summary>
        Timer timer;
        /// <summary>
        /// Created only when the slide show is enabled at configure time.
        /// </summary>
        UICarouselGestureRecognizer tapGestureRecognizer;

        UIViewTemplate cellTemplate;
        BasicImageLoaderSettings loaderSettings;
        ImageSettings imageSettings;

        bool showPageIndicator;

        UIColor pageIndicatorColor;
        UIColor currentPageIndicatorColor;
        UIViewContentMode imageContentMode;
        float itemWidthOffset;
        float itemHeightOffset;
        float pageIndicatorTopOffset;
        /// <summary>
        /// True when SelectedIndex or SelectedItem was assigned before configuration;
        /// UpdateInitialSelection replays that selection and clears the flag.
        /// </summary>
        bool suppressIndexChanged = false;

        bool clicked;

        #region Construction

        public UICarouselView() : base() { }

		public UICarouselView (CGRect frame) : base (frame) { }

        public UICarouselView(NSCoder coder) : base(coder) { }

		/// <summary>
		/// Initializes a new instance of the UICarouselView class.
		/// </summary>
		/// <param name="handle">The handle object that is used to register the UICarouselView class.</param>
		public UICarouselView(IntPtr handle) : base(handle) { }

        public UICarouselView(NSObjectFlag t) : base(t) { }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="UIViewTemplate"/> object that defines the look of each item.
        /// </summary>
        public UIViewTemplate CellTemplate { get { return cellTemplate; } set { cellTemplate = value; } }

        /// <summary>
        /// Gets or sets the <see cref="BasicImageLoaderSettings"/> object which contains the configuration
        /// for loading the images of each item.
        /// </summary>
        public BasicImageLoaderSettings ImageLoaderSettings { get { return loaderSettings; } set { loaderSettings = value; } }

        /// <summary>
        /// Gets or sets the <see cref="ImageSettings"/> object which contains the configuration
        /// for positioning loaded images.
        /// </summary>
        public ImageSettings ImageSettings { get { return imageSettings; } set { imageSettings = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether to show page indicator which helps to identify the current page index in the carousel view.
        /// </summary>
        [Export("ShowPageIndicator")]
        [Browsable(true)]
        public bool ShowPageIndicator { get { return showPageIndicator; } set { showPageIndicator = value; } }

        /// <summary>
        /// Gets or sets the color of the page indicator.
        /// </summary>
        [Export("PageIndicatorColor")]
        [Browsable(true)]
        public UIColor PageIndicatorColor { get { return pageIndicatorColor; } set { pageIndicatorColor = value; } }

        /// <summary>
        /// Gets or sets the color of the current page indicator.
        /// </summary>
        [Export("CurrentPageIndicatorColor")]
        [Browsable(true)]
        public UIColor CurrentPageIndicatorColor { get { return currentPageIndicatorColor; } set { currentPageIndicatorColor = value; } }

        /// <summary>
        /// Gets or sets the displaying style of loaded images in each item of the carousel.
        /// </summary>
        [Browsable(true)]
        [Export("ImageContentMode")]
        public UIViewContentMode ImageContentMode { get { return imageContentMode; } set { imageContentMode = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether enables a slide show which periodically flips the carousel to the next page.
        /// </summary>
        [Browsable(true)]
        [Export("EnableSlideShow")]
        public bool EnableSlideShow
        {
            get { return slideShow; }
            set
            {
                // The field is assigned before StartSlideShow runs because StartSlideShow does
                // nothing while EnableSlideShow is false.
                if (slideShow != value)
                {
                    slideShow = value;

                    if (slideShow)
                    {
                        StartSlideShow();
                    }
                    else
                    {
                        StopSlideShow();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the amount of time in ms to show each item when slide show is enabled.
        /// </summary>
        [Export("SlideShowInterval")]
        [Browsable(true)]
        public int SlideShowInterval
        {
            get { return flipInterval; }
            set
            {
                if (flipInterval != value)
                {
                    flipInterval = value;
                    // Restarting disposes the old timer and creates one with the new interval, so
                    // the countdown starts over; if the slide show is off, the value is only
                    // stored.
                    StartSlideShow();
                }
            }
        }

        /// <summary>
        /// Gets or sets the amount by how much the item width have to be reduced.
        /// </summary>
        [Browsable(true)]
        [Export("ItemWidthOffset")]
        public float ItemWidthOffset { get { return itemWidthOffset; } set { itemWidthOffset = value; } }

        /// <summary>
        /// Gets or sets the amount by how much the item height have to be reduced.
        /// </summary>
        [Browsable(true)]
        [Export("ItemHeightOffset")]
        public float ItemHeightOffset { get { return itemHeightOffset; } set { itemHeightOffset = value; } }

        /// <summary>
        /// Gets or sets the amount by how much the page indicator have to be moved up.
        /// </summary>
        [Export("PageIndicatorTopOffset")]
        [Browsable(true)]
        public float PageIndicatorTopOffset { get { return pageIndicatorTopOffset; } set { pageIndicatorTopOffset = value; } }

        /// <summary>
        /// Gets or sets the zero-based index of the item that is currently selected in the carousel.
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // Equal values are ignored; a change always scrolls with animation. Use
                // SetSelectedIndex to choose otherwise.
                if (selectedIndex != value)
                    OnSelectedIndexChanged(selectedIndex, value, true);
            }
        }

        /// <summary>
        /// Gets or sets the item that is currently selected in the carousel.
        /// </summary>
        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // The comparison is by reference on object, so a distinct but equal item still
                // counts as a change.
                if (selectedItem != value)
                    OnSelectedItemChanged(selectedItem, value, true);
            }
        }

        internal bool SuppressIndexChanged
        {
            get { return suppressIndexChanged; }
            set { suppressIndexChanged = value; }
        }

        /// <summary>
        /// Setting this to true stops the slide show timer and setting it back to false restarts
        /// it, but only while EnableSlideShow is true; repeated equal assignments do nothing.
        /// </summary>
        internal bool CanFlipNext
        {
            get { return clicked; }
            set
            {
                if (clicked != value)
                {
                    clicked = value;

                    if (EnableSlideShow)
                    {
                        if (clicked)
                            StopSlideShow();
                        else
                            StartSlideShow();
                    }
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the flow layout, the collection view, its source and the optional page control,
        /// then adds them as subviews. The hosting view controller is expected to implement
        /// IViewContext, since its ViewModel is passed to the collection source.
        /// </summary>
        protected virtual void ConfigureView()
        {
            if (IsDesign)
                return;

            var flowLayout = new UICollectionViewFlowLayout();
            var viewController = this.GetViewController();

            var viewContext = (viewController as IViewContext);
            var viewModel = viewContext.ViewModel;

            var itemBinding = GetItemBinding();

            flowLayout.ScrollDirection = UICollectionViewScrollDirection.Horizontal;
            flowLayout.MinimumInteritemSpacing = 0;
            flowLayout.MinimumLineSpacing = 0;
            flowLayout.SectionInset = new UIEdgeInsets(0, 0, 0, 0);
            flowLayout.HeaderReferenceSize = new CGSize(0, 0);
            // Each page is the view's bounds minus the offsets; for example, 320 by 200 bounds
            // with a width offset of 20 give 300 by 200 items.
            flowLayout.ItemSize = new CGSize(Bounds.Size.Width - ItemWidthOffset, Bounds.Size.Height - ItemHeightOffset);

            if (ShowPageIndicator)
            {
                // The indicator is 36 points tall and sits at the bottom edge, raised by
                // PageIndicatorTopOffset; with a height of 200 and an offset of 10 its top is at
                // 154.
                pageControl = new UIPageControl(new CGRect(0, Bounds.Height - PageIndicatorTopOffset - 36, Bounds.Width, 36));
                // It starts with one page, and HidesForSinglePage keeps it hidden until the page
                // count goes above one.
                pageControl.Pages = 1;
                pageControl.HidesForSinglePage = true;
                pageControl.AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleTopMargin;
                pageControl.PageIndicatorTintColor = PageIndicatorColor;
                pageControl.CurrentPageIndicatorTintColor = CurrentPageIndicatorColor;
                // Tapping the dots changes CurrentPage, which is written to SelectedIndex and so
                // scrolls with animation; the Superview check skips this while the carousel is
                // detached.
                pageControl.ValueChanged += (object sender, EventArgs e) =>
                {
                    if (Superview != null)
                        SelectedIndex = (int)pageControl.CurrentPage;
                };
            }

            // The frame matches the item size, so with PagingEnabled each page scroll moves
            // exactly one item.
            collectionView = new UICollectionView(new CGRect(0, 0, flowLayout.ItemSize.Width, flowLayout.ItemSize.Height), flowLayout);
            collectionView.BackgroundColor = UIColor.Clear;
            collectionView.PagingEnabled = true;
            collectionView.AutoresizingMask = UIViewAutoresizing.FlexibleHeight | UIViewAutoresizing.FlexibleWidth;
            collectionView.ShowsHorizontalScrollIndicator = false;
            collectionView.ShowsVerticalScrollIndicator = false;

            // The items source and the item binding are copied onto the collection view as they
            // stand at configure time.
            collectionView.SetPropertyValue(Crosslight.BindableProperties.ItemsSourceProperty, this.GetPropertyValue(Crosslight.BindableProperties.ItemsSourceProperty));
            collectionView.SetPropertyValue(Crosslight.BindableProperties.ItemTemplateBindingProperty, itemBinding);

            // The defaults are stored back into the properties, so later reads return the same
            // instances that the cell source holds.
            if (ImageLoaderSettings == null)
            {
                ImageLoaderSettings = new BasicImageLoaderSettings();
                ImageLoaderSettings.AnimateOnLoad = true;
            }

            if (ImageSettings == null)
                ImageSettings = new ImageSettings();

            // pageControl is null here when ShowPageIndicator is false.
            var cellSource = new CarouselCollectionSource(viewController, collectionView, pageControl, itemBinding, viewModel);

            // Must match the reuse identifier registered below.
            cellSource.CellIdentifier = "CollectionCell";
            cellSource.ImageLoaderSettings = ImageLoaderSettings;
            cellSource.ImageSettings = ImageSettings;

            if (CellTemplate == null)
                CellTemplate = new UIViewTemplate(typeof(UICarouselViewCell));

            // A template with a Type registers that cell class; otherwise its Nib is registered
            // under the same identifier.
            if (CellTemplate.Type != null)
            {
                collectionView.RegisterClassForCell(CellTemplate.Type, new NSString("CollectionCell"));
            }
            else
            {
                collectionView.RegisterNibForCell(CellTemplate.Nib, new NSString("CollectionCell"));
            }

            // Enabling the slide show after configuration does not create a recognizer; only the
            // timer starts then.
            if (EnableSlideShow)
            {
                tapGestureRecognizer = new UICarouselGestureRecognizer(this);

                collectionView.AddGestureRecognizer(tapGestureRecognizer);
            }

            collectionView.Source = cellSource;
            AddSubview(collectionView);

            if (pageControl != null)
                AddSubview(pageControl);

            orientationObserver = NSNotificationCenter.DefaultCenter.AddObserver(UIApplication.WillChangeStatusBarOrientationNotification, OnDeviceOrientationChanging);

            // Marked last so that the deferred selection replay and MovedToWindow see a fully
            // built view.
            loaded = true;
        }

        /// <summary>
        /// On leaving a window, removes the orientation observer and tap recognizer and stops the
        /// timer so it no longer ticks for a detached view. On entering one after configuration,
        /// registers them again and restarts the timer, which StartSlideShow does only if the slide
        /// show is enabled. An attach before configuration does nothing here, because ConfigureView
        /// registers the handlers itself.
        /// </summary>
        public override void MovedToWindow()
        {
            base.MovedToWindow();

            var window = Window;

            if (window == null)
            {
                if (orientationObserver != null)
                    NSNotificationCenter.DefaultCenter.RemoveObserver(orientationObserver);

                if (tapGestureRecognizer != null)
                    collectionView.RemoveGestureRecognizer(tapGestureRecognizer);

                StopSlideShow();
            }
            else if (loaded)
            {
                orientationObserver = NSNotificationCenter.DefaultCenter.AddObserver(UIApplication.WillChangeStatusBarOrientationNotification, OnDeviceOrientationChanging);

                if (tapGestureRecognizer != null)
                    collectionView.AddGestureRecognizer(tapGestureRecognizer);

                StartSlideShow();
            }
        }

        public override void LayoutSubviews()
        {
            base.LayoutSubviews();

			if(IsDesign)
				return;

            // Configuration waits for layout because the item and indicator sizes need real
            // bounds; the selection replay follows it because it needs the collection view.
            if (!loaded)
            {
                ConfigureView();
                UpdateInitialSelection();
            }
        }

        /// <summary>
        /// Unlike the SelectedIndex setter, this lets the caller choose whether the scroll is
        /// animated.
        /// </summary>
        public void SetSelectedIndex(int index, bool animated)
        {
            if (index != selectedIndex)
                OnSelectedIndexChanged(selectedIndex, index, animated);
        }

        /// <summary>
        /// The field is updated first, so a selection made before configuration is kept and only
        /// flagged for replay. After configuration it scrolls row newIndex of section 0 to the left
        /// edge and passes the index to the collection source.
        /// </summary>
        protected virtual void OnSelectedIndexChanged(int oldIndex, int newIndex, bool animated)
        {
            selectedIndex = newIndex;

            if (!loaded)
            {
                suppressIndexChanged = true;
                return;
            }

            collectionView.ScrollToItem(NSIndexPath.FromRowSection(newIndex, 0),UICollectionViewScrollPosition.Left, animated);
			((CarouselCollectionSource)collectionView.Source).SetSelectedIndex(newIndex);
        }

        /// <summary>
        /// Resolves the item to a row through the collection source and applies it with
        /// SetSelectedIndex, which does nothing if that row is already selected.
        /// </summary>
        protected virtual void OnSelectedItemChanged(object oldItem, object newItem, bool animated)
        {
            selectedItem = newItem;

            if (!loaded)
            {
                suppressIndexChanged = true;
                return;
            }

            var index = ((CarouselCollectionSource)collectionView.Source).GetItemIndex(selectedItem).Row;

            // A row of -1 means the item was not found, so the selection stays where it is.
            if (index > -1)
                SetSelectedIndex(index, animated);
        }

        /// <summary>
        /// Any running timer is disposed first so only one timer runs at a time; the Timer's
        /// default AutoReset keeps it firing every interval until StopSlideShow.
        /// </summary>
        internal void StartSlideShow()
        {
            if (EnableSlideShow)
            {
                StopSlideShow();

                timer = new Timer(SlideShowInterval);
                timer.Elapsed += new ElapsedEventHandler(OnTimerTick);
                timer.Start();
            }
        }

        /// <summary>
        /// Does nothing when no timer exists, so it can be called repeatedly.
        /// </summary>
        internal void StopSlideShow()
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// Writes the field directly, with no scroll and no call into the collection source, unlike
        /// SetSelectedIndex.
        /// </summary>
        internal void UpdateSelectedIndex(int index)
        {
            selectedIndex = index;
        }

        /// <summary>
        /// A stored SelectedItem takes precedence over SelectedIndex. For example, if SelectedIndex
        /// was set to 2 before configuration, the field is already 2, and this call scrolls to row
        /// 2 without animation; calling OnSelectedIndexChanged directly bypasses the equality check
        /// in the setter.
        /// </summary>
        internal void UpdateInitialSelection()
        {
            if (suppressIndexChanged)
            {
                if (SelectedItem != null)
                {
                    OnSelectedItemChanged(null, SelectedItem, false);
                }
                else
                {
                    OnSelectedIndexChanged(0, SelectedIndex, false);
                }

                suppressIndexChanged = false;
            }
        }

        /// <summary>
        /// Advances one page per tick and wraps around: with a count of 4 and SelectedIndex 3, the
        /// test 3 + 1 &lt; 4 fails and the index goes back to 0. Each step goes through the setter,
        /// so the scroll is animated.
        /// </summary>
        void OnTimerTick(object sender, ElapsedEventArgs e)
        {
            this.RunOnUIThread(0, () =>
            {
                var source = (CarouselCollectionSource)collectionView.Source;

                if (SelectedIndex + 1 < source.Count)
                {
                    SelectedIndex += 1;
                }
                else
                {
                    SelectedIndex = 0;
                }
            });
        }

        /// <summary>
        /// Defaults applied by the base view: aspect-fit images, a visible page indicator and no
        /// indicator offset.
        /// </summary>
        protected override void Initialize()
        {
            this.ImageContentMode = UIViewContentMode.ScaleAspectFit;

            this.ShowPageIndicator = true;
            this.PageIndicatorTopOffset = 0;
        }

        /// <summary>
        /// Starts from the bound ItemTemplateBinding, or a new description if there is none. When
        /// ItemsSource is bound, its binding path overwrites ItemsMemberPath. The display, detail
        /// and image paths are filled from their own properties only when empty, and
        /// ItemsMemberPath falls back to "Items".
        /// </summary>
        ItemBindingDescription GetItemBinding()
        {
            var itemSourceBindingContext = this.GetBindingContext(Crosslight.BindableProperties.ItemsSourceProperty);
            var itemTemplateBindingDescription = this.GetPropertyValue<ItemBindingDescription>(Crosslight.BindableProperties.ItemTemplateBindingProperty);

            if (itemTemplateBindingDescription == null) 
			{
                itemTemplateBindingDescription = new ItemBindingDescription();
            } 

            if (itemSourceBindingContext != null)
            {
                itemTemplateBindingDescription.ItemsMemberPath = itemSourceBindingContext.Binding.Path;
            }

            if (String.IsNullOrEmpty(itemTemplateBindingDescription.DisplayMemberPath))
            {
                itemTemplateBindingDescription.DisplayMemberPath = this.GetPropertyValue<string>(Crosslight.BindableProperties.DisplayMemberPathProperty);
            }

            if (String.IsNullOrEmpty(itemTemplateBindingDescription.DetailMemberPath))
            {
                itemTemplateBindingDescription.DetailMemberPath = this.GetPropertyValue<string>(Crosslight.BindableProperties.DetailMemberPathProperty);
            }

            if (String.IsNullOrEmpty(itemTemplateBindingDescription.ImageMemberPath))
            {
                itemTemplateBindingDescription.ImageMemberPath = this.GetPropertyValue<string>(Crosslight.BindableProperties.ImageMemberPathProperty);
            }

            if (String.IsNullOrEmpty(itemTemplateBindingDescription.ItemsMemberPath))
                itemTemplateBindingDescription.ItemsMemberPath = "Items";

            return itemTemplateBindingDescription;
        }

        /// <summary>
        /// Fires before the orientation changes. The work runs on the UI thread and reads the
        /// bounds at that time, resizes the items, and then scrolls back to the selected row
        /// without animation so the page stays aligned. The scroll is skipped when section 0 has no
        /// items.
        /// </summary>
        void OnDeviceOrientationChanging(NSNotification notification)
        {
            if (collectionView != null)
            {
                this.RunOnUIThread(0, () =>
                {
                    var layout = this.collectionView.CollectionViewLayout as UICollectionViewFlowLayout;

                    if (layout != null)
                        layout.ItemSize = new CGSize(this.Bounds.Width - ItemWidthOffset, this.Bounds.Height - ItemHeightOffset);

                    if (this.collectionView.NumberOfSections() > 0)
                    {
                        if (this.collectionView.NumberOfItemsInSection(0) > 0)
                        {
                            this.collectionView.ScrollToItem(NSIndexPath.FromRowSection(this.selectedIndex, 0), UICollectionViewScrollPosition.Left, false);
                        }
                    }
                });
            }
        }

        #endregion
    }

    /// <summary>
    /// Represents the BindingAdapter for UICarouselView
    /// </summary>
    public class UICarouselViewBindingAdapter : ControlBindingAdapterBase<UICarouselView>
    {
        /// <summary>
        /// Registers the properties the binding engine may set on UICarouselView; ItemsSource, the
        /// member paths and ItemTemplateBinding are read back by GetItemBinding and ConfigureView.
        /// SelectedIndex and SelectedItem are registered with two extra flags set to true.
        /// </summary>
        public UICarouselViewBindingAdapter()
        {
            AddSupportedProperty(Crosslight.BindableProperties.ItemsSourceProperty);

            AddSupportedProperty(Crosslight.BindableProperties.DisplayMemberPathProperty);
            AddSupportedProperty(Crosslight.BindableProperties.DetailMemberPathProperty);
            AddSupportedProperty(Crosslight.BindableProperties.DetailNavigationTargetProperty);
            AddSupportedProperty(Crosslight.BindableProperties.ImageMemberPathProperty);

            AddSupportedProperty(Crosslight.BindableProperties.ItemTemplateBindingProperty);

            AddSupportedProperty(Crosslight.BindableProperties.SelectedIndexProperty, true, true);
            AddSupportedProperty(Crosslight.BindableProperties.SelectedItemProperty, true, true);
        }
    }
}
