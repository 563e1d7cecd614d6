/*
 * Hosts a WatchKit app: when the controller awakes, it runs the framework initializer, then any
 * app initializer found in this type's assembly, then service initializers from assemblies marked
 * for auto-initialization. It then starts the application service with this controller's ViewModel
 * as root, before the base Awake runs. The app initializer found in the second step is kept in a
 * field and used again when the application starts.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using Foundation;

namespace Intersoft.Crosslight.iOS.Watch
{
	public class WatchStartInterfaceController<TViewModel> : WatchInterfaceController<TViewModel>, IApplicationHost
		where TViewModel : class, IViewModel
	{
		private IApplicationInitializer _initializer;
		private WatchKit.WKInterfaceController _application;

		#region Constructors

		protected internal WatchStartInterfaceController(IntPtr handle)
			: base(handle)
		{
		}

		#endregion

		public override void Awake(NSObject context)
		{
			var controller = this;
			// ApplicationInstance and ApplicationType read this field, so it is set before any
			// initializer runs.
			_application = controller;

			RunFrameworkInitializer(_application);
			// The app initializer fetches IApplicationService, so it runs after the framework
			// initializer.
			RunAppInitializer(_application);
			RunExternalInitializer(_application);

			StartApplication();

			base.Awake(context);
		}

		public override void WillActivate()
		{
			base.WillActivate();
		}

		void StartApplication()
		{
			var service = GetService<IApplicationService>();
			var startParameter = new StartParameter();

			// Null when no app initializer was found, so only the framework's application setup
			// applies.
			if (_initializer != null)
				_initializer.InitializeApplication(this);
			service.OnStart(startParameter);
			// The root view model is assigned after OnStart and before OnActivate.
			service.GetContext().RootViewModel = ViewModel;
			service.OnActivate();
		}

		void RunFrameworkInitializer(WatchKit.WKInterfaceController application)
		{
			var initializer = new DefaultAppInitializer();
			initializer.InitializeServices(this);
			initializer.InitializeComponents(this);
			initializer.InitializeApplication(this);
		}

		void RunAppInitializer(WatchKit.WKInterfaceController application)
		{
			_initializer = ApplicationManager.GetAppInitializer(GetType().Assembly);
			if (_initializer != null)
			{
				_initializer.InitializeServices(this);

				var context = GetService<IApplicationService>().GetContext();
				var service = _initializer.GetApplicationService(context);

				// The service is added only when the initializer returns one.
				if (service != null)
					ServiceProvider.AddService(service);

				_initializer.InitializeComponents(this);
			}
		}

		void RunExternalInitializer(WatchKit.WKInterfaceController application)
		{
			// Names are matched by substring: "mono" in any case, the other three words
			// case-sensitively.
			IEnumerable<Assembly> assemblies = (this as IApplicationHost).GetLoadedAssemblies()
				.Where(o => !o.FullName.Contains("System") && !o.FullName.Contains("Microsoft") && !o.FullName.Contains("mscorlib") &&
					!o.FullName.ToLowerInvariant().Contains("mono"));

			if (assemblies != null && assemblies.Count() > 0)
			{
				foreach (Assembly assembly in assemblies)
				{
					Attribute attribute = assembly.GetCustomAttribute(typeof(AutoInitializeServicesAttribute));

					if (attribute != null)
					{
						// The first exported type assignable to IServiceInitializer is created
						// through its parameterless constructor.
						Type type = assembly.GetExportedTypes().FirstOrDefault(o => typeof(IServiceInitializer).IsAssignableFrom(o));
						IServiceInitializer initializer = Activator.CreateInstance(type) as IServiceInitializer;

						initializer.InitializeServices(this);
					}
				}
			}
		}

		#region Interface Implementation

		public object ApplicationInstance
		{
			get { return _application; }
		}

		public Type ApplicationType
		{
			get { return _application.GetType(); }
		}

		IEnumerable<Assembly> IApplicationHost.GetLoadedAssemblies()
		{
			return AppDomain.CurrentDomain.GetAssemblies().ToList();
		}

		#endregion
	}
}
