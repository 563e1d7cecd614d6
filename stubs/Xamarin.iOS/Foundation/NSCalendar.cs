// Stand-in for Apple's Foundation calendar and time-zone types (NSCalendar, NSTimeZone).
using System;

namespace Foundation
{
    public class NSTimeZone : NSObject
    {
        private NSTimeZone(TimeZoneInfo zone) { Zone = zone; }

        internal TimeZoneInfo Zone { get; private set; }
        /// <summary>
        /// The .NET zone id, which is not always an IANA name as on iOS.
        /// </summary>
        public string Name { get { return Zone.Id; } }

        public static NSTimeZone LocalTimeZone { get { return new NSTimeZone(TimeZoneInfo.Local); } }
    }

    public class NSCalendar : NSObject
    {
        public NSTimeZone TimeZone { get; set; } = NSTimeZone.LocalTimeZone;

        public static NSCalendar CurrentCalendar { get { return new NSCalendar(); } }
    }
}
