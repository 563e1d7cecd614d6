namespace Intersoft.Crosslight.Forms
{
    public enum LayoutStyle
    {
        Default,
        RightDetail,
        LeftDetail,
        RowDetail,
        DetailOnly,
        Composite
    }
}
