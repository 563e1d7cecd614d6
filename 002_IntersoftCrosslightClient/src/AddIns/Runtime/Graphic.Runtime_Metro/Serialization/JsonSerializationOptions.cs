/*
 * Settings for JSON serialization: the DateTimeKind applied to date values, which starts as Local,
 * plus internal state for the current property name and a map from objects to subclass types.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Intersoft.Crosslight
{
    public class JsonSerializationOptions
    {
        public JsonSerializationOptions()
        {
            DateTimeSerializationMode = DateTimeKind.Local;
            SubClassObjects = new Dictionary<object, Type>();
        }

        /// <summary>
        /// One shared instance; changes made to it, including entries added to its SubClassObjects
        /// map, are seen by every caller that uses Default.
        /// </summary>
        public static readonly JsonSerializationOptions Default = new JsonSerializationOptions();

        private DateTimeKind _dateTimeSerializationMode;
        public DateTimeKind DateTimeSerializationMode
        {
            get { return _dateTimeSerializationMode; }
            set { _dateTimeSerializationMode = value; }
        }
        private string _propertyName;
        internal string PropertyName
        {
            get { return _propertyName; }
            set { _propertyName = value; }
        }
        private IDictionary<object, Type> _subClassObjects;
        internal IDictionary<object, Type> SubClassObjects
        {
            get { return _subClassObjects; }
            set { _subClassObjects = value; }
        }
    }
}
