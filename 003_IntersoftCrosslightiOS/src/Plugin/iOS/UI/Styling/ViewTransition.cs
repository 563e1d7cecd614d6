/*
 * An asynchronous view transition animates within a transition context, reports its duration for
 * that context and invokes a callback with a view controller on completion. The enums name the
 * transition kind and the animation mode.
 */
using System;
using System.Threading.Tasks;

using CoreAnimation;
using CoreGraphics;
using CoreImage;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public interface IViewTransition
    {
        Task AnimateTransitionAsync(TransitionContext context);

        Action<UIViewController> TransitionCompleted { get; set; }

        double GetTransitionDuration(TransitionContext context);
    }

    public enum TransitionKind
    {
        Modal,
        Push,
        Popover
    }

    public enum ViewTransitionMode
    {
        None,
        Fade,
        Slide
    }
}
