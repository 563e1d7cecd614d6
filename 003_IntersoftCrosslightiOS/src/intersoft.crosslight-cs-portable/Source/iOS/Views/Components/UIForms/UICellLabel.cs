/*
 * Label for table cells whose background color setter ignores UIColor.Clear, so a clear assignment
 * leaves the previous background in place.
 */
#region Using Directives

using System;

using CoreGraphics;
using Foundation;
using UIKit;

#endregion

namespace Intersoft.Crosslight.iOS
{
    [Register("UICellLabel")]
    public class UICellLabel : UILabel
    {
        #region Constructors

        public UICellLabel() {}
        public UICellLabel(CGRect frame) : base(frame) {}
        public UICellLabel(NSObjectFlag flag) : base(flag) {}
        public UICellLabel(NSCoder coder) : base(coder) {}
        public UICellLabel(IntPtr handle) : base(handle) {}

        #endregion

        #region Public Properties

        public override UIColor BackgroundColor {
            get { return base.BackgroundColor; }
            set {
                // Returns before touching the base, so a cell that clears its subviews'
                // backgrounds cannot blank this label's color.
                if (value == UIColor.Clear)
                    return;

                base.BackgroundColor = value;
            }
        }
        
        #endregion
    }
}
