/*
 * Declares a single callback signalling that a popover was dismissed.
 */
namespace Intersoft.Crosslight.iOS
{
    public interface IPopoverNotification
    {
        void PopoverDismissed();
    }
}
