/*
 * Registers a binding adapter for each of the iOS calendar and map view types with the binding
 * manager.
 */
using UIKit;
using MapKit;

namespace Intersoft.Crosslight.UI.iOS
{
	public class ServiceInitializer : IServiceInitializer
	{
		public void InitializeServices(IApplicationHost host)
		{
			// Each call pairs a view type with the adapter type used to bind it.
			BindingManager.AddBindingAdapter<UICalendar, CalendarBindingAdapter>();
			BindingManager.AddBindingAdapter<MKMapView, MapBindingAdapter>();
		}
	}
}
