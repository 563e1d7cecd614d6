/*
 * Gives view code one object that reaches every device service. Each property asks ServiceProvider
 * on every read, so nothing is cached and each result follows whatever the provider returns at
 * that moment. GetAllServices collects every registered IMobileComponentService into a list, and
 * SetOwner hands one owner to each service in that list.
 */
using System.Collections.Generic;
using System.Linq;
using Intersoft.Crosslight.Mobile;

namespace Intersoft.Crosslight.Services
{
    /// <summary>
    /// Reaches the device services registered with the service provider.
    /// </summary>
    public class MobileService : IMobileService
    {
        /// <summary>
        /// Reading a property twice asks the provider twice, so hold the result in a local when
        /// several calls follow.
        /// </summary>
        public ICameraService Camera { get { return ServiceProvider.GetService<ICameraService>(); } }
        public ITelephonyService Telephony { get { return ServiceProvider.GetService<ITelephonyService>(); } }
        public IMessagingService Messaging { get { return ServiceProvider.GetService<IMessagingService>(); } }
        public IMailService Mail { get { return ServiceProvider.GetService<IMailService>(); } }
        public IMediaLibraryService MediaLibrary { get { return ServiceProvider.GetService<IMediaLibraryService>(); } }
        public IBrowserService Browser { get { return ServiceProvider.GetService<IBrowserService>(); } }
        public IMediaService Media { get { return ServiceProvider.GetService<IMediaService>(); } }
        public IMapService Map { get { return ServiceProvider.GetService<IMapService>(); } }
        public ILocationService Location { get { return ServiceProvider.GetService<ILocationService>(); } }
        public ISocialService Social { get { return ServiceProvider.GetService<ISocialService>(); } }
        public IReachabilityService Reachability { get { return ServiceProvider.GetService<IReachabilityService>(); } }
        public INotificationService Notification { get { return ServiceProvider.GetService<INotificationService>(); } }
        public ILocalStorageService LocalStorage { get { return ServiceProvider.GetService<ILocalStorageService>(); } }
        public IContactService Contact { get { return ServiceProvider.GetService<IContactService>(); } }

        public IEnumerable<IMobileComponentService> GetAllServices()
        {
            // ToList evaluates the provider's sequence once and returns a snapshot, which SetOwner
            // then walks.
            return ServiceProvider.GetServices<IMobileComponentService>().ToList();
        }

        /// <summary>
        /// Sets the owner (the view or view model that calls the device) of every device service.
        /// </summary>
        public void SetOwner(object owner)
        {
            // Only services registered as IMobileComponentService receive the owner, and it is
            // passed on as given, null included.
            foreach (var service in GetAllServices())
                service.SetOwner(owner);
        }
    }
}
