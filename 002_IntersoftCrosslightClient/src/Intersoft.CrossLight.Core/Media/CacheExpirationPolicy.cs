/*
 * Cache expiry choices: Default, the zero value, or Never expire.
 */
namespace Intersoft.Crosslight
{
    public enum CacheExpirationPolicy
    {
        Default,
        Never
    }
}
