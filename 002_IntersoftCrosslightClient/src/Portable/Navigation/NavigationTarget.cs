using System;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// Identifies the target of a navigation: the view model type, the optional name the target view
    /// is registered with, and the navigation parameter.
    /// </summary>
    public class NavigationTarget
    {
        private NavigationParameter parameter;

        public NavigationTarget()
        {
        }

        public NavigationTarget(Type type)
        {
            this.Type = type;
        }

        public NavigationTarget(Type type, string name)
            : this(type)
        {
            this.Name = name;
        }

        public NavigationTarget(Type type, NavigationParameter parameter)
            : this(type)
        {
            this.parameter = parameter;
        }

        public NavigationTarget(Type type, string name, NavigationParameter parameter)
            : this(type, name)
        {
            this.parameter = parameter;
        }

        /// <summary>
        /// Gets or sets the view model type of the target.
        /// </summary>
        public Type Type { get; set; }

        /// <summary>
        /// Gets or sets the identifier that the target view is registered with (<see cref="RegisterNavigationAttribute"/>).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the navigation identifier; the same value as <see cref="Name"/>.
        /// </summary>
        public string NavigationIdentifier
        {
            get { return Name; }
            set { Name = value; }
        }

        /// <summary>
        /// Gets or sets the navigation parameter, created on first use.
        /// </summary>
        public NavigationParameter Parameter
        {
            get { return parameter ?? (parameter = new NavigationParameter()); }
            set { parameter = value; }
        }

        public NavigationTarget Clone()
        {
            var clone = (NavigationTarget)MemberwiseClone();
            clone.parameter = parameter != null ? parameter.Clone() : null;
            return clone;
        }
    }

    public static class NavigationTargetExtensions
    {
        /// <summary>
        /// Finds the view type registered for the navigation target.
        /// </summary>
        public static Type FindViewContextType(this NavigationTarget target, Type excludedType = null, bool ignoreDeviceKind = false)
        {
            return ApplicationManager.FindViewContextType(target, excludedType, ignoreDeviceKind);
        }
    }
}
