/*
 * Gathers device features behind one service: fourteen typed component properties from Camera to
 * Contact, a sequence of component services, and an owner setter.
 */
using System.Collections.Generic;
using Intersoft.Crosslight.Mobile;

namespace Intersoft.Crosslight
{
    public interface IMobileService : IService
    {
        /// <summary>
        /// Returns the base IMobileComponentService type, so callers can use IsSupported and
        /// Initialize without casting.
        /// </summary>
        IEnumerable<IMobileComponentService> GetAllServices();

        void SetOwner(object owner);

        ICameraService Camera { get; }

        ITelephonyService Telephony { get; }

        IMessagingService Messaging { get; }

        IMailService Mail { get; }

        IMediaLibraryService MediaLibrary { get; }

        IBrowserService Browser { get; }

        IMediaService Media { get; }

        IMapService Map { get; }

        ILocationService Location { get; }

        ISocialService Social { get; }

        IReachabilityService Reachability { get; }

        INotificationService Notification { get; }

        ILocalStorageService LocalStorage { get; }

        IContactService Contact { get; }
    }
}
