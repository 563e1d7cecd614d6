/*
 * Bit flags that select share activities and can be combined with the | operator.
 */
using System;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// Each value is a single bit, so PostToTwitter | Mail is 4 | 256 = 260. All is its own bit,
    /// 8192, not the union of the others. None is 0, and SaveToCameraRoll equals SaveToCamera,
    /// 2048.
    /// </summary>
    [Flags]
    public enum ShareActivityType
    {
        SocialDefaults = 1 << 0,
        PostToTwitter = 1 << 2,
        PostToFacebook = 1 << 4,
        PostToWeibo = 1 << 5,
        AssignToContact = 1 << 6,
        CopyToPasteboard = 1 << 7,
        Mail = 1 << 8,
        Message = 1 << 9,
        Print = 1 << 10,
        SaveToCamera = 1 << 11,
        All = 1 << 13,
        None = 0,
        ExcludeAll = 1 << 14,
        SaveToCameraRoll = SaveToCamera
    }
}
