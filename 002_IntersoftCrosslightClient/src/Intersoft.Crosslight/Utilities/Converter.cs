/*
 * Converts a value to a target type through its string form. It calls ToString on the value and
 * parses the result with the target type's TryParse. A failed parse throws InvalidCastException. A
 * string target returns ToString unchanged. Any type not matched exactly, such as an enum or a
 * nullable type, returns null.
 */
using System;

namespace Intersoft.Crosslight.Utilities
{

    public class Converter
    {
        /// <summary>
        /// Convert&lt;int&gt;("42") returns 42. For an unlisted value type T, casting the returned
        /// null throws NullReferenceException.
        /// </summary>
        public static T Convert<T>(object value)
        {
            return (T)Convert(typeof (T), value);
        }

        /// <summary>
        /// A null value throws NullReferenceException at the first ToString call. Types are
        /// compared exactly, so a derived or nullable type does not match any branch.
        /// </summary>
        public static object Convert(Type type, object value)
        {
            if (type == typeof(bool))
            {
                bool result;

                // bool.TryParse accepts "true" or "False" in any casing but rejects "1" and "yes".
                if (!bool.TryParse(value.ToString(), out result))
                    throw new InvalidCastException();

                return result;
            }
            if (type == typeof(byte))
            {
                byte result;

                // Out-of-range text fails too. For example, 300 becomes "300", which does not fit
                // in a byte, so InvalidCastException is thrown.
                if (!byte.TryParse(value.ToString(), out result))
                    throw new InvalidCastException();
                return result;
            }
            if (type == typeof(char))
            {
                char result;

                // char.TryParse needs exactly one character, so "ab" and "" both fail.
                if (!char.TryParse(value.ToString(), out result))
                    throw new InvalidCastException();
                return result;
            }
            if (type == typeof(DateTime))
            {
                DateTime result;

                // This overload parses with the current culture, so the same date text can succeed
                // or fail depending on the machine's settings.
                if (!DateTime.TryParse(value.ToString(), out result))
                    throw new InvalidCastException();
                return result;
            }
            if (type == typeof(decimal))
            {
                decimal result;

                if (!decimal.TryParse(value.ToString(), out result))
                    throw new InvalidCastException();
                return result;
            }
            if (type == typeof(double))
            {
                double result;

                // The parse also uses the current culture, so "1.5" may be rejected where the
                // comma is the decimal separator.
                if (!double.TryParse(value.ToString(), out result))
                    throw new InvalidCastException();
                return result;
            }
            if (type == typeof(Guid))
            {
                Guid result;

                if (!Guid.TryParse(value.ToString(), out result))
                    throw new InvalidCastException();
                return result;
            }
            if (type == typeof(short))
            {
                short result;

                if (!short.TryParse(value.ToString(), out result))
                    throw new InvalidCastException();
                return result;
            }
            if (type == typeof(int))
            {
                int result;

                // A fractional source also fails here. For example, 3.7 becomes "3.7", which
                // int.TryParse rejects instead of rounding.
                if (!int.TryParse(value.ToString(), out result))
                    throw new InvalidCastException();
                return result;
            }
            if (type == typeof(long))
            {
                long result;

                if (!long.TryParse(value.ToString(), out result))
                    throw new InvalidCastException();
                return result;
            }
            if (type == typeof(sbyte))
            {
                sbyte result;

                if (!sbyte.TryParse(value.ToString(), out result))
                    throw new InvalidCastException();
                return result;
            }
            if (type == typeof(float))
            {
                float result;

                if (!float.TryParse(value.ToString(), out result))
                    throw new InvalidCastException();
                return result;
            }
            if (type == typeof(string))
            {
                // No parsing happens here, so any non-null value succeeds.
                return value.ToString();
            }
            if (type == typeof(TimeSpan))
            {
                TimeSpan result;

                if (!TimeSpan.TryParse(value.ToString(), out result))
                    throw new InvalidCastException();
                return result;
            }
            if (type == typeof(ushort))
            {
                ushort result;

                if (!ushort.TryParse(value.ToString(), out result))
                    throw new InvalidCastException();
                return result;
            }
            if (type == typeof(uint))
            {
                uint result;

                if (!uint.TryParse(value.ToString(), out result))
                    throw new InvalidCastException();
                return result;
            }
            if (type == typeof(ulong))
            {
                ulong result;

                if (!ulong.TryParse(value.ToString(), out result))
                    throw new InvalidCastException();
                return result;
            }

            // Falling through every branch means the target type is unsupported, and null is
            // returned instead of throwing.
            return null;
        }
    }
}
