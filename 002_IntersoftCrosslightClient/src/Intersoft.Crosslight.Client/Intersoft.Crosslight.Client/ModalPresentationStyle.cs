/*
 * Modal presentation styles: Default, FormSheet, PageSheet and FullScreen, numbered 0 to 3.
 */
namespace Intersoft.Crosslight
{
    public enum ModalPresentationStyle
    {
        Default,
        FormSheet,
        PageSheet,
        FullScreen
    }
}
