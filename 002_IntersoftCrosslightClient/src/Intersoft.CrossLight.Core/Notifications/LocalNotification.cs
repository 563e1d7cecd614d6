/*
 * Every constructor tags the notification as NotificationType.Local, and the class adds a
 * scheduled date, an auto-repeat flag and a repeat unit ranging from Second to Year.
 */
using System;

namespace Intersoft.Crosslight.Mobile
{
    /// <summary>
    /// A notification scheduled on the device itself.
    /// </summary>
    public class LocalNotification : Notification
    {
        public LocalNotification()
        {
            Type = NotificationType.Local;
        }

        /// <summary>
        /// Chains to this() so Type is already Local before message and title are set.
        /// </summary>
        public LocalNotification(string message, string title)
            : this()
        {
            Message = message;
            Title = title;
        }

        /// <summary>
        /// base(identifier) bypasses this(), so Type must be set here too.
        /// </summary>
        public LocalNotification(Guid identifier)
            : base(identifier)
        {
            Type = NotificationType.Local;
        }

        public DateTime ScheduledDate { get; set; }

        public bool AutoRepeat { get; set; }

        public DateTimeInterval RepeatInterval { get; set; }
    }

    public enum DateTimeInterval
    {
        Second,
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Year
    }
}
