/*
 * A drawer view model with left, center and right child view models; Open takes a DrawerSide, and
 * Close takes no argument.
 */
namespace Intersoft.Crosslight
{
    public interface IDrawerViewModel : IViewModel
    {
        IViewModel LeftViewModel { get; set; }

        IViewModel CenterViewModel { get; set; }

        IViewModel RightViewModel { get; set; }

        bool IsOpen { get; }

        DrawerSide OpenedDrawer { get; }

        void Open(DrawerSide side);

        void Close();
    }
}
