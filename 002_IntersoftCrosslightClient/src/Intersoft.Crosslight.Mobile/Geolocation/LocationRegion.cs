/*
 * Describes a named circular region as a bindable model: a center coordinate, a radius and a name,
 * each of whose setters stores the new value and raises PropertyChanged with that property's name
 * only when the value differs from the current one.
 */
namespace Intersoft.Crosslight.Mobile
{
        public class LocationRegion : FrameworkModel
        {
                private LocationCoordinate center;
                public LocationCoordinate Center
                {
			get
			{
				return this.center;
			}
			set
			{
				// LocationCoordinate defines no equality of its own, so this is a reference
				// comparison: a new instance with equal latitude and longitude still counts as a
				// change.
				if (this.center != value)
				{
					this.center = value;
					OnPropertyChanged("Center");
				}
			}
                }

                private double radius;
                public double Radius
                {
			get
			{
				return this.radius;
			}
			set
			{
				// Exact double comparison: setting 100.0 again raises nothing, but 100.0 to
				// 100.0000001 raises Radius, and NaN never equals itself, so assigning NaN raises
				// every time.
				if (this.radius != value)
				{
					this.radius = value;
					OnPropertyChanged("Radius");
				}
			}
                }

                private string name;
                public string Name
                {
                        get
                        {
                                return this.name;
                        }
                        set
                        {
                                if (this.name != value)
                                {
                                        this.name = value;
                                        OnPropertyChanged("Name");
                                }
                        }
                }
	}
}
