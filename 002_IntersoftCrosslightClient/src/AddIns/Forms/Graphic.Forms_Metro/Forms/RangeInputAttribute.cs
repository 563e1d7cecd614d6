/*
 * Attribute that marks a field or property with lower and upper bounds for a range input; both
 * bounds are untyped objects and stay null unless set by name.
 */
using System;

namespace Intersoft.Crosslight.Forms
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class RangeInputAttribute : Attribute
    {
        public RangeInputAttribute()
        {
        }

        private object _minValue;
        public object MinValue
        {
            get { return _minValue; }
            set { _minValue = value; }
        }
        private object _maxValue;
        public object MaxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; }
        }
    }
}
