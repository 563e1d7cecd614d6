/*
 * Throws ArgumentNullException for a null value, with the message passed in as the exception's
 * parameter name.
 */
using System;

namespace Intersoft.Crosslight
{
    public static class Guard
    {
        public static void NotNull(object value, string message)
        {
            if (value == null)
                throw new ArgumentNullException(message);
        }
    }
}
