/*
 * Creates an IContentPresenter from a given type and uses it to supply UIKit with the presentation
 * controller and the present and dismiss animators. The presentation controller and both animators
 * are created by reflection from types named on the presenter. The animator type needs a
 * constructor taking the presenter and a bool, as ModalTransitionController has: true when
 * presenting, false when dismissing. BeforePresented only stores a callback for callers; nothing
 * here invokes it.
 */
using System;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    internal class OverlayContentPresentationControllerDelegate : UIViewControllerTransitioningDelegate
    {
        private readonly IContentPresenter contentPresenter;
        private Action<IContentPresenterSettings> beforePresented;

        internal Action<IContentPresenterSettings> BeforePresented
        {
            get { return beforePresented; }
            set { beforePresented = value; }
        }

        public OverlayContentPresentationControllerDelegate(Type contentPresenterType)
        {
            // Activator needs a public parameterless constructor; if the type does not implement
            // IContentPresenter, the as cast leaves the field null.
            this.contentPresenter = Activator.CreateInstance(contentPresenterType) as IContentPresenter;
        }

        public IContentPresenter ContentPresenter
        {
            get
            {
                return this.contentPresenter;
            } 
        }

        /// <summary>
        /// A presenter without a PresentationControllerType yields null here, while one with a type
        /// gets a controller built from the presented and presenting controllers plus the
        /// presenter.
        /// </summary>
        public override UIPresentationController GetPresentationControllerForPresentedViewController(UIViewController presentedViewController, UIViewController presentingViewController, UIViewController sourceViewController)
        {
            // return a custom presentation controller depending on purpose (modal or dialog)
            return this.contentPresenter.PresentationControllerType != null
                 ? Activator.CreateInstance(this.contentPresenter.PresentationControllerType, presentedViewController, presentingViewController, this.contentPresenter) as UIPresentationController
                 : null;
        }

        // return a custom transition when dismssing your view controller
        public override IUIViewControllerAnimatedTransitioning GetAnimationControllerForDismissedController(UIViewController dismissed)
        {
            // A new animator is created for each dismissal, with false marking it as dismissing.
            return Activator.CreateInstance(this.contentPresenter.AnimationControllerType, this.contentPresenter, false) as IUIViewControllerAnimatedTransitioning;
        }

        public override IUIViewControllerAnimatedTransitioning GetAnimationControllerForPresentedController(UIViewController presented, UIViewController presenting, UIViewController source)
        {
            // A new animator is created for each presentation, with true marking it as presenting.
            return Activator.CreateInstance(this.contentPresenter.AnimationControllerType, this.contentPresenter, true) as IUIViewControllerAnimatedTransitioning;
        }
    }
}
