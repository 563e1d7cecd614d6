/*
 * Empty marker interface for an account, which SyncContext carries.
 */
namespace Intersoft.Crosslight
{
    public interface IAccount
    {
    }
}
