/*
 * Each property a map view exposes is declared once, registered by name and value type. They cover
 * the bound marker items and the description of their members, the navigation target and command
 * for a marker's callout, the command that creates a marker, the camera, the directions request,
 * and the routes it produced along with the one selected.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;

namespace Intersoft.Crosslight.UI.Core
{
    /// <summary>
    /// The bindable properties of a map view.
    /// </summary>
    public static class MapProperties
    {
        public static readonly BindableProperty MarkersProperty = BindableProperty.Register("Markers", typeof(IEnumerable));

        /// <summary>
        /// The member paths in this value are read from each item bound to Markers.
        /// </summary>
        public static readonly BindableProperty MarkerBindingDescriptionProperty = BindableProperty.Register("MarkerBindingDescription", typeof(MarkerBindingDescription));

        public static readonly BindableProperty MarkerNavigationTargetProperty = BindableProperty.Register("MarkerNavigationTarget", typeof(NavigationTarget));

        public static readonly BindableProperty MarkerNavigateCommandProperty = BindableProperty.Register("MarkerNavigateCommand", typeof(ICommand));

        public static readonly BindableProperty CreateMarkerCommandProperty = BindableProperty.Register("CreateMarkerCommand", typeof(ICommand));

        public static readonly BindableProperty CameraSettingsProperty = BindableProperty.Register("CameraSettings", typeof(CameraSettings));

        public static readonly BindableProperty DirectionsMetadataProperty = BindableProperty.Register("DirectionsMetadata", typeof(DirectionsMetadata));

        /// <summary>
        /// Routes is typed as IEnumerable&lt;Route&gt; rather than the untyped IEnumerable used by
        /// Markers.
        /// </summary>
        public static readonly BindableProperty RoutesProperty = BindableProperty.Register("Routes", typeof(IEnumerable<Route>));

        public static readonly BindableProperty SelectedRouteProperty = BindableProperty.Register("SelectedRoute", typeof(Route));
    }
}
