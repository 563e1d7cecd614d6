/*
 * Watch table row whose two label outlets are found by name through reflection when rows are
 * filled.
 */
using Foundation;
using WatchKit;

namespace Intersoft.Crosslight.iOS.Watch
{
    public class WKTableRowController : NSObject
    {
        public WKTableRowController()
        {
        }

        [Outlet]
        public WKInterfaceLabel TextLabel { get; set; }

        [Outlet]
        public WKInterfaceLabel DetailTextLabel { get; set; }
    }
}
