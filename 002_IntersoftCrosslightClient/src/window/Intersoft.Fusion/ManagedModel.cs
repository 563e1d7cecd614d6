/*
 * Attaches named values to any object through one static dictionary keyed by the object's code and
 * the property name, so data can hang off objects without fields on them. Reference objects get a
 * unique code from a weak table, and value types use their hash code. Non-primitive values are
 * stored behind a WeakReference unless their type carries KeepAliveAttribute or the strong setter
 * is used. Reads unwrap weak entries, and a null write removes the entry.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Intersoft.Crosslight
{
    internal partial class ManagedPropertyBag
    {
        /// <summary>
        /// Shared by every object; keys have the form "code_property".
        /// </summary>
        private static readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
        /// <summary>
        /// Maps each reference object to its boxed code without keeping the object alive.
        /// </summary>
        private static readonly ConditionalWeakTable<object, object> _codes = new ConditionalWeakTable<object, object>();
        private static int _lastCode;

        // Each object gets a code of its own, as distinct objects can have equal hash codes; a value is told by its hash code.
        internal static int GetCode(object obj)
        {
            // Codes start at 1 and rise atomically. Equal value-type values share a code, and so
            // share their entries.
            return obj is ValueType ? obj.GetHashCode() : (int)_codes.GetValue(obj, o => Interlocked.Increment(ref _lastCode));
        }

        internal static object GetValue(object obj, string property)
        {
            return GetValue(GetCode(obj), property);
        }

        internal static void ClearValue(object obj)
        {
            // The underscore belongs to the prefix, so code 1 matches "1_Name" but not "12_Name".
            List<string> removeKeys = _properties.Where(o => o.Key.StartsWith(GetCode(obj) + "_")).Select(o => o.Key).ToList();
            foreach (var key in removeKeys)
                _properties.Remove(key);
        }

        internal static void ClearValue(int code, string property)
        {
            SetValue(code, property, null);
        }

        internal static object GetValue(int code, string property)
        {
            object value = default(object);
            WeakReference obj = default(WeakReference);
            // For example, code 5 and "Title" give the key "5_Title".
            string propKey = code + "_" + property;

            // Once a weakly held value is collected, Target is null, which reads the same as an
            // absent key.
            if (_properties.ContainsKey(propKey) && (value = _properties[propKey] as WeakReference) != null && (obj = value as WeakReference) != null)
                return obj.Target;
            else if (_properties.ContainsKey(propKey) && (value = _properties[propKey]) != null)
                return value;

            return null;
        }

        internal static void SetValue(object obj, string property, object value)
        {
            SetValue(GetCode(obj), property, value);
        }

        internal static void SetValueStrong(object obj, string property, object value)
        {
            SetValue(GetCode(obj), property, value, true);
        }

        internal static void SetValue(int code, string property, object value)
        {
            SetValue(code, property, value, false);
        }

        private static void SetValue(int code, string property, object value, bool useStrongRef)
        {
            object[] attributes = default(object[]);
            string propKey = code + "_" + property;

            // Storing null deletes the key rather than keeping a null entry.
            if (value == null)
            {
                _properties.Remove(propKey);
                return;
            }

            if (!IsPrimitive(value))
            {
                bool allowWeakReference = true;

                // Passing false means only attributes declared on the value's own type count, not
                // inherited ones.
                attributes = value.GetType().GetCustomAttributes(typeof(KeepAliveAttribute), false);

                if (attributes != null)
                {
                    if (attributes.Length > 0)
                        allowWeakReference = false;
                }

                if (useStrongRef)
                    allowWeakReference = false;

                // The bag does not keep a weakly stored value alive, so something else must hold a
                // reference to it.
                if (allowWeakReference)
                {
                    WeakReference reference = new WeakReference(value);
                    _properties[propKey] = reference;
                }
                else
                {
                    _properties[propKey] = value;
                }
            }
            else
            {
                _properties[propKey] = value;
                return;
            }
        }
    }
}
