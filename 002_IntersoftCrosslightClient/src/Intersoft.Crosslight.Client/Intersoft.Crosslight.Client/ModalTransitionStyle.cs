/*
 * Transition styles numbered 0 to 5; FlipHorizontal, CrossDissolve and SlideAlong alias Flip (2),
 * Fade (3) and Slide (1).
 */
namespace Intersoft.Crosslight
{
    public enum ModalTransitionStyle
    {
        Default,
        Slide,
        Flip,
        Fade,
        Curl,
        DefaultPage,
        FlipHorizontal = Flip,
        CrossDissolve = Fade,
        SlideAlong = Slide
    }
}
