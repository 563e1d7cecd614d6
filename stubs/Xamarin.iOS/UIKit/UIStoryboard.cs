// Stand-in for Apple's UIKit storyboards (UIStoryboard, UIStoryboardSegue). There are no storyboard files: a
// storyboard creates the controller class whose name (or registered name) is the identifier asked for, the way
// the app's storyboard scenes name their classes.
using System;
using System.Linq;
using System.Reflection;
using Foundation;

namespace UIKit
{
    public class UIStoryboard : NSObject
    {
        private UIStoryboard(string name) { Name = name; }

        public string Name { get; private set; }

        /// <summary>
        /// Never looks for a file: any name and bundle give a storyboard, where UIKit raises an
        /// exception when the named storyboard is not in the bundle.
        /// </summary>
        public static UIStoryboard FromName(string name, NSBundle storyboardBundleOrNil) { return new UIStoryboard(name); }

        public UIViewController InstantiateViewController(string identifier)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(o => { try { return o.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null).ToArray(); } })
                .FirstOrDefault(o => typeof(UIViewController).IsAssignableFrom(o) && !o.IsAbstract && !o.ContainsGenericParameters
                    && (o.Name == identifier || (o.GetCustomAttribute<RegisterAttribute>(false)?.Name == identifier)));
            if (type == null)
                throw new InvalidOperationException("Storyboard (" + Name + ") doesn't contain a view controller with identifier '" + identifier + "'");

            var handleConstructor = type.GetConstructor(new[] { typeof(IntPtr) });
            var controller = (UIViewController)(handleConstructor != null ? handleConstructor.Invoke(new object[] { IntPtr.Zero }) : Activator.CreateInstance(type));
            controller.Storyboard = this;
            return controller;
        }
    }

    public class UIStoryboardSegue : NSObject
    {
        public UIStoryboardSegue(string identifier, UIViewController source, UIViewController destination)
        {
            Identifier = identifier;
            SourceViewController = source;
            DestinationViewController = destination;
        }

        public string Identifier { get; private set; }
        public UIViewController SourceViewController { get; private set; }
        public UIViewController DestinationViewController { get; private set; }
    }
}
