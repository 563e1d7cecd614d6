/*
 * Navigates to view models by type or by NavigationTarget, optionally named, with a parameter or
 * with a result callback. It also closes the current view, with or without a NavigationResult.
 */
using System;

namespace Intersoft.Crosslight
{
    public interface INavigationService : IService
    {
        void Initialize(IViewModel viewModel);

        /// <summary>
        /// The generic overloads require TViewModel to be a class that implements IViewModel; every
        /// Navigate returns a bool.
        /// </summary>
        bool Navigate<TViewModel>() where TViewModel : class, IViewModel;

        bool Navigate<TViewModel>(string targetName) where TViewModel : class, IViewModel;

        bool Navigate<TViewModel>(NavigationParameter parameter) where TViewModel : class, IViewModel;

        bool Navigate<TViewModel>(NavigationParameter parameter, Action<NavigationResult> resultCallback) where TViewModel: class, IViewModel;

        bool Navigate(NavigationTarget target);

        bool Navigate(NavigationTarget target, Action<NavigationResult> resultCallback);

        void Close();

        void Close(NavigationResult result);
    }
}
