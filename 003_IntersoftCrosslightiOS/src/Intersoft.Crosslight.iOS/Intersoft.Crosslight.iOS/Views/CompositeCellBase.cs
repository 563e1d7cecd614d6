/*
 * Base for a part inside a form cell that edits one property definition. It keeps the owning
 * FormViewCell, reads the property's BindingAttribute once at construction, and turns that
 * attribute into a binding description against the owner's view-model item. Subclasses supply
 * their UIView through GetView, which LayoutView sizes. They call ConfigureBinding to bind that
 * view and register the binding with the owner's view controller. By default the lifecycle, size
 * and visibility hooks do nothing.
 */
using UIKit;
using Intersoft.Crosslight.Collections.Generic;
using Intersoft.Crosslight.Forms;
using CoreGraphics;

namespace Intersoft.Crosslight.iOS.Views
{
	public abstract class CompositeCellBase : IComponentView, ICompositePart
	{
		#region Fields

		private PropertyDefinition property;
		private FormViewCell owner;
		private BindingDescription valueBinding;

		#endregion Fields

		#region Constructor

		public CompositeCellBase (IComponentView owner, PropertyDefinition property)
		{
			this.property = property;
			// The cast yields null when the passed component view is some other IComponentView
			// type.
			this.owner = owner as FormViewCell;

            // This must run after owner is set, because CreateBindingDescription reads
            // owner.ViewModel.Item.
            BindingAttribute = property.GetAttribute<BindingAttribute>();
			
			if (BindingAttribute != null)
				valueBinding = CreateBindingDescription (BindingAttribute);
		}

		#endregion Constructor

		#region Properties

		public FormViewCell Owner
		{
			get { return owner; }
		}
		
		protected BindingDescription ValueBinding
		{
			get { return valueBinding; }
		}
		
		protected PropertyDefinition Property
		{
			get { return property; }
		}
		
		IViewContext IView.GetViewContext ()
		{
			return owner.ViewController;
		}

		#endregion Properties

		#region Protected Properties

        protected BindingAttribute BindingAttribute { get; set; }

		#endregion Protected Properties

		#region Methods

        public abstract UIView GetView();
        	
		public virtual void LayoutView (CGRect frame)
		{
			var view = GetView ();
			if (view != null)
				view.Frame = frame;
		}

		protected virtual BindingDescription CreateBindingDescription (BindingAttribute binding)
		{
            return binding.ToBindingDescription(owner.ViewModel.Item);
		}

		protected virtual void ConfigureBinding (UIView targetView, BindableProperty property, BindingAttribute specificBinding = null)
		{
			// Does nothing when the property has no BindingAttribute.
			if (BindingAttribute != null)
			{
				BindingDescription binding = null;
				if (specificBinding == null)
					specificBinding = BindingAttribute;
					
				// Reuses the description cached in the constructor when binding with the default
				// attribute, and builds a new one for any other attribute.
				if (specificBinding == BindingAttribute)
					binding = valueBinding;
				else
					binding = CreateBindingDescription (specificBinding);
				
				// For ValueProperty a fresh description is always built, replacing the choice
				// above. Its StringFormat is then cleared, so the target gets the unformatted
				// value and the cached valueBinding is left untouched.
				if (property == BindableProperties.ValueProperty)
				{
					binding = CreateBindingDescription (specificBinding);
					binding.StringFormat = null;
				}
				
				var context = targetView.SetBinding (property, binding);
				BindingManager.Register (owner.ViewController, context);
			}
		}
		
		public virtual void Activate ()
		{
		}
		
		public virtual void Deactivate ()
		{
		}
		
		public virtual void WillDisplay ()
		{
		}
		
		public virtual void ValueChanged (object newValue)
		{
		}
		
		/// <summary>
		/// Always reports zero height; InvalidateSize, VisibilityChanged, EnabledChanged and
		/// Dispose below have empty bodies.
		/// </summary>
		public float GetHeight ()
		{
			return 0;
		}
		
		public void InvalidateSize (bool isInitializing)
		{
		}
		
		public void VisibilityChanged (bool isVisible)
		{
		}
		
		public void EnabledChanged (bool isEnabled)
		{
		}
		
		public void Dispose ()
		{
		}
		
		public TService GetService<TService> () where TService : class, IService
		{
			return ServiceProvider.GetService<TService> ();
		}
		
		public TService GetService<TService> (bool newInstance) where TService : class, IService
		{
			return ServiceProvider.GetService<TService> (newInstance);
		}

		#endregion Methods
	}
}
