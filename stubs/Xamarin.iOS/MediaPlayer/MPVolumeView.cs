// Stand-in for Apple's MediaPlayer volume slider view (MPVolumeView).
using UIKit;

namespace MediaPlayer
{
    public class MPVolumeView : UIView
    {
    }
}
