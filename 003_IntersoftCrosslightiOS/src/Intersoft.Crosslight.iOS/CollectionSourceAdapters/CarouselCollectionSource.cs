/*
 * Feeds the items of an observable collection into a collection view hosted inside a
 * UICarouselView and tracks which page is current. When scrolling ends, the first visible row goes
 * through SetSelectedIndex, which reacts only to a changed index. The change handler then moves
 * the page control, updates the carousel, publishes the index and item through bindable properties
 * and restarts the slide show when it is enabled. When items are replaced or changed, the page
 * count is refreshed and the carousel updates its initial selection. Tapping an item navigates to
 * the carousel's detail navigation target.
 */
using System.Collections;
using System.Collections.Specialized;

using Foundation;
using CoreGraphics;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// Represents a collection source adapter which displays the items of a <see cref="UICarouselView"/> 
    /// and keeps its page indicator and selection in sync.
    /// </summary>
    public class CarouselCollectionSource : ObservableCollectionSource
    {
        UIPageControl pageControl;
        /// <summary>
        /// Starts at 0, so the first page counts as selected without any change event.
        /// </summary>
        int selectedIndex = 0;

        #region Constructors

        public CarouselCollectionSource()
        {            
        }

        public CarouselCollectionSource(UIViewController viewController, UICollectionView collectionView, UIPageControl pageControl, ItemBindingDescription bindingDescription, IViewModel viewModel)
            : base(viewController, collectionView, bindingDescription, viewModel)
        {
            this.pageControl = pageControl;

            // Sets the page count right away so the indicator matches the items already present.
            UpdatePageControl();
        }

        #endregion

        #region Properties

        public int SelectedIndex {

            get { return selectedIndex; }
            private set { selectedIndex = value; }
        }

        /// <summary>
        /// Gets the <see cref="UICarouselView"/> which owns the specified <see cref="CollectionView"/>.
        /// </summary>
        public UICarouselView CarouselView
        {
            get
            {
                // Looks only at the direct parent of the collection view; any other parent yields
                // null.
                var parentView = CollectionView.Superview;

                if (parentView is UICarouselView)
                    return (UICarouselView)parentView;

                return null;
            }
        }


        #endregion

        #region Methods

        public override void DecelerationEnded(UIScrollView scrollView)
        {
            // Takes the row of the first entry in the visible index paths as the new page; for
            // example, row 3 selects index 3.
            SetSelectedIndex((int)CollectionView.IndexPathsForVisibleItems[0].Row); 
        }

        protected override void OnItemsChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            base.OnItemsChanged(oldItems, newItems);
            UpdatePageControl();

            CarouselView.UpdateInitialSelection();
        }

        protected override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(sender, e);
            UpdatePageControl();

            CarouselView.UpdateInitialSelection();
        }

        protected virtual void OnSelectedIndexChanged(int oldIndex, int newIndex)
        {
            if (pageControl != null)
            {
                pageControl.CurrentPage = newIndex;
            }

            CarouselView.UpdateSelectedIndex(newIndex);
            SelectedIndex = newIndex;

            // Pushes the index and the item at that index to the carousel's bindable properties so
            // bound view models see the change.
            CarouselView.SetPropertyValue(Crosslight.BindableProperties.SelectedIndexProperty, newIndex);
            CarouselView.SetPropertyValue(Crosslight.BindableProperties.SelectedItemProperty, this[newIndex]);

            // Each selection change restarts the slide show while it is enabled.
            if (CarouselView.EnableSlideShow)            
                CarouselView.StartSlideShow();
        }

        public override void ItemSelected(UICollectionView collectionView, NSIndexPath indexPath)
        {
            base.ItemSelected(collectionView, indexPath);

            var dataItem = GetItemAt(IndexPathHelper.FromNSIndexPath(indexPath));
            var itemView = collectionView.CellForItem(indexPath);

            // The navigation target is read from the carousel's bindable property on every tap, so
            // later changes to it take effect.
            var detailNavigation = CarouselView.GetPropertyValue<NavigationTarget>(Crosslight.BindableProperties.DetailNavigationTargetProperty);
             
            PerformNavigation(collectionView, itemView, detailNavigation, dataItem);
        }

        internal void SetSelectedIndex(int index)
        {           
            // Equal indexes return early, so the page control, bindings and slide show are not
            // touched again; selecting 0 before any scroll does nothing.
            if (selectedIndex != index)
            {
                OnSelectedIndexChanged(selectedIndex, index);                
            }
        }

        /// <summary>
        /// Called each time the data in any items are changed.
        /// </summary>
        private void UpdatePageControl()
        {
            if (pageControl != null)
            {
                // Page count equals the item count, so an empty collection shows zero pages.
                pageControl.Pages = Count;
            }
        }

        #endregion
    }
}
