/*
 * Enables, disables or cancels sync for an account; when omitted, interval defaults to -1 and
 * provider to null.
 */
namespace Intersoft.Crosslight
{
    public interface ISyncService : IService
    {
        void CancelSync(IAccount account, string provider = null);

        void DisableSync(IAccount account, string provider = null);

        void EnableSync(IAccount account, long interval = -1L, string provider = null);
    }
}
