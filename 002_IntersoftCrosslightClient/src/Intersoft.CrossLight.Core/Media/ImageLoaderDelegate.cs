/*
 * Adapts a set of optional callbacks to the image loader delegate interface, so a caller can react
 * to each stage of a load (initializing, started, progress, completed, failed, canceled) without
 * subclassing. Each interface method forwards its arguments to the matching stored action and does
 * nothing when that action is null. The parameterless constructor leaves every action null, so all
 * methods are no-ops unless a subclass overrides them.
 */
using System;

namespace Intersoft.Crosslight
{
    public class ImageLoaderDelegate : IImageLoaderDelegate
    {
        #region Private members

        private Action<IImageLoaderContext> initializingAction;
        private Action<IImageLoaderContext> startedAction;
        private Action<IImageLoaderContext, IResourceLoaderProgress> progressAction;
        private Action<IImageLoaderContext, byte[]> completedAction;
        private Action<IImageLoaderContext, Exception> failedAction;
        private Action<IImageLoaderContext, string> canceledAction;

        #endregion

        #region Constructor

        public ImageLoaderDelegate()
        {
        }

        /// <summary>
        /// Any argument may be null; that stage is then skipped instead of throwing.
        /// </summary>
        public ImageLoaderDelegate(Action<IImageLoaderContext> initializing, Action<IImageLoaderContext> started,
            Action<IImageLoaderContext, IResourceLoaderProgress> progress, Action<IImageLoaderContext, byte[]> completed,
            Action<IImageLoaderContext, Exception> failed, Action<IImageLoaderContext, string> canceled)
        {
            this.initializingAction = initializing;
            this.startedAction = started;
            this.progressAction = progress;
            this.completedAction = completed;
            this.failedAction = failed;
            this.canceledAction = canceled;
        }

        #endregion
        
        #region IImageLoaderDelegate

        /// <summary>
        /// Virtual so a subclass can handle a stage directly. An override that does not call base
        /// never invokes the stored action.
        /// </summary>
        public virtual void Initializing(IImageLoaderContext context)
        {
            if (initializingAction != null)
                initializingAction(context);
        }

        public virtual void Started(IImageLoaderContext context)
        {
            if (startedAction != null)
                startedAction(context);
        }

        public virtual void Progress(IImageLoaderContext context, IResourceLoaderProgress progress)
        {
            if (progressAction != null)
                progressAction(context, progress);
        }

        /// <summary>
        /// resultData is passed through as the same array reference; it is not copied here.
        /// </summary>
        public virtual void Completed(IImageLoaderContext context, byte[] resultData)
        {
            if (completedAction != null)
                completedAction(context, resultData);
        }

        public virtual void Failed(IImageLoaderContext context, Exception error)
        {
            if (failedAction != null)
                failedAction(context, error);
        }

        public virtual void Canceled(IImageLoaderContext context, string reason)
        {
            if (canceledAction != null)
                canceledAction(context, reason);
        }
        #endregion
    }
}
