/*
 * Kinds of editor control: content, accessory or picker.
 */
using Intersoft.Crosslight;
using CoreGraphics;
using Intersoft.Crosslight.Forms;

namespace Intersoft.Crosslight.iOS
{
    public enum EditorControlType
    {
        ContentControl,
        AccessoryControl,
        PickerControl
    }
}
