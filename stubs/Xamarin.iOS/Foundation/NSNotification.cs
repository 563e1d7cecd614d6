// Stand-in for Apple's Foundation notifications (NSNotification, NSNotificationCenter): posting delivers to the observers of that name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
    public class NSNotification : NSObject
    {
        private NSNotification(string name, NSObject obj, NSDictionary userInfo) { Name = name; Object = obj; UserInfo = userInfo; }

        public string Name { get; private set; }
        public NSObject Object { get; private set; }
        public NSDictionary UserInfo { get; private set; }

        public static NSNotification FromName(string name, NSObject obj = null, NSDictionary userInfo = null) { return new NSNotification(name, obj, userInfo); }
    }

    public class NSNotificationCenter : NSObject
    {
        private class Observer : NSObject
        {
            public string Name;
            public Action<NSNotification> Notify;
        }

        private readonly List<Observer> observers = new List<Observer>();

        public static NSNotificationCenter DefaultCenter { get; } = new NSNotificationCenter();

        public NSObject AddObserver(NSString name, Action<NSNotification> notify)
        {
            var observer = new Observer { Name = name, Notify = notify };
            lock (observers) observers.Add(observer);
            return observer;
        }

        public void RemoveObserver(NSObject observer)
        {
            lock (observers) observers.Remove(observer as Observer);
        }

        public void PostNotificationName(string name, NSObject obj, NSDictionary userInfo = null)
        {
            var notification = NSNotification.FromName(name, obj, userInfo);
            Observer[] targets;
            // Exact name match only: an observer added with a null name hears nothing here, while
            // Foundation gives such an observer every notification.
            lock (observers) targets = observers.Where(o => o.Name == name).ToArray();
            foreach (var observer in targets)
                observer.Notify(notification);
        }
    }
}
