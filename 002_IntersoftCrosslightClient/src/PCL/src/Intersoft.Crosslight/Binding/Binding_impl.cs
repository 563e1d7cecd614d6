/*
 * Resolves a binding's dotted property path against its resolved source, caches the final value
 * and keeps change subscriptions along the chain. RefreshPropertyPath builds one PropertyPathItem
 * per segment, where each step's Value becomes the next step's Source, and stores the last value
 * as EffectiveValue. Intermediate sources raise ParentPropertyChanged, which rebuilds the whole
 * chain and pushes to the target. The final source raises SourcePropertyChanged, which re-reads
 * only the cached value and forwards the event to the context. Reads go through GetEffectiveValue
 * and writes through SetValue, both aimed at the final segment, while Detach unsubscribes and
 * empties the chain.
 */
using ac = Intersoft.Crosslight.Mobile.ObjectInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.Globalization;

namespace Intersoft.Crosslight
{
    internal class BindingContextEvaluator
    {
        /// <summary>
        /// One resolved segment of the path: Source is the object the segment is read from, and
        /// Value is what was read, which becomes the next segment's Source.
        /// </summary>
        internal class PropertyPathItem
        {
            string _Name;
			internal string Name
			{
				get { return _Name; }
				set { _Name = value; }
			}

            ac _PropertyInfo;
			internal ac PropertyInfo
			{
				get { return _PropertyInfo; }
				set { _PropertyInfo = value; }
			}

            object _Source;
			internal object Source
			{
				get { return _Source; }
				set { _Source = value; }
			}

			object _Value;
			internal object Value
			{
				get { return _Value; }
				set { _Value = value; }
			}
        }

        /// <summary>
        /// Owning context, which supplies the Binding (path, mode, source, converter) and receives
        /// target updates and forwarded change events.
        /// </summary>
        BindingContext _context;

        List<PropertyPathItem> _PropertyPathSteps;
        internal List<PropertyPathItem> PropertyPathSteps
        {
			get { return _PropertyPathSteps; }
			set { _PropertyPathSteps = value; }
        }

        /// <summary>
        /// True for an empty chain (no resolved source) and for the single-step paths "", "." or
        /// "Name"; EffectiveSource then uses the binding's ResolvedSource instead of a step.
        /// </summary>
        internal bool IsDirectSource { get { return PropertyPathSteps.Count <= 1; } }

        /// <summary>
        /// Cached value of the final segment, or null when any segment along the way read null; set
        /// by RefreshPropertyPath and InvalidateEffectiveValue.
        /// </summary>
        object effectiveValue;
        private object EffectiveValue
        {
            get { return effectiveValue; }
            set { effectiveValue = value; }
        }

        bool isAttached;
        private bool IsAttached
        {
			get { return isAttached; }
			set { isAttached = value; }
        }
        
        internal BindingContextEvaluator(BindingContext context)
        {
            this._context = context;

            RefreshPropertyPath();
        }

        /// <summary>
        /// Only OneTime skips subscriptions; every other mode subscribes and so requires
        /// INotifyPropertyChanged sources.
        /// </summary>
        internal bool ListenToChanges 
		{ 
			get 
			{ 
				return !(_context.Binding.Mode == BindingMode.OneTime); 
			} 
		}

        /// <summary>
        /// Null when the chain is empty or when the path is "" or ".", since those steps never get
        /// a PropertyInfo; GetEffectiveValue then returns the raw value unconverted.
        /// </summary>
        internal ac PropertyInfo
        {
            get
            {
                if (PropertyPathSteps.Count > 0)
                    return PropertyPathSteps.Last().PropertyInfo;
				else return null;
            }
        }

        internal object EffectiveSource
        {
            get 
            {
                if (IsDirectSource)
                    return _context.Binding.ResolvedSource;
                else
                    return PropertyPathSteps.Last().Source;
            }
        }

        internal string Property
        {
            get
            {
                if(PropertyInfo != null)
					return PropertyInfo.Name;
				else return string.Empty;
            }            
        }

        internal object GetRawValue()
        {          
            if (!IsAttached)
                RefreshPropertyPath();                

            return EffectiveValue;
        }

        /// <summary>
        /// The conversion target defaults to the final property's type. For path "Order.Total", the
        /// cached Total value goes to Binding.GetValue together with Total's declared type.
        /// </summary>
        internal object GetEffectiveValue(Type targetType = null)
        {          
            Logger.CaptureTime();
            if (!IsAttached)
			{
				RefreshPropertyPath();
			}
			Logger.LogPerf(this, String.Format("RefreshPropertyPath '{0}'", _context.Binding.Path));

			if (PropertyInfo == null)
			{
				Logger.CaptureTime();
				var raw = GetRawValue();
				Logger.LogPerf(this, String.Format("GetRawValue '{0}'", _context.Binding.Path));
				return raw;
			}
			
			Logger.CaptureTime();
            var o = _context.Binding.GetValue(GetRawValue(), targetType == null ? PropertyInfo.PropertyType : targetType);
			Logger.LogPerf(this, String.Format("Binding.GetValue '{0}'", PropertyInfo.Name));
            
			return o;
        }

        /// <summary>
        /// Re-reads only the final segment from its already known Source, so intermediate objects
        /// are not walked again. The do/while(false) only provides break as an early exit.
        /// </summary>
        internal void InvalidateEffectiveValue()
        {
            var step = PropertyPathSteps.Last();

            do
            {
                if (step.Name == ".")
                {
                    EffectiveValue = _context.Binding.ResolvedSource;
                    break;
                }

                if (string.IsNullOrEmpty(step.Name))
                {
                    EffectiveValue = _context.Binding.ResolvedSource;
                    break;
                }

                if (step.PropertyInfo != null)
                {
                    EffectiveValue = BindingManager.GetValue(step.Source, step.PropertyInfo.Name);
                }
                else
                {
                    EffectiveValue = null;
                }
            }
            while (false);
        }

        /// <summary>
        /// Writes to the final segment. A BindingManager accessor registered for the source and
        /// property takes precedence; otherwise the reflected property is used. Null or assignable
        /// values pass through, and anything else goes through GetConvertedValue first.
        /// </summary>
        internal void SetValue(object newValue)
        {
            var pi = PropertyInfo;

            if (pi != null)
            {
                if (BindingManager.HasPropertyAccessor(EffectiveSource, Property))
                {
                    if (newValue == null || PropertyInfo.PropertyType.IsAssignableFrom(newValue.GetType()))
                    {
                        BindingManager.SetValue(EffectiveSource, Property, newValue);
                    }
                    else
                    {
                        BindingManager.SetValue(EffectiveSource, Property, GetConvertedValue(newValue, PropertyInfo.PropertyType));
                    }
                }
                else
                {
                    // Fallback when no accessor is registered: writes through the reflected
                    // property held by the path item.
                    var prop = PropertyInfo.PropertyInfo;

                    if (prop != null)
                    {
                        if (newValue == null || prop.PropertyType.IsAssignableFrom(newValue.GetType()))
                        {
                            prop.SetValue(EffectiveSource, newValue, null);
                        }
                        else
                        {
                            prop.SetValue(EffectiveSource, GetConvertedValue(newValue, prop.PropertyType), null);
                        }
                    }
                }
            }                        
        }

        /// <summary>
        /// Without a converter, the invariant culture is used so that text such as "1.5" parses the
        /// same under every locale.
        /// </summary>
        internal object GetConvertedValue(object value, Type propertyType)
        {
            if (_context.Binding.Converter == null)
            {
                try
                {
                    return Convert.ChangeType(value, propertyType, CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    // Convert.ChangeType cannot target Nullable<T>, so such types land here. "" or
                    // null to int? yields null, and "5" to int? is converted to the underlying
                    // int, giving 5. Failures for any other type are rethrown.
                    if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        if (value == null || value.ToString() == string.Empty)
                            return null;
                        
                        return Convert.ChangeType(value, Nullable.GetUnderlyingType(propertyType), CultureInfo.InvariantCulture); 
                    }

                    throw ex;
                }
            }                        

            // When a converter is set, conversion is left entirely to the binding.
            return _context.Binding.GetConvertedValue(value, propertyType);          
        }

        /// <summary>
        /// Non-final sources only carry ParentPropertyChanged. The final source may carry either
        /// handler, so both are removed there.
        /// </summary>
        internal void Detach()
        {
            foreach (var itm in PropertyPathSteps)
            {
                var inpc = itm.Source as INotifyPropertyChanged;

                if (inpc != null)
                {
                    if (itm != PropertyPathSteps.Last())
                    {
                        inpc.PropertyChanged -= ParentPropertyChanged;
                    }
                }
            }

            if (PropertyPathSteps.Count > 0)
            {
                var inpc = PropertyPathSteps.Last().Source as INotifyPropertyChanged;

                if (inpc != null)
                {
                    inpc.PropertyChanged -= SourcePropertyChanged;
                    inpc.PropertyChanged -= ParentPropertyChanged;
                }
            }

            PropertyPathSteps.Clear();
        }

        /// <summary>
        /// Builds the chain on first availability, then always pushes the current value to the
        /// target.
        /// </summary>
        internal void OnSourceObjectAvailable()
        {
            if (!IsAttached)
                RefreshPropertyPath();

            _context.UpdateTarget();
        }

        /// <summary>
        /// Rebuilds from the root each time, dropping any earlier subscriptions first. With no
        /// resolved source the chain stays empty and IsAttached is left unchanged.
        /// </summary>
        private void RefreshPropertyPath()
        {
            var path = _context.Binding.Path;

            if (IsAttached)
            {
                Detach();
            }
            else if (PropertyPathSteps == null)
            {
                PropertyPathSteps = new List<PropertyPathItem>();
            }

            if (_context.Binding.ResolvedSource == null)
            {
                return;
            }

            // The whole source is the value, so only SourcePropertyChanged is hooked and no
            // PropertyInfo is set.
            if (string.IsNullOrEmpty(path) || path == ".")
            {
                var pathItem = new PropertyPathItem();
                pathItem.Name = path;
                pathItem.Source = _context.Binding.ResolvedSource;
                pathItem.Value = pathItem.Source;

                PropertyPathSteps.Add(pathItem);

                EffectiveValue = pathItem.Value;

                if (ListenToChanges)
                {
                    var inpc = pathItem.Value as INotifyPropertyChanged;
                    if (inpc != null)
                        inpc.PropertyChanged += SourcePropertyChanged;
                }

                IsAttached = true;

                return;
            }

            string[] pathItems = null;

            if (path.IndexOf('.') == -1)
            {
                pathItems = new string[1];
                pathItems[0] = path;
            }
            else
            {
                // Empty segments are dropped, so "A..B" resolves like "A.B".
                pathItems = path.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            }

            object source = _context.Binding.ResolvedSource;
            int pathIndex = 0;
            PropertyPathItem pathItem2 = null;

            foreach (var itm in pathItems)
            {
                pathItem2 = new PropertyPathItem();
                pathItem2.Name = itm;

                pathItem2.Source = source;
                
				// Type information comes from a registered accessor when one exists, otherwise
				// from reflection on the source.
				if (BindingManager.HasPropertyAccessor(source, itm))
                {
                    pathItem2.PropertyInfo = new ac(itm, BindingManager.GetType(source, itm));
                }
                else
                {
                    pathItem2.PropertyInfo = new ac(source.GetProperty(itm));
                }
                
				pathItem2.Value = BindingManager.GetValue(source, itm);                

                if (ListenToChanges)
                {
                    var inpc = source as INotifyPropertyChanged;

                    if (inpc != null)
                    {
                        // Segments named differently from the final segment get
                        // ParentPropertyChanged, so a change there rebuilds everything downstream.
                        // The final segment gets SourcePropertyChanged.
                        if (itm != pathItems[pathItems.Length - 1])
                        {
                            inpc.PropertyChanged += ParentPropertyChanged;
                        }
                        else
                        {
                            inpc.PropertyChanged += SourcePropertyChanged;
                        }
                    }
                    else
                    {
                        // Thrown for the first non-notifying source on any non-OneTime binding,
                        // before that step is added to the chain.
                        throw new InvalidOperationException("Source object must implement INotifyPropertyChanged to support OneWay or TwoWay binding mode.");
                    }
                }

                PropertyPathSteps.Add(pathItem2);

                source = pathItem2.Value;
                pathIndex++;

                // A null intermediate value ends the walk. For "Customer.Address.City" with a null
                // Address, only two steps exist and EffectiveValue is null until a parent change
                // rebuilds the chain.
                if (source == null)
                    break;
            }

            EffectiveValue = source;         

            IsAttached = true;
        }

        /// <summary>
        /// The event is forwarded even for unrelated property names; only a change to the bound
        /// property refreshes the cache.
        /// </summary>
        void SourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Property)
            {
                InvalidateEffectiveValue();
            }

            _context.OnSourcePropertyChanged(e);
        }

        /// <summary>
        /// An empty property name means every property changed, so the chain is rebuilt regardless
        /// of sender. Otherwise a rebuild happens only when the changed property is the one this
        /// step reads from the sender.
        /// </summary>
        void ParentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var it = PropertyPathSteps.FirstOrDefault(o => o.Source == sender);

            if (e.PropertyName == "")
            {
                RefreshPropertyPath();

                _context.UpdateTarget();
            }
            else if (it != null && it.PropertyInfo != null)
            {
                if (it.PropertyInfo.Name == e.PropertyName)
                {
                    RefreshPropertyPath();

                    _context.UpdateTarget();
                }
            }
        }        
    }
}
