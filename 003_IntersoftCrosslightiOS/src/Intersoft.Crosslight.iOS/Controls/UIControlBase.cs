using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// Represents the base element for a dynamically created Control.
    /// </summary>
    public abstract class UIControlBase : UIControl, IComponent, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds only values passed to SetValue. A missing key means unset, which GetValue treats
        /// differently from a key set to the type's default.
        /// </summary>
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();

        /// <summary>
        /// Initializes a new instance of the <see cref="UIControlBase"/> class.
        /// </summary>
        public UIControlBase()
        {
            // Initialize is virtual and called here, so an override runs before the derived
            // class's constructor body and field setup has completed.
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIControlBase"/> class. 
        /// </summary>
        /// <param name="handle">A pointer to the Objective-C object.</param>
        public UIControlBase(IntPtr handle)
            : base(handle)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIControlBase"/> class. 
        /// </summary>
        /// <param name="t">A flag indicating that the C#/.NET object must not be wrapped around the Objective-C object. 
        /// The caller is expected to instantiate an object of the right kind.</param>
        public UIControlBase(NSObjectFlag t)
            : base(t)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIControlBase"/> class.
        /// </summary>
        /// <param name="frame">The frame.</param>
        public UIControlBase(CGRect frame)
            : base(frame)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIControlBase"/> class.
        /// </summary>
        /// <param name="coder">A <see cref="NSCoder"/> object.</param>
        public UIControlBase(NSCoder coder)
            : base(coder)
        {
            Initialize();
        }

        #region IComponent Implementation

        /// <summary>
        /// Occurs when the element is disposed.
        /// </summary>
        public event EventHandler Disposed;

        private bool isInitialized;

        /// <summary>
        /// Gets a value indicating whether this instance is initialized.
        /// </summary>
        /// <value><c>true</c> if initialized; otherwise, <c>false</c>.</value>
        public bool IsInitialized
        {
            get { return isInitialized; }
            protected set { isInitialized = value; }
        }

        private ISite site;

        /// <summary>
        /// Gets or sets the System.ComponentModel.ISite of the <see cref="IComponent"/>. 
        /// </summary>
        public ISite Site
        {
            get { return site; }
            set { site = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the component is in design mode.
        /// </summary>
        public bool IsDesign
        {
            // False whenever no Site is assigned.
            get { return Site != null && Site.DesignMode; }
        }

        #endregion

        #region Data Binding Properties

        /// <summary>
        /// Gets the value by the given property name.
        /// </summary>
        /// <typeparam name="T">The property type</typeparam>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>Value</returns>
        protected virtual T GetValue<T>(string propertyName)
        {
            // The cast unboxes the stored object. A stored value of another type throws
            // InvalidCastException, and a stored null read as a value type T throws
            // NullReferenceException.
            return data.ContainsKey(propertyName) ? (T)data[propertyName] : (T)GetDefaultTypeValue<T>();
        }

        /// <summary>
        /// Gets the value on the given property name. If value is not assigned it will apply the default value. In design it will use a value for design.
        /// </summary>
        /// <typeparam name="T">The property type</typeparam>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="designValueCallback">The value to use in design if it is different.</param>
        /// <returns>Value</returns>
        protected virtual T GetValue<T>(string propertyName, T defaultValue, Func<T, T> designValueCallback = null)
        {
            var value = GetValue<T>(propertyName);

            bool isContainsKey = data.ContainsKey(propertyName);
            var defaultValueObject = GetDefaultTypeValue<T>();

            // && binds tighter than ||, so defaultValue applies only when the key is absent. An
            // int property never set returns defaultValue, e.g. 5. After SetValue(name, 0) it
            // returns the stored 0, because the key now exists.
            if (!isContainsKey && (defaultValueObject != null && defaultValueObject.Equals(value) || value == null))
            {
                value = defaultValue;
            }

            if (IsDesign && designValueCallback != null)
            {
                // Runs after the default has been substituted, so the callback receives the
                // resolved value. It runs only while a Site reports design mode.
                value = designValueCallback(value);
            }

            return value;
        }

        /// <summary>
        /// Sets a value on the given property name.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">The value.</param>
        /// <param name="invalidateView">if set to <c>true</c> [invalidate view].</param>
        /// <param name="recreateView">if set to <c>true</c> [recreate view].</param>
        protected virtual void SetValue(string propertyName, object value, bool invalidateView = true, bool recreateView = false)
        {
            bool fireEvent = false;

            if (data.ContainsKey(propertyName))
            {
                var currentValue = data[propertyName];
                var newValue = value;

                // Both operands are typed as object, so this compares references. A value type
                // boxed afresh on each call counts as a change every time, as does a string with
                // equal text held in a different instance.
                if (currentValue != newValue)
                {
                    data[propertyName] = value;
                    fireEvent = true;
                }
            }
            else
            {
                // The first assignment always raises PropertyChanged, even when the value equals
                // the type's default.
                data.Add(propertyName, value);
                fireEvent = true;
            }

            if (fireEvent)
            {
                // Listeners are notified before the view is recreated or refreshed. They see the
                // new value in the store, but the old view state.
                OnPropertyChanged(propertyName);

                if (recreateView)
                {
                    // Reruns the same Initialize the constructors call, and InvalidateView still
                    // follows if requested.
                    Initialize();
                }

                if (invalidateView)
                {
                    InvalidateView();
                }
            }
        }

        /// <summary>
        /// Gets the default value for the type, i.e. default(T).
        /// </summary>
        /// <typeparam name="T">Type</typeparam>
        /// <returns>Value</returns>
        protected virtual object GetDefaultTypeValue<T>()
        {
            return default(T);
        }
        #endregion

        #region Initialization

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Initializes the element's view.
        /// </summary>
        protected virtual void InitializeView()
        {
        }

        /// <summary>
        /// Reinitialize element's view.
        /// </summary>
        public virtual void InvalidateView()
        {
            InitializeView();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Notifies this control that it is about to become the child of another view. 
        /// </summary>
        /// <param name="newsuper">A UIView object representing the new superview. If the control is being removed from its superview, this value is null.</param>
        public override void WillMoveToSuperview(UIView newsuper)
        {
            base.WillMoveToSuperview(newsuper);

            if (newsuper != null)
            {
                // Runs again on every move to a new superview and not on removal, so
                // InitializeView must cope with repeated calls.
                InitializeView();
            }
        }

        #region dispose

        /// <summary>
        /// Called deterministically or non-deterministically to deallocate class.
        /// </summary>
        /// <param name="disposing"> if set to <c>true</c> it deallocates managed and unmanaged code.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                // Disposed is raised only on explicit disposal, after the base has released the
                // native object.
                if (Disposed != null)
                {
                    Disposed(this, EventArgs.Empty);
                }
            }

            // Cleared on both the disposing and the finalizer paths. Afterwards every GetValue
            // falls back to defaults.
            data.Clear();
        }

        #endregion
        #endregion

        #region INotifyPropertyChanged Members

        private event PropertyChangedEventHandler onPropertyChanged;

        /// <summary>
        /// Occurs when a property value is changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler oldHandler = onPropertyChanged;
                PropertyChangedEventHandler newHandler;
                PropertyChangedEventHandler v;

                do
                {
                    v = oldHandler;
                    newHandler = (PropertyChangedEventHandler)Delegate.Combine(v, value);
                    // Delegates are immutable, so the combined handler is swapped in only if no
                    // other thread changed the field since it was read. Otherwise the loop retries
                    // with the newer value.
                    oldHandler = Interlocked.CompareExchange(ref onPropertyChanged, newHandler, v);
                } while (oldHandler != v);
            }
            remove
            {
                PropertyChangedEventHandler oldHandler = onPropertyChanged;
                PropertyChangedEventHandler newHandler;
                PropertyChangedEventHandler v;

                do
                {
                    v = oldHandler;
                    // Same compare-and-swap retry as add. Removing a handler that is not
                    // subscribed leaves the chain unchanged.
                    newHandler = (PropertyChangedEventHandler)Delegate.Remove(v, value);
                    oldHandler = Interlocked.CompareExchange(ref onPropertyChanged, newHandler, v);
                } while (oldHandler != v);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:PropertyChanged" /> event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Reading into a local keeps a concurrent unsubscribe between the null check and the
            // call from invoking null.
            PropertyChangedEventHandler eventHandler = onPropertyChanged;

            if (eventHandler != null)
            {
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
