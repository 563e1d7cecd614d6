namespace Intersoft.Crosslight.Forms
{
    public enum ButtonStyle
    {
        Simple,
        Image,
        Default = Simple,
        Button
    }
}
