using System;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// Registers a view under a navigation identifier, optionally for one kind of device only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class RegisterNavigationAttribute : Attribute
    {
        private DeviceKind? deviceKind;

        public RegisterNavigationAttribute()
        {
        }

        public RegisterNavigationAttribute(string identifier)
        {
            this.Identifier = identifier;
        }

        public RegisterNavigationAttribute(DeviceKind deviceKind)
        {
            this.deviceKind = deviceKind;
        }

        public RegisterNavigationAttribute(string identifier, DeviceKind deviceKind)
            : this(identifier)
        {
            this.deviceKind = deviceKind;
        }

        public string Identifier { get; set; }

        public DeviceKind? DeviceKind
        {
            get { return deviceKind; }
        }

        /// <summary>
        /// Gets or sets whether the view is the root view of its navigation stack.
        /// </summary>
        public bool IsRootView { get; set; }
    }
}
