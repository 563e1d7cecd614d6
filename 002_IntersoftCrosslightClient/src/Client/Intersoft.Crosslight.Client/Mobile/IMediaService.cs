/*
 * Declares media actions for a mobile component service: play a sound file, or open music, video
 * or YouTube.
 */
namespace Intersoft.Crosslight.Mobile
{
    public interface IMediaService : IMobileComponentService
    {
        void PlaySound(string soundFile);

        void OpenMusicApp();

        void OpenVideoApp();

        void OpenYouTube(string videoId);
    }
}
