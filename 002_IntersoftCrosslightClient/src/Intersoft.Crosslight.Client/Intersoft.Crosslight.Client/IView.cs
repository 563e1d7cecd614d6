/*
 * View contract: service access, disposal, view context lookup, float height, size invalidation,
 * and visibility and enabled notifications.
 */
using System;

namespace Intersoft.Crosslight
{
    public interface IView : IServiceAccessor, IDisposable
    {
        IViewContext GetViewContext();

        float GetHeight();

        void InvalidateSize(bool isInitializing);

        void VisibilityChanged(bool isVisible);

        void EnabledChanged(bool isEnabled);
    }
}
