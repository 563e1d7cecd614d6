/*
 * Callbacks for the stages of one image load, each given that load's IImageLoaderContext.
 */
using System;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// Stands apart from IResourceLoaderDelegate: it adds Initializing and passes the image context
    /// type in place of the base context.
    /// </summary>
    public interface IImageLoaderDelegate
    {
        void Initializing(IImageLoaderContext context);

        void Started(IImageLoaderContext context);

        void Progress(IImageLoaderContext context, IResourceLoaderProgress progress);

        void Completed(IImageLoaderContext context, byte[] resultData);

        void Failed(IImageLoaderContext context, Exception error);

        void Canceled(IImageLoaderContext context, string reason);
    }
}
