using UIKit;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// Provides a mechanism to synchronize cloud data related to the account.
    /// </summary>
    /// <remarks>
    /// All instance members are safe for multithreading operations.
    /// The iOS background fetch ignores the <paramref name="provider"/> parameter since it is not platform specific.
    /// </remarks>
    public class SyncService : ISyncService
    {
        /// <summary>
        /// Cancels the enabled synchronization for the given account on the specified cloud service provider.
        /// </summary>
        /// <param name="account">
        /// The account for which to cancel the current synchronization.
        /// </param>
        /// <param name="provider">
        /// A string representation of a class type that determines the cloud service provider on which to cancel the synchronization.
        /// If the value is a null reference or empty string the synchronization must be cancelled across all supported providers.
        /// </param>
        public void CancelSync( IAccount account, string provider = null )
        {
        }

        /// <summary>
        /// Disables the synchronization for the given account on the specified cloud service provider.
        /// </summary>
        /// <param name="account">
        /// The account for which you want to disable the synchronization.
        /// </param>
        /// <param name="provider">
        /// A string representation of a class type that determines the cloud service provider on which to disable the synchronization.
        /// If the value is a null reference or empty string the synchronization must be disabled across all supported providers.
        /// </param>
        public void DisableSync( IAccount account, string provider = null )
        {
            UIApplication.SharedApplication.SetMinimumBackgroundFetchInterval( UIApplication.BackgroundFetchIntervalNever );
        }

        /// <summary>
        /// Enables the synchronization for the given account on the specified cloud service provider.
        /// </summary>
        /// <param name="account">
        /// The account for which you want to enable the synchronization.
        /// </param>
        /// <param name="interval">
        /// The intervals of seconds to synchronize data.
        /// </param>
        /// <param name="provider">
        /// A string representation of a class type that determines the cloud service provider on which to enable the synchronization.
        /// If the value is a null reference or empty string the synchronization must be enabled across all supported providers.
        /// </param>
        public void EnableSync( IAccount account, long interval = -1, string provider = null )
        {
            if ( interval == -1 )
                UIApplication.SharedApplication.SetMinimumBackgroundFetchInterval( UIApplication.BackgroundFetchIntervalMinimum );
            else if ( interval > 0 )
                UIApplication.SharedApplication.SetMinimumBackgroundFetchInterval( interval );
        }
    }
}
