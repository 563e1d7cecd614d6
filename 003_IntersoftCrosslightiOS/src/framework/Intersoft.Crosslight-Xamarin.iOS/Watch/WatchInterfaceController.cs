/*
 * A WatchKit interface controller that owns a view model of type TViewModel and connects it to
 * interface objects through BindingManager. Awake takes the view model from a navigation context
 * or creates one. It then imports binding definitions from the provider named by an
 * ImportBindingAttribute, registers the bindings, and initializes outlet controls whose adapters
 * support component initialization. DidDeactivate raises ViewDismissed and tears the bindings down
 * unless navigation is still in progress, which sets _disposed. WillActivate checks _disposed and
 * rebuilds the bindings, so one controller instance can pass through several teardown and rebuild
 * cycles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using WatchKit;
using Foundation;
using UIKit;
using Intersoft.Crosslight.iOS.Watch.Services;

namespace Intersoft.Crosslight.iOS.Watch
{
	public class WatchInterfaceController<TViewModel> : WKInterfaceController, INavigableController, IViewContext, ISupportViewModel, IViewNotification, IViewModelInitializer, IServiceAccessor
		where TViewModel : class, IViewModel
	{
		/// <summary>
		/// Set by DisposeInternal after the bindings are unregistered and cleared by WillActivate
		/// after they are rebuilt. While it is true, the ViewModel getter does not create a view
		/// model.
		/// </summary>
		private bool _disposed;
		private IViewModel _viewModel;
		private List<BindingContext> _bindings;
		private List<BindingDefinition> _bindingDefinitions;
		/// <summary>
		/// Outlet controls that were initialized by InitializeRegisteredComponents. Their
		/// IsDisposingProperty is set to true on teardown and back to false on rebuild.
		/// </summary>
		private List<WKInterfaceObject> _extensionControls;
		private Dictionary<string, NSObject> _resources;
		private EventHandler<DismissViewEventArgs> _dismissed;
		/// <summary>
		/// Set in Awake when the navigation context's mode is Modal. DidDeactivate then makes sure
		/// a result is always reported.
		/// </summary>
		private bool _presented;

		#region Constructors

		protected internal WatchInterfaceController(IntPtr handle)
			: base(handle)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Creates the view model on first access unless the controller is torn down. The as-cast
		/// returns null if the stored view model is not a TViewModel.
		/// </summary>
		public TViewModel ViewModel
		{
			get
			{
				if (!_disposed)
					EnsureViewModel();

				return _viewModel as TViewModel;
			}
		}

		public virtual string TitleMemberPath
		{
			get { return null; }
		}

		public bool IsPresentedModally
		{
			get { return _presented; }
			private set { _presented = value; }
		}

		internal List<BindingContext> Bindings
		{
			get
			{
				if (_bindings == null)
					_bindings = new List<BindingContext>();
				return _bindings;
			}
		}

		internal List<BindingDefinition> BindingDefinitions
		{
			get
			{
				if (_bindingDefinitions == null)
					_bindingDefinitions = new List<BindingDefinition>();
				return _bindingDefinitions;
			}
		}

		/// <summary>
		/// Requires _viewModel to be non-null and to implement INavigable; otherwise this getter
		/// throws.
		/// </summary>
		internal WKNavigationService NavigationService
		{
			get
			{
				INavigable navigable = (INavigable)_viewModel;
				return navigable.NavigationService as WKNavigationService;
			}
		}

		/// <summary>
		/// The null check comes first so that NavigationService is not read when no view model
		/// exists.
		/// </summary>
		internal bool CanReturn
		{
			get { return _viewModel != null && NavigationService.IsNavigating; }
		}

		/// <summary>
		/// Lock-free subscription: the handler is combined with a snapshot, then swapped in only if
		/// _dismissed still equals that snapshot. The loop retries when another thread changed the
		/// field in between.
		/// </summary>
		public event EventHandler<DismissViewEventArgs> ViewDismissed
		{
			add
			{
				EventHandler<DismissViewEventArgs> handler = _dismissed;
				EventHandler<DismissViewEventArgs> assumed;

				do
				{
					assumed = handler;
					EventHandler<DismissViewEventArgs> combined = (EventHandler<DismissViewEventArgs>)Delegate.Combine(assumed, value);
					handler = System.Threading.Interlocked.CompareExchange(ref _dismissed, combined, assumed);
				}
				while (handler != assumed);
			}
			remove
			{
				EventHandler<DismissViewEventArgs> handler = _dismissed;
				EventHandler<DismissViewEventArgs> assumed;

				do
				{
					assumed = handler;
					EventHandler<DismissViewEventArgs> removed = (EventHandler<DismissViewEventArgs>)Delegate.Remove(assumed, value);
					handler = System.Threading.Interlocked.CompareExchange(ref _dismissed, removed, assumed);
				}
				while (handler != assumed);
			}
		}

		#endregion

		#region ViewModel

		/// <summary>
		/// Creates the ViewModel instance.
		/// By default it instantiates an instance of the ViewModel type specified in the class generic type.
		/// </summary>
		/// <returns>An IViewModel instance.</returns>
		/// <remarks>You can override this method to create the ViewModel in your own way and return an object.</remarks>
		protected virtual TViewModel CreateViewModel()
		{
			// Activator.CreateInstance needs a public parameterless constructor on TViewModel and
			// throws if there is none.
			return Activator.CreateInstance(typeof(TViewModel)) as TViewModel;
		}

		protected virtual void OnViewModelPropertyChanged(PropertyChangedEventArgs e)
		{
		}

		protected virtual void OnViewModelResourcesChanged()
		{
		}

		#endregion

		#region View

		protected virtual void InitializeViewModel()
		{
		}

		/// <summary>
		/// The base TitleMemberPath returns null, so no title binding is added unless a subclass
		/// overrides it. Overrides that call base keep the title binding.
		/// </summary>
		protected virtual void InitializeBindings()
		{
			if (!string.IsNullOrEmpty(TitleMemberPath))
				AddBinding(this.SetBinding(UIProperties.TitleProperty, new BindingDescription(TitleMemberPath)));
		}

		protected virtual void OnViewCreated()
		{
		}

		/// <summary>
		/// Detaches the change handler so the view model stops calling into a torn-down controller.
		/// WillActivate reattaches it through EnsureViewModel(true).
		/// </summary>
		protected virtual void OnViewDisposed()
		{
			if (_viewModel != null)
				_viewModel.PropertyChanged -= ViewModel_PropertyChanged;
		}

		protected virtual void InitializeView()
		{
		}

		/// <summary>
		/// Runs after InitializeView, so value-only definitions are applied once named interface
		/// objects can be resolved by FindName.
		/// </summary>
		protected virtual void OnViewInitialized()
		{
			ProcessPropertySets();
		}

		protected void OnViewDismissed(NavigationResult result)
		{
			EventHandler<DismissViewEventArgs> dismissedHandler = _dismissed;
			// Does nothing when there are no subscribers or no result. Before raising, the
			// result's Sender is set to the view model.
			if (dismissedHandler != null && result != null)
			{
				result.Sender = ViewModel;
				_dismissed(this, new DismissViewEventArgs(result));
			}
		}

		#endregion

		/// <summary>
		/// The order matters. Imported definitions must be in Bindings before RegisterBindings
		/// runs, and property sets run after InitializeView. base.Awake is called last, after
		/// everything is wired.
		/// </summary>
		public override void Awake(NSObject context)
		{
			var navigationParameter = context as WKNavigationContext;
			if (navigationParameter != null)
			{
				var parameter = navigationParameter;
				_viewModel = parameter.ViewModel as IViewModel;

				if (parameter.Target.Parameter.NavigationMode == NavigationMode.Modal)
					IsPresentedModally = true;
			}

			// Passes true when a context was given, so a view model handed in by navigation gets
			// its PropertyChanged subscription. Without a context, an existing view model is not
			// subscribed a second time.
			EnsureViewModel(navigationParameter != null);
			InitializeViewModel();
			ImportFromBindingProvider();
			InitializeBindings();

			InitializeView();
			OnViewInitialized();

			RegisterBindings();

			InitializeRegisteredComponents();

			OnViewCreated();

			base.Awake(context);
		}

		public override void WillActivate()
		{
			base.WillActivate();

			// _disposed is true only after DidDeactivate tore the controller down, so a first
			// activation after Awake skips this rebuild.
			bool disposed = _disposed;
			if (disposed)
			{
				if (_extensionControls != null)
				{
					foreach (WKInterfaceObject control in _extensionControls)
						control.SetPropertyValue(WKProperties.IsDisposingProperty, false);
				}

				// Resubscribes the handler that OnViewDisposed removed. The bindings are then
				// rebuilt into the fresh list, but InitializeView and the property sets are not
				// rerun.
				EnsureViewModel(true);
				ImportFromBindingProvider();
				InitializeBindings();
				RegisterBindings();

				InitializeRegisteredComponents();

				_disposed = false;

				Logger.Debug(this, "Resurrecting disposed controller");
			}
		}

		public override void DidSelectRow(WKInterfaceTable table, nint rowIndex)
		{
			base.DidSelectRow(table, rowIndex);

			// The table's row source is stored as a bindable property on the table. The selection
			// is forwarded as an int index.
			var tableSource = table.GetPropertyValue<WKObservableTableSource>(WKProperties.TableSourceProperty);

			if (tableSource != null)
				tableSource.RowSelected((int)rowIndex);
		}

		public override void DidDeactivate()
		{
			base.DidDeactivate();

			// While the navigation service is navigating, the controller is only covered by
			// another screen, so bindings stay alive.
			bool disposing = CanReturn;

			if (!disposing)
			{
				NavigationResult result = NavigationService.LastResult;
				// A modal controller closed without an explicit result still reports a Back
				// result. A non-modal one with a null result raises no event.
				if (IsPresentedModally && result == null)
					result = new NavigationResult(NavigationResultAction.Back);

				OnViewDismissed(result);

				DisposeInternal();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// DisposeInternal returns early if the teardown already happened in DidDeactivate.
				// The view model is disposed here only, never on deactivation.
				DisposeInternal();

				if (_viewModel != null)
					_viewModel.Dispose();

				_viewModel = null;
			}

			base.Dispose(disposing);
		}

		public void InvokeCommand(WKInterfaceButton button)
		{
			// Routes the tap through the registered button adapter, the same path a bound click
			// takes. It needs an adapter of type WKButtonBindingAdapter registered for
			// WKInterfaceButton.
			WKButtonBindingAdapter adapter = BindingManager.GetBindingAdapter(typeof(WKInterfaceButton)) as WKButtonBindingAdapter;
			adapter.OnClick(button, null);
		}

		public void UpdateSource(WKInterfaceObject obj, object value)
		{
			// Pushes a control's value back to the binding source. Controls whose adapter is not
			// updateable are ignored.
			IUpdateableBindingAdapter adapter = BindingManager.GetBindingAdapter(obj.GetType()) as IUpdateableBindingAdapter;

			if (adapter != null)
				adapter.UpdateSource(obj, value);
		}

		public void AddBinding(BindingContext bindingContext)
		{
			Bindings.Add(bindingContext);
		}

		public void AddBinding(WKInterfaceObject targetView, BindableProperty property, BindingDescription binding)
		{
			Bindings.Add(new BindingContext(targetView, property, binding));
		}

		/// <summary>
		/// Path-only overloads read ViewModel at call time, which can create the view model.
		/// Overloads taking a BindingDescription keep its source; a null source is filled in by
		/// RegisterBindings.
		/// </summary>
		public void AddBinding(WKInterfaceObject targetView, BindableProperty property, string path)
		{
			Bindings.Add(new BindingContext(targetView, property, new BindingDescription(path, ViewModel)));
		}

		public void AddBinding(WKInterfaceObject targetView, BindableProperty property, string path, BindingMode mode)
		{
			Bindings.Add(new BindingContext(targetView, property, new BindingDescription(path, ViewModel, mode)));
		}

		public void AddBinding(string targetViewName, BindableProperty property, BindingDescription binding)
		{
			Bindings.Add(new BindingContext(targetViewName, property, binding));
		}

		public void AddBinding(string targetViewName, BindableProperty property, string path)
		{
			Bindings.Add(new BindingContext(targetViewName, property, new BindingDescription(path, ViewModel)));
		}

		public void AddBinding(string targetViewName, BindableProperty property, string path, BindingMode mode)
		{
			Bindings.Add(new BindingContext(targetViewName, property, new BindingDescription(path, ViewModel, mode)));
		}

		private void DisposeInternal()
		{
			// Does nothing if no binding list was ever created or the controller is already torn
			// down. Setting _bindings to null makes the Bindings getter start a fresh list for the
			// rebuild in WillActivate.
			if (_bindings != null)
			{
				if (_disposed)
					return;
				
				if (_extensionControls != null)
				{
					// Controls are flagged as disposing before the unregister call, so they can
					// react while their bindings are removed.
					foreach (WKInterfaceObject control in _extensionControls)
						control.SetPropertyValue(WKProperties.IsDisposingProperty, true);
				}

				// Dispose bindings and controls
				BindingManager.Unregister(this);

				_bindings = null;

				Logger.Debug(this, "Disposed");

				OnViewDisposed();

				_disposed = true;
			}
		}

		#region IViewContext

		void IViewContext.OnViewDismissed(NavigationResult result)
		{
			OnViewDismissed(result);
		}

		#endregion

		#region IViewModelInitializer

		void IViewModelInitializer.SetViewModel(IViewModel viewModel)
		{
			// A view model that is not a TViewModel leaves the field null, so EnsureViewModel then
			// creates a new one.
			_viewModel = viewModel as TViewModel;
			EnsureViewModel(true);
		}

		#endregion

		#region Internals

		/// <summary>
		/// A newly created view model is always subscribed. An existing one is subscribed only when
		/// the caller asks, which avoids attaching the handler twice.
		/// </summary>
		private void EnsureViewModel(bool initializeEvents = false)
		{
			if (_viewModel == null)
			{
				_viewModel = CreateViewModel();
				initializeEvents = true;
			}

			if (initializeEvents)
				_viewModel.PropertyChanged += ViewModel_PropertyChanged;
		}

		#endregion

		#region Event Handlers

		private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnViewModelPropertyChanged(e);

			// Forwards every change first, then calls the resources hook only when the changed
			// property is named "Resources".
			if (e.PropertyName == "Resources")
				OnViewModelResourcesChanged();
		}

		#endregion

		#region UI Components Handling

		void ImportFromBindingProvider()
		{
			// Inherited attributes are included, and only the first one is used. Its BindingType
			// must implement IBindingProvider and have a parameterless constructor.
			object[] attribuites = GetType().GetCustomAttributes(typeof(ImportBindingAttribute), true);

			if (attribuites.Length > 0)
			{
				ImportBindingAttribute mapping = attribuites.ElementAt(0) as ImportBindingAttribute;
				var binder = Activator.CreateInstance(mapping.BindingType) as IBindingProvider;
				var bindings = binder.GetBindings();

				foreach (BindingDefinition definition in bindings)
				{
					// Definitions without a Binding are plain value sets kept for
					// ProcessPropertySets. A target name takes precedence over a target object.
					// Definitions with neither, or with a target that is not a WKInterfaceObject,
					// are dropped.
					if (definition.Binding == null)
						BindingDefinitions.Add(definition);
					else if (!string.IsNullOrEmpty(definition.TargetName))
						AddBinding(definition.TargetName, definition.Property, definition.Binding);
					else if (definition.Target != null && definition.Target is WKInterfaceObject)
						AddBinding((WKInterfaceObject)definition.Target, definition.Property, definition.Binding);
				}
			}
		}

		void ProcessPropertySets()
		{
			foreach (BindingDefinition definition in BindingDefinitions)
			{
				// Names that resolve to nothing are skipped. The definition's Source is used as
				// the value to set, not as a binding source.
				WKInterfaceObject targetObject = FindName<WKInterfaceObject>(definition.TargetName);

				if (targetObject != null)
					targetObject.SetPropertyValue(definition.Property, definition.Source);
			}
		}

		void RegisterBindings()
		{
			foreach (BindingContext context in Bindings)
			{
				// Bindings without a source default to the view model. Each context is registered,
				// then the controller itself is registered once.
				var source = context.Binding.Source;

				if (source == null)
					context.Binding.Source = ViewModel;

				Logger.Debug(this, "Registering binding context {0}", context.Property.Name);
				BindingManager.Register(this, context);
			}

			Logger.Debug(this, "Start BindingManager.Register");
			BindingManager.Register(this);
			Logger.Debug(this, "End BindingManager.Register");
		}

		void InitializeRegisteredComponents()
		{
			// Collects non-public instance properties that carry OutletAttribute and have a
			// WKInterfaceObject type. Each outlet must be connected, because a null value fails at
			// target.GetType().
			var binders = GetType().GetProperties(BindingFlags.Instance | BindingFlags.NonPublic).Where
				(o => o.GetCustomAttribute<OutletAttribute>() != null && typeof(WKInterfaceObject).IsAssignableFrom(o.PropertyType)).ToList();

			foreach (PropertyInfo @object in binders)
			{
				WKInterfaceObject target = @object.GetValue(this, null) as WKInterfaceObject;

				IBindingAdapter targetAdapter = BindingManager.GetBindingAdapter(target.GetType());

				if (targetAdapter != null)
				{
                    // Only controls whose adapter supports IsComponentInitializedProperty are
                    // initialized with this controller as context and tracked in
                    // _extensionControls.
                    if (targetAdapter.IsPropertySupported(BindableProperties.IsComponentInitializedProperty, false))
                    {
                        target.Initialize(this);

                        if (_extensionControls == null)
                            _extensionControls = new List<WKInterfaceObject>();

                        _extensionControls.Add(target);
                    }
				}
			}
		}

		#endregion

		#region Interface Implementation

		IViewModel ISupportViewModel.ViewModel { get { return ViewModel; } }

		#endregion

		#region Service Handler

		public object FindName(string name)
		{
			// Name lookup is delegated to the IViewService from ServiceProvider, with this
			// controller as the search context.
			return ServiceProvider.GetService<IViewService>().FindName(this, name);
		}

		public T FindName<T>(string name) where T : class
		{
			return ServiceProvider.GetService<IViewService>().FindName<T>(this, name);
		}

		/// <summary>
		/// Virtual, so a subclass can supply its own services instead of those from
		/// ServiceProvider.
		/// </summary>
		public virtual TService GetService<TService>()
			where TService : class, IService
		{
			return ServiceProvider.GetService<TService>();
		}

		public virtual TService GetService<TService>(bool newInstance)
			where TService : class, IService
		{
			return ServiceProvider.GetService<TService>(newInstance);
		}

		#endregion
	}
}
