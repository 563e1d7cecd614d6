/*
 * Organization kinds: Work (0) and Other (1).
 */
namespace Intersoft.Crosslight
{
    public enum OrganizationType
    {
        Work,
        Other
    }
}
