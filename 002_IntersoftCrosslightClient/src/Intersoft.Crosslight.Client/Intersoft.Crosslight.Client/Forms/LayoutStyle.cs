/*
 * Field layout styles are numbered from Default (0) through Line (11); Inline aliases Composite,
 * so both equal 5.
 */
namespace Intersoft.Crosslight.Forms
{
    public enum LayoutStyle
    {
        Default,
        RightDetail,
        LeftDetail,
        RowDetail,
        DetailOnly,
        Composite,
        Standard,
        Stacked,
        Nested,
        Multiline,
        Caption,
        Line,
        Inline = Composite
    }
}
