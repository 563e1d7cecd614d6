using System;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// Specifies how the related class should be navigated to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class NavigationSettingsAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the navigation mode.
        /// </summary>
        public NavigationMode Mode { get; set; }

        /// <summary>
        /// Gets or sets the transition style used for modal navigation.
        /// </summary>
        public ModalTransitionStyle ModalTransitionStyle { get; set; }

        /// <summary>
        /// Gets or sets the presentation style used for modal navigation.
        /// </summary>
        public ModalPresentationStyle ModalPresentationStyle { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a navigation context should be ensured.
        /// </summary>
        public bool EnsureNavigationContext { get; set; }
    }
}
