/*
 * Popup close reasons: Dismissed (0) and UserInitiate (1).
 */
namespace Intersoft.Crosslight
{
    public enum PopupCloseAction
    {
        Dismissed,
        UserInitiate
    }
}
