using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
	/// <summary>
	/// Provides an application context that is focusing on the iOS platform. 
	/// This class should be instantiated and loaded within the Main method of the iOS application 
	/// module before running.
	/// </summary>
	public class ApplicationContext : IApplicationContext
    {
		private IList<Type> exportedTypes;
		private IViewModel rootViewModel;
		private Type rootViewModelType;

		/// <summary>
		/// Initializes a new instance of the <see cref="ApplicationContext"/> class.
		/// </summary>
		public ApplicationContext(Type mainType, IApplicationHost appHost)
		{
			this.Context = appHost;

			this.MainType = mainType;
			this.MainAssembly = mainType.Assembly;

			//Retrieve the value of the iOS culture
			if (NSLocale.PreferredLanguages.Length > 0)
			{
				var pref = NSLocale.PreferredLanguages[0];
				try
				{
					this.SystemLanguage = new System.Globalization.CultureInfo(pref);
				}
				catch
				{
					if (pref.Length > 2)
						this.SystemLanguage = new System.Globalization.CultureInfo(pref.Substring(0, 2));
				}
			}

			//Retrieve the platform version from the current device
			var version = UIDevice.CurrentDevice.SystemVersion;
			var tmp = version.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
			Platform = new PlatformInfo(OSKind.iOS);
			Platform.MajorVersion = int.Parse(tmp[0]);
			Platform.MinorVersion = int.Parse(tmp[1]);

			Device = new DeviceInfo();
			Device.Kind = UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Pad ? DeviceKind.Tablet : DeviceKind.Smartphone;
			Device.Model = UIDevice.CurrentDevice.Model;
			Device.Manufacturer = "Apple";
		}

		/// <summary>
		/// Adds the type to the exported type collection.
		/// </summary>
		/// <param name="type">The type to add.</param>
		public void AddExportedType(Type type)
		{
			if (exportedTypes == null)
				exportedTypes = new List<Type>();

			if (exportedTypes.Contains(type))
				return;

			exportedTypes.Add(type);
		}

		/// <summary>
		/// Adds the types to the exported type collection.
		/// </summary>
		/// <param name="types">An object holding the type array.</param>
		public void AddExportedTypes(Type[] types)
		{
			foreach (var type in types)
				AddExportedType(type);
		}

		/// <summary>
		/// Gets the main type instance that this application instance is associated with.
		/// </summary>
		public Type MainType { get; private set; }
		/// <summary>
		/// Gets the main assembly instance that this application instance is associated with.
		/// </summary>
		public Assembly MainAssembly { get; private set; }
		/// <summary>
		/// Gets the culture language of the system.
		/// </summary>
		public System.Globalization.CultureInfo SystemLanguage { get; private set; }

		/// <summary>
		/// Gets the platform information on which the application is running.
		/// </summary>
		public PlatformInfo Platform { get; private set; }

		/// <summary>
		/// Gets the device information on which the application is running.
		/// </summary>
		public DeviceInfo Device { get; private set; }

		/// <summary>
		/// Gets the device object that represents the native application context or host.
		/// </summary>
		public object Context { get; private set; }

		/// <summary>
		/// Gets or sets the custom tag associated with the application provider.
		/// </summary>
		public object Tag { get; set; }

		/// <summary>
		/// Gets or sets the root view model instance for this application.
		/// </summary>
		public IViewModel RootViewModel
		{
			get { return rootViewModel; }
			set
			{
				if (rootViewModel == value)
					return;

				if ((rootViewModel = value) != null)
					RootViewModelType = rootViewModel.GetType();
			}
		}

        /// <summary>
        /// Gets or sets the type of the view model used to configure the application.
        /// </summary>
        /// <value>The type of the root view model.</value>
		public Type RootViewModelType
		{
			get { return rootViewModelType; }
			set
			{
				rootViewModelType = value;
			}
		}

		/// <summary>
		/// Gets the exported types of the application, contained in a member array.
		/// </summary>
		public Type[] ExportedTypes
		{
			get
			{
				if (exportedTypes != null)
					return exportedTypes.ToArray();
				return null;
			}
		}

		/// <summary>
		/// Gets the native context or host on which the application is running.
		/// </summary>
		/// <returns>A UIApplicationDelegate instance representing the context of the iOS application.</returns>
		public UIApplicationDelegate GetNativeContext()
		{
			return Context as UIApplicationDelegate;
		}

    }
}
