/*
 * List cell styles: Default, RightDetail, LeftDetail and Subtitle, numbered 0 to 3.
 */
namespace Intersoft.Crosslight.Forms
{
    public enum ListViewCellStyle
    {
        Default,
        RightDetail,
        LeftDetail,
        Subtitle
    }
}
