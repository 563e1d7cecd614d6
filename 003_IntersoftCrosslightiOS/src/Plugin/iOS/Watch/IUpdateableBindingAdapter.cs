/*
 * A binding adapter that can push a value back to its source.
 */
using UIKit;

namespace Intersoft.Crosslight.iOS.Watch
{
    public interface IUpdateableBindingAdapter
    {
        void UpdateSource (object sender, object value);
    }
}
