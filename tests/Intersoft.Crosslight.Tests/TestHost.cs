/*
 * Turns off parallel test runs for the assembly, because the tests share static state such as the
 * service provider and the navigation lists kept here. TestContext reports fixed platform, device
 * and culture values. RecordingLogService acts as its own event source and adds one name to Events
 * for each lifecycle callback. RecordingNavigationService sends every Navigate overload into one
 * list and every Close into another.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Intersoft.Crosslight;
using Intersoft.Crosslight.Containers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Intersoft.Crosslight.Tests
{
    // The parts that the iOS host hands to the core: an application context, a log service whose
    // event source records the lifecycle calls, and a navigation service that records Close.
    public class TestContext : IApplicationContext
    {
        public IViewModel RootViewModel { get; set; }
        public Type RootViewModelType { get; set; }
        public Type MainType { get { return typeof(TestContext); } }
        public Assembly MainAssembly { get { return typeof(TestContext).Assembly; } }
        public Type[] ExportedTypes { get; set; }
        public CultureInfo SystemLanguage { get { return CultureInfo.InvariantCulture; } }
        /// <summary>
        /// A new PlatformInfo is created on each read, while the smartphone Device is created once
        /// per context.
        /// </summary>
        public PlatformInfo Platform { get { return new PlatformInfo(OSKind.iOS); } }
        public DeviceInfo Device { get; } = new DeviceInfo { Kind = DeviceKind.Smartphone };
        /// <summary>
        /// There is no native context object in tests, so this is null.
        /// </summary>
        public object Context { get { return null; } }
        public object Tag { get; set; }
    }

    public class RecordingLogService : ILogService, IApplicationEventSource
    {
        public List<string> Events { get; } = new List<string>();
        /// <summary>
        /// Every GetLogger overload returns null, so callers get no logger.
        /// </summary>
        public ILog GetLogger() { return null; }
        public ILog GetLogger(string category) { return null; }
        public ILog GetLogger(Type type) { return null; }
        /// <summary>
        /// Returns this object when the requested event source type is one it implements and null
        /// otherwise; that is how lifecycle events from the core end up in Events.
        /// </summary>
        public TEventSource GetEventSource<TEventSource>(Type type) where TEventSource : class, IEventSource { return this as TEventSource; }
        /// <summary>
        /// The registration methods accept their arguments and do nothing.
        /// </summary>
        public void RegisterEventSource<TInterface, TImpl>() where TInterface : class, IEventSource where TImpl : class, TInterface { }
        public void Register<T>() where T : class, ILog { }
        public void RegisterByCategory(Func<IDependencyResolver, Func<string, ILog>> func) { }
        public void RegisterByType(Func<IDependencyResolver, Func<Type, ILog>> func) { }
        /// <summary>
        /// Each callback adds a fixed name, and the lifecycle test compares the whole list in
        /// order.
        /// </summary>
        public void Started() { Events.Add("Started"); }
        public void Terminated() { Events.Add("Terminated"); }
        public void Paused() { Events.Add("Paused"); }
        public void Deactivated() { Events.Add("Deactivated"); }
        public void Activated() { Events.Add("Activated"); }
        public void Resumed() { Events.Add("Resumed"); }
        public void NotificationReceived(Notification notification) { Events.Add("NotificationReceived"); }
        public void DeviceTokenReceived(DeviceToken deviceToken) { Events.Add("DeviceTokenReceived"); }
        public void Synced(SyncContext context) { Events.Add("Synced"); }
        public void SyncCancelled(SyncContext context) { Events.Add("SyncCancelled"); }
    }

    public class RecordingNavigationService : INavigationService
    {
        /// <summary>
        /// Both lists are static, so every instance shares them, and nothing here clears them;
        /// entries pile up across tests in one run.
        /// </summary>
        public static List<NavigationResult> Closed { get; } = new List<NavigationResult>();
        public static List<NavigationTarget> Navigated { get; } = new List<NavigationTarget>();
        public IViewModel ViewModel { get; private set; }
        public void Initialize(IViewModel viewModel) { ViewModel = viewModel; }
        public bool Navigate<TViewModel>() where TViewModel : class, IViewModel { return Navigate(new NavigationTarget(typeof(TViewModel))); }
        public bool Navigate<TViewModel>(string targetName) where TViewModel : class, IViewModel { return Navigate(new NavigationTarget(typeof(TViewModel), targetName)); }
        public bool Navigate<TViewModel>(NavigationParameter parameter) where TViewModel : class, IViewModel { return Navigate(new NavigationTarget(typeof(TViewModel), parameter)); }
        /// <summary>
        /// The result callback is dropped and never called.
        /// </summary>
        public bool Navigate<TViewModel>(NavigationParameter parameter, Action<NavigationResult> resultCallback) where TViewModel : class, IViewModel { return Navigate<TViewModel>(parameter); }
        public bool Navigate(NavigationTarget target) { Navigated.Add(target); return true; }
        public bool Navigate(NavigationTarget target, Action<NavigationResult> resultCallback) { return Navigate(target); }
        /// <summary>
        /// Closing without a result records null.
        /// </summary>
        public void Close() { Close(null); }
        public void Close(NavigationResult result) { Closed.Add(result); }
    }
}
