using System;
using CoreGraphics;
using UIKit;
using Intersoft.Crosslight.Forms;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// The base of the form pickers: shows the picker view at the bottom of the host view, or modally
    /// at the bottom of the key window, and hides it again.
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

        public IComponentView CellView
        {
            get { return OwnerProperty.View; }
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

            var host = view ?? (IsModal ? UIApplication.SharedApplication.KeyWindow : HostView) ?? HostView;

            host.AddSubview(Picker);
            IsShown = true;
            InvalidateFrame(false);
            IsAnimationCompleted = true;

            if (Shown != null)
                Shown(this, EventArgs.Empty);
        }

        public void Hide(bool animated, PickerHideInitiator initiator = PickerHideInitiator.Programmatic)
        {
            if (!IsShown)
                return;

            Picker.RemoveFromSuperview();
            IsShown = false;

            if (Hidden != null)
                Hidden(this, EventArgs.Empty);
        }

        public void InvalidateFrame(bool animated)
        {
            var host = Picker.Superview;

            if (host == null)
                return;

            var isPortrait = host.Bounds.Height >= host.Bounds.Width;
            var height = GetDefaultPickerHeight(isPortrait);

            Picker.Frame = new CGRect(0, host.Bounds.Height - height, host.Bounds.Width, height);
        }

        public void Dispose()
        {
            Hide(false);
        }
    }
}
