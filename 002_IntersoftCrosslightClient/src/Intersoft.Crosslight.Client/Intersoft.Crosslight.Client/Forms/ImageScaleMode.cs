/*
 * Image scaling modes: None (0), ScaleAspectFit (1) and ScaleAspectFill (2).
 */
namespace Intersoft.Crosslight.Forms
{
    public enum ImageScaleMode
    {
        None,
        ScaleAspectFit,
        ScaleAspectFill
    }
}
