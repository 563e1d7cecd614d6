namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// A view controller that hosts the view controllers of other view models (drawer, master-detail).
    /// </summary>
    public interface IContainerViewController
    {
    }
}
