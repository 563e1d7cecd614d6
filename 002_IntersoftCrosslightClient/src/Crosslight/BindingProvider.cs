/*
 * Collects binding definitions that subclasses register through the protected AddBinding
 * overloads, each call appending one BindingDefinition to a private list in call order. The
 * explicit IBindingProvider.GetBindings exposes that list, and the GetService methods forward to
 * the static ServiceProvider.
 */
using System;
using System.Collections.Generic;

namespace Intersoft.Crosslight {
	public class BindingProvider : IBindingProvider, IServiceAccessor {
		List<BindingDefinition> bindings = new List<BindingDefinition>();

		/// <summary>
		/// Returns the list itself, not a copy, so definitions added later also appear through an
		/// enumerable a caller keeps.
		/// </summary>
		IEnumerable<BindingDefinition> IBindingProvider.GetBindings() {
			return bindings;
		}

		protected void AddBinding(String targetViewName, BindableProperty property, BindingDescription binding) {
			bindings.Add(new BindingDefinition {
				TargetName = targetViewName,
				Property = property,
				Binding = binding
			});
		}

		protected void AddBinding(String targetViewName, BindableProperty property, String path) {
			bindings.Add(new BindingDefinition {
				TargetName = targetViewName,
				Property = property,
				Binding = new BindingDescription(path)
			});
		}

		protected void AddBinding(String targetViewName, BindableProperty property, String path, BindingMode mode) {
			bindings.Add(new BindingDefinition {
				TargetName = targetViewName,
				Property = property,
				Binding = new BindingDescription(path, mode)
			});
		}

		/// <summary>
		/// Stores the value as Source and leaves Binding unset.
		/// </summary>
		protected void AddBinding(String targetViewName, BindableProperty property, Object value, Boolean isDirectSource) {
			bindings.Add(new BindingDefinition {
				TargetName = targetViewName,
				Property = property,
				Source = value
			});
		}

		public virtual TService GetService<TService>() where TService : class, IService {
			return ServiceProvider.GetService<TService>();
		}

		/// <summary>
		/// Passes newInstance through unchanged; ServiceProvider decides what it selects.
		/// </summary>
		public virtual TService GetService<TService>(bool newInstance) where TService : class, IService {
			return ServiceProvider.GetService<TService>(newInstance);
		}
	}
}
