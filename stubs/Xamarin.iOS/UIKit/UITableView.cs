// Stand-in for Apple's UIKit table view (UITableView and its enums). It renders nothing, but on ReloadData it
// asks its source for sections, rows, headers and cells and lays the cells out one under the other; it keeps
// registered cell classes and nibs for dequeuing, the selection and the editing state, and checks batch updates
// against the source's new counts as UIKit does.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    public enum UITableViewStyle : long { Plain, Grouped }
    public enum UITableViewScrollPosition : long { None, Top, Middle, Bottom }
    public enum UITableViewRowAnimation : long { Fade, Right, Left, Top, Bottom, None, Middle, Automatic = 100 }
    public enum UITableViewCellSeparatorStyle : long { None, SingleLine, SingleLineEtched }

    [Register("UITableView")]
    public class UITableView : UIScrollView
    {
        public static readonly nfloat AutomaticDimension = -1;

        private readonly Dictionary<NSIndexPath, UITableViewCell> cells = new Dictionary<NSIndexPath, UITableViewCell>();
        private readonly List<NSIndexPath> selection = new List<NSIndexPath>();
        private readonly ReusePool reuse = new ReusePool();
        private readonly List<nint> rowCounts = new List<nint>();
        private readonly List<UIView> headers = new List<UIView>();
        private readonly List<KeyValuePair<UIView, nfloat>> rows = new List<KeyValuePair<UIView, nfloat>>();
        private readonly BatchUpdates updates = new BatchUpdates();
        private UITableViewSource source;
        private UIView tableHeaderView, tableFooterView;
        private int updateDepth;
        private bool edited;

        public UITableView() { }
        public UITableView(CGRect frame) : base(frame) { }
        public UITableView(CGRect frame, UITableViewStyle style) : base(frame) { Style = style; }
        public UITableView(IntPtr handle) : base(handle) { }

        public UITableViewStyle Style { get; private set; }
        internal bool Loaded { get; private set; }
        public virtual nfloat RowHeight { get; set; } = 44;
        public virtual nfloat EstimatedRowHeight { get; set; }
        public virtual UIView BackgroundView { get; set; }
        public virtual UITableViewCellSeparatorStyle SeparatorStyle { get; set; } = UITableViewCellSeparatorStyle.SingleLine;
        public virtual UIColor SeparatorColor { get; set; }
        public virtual UIEdgeInsets SeparatorInset { get; set; }
        public virtual UIVisualEffect SeparatorEffect { get; set; }
        public virtual UIColor SectionIndexColor { get; set; }
        public virtual UIColor SectionIndexBackgroundColor { get; set; }
        public virtual UIColor SectionIndexTrackingBackgroundColor { get; set; }
        public virtual bool AllowsSelection { get; set; } = true;
        public virtual bool AllowsMultipleSelectionDuringEditing { get; set; }
        /// <summary>
        /// Assigning this only records the flag: loaded cells keep their editing state until
        /// SetEditing or the next load, whereas setting UIKit's editing property updates the rows
        /// itself.
        /// </summary>
        public virtual bool Editing { get; set; }

        public virtual UITableViewSource Source
        {
            get { return source; }
            set { source = value; Delegate = value; }
        }

        public virtual UIView TableHeaderView
        {
            get { return tableHeaderView; }
            set { Replace(ref tableHeaderView, value); Layout(); }
        }

        public virtual UIView TableFooterView
        {
            get { return tableFooterView; }
            set { Replace(ref tableFooterView, value); Layout(); }
        }

        /// <summary>
        /// Every loaded cell is returned, on screen or not, since a load makes a cell for each row;
        /// UIKit returns only the cells currently visible.
        /// </summary>
        public virtual UITableViewCell[] VisibleCells { get { return cells.OrderBy(o => o.Key.Section).ThenBy(o => o.Key.Row).Select(o => o.Value).ToArray(); } }
        public virtual NSIndexPath IndexPathForSelectedRow { get { return selection.OrderBy(o => o.Section).ThenBy(o => o.Row).FirstOrDefault(); } }
        public virtual NSIndexPath[] IndexPathsForSelectedRows { get { return selection.Count == 0 ? null : selection.OrderBy(o => o.Section).ThenBy(o => o.Row).ToArray(); } }

        /// <summary>
        /// Any row of the last load has a cell here; UIKit gives null for rows that are off screen.
        /// </summary>
        public virtual UITableViewCell CellAt(NSIndexPath ns) { UITableViewCell cell; return ns != null && cells.TryGetValue(ns, out cell) ? cell : null; }
        public virtual NSIndexPath IndexPathForCell(UITableViewCell cell) { return cells.Where(o => o.Value == cell).Select(o => o.Key).FirstOrDefault(); }

        public virtual void RegisterClassForCellReuse(Type cellType, string reuseIdentifier) { reuse.Register(reuseIdentifier, cellType, null); }
        public virtual void RegisterNibForCellReuse(UINib nib, string reuseIdentifier) { reuse.Register(reuseIdentifier, null, nib); }
        /// <summary>
        /// Header and footer views share one registry with cells, so the same identifier used for
        /// both replaces the earlier registration; UIKit keeps the two apart.
        /// </summary>
        public virtual void RegisterClassForHeaderFooterViewReuse(Type cellType, string reuseIdentifier) { reuse.Register(reuseIdentifier, cellType, null); }
        public virtual void RegisterNibForHeaderFooterViewReuse(UINib nib, string reuseIdentifier) { reuse.Register(reuseIdentifier, null, nib); }
        public virtual UITableViewCell DequeueReusableCell(string identifier) { return (UITableViewCell)reuse.Dequeue(identifier, false); }
        public virtual UITableViewCell DequeueReusableCell(string reuseIdentifier, NSIndexPath indexPath) { return (UITableViewCell)reuse.Dequeue(reuseIdentifier, true); }
        public virtual UITableViewHeaderFooterView DequeueReusableHeaderFooterView(string reuseIdentifier) { return (UITableViewHeaderFooterView)reuse.Dequeue(reuseIdentifier, false); }

        public virtual void SetEditing(bool editing, bool animated)
        {
            Editing = editing;
            foreach (var cell in cells.Values) cell.SetEditing(editing, animated);
        }

        public virtual void SelectRow(NSIndexPath indexPath, bool animated, UITableViewScrollPosition scrollPosition)
        {
            if (indexPath == null) return;
            if (!(Editing && AllowsMultipleSelectionDuringEditing))
                foreach (var selected in selection.ToArray()) DeselectRow(selected, animated);
            if (!selection.Contains(indexPath)) selection.Add(indexPath);
            var cell = CellAt(indexPath);
            if (cell != null) cell.SetSelected(true, animated);
            if (scrollPosition != UITableViewScrollPosition.None) ScrollToRow(indexPath, scrollPosition, animated);
        }

        public virtual void DeselectRow(NSIndexPath indexPath, bool animated)
        {
            if (indexPath == null || !selection.Remove(indexPath)) return;
            var cell = CellAt(indexPath);
            if (cell != null) cell.SetSelected(false, animated);
        }

        /// <summary>
        /// The scroll position is ignored: the row is only scrolled the least distance into view,
        /// where UIKit puts it at the top, middle or bottom as asked; animated is ignored as well.
        /// </summary>
        public virtual void ScrollToRow(NSIndexPath indexPath, UITableViewScrollPosition atScrollPosition, bool animated)
        {
            var cell = CellAt(indexPath);
            if (cell != null) ScrollRectToVisible(cell.Frame, animated);
        }

        public virtual void ScrollToNearestSelected(UITableViewScrollPosition atScrollPosition, bool animated)
        {
            if (IndexPathForSelectedRow != null) ScrollToRow(IndexPathForSelectedRow, atScrollPosition, animated);
        }

        // What a finger does on the rows. UIKit has no API for touches; these members do what its gestures do.

        /// <summary>
        /// A tap on a row: selects it (a selected row is deselected when editing with multiple selection) and
        /// tells the delegate, after deselecting the row selected before.
        /// </summary>
        public virtual void TapRow(NSIndexPath indexPath)
        {
            var multiple = Editing && AllowsMultipleSelectionDuringEditing;
            foreach (var selected in selection.Where(o => multiple ? o.Equals(indexPath) : !o.Equals(indexPath)).ToArray())
            {
                DeselectRow(selected, false);
                if (source != null) source.RowDeselected(this, selected);
                if (multiple) return;
            }
            if (!AllowsSelection && !Editing) return;
            SelectRow(indexPath, false, UITableViewScrollPosition.None);
            if (source != null) source.RowSelected(this, indexPath);
        }

        /// <summary>
        /// A swipe across an editable row: the actions it shows, or UIKit's Delete button when the delegate gives none.
        /// </summary>
        public virtual UITableViewRowAction[] SwipeRow(NSIndexPath indexPath)
        {
            if (source == null || !source.CanEditRow(this, indexPath)) return null;
            source.WillBeginEditing(this, indexPath);
            return source.EditActionsForRow(this, indexPath) ?? new[] { UITableViewRowAction.Create(UITableViewRowActionStyle.Destructive, "Delete", (action, path) => source.CommitEditingStyle(this, UITableViewCellEditingStyle.Delete, path)) };
        }

        /// <summary>
        /// A tap on an action a swipe showed; then the row leaves its editing state.
        /// </summary>
        public virtual void TapRowAction(UITableViewRowAction action, NSIndexPath indexPath)
        {
            action.Handler(action, indexPath);
            if (source != null) source.DidEndEditing(this, indexPath);
        }

        /// <summary>
        /// A row dragged by its reorder control: the delegate may move the target, the source is told and the
        /// rows are shown in the source's new order.
        /// </summary>
        public virtual void DragRow(NSIndexPath fromIndexPath, NSIndexPath toIndexPath)
        {
            if (source == null || !source.CanMoveRow(this, fromIndexPath)) return;
            source.MoveRow(this, fromIndexPath, source.CustomizeMoveTarget(this, fromIndexPath, toIndexPath));
            Load();
        }

        /// <summary>
        /// Asks the source for everything again; the selection is cleared, as UIKit does.
        /// </summary>
        public virtual void ReloadData()
        {
            selection.Clear();
            Load();
        }

        public virtual void BeginUpdates() { updateDepth++; }

        public virtual void EndUpdates()
        {
            if (updateDepth > 0 && --updateDepth > 0) return;
            updates.Check(rowCounts, source == null ? null : (Func<nint>)(() => source.NumberOfSections(this)), section => source.RowsInSection(this, section));
            // Any insert, delete, move or row reload rebuilds every cell as ReloadData does,
            // though the selection stays, whereas UIKit keeps the cells of untouched rows and
            // animates the change.
            if (edited || source == null) { edited = false; Load(); return; }
            // A batch without edits only animates the rows to the heights the source now gives; the cells stay.
            for (var i = 0; i < rows.Count; i++)
            {
                var indexPath = cells.FirstOrDefault(o => o.Value == rows[i].Key).Key;
                if (indexPath != null) rows[i] = new KeyValuePair<UIView, nfloat>(rows[i].Key, Height(source.GetHeightForRow(this, indexPath), EstimatedRowHeight > 0 ? EstimatedRowHeight : 44));
            }
            Layout();
        }

        public virtual void InsertRows(NSIndexPath[] atIndexPaths, UITableViewRowAnimation withRowAnimation) { Update(() => updates.InsertedRows.AddRange(atIndexPaths)); }
        public virtual void DeleteRows(NSIndexPath[] atIndexPaths, UITableViewRowAnimation withRowAnimation) { Update(() => { updates.DeletedRows.AddRange(atIndexPaths); foreach (var path in atIndexPaths) selection.Remove(path); }); }
        public virtual void ReloadRows(NSIndexPath[] atIndexPaths, UITableViewRowAnimation withRowAnimation) { Update(() => { }); }
        public virtual void MoveRow(NSIndexPath fromIndexPath, NSIndexPath toIndexPath) { Update(() => { updates.DeletedRows.Add(fromIndexPath); updates.InsertedRows.Add(toIndexPath); }); }
        public virtual void InsertSections(NSIndexSet sections, UITableViewRowAnimation withRowAnimation) { Update(() => updates.InsertedSections.AddRange(sections.ToArray().Select(o => (int)o))); }
        public virtual void DeleteSections(NSIndexSet sections, UITableViewRowAnimation withRowAnimation) { Update(() => updates.DeletedSections.AddRange(sections.ToArray().Select(o => (int)o))); }

        private void Update(Action record)
        {
            BeginUpdates();
            edited = true;
            record();
            EndUpdates();
        }

        private void Replace(ref UIView field, UIView view)
        {
            if (field != null) field.RemoveFromSuperview();
            field = view;
            if (view != null) AddSubview(view);
        }

        private void Load()
        {
            foreach (var cell in cells.Values) { cell.RemoveFromSuperview(); reuse.Enqueue(cell.ReuseIdentifier, cell); }
            foreach (var header in headers.Where(o => o != null)) header.RemoveFromSuperview();
            cells.Clear();
            headers.Clear();
            rows.Clear();
            rowCounts.Clear();
            Loaded = true;
            if (source == null) { Layout(); return; }

            var sections = source.NumberOfSections(this);
            for (nint section = 0; section < sections; section++)
                rowCounts.Add(source.RowsInSection(this, section));
            for (nint section = 0; section < sections; section++)
            {
                // Only section headers are asked for; the footer view, footer title and footer
                // height that UIKit asks of its source never are.
                var header = source.GetViewForHeader(this, section);
                var title = header == null ? source.TitleForHeader(this, section) : null;
                if (title != null) { header = new UITableViewHeaderFooterView(); ((UITableViewHeaderFooterView)header).TextLabel.Text = title; }
                headers.Add(header);
                if (header != null)
                {
                    AddSubview(header);
                    rows.Add(new KeyValuePair<UIView, nfloat>(header, Height(source.GetHeightForHeader(this, section), header.Frame.Height)));
                    source.WillDisplayHeaderView(this, header, section);
                }
                // Every row gets a cell at once, not just the rows that fit on screen as in UIKit,
                // so GetCell and WillDisplay run for each row on every load.
                for (nint row = 0; row < rowCounts[(int)section]; row++)
                {
                    var indexPath = NSIndexPath.FromRowSection(row, section);
                    var cell = source.GetCell(this, indexPath);
                    cells[indexPath] = cell;
                    AddSubview(cell);
                    // A negative height such as AutomaticDimension becomes EstimatedRowHeight, or
                    // 44 when that is zero or less, instead of a height from the cell's
                    // constraints as in UIKit; for example -1 with no estimate gives a 44-point
                    // row.
                    rows.Add(new KeyValuePair<UIView, nfloat>(cell, Height(source.GetHeightForRow(this, indexPath), EstimatedRowHeight > 0 ? EstimatedRowHeight : 44)));
                    cell.Selected = selection.Contains(indexPath);
                    if (cell.Editing != Editing) cell.SetEditing(Editing, false);
                    source.WillDisplay(this, cell, indexPath);
                }
            }
            Layout();
        }

        private static nfloat Height(nfloat asked, nfloat automatic) { return asked >= 0 ? asked : automatic; }

        /// <summary>
        /// Rows and headers stack from y 0 at the table's full width whatever the style, so unlike
        /// UIKit's grouped style there is no gap between sections, and ContentSize becomes the
        /// total height.
        /// </summary>
        private void Layout()
        {
            nfloat y = 0;
            Action<UIView, nfloat> place = (view, height) => { view.Frame = new CGRect(0, y, Frame.Width, height); y += height; };
            if (tableHeaderView != null) place(tableHeaderView, tableHeaderView.Frame.Height);
            foreach (var row in rows) place(row.Key, row.Value);
            if (tableFooterView != null) place(tableFooterView, tableFooterView.Frame.Height);
            ContentSize = new CGSize(Frame.Width, y);
        }
    }

    /// <summary>
    /// Rows (items) and sections inserted and deleted in one batch; like UIKit, the source's counts after the batch
    /// must equal the counts before it plus the insertions and less the deletions. Shared by table and collection views.
    /// </summary>
    internal sealed class BatchUpdates
    {
        public readonly List<NSIndexPath> InsertedRows = new List<NSIndexPath>(), DeletedRows = new List<NSIndexPath>();
        public readonly List<int> InsertedSections = new List<int>(), DeletedSections = new List<int>();

        public void Check(List<nint> before, Func<nint> sectionCount, Func<nint, nint> rowCount)
        {
            try
            {
                if (sectionCount == null) return;
                var sections = (int)sectionCount();
                // Only the counts are compared; UIKit also rejects index paths that are out of
                // range, and raises NSInternalInconsistencyException rather than this managed
                // exception.
                if (sections != before.Count - DeletedSections.Distinct().Count() + InsertedSections.Distinct().Count())
                    throw new InvalidOperationException("Invalid update: invalid number of sections. The number of sections after the update (" + sections + ") must be equal to the number before the update (" + before.Count + "), plus or minus the number of sections inserted or deleted.");
                var kept = Enumerable.Range(0, before.Count).Where(o => !DeletedSections.Contains(o)).ToList();
                for (int section = 0, old = 0; section < sections; section++)
                {
                    if (InsertedSections.Contains(section)) continue;
                    var oldSection = kept[old++];
                    var expected = before[oldSection] - DeletedRows.Distinct().Count(o => o.Section == oldSection) + InsertedRows.Distinct().Count(o => o.Section == section);
                    var rows = rowCount(section);
                    if (rows != expected)
                        throw new InvalidOperationException("Invalid update: invalid number of rows in section " + section + ". The number of rows after the update (" + rows + ") must be equal to the number before the update (" + before[oldSection] + "), plus or minus the number of rows inserted or deleted.");
                }
            }
            finally
            {
                InsertedRows.Clear(); DeletedRows.Clear(); InsertedSections.Clear(); DeletedSections.Clear();
            }
        }
    }

    /// <summary>
    /// Reusable cells and views by reuse identifier: the registered class or nib makes new ones, dequeued ones are
    /// prepared for reuse. Shared by table and collection views.
    /// </summary>
    internal sealed class ReusePool
    {
        private readonly Dictionary<string, Type> classes = new Dictionary<string, Type>();
        private readonly Dictionary<string, UINib> nibs = new Dictionary<string, UINib>();
        private readonly Dictionary<string, Stack<UIView>> queues = new Dictionary<string, Stack<UIView>>();

        public void Register(string identifier, Type type, UINib nib)
        {
            classes.Remove(identifier);
            nibs.Remove(identifier);
            if (type != null) classes[identifier] = type;
            if (nib != null) nibs[identifier] = nib;
        }

        public void Enqueue(string identifier, UIView view)
        {
            if (identifier == null) return;
            Stack<UIView> queue;
            if (!queues.TryGetValue(identifier, out queue)) queues[identifier] = queue = new Stack<UIView>();
            queue.Push(view);
        }

        public UIView Dequeue(string identifier, bool required)
        {
            Stack<UIView> queue;
            if (queues.TryGetValue(identifier, out queue) && queue.Count > 0)
            {
                var view = queue.Pop();
                var cell = view as UITableViewCell;
                if (cell != null) cell.PrepareForReuse();
                var reusable = view as UICollectionReusableView;
                if (reusable != null) reusable.PrepareForReuse();
                var headerFooter = view as UITableViewHeaderFooterView;
                if (headerFooter != null) headerFooter.PrepareForReuse();
                return view;
            }

            Type type;
            UINib nib;
            UIView created = null;
            if (classes.TryGetValue(identifier, out type))
                created = Create(type, identifier);
            else if (nibs.TryGetValue(identifier, out nib))
                created = nib.Instantiate(null, null).OfType<UIView>().FirstOrDefault();
            else if (required)
                throw new InvalidOperationException("unable to dequeue a cell with identifier " + identifier + " - must register a nib or a class for the identifier");
            if (created is UITableViewCell) ((UITableViewCell)created).ReuseIdentifier = identifier;
            if (created is UITableViewHeaderFooterView) ((UITableViewHeaderFooterView)created).ReuseIdentifier = identifier;
            if (created is UICollectionReusableView) ((UICollectionReusableView)created).ReuseIdentifier = identifier;
            return created;
        }

        /// <summary>
        /// Creates a registered class as UIKit's initializers do: with a style and reuse identifier (cells), a frame
        /// (collection views' cells), or the constructor the managed class keeps for native creation.
        /// </summary>
        private static UIView Create(Type type, string identifier)
        {
            var candidates = new object[][]
            {
                new object[] { UITableViewCellStyle.Default, new NSString(identifier) },
                new object[] { UITableViewCellStyle.Default, identifier },
                new object[] { new NSString(identifier) },
                new object[] { CGRect.Empty },
                new object[] { IntPtr.Zero },
                new object[0],
            };
            foreach (var arguments in candidates)
            {
                var constructor = type.GetConstructor(arguments.Select(o => o.GetType()).ToArray());
                if (constructor != null) return (UIView)constructor.Invoke(arguments);
            }
            throw new MissingMethodException(type.FullName, ".ctor");
        }
    }
}
