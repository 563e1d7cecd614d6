/*
 * Identifies a cache session by a persistence id and a Guid, and carries its settings.
 */
using System;

namespace Intersoft.Crosslight
{
    public interface IResourceCacheSession
    {
        string PersistenceId { get; }

        Guid SessionId { get; }

        IResourceCacheSettings Settings { get; }
    }
}
