/*
 * A content presenter names its presentation and animation controller types, exposes its settings
 * and is initialized from a navigation parameter.
 */
using System;
using CoreAnimation;
using CoreGraphics;
using UIKit;

using Intersoft.Crosslight;

namespace Intersoft.Crosslight.iOS
{
    public interface IContentPresenter
    {
        Type PresentationControllerType { get; }
        Type AnimationControllerType { get; }

        IContentPresenterSettings Settings { get; }

        void Initialize(NavigationParameter parameter);
    }
}
