namespace Intersoft.Crosslight.Forms
{
    public enum SectionLayoutStyle
    {
        Default,
        RightDetail,
        LeftDetail,
        RowDetail,
        ImageWithFields
    }
}
