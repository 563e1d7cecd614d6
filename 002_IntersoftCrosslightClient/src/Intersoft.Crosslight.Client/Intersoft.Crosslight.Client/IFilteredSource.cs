/*
 * Filters by a query and a scope, and exposes the filtered items and an async-filter switch.
 */
using System.Collections;

namespace Intersoft.Crosslight
{
    public interface IFilteredSource
    {
        bool EnableAsyncFilter { get; set; }

        IEnumerable FilterItems { get; set; }

        void Filter(string query, string scope);
    }
}
