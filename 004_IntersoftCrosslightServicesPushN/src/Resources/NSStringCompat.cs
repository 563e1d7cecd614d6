/*
 * Lets an existing native NSString handle be wrapped as this subclass.
 */
using System;
using Foundation;

namespace Intersoft.Crosslight.Services.PushNotification.iOS
{
    public class NSStringCompat : NSString
    {
        /// <summary>
        /// Hands the handle unchanged to the base NSString constructor.
        /// </summary>
        public NSStringCompat(nint handle) : base(handle)
        {
        }
    }
}
