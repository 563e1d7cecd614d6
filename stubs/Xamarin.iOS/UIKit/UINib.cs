// Stand-in for Apple's UIKit nib loading (UINib). There are no nib files: a nib instantiates the view class whose
// name (or registered name) is the nib's name, as the app's nibs name their classes, and wakes it from the nib.
using System;
using System.Linq;
using System.Reflection;
using Foundation;

namespace UIKit
{
    [Register("UINib")]
    public class UINib : NSObject
    {
        private UINib(string name) { Name = name; }

        public string Name { get; private set; }

        public static UINib FromName(string name, NSBundle bundleOrNil) { return new UINib(name); }

        public virtual NSObject[] Instantiate(NSObject ownerOrNil, NSDictionary optionsOrNil)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(o => { try { return o.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null).ToArray(); } })
                .FirstOrDefault(o => typeof(UIView).IsAssignableFrom(o) && !o.IsAbstract && !o.ContainsGenericParameters
                    && (o.Name == Name || o.GetCustomAttributes<RegisterAttribute>(false).Any(r => r.Name == Name)));
            if (type == null)
                throw new InvalidOperationException("Could not load NIB in bundle with name '" + Name + "'");

            var handleConstructor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(IntPtr) }, null);
            var view = (UIView)(handleConstructor != null ? handleConstructor.Invoke(new object[] { IntPtr.Zero }) : Activator.CreateInstance(type, true));
            view.AwakeFromNib();
            return new NSObject[] { view };
        }
    }
}
