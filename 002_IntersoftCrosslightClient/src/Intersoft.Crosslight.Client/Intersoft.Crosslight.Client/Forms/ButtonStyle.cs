/*
 * Lists button styles; Default is an alias of Simple, value 0.
 */
namespace Intersoft.Crosslight.Forms
{
    public enum ButtonStyle
    {
        Simple,
        Image,
        Button,
        Default = Simple
    }
}
