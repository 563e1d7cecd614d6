/*
 * Phone number kinds, numbered from Home (0) through Other (6).
 */
namespace Intersoft.Crosslight
{
    public enum PhoneType
    {
        Home,
        HomeFax,
        Work,
        WorkFax,
        Pager,
        Mobile,
        Other
    }
}
