/*
 * Lists three image result choices: Thumbnail (0), FullSize (1) and Both (2).
 */
namespace Intersoft.Crosslight
{
    public enum ImageResultMode
    {
        Thumbnail,
        FullSize,
        Both
    }
}
