// Stand-in for Apple's AVFoundation audio player (AVAudioPlayer): there is no speaker, so a sound file that exists
// plays at once and reports that it finished on the main-thread queue.
using System;
using Foundation;

namespace AVFoundation
{
    public class AVStatusEventArgs : EventArgs
    {
        public AVStatusEventArgs(bool status) { Status = status; }

        public bool Status { get; private set; }
    }

    public class AVAudioPlayer : NSObject
    {
        private AVAudioPlayer(NSUrl url) { Url = url; }

        public NSUrl Url { get; private set; }
        public bool Playing { get; private set; }

        /// <summary>
        /// The sound files played, oldest first.
        /// </summary>
        public static System.Collections.Generic.List<NSUrl> PlayedUrls { get; } = new System.Collections.Generic.List<NSUrl>();

        public event EventHandler<AVStatusEventArgs> FinishedPlaying;

        public static AVAudioPlayer FromUrl(NSUrl url) { return url != null && System.IO.File.Exists(url.Path) ? new AVAudioPlayer(url) : null; }

        public bool Play()
        {
            Playing = true;
            PlayedUrls.Add(Url);
            // Finishes on the next main-queue turn; iOS waits for the sound to end.
            MainThread.BeginInvoke(() =>
            {
                Playing = false;
                FinishedPlaying?.Invoke(this, new AVStatusEventArgs(true));
            });
            return true;
        }
    }
}
