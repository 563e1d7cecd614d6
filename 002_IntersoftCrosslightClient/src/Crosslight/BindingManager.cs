/*
 * Keeps shared static registries that link each view context to its binding contexts, and view
 * types to binding adapters. Views add bindings through Register, push a new source through
 * Update, and tear down through Unregister. Adapter lookups fall back from the exact type to its
 * registered base types. Property reads and writes use the object's IPropertyAccessor when it
 * offers the name, and reflection otherwise. Every instance shares this state, and Dispose clears
 * it for all of them.
 */
using Intersoft.Crosslight.Forms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Intersoft.Crosslight {
	public class BindingManager : IDisposable {
		/// <summary>
		/// Each view context maps to its binding list. Its SyncRoot is the lock taken by Register,
		/// Unregister(IViewContext) and GetBindingContext(Object, BindableProperty).
		/// </summary>
		static Dictionary<IViewContext, List<BindingContext>> viewContexts;
		/// <summary>
		/// Keys are a type's FullName, a caller-given string, or "Default".
		/// </summary>
		static Dictionary<String, IBindingAdapter> bindingAdapters;
		/// <summary>
		/// Maps a FullName to its Type, so GetBindingAdapter can match subclasses against a
		/// registered base type.
		/// </summary>
		static Dictionary<String, Type> mappedViewTypes;

		static BindingManager() {
			viewContexts = new Dictionary<IViewContext, List<BindingContext>>();
			bindingAdapters = new Dictionary<String, IBindingAdapter>();
			mappedViewTypes = new Dictionary<String, Type>();
		}

		public static void AddBindingAdapter<TView, TAdapter>() 
			where TView : class 
			where TAdapter : class, IBindingAdapter<TView>, new() {

			bindingAdapters[typeof(TView).FullName] = new TAdapter();

			if (bindingAdapters.ContainsKey(typeof(TView).FullName)) {
				// The key was just assigned, so this check always passes. The old mapping is
				// removed first so that Add does not throw when an adapter is registered again.
				mappedViewTypes.Remove(typeof(TView).FullName);
			}

			mappedViewTypes.Add(typeof(TView).FullName, typeof(TView));
		}

		/// <summary>
		/// No mappedViewTypes entry is made here, so this adapter is found only by an exact
		/// FullName match and never for subclasses.
		/// </summary>
		public static void AddBindingAdapter<TAdapter>(String viewType) where TAdapter : class, IBindingAdapter, new() {
			bindingAdapters[viewType] = new TAdapter();
		}

		public static void AddDefaultBindingAdapter<TAdapter>() where TAdapter : class, IBindingAdapter, new() {
			bindingAdapters["Default"] = new TAdapter();
		}

		/// <summary>
		/// Reuses the view's list or creates one. Duplicates are not checked, so registering the
		/// same context twice adds it twice.
		/// </summary>
		public static void Register(IViewContext viewContext, BindingContext bindingContext) {
			List<BindingContext> bindings;

			// An existing ViewContext on the binding context is kept. Only an unset one takes this
			// view.
			if (bindingContext.ViewContext == null)
				bindingContext.ViewContext = viewContext;

			lock (((ICollection)viewContexts).SyncRoot) {
				bindings = null;
				if (viewContexts.ContainsKey(viewContext))
					bindings = viewContexts[viewContext];

				if (bindings == null)
					bindings = new List<BindingContext>();

				bindings.Add(bindingContext);

				if (!viewContexts.ContainsKey(viewContext))
					viewContexts.Add(viewContext, bindings);

				// Initialization runs inside the lock, and only the first time.
				if (bindingContext.BindingState == BindingState.Unitialized)
					bindingContext.Initialize();
			}
		}

		/// <summary>
		/// Adds an empty list for the view and does nothing if the view is already registered.
		/// </summary>
		public static void Register(IViewContext viewContext) {
			lock (((ICollection)viewContexts).SyncRoot) {
				if (!viewContexts.ContainsKey(viewContext)) {
					viewContexts.Add(viewContext, new List<BindingContext>());
				}
			}
		}

		public static void Update(IViewContext viewContext, Object source = null) {
			Intersoft.Crosslight.Forms.BindingAttribute attr;

			// GetBindingContext returns null for an unknown view, so the empty fallback turns this
			// into no work.
			foreach (var bindingContext in GetBindingContext(viewContext) ?? Enumerable.Empty<BindingContext>()) {
				if (source != null) {
					if (bindingContext.Binding.Tag != null &&
						bindingContext.Binding.Tag is Intersoft.Crosslight.Forms.BindingAttribute) {

						attr = bindingContext.Binding.Tag as Intersoft.Crosslight.Forms.BindingAttribute;

						// Bindings tagged as ViewModel-sourced always bind to the view's
						// ViewModel. All other bindings take the passed source.
						if (attr.SourceType == Intersoft.Crosslight.Forms.BindingSourceType.ViewModel)
							bindingContext.Binding.Source = viewContext.ViewModel;
						else if (source != null)
							bindingContext.Binding.Source = source;
					} else if (source != null)
						bindingContext.Binding.Source = source;

					if (bindingContext.Binding.Source != null)
						bindingContext.SourcePropertyDescriptor.OnSourceObjectAvailable();
				}

				// Runs for every binding, even when no source is passed.
				bindingContext.UpdateTarget();
			}
		}

		/// <summary>
		/// Removes only the contexts whose Source is reference-equal to source, disposing each one
		/// first.
		/// </summary>
		public static void Unregister(IViewContext viewContext, Object source) {
			if (viewContexts.ContainsKey(viewContext)) {
				List<BindingContext> bindings = viewContexts[viewContext];

				if (bindings != null) {
					// The loop walks a copy so that removing from bindings while iterating does
					// not throw.
					List<BindingContext> list = bindings.ToList();

					foreach (var bindingContext in list) {
						if (bindingContext.Source != source) continue;

						bindingContext.Dispose();

						bindings.Remove(bindingContext);
					}
				}
			}
		}

		/// <summary>
		/// Removes the context from the first list that holds it without disposing it. An unknown
		/// context leaves everything unchanged.
		/// </summary>
		public static void Unregister(BindingContext bindingContext) {
			KeyValuePair<IViewContext, List<BindingContext>> keyValue;
			keyValue = viewContexts.Where(o => o.Value != null && o.Value.Contains(bindingContext)).FirstOrDefault();

			if (keyValue.Key != null)
				keyValue.Value.Remove(bindingContext);
		}

		public static void Unregister(IViewContext viewContext) {
			lock (((ICollection)viewContexts).SyncRoot) {
				if (viewContexts.ContainsKey(viewContext)) {
					List<BindingContext> bindings = viewContexts[viewContext];

					// The loop ends only if each Dispose takes that context out of this list.
					if (bindings != null)
						while (bindings.Count > 0)
							bindings[0].Dispose();

					viewContexts.Remove(viewContext);

					viewContext = null;
				}
			}
		}

		/// <summary>
		/// Callers must pass an object that implements IPropertyAccessor.
		/// </summary>
		internal static Type GetType(Object obj, string propertyName) {
			return (obj as IPropertyAccessor).GetType(propertyName);
		}

		internal static Boolean HasPropertyAccessor(Object obj, string propertyName) {
			return (obj is IPropertyAccessor && (obj as IPropertyAccessor).HasPropertyAccessor(propertyName));
		}

		/// <summary>
		/// Tries the accessor first, then a reflected property, and returns null when neither
		/// exists.
		/// </summary>
		internal static Object GetValue(Object obj, string propertyName) {
			if (HasPropertyAccessor(obj, propertyName))
				return (obj as IPropertyAccessor).GetValue(propertyName);

			PropertyInfo prop = obj.GetProperty(propertyName);

			if (prop != null) {
				return prop.GetValue(obj, null);
			}

			return null;
		}

		/// <summary>
		/// When the object has neither an accessor nor a property of that name, the value is
		/// silently dropped.
		/// </summary>
		internal static void SetValue(object obj, String propertyName, Object value) {
			if (HasPropertyAccessor(obj, propertyName)) {
				(obj as IPropertyAccessor).SetValue(propertyName, value);
				return;
			}

			PropertyInfo prop = obj.GetProperty(propertyName);

			if (prop != null) {
				prop.SetValue(obj, value, null);
			}
		}

		internal static void InitializeBindingContext(BindingContext bindingContext) {
			if (bindingContext.BindingState == BindingState.Unitialized)
				bindingContext.Initialize();
		}

		/// <summary>
		/// For example, if an adapter is registered for Button through the generic overload,
		/// MyButton : Button finds no exact key. The walk then finds Button in mappedViewTypes and
		/// returns Button's adapter. If no type in the chain matches, the result is null.
		/// </summary>
		public static IBindingAdapter GetBindingAdapter(Type type) {
			Type mappedViewType = null;

			if (bindingAdapters.ContainsKey(type.FullName))
				return bindingAdapters[type.FullName];

			if (mappedViewTypes.ContainsKey(type.FullName))
				mappedViewType = mappedViewTypes[type.FullName];

			Type typeBaseType = type.BaseType;

			// The walk ends at the first mapped ancestor, or when BaseType becomes null at the
			// root.
			while (mappedViewType == null && typeBaseType != null) {
				if (typeBaseType.Name == "object") break;

				if (mappedViewTypes.ContainsKey(typeBaseType.FullName)) {
					mappedViewType = typeBaseType;
					break;
				}

				typeBaseType = typeBaseType.BaseType;
			}

			if (mappedViewType != null)
				if (bindingAdapters.ContainsKey(mappedViewType.FullName))
					return bindingAdapters[mappedViewType.FullName];

			return null;
		}

		internal static IBindingAdapter GetDefaultBindingAdapter() {
			if (bindingAdapters.ContainsKey("Default")) {
				return bindingAdapters["Default"];
			}

			return null;
		}

		/// <summary>
		/// Scans the views in dictionary order. Within the first view that matches, it returns the
		/// last context added for this target and property.
		/// </summary>
		internal static BindingContext GetBindingContext(Object obj, BindableProperty property) {
			BindingContext bindingContext = null;

			lock (((ICollection)viewContexts).SyncRoot) {
				foreach (var regViewContext in viewContexts) {
					if (regViewContext.Value == null)
						continue;

					var list = regViewContext.Value;

					var binding = list.LastOrDefault(o => o.Target == obj && o.Property == property);

					if (binding != null) {
						bindingContext = binding;
						break;
					}
				}
			}

			return bindingContext;
		}

		internal static IEnumerable<BindingContext> GetBindingContext(IViewContext viewContext) {
			// Returns null rather than an empty sequence when the view is unregistered.
			var viewContextPair = viewContexts.FirstOrDefault(o => o.Key == viewContext);

			if (viewContextPair.Key != null)
				return viewContextPair.Value;

			return null;
		}

		/// <summary>
		/// When several views share the ViewModel, this returns the last one in the dictionary's
		/// enumeration order.
		/// </summary>
		internal static IViewContext GetViewContext(IViewModel viewModel) {
			return viewContexts.Keys.LastOrDefault(o => o.ViewModel == viewModel);
		}

		internal static IViewContext GetViewContext(IViewModel viewModel, Type viewContextType) {
			return viewContexts.Keys.LastOrDefault(o =>
				viewContextType.IsAssignableFrom(o.GetType()) && o.ViewModel == viewModel);
		}

		internal static IViewContext GetLastViewContext(Type viewContextType) {
			return viewContexts.Keys.LastOrDefault(o =>
				viewContextType.IsAssignableFrom(o.GetType()));
		}

		/// <summary>
		/// Returns the first view context whose GetHashCode equals the given value.
		/// </summary>
		internal static IViewContext GetViewContext(Int32 hashCode) {
			return viewContexts.Keys.Where(o => o.GetHashCode() == hashCode).FirstOrDefault();
		}

		/// <summary>
		/// Views are kept when their ViewModel is assignable to target.Type. If a Name is set, only
		/// views whose class, or an inherited class, carries a RegisterNavigationAttribute with
		/// that Identifier remain.
		/// </summary>
		internal static IViewContext[] GetViewContext(NavigationTarget target) {
			IEnumerable<IViewContext> viewContextsQuery = viewContexts.Keys.Where(o => target.Type.IsAssignableFrom(o.ViewModel.GetType()));

			List<IViewContext> results = new List<IViewContext>();

			if (!String.IsNullOrEmpty(target.Name)) {
				foreach (var q in viewContextsQuery) {
					var attrs = q.GetType().GetCustomAttributes(typeof(RegisterNavigationAttribute), true);

					if (attrs == null || attrs.Length <= 0) continue;

					if (attrs.OfType<RegisterNavigationAttribute>().FirstOrDefault().Identifier == target.Name)
						results.Add(q);
				}
			} else
				results.AddRange(viewContextsQuery.ToList());

			return results.ToArray();
		}

		/// <summary>
		/// Although this is an instance method, it clears and nulls the static registries shared by
		/// every caller.
		/// </summary>
		public void Dispose() {
			viewContexts.Clear();

			viewContexts = null;

			bindingAdapters = null;
		}
	}
}
