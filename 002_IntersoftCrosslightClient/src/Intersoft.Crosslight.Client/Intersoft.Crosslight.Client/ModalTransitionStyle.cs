namespace Intersoft.Crosslight
{
    public enum ModalTransitionStyle
    {
        Default,
        Slide,
        Flip,
        Fade,
        Curl
    }
}
