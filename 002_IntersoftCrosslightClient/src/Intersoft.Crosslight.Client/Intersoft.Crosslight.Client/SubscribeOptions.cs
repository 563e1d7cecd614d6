/*
 * Subscription option bit flags; Default is bit value 1, so Default | UseBackgroundThread equals
 * 3.
 */
using System;

namespace Intersoft.Crosslight
{
    [Flags]
    public enum SubscribeOptions
    {
        Default = 1 << 0,
        UseBackgroundThread = 1 << 1,
        UseStrongReference = 1 << 2,
        SupportsCancellation = 1 << 3
    }
}
