/*
 * Maps the cross-platform LocalNotification onto UILocalNotification, and schedules, presents or
 * cancels notifications through the shared UIApplication. Each notification's Identifier is stored
 * in its UserInfo under NotificationIdentifierKey, which is how CancelLocalNotification later
 * locates the matching scheduled notification.
 */
using System;
using System.Collections.Generic;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS.MobileServices
{
    public class NotificationService : IOSMobileComponentServiceBase, Mobile.INotificationService
    {
        /// <summary>
        /// Shared by scheduling, which writes the identifier, and cancellation, which matches on
        /// it.
        /// </summary>
        public static NSString NotificationIdentifierKey = new NSString("NotificationIdentifier");

        public override bool IsSupported()
        {
            return true;
        }

        /// <summary>
        /// Wraps the message and title in a LocalNotification and forwards it to the full overload.
        /// </summary>
        public void ScheduleLocalNotification(string message, string title)
        {
            Mobile.LocalNotification notification = new Mobile.LocalNotification(message, title);
            ScheduleLocalNotification(notification);
        }

        public void ScheduleLocalNotification(Mobile.LocalNotification notification)
        {
            UILocalNotification localNotification = new UILocalNotification()
            {
                AlertAction = notification.Title,
                AlertBody = notification.Message,
                FireDate = notification.ScheduledDate.ToNSDate()
            };

            if (notification.AutoRepeat)
            {
                // Converts by member name, so the name of RepeatInterval must also exist in
                // NSCalendarUnit. Otherwise Enum.Parse throws an ArgumentException.
                localNotification.RepeatInterval = (NSCalendarUnit)Enum.Parse(typeof(NSCalendarUnit), notification.RepeatInterval.ToString());
            }

            // A sound name of "Default", null or empty selects the system default sound. Any other
            // value is passed through unchanged.
            if (notification.SoundName == "Default" || String.IsNullOrEmpty(notification.SoundName))
            {
                localNotification.SoundName = UILocalNotification.DefaultSoundName;
            }
            else
            {
                localNotification.SoundName = notification.SoundName;
            }

            localNotification.ApplicationIconBadgeNumber = notification.BadgeNumber;
            localNotification.HasAction = notification.HasAction;

            List<NSString> sourceKeys = new List<NSString>();
            List<NSObject> sourceObjects = new List<NSObject>();

            // The identifier entry is added first. The caller's UserInfo pairs follow, with each
            // value converted by NSObject.FromObject.
            sourceKeys.Add(NotificationIdentifierKey);
            sourceObjects.Add(new NSString(notification.Identifier.ToString()));

            if (notification.UserInfo != null)
            {
                foreach (var item in notification.UserInfo)
                {
                    sourceKeys.Add(new NSString(item.Key));
                    sourceObjects.Add(NSObject.FromObject(item.Value));
                }
            }

            localNotification.UserInfo = NSDictionary.FromObjectsAndKeys(sourceObjects.ToArray(), sourceKeys.ToArray());

            // A future date is scheduled. A date at or before the current local time is presented
            // immediately instead.
            if (notification.ScheduledDate > DateTime.Now)
            {
                UIApplication.SharedApplication.ScheduleLocalNotification(localNotification);
            }
            else
            {
                UIApplication.SharedApplication.PresentLocalNotificationNow(localNotification);
            }
        }

        public void CancelLocalNotification(Guid notificationIdentifier)
        {
            UILocalNotification[] scheduledNotifications = UIApplication.SharedApplication.ScheduledLocalNotifications;
            if (scheduledNotifications != null)
            {
                // Matches on the Guid's string form and stops at the first match, so at most one
                // scheduled notification is cancelled per call.
                for (int i = 0; i < scheduledNotifications.Length; i++)
                {
                    UILocalNotification localNotification = scheduledNotifications[i];

                    if (localNotification.UserInfo != null && localNotification.UserInfo.ContainsKey(NotificationIdentifierKey) && 
                        localNotification.UserInfo.ObjectForKey(NotificationIdentifierKey).ToString() == notificationIdentifier.ToString())
                    {
                        UIApplication.SharedApplication.CancelLocalNotification(localNotification);
                        break;
                    }
                }
            }
        }

        public void CancelAllLocalNotifications()
        {
            UIApplication.SharedApplication.CancelAllLocalNotifications();
        }
    }
}
