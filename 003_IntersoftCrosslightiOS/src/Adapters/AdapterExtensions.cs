/*
 * Gives every IBindingAdapter an UpdateSource extension method whose body performs no action.
 */
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public static class AdapterExtensions
    {
        public static void UpdateSource(this IBindingAdapter adapter)
        {
        }
    }
}
