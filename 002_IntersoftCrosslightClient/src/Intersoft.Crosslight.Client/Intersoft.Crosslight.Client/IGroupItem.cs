/*
 * Describes one group of a grouped list as a title and an untyped list of its items.
 */
using System.Collections;

namespace Intersoft.Crosslight
{
    public interface IGroupItem
    {
        string Title { get; }

        IList Items { get; }
    }
}
