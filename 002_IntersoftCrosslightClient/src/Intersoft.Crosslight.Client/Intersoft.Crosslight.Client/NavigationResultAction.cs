namespace Intersoft.Crosslight
{
    public enum NavigationResultAction
    {
        Close,
        Cancel,
        Done
    }
}
