/*
 * Callbacks for one resource load: started, progress, completed with the bytes, failed with an
 * exception, or canceled with a reason string.
 */
using System;

namespace Intersoft.Crosslight
{
    public interface IResourceLoaderDelegate
    {
        void Started(IResourceLoaderContext context);

        void Progress(IResourceLoaderContext context, IResourceLoaderProgress progress);

        void Completed(IResourceLoaderContext context, byte[] resultData);

        void Failed(IResourceLoaderContext context, Exception error);

        void Canceled(IResourceLoaderContext context, string reason);
    }
}
