/*
 * Plays one local sound file at a time through a single AVAudioPlayer, and opens music, video or
 * YouTube content by handing URLs to the shared application.
 */
using System;

using AVFoundation;
using Foundation;
using UIKit;
using Intersoft.Crosslight.Mobile;

namespace Intersoft.Crosslight.iOS.MobileServices
{
	public class MediaService : IOSMobileComponentServiceBase, IMediaService
	{
		private AVAudioPlayer soundPlayer;

		public override bool IsSupported()
		{
			return true;
		}

        public void PlaySound(string soundFile)
		{
			// While a sound is playing, new requests return silently; the field is cleared only
			// when playback finishes.
			if (soundPlayer != null)
				return;

			soundPlayer = AVAudioPlayer.FromUrl(NSUrl.FromFilename(soundFile));
			if (soundPlayer == null)
				return;
			soundPlayer.FinishedPlaying += delegate { soundPlayer = null; };

			soundPlayer.Play();
		}

		public void OpenMusicApp()
		{
			UIApplication.SharedApplication.OpenUrl(NSUrl.FromString("music:"));
		}

		public void OpenVideoApp()
		{
			UIApplication.SharedApplication.OpenUrl(NSUrl.FromString("videos:"));
		}

		public void OpenYouTube(string videoId)
		{
			// Input without "youtube" in any letter case is treated as a bare video id and
			// appended to a watch URL; otherwise it is opened as given.
			string url = (!videoId.ToLowerInvariant().Contains("youtube")) ? 
				"http://www.youtube.com/watch?v=" + videoId : videoId;
			UIApplication.SharedApplication.OpenUrl(NSUrl.FromString(url));
		}
    }
}
