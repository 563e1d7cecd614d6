// Stand-in for Apple's WatchKit interface controller (WKInterfaceController) and the watch's navigation: controllers
// are created by their registered or class name (outlets connected as a storyboard does), woken with their context and
// activated or deactivated as they are pushed, presented, popped or dismissed. ReloadRootControllers starts the watch app, as the watch's host does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Foundation;

namespace WatchKit
{
    public class WKInterfaceController : NSObject
    {
        private class Level
        {
            public WKInterfaceController[] Pages;
            public bool Modal;
        }

        private static readonly List<Level> levels = new List<Level>();

        public WKInterfaceController() { }
        public WKInterfaceController(IntPtr handle) : base(handle) { }

        /// <summary>
        /// The controller the watch shows now.
        /// </summary>
        public static WKInterfaceController Current { get { lock (levels) return levels.Count == 0 ? null : levels[levels.Count - 1].Pages[0]; } }

        public virtual void Awake(NSObject context) { }
        public virtual void WillActivate() { }
        public virtual void DidDeactivate() { }
        public virtual void DidSelectRow(WKInterfaceTable table, nint rowIndex) { }

        public static void ReloadRootControllers(string[] names, NSObject[] contexts)
        {
            WKInterfaceController[] shown;
            lock (levels)
            {
                shown = levels.Select(l => l.Pages[0]).ToArray();
                levels.Clear();
            }
            foreach (var controller in shown.Reverse()) controller.DidDeactivate();
            if (names.Length > 0) Show(names, contexts, false);
        }

        public void PushController(string name, NSObject context) { Show(new[] { name }, new[] { context }, false); }
        public void PresentController(string name, NSObject context) { Show(new[] { name }, new[] { context }, true); }
        public void PresentController(string[] names, NSObject[] contexts) { Show(names, contexts, true); }

        public void PopController() { Close(false); }
        public void DismissController() { Close(true); }

        private static void Show(string[] names, NSObject[] contexts, bool modal)
        {
            var pages = names.Select(Create).ToArray();
            for (var i = 0; i < pages.Length; i++)
                pages[i].Awake(contexts != null && i < contexts.Length ? contexts[i] : null);
            var previous = Current;
            lock (levels) levels.Add(new Level { Pages = pages, Modal = modal });
            // Only the first page is ever activated here. On a watch, swiping to another page of a
            // page-based set activates that page instead.
            pages[0].WillActivate();
            if (previous != null) previous.DidDeactivate();
        }

        /// <summary>
        /// Pops the top pushed controller, or dismisses the modal level this controller is in with all it pushed.
        /// </summary>
        private void Close(bool modal)
        {
            var closing = new List<WKInterfaceController>();
            lock (levels)
            {
                var index = levels.FindLastIndex(l => l.Pages.Contains(this));
                if (index > 0 && modal) index = levels.FindLastIndex(index, l => l.Modal);
                if (index <= 0 || (!modal && (levels[index].Modal || index != levels.Count - 1))) return;
                closing.AddRange(levels.Skip(index).Select(l => l.Pages[0]));
                levels.RemoveRange(index, levels.Count - index);
            }
            Current.WillActivate();
            foreach (var controller in Enumerable.Reverse(closing)) controller.DidDeactivate();
        }

        private static WKInterfaceController Create(string name)
        {
            var type = FindType(typeof(WKInterfaceController), name);
            if (type == null)
                throw new InvalidOperationException("No interface controller is named " + name);
            var withHandle = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(IntPtr) }, null);
            return Connect((WKInterfaceController)(withHandle != null ? withHandle.Invoke(new object[] { IntPtr.Zero }) : Activator.CreateInstance(type, true)));
        }

        /// <summary>
        /// Connects the object's outlets as the storyboard does: each empty outlet gets a new interface object of its type.
        /// </summary>
        internal static T Connect<T>(T obj)
        {
            foreach (var outlet in obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (outlet.CanWrite && typeof(WKInterfaceObject).IsAssignableFrom(outlet.PropertyType) && outlet.GetCustomAttribute<OutletAttribute>() != null && outlet.GetValue(obj) == null)
                    outlet.SetValue(obj, Activator.CreateInstance(outlet.PropertyType));
            return obj;
        }

        /// <summary>
        /// The concrete class of the base type that is registered under the name, or has it; null if none.
        /// </summary>
        internal static Type FindType(Type baseType, string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .FirstOrDefault(t => baseType.IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters &&
                    (t.Name == name || t.GetCustomAttributes<RegisterAttribute>(false).Any(r => r.Name == name)));
        }
    }
}
