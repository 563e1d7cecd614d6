using System;

namespace Intersoft.Crosslight
{
    internal partial class ManagedPropertyBag
    {
        /// <summary>
        /// Values of primitive types, strings, enums and other value types are stored directly.
        /// </summary>
        internal static bool IsPrimitive(object value)
        {
            return value is string || value.GetType().IsValueType;
        }
    }
}
