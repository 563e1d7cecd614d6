/*
 * Result actions; OK aliases Done (2), so Back continues at 3 and Completed at 4.
 */
namespace Intersoft.Crosslight
{
    public enum NavigationResultAction
    {
        Close,
        Cancel,
        Done,
        OK = Done,
        Back,
        Completed
    }
}
