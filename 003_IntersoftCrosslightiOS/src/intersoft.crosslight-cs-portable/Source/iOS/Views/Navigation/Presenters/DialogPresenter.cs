/*
 * Opens view models as modal dialogs through the navigation service of the owner view model.
 * SetOwner has to be called first: without an owner that is INavigable with a navigation service,
 * Show and Dismiss do nothing. Each generic Show overload builds a NavigationTarget and funnels
 * into Show(NavigationTarget, ...), which attaches the dialog options as a platform flag and has
 * the target view controller register DialogModalPresenter. Dismiss closes the current navigation
 * with a DialogResult marked dismissed.
 */
#region Using Directives

using System;
using UIKit;

#endregion

namespace Intersoft.Crosslight.iOS
{
	public class DialogPresenter : IDialogPresenter
	{
        #region Fields

        private IViewModel viewModel;

        #endregion

        #region Public Methods

        public void Show<TViewModel>(Action<DialogResult> callback) where TViewModel : class, IViewModel
        {
            // Passes null options; DialogModalPresenter then falls back to a new DialogOptions.
            Show<TViewModel>(null, callback);
        }

        public void Show<TViewModel>(DialogOptions dialogOptions, Action<DialogResult> callback) where TViewModel : class, IViewModel
        {
            Show(
                new NavigationTarget(typeof(TViewModel)),
                dialogOptions,
                callback);
        }

        public void Show<TViewModel>(NavigationParameter parameter, DialogOptions dialogOptions, Action<DialogResult> callback) where TViewModel : class, IViewModel
        {
            Show(
                new NavigationTarget(typeof(TViewModel), parameter),
                dialogOptions,
                callback);
        }

        public void Show(NavigationTarget target, DialogOptions dialogOptions, Action<DialogResult> callback)
        {
            var navigable = viewModel as INavigable;

            if (navigable != null)
            {
                var navigationService = navigable.NavigationService;

                if (navigationService != null)
                {
                    // Read back by DialogModalPresenter.Initialize under this same key; the name
                    // must stay in sync.
                    target.Parameter.AddPlatformFlag("DialogPresenterOptions", dialogOptions);

                    target.Parameter.NavigationMode = Crosslight.NavigationMode.New;
                    target.Parameter.EnsureNavigationContext = true;
                    // Runs on the target view context so the new view controller is shown by
                    // DialogModalPresenter rather than the default presenter.
                    target.Parameter.ConfigureTargetAction = ApplyDialogModalPresenter;

                    navigationService.Navigate(target, (result) => {
                        if (callback != null)
                            callback(result.Data as DialogResult);
                    });
                }
            }
        }

        public void Show<TViewModel>(string targetName, DialogOptions dialogOptions, Action<DialogResult> callback) where TViewModel : class, IViewModel
        {
            Show(
                new NavigationTarget(typeof(TViewModel), targetName),
                dialogOptions,
                callback);
        }

        public void Dismiss()
        {
            var navigable = viewModel as INavigable;

            if (navigable != null)
            {
                var navigationService = navigable.NavigationService;

                if (navigationService != null)
                    navigationService.Close(new NavigationResult(new DialogResult { IsDismissed = true, ViewModel = viewModel }));
            }
        }

        public void SetOwner(object owner)
        {
            viewModel = owner as IViewModel;
        }

        #endregion

        #region Unimplemented Methods

        public void Show(string message)
        {
            // Plain message dialogs are not offered by this presenter; calling this always throws
            // NotSupportedException.
            throw new NotSupportedException();
        }

        #endregion

        #region Private Methods

        static void ApplyDialogModalPresenter(IViewContext viewContext) {
            var viewController = viewContext as UIViewController;

            if (viewController != null)
                viewController.RegisterPresenter<DialogModalPresenter>(null);
        }

        #endregion
	}
}
