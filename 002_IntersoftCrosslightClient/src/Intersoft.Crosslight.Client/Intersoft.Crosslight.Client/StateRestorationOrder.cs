/*
 * Restoration timing relative to navigation: BeforeNavigated (0) or AfterNavigated (1).
 */
namespace Intersoft.Crosslight
{
    public enum StateRestorationOrder
    {
        BeforeNavigated,
        AfterNavigated
    }
}
