/*
 * A view model that adds only one untyped property to its base.
 */
namespace Intersoft.Crosslight.ViewModels {
    public class EmptyViewModel : ViewModelBase {
        
        private object myProperty;
        
        public object MyProperty {
            get {
                return this.myProperty;
            }
            // Stores the value without raising a property-change notification.
            set {
                this.myProperty = value;
            }
        }
    }
}
