/*
 * Exposes a read-only DelegateCommand for going back.
 */
using Intersoft.Crosslight.Input;

namespace Intersoft.Crosslight
{
    public interface ISupportBackNavigation
    {
        DelegateCommand GoBackCommand { get; }
    }
}
