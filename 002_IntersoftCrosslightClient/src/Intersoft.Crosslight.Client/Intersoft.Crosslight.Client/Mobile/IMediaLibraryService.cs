/*
 * Shows a media library picker with the given settings and returns its result through a callback.
 */
using System;

namespace Intersoft.Crosslight.Mobile
{
    public interface IMediaLibraryService : IMobileComponentService
    {
        void ShowPicker(MediaLibrarySettings settings, Action<MediaPickerResult> resultCallback);
    }
}
