/*
 * A keyboard responder wraps a UIResponder, reports a preferred height for each orientation and
 * signals height changes through a callback.
 */
using System;
using CoreGraphics;
using UIKit;
using Foundation;

namespace Intersoft.Crosslight.iOS
{
    public interface IKeyboardResponder
    {
        UIResponder Responder { get; }

        bool IsActiveResponder { get; set; }

        float GetPreferredHeight(UIInterfaceOrientation orientation);
        void InvalidateLayout();

        Action<float> HeightChanged { get; set; }
    }
}
