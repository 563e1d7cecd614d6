using System;
using System.ComponentModel;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// Binds one property of a target object to a property path of a source object, through the
    /// binding adapter registered for the target's type.
    /// </summary>
    public class BindingContext : IDisposable
    {
        private bool isUpdatingSource;

        public BindingContext(object target, BindableProperty property, BindingDescription binding)
        {
            this.Target = target;
            this.Property = property;
            this.Binding = binding;
        }

        public BindingContext(string targetName, BindableProperty property, BindingDescription binding)
            : this((object)null, property, binding)
        {
            this.TargetName = targetName;
        }

        public BindingDescription Binding { get; private set; }

        public BindableProperty Property { get; private set; }

        public object Target { get; private set; }

        /// <summary>
        /// Gets the name of the target, resolved through the view context when the binding initializes.
        /// </summary>
        public string TargetName { get; private set; }

        public object Source
        {
            get { return Binding.Source; }
        }

        public IViewContext ViewContext { get; set; }

        public BindingState BindingState { get; private set; }

        internal BindingContextEvaluator SourcePropertyDescriptor { get; private set; }

        internal IBindingAdapter Adapter { get; private set; }

        /// <summary>
        /// Resolves the target and its adapter, attaches the adapter and pushes the source value to the target.
        /// </summary>
        public void Initialize()
        {
            if (Target == null && TargetName != null && ViewContext != null)
                Target = ViewContext.FindName(TargetName);

            if (Target == null)
                return;

            Adapter = BindingManager.GetBindingAdapter(Target.GetType()) ?? BindingManager.GetDefaultBindingAdapter();
            SourcePropertyDescriptor = new BindingContextEvaluator(this);
            BindingState = BindingState.Attached;

            if (Adapter != null)
                Adapter.Attach(Target, this);

            UpdateTarget();
        }

        /// <summary>
        /// Gets the value of the binding path, converted and formatted for the target.
        /// </summary>
        public object GetEffectiveValue()
        {
            return SourcePropertyDescriptor != null ? SourcePropertyDescriptor.GetEffectiveValue(Property.Type) : null;
        }

        /// <summary>
        /// Gets the value of the binding path evaluated against the specified source, without listening to it.
        /// </summary>
        public object GetEffectiveValue(object source)
        {
            var binding = new BindingDescription(Binding.Path, source, BindingMode.OneTime)
            {
                Converter = Binding.Converter,
                ConverterCulture = Binding.ConverterCulture,
                ConverterParameter = Binding.ConverterParameter,
                StringFormat = Binding.StringFormat
            };

            return new BindingContext(Target, Property, binding).SourceEvaluator().GetEffectiveValue(Property.Type);
        }

        private BindingContextEvaluator SourceEvaluator()
        {
            return SourcePropertyDescriptor = new BindingContextEvaluator(this);
        }

        public void UpdateTarget()
        {
            if (BindingState != BindingState.Attached || isUpdatingSource)
                return;

            var value = GetEffectiveValue();

            if (Adapter != null)
                Adapter.SetValue(Target, Property, value);
            else
                ManagedPropertyBag.SetValue(Target, Property.Name, value);
        }

        public void UpdateSourceFromTarget()
        {
            if (BindingState != BindingState.Attached)
                return;

            UpdateSource(Adapter != null ? Adapter.GetValue(Target, Property) : ManagedPropertyBag.GetValue(Target, Property.Name));
        }

        public void UpdateSource(object value)
        {
            if (BindingState != BindingState.Attached)
                return;

            isUpdatingSource = true;

            try
            {
                SourcePropertyDescriptor.SetValue(value);
            }
            finally
            {
                isUpdatingSource = false;
            }
        }

        public virtual void OnSourcePropertyChanged(PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == SourcePropertyDescriptor.Property)
                UpdateTarget();
        }

        public void Dispose()
        {
            if (SourcePropertyDescriptor != null)
                SourcePropertyDescriptor.Detach();

            if (BindingState == BindingState.Attached && Adapter != null)
                Adapter.Detach(Target, this);

            BindingState = BindingState.Detached;
            BindingManager.Unregister(this);
        }
    }
}
