/*
 * Per-load context: url, cancellation source, string headers and caller-supplied user data, all
 * read-only.
 */
using System.Collections.Generic;
using System.Threading;

namespace Intersoft.Crosslight
{
    public interface IResourceLoaderContext
    {
        string Url { get; }

        CancellationTokenSource CancellationToken { get; }

        IDictionary<string, string> Headers { get; }

        object UserData { get; }
    }
}
