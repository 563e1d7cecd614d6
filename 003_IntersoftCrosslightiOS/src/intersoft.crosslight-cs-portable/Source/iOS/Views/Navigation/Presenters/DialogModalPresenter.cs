/*
 * Overlay modal presenter that swaps in dialog presentation and transition controller types and
 * dialog settings. When the presenter is initialised, it reads the dialog options that
 * DialogPresenter attached to the navigation parameter.
 */
#region Using Directives

using System;

#endregion

namespace Intersoft.Crosslight.iOS
{
	public class DialogModalPresenter : OverlayModalPresenter
	{
        #region Fields

        private IContentPresenterSettings settings;

        #endregion

        #region Public Properties

        public override Type PresentationControllerType {
            get {
                return typeof(DialogPresentationController);
            }
        }

        public override Type AnimationControllerType {
            get {
                return typeof(DialogTransitionController);
            }
        }

        public override IContentPresenterSettings Settings {
            get {
                // Created lazily as DialogPresenterSettings, so the Dialog cast below is not null
                // unless a subclass overrides Settings.
                if (settings == null)
                    settings = new DialogPresenterSettings();

                return settings;
            }
        }

        #endregion

        #region Private Properties

        DialogPresenterSettings Dialog {
            get {
                return Settings as DialogPresenterSettings;
            }
        }

        #endregion

        #region Protected
        
        protected override void Initialize(NavigationParameter parameter)
        {
            // The flag name must match the one DialogPresenter adds; a missing or null flag leads
            // to default DialogOptions on the next line.
            Dialog.DialogOptions = parameter.GetFlag("DialogPresenterOptions") as DialogOptions;

            if (Dialog.DialogOptions == null)
                Dialog.DialogOptions = new DialogOptions();

            // Options are set before the base runs, so any base logic already sees them.
            base.Initialize(parameter);
        }

        #endregion
	}
}
