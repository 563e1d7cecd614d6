// Stand-in for Apple's UIKit collection view (UICollectionView, its cells and reusable views, its source, the
// flow layout, the collection view controller and their enums). On ReloadData the view asks its source for
// sections, items, cells and the section headers the flow layout has room for, and places them as a flow
// layout does, so scrolling and visibility answer from those frames; its first layout loads it too.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
    public enum UICollectionViewScrollDirection : long { Vertical, Horizontal }
    public enum UICollectionElementKindSection { Header, Footer }

    [Flags]
    public enum UICollectionViewScrollPosition : ulong { None = 0, Top = 1, CenteredVertically = 2, Bottom = 4, Left = 8, CenteredHorizontally = 16, Right = 32 }

    [Register("UICollectionView")]
    public class UICollectionView : UIScrollView
    {
        private readonly Dictionary<NSIndexPath, UICollectionViewCell> cells = new Dictionary<NSIndexPath, UICollectionViewCell>();
        private readonly List<UICollectionReusableView> supplementaryViews = new List<UICollectionReusableView>();
        private readonly List<nint> itemCounts = new List<nint>();
        private readonly ReusePool reuse = new ReusePool();
        private readonly BatchUpdates updates = new BatchUpdates();
        private UICollectionViewSource source;
        private UICollectionViewLayout layout;

        public UICollectionView(CGRect frame, UICollectionViewLayout layout) : base(frame) { CollectionViewLayout = layout; }
        public UICollectionView(IntPtr handle) : base(handle) { }

        public virtual bool AllowsSelection { get; set; } = true;
        internal bool Loaded { get; private set; }

        public virtual UICollectionViewSource Source
        {
            get { return source; }
            set { source = value; Delegate = value; }
        }

        public virtual UICollectionViewLayout CollectionViewLayout
        {
            get { return layout; }
            set { if (layout != null) layout.CollectionView = null; layout = value; if (value != null) value.CollectionView = this; Layout(); }
        }

        public override CGRect Frame
        {
            get { return base.Frame; }
            set { var resized = base.Frame.Size != value.Size; base.Frame = value; if (resized) Layout(); }
        }

        public virtual NSIndexPath[] IndexPathsForVisibleItems { get { return cells.Where(o => o.Value.Frame.IntersectsWith(Bounds)).Select(o => o.Key).OrderBy(o => o.Section).ThenBy(o => o.Row).ToArray(); } }

        public virtual nint NumberOfSections() { return itemCounts.Count; }
        public virtual nint NumberOfItemsInSection(nint section) { return itemCounts[(int)section]; }
        public virtual UICollectionViewCell CellForItem(NSIndexPath indexPath) { UICollectionViewCell cell; return indexPath != null && cells.TryGetValue(indexPath, out cell) ? cell : null; }
        public virtual NSIndexPath IndexPathForCell(UICollectionViewCell cell) { return cells.Where(o => o.Value == cell).Select(o => o.Key).FirstOrDefault(); }

        public virtual void RegisterClassForCell(Type cellType, string reuseIdentifier) { reuse.Register(reuseIdentifier, cellType, null); }
        public virtual void RegisterNibForCell(UINib nib, string reuseIdentifier) { reuse.Register(reuseIdentifier, null, nib); }
        public virtual void RegisterClassForSupplementaryView(Type viewType, UICollectionElementKindSection kind, string identifier) { reuse.Register(Key(kind) + identifier, viewType, null); }
        public virtual void RegisterNibForSupplementaryView(UINib nib, UICollectionElementKindSection kind, string identifier) { reuse.Register(Key(kind) + identifier, null, nib); }
        public virtual UICollectionReusableView DequeueReusableCell(string reuseIdentifier, NSIndexPath indexPath) { return (UICollectionReusableView)reuse.Dequeue(reuseIdentifier, true); }

        public virtual UICollectionReusableView DequeueReusableSupplementaryView(NSString kind, string identifier, NSIndexPath indexPath) { return (UICollectionReusableView)reuse.Dequeue(kind + identifier, true); }

        /// <summary>
        /// Only Left and Top are honored, and Left wins when both are set; every other position,
        /// such as centered, bottom or right, only scrolls the cell just into view, while UIKit
        /// places the item where the position asks.
        /// </summary>
        public virtual void ScrollToItem(NSIndexPath indexPath, UICollectionViewScrollPosition scrollPosition, bool animated)
        {
            var cell = CellForItem(indexPath);
            if (cell == null) return;
            var offset = ContentOffset;
            if ((scrollPosition & UICollectionViewScrollPosition.Left) != 0) offset.X = cell.Frame.X;
            else if ((scrollPosition & UICollectionViewScrollPosition.Top) != 0) offset.Y = cell.Frame.Y;
            else { ScrollRectToVisible(cell.Frame, animated); return; }
            SetContentOffset(offset, animated);
        }

        /// <summary>
        /// What a finger's tap on an item does (UIKit has no API for touches): the item is selected and the delegate told.
        /// </summary>
        public virtual void TapItem(NSIndexPath indexPath)
        {
            // Unlike a real tap in UIKit, this neither highlights the item nor asks
            // ShouldHighlightItem, and it leaves any earlier selection selected instead of
            // deselecting it.
            if (!AllowsSelection || source == null || !source.ShouldSelectItem(this, indexPath)) return;
            var cell = CellForItem(indexPath);
            if (cell != null) cell.Selected = true;
            source.ItemSelected(this, indexPath);
        }

        public virtual void ReloadData() { Load(); }

        // Its first layout pass loads it, as UIKit does for a collection view nobody reloaded.
        public override void LayoutSubviews() { base.LayoutSubviews(); if (!Loaded) Load(); }

        /// <summary>
        /// Inserting or deleting rebuilds every cell through Load, with no animation, while UIKit
        /// animates the change and keeps the other cells.
        /// </summary>
        public virtual void InsertItems(NSIndexPath[] indexPaths) { updates.InsertedRows.AddRange(indexPaths); Update(); }
        public virtual void DeleteItems(NSIndexPath[] indexPaths) { updates.DeletedRows.AddRange(indexPaths); Update(); }
        /// <summary>
        /// The given index paths are ignored and every cell is rebuilt, while UIKit reloads only
        /// the named items.
        /// </summary>
        public virtual void ReloadItems(NSIndexPath[] indexPaths) { Update(); }
        public virtual void DeleteSections(NSIndexSet sections) { updates.DeletedSections.AddRange(sections.ToArray().Select(o => (int)o)); Update(); }

        private static string Key(UICollectionElementKindSection kind) { return kind == UICollectionElementKindSection.Header ? "UICollectionElementKindSectionHeader" : "UICollectionElementKindSectionFooter"; }

        private void Update()
        {
            updates.Check(itemCounts, source == null ? null : (Func<nint>)(() => source.NumberOfSections(this)), section => source.GetItemsCount(this, section));
            Load();
        }

        private void Load()
        {
            foreach (var cell in cells.Values) { cell.RemoveFromSuperview(); reuse.Enqueue(cell.ReuseIdentifier, cell); }
            foreach (var view in supplementaryViews.Where(o => o != null)) { view.RemoveFromSuperview(); reuse.Enqueue(view.ReuseIdentifier, view); }
            cells.Clear();
            supplementaryViews.Clear();
            itemCounts.Clear();
            Loaded = true;
            if (source == null) { Layout(); return; }

            var flow = layout as UICollectionViewFlowLayout;
            var sections = source.NumberOfSections(this);
            for (nint section = 0; section < sections; section++)
                itemCounts.Add(source.GetItemsCount(this, section));
            for (nint section = 0; section < sections; section++)
            {
                var indexPath = NSIndexPath.FromItemSection(0, section);
                // Only headers are requested, and only when the header size is non-empty; no
                // footer is ever asked for here.
                var header = flow != null && !flow.HeaderReferenceSize.IsEmpty ? source.GetViewForSupplementaryElement(this, new NSString(Key(UICollectionElementKindSection.Header)), indexPath) : null;
                supplementaryViews.Add(header);
                if (header != null) AddSubview(header);
                // A cell is made for every item, not only for those on screen as in UIKit, so
                // CellForItem also finds cells scrolled out of view.
                for (nint item = 0; item < itemCounts[(int)section]; item++)
                {
                    indexPath = NSIndexPath.FromItemSection(item, section);
                    var cell = source.GetCell(this, indexPath);
                    cells[indexPath] = cell;
                    AddSubview(cell);
                }
            }
            Layout();
        }

        /// <summary>
        /// Places section headers and items as a flow layout does: items fill a line across the scroll direction,
        /// then the next line starts.
        /// </summary>
        internal void Layout()
        {
            var flow = layout as UICollectionViewFlowLayout;
            if (flow == null) return;
            var horizontal = flow.ScrollDirection == UICollectionViewScrollDirection.Horizontal;
            var inset = flow.SectionInset;
            var limit = horizontal ? Bounds.Height - inset.Bottom : Bounds.Width - inset.Right;
            Func<nfloat, nfloat, nfloat, nfloat, CGRect> frame = (a, c, width, height) => horizontal ? new CGRect(a, c, width, height) : new CGRect(c, a, width, height);
            nfloat along = 0;
            for (var section = 0; section < itemCounts.Count && section < supplementaryViews.Count; section++)
            {
                var header = flow.HeaderReferenceSize;
                if (supplementaryViews[section] != null) supplementaryViews[section].Frame = horizontal ? frame(along, 0, header.Width, Bounds.Height) : frame(along, 0, Bounds.Width, header.Height);
                along += (horizontal ? header.Width + inset.Left : header.Height + inset.Top);
                var start = horizontal ? inset.Top : inset.Left;
                nfloat across = start, line = 0;
                for (var item = 0; item < itemCounts[section]; item++)
                {
                    var size = flow.ItemSize;
                    var itemAcross = horizontal ? size.Height : size.Width;
                    // Items are packed from the line's start with exactly the minimum spacing,
                    // while a UIKit flow layout spreads a full line's leftover space between them.
                    // With vertical scrolling, width 200, no insets, 50-point items and spacing
                    // 10, items sit at x 0, 60 and 120, and the fourth, needing 180 to 230, wraps.
                    if (across > start && across + itemAcross > limit)
                    {
                        along += line + flow.MinimumLineSpacing;
                        across = start;
                        line = 0;
                    }
                    cells[NSIndexPath.FromItemSection(item, section)].Frame = frame(along, across, size.Width, size.Height);
                    across += itemAcross + flow.MinimumInteritemSpacing;
                    line = (nfloat)Math.Max((double)line, (double)(horizontal ? size.Width : size.Height));
                }
                along += line + (horizontal ? inset.Right : inset.Bottom);
            }
            ContentSize = horizontal ? new CGSize(along, Bounds.Height) : new CGSize(Bounds.Width, along);
        }
    }

    public class UICollectionViewSource : UIScrollViewDelegate
    {
        public UICollectionViewSource() { }
        public UICollectionViewSource(IntPtr handle) : base(handle) { }

        public virtual nint NumberOfSections(UICollectionView collectionView) { return 1; }
        public virtual nint GetItemsCount(UICollectionView collectionView, nint section) { return 0; }
        public virtual UICollectionViewCell GetCell(UICollectionView collectionView, NSIndexPath indexPath) { return null; }
        public virtual UICollectionReusableView GetViewForSupplementaryElement(UICollectionView collectionView, NSString elementKind, NSIndexPath indexPath) { return null; }
        public virtual void ItemHighlighted(UICollectionView collectionView, NSIndexPath indexPath) { }
        public virtual void ItemUnhighlighted(UICollectionView collectionView, NSIndexPath indexPath) { }
        public virtual void ItemSelected(UICollectionView collectionView, NSIndexPath indexPath) { }
        public virtual void ItemDeselected(UICollectionView collectionView, NSIndexPath indexPath) { }
        public virtual bool ShouldHighlightItem(UICollectionView collectionView, NSIndexPath indexPath) { return true; }
        public virtual bool ShouldSelectItem(UICollectionView collectionView, NSIndexPath indexPath) { return true; }
        public virtual bool ShouldShowMenu(UICollectionView collectionView, NSIndexPath indexPath) { return false; }
        public virtual bool CanPerformAction(UICollectionView collectionView, Selector action, NSIndexPath indexPath, NSObject sender) { return false; }
        public virtual void PerformAction(UICollectionView collectionView, Selector action, NSIndexPath indexPath, NSObject sender) { }
    }

    [Register("UICollectionReusableView")]
    public class UICollectionReusableView : UIView
    {
        public UICollectionReusableView() { }
        public UICollectionReusableView(CGRect frame) : base(frame) { }
        public UICollectionReusableView(IntPtr handle) : base(handle) { }

        public virtual string ReuseIdentifier { get; internal set; }
        public virtual void PrepareForReuse() { }
    }

    [Register("UICollectionViewCell")]
    public class UICollectionViewCell : UICollectionReusableView
    {
        private UIView contentView;

        public UICollectionViewCell() { }
        public UICollectionViewCell(CGRect frame) : base(frame) { }
        public UICollectionViewCell(IntPtr handle) : base(handle) { }

        public virtual UIView ContentView { get { if (contentView == null) AddSubview(contentView = new UIView(Bounds) { AutoresizingMask = UIViewAutoresizing.FlexibleDimensions }); return contentView; } }
        public virtual UIView BackgroundView { get; set; }
        public virtual UIView SelectedBackgroundView { get; set; }
        public virtual bool Selected { get; set; }
        public virtual bool Highlighted { get; set; }
    }

    public class UICollectionViewLayout : NSObject
    {
        public UICollectionView CollectionView { get; internal set; }

        public virtual void InvalidateLayout() { if (CollectionView != null) CollectionView.Layout(); }
    }

    public class UICollectionViewFlowLayout : UICollectionViewLayout
    {
        public virtual CGSize ItemSize { get; set; } = new CGSize(50, 50);
        public virtual nfloat MinimumInteritemSpacing { get; set; } = 10;
        public virtual nfloat MinimumLineSpacing { get; set; } = 10;
        public virtual CGSize HeaderReferenceSize { get; set; }
        public virtual UIEdgeInsets SectionInset { get; set; }
        public virtual UICollectionViewScrollDirection ScrollDirection { get; set; }
    }

    [Register("UICollectionViewController")]
    public class UICollectionViewController : UIViewController
    {
        private readonly UICollectionViewLayout layout;
        private UICollectionView collectionView;

        public UICollectionViewController() { }
        public UICollectionViewController(IntPtr handle) : base(handle) { }
        public UICollectionViewController(string nibName, NSBundle bundle) : base(nibName, bundle) { }
        public UICollectionViewController(UICollectionViewLayout layout) { this.layout = layout; }

        public virtual UICollectionView CollectionView
        {
            get { if (collectionView == null) _ = View; return collectionView; }
            set { collectionView = value; View = value; }
        }

        public override void LoadView() { CollectionView = new UICollectionView(UIScreen.MainScreen.Bounds, layout ?? new UICollectionViewFlowLayout()); }

        public override void ViewWillAppear(bool animated)
        {
            base.ViewWillAppear(animated);
            if (CollectionView != null && !CollectionView.Loaded) CollectionView.ReloadData();
        }
    }
}
