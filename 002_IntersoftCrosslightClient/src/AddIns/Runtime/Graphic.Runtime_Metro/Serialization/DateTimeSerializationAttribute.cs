/*
 * Attribute that tags a property with the DateTimeKind to use when its date and time value is
 * serialized; the constructor requires the kind.
 */
using System;

namespace Intersoft.Crosslight
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class DateTimeSerializationAttribute : Attribute
    {
        public DateTimeSerializationAttribute(DateTimeKind mode)
        {
            Mode = mode;
        }

        private DateTimeKind _mode;
        public DateTimeKind Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }
    }
}
