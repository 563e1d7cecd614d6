namespace Intersoft.Crosslight.Forms
{
    public enum LayoutAlignment
    {
        Auto,
        Left,
        Right
    }
}
