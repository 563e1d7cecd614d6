/*
 * Section layouts; None aliases Default (0), so RightDetail is 1. Boxed and Fieldset both equal
 * ImageWithFields (4).
 */
namespace Intersoft.Crosslight.Forms
{
    public enum SectionLayoutStyle
    {
        Default,
        None = Default,
        RightDetail,
        LeftDetail,
        RowDetail,
        ImageWithFields,
        Boxed = ImageWithFields,
        Fieldset = ImageWithFields
    }
}
