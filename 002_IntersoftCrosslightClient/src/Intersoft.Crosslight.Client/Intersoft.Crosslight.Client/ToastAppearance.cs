/*
 * Toast color themes: Dark (0) and Light (1).
 */
namespace Intersoft.Crosslight
{
    public enum ToastAppearance
    {
        Dark,
        Light
    }
}
