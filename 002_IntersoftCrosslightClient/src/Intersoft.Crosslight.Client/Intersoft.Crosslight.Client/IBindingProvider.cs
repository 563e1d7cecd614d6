/*
 * Supplies binding definitions as an enumerable sequence.
 */
using System.Collections.Generic;

namespace Intersoft.Crosslight
{
    public interface IBindingProvider
    {
        IEnumerable<BindingDefinition> GetBindings();
    }
}
