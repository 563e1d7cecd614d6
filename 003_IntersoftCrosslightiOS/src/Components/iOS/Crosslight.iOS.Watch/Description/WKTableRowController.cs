using Foundation;
using WatchKit;

namespace Intersoft.Crosslight.iOS.Watch
{
    public class WKTableRowController : NSObject
    {
        public WKTableRowController()
        {
        }
    }
}
