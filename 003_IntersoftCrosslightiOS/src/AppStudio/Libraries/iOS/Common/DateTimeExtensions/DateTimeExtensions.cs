using System;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// Extensions class for DateTime conversions for performance and convenience.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Converts to date time.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns>The DateTime.</returns>
        public static DateTime ToDateTime(this NSDate date)
        {
            return (new DateTime(2001, 1, 1, 0, 0, 0)).AddSeconds(date.SecondsSinceReferenceDate);
        }

        /// <summary>
        /// Converts to NSDate.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns>The NSDate.</returns>
        public static NSDate ToNSDate(this DateTime date)
        {
            return NSDate.FromTimeIntervalSinceReferenceDate(((date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : date) - (new DateTime(2001, 1, 1, 0, 0, 0))).TotalSeconds);
        }
    }
}
