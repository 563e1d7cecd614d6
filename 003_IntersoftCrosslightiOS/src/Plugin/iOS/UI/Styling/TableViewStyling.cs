/*
 * Declares a hook for cells whose height depends on the item, plus enums for table cell layout,
 * interaction mode and single or multiple choice input.
 */
using System;
using CoreGraphics;
using UIKit;
using Intersoft.Crosslight.Forms;

namespace Intersoft.Crosslight.iOS
{
    public interface ISupportDynamicHeight
    {
        void WillDisplay(ITableViewController viewController, object item);
        float GetHeight(ITableViewController viewController, object item);
    }

    public enum TableViewCellStyle
    {
        Default,
        RightDetail,
        LeftDetail,
        Subtitle,
        Custom
    }

    public enum TableViewInteraction
    {
        Standard,
        ChoiceInput,
        Navigation,
        None,
        /// <summary>
        /// Single aliases ChoiceInput here; it is not the Single member of ChoiceInputMode.
        /// </summary>
        Single = ChoiceInput
    }

    public enum ChoiceInputMode
    {
        Single,
        Multiple
    }
}
