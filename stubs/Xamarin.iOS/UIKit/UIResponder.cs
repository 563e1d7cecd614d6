// Stand-in for Apple's UIKit responder chain base (UIResponder).
using System;
using Foundation;

namespace UIKit
{
    [Register("UIResponder")]
    public class UIResponder : NSObject
    {
        private static UIResponder firstResponder;

        // True while the first responder resigns because another one takes its place (the keyboard stays up).
        internal static bool Switching { get; private set; }

        public UIResponder() { }
        public UIResponder(NSObjectFlag t) : base(t) { }
        public UIResponder(IntPtr handle) : base(handle) { }
        public UIResponder(NSCoder coder) : base(coder) { }

        public virtual bool IsFirstResponder { get { return firstResponder == this; } }
        public virtual bool CanBecomeFirstResponder { get { return false; } }
        public virtual UIResponder NextResponder { get { return null; } }

        /// <summary>
        /// Does nothing in this stub; UIKit reloads the custom input and accessory views of the
        /// first responder.
        /// </summary>
        public virtual void ReloadInputViews() { }

        public virtual bool BecomeFirstResponder()
        {
            if (!CanBecomeFirstResponder) return false;
            if (firstResponder != null && firstResponder != this)
            {
                Switching = true;
                try { firstResponder.ResignFirstResponder(); } finally { Switching = false; }
            }
            firstResponder = this;
            return true;
        }

        public virtual bool ResignFirstResponder()
        {
            if (firstResponder == this)
                firstResponder = null;
            return true;
        }
    }
}
