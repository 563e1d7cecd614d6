/*
 * Captures with the camera by mode or by full settings; the MediaPickerResult arrives through a
 * callback rather than as a return value.
 */
using System;

namespace Intersoft.Crosslight.Mobile
{
    public interface ICameraService : IMobileComponentService
    {
        void Capture(CameraCaptureMode mode, Action<MediaPickerResult> resultCallback);

        void Capture(CameraCaptureSettings settings, Action<MediaPickerResult> resultCallback);
    }
}
