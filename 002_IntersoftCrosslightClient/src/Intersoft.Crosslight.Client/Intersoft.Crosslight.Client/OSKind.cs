/*
 * Operating system kinds: iOS, Android, WinPhone and WinRT, numbered 0 to 3.
 */
namespace Intersoft.Crosslight
{
    public enum OSKind
    {
        iOS,
        Android,
        WinPhone,
        WinRT
    }
}
