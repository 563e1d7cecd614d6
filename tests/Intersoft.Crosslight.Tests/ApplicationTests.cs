/*
 * Tests of the application core: service registration and lookup, the lifecycle of an application
 * service and the state changes its observers see, lookup of view types and the initializer by
 * reflection, and licence validation. The small types at the top are fixtures: marker service
 * interfaces, a service that counts its hooks, an observer that records transitions, an
 * initializer that does nothing, and views tied to ShopViewModel. Services go into the static
 * ServiceProvider, so the tests share one registry, which is why the assembly turns off parallel
 * test runs. StartApplication registers a recording log and a new application service for the
 * tests that need them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Intersoft.Crosslight;
using Intersoft.Crosslight.ViewModels;
using Licensing;
using Xunit;

namespace Intersoft.Crosslight.Tests
{
    public interface IGreeter : IService { }

    /// <summary>
    /// Has no members and is registered by type only, so the provider has to create it.
    /// </summary>
    public class Greeter : IGreeter { }

    public class TestApplicationService : ApplicationServiceBase
    {
        public TestApplicationService(IApplicationContext context) : base(context) { }

        /// <summary>
        /// Starts counts OnStart calls, and Hooks records the pause and stop hooks in the order
        /// they ran.
        /// </summary>
        public int Starts;
        public List<string> Hooks = new List<string>();

        protected override void OnStart(StartParameter parameter) { Starts++; }
        protected override void OnPause() { Hooks.Add("Pause"); }
        protected override void OnStop() { Hooks.Add("Stop"); }
    }

    /// <summary>
    /// Records only the old and new state of each change; the service argument is ignored.
    /// </summary>
    public class StateObserver : IService, INotifyApplicationStateChanged
    {
        public List<Tuple<ApplicationState, ApplicationState>> Changes = new List<Tuple<ApplicationState, ApplicationState>>();

        public void OnStateChanged(IApplicationService service, ApplicationState oldState, ApplicationState newState)
        {
            Changes.Add(Tuple.Create(oldState, newState));
        }
    }

    /// <summary>
    /// Never registered, so looking it up is expected to give null.
    /// </summary>
    public interface IStateObserverService : IService { }

    /// <summary>
    /// All three initialization steps are empty and GetApplicationService returns null; the test
    /// only checks that this type is found from its assembly.
    /// </summary>
    public class TestAppInitializer : IApplicationInitializer
    {
        public void InitializeServices(IApplicationHost appHost) { }
        public void InitializeComponents(IApplicationHost appHost) { }
        public void InitializeApplication(IApplicationHost appHost) { }
        public IApplicationService GetApplicationService(IApplicationContext context) { return null; }
    }

    public class ShopViewModel : ViewModelBase { }

    /// <summary>
    /// The type argument is the only link between the views below and ShopViewModel. FindName
    /// always returns null, and dismissal does nothing.
    /// </summary>
    public class ViewBase<T> : IViewContext
    {
        public IViewModel ViewModel { get; set; }
        public object FindName(string name) { return null; }
        public T1 FindName<T1>(string name) where T1 : class { return null; }
        public void OnViewDismissed(NavigationResult result) { }
    }

    public class ShopView : ViewBase<ShopViewModel> { }

    [RegisterNavigation("Detail")]
    public class ShopDetailView : ViewBase<ShopViewModel> { }

    /// <summary>
    /// Shares the target name "Detail" with ShopDetailView but is marked for tablets, and the test
    /// expects it only when the tablet flag is passed.
    /// </summary>
    [RegisterNavigation("Detail", DeviceKind.Tablet)]
    public class ShopDetailTabletView : ViewBase<ShopViewModel> { }

    /// <summary>
    /// The application instance is the host itself, and only the test assembly is reported as
    /// loaded.
    /// </summary>
    public class TestHostApplication : IApplicationHost
    {
        public object ApplicationInstance { get { return this; } }
        public Type ApplicationType { get { return GetType(); } }
        public IEnumerable<System.Reflection.Assembly> GetLoadedAssemblies() { return new[] { GetType().Assembly }; }
    }

    public class ApplicationTests
    {
        /// <summary>
        /// Registers the recording log first, then a new application service over a TestContext.
        /// The log is handed back through the out parameter so tests can read the lifecycle events.
        /// </summary>
        internal static TestApplicationService StartApplication(out RecordingLogService log)
        {
            log = new RecordingLogService();
            ServiceProvider.AddService<ILogService>(log);
            var service = new TestApplicationService(new TestContext());
            ServiceProvider.AddService<IApplicationService>(service);
            return service;
        }

        [Fact]
        public void ServiceProviderKeepsOneInstancePerRegistration()
        {
            ServiceProvider.AddService<IGreeter, Greeter>();

            var first = ServiceProvider.GetService<IGreeter>();
            Assert.Same(first, ServiceProvider.GetService<IGreeter>());
            // Passing true is expected to create a new instance instead of returning the kept one.
            Assert.NotSame(first, ServiceProvider.GetService<IGreeter>(true));
            Assert.Contains(first, ServiceProvider.GetServices<IService>());
            Assert.Null(ServiceProvider.GetService<IStateObserverService>());

            var instance = new Greeter();
            // Registering an instance for the same interface replaces the type registration, as
            // the lookup by Type then returns this instance.
            ServiceProvider.AddService<IGreeter>(instance);
            Assert.Same(instance, ServiceProvider.GetService(typeof(IGreeter)));
        }

        [Fact]
        public void LifecycleMovesThroughStatesAndTellsObservers()
        {
            RecordingLogService log;
            var service = StartApplication(out log);
            var observer = new StateObserver();
            ServiceProvider.AddService<StateObserver>(observer);
            IApplicationService app = service;

            // The root view model has to be set before OnStart; setting it afterwards throws, as
            // the end of the test checks.
            service.SetRootViewModel<ShopViewModel>();
            app.OnStart(new StartParameter());
            app.OnActivate();
            app.OnPause();
            app.OnDeactivate();
            app.OnResume();
            app.OnTerminate();

            // Of the six lifecycle calls, only pause and terminate reach the overridable hooks,
            // giving "Pause" and then "Stop", and OnStart runs once.
            Assert.Equal(1, service.Starts);
            Assert.Equal(new[] { "Pause", "Stop" }, service.Hooks);
            Assert.Equal(typeof(ShopViewModel), service.GetContext().RootViewModelType);
            Assert.Equal(ApplicationState.Terminated, service.State);
            Assert.Equal(new[] { "Started", "Activated", "Paused", "Deactivated", "Resumed", "Terminated" }, log.Events);
            // Observers see seven transitions for six calls: pausing gives Inactive, deactivating
            // gives Background, and terminating passes through Terminating before Terminated.
            Assert.Equal(new[] { ApplicationState.Started, ApplicationState.Active, ApplicationState.Inactive, ApplicationState.Background,
                ApplicationState.Active, ApplicationState.Terminating, ApplicationState.Terminated }, observer.Changes.Select(o => o.Item2));

            var ex = Assert.Throws<Exception>(() => service.SetRootViewModel(new ShopViewModel()));
            Assert.Equal("RootViewModel cannot be set after the application has started.", ex.Message);
        }

        [Fact]
        public void ViewTypesAndInitializerAreFoundByReflection()
        {
            RecordingLogService log;
            StartApplication(out log);

            Assert.IsType<TestAppInitializer>(ApplicationManager.GetAppInitializer(typeof(TestAppInitializer).Assembly));
            Assert.Equal(typeof(ShopView), ApplicationManager.FindViewContextType(new NavigationTarget(typeof(ShopViewModel))));
            Assert.Equal(typeof(ShopDetailView), new NavigationTarget(typeof(ShopViewModel), "Detail").FindViewContextType());
            Assert.Null(new NavigationTarget(typeof(ShopViewModel), "Detail").FindViewContextType(typeof(ShopDetailView), false));
            Assert.Equal(typeof(ShopDetailTabletView), new NavigationTarget(typeof(ShopViewModel), "Detail").FindViewContextType(typeof(ShopDetailView), true));

            // Only a log and an application service are registered, so the check of required
            // services is expected to fail on the missing view service.
            var ex = Assert.Throws<Exception>(() => ApplicationManager.CheckRequiredServices());
            Assert.StartsWith("IViewService implementation is required", ex.Message);
        }

        [Fact]
        public void LicenceCheckCallsBackWithoutAValidLicence()
        {
            // A null host and a null callback are each rejected.
            Assert.Throws<InvalidOperationException>(() => ApplicationLicensing.ValidateLicense(null, () => { }));
            Assert.Throws<InvalidOperationException>(() => ApplicationLicensing.ValidateLicense(new TestHostApplication(), null));

            var calls = 0;
            // The test host has no valid licence, so each call runs the callback; two calls count
            // 2, so no result is kept between calls.
            ApplicationLicensing.ValidateLicense(new TestHostApplication(), () => calls++);
            ApplicationLicensing.ValidateLicense(new TestHostApplication(), () => calls++);
            Assert.Equal(2, calls);
        }

        [Fact]
        public void LicenceChainChecksProductAndSignature()
        {
            // A new P-256 key signs each test licence, and its public key, as Base64
            // SubjectPublicKeyInfo, is what the signature check is given.
            var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var publicKey = Convert.ToBase64String(key.ExportSubjectPublicKeyInfo());
            Func<string, string> sign = body =>
            {
                // The signature covers the licence text before the Signature element is inserted,
                // and is encoded as a DER sequence.
                var signature = key.SignData(System.Text.Encoding.UTF8.GetBytes(body), HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence);
                return body.Replace("</License>", "<Signature>" + Convert.ToBase64String(signature) + "</Signature></License>");
            };
            var product = new LicenseProductInfo();
            var version = "<Version>" + product.CommercialVersion + "</Version>";
            var good = sign("<License><Product>" + product.SimpleProductName + "</Product>" + version + "</License>");
            var otherProduct = sign("<License><Product>Other</Product>" + version + "</License>");
            // Reads the built-in public key constant through reflection; a licence signed with the
            // test key must fail against it with exactly one failure.
            var productKey = (string)typeof(ApplicationLicensing).GetField("LicensePublicKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetRawConstantValue();

            // Counts the failures from checking product name and version together with the
            // signature.
            Func<string, string, int> failures = (text, pub) => License.Load(text).Validate()
                .LicensedProduct(product.SimpleProductName, product.CommercialVersion).And().Signature(pub).AssertValidLicense().Count();

            Assert.Equal(0, failures(good, publicKey));
            Assert.Equal(1, failures(otherProduct, publicKey));
            // Changing the version after signing breaks both checks: the version no longer
            // matches, and the signed text changed, so 2 failures are expected.
            Assert.Equal(2, failures(good.Replace(version, "<Version>0</Version>"), publicKey));
            Assert.Equal(1, failures(good, productKey));
        }
    }
}
