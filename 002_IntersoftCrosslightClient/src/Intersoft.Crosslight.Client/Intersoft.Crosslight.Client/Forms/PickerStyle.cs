/*
 * Picker presentation styles: Inline (0) and Modal (1).
 */
namespace Intersoft.Crosslight.Forms
{
    public enum PickerStyle
    {
        Inline,
        Modal
    }
}
