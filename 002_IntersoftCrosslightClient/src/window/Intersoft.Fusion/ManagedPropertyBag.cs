using System;

namespace Intersoft.Crosslight
{
    internal partial class ManagedPropertyBag
    {
        /// <summary>
        /// Strings, values and arrays of values (such as index paths) are stored directly.
        /// </summary>
        internal static bool IsPrimitive(object value)
        {
            var type = value.GetType();

            return value is string || type.IsValueType || (type.IsArray && type.GetElementType().IsValueType);
        }
    }
}
