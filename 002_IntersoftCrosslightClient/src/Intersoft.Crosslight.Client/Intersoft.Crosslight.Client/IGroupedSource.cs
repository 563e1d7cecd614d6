/*
 * Lets a list source expose its groups as a settable sequence, with separate calls to rebuild the
 * groups and their view.
 */
using System.Collections;

namespace Intersoft.Crosslight
{
    public interface IGroupedSource
    {
        IEnumerable GroupItems { get; set; }

        void RefreshGroupItems();

        void RefreshGroupView();
    }
}
