/*
 * Content presenter for overlay modals that reports the presentation and transition controller
 * types and a lazily created settings object. Subclasses such as DialogModalPresenter override
 * these virtual members, and the explicit IContentPresenter.Initialize forwards to the protected
 * Initialize so an override runs during navigation.
 */
#region Using Directives

using System;

#endregion

namespace Intersoft.Crosslight.iOS
{
    public class OverlayModalPresenter : IContentPresenter
    {
        #region Fields

        private IContentPresenterSettings settings;

        #endregion

        #region Public Properties

        public virtual Type PresentationControllerType {
            get {
                return typeof(OverlayPresentationController);
            }
        }

        public virtual Type AnimationControllerType {
            get {
                return typeof(ModalTransitionController);
            }
        }

        public virtual IContentPresenterSettings Settings {
            get {
                // Built on first access and reused after that, so changes to the returned settings
                // persist on this presenter.
                if (settings == null)
                    settings = new OverlayPresenterSettings();

                return settings;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Empty by default; it exists for subclasses to read the navigation parameter.
        /// </summary>
        protected virtual void Initialize(NavigationParameter parameter) { }

        #endregion
        
        #region Interface Implementations

        void IContentPresenter.Initialize(NavigationParameter parameter) {
            Initialize(parameter);
        }
        
        #endregion
    }
}
