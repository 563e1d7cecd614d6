using WatchKit;

namespace Intersoft.Crosslight.iOS.Watch
{
    public static class WKInterfaceObjectExtensions
    {
        /// <summary>
        /// Hands the interface object its owning controller and marks it initialized, so that its adapter sets it up.
        /// </summary>
        public static void Initialize(this WKInterfaceObject obj, WKInterfaceController owner)
        {
            obj.SetPropertyValue(WKProperties.OwnerProperty, owner);
            obj.SetPropertyValue(BindableProperties.IsComponentInitializedProperty, true);
        }
    }
}
