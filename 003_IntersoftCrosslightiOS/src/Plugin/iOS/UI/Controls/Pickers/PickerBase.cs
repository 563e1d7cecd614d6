/*
 * Shows a picker view for a form property either inline, as an extra table row right below the
 * owner's row, or modally, docked to the bottom of the key window. Show and Hide return early when
 * the picker is already in the wanted state. Otherwise they update IsShown and raise Shown or
 * Hidden, and only in inline mode insert or delete the row. Subclasses supply the picker view and
 * can override its default heights.
 */
using System;
using CoreGraphics;
using UIKit;
using Intersoft.Crosslight.Forms;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// The base of the form pickers: shows the picker view inline, in a row of the host table under its owner's
    /// row, or modally at the bottom of the key window, and hides it again.
    /// </summary>
    public abstract class PickerBase<TPicker> : IPicker where TPicker : UIView
    {
        protected PickerBase(PropertyDefinition ownerProperty, UIView view, bool isModal)
        {
            OwnerProperty = ownerProperty;
            HostView = view;
            IsModal = isModal;
        }

        public event EventHandler Shown;
        public event EventHandler Hidden;

        public abstract TPicker Picker { get; }

        public PropertyDefinition OwnerProperty { get; private set; }

        private PickerContainerCell<TPicker> cellView;

        public IComponentView CellView
        {
            get
            {
                // Modal pickers never get a cell, so this stays null for them. The first inline
                // request sizes the picker to the host's width and default height, then caches the
                // cell.
                if (cellView == null && !IsModal)
                {
                    // Portrait means height at least width, so a square host counts as portrait.
                    Picker.Frame = new CGRect(0, 0, HostView.Bounds.Width, GetDefaultPickerHeight(HostView.Bounds.Height >= HostView.Bounds.Width));
                    cellView = new PickerContainerCell<TPicker>(Picker);
                }

                return cellView;
            }
        }

        public string Title { get; set; }

        public bool IsModal { get; private set; }

        public bool IsShown { get; private set; }

        public bool IsAnimationCompleted { get; private set; }

        protected UIView HostView { get; private set; }

        public bool IsPad
        {
            get { return UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Pad; }
        }

        protected bool IsOS7
        {
            get { return true; }
        }

        void IPicker.Initialize()
        {
            Initialize();
        }

        protected virtual void Initialize()
        {
        }

        protected virtual float GetDefaultPickerHeight(bool isPortrait)
        {
            return isPortrait ? 216f : 162f;
        }

        public void Show(UIView view = null)
        {
            if (IsShown)
                return;

            if (IsModal)
            {
                // The picker must be in the window before InvalidateFrame runs, because that
                // method does nothing while the picker has no superview.
                UIApplication.SharedApplication.KeyWindow.AddSubview(Picker);
                InvalidateFrame(false);
            }

            IsShown = true;
            IsAnimationCompleted = true;

            if (Shown != null)
                Shown(this, EventArgs.Empty);

            // IsShown is already true when the row is inserted. The table's source must count the
            // extra row by then, or UIKit throws an inconsistency exception on InsertRows.
            if (!IsModal)
                UpdateRow(true);
        }

        private void UpdateRow(bool isInserted)
        {
            var table = HostView as UITableView;
            var owner = OwnerProperty.GetVisibleIndexPath();

            if (table == null || table.Source == null)
                return;

            // The picker row sits directly after the owner's visible row. For example, an owner at
            // row 2 of section 1 gives row 3 of section 1.
            var rows = new[] { Foundation.NSIndexPath.FromRowSection(owner.Row + 1, owner.Section) };

            if (isInserted)
                table.InsertRows(rows, UITableViewRowAnimation.Fade);
            else
                table.DeleteRows(rows, UITableViewRowAnimation.Fade);
        }

        public void Hide(bool animated, PickerHideInitiator initiator = PickerHideInitiator.Programmatic)
        {
            if (!IsShown)
                return;

            if (IsModal)
                Picker.RemoveFromSuperview();

            IsShown = false;

            if (Hidden != null)
                Hidden(this, EventArgs.Empty);

            if (!IsModal)
                UpdateRow(false);
        }

        public void InvalidateFrame(bool animated)
        {
            var host = Picker.Superview;

            if (host == null)
                return;

            var isPortrait = host.Bounds.Height >= host.Bounds.Width;
            var height = GetDefaultPickerHeight(isPortrait);

            // A modal picker sits flush with the host's bottom edge. For example, in a 320 by 568
            // host in portrait the height is 216, so y is 352; inline pickers stay at y 0.
            Picker.Frame = new CGRect(0, IsModal ? host.Bounds.Height - height : 0, host.Bounds.Width, height);
        }

        public void Dispose()
        {
            // Disposing hides the picker: a modal one leaves the window, an inline one has its row
            // deleted.
            Hide(false);
        }
    }
}
