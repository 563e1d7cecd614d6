/*
 * Maps types to item binding adapters; the property has no setter, but entries can still be added
 * to the dictionary.
 */
using System;
using System.Collections.Generic;

namespace Intersoft.Crosslight
{
    public interface ISupportItemBinding
    {
        Dictionary<Type, IItemBindingAdapter> ItemBindingAdapters { get; }
    }
}
