/*
 * Lists navigation modes; Forward aliases Push (0), and New takes 2, after Modal.
 */
namespace Intersoft.Crosslight
{
    public enum NavigationMode
    {
        Push,
        Modal,
        Forward = Push,
        New = Modal + 1
    }
}
