/*
 * Disposable component with a support check and an initialize step.
 */
using System;

namespace Intersoft.Crosslight.Mobile
{
    public interface IMobileComponent : IDisposable
    {
        bool IsSupported();

        void Initialize();
    }
}
