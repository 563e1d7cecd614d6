/*
 * Disclosure indicator visibility choices; Default is an alias of Auto.
 */
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public enum DisclosureIndicatorVisibility
    {
        Auto,
        Always,
        Never,
        Default = Auto
    }
}
