using UIKit;
using Intersoft.Crosslight.Mobile;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// The base of the iOS device services: the owner that calls them, the application context and
    /// the view controller that presents their screens.
    /// </summary>
    public abstract class IOSMobileComponentServiceBase : IMobileComponentService
    {
        protected object Owner { get; private set; }

        protected IApplicationContext ApplicationContext
        {
            get { return ServiceProvider.GetService<IApplicationService>().GetContext(); }
        }

        public virtual bool IsSupported()
        {
            return true;
        }

        public void Initialize()
        {
            OnInitialize();
        }

        protected virtual void OnInitialize()
        {
        }

        public virtual void SetOwner(object owner)
        {
            Owner = owner;
        }

        public virtual void Dispose()
        {
            Owner = null;
        }

        protected TService GetService<TService>() where TService : class, IService
        {
            return ServiceProvider.GetService<TService>();
        }

        /// <summary>
        /// Gets the view controller that presents on behalf of the initiator: the initiator itself, the controller
        /// of the initiating view, or the key window's topmost presented controller.
        /// </summary>
        protected UIViewController DispatchViewController(object initiator)
        {
            UIResponder responder = initiator as UIResponder;

            while (responder != null && !(responder is UIViewController))
                responder = responder.NextResponder;

            var controller = responder as UIViewController;

            if (controller == null && UIApplication.SharedApplication.KeyWindow != null)
                controller = UIApplication.SharedApplication.KeyWindow.RootViewController;

            while (controller != null && controller.PresentedViewController != null)
                controller = controller.PresentedViewController;

            return controller;
        }

        protected T DispatchViewInitiator<T>(object initiator) where T : class
        {
            return initiator as T;
        }
    }
}
